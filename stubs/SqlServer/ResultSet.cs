// Part of the SQL Server stand-in: turns one SQLite result into COLMETADATA and ROW tokens,
// giving each column the type that SQL Server would: int, decimal, datetime or nvarchar.
using System.Globalization;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    public static class ResultSet
    {
        enum Kind { Int, Decimal, DateTime, Text }

        public static long Write(TdsWriter w, SqliteDataReader reader)
        {
            int n = reader.FieldCount;
            string[] declared = new string[n];
            List<object[]> rows = new List<object[]>();
            while (reader.Read())
            {
                object[] row = new object[n];
                reader.GetValues(row);
                for (int i = 0; i < n; i++)
                {
                    declared[i] ??= row[i] is DBNull ? null : reader.GetDataTypeName(i);
                }
                rows.Add(row);
            }
            Kind[] kinds = new Kind[n];
            int[] scales = new int[n];
            for (int i = 0; i < n; i++)
            {
                // Each column's type is guessed from the returned values, so a column with no rows
                // or only nulls becomes nvarchar, while SQL Server reports the declared column
                // type whatever the data.
                kinds[i] = KindOf(rows.Select(r => r[i]).Where(v => !(v is DBNull)).ToList(), declared[i]);
                scales[i] = kinds[i] == Kind.Decimal ? rows.Where(r => !(r[i] is DBNull)).Select(r => Scale(ToDecimal(r[i]))).DefaultIfEmpty(0).Max() : 0;
            }

            w.Byte(0x81);
            w.UShort(n);
            for (int i = 0; i < n; i++)
            {
                w.Bytes(BitConverter.GetBytes(0));
                w.UShort(0x0001);
                switch (kinds[i])
                {
                    case Kind.Int: w.Byte(0x26); w.Byte(4); break;
                    // Decimal columns always go out with precision 38 and the largest scale found
                    // in the rows, not the declared precision and scale that SQL Server sends.
                    case Kind.Decimal: w.Byte(0x6A); w.Byte(17); w.Byte(38); w.Byte(scales[i]); break;
                    case Kind.DateTime: w.Byte(0x6F); w.Byte(8); break;
                    // Every text column is sent as nvarchar(max), whereas SQL Server sends the
                    // column's declared length.
                    default: w.Byte(0xE7); w.UShort(0xFFFF); w.Bytes(TdsWriter.Collation); break;
                }
                string name = reader.GetName(i);
                w.BVarchar(name.Length > 128 ? name.Substring(0, 128) : name);
            }

            foreach (object[] row in rows)
            {
                w.Byte(0xD1);
                for (int i = 0; i < n; i++)
                {
                    WriteValue(w, kinds[i], scales[i], row[i]);
                }
            }
            return rows.Count;
        }

        static Kind KindOf(List<object> values, string declared)
        {
            if (values.Count > 0 && values.All(v => v is long))
            {
                return Kind.Int;
            }
            if (values.Count > 0 && values.All(v => v is long || v is double))
            {
                return Kind.Decimal;
            }
            if (declared != null && declared.StartsWith("datetime", StringComparison.OrdinalIgnoreCase)
                && values.All(v => Functions.ToDate(v) != null))
            {
                return Kind.DateTime;
            }
            return Kind.Text;
        }

        static decimal ToDecimal(object v)
        {
            return v is long l ? l : Math.Round((decimal)(double)v, 6);
        }

        static int Scale(decimal d)
        {
            return (decimal.GetBits(d / 1.000000000000m)[3] >> 16) & 0xFF;
        }

        static void WriteValue(TdsWriter w, Kind kind, int scale, object v)
        {
            if (v is DBNull)
            {
                if (kind == Kind.Text)
                {
                    w.Bytes(BitConverter.GetBytes(ulong.MaxValue));
                }
                else
                {
                    w.Byte(0);
                }
                return;
            }
            switch (kind)
            {
                case Kind.Int:
                    w.Byte(4);
                    w.Bytes(BitConverter.GetBytes((int)(long)v));
                    break;
                case Kind.Decimal:
                    decimal d = ToDecimal(v);
                    decimal scaled = Math.Round(Math.Abs(d) * (decimal)Math.Pow(10, scale));
                    int[] bits = decimal.GetBits(scaled);
                    w.Byte(17);
                    w.Byte(d < 0 ? 0 : 1);
                    for (int i = 0; i < 3; i++)
                    {
                        w.Bytes(BitConverter.GetBytes(bits[i]));
                    }
                    w.Bytes(new byte[4]);
                    break;
                case Kind.DateTime:
                    DateTime date = Functions.ToDate(v).Value;
                    w.Byte(8);
                    w.Bytes(BitConverter.GetBytes((date.Date - new DateTime(1900, 1, 1)).Days));
                    w.Bytes(BitConverter.GetBytes((uint)Math.Round(date.TimeOfDay.TotalMilliseconds * 0.3)));
                    break;
                default:
                    byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture));
                    w.Bytes(BitConverter.GetBytes((ulong)text.Length));
                    if (text.Length > 0)
                    {
                        w.Bytes(BitConverter.GetBytes(text.Length));
                        w.Bytes(text);
                    }
                    w.Bytes(BitConverter.GetBytes(0));
                    break;
            }
        }
    }
}
