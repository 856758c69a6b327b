// Stand-in for the COM type library Interop.MDBDatabaseLib, reading metadata from SQLite tables:
// the data provider of a class, which gives the default values of a new record. A constant is
// converted to the column's type, an expression is evaluated by SQLite (SELECT expr), and a
// sequence is one more than the largest value in the table or than the last value it gave.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Mono.Data.Sqlite;

namespace Interop.MDBDatabaseLib
{
    class MDBClassDataProvider : IMDBClassDataProvider, IMDBValues
    {
        MDBClass m_Class;
        Dictionary<string, object> m_Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public MDBClassDataProvider(MDBClass mdbClass)
        {
            m_Class = mdbClass;
        }

        public IMDBValues Values
        {
            get
            {
                return this;
            }
        }

        public object get_Value(string name)
        {
            object value;
            return m_Values.TryGetValue(name, out value) ? value : Missing.Value;
        }

        public void AddNewRecord(bool setDefaults)
        {
            m_Values.Clear();
            if (!setDefaults)
                return;

            using (SqliteConnection conn = new SqliteConnection("Data Source=" + m_Class.FileName))
            {
                conn.Open();
                foreach (IMDBColumn col in m_Class.Table.get_Columns(0))
                {
                    if (col.MetaProperties == null)
                        continue;
                    MDBColumnDefaultValue def = (MDBColumnDefaultValue)col.MetaProperties.DefaultValue;
                    object value;
                    switch (def.Type)
                    {
                        case EMDBColumnDefaultValueType.dvtConstant:
                            value = def.Value;
                            break;
                        case EMDBColumnDefaultValueType.dvtExpression:
                            value = Scalar(conn, "SELECT " + def.Value, col.Name);
                            break;
                        case EMDBColumnDefaultValueType.dvtSequence:
                            object max = Scalar(conn, String.Format("SELECT MAX([{0}]) FROM [{1}]", col.Name, m_Class.TableName), col.Name);
                            long next = (max is DBNull ? 0 : Convert.ToInt64(max, CultureInfo.InvariantCulture)) + 1;
                            long last;
                            if (m_Class.LastSequence.TryGetValue(col.Name, out last) && last >= next)
                                next = last + 1;
                            m_Class.LastSequence[col.Name] = next;
                            value = next;
                            break;
                        default:
                            continue;
                    }
                    m_Values[col.Name] = ToColumnType(value, col.RealProperties.Type);
                }
            }
        }

        static object Scalar(SqliteConnection conn, string sql, string columnName)
        {
            try
            {
                using (SqliteCommand cmd = new SqliteCommand(sql, conn))
                    return cmd.ExecuteScalar() ?? DBNull.Value;
            }
            catch (SqliteException e)
            {
                throw new InvalidOperationException(String.Format(
                    "Default value of column '{0}' ({1}): {2}", columnName, sql, e.Message), e);
            }
        }

        static object ToColumnType(object value, int adoType)
        {
            if (value == null || value is DBNull)
                return DBNull.Value;
            CultureInfo inv = CultureInfo.InvariantCulture;
            switch (adoType)
            {
                case 3:
                    return Convert.ToInt32(value, inv);
                case 5:
                    return Convert.ToDouble(value, inv);
                case 7:
                    return Convert.ToDateTime(value, inv);
                case 11:
                    string s = value as string;
                    return s != null ? (s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase)) : Convert.ToBoolean(value, inv);
                default:
                    return Convert.ToString(value, inv);
            }
        }
    }
}
