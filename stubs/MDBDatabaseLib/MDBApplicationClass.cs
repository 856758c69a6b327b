// Stand-in for the COM type library Interop.MDBDatabaseLib, reading metadata from SQLite tables:
// the application object. Classes[code] opens the SQLite file named by the connection string and
// reads the class, its table, visual groups, columns and options at once; the real column
// properties come from the table itself (PRAGMA table_info), the rest from the $$MDB* tables.

using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Interop.MDBDatabaseLib
{
    public class MDBApplicationClass : IMDBApplication, IMDBClasses
    {
        string m_Connection;
        string m_FileName;
        Dictionary<string, object> m_Options = new Dictionary<string, object>();

        public string Connection
        {
            get
            {
                return m_Connection;
            }
            set
            {
                m_Connection = value;
                m_FileName = null;
                m_Options.Clear();
                if (value == null)
                    return;

                DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
                builder.ConnectionString = value;
                object dataSource;
                if (!builder.TryGetValue("Data Source", out dataSource) || dataSource.ToString().Length == 0)
                    throw new ArgumentException("The connection string names no Data Source");
                m_FileName = dataSource.ToString();
            }
        }

        public IMDBClasses Classes
        {
            get
            {
                return this;
            }
        }

        public EDBType DBType
        {
            get
            {
                return EDBType.dbtMDB2000;
            }
        }

        // Application options are the rows of [$$MDBOptions] with an empty ClassCode, read at
        // Classes[code] time.
        public object LoadOption(string name)
        {
            object value;
            return m_Options.TryGetValue(name, out value) ? value : Missing.Value;
        }

        public string DBMSFormatName(string name)
        {
            return "[" + name + "]";
        }

        IMDBClass IMDBClasses.this[string code]
        {
            get
            {
                return LoadClass(code);
            }
        }

        MDBClass LoadClass(string code)
        {
            if (m_FileName == null)
                throw new InvalidOperationException("Not connected: set Connection before reading a class");
            if (!File.Exists(m_FileName))
                throw new FileNotFoundException(String.Format("Database file '{0}' not found", m_FileName));

            using (SqliteConnection conn = new SqliteConnection("Data Source=" + m_FileName))
            {
                conn.Open();
                m_Options = ReadOptions(conn, "");

                string classCode = null, tableName = null, tooltipFields = null;
                using (SqliteCommand cmd = Command(conn,
                    "SELECT Code, TableName, TooltipFields FROM [$$MDBClasses] WHERE Code = @p0 COLLATE NOCASE", code))
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        classCode = Str(reader["Code"]);
                        tableName = Str(reader["TableName"]);
                        tooltipFields = Str(reader["TooltipFields"]);
                    }
                }
                if (classCode == null)
                    throw new KeyNotFoundException(String.Format("Class '{0}' not found", code));

                MDBTable table = ReadTable(conn, tableName);
                return new MDBClass(classCode, table, tooltipFields ?? "", ReadOptions(conn, classCode), m_FileName);
            }
        }

        static MDBTable ReadTable(SqliteConnection conn, string tableName)
        {
            MDBTable table = new MDBTable();
            using (SqliteCommand cmd = Command(conn,
                "SELECT name, type FROM sqlite_master WHERE name = @p0 COLLATE NOCASE AND type IN ('table', 'view')", tableName))
            using (SqliteDataReader reader = cmd.ExecuteReader())
            {
                if (!reader.Read())
                    throw new InvalidOperationException(String.Format("Table '{0}' not found", tableName));
                table.Name = reader.GetString(0);
                table.View = reader.GetString(1) == "view";
            }

            // Real properties, from the declared column types; key columns in primary key order.
            SortedList<int, MDBColumn> keys = new SortedList<int, MDBColumn>();
            using (SqliteCommand cmd = Command(conn, String.Format("PRAGMA table_info([{0}])", table.Name)))
            using (SqliteDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    MDBColumn col = new MDBColumn();
                    col.Name = Str(reader["name"]);
                    int pk = Convert.ToInt32(reader["pk"]);
                    col.RealProperties = RealProperties(Str(reader["type"]) ?? "",
                        Convert.ToInt32(reader["notnull"]) == 0 && pk == 0);
                    table.Columns.Add(col);
                    if (pk > 0)
                        keys.Add(pk, col);
                }
            }
            foreach (MDBColumn col in keys.Values)
                table.Keys.Add(col);

            // Metadata of the columns, in display order inside their visual group.
            List<KeyValuePair<MDBColumn, string>> groupOf = new List<KeyValuePair<MDBColumn, string>>();
            using (SqliteCommand cmd = Command(conn,
                "SELECT * FROM [$$MDBColumns] WHERE TableName = @p0 COLLATE NOCASE ORDER BY Position", table.Name))
            using (SqliteDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    string name = Str(reader["ColumnName"]);
                    MDBColumn col = (MDBColumn)table.Columns[name];
                    if (col == null)
                        throw new InvalidOperationException(String.Format(
                            "Column '{0}' of the metadata is not in table '{1}'", name, table.Name));

                    MDBColumnMetaProperties meta = new MDBColumnMetaProperties();
                    meta.Visible = Bool(reader["Visible"]);
                    meta.VisualizationType = Str(reader["VisualizationType"]) ?? "";
                    meta.DataType = ParseEnum<EMDBColumnMetaPropertyDataType>("mpdt", Str(reader["DataType"]), table.Name, name);
                    meta.Length = reader["Length"] is DBNull ? -1 : Convert.ToInt32(reader["Length"]);
                    meta.ShortDescription = Str(reader["ShortDescription"]) ?? name;
                    meta.ReadOnly = Bool(reader["ReadOnly"]);
                    meta.Required = Bool(reader["Required"]);
                    meta.DefaultValue = new MDBColumnDefaultValue(
                        ParseEnum<EMDBColumnDefaultValueType>("dvt", Str(reader["DefaultType"]) ?? "None", table.Name, name),
                        Str(reader["DefaultValue"]));
                    string lookupQuery = Str(reader["LookupQuery"]);
                    if (!String.IsNullOrEmpty(lookupQuery))
                    {
                        MDBLookupDataSource lookup = new MDBLookupDataSource();
                        lookup.LookupQuery = lookupQuery;
                        lookup.LookupQueryOrder = Str(reader["LookupQueryOrder"]);
                        lookup.TableName = Str(reader["LookupTable"]);
                        lookup.DisabledFieldsName = Str(reader["DisabledFieldsName"]);
                        meta.LookupDataSource = lookup;
                    }
                    meta.ViewSourceTable = Str(reader["ViewSourceTable"]);
                    meta.ViewSourceKey = Str(reader["ViewSourceKey"]);
                    col.MetaProperties = meta;
                    groupOf.Add(new KeyValuePair<MDBColumn, string>(col, Str(reader["VisualGroup"])));
                }
            }

            using (SqliteCommand cmd = Command(conn,
                "SELECT Name, Visible FROM [$$MDBVisualGroups] WHERE TableName = @p0 COLLATE NOCASE ORDER BY Position", table.Name))
            using (SqliteDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    MDBColumnVisualGroup group = new MDBColumnVisualGroup();
                    group.Name = Str(reader["Name"]);
                    group.Visible = Bool(reader["Visible"]);
                    foreach (KeyValuePair<MDBColumn, string> entry in groupOf)
                    {
                        if (String.Equals(entry.Value, group.Name, StringComparison.OrdinalIgnoreCase))
                            group.Columns.Add(entry.Key);
                    }
                    table.Groups.Add(group);
                }
            }
            return table;
        }

        // The ADO type code and size of a column from its declared SQLite type.
        static MDBColumnRealProperties RealProperties(string declaredType, bool nullable)
        {
            string t = declaredType.ToUpperInvariant();
            int type, size;
            if (t.Contains("INT")) { type = 3; size = 4; }
            else if (t.Contains("BOOL") || t.Contains("BIT")) { type = 11; size = 2; }
            else if (t.Contains("REAL") || t.Contains("FLOA") || t.Contains("DOUB") || t.Contains("NUM") || t.Contains("DEC")) { type = 5; size = 8; }
            else if (t.Contains("DATE") || t.Contains("TIME")) { type = 7; size = 8; }
            else if (t.Contains("LONGTEXT") || t.Contains("MEMO") || t.Contains("CLOB") || t == "NTEXT") { type = 203; size = 0; }
            else if (t.Contains("BLOB")) { type = 205; size = 0; }
            else
            {
                // Text: the declared length, as in VARCHAR(50), or 255 as for Access TEXT.
                type = 202;
                Match m = Regex.Match(t, @"\(\s*(\d+)");
                size = m.Success ? Int32.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) : 255;
            }
            return new MDBColumnRealProperties(type, nullable, size);
        }

        // Options of a class, or of the application for an empty code; whole numbers come back as int.
        static Dictionary<string, object> ReadOptions(SqliteConnection conn, string classCode)
        {
            Dictionary<string, object> options = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            using (SqliteCommand cmd = Command(conn,
                "SELECT Name, Value FROM [$$MDBOptions] WHERE ClassCode = @p0 COLLATE NOCASE", classCode))
            using (SqliteDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    object value = reader["Value"];
                    if (value is long && (long)value >= Int32.MinValue && (long)value <= Int32.MaxValue)
                        value = (int)(long)value;
                    if (!(value is DBNull))
                        options[Str(reader["Name"])] = value;
                }
            }
            return options;
        }

        internal static SqliteCommand Command(SqliteConnection conn, string sql, params object[] values)
        {
            SqliteCommand cmd = new SqliteCommand(sql, conn);
            for (int i = 0; i < values.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, values[i]);
            return cmd;
        }

        static T ParseEnum<T>(string prefix, string name, string tableName, string columnName)
        {
            try
            {
                return (T)Enum.Parse(typeof(T), prefix + name, true);
            }
            catch (ArgumentException)
            {
                throw new InvalidOperationException(String.Format(
                    "Unknown {0} '{1}' for column '{2}.{3}'", typeof(T).Name, name, tableName, columnName));
            }
        }

        static string Str(object value)
        {
            return value is DBNull ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        static bool Bool(object value)
        {
            return !(value is DBNull) && Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0;
        }
    }
}
