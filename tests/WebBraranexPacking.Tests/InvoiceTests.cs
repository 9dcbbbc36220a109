/*
 * Exercises the invoice queries and updates of DataInvoice and DataInvoiceDes on an invoice with
 * three lines, which TestDb.Invoice seeds under a new key. The list is checked by each search
 * field alone, by two fields together and with no field set. The detail queries are checked by the
 * customer, item and packing values they join in. The update tests change lines through the
 * quantity path and the packing-list path and read the status codes back. The last test compares
 * month counts before and after adding rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using WebBraranexPacking.MainClass;
using WebBraranexPacking.Models;
using Xunit;

namespace WebBraranexPacking.Tests
{
    public class InvoiceTests
    {
        static string NewKey()
        {
            // Ticks modulo 100000000 gives a number of up to eight digits, so each run writes
            // under fresh document, invoice and item codes. The prefix V keeps these keys apart
            // from those of the other test classes.
            return "V" + DateTime.Now.Ticks % 100000000;
        }

        [Fact]
        public void InvoiceListFiltersByEachFieldAndDetailJoinsCustomersItemsAndPacking()
        {
            string key = NewKey();
            TestDb.Invoice(key);
            // saved[1] is the packing document number the save assigned; the filters and joins
            // below look it up.
            string[] saved = DataPacking.SavePackingList(TestDb.PackingList(key));
            string today = DateTime.Now.ToString("yyyy-MM-dd");

            Assert.Equal("D" + key, DataInvoice.InvoiceList(new InvoiceSearch { invoice_no = "INV" + key }).Rows[0]["document_no"]);
            Assert.Equal("INV" + key, DataInvoice.InvoiceList(new InvoiceSearch { document_no = "D" + key }).Rows[0]["invoice_no"]);
            Assert.Equal(saved[1], DataInvoice.InvoiceList(new InvoiceSearch { packing_no = saved[1] }).Rows[0]["DOC_NO"]);
            // invoice_deate takes the date as yyyy-MM-dd. The seeded invoice is dated today, so it
            // is among the matches, not necessarily the only one.
            Assert.Contains(DataInvoice.InvoiceList(new InvoiceSearch { invoice_deate = today }).Select(), r => (string)r["invoice_no"] == "INV" + key);
            // Fields given together must all match: a real invoice number with a packing number
            // that no saved list has returns nothing.
            Assert.Empty(DataInvoice.InvoiceList(new InvoiceSearch { invoice_no = "INV" + key, packing_no = "PK0000" }).Rows);
            Assert.Contains(DataInvoice.InvoiceList(new InvoiceSearch()).Select(), r => (string)r["invoice_no"] == "INV" + key);

            DataRow inv = DataInvoice.dtListInvs("D" + key).Rows[0];
            Assert.Equal("Ship Desc " + key, inv["ship_name"]);
            Assert.Equal("Chicago b1 b2 b3 b4", inv["ship_address"]);
            Assert.Equal("Bill Desc " + key, inv["bill_name"]);
            Assert.Equal("Mr Bill", inv["bill_attn"]);
            Assert.Equal(saved[1], inv["doc_no"]);
            // The document date comes back as text in dd-MMM-yyyy with English month names, hence
            // the en-US culture in the expected value.
            Assert.Equal(DateTime.Now.ToString("dd-MMM-yyyy", new System.Globalization.CultureInfo("en-US")), inv["document_dates"]);
            Assert.Equal("D" + key, DataInvoice.dtListInvsEditPackingInv(saved[1]));

            DataTable lines = DataInvoiceDes.dtListInvDes("D" + key);
            Assert.Equal(3, lines.Rows.Count);
            Assert.Equal("Motor A", lines.Rows[0]["ITEM_DESC"]);
            Assert.Equal(25m, lines.Rows[0]["quantity"]);
            Assert.Equal(10m, DataInvoiceDes.dtListInvDesL("D" + key).Rows[0]["QTY_PER_BOX"]);
        }

        [Fact]
        public void QuantityZeroMarksTheLineCancelledOthersKeepTheirStatus()
        {
            string key = NewKey();
            TestDb.Invoice(key);
            Assert.True(DataInvoiceDes.UpdateInvsDesQty(new InvoiceDesQty
            {
                lastedit_by = "tester",
                InvoiceDesListQty = new List<InvoiceDesListQty>
                {
                    new InvoiceDesListQty { document_no = "D" + key, item_no = 1, item_id = key + "A", quantity = 0, unit_price = 4.25m, item_status = "0" },
                    new InvoiceDesListQty { document_no = "D" + key, item_no = 2, item_id = key + "B", quantity = 3, unit_price = 5, item_status = "0" }
                }
            }));

            DataTable lines = DataInvoiceDes.dtListInvDes("D" + key);
            // Quantity 0 turns the line's status to 1 but keeps its unit price. The line with
            // quantity 3 stays at 0, and the third line, absent from the request, keeps status 2.
            Assert.Equal("1", lines.Rows[0]["item_status"]);
            Assert.Equal(4.25m, lines.Rows[0]["unit_price"]);
            Assert.Equal(0m, lines.Rows[0]["quantity"]);
            Assert.Equal("0", lines.Rows[1]["item_status"]);
            Assert.Equal(3m, lines.Rows[1]["quantity"]);
            Assert.Equal("2", lines.Rows[2]["item_status"]);
        }

        [Fact]
        public void PackingListLinesUpdateTheInvoiceLines()
        {
            string key = NewKey();
            TestDb.Invoice(key);
            SavePackingList pl = new SavePackingList
            {
                CREATE_ID = "tester",
                InvoiceListDes = new List<InvoiceListDes> { new InvoiceListDes { DOCUMENT_NO = "D" + key, ITEM_NO = 3, ITEM_ID = key + "C", ORDER_NO = "SO2", UNIT_PRICE = 1.5m, QUANTITY = 11 } }
            };
            // dtUpdateInvsDes is handed the invoice connection by the caller, here a new one from
            // GetConnectionINV.
            Assert.True(DataInvoiceDes.dtUpdateInvsDes(pl, new MainClass.MainClass().GetConnectionINV()));

            DataRow line = DataInvoiceDes.dtListInvDes("D" + key).Rows[2];
            Assert.Equal("SO2", line["order_no"]);
            Assert.Equal(11m, line["quantity"]);
            // UNIT_PRICE of the packing-list line lands in original_price, and the line's status
            // is set back to 0.
            Assert.Equal(1.5m, line["original_price"]);
            Assert.Equal("0", line["item_status"]);
        }

        [Fact]
        public void CountsTakeOnlyThisMonth()
        {
            // Counts are read before seeding and only the differences are asserted, since the
            // database keeps rows from earlier runs.
            int invoices = DataInvoice.dtInvoiceCount(), packings = DataPacking.dtPackingCount();
            string key = NewKey();
            TestDb.Invoice(key);
            // An invoice with an old document date is added too; it must not raise the count,
            // which covers the current month only.
            TestDb.Exec("insert into txn_invoice_pm (document_no, document_date, invoice_no) values ('O" + key + "', '2020-01-15', 'OLD" + key + "')");
            DataPacking.SavePackingList(TestDb.PackingList(key));

            Assert.Equal(invoices + 1, DataInvoice.dtInvoiceCount());
            Assert.Equal(packings + 1, DataPacking.dtPackingCount());
        }
    }
}
