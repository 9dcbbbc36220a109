/*
 * Runs the user and login data calls against the database. Each test saves its own users, which
 * get random names, through DataAdministrator, then checks the outcome with DataLogin.Login and
 * DataAdministrator.UserList.
 */
using System;
using System.Data;
using WebBraranexPacking.MainClass;
using WebBraranexPacking.Models;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WebBraranexPacking.Tests
{
    /// <summary>
    /// The assembly attribute above makes these tests run one at a time. They share one database,
    /// and the code test needs two admins saved back to back to get consecutive codes.
    /// </summary>
    public class UserTests
    {
        static Administrator NewUser(string type)
        {
            // The name is u plus the first 8 hex digits of a new GUID. It serves as last name,
            // username and e-mail prefix, so each test's rows can be found apart from the rest.
            string name = "u" + Guid.NewGuid().ToString("N").Substring(0, 8);
            return new Administrator { FirstName = "Somchai", LastName = name, Username = name, Password = "s3cret", Email = name + "@example.com", Status = "active", Type_user = type, Create_By = "test" };
        }

        static DataRow Find(Administrator user)
        {
            // Looks the user up by username only; Rows[0] throws if no row comes back.
            return DataAdministrator.UserList(new Administrator { Username = user.Username }).Rows[0];
        }

        [Fact]
        public void LoginFindsAnActiveUserWithTheRightPasswordOnly()
        {
            Administrator user = NewUser("user");
            Assert.True(DataAdministrator.SaveAddUsers(user));

            DataTable found = DataLogin.Login(new Login { Username = user.Username, Password = "s3cret" });
            Assert.Single(found.Rows);
            Assert.Equal(user.LastName, found.Rows[0]["LastName"]);
            // The upper-cased username still finds the user, so the name match ignores case.
            Assert.Single(DataLogin.Login(new Login { Username = user.Username.ToUpper(), Password = "s3cret" }).Rows);
            Assert.Empty(DataLogin.Login(new Login { Username = user.Username, Password = "wrong" }).Rows);
            // A username made of quotes and an always-true condition must return no row.
            Assert.Empty(DataLogin.Login(new Login { Username = "x' or '1'='1", Password = "s3cret" }).Rows);
        }

        [Fact]
        public void UsersAreListedByPartOfTheirNameUpdatedAndDeleted()
        {
            Administrator user = NewUser("user");
            Assert.True(DataAdministrator.SaveAddUsers(user));
            // Substring(2) drops the u and the first hex digit, leaving 7 of the 8 characters, so
            // part of the last name is enough to find the user.
            DataTable list = DataAdministrator.UserList(new Administrator { FirstName = user.LastName.Substring(2) });
            Assert.Single(list.Rows);
            Assert.Equal("Somchai " + user.LastName, list.Rows[0]["Name"]);
            // A search running from the end of the first name across the whole last name also
            // finds one row, matching the combined Name column.
            Assert.Single(DataAdministrator.UserList(new Administrator { FirstName = "chai " + user.LastName }).Rows);

            // With Id set, the same SaveAddUsers call changes the existing row instead of adding a
            // new one.
            user.Id = (int)list.Rows[0]["Id"];
            user.Status = "inactive";
            Assert.True(DataAdministrator.SaveAddUsers(user));
            Assert.Equal("inactive", Find(user)["Status"]);
            // Once inactive, the user can no longer log in, even with the right password.
            Assert.Empty(DataLogin.Login(new Login { Username = user.Username, Password = "s3cret" }).Rows);

            Assert.True(DataAdministrator.DelUsers(user.Id));
            Assert.Empty(DataAdministrator.UserList(new Administrator { Id = user.Id }).Rows);
        }

        [Fact]
        public void AdminCodesRunFrom1001AndUserCodesFrom2001()
        {
            Administrator admin1 = NewUser("admin"), admin2 = NewUser("admin"), user = NewUser("user");
            Assert.True(DataAdministrator.SaveAddUsers(admin1));
            Assert.True(DataAdministrator.SaveAddUsers(admin2));
            Assert.True(DataAdministrator.SaveAddUsers(user));

            string code1 = (string)Find(admin1)["Code"], code2 = (string)Find(admin2)["Code"];
            Assert.Matches("^1[0-9]{3}$", code1);
            // Two admins saved one after the other get consecutive codes, e.g. 1001 then 1002.
            Assert.Equal(int.Parse(code1) + 1, int.Parse(code2));
            Assert.Matches("^2[0-9]{3}$", (string)Find(user)["Code"]);
            // Code 1000 is never given out, so admin codes start at 1001.
            Assert.NotEqual("1000", code1);
        }
    }
}
