/*
 * Builds quoted SQL literals and lowercase MD5 hex strings, and opens or queries two SQL Server
 * databases, chosen by the connection-string names NSTDWH and PM, through one private opener and
 * one query runner.
 */
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace WebBraranexPacking.MainClass
{
    public class MainClass
    {
        /// <summary>
        /// Wraps the text in single quotes and doubles each embedded quote, so O'Neil becomes
        /// 'O''Neil'; null gives ''.
        /// </summary>
        public string QT(string str)
        {
            return "'" + (str ?? "").Replace("'", "''") + "'";
        }

        /// <summary>
        /// Null is hashed as an empty string; the 16 hash bytes become 32 lowercase hex characters.
        /// </summary>
        public string MD5(string str)
        {
            byte[] hash = System.Security.Cryptography.MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(str ?? ""));
            StringBuilder sb = new StringBuilder();
            foreach (byte b in hash)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// The returned connection is already open; the caller owns it and must dispose it.
        /// </summary>
        public SqlConnection GetConnectionINV()
        {
            return GetConnection("NSTDWH");
        }

        public SqlConnection GetConnectionPM()
        {
            return GetConnection("PM");
        }

        public DataTable dtDataINV(string sql)
        {
            return dtData(sql, "NSTDWH");
        }

        public DataTable dtDataPM(string sql)
        {
            return dtData(sql, "PM");
        }

        private SqlConnection GetConnection(string name)
        {
            SqlConnection cnn = new SqlConnection(ConfigurationManager.ConnectionStrings[name].ConnectionString);
            cnn.Open();
            return cnn;
        }

        /// <summary>
        /// The connection closes before returning, and the filled DataTable stays usable.
        /// </summary>
        private DataTable dtData(string sql, string name)
        {
            DataTable dt = new DataTable();
            using (SqlConnection cnn = GetConnection(name))
            {
                SqlDataAdapter da = new SqlDataAdapter(sql, cnn);
                da.Fill(dt);
            }
            return dt;
        }
    }
}
