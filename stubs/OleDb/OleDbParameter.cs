// Stand-in for System.Data.OleDb over SQLite (Mono.Data.Sqlite): OleDbParameter, a value for one
// "?" marker, typed by the framework's OleDbType and bound by position.
using System;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	/// <summary>
	/// Binds one value to the next "?" marker: setting OleDbType or DbType fixes the type that
	/// ToSqlite gives the SQLite parameter, while an untyped parameter leaves the type to its
	/// value, and a string typed as DateTime is parsed into a DateTime.
	/// </summary>
	public sealed class OleDbParameter : DbParameter
	{
		private string		m_ParameterName	= "";
		private string		m_SourceColumn	= "";
		private OleDbType	m_OleDbType		= OleDbType.VarWChar;
		private DbType?		m_DbType;

		public OleDbParameter()
		{
		}

		public OleDbParameter(string a_Name, object a_Value)
		{
			ParameterName = a_Name;
			Value = a_Value;
		}

		public OleDbParameter(string a_Name, OleDbType a_Type, int a_Size, string a_SourceColumn)
		{
			ParameterName = a_Name;
			OleDbType = a_Type;
			Size = a_Size;
			SourceColumn = a_SourceColumn;
		}

		public OleDbType OleDbType
		{
			get { return m_OleDbType; }
			set { m_OleDbType = value; m_DbType = ToDbType(value); }
		}

		/// <summary>
		/// Without a type set, the value's own type decides how SQLite stores it.
		/// </summary>
		public override DbType DbType
		{
			// With no type set, this stub reports String (from the default VarWChar) whatever
			// Value holds, unlike the framework, which infers the type from Value.
			get { return m_DbType ?? ToDbType(m_OleDbType); }
			// In this stub, setting DbType leaves OleDbType as it was, unlike the framework's
			// OleDbParameter, which also sets the matching OleDbType.
			set { m_DbType = value; }
		}

		public override void ResetDbType()
		{
			m_DbType = null;
		}

		public override string ParameterName
		{
			get { return m_ParameterName; }
			set { m_ParameterName = value ?? ""; }
		}

		public override string SourceColumn
		{
			get { return m_SourceColumn; }
			set { m_SourceColumn = value ?? ""; }
		}

		public override object Value { get; set; }
		public override int Size { get; set; }
		public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
		public override bool IsNullable { get; set; }
		public override bool SourceColumnNullMapping { get; set; }
		public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;

		/// <summary>
		/// An unnamed SQLite parameter, so it binds to the next "?" marker. A date given as text is
		/// turned into a DateTime, which SQLite stores in a form that reads back as DateTime.
		/// </summary>
		internal SqliteParameter ToSqlite()
		{
			SqliteParameter parameter = new SqliteParameter();
			object value = Value ?? DBNull.Value;
			if (m_DbType.HasValue)
			{
				parameter.DbType = m_DbType.Value;
				if (m_DbType == DbType.DateTime && value is string)
					value = Convert.ToDateTime(value);
			}
			parameter.Value = value;
			return parameter;
		}

		private static DbType ToDbType(OleDbType a_Type)
		{
			switch (a_Type)
			{
				case OleDbType.Boolean:				return DbType.Boolean;
				case OleDbType.TinyInt:				return DbType.SByte;
				case OleDbType.UnsignedTinyInt:		return DbType.Byte;
				case OleDbType.SmallInt:			return DbType.Int16;
				case OleDbType.UnsignedSmallInt:	return DbType.UInt16;
				case OleDbType.Integer:				return DbType.Int32;
				case OleDbType.UnsignedInt:			return DbType.UInt32;
				case OleDbType.BigInt:				return DbType.Int64;
				case OleDbType.UnsignedBigInt:		return DbType.UInt64;
				case OleDbType.Single:				return DbType.Single;
				case OleDbType.Double:				return DbType.Double;
				case OleDbType.Currency:			return DbType.Currency;
				case OleDbType.Decimal:
				case OleDbType.Numeric:
				case OleDbType.VarNumeric:			return DbType.Decimal;
				case OleDbType.Date:
				case OleDbType.DBDate:
				case OleDbType.DBTimeStamp:
				case OleDbType.Filetime:			return DbType.DateTime;
				case OleDbType.DBTime:				return DbType.Time;
				case OleDbType.Guid:				return DbType.Guid;
				case OleDbType.Binary:
				case OleDbType.VarBinary:
				case OleDbType.LongVarBinary:		return DbType.Binary;
				case OleDbType.Char:
				case OleDbType.VarChar:
				case OleDbType.LongVarChar:			return DbType.AnsiString;
				case OleDbType.BSTR:
				case OleDbType.WChar:
				case OleDbType.VarWChar:
				case OleDbType.LongVarWChar:		return DbType.String;
				default:							return DbType.Object;
			}
		}
	}
}
