// Part of the SQL Server stand-in: the T-SQL functions that SQLite lacks, as SQLite functions.
using System.Globalization;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    public static class Functions
    {
        static readonly CultureInfo EnUs = new CultureInfo("en-US");

        public static void Register(SqliteConnection db)
        {
            db.CreateFunction("GETDATE", () => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture), false);
            // FORMAT here handles only values that parse as dates and gives null for numbers,
            // unlike SQL Server's FORMAT, which also formats numbers.
            db.CreateFunction("FORMAT", (object value, string format) => ToDate(value)?.ToString(format, EnUs), true);
            db.CreateFunction("MONTH", (object value) => (object)ToDate(value)?.Month ?? DBNull.Value, true);
            db.CreateFunction("YEAR", (object value) => (object)ToDate(value)?.Year ?? DBNull.Value, true);
            db.CreateFunction("FLOOR", (object value) => value is double d ? Math.Floor(d) : value, true);
        }

        public static DateTime? ToDate(object value)
        {
            return value is string s && DateTime.TryParse(s, EnUs, DateTimeStyles.None, out DateTime d) ? d : null;
        }
    }
}
