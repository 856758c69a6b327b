-- Tables of the stand-in for the COM type library Interop.MDBDatabaseLib (SQLite):
-- the metadata that MDBApplicationClass reads, then the tables that ZenneVan reads and writes.
-- Column types: INTEGER, DOUBLE, DATE, VARCHAR(n) (text of n characters), LONGTEXT (memo);
-- MDBApplicationClass takes each column's ADO type, size and nullability from these declarations.

-- A class: its code, the table (or view) it shows, and the tooltip text with [COLUMN] fields.
CREATE TABLE [$$MDBClasses] (
    Code VARCHAR(50) NOT NULL PRIMARY KEY,
    TableName VARCHAR(255) NOT NULL,
    TooltipFields LONGTEXT
);

-- The visual groups (bands) of a table, in Position order.
CREATE TABLE [$$MDBVisualGroups] (
    TableName VARCHAR(255) NOT NULL,
    Name VARCHAR(255) NOT NULL,
    Position INTEGER NOT NULL DEFAULT 0,
    Visible INTEGER NOT NULL DEFAULT 1,
    PRIMARY KEY (TableName, Name)
);

-- The metadata of a table's columns; a column is shown in its VisualGroup, in Position order.
-- DataType: Integer, Float, Text, Memo, Date, Time, DateTime, Document, GeoPosition.
-- Length: text length, or digits of a Float (-1: the FdbvFloatDigits option).
-- DefaultType: None, Constant (DefaultValue is the value), Expression (DefaultValue is an SQLite
-- expression, evaluated as SELECT expr), Sequence (one more than the largest value).
-- LookupQuery: a query giving CODICE and DESCRIZIONE; LookupTable: the table it reads.
CREATE TABLE [$$MDBColumns] (
    TableName VARCHAR(255) NOT NULL,
    ColumnName VARCHAR(255) NOT NULL,
    VisualGroup VARCHAR(255),
    Position INTEGER NOT NULL DEFAULT 0,
    ShortDescription VARCHAR(255),
    DataType VARCHAR(20) NOT NULL,
    Length INTEGER NOT NULL DEFAULT -1,
    Visible INTEGER NOT NULL DEFAULT 1,
    ReadOnly INTEGER NOT NULL DEFAULT 0,
    Required INTEGER NOT NULL DEFAULT 0,
    VisualizationType VARCHAR(20) NOT NULL DEFAULT '',
    DefaultType VARCHAR(20) NOT NULL DEFAULT 'None',
    DefaultValue LONGTEXT,
    LookupQuery LONGTEXT,
    LookupQueryOrder VARCHAR(255),
    LookupTable VARCHAR(255),
    DisabledFieldsName VARCHAR(255),
    ViewSourceTable VARCHAR(255),
    ViewSourceKey VARCHAR(255),
    PRIMARY KEY (TableName, ColumnName)
);

-- Options of a class (ClassCode) or of the application (ClassCode ''); Value has no declared
-- type, so a whole number stays a number.
CREATE TABLE [$$MDBOptions] (
    ClassCode VARCHAR(50) NOT NULL DEFAULT '',
    Name VARCHAR(255) NOT NULL,
    Value,
    PRIMARY KEY (ClassCode, Name)
);

-- Charts saved per table.
CREATE TABLE [$$GraphList] (
    TableName VARCHAR(255),
    ShortDescription VARCHAR(255),
    XML LONGTEXT
);

-- Column filters saved per class (DataSource is the class code).
CREATE TABLE [$$ZenneVanFilters] (
    Filter LONGTEXT,
    DataSource VARCHAR(255),
    FieldName VARCHAR(255)
);

-- History of inserted, deleted and modified rows.
CREATE TABLE [$$HistoryOfValues] (
    CodificaElemento VARCHAR(50),
    Date DATETIME,
    UserID VARCHAR(255),
    SysUserID VARCHAR(255),
    Software VARCHAR(16),
    Action VARCHAR(20),
    Key VARCHAR(255),
    FieldName VARCHAR(255),
    OldValue LONGTEXT,
    NewValue LONGTEXT
);

-- The values of TAGBOX columns: one row per chosen value (ToKey) of a row (FromKey: its key
-- values joined by commas).
CREATE TABLE [$$MultiSelect] (
    NomeTabella VARCHAR(255) NOT NULL,
    NomeCampo VARCHAR(255) NOT NULL,
    FromKey VARCHAR(255) NOT NULL,
    ToKey VARCHAR(255) NOT NULL
);

-- Documents of rows (DOC_KEY is 'TABLE!key'); the full path is alias PATH + ORIGINAL_PATH + ORIGINAL_NAME.
CREATE TABLE [$$DOCCAT_DOCUMENT_ALIASES] (
    ID INTEGER NOT NULL PRIMARY KEY,
    PATH VARCHAR(255)
);

CREATE TABLE [$$DOCCAT_DOCUMENTS] (
    ID INTEGER NOT NULL PRIMARY KEY,
    DOC_KEY VARCHAR(255),
    ALIAS_ID INTEGER,
    ORIGINAL_PATH VARCHAR(255),
    ORIGINAL_NAME VARCHAR(255)
);
