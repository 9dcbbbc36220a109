/*
 * Runs ReprintController against a throwaway folder tree and checks the PDFs and QR images its
 * reprint actions write. xUnit makes a new instance for each test, so the constructor runs every
 * time. It copies the report templates into a new temp folder, seeds an invoice and saves its
 * packing list, and Dispose deletes the folder afterwards. A fake HTTP context maps server paths
 * into that folder and carries a userInfo cookie, whose user name ends each output file name.
 * Actions return JSON naming the report file, which the tests open under Reports/PDF and search as
 * text.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using WebBraranexPacking.Controllers;
using Xunit;

namespace WebBraranexPacking.Tests
{
    public class ReprintTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID per instance keeps each test's files apart.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "reprint" + Guid.NewGuid().ToString("N"));
        readonly string key = "R" + DateTime.Now.Ticks % 100000000;
        readonly string docNo;
        readonly ReprintController controller;

        public ReprintTests()
        {
            string app = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries until a folder holds src/WebBraranexPacking, whose
            // templates are copied.
            while (!Directory.Exists(Path.Combine(app, "src", "WebBraranexPacking")))
            {
                app = Path.GetDirectoryName(app);
            }
            // All three folders are created under root even where there is no .rpt to copy, since
            // the actions write PDFs and QR images into them.
            foreach (string dir in new[] { "Reporting", "Reports/PDF", "Content/Assets/image/qrcode" })
            {
                Directory.CreateDirectory(Path.Combine(root, dir));
                foreach (string file in Directory.GetFiles(Path.Combine(app, "src", "WebBraranexPacking", dir), "*.rpt"))
                {
                    File.Copy(file, Path.Combine(root, dir, Path.GetFileName(file)));
                }
            }
            controller = Controller("tester");

            TestDb.Invoice(key);
            // The packing document number that the reprints below are asked for.
            docNo = MainClass.DataPacking.SavePackingList(TestDb.PackingList(key))[1];
        }

        ReprintController Controller(string userName)
        {
            ReprintController reprint = new ReprintController();
            HttpCookie cookie = new HttpCookie("userInfo");
            cookie["Name"] = "Test User";
            cookie["Email"] = "tester@example.com";
            cookie["UserName"] = userName;
            // Only Request and Server are overridden in the fake context. Other HttpContextBase
            // members throw NotImplementedException, so an action that reaches for them fails the
            // test.
            reprint.ControllerContext = new ControllerContext(new FakeContext(root, cookie), new RouteData(), reprint);
            return reprint;
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        static string RpFile(JsonResult result)
        {
            // Data is an anonymous object, so rpFile is read by reflection.
            return (string)result.Data.GetType().GetProperty("rpFile").GetValue(result.Data);
        }

        string Pdf(string rpFile)
        {
            // ASCII decoding is enough to search the PDF for plain field text; bytes above 127
            // come out as '?'.
            return File.ReadAllText(Path.Combine(root, "Reports", "PDF", rpFile + ".pdf"), Encoding.ASCII);
        }

        [Fact]
        public void MainPageIsTheReportIndexView()
        {
            ViewResult result = Assert.IsType<ViewResult>(new ReportController().Index());
            // An empty ViewName means the action returned its default view.
            Assert.Equal("", result.ViewName);
        }

        [Theory]
        [InlineData("Invoice", "invoiceList")]
        [InlineData("Packing", "packingList")]
        [InlineData("PartSheet", "partsheetList")]
        [InlineData("ShippingMark", "shippingmarkList")]
        public void ReprintListHoldsTheSavedPackingList(string action, string list)
        {
            // Each listed action takes no arguments and is called by name, so one theory covers
            // all four.
            ViewResult result = (ViewResult)typeof(ReprintController).GetMethod(action).Invoke(controller, null);

            DataRow row = ((DataTable)result.ViewData[list]).Select("invoice_no = 'INV" + key + "'").Single();
            Assert.Equal(docNo, row["DOC_NO"]);
            Assert.Equal("D" + key, row["document_no"]);
        }

        [Fact]
        public void ShippingMarkPdfListsEachPallet()
        {
            string rpFile = RpFile(controller.ReprintshppingMark("INV" + key, docNo));

            // The name is sm_, the invoice number, then the user name from the cookie.
            Assert.Equal("sm_INV" + key + "_tester", rpFile);
            string pdf = Pdf(rpFile);
            Assert.StartsWith("%PDF", pdf);
            Assert.Contains("rpt_shipping_mark.rpt", pdf);
            Assert.Contains("(INV" + key + " | MF" + key + "A | Bill " + key + " | 2 | BANGKOK, THAILAND | THAILAND | CHICAGO | PALLET | 10)", pdf);
            Assert.Contains("| MF" + key + "B | Bill " + key + " | 3 |", pdf);
        }

        [Fact]
        public void ShippingMarkOfAnInvoiceWithoutPackingIsAnEmptyReport()
        {
            string rpFile = RpFile(controller.ReprintshppingMark("NONE" + key, docNo));

            Assert.DoesNotContain("| Bill ", Pdf(rpFile));

            // another user's report, of a number with a slash: written in the reports folder, this user's kept
            Assert.Equal("sm_NONE" + key + "_er", RpFile(Controller("er").ReprintshppingMark("2026/NONE" + key, docNo)));
            Assert.StartsWith("%PDF", Pdf("sm_NONE" + key + "_er"));
            Assert.StartsWith("%PDF", Pdf(rpFile));
        }

        [Fact]
        public void PartSheetWritesAQrCodePerPalletAndItsPdf()
        {
            string rpFile = RpFile(controller.Reprintpartsheet("INV" + key, docNo));

            string[] images = Directory.GetFiles(Path.Combine(root, "Content", "Assets", "image", "qrcode")).Select(Path.GetFileName).OrderBy(n => n).ToArray();
            Assert.Equal(3, images.Length);
            // One image per pallet, three in all; sorted by name, each starts with the item's MFG
            // number and carries the user's name.
            Assert.StartsWith("MF" + key + "A000100101_tester", images[0]);
            Assert.StartsWith("MF" + key + "A000100201_tester", images[1]);
            Assert.StartsWith("MF" + key + "B000040301_tester", images[2]);
            Assert.Equal("ps_INV" + key + "_tester", rpFile);
            string pdf = Pdf(rpFile);
            Assert.Contains("qr_code_img = ~/Content/Assets/image/qrcode/MF" + key + "B000040301_tester", pdf);
            Assert.Contains("Motor B | INV" + key + " | MF" + key + "B | 4 | PCS", pdf);

            // another user's part sheet, of a number with a slash: written in the reports folder, this user's images kept
            Assert.Equal("ps_INV" + key + "_er", RpFile(Controller("er").Reprintpartsheet("2026/INV" + key, docNo)));
            Assert.StartsWith("%PDF", Pdf("ps_INV" + key + "_er"));
            // The count is still three after the second user's run.
            Assert.Equal(3, Directory.GetFiles(Path.Combine(root, "Content", "Assets", "image", "qrcode")).Length);
        }

        [Fact]
        public void TestReportIsWritten()
        {
            string rpFile = RpFile(controller.ReprintTest("x" + key));

            Assert.Equal("sm_x" + key + "_tester", rpFile);
            Assert.Contains("(rpt_test.rpt)", Pdf(rpFile));

            // another user's test report leaves this user's reports
            Controller("er").ReprintTest("x" + key);
            // The first user's PDF is still there after user er wrote a report for the same input.
            Assert.StartsWith("%PDF", Pdf(rpFile));
        }

        class FakeContext : HttpContextBase
        {
            readonly HttpRequestBase request;
            readonly HttpServerUtilityBase server;

            public FakeContext(string root, HttpCookie cookie)
            {
                request = new FakeRequest(cookie);
                server = new FakeServer(root);
            }

            public override HttpRequestBase Request { get { return request; } }
            public override HttpServerUtilityBase Server { get { return server; } }
        }

        class FakeRequest : HttpRequestBase
        {
            readonly HttpCookieCollection cookies = new HttpCookieCollection();

            public FakeRequest(HttpCookie cookie)
            {
                cookies.Add(cookie);
            }

            public override HttpCookieCollection Cookies { get { return cookies; } }
        }

        class FakeServer : HttpServerUtilityBase
        {
            readonly string root;

            public FakeServer(string root)
            {
                this.root = root;
            }

            public override string MapPath(string path)
            {
                // Leading '~' and '/' are stripped so that Path.Combine appends the path to root
                // instead of treating it as rooted: ~/Reports/PDF becomes root/Reports/PDF.
                return Path.Combine(root, path.TrimStart('~', '/'));
            }
        }
    }
}
