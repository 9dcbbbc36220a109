/*
 * Reads the line items of one invoice document and writes line edits back, one UPDATE per line
 * keyed by document_no, item_no and item_id. The update methods run on a connection passed in, and
 * UpdateInvsDesQty supplies one from mm.GetConnectionINV. Errors are caught per line; the result
 * is false if any line failed or none ran.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using WebBraranexPacking.Models;

namespace WebBraranexPacking.MainClass
{
    public class DataInvoiceDes
    {
        private static MainClass mm = new MainClass();

        /// <summary>
        /// Lines are inner-joined to ITEM_MASTER, so a line whose item_id has no master row is left
        /// out.
        /// </summary>
        public static DataTable dtListInvDes(string inv)
        {
            string mySql = "";
            mySql = @" select 
                       t1.document_no
                      ,t1.item_no
                      ,t1.item_id
                      ,t1.mfg_no
                      ,t1.order_no
                      ,t1.original_price
                      ,t1.unit_price
                      ,t1.quantity
                      ,t1.flag
                      ,t2.ITEM_DESC
	                  ,t2.ITEM_UMSR 
	                  ,t2.REMARKS 
                      ,t1.item_status
                    from txnln_invoice_pm as t1
                    inner join [PM].[dbo].ITEM_MASTER as t2 on t1.item_id= t2.ITEM_NO    
                    where t1.document_no=" + mm.QT(inv) + " order by t1.item_no ASC";
            return mm.dtDataINV(mySql);
        }
        /// <summary>
        /// Inner join to EXT_PACKING_MASTER drops lines without a packing master row; that table
        /// name is unqualified, so it resolves in the connection's current database.
        /// </summary>
        public static DataTable dtListInvDesL(string inv)
        {
            string mySql = "";
            mySql = @" select t1.item_id,t1.order_no,t1.quantity,t2.QTY_PER_BOX from NSTDWH.dbo.txnln_invoice_pm as t1
                    inner join EXT_PACKING_MASTER as t2 on t1.item_id = t2.ITEM_NO   
                    where t1.document_no=" + mm.QT(inv) + " order by t1.item_no ASC";
            return mm.dtDataINV(mySql);
        }
        /// <summary>
        /// Writes UNIT_PRICE into both original_price and unit_price and resets item_status to '0'.
        /// The WHERE uses each line's own DOCUMENT_NO, not pl.DOCUMENT_NO. A null list throws at
        /// Count; an empty one returns false.
        /// </summary>
        public static bool dtUpdateInvsDes(SavePackingList pl, SqlConnection cnn)
        {
            bool blResult = false;
            bool blFailed = false;
            string mySql = "";
            if (pl.InvoiceListDes.Count > 0)
            {
                foreach (InvoiceListDes ds in pl.InvoiceListDes)
                {
                    #region
                    mySql = "UPDATE txnln_invoice_pm ";
                    mySql += "SET order_no = " + mm.QT(ds.ORDER_NO) + "";
                    mySql += ", original_price =" + ds.UNIT_PRICE + "";
                    mySql += ", unit_price =" + ds.UNIT_PRICE + "";
                    mySql += ", quantity =" + ds.QUANTITY + "";
                    mySql += ", item_status =" + mm.QT("0") + "";
                    mySql += ", lastedit_by = " + mm.QT(pl.CREATE_ID) + "";
                    mySql += ", lastedit_date = GETDATE()";
                    mySql += " WHERE document_no = " + mm.QT(ds.DOCUMENT_NO) + "";
                    mySql += " and item_no = " + ds.ITEM_NO + "";
                    mySql += " and item_id = " + mm.QT(ds.ITEM_ID) + "";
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
           
            return blResult && !blFailed;
        }
        public static bool UpdateInvsDesQty(InvoiceDesQty ins)
        {
            return dtUpdateInvsDesQty(ins, mm.GetConnectionINV());
        }
        /// <summary>
        /// A quantity of zero forces status '1' whatever ds.item_status holds, so quantity 0 gives
        /// '1' and quantity 5 keeps the given status. A null list throws in the foreach, and an
        /// empty one returns false.
        /// </summary>
        public static bool dtUpdateInvsDesQty(InvoiceDesQty ins, SqlConnection cnn)
        {
            bool blResult = false;
            bool blFailed = false;
            string mySql = "";
            foreach (InvoiceDesListQty ds in ins.InvoiceDesListQty)
            {
                #region
                mySql = "UPDATE txnln_invoice_pm ";
                mySql += "SET original_price =" + ds.unit_price + "";
                mySql += ", unit_price =" + ds.unit_price + "";
                if (ds.quantity == 0.00M)
                {
                    mySql += ", item_status =" + mm.QT("1") + "";
                }
                else
                {
                    mySql += ", item_status =" + mm.QT(ds.item_status) + "";
                } 
                mySql += ", quantity =" + ds.quantity + "";
                mySql += ", lastedit_by = " + mm.QT(ins.lastedit_by) + "";
                mySql += ", lastedit_date = GETDATE()";
                mySql += " WHERE document_no = " + mm.QT(ds.document_no) + "";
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

            return blResult && !blFailed;
        }
    }
}
