/*
 * Creates one invoice's worth of rows in the database for a given key and builds the packing list
 * model that points back at them. Invoice writes the two customers, three items with their packing
 * data and a sales order, then the invoice header and its three lines, each insert through Exec.
 * PackingList returns a SavePackingList whose invoice, document, customer, item and order codes
 * are made from the same key. A test therefore calls Invoice(key) before using PackingList(key)
 * with that key.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using WebBraranexPacking.Models;

namespace WebBraranexPacking.Tests
{
    // Rows for the tests, written through the SQL Server stand-in; each test uses its own key.
    public static class TestDb
    {
        /// <summary>
        /// One shared instance supplies the connection for every Exec call.
        /// </summary>
        static readonly MainClass.MainClass mm = new MainClass.MainClass();

        public static void Exec(string sql)
        {
            // The using block disposes the connection once the statement has run, so no connection
            // is kept between inserts.
            using (SqlConnection cnn = mm.GetConnectionINV())
            {
                new SqlCommand(sql, cnn).ExecuteNonQuery();
            }
        }

        // Invoice D{key} (INV{key}) of this month for customer C{key} shipped to S{key}|A, with
        // line 1: item {key}A, 25 pcs, 10 a box; line 2: item {key}B, 7 pcs, 4 a box; line 3: item {key}C, status '2'.
        public static void Invoice(string key)
        {
            // Date-only text in yyyy-MM-dd form, reused for the document date and for the
            // delivery, sailing and ETA dates of the header.
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            // Two customer rows: the bill-to C{key} with sub code 01 and the ship-to S{key} with
            // sub code A. PackingList names them as code|sub, so key 7 gives C7|01 and S7|A.
            Exec("insert into CUSTOMER_MASTER (CUST_CD, CUST_SUB_CD, CUST_NAME, CUST_DESC, STATE, ADDRESS1, ADDRESS2, ADDRESS3, ADDRESS4, CUST_ATTN, TELNO, FAXNO) values "
                + "('C" + key + "', '01', 'Bill " + key + "', 'Bill Desc " + key + "', 'Osaka', 'a1', 'a2', 'a3', 'a4', 'Mr Bill', '06-1', '06-2'),"
                + "('S" + key + "', 'A', 'Ship " + key + "', 'Ship Desc " + key + "', 'Chicago', 'b1', 'b2', 'b3', 'b4', 'Ms Ship', '312-1', '312-2')");
            Exec("insert into ITEM_MASTER (ITEM_NO, ITEM_DESC, ITEM_UMSR, CATG_CD, REMARKS, DATA_CHAR7) values "
                + "('" + key + "A', 'Motor A', 'PCS', 'M', 'r', ''), ('" + key + "B', 'Motor B', 'PCS', 'M', 'r', 'FAN'), ('" + key + "C', 'Motor C', 'PCS', 'M', 'r', '')");
            // Packing data per item: item A weighs 1.5 a motor, with a 100×120×50 pallet weighing
            // 20. Item B weighs 2 a motor, with a 100×100×100 pallet weighing 10. PackingList's
            // weights and measurements are worked from these figures.
            Exec("insert into EXT_PACKING_MASTER (ITEM_NO, ITEM_NO_REF, QTY_PER_BOX, WEIGHT_MOTOR, PALLET_WIDTH, PALLET_LENGHT, PALLET_HEIGHT, PALLET_WEIGHT, BOX_PER_PALLET) values "
                + "('" + key + "A', 'RA', 10, 1.5, 100, 120, 50, 20, 4), ('" + key + "B', 'RB', 4, 2, 100, 100, 100, 10, 2), ('" + key + "C', 'RC', 5, 1, 10, 10, 10, 1, 1)");
            Exec("insert into SALES_ORDER (ORDER_NO, CUST_ORDER_NO) values ('SO" + key + "', 'PO" + key + "')");
            // The header links to both customers by code, with sub code A. The document number
            // D{key} is what the line rows below use to point at it.
            Exec("insert into txn_invoice_pm (factory, document_no, document_date, invoice_no, ship_to, bill_to, cust_sub_cd, payment_term, shipping_mark, from_name, to_name, packing_type, delivery_day, sailing_on_about, eta_on_about, credit_term, currency, currency_rate, freight, insurance) values "
                + "(1, 'D" + key + "', '" + today + "', 'INV" + key + "', 'S" + key + "', 'C" + key + "', 'A', 'T/T', 'MARK', 'BANGKOK, THAILAND', 'CHICAGO', 'PALLET', '" + today + "', '" + today + "', '" + today + "', 30, 'USD', 1, 0, 0)");
            Exec("insert into txnln_invoice_pm (document_no, item_no, item_id, mfg_no, order_no, original_price, unit_price, quantity, flag, item_status) values "
                + "('D" + key + "', 1, '" + key + "A', 'MF" + key + "A', 'SO" + key + "', 2.5, 2.5, 25, '0', '0'),"
                + "('D" + key + "', 2, '" + key + "B', 'MF" + key + "B', 'SO" + key + "', 3, 3, 7, '0', '0'),"
                + "('D" + key + "', 3, '" + key + "C', 'MF" + key + "C', 'SO" + key + "', 1, 1, 9, '0', '2')");
        }

        // The packing list of Invoice(key): item A on pallets 1-2, item B on pallet 3.
        public static SavePackingList PackingList(string key)
        {
            // The line figures follow from the item data. Item A: net 25 × 1.5 = 37.5, gross 37.5
            // + 20 = 57.5, measurement 100 × 120 × 50 / 1,000,000 = 0.6. Item B: net 7 × 2 = 14,
            // gross 14 + 10 = 24, measurement 100 × 100 × 100 / 1,000,000 = 1. Item C, which has
            // status '2' on the invoice, sits on pallet 4 with quantity 0 and no weights.
            return new SavePackingList
            {
                CALCULATE = "normal", INVOICE_NO = "INV" + key, DOCUMENT_NO = "D" + key, CREATE_BY = "tester", CREATE_ID = "tester",
                CUST_CD = "C" + key + "|01", SHIP_TO_CD = "S" + key + "|A", CUST_SUB_CD = "A", SHIPPING_MARK = "MARK", FORM_NAME = "BANGKOK, THAILAND",
                TO_NAME = "CHICAGO", PACKING_TYPE = "PALLET", SAILING_NO_ABOUTS = "2026-12-20", ETA_ON_ABOUTS = "2027-01-10", DELIVERY_DAYS = "2027-01-15",
                DDU = "Y", DDU_NAME = "DDU Chicago", FOB = "N", FREIGHT = 100, INSURANCE = 5,
                PackingListDes = new List<PackingListDes>
                {
                    new PackingListDes { PALLET_NO = "1-2", ITEM_NO = key + "A", MFG_NO = "MF" + key + "A", QUANTITY = 25, NET_WEIGHT = 37.5m, GROSS_WEIGHT = 57.5m, ORDER_NO = "SO" + key, PALLET_STATUS = "0", MEASUREMENT = 0.6m },
                    new PackingListDes { PALLET_NO = "3", ITEM_NO = key + "B", MFG_NO = "MF" + key + "B", QUANTITY = 7, NET_WEIGHT = 14, GROSS_WEIGHT = 24, ORDER_NO = "SO" + key, PALLET_STATUS = "0", MEASUREMENT = 1 },
                    new PackingListDes { PALLET_NO = "4", ITEM_NO = key + "C", MFG_NO = "MF" + key + "C", QUANTITY = 0, ORDER_NO = "SO" + key, PALLET_STATUS = "0" }
                }
            };
        }
    }
}
