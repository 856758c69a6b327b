-- Demo data for the example host and the tests; runs after stubs/MDBDatabaseLib/mdb_schema.sql:
--   sqlite3 demo.db < mdb_schema.sql; sqlite3 demo.db < demo.sql
-- One class, ORDERS, on table ORDERS, with lookups on CUSTOMERS, CATEGORIES and TAGS.

CREATE TABLE CUSTOMERS (CODICE INTEGER NOT NULL PRIMARY KEY, DESCRIZIONE VARCHAR(50));
INSERT INTO CUSTOMERS VALUES (1, 'Rossi SpA'), (2, 'Bianchi Srl'), (3, 'Verdi e Figli');

CREATE TABLE CATEGORIES (CODICE VARCHAR(10) NOT NULL PRIMARY KEY, DESCRIZIONE VARCHAR(50));
INSERT INTO CATEGORIES VALUES ('HW', 'Hardware'), ('SW', 'Software'), ('SRV', 'Services');

CREATE TABLE TAGS (CODICE VARCHAR(10) NOT NULL PRIMARY KEY, DESCRIZIONE VARCHAR(50));
INSERT INTO TAGS VALUES ('URG', 'Urgent'), ('EXP', 'Export'), ('GIFT', 'Gift wrap');

CREATE TABLE ORDERS (
    ID INTEGER NOT NULL PRIMARY KEY,
    NAME VARCHAR(50) NOT NULL,
    CUSTOMER INTEGER NOT NULL,
    ORDER_DATE DATE,
    AMOUNT DOUBLE,
    CATEGORY VARCHAR(10),
    TAGS VARCHAR(100),
    DOCUMENT INTEGER,
    NOTES LONGTEXT
);
-- TAGS holds the first chosen tag; all of them are in $$MultiSelect.
INSERT INTO ORDERS VALUES
    (1, 'Laptops',          1, '2024-01-15', 1250.5,  'HW',  'EXP',  2,    'Two units, delivery by courier'),
    (2, 'Office licences',  2, '2024-02-03', 480,     'SW',  NULL,   NULL, NULL),
    (3, 'Server setup',     1, '2024-02-20', 3200.75, 'SRV', 'EXP',  3,    'On site'),
    (4, 'Monitors',         3, '2024-03-11', 610.2,   'HW',  NULL,   NULL, NULL),
    (5, 'Support contract', 2, '2024-03-28', 999.99,  NULL,  'GIFT', NULL, 'Yearly'),
    (6, 'Keyboards',        3, '2024-04-02', 89.9,    'HW',  NULL,   NULL, NULL);

INSERT INTO [$$MDBClasses] (Code, TableName, TooltipFields)
VALUES ('ORDERS', 'ORDERS', '[+NAME]: [NAME] ([CUSTOMER])');

INSERT INTO [$$MDBVisualGroups] (TableName, Name, Position, Visible) VALUES
    ('ORDERS', 'Order',   1, 1),
    ('ORDERS', 'Details', 2, 1);

INSERT INTO [$$MDBColumns]
    (TableName, ColumnName, VisualGroup, Position, ShortDescription, DataType, Length, Required,
     VisualizationType, DefaultType, DefaultValue, LookupQuery, LookupTable) VALUES
    ('ORDERS', 'ID',         'Order',   1, 'Order no.',  'Integer',  -1, 1, '',       'Sequence', NULL, NULL, NULL),
    ('ORDERS', 'NAME',       'Order',   2, 'Name',       'Text',     50, 1, '',       'None',     NULL, NULL, NULL),
    ('ORDERS', 'CUSTOMER',   'Order',   3, 'Customer',   'Integer',  -1, 1, '',       'Constant', '1',
        'SELECT CODICE, DESCRIZIONE FROM CUSTOMERS', 'CUSTOMERS'),
    ('ORDERS', 'ORDER_DATE', 'Order',   4, 'Order date', 'Date',     -1, 0, '',       'None',     NULL, NULL, NULL),
    ('ORDERS', 'AMOUNT',     'Details', 1, 'Amount',     'Float',    -1, 0, '',       'Constant', '0',  NULL, NULL),
    ('ORDERS', 'CATEGORY',   'Details', 2, 'Category',   'Text',     10, 0, '',       'None',     NULL,
        'SELECT CODICE, DESCRIZIONE FROM CATEGORIES', 'CATEGORIES'),
    ('ORDERS', 'TAGS',       'Details', 3, 'Tags',       'Text',    100, 0, 'TAGBOX', 'None',     NULL,
        'SELECT CODICE, DESCRIZIONE FROM TAGS', 'TAGS'),
    ('ORDERS', 'DOCUMENT',   'Details', 4, 'Document',   'Document', -1, 0, '',       'None',     NULL, NULL, NULL),
    ('ORDERS', 'NOTES',      'Details', 5, 'Notes',      'Memo',     -1, 0, '',       'None',     NULL, NULL, NULL);

-- AMOUNT has Length -1, so its digits come from this class option.
INSERT INTO [$$MDBOptions] (ClassCode, Name, Value) VALUES ('ORDERS', 'FdbvFloatDigits', 2);

INSERT INTO [$$MultiSelect] (NomeTabella, NomeCampo, FromKey, ToKey) VALUES
    ('ORDERS', 'TAGS', '1', 'EXP'),
    ('ORDERS', 'TAGS', '1', 'URG'),
    ('ORDERS', 'TAGS', '3', 'EXP'),
    ('ORDERS', 'TAGS', '5', 'GIFT'),
    ('ORDERS', 'TAGS', '5', 'URG');

-- ORDERS.DOCUMENT holds a document ID of the same row (DOC_KEY 'ORDERS!<ID>').
INSERT INTO [$$DOCCAT_DOCUMENT_ALIASES] (ID, PATH) VALUES (1, '/srv/docs/');
INSERT INTO [$$DOCCAT_DOCUMENTS] (ID, DOC_KEY, ALIAS_ID, ORIGINAL_PATH, ORIGINAL_NAME) VALUES
    (1, 'ORDERS!1', 1, 'orders/1/', 'offer.pdf'),
    (2, 'ORDERS!1', 1, 'orders/1/', 'invoice.pdf'),
    (3, 'ORDERS!3', 1, 'orders/3/', 'contract.pdf');
