using System.Data;
using WebBraranexPacking.MainClass;
using WebBraranexPacking.Models;
using Xunit;

namespace WebBraranexPacking.Tests
{
    public class UserTests
    {
        [Fact]
        public void LoginFindsAnActiveUserWithTheRightPasswordOnly()
        {
            Administrator admin = new Administrator { FirstName = "Somchai", LastName = "Login", Username = "somchai", Password = "s3cret", Status = "active", Type_user = "user", Create_By = "test" };
            Assert.True(DataAdministrator.SaveAddUsers(admin));

            DataTable found = DataLogin.Login(new Login { Username = "somchai", Password = "s3cret" });
            Assert.Single(found.Rows);
            Assert.Equal("Somchai", found.Rows[0]["FirstName"]);
            Assert.Empty(DataLogin.Login(new Login { Username = "somchai", Password = "wrong" }).Rows);
        }
    }
}
