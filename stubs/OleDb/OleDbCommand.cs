// Stand-in for System.Data.OleDb over SQLite (Mono.Data.Sqlite): OleDbCommand runs its text on the
// connection's SQLite database after rewriting the few Access forms the program sends, binding its
// parameters by position to the "?" markers.
using System;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public sealed class OleDbCommand : DbCommand
	{
		private string						m_CommandText	= "";
		private OleDbConnection				m_Connection;
		private OleDbParameterCollection	m_Parameters	= new OleDbParameterCollection();

		public OleDbCommand()
		{
		}

		public OleDbCommand(string a_CommandText)
		{
			CommandText = a_CommandText;
		}

		public OleDbCommand(string a_CommandText, OleDbConnection a_Connection)
		{
			CommandText = a_CommandText;
			m_Connection = a_Connection;
		}

		public override string CommandText
		{
			get { return m_CommandText; }
			set { m_CommandText = value ?? ""; }
		}

		public new OleDbConnection Connection
		{
			get { return m_Connection; }
			set { m_Connection = value; }
		}

		protected override DbConnection DbConnection
		{
			get { return m_Connection; }
			set { m_Connection = (OleDbConnection)value; }
		}

		public new OleDbParameterCollection Parameters
		{
			get { return m_Parameters; }
		}

		protected override DbParameterCollection DbParameterCollection
		{
			get { return m_Parameters; }
		}

		public new OleDbParameter CreateParameter()
		{
			return new OleDbParameter();
		}

		protected override DbParameter CreateDbParameter()
		{
			return CreateParameter();
		}

		// Members DbCommand requires; only their defaults are used.
		public override int CommandTimeout { get; set; }
		public override CommandType CommandType { get; set; } = CommandType.Text;
		public override bool DesignTimeVisible { get; set; }
		public override UpdateRowSource UpdatedRowSource { get; set; } = UpdateRowSource.None;
		protected override DbTransaction DbTransaction { get; set; }

		public override void Cancel()
		{
		}

		public override void Prepare()
		{
		}

		public new OleDbDataReader ExecuteReader()
		{
			return ExecuteReader(CommandBehavior.Default);
		}

		public new OleDbDataReader ExecuteReader(CommandBehavior a_Behavior)
		{
			return new OleDbDataReader(ExecuteSqliteReader(a_Behavior));
		}

		/// <summary>
		/// What DbDataAdapter.Fill reads from.
		/// </summary>
		protected override DbDataReader ExecuteDbDataReader(CommandBehavior a_Behavior)
		{
			return ExecuteSqliteReader(a_Behavior);
		}

		public override int ExecuteNonQuery()
		{
			using (SqliteCommand command = CreateSqliteCommand())
			{
				try
				{
					return command.ExecuteNonQuery();
				}
				catch (SqliteException e)
				{
					throw new OleDbException(e.Message, e);
				}
			}
		}

		public override object ExecuteScalar()
		{
			using (SqliteCommand command = CreateSqliteCommand())
			{
				try
				{
					return command.ExecuteScalar();
				}
				catch (SqliteException e)
				{
					throw new OleDbException(e.Message, e);
				}
			}
		}

		private SqliteDataReader ExecuteSqliteReader(CommandBehavior a_Behavior)
		{
			// The SQLite command stays alive with its reader.
			SqliteCommand command = CreateSqliteCommand();
			try
			{
				return command.ExecuteReader(a_Behavior);
			}
			catch (SqliteException e)
			{
				throw new OleDbException(e.Message, e);
			}
		}

		private SqliteCommand CreateSqliteCommand()
		{
			if (m_Connection == null || m_Connection.State != ConnectionState.Open)
				throw new InvalidOperationException("The command needs an open connection.");

			SqliteCommand command = new SqliteCommand(ToSqlite(m_CommandText), m_Connection.Sqlite);
			foreach (OleDbParameter parameter in m_Parameters)
				command.Parameters.Add(parameter.ToSqlite());
			return command;
		}

		/// <summary>
		/// Rewrites the Access SQL that the program sends into SQLite SQL:
		/// "DELETE * FROM" becomes "DELETE FROM"; the type "VARCHAR(MAX)" becomes "VARCHAR" (SQLite
		/// takes only numbers there); a date "#MM/dd/yyyy#" becomes the text 'yyyy-MM-dd' (with
		/// " HH:mm:ss" when it has a time) as the dates are kept; "([a].[b] + [c])" joining text becomes
		/// "([a].[b] || [c])"; "SELECT TOP n ..." becomes "SELECT * FROM (SELECT ... LIMIT n)", the
		/// select ending at a UNION, a closing parenthesis or the end, and, for a branch after a
		/// UNION, also at the ORDER BY of the whole statement.
		/// </summary>
		private static string ToSqlite(string a_Sql)
		{
			string sql = Regex.Replace(a_Sql, @"\bDELETE\s+\*\s+FROM\b", "DELETE FROM", RegexOptions.IgnoreCase);
			sql = Regex.Replace(sql, @"\b(N?VARCHAR)\s*\(\s*MAX\s*\)", "$1", RegexOptions.IgnoreCase);
			sql = Regex.Replace(sql, @"#(\d{1,2}/\d{1,2}/\d{4}( \d{1,2}:\d{2}(:\d{2})?)?)#", a_Match =>
			{
				DateTime date = DateTime.Parse(a_Match.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
				string format = date.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss";
				return "'" + date.ToString(format, System.Globalization.CultureInfo.InvariantCulture) + "'";
			});

			const string column = @"\[[^\]]*\](\s*\.\s*\[[^\]]*\])?";
			sql = Regex.Replace(sql, @"\(\s*" + column + @"(\s*\+\s*" + column + @")+\s*\)",
				a_Match => Regex.Replace(a_Match.Value, @"\]\s*\+\s*\[", "] || ["));

			Regex top = new Regex(@"\bSELECT\s+TOP\s+(\d+)\s+", RegexOptions.IgnoreCase);
			Regex stop = new Regex(@"\G(UNION|EXCEPT|INTERSECT)\b|\G(ORDER\s+BY)\b", RegexOptions.IgnoreCase);
			Match match;
			while ((match = top.Match(sql)).Success)
			{
				bool branch = Regex.IsMatch(sql.Substring(0, match.Index), @"\b(UNION|EXCEPT|INTERSECT)(\s+ALL)?\s*$", RegexOptions.IgnoreCase);
				int start = match.Index + match.Length;
				int end = start;
				for (int depth = 0; end < sql.Length; end++)
				{
					char c = sql[end];
					if (c == '\'' || c == '[')
					{
						int close = sql.IndexOf(c == '[' ? ']' : '\'', end + 1);
						end = close < 0 ? sql.Length - 1 : close;
						continue;
					}
					if (c == '(')
						depth++;
					if (c == ')' && depth-- == 0)
						break;
					if (depth > 0 || (end > 0 && (char.IsLetterOrDigit(sql[end - 1]) || sql[end - 1] == '_')))
						continue;
					Match word = stop.Match(sql, end);
					if (word.Success && (word.Groups[1].Success || branch))
						break;
				}
				sql = sql.Substring(0, match.Index) + "SELECT * FROM (SELECT " + sql.Substring(start, end - start).TrimEnd()
					+ " LIMIT " + match.Groups[1].Value + ") " + sql.Substring(end);
			}
			return sql;
		}
	}
}
