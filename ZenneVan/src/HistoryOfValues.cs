/*
 * Queues audit records of field changes in an in-memory table and writes them in one batch to the
 * [$$HistoryOfValues] database table. The constructor builds ten columns and an insert command
 * whose positional ? parameters take their values from those columns by name. Callers get a row
 * from NewRow, fill the element code, Action, Key, FieldName and the old and new values, then call
 * AddToDb, which inserts every pending row and empties the table when that succeeds.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace ZenneVan
{
	[ComVisible(false)]
	public class HistoryOfValues
	{
		private DataTable			m_Table			= new DataTable();
		private OleDbDataAdapter	m_DataAdapter	= new OleDbDataAdapter();

		public HistoryOfValues(OleDbConnection conn)
		{
			// Creazione Tabella : HistoryOfValuesTable";
			m_Table.Columns.Add("CodificaElemento");
			m_Table.Columns.Add("Date",         typeof(DateTime));
			m_Table.Columns.Add("UserID");
			m_Table.Columns.Add("SysUserID");
			m_Table.Columns.Add("Software");
			m_Table.Columns.Add("Action");
			m_Table.Columns.Add("Key");
			m_Table.Columns.Add("FieldName");
			m_Table.Columns.Add("OldValue");
			m_Table.Columns.Add("NewValue");

			CreateAdapter(conn);
		}

		public DataRow NewRow()
		{
			DataRow oNewRow = m_Table.NewRow();
			// The row joins the table before its values are set, so it is in the Added state and
			// Update will insert it even if the caller fills nothing more.
			m_Table.Rows.Add(oNewRow);
			oNewRow["Date"]			= DateTime.Now;
			// UserID takes the full Windows identity name, while SysUserID gets only
			// Environment.UserName.
			oNewRow["UserID"]		= WindowsIdentity.GetCurrent().Name;
			oNewRow["SysUserID"]	= Environment.UserName;
			oNewRow["Software"]		= "SDV";
			return oNewRow;
		}

		private void CreateAdapter(OleDbConnection conn)
		{
			string sInsCmd			= "INSERT INTO [$$HistoryOfValues] "
										+ " ([CodificaElemento], [Date], [UserID], [SysUserID], [Software], [Action], [Key], [FieldName], [OldValue], [NewValue]) "
										+ " VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";

			// Creazione Comando di Insert
			m_DataAdapter.InsertCommand = new OleDbCommand();
			m_DataAdapter.InsertCommand.CommandText = sInsCmd;
			m_DataAdapter.InsertCommand.Connection = conn;
			// OleDb matches ? placeholders by position, not by name, so these parameters must stay
			// in the same order as the column list in the INSERT text.
			m_DataAdapter.InsertCommand.Parameters.Add(new OleDbParameter("CodificaElemento",	OleDbType.VarWChar,	 5,		"CodificaElemento"	));
			m_DataAdapter.InsertCommand.Parameters.Add(new OleDbParameter("Date",				OleDbType.Date,		 1,		"Date"				));
			m_DataAdapter.InsertCommand.Parameters.Add(new OleDbParameter("UserID",				OleDbType.VarWChar,	255,	"UserID"			));
			m_DataAdapter.InsertCommand.Parameters.Add(new OleDbParameter("SysUserID",			OleDbType.VarWChar,	255,	"SysUserID"			));
			m_DataAdapter.InsertCommand.Parameters.Add(new OleDbParameter("Software",			OleDbType.VarWChar,	 16,	"Software"			));
			m_DataAdapter.InsertCommand.Parameters.Add(new OleDbParameter("Action",				OleDbType.VarWChar,	 20,	"Action"			));
			m_DataAdapter.InsertCommand.Parameters.Add(new OleDbParameter("Key",				OleDbType.VarWChar,	255,	"Key"				));
			m_DataAdapter.InsertCommand.Parameters.Add(new OleDbParameter("FieldName",			OleDbType.VarWChar,	255,	"FieldName"			));
			m_DataAdapter.InsertCommand.Parameters.Add(new OleDbParameter("OldValue",			OleDbType.LongVarWChar, 10000,	"OldValue"			));
			m_DataAdapter.InsertCommand.Parameters.Add(new OleDbParameter("NewValue",			OleDbType.LongVarWChar, 10000,	"NewValue"			));
		}

		public bool AddToDb(out string errMsg) 
		{
			errMsg = "";
			try 
			{ 
				// Aggiornamento Tabella 
				m_DataAdapter.Update(m_Table);
				// The table is cleared only after Update succeeds, so a later call cannot insert
				// the same rows twice, and on failure the rows stay queued.
				m_Table.Clear();
			}
			catch (OleDbException eExc)
			{
				// Database and concurrency errors become a false result with a message, while any
				// other exception type still propagates to the caller.
				errMsg = eExc.Message;
				return false;
			}
			catch (DBConcurrencyException eExc)
			{
				errMsg = eExc.Message;
				return false;
			}
			return true;
		}
	} 
}
