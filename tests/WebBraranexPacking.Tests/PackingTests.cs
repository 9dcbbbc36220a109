/*
 * Covers building, saving, updating and printing packing lists with DataPacking, each test on its
 * own invoice from TestDb.Invoice. Saved lines are read back straight from EXT_PACKING_LIST
 * through the PM connection, one row per pallet. The default list from TestDb.PackingList puts
 * item A on the pallet range 1-2 and item B on pallet 3. The row counts and pallet numbers below
 * rely on that layout.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using WebBraranexPacking.MainClass;
using WebBraranexPacking.Models;
using Xunit;

namespace WebBraranexPacking.Tests
{
    public class PackingTests
    {
        static string NewKey()
        {
            return "P" + DateTime.Now.Ticks % 100000000;
        }

        static DataRow[] Rows(string docNo)
        {
            // Sorting by PALLET_NO gives the asserts a fixed order. A range such as 1-3 is saved
            // as one row per pallet, so a list can yield more rows than it has lines.
            DataTable dt = new MainClass.MainClass().dtDataPM("select * from EXT_PACKING_LIST where DOC_NO = '" + docNo + "' order by PALLET_NO");
            return dt.Select();
        }

        [Fact]
        public void BuilderDataGivesBoxesFromQuantityPerBox()
        {
            string key = NewKey();
            TestDb.Invoice(key);

            DataTable dt = DataPacking.dtListPackigInvDes("D" + key);
            Assert.Equal(2, dt.Rows.Count);
            // Expected values are boxed objects compared with Equals, so they also pin the column
            // types: 25m matches only a decimal. Row 0 traced: 25 pieces at 10 per box give 2 full
            // boxes (box_no), 20 pieces in them (box_qty) and 5 over (qty_box). Row 1 reads the
            // same way: one box of 4 and 3 over.
            Assert.Equal(new object[] { 25m, 2m, 20m, 5m, 0.6m }, new[] { "total_qty", "box_no", "box_qty", "qty_box", "MEASUREMENT" }.Select(c => dt.Rows[0][c]));
            Assert.Equal(new object[] { 1m, 4m, 3m }, new[] { "box_no", "box_qty", "qty_box" }.Select(c => dt.Rows[1][c]));
            Assert.Equal("PO" + key, dt.Rows[0]["CUST_ORDER_NO"]);
            // dtListPackigInvDes1 returns all three invoice lines, where the builder query above
            // returns two.
            Assert.Equal(3, DataPacking.dtListPackigInvDes1("D" + key).Rows.Count);

            // less than a box: one box of QTY_PER_BOX and nothing left over; a cancelled line left out
            TestDb.Exec("update txnln_invoice_pm set quantity = 3 where document_no = 'D" + key + "' and item_no = 2");
            TestDb.Exec("update txnln_invoice_pm set item_status = '1' where document_no = 'D" + key + "' and item_no = 1");
            Assert.Equal(2, DataPacking.dtListPackigInvDes("D" + key).Rows.Count);
            DataTable recal = DataPacking.dtListPackigInvDesRecal("D" + key);
            Assert.Single(recal.Rows);
            // Convert.ToDecimal accepts whatever numeric type the recalculated columns come back
            // as.
            Assert.Equal(new[] { 1m, 4m, 0m }, new[] { "box_no", "box_qty", "qty_box" }.Select(c => Convert.ToDecimal(recal.Rows[0][c])));
        }

        [Fact]
        public void SaveNumbersTheListSplitsPalletRangesAndSkipsEmptyLines()
        {
            string key = NewKey();
            TestDb.Invoice(key);
            // The number offered before any save; the save below must use this same one.
            string next = DataPacking.dtGenDocNo("D" + key);
            Assert.False(DataPacking.chk_packing_doc_no("D" + key));
            Assert.StartsWith("PK" + DateTime.Now.ToString("yyMM", new CultureInfo("en-US")), next);

            // 20 pcs over pallets 1-3: QTY decimal(18,2) holds 6.67 on each pallet
            SavePackingList pl = TestDb.PackingList(key);
            pl.PackingListDes[0].QUANTITY = 20;
            pl.PackingListDes[0].PALLET_NO = "1-3";
            pl.PackingListDes[1].PALLET_NO = "4";
            string[] saved = DataPacking.SavePackingList(pl);
            Assert.Equal(new[] { "true", next, "INV" + key, "D" + key }, saved);
            DataRow[] rows = Rows(next);
            Assert.Equal(new[] { 1, 2, 3, 4 }, rows.Select(r => (int)r["PALLET_NO"]));
            // 20 over three pallets is 6.666..., stored as 6.67 on each. QUANTITY keeps the line's
            // full 20 on the row, and the single pallet 4 holds 7.
            Assert.Equal(new[] { 6.67m, 6.67m, 6.67m, 7m }, rows.Select(r => (decimal)r["QTY"]));
            Assert.Equal(20m, rows[0]["QUANTITY"]);
            Assert.Equal("C" + key, rows[0]["CUST_CD"]);
            Assert.Equal("S" + key, rows[0]["SHIP_TO_CD"]);
            Assert.True(DataPacking.chk_packing_doc_no("D" + key));
            // Once a list exists for the document, dtGenDocNo returns that list's number instead
            // of a new one.
            Assert.Equal(next, DataPacking.dtGenDocNo("D" + key));

            string other = NewKey();
            TestDb.Invoice(other);
            // From index 6 on is the running number after 'PK' and the four-digit yyMM. The next
            // invoice's list gets that number plus one, and saving again for the first invoice
            // reuses its number.
            Assert.Equal(int.Parse(next.Substring(6)) + 1, int.Parse(DataPacking.SavePackingList(TestDb.PackingList(other))[1].Substring(6)));
            Assert.Equal(next, DataPacking.SavePackingList(TestDb.PackingList(key))[1]);
        }

        [Fact]
        public void SaveOfOnlyEmptyLinesFailsAndLeavesTheInvoiceAlone()
        {
            string key = NewKey();
            TestDb.Invoice(key);
            SavePackingList pl = TestDb.PackingList(key);
            pl.PackingListDes.ForEach(d => d.QUANTITY = 0);

            string[] saved = DataPacking.SavePackingList(pl);
            // With every quantity 0 the save reports false. saved[1] still holds a number, but no
            // rows exist under it and the invoice's ddu stays null.
            Assert.Equal("false", saved[0]);
            Assert.Empty(Rows(saved[1]));
            Assert.Equal(DBNull.Value, DataInvoice.dtListInvs("D" + key).Rows[0]["ddu"]);
        }

        [Fact]
        public void SaveWithItsNumberReplacesTheRowsAndUpdatesTheInvoice()
        {
            string key = NewKey();
            TestDb.Invoice(key);
            string docNo = DataPacking.SavePackingList(TestDb.PackingList(key))[1];

            SavePackingList pl = TestDb.PackingList(key);
            pl.DOC_NO = docNo;
            pl.PackingListDes.RemoveAt(1);
            pl.InvoiceListCancel = new List<InvoiceListCancel> { new InvoiceListCancel { item_no = 2, item_id = key + "B" } };
            Assert.Equal("true", DataPacking.SavePackingList(pl)[0]);
            // Two rows, for pallets 1 and 2 of the one line kept, show that the save replaced the
            // earlier three rows instead of adding to them.
            Assert.Equal(2, Rows(docNo).Length);

            DataRow inv = DataInvoice.dtListInvs("D" + key).Rows[0];
            // The save also writes the list's shipping fields (ddu, ddu_name, freight, sailing
            // date) onto the invoice, and the cancelled item 2 gets status 1 and quantity 0.
            Assert.Equal("Y", inv["ddu"]);
            Assert.Equal("DDU Chicago", inv["ddu_name"]);
            Assert.Equal(100m, inv["freight"]);
            Assert.Equal("20-Dec-2026", inv["sailing_on_abouts"]);
            DataRow line = DataInvoiceDes.dtListInvDes("D" + key).Rows[1];
            Assert.Equal("1", line["item_status"]);
            Assert.Equal(0m, line["quantity"]);

            pl.CALCULATE = "recalculate";
            // With CALCULATE set to recalculate, the same cancel gives status 2 instead of 1.
            Assert.True(DataInvoice.dtUpdateInvsCanc(pl, new MainClass.MainClass().GetConnectionINV()));
            Assert.Equal("2", DataInvoiceDes.dtListInvDes("D" + key).Rows[1]["item_status"]);
        }

        [Fact]
        public void UpdateSetsEachPalletOfTheItemAndLeavesTheOthers()
        {
            string key = NewKey();
            TestDb.Invoice(key);
            SavePackingList pl = TestDb.PackingList(key);
            pl.DOC_NO = DataPacking.SavePackingList(pl)[1];
            pl.PackingListDes = new List<PackingListDes> { new PackingListDes { PALLET_NO = "1-2", ITEM_NO = key + "A", MFG_NO = "M", QUANTITY = 30, PALLET_STATUS = "2" } };

            // The line's pallet range 1-2 and ITEM_NO, which holds the item id here, pick the rows
            // to change. Pallet 3 of item B keeps its MFG_NO and quantity 7.
            Assert.True(DataPacking.dtUpatePackingList(pl, new MainClass.MainClass().GetConnectionPM()));
            DataRow[] rows = Rows(pl.DOC_NO);
            Assert.Equal(new[] { 1, 2, 3 }, rows.Select(r => (int)r["PALLET_NO"]));
            Assert.Equal(new[] { "M", "M", "MF" + key + "B" }, rows.Select(r => (string)r["MFG_NO"]));
            Assert.Equal(new[] { 30m, 30m, 7m }, rows.Select(r => (decimal)r["QUANTITY"]));
        }

        [Fact]
        public void PrintDataGivesTheSavedListWeightsAndMeasurements()
        {
            string key = NewKey();
            TestDb.Invoice(key);
            string docNo = DataPacking.SavePackingList(TestDb.PackingList(key))[1];

            DataTable print = DataPacking.dtListPackigPrint(docNo);
            // The print queries are checked on one saved list: per-pallet header rows, per-item
            // sums, weights per pallet and document totals, and the invoice print split by motor
            // group. The sailing date here is formatted with slashes, unlike the dashes of the
            // invoice query.
            Assert.Equal(new object[] { 1, 2, "Ship Desc " + key, "20/Dec/2026" }, new[] { "PALLET_NO", "BOX_NO", "SHIP_NAME", "SAILING_ON_ABOUTS" }.Select(c => print.Rows[0][c]));
            DataTable des = DataPacking.dtListPackigPrintDes(docNo, "D" + key);
            Assert.Equal(new object[] { 1, 25m, 1.2m, 41m }, new[] { "ITEM_ID", "ITEM_QUANTITY", "SUM_MEASUREMENT", "SUM_QUANTITY" }.Select(c => des.Rows[0][c]));
            Assert.Equal(new object[] { 3, 3, 24m }, new[] { "PALLET_NO", "BOX_NO", "GROSS_WEIGHT" }.Select(c => DataPacking.dtListPackigNetWGrossW(docNo, "D" + key).Rows[1][c]));
            DataTable desNew = DataPacking.dtListPackigPrintDesNew(docNo, "D" + key);
            Assert.Equal(new object[] { 1, 2, 75m, 3 }, new[] { "PALLET_NO", "BOX_NO", "SUM_NET_WEIGHT", "COUNT_PALLET" }.Select(c => desNew.Rows[0][c]));
            Assert.Equal(81.5m, DataPacking.dtPackigSum_gross(docNo, "D" + key));
            Assert.Equal(2.2m, DataPacking.dtPackigsum_measurement(docNo, "D" + key));

            DataTable inv = DataInvoice.dtListInvoicePrint("INV" + key, "D" + key, docNo);
            Assert.Equal(new object[] { 37.5m, 57.5m, 1, 2, "RESIN PACKED MOTOR" }, new[] { "net_weight", "gross_weight", "min_pallet", "max_pallet", "group_motor" }.Select(c => inv.Rows[0][c]));
            Assert.Equal("FAN", inv.Rows[1]["group_motor"]);
        }

        [Fact]
        public void OverflowPalletsOfStatusTwoAreListedApart()
        {
            string key = NewKey();
            TestDb.Invoice(key);
            SavePackingList pl = TestDb.PackingList(key);
            pl.PackingListDes[1].PALLET_STATUS = "2";
            pl.PackingListDes[1].QUANTITY = 2;
            string docNo = DataPacking.SavePackingList(pl)[1];

            DataTable doc = DataPacking.dtListPackigInvDesDoc("D" + key);
            DataRow over = doc.Select("PALLET_STATUS = '2'").Single();
            // Item B then shows up twice: a status-2 row for pallet 3 with the 2 overflow pieces,
            // and a status-0 row with 5. dtListPackigInvDesDocOrver returns only the overflow row.
            Assert.Equal(new object[] { 3, 3, 2m }, new[] { "p_no_start", "p_no_end", "total_qty" }.Select(c => over[c]));
            Assert.Equal(5m, doc.Select("item_id = '" + key + "B' and PALLET_STATUS = '0'").Single()["total_qty"]);
            Assert.Equal(2m, DataPacking.dtListPackigInvDesDocOrver("D" + key).Rows.Cast<DataRow>().Single()["total_qty"]);
        }
    }
}
