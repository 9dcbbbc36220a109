/*
 * Defines the data shapes for invoices and packing lists. Invoice and txn_invoice hold a document
 * header, InvoiceDes and PackingInvDes hold its lines, and SavePackingList gathers a header with
 * packing, invoice and cancellation lines in one object. txn_invoice pairs several DateTime fields
 * with string twins ending in 's', so a date can travel as a value and as text. Unset value-type
 * fields default to zero or DateTime.MinValue, and list fields start null unless a constructor
 * fills them.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;

namespace WebBraranexPacking.Models
{
    /// <summary>
    /// A leaner header without the party names, addresses, line lists or picker lists of
    /// txn_invoice. Its DateTime fields are not nullable, so a missing date reads as
    /// DateTime.MinValue.
    /// </summary>
    public class Invoice
    {
        public int factory { set; get; }
        public string document_no { set; get; }
        public DateTime document_date { set; get; }
        public string invoice_no { set; get; }
        public string ship_to { set; get; }
        public string bill_to { set; get; }
        public string shipping_mark { set; get; }
        public string from_name { set; get; }
        public string via { set; get; }
        public string to_name { set; get; }
        public string ship_by { set; get; }
        public string voyage { set; get; }
        public string carrier { set; get; }
        public DateTime sailing_on_about { set; get; }
        public DateTime eta_on_about { set; get; }
        public decimal credit_term { set; get; }
        public string payment_term { set; get; }
        public string currency { set; get; }
        public decimal currency_rate { set; get; }
        public string fob { set; get; }
        public string cif { set; get; }
        public string cf { set; get; }
        public string ew { set; get; }
        public string ddu { set; get; }
        public string fob_name { set; get; }
        public string cif_name { set; get; }
        public string ew_name { set; get; }
        public string ddu_name { set; get; }
        public string no_commercial { set; get; }
        public decimal freight { set; get; }
        public string create_by { set; get; }
        public DateTime create_date { set; get; }
        public string lastedit_by { set; get; }
        public DateTime lastedit_date { set; get; }

    }
    /// <summary>
    /// A fuller header that adds names, addresses and attention lines for both parties, both line
    /// lists, and SelectListItem sequences for the customer and bill-to pickers.
    /// </summary>
    public class txn_invoice
    {
        
        public int factory { set; get; }
        public string document_no { set; get; }
        public DateTime document_date { set; get; }
        /// <summary>
        /// Text form of document_date. sailing_on_abouts, eta_on_abouts and delivery_days do the
        /// same for their DateTime partners, and nothing in this type keeps each pair in step.
        /// </summary>
        public string document_dates { set; get; }
        public string invoice_no { set; get; }
        public string ship_to { set; get; }
        public string ship_name { set; get; }
        public string ship_address { set; get; }
        public string ship_attn { set; get; }

        public string bill_to { set; get; }
        public string bill_name { set; get; }
        public string bill_address { set; get; }
        public string bill_attn { set; get; }
        public string shipping_mark { set; get; }
        public string from_name { set; get; }
        public string via { set; get; }
        public string to_name { set; get; }
        public string ship_by { set; get; }
        public string voyage { set; get; }
        public string carrier { set; get; }
        public DateTime sailing_on_about { set; get; }
        public string sailing_on_abouts { set; get; }
        public DateTime eta_on_about { set; get; }
        public string eta_on_abouts { set; get; }
        public decimal credit_term { set; get; }
        public string payment_term { set; get; }
        public string currency { set; get; }
        public decimal currency_rate { set; get; }
        public string fob { set; get; }
        public string cif { set; get; }
        public string cf { set; get; }
        public string ew { set; get; }
        public string ddu { set; get; }
        public string fob_name { set; get; }
        public string cif_name { set; get; }
        public string ew_name { set; get; }
        public string ddu_name { set; get; }
        public string no_commercial { set; get; }
        public decimal freight { set; get; }
        public decimal insurance { set; get; }
        public decimal gross_total { set; get; }
        public string CUST_SUB_CD { set; get; }
        public string remark { set; get; }
        public string cuts_name { set; get; }
        public DateTime delivery_day { set; get; }
        public string delivery_days { set; get; }
        public string packing_type { set; get; }
        public string country_origin { set; get; }
        /// <summary>
        /// The constructor does not set these lists, so they stay null until assigned and must be
        /// checked before they are enumerated.
        /// </summary>
        public List<InvoiceDes> InvoiceDesList { set; get; }
        public List<PackingInvDes> PackingInvDesList { set; get; }
        

        

        
        public IEnumerable<SelectListItem> ListCustomer { get; set; }
        public IEnumerable<SelectListItem> ListBillto { get; set; }
        public string doc_no { set; get; }
        public bool chk_pack_doc { set; get; }
        /// <summary>
        /// Starts both picker lists empty, so enumerating them before they are filled does not hit
        /// a null reference.
        /// </summary>
        public txn_invoice()
        {
            this.ListCustomer = new List<SelectListItem>();
            this.ListBillto = new List<SelectListItem>();
        }

    }
    /// <summary>
    /// All search criteria are strings, including the invoice date, so any date parsing is left to
    /// the code that uses them.
    /// </summary>
    public class InvoiceSearch
    {
        public string document_no { set; get; }
        public string invoice_no { set; get; }
        public string invoice_deate { set; get; }
        public string packing_no { set; get; }

    }

    /// <summary>
    /// One invoice line, linked to its header by document_no. original_price and unit_price are
    /// separate decimals, so a line can carry both.
    /// </summary>
    public class InvoiceDes
    {
        public string document_no { set; get; }
        public int item_no { set; get; }
        public string item_id { set; get; }
        public string mfg_no { set; get; }
        public string order_no { set; get; }
        public decimal original_price { set; get; }
        public decimal unit_price { set; get; }
        public decimal quantity { set; get; }
        public string flag { set; get; }
        public string ITEM_DESC { set; get; }
        public string ITEM_UMSR { set; get; }
        public string REMARKS { set; get; }
        public string item_status { set; get; }
    }
    /// <summary>
    /// Wraps a batch of quantity lines that share one lastedit_by value.
    /// </summary>
    public class InvoiceDesQty
    {
        public string lastedit_by { set; get; }
        public List<InvoiceDesListQty> InvoiceDesListQty { set; get; }
        
    }
    /// <summary>
    /// A reduced invoice line with only the keys, quantity, unit price and status.
    /// </summary>
    public class InvoiceDesListQty
    {
        public string document_no { set; get; }
        public int item_no { set; get; }
        public string item_id { set; get; }
        public decimal quantity { set; get; }
        public decimal unit_price { set; get; }
        public string item_status { set; get; }
    }
    /// <summary>
    /// A packing line that adds net and gross weights, box counts, pallet sizes and a p_no_start to
    /// p_no_end range to the invoice line fields.
    /// </summary>
    public class PackingInvDes
    {
        public string document_no { set; get; }
        public int item_no { set; get; }
        public string item_id { set; get; }
        public string mfg_no { set; get; }
        public string order_no { set; get; }
        public decimal original_price { set; get; }
        public decimal unit_price { set; get; }
        public decimal quantity { set; get; }
        public decimal NET_WEIGHT { set; get; }
        public decimal GROSS_WEIGHT { set; get; }
        public decimal total_qty { set; get; }
        public int p_no_start { set; get; }
        public int p_no_end { set; get; }
        public decimal box_no { set; get; }
        public decimal box_qty { set; get; }
        public decimal qty_box { set; get; }
        public string flag { set; get; }
        public string ITEM_DESC { set; get; }
        public string ITEM_UMSR { set; get; }
        public string REMARKS { set; get; }
        public string ITEM_NO_REF { set; get; }
        public decimal WEIGHT_MOTOR { set; get; }
        public decimal QTY_PER_BOX { set; get; }
        public decimal PALLET_WIDTH { set; get; }
        public decimal PALLET_LENGHT { set; get; }
        public decimal PALLET_HEIGHT { set; get; }
        public decimal PALLET_WEIGHT { set; get; }
        /// <summary>
        /// BOX_PER_PALLET is an int, while the other pallet figures are decimals.
        /// </summary>
        public int BOX_PER_PALLET { set; get; }
        public decimal MEASUREMENT { set; get; }
        public string invoice_no { set; get; }
        public string CUST_ORDER_NO { set; get; }
        public string item_status { set; get; }
        public string PALLET_STATUS { set; get; }
    }
    /// <summary>
    /// A whole save request. Header values are strings except INSURANCE and FREIGHT, which are
    /// decimals, so dates such as SAILING_NO_ABOUTS, ETA_ON_ABOUTS and DELIVERY_DAYS arrive as
    /// text. Three line lists come with it.
    /// </summary>
    public class SavePackingList
    {
        public string CALCULATE { set; get; }
        public string INVOICE_NO { set; get; }
        public string DOCUMENT_NO { set; get; }
        public string DOC_NO { set; get; }
        public string CREATE_BY { set; get; }
        public string CREATE_ID { set; get; }
        public string CUST_CD { set; get; }
        public string SHIP_TO_CD { set; get; }
        public string FORM_NAME { set; get; }
        public string SHIP_BY { set; get; }
        public string VIA { set; get; }
        public string VOYAGE { set; get; }
        public string SHIPPING_MARK { set; get; }
        public string TO_NAME { set; get; }
        public string CARRIER { set; get; }
        public string CURRENCY { set; get; }
        public string SAILING_NO_ABOUTS { set; get; }
        public string ETA_ON_ABOUTS { set; get; }
        public string PAMENT_TERM { set; get; }
        public string SHIP_ATTN { set; get; }
        public string REMARK { set; get; }
        public string DDU { set; get; }
        public string FOB { set; get; }
        public string CIF { set; get; }
        public string EXWORD { set; get; }
        public string CF { set; get; }
        public string DDU_NAME { set; get; }
        public string FOB_NAME { set; get; }
        public string CIF_NAME { set; get; }
        public string EW_NAME { set; get; }
        public decimal INSURANCE { set; get; }
        public decimal FREIGHT { set; get; }
        public string CUST_SUB_CD { set; get; }
        public string NO_COMMERCIAL { set; get; }
        public string PACKING_TYPE { set; get; }
        public string DELIVERY_DAYS { set; get; }
        public string COUNTRY_ORIGIN { set; get; }
        public List<PackingListDes> PackingListDes { set; get; }
        public List<InvoiceListDes> InvoiceListDes { set; get; }
        public List<InvoiceListCancel> InvoiceListCancel { set; get; }
    }
    /// <summary>
    /// PALLET_NO, BOX_NO and ITEM_NO are strings here, while PackingInvDes keeps item_no as an int
    /// and box_no as a decimal, so values moved between the two need converting.
    /// </summary>
    public class PackingListDes
    {
        public string DOC_NO { set; get; }
        public string PALLET_NO { set; get; }
        public string BOX_NO { set; get; }
        public string ITEM_NO { set; get; }
        public string MFG_NO { set; get; }
        public decimal QUANTITY { set; get; }
        public decimal NET_WEIGHT { set; get; }
        public decimal GROSS_WEIGHT { set; get; }
        public string ORDER_NO { set; get; }
        public string CUST_ORDER_NO { set; get; }
        public string INV_ENTRY_DATE { set; get; }
        public string PALLET_STATUS { set; get; }
        public decimal MEASUREMENT { set; get; }
        public string PALLET_TYPE { set; get; }
        public string DILIVERY { set; get; }
        public string ORDER_NO_LIST { set; get; }
    }
    /// <summary>
    /// ITEM_NO is an int here, like the invoice line types and unlike PackingListDes.
    /// </summary>
    public class InvoiceListDes
    {
        public string DOCUMENT_NO { set; get; }
        public string ITEM_ID { set; get; }
        public int ITEM_NO { set; get; }
        public decimal UNIT_PRICE { set; get; }
        public decimal QUANTITY { set; get; }
        public string ORDER_NO { set; get; }
        public string ITEM_STATUS { set; get; }

    } 
    /// <summary>
    /// pallet_no is a decimal here, unlike the string PALLET_NO in PackingListDes.
    /// </summary>
    public class InvoiceListCancel
    {
        public string item_id { set; get; }
        public int item_no { set; get; }
        public decimal quantity { set; get; }
        public decimal pallet_no { set; get; }
    }
}
