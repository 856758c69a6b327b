// Stand-in for System.Data.OleDb over SQLite (Mono.Data.Sqlite): OleDbConnection opens the SQLite
// file named by the "Data Source" key of an OLE DB connection string; other keys (Provider, ...)
// are ignored.
using System;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public sealed class OleDbConnection : DbConnection
	{
		private string				m_ConnectionString	= "";
		private SqliteConnection	m_Sqlite;

		public OleDbConnection()
		{
		}

		/// <summary>
		/// The OLE DB string as given, so callers can still look for the provider named in it.
		/// </summary>
		public override string ConnectionString
		{
			get { return m_ConnectionString; }
			set { m_ConnectionString = value ?? ""; }
		}

		public override ConnectionState State
		{
			get { return m_Sqlite == null ? ConnectionState.Closed : m_Sqlite.State; }
		}

		public override string DataSource
		{
			get
			{
				DbConnectionStringBuilder oleDb = new DbConnectionStringBuilder();
				oleDb.ConnectionString = m_ConnectionString;
				object file;
				return oleDb.TryGetValue("Data Source", out file) ? file.ToString() : "";
			}
		}

		public override string Database
		{
			get { return ""; }
		}

		public override string ServerVersion
		{
			get { return m_Sqlite == null ? "" : m_Sqlite.ServerVersion; }
		}

		internal SqliteConnection Sqlite
		{
			get { return m_Sqlite; }
		}

		/// <summary>
		/// Like Access, a missing database file is an error rather than a new empty file.
		/// </summary>
		public override void Open()
		{
			if (State == ConnectionState.Open)
				throw new InvalidOperationException("The connection is already open.");

			string file = DataSource;
			if (file.Length == 0)
				throw new OleDbException("The connection string names no Data Source.", null);

			DbConnectionStringBuilder sqlite = new DbConnectionStringBuilder();
			sqlite["Data Source"] = file;
			sqlite["FailIfMissing"] = "True";
			m_Sqlite = new SqliteConnection(sqlite.ConnectionString);
			try
			{
				m_Sqlite.Open();
			}
			catch (SqliteException e)
			{
				m_Sqlite.Dispose();
				m_Sqlite = null;
				throw new OleDbException(e.Message, e);
			}
		}

		public override void Close()
		{
			if (m_Sqlite == null)
				return;
			m_Sqlite.Close();
			m_Sqlite.Dispose();
			m_Sqlite = null;
		}

		public override void ChangeDatabase(string a_DatabaseName)
		{
			throw new NotSupportedException();
		}

		protected override DbTransaction BeginDbTransaction(IsolationLevel a_IsolationLevel)
		{
			throw new NotSupportedException();
		}

		protected override DbCommand CreateDbCommand()
		{
			return new OleDbCommand("", this);
		}
	}
}
