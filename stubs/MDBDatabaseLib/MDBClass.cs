// Stand-in for the COM type library Interop.MDBDatabaseLib, reading metadata from SQLite tables:
// a class and its table, visual groups and columns as MDBApplicationClass reads them. Every
// collection holds the same column objects, so callers can compare them with == and Equals.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Interop.MDBDatabaseLib
{
    class MDBClass : IMDBClass
    {
        Dictionary<string, object> m_Options;

        public MDBClass(string code, MDBTable table, string tooltipFields, Dictionary<string, object> options, string fileName)
        {
            Code = code;
            Table = table;
            TooltipFields = tooltipFields;
            m_Options = options;
            FileName = fileName;
        }

        public string Code { get; private set; }
        public IMDBTable Table { get; private set; }
        public string TooltipFields { get; private set; }
        internal string FileName { get; private set; }
        // Last value given by each sequence default, so new rows not yet saved get distinct values.
        internal Dictionary<string, long> LastSequence = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);

        public string TableName
        {
            get
            {
                return Table.Name;
            }
        }

        public IMDBColumns KeyColumns
        {
            get
            {
                return Table.KeyColumns;
            }
        }

        public object LoadOption(string name)
        {
            object value;
            return m_Options.TryGetValue(name, out value) ? value : Missing.Value;
        }

        public IMDBClassDataProvider GetDataProvider()
        {
            return new MDBClassDataProvider(this);
        }
    }

    class MDBTable : IMDBTable, IMDBTableMetaProperties
    {
        public string Name { get; set; }
        public bool View { get; set; }
        public MDBColumns Columns = new MDBColumns();
        public MDBColumns Keys = new MDBColumns();
        public MDBArray Groups = new MDBArray();

        public IMDBTableMetaProperties MetaProperties { get { return this; } }
        public IMDBArray ColumnVisualGroupArray { get { return Groups; } }
        public IMDBColumns KeyColumns { get { return Keys; } }

        public IMDBColumns get_Columns(int flags)
        {
            return Columns;
        }
    }

    class MDBArray : IMDBArray
    {
        List<object> m_Items = new List<object>();

        public void Add(object item)
        {
            m_Items.Add(item);
        }

        public IEnumerator GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }
    }

    class MDBColumnVisualGroup : IMDBColumnVisualGroup
    {
        public string Name { get; set; }
        public bool Visible { get; set; }
        public MDBColumns Columns = new MDBColumns();

        public IMDBArray ColumnArray { get { return Columns; } }

        public IMDBColumns get_Columns(int flags)
        {
            return Columns;
        }
    }

    class MDBColumns : IMDBColumns, IMDBArray
    {
        List<MDBColumn> m_Columns = new List<MDBColumn>();

        public void Add(MDBColumn column)
        {
            m_Columns.Add(column);
        }

        public int Count { get { return m_Columns.Count; } }

        public IMDBColumn this[string name]
        {
            get
            {
                return m_Columns.Find(c => String.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
            }
        }

        public IEnumerator GetEnumerator()
        {
            return m_Columns.GetEnumerator();
        }
    }

    class MDBColumn : IMDBColumn
    {
        public string Name { get; set; }
        // null for a column of the table that the metadata does not describe.
        public IMDBColumnMetaProperties MetaProperties { get; set; }
        public IMDBColumnRealProperties RealProperties { get; set; }
    }

    class MDBColumnMetaProperties : IMDBColumnMetaProperties
    {
        public bool Visible { get; set; }
        public string VisualizationType { get; set; }
        public EMDBColumnMetaPropertyDataType DataType { get; set; }
        public int Length { get; set; }
        public string ShortDescription { get; set; }
        public bool ReadOnly { get; set; }
        public bool Required { get; set; }
        public IMDBColumnDefaultValue DefaultValue { get; set; }
        public IMDBLookupDataSource LookupDataSource { get; set; }
        public string ViewSourceTable { get; set; }
        public string ViewSourceKey { get; set; }

        public IMDBLookupDataSource GetLookupDataSource()
        {
            return LookupDataSource;
        }
    }

    class MDBColumnDefaultValue : IMDBColumnDefaultValue
    {
        public MDBColumnDefaultValue(EMDBColumnDefaultValueType type, string value)
        {
            Type = type;
            Value = value;
        }

        public EMDBColumnDefaultValueType Type { get; private set; }
        // The constant, or the SQLite expression; unused for a sequence.
        public string Value { get; private set; }
    }

    class MDBLookupDataSource : IMDBLookupDataSource
    {
        public string LookupQuery { get; set; }
        public string LookupQueryOrder { get; set; }
        public string TableName { get; set; }
        public string DisabledFieldsName { get; set; }
    }

    class MDBColumnRealProperties : IMDBColumnRealProperties, IMDBColumnDefinition
    {
        public MDBColumnRealProperties(int type, bool nullable, int size)
        {
            Type = type;
            Nullable = nullable;
            Size = size;
        }

        public int Type { get; private set; }
        public bool Nullable { get; private set; }
        // 0 for memo and binary columns: no limit.
        public int Size { get; private set; }
        public IMDBColumnDefinition MDBColumnDefinition { get { return this; } }
    }
}
