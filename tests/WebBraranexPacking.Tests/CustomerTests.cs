/*
 * Checks the customer and company lookups of DataCustomer against rows written straight into the
 * test database. The first test builds on the customers that TestDb.Invoice seeds for a fresh key.
 * It adds a second sub code to each of the two customer codes, so the bill-to and ship-to lists
 * and the description lookups can be told apart. The second test replaces every SYSTEM_PARAMETER
 * row and checks how each company and bank query joins the DATA_CHAR columns into its output
 * fields.
 */
using System;
using System.Data;
using System.Linq;
using WebBraranexPacking.MainClass;
using Xunit;

namespace WebBraranexPacking.Tests
{
    public class CustomerTests
    {
        static string[] Ids(DataTable dt)
        {
            // IDs read here have the form code|sub code, as in 'C' + key + '|01' below.
            return dt.Rows.Cast<DataRow>().Select(r => (string)r["ID"]).ToArray();
        }

        [Fact]
        public void BillToListLeavesOutShipToCodesAndDescriptionFiltersSubCodeOfShipTo()
        {
            string key = "K" + DateTime.Now.Ticks % 1000000;
            TestDb.Invoice(key);
            TestDb.Exec("insert into CUSTOMER_MASTER (CUST_CD, CUST_SUB_CD, CUST_NAME) values ('S" + key + "', 'B', 'Ship B'), ('C" + key + "', '02', 'Bill 2')");

            Assert.Contains("C" + key + "|01", Ids(DataCustomer.CustomerList("billto")));
            Assert.DoesNotContain("S" + key + "|A", Ids(DataCustomer.CustomerList("billto")));
            Assert.Contains("S" + key + "|A", Ids(DataCustomer.CustomerList("shipto")));
            Assert.Equal("Ship " + key, DataCustomer.CustomerList("shipto").Select("ID = 'S" + key + "|A'")[0]["NAME"]);

            DataTable ship = DataCustomer.CustomerDesc("S" + key + "|A");
            Assert.Single(ship.Rows);
            Assert.Equal("Chicago", ship.Rows[0]["STATE"]);
            // Two rows for the bill-to code means its description keeps both sub codes, 01 and the
            // 02 added above. The ship-to code, with sub codes A and B, gives only A.
            Assert.Equal(2, DataCustomer.CustomerDesc("C" + key + "|01").Rows.Count);
        }

        [Fact]
        public void CompanyAndBankDataComeFromTheirSystemParameters()
        {
            // Emptying the table first makes Rows[0] of each query one of the rows inserted next,
            // whatever earlier runs left behind.
            TestDb.Exec("delete from SYSTEM_PARAMETER");
            TestDb.Exec("insert into SYSTEM_PARAMETER (KEY01, KEY02, DATA_CHAR, DATA_CHAR2, DATA_CHAR3, DATA_CHAR4, DATA_CHAR5, DATA_CHAR6) values "
                + "('COMPANY_CD', '*', 'Braranex', ' Thailand', '1 Road', ' Bangkok', '02-1', '02-2'), ('BRARANEX_BANK_INFO', '1', 'Bank 1', 'x', 'a', 'b', '5', '6'),"
                + "('BRARANEX_BANK_INFO', '2', 'Branch 2', '', '', '', '', ''), ('BRARANEX_BANK_INFO', '3', 'Address 3', 'Street', ' City', '', '', ''),"
                + "('BRARANEX_BANK_INFO', '4', 'Tel 4', '', '', '', '', ''), ('BRARANEX_BANK_INFO', '5', 'Acc ', '123', '', '', '', ''),"
                + "('BRARANEX_BANK_INFO', '6', 'Name 6', '', '', '', '', ''), ('BRARANEX_BANK_INFO', '7', 'Swift 7', '', '', '', '', '')");

            DataRow company = DataCustomer.COMPANY().Rows[0];
            Assert.Equal("Braranex", company["DATA_CHAR"]);
            Assert.Equal(" Bangkok Thailand", company["ADDRESS2"]);
            Assert.Equal("Tel. 02-1", company["Tel"]);
            Assert.Equal("Fax: 02-2", company["Fax"]);
            // Traced from the row for key 1: DATA_CHAR3 'a', DATA_CHAR4 'b' and DATA_CHAR2 'x' are
            // joined in that order into 'abx'. Likewise ADDRESS2 above is DATA_CHAR4 then
            // DATA_CHAR2, and ACCOUNT_NO joins 'Acc ' and '123'.
            Assert.Equal("abx", DataCustomer.BANK_NAME().Rows[0]["ADDRESS"]);
            Assert.Equal("Branch 2", DataCustomer.BRANCH_NAME().Rows[0]["DATA_CHAR"]);
            Assert.Equal("Street City", DataCustomer.ADDRESS().Rows[0]["ADDRESS"]);
            Assert.Equal("Tel 4", DataCustomer.TEL_NO().Rows[0]["DATA_CHAR"]);
            Assert.Equal("Acc 123", DataCustomer.ACCOUNT_NO().Rows[0]["DATA_CHAR"]);
            Assert.Equal("Name 6", DataCustomer.ACCOUNT_NAME().Rows[0]["DATA_CHAR"]);
            Assert.Equal("Swift 7", DataCustomer.SWIFT_CODE().Rows[0]["DATA_CHAR"]);
        }
    }
}
