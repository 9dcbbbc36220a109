/*
 * Carries user account data. Administrator is the object the DataAdministrator methods read, where
 * Id 0 means a new record or no filter. SearchUser holds search criteria under lower-case names.
 */
using System;
namespace WebBraranexPacking.Models
{
    public class Administrator
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public DateTime? Create_Date { get; set; }
        public string Create_By { get; set; }
        public DateTime? Update_Date { get; set; }
        public string Update_By { get; set; }
        public string Email { get; set; }
        public string Status { get; set; }
        public string Type_user { get; set; }
        /// <summary>
        /// This string date is what UserList compares with Create_Date; the nullable Create_Date
        /// property is a separate value.
        /// </summary>
        public string createdate { get; set; }

        public string name { get; set; }
    }
    public class SearchUser
    {
        public int id { get; set; }
        public string name { get; set; }
        public string username { get; set; }
        public string createdate { get; set; }

        public string typeuser { get; set; }
    }
    

    
}
