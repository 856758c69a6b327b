/*
 * Supplies grid data through an OLE DB connection from a free SQL expression. LoadStructure must
 * run first: it opens the connection, reads the schema of the expression's result and creates an
 * empty DataTable. LoadData and SetupView both rely on that schema and table name. LoadData fills
 * the table, with the optional filter appended as a WHERE clause. SetupView builds read-only
 * columns from the schema and attaches grouping handlers. The same open connection also stores
 * column filters, saved chart XML and a style block in helper tables. Editing is not supported.
 */
using System;
using System.Data;
using System.Data.OleDb;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Card;
using DevExpress.XtraEditors;
using DevExpress.XtraCharts;
using DevExpress.XtraCharts.Designer;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ZenneVan
{
	internal class SQLDataProvider : IDataProvider
	{
		/// <summary>
		/// Becomes true only at the end of a successful LoadStructure; Clear sets it back to false.
		/// </summary>
		private bool m_Connected = false;
		/// <summary>
		/// Holds the SQL text passed to LoadStructure. It is run for the schema and for the data,
		/// and it also serves as the DataSource key in the filters table.
		/// </summary>
		private string m_ExpressionSql;
		/// <summary>
		/// An empty string means no WHERE clause; any other text is wrapped in parentheses and
		/// appended to the expression on the next LoadData.
		/// </summary>
		private string m_FilterSql = "";
		private OleDbConnection m_Connection;
		private OleDbDataAdapter m_DataAdapter;
		private DataSet m_DataSet;
		private DataSet m_MultiSelectDataSet;
		/// <summary>
		/// Holds one row per result column, taken from the reader's schema table. It drives column
		/// creation, GetColumn and IsColumnLongText, and it is null after Clear.
		/// </summary>
		private DataTable m_Schema;
		private string m_TableName;

		/// <summary>
		/// These defaults are used until OnLanguageChanged replaces them with localized values; "G"
		/// is the .NET general date and long time pattern.
		/// </summary>
		private string m_nullTextEdit = "";
		private string m_groupingDateFormat = "G";
		private string m_BandCaption = "Data";

		public SQLDataProvider()
		{
			m_Connection = new OleDbConnection();
			m_DataSet = new DataSet();
		}

		public void Clear()
		{
			m_Connected = false;
			if (m_Connection.State == ConnectionState.Open)
				m_Connection.Close();
			m_Schema = null;
			ClearData();
		}

		public void ClearData()
		{
			// DataSet.Clear removes the rows of every table but keeps the tables and their
			// columns.
			m_DataSet.Clear();
		}

		public bool LoadStructure(string connectionString, string classIdOrExpression, out string a_ErrorMessage )
		{
			// Clear runs first, so a failed load leaves the provider disconnected with no schema.
			Clear();

			// Takes the name inside the first bracket pair. For "SELECT * FROM [Orders]", '[' is
			// at index 14, so nStart is 15 and nEnd is 21, giving "Orders". With no brackets,
			// nStart is 0 and nEnd is -1, and "[]" gives a length of 0; both fall back to
			// "MainDataTable".
			int nStart = classIdOrExpression.IndexOf("[") + 1;
			int nEnd = classIdOrExpression.IndexOf("]");
			if (nEnd - nStart > 0)
			{
				m_TableName = classIdOrExpression.Substring(nStart, nEnd - nStart);
			}
			else
			{
				m_TableName = "MainDataTable";
			}

			a_ErrorMessage = "";
			m_ExpressionSql = classIdOrExpression;
			try
			{
				// The connection string can only be set on a closed connection, which Clear has
				// just ensured. On success the connection stays open for every later query.
				m_Connection.ConnectionString = connectionString;
				m_Connection.Open();
				if (!LoadSchema(out a_ErrorMessage))
					return false;

				// The new table has no columns; Fill adds them from the query result.
				CreateTable();
			}
			catch (OleDbException ex)
			{
				a_ErrorMessage = ex.Message;
				return false;
			}
			catch (Exception ex)
			{
				a_ErrorMessage = ex.Message;
				return false;
			}
			m_Connected = true;
			return true;
		}
		private bool LoadSchema(out string a_ErrorMessage)
		{
			a_ErrorMessage = "";

			OleDbCommand cmd = new OleDbCommand(m_ExpressionSql, m_Connection);
			OleDbDataReader dataReader = null;
			try
			{
				// KeyInfo makes the schema table carry columns such as BaseTableName, which the
				// loop below reads.
				dataReader = cmd.ExecuteReader(CommandBehavior.KeyInfo);
				m_Schema = dataReader.GetSchemaTable();

				// cerco la colonna id
				foreach (DataRow row in m_Schema.Rows)
				{
					// Removes the "id" column of "$$HistoryOfValuesDetail" so no grid column is
					// created for it. The break stops the foreach right after the removal, before
					// the changed collection is enumerated again.
					if( row["BaseTableName"].ToString() == "$$HistoryOfValuesDetail")
                    {
						if( row["ColumnName"].ToString() == "id")
                        {
							m_Schema.Rows.Remove(row);
							break;
						}
					}
				}

				// The reader is closed so the connection is free for the next command.
				dataReader.Close();
			}
			catch (InvalidOperationException ex)
			{
				a_ErrorMessage = ex.Message;
				return false;
			}

			return true;
		}
		private OleDbDataAdapter CreateDataAdapter()
		{
			OleDbDataAdapter dataAdapter = new OleDbDataAdapter();
			CreateSelectCommand(dataAdapter);
			return dataAdapter;
		}

		private void CreateSelectCommand(OleDbDataAdapter a_DataAdapter)
		{
			string selectSql = m_ExpressionSql;
			if (m_FilterSql.Length > 0)
				selectSql = String.Format("{0} WHERE ({1})", selectSql, m_FilterSql);

			a_DataAdapter.SelectCommand = new OleDbCommand(selectSql);
			a_DataAdapter.SelectCommand.Connection = m_Connection;
		}

		private void CreateTable()
		{
			// The previous table is dropped together with its columns, so the next Fill builds its
			// columns from the current query.
			m_DataSet.Tables.Clear();
			m_DataSet.Tables.Add(new DataTable(m_TableName));
		}

		public DataTable GetDataTable()
		{
			// The collection indexer returns null when no table has that name, for example before
			// LoadStructure has run.
			return m_DataSet.Tables[m_TableName];
		}

		public string GetClassIdOrExpression()
		{
			return m_ExpressionSql;
		}

		public string GetTableName()
		{
			return m_TableName;
		}

		public string GetFilterSql()
		{
			return m_FilterSql;
		}

		public void SetFilterSql(string filterSql)
		{
			m_FilterSql = filterSql;
		}

		public int GetRowCount()
		{
			return GetDataTable().Rows.Count;
		}

		public string GetHiddenColumns()
		{
			// NOTA: in questa classe questo metodo restituisce una stringa vuota
			// in quanto non ci sono colonne hidden, tutte quelle dello schema vanno
			// infatti visualizzate
			return "";
		}

		public void SetRowCellValue(ColumnView view, string fieldName, object value)
		{
			// Without a focused row, writing is skipped.
			if (view.FocusedRowHandle != GridControl.InvalidRowHandle)
				view.SetRowCellValue(view.FocusedRowHandle, fieldName, value);
		}

		/// <summary>
		/// Always fails with a fixed message, and nothing is written back.
		/// </summary>
		public bool UpdateData(out string errorMessage)
		{
			errorMessage = "not possible to edit data";
			return false;
		}

		/// <summary>
		/// No lookup tables are used, so this always reports success.
		/// </summary>
		public bool RefreshLookupTable(string fieldName, out string errMsg)
		{
			errMsg = "";
			return true;
		}

		public bool Connected
		{
			get { return m_Connected; }
		}

		public DataSet MultiSelectDataSet
		{
			get { return m_MultiSelectDataSet; }
		}

		private void FillDataset()
		{
			// NOTA: in questa classe chiamiamo sempre Fill e non CheckFill
			// perchè avendo usato il Filter sulla select per la creazione
			// del comando dell'adapter evitiamo così di leggere un quantitativo
			// di dati troppo elevato e inutile
			m_DataAdapter.Fill(m_DataSet.Tables[m_TableName]);
		}

		public bool LoadData(out string a_ErrorMessage)
		{
			a_ErrorMessage = "";
			try
			{
				// Fill appends rows, so the old rows are removed first; otherwise a reload would
				// add the same rows again.
				ClearData();
				// The adapter is rebuilt on every load so that the current m_FilterSql takes
				// effect.
				m_DataAdapter = CreateDataAdapter();
				FillDataset();
			}
			catch (OleDbException ex)
			{
				a_ErrorMessage = ex.Message;
				return false;
			}
			catch (Exception ex)
			{
				a_ErrorMessage = ex.Message;
				return false;
			}
			return true;
		}

		private void UnSetupView(ColumnView view)
		{
			// Per gestire l'ordinamento per data corretto 
			// relativo alla colonna DateTimeOfInstance
			if (view is BandedGridView)
			{
				BandedGridView bandedView = (BandedGridView)view;
				bandedView.CustomColumnGroup -= new CustomColumnSortEventHandler(OnCustomColumnSort);
				bandedView.CustomDrawGroupRow -= new RowObjectCustomDrawEventHandler(OnCustomDrawGroupRow);
				bandedView.GridMenuItemClick -= new GridMenuItemClickEventHandler(OnGridMenuItemClick);
				DeleteColumnsBandedGridView(bandedView);
			}
			else if (view is CardView)
				DeleteColumnsCardView((CardView)view);
		}

		public void SetupView(ColumnView view)
		{
			// Detaching first makes repeated SetupView calls safe: handlers are not subscribed
			// twice and columns and bands are not duplicated. Removing a delegate that was never
			// added does nothing.
			UnSetupView(view);

			// Per gestire l'ordinamento per data corretto 
			// relativo alla colonna DateTimeOfInstance
			if (view is BandedGridView)
			{
				BandedGridView bandedView = (BandedGridView)view;
				bandedView.CustomColumnGroup += new CustomColumnSortEventHandler(OnCustomColumnSort);
				bandedView.CustomDrawGroupRow += new RowObjectCustomDrawEventHandler(OnCustomDrawGroupRow);
				bandedView.GridMenuItemClick += new GridMenuItemClickEventHandler(OnGridMenuItemClick);
				CreateColumnsBandedGridView(bandedView);
			}
			else if (view is CardView)
				CreateColumnsCardView((CardView)view);
		}

		// Per gestire l'ordinamento per data corretto 
		// relativo alla colonna DateTimeOfInstance
		public void OnCustomColumnSort(object sender, CustomColumnSortEventArgs e)
		{
			// Only pairs of DateTime values are handled here; all other values keep the grid's
			// default comparison.
			if ((e.Value1 is DateTime) && (e.Value2 is DateTime))
			{
				// Clear the milliseconds
				DateTime dt1 = (DateTime)e.Value1;
				// Dropping milliseconds puts 10:15:30.200 and 10:15:30.900 in the same group,
				// because both become 10:15:30 and the result is 0.
				dt1 = new DateTime(dt1.Year, dt1.Month, dt1.Day, dt1.Hour, dt1.Minute, dt1.Second);

				DateTime dt2 = (DateTime)e.Value2;
				dt2 = new DateTime(dt2.Year, dt2.Month, dt2.Day, dt2.Hour, dt2.Minute, dt2.Second);

				if (dt1 > dt2)
					e.Result = 1;
				else if (dt1 < dt2)
					e.Result = -1;
				else
					e.Result = 0;

				e.Handled = true;
			}
		}

		/// <summary>
		/// Builds the group row caption as "Caption: value summary". For column Status, value Open
		/// and summary text S, the row reads "Status: Open S".
		/// </summary>
		protected virtual void OnCustomDrawGroupRow(object sender, RowObjectCustomDrawEventArgs e)
		{
			GridGroupRowInfo info = e.Info as GridGroupRowInfo;
			// Only grid group rows are given custom text; any other info type is left untouched.
			if (info == null) return;
			GridView view = (GridView)sender;
			object value = view.GetGroupRowValue(info.RowHandle);
			string txt = "";
			if (value is System.DBNull)
				txt = m_nullTextEdit;
			else if (value is System.DateTime)
			{
				DateTime dt = (DateTime)value;
                // Milliseconds are dropped here too, so the printed value matches the way
                // OnCustomColumnSort groups the rows.
                dt = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
                txt = dt.ToString(m_groupingDateFormat, System.Globalization.DateTimeFormatInfo.CurrentInfo);
            }
			else
				txt = value.ToString();
			string count = view.GetGroupSummaryText(info.RowHandle);
			// The space is added only when there is summary text, so no trailing blank appears.
			if (count.Length > 0)
				count = " " + count;
			info.GroupText = info.Column.Caption + ": " + txt + count;
		}

		private void DeleteColumnsBandedGridView(BandedGridView view)
		{
			view.Columns.Clear();
			// Bands are cleared as well, because CreateColumnsBandedGridView adds a new band on
			// every call.
			view.Bands.Clear();
			view.GroupSummary.Clear();
		}

		private void DeleteColumnsCardView(CardView view)
		{
			view.Columns.Clear();
		}
		/// <summary>
		/// Searches the schema rows by ColumnName, ignoring case under the invariant culture.
		/// Returns null when no row matches.
		/// </summary>
		private DataRow GetColumn(string a_FieldName)
		{
			for (int i = 0; i < m_Schema.Rows.Count; i++)
			{
				DataRow row = m_Schema.Rows[i];
				if (String.Compare((string)row["ColumnName"], a_FieldName, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
					return row;
			}
			return null;
		}

		public void CheckCreateFilterTable(out string errorMessage)
		{
			errorMessage = "";
			try
			{
				// Because of WHERE 1=0 no rows come back, so the query only checks that the table
				// exists. Any OleDbException is treated as the table being missing.
				new OleDbCommand("select * from [$$ZenneVanFilters] WHERE 1=0 ", m_Connection).
						ExecuteReader().Close();
			}
			catch (OleDbException)
			{
				// An exception thrown by this CREATE is not caught by the next catch clause and
				// reaches the caller.
				new OleDbCommand("create table [$$ZenneVanFilters] " +
							     "(Filter varchar(255), DataSource varchar(255), FieldName varchar(255))", m_Connection).
							ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				errorMessage = ex.Message;
			}
		}


		public void CheckCreateGraphListTable(out string errorMessage)
		{
			errorMessage = "";
			try
			{
				new OleDbCommand("select * from [$$GraphList] WHERE 1=0 ", m_Connection).
						ExecuteReader().Close();
			}
			catch (OleDbException)
			{
				// Unlike the filter table, this table is not created here; the user is only told
				// to rebuild it elsewhere.
				MessageBox.Show("Tabella '$$GraphList' assente, ricreare la struttura tramite MDBManager!");
			}
			catch (Exception ex)
			{
				errorMessage = ex.Message;
			}
		}


		public void CheckCreateStyleTable(string tblName, out string errorMessage)
		{
			errorMessage = "";
			try
			{
				// tblName is inserted exactly as given, with no brackets added, so the caller
				// supplies any quoting it needs.
				new OleDbCommand("select * from " + tblName + " WHERE 1=0 ", m_Connection).
						ExecuteNonQuery();
			}
			catch (OleDbException)
			{
				string field = "";
				// The Blocco column type depends on the provider name in the connection string:
				// Jet or ACE gives MEMO, SQL Server CE gives NVARCHAR(4000), and anything else
				// gives VARCHAR(MAX). String.Contains compares case-sensitively.
				if (m_Connection.ConnectionString.Contains("Microsoft.Jet.OLEDB") ||
					m_Connection.ConnectionString.Contains("Microsoft.ACE.OLEDB"))
					field = "MEMO";
				else if (m_Connection.ConnectionString.Contains("Microsoft.SQLSERVER.CE.OLEDB"))
					field = "NVARCHAR(4000)";
				else
					field = "VARCHAR(MAX)";
				new OleDbCommand("create table " + tblName + " " +
								 "(Blocco " + field + ")", m_Connection).
							ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				errorMessage = ex.Message;
			}
		}

		public void SaveStyleTable(string tblName, string value, out string errorMessage)
		{
			errorMessage = "";
			try
			{
				string blocco;
				OleDbCommand cmd = new OleDbCommand();

				// si cancellano dati prima di salvare i nuovi
				cmd.Connection = m_Connection;
				cmd.CommandText = "DELETE FROM [" + tblName + "]";
				// All existing rows are deleted even when no new block is inserted later, so the
				// table can end up empty.
				cmd.ExecuteNonQuery();

				int inizio = value.IndexOf("<property name=\"ActiveFilterString\"");

				if (inizio != -1)
				{
					int fine = value.IndexOf("<property name=\"GroupSummarySortInfoState\"");
					// Stores the text from the ActiveFilterString property up to one character
					// before GroupSummarySortInfoState. For example, markers at 100 and 250 give
					// Substring(100, 149), which covers characters 100 to 248.
					blocco = value.Substring(inizio, fine - inizio - 1);

					OleDbCommand cmdINSERT = new OleDbCommand();
					cmdINSERT.Connection = m_Connection;
					cmdINSERT.CommandText = "INSERT INTO " + tblName + " (Blocco) VALUES (?)";
					OleDbParameter prmINSERT = cmdINSERT.CreateParameter();
					prmINSERT.Value = blocco;
					cmdINSERT.Parameters.Add(prmINSERT);
					cmdINSERT.ExecuteNonQuery();
				}
			}

			catch (Exception ex)
			{
				errorMessage = ex.Message;
			}
		}

		public string LoadStyleTable(string tblName, string value, out string errorMessage)
		{

			errorMessage = "";
			string nuovaStringa = value;

			try
			{
				OleDbCommand cmd = new OleDbCommand();
				cmd.Connection = m_Connection;
				cmd.CommandText = "SELECT Blocco FROM " + tblName;
				// ExecuteScalar returns the first column of the first row; with no row or a NULL
				// value the spliced block is empty.
				Object resDB = cmd.ExecuteScalar();
				string source = "";
				if (resDB != null && resDB != System.DBNull.Value)
					source = resDB.ToString();

				// Any text before the first '<' is left out of the rebuilt string.
				int inizioPropr = value.IndexOf("<");
				int inizio = value.IndexOf("<property name=\"ActiveFilterString\"");

				if (inizio == -1)
				{
					// When the layout has no ActiveFilterString, the stored block is inserted just
					// before GroupSummarySortInfoState.
					inizio = value.IndexOf("<property name=\"GroupSummarySortInfoState\"");
					nuovaStringa = value.Substring(inizioPropr, inizio - inizioPropr);
					nuovaStringa += source;
					nuovaStringa += value.Substring(inizio);
				}
				else
				{
					// Otherwise the stored block replaces everything from ActiveFilterString up to
					// GroupSummarySortInfoState.
					int fine = value.IndexOf("<property name=\"GroupSummarySortInfoState\"");
					nuovaStringa = value.Substring(inizioPropr, inizio - inizioPropr);
					nuovaStringa += source;
					nuovaStringa += value.Substring(fine);
				}
			}
			catch (Exception ex)
			{
				// On error, whatever nuovaStringa holds at that moment is returned, starting with
				// the unchanged input.
				errorMessage = ex.Message;
			}

			return nuovaStringa;
		}

		public string GetFieldFilter(string a_Column, out string errorMessage)
		{
			errorMessage = "";
			try
			{
				OleDbCommand cmd = new OleDbCommand(
					"select Filter from [$$ZenneVanFilters] " +
					"WHERE (DataSource = ? " +
					"and FieldName = ?) ",
						m_Connection);
				// OLE DB binds parameters by position to the ? marks, so the order in which they
				// are added matters and their names do not.
				cmd.Parameters.AddWithValue("@dataSource", m_ExpressionSql);
				cmd.Parameters.AddWithValue("@fieldName", a_Column);
				using (OleDbDataReader dataReader = cmd.ExecuteReader())
				{
					if (dataReader.Read())
					{
						// Only the first matching row is read; the method returns "" when there is
						// no match or an error occurs.
						return dataReader.GetString(0);
					}
				}
			}
			catch (OleDbException ex)
			{
				errorMessage = ex.Message;
			}
			catch (Exception ex)
			{
				errorMessage = ex.Message;
			}
			return "";
		}

		public void UpdateFilter(string a_Column, string a_Filter, bool a_bAdd, out string errorMessage)
		{
			/*
			 * ci sono tre casi
			 * in inserimento, il filtro non data vuoto per cui si deve inserire un record nella tabella filtri
			 * in aggiornamento, come l'inserimento il filtro non data vuoto per cui si deve aggiornare un record nella tabella filtri
			 * in cancellazione, il filtro è vuoto per cui si deve cancellare un record nella tabella filtri
			 */

			errorMessage = "";
			try
			{
				string sql;
				if (a_Filter.Length > 0)
				{
					if (a_bAdd)
					{
						sql =
							"insert into [$$ZenneVanFilters] " +
							"([Filter], [DataSource], [FieldName]) " +
							"values (?, ?, ?) ";
					}
					else
					{
						sql =
							"update [$$ZenneVanFilters] " +
							"set [Filter] = ? " +
							"WHERE (DataSource = ? and FieldName = ?) ";
					}
				}
				else
				{
					sql =
						"delete * from [$$ZenneVanFilters] " +
						"WHERE (DataSource = ? and FieldName = ?) ";
				}

				OleDbCommand cmd = new OleDbCommand(sql, m_Connection);
				// The filter parameter is added only for insert and update, where it fills the
				// first ? mark. Delete has just the two key placeholders.
				if (a_Filter.Length > 0)
				{
					OleDbParameter prm = cmd.CreateParameter();
					prm.ParameterName = "@filter";
					prm.Value = a_Filter;
					cmd.Parameters.Add(prm);
				}
				cmd.Parameters.AddWithValue("@dataSource", m_ExpressionSql);
				cmd.Parameters.AddWithValue("@fieldName", a_Column);
				cmd.ExecuteNonQuery();

			}
			catch (OleDbException ex)
			{
				errorMessage = ex.Message;
			}
			catch (Exception ex)
			{
				errorMessage = ex.Message;
			}
		}


		public void UpdateGraph(string a_description, string a_xml, bool a_bAdd, out string errorMessage)
		{


			errorMessage = "";
			try
			{
				string sql;
				object[] values;
				// An empty XML string deletes the saved chart identified by table name and
				// description; otherwise a_bAdd chooses between insert and update.
				if (a_xml.Length > 0)
				{
					if (a_bAdd)
					{
						sql =
							"insert into [$$GraphList] " +
							"([TableName], [ShortDescription], [XML]) " +
							"values (?, ?, ?) ";
						values = new object[] { m_TableName, a_description, a_xml };
					}
					else
					{
						sql =
							"update [$$GraphList] " +
							"set [XML] = ? " +
							"WHERE (TableName = ? and ShortDescription = ?) ";
						// XML comes first here because the SET placeholder comes before the two
						// WHERE placeholders.
						values = new object[] { a_xml, m_TableName, a_description };
					}
				}
				else
				{
					sql =
						"delete from [$$GraphList] " +
						"WHERE (TableName = ? and ShortDescription = ?) ";
					values = new object[] { m_TableName, a_description };
				}

				OleDbCommand cmd = new OleDbCommand(sql, m_Connection);
				foreach (object v in values)
				{
					OleDbParameter prm = cmd.CreateParameter();
					prm.Value = v;
					cmd.Parameters.Add(prm);
				}
				cmd.ExecuteNonQuery();

			}
			catch (OleDbException ex)
			{
				errorMessage = ex.Message;
			}
			catch (Exception ex)
			{
				errorMessage = ex.Message;
			}
		}

		public void RenameGraph(string newName, string oldName, out string errorMessage)
		{


			errorMessage = "";
			try
			{
				string sql =
							"update [$$GraphList] " +
							"set ShortDescription = ? " +
							"where ShortDescription = ? and TableName = ?";

				OleDbCommand cmd = new OleDbCommand(sql, m_Connection);
				// The values are added in the order newName, oldName, tableName, which matches the
				// SET placeholder and then the WHERE placeholders.
				cmd.Parameters.AddWithValue("@newName", newName);
				cmd.Parameters.AddWithValue("@oldName", oldName);
				cmd.Parameters.AddWithValue("@tableName", m_TableName);
				cmd.ExecuteNonQuery();

			}
			catch (OleDbException ex)
			{
				errorMessage = ex.Message;
			}
			catch (Exception ex)
			{
				errorMessage = ex.Message;
			}
		}

		public List<string> LoadGraphDescriptionList(out string errorMessage)
		{
			errorMessage = "";
			List<string> listaGrafici = new List<string>();

			try
			{
				OleDbCommand cmd = new OleDbCommand(
					"SELECT ShortDescription FROM [$$GraphList] WHERE TableName = ?",
						m_Connection);
				cmd.Parameters.AddWithValue("@tableName", m_TableName);
				OleDbDataReader reader = cmd.ExecuteReader();

				while (reader.Read())
				{
					// Descriptions are trimmed. If an error occurs partway through, the rows read
					// so far are still returned.
					listaGrafici.Add(reader.GetString(0).Trim());
				}

				reader.Close(); // Close the reader
			}
			catch (OleDbException ex)
			{
				errorMessage = ex.Message;
			}
			catch (Exception ex)
			{
				errorMessage = ex.Message;
			}
			return listaGrafici;
		}

		public void getGraphXml(string a_description,out string xml, out string errorMessage)
		{
			errorMessage = "";		
			xml = "";

			try
			{
				OleDbCommand cmd = new OleDbCommand(
					"SELECT XML FROM [$$GraphList] WHERE TableName = ? AND ShortDescription = ?",
						m_Connection);
				cmd.Parameters.AddWithValue("@tableName", m_TableName);
				cmd.Parameters.AddWithValue("@description", a_description);

				Object resDB = cmd.ExecuteScalar();
				xml = "";
				if (resDB != null && resDB != System.DBNull.Value)
				{
					xml = resDB.ToString();
				}
				// The XML is trimmed, and it stays empty when no row matches or the stored value
				// is NULL.
				xml = xml.Trim();
			}
			catch (OleDbException ex)
			{
				errorMessage = ex.Message;
			}
			catch (Exception ex)
			{
				errorMessage = ex.Message;
			}
		}

		private void CreateColumnsBandedGridView(BandedGridView view)
		{
			// Every call adds one band captioned with m_BandCaption, which holds one read-only
			// column per schema row in schema order.
			GridBand band = view.Bands.Add();
			band.Caption = m_BandCaption;
			for (int i = 0; i < m_Schema.Rows.Count; i++)
			{
				string strCol = (string)m_Schema.Rows[i]["ColumnName"];
				// Only a column named exactly Rotation gets a different caption; its field name is
				// unchanged.
				string strDes = (strCol == "Rotation") ? "Rotation [u.c.]" : strCol;
				BandedGridColumn newColumn = new BandedGridColumn();
				newColumn.FieldName = strCol;
				newColumn.OwnerBand = band;
				newColumn.Caption = strDes;
				newColumn.Visible = true;
				newColumn.OptionsColumn.ReadOnly = true;
			}
			// Create Summary for group column
			if(view.Columns.Count > 0)
			{
				GridGroupSummaryItem Item = new GridGroupSummaryItem();
				Item.FieldName = view.Columns[0].FieldName;
				Item.SummaryType = DevExpress.Data.SummaryItemType.Count;
				view.GroupSummary.Add(Item);
			}
		}

		private void CreateColumnsCardView(CardView view)
		{
			for (int i = 0; i < m_Schema.Rows.Count; i++)
			{
				string strCol = (string)m_Schema.Rows[i]["ColumnName"];
				string strDes = (strCol == "Rotation") ? "Rotation [u.c.]" : strCol;
				// The card view gets BandedGridColumn objects added directly to its Columns, with
				// no band.
				BandedGridColumn newColumn = new BandedGridColumn();
				newColumn.FieldName = strCol;
				newColumn.Caption = strDes;
				newColumn.Visible = true;
				newColumn.OptionsColumn.ReadOnly = true;
				view.Columns.Add(newColumn);
			}
		}

		private void OnGridMenuItemClick(object sender, GridMenuItemClickEventArgs e)
		{
		}


		public bool LocateRowByMultipleValues(ColumnView view, object[] values)
		{
			// Rows cannot be located by key values here, so this always returns false.
			return false;
		}

		public bool GetCurrentRowKeyValues(ColumnView view, ref object[] values)
		{
			return false;
		}

		private GridColumn GetGridColumnByFieldName(ColumnView view, string fieldName)
		{
			for (int i = 0; i < view.Columns.Count; i++)
			{
				GridColumn column = view.Columns[i];
				if (String.Compare(fieldName, column.FieldName, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
					return column;
			}
			return null;
		}

		public bool GetCurrentRowFieldValue(ColumnView view, string fieldName, ref object value)
		{
			// Returns false and leaves value unchanged when there is no focused row or no column
			// matches the field name.
			if (view.FocusedRowHandle == GridControl.InvalidRowHandle)
				return false;
			GridColumn column = GetGridColumnByFieldName(view, fieldName);
			if (column == null)
				return false;
			value = view.GetRowCellValue(view.FocusedRowHandle, column);
			return true;
		}

		/// <summary>
		/// rowIndex is a position in the array of selected rows, not a row handle. For example,
		/// with selected handles {4, 7}, rowIndex 1 reads the row with handle 7.
		/// </summary>
		public object GetSelectedRowValue(BaseView view, int rowIndex, string fieldName)
		{
			if (view is ColumnView)
			{
				ColumnView columnView = (ColumnView)view;
				int[] rows = columnView.GetSelectedRows();
				if (rows == null)
					return null;
				if (rowIndex < 0 || rowIndex >= rows.Length)
					return null;
				int gridRowIndex = rows[rowIndex];
				DataRowView rowView = (DataRowView)columnView.GetRow(gridRowIndex);
				object obj;
				try
				{
					obj = rowView[fieldName];
				}
				catch (ArgumentException)
				{
					obj = null;
				}
				return obj;
			}
			return null;
		}

		public bool IsColumnLongText(string a_FieldName)
		{
			DataRow column = GetColumn(a_FieldName);
			return (bool)column["IsLong"];
		}


		#region WrapZalvatra

		public string GetSummaryFormat(DevExpress.Data.SummaryItemType summaryItemType, string fieldName, string summaryFormat)
		{
			return summaryFormat;
		}

		public void View_ShownEditor(object sender, System.EventArgs e)
		{
		}

		public void View_HiddenEditor(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// The new texts take effect on the next group-row draw; the band caption is used only when
		/// SetupView next builds the columns.
		/// </summary>
		public void OnLanguageChanged(object sender, System.EventArgs args)
		{
			m_nullTextEdit = Manager.Localizer["nullText"];
			m_groupingDateFormat = Manager.Localizer["groupingDateFormat"];
			m_BandCaption = Manager.Localizer["bandCaption"];
		}

		public string ParseTooltipFields(DataRow row)
		{
			return string.Empty;
		}
		#endregion
	}
}
