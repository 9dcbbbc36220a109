/*
 * Looks up active tbl_employee rows whose Username matches, with single quotes doubled and null
 * treated as empty, and whose Password equals mm.MD5 of the given password.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using WebBraranexPacking.Models;

namespace WebBraranexPacking.MainClass
{
    public class DataLogin
    {
        private static MainClass mm = new MainClass();
       
        public static DataTable Login(Login user)
        {

            string mySql = "";
            mySql = @"select * from tbl_employee 
                    where  Status='active' 
                    and Username='" + (user.Username ?? "").Replace("'", "''") + "' and Password='" + mm.MD5(user.Password) + "'";

            return mm.dtDataINV(mySql);
        }
       
    }
}
