/*
 * Supplies customer and company lookup tables, each fetched through the shared MainClass
 * instance's dtDataPM. CustomerList builds 'CUST_CD|CUST_SUB_CD' keys, which CustomerDesc later
 * splits to fetch one customer's full record. The other methods each read one SYSTEM_PARAMETER row
 * chosen by KEY01 and KEY02 and join its DATA_CHAR columns into display fields.
 */
using System.Data;

namespace WebBraranexPacking.MainClass
{
    public class DataCustomer
    {
        private static MainClass mm = new MainClass();
        /// <summary>
        /// Only type 'billto' filters, dropping customers whose CUST_CD starts with 'S'. Any other
        /// value, including null, returns every distinct code pair; customer 'A01' with sub code
        /// '02' gives ID 'A01|02'.
        /// </summary>
        public static DataTable CustomerList (string type)
        {
            string sql = "";
            sql = " select distinct CUST_CD +'|'+CUST_SUB_CD as ID,CUST_NAME as NAME  from CUSTOMER_MASTER ";
            switch (type)
            {
                case "billto":
                    sql = sql + " where  CUST_CD not like 'S%' ";
                    break;
                default:
                    break;
            }
            return mm.dtDataPM(sql);
        } 
        /// <summary>
        /// Expects the ID form built by CustomerList. The sub code joins the filter only when
        /// CUST_CD contains 'S' anywhere, and such values must include the '|' part because
        /// arrSql[1] is then read. Otherwise every sub code row for that code is returned.
        /// </summary>
        public static DataTable CustomerDesc (string CUST_CD)
        {
            string sql = "";
            string[] arrSql = CUST_CD.Split('|');
            sql = " select *  from CUSTOMER_MASTER where CUST_CD=" + mm.QT(arrSql[0]);
            if (arrSql[0].Contains("S")) {
                sql = sql + " and CUST_SUB_CD=" + mm.QT(arrSql[1]);
            }
            return mm.dtDataPM(sql);
        }
        
        /// <summary>
        /// ADDRESS2 puts DATA_CHAR4 before DATA_CHAR2, and Tel and Fax get text prefixes. Under SQL
        /// Server's default setting, a NULL in any joined column makes that whole field NULL.
        /// </summary>
        public static DataTable COMPANY () {
            string sql = "";
            sql = " select DATA_CHAR,DATA_CHAR3 as 'ADDRESS1',\r\n                        DATA_CHAR4+DATA_CHAR2 as 'ADDRESS2',\r\n                        'Tel. ' + DATA_CHAR5 as 'Tel',\r\n                        'Fax: ' + DATA_CHAR6  as 'Fax' \r\n                    from pm.dbo.SYSTEM_PARAMETER\r\n                    where  KEY01 ='COMPANY_CD' and KEY02 = '*' ";
            return mm.dtDataPM(sql);
        }
        /// <summary>
        /// The seven BRARANEX_BANK_INFO readers use the same KEY01 and differ in KEY02, from '1' to
        /// '7', and in how the DATA_CHAR columns are joined.
        /// </summary>
        public static DataTable BANK_NAME()
        {
            string sql = "";
            sql = " select DATA_CHAR,DATA_CHAR3+DATA_CHAR4+DATA_CHAR2 as 'ADDRESS','Tel. ' + DATA_CHAR5 as 'Tel','Fax: ' + DATA_CHAR6  as 'Fax' from pm.dbo.SYSTEM_PARAMETER\r\n                    where  KEY01 ='BRARANEX_BANK_INFO' and KEY02 = '1' ";
            return mm.dtDataPM(sql);
        }
        public static DataTable BRANCH_NAME()
        {
            string sql = "";
            sql = " select DATA_CHAR,DATA_CHAR3+DATA_CHAR4+DATA_CHAR2 as 'ADDRESS','Tel. ' + DATA_CHAR5 as 'Tel','Fax: ' + DATA_CHAR6  as 'Fax' from pm.dbo.SYSTEM_PARAMETER\r\n                    where  KEY01 ='BRARANEX_BANK_INFO' and KEY02 = '2' ";
            return mm.dtDataPM(sql);
        }
        public static DataTable ADDRESS()
        {
            string sql = "";
            // Here ADDRESS is DATA_CHAR2 followed by DATA_CHAR3, with DATA_CHAR4 left out.
            sql = " select DATA_CHAR , DATA_CHAR2 + DATA_CHAR3  as 'ADDRESS' ,'Tel. ' + DATA_CHAR5 as 'Tel','Fax: ' + DATA_CHAR6  as 'Fax' from pm.dbo.SYSTEM_PARAMETER\r\n                    where  KEY01 ='BRARANEX_BANK_INFO' and KEY02 = '3' ";
            return mm.dtDataPM(sql);
        }
        public static DataTable TEL_NO()
        {
            string sql = "";
            // DATA_CHAR2 is returned on its own as well as inside ADDRESS.
            sql = " select DATA_CHAR,DATA_CHAR2,DATA_CHAR3+DATA_CHAR4+DATA_CHAR2 as 'ADDRESS','Tel. ' + DATA_CHAR5 as 'Tel','Fax: ' + DATA_CHAR6  as 'Fax' from pm.dbo.SYSTEM_PARAMETER\r\n                    where  KEY01 ='BRARANEX_BANK_INFO' and KEY02 = '4' ";
            return mm.dtDataPM(sql);
        }
        public static DataTable ACCOUNT_NO()
        {
            string sql = "";
            // DATA_CHAR is replaced by DATA_CHAR joined with DATA_CHAR2, under the same name.
            sql = " select DATA_CHAR+DATA_CHAR2 AS DATA_CHAR,DATA_CHAR3+DATA_CHAR4+DATA_CHAR2 as 'ADDRESS','Tel. ' + DATA_CHAR5 as 'Tel','Fax: ' + DATA_CHAR6  as 'Fax' from pm.dbo.SYSTEM_PARAMETER\r\n                    where  KEY01 ='BRARANEX_BANK_INFO' and KEY02 = '5' ";
            return mm.dtDataPM(sql);
        }
        public static DataTable ACCOUNT_NAME()
        {
            string sql = "";
            sql = " select DATA_CHAR,DATA_CHAR3+DATA_CHAR4+DATA_CHAR2 as 'ADDRESS','Tel. ' + DATA_CHAR5 as 'Tel','Fax: ' + DATA_CHAR6  as 'Fax' from pm.dbo.SYSTEM_PARAMETER\r\n                where  KEY01 ='BRARANEX_BANK_INFO' and KEY02 = '6' ";
            return mm.dtDataPM(sql);
        }
        public static DataTable SWIFT_CODE()
        {
            string sql = "";
            sql = " select DATA_CHAR,DATA_CHAR3+DATA_CHAR4+DATA_CHAR2 as 'ADDRESS','Tel. ' + DATA_CHAR5 as 'Tel','Fax: ' + DATA_CHAR6  as 'Fax' from pm.dbo.SYSTEM_PARAMETER\r\n                where  KEY01 ='BRARANEX_BANK_INFO' and KEY02 = '7' ";
            return mm.dtDataPM(sql);
        }
    }
}
