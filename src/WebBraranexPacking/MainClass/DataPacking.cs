/*
 * Builds and runs the SQL behind packing lists made from invoices. It reads invoice lines joined
 * to item and packing master data to propose box and pallet figures, writes one EXT_PACKING_LIST
 * row per pallet, and returns the datasets used to print packing lists, shipping marks and part
 * sheets. Every query is concatenated text with values passed through mm.QT, read through
 * mm.dtDataINV or mm.dtDataPM; writes run SqlCommand on a connection the caller supplies.
 * SavePackingList drives a save: it picks or generates a DOC_NO, clears earlier rows when editing,
 * inserts the pallets, then calls the DataInvoice update methods.
 */
using QRCoder;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Web;
using WebBraranexPacking.Models;

namespace WebBraranexPacking.MainClass
{
    /// <summary>
    /// Every member is static, so callers use it without an instance; the only state is the shared
    /// mm field.
    /// </summary>
    public class DataPacking
    {
        /// <summary>
        /// One MainClass instance is shared by every call in the process, and each query here is
        /// built and run through it, so any state it keeps is shared across requests.
        /// </summary>
        private static  MainClass mm = new MainClass();
        /// <summary>
        /// Lists the lines of one invoice document, summed per line key, with suggested box counts
        /// and pallet data for starting a new packing list. inv is compared with document_no, not
        /// with invoice_no. Lines with item_status '2' are left out, but status '1' lines stay in,
        /// unlike the Recal and Doc variants. The inner joins drop any line whose item has no
        /// ITEM_MASTER or EXT_PACKING_MASTER row, or whose document has no header in
        /// txn_invoice_pm.
        /// </summary>
        public static DataTable dtListPackigInvDes(string inv)
        {
            string sql = "";

        // box_no is the number of full boxes, raised to 1 when the total is under one box. box_qty
        // is box_no times QTY_PER_BOX, and qty_box is the positive remainder or 0. With
        // QTY_PER_BOX 100, a total of 250 gives 2, 200 and 50. A total of 40 gives 1, 100 and 0,
        // because 40-100 is negative. With QTY_PER_BOX 0 the first two are 0 and qty_box becomes
        // the whole total. MEASUREMENT is width×length×height divided by 1,000,000, so 100×120×150
        // gives 1.8.
        sql = " SELECT \r\n" +
"                     t1.document_no\r\n" +
"                    ,t1.item_no\r\n" +
"                    ,t1.item_id\r\n" +
"                    ,t1.mfg_no\r\n" +
"                    ,t1.order_no\r\n" +
"                    ,t1.original_price\r\n" +
"                    ,t1.unit_price\r\n" +
"                    ,SUM(t1.quantity) as total_qty\r\n" +
"                    ,case when t3.QTY_PER_BOX  <> 0\r\n" +
"\t\t\t\t\tthen  \r\n" +
"\t\t\t\t\t(case when FLOOR((sum(t1.quantity )/ t3.QTY_PER_BOX )) = 0\r\n" +
"                     then 1 else FLOOR((sum(t1.quantity )/ t3.QTY_PER_BOX )) end)\r\n" +
"\t\t\t\t\telse 0 end as box_no\r\n" +
"\t\t\t\t\t,case when t3.QTY_PER_BOX  <> 0\r\n" +
"\t\t\t\t\tthen  \r\n" +
"\t\t\t\t\t(case when FLOOR((sum(t1.quantity )/ t3.QTY_PER_BOX )) = 0\r\n" +
"                     then 1 *t3.QTY_PER_BOX else FLOOR((sum(t1.quantity )/ t3.QTY_PER_BOX ))*t3.QTY_PER_BOX end)\r\n" +
"\t\t\t\t\telse 0 end as box_qty\r\n" +
"\t\t\t\t\t,\r\n" +
"\t\t\t\t\tcase when SUM(t1.quantity) - (case when t3.QTY_PER_BOX  <> 0\r\n" +
"\t\t\t\t\tthen  \r\n" +
"\t\t\t\t\t(case when FLOOR((sum(t1.quantity )/ t3.QTY_PER_BOX )) = 0\r\n" +
"                     then 1 *t3.QTY_PER_BOX else FLOOR((sum(t1.quantity )/ t3.QTY_PER_BOX ))*t3.QTY_PER_BOX end)\r\n" +
"\t\t\t\t\telse 0 end) > 0 then \r\n" +
"\t\t\t\t\tAbs(SUM(t1.quantity) - (case when t3.QTY_PER_BOX  <> 0\r\n" +
"\t\t\t\t\tthen  \r\n" +
"\t\t\t\t\t(case when FLOOR((sum(t1.quantity )/ t3.QTY_PER_BOX )) = 0\r\n" +
"                     then 1 *t3.QTY_PER_BOX else FLOOR((sum(t1.quantity )/ t3.QTY_PER_BOX ))*t3.QTY_PER_BOX end)\r\n" +
"\t\t\t\t\telse 0 end))\r\n" +
"\t\t\t\t\telse 0 end\r\n" +
"\t\t\t\t\tas qty_box\r\n" +
"                    ,t3.QTY_PER_BOX\r\n" +
"                    ,t1.flag\r\n" +
"                    ,t2.ITEM_DESC\r\n" +
"                    ,t2.ITEM_UMSR \r\n" +
"                    ,t2.REMARKS\r\n" +
"                    ,t3.ITEM_NO_REF\r\n" +
"                    ,t3.WEIGHT_MOTOR\r\n" +
"                    ,t3.PALLET_WIDTH\r\n" +
"                    ,t3.PALLET_LENGHT\r\n" +
"                    ,t3.PALLET_HEIGHT\r\n" +
"                    ,t3.PALLET_WEIGHT\r\n" +
"                    ,t3.BOX_PER_PALLET\r\n" +
"                    ,((t3.PALLET_WIDTH*t3.PALLET_LENGHT*t3.PALLET_HEIGHT )/1000000)as MEASUREMENT\r\n" +
"                    ,t4.invoice_no\r\n" +
"                    ,CASE\r\n" +
"\t\t\t\t\t\tWHEN t5.CUST_ORDER_NO IS NULL THEN ''\r\n" +
"\t\t\t\t\t\tELSE t5.CUST_ORDER_NO\r\n" +
"\t\t\t\t\tEND as CUST_ORDER_NO\r\n" +
"                    ,t1.item_status\r\n" +
"                    FROM txnln_invoice_pm as t1\r\n" +
"                    inner join PM.dbo.ITEM_MASTER as t2 on t1.item_id= t2.ITEM_NO\r\n" +
"                    inner join PM.dbo.EXT_PACKING_MASTER as t3 on t1.item_id=t3.ITEM_NO\r\n" +
"                    inner join NSTDWH.dbo.txn_invoice_pm as t4 on t1.document_no=t4.document_no\r\n" +
"                    left join PM.dbo.SALES_ORDER as t5 on t1.ORDER_NO=t5.ORDER_NO\r\n" +
"                    where t1.document_no=" + mm.QT(inv) + " and t1.item_status not in('2')\r\n" +
"                    group by  t1.document_no\r\n" +
"                        ,t1.item_no\r\n" +
"                        ,t1.item_id\r\n" +
"                        ,t1.mfg_no\r\n" +
"                        ,t1.order_no\r\n" +
"                        ,t1.original_price\r\n" +
"                        ,t1.unit_price\r\n" +
"                        ,t1.flag\r\n" +
"                        ,t2.ITEM_DESC\r\n" +
"                        ,t2.ITEM_UMSR \r\n" +
"                        ,t2.REMARKS\r\n" +
"                        ,t3.ITEM_NO_REF\r\n" +
"                        ,t3.WEIGHT_MOTOR\r\n" +
"                        ,t3.QTY_PER_BOX\r\n" +
"                        ,t3.PALLET_WIDTH\r\n" +
"                        ,t3.PALLET_LENGHT\r\n" +
"                        ,t3.PALLET_HEIGHT\r\n" +
"                        ,t3.PALLET_WEIGHT\r\n" +
"                        ,t3.BOX_PER_PALLET\r\n" +
"                        ,t4.invoice_no\r\n" +
"                        ,t5.CUST_ORDER_NO\r\n" +
"                        ,t1.item_status\r\n" +
"                        order by t1.item_no";   


            // The left join on SALES_ORDER keeps lines with no matching order, and their
            // CUST_ORDER_NO comes back as an empty string instead of NULL. txnln_invoice_pm is
            // unqualified, so it resolves in whichever database mm.dtDataINV connects to; rows
            // come back ordered by item_no.
            return mm.dtDataINV(sql);
        }

        /// <summary>
        /// Returns the same columns and box rules as dtListPackigInvDes, but also drops lines with
        /// item_status '1'. It joins the header table txn_invoice_pm without a database prefix, so
        /// both invoice tables resolve in the database mm.dtDataINV connects to. As there, 250
        /// units at 100 per box give box_no 2, box_qty 200 and qty_box 50.
        /// </summary>
        public static DataTable dtListPackigInvDesRecal(string inv)
        {
            string sql = "";
// The GROUP BY lists every non-aggregated column, so lines under one item_no that differ in price,
// flag or status come back as separate rows, each with its own SUM(quantity).
sql = " SELECT \r\n" +
"                     t1.document_no\r\n" +
"                    ,t1.item_no\r\n" +
"                    ,t1.item_id\r\n" +
"                    ,t1.mfg_no\r\n" +
"                    ,t1.order_no\r\n" +
"                    ,t1.original_price\r\n" +
"                    ,t1.unit_price\r\n" +
"                    ,SUM(t1.quantity) as total_qty\r\n" +
"                    ,case when t3.QTY_PER_BOX  <> 0\r\n" +
"\t\t\t\t\tthen  \r\n" +
"\t\t\t\t\t(case when FLOOR((sum(t1.quantity )/ t3.QTY_PER_BOX )) = 0\r\n" +
"                     then 1 else FLOOR((sum(t1.quantity )/ t3.QTY_PER_BOX )) end)\r\n" +
"\t\t\t\t\telse 0 end as box_no\r\n" +
"\t\t\t\t\t,case when t3.QTY_PER_BOX  <> 0\r\n" +
"\t\t\t\t\tthen  \r\n" +
"\t\t\t\t\t(case when FLOOR((sum(t1.quantity )/ t3.QTY_PER_BOX )) = 0\r\n" +
"                     then 1 *t3.QTY_PER_BOX else FLOOR((sum(t1.quantity )/ t3.QTY_PER_BOX ))*t3.QTY_PER_BOX end)\r\n" +
"\t\t\t\t\telse 0 end as box_qty\r\n" +
"\t\t\t\t\t,\r\n" +
"\t\t\t\t\tcase when SUM(t1.quantity) - (case when t3.QTY_PER_BOX  <> 0\r\n" +
"\t\t\t\t\tthen  \r\n" +
"\t\t\t\t\t(case when FLOOR((sum(t1.quantity )/ t3.QTY_PER_BOX )) = 0\r\n" +
"                     then 1 *t3.QTY_PER_BOX else FLOOR((sum(t1.quantity )/ t3.QTY_PER_BOX ))*t3.QTY_PER_BOX end)\r\n" +
"\t\t\t\t\telse 0 end) > 0 then \r\n" +
"\t\t\t\t\tAbs(SUM(t1.quantity) - (case when t3.QTY_PER_BOX  <> 0\r\n" +
"\t\t\t\t\tthen  \r\n" +
"\t\t\t\t\t(case when FLOOR((sum(t1.quantity )/ t3.QTY_PER_BOX )) = 0\r\n" +
"                     then 1 *t3.QTY_PER_BOX else FLOOR((sum(t1.quantity )/ t3.QTY_PER_BOX ))*t3.QTY_PER_BOX end)\r\n" +
"\t\t\t\t\telse 0 end))\r\n" +
"\t\t\t\t\telse 0 end\r\n" +
"\t\t\t\t\tas qty_box\r\n" +
"                    ,t3.QTY_PER_BOX\r\n" +
"                    ,t1.flag\r\n" +
"                    ,t2.ITEM_DESC\r\n" +
"                    ,t2.ITEM_UMSR \r\n" +
"                    ,t2.REMARKS\r\n" +
"                    ,t3.ITEM_NO_REF\r\n" +
"                    ,t3.WEIGHT_MOTOR\r\n" +
"                    ,t3.PALLET_WIDTH\r\n" +
"                    ,t3.PALLET_LENGHT\r\n" +
"                    ,t3.PALLET_HEIGHT\r\n" +
"                    ,t3.PALLET_WEIGHT\r\n" +
"                    ,t3.BOX_PER_PALLET\r\n" +
"                    ,((t3.PALLET_WIDTH*t3.PALLET_LENGHT*t3.PALLET_HEIGHT )/1000000)as MEASUREMENT\r\n" +
"                    ,t4.invoice_no\r\n" +
"                    ,CASE\r\n" +
"\t\t\t\t\t\tWHEN t5.CUST_ORDER_NO IS NULL THEN ''\r\n" +
"\t\t\t\t\t\tELSE t5.CUST_ORDER_NO\r\n" +
"\t\t\t\t\tEND as CUST_ORDER_NO\r\n" +
"                    ,t1.item_status\r\n" +
"                    FROM txnln_invoice_pm as t1\r\n" +
"                    inner join PM.dbo.ITEM_MASTER as t2 on t1.item_id= t2.ITEM_NO\r\n" +
"                    inner join PM.dbo.EXT_PACKING_MASTER as t3 on t1.item_id=t3.ITEM_NO\r\n" +
"                    inner join txn_invoice_pm as t4 on t1.document_no=t4.document_no\r\n" +
"                    left join PM.dbo.SALES_ORDER as t5 on t1.ORDER_NO=t5.ORDER_NO\r\n" +
"                    where t1.document_no=" + mm.QT(inv) + " and t1.item_status not in('1','2')\r\n" +
"                    group by  t1.document_no\r\n" +
"                        ,t1.item_no\r\n" +
"                        ,t1.item_id\r\n" +
"                        ,t1.mfg_no\r\n" +
"                        ,t1.order_no\r\n" +
"                        ,t1.original_price\r\n" +
"                        ,t1.unit_price\r\n" +
"                        ,t1.flag\r\n" +
"                        ,t2.ITEM_DESC\r\n" +
"                        ,t2.ITEM_UMSR \r\n" +
"                        ,t2.REMARKS\r\n" +
"                        ,t3.ITEM_NO_REF\r\n" +
"                        ,t3.WEIGHT_MOTOR\r\n" +
"                        ,t3.QTY_PER_BOX\r\n" +
"                        ,t3.PALLET_WIDTH\r\n" +
"                        ,t3.PALLET_LENGHT\r\n" +
"                        ,t3.PALLET_HEIGHT\r\n" +
"                        ,t3.PALLET_WEIGHT\r\n" +
"                        ,t3.BOX_PER_PALLET\r\n" +
"                        ,t4.invoice_no\r\n" +
"                        ,t5.CUST_ORDER_NO\r\n" +
"                        ,t1.item_status\r\n" +
"                        order by t1.item_no";

            return mm.dtDataINV(sql);
        }

        /// <summary>
        /// Rebuilds the editing view of a document that already has packing rows. The first part
        /// gives each invoice line its current pallet range and weights; the second adds one row
        /// for each PALLET_STATUS 2 packing row. Lines with item_status '1' or '2' are excluded.
        /// UNION joins the parts and also removes rows identical in every column. The result is
        /// ordered by first pallet, then item_no.
        /// </summary>
        public static DataTable dtListPackigInvDesDoc(string doc)
        {
            // The status 2 QUANTITY lookups are scalar subqueries, so SQL Server raises an error
            // if one document and item have more than one status 2 row; the query depends on there
            // being at most one. box_no, box_qty and qty_box are still computed from the raw
            // SUM(quantity), not from the reduced total_qty.
            string sql = "";

            sql = "    SELECT \r\n" +
"                     t1.document_no\r\n" +
"                    ,t1.item_no\r\n" +
"                    ,t1.item_id\r\n" +
"                    ,t1.mfg_no\r\n" +
"                    ,t1.order_no\r\n" +
"                    ,t1.original_price\r\n" +
"                    ,t1.unit_price\r\n" +
"                    --,SUM(t1.quantity) as total_qty\r\n\r\n" +
"\t\t\t\t\t,ISNULL((select min(t6.PALLET_NO) from [PM].[dbo].[EXT_PACKING_LIST] as t6 where t6.DOCUMENT_NO = t1.document_no and t6.ITEM_NO =t1.item_id and t6.PALLET_STATUS <> 2 ) ,0 ) as p_no_start\r\n" +
"\t\t\t\t\t,ISNULL((select max(t7.PALLET_NO) from [PM].[dbo].[EXT_PACKING_LIST] as t7 where t7.DOCUMENT_NO = t1.document_no and t7.ITEM_NO =t1.item_id and t7.PALLET_STATUS <> 2 ) ,0 )as p_no_end\r\n" +
"\t\t\t\t\t ,ISNULL((select max(NET_WEIGHT) from [PM].[dbo].[EXT_PACKING_LIST] as t6 where t6.DOCUMENT_NO = t1.document_no and t6.ITEM_NO =t1.item_id and t6.PALLET_STATUS <> 2 ) ,0 )as NET_WEIGHT\r\n" +
"\t\t\t\t\t ,ISNULL((select max(GROSS_WEIGHT) from [PM].[dbo].[EXT_PACKING_LIST] as t6 where t6.DOCUMENT_NO = t1.document_no and t6.ITEM_NO =t1.item_id and t6.PALLET_STATUS <> 2 ),0 )  as GROSS_WEIGHT\r\n" +
"\t\t\t\t\t,(case when t1.item_no = (select max(t8.item_no) from NSTDWH.dbo.txnln_invoice_pm as t8 where t8.DOCUMENT_NO = t1.document_no and t8.item_id =t1.item_id  )\r\n" +
"                     then  \r\n" +
"\t\t\t\t\t\t (case when (select QUANTITY from [PM].[dbo].[EXT_PACKING_LIST] as t9 where t9.DOCUMENT_NO = t1.document_no and t9.ITEM_NO =t1.item_id and t9.PALLET_STATUS = 2 ) is NULL\r\n" +
"\t\t\t\t\t\t then  SUM(t1.quantity) \r\n" +
"\t\t\t\t\t\t else SUM(t1.quantity)  - (select QUANTITY from [PM].[dbo].[EXT_PACKING_LIST] as t9 where t9.DOCUMENT_NO = t1.document_no and t9.ITEM_NO =t1.item_id and t9.PALLET_STATUS = 2 ) end\r\n" +
"\t\t\t\t\t\t )\r\n" +
"\r\n" +
"\t\t\t\t\t else SUM(t1.quantity) end) as total_qty\r\n" +
"\r\n" +
"\r\n" +
"                    ,case when t3.QTY_PER_BOX  <> 0\r\n" +
"\t\t\t\t\tthen  \r\n" +
"\t\t\t\t\t(case when FLOOR((sum(t1.quantity )/ t3.QTY_PER_BOX )) = 0\r\n" +
"                     then 1 else FLOOR((sum(t1.quantity )/ t3.QTY_PER_BOX )) end)\r\n" +
"\t\t\t\t\telse 0 end as box_no\r\n" +
"\t\t\t\t\t,case when t3.QTY_PER_BOX  <> 0\r\n" +
"\t\t\t\t\tthen  \r\n" +
"\t\t\t\t\t(case when FLOOR((sum(t1.quantity )/ t3.QTY_PER_BOX )) = 0\r\n" +
"                     then 1 *t3.QTY_PER_BOX else FLOOR((sum(t1.quantity )/ t3.QTY_PER_BOX ))*t3.QTY_PER_BOX end)\r\n" +
"\t\t\t\t\telse 0 end as box_qty\r\n" +
"\t\t\t\t\t,\r\n" +
"\t\t\t\t\tcase when SUM(t1.quantity) - (case when t3.QTY_PER_BOX  <> 0\r\n" +
"\t\t\t\t\tthen  \r\n" +
"\t\t\t\t\t(case when FLOOR((sum(t1.quantity )/ t3.QTY_PER_BOX )) = 0\r\n" +
"                     then 1 *t3.QTY_PER_BOX else FLOOR((sum(t1.quantity )/ t3.QTY_PER_BOX ))*t3.QTY_PER_BOX end)\r\n" +
"\t\t\t\t\telse 0 end) > 0 then \r\n" +
"\t\t\t\t\tAbs(SUM(t1.quantity) - (case when t3.QTY_PER_BOX  <> 0\r\n" +
"\t\t\t\t\tthen  \r\n" +
"\t\t\t\t\t(case when FLOOR((sum(t1.quantity )/ t3.QTY_PER_BOX )) = 0\r\n" +
"                     then 1 *t3.QTY_PER_BOX else FLOOR((sum(t1.quantity )/ t3.QTY_PER_BOX ))*t3.QTY_PER_BOX end)\r\n" +
"\t\t\t\t\telse 0 end))\r\n" +
"\t\t\t\t\telse 0 end\r\n" +
"\t\t\t\t\tas qty_box\r\n" +
"                    ,t3.QTY_PER_BOX\r\n" +
"                    ,t1.flag\r\n" +
"                    ,t2.ITEM_DESC\r\n" +
"                    ,t2.ITEM_UMSR \r\n" +
"                    ,t2.REMARKS\r\n" +
"                    ,t3.ITEM_NO_REF\r\n" +
"                    ,t3.WEIGHT_MOTOR\r\n" +
"                    ,t3.PALLET_WIDTH\r\n" +
"                    ,t3.PALLET_LENGHT\r\n" +
"                    ,t3.PALLET_HEIGHT\r\n" +
"                    ,t3.PALLET_WEIGHT\r\n" +
"                    ,t3.BOX_PER_PALLET\r\n" +
"                    ,((t3.PALLET_WIDTH*t3.PALLET_LENGHT*t3.PALLET_HEIGHT )/1000000)as MEASUREMENT\r\n" +
"                    ,t4.invoice_no\r\n" +
"                    ,CASE\r\n" +
"\t\t\t\t\t\tWHEN t5.CUST_ORDER_NO IS NULL THEN ''\r\n" +
"\t\t\t\t\t\tELSE t5.CUST_ORDER_NO\r\n" +
"\t\t\t\t\tEND as CUST_ORDER_NO\r\n" +
"                    ,t1.item_status\r\n" +
"                    ,0 as PALLET_STATUS\r\n" +
"                    FROM txnln_invoice_pm as t1\r\n" +
"                    inner join PM.dbo.ITEM_MASTER as t2 on t1.item_id= t2.ITEM_NO\r\n" +
"                    inner join PM.dbo.EXT_PACKING_MASTER as t3 on t1.item_id=t3.ITEM_NO\r\n" +
"                    inner join NSTDWH.dbo.txn_invoice_pm as t4 on t1.document_no=t4.document_no\r\n" +
"                    left join PM.dbo.SALES_ORDER as t5 on t1.ORDER_NO=t5.ORDER_NO\r\n" +
"                    where t1.document_no=" + mm.QT(doc) + " and t1.item_status not in('1','2')\r\n" +
"                    group by  t1.document_no\r\n" +
"                        ,t1.item_no\r\n" +
"                        ,t1.item_id\r\n" +
"                        ,t1.mfg_no\r\n" +
"                        ,t1.order_no\r\n" +
"                        ,t1.original_price\r\n" +
"                        ,t1.unit_price\r\n" +
"                        ,t1.flag\r\n" +
"                        ,t2.ITEM_DESC\r\n" +
"                        ,t2.ITEM_UMSR \r\n" +
"                        ,t2.REMARKS\r\n" +
"                        ,t3.ITEM_NO_REF\r\n" +
"                        ,t3.WEIGHT_MOTOR\r\n" +
"                        ,t3.QTY_PER_BOX\r\n" +
"                        ,t3.PALLET_WIDTH\r\n" +
"                        ,t3.PALLET_LENGHT\r\n" +
"                        ,t3.PALLET_HEIGHT\r\n" +
"                        ,t3.PALLET_WEIGHT\r\n" +
"                        ,t3.BOX_PER_PALLET\r\n" +
"                        ,t4.invoice_no\r\n" +
"                        ,t5.CUST_ORDER_NO\r\n" +
"                        ,t1.item_status\r\n" +
"                        --order by t1.item_no\r\n" +
"\t\t\t\t\t\tUNION\r\n" +
"SELECT \r\n" +
" t1.document_no\r\n" +
" ,(select max(item_no) +1  from [NSTDWH].[dbo].[txnln_invoice_pm] as t6 where t6.document_no = t1.DOCUMENT_NO and t6.item_id = t1.ITEM_NO group by t6.item_id) AS item_no\r\n" +
" ,t1.ITEM_NO as item_id\r\n" +
" ,t1.mfg_no\r\n" +
" ,t1.order_no\r\n" +
" ,(select t2.original_price from [NSTDWH].[dbo].[txnln_invoice_pm] as t2 where t2.document_no = t1.DOCUMENT_NO and t2.item_id = t1.ITEM_NO group by t2.item_id,t2.original_price) as original_price\r\n" +
" ,(select t3.unit_price from [NSTDWH].[dbo].[txnln_invoice_pm] as t3 where t3.document_no = t1.DOCUMENT_NO and t3.item_id = t1.ITEM_NO group by t3.item_id,t3.unit_price) as unit_price\r\n" +
" ,min(t1.PALLET_NO) as p_no_start\r\n" +
" ,max(t1.PALLET_NO) as p_no_end\r\n" +
" ,t1.NET_WEIGHT\r\n" +
" ,t1.GROSS_WEIGHT\r\n" +
" ,t1.QUANTITY as total_qty\r\n" +
" ,1 as box_no\r\n" +
" ,case when t5.QTY_PER_BOX  <> 0\r\n" +
"\t\t\t\t\tthen  \r\n" +
"\t\t\t\t\t(case when FLOOR((sum(t1.quantity )/ t5.QTY_PER_BOX )) = 0\r\n" +
"                     then 1 *t5.QTY_PER_BOX else FLOOR((sum(t1.quantity )/ t5.QTY_PER_BOX ))*t5.QTY_PER_BOX end)\r\n" +
"\t\t\t\t\telse 0 end as box_qty\r\n" +
" ,case when SUM(t1.quantity) - (case when t5.QTY_PER_BOX  <> 0\r\n" +
"\tthen  \r\n" +
"\t(case when FLOOR((sum(t1.quantity )/ t5.QTY_PER_BOX )) = 0\r\n" +
"        then 1 *t5.QTY_PER_BOX else FLOOR((sum(t1.quantity )/ t5.QTY_PER_BOX ))*t5.QTY_PER_BOX end)\r\n" +
"\telse 0 end) > 0 then \r\n" +
"\tAbs(SUM(t1.quantity) - (case when t5.QTY_PER_BOX  <> 0\r\n" +
"\tthen  \r\n" +
"\t(case when FLOOR((sum(t1.quantity )/ t5.QTY_PER_BOX )) = 0\r\n" +
"        then 1 *t5.QTY_PER_BOX else FLOOR((sum(t1.quantity )/ t5.QTY_PER_BOX ))*t5.QTY_PER_BOX end)\r\n" +
"\telse 0 end))\r\n" +
"\telse 0 end\r\n" +
"  as qty_box\r\n" +
" ,t5.QTY_PER_BOX\r\n" +
" ,1 as flag\r\n" +
" ,t4.ITEM_DESC\r\n" +
" ,t4.ITEM_UMSR \r\n" +
" ,t4.REMARKS\r\n" +
" ,t5.ITEM_NO_REF\r\n" +
",t5.WEIGHT_MOTOR\r\n" +
",t5.PALLET_WIDTH\r\n" +
",t5.PALLET_LENGHT\r\n" +
",t5.PALLET_HEIGHT\r\n" +
",t5.PALLET_WEIGHT\r\n" +
",t5.BOX_PER_PALLET\r\n" +
",((t5.PALLET_WIDTH*t5.PALLET_LENGHT*t5.PALLET_HEIGHT )/1000000)as MEASUREMENT\r\n" +
",t1.invoice_no\r\n" +
",CASE\r\n" +
"WHEN t7.CUST_ORDER_NO IS NULL THEN ''\r\n" +
"ELSE t7.CUST_ORDER_NO\r\n" +
"END as CUST_ORDER_NO\r\n" +
" , 0 as item_status\r\n" +
",t1.PALLET_STATUS\r\n" +
"  FROM [PM].[dbo].[EXT_PACKING_LIST] as t1 \r\n" +
"  inner join PM.dbo.ITEM_MASTER as t4 on t1.ITEM_NO= t4.ITEM_NO\r\n" +
"  inner join PM.dbo.EXT_PACKING_MASTER as t5 on t1.ITEM_NO=t5.ITEM_NO\r\n" +
"  left join PM.dbo.SALES_ORDER as t7 on t1.ORDER_NO=t7.ORDER_NO\r\n" +
"  where t1.document_no=" + mm.QT(doc) + " and t1.PALLET_STATUS = 2 \r\n" +
"  group by t1.document_no,t1.quantity,t1.ITEM_NO ,t1.mfg_no,t1.ORDER_NO,t5.QTY_PER_BOX  ,t4.ITEM_DESC,t4.ITEM_UMSR ,t4.REMARKS\r\n" +
"   ,t5.ITEM_NO_REF,t5.WEIGHT_MOTOR,t5.PALLET_WIDTH,t5.PALLET_LENGHT,t5.PALLET_HEIGHT,t5.PALLET_WEIGHT,t5.BOX_PER_PALLET,t1.invoice_no\r\n" +
"   ,t7.CUST_ORDER_NO,t1.NET_WEIGHT,t1.GROSS_WEIGHT,t1.PALLET_STATUS\r\n" +
"   order by p_no_start,item_no  ";

            // In the second part, item_no is one past the item's highest invoice line number, so
            // the status 2 row sorts after that item's lines. Prices are read back from the
            // invoice lines by scalar subqueries, which need a single original_price and
            // unit_price per item. box_no and flag are fixed at 1 and item_status at 0.
            // PALLET_STATUS carries the stored 2, against the constant 0 of the first part.
            return mm.dtDataINV(sql);
        }

        /// <summary>
        /// Lists, for each invoice line of the document not in status '1' or '2', the status 2
        /// packing rows of the same item, with total_qty taken from the packing row's quantity.
        /// Each packing row matches every invoice line of its item, so an item on two lines repeats
        /// each status 2 row under both. Grouping on quantity and weights gives one row per
        /// distinct set, with p_no_start and p_no_end as its pallet span. Rows sort by item_no,
        /// with larger quantities first.
        /// </summary>
        public static DataTable dtListPackigInvDesDocOrver(string doc)
        {
            string sql = "";

            // t1 is read from NSTDWH.dbo, while the header t4 is unqualified and resolves in the
            // database mm.dtDataINV connects to.
            sql = "  SELECT \r\n" +
"                     t1.document_no\r\n" +
"                    ,t1.item_no\r\n" +
"                    ,t1.item_id\r\n" +
"                    ,t1.mfg_no\r\n" +
"                    ,t1.order_no\r\n" +
"                    ,t1.original_price\r\n" +
"                    ,t1.unit_price\r\n" +
"\t\t\t\t\t,t6.quantity as total_qty\r\n" +
"\t\t\t\t\t,min(t6.PALLET_NO) as p_no_start\r\n" +
"\t\t\t\t\t,max(t6.PALLET_NO) as p_no_end\r\n" +
"                    ,t6.NET_WEIGHT\r\n" +
"                    ,t6.GROSS_WEIGHT\r\n" +
"\t\t\t\t\t,t3.QTY_PER_BOX\r\n" +
"                    ,t1.flag\r\n" +
"                    ,t2.ITEM_DESC\r\n" +
"                    ,t2.ITEM_UMSR \r\n" +
"                    ,t2.REMARKS\r\n" +
"                    ,t3.ITEM_NO_REF\r\n" +
"                    ,t3.WEIGHT_MOTOR\r\n" +
"                    ,t3.PALLET_WIDTH\r\n" +
"                    ,t3.PALLET_LENGHT\r\n" +
"                    ,t3.PALLET_HEIGHT\r\n" +
"                    ,t3.PALLET_WEIGHT\r\n" +
"                    ,t3.BOX_PER_PALLET\r\n" +
"\t\t\t\t\t,((t3.PALLET_WIDTH*t3.PALLET_LENGHT*t3.PALLET_HEIGHT )/1000000)as MEASUREMENT\r\n" +
"\t\t\t\t\t,t4.invoice_no\r\n" +
"                    ,CASE\r\n" +
"\t\t\t\t\t\tWHEN t5.CUST_ORDER_NO IS NULL THEN ''\r\n" +
"\t\t\t\t\t\tELSE t5.CUST_ORDER_NO\r\n" +
"\t\t\t\t\tEND as CUST_ORDER_NO\r\n" +
"                    ,t1.item_status\r\n" +
"                    FROM NSTDWH.dbo.txnln_invoice_pm as t1\r\n" +
"                    inner join PM.dbo.ITEM_MASTER as t2 on t1.item_id= t2.ITEM_NO\r\n" +
"                    inner join PM.dbo.EXT_PACKING_MASTER as t3 on t1.item_id=t3.ITEM_NO\r\n" +
"                    inner join txn_invoice_pm as t4 on t1.document_no=t4.document_no\r\n" +
"                    left join PM.dbo.SALES_ORDER as t5 on t1.ORDER_NO=t5.ORDER_NO\r\n" +
"\t\t\t\t\tinner join PM.dbo.EXT_PACKING_LIST as t6 on t1.document_no =t6.DOCUMENT_NO and t1.item_id = t6.ITEM_NO\r\n" +
"                    where t1.document_no=" + mm.QT(doc) + " and t1.item_status not in('1','2') and t6.PALLET_STATUS = 2\r\n" +
"                    group by \r\n" +
"\t\t\t\t\tt1.document_no\r\n" +
"                    ,t1.item_no\r\n" +
"                    ,t1.item_id\r\n" +
"                    ,t1.mfg_no\r\n" +
"                    ,t1.order_no\r\n" +
"                    ,t1.original_price\r\n" +
"                    ,t1.unit_price\r\n" +
"\t\t\t\t\t,t6.quantity\r\n" +
"\t\t\t\t\t,t3.QTY_PER_BOX\r\n" +
"                    ,t1.flag\r\n" +
"                    ,t2.ITEM_DESC\r\n" +
"                    ,t2.ITEM_UMSR \r\n" +
"                    ,t2.REMARKS\r\n" +
"                    ,t3.ITEM_NO_REF\r\n" +
"                    ,t3.WEIGHT_MOTOR\r\n" +
"                    ,t3.PALLET_WIDTH\r\n" +
"                    ,t3.PALLET_LENGHT\r\n" +
"                    ,t3.PALLET_HEIGHT\r\n" +
"                    ,t3.PALLET_WEIGHT\r\n" +
"                    ,t3.BOX_PER_PALLET\r\n" +
"\t\t\t\t\t,t5.CUST_ORDER_NO\r\n" +
"\t\t\t\t\t,t4.invoice_no\r\n" +
"\t\t\t\t\t,t1.item_status\r\n" +
"                    ,t6.NET_WEIGHT\r\n" +
"\t\t\t\t\t,t6.GROSS_WEIGHT\r\n" +
"                  order by t1.item_no asc, t6.QUANTITY desc";


            // The inner join on EXT_PACKING_LIST drops lines whose item has no status 2 packing
            // row, so documents without such rows return an empty table.
            return mm.dtDataINV(sql);
        }
        /// <summary>
        /// Returns every raw invoice line of the document, one row each, with no summing, no status
        /// filter and no box figures, joined to the item and packing master data. Lines whose item
        /// lacks either master row are left out. MEASUREMENT follows the same
        /// width×length×height/1,000,000 rule as the other queries.
        /// </summary>
        public static DataTable dtListPackigInvDes1(string inv)
        {
            string sql = "";
            sql = " SELECT t1.document_no\r\n" +
                "                  ,t1.item_no\r\n" +
                "                  ,t1.item_id\r\n" +
                "                  ,t1.mfg_no\r\n" +
                "                  ,t1.order_no\r\n" +
                "                  ,t1.original_price\r\n" +
                "                  ,t1.unit_price\r\n" +
                "                  ,t1.quantity\r\n" +
                "                  ,t1.flag\r\n" +
                "                  ,t2.ITEM_DESC\r\n" +
                "\t              ,t2.ITEM_UMSR\r\n" +
                "\t              ,t2.REMARKS\r\n" +
                "\t              ,t3.ITEM_NO_REF\r\n" +
                "                  ,t3.WEIGHT_MOTOR\r\n" +
                "                  ,t3.QTY_PER_BOX\r\n" +
                "                  ,t3.PALLET_WIDTH\r\n" +
                "                  ,t3.PALLET_LENGHT\r\n" +
                "                  ,t3.PALLET_HEIGHT\r\n" +
                "                  ,t3.PALLET_WEIGHT\r\n" +
                "                  ,t3.BOX_PER_PALLET\r\n" +
                "                  ,((t3.PALLET_WIDTH*t3.PALLET_LENGHT*t3.PALLET_HEIGHT )/1000000) as MEASUREMENT\r\n" +
                "              FROM txnln_invoice_pm as t1\r\n" +
                "              inner join PM.dbo.ITEM_MASTER as t2 on t1.item_id= t2.ITEM_NO\r\n" +
                "              inner join PM.dbo.EXT_PACKING_MASTER as t3 on t1.item_id=t3.ITEM_NO\r\n" +
                "              where t1.document_no=" + mm.QT(inv);

            return mm.dtDataINV(sql);
        }

        /// <summary>
        /// Builds the next packing number for the current month: PK, then two-digit year and month,
        /// then a four-digit counter. The counter continues from the highest DOC_NO created this
        /// month. The prefix uses DateTime.Now of the web server, while the month filter uses
        /// GETDATE() of the database.
        /// </summary>
        public static string dtGenDocNoMax()
        {
            DateTime thisDay = DateTime.Now;
            // The en-US culture keeps the year on the Gregorian calendar whatever culture the
            // server runs under.
            string  preDoc  =  "PK" + thisDay.ToString("yyMM", new CultureInfo("en-US")) ;
            string sql = "";
            // Grouping by DOC_NO with max() yields one row per distinct number, and ORDER BY
            // DOC_NO desc puts the highest first; only Rows[0] is read. A month with no packing
            // rows returns no rows, which the else branch turns into 1.
            sql = " select max(DOC_NO) mx from EXT_PACKING_LIST where  FORMAT(CREATE_DATE,'MM/yyyy') = FORMAT(GETDATE(),'MM/yyyy') group by DOC_NO order by DOC_NO desc ";
            DataTable dt = new DataTable();
            dt = mm.dtDataPM(sql);
            int num_doc = 0;
            if (dt.Rows.Count > 0)
            {
                
                // mx is empty only when the first row is the NULL DOC_NO group. NULL sorts last in
                // descending order, so that happens only when no other number exists this month;
                // the counter then starts at 1.
                if(dt.Rows[0]["mx"].ToString() =="")
                {
                    num_doc = 1;
                }
                else
                {
                    // Characters 6 to 9 hold the counter after the six-character prefix. A stored
                    // value ending in 0007 yields 7, so the next number ends in 0008. A stored
                    // value shorter than ten characters makes Substring throw.
                    num_doc = Convert.ToInt32(dt.Rows[0]["mx"].ToString().Substring(6, 4)) + 1;
                }
            }
            else
            {
                num_doc = 1;
            }
           
            // ToString("0000") pads to four digits, so 8 becomes 0008. Past 9999 the counter
            // prints five digits, and the next read of characters 6 to 9 takes only the first four
            // of them.
            return preDoc+num_doc.ToString("0000");
        }

        /// <summary>
        /// Saves one packing list and returns four strings: "true" or "false", the DOC_NO used,
        /// INVOICE_NO and DOCUMENT_NO. A non-null DOC_NO means an edit: every row of that DOC_NO is
        /// deleted and the pallets are inserted again. A null DOC_NO means a new save. No
        /// transaction is started here, so nothing rolls back the delete or earlier inserts when a
        /// later step fails.
        /// </summary>
        public static string[] SavePackingList(SavePackingList pl)
        {
           

            string str = "false";
            if (pl.DOC_NO != null)
            {

                 // The delete's boolean result is not checked, so the insert runs even when the
                 // delete threw.
                 dtDeletePackingList(pl, mm.GetConnectionPM());
                // The invoice updates run only when dtSavePackingList reports that at least one
                // row was written and no insert threw. A list whose lines all have QUANTITY 0
                // therefore writes nothing and reports "false".
                if (dtSavePackingList(pl, mm.GetConnectionPM()))
                {
                    // dtUpdateInvs and then dtUpdateInvsCanc must both return true for the result
                    // to be "true"; the second is skipped when the first fails.
                    if (DataInvoice.dtUpdateInvs(pl, mm.GetConnectionINV()))
                    {
                        if (DataInvoice.dtUpdateInvsCanc(pl, mm.GetConnectionINV()))
                        {
                            str = "true";
                        }
                    }
                   
                }
            }
            else
            {

                // Both chk_packing_doc_no and dtGenDocNo look up DOC_NO by DOCUMENT_NO. A second
                // new save for the same invoice document therefore reuses its number, and since
                // this branch deletes nothing, the new rows are added beside the existing ones.
                if (chk_packing_doc_no(pl.DOCUMENT_NO))
                {
                    pl.DOC_NO = dtGenDocNo(pl.DOCUMENT_NO);
                }
                else
                {
                    // No packing rows exist yet for this document, so a fresh monthly number is
                    // generated.
                    pl.DOC_NO = dtGenDocNoMax();
                }

                if (dtSavePackingList(pl, mm.GetConnectionPM()))
                {
                    if (DataInvoice.dtUpdateInvs(pl, mm.GetConnectionINV()))
                    {
                        if (DataInvoice.dtUpdateInvsCanc(pl, mm.GetConnectionINV()))
                        {
                            str = "true";
                        }
                    }
                   
                }
            }
            // pl.DOC_NO is filled in on the new-save branch, so the returned number is the one
            // actually written.
            string[] result = { str, pl.DOC_NO,pl.INVOICE_NO,pl.DOCUMENT_NO };
            return result;
        }




        /// <summary>
        /// Inserts one EXT_PACKING_LIST row for every pallet number of every line with a non-zero
        /// QUANTITY, using cnn as given. Returns true only if at least one insert ran and none
        /// threw. A failed insert is swallowed and marks the whole call false, but the loop keeps
        /// inserting the remaining rows.
        /// </summary>
        public static bool dtSavePackingList(SavePackingList pl, SqlConnection cnn)
        {
            bool status = false;
            bool failed = false;
            string sql = "";
            foreach (PackingListDes i in pl.PackingListDes)
            {
                if (i.QUANTITY != 0)
                {
                    // PALLET_NO is either one number or a start-end range; only the first two
                    // parts of the split are used. A non-numeric part makes Convert.ToInt32 throw
                    // outside the try block, so the exception leaves the method with earlier rows
                    // already inserted.
                    string[] p_list = i.PALLET_NO.Split('-');
                    int end = 0;
                    int start = Convert.ToInt32(p_list[0]);
                    decimal qty = 0;
                    if (p_list.Length > 1)
                    {
                        end = Convert.ToInt32(p_list[1]);
                        // QTY spreads the line quantity evenly over the range, while QUANTITY
                        // keeps the full line figure on every row. For example, 300 on pallets 3-5
                        // stores QUANTITY 300 and QTY 100 on pallets 3, 4 and 5. A reversed range
                        // such as 5-3 makes the loop below run zero times.
                        qty = i.QUANTITY / ((Convert.ToInt32(p_list[1])) - (Convert.ToInt32(p_list[0])) + 1);
                    }
                    else
                    {
                        end = Convert.ToInt32(p_list[0]);
                        qty = i.QUANTITY;
                    }
                    // Only the text before the first '|' of CUST_CD and SHIP_TO_CD is stored; a
                    // value with no '|' is stored whole.
                    string[] cust_cd = pl.CUST_CD.Split('|');
                    string[] ship_to = pl.SHIP_TO_CD.Split('|');
                    for (int j = start; j <= end; j++)
                    {
                        sql = " insert into EXT_PACKING_LIST \r\n" +
                              "                         ([DOC_NO]\r\n" +
                              "                        ,[INVOICE_NO]\r\n" +
                              "                        ,[PALLET_NO]\r\n" +
                              "                        ,[BOX_NO]\r\n" +
                              "                        ,[ITEM_NO]\r\n" +
                              "                        ,[MFG_NO]\r\n" +
                              "                        ,[QUANTITY]\r\n" +
                              "                        ,[NET_WEIGHT]\r\n" +
                              "                        ,[GROSS_WEIGHT]\r\n" +
                              "                        ,[ORDER_NO]\r\n" +
                              "                        ,[CUST_ORDER_NO]\r\n" +
                              "                        ,[CUST_CD]\r\n" +
                              "                        ,[SHIP_TO_CD]\r\n" +
                              "                        ,[INV_ENTRY_DATE]\r\n" +
                              "                        ,[DOCUMENT_NO]\r\n" +
                              "                        ,[MEASUREMENT]\r\n" +
                              "                        ,[PALLET_STATUS]\r\n" +
                              "                        ,[PALLET_TYPE]\r\n" +
                              "                        ,[DILIVERY]\r\n" +
                              "                        ,[ORDER_NO_LIST]\r\n" +
                              "                        ,[QTY]\r\n" +
                              "                        ,[CREATE_BY]\r\n" +
                              "                        ,[CREATE_DATE]\r\n" +
                              "                        ,[LASTEDIT_BY]\r\n" +
                              "                        ,[LASTEDIT_DATE]) ";

                        sql += " VALUES (";
                        sql += mm.QT(pl.DOC_NO);
                        sql += "," + mm.QT(pl.INVOICE_NO);
                        // BOX_NO gets the same value as PALLET_NO, one box per pallet. The print
                        // queries read Min(PALLET_NO) and Max(BOX_NO) as the two ends of a range.
                        sql += "," + j.ToString();
                        sql += "," + j.ToString();
                        sql += "," + mm.QT(i.ITEM_NO);
                        sql += "," + mm.QT(i.MFG_NO);
                        sql += "," + i.QUANTITY.ToString();
                        sql += "," + i.NET_WEIGHT.ToString();
                        sql += "," + i.GROSS_WEIGHT.ToString();
                        sql += "," + mm.QT(i.ORDER_NO);
                        sql += "," + mm.QT(i.CUST_ORDER_NO);
                        sql += "," + mm.QT(cust_cd[0]);
                        sql += "," + mm.QT(ship_to[0]);
                        sql += "," + mm.QT(i.INV_ENTRY_DATE);
                        sql += "," + mm.QT(pl.DOCUMENT_NO);
                        sql += "," + i.MEASUREMENT.ToString();
                        sql += "," + mm.QT(i.PALLET_STATUS);
                        sql += "," + mm.QT(i.PALLET_TYPE);
                        sql += "," + mm.QT(i.DILIVERY);
                        sql += "," + mm.QT(i.ORDER_NO_LIST);
                        sql += "," + qty.ToString();
                        // CREATE_BY fills both the creator and last-editor columns, and GETDATE()
                        // stamps both dates from the database clock.
                        sql += "," + mm.QT(pl.CREATE_BY);
                        sql += ",GETDATE()";
                        sql += "," + mm.QT(pl.CREATE_BY);
                        sql += ",GETDATE()";
                        sql += ")";

                        // ExecuteNonQuery needs cnn to be open already. On a closed connection
                        // every insert throws, is caught, and the method returns false.
                        SqlCommand cmd = new SqlCommand(sql, cnn);
                        try
                        {
                            cmd.ExecuteNonQuery();

                            status = true;
                        }
                        catch (Exception ex)
                        {
                            status = false;
                            failed = true;


                        }
                    }
                }
                
            }
           
            return status && !failed;
        }

        /// <summary>
        /// Rewrites existing pallet rows in place, one UPDATE per pallet number in each line's
        /// range, matched on DOC_NO, PALLET_NO and ITEM_NO. Unlike the insert, it does not skip
        /// zero-quantity lines, and it leaves QTY and the creation columns unchanged. LASTEDIT_BY
        /// comes from CREATE_ID, not CREATE_BY. An UPDATE that matches no row is not an error, so a
        /// missing pallet still counts as success.
        /// </summary>
        public static bool dtUpatePackingList(SavePackingList pl, SqlConnection cnn)
        {
            bool status = false;
            bool failed = false;
            string sql = "";
            foreach (PackingListDes i in pl.PackingListDes)
            {
                // The pallet range is parsed as in dtSavePackingList, and a non-numeric part
                // throws out of the method the same way.
                string[] p_list = i.PALLET_NO.Split('-');
                int end = 0;
                int start = Convert.ToInt32(p_list[0]);
                if (p_list.Length > 1)
                {
                    end = Convert.ToInt32(p_list[1]);
                }
                else
                {
                    end = Convert.ToInt32(p_list[0]);
                }
                string[] cust_cd = pl.CUST_CD.Split('|');
                string[] ship_to = pl.SHIP_TO_CD.Split('|');
                for (int j = start; j <= end; j++)
                {
                    sql = " UPDATE EXT_PACKING_LIST ";
                    sql += " SET INVOICE_NO = " + mm.QT(pl.INVOICE_NO);
                    sql += ", PALLET_NO = " + j.ToString();
                    sql += ", BOX_NO = " + j.ToString();
                    sql += ", ITEM_NO = " + mm.QT(i.ITEM_NO);
                    sql += ", MFG_NO = " + mm.QT(i.MFG_NO);
                    sql += ", QUANTITY = " + i.QUANTITY.ToString();
                    sql += ", NET_WEIGHT = " + i.NET_WEIGHT.ToString();
                    sql += ", GROSS_WEIGHT = " + i.GROSS_WEIGHT.ToString();
                    sql += ", ORDER_NO = " + mm.QT(i.ORDER_NO);
                    sql += ", CUST_ORDER_NO = " + mm.QT(i.CUST_ORDER_NO);
                    sql += ", CUST_CD = " + mm.QT(cust_cd[0]);
                    sql += ", SHIP_TO_CD = " + mm.QT(ship_to[0]);
                    sql += ", INV_ENTRY_DATE = " + mm.QT(i.INV_ENTRY_DATE);

                    sql += ", DOCUMENT_NO = " + mm.QT(pl.DOCUMENT_NO);
                    sql += ", MEASUREMENT = " + i.MEASUREMENT.ToString();
                    sql += ", PALLET_STATUS = " + mm.QT(i.PALLET_STATUS);
                    sql += ", PALLET_TYPE = " + mm.QT(i.PALLET_TYPE);
                    sql += ", DILIVERY = " + mm.QT(i.DILIVERY);
                    sql += ", ORDER_NO_LIST = " + mm.QT(i.ORDER_NO_LIST);
                    sql += ", LASTEDIT_BY = " + mm.QT(pl.CREATE_ID);
                    sql += ", LASTEDIT_DATE = GETDATE()";
                    // PALLET_NO and ITEM_NO are set to the same values the WHERE matches on, so
                    // the key columns never change. BOX_NO is set to the pallet number here too.
                    sql += " WHERE DOC_NO= " + mm.QT(pl.DOC_NO) + " and PALLET_NO = " + j.ToString() + " and ITEM_NO = " + mm.QT(i.ITEM_NO);
                    SqlCommand cmd = new SqlCommand(sql, cnn);
                    try
                    {
                        // As with the insert, cnn must already be open; otherwise every update
                        // fails and the method returns false.
                        cmd.ExecuteNonQuery();

                        status = true;
                    }
                    catch (Exception ex)
                    {
                        status = false;
                        failed = true;


                    }
                }

            }

            return status && !failed;
        }
        /// <summary>
        /// Deletes every row with the given DOC_NO, across all pallets, items and statuses. It
        /// returns false only when the command throws, and true even when no row matched.
        /// </summary>
        public static bool dtDeletePackingList(SavePackingList pl, SqlConnection cnn)
        {
            bool status = false;
            string sql = "";

            sql += " DELETE EXT_PACKING_LIST ";
            sql += " WHERE DOC_NO= " + mm.QT(pl.DOC_NO);
            SqlCommand cmd = new SqlCommand(sql, cnn);
            try
            {
                cmd.ExecuteNonQuery();

                status = true;
            }
            catch (Exception ex)
            {
                status = false;


            }

            return status;
        }

        /// <summary>
        /// Builds the packing-list print data from the saved pallet rows of one DOC_NO, joined to
        /// item and packing master data and the invoice header. Grouping on item, quantity and
        /// weights folds pallets with equal figures into one row. PALLET_NO is the lowest pallet
        /// and BOX_NO the highest box, which match pallet numbers because inserts store both alike.
        /// Pallets 3, 4 and 5 of one item show as 3 and 5.
        /// </summary>
        public static DataTable dtListPackigPrint(string doc_no)
        {
            string sql = "";
            // Ship-to details match CUSTOMER_MASTER on both ship_to and cust_sub_cd and must find
            // at most one row; bill-to details take the first row for bill_to, ordered by
            // CUST_SUB_CD. Addresses join STATE and ADDRESS1-4 with +, so under SQL Server's
            // default null handling one NULL part makes the whole address NULL. REPLACE removes
            // each pair of spaces from the shipping mark: four spaces vanish, three leave one.
            sql = " select \r\n" +
"t1.DOC_NO,t1.INVOICE_NO,/*t1.PALLET_NO,t1.BOX_NO,*/ Min(t1.PALLET_NO) as PALLET_NO,Max(t1.BOX_NO) as BOX_NO,t1.ITEM_NO\r\n" +
",t1.MFG_NO,t1.QUANTITY,t1.NET_WEIGHT,t1.GROSS_WEIGHT\r\n" +
",t1.ORDER_NO,t1.CUST_ORDER_NO,\r\n" +
"(select CUST_DESC from CUSTOMER_MASTER where t4.ship_to =CUSTOMER_MASTER.CUST_CD and t4.cust_sub_cd=CUSTOMER_MASTER.CUST_SUB_CD ) as SHIP_NAME,\r\n" +
" (select [STATE] +' '+ ADDRESS1 +' '+ ADDRESS2 +' '+ADDRESS3+' '+ ADDRESS4 from CUSTOMER_MASTER where t4.ship_to =CUSTOMER_MASTER.CUST_CD  and t4.cust_sub_cd=CUSTOMER_MASTER.CUST_SUB_CD) as SHIP_ADDRESS,\r\n" +
" (select TELNO from CUSTOMER_MASTER where t4.ship_to =CUSTOMER_MASTER.CUST_CD and t4.cust_sub_cd=CUSTOMER_MASTER.CUST_SUB_CD ) as SHIP_TEL,\r\n" +
" (select FAXNO from CUSTOMER_MASTER where t4.ship_to =CUSTOMER_MASTER.CUST_CD and t4.cust_sub_cd=CUSTOMER_MASTER.CUST_SUB_CD ) as SHIP_FAX,\r\n" +
" (select CUST_ATTN from CUSTOMER_MASTER where t4.ship_to =CUSTOMER_MASTER.CUST_CD and t4.cust_sub_cd=CUSTOMER_MASTER.CUST_SUB_CD ) as SHIP_ATTN,\r\n" +
" (select CUST_NAME from CUSTOMER_MASTER where t4.ship_to =CUSTOMER_MASTER.CUST_CD and t4.cust_sub_cd=CUSTOMER_MASTER.CUST_SUB_CD ) as CUST_NAME,\r\n" +
" (select top 1 CUST_DESC from CUSTOMER_MASTER where t4.bill_to =CUSTOMER_MASTER.CUST_CD order by CUST_SUB_CD ) as BILL_NAME,\r\n" +
" (select top 1 [STATE] +' '+ ADDRESS1 +' '+ ADDRESS2 +' '+ADDRESS3+' '+ ADDRESS4 from CUSTOMER_MASTER where t4.bill_to =CUSTOMER_MASTER.CUST_CD order by CUST_SUB_CD  ) as BILL_ADDRESS,\r\n" +
" (select top 1 TELNO from CUSTOMER_MASTER where t4.bill_to =CUSTOMER_MASTER.CUST_CD order by CUST_SUB_CD ) as BILL_TEL, \r\n" +
" (select top 1 FAXNO from CUSTOMER_MASTER where t4.bill_to =CUSTOMER_MASTER.CUST_CD order by CUST_SUB_CD ) as BILL_FAX, \r\n" +
" (select top 1 CUST_ATTN from CUSTOMER_MASTER where t4.bill_to =CUSTOMER_MASTER.CUST_CD order by CUST_SUB_CD ) as BILL_ATTN, \r\n" +
"FORMAT(t4.document_date, 'MMM dd,yyyy') as DOCUMENT_DATES ,\r\n" +
"FORMAT(t4.sailing_on_about, 'dd/MMM/yyyy') as SAILING_ON_ABOUTS,\r\n" +
"FORMAT(t4.eta_on_about, 'dd/MMM/yyyy') as ETA_ON_ABOUTS\r\n" +
",t2.ITEM_DESC,t2.ITEM_UMSR,t2.CATG_CD,t2.REMARKS,t3.QTY_PER_BOX,t3.ITEM_NO_REF,t3.WEIGHT_MOTOR,t3.PALLET_WIDTH,t3.PALLET_LENGHT,t3.PALLET_HEIGHT,t3.PALLET_WEIGHT,t3.BOX_PER_PALLET\r\n" +
"\r\n" +
",((t3.PALLET_WIDTH*t3.PALLET_LENGHT*t3.PALLET_HEIGHT )/1000000) as MEASUREMENT\r\n" +
"--,FORMAT(FLOOR(((t3.PALLET_WIDTH*t3.PALLET_LENGHT*t3.PALLET_HEIGHT )/1000000)*1000)/1000, 'N3') AS MEASUREMENT\r\n" +
"\r\n" +
",REPLACE(t4.shipping_mark, '  ', '') as SHIP_MARK,t4.from_name\tas FROM_NAME,t4.via\tas VIA,t4.to_name as TO_NAME,t4.ship_by as SHIP_BY,t4.voyage as VOYAGE,t4.carrier AS CARRIER\r\n" +
",t4.payment_term AS PAYMENT_TERM,t4.credit_term as CREDIT_TERM,t4.currency as CURRENCY ,t4.currency_rate as CURRENCY_RATE\r\n" +
"from EXT_PACKING_LIST as t1\r\n" +
"inner join ITEM_MASTER as t2 on t1.ITEM_NO= t2.ITEM_NO\r\n" +
"inner join EXT_PACKING_MASTER as t3 on t1.ITEM_NO=t3.ITEM_NO\r\n" +
"inner join NSTDWH.dbo.txn_invoice_pm as t4 on t1.DOCUMENT_NO=t4.document_no\r\n" +
"                    where t1.DOC_NO=" + mm.QT(doc_no);
            // Groups of one item that differ in quantity or weight stay as separate rows. Equal
            // groups on non-adjacent pallets merge into one span, so pallets 2 and 6 show as 2 to
            // 6.
            sql +=  " group by t1.DOC_NO,t1.INVOICE_NO,/*t1.PALLET_NO,t1.BOX_NO,*/t1.ITEM_NO,t1.MFG_NO,t1.QUANTITY,t1.NET_WEIGHT,t1.GROSS_WEIGHT,t1.ORDER_NO,t1.CUST_ORDER_NO,t4.ship_to,t4.cust_sub_cd,t4.bill_to\r\n" +
"," +
"t4.document_date,t4.sailing_on_about,t4.eta_on_about,t2.ITEM_DESC,t2.ITEM_UMSR,t2.CATG_CD,t2.REMARKS,t3.ITEM_NO_REF,t3.WEIGHT_MOTOR,t3.QTY_PER_BOX,t3.PALLET_WIDTH\r\n" +
",t3.QTY_PER_BOX,t3.PALLET_LENGHT,t3.PALLET_HEIGHT,t3.PALLET_WEIGHT,t3.BOX_PER_PALLET,t4.shipping_mark,t4.from_name,t4.via\t,t4.to_name\t,t4.ship_by\t,t4.voyage,t4.carrier,t4.payment_term,t4.credit_term,t4.currency,t4.currency_rate";

            // EXT_PACKING_LIST, ITEM_MASTER and CUSTOMER_MASTER are unqualified here and resolve
            // in the database mm.dtDataPM connects to.
            return mm.dtDataPM(sql);
        }
        /// <summary>
        /// Builds print rows for one DOC_NO by joining each saved pallet row to the invoice lines
        /// of the same document and item, so an item on two invoice lines repeats its pallets under
        /// each. When a group spans several pallets, ITEM_ID, ITEM_STATUS and ITEM_QUANTITY come
        /// from the invoice line, with quantity floored. For a single pallet they are the pallet
        /// number, '0' and the packing row's QUANTITY. Rows are ordered by first pallet.
        /// </summary>
        public static DataTable dtListPackigPrintDes(string doc_no,string document_no)
        {
            string sql = "";
            // SUM_QUANTITY adds every invoice line of document_no, with no status filter.
            // SUM_NET_WEIGHT and SUM_GROSS_WEIGHT add only distinct values within the DOC_NO, so
            // pallets weighing 10, 10 and 12 give 22. SUM_MEASUREMENT is the unit measurement
            // times the pallet count, so 1.8 over pallets 3 to 5 gives 5.4.
            sql = "  SELECT  DISTINCT \r\n" +
"t2.DOC_NO,t2.INVOICE_NO, Min(t2.PALLET_NO) as PALLET_NO,Max(t2.BOX_NO) as BOX_NO\r\n" +
",t2.ITEM_NO\r\n" +
",t2.MFG_NO\r\n" +
",(CASE \r\n" +
"        WHEN Min(t2.PALLET_NO) != Max(t2.BOX_NO) THEN \r\n" +
"\t\tt1.item_no\r\n" +
"        ELSE \r\n" +
"\t\tMax(t2.BOX_NO)\r\n" +
"     END) as ITEM_ID\r\n" +
",(CASE \r\n" +
"        WHEN Min(t2.PALLET_NO) != Max(t2.BOX_NO) THEN \r\n" +
"\t\tt1.item_status\r\n" +
"        ELSE \r\n" +
"\t\t'0'\r\n" +
"     END) as ITEM_STATUS\r\n" +
",(CASE \r\n" +
"        WHEN Min(t2.PALLET_NO) != Max(t2.BOX_NO) THEN \r\n" +
"\t\tFLOOR(t1.quantity)\r\n" +
"        ELSE \r\n" +
"\t\tt2.QUANTITY\r\n" +
"     END) as ITEM_QUANTITY\r\n" +
",( CASE WHEN t2.PALLET_STATUS IS NULL THEN '' ELSE t2.PALLET_STATUS END) AS PALLET_STATUS\r\n" +
",(select sum(quantity) from NSTDWH.dbo.txnln_invoice_pm  where txnln_invoice_pm.document_no="+mm.QT(document_no)+"  group by txnln_invoice_pm.document_no ) as SUM_QUANTITY\r\n" +
",(select sum(DISTINCT NET_WEIGHT) from PM.dbo.EXT_PACKING_LIST where EXT_PACKING_LIST.DOC_NO=" + mm.QT(doc_no) +" ) as SUM_NET_WEIGHT\r\n" +
",(select sum(DISTINCT GROSS_WEIGHT) from PM.dbo.EXT_PACKING_LIST where EXT_PACKING_LIST.DOC_NO=" + mm.QT(doc_no) +"  ) as SUM_GROSS_WEIGHT\r\n" +
",(CASE \r\n" +
"        WHEN Min(t2.PALLET_NO) <> Max(t2.BOX_NO) THEN\r\n" +
"\t\t((t4.PALLET_WIDTH*t4.PALLET_LENGHT*t4.PALLET_HEIGHT )/1000000) *((Max(t2.BOX_NO) - Min(t2.PALLET_NO))+1)\r\n" +
"ELSE\r\n" +
"((t4.PALLET_WIDTH*t4.PALLET_LENGHT*t4.PALLET_HEIGHT )/1000000) *1\r\n" +
"end)as SUM_MEASUREMENT\r\n" +
",t2.QUANTITY\r\n" +
",t2.NET_WEIGHT,t2.GROSS_WEIGHT\r\n" +
",t2.ORDER_NO,t2.CUST_ORDER_NO,\r\n" +
"(select CUST_DESC from CUSTOMER_MASTER where t5.ship_to =CUSTOMER_MASTER.CUST_CD and t5.cust_sub_cd=CUSTOMER_MASTER.CUST_SUB_CD ) as SHIP_NAME,\r\n" +
" (select [STATE] +' '+ ADDRESS1 +' '+ ADDRESS2 +' '+ADDRESS3+' '+ ADDRESS4 from CUSTOMER_MASTER where t5.ship_to =CUSTOMER_MASTER.CUST_CD  and t5.cust_sub_cd=CUSTOMER_MASTER.CUST_SUB_CD) as SHIP_ADDRESS,\r\n" +
" (select TELNO from CUSTOMER_MASTER where t5.ship_to =CUSTOMER_MASTER.CUST_CD and t5.cust_sub_cd=CUSTOMER_MASTER.CUST_SUB_CD ) as SHIP_TEL,\r\n" +
" (select FAXNO from CUSTOMER_MASTER where t5.ship_to =CUSTOMER_MASTER.CUST_CD and t5.cust_sub_cd=CUSTOMER_MASTER.CUST_SUB_CD ) as SHIP_FAX,\r\n" +
" (select CUST_ATTN from CUSTOMER_MASTER where t5.ship_to =CUSTOMER_MASTER.CUST_CD and t5.cust_sub_cd=CUSTOMER_MASTER.CUST_SUB_CD ) as SHIP_ATTN,\r\n" +
" (select CUST_NAME from CUSTOMER_MASTER where t5.ship_to =CUSTOMER_MASTER.CUST_CD and t5.cust_sub_cd=CUSTOMER_MASTER.CUST_SUB_CD ) as CUST_NAME,\r\n" +
" (select top 1 CUST_DESC from CUSTOMER_MASTER where t5.bill_to =CUSTOMER_MASTER.CUST_CD order by CUST_SUB_CD ) as BILL_NAME,\r\n" +
" (select top 1 [STATE] +' '+ ADDRESS1 +' '+ ADDRESS2 +' '+ADDRESS3+' '+ ADDRESS4 from CUSTOMER_MASTER where t5.bill_to =CUSTOMER_MASTER.CUST_CD order by CUST_SUB_CD  ) as BILL_ADDRESS,\r\n" +
" (select top 1 TELNO from CUSTOMER_MASTER where t5.bill_to =CUSTOMER_MASTER.CUST_CD order by CUST_SUB_CD ) as BILL_TEL, \r\n" +
" (select top 1 FAXNO from CUSTOMER_MASTER where t5.bill_to =CUSTOMER_MASTER.CUST_CD order by CUST_SUB_CD ) as BILL_FAX, \r\n" +
" (select top 1 CUST_ATTN from CUSTOMER_MASTER where t5.bill_to =CUSTOMER_MASTER.CUST_CD order by CUST_SUB_CD ) as BILL_ATTN, \r\n" +
"FORMAT(t5.document_date, 'MMM dd,yyyy') as DOCUMENT_DATES ,\r\n" +
"FORMAT(t5.sailing_on_about, 'dd/MMM/yyyy') as SAILING_ON_ABOUTS,\r\n" +
"FORMAT(t5.eta_on_about, 'dd/MMM/yyyy') as ETA_ON_ABOUTS\r\n" +
",t3.ITEM_DESC,t3.ITEM_UMSR,t3.CATG_CD,t3.REMARKS,t4.QTY_PER_BOX,t4.ITEM_NO_REF,t4.WEIGHT_MOTOR,t4.PALLET_WIDTH,t4.PALLET_LENGHT,t4.PALLET_HEIGHT,t4.PALLET_WEIGHT,t4.BOX_PER_PALLET\r\n" +
",((t4.PALLET_WIDTH*t4.PALLET_LENGHT*t4.PALLET_HEIGHT )/1000000) as MEASUREMENT\r\n" +
",REPLACE(t5.shipping_mark, '  ', '') as SHIP_MARK,t5.from_name\tas FROM_NAME,t5.via\tas VIA,t5.to_name as TO_NAME,t5.ship_by as SHIP_BY,t5.voyage as VOYAGE,t5.carrier AS CARRIER\r\n" +
",t5.payment_term AS PAYMENT_TERM,t5.credit_term as CREDIT_TERM,t5.currency as CURRENCY ,t5.currency_rate as CURRENCY_RATE\r\n" +
",t2.DOCUMENT_NO,t5.packing_type as PACKING_TYPE, FORMAT(t5.delivery_day, 'dd/MMM/yyyy') as DELIVERY_DAYS\r\n\r\n" +
"FROM NSTDWH.dbo.txnln_invoice_pm as t1\r\n" +
"INNER JOIN PM.dbo.EXT_PACKING_LIST as t2 on t1.document_no = t2.DOCUMENT_NO \r\n" +
"inner join ITEM_MASTER as t3 on t1.item_id= t3.ITEM_NO\r\n" +
"inner join EXT_PACKING_MASTER as t4 on t1.item_id=t4.ITEM_NO\r\n" +
"inner join NSTDWH.dbo.txn_invoice_pm as t5 on t2.DOCUMENT_NO=t5.document_no and t1.document_no=t5.document_no\r\n" +
"where t2.DOC_NO=" + mm.QT(doc_no); 
            // t1.item_id=t2.ITEM_NO completes the join to the invoice lines. Lines with
            // item_status '2' or zero quantity are excluded, and the outer DISTINCT drops rows
            // identical in every column.
            sql += " and t1.item_id=t2.ITEM_NO  and t1.item_status not in('2') and t1.quantity <> 0\r\n" +
"group by  \r\n" +
"t2.DOC_NO,t2.INVOICE_NO\r\n" +
",t2.ITEM_NO\r\n" +
",t2.MFG_NO\r\n" +
",t2.NET_WEIGHT,t2.GROSS_WEIGHT\r\n" +
",t2.ORDER_NO,t2.CUST_ORDER_NO\r\n" +
",t2.DOCUMENT_NO\r\n" +
",t2.PALLET_STATUS\r\n" +
",t1.item_no\r\n" +
",t1.item_status\r\n" +
",t1.quantity\r\n" +
",t2.QUANTITY\r\n" +
",t5.ship_to,t5.cust_sub_cd,t5.bill_to\r\n" +
",t5.document_date,t5.sailing_on_about,t5.eta_on_about\r\n" +
",t3.ITEM_DESC,t3.ITEM_UMSR,t3.CATG_CD,t3.REMARKS,t4.QTY_PER_BOX,t4.ITEM_NO_REF,t4.WEIGHT_MOTOR,t4.PALLET_WIDTH,t4.PALLET_LENGHT,t4.PALLET_HEIGHT,t4.PALLET_WEIGHT,t4.BOX_PER_PALLET\r\n" +
",t5.shipping_mark,t5.from_name,t5.via\t,t5.to_name\t,t5.ship_by\t,t5.voyage,t5.carrier,t5.payment_term,t5.credit_term,t5.currency,t5.currency_rate,t5.packing_type,t5.delivery_day\r\n" +
"order by Min(t2.PALLET_NO)";
            return mm.dtDataPM(sql);
        }

        /// <summary>
        /// Returns, for one DOC_NO, the pallet span, quantity and weights of each group, using the
        /// same joins, filters and grouping as dtListPackigPrintDes but without the header,
        /// customer or total columns. DISTINCT over these fewer columns can merge rows that the
        /// fuller query keeps apart.
        /// </summary>
        public static DataTable dtListPackigNetWGrossW(string doc_no, string document_no)
        {
            string sql = "";
            sql = "SELECT  DISTINCT \r\n" +
            "t2.DOC_NO,t2.INVOICE_NO, Min(t2.PALLET_NO) as PALLET_NO,Max(t2.BOX_NO) as BOX_NO\r\n" +
            ",t2.ITEM_NO\r\n" +
            ",t2.MFG_NO\r\n" +
            ",t2.QUANTITY\r\n" +
            ",t2.NET_WEIGHT,t2.GROSS_WEIGHT\r\n" +
            "FROM NSTDWH.dbo.txnln_invoice_pm as t1\r\n" +
            "INNER JOIN PM.dbo.EXT_PACKING_LIST as t2 on t1.document_no = t2.DOCUMENT_NO \r\n" +
            "inner join ITEM_MASTER as t3 on t1.item_id= t3.ITEM_NO\r\n" +
            "inner join EXT_PACKING_MASTER as t4 on t1.item_id=t4.ITEM_NO\r\n" +
            "inner join NSTDWH.dbo.txn_invoice_pm as t5 on t2.DOCUMENT_NO=t5.document_no and t1.document_no=t5.document_no\r\n" +
            "where t2.DOC_NO=" + mm.QT(doc_no) + " and t1.item_id=t2.ITEM_NO  and t1.item_status not in('2') and t1.quantity <> 0\r\n" +
            "group by  \r\n" +
            "t2.DOC_NO,t2.INVOICE_NO\r\n" +
            ",t2.ITEM_NO\r\n" +
            ",t2.MFG_NO\r\n" +
            ",t2.NET_WEIGHT,t2.GROSS_WEIGHT\r\n" +
            ",t2.ORDER_NO,t2.CUST_ORDER_NO\r\n" +
            ",t2.DOCUMENT_NO\r\n" +
            ",t2.PALLET_STATUS\r\n" +
            ",t1.item_no\r\n" +
            ",t1.item_status\r\n" +
            ",t1.quantity\r\n" +
            ",t2.QUANTITY\r\n" +
            ",t5.ship_to,t5.cust_sub_cd,t5.bill_to\r\n" +
            ",t5.document_date,t5.sailing_on_about,t5.eta_on_about\r\n" +
            ",t3.ITEM_DESC,t3.ITEM_UMSR,t3.CATG_CD,t3.REMARKS,t4.QTY_PER_BOX,t4.ITEM_NO_REF,t4.WEIGHT_MOTOR,t4.PALLET_WIDTH,t4.PALLET_LENGHT,t4.PALLET_HEIGHT,t4.PALLET_WEIGHT,t4.BOX_PER_PALLET\r\n" +
            ",t5.shipping_mark,t5.from_name,t5.via\t,t5.to_name\t,t5.ship_by\t,t5.voyage,t5.carrier,t5.payment_term,t5.credit_term,t5.currency,t5.currency_rate,t5.packing_type,t5.delivery_day\r\n" +
            "order by Min(t2.PALLET_NO)";
            return mm.dtDataPM(sql);
        }
        /// <summary>
        /// Builds print rows from the invoice lines of document_no rather than from a DOC_NO. The
        /// first part gives each line (item_status not '2', quantity not 0) the pallet span,
        /// weights and measurement of its item's non-status-2 pallets. The second part adds a row
        /// per status 2 packing row. Both parts carry the header, ship-to and bill-to columns.
        /// COUNT_PALLET counts every packing row of the document, whatever its item or status.
        /// </summary>
        public static DataTable dtListPackigPrintDesNew(string doc_no, string document_no)
        {
            string sql = "";
            // A line is kept only when its item has non-status-2 pallets whose lowest number is
            // not 0; with none, the subquery is NULL and the comparison drops the line.
            // ITEM_QUANTITY is reduced as in dtListPackigInvDesDoc: only the item's highest
            // item_no loses the status 2 quantity. SUM_NET_WEIGHT adds all such weights, while
            // NET_WEIGHT is their maximum. SUM_MEASUREMENT multiplies the unit measurement by
            // max-min+1, so 1.8 over pallets 3 to 5 gives 5.4.
            sql = "  SELECT \r\n" +
"                     t1.document_no as DOC_NO\r\n" +
"\t\t\t\t\t ,t4.invoice_no as INVOICE_NO\r\n" +
"\t\t\t\t\t ,ISNULL((select min(t6.PALLET_NO) from [PM].[dbo].[EXT_PACKING_LIST] as t6 where t6.DOCUMENT_NO = t1.document_no and t6.ITEM_NO =t1.item_id and t6.PALLET_STATUS <> 2 ) ,0 ) as PALLET_NO\r\n" +
"\t\t\t\t\t,ISNULL((select max(t7.PALLET_NO) from [PM].[dbo].[EXT_PACKING_LIST] as t7 where t7.DOCUMENT_NO = t1.document_no and t7.ITEM_NO =t1.item_id and t7.PALLET_STATUS <> 2 ) ,0 )as BOX_NO\r\n" +
"                    ,t1.item_id as ITEM_NO\r\n" +
"\t\t\t\t\t ,t1.mfg_no as MFG_NO\r\n" +
"                    ,t1.item_no as ITEM_ID\r\n" +
"                    ,t1.item_status as ITEM_STATUS\r\n" +
"\t\t\t\t\t,(case when t1.item_no = (select max(t8.item_no) from NSTDWH.dbo.txnln_invoice_pm as t8 where t8.DOCUMENT_NO = t1.document_no and t8.item_id =t1.item_id  )\r\n" +
"                     then  \r\n" +
"\t\t\t\t\t\t (case when (select QUANTITY from [PM].[dbo].[EXT_PACKING_LIST] as t9 where t9.DOCUMENT_NO = t1.document_no and t9.ITEM_NO =t1.item_id and t9.PALLET_STATUS = 2 ) is NULL\r\n" +
"\t\t\t\t\t\t then  SUM(t1.quantity) \r\n" +
"\t\t\t\t\t\t else SUM(t1.quantity)  - (select QUANTITY from [PM].[dbo].[EXT_PACKING_LIST] as t9 where t9.DOCUMENT_NO = t1.document_no and t9.ITEM_NO =t1.item_id and t9.PALLET_STATUS = 2 ) end\r\n" +
"\t\t\t\t\t\t )\r\n" +
"\r\n" +
"\t\t\t\t\t else SUM(t1.quantity) end) as ITEM_QUANTITY\r\n" +
"\t\t\t\t\t ,0 as PALLET_STATUS\r\n" +
"\t\t\t\t\t \r\n" +
"\t\t\t\t\t,0 as SUM_QUANTITY\r\n" +
"\t\t\t\t\t ,ISNULL((select sum(NET_WEIGHT) from [PM].[dbo].[EXT_PACKING_LIST] as t6 where t6.DOCUMENT_NO = t1.document_no and t6.ITEM_NO =t1.item_id and t6.PALLET_STATUS <> 2 ) ,0 )as SUM_NET_WEIGHT\r\n" +
"\t\t\t\t\t ,ISNULL((select sum(GROSS_WEIGHT) from [PM].[dbo].[EXT_PACKING_LIST] as t6 where t6.DOCUMENT_NO = t1.document_no and t6.ITEM_NO =t1.item_id and t6.PALLET_STATUS <> 2 ),0 )  as SUM_GROSS_WEIGHT\r\n" +
"\t\t\t\t\t\r\n" +
"\t\t\t\t\t,(CASE \r\n" +
"\t\t\t\t\t\t\tWHEN ISNULL((select min(t6.PALLET_NO) from [PM].[dbo].[EXT_PACKING_LIST] as t6 where t6.DOCUMENT_NO = t1.document_no and t6.ITEM_NO =t1.item_id and t6.PALLET_STATUS <> 2 ) ,0 )<> ISNULL((select max(t7.PALLET_NO) from [PM].[dbo].[EXT_PACKING_LIST] as t7 where t7.DOCUMENT_NO = t1.document_no and t7.ITEM_NO =t1.item_id and t7.PALLET_STATUS <> 2 ) ,0 ) THEN\r\n" +
"\t\t\t\t\t\t\t((t3.PALLET_WIDTH*t3.PALLET_LENGHT*t3.PALLET_HEIGHT )/1000000) *(\r\n" +
"\t\t\t\t\t\t\tISNULL((select max(t6.PALLET_NO) from [PM].[dbo].[EXT_PACKING_LIST] as t6 where t6.DOCUMENT_NO = t1.document_no and t6.ITEM_NO =t1.item_id and t6.PALLET_STATUS <> 2 ) ,0 ) - \r\n" +
"\t\t\t\t\t\t\tISNULL((select min(t7.PALLET_NO) from [PM].[dbo].[EXT_PACKING_LIST] as t7 where t7.DOCUMENT_NO = t1.document_no and t7.ITEM_NO =t1.item_id and t7.PALLET_STATUS <> 2 ) ,0 ) +1)\r\n" +
"\t\t\t\t\tELSE\r\n" +
"\t\t\t\t\t((t3.PALLET_WIDTH*t3.PALLET_LENGHT*t3.PALLET_HEIGHT )/1000000) *1\r\n" +
"\t\t\t\t\tend)as SUM_MEASUREMENT\r\n" +
"\t\t\t\t\t,t1.QUANTITY\r\n" +
"\t\t\t\t\t,ISNULL((select max(NET_WEIGHT) from [PM].[dbo].[EXT_PACKING_LIST] as t6 where t6.DOCUMENT_NO = t1.document_no and t6.ITEM_NO =t1.item_id and t6.PALLET_STATUS <> 2 ) ,0 )as NET_WEIGHT\r\n" +
"\t\t\t\t\t ,ISNULL((select max(GROSS_WEIGHT) from [PM].[dbo].[EXT_PACKING_LIST] as t6 where t6.DOCUMENT_NO = t1.document_no and t6.ITEM_NO =t1.item_id and t6.PALLET_STATUS <> 2 ),0 )  as GROSS_WEIGHT\r\n" +
"\t\t\t\t\t ,t1.ORDER_NO\r\n" +
"\t\t\t\t\t ,CASE\r\n" +
"\t\t\t\t\t\tWHEN t5.CUST_ORDER_NO IS NULL THEN ''\r\n" +
"\t\t\t\t\t\tELSE t5.CUST_ORDER_NO\r\n" +
"\t\t\t\t\tEND as CUST_ORDER_NO,\r\n" +
"\r\n" +
"                    (select CUST_DESC from PM.dbo.CUSTOMER_MASTER where t4.ship_to =CUSTOMER_MASTER.CUST_CD and t4.cust_sub_cd=CUSTOMER_MASTER.CUST_SUB_CD ) as SHIP_NAME,\r\n" +
" (select [STATE] +' '+ ADDRESS1 +' '+ ADDRESS2 +' '+ADDRESS3+' '+ ADDRESS4 from PM.dbo.CUSTOMER_MASTER where t4.ship_to =CUSTOMER_MASTER.CUST_CD  and t4.cust_sub_cd=CUSTOMER_MASTER.CUST_SUB_CD) as SHIP_ADDRESS,\r\n" +
" (select TELNO from PM.dbo.CUSTOMER_MASTER where t4.ship_to =CUSTOMER_MASTER.CUST_CD and t4.cust_sub_cd=CUSTOMER_MASTER.CUST_SUB_CD ) as SHIP_TEL,\r\n" +
" (select FAXNO from PM.dbo.CUSTOMER_MASTER where t4.ship_to =CUSTOMER_MASTER.CUST_CD and t4.cust_sub_cd=CUSTOMER_MASTER.CUST_SUB_CD ) as SHIP_FAX,\r\n" +
" (select CUST_ATTN from PM.dbo.CUSTOMER_MASTER where t4.ship_to =CUSTOMER_MASTER.CUST_CD and t4.cust_sub_cd=CUSTOMER_MASTER.CUST_SUB_CD ) as SHIP_ATTN,\r\n" +
" (select CUST_NAME from PM.dbo.CUSTOMER_MASTER where t4.ship_to =CUSTOMER_MASTER.CUST_CD and t4.cust_sub_cd=CUSTOMER_MASTER.CUST_SUB_CD ) as CUST_NAME,\r\n" +
" (select top 1 CUST_DESC from PM.dbo.CUSTOMER_MASTER where t4.bill_to =CUSTOMER_MASTER.CUST_CD order by CUST_SUB_CD ) as BILL_NAME,\r\n" +
" (select top 1 [STATE] +' '+ ADDRESS1 +' '+ ADDRESS2 +' '+ADDRESS3+' '+ ADDRESS4 from PM.dbo.CUSTOMER_MASTER where t4.bill_to =CUSTOMER_MASTER.CUST_CD order by CUST_SUB_CD  ) as BILL_ADDRESS,\r\n" +
" (select top 1 TELNO from PM.dbo.CUSTOMER_MASTER where t4.bill_to =CUSTOMER_MASTER.CUST_CD order by CUST_SUB_CD ) as BILL_TEL, \r\n" +
" (select top 1 FAXNO from PM.dbo.CUSTOMER_MASTER where t4.bill_to =CUSTOMER_MASTER.CUST_CD order by CUST_SUB_CD ) as BILL_FAX, \r\n" +
" (select top 1 CUST_ATTN from PM.dbo.CUSTOMER_MASTER where t4.bill_to =CUSTOMER_MASTER.CUST_CD order by CUST_SUB_CD ) as BILL_ATTN, \r\n" +
"FORMAT(t4.document_date, 'MMM dd,yyyy') as DOCUMENT_DATES ,\r\n" +
"FORMAT(t4.sailing_on_about, 'dd/MMM/yyyy') as SAILING_ON_ABOUTS,\r\n" +
"FORMAT(t4.eta_on_about, 'dd/MMM/yyyy') as ETA_ON_ABOUTS\r\n" +
",t2.ITEM_DESC,t2.ITEM_UMSR,t2.CATG_CD,t2.REMARKS,t3.QTY_PER_BOX,t3.ITEM_NO_REF,t3.WEIGHT_MOTOR,t3.PALLET_WIDTH,t3.PALLET_LENGHT,t3.PALLET_HEIGHT,t3.PALLET_WEIGHT,t3.BOX_PER_PALLET\r\n" +
",((t3.PALLET_WIDTH*t3.PALLET_LENGHT*t3.PALLET_HEIGHT )/1000000) as MEASUREMENT\r\n" +
",REPLACE(t4.shipping_mark, '  ', '') as SHIP_MARK,t4.from_name\tas FROM_NAME,t4.via\tas VIA,t4.to_name as TO_NAME,t4.ship_by as SHIP_BY,t4.voyage as VOYAGE,t4.carrier AS CARRIER\r\n" +
",t4.payment_term AS PAYMENT_TERM,t4.credit_term as CREDIT_TERM,t4.currency as CURRENCY ,t4.currency_rate as CURRENCY_RATE\r\n" +
",t1.DOCUMENT_NO,t4.packing_type as PACKING_TYPE, FORMAT(t4.delivery_day, 'dd/MMM/yyyy') as DELIVERY_DAYS,t4.no_commercial as NO_COMMERCIAL\r\n" +
", ISNULL((select count(*) from [PM].[dbo].[EXT_PACKING_LIST] as t6 where t6.DOCUMENT_NO = t1.document_no   ) ,0 ) as COUNT_PALLET\r\n" +
"                    \r\n" +
"                    FROM NSTDWH.dbo.txnln_invoice_pm as t1\r\n" +
"                    inner join PM.dbo.ITEM_MASTER as t2 on t1.item_id= t2.ITEM_NO\r\n" +
"                    inner join PM.dbo.EXT_PACKING_MASTER as t3 on t1.item_id=t3.ITEM_NO\r\n" +
"                    inner join NSTDWH.dbo.txn_invoice_pm as t4 on t1.document_no=t4.document_no\r\n" +
"                    left join PM.dbo.SALES_ORDER as t5 on t1.ORDER_NO=t5.ORDER_NO\r\n" +
"                    where t1.document_no=" + mm.QT(document_no) + " and t1.item_status not in('2') and t1.quantity <> 0\r\n" +
"                    and (select min(t6.PALLET_NO) from [PM].[dbo].[EXT_PACKING_LIST] as t6 where t6.DOCUMENT_NO = t1.document_no and t6.ITEM_NO =t1.item_id and t6.PALLET_STATUS <> 2 ) <> 0\r\n" +
"                    group by  t1.document_no\r\n" +
"                        ,t1.item_no\r\n" +
"\t\t\t\t\t\t,t1.mfg_no\r\n" +
"                        ,t1.item_id\r\n" +
"                        ,t1.order_no\r\n" +
"                        ,t1.item_status\r\n" +
"                        ,t1.quantity\r\n" +
"                        ,t2.ITEM_DESC,t2.ITEM_UMSR,t2.CATG_CD,t2.REMARKS,t3.QTY_PER_BOX,t3.ITEM_NO_REF,t3.WEIGHT_MOTOR,t3.PALLET_WIDTH,t3.PALLET_LENGHT,t3.PALLET_HEIGHT,t3.PALLET_WEIGHT,t3.BOX_PER_PALLET\r\n" +
"                        ,t5.CUST_ORDER_NO\r\n" +
"\t\t\t\t\t\t,t4.invoice_no ,t4.shipping_mark,t4.from_name\t,t4.via,t4.to_name,t4.ship_by,t4.voyage ,t4.carrier\r\n" +
",t4.payment_term ,t4.credit_term ,t4.currency ,t4.currency_rate ,t4.cust_sub_cd,t4.ship_to,t4.bill_to,t4.document_date,t4.sailing_on_about,t4.eta_on_about\r\n" +
",t1.DOCUMENT_NO,t4.packing_type,t4.delivery_day,t4.no_commercial\r\n" +
"                        --order by t1.item_no\r\n" +
"\t\t\t\t\t\r\n" +
"\t\t\t\t\t\tUNION\r\n" +
"SELECT  \r\n" +
" t1.document_no as DOC_NO\r\n" +
" ,t1.invoice_no as INVOICE_NO\r\n" +
" ,min(t1.PALLET_NO) as PALLET_NO\r\n" +
" ,max(t1.PALLET_NO) as BOX_NO\r\n" +
"  ,t1.ITEM_NO as ITEM_NO\r\n" +
"  ,t1.mfg_no as MFG_NO\r\n" +
" --,(select max(item_no) +1  from [NSTDWH].[dbo].[txnln_invoice_pm] as t6 where t6.document_no = t1.DOCUMENT_NO and t6.item_id = t1.ITEM_NO group by t6.item_id)\r\n" +
" ,min(t1.PALLET_NO) AS ITEM_ID\r\n" +
" , 0 as ITEM_STATUS\r\n" +
"  ,t1.QUANTITY as ITEM_QUANTITY\r\n" +
"  ,t1.PALLET_STATUS\r\n" +
"  ,sum(t1.QUANTITY)as SUM_QUANTITY\r\n" +
" ,sum(NET_WEIGHT) as SUM_NET_WEIGHT\r\n" +
" ,sum(GROSS_WEIGHT) as SUM_GROSS_WEIGHT\r\n" +
",((t5.PALLET_WIDTH*t5.PALLET_LENGHT*t5.PALLET_HEIGHT )/1000000)as  SUM_MEASUREMENT\r\n" +
",t1.QUANTITY\r\n" +
",t1.NET_WEIGHT\r\n" +
",t1.GROSS_WEIGHT\r\n" +
" ,t1.order_no as ORDER_NO\r\n" +
" ,CASE\r\n" +
"WHEN t7.CUST_ORDER_NO IS NULL THEN ''\r\n" +
"ELSE t7.CUST_ORDER_NO\r\n" +
"END as CUST_ORDER_NO\r\n" +
",(select CUST_DESC from PM.dbo.CUSTOMER_MASTER where t6.ship_to =CUSTOMER_MASTER.CUST_CD and t6.cust_sub_cd=CUSTOMER_MASTER.CUST_SUB_CD ) as SHIP_NAME,\r\n" +
" (select [STATE] +' '+ ADDRESS1 +' '+ ADDRESS2 +' '+ADDRESS3+' '+ ADDRESS4 from PM.dbo.CUSTOMER_MASTER where t6.ship_to =CUSTOMER_MASTER.CUST_CD  and t6.cust_sub_cd=CUSTOMER_MASTER.CUST_SUB_CD) as SHIP_ADDRESS,\r\n" +
" (select TELNO from PM.dbo.CUSTOMER_MASTER where t6.ship_to =CUSTOMER_MASTER.CUST_CD and t6.cust_sub_cd=CUSTOMER_MASTER.CUST_SUB_CD ) as SHIP_TEL,\r\n" +
" (select FAXNO from PM.dbo.CUSTOMER_MASTER where t6.ship_to =CUSTOMER_MASTER.CUST_CD and t6.cust_sub_cd=CUSTOMER_MASTER.CUST_SUB_CD ) as SHIP_FAX,\r\n" +
" (select CUST_ATTN from PM.dbo.CUSTOMER_MASTER where t6.ship_to =CUSTOMER_MASTER.CUST_CD and t6.cust_sub_cd=CUSTOMER_MASTER.CUST_SUB_CD ) as SHIP_ATTN,\r\n" +
" (select CUST_NAME from PM.dbo.CUSTOMER_MASTER where t6.ship_to =CUSTOMER_MASTER.CUST_CD and t6.cust_sub_cd=CUSTOMER_MASTER.CUST_SUB_CD ) as CUST_NAME,\r\n" +
" (select top 1 CUST_DESC from PM.dbo.CUSTOMER_MASTER where t6.bill_to =CUSTOMER_MASTER.CUST_CD order by CUST_SUB_CD ) as BILL_NAME,\r\n" +
" (select top 1 [STATE] +' '+ ADDRESS1 +' '+ ADDRESS2 +' '+ADDRESS3+' '+ ADDRESS4 from PM.dbo.CUSTOMER_MASTER where t6.bill_to =CUSTOMER_MASTER.CUST_CD order by CUST_SUB_CD  ) as BILL_ADDRESS,\r\n" +
" (select top 1 TELNO from PM.dbo.CUSTOMER_MASTER where t6.bill_to =CUSTOMER_MASTER.CUST_CD order by CUST_SUB_CD ) as BILL_TEL, \r\n" +
" (select top 1 FAXNO from PM.dbo.CUSTOMER_MASTER where t6.bill_to =CUSTOMER_MASTER.CUST_CD order by CUST_SUB_CD ) as BILL_FAX, \r\n" +
" (select top 1 CUST_ATTN from PM.dbo.CUSTOMER_MASTER where t6.bill_to =CUSTOMER_MASTER.CUST_CD order by CUST_SUB_CD ) as BILL_ATTN, \r\n" +
"FORMAT(t6.document_date, 'MMM dd,yyyy') as DOCUMENT_DATES ,\r\n" +
"FORMAT(t6.sailing_on_about, 'dd/MMM/yyyy') as SAILING_ON_ABOUTS,\r\n" +
"FORMAT(t6.eta_on_about, 'dd/MMM/yyyy') as ETA_ON_ABOUTS\r\n" +
",t4.ITEM_DESC,t4.ITEM_UMSR,t4.CATG_CD,t4.REMARKS\r\n" +
",t5.QTY_PER_BOX,t5.ITEM_NO_REF,t5.WEIGHT_MOTOR,t5.PALLET_WIDTH,t5.PALLET_LENGHT,t5.PALLET_HEIGHT,t5.PALLET_WEIGHT,t5.BOX_PER_PALLET\r\n" +
",((t5.PALLET_WIDTH*t5.PALLET_LENGHT*t5.PALLET_HEIGHT )/1000000) as MEASUREMENT\r\n" +
",REPLACE(t6.shipping_mark, '  ', '') as SHIP_MARK,t6.from_name\tas FROM_NAME,t6.via\tas VIA,t6.to_name as TO_NAME,t6.ship_by as SHIP_BY,t6.voyage as VOYAGE,t6.carrier AS CARRIER\r\n" +
",t6.payment_term AS PAYMENT_TERM,t6.credit_term as CREDIT_TERM,t6.currency as CURRENCY ,t6.currency_rate as CURRENCY_RATE\r\n" +
",t1.DOCUMENT_NO,t6.packing_type as PACKING_TYPE, FORMAT(t6.delivery_day, 'dd/MMM/yyyy') as DELIVERY_DAYS,t6.no_commercial as NO_COMMERCIAL\r\n" +
",ISNULL((select count(*) from [PM].[dbo].[EXT_PACKING_LIST] as t8 where t8.DOCUMENT_NO = t1.document_no   ) ,0 )  as COUNT_PALLET\r\n" +
"\r\n" +
"  FROM [PM].[dbo].[EXT_PACKING_LIST] as t1 \r\n" +
"  inner join PM.dbo.ITEM_MASTER as t4 on t1.ITEM_NO= t4.ITEM_NO\r\n" +
"  inner join PM.dbo.EXT_PACKING_MASTER as t5 on t1.ITEM_NO=t5.ITEM_NO\r\n" +
"  left join PM.dbo.SALES_ORDER as t7 on t1.ORDER_NO=t7.ORDER_NO\r\n" +
"  inner join NSTDWH.dbo.txn_invoice_pm as t6 on t1.DOCUMENT_NO=t6.document_no\r\n" +
"  where t1.document_no=" + mm.QT(document_no) + " and t1.PALLET_STATUS = 2 and t1.QUANTITY <> 0\r\n" +
"  group by t1.document_no,t1.quantity,t1.ITEM_NO ,t1.mfg_no,t1.ORDER_NO,t5.QTY_PER_BOX ,t4.ITEM_DESC,t4.ITEM_UMSR,t4.CATG_CD,t4.REMARKS\r\n" +
"   ,t5.ITEM_NO_REF,t5.WEIGHT_MOTOR,t5.PALLET_WIDTH,t5.PALLET_LENGHT,t5.PALLET_HEIGHT,t5.PALLET_WEIGHT,t5.BOX_PER_PALLET,t1.invoice_no\r\n" +
"   ,t6.ship_to,t6.bill_to,t6.document_date,t6.sailing_on_about,t6.eta_on_about,t6.shipping_mark,t6.from_name,t6.via\t,t6.to_name,t6.ship_by,t6.voyage,t6.carrier\r\n" +
",t6.payment_term ,t6.credit_term,t6.currency  ,t6.currency_rate ,t6.cust_sub_cd\r\n" +
",t1.DOCUMENT_NO,t6.packing_type, t6.delivery_day,t6.no_commercial\r\n" +
"   ,t7.CUST_ORDER_NO,t1.NET_WEIGHT,t1.GROSS_WEIGHT,t1.PALLET_STATUS\r\n" +
"   order by item_no ,item_id";

            // The ORDER BY uses the first part's output names, so rows sort by item code (ITEM_NO)
            // and then by ITEM_ID. ITEM_ID is the invoice line number in the first part and the
            // first pallet of the status 2 group in the second. DOC_NO holds document_no in both
            // parts. In the second part, SUM_* columns cover only their own group, which is keyed
            // on quantity, so two status 2 rows of 30 give SUM_QUANTITY 60.
            return mm.dtDataPM(sql);
        }
        /// <summary>
        /// Adds, for one document, the largest GROSS_WEIGHT of each item and pallet-status pair,
        /// one weight per pair however many pallets it has. Item A with pallets at 50, 50 and 52
        /// plus a status 2 row at 30 gives 52 + 30 = 82. The (decimal) cast needs a non-null
        /// decimal value; a NULL maximum arrives as DBNull and the unboxing throws.
        /// </summary>
        public static decimal dtPackigSum_gross(string doc_no, string document_no)
        {
            decimal sum_gross_w = 0;
            string sql = "SELECT max(GROSS_WEIGHT) as gross_weight FROM [PM].[dbo].[EXT_PACKING_LIST] where document_no="+mm.QT(document_no)+ "group by ITEM_NO,PALLET_STATUS";
            DataTable dt = new DataTable();
            dt = mm.dtDataPM(sql);
            foreach (DataRow item in dt.Rows)
            {
                sum_gross_w += (decimal)item["gross_weight"];
            }

            return sum_gross_w;
        }
        /// <summary>
        /// Totals the measurement of one document. Each group of equal quantity, item and status
        /// contributes its unit measurement times the span of its pallet numbers, and the groups
        /// are added up in C#. Pallets 3 to 5 at 1.8 each give 5.4. The span counts gaps too, so a
        /// group on pallets 3 and 7 counts as 5 pallets. As with the gross total, a NULL
        /// TOTAL_MEASUREMENT makes the cast throw.
        /// </summary>
        public static decimal dtPackigsum_measurement(string doc_no, string document_no)
        {
            decimal measurement_all = 0;
            string sql = " SELECT t1.ITEM_NO,t1.QUANTITY ,((max(t1.PALLET_NO)-min(t1.PALLET_NO))+1) as TOTAL_PALLET_NO  \r\n" +
                              "                                ,((t2.PALLET_WIDTH*t2.PALLET_LENGHT*t2.PALLET_HEIGHT )/1000000) as MEASUREMENT\r\n" +
                              "                                ,((t2.PALLET_WIDTH*t2.PALLET_LENGHT*t2.PALLET_HEIGHT )/1000000) *((max(t1.PALLET_NO)-min(t1.PALLET_NO))+1) as TOTAL_MEASUREMENT\r\n" +
                              "                            FROM [PM].[dbo].[EXT_PACKING_LIST] as t1\r\n" +
                              "                            inner join PM.dbo.EXT_PACKING_MASTER as t2 on t1.ITEM_NO=t2.ITEM_NO\r\n" +
                              "                            where t1.document_no=" + mm.QT(document_no) +
                              " group by t1.QUANTITY,t1.ITEM_NO,t1.PALLET_STATUS,t2.PALLET_WIDTH,t2.PALLET_LENGHT,t2.PALLET_HEIGHT";
            DataTable dt = new DataTable();
            dt = mm.dtDataPM(sql);
            foreach (DataRow item in dt.Rows)
            {
                measurement_all += (decimal)item["TOTAL_MEASUREMENT"];
            }

            return measurement_all;
        }

        /// <summary>
        /// Returns label rows for one invoice and DOC_NO, one per distinct pallet and label text,
        /// excluding zero quantities and sorted by pallet. MADE_IN is a fixed literal. QUANTITY is
        /// capped at one box: 250 with QTY_PER_BOX 100 prints 100, and 40 prints 40.
        /// CUSTOMER_MASTER is matched on CUST_CD alone, so a code with several sub-codes whose
        /// names differ yields one row per name.
        /// </summary>
        public static DataTable dtShippingMark(string inv, string doc)
        {
                string sql = "";
                    sql = " select distinct t1.INVOICE_NO,t1.MFG_NO as CUSTOMER_ITEM_CODE ,t2.CUST_NAME,t1.PALLET_NO,t3.from_name as FROM_NAME\r\n" +
                     "                        --,MADE_IN = B.value\r\n" +
                     "                    ,'THAILAND' as MADE_IN\r\n" +
                     "                      ,t3.to_name as TO_NAME\r\n" +
                     "                    ,t3.packing_type as PACKING_TYPE ,\r\n" +
                     "\t\t\t\t\tCASE \r\n" +
                     "\t\t\t\t\t\tWHEN t1.QUANTITY >= t4.QTY_PER_BOX THEN t4.QTY_PER_BOX \r\n" +
                     "\t\t\t\t\t\tELSE t1.QUANTITY\r\n" +
                     "\t\t\t\t\tEND AS QUANTITY\r\n" +
                     "                    from EXT_PACKING_LIST as t1\r\n" +
                     "                    inner join CUSTOMER_MASTER as t2 on t1.CUST_CD = t2.CUST_CD\r\n" +
                     "                    inner join NSTDWH.dbo.txn_invoice_pm as t3 on t1.INVOICE_NO = t3.invoice_no and t1.DOCUMENT_NO=t3.document_no\r\n" +
                     "\t\t\t\t\tinner join EXT_PACKING_MASTER as t4 on t1.ITEM_NO = t4.ITEM_NO\r\n" +
                     "                    --Cross Apply string_split(t3.from_name,',',1) B\r\n" +
                     "                    where --ordinal =2 and \r\n" +
                     "                        t1.INVOICE_NO=" + mm.QT(inv) + " and t1.DOC_NO =" + mm.QT(doc);
                sql += " and t1.QUANTITY <> 0 order by PALLET_NO asc ";
            return mm.dtDataPM(sql);
        }
        /// <summary>
        /// Returns part-sheet rows for one invoice and DOC_NO, one per saved pallet row, with no
        /// DISTINCT or grouping. MIN_PALLET_NO and MAX_PALLET_NO are both that row's pallet.
        /// QUANTITY is capped at QTY_PER_BOX as in dtShippingMark, and the customer comes from the
        /// invoice header's ship-to code and sub-code.
        /// </summary>
        public static DataTable dtPartSheet(string inv, string doc)
        {
                string sql = "";
                    // ORDER_NO_LIST joins the order_no of every invoice line of the same document
                    // and item through FOR XML PATH(''), leaving a trailing comma, so orders A1
                    // and B2 give A1,B2,. The subquery has no ORDER BY, so the order of entries is
                    // not fixed. FOR XML also escapes characters such as &. A NULL order_no is
                    // skipped, because NULL + ',' is NULL.
                    sql = "  select t3.CUST_DESC as CUSTOMER_NAME,t1.ITEM_NO as PART_NO,t4.ITEM_DESC as PART_NAME,t1.INVOICE_NO,t1.MFG_NO,\r\n" +
                     "                    CASE \r\n" +
                     "\t\t\t\t\t\tWHEN t1.QUANTITY >= t5.QTY_PER_BOX THEN t5.QTY_PER_BOX \r\n" +
                     "\t\t\t\t\t\tELSE t1.QUANTITY\r\n" +
                     "\t\t\t\t\tEND AS QUANTITY\r\n" +
                     "                    ,t4.ITEM_UMSR,t2.packing_type as PACKING_TYPE,FORMAT(t2.delivery_day, 'dd/MMM/yyyy') as DELIVERY_DAYS\r\n" +
                     "\t\t\t\t\t--,min(t1.PALLET_NO) as MIN_PALLET_NO,max(t1.PALLET_NO) as MAX_PALLET_NO\r\n" +
                     "\t\t\t\t\t,t1.PALLET_NO as MIN_PALLET_NO,t1.PALLET_NO as MAX_PALLET_NO\r\n" +
                     "\t\t\t\t\t--,t1.ORDER_NO_LIST\r\n" +
                     "\t\t\t\t\t,CAST((\r\n" +
                     "\t\t\t\t\tselect order_no+',' from NSTDWH.dbo.txnln_invoice_pm as t6 \r\n" +
                     "\t\t\t\t\twhere t6.document_no = t1.DOCUMENT_NO and t6.item_id = t1.ITEM_NO\r\n" +
                     "\t\t\t\t\tFOR XML PATH(''))as varchar(max))\r\n" +
                     "\t\t\t\t\tas ORDER_NO_LIST\r\n" +
                     "\t\t\t\t\t,t1.ITEM_NO\r\n" +
                     "\t\t\t\t\t,t1.DOCUMENT_NO\r\n" +
                     "                    from EXT_PACKING_LIST as t1\r\n" +
                     "                    inner join NSTDWH.dbo.txn_invoice_pm as t2 on t1.INVOICE_NO = t2.invoice_no and t1.DOCUMENT_NO=t2.document_no\r\n" +
                     "                    inner join CUSTOMER_MASTER as t3 on t2.ship_to = t3.CUST_CD and t2.cust_sub_cd = t3.CUST_SUB_CD\r\n" +
                     "                    inner join ITEM_MASTER as t4 on t1.ITEM_NO=t4.ITEM_NO\r\n" +
                     "\t\t\t\t\tinner join EXT_PACKING_MASTER as t5 on t1.ITEM_NO = t5.ITEM_NO \r\n" +
                     "                    where t1.INVOICE_NO=" + mm.QT(inv) + " and t1.DOC_NO =" + mm.QT(doc);
                sql += "order by MIN_PALLET_NO ASC";


            return mm.dtDataPM(sql);
        }

        /// <summary>
        /// Lists every saved packing list, with no filter, as distinct invoice_no, DOC_NO and
        /// document_no plus formatted document and creation dates. DISTINCT applies to the
        /// formatted text, so rows of one DOC_NO created on different days appear once per day.
        /// FORMAT without a culture argument takes month names from the SQL Server session
        /// language.
        /// </summary>
        public static DataTable dtListPackingReprint()
        {
            string sql = "";
            sql = " SELECT distinct t1.invoice_no,t2.DOC_NO,t1.document_no,FORMAT(document_date, 'MMMM dd,yyyy') as document_date,FORMAT(t2.CREATE_DATE, 'MMMM dd,yyyy') as create_date\r\n" +
                    "                        FROM [NSTDWH].[dbo].[txn_invoice_pm] as t1\r\n" +
                    "                          inner join [PM].[dbo].[EXT_PACKING_LIST] as t2 on t1.invoice_no =t2.INVOICE_NO and t2.DOCUMENT_NO=t1.document_no\r\n" +
                    "                       -- group by t1.invoice_no,t1.document_date,t2.DOC_NO,t2.CREATE_DATE ";
            return mm.dtDataPM(sql);
        }
        /// <summary>
        /// Returns the same rows and join as dtListPackingReprint, with columns in the order
        /// invoice_no, document_no, DOC_NO.
        /// </summary>
        public static DataTable dtListPartSheetReprint()
        {
            string sql = "";
            sql = " SELECT distinct t1.invoice_no,t1.document_no,t2.DOC_NO,FORMAT(document_date, 'MMMM dd,yyyy') as document_date,FORMAT(t2.CREATE_DATE, 'MMMM dd,yyyy') as create_date\r\n" +
                    "                        FROM [NSTDWH].[dbo].[txn_invoice_pm] as t1\r\n" +
                    "                          inner join [PM].[dbo].[EXT_PACKING_LIST] as t2 on t1.invoice_no =t2.INVOICE_NO and t2.DOCUMENT_NO=t1.document_no\r\n" +
                    "                       -- group by t1.invoice_no,t1.document_date,t2.DOC_NO,t2.CREATE_DATE ";
            return mm.dtDataPM(sql);
        }

        /// <summary>
        /// Returns the same rows and column order as dtListPartSheetReprint.
        /// </summary>
        public static DataTable dtListShippingMarkReprint()
        {
            string sql = "";
            sql = " SELECT distinct t1.invoice_no,t1.document_no,t2.DOC_NO,FORMAT(document_date, 'MMMM dd,yyyy') as document_date,FORMAT(t2.CREATE_DATE, 'MMMM dd,yyyy') as create_date\r\n" +
                    "                        FROM [NSTDWH].[dbo].[txn_invoice_pm] as t1\r\n" +
                    "                          inner join [PM].[dbo].[EXT_PACKING_LIST] as t2 on t1.invoice_no =t2.INVOICE_NO and t2.DOCUMENT_NO=t1.document_no\r\n" +
                    "                       -- group by t1.invoice_no,t1.document_date,t2.DOC_NO,t2.CREATE_DATE ";
            return mm.dtDataPM(sql);
        }

        /// <summary>
        /// Counts distinct packing numbers created in the database's current calendar month. COUNT
        /// always returns one row, so Rows[0] exists and is 0 for an empty month.
        /// </summary>
        public static int dtPackingCount()
        {
            string sql = "";
            sql = " SELECT count(distinct DOC_NO) as count_packing  FROM [PM].[dbo].[EXT_PACKING_LIST] where   MONTH(CREATE_DATE) =  MONTH(getdate()) and YEAR(CREATE_DATE) = YEAR(getdate())";
            DataTable dt = new DataTable();
            dt = mm.dtDataPM(sql);
            return Convert.ToInt32(dt.Rows[0]["count_packing"].ToString());
        }

        /// <summary>
        /// Tells whether any packing row already exists for an invoice document; doc_no is compared
        /// with DOCUMENT_NO, not with DOC_NO.
        /// </summary>
        public static bool chk_packing_doc_no(string doc_no)
        {
            bool status = false;
            string sql = "";
            sql = " SELECT distinct [DOC_NO] FROM [PM].[dbo].[EXT_PACKING_LIST] where DOCUMENT_NO =" + mm.QT(doc_no);
            DataTable dt = new DataTable();
            dt = mm.dtDataPM(sql);
            if(dt.Rows.Count > 0)
            {
                status = true;
            }
            else
            {
                status = false;
            }
            return status;
        }
        /// <summary>
        /// Returns the packing number already used by an invoice document, or a new monthly number
        /// from dtGenDocNoMax when there is none. If one document has several DOC_NO values, the
        /// query has no ORDER BY, so which one Rows[0] returns is not fixed.
        /// </summary>
        public static string dtGenDocNo(string doc_no)
        {
            string doc = "";
            string sql = "";
            sql = " SELECT distinct [DOC_NO] FROM [PM].[dbo].[EXT_PACKING_LIST] where DOCUMENT_NO =" + mm.QT(doc_no); 
            DataTable dt = new DataTable();
            dt = mm.dtDataPM(sql);
            if(dt.Rows.Count > 0)
            {
                doc = dt.Rows[0]["DOC_NO"].ToString();
            }
            else
            {
                doc = dtGenDocNoMax();
            }
             
            return doc;
        }
    }
}
