/*
 * Builds SQL text for invoice search, header display, packing-list lookups, header and line
 * updates, print and reprint listings and a monthly count, and returns results as DataTables or
 * plain values. Reads run through mm.dtDataINV or mm.dtDataPM. Each update takes an open
 * SqlConnection from the caller, runs its statements on it, and reports success as a bool;
 * database errors are caught and become false instead of propagating. Every method is static and
 * shares the one mm instance, so no call order is required between them.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using WebBraranexPacking.Models;

namespace WebBraranexPacking.MainClass
{
    public class DataInvoice
    {
        /// <summary>
        /// One static MainClass shared by every method here; each query wraps its values with mm.QT
        /// and is executed by one of mm's dtData methods or on the caller's connection.
        /// </summary>
        private static MainClass mm = new MainClass();

        /// <summary>
        /// Search for the invoice list: each non-null field of s adds one AND clause, so a search
        /// with every field null returns all invoices.
        /// </summary>
        public static DataTable InvoiceList(InvoiceSearch s)
        {
            string mySql = "";
            string mySqlWhere = "";
            // Only null skips a filter; an empty string still adds a clause and matches only rows
            // whose column equals that value.
            if (s.invoice_no != null)
            {
                mySqlWhere += " AND t1.invoice_no = "+ mm.QT(s.invoice_no)+"";
            }
            if (s.document_no != null)
            {
              
                mySqlWhere += " AND t1.document_no = " + mm.QT(s.document_no) + "";
            }
            // The invoice_deate field filters the document_date column, not a column of its own
            // name.
            if (s.invoice_deate != null)
            {
               
                mySqlWhere += " AND t1.document_date = " + mm.QT(s.invoice_deate) + "";
            }
            if (s.packing_no != null)
            {
                
                // DOC_NO comes from the left-joined packing table, so setting packing_no leaves
                // out invoices that have no packing row.
                mySqlWhere += " AND t2.DOC_NO = "+ mm.QT(s.packing_no) + "";  
            }
            // The left join keeps invoices without packing rows, with DOC_NO and DOCUMENT_NO null.
            // "where 1=1" lets each appended clause start with AND. DENSE_RANK numbers by
            // document_no without gaps, so documents A, A, B get 1, 1, 2.
            mySql = @"select distinct t1.document_no,FORMAT(t1.document_date, 'dd-MMM-yyyy') as document_date,t1.invoice_no,ship_to,payment_term 
                      ,t2.DOC_NO,t2.DOCUMENT_NO,DENSE_RANK()  OVER(ORDER BY t1.document_no ASC) AS rows
                      from NSTDWH.dbo.txn_invoice_pm as t1
                      left join PM.dbo.EXT_PACKING_LIST as t2 on t1.INVOICE_NO=t2.invoice_no and t1.document_no=t2.DOCUMENT_NO
                    where 1=1 " + mySqlWhere;

            return mm.dtDataINV(mySql);
        }
        /// <summary>
        /// Returns the header row of one document_no, with formatted dates and customer names,
        /// addresses and attention names looked up by scalar subqueries, followed by every raw
        /// column through *.
        /// </summary>
        public static DataTable dtListInvs(string inv)
        {
            string mySql = "";
            // Ship-to lookups match both CUST_CD and CUST_SUB_CD, while bill-to lookups match only
            // CUST_CD and take the first row by CUST_SUB_CD. Addresses join parts with '+', so
            // under SQL Server's default setting one NULL part makes the whole address NULL. The
            // doc_no subquery yields one value only when the document's packing rows share a
            // single DOC_NO. Formatted columns carry new names (document_dates) because * also
            // returns the raw ones.
            mySql = @" select (select CUST_NAME from PM.dbo.CUSTOMER_MASTER where txn_invoice_pm.ship_to =CUSTOMER_MASTER.CUST_CD and txn_invoice_pm.cust_sub_cd=CUSTOMER_MASTER.CUST_SUB_CD ) as cuts_name,
                            (select CUST_DESC from PM.dbo.CUSTOMER_MASTER where txn_invoice_pm.ship_to =CUSTOMER_MASTER.CUST_CD and txn_invoice_pm.cust_sub_cd=CUSTOMER_MASTER.CUST_SUB_CD ) as ship_name,
                            (select [STATE] +' '+ ADDRESS1 +' '+ ADDRESS2 +' '+ADDRESS3+' '+ ADDRESS4 from PM.dbo.CUSTOMER_MASTER where txn_invoice_pm.ship_to =CUSTOMER_MASTER.CUST_CD  and txn_invoice_pm.cust_sub_cd=CUSTOMER_MASTER.CUST_SUB_CD) as ship_address,
                            (select CUST_ATTN from PM.dbo.CUSTOMER_MASTER where txn_invoice_pm.ship_to =CUSTOMER_MASTER.CUST_CD and txn_invoice_pm.cust_sub_cd=CUSTOMER_MASTER.CUST_SUB_CD ) as ship_attn,
                            (select top 1 CUST_DESC from PM.dbo.CUSTOMER_MASTER where txn_invoice_pm.bill_to =CUSTOMER_MASTER.CUST_CD order by CUST_SUB_CD ) as bill_name,
                            (select top 1 [STATE] +' '+ ADDRESS1 +' '+ ADDRESS2 +' '+ADDRESS3+' '+ ADDRESS4 from PM.dbo.CUSTOMER_MASTER where txn_invoice_pm.bill_to =CUSTOMER_MASTER.CUST_CD order by CUST_SUB_CD ) as bill_address,
                            (select top 1 CUST_ATTN from PM.dbo.CUSTOMER_MASTER where txn_invoice_pm.bill_to =CUSTOMER_MASTER.CUST_CD order by CUST_SUB_CD ) as bill_attn, 
                      FORMAT(document_date, 'dd-MMM-yyyy') as document_dates ,FORMAT(sailing_on_about, 'dd-MMM-yyyy') as sailing_on_abouts,FORMAT(eta_on_about, 'dd-MMM-yyyy') as eta_on_abouts, 
                      (select DOC_NO from pm.dbo.EXT_PACKING_LIST  where txn_invoice_pm.document_no=EXT_PACKING_LIST.document_no group by DOC_NO) as doc_no,FORMAT(delivery_day, 'dd-MMM-yyyy') as delivery_days, *
                    from txn_invoice_pm where document_no =" + mm.QT(inv);
            return mm.dtDataINV(mySql);
        }
        /// <summary>
        /// Maps a packing DOC_NO to its invoice DOCUMENT_NO. With no matching row, Rows[0] throws
        /// IndexOutOfRangeException; with several distinct DOCUMENT_NO values, only the first row
        /// returned is used.
        /// </summary>
        public static string dtListInvsEditPackingInv(string doc_no)
        {
            string mySql = "";
            mySql = @" SELECT distinct [DOCUMENT_NO] FROM [PM].[dbo].[EXT_PACKING_LIST] where DOC_NO =" + mm.QT(doc_no);
            DataTable dt = new DataTable();

            dt = mm.dtDataPM(mySql);
            return dt.Rows[0]["DOCUMENT_NO"].ToString();
        }
        /// <summary>
        /// Overwrites the shipping, terms and customer fields of every txn_invoice_pm row with
        /// pl.DOCUMENT_NO, using the caller's connection and no transaction of its own.
        /// </summary>
        public static bool dtUpdateInvs(SavePackingList pl, SqlConnection cnn)
        {
            string mySql = "";
            bool blResult = false;
            string[] cust_cd;
            string[] ship_to;
            // Only the part before the first '|' is stored, so "C001|Main" becomes "C001"; a value
            // without '|' is stored whole. A null CUST_CD or SHIP_TO_CD throws here, before any
            // SQL runs.
            cust_cd = pl.CUST_CD.Split('|');
            ship_to = pl.SHIP_TO_CD.Split('|');
            #region
            mySql += " UPDATE txn_invoice_pm ";
            mySql += " SET ship_to = " + mm.QT(ship_to[0]) + "";
            mySql += ", bill_to = " + mm.QT(cust_cd[0]) + "";
            mySql += ", shipping_mark = " + mm.QT(pl.SHIPPING_MARK) + "";
            mySql += ", from_name = " + mm.QT(pl.FORM_NAME) + "";
            mySql += ", via = " + mm.QT(pl.VIA) + "";
            mySql += ", to_name = " + mm.QT(pl.TO_NAME) + "";
            mySql += ", ship_by = " + mm.QT(pl.SHIP_BY) + "";
            mySql += ", voyage = " + mm.QT(pl.VOYAGE) + "";
            mySql += ", carrier = " + mm.QT(pl.CARRIER) + "";
            mySql += ", sailing_on_about = " + mm.QT(pl.SAILING_NO_ABOUTS) + "";
            mySql += ", eta_on_about = " + mm.QT(pl.ETA_ON_ABOUTS) + "";
            mySql += ", payment_term = " + mm.QT(pl.PAMENT_TERM) + "";
            mySql += ", currency = " + mm.QT(pl.CURRENCY) + "";
            mySql += ", fob = " + mm.QT(pl.FOB) + "";
            mySql += ", cif = " + mm.QT(pl.CIF) + "";
            mySql += ", cf = " + mm.QT(pl.CF) + "";
            mySql += ", ew = " + mm.QT(pl.EXWORD) + "";
            mySql += ", ddu = " + mm.QT(pl.DDU) + "";
            mySql += ", fob_name = " + mm.QT(pl.FOB_NAME) + "";
            mySql += ", cif_name = " + mm.QT(pl.CIF_NAME) + "";
            mySql += ", ew_name = " + mm.QT(pl.EW_NAME) + "";
            mySql += ", ddu_name = " + mm.QT(pl.DDU_NAME) + "";
            mySql += ", no_commercial = " + mm.QT(pl.NO_COMMERCIAL) + "";
            // FREIGHT and INSURANCE are not wrapped by mm.QT, so their text goes into the
            // statement as it stands and must form a valid SQL value.
            mySql += ", freight = " + pl.FREIGHT + "";
            mySql += ", lastedit_by = " + mm.QT(pl.CREATE_ID) + "";
            // GETDATE() stamps the database server's clock, not the web server's.
            mySql += ", lastedit_date = GETDATE()";
            mySql += ", cust_sub_cd = " + mm.QT(pl.CUST_SUB_CD) + "";
            mySql += ", remark = " + mm.QT(pl.REMARK) + "";
            mySql += ", insurance = " + pl.INSURANCE + "";
            mySql += ", packing_type = " + mm.QT(pl.PACKING_TYPE) + "";
            mySql += ", delivery_day = " + mm.QT(pl.DELIVERY_DAYS) + "";
            mySql += ", country_origin= " + mm.QT(pl.COUNTRY_ORIGIN) + "";
            mySql += " WHERE document_no= " + mm.QT(pl.DOCUMENT_NO) + "";
            #endregion
            SqlCommand cmd = new SqlCommand(mySql, cnn);
            // Any database error is caught and reported as false; the caller's connection is left
            // as it was.
            try
            {
                cmd.ExecuteNonQuery();
                blResult = true;
            }
            catch (Exception ex)
            {
                blResult = false;
            }
            return blResult;
        }
        /// <summary>
        /// Sets line statuses for a document: the listed lines are cancelled with quantity zero,
        /// or, with no list, every line of the document is reset to status '0'.
        /// </summary>
        public static bool dtUpdateInvsCanc(SavePackingList pl, SqlConnection cnn)
        {
            bool blResult = false;
            bool blFailed = false;
            string mySql = "";
            string CALCULATE = "";
            // "normal" maps to status '1'; any other value, null included, maps to '2'.
            if (pl.CALCULATE == "normal")
            {
                CALCULATE = "1";
            }
            else
            {
                CALCULATE = "2";
            }
            if (pl.InvoiceListCancel != null)
            {
                // Each listed line gets its own UPDATE, and a failure does not stop the rest.
                // blFailed remembers any failure, so one bad line makes the result false while
                // earlier updates stay applied. A non-null but empty list runs nothing and returns
                // false.
                foreach (InvoiceListCancel ds in pl.InvoiceListCancel)
                {
                    #region
                    // Assigned fresh on each pass so the previous line's statement is discarded.
                    mySql = "UPDATE txnln_invoice_pm ";
                    mySql += "SET item_status = " + mm.QT(CALCULATE) + "";
                    mySql += ", lastedit_by = " + mm.QT(pl.CREATE_ID) + "";
                    mySql += ", lastedit_date = GETDATE()";
                    mySql += ", quantity =0";
                    mySql += " WHERE document_no = " + mm.QT(pl.DOCUMENT_NO) + "";
                    // item_no goes in without mm.QT, as a numeric literal.
                    mySql += " and item_no = " + ds.item_no + "";
                    mySql += " and item_id = " + mm.QT(ds.item_id) + "";
                    #endregion
                    SqlCommand cmd = new SqlCommand(mySql, cnn);
                    try
                    {
                        cmd.ExecuteNonQuery();
                        blResult = true;
                    }
                    catch (Exception ex)
                    {
                        blResult = false;
                        blFailed = true;
                    }
                }
            }
            else
            {
                #region
                // Without a cancel list, item_status is reset for all lines of the document while
                // quantity is left unchanged.
                mySql += "UPDATE txnln_invoice_pm ";
                mySql += "SET item_status = " + mm.QT("0") + "";
                mySql += ", lastedit_by = " + mm.QT(pl.CREATE_ID) + "";
                mySql += ", lastedit_date = GETDATE()";
                mySql += " WHERE document_no = " + mm.QT(pl.DOCUMENT_NO) + "";
                #endregion
                SqlCommand cmd = new SqlCommand(mySql, cnn);
                try
                {
                    cmd.ExecuteNonQuery();
                    blResult = true;
                }
                catch (Exception ex)
                {
                    blResult = false;
                }
            }
            return blResult && !blFailed;
        }
        /// <summary>
        /// Returns one row per invoice line for printing, with header, customer, item, packing
        /// master and packing list data for the given invoice, document and packing DOC_NO.
        /// </summary>
        public static DataTable dtListInvoicePrint(string invoice, string document_no, string doc_no)
        {
            string mySql = "";
            // Inner joins drop lines lacking an item master, packing master or matching
            // packing-list row. DISTINCT merges only fully equal rows, so pallets with different
            // MEASUREMENT values give separate rows for one line. net_weight is quantity times
            // WEIGHT_MOTOR, so 100 at 0.5 gives 50; gross_weight adds one PALLET_WEIGHT, so 50
            // plus 20 gives 70. qty_per_box is capped at the quantity: box 50 and quantity 30
            // gives 30, quantity 80 gives 50. The shipping_mark replaces remove runs of three line
            // feeds and double spaces, so "A" followed by three line feeds and "B" becomes "AB".
            // An empty DATA_CHAR7 gets a fixed label, but NULL stays NULL. Zero-quantity lines, as
            // left by cancellation, are excluded.
            mySql = @"  SELECT distinct t1.document_no
                      ,t1.document_date
                      ,t1.invoice_no
                      ,t1.ship_to
	                  ,(select CUST_DESC from PM.dbo.CUSTOMER_MASTER where t1.ship_to =CUSTOMER_MASTER.CUST_CD and t1.cust_sub_cd=CUSTOMER_MASTER.CUST_SUB_CD ) as ship_name
	                  ,(select STATE +' '+ ADDRESS1 +' '+ ADDRESS2 +' '+ADDRESS3+' '+ ADDRESS4 from PM.dbo.CUSTOMER_MASTER where t1.ship_to =CUSTOMER_MASTER.CUST_CD  and t1.cust_sub_cd=CUSTOMER_MASTER.CUST_SUB_CD) as ship_address
	                  ,(select TELNO from PM.dbo.CUSTOMER_MASTER where t1.ship_to =CUSTOMER_MASTER.CUST_CD and t1.cust_sub_cd=CUSTOMER_MASTER.CUST_SUB_CD ) as ship_tel
	                  ,(select FAXNO from PM.dbo.CUSTOMER_MASTER where t1.ship_to =CUSTOMER_MASTER.CUST_CD and t1.cust_sub_cd=CUSTOMER_MASTER.CUST_SUB_CD ) as ship_fax
	                  ,(select CUST_ATTN from PM.dbo.CUSTOMER_MASTER where t1.ship_to =CUSTOMER_MASTER.CUST_CD and t1.cust_sub_cd=CUSTOMER_MASTER.CUST_SUB_CD ) as ship_attn
	                  ,(select CUST_NAME from PM.dbo.CUSTOMER_MASTER where t1.ship_to =CUSTOMER_MASTER.CUST_CD and t1.cust_sub_cd=CUSTOMER_MASTER.CUST_SUB_CD ) as cust_name
                      ,t1.bill_to
	                  ,(select top 1 CUST_DESC from PM.dbo.CUSTOMER_MASTER where t1.bill_to =CUSTOMER_MASTER.CUST_CD order by CUST_SUB_CD ) as bill_name
                      ,(select top 1 STATE +' '+ ADDRESS1 +' '+ ADDRESS2 +' '+ADDRESS3+' '+ ADDRESS4 from PM.dbo.CUSTOMER_MASTER where t1.bill_to =CUSTOMER_MASTER.CUST_CD order by CUST_SUB_CD ) as bill_address
	                  ,(select top 1 TELNO from PM.dbo.CUSTOMER_MASTER where t1.bill_to =CUSTOMER_MASTER.CUST_CD order by CUST_SUB_CD ) as bill_tel 
	                  ,(select top 1 FAXNO from PM.dbo.CUSTOMER_MASTER where t1.bill_to =CUSTOMER_MASTER.CUST_CD order by CUST_SUB_CD ) as bill_fax 
	                  ,(select top 1 CUST_ATTN from PM.dbo.CUSTOMER_MASTER where t1.bill_to =CUSTOMER_MASTER.CUST_CD order by CUST_SUB_CD ) as bill_attn 
	                  ,FORMAT(t1.document_date, 'MMM dd,yyyy') as document_dates 
	                  ,FORMAT(t1.sailing_on_about, 'dd/MMM/yyyy') as sailing_on_abouts
	                  ,FORMAT(t1.eta_on_about, 'dd/MMM/yyyy') as eta_on_abouts 
                      ,replace(replace(replace(replace(t1.shipping_mark,CHAR(10),'|'),'|||',''),'  ',''),'|',CHAR(10)) as shipping_mark
                      ,t1.from_name
                      ,t1.via
                      ,t1.to_name
                      ,t1.ship_by
                      ,t1.voyage
                      ,t1.carrier
                      ,t1.sailing_on_about
                      ,t1.eta_on_about
                      ,t1.credit_term
                      ,t1.payment_term
                      ,t1.currency
                      ,t1.currency_rate
                      ,t1.fob
                      ,t1.cif
                      ,t1.cf
                      ,t1.ew
                      ,t1.ddu
                      ,t1.fob_name
                      ,t1.cif_name
                      ,t1.ew_name
                      ,t1.ddu_name
                      ,t1.no_commercial
                      ,t1.freight
                      ,t1.cust_sub_cd
                      ,t1.remark
                      ,t1.insurance
	                  ,t2.item_no
	                  ,t2.item_id
	                  ,t2.mfg_no
	                  ,t2.order_no
	                  ,t2.original_price
                      ,t2.unit_price
                      ,t2.quantity
                      ,t2.flag
	                  ,t3.ITEM_DESC as item_desc,t3.ITEM_UMSR as item_umsr,t3.CATG_CD as catg_cd,t3.REMARKS as item_remark
					  ,(select max(PALLET_NO) from PM.dbo.EXT_PACKING_LIST as t8 where t8.document_no=t7.document_no ) as pallet_no
					  ,t7.MEASUREMENT as measurement
                      ,(t2.quantity*t6.WEIGHT_MOTOR) as net_weight
					  --,(select sum(distinct NET_WEIGHT) from PM.dbo.EXT_PACKING_LIST as t8 where t8.document_no=t7.document_no and t2.item_id=t8.ITEM_NO group by ITEM_NO ) as net_weight
					  --,t7.NET_WEIGHT
					  --,t7.GROSS_WEIGHT as gross_weight
                     ,((t2.quantity*t6.WEIGHT_MOTOR)+ t6.PALLET_WEIGHT) as gross_weight
					  --,(select sum(distinct GROSS_WEIGHT) from PM.dbo.EXT_PACKING_LIST as t8 where t8.document_no=t7.document_no and t2.item_id=t8.ITEM_NO group by ITEM_NO  ) as gross_weight
					 ,t6.ITEM_NO_REF as item_no_ref
				     ,t6.WEIGHT_MOTOR as weight_motor
				     ,(CASE 
							WHEN t6.QTY_PER_BOX >= t2.quantity THEN t2.quantity
							ELSE t6.QTY_PER_BOX end
					  )as qty_per_box 
				     ,t6.PALLET_WIDTH as pallet_width
				     ,t6.PALLET_LENGHT as pallet_lenght
				     ,t6.PALLET_HEIGHT as pallet_height
				     ,t6.PALLET_WEIGHT as pallet_weight
				     ,t6.BOX_PER_PALLET as box_per_pallet
                     ,(select Min(t8.PALLET_NO) from PM.dbo.EXT_PACKING_LIST as t8 where t8.document_no=t7.document_no and t2.item_id=t8.ITEM_NO group by ITEM_NO ) as min_pallet
					 ,(select Max(t8.PALLET_NO) from PM.dbo.EXT_PACKING_LIST as t8 where t8.document_no=t7.document_no and t2.item_id=t8.ITEM_NO group by ITEM_NO ) as max_pallet
                     ,t1.packing_type,FORMAT(t1.delivery_day, 'dd/MMM/yyyy') as delivery_days,t1.country_origin,t2.unit 
                     ,CASE 
							WHEN t3.DATA_CHAR7 ='' THEN 'RESIN PACKED MOTOR' 
							ELSE t3.DATA_CHAR7 
						END AS group_motor
                  ,(select count(*) from PM.dbo.EXT_PACKING_LIST as t11 where t11.document_no=t7.document_no ) as count_pallet
                  FROM NSTDWH.dbo.txn_invoice_pm as t1
                  INNER JOIN NSTDWH.dbo.txnln_invoice_pm as t2 on t1.document_no = t2.document_no
                  INNER JOIN PM.dbo.ITEM_MASTER as t3 on t2.item_id= t3.ITEM_NO
				  INNER JOIN PM.dbo.EXT_PACKING_MASTER as t6 on t2.item_id =t6.ITEM_NO
				  INNER JOIN PM.dbo.EXT_PACKING_LIST as t7 on t2.item_id =t7.ITEM_NO and t1.invoice_no= t7.INVOICE_NO and t1.document_no=t7.DOCUMENT_NO
                  where t1.invoice_no =" + mm.QT(invoice) + " and t7.DOC_NO =" + mm.QT(doc_no) + " and t7.DOCUMENT_NO =" + mm.QT(document_no) + " and t2.quantity <> 0 order by t2.item_no asc";

            return mm.dtDataINV(mySql);
        }

        /// <summary>
        /// Lists every invoice that has packing rows, one row per invoice, date, DOC_NO and
        /// document, numbered by invoice_no; rows sharing an invoice_no are numbered in no fixed
        /// order.
        /// </summary>
        public static DataTable dtListInvoiceReprint()
        {
            string mySql = "";
            mySql = @"  SELECT ROW_NUMBER() OVER(ORDER BY t1.invoice_no ASC) AS row_no, t1.invoice_no,t2.DOC_NO,t1.document_no,FORMAT(document_date, 'MMMM dd,yyyy') as document_date
                         FROM[NSTDWH].[dbo].[txn_invoice_pm] as t1
                      inner join[PM].[dbo].[EXT_PACKING_LIST] as t2 on t1.invoice_no = t2.INVOICE_NO and t1.document_no=t2.DOCUMENT_NO
                      group by t1.invoice_no, t1.document_date,t2.DOC_NO,t1.document_no ";

            return mm.dtDataINV(mySql);
        }
        /// <summary>
        /// Counts distinct documents dated in the database server's current month and year. COUNT
        /// always returns one row, so Rows[0] exists even when the count is zero.
        /// </summary>
        public static int dtInvoiceCount()
        {
            string mySql = "";
            mySql = @" SELECT count(distinct document_no) as count_inv FROM [NSTDWH].[dbo].[txn_invoice_pm] where   MONTH(document_date) =  MONTH(getdate()) and YEAR(document_date) = YEAR(getdate()) ";
            DataTable dt = new DataTable();

            dt = mm.dtDataPM(mySql);
            return Convert.ToInt32(dt.Rows[0]["count_inv"].ToString());
        }

    }
}
