// Stand-in for SAP Crystal Reports' ReportDocument: not the real renderer.
// ExportToDisk writes a small one-page PDF whose text lines are the report file's name,
// the parameters and each data row's values, so the output shows what the app computed.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using CrystalDecisions.Shared;

namespace CrystalDecisions.CrystalReports.Engine
{
    public class ReportDocument : IDisposable
    {
        private string reportFile;
        private DataTable data;
        private readonly List<string> parameters = new List<string>();

        public void Load(string filename)
        {
            if (!File.Exists(filename))
            {
                throw new FileNotFoundException("Load report failed.", filename);
            }
            // Load only checks that the file exists and keeps its path, while the real
            // ReportDocument opens and parses the report file itself.
            reportFile = filename;
        }

        public void SetDataSource(DataTable dataTable)
        {
            data = dataTable;
        }

        public void SetParameterValue(string name, object val)
        {
            parameters.Add(name + " = " + val);
        }

        /// <summary>
        /// The format argument is ignored and a plain PDF listing the file name, parameters and
        /// rows is always written, while the real class renders the report layout in the requested
        /// format.
        /// </summary>
        public void ExportToDisk(ExportFormatType formatType, string fileName)
        {
            List<string> lines = new List<string> { Path.GetFileName(reportFile) };
            lines.AddRange(parameters);
            if (data != null)
            {
                foreach (DataRow row in data.Rows)
                {
                    List<string> values = new List<string>();
                    foreach (object v in row.ItemArray)
                    {
                        values.Add(v is byte[] ? "(" + ((byte[])v).Length + " bytes)" : v.ToString());
                    }
                    lines.Add(string.Join(" | ", values));
                }
            }
            File.WriteAllBytes(fileName, Pdf(lines));
        }

        public void Dispose()
        {
            data = null;
        }

        private static byte[] Pdf(List<string> lines)
        {
            StringBuilder text = new StringBuilder("BT /F1 8 Tf 20 820 Td 10 TL\n");
            foreach (string line in lines)
            {
                StringBuilder s = new StringBuilder();
                foreach (char c in line)
                {
                    s.Append(c == '\\' || c == '(' || c == ')' ? "\\" + c : (c < 32 || c > 126 ? "?" : c.ToString()));
                }
                text.Append("(" + s + ") Tj T*\n");
            }
            text.Append("ET");
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
                "<< /Length " + text.Length + " >>\nstream\n" + text + "\nendstream"
            };
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 " + (objects.Length + 1) + "\n0000000000 65535 f \n");
            foreach (int o in offsets)
            {
                pdf.Append(o.ToString("D10") + " 00000 n \n");
            }
            pdf.Append("trailer\n<< /Size " + (objects.Length + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }
    }
}
