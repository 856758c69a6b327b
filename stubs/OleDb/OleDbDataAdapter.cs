// Stand-in for System.Data.OleDb over SQLite (Mono.Data.Sqlite): OleDbDataAdapter fills a DataTable
// from its SelectCommand and writes the table's changes back through its Insert, Update and Delete
// commands, whose parameters take their values from the row by SourceColumn.
using System;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;

namespace System.Data.OleDb
{
	public sealed class OleDbDataAdapter : DbDataAdapter
	{
		public OleDbDataAdapter()
		{
		}

		public new OleDbCommand SelectCommand
		{
			get { return (OleDbCommand)base.SelectCommand; }
			set { base.SelectCommand = value; }
		}

		public new OleDbCommand InsertCommand
		{
			get { return (OleDbCommand)base.InsertCommand; }
			set { base.InsertCommand = value; }
		}

		public new OleDbCommand UpdateCommand
		{
			get { return (OleDbCommand)base.UpdateCommand; }
			set { base.UpdateCommand = value; }
		}

		public new OleDbCommand DeleteCommand
		{
			get { return (OleDbCommand)base.DeleteCommand; }
			set { base.DeleteCommand = value; }
		}

		/// <summary>
		/// The parameters of an UPDATE's WHERE clause (the "?" markers after WHERE) take the row's
		/// original values, so a row whose key was edited is still found by the key it was read
		/// with; a DELETE already binds original values.
		/// </summary>
		protected override int Update(DataRow[] a_Rows, DataTableMapping a_Mapping)
		{
			OleDbCommand update = UpdateCommand;
			if (update != null)
			{
				Match where = Regex.Match(update.CommandText, @"\bWHERE\b", RegexOptions.IgnoreCase);
				if (where.Success)
				{
					int first = update.CommandText.Substring(0, where.Index).Split('?').Length - 1;
					for (int i = first; i < update.Parameters.Count; i++)
						update.Parameters[i].SourceVersion = DataRowVersion.Original;
				}
			}
			return base.Update(a_Rows, a_Mapping);
		}
	}
}
