-- Tables of the databases NSTDWH (tbl_employee, invoices) and PM (masters, packing lists).

CREATE TABLE tbl_employee (
    Id int IDENTITY(1,1) PRIMARY KEY,
    Code varchar(10),
    FirstName varchar(100),
    LastName varchar(100),
    Username varchar(50),
    Password varchar(100),
    Create_Date datetime,
    Create_By varchar(50),
    Update_Date datetime,
    Update_By varchar(50),
    Email varchar(100),
    Status varchar(10),
    Type_user varchar(10)
);

CREATE TABLE txn_invoice_pm (
    factory int,
    document_no varchar(20) PRIMARY KEY,
    document_date datetime,
    invoice_no varchar(20),
    ship_to varchar(20),
    bill_to varchar(20),
    shipping_mark varchar(1000),
    from_name varchar(200),
    via varchar(200),
    to_name varchar(200),
    ship_by varchar(100),
    voyage varchar(100),
    carrier varchar(100),
    sailing_on_about datetime,
    eta_on_about datetime,
    credit_term decimal(18,2),
    payment_term varchar(100),
    currency varchar(10),
    currency_rate decimal(18,4),
    fob varchar(10),
    cif varchar(10),
    cf varchar(10),
    ew varchar(10),
    ddu varchar(10),
    fob_name varchar(200),
    cif_name varchar(200),
    ew_name varchar(200),
    ddu_name varchar(200),
    no_commercial varchar(100),
    freight decimal(18,2),
    insurance decimal(18,2),
    cust_sub_cd varchar(20),
    remark varchar(1000),
    packing_type varchar(100),
    delivery_day datetime,
    country_origin varchar(100),
    create_by varchar(50),
    create_date datetime,
    lastedit_by varchar(50),
    lastedit_date datetime
);

CREATE TABLE txnln_invoice_pm (
    document_no varchar(20),
    item_no int,
    item_id varchar(30),
    mfg_no varchar(30),
    order_no varchar(30),
    original_price decimal(18,4),
    unit_price decimal(18,4),
    quantity decimal(18,2),
    unit varchar(10),
    flag varchar(10),
    item_status varchar(1),
    lastedit_by varchar(50),
    lastedit_date datetime
);

CREATE TABLE CUSTOMER_MASTER (
    CUST_CD varchar(20),
    CUST_SUB_CD varchar(20),
    CUST_NAME varchar(200),
    CUST_DESC varchar(200),
    STATE varchar(100),
    ADDRESS1 varchar(200),
    ADDRESS2 varchar(200),
    ADDRESS3 varchar(200),
    ADDRESS4 varchar(200),
    CUST_ATTN varchar(100),
    TELNO varchar(50),
    FAXNO varchar(50)
);

CREATE TABLE ITEM_MASTER (
    ITEM_NO varchar(30) PRIMARY KEY,
    ITEM_DESC varchar(200),
    ITEM_UMSR varchar(10),
    CATG_CD varchar(20),
    REMARKS varchar(200),
    DATA_CHAR7 varchar(100)
);

CREATE TABLE EXT_PACKING_MASTER (
    ITEM_NO varchar(30) PRIMARY KEY,
    ITEM_NO_REF varchar(30),
    QTY_PER_BOX decimal(18,2),
    WEIGHT_MOTOR decimal(18,3),
    PALLET_WIDTH decimal(18,2),
    PALLET_LENGHT decimal(18,2),
    PALLET_HEIGHT decimal(18,2),
    PALLET_WEIGHT decimal(18,3),
    BOX_PER_PALLET int
);

CREATE TABLE EXT_PACKING_LIST (
    DOC_NO varchar(20),
    INVOICE_NO varchar(20),
    PALLET_NO int,
    BOX_NO int,
    ITEM_NO varchar(30),
    MFG_NO varchar(30),
    QUANTITY decimal(18,2),
    NET_WEIGHT decimal(18,3),
    GROSS_WEIGHT decimal(18,3),
    ORDER_NO varchar(30),
    CUST_ORDER_NO varchar(30),
    CUST_CD varchar(20),
    SHIP_TO_CD varchar(20),
    INV_ENTRY_DATE datetime,
    DOCUMENT_NO varchar(20),
    MEASUREMENT decimal(18,4),
    PALLET_STATUS varchar(1),
    PALLET_TYPE varchar(20),
    DILIVERY varchar(50),
    ORDER_NO_LIST varchar(500),
    QTY decimal(18,2),
    CREATE_BY varchar(50),
    CREATE_DATE datetime,
    LASTEDIT_BY varchar(50),
    LASTEDIT_DATE datetime
);

CREATE TABLE SALES_ORDER (
    ORDER_NO varchar(30) PRIMARY KEY,
    CUST_ORDER_NO varchar(30)
);

CREATE TABLE SYSTEM_PARAMETER (
    KEY01 varchar(30),
    KEY02 varchar(30),
    DATA_CHAR varchar(200),
    DATA_CHAR2 varchar(200),
    DATA_CHAR3 varchar(200),
    DATA_CHAR4 varchar(200),
    DATA_CHAR5 varchar(200),
    DATA_CHAR6 varchar(200)
);
