/*
 * Reads and writes employee accounts in tbl_employee by building SQL text from an Administrator
 * object and running it through one shared MainClass instance. UserList combines optional filters
 * into a single select. SaveAddUsers first assigns a fresh Code from dtGenDocNoMax, then inserts
 * when Id is 0 and updates otherwise. DelUsers removes a row by Id, and each write method turns
 * any exception into a false return.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using WebBraranexPacking.Models;

namespace WebBraranexPacking.MainClass
{
    public class DataAdministrator
    {
        /// <summary>
        /// Shared by every static method here for queries, connections and value formatting.
        /// </summary>
        private  static MainClass mm = new MainClass();
        /// <summary>
        /// Each filter that is set adds an ' AND ...' clause after the base 'where 1=1', so any mix
        /// of filters, including none, still forms valid SQL. An Id of 0 or a null string leaves
        /// that column unfiltered.
        /// </summary>
        public static DataTable UserList (Administrator s) {
            string sql = "";
            string sqlsearch = "";
            if (s.Id != 0) {
                sqlsearch += " AND Id = " + s.Id.ToString();
            }
            if (s.FirstName != null) {
                // Single quotes are doubled before the text goes into the LIKE patterns. For 'an',
                // a row matches when FirstName, LastName or the joined 'FirstName LastName'
                // contains 'an'.
                string firstName = s.FirstName.Replace("'", "''");
                sqlsearch += " AND ( FirstName like '%" + firstName + "%' OR LastName like '%" + firstName + "%' \r\n                                " +
                                "OR FirstName+ ' '+ LastName  LIKE '%"+ firstName+"%' ) ";
            }
            if (s.Username != null) {
                sqlsearch += " AND Username = " + mm.QT(s.Username);
            }
            if (s.createdate != null) {
                sqlsearch += " AND Create_Date = " + mm.QT(s.createdate);
            }
            if (s.Type_user != null) {
                sqlsearch += " AND Type_user= " + mm.QT(s.Type_user);
            }
            // Adds formatted copies of Create_Date and Update_Date to every tbl_employee column.
            // Name is FirstName and LastName joined by a space.
            sql = "select FORMAT(Create_Date, 'dd-MMM-yyyy') as Create_Dates, FirstName +' '+ LastName as Name,\r\n                        FORMAT (Create_Date, 'dd/MM/yyyy ') as Create_Datess,\r\n                        FORMAT (Update_Date, 'dd/MM/yyyy ') as Update_Dates,\r\n                        * from tbl_employee \r\n                    where 1=1 " + sqlsearch;
            return mm.dtDataINV(sql);
        }
        /// <summary>
        /// The prefix is '1' when Type_user is exactly 'admin' and '2' for anything else, including
        /// null, followed by a three-digit counter. For example, a highest admin Code of '1007'
        /// gives Substring(1, 3) = '007', so 7 + 1 = 8 and the result is '1008'. If there are no
        /// rows or the max is empty, the counter starts at 1, giving '1001' or '2001'.
        /// </summary>
        public static string dtGenDocNoMax(Administrator admin) {
            string prefix = "";
            if (admin.Type_user == "admin")
            {
                prefix = "1";
            }
            else
            {
                prefix = "2";
            }
            string sql = "";
            sql = " select max(Code) mx from tbl_employee  ";
            if (admin.Type_user == "admin")
            {
                prefix = "1";
                sql = sql + " where Type_user ='admin'";
            }
            else
            {
                prefix = "2";
                sql = sql + " where Type_user ='user'";
            }
               
            // Grouping by Code leaves one row per Code, and the descending order puts the highest
            // first, which is the only row read below.
            sql = sql + " group by Code order by Code desc";
            DataTable dtDoc = new DataTable();
            dtDoc = mm.dtDataINV(sql);
            int Num = 0;
            if (dtDoc.Rows.Count > 0)
            {
                if (dtDoc.Rows[0]["mx"].ToString() == "")
                {
                    Num = 1;
                }
                else
                {
                    Num = Convert.ToInt32(dtDoc.Rows[0]["mx"].ToString().Substring(1, 3)) + 1;
                }
            }
            else
            {
                Num = 1;
            }
            return prefix + Num.ToString("000");
        }

        /// <summary>
        /// A new Code is generated on every call, but only the insert stores it. The update
        /// statement leaves the stored Code as it was.
        /// </summary>
        public static bool SaveAddUsers (Administrator admin)
        {
            admin.Code = dtGenDocNoMax(admin);
            bool blResult = false;
            if (admin.Id == 0)
            {
                
                blResult = dtSaveUser(admin, mm.GetConnectionINV());
            }
            else
            {
                blResult = dtUpdateUser(admin, mm.GetConnectionINV());
            }
            
            return blResult;
        }
        public static bool dtSaveUser(Administrator admin, SqlConnection cnn)
        {
            bool blResult = false;
            string sql = "";
            sql = " insert into tbl_employee \r\n                    (Code\r\n                   ,FirstName\r\n                   ,LastName\r\n                   ,Username\r\n                   ,Password\r\n                   ,Create_Date\r\n                   ,Create_By\r\n                   ,Update_Date\r\n                   ,Update_By\r\n                   ,Email\r\n                   ,Status\r\n                   ,Type_user) ";
            sql += " VALUES (";
            sql += mm.QT(admin.Code);
            sql += "," + mm.QT(admin.FirstName);
            sql += "," + mm.QT(admin.LastName);
            sql += "," + mm.QT(admin.Username);
            // The value MD5 returns for the password is stored, not the password as given.
            sql += "," + mm.QT(mm.MD5(admin.Password));
            sql += ",GETDATE()";
            sql += "," + mm.QT(admin.Create_By);
            sql += ",GETDATE()";
            sql += "," + mm.QT(admin.Create_By);
            sql += "," + mm.QT(admin.Email);
            sql += "," + mm.QT(admin.Status);
            sql += "," + mm.QT(admin.Type_user);
            sql += ")";

            SqlCommand cm = new SqlCommand(sql, cnn);
            try
            {
                cm.ExecuteNonQuery();
                blResult = true;
            }
            catch (Exception) {
                blResult = false;
            }
            return blResult;
        }
        /// <summary>
        /// Changes the row matching admin.Id and leaves Code and Password untouched. Create_By is
        /// written as Update_By. If the connection is not open or the statement fails, the
        /// exception is caught and false is returned.
        /// </summary>
        public static bool dtUpdateUser (Administrator admin, SqlConnection cnn)
        {
            bool blResult = false;
            string sql = "";
            sql = " update tbl_employee set ";
            sql = sql + " FirstName =" + mm.QT(admin.FirstName);
            sql = sql + ", LastName = " + mm.QT(admin.LastName);
            sql = sql + ", Username = " + mm.QT(admin.Username);
            sql = sql + ", Update_Date = GETDATE()";
            sql = sql + ", Update_By = " + mm.QT(admin.Create_By);
            sql = sql + ", Email = " + mm.QT(admin.Email);
            sql = sql + ", Status=" + mm.QT(admin.Status);
            sql = sql + ", Type_user = " + mm.QT(admin.Type_user);
            sql = sql + " where Id = " + admin.Id.ToString();
            SqlCommand cm = new SqlCommand(sql, cnn);
            try
            {
                cm.ExecuteNonQuery();
                blResult = true;
            }
            catch (Exception) {
                blResult = false;
            }
            return blResult;
        }
        public static bool DelUsers (int Id)
        {
            return dtDelUsers(Id, mm.GetConnectionINV());
        }
        /// <summary>
        /// Returns true even when no row has that Id, because a delete that affects zero rows
        /// raises no error.
        /// </summary>
        public static bool dtDelUsers (int Id, SqlConnection cnn)
        {
            string sql = "";
            bool blResult = false;
            sql = " delete from  tbl_employee where Id='"+Id.ToString()+"' ";
            SqlCommand cm = new SqlCommand(sql, cnn);
            try
            {
                cm.ExecuteNonQuery();
                blResult = true;
            }
            catch (Exception) {
                blResult = false;
            }
            return blResult;
        }

    }
}
