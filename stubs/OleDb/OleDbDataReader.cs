// Stand-in for System.Data.OleDb over SQLite (Mono.Data.Sqlite): OleDbDataReader reads the rows of
// an OleDbCommand from the SQLite reader it wraps.
using System;
using System.Data;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public sealed class OleDbDataReader : IDisposable
	{
		private SqliteDataReader m_Reader;

		internal OleDbDataReader(SqliteDataReader a_Reader)
		{
			m_Reader = a_Reader;
		}

		public bool Read()
		{
			try
			{
				return m_Reader.Read();
			}
			catch (SqliteException e)
			{
				throw new OleDbException(e.Message, e);
			}
		}

		public object this[string a_Name]
		{
			get { return m_Reader[a_Name]; }
		}

		public string GetString(int a_Ordinal)
		{
			return m_Reader.GetString(a_Ordinal);
		}

		/// <summary>
		/// One row per column: ColumnName, ColumnOrdinal, ColumnSize, DataType, AllowDBNull, IsLong,
		/// BaseTableName, BaseColumnName, IsKey (keys with CommandBehavior.KeyInfo) and the rest that
		/// SQLite gives. A text or binary table column declared without a size (MEMO, TEXT,
		/// VARCHAR(MAX)) is long, as an Access MEMO is.
		/// </summary>
		public DataTable GetSchemaTable()
		{
			DataTable schema = m_Reader.GetSchemaTable();
			schema.Columns["IsLong"].ReadOnly = false;
			foreach (DataRow row in schema.Rows)
			{
				bool text = typeof(string).Equals(row["DataType"]) || typeof(byte[]).Equals(row["DataType"]);
				if (text && row["ColumnSize"] is int size && size == int.MaxValue && row["DataTypeName"].ToString().Length > 0)
					row["IsLong"] = true;
			}
			schema.AcceptChanges();
			return schema;
		}

		public void Close()
		{
			m_Reader.Close();
		}

		public void Dispose()
		{
			Close();
		}
	}
}
