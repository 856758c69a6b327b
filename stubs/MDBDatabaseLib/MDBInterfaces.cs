// Stand-in for the COM type library Interop.MDBDatabaseLib, reading metadata from SQLite tables:
// the interfaces, with only the members that ZenneVan's MDBDataProvider calls.

using System.Collections;

namespace Interop.MDBDatabaseLib
{
    public interface IMDBApplication
    {
        // An OLE DB connection string whose Data Source names the SQLite file; null disconnects.
        string Connection { get; set; }
        IMDBClasses Classes { get; }
        EDBType DBType { get; }
        // System.Reflection.Missing.Value when the option is not set.
        object LoadOption(string name);
        string DBMSFormatName(string name);
    }

    public interface IMDBClasses
    {
        // Throws when the class is not in the metadata.
        IMDBClass this[string code] { get; }
    }

    public interface IMDBClass
    {
        string Code { get; }
        string TableName { get; }
        IMDBTable Table { get; }
        IMDBColumns KeyColumns { get; }
        string TooltipFields { get; }
        object LoadOption(string name);
        IMDBClassDataProvider GetDataProvider();
    }

    public interface IMDBClassDataProvider
    {
        void AddNewRecord(bool setDefaults);
        IMDBValues Values { get; }
    }

    public interface IMDBValues
    {
        // The value of the record's column, or System.Reflection.Missing.Value when it has none.
        object get_Value(string name);
    }

    public interface IMDBTable
    {
        string Name { get; }
        bool View { get; }
        IMDBTableMetaProperties MetaProperties { get; }
        // Every column of the table; those without metadata have MetaProperties null.
        IMDBColumns get_Columns(int flags);
        IMDBColumns KeyColumns { get; }
    }

    public interface IMDBTableMetaProperties
    {
        // Of IMDBColumnVisualGroup, in display order.
        IMDBArray ColumnVisualGroupArray { get; }
    }

    public interface IMDBArray : IEnumerable
    {
    }

    public interface IMDBColumnVisualGroup
    {
        string Name { get; }
        bool Visible { get; }
        IMDBColumns get_Columns(int flags);
        // Of IMDBColumn, the same columns as get_Columns.
        IMDBArray ColumnArray { get; }
    }

    public interface IMDBColumns : IEnumerable
    {
        int Count { get; }
        // null when there is no column of that name.
        IMDBColumn this[string name] { get; }
    }

    public interface IMDBColumn
    {
        string Name { get; }
        IMDBColumnMetaProperties MetaProperties { get; }
        IMDBColumnRealProperties RealProperties { get; }
    }

    public interface IMDBColumnMetaProperties
    {
        bool Visible { get; }
        string VisualizationType { get; }
        EMDBColumnMetaPropertyDataType DataType { get; }
        int Length { get; }
        string ShortDescription { get; }
        bool ReadOnly { get; }
        bool Required { get; }
        IMDBColumnDefaultValue DefaultValue { get; }
        // null when the column has no lookup.
        IMDBLookupDataSource GetLookupDataSource();
        string ViewSourceTable { get; }
        string ViewSourceKey { get; }
    }

    public interface IMDBColumnDefaultValue
    {
        EMDBColumnDefaultValueType Type { get; }
    }

    public interface IMDBLookupDataSource
    {
        string LookupQuery { get; }
        string LookupQueryOrder { get; }
        string TableName { get; }
        string DisabledFieldsName { get; }
    }

    public interface IMDBColumnRealProperties
    {
        // ADO type code: 3 integer, 5 double, 7 date, 11 boolean, 202 text, 203 memo, 205 binary.
        int Type { get; }
        bool Nullable { get; }
        IMDBColumnDefinition MDBColumnDefinition { get; }
    }

    public interface IMDBColumnDefinition
    {
        int Size { get; }
    }
}
