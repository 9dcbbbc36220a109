/*
 * Serves the reprint pages and rebuilds Crystal Reports PDFs for shipping marks, part sheets and a
 * test report. The four page actions each put a DataTable of reprintable documents into ViewBag
 * for their view. Each Reprint action reads the user name from the "userInfo" cookie, deletes that
 * user's earlier output in ~/Reports/PDF/ by a file-name pattern, loads an .rpt template, exports
 * a PDF named after the document and user, and returns that name without ".pdf" as JSON under
 * rpFile. The part-sheet action also writes one QR image per row under
 * ~/Content/Assets/image/qrcode/ and puts each image's bytes into the report data.
 */
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using Newtonsoft.Json;
using QRCoder;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using WebBraranexPacking.MainClass;

namespace WebBraranexPacking.Controllers
{
    public class ReprintController : Controller
    {
        // GET: Reprint
        public ActionResult Invoice()
        {
            DataTable dt = DataInvoice.dtListInvoiceReprint();
            // The ViewBag key is the name the Invoice view reads the list under; the other page
            // actions follow the same pattern with their own keys.
            ViewBag.invoiceList = dt;

            return View();
        }
        public ActionResult Packing()
        {
            DataTable dt = DataPacking.dtListPackingReprint();
            ViewBag.packingList = dt;

            return View();
        }
        public ActionResult PartSheet()
        {
            DataTable dt = DataPacking.dtListPartSheetReprint();
            ViewBag.partsheetList = dt;

            return View();
        }
        public ActionResult ShippingMark()
        {

            DataTable dt = DataPacking.dtListShippingMarkReprint();
            ViewBag.shippingmarkList = dt;

            return View();
        }

        /// <summary>
        /// Returns only the base name, e.g. shippmark "SM01" and user "u1" give rpFile
        /// "sm_SM01_u1", and the PDF is at ~/Reports/PDF/sm_SM01_u1.pdf.
        /// </summary>
        public JsonResult ReprintshppingMark(string shippmark, string document_no)
        {
            string userFullName = "";
            string userEmail = "";
            string userName = "";

            string SHIP_MARK = "";

            DataTable dt = DataPacking.dtShippingMark(shippmark, document_no);

            //Get session user 
            HttpCookie cookie = Request.Cookies["userInfo"];
            if (cookie != null)
            {
                userFullName = cookie["Name"].ToString();
                userEmail = cookie["Email"].ToString();
                // Path.GetFileName keeps only the last path segment of the cookie value, so the
                // user name cannot carry folder parts into the file names built from it. Without
                // the cookie userName stays empty and the patterns below match names ending in
                // "_".
                userName = Path.GetFileName(cookie["UserName"].ToString());
            }
            //Delete OLD FILE
            DirectoryInfo diBefore = new DirectoryInfo(Server.MapPath("~/Reports/PDF/"));
            // Only this user's previous shipping-mark PDFs ("sm_" prefix, "_user" suffix) are
            // removed before the new export.
            FileInfo[] allFilesBefore = diBefore.GetFiles("sm_*_" + userName + ".*");
            foreach (FileInfo fi in allFilesBefore)
            {
                FileInfo beforefile = new FileInfo(Server.MapPath("~/Reports/PDF/" + fi.Name));
                //check if file exists  
                if (beforefile.Exists)
                {
                    //delete the file  
                    beforefile.Delete();
                }
            }

            ReportDocument crp = new ReportDocument();
            crp.Load(Path.Combine(Server.MapPath("~/Reporting"), "rpt_shipping_mark.rpt"));
            crp.SetDataSource(dt);

            //Rename name
            SHIP_MARK = "sm_" + Path.GetFileName(shippmark) + "_" + userName;

            string filename = SHIP_MARK + ".pdf";


            //---- Generated PDF to Folder
            crp.ExportToDisk(ExportFormatType.PortableDocFormat, Server.MapPath("~/Reports/PDF/") + filename);

            crp.Dispose();


            JsonResult jr  = new JsonResult();


            jr.Data= new {rpFile = SHIP_MARK };
            return jr;
        }

        public JsonResult Reprintpartsheet(string partsheet, string document_no)
        {
            string userFullName = "";
            string userEmail = "";
            string userName = "";

            string PARTSHEET = "";

            string folderPath = "~/Content/Assets/image/qrcode/";

            


            DataTable dt = DataPacking.dtPartSheet(partsheet, document_no);

            // These two columns are added to the query result so the part-sheet report can read
            // each row's image path and image bytes from its data source.
            dt.Columns.Add(new System.Data.DataColumn("QRCODE_PART", typeof(string)));
            dt.Columns.Add(new System.Data.DataColumn("QRCODE_BYTE", typeof(byte[])));

            int MAX_PALLET = Convert.ToInt32(dt.AsEnumerable().Max(row => row["MAX_PALLET_NO"]));
            string qrmsg = "";


            //Get session user 
            HttpCookie cookie = Request.Cookies["userInfo"];
            if (cookie != null)
            {
                userFullName = cookie["Name"].ToString();
                userEmail = cookie["Email"].ToString();
                userName = Path.GetFileName(cookie["UserName"].ToString());
            }

            //Delete OLD FILE
            DirectoryInfo diBefore = new DirectoryInfo(Server.MapPath(folderPath));
            // The fourteen "?" match the yyyyMMddHHmmss timestamp appended to each QR file name,
            // so this removes every QR image earlier calls wrote for this user.
            FileInfo[] allFilesBefore = diBefore.GetFiles("*_" + userName + "??????????????.*");
            foreach (FileInfo fi in allFilesBefore)
            {
                FileInfo beforefile = new FileInfo(Server.MapPath(folderPath + fi.Name));
                //check if file exists  
                if (beforefile.Exists)
                {
                    //delete the file  
                    beforefile.Delete();
                }
            }

            //gen QR IMG
            foreach (DataRow row in dt.Rows)
            {
                int quantity = Convert.ToInt32(row["QUANTITY"]);
                // The QR text is MFG_NO, then QUANTITY padded to five digits, MIN_PALLET_NO padded
                // to two, then "01"; e.g. "A1", 42 and 3 give "A1000420301". MIN_PALLET_NO is
                // unboxed as int, so that column must hold Int32 values.
                qrmsg = row["MFG_NO"].ToString()+quantity.ToString("D5")+((int)row["MIN_PALLET_NO"]).ToString("D2")+"01";
                // The timestamp has second resolution, so the file name is unique per QR text and
                // second.
                PARTSHEET = qrmsg  + "_" + userName + DateTime.Now.ToString("yyyyMMddHHmmss") + ".jpg";

                var qr_code = GenerateQrCode(qrmsg);
                row["QRCODE_PART"] = folderPath+PARTSHEET;

                string genPath = Path.Combine(Server.MapPath(folderPath), PARTSHEET);
               
                System.IO.File.WriteAllBytes(Server.MapPath(folderPath + PARTSHEET), qr_code);
                if (!Directory.Exists(Server.MapPath(folderPath)))
                {
                    Directory.CreateDirectory(Server.MapPath(Server.MapPath(folderPath)));
                }

                // The image just written is read back in full so its bytes can go into QRCODE_BYTE
                // for the report.
                FileStream fs = new FileStream(genPath, FileMode.OpenOrCreate, FileAccess.Read);
               Byte[] bytes = new Byte[fs.Length];
                fs.Read(bytes, 0, Convert.ToInt32(fs.Length));
                fs.Close();

                row["QRCODE_BYTE"] = bytes;
            }


            //Delete OLD FILE
            DirectoryInfo diBefore2 = new DirectoryInfo(Server.MapPath("~/Reports/PDF/"));
            // Removes this user's earlier part-sheet PDFs ("ps_" prefix) before the new one is
            // exported.
            FileInfo[] allFilesBefore2 = diBefore2.GetFiles("ps_*_" + userName + ".*");
            foreach (FileInfo fi in allFilesBefore2)
            {
                FileInfo beforefile = new FileInfo(Server.MapPath("~/Reports/PDF/" + fi.Name));
                //check if file exists  
                if (beforefile.Exists)
                    {
                        //delete the file  
                        beforefile.Delete();
                    }
            }

            ReportDocument crp = new ReportDocument();
            crp.Load(Path.Combine(Server.MapPath("~/Reporting"), "rpt_part_sheet.rpt"));
            crp.SetDataSource(dt);
            // PARTSHEET still holds the image name from the last row of the loop here, because it
            // becomes the PDF name only on the next line.
            crp.SetParameterValue("qr_code_img", folderPath+PARTSHEET);

            // For partsheet "P7" and user "u1" this gives "ps_P7_u1", returned as rpFile and
            // written as ps_P7_u1.pdf.
            PARTSHEET = "ps_" + Path.GetFileName(partsheet) + "_" + userName;

            string filename = PARTSHEET + ".pdf";


              //---- Generated PDF to Folder
            crp.ExportToDisk(ExportFormatType.PortableDocFormat, Server.MapPath("~/Reports/PDF/") + filename);

                crp.Dispose();


            JsonResult jr = new JsonResult();


            jr.Data = new { rpFile = PARTSHEET };
            return jr;
        }
        public System.Drawing.Image byteArrayToImage(byte[] byteArrayIn)
        {
            // The stream is not disposed here, since the returned Image still reads from it.
            MemoryStream ms = new MemoryStream(byteArrayIn);
            System.Drawing.Image returnImage = System.Drawing.Image.FromStream(ms);
            return returnImage;
        }

        private byte[] GenerateQrCode(string qrmsg)
        {


            QRCodeGenerator qrGenerator = new QRCodeGenerator();
            // ECC level Q lets a reader recover the text with about a quarter of the symbol
            // damaged.
            QRCodeData qrCodeData = qrGenerator.CreateQrCode(qrmsg, QRCodeGenerator.ECCLevel.Q);
            QRCode qrCode = new QRCode(qrCodeData);
            // Each QR module is drawn 5 pixels wide.
            Bitmap qrCodeImage = qrCode.GetGraphic(5);


            using (MemoryStream ms = new MemoryStream())
            {
                // The bitmap is saved in BMP format, whatever extension the caller gives the file.
                qrCodeImage.Save(ms, ImageFormat.Bmp);
                return ms.ToArray();
            }
        }






        /// <summary>
        /// Loads rpt_test.rpt with no data source and exports it as "sm_" plus test plus the user
        /// name.
        /// </summary>
        public JsonResult ReprintTest(string test)
        {
            string userFullName = "";
            string userEmail = "";
            string userName = "";

            string TEST = "";

            //Get session user 
            HttpCookie cookie = Request.Cookies["userInfo"];
            if (cookie != null)
            {
                userFullName = cookie["Name"].ToString();
                userEmail = cookie["Email"].ToString();
                userName = Path.GetFileName(cookie["UserName"].ToString());
            }
            //Delete OLD FILE
            DirectoryInfo diBefore = new DirectoryInfo(Server.MapPath("~/Reports/PDF/"));
            // This pattern has no prefix, so it deletes every file in ~/Reports/PDF/ whose name
            // ends in "_" plus the user name, including this user's "sm_" and "ps_" PDFs.
            FileInfo[] allFilesBefore = diBefore.GetFiles("*_" + userName + ".*");
            foreach (FileInfo fi in allFilesBefore)
            {
                FileInfo beforefile = new FileInfo(Server.MapPath("~/Reports/PDF/" + fi.Name));
                //check if file exists  
                if (beforefile.Exists)
                {
                    //delete the file  
                    beforefile.Delete();
                }
            }

            ReportDocument crp = new ReportDocument();
            crp.Load(Path.Combine(Server.MapPath("~/Reporting"), "rpt_test.rpt"));

            //Rename name
            TEST = "sm_" + Path.GetFileName(test) + "_" + userName;

            string filename = TEST + ".pdf";


            //---- Generated PDF to Folder
            crp.ExportToDisk(ExportFormatType.PortableDocFormat, Server.MapPath("~/Reports/PDF/") + filename);

            crp.Dispose();


            JsonResult jr = new JsonResult();


            jr.Data = new { rpFile = TEST };
            return jr;
        }
    }
}
