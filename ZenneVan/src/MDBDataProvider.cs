/*
 * Loads one class of the MDB metadata library into an ADO.NET DataSet over an OleDb connection,
 * and wires that data into DevExpress banded grid and card views. LoadStructure must run first: it
 * opens the shared connection, resolves the class, builds the adapter's select, insert, update and
 * delete commands from column metadata, and creates empty tables. LoadData then fills the class
 * table, the multi-select side table (whose joined values are written into TAGBOX cells), the
 * per-column lookup tables and, when needed, the document catalog. SetupView builds columns and
 * editors from the same metadata and hooks grid events, so each edited row is saved at once
 * through UpdateData. While UpdateData runs, the class table's row events record change history,
 * and further methods keep filters, graphs and layout filter blocks in auxiliary tables on the
 * same connection.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Views.Card;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Calendar;

using DevExpress.XtraCharts.Wizard;
using DevExpress.Utils;
using DevExpress.Data;

using Interop.MDBDatabaseLib;
using ZenneVan;

namespace ZenneVan
{
    /// <summary>
    /// Holds one open connection, one metadata class and three DataSets for the lifetime of the
    /// instance; LoadStructure swaps the class and rebuilds the tables in place, so views bound to
    /// the old tables must be set up again.
    /// </summary>
    class MDBDataProvider : IDataProvider
    {
        /// <summary>
        /// Set to true only at the end of a successful LoadStructure; Clear resets it, so a failed
        /// load leaves it false.
        /// </summary>
        bool connected;
        /// <summary>
        /// Raw SQL text appended after WHERE in the select command; empty means no filter.
        /// SetFilterSql only stores it, and it takes effect at the next LoadData because LoadData
        /// rebuilds the select command.
        /// </summary>
        string m_FilterSql;
        OleDbConnection connection;
        /// <summary>
        /// Replaced in LoadStructure by an adapter with all four commands; LoadData swaps only its
        /// select command, so insert, update and delete keep the column list from the last
        /// LoadStructure.
        /// </summary>
        OleDbDataAdapter classDataAdapter;
        DataSet classDataSet;
        /// <summary>
        /// Holds one table per lookup or document column, each named after its column, so
        /// FillLookupTable, the editors and ParseTooltipFields can find it by column name.
        /// </summary>
        DataSet lookupDataSet;
        /// <summary>
        /// Holds a single table with the same name as the class table, keyed on (NomeCampo,
        /// FromKey), with the joined ToKeys of each TAGBOX field per record.
        /// </summary>
        DataSet multiSelectDataSet;
        IMDBApplication mdbApp;
        IMDBClass mdbClass;
        string m_TableName;
        /// <summary>
        /// Comma-separated names of hidden key and hidden TAGBOX columns, rebuilt each time the
        /// select command is created.
        /// </summary>
        string m_HiddenColumns = "";
        Manager m_Manager;
        /// <summary>
        /// True only for the duration of the adapter update in UpdateData; the class table's row
        /// events write history only while it is set.
        /// </summary>
        bool m_InUpdateOperation;
        /// <summary>
        /// Built over the same connection object, so it can only write while LoadStructure has that
        /// connection open.
        /// </summary>
        HistoryOfValues m_HistoryOfValues;

        /// <summary>
        /// Access form of the document catalog query: it joins documents to their aliases in the
        /// WHERE clause and concatenates alias path, original path and original name into one full
        /// path per document.
        /// </summary>
        const string m_DocCatLookupSqlMsAccess =
" SELECT " +
" [$$DOCCAT_DOCUMENTS].[DOC_KEY] AS [KEY], " +
" [$$DOCCAT_DOCUMENTS].[ID] AS [DOCUMENT_ID], " +
" ([$$DOCCAT_DOCUMENT_ALIASES].[PATH] " +
" + [$$DOCCAT_DOCUMENTS].[ORIGINAL_PATH] " +
" + [$$DOCCAT_DOCUMENTS].[ORIGINAL_NAME]) AS [DOCUMENT_FULL_PATH] " +
" FROM [$$DOCCAT_DOCUMENTS], [$$DOCCAT_DOCUMENT_ALIASES] " +
" WHERE " +
" \t[$$DOCCAT_DOCUMENTS].[ALIAS_ID] = [$$DOCCAT_DOCUMENT_ALIASES].[ID] ";

        /// <summary>
        /// SQL Server form of the same query; each of the three path parts is converted to
        /// NVARCHAR(256) before the parts are joined with +.
        /// </summary>
        const string m_DocCatLookupSqlMsSqlServer =
" SELECT " +
" [$$DOCCAT_DOCUMENTS].[DOC_KEY] AS [KEY], " +
" [$$DOCCAT_DOCUMENTS].[ID] AS [DOCUMENT_ID], " +
" (" +
" CONVERT(NVARCHAR(256), [$$DOCCAT_DOCUMENT_ALIASES].[PATH]) " +
" + CONVERT(NVARCHAR(256), [$$DOCCAT_DOCUMENTS].[ORIGINAL_PATH]) " +
" + CONVERT(NVARCHAR(256), [$$DOCCAT_DOCUMENTS].[ORIGINAL_NAME])" +
") AS [DOCUMENT_FULL_PATH] " +
" FROM [$$DOCCAT_DOCUMENTS], [$$DOCCAT_DOCUMENT_ALIASES] " +
" WHERE " +
" \t[$$DOCCAT_DOCUMENTS].[ALIAS_ID] = [$$DOCCAT_DOCUMENT_ALIASES].[ID] " +
" ";

        /// <summary>
        /// Names of the aliased result columns: KEY is matched against GetDocCatKey in
        /// View_ShownEditor, DOCUMENT_ID is the stored cell value and DOCUMENT_FULL_PATH is the
        /// text shown in the editor.
        /// </summary>
        const string m_DocCatKeyColumn = "KEY";
        const string m_DocCatIdColumn = "DOCUMENT_ID";
        const string m_DocCatPathColumn = "DOCUMENT_FULL_PATH";

        /// <summary>
        /// Created once and bound as the data source of every document editor, so it is cleared and
        /// refilled in place rather than replaced; it is filled only when the class has a document
        /// column.
        /// </summary>
        private DataTable m_DocCatDataTable;
        /// <summary>
        /// Filtered view that exists only while a document editor is open; View_HiddenEditor
        /// disposes it and sets it back to null.
        /// </summary>
        private DataView m_DocCatDatasetClone;

        /// <summary>
        /// Null texts and date formats start with these values and are replaced by
        /// OnLanguageChanged from the localizer.
        /// </summary>
        string nullTextEdit = "";
        string nullTextLookupEdit = "";
        string groupingDateFormat = "G";
        string summaryDateFormat = "d";
        string summaryTimeFormat = "T";
        string summaryDateTimeFormat = "G";

        /// <summary>
        /// Width in pixels given to every memo column when its grid column is built.
        /// </summary>
        int m_MemoColumnWidth = 200;

        /// <summary>
        /// Creates the connection, DataSets and metadata application once; later loads reuse these
        /// objects instead of creating new ones, so data bindings made by views keep pointing at
        /// the same DataSets.
        /// </summary>
        public MDBDataProvider(Manager a_Manager)
        {
            m_Manager = a_Manager;

            connection = new OleDbConnection();
            classDataAdapter = new OleDbDataAdapter();
            classDataSet = new DataSet();
            lookupDataSet = new DataSet();
            multiSelectDataSet = new DataSet();
            m_FilterSql = "";

            mdbApp = new MDBApplicationClass();
            
            // The history writer receives the connection before it is opened, so it depends on
            // LoadStructure having opened it before any update runs.
            m_HistoryOfValues = new HistoryOfValues(connection);

            m_DocCatDataTable = new DataTable();
        }

        /// <summary>
        /// Returns the provider to the unloaded state: the connection is closed only when it is
        /// open, the metadata class is dropped, and rows are removed while table schemas stay in
        /// place.
        /// </summary>
        public void Clear()
        {
            connected = false;
            if (connection.State == ConnectionState.Open)
            {
                connection.Close();
            }
            mdbClass = null;
            // Detaches the metadata application from the database so that a later LoadStructure
            // starts from a fresh connection string.
            mdbApp.Connection = null;
            ClearData();
        }

        /// <summary>
        /// Removes rows from every DataSet and the document catalog, but keeps tables, columns and
        /// the multi-select primary key, so a later fill reuses the same schema.
        /// </summary>
        public void ClearData()
        {
            classDataSet.Clear();
            lookupDataSet.Clear();
            multiSelectDataSet.Clear();
            m_DocCatDataTable.Clear();
        }

        /// <summary>
        /// Opens the connection, resolves the class and prepares the adapter and empty tables. Any
        /// exception is turned into false with its message; because Clear ran first, a failure
        /// leaves connected false and no class loaded.
        /// </summary>
        public bool LoadStructure(string connectionString, string classIdOrExpression, out string errorMessage)
        {
            Clear();

            errorMessage = "";
            try
            {
                connection.ConnectionString = connectionString;
                connection.Open();
                mdbApp.Connection = connectionString;
                // The indexer argument is passed on as given, so it may be either a class id or an
                // expression that the metadata library understands.
                mdbClass = mdbApp.Classes[classIdOrExpression];
                m_TableName = mdbClass.TableName;

                // The command builders read mdbClass, so this call must follow the class lookup
                // above.
                classDataAdapter = CreateDataAdapter();
                // Creates the table schemas that FillTables later fills; calling LoadData before
                // this step would fill tables that do not exist.
                CreateTables();
            }
            catch (OleDbException e)
            {
                errorMessage = e.Message;
                return false;
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                return false;
            }

            connected = true;
            return true;
        }

        /// <summary>
        /// Reloads all rows for the class loaded by LoadStructure. Without a loaded class, building
        /// the select command throws, and the exception is returned as false with its message
        /// instead of reaching the caller.
        /// </summary>
        public bool LoadData(out string errorMessage)
        {
            errorMessage = "";
            try
            {
                ClearData();

                // Rebuilds the select text so the current filter is applied and the hidden column
                // list is recomputed before filling.
                CreateSelectCommand(classDataAdapter);
                FillTables();
            }
            catch (OleDbException e)
            {
                errorMessage = e.Message;
                return false;
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds a SELECT of every column in every visual group, hidden ones included, so the
        /// DataTable always has the full column set. Hidden columns are also listed in
        /// m_HiddenColumns when they are keys or TAGBOX columns; for example a hidden key ID and a
        /// hidden TAGBOX Tags give "ID,Tags".
        /// </summary>
        private void CreateSelectCommand(OleDbDataAdapter dataAdapter)
        {
            dataAdapter.SelectCommand = new OleDbCommand();
            string columns = "";
            m_HiddenColumns = "";

            // Scorro tutte le colonne (anche le nascoste)
            foreach (IMDBColumnVisualGroup visualGroup in mdbClass.Table.MetaProperties.ColumnVisualGroupArray)
            {
                foreach (IMDBColumn mdbCol in visualGroup.get_Columns(0))
                {
                    // A column counts as hidden when either the column itself or its whole visual
                    // group is not visible.
                    if (!mdbCol.MetaProperties.Visible || !visualGroup.Visible)
                    {
                        bool isKeyColumn = false;
                        // The key test compares each key column with Equals; the loop keeps going
                        // after a match, which does not change the result.
                        foreach (IMDBColumn col in mdbClass.KeyColumns)
                        {
                            if (col.Equals(mdbCol))
                            {
                                isKeyColumn = true;
                            }
                        }

                        if (isKeyColumn || mdbCol.MetaProperties.VisualizationType == "TAGBOX")
                        {
                            if (m_HiddenColumns.Length != 0)
                                m_HiddenColumns += ",";
                            m_HiddenColumns += mdbCol.Name;
                        }
                    }

                    if (columns.Length > 0)
                        columns += ",";

                    // MS SQL Server non è in grado di gestire le colonne di tipo GEOGRAPHY in fase di
                    // aggiornameto della struttura (tramite AdoDataAdapter), quindi convertiamo il
                    // tipo GEOGRAPHY di SQL Server come testo
                    if (mdbCol.MetaProperties.DataType == EMDBColumnMetaPropertyDataType.mpdtGeoPosition)
                    {
                        columns += String.Format("[{0}].STAsText() AS [{0}]", mdbCol.Name);
                    }
                    else if (mdbApp.DBType == EDBType.dbtMSSQLEx &&
                        mdbCol.MetaProperties.DataType == EMDBColumnMetaPropertyDataType.mpdtText)
                    {
                        columns += String.Format("RTRIM(ISNULL(CAST([{0}] AS NVARCHAR({1})), '')) AS [{0}]", mdbCol.Name, mdbCol.MetaProperties.Length);
                    }
                    else if (mdbApp.DBType == EDBType.dbtMSSQLEx &&
                        mdbCol.MetaProperties.DataType == EMDBColumnMetaPropertyDataType.mpdtMemo)
                    {
                        // Memo columns get the same treatment with NVARCHAR(MAX), so long text is
                        // not cut to a fixed length.
                        columns += String.Format("RTRIM(ISNULL(CAST([{0}] AS NVARCHAR(MAX)), '')) AS [{0}]", mdbCol.Name);
                    }
                    else
                    {
                        columns += String.Format("[{0}]", mdbCol.Name);
                    }
                }
            }

            string sql = String.Format("SELECT {0} FROM [{1}]", columns, mdbClass.Table.Name);
            
            // The filter is inserted as written, so it must be a valid WHERE condition in the
            // dialect of the connected database.
            if (m_FilterSql.Length > 0)
                sql += String.Format(" WHERE {0}", m_FilterSql);

            dataAdapter.SelectCommand.CommandText = sql;
            dataAdapter.SelectCommand.Connection = connection;
        }

        /// <summary>
        /// Builds DELETE FROM table WHERE key1 = ? AND key2 = ?, with one positional parameter per
        /// key column added in the same order as the placeholders. OleDb binds ? by position, so
        /// the loop order is what ties each value to its key.
        /// </summary>
        private void CreateDeleteCommand(OleDbDataAdapter dataAdapter)
        {
            dataAdapter.DeleteCommand = new OleDbCommand();
            string pkeys = "";

            // Scorro le primary key
            foreach (IMDBColumn col in mdbClass.KeyColumns)
            {
                if (pkeys.Length > 0)
                    pkeys += " AND ";
                pkeys += String.Format("[{0}] = ?", col.Name);

                // Per ogni chiave aggiungo al comando il parametro
                OleDbType type;
                // The physical type code is turned into its digit string and parsed, which gives
                // the OleDbType with the same numeric value.
                type = (OleDbType) Enum.Parse(typeof(OleDbType), col.RealProperties.Type.ToString());

                // The last argument is the source column, so the adapter copies the value of that
                // DataTable column from the row being deleted.
                dataAdapter.DeleteCommand.Parameters.Add(col.Name, type,
                    col.RealProperties.MDBColumnDefinition.Size, col.Name);
            }

            string sql = String.Format("DELETE FROM [{0}] WHERE {1}", mdbClass.Table.Name, pkeys);

            dataAdapter.DeleteCommand.CommandText = sql;
            dataAdapter.DeleteCommand.Connection = connection;
        }

        /// <summary>
        /// Builds INSERT with every column of every visual group, keys included, and one ? per
        /// column. The column list, the placeholder list and the parameter list are appended in the
        /// same loop, which keeps the three in the same order.
        /// </summary>
        private void CreateInsertCommand(OleDbDataAdapter dataAdapter)
        {
            dataAdapter.InsertCommand = new OleDbCommand();
            string columns = "";
            string values = "";

            foreach (IMDBColumnVisualGroup visualGroup in mdbClass.Table.MetaProperties.ColumnVisualGroupArray)
            {
                foreach (IMDBColumn mdbCol in visualGroup.get_Columns(0))
                {
                    // Geographic columns are left out because the select returns them as text,
                    // which the insert cannot write back to the source column.
                    if (mdbCol.MetaProperties.DataType == EMDBColumnMetaPropertyDataType.mpdtGeoPosition)
                        continue;

                    if (columns.Length > 0)
                        columns += ",";
                    columns += String.Format("[{0}]", mdbCol.Name);

                    if (values.Length > 0)
                        values += ",";
                    values += "?";

                    OleDbType type;
                    type = (OleDbType)Enum.Parse(typeof(OleDbType), mdbCol.RealProperties.Type.ToString());

                    dataAdapter.InsertCommand.Parameters.Add(mdbCol.Name, type,
                        mdbCol.RealProperties.MDBColumnDefinition.Size, mdbCol.Name);
                }
            }

            string sql = String.Format("INSERT INTO [{0}] ({1}) VALUES ({2})",
                mdbClass.Table.Name, columns, values);

            dataAdapter.InsertCommand.CommandText = sql;
            dataAdapter.InsertCommand.Connection = connection;
        }

        /// <summary>
        /// Builds UPDATE table SET non-key columns = ? WHERE key columns = ?. Parameters are added
        /// in two passes, SET columns first and key columns second, to match the order of the
        /// placeholders; for key ID and columns Name and Note the text is UPDATE [T] SET [Name] =
        /// ?,[Note] = ? WHERE [ID] = ? with parameters Name, Note, ID.
        /// </summary>
        private void CreateUpdateCommand(OleDbDataAdapter dataAdapter)
        {
            dataAdapter.UpdateCommand = new OleDbCommand();
            string columns = "";
            string values = "";

            IMDBColumns keyColumns = mdbClass.KeyColumns;

            // Scorro tutte le colonne per mettere il NOME_COLONNA = ?
            foreach (IMDBColumnVisualGroup visualGroup in mdbClass.Table.MetaProperties.ColumnVisualGroupArray)
            {
                foreach (IMDBColumn mdbCol in visualGroup.get_Columns(0))
                {
                    if (mdbCol.MetaProperties.DataType == EMDBColumnMetaPropertyDataType.mpdtGeoPosition)
                        continue;

                    // Indexing the key collection by name serves as a membership test; a non-null
                    // entry marks a key column, which belongs only in the WHERE part.
                    if (keyColumns[mdbCol.Name] != null)
                        continue;

                    if (columns.Length > 0)
                        columns += ",";
                    columns += String.Format("[{0}] = ?", mdbCol.Name);

                    OleDbType type;
                    type = (OleDbType) Enum.Parse(typeof(OleDbType), mdbCol.RealProperties.Type.ToString());

                    dataAdapter.UpdateCommand.Parameters.Add(mdbCol.Name, type,
                        mdbCol.RealProperties.MDBColumnDefinition.Size, mdbCol.Name);
                }
            }

            // Scorro tutte le colonne chiave per mettere WHERE NOME_COLONNA = ? AND ...
            foreach (IMDBColumn mdbCol in keyColumns)
            {
                if (values.Length > 0)
                    values += " AND ";
                values += String.Format("[{0}] = ?", mdbCol.Name);

                OleDbType type;
                type = (OleDbType)Enum.Parse(typeof(OleDbType), mdbCol.RealProperties.Type.ToString());

                dataAdapter.UpdateCommand.Parameters.Add(mdbCol.Name, type,
                    mdbCol.RealProperties.MDBColumnDefinition.Size, mdbCol.Name);
            }

            string sql = String.Format("UPDATE [{0}] SET {1} WHERE {2}",
                mdbClass.Table.Name, columns, values);

            dataAdapter.UpdateCommand.CommandText = sql;
            dataAdapter.UpdateCommand.Connection = connection;
        }

        /// <summary>
        /// Collects all four generated commands on one new adapter; every command reads the
        /// metadata of mdbClass, which must already be set.
        /// </summary>
        private OleDbDataAdapter CreateDataAdapter()
        {
            OleDbDataAdapter dataAdapter = new OleDbDataAdapter();

            CreateSelectCommand(dataAdapter);
            CreateDeleteCommand(dataAdapter);
            CreateInsertCommand(dataAdapter);
            CreateUpdateCommand(dataAdapter);

            return dataAdapter;
        }

        /// <summary>
        /// Returns true as soon as any visual-group column has the document data type, and false
        /// when there is none.
        /// </summary>
        private bool HasDocCatColumns()
        {
            foreach (IMDBColumnVisualGroup visualGroup in mdbClass.Table.MetaProperties.ColumnVisualGroupArray)
            {
                foreach (IMDBColumn mdbCol in visualGroup.get_Columns(0))
                {
                    if (mdbCol.MetaProperties.DataType == EMDBColumnMetaPropertyDataType.mpdtDocument)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The order matters: the class table is filled first because the multi-select step
        /// overwrites its TAGBOX cells, and the multi-select table must be filled before that step
        /// can read it. Lookups come next, and the document catalog is loaded only when the class
        /// has a document column.
        /// </summary>
        private void FillTables()
        {
            FillClassTable();

            
            FillMultiSelectTable();
            // Se ci sono righe inserisco in ogni riga della classDataTable i ToKeys relativi
            if (multiSelectDataSet.Tables[mdbClass.Table.Name].Rows.Count != 0)
            {
                InjectMultiSelectValuesIntoClassTable();
            }

            FillLookupTables();

            if (HasDocCatColumns())
            {
                FillDocCatTable();
            }
        }

        /// <summary>
        /// Chooses the catalog query by database type; for any type other than Access 2000 and SQL
        /// Server it returns without loading, so document editors then show no entries.
        /// </summary>
        private void FillDocCatTable()
        {
            string sql = "";
            if (mdbApp.DBType == EDBType.dbtMDB2000)
            {
                sql = m_DocCatLookupSqlMsAccess;
            }
            else
            if (mdbApp.DBType == EDBType.dbtMSSQLEx)
            {
                sql = m_DocCatLookupSqlMsSqlServer;
            }
            else
            {
                return;
            }

            OleDbDataAdapter dataAdapter = new OleDbDataAdapter();
            dataAdapter.SelectCommand = new OleDbCommand(sql);
            dataAdapter.SelectCommand.Connection = connection;
            // Fill appends to the shared catalog table, which LoadData has just emptied through
            // ClearData.
            dataAdapter.Fill(m_DocCatDataTable);
        }

        /// <summary>
        /// Reads the pairs of every TAGBOX column from the $$MultiSelect table in one UNION ALL
        /// query and groups them by field and FromKey, joining the ToKeys with "; ". For example
        /// the rows (Tags,5,A) and (Tags,5,B) become one side-table row Tags / 5 / "A; B".
        /// </summary>
        private void FillMultiSelectTable()
        {
            // Two levels of grouping: field name, then FromKey, then the joined ToKey text.
            Dictionary<string, Dictionary<string, string>> tuples =
                new Dictionary<string, Dictionary<string, string>>();
            
            string sql = string.Empty;
            bool isView = mdbClass.Table.View;
            foreach (IMDBColumn mdbCol in mdbClass.Table.get_Columns(0))
            {
                // This loop walks the table's columns directly rather than the visual groups, and
                // a column without metadata is skipped.
                if (mdbCol.MetaProperties == null || mdbCol.MetaProperties.VisualizationType != "TAGBOX")
                    continue;

                if (sql.Length > 0)
                    sql += "\nUNION ALL\n";

                // For a view, the pairs are stored under the view's source table as given by the
                // column metadata, not under the view's own name.
                string tableName = (isView) ? mdbCol.MetaProperties.ViewSourceTable : mdbClass.Table.Name;
                sql += "SELECT MS.NomeCampo, MS.FromKey, MS.ToKey FROM [$$MultiSelect] MS " +
                       $"WHERE NomeTabella = '{tableName}' AND NomeCampo = '{mdbCol.Name}' ";
            }
            // ORDER BY applies to the whole union. With no TAGBOX column the text is only this
            // clause; executing it throws, the catch below writes the exception to the console,
            // and no rows are added.
            sql += "ORDER BY FromKey, ToKey";

            OleDbCommand command = new OleDbCommand(sql, connection);
            try
            {
                OleDbDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    string nomeCampo = reader["NomeCampo"].ToString();
                    string fromKey = reader["FromKey"].ToString();
                    string toKey = reader["ToKey"].ToString();

                    if (!tuples.ContainsKey(nomeCampo))
                    {
                        tuples.Add(nomeCampo, new Dictionary<string, string>());
                    }

                    // Because rows arrive sorted by FromKey and ToKey, the first ToKey opens the
                    // entry and later ones are appended in database sort order.
                    if (!tuples[nomeCampo].ContainsKey(fromKey))
                    {
                        tuples[nomeCampo].Add(fromKey, toKey);
                    }
                    else
                    {
                        tuples[nomeCampo][fromKey] += "; " + toKey;
                    }
                }

                reader.Close();
            }
            catch (Exception e)
            {
                // Read errors are only written to the console; the method goes on and stores
                // whatever was grouped before the error.
                System.Console.WriteLine(e);
            }

            foreach (KeyValuePair<string, Dictionary<string, string>> entry in tuples)
            {
                string nomeCampo = entry.Key;
                foreach(KeyValuePair<string,string> duple in entry.Value)
                {
                    string fromKey = duple.Key;
                    string toKeys = duple.Value;
                    // The dictionary holds each (field, FromKey) pair once, so adding these rows
                    // cannot break the side table's primary key.
                    DataRow row = multiSelectDataSet.Tables[mdbClass.Table.Name].NewRow();
                    row["NomeCampo"] = nomeCampo;
                    row["FromKey"] = fromKey;
                    row["ToKeys"] = toKeys;
                    multiSelectDataSet.Tables[mdbClass.Table.Name].Rows.Add(row);
                }
            }


        }

        /// <summary>
        /// Writes the joined ToKeys of each record into its TAGBOX cells. For a table, the record's
        /// FromKey is its key values joined with commas (keys 7 and X give "7,X"); for a view, it
        /// is read per field from the column named by ViewSourceKey. Each filled row is then
        /// accepted, so the adapter does not see the injected text as an edit to send.
        /// </summary>
        void InjectMultiSelectValuesIntoClassTable()
        {
            DataTable multiSelectTable = multiSelectDataSet.Tables[mdbClass.Table.Name];
            foreach (DataTable classTable in this.classDataSet.Tables)
            {
                // The TAGBOX field list depends only on the metadata, so it comes out the same for
                // each table and row.
                List<string> multiSelectFields = new List<string>();
                foreach (IMDBColumn mdbCol in mdbClass.Table.get_Columns(0))
                {
                    if (mdbCol.MetaProperties == null
                        || mdbCol.MetaProperties.VisualizationType != "TAGBOX")
                    {
                        continue;
                    }

                    multiSelectFields.Add(mdbCol.Name);
                }

                foreach (DataRow classTableRow in classTable.Rows)
                {
                    string classFromKey = "";
                    bool isView = mdbClass.Table.View;
                    if (!isView)
                    {
                        foreach (IMDBColumn col in mdbClass.Table.KeyColumns)
                        {
                            if (classFromKey.Length != 0)
                                classFromKey += ",";
                            // When a key column is not present in the loaded table, the method
                            // returns at once and every remaining row keeps its loaded TAGBOX
                            // values.
                            if (!classTable.Columns.Contains(col.Name)) 
                            {
                                // Si suppone che se ci si trova qui è perchè non bisogna caricare i TAGBOX
                                return;
                            }
                            classFromKey += classTableRow[col.Name].ToString();
                        }
                    }

                    foreach (string multiSelectField in multiSelectFields)
                    {
                        if (isView)
                        {
                            // For views, each TAGBOX field may take its FromKey from a different
                            // source key column, so it is read again for each field.
                            IMDBColumn viewSourceCol = mdbClass.Table.get_Columns(0)[multiSelectField];
                            classFromKey = classTableRow[viewSourceCol.MetaProperties.ViewSourceKey].ToString();
                        }
                        // Come WHERE: la colonna del multiselect (nomecampo) e la fromkey, che è il valore della
                        // chiave (o chiavi separate da virgole in caso di chiave composta) nella riga della classtable
                        // Il risultato dovrebbe essere una riga nella tabella del multiselect relativo alla classtable e alla
                        // colonna del multiselect corrente nel ciclo
                        // Dalla tabella del multiselect prelevo ToKeys e la inserisco nel datarow della classtable
                        // sovrascrivendo la colonna del multiselect --> questa colonna aveva per ora solo la prima option selezionata
                        // ora contiene la stringa delle option separate da ';'
                        string searchFilter = $"FromKey = '{classFromKey.Replace("'", "''")}' AND NomeCampo = '{multiSelectField}'";
                        DataRow[] multiSelectResult;
                        multiSelectResult = multiSelectTable.Select(searchFilter);
                        if (multiSelectResult != null && multiSelectResult.Length > 0)
                        {
                            // The side table's primary key on (NomeCampo, FromKey) allows at most
                            // one match, so the first result is the only one.
                            DataRow fetchedMultiSelectRow = multiSelectResult[0];
                            classTableRow[multiSelectField] = fetchedMultiSelectRow["ToKeys"];
                            // I valori iniettati sono lo stato caricato della riga: non è modificata
                            classTableRow.AcceptChanges();
                        }

                    }
                }
            }


        }

        /// <summary>
        /// Fill adds the schema from the select on the first fill, so the class table gets its
        /// columns here rather than in CreateTables.
        /// </summary>
        private void FillClassTable()
        {
            classDataAdapter.Fill(classDataSet.Tables[mdbClass.Table.Name]);
        }

        /// <summary>
        /// A column gets a lookup table when it has a lookup data source or is a document column; a
        /// document column without a data source gets an empty table, because FillLookupTable skips
        /// columns with no data source.
        /// </summary>
        private bool IsLookupColumn(IMDBColumn mdbCol)
        {
            bool ret = false;

            if (mdbCol.MetaProperties != null)
            {
                if (mdbCol.MetaProperties.GetLookupDataSource() != null ||
                    mdbCol.MetaProperties.DataType == EMDBColumnMetaPropertyDataType.mpdtDocument)
                {
                    ret = true;
                }
            }

            return ret;
        }

        /// <summary>
        /// Drops and recreates the class, multi-select and lookup tables for the newly loaded
        /// class; the class table is left without columns until its first fill.
        /// </summary>
        private void CreateTables()
        {
            classDataSet.Tables.Clear();
            multiSelectDataSet.Tables.Clear();
            lookupDataSet.Tables.Clear();

            // Creo la tabella con le colonne
            DataTable classTable = new DataTable(mdbClass.Table.Name);
            // Both row events are attached to the class table once per LoadStructure; they do
            // nothing unless UpdateData is running.
            classTable.RowChanging += new DataRowChangeEventHandler(classDataTable_RowChanging);
            classTable.RowChanged += new DataRowChangeEventHandler(classDataTable_RowChanged);
            classDataSet.Tables.Add(classTable);

            // Creo la tabella di appoggio per i campi multiselect, per ora contiene solo la struttura
            DataTable multiSelectTable = new DataTable(mdbClass.Table.Name);
            DataColumn column0 = new DataColumn("NomeCampo");
            DataColumn column1 = new DataColumn("FromKey");
            DataColumn column2 = new DataColumn("ToKeys");

            // The two-column key is what makes the Select in InjectMultiSelectValuesIntoClassTable
            // match at most one row.
            DataColumn[] primaryKeyColumns = new DataColumn[2] { column0, column1 };

            multiSelectTable.Columns.Add(column0);
            multiSelectTable.Columns.Add(column1);
            multiSelectTable.Columns.Add(column2);
            multiSelectTable.PrimaryKey = primaryKeyColumns;

            multiSelectDataSet.Tables.Add(multiSelectTable);

            // Scorro tutte le colonne con lookup datasource
            foreach (IMDBColumnVisualGroup visualGroup in mdbClass.Table.MetaProperties.ColumnVisualGroupArray)
            {
                foreach (IMDBColumn mdbCol in visualGroup.get_Columns(0))
                {
                    if (IsLookupColumn(mdbCol))
                    {
                        DataTable dt = new DataTable(mdbCol.Name);
                        lookupDataSet.Tables.Add(dt);
                    }
                }
            }
        }

        /// <summary>
        /// Calls FillLookupTable for every visual-group column; columns without a lookup data
        /// source return there at once.
        /// </summary>
        private void FillLookupTables()
        {
            // Scorro tutte le colonne con lookup datasource
            foreach (IMDBColumnVisualGroup visualGroup in mdbClass.Table.MetaProperties.ColumnVisualGroupArray)
            {
                foreach (IMDBColumn mdbCol in visualGroup.get_Columns(0))
                {
                    FillLookupTable(mdbCol);
                }
            }
        }

        /// <summary>
        /// Loads one lookup table by wrapping the configured lookup query as derived table a and
        /// selecting its CODICE and DESCRIZIONE columns, plus DISABLED_FIELDS when disabled fields
        /// are configured. When the column is not required, a row with all NULLs is added so the
        /// user can choose no value.
        /// </summary>
        private void FillLookupTable(IMDBColumn mdbCol)
        {
            IMDBLookupDataSource lkds = mdbCol.MetaProperties.GetLookupDataSource();
            // Returns without touching the table when the column has no lookup data source;
            // RefreshLookupTable therefore leaves such columns unchanged.
            if (lkds == null)
                return;

            string sql = "";

            // Aggiungo la colonna CODICE
            if (mdbApp.DBType == EDBType.dbtMSSQLEx)
            {
                // On SQL Server, text and memo lookups cast both columns to trimmed NVARCHAR(MAX);
                // for other data types only the description is cast and the code keeps its own
                // type so it can match the cell values.
                if (mdbCol.MetaProperties.DataType == EMDBColumnMetaPropertyDataType.mpdtText ||
                    mdbCol.MetaProperties.DataType == EMDBColumnMetaPropertyDataType.mpdtMemo)
                {
                    sql = "SELECT RTRIM(CAST(a.CODICE AS NVARCHAR(MAX))) AS CODICE, RTRIM(CAST(a.DESCRIZIONE AS NVARCHAR(MAX))) AS DESCRIZIONE";
                }
                else
                {
                    sql = "SELECT a.CODICE, RTRIM(CAST(a.DESCRIZIONE AS NVARCHAR(MAX))) AS DESCRIZIONE";
                }
            }
            else
            {
                // Query originaria
                sql = "SELECT a.CODICE, a.DESCRIZIONE";
            }


            // Eventualmente aggiungo le colonne per i campi disabilitati
            if (!String.IsNullOrEmpty(lkds.DisabledFieldsName))
                sql += ", a.DISABLED_FIELDS";

            // Query compessiva
            sql += String.Format(" FROM ({0}) AS a", lkds.LookupQuery);

            // Se non obbligatorio aggiungo un valore all'inizio con codice e descrizione nulli per
            // permettere la selezione di nessun valore
            if (!mdbCol.MetaProperties.Required)
            {
                sql.TrimEnd(';');
                // The NULL row has as many columns as the main select, which UNION ALL needs: two,
                // or three with DISABLED_FIELDS.
                sql += " UNION ALL SELECT TOP 1 NULL, NULL";
                if (!String.IsNullOrEmpty(lkds.DisabledFieldsName))
                    sql += ", NULL";

                // Per Access serve l'istruzione FROM anche se non serve, per SQL Server no...
                if (mdbApp.DBType == EDBType.dbtMDB2000)
                {
                    sql += String.Format(" FROM {0}", mdbApp.DBMSFormatName(lkds.TableName));
                }
            }

            // Order by
            sql += " ORDER BY ";
            // Without a configured order, ORDER BY 2 sorts by the second column of the select
            // list, DESCRIZIONE.
            if (String.IsNullOrEmpty(lkds.LookupQueryOrder))
                sql += " 2 ";
            else
                sql += lkds.LookupQueryOrder;

            // Cancello in ogni caso la tabella precedente
            lookupDataSet.Tables[mdbCol.Name].Clear();

            // Carico le lookup
            OleDbDataAdapter dataAdapter = new OleDbDataAdapter();
            dataAdapter.SelectCommand = new OleDbCommand(sql, connection);
            dataAdapter.Fill(lookupDataSet.Tables[mdbCol.Name]);

        }

        /// <summary>
        /// Exposes the DataSet whose class table the views bind to; the same instance is kept
        /// across loads.
        /// </summary>
        public DataSet ClassDataSet
        {
            get
            {
                return classDataSet;
            }
        }

        public DataSet LookupDataSet
        {
            get
            {
                return lookupDataSet;
            }
        }

        public DataSet MultiSelectDataSet
        {
            get
            {
                return multiSelectDataSet;
            }
        }

        /// <summary>
        /// Sends every pending insert, update and delete of the class table through the generated
        /// commands. The flag lets the row events record history for the rows committed during the
        /// call, and the finally block clears it again. OleDb and concurrency errors become false
        /// with their message; other exceptions reach the caller once the flag is reset.
        /// </summary>
        public bool UpdateData(out string errorMessage)
        {
            errorMessage = "";
            try
            {
                m_InUpdateOperation = true;
                classDataAdapter.Update(classDataSet.Tables[mdbClass.Table.Name]);
            }
            catch (OleDbException e)
            {
                errorMessage = e.Message;
                return false;
            }
            catch (DBConcurrencyException e)
            {
                errorMessage = e.Message;
                return false;
            }
            finally
            {
                m_InUpdateOperation = false;
            }
            return true;
        }

        public IMDBClass MDBClass
        {
            get
            {
                return mdbClass;
            }
        }

        /// <summary>
        /// Starts a new record through the metadata provider so it gets the configured defaults,
        /// then copies each default into the matching cell of the new grid row; Missing means the
        /// provider has no value for that field, and the cell is left as it is.
        /// </summary>
        void OnInitNewRow(Object sender, DevExpress.XtraGrid.Views.Grid.InitNewRowEventArgs e)
        {
            IMDBClassDataProvider dp = mdbClass.GetDataProvider();
            dp.AddNewRecord(true);
            
            ColumnView view = (ColumnView)sender;
            foreach (GridColumn col in view.Columns)
            {
                Object value = dp.Values.get_Value(col.FieldName);

                // Assegno il valore di default a TUTTI I CAMPI (anche quelli non utilizzati).
                // Per impedire modifiche ai dati, impostare le colonne del DataSet in fase di
                // creazione in sola lettura. Se i dati sono in fase di inserimento set in lettura
                // le colonne che non si vuole modificare
                if (!(value is Missing))
                {
                    view.SetRowCellValue(e.RowHandle, col, value);
                }
            }
            
        }

        /// <summary>
        /// Saves as soon as a row edit is committed in the view; on success the manager is told the
        /// data source changed, otherwise the error is shown in a message box.
        /// </summary>
        void OnRowUpdated(Object sender, RowObjectEventArgs e)
        {
            string errorMessage;
            if (UpdateData(out errorMessage))
            {
                m_Manager.OnDataSourceChanged();
                return;
            }
            MessageBox.Show(errorMessage, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Controllo che le colonne Required non siano null
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnValidateRow(Object sender, ValidateRowEventArgs e)
        {
            ColumnView view = (ColumnView)sender;

            foreach (IMDBColumnVisualGroup visualGroup in mdbClass.Table.MetaProperties.ColumnVisualGroupArray)
            {
                foreach (IMDBColumn col in visualGroup.get_Columns(0))
                {
                    if (col.MetaProperties.Required)
                    {
                        object value = view.GetRowCellValue(e.RowHandle, col.Name);
                        if (value is DBNull)
                        {
                            view.SetColumnError(view.Columns[col.Name],
                                "Value can't be NULL");
                            e.Valid = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites the group row text only for date and date-time columns, in the form caption,
        /// colon, formatted value, then the group summary separated by one space. Other columns,
        /// rows that are not group rows, and an unloaded class keep the default text.
        /// </summary>
        protected void OnCustomDrawGroupRow(object sender, DevExpress.XtraGrid.Views.Base.RowObjectCustomDrawEventArgs e)
        {
            GridGroupRowInfo info = e.Info as GridGroupRowInfo;
            if (info == null || mdbClass == null)
                return;

            IMDBColumn mdbCol = mdbClass.Table.get_Columns(0)[info.Column.FieldName];
            if (mdbCol.MetaProperties == null)
                return;

            //Se è una data o un datetime appendo la data a FormatString
            if (mdbCol.MetaProperties.DataType == EMDBColumnMetaPropertyDataType.mpdtDate ||
                mdbCol.MetaProperties.DataType == EMDBColumnMetaPropertyDataType.mpdtDateTime)
            {
                GridView view = (GridView)sender;
                object objCellValue = view.GetGroupRowValue(info.RowHandle);
                string sCellValue = "";
                if (objCellValue is DBNull)
                {
                    sCellValue = nullTextEdit;
                }
                else if (objCellValue is DateTime)
                {
                    DateTime dt = (DateTime)objCellValue;
                    // Rebuilding the value from its parts drops the milliseconds before formatting
                    // with the localized grouping format.
                    dt = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
                    sCellValue = dt.ToString(groupingDateFormat, DateTimeFormatInfo.CurrentInfo);
                }

                string groupSummary = view.GetGroupSummaryText(info.RowHandle);
                if (groupSummary.Length > 0)
                    groupSummary = " " + groupSummary;
                // A group value that is neither DBNull nor DateTime is shown as an empty string
                // after the caption.
                info.GroupText = info.Column.Caption + ": " + sCellValue + groupSummary;
            }
        }

        /// <summary>
        /// Only summary menu commands are handled: the chosen summary format is rewritten by
        /// GetSummaryFormat so dates and floats are shown in the column's own format.
        /// </summary>
        void OnGridMenuItemClick(object sender, GridMenuItemClickEventArgs e)
        {
            if (e.MenuType != GridMenuType.Summary)
                return;

            // Nel caso di non connessione esco
            if (mdbClass == null)
                return;

            e.SummaryFormat = GetSummaryFormat(e.SummaryType, e.Column.FieldName, e.SummaryFormat);

        }

        /// <summary>
        /// Adds a format specifier to Sum, Min, Max and Average summaries of date, time, date-time
        /// and float columns. Min and Max turn {0} into {0:f}, while Sum and Average replace #.##
        /// with f; with a float precision of 2, a format SUM={0:#.##} becomes SUM={0:F2}. Count
        /// summaries, other types and an unloaded class keep the format unchanged.
        /// </summary>
        public string GetSummaryFormat(SummaryItemType summaryItemType, string fieldName, string summaryFormat)
        {
            string newSummaryFormat = summaryFormat;

            // Nel caso di non connessione esco
            if (mdbClass == null)
            {
                return newSummaryFormat;
            }

            IMDBColumn mdbCol = mdbClass.Table.get_Columns(0)[fieldName];

            string f = "";
            // Formatto la somma, la media, il minimo o il massimo di una colonna
            if (summaryItemType == SummaryItemType.Sum || summaryItemType == SummaryItemType.Min ||
                summaryItemType == SummaryItemType.Max || summaryItemType == SummaryItemType.Average)
            {
                if (mdbCol.MetaProperties.DataType == EMDBColumnMetaPropertyDataType.mpdtDate)
                {
                    f = summaryDateFormat;
                }
                else if (mdbCol.MetaProperties.DataType == EMDBColumnMetaPropertyDataType.mpdtTime)
                {
                    f = summaryTimeFormat;
                }
                else if (mdbCol.MetaProperties.DataType == EMDBColumnMetaPropertyDataType.mpdtDateTime)
                {
                    f = summaryDateTimeFormat;
                }
                else if (mdbCol.MetaProperties.DataType == EMDBColumnMetaPropertyDataType.mpdtFloat)
                {
                    // Formattazione numeri con segno
                    f = string.Format("F{0}", GetPrecision(mdbCol));
                }

                if (f.Length > 0)
                {
                    StringBuilder sb = new StringBuilder(summaryFormat);

                    if (summaryItemType == SummaryItemType.Min || summaryItemType == SummaryItemType.Max)
                    {
                        sb.Replace("{0}", "{0:" + f + "}");
                    }
                    else if (summaryItemType == SummaryItemType.Sum || summaryItemType == SummaryItemType.Average)
                    {
                        sb.Replace("#.##", f);
                    }
                    newSummaryFormat = sb.ToString();
                }
            }

            return newSummaryFormat;
        }

        /// <summary>
        /// Removes columns, bands and group summaries, so CreateColumnsBandedGridView can rebuild
        /// the view without duplicates.
        /// </summary>
        void DeleteColumnsBandedGridView(BandedGridView view)
        {
            view.Columns.Clear();
            view.Bands.Clear();
            view.GroupSummary.Clear();
        }

        void DeleteColumnsCardView(CardView view)
        {
            view.Columns.Clear();
        }

        /// <summary>
        /// Gives the number of decimals for a float column: the column's Length when it is 0 or
        /// more, otherwise the class option, then the application option, and finally 4. With
        /// Length -1, no class option and an application option of 3, the format becomes F3.
        /// </summary>
        int GetPrecision(IMDBColumn col)
        {
            int precision = col.MetaProperties.Length;
            // Se La precisione è <0 vuol dire che non ho selezionato nulla a livello di Column
            // In questo caso si cerca la precisione impostata a livello di Class e se fallisce
            // la precisione a livello di Sistema.
            if (precision < 0)
            {
                object val;
                // Controllo a livello di Classe
                val = mdbClass.LoadOption("FdbvFloatDigits");
                if (!(val is Missing))
                {
                    // The stored option is unboxed directly as an int, so it must have been saved
                    // as an integer.
                    precision = (int) val;
                }
                else
                {
                    // Controllo impostazioni a livello sistema.
                    // Se ritorna missing metto un default di 4 cifre dopo la virgola
                    val = mdbApp.LoadOption("FdbvFloatDigits");
                    if (!(val is Missing))
                    {
                        precision = (int) val;
                    }
                    else
                    {
                        precision = 4;
                    }
                }
            }
            return precision;
        }

        /// <summary>
        /// Probes the filter table with a query that returns no rows; an OleDbException is taken to
        /// mean the table is missing, and the table is created. An error raised by CREATE TABLE
        /// happens inside the catch block, so the later catch does not handle it and it reaches the
        /// caller.
        /// </summary>
        public void CheckCreateFilterTable(out string errorMessage)
        {
            errorMessage = "";

            try
            {
#pragma warning disable CA2100
                OleDbDataReader myReader = new OleDbCommand
                    ("select * from [$$ZenneVanFilters] WHERE 1=0 ", connection).ExecuteReader();
                myReader.Close();
#pragma warning restore CA2100
            }
            catch (OleDbException)
            {
                OleDbCommand myCommand = new OleDbCommand
                    ("create table [$$ZenneVanFilters] (Filter varchar(255), DataSource varchar(255), FieldName varchar(255))", connection);
                myCommand.ExecuteNonQuery(); 
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
            }
        }

        /// <summary>
        /// Only checks that the graph table exists; when it is missing, a message is shown and
        /// nothing is created.
        /// </summary>
        public void CheckCreateGraphListTable(out string errorMessage)
        {
            errorMessage = "";

            try
            {
#pragma warning disable CA2100
                OleDbDataReader myReader = new OleDbCommand
                    ("select * from [$$GraphList] WHERE 1=0 ", connection).ExecuteReader();
#pragma warning restore CA2100
            }
            catch (OleDbException)
            {
                MessageBox.Show("Tabella '$$GraphList' assente, ricreare la struttura tramite MDBManager!");
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
            }
        }

        /// <summary>
        /// Same probe as the filter table, for a table named by the caller; when it is missing, a
        /// table with a single long-text column Blocco is created, typed MEMO on Access and
        /// VARCHAR(MAX) otherwise.
        /// </summary>
        public void CheckCreateStyleTable(string tblName, out string errorMessage)
        {
            errorMessage = "";

            try
            {
#pragma warning disable CA2100
                OleDbDataReader myReader = new OleDbCommand
                    ("select * from [" + tblName + "] WHERE 1=0 ", connection).ExecuteReader();
#pragma warning restore CA2100
            }
            catch (OleDbException)
            {
                // Access has MEMO for long text, SQL Server VARCHAR(MAX)
                string field = mdbApp.DBType == EDBType.dbtMDB2000 ? "MEMO" : "VARCHAR(MAX)";
                OleDbCommand myCommand = new OleDbCommand
                    ("create table [" + tblName + "] (Blocco " + field + ")", connection);
                myCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
            }
        }

        /// <summary>
        /// Keeps only the filter block of the layout, from ActiveFilterString up to the character
        /// before GroupSummarySortInfoState, as the table's single row.
        /// </summary>
        public void SaveStyleTable(string tblName, string value, out string errorMessage)
        {
            errorMessage = "";

            try
            {
                // Every row is deleted before the insert, so the table never holds more than one
                // block, and it is left empty when the layout has no filter block.
                new OleDbCommand("DELETE FROM [" + tblName + "]", connection).ExecuteNonQuery();

                int begin = value.IndexOf("<property name=\"ActiveFilterString\"");
                if (begin != -1)
                {
                    int end = value.IndexOf("<property name=\"GroupSummarySortInfoState\"");
                    OleDbCommand myCommand = new OleDbCommand
                        ("INSERT INTO [" + tblName + "] (Blocco) VALUES (?)", connection);
                    // The length end - begin - 1 stops one character before
                    // GroupSummarySortInfoState: with begin 100 and end 180, characters 100 to 178
                    // are kept.
                    myCommand.Parameters.AddWithValue("@blocco", value.Substring(begin, end - begin - 1));
                    myCommand.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
            }
        }

        /// <summary>
        /// Puts the stored block in place of the layout's own filter block, or before
        /// GroupSummarySortInfoState when the layout has none.
        /// </summary>
        public string LoadStyleTable(string tblName, string value, out string errorMessage)
        {
            errorMessage = "";
            string newValue = value;

            try
            {
                // ExecuteScalar gives null when the table is empty, and then an empty block is
                // inserted.
                object block = new OleDbCommand("SELECT Blocco FROM [" + tblName + "]", connection).ExecuteScalar();
                // Text before the first '<' is dropped from the result, and the layout keeps
                // everything from GroupSummarySortInfoState to its end.
                int start = value.IndexOf("<");
                int end = value.IndexOf("<property name=\"GroupSummarySortInfoState\"");
                int begin = value.IndexOf("<property name=\"ActiveFilterString\"");
                if (begin == -1)
                    begin = end;
                // With a filter block present, the characters from ActiveFilterString up to
                // GroupSummarySortInfoState are replaced by the stored block; on error the
                // original value is returned together with the message.
                newValue = value.Substring(start, begin - start) + (block == null ? "" : block.ToString()) + value.Substring(end);
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
            }

            return newValue;
        }


        /// <summary>
        /// Returns the saved filter for this class code and column, reading only the first matching
        /// row; with no row or on error it returns an empty string, and errors also set the
        /// message.
        /// </summary>
        public string GetFieldFilter(string a_Column, out string errorMessage)
        {
            errorMessage = "";

            try
            {
                OleDbCommand myCommand = new OleDbCommand
                    ("select Filter from [$$ZenneVanFilters] WHERE (DataSource = ? and FieldName = ?) ", connection);
                myCommand.Parameters.AddWithValue("@dataSource", mdbClass.Code ?? "");
                myCommand.Parameters.AddWithValue("@fieldName", a_Column ?? "");
                using (OleDbDataReader myReader = myCommand.ExecuteReader())
                {
                    while (myReader.Read())
                    {
                        return myReader.GetString(0);
                    }
                }
            }
            catch (OleDbException e)
            {
                errorMessage = e.Message;
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
            }
            return "";
        }

        /// <summary>
        /// A non-empty filter is inserted or updated depending on a_bAdd, so the caller must know
        /// whether a row already exists; an empty filter deletes the row. The filter parameter is
        /// added only when the text has three placeholders, which keeps the data source and field
        /// name on the right positions.
        /// </summary>
        public void UpdateFilter(string a_Column, string a_Filter, bool a_bAdd, out string errorMessage)
        {
            errorMessage = "";

            try
            {
                string sql;
                if (a_Filter.Length > 0)
                {
                    if (a_bAdd)
                    {
                        sql = "insert into [$$ZenneVanFilters] ([Filter], [DataSource], [FieldName]) values (?, ?, ?) ";
                    }
                    else
                    {
                        sql = "update [$$ZenneVanFilters] set [Filter] = ? WHERE (DataSource = ? and FieldName = ?) ";
                    }
                }
                else
                {
                    sql = "delete * from [$$ZenneVanFilters] WHERE (DataSource = ? and FieldName = ?) ";
                }
                OleDbCommand myCommand = new OleDbCommand(sql, connection);
                if (a_Filter.Length > 0)
                {
                    OleDbParameter myParm = myCommand.CreateParameter();
                    myParm.ParameterName = "@filter";
                    myParm.Value = a_Filter;
                    myCommand.Parameters.Add(myParm);
                }
                myCommand.Parameters.AddWithValue("@dataSource", mdbClass.Code ?? "");
                myCommand.Parameters.AddWithValue("@fieldName", a_Column ?? "");
                myCommand.ExecuteNonQuery(); 
            }
            catch (OleDbException e)
            {
                errorMessage = e.Message;
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
            }
        }

        /// <summary>
        /// Keeps one graph layout per table name and description: non-empty XML is inserted or
        /// updated depending on a_bAdd, and empty XML deletes the entry. Each values array is
        /// listed in the order of the ? placeholders in its statement, which is why XML comes first
        /// in the update.
        /// </summary>
        public void UpdateGraph(string a_description, string a_xml,bool a_bAdd, out string errorMessage)
        {
            errorMessage = "";

            try
            {
                string sql;
                object[] values;
                string tableName = m_TableName ?? "";
                string description = a_description ?? "";
                if (a_xml.Length > 0)
                {
                    if (a_bAdd)
                    {
                        sql = "insert into [$$GraphList] ([TableName], [ShortDescription], [XML]) values (?, ?, ?) ";
                        values = new object[] { tableName, description, a_xml };
                    }
                    else
                    {
                        sql = "update [$$GraphList] set [XML] = ? WHERE (TableName = ? and ShortDescription = ?) ";
                        values = new object[] { a_xml, tableName, description };
                    }
                }
                else
                {
                    sql = "delete from [$$GraphList] WHERE (TableName = ? and ShortDescription = ?) ";
                    values = new object[] { tableName, description };
                }


                OleDbCommand myCommand = new OleDbCommand(sql, connection);
                foreach (object value in values)
                {
                    myCommand.Parameters.AddWithValue("?", value);
                }
                myCommand.ExecuteNonQuery();
            }
            catch (OleDbException e)
            {
                errorMessage = e.Message;
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
            }
        }

        /// <summary>
        /// Renames only the graphs of the current table, so graphs with the same name on other
        /// tables are not touched.
        /// </summary>
        public void RenameGraph(string newName, string oldName, out string errorMessage)
        {
            errorMessage = "";

            try
            {
                OleDbCommand myCommand = new OleDbCommand(
                    "update [$$GraphList] set ShortDescription = ? where ShortDescription = ? and TableName = ?",
                    connection);
                myCommand.Parameters.AddWithValue("@newName", newName ?? "");
                myCommand.Parameters.AddWithValue("@oldName", oldName ?? "");
                myCommand.Parameters.AddWithValue("@tableName", m_TableName ?? "");
                myCommand.ExecuteNonQuery();
            }
            catch (OleDbException e)
            {
                errorMessage = e.Message;
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
            }
        }

        /// <summary>
        /// Lists the trimmed graph descriptions of the current table; on error it returns the names
        /// read so far together with the message.
        /// </summary>
        public List<string> LoadGraphDescriptionList(out string errorMessage)
        {
            errorMessage = "";

            List<string> result = new List<string>();

            try
            {
                OleDbCommand myCommand = new OleDbCommand(
                    "SELECT ShortDescription FROM [$$GraphList] WHERE TableName = ?",
                    connection);
                myCommand.Parameters.AddWithValue("@tableName", m_TableName ?? "");
                OleDbDataReader myReader = myCommand.ExecuteReader();
                while (myReader.Read())
                {
                    result.Add(myReader.GetString(0).Trim());
                }
                myReader.Close();
            }
            catch (OleDbException e)
            {
                errorMessage = e.Message;
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
            }

            return result;
        }

        /// <summary>
        /// Reads the XML of one graph of the current table; a missing row or a database NULL gives
        /// an empty string.
        /// </summary>
        public void getGraphXml(string a_description, out string xml, out string errorMessage)
        {
            errorMessage = "";
            xml = "";

            try
            {
                OleDbCommand myCommand = new OleDbCommand(
                    "SELECT XML FROM [$$GraphList] WHERE TableName = ? AND ShortDescription = ?",
                    connection);
                myCommand.Parameters.AddWithValue("@tableName", m_TableName ?? "");
                myCommand.Parameters.AddWithValue("@description", a_description ?? "");
                Object obj = myCommand.ExecuteScalar();
                xml = "";
                if (obj != null && obj!= System.DBNull.Value)
                {
                    xml = obj.ToString();
                }
                xml.Trim();
            }
            catch (OleDbException e)
            {
                errorMessage = e.Message;
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
            }
            
        }

        /// <summary>
        /// Adds one band per visual group that has at least one visible column or one key column,
        /// and then adds every column of that group to the band, hidden ones included. A count
        /// summary on the first grid column is added so each group row shows how many rows it
        /// holds.
        /// </summary>
        void CreateColumnsBandedGridView(BandedGridView view)
        {
            // Ciclo su tutti i visual group
            foreach (IMDBColumnVisualGroup visualGroup in mdbClass.Table.MetaProperties.ColumnVisualGroupArray)
            {
                IMDBArray columnArray = visualGroup.ColumnArray;
                bool bCreateBand = false;
                // The band test stops at the first column that qualifies, either by being visible
                // or by matching a key column.
                foreach (IMDBColumn mdbCol in columnArray)
                {
                    if (mdbCol.MetaProperties.Visible)
                    {
                        bCreateBand = true;
                        break;
                    }
                    foreach (IMDBColumn col in mdbClass.KeyColumns)
                    {
                        if (col.Equals(mdbCol))
                        {
                            bCreateBand = true;
                            break;
                        }
                    }

                    if (bCreateBand)
                        break;

                }

                // Creo una banda per ogni visual group
                if (bCreateBand)
                {
                    GridBand band = view.Bands.Add();
                    band.Caption = visualGroup.Name;

                    // Ciclo su tutte le colonne del gruppo
                    foreach (IMDBColumn mdbCol in columnArray)
                    {
                        BandedGridColumn col = new BandedGridColumn();
                        band.Columns.Add(col);

                        CreateColumnGridBand(view, col, mdbCol);
                    }
                }
            }

            // Aggiungo il conteggio delle righe nel riepilogo dei gruppi
            if (view.Columns.Count > 0)
            {
                GridGroupSummaryItem summary = new GridGroupSummaryItem();
                summary.FieldName = view.Columns[0].FieldName;
                summary.SummaryType = SummaryItemType.Count;
                view.GroupSummary.Add(summary);
            }
        }

        /// <summary>
        /// The card view gets a column for every column of every visual group, with no band or
        /// visibility test.
        /// </summary>
        void CreateColumnsCardView(CardView view)
        {
            // Ciclo su tutti i visual group
            foreach (IMDBColumnVisualGroup visualGroup in mdbClass.Table.MetaProperties.ColumnVisualGroupArray)
            {
                // Ciclo su tutte le colonne del gruppo
                foreach (IMDBColumn mdbCol in visualGroup.get_Columns(0))
                {
                    // Custom card view columns
                    GridColumn col = new GridColumn();
                    view.Columns.Add(col);

                    CreateColumnGridBand(view, col, mdbCol);
                }
            }
        }

        /// <summary>
        /// Sets up one grid column from its metadata: field name, caption, read-only state and an
        /// editor chosen by data type, or by lookup source and visualization type. Every call
        /// registers a new repository item with the grid control, so a rebuild adds new items
        /// rather than reusing old ones.
        /// </summary>
        void CreateColumnGridBand(ColumnView view, GridColumn col, IMDBColumn mdbCol)
        {
            col.FieldName = mdbCol.Name;
            col.Caption = mdbCol.MetaProperties.ShortDescription;
            col.Visible = true;

            // Custom behaviors on special based on MDBMeta
            bool isKeyColumn = false;
            foreach (IMDBColumn key in mdbClass.KeyColumns)
            {
                // Key membership here is a reference comparison of the interface references,
                // unlike the Equals test used in CreateSelectCommand.
                if (key == mdbCol)
                {
                    isKeyColumn = true;
                    break;
                }
            }

            if (mdbCol.MetaProperties.DataType == EMDBColumnMetaPropertyDataType.mpdtMemo)
            {
                col.Width = m_MemoColumnWidth;
            }
            // Keys, read-only columns and columns filled by an expression or a sequence cannot be
            // edited in the grid; all other columns are editable.
            if (isKeyColumn ||
                mdbCol.MetaProperties.ReadOnly ||
                mdbCol.MetaProperties.DefaultValue.Type == EMDBColumnDefaultValueType.dvtExpression ||
                mdbCol.MetaProperties.DefaultValue.Type == EMDBColumnDefaultValueType.dvtSequence)
            {
                col.OptionsColumn.ReadOnly = true;
            }
            else
            {
                col.OptionsColumn.ReadOnly = false;
            }

            IMDBLookupDataSource lkds = mdbCol.MetaProperties.GetLookupDataSource();
            // Null input is allowed only when the column is not required and the database column
            // is nullable; if either condition fails, the editors refuse null.
            DefaultBoolean allowNullInput = (!mdbCol.MetaProperties.Required && mdbCol.RealProperties.Nullable) ?
                DefaultBoolean.True : DefaultBoolean.False;

            // Se tutto ok...
            if (lkds == null)
            {
                if (mdbCol.MetaProperties.DataType == EMDBColumnMetaPropertyDataType.mpdtDateTime)
                {
                    DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repText =
                        new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
                    view.GridControl.RepositoryItems.Add(repText);

                    col.ColumnEdit = repText;
                    // Date-time and date columns use custom sort mode, which lets
                    // OnCustomColumnSort, attached to the banded view's CustomColumnGroup event in
                    // SetupView, group their values by calendar day.
                    col.SortMode = ColumnSortMode.Custom;

                    repText.Mask.MaskType = MaskType.DateTime;
                    repText.AllowNullInput = allowNullInput;
                    repText.NullText = nullTextEdit;
                }
                else if (mdbCol.MetaProperties.DataType == EMDBColumnMetaPropertyDataType.mpdtDate)
                {
                    DevExpress.XtraEditors.Repository.RepositoryItemDateEdit repDate =
                        new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
                    view.GridControl.RepositoryItems.Add(repDate);

                    col.ColumnEdit = repDate;
                    col.SortMode = ColumnSortMode.Custom;
                    repDate.AllowNullInput = allowNullInput;
                    repDate.NullText = nullTextEdit;
                }
                else if (mdbCol.MetaProperties.DataType == EMDBColumnMetaPropertyDataType.mpdtTime)
                {
                    DevExpress.XtraEditors.Repository.RepositoryItemTimeEdit repTime =
                        new DevExpress.XtraEditors.Repository.RepositoryItemTimeEdit();
                    view.GridControl.RepositoryItems.Add(repTime);

                    col.ColumnEdit = repTime;
                    repTime.AllowNullInput = allowNullInput;
                    repTime.NullText = nullTextEdit;
                }
                else if (mdbCol.MetaProperties.DataType == EMDBColumnMetaPropertyDataType.mpdtMemo)
                {
                    DevExpress.XtraEditors.Repository.RepositoryItemMemoExEdit repMemo =
                        new DevExpress.XtraEditors.Repository.RepositoryItemMemoExEdit();
                    view.GridControl.RepositoryItems.Add(repMemo);

                    col.ColumnEdit = repMemo;
                    repMemo.AllowNullInput = allowNullInput;
                    repMemo.NullText = nullTextEdit;
                    repMemo.WordWrap = true;
                    repMemo.ShowIcon = false;
                }
                else if (mdbCol.MetaProperties.DataType == EMDBColumnMetaPropertyDataType.mpdtDocument)
                {
                    DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit repLookup =
                        new RepositoryItemLookUpEdit();
                    view.GridControl.RepositoryItems.Add(repLookup);

                    repLookup.AutoHeight = false;

                    // Document cells store DOCUMENT_ID and show the full path from the shared
                    // catalog table; View_ShownEditor narrows the list to the current record while
                    // the editor is open.
                    repLookup.DataSource = m_DocCatDataTable;
                    repLookup.ValueMember = m_DocCatIdColumn;
                    repLookup.DisplayMember = m_DocCatPathColumn;
                    repLookup.Columns.Add(new LookUpColumnInfo(
                        m_DocCatPathColumn, 50, "Document"));

                    col.ColumnEdit = repLookup;
                    repLookup.AllowNullInput = allowNullInput;
                    repLookup.NullText = nullTextEdit;
                }
                else if (mdbCol.MetaProperties.DataType == EMDBColumnMetaPropertyDataType.mpdtFloat)
                {
                    DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repText =
                        new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
                    view.GridControl.RepositoryItems.Add(repText);

                    col.DisplayFormat.FormatType = FormatType.Numeric;
                    // The display format and the edit mask use the same precision, so a cell looks
                    // the same while it is edited and after.
                    col.DisplayFormat.FormatString = string.Format("F{0}", GetPrecision(mdbCol));

                    col.ColumnEdit = repText;
                    repText.AllowNullInput = allowNullInput;
                    repText.NullText = nullTextEdit;
                    repText.Mask.MaskType = MaskType.Numeric;
                    repText.Mask.EditMask = string.Format("F{0}", GetPrecision(mdbCol));
                }
                else
                {
                    // text edit
                    DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repText =
                        new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
                    view.GridControl.RepositoryItems.Add(repText);
                    col.ColumnEdit = repText;
                    repText.AllowNullInput = allowNullInput;
                    repText.NullText = nullTextEdit;
                }
            }
            else
            {
                // Ottengo _per ora_ l'unico dominio valido per le colonne TAGBOX
                if (mdbCol.MetaProperties.VisualizationType == "TAGBOX")
                {
                    DataTable multiSelectTable = lookupDataSet.Tables[mdbCol.Name];
                    DevExpress.XtraEditors.Repository.RepositoryItemCheckedComboBoxEdit repCheckedBox =
                        new DevExpress.XtraEditors.Repository.RepositoryItemCheckedComboBoxEdit();
                    repCheckedBox.AutoHeight = false;
                    // The checked combo uses the column's lookup table; its ';' separator splits
                    // the "; "-joined ToKeys written by InjectMultiSelectValuesIntoClassTable, and
                    // sorting and filtering work on the displayed descriptions rather than on the
                    // stored codes.
                    repCheckedBox.DataSource = multiSelectTable;
                    repCheckedBox.ValueMember = "CODICE";
                    repCheckedBox.DisplayMember = "DESCRIZIONE";
                    repCheckedBox.AllowMultiSelect = true;
                    repCheckedBox.SeparatorChar = ';';
                    repCheckedBox.ExportMode = ExportMode.DisplayText;
                    
                    view.GridControl.RepositoryItems.Add(repCheckedBox);
                    col.ColumnEdit = repCheckedBox;
                    col.SortMode = ColumnSortMode.DisplayText;
                    col.FilterMode = ColumnFilterMode.DisplayText;
                    repCheckedBox.AllowNullInput = allowNullInput;
                    repCheckedBox.NullText = nullTextLookupEdit;
                }
                else
                {
                    DataTable lookupTable = lookupDataSet.Tables[mdbCol.Name];

                    {
                        DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit repLookup =
                            new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
                        repLookup.AutoHeight = false;

                        // Plain lookups store CODICE and show DESCRIZIONE, with a two-column
                        // drop-down whose code header comes from the localizer.
                        repLookup.DataSource = lookupTable;
                        repLookup.ValueMember = "CODICE";
                        repLookup.DisplayMember = "DESCRIZIONE";
                        repLookup.Columns.Add(new DevExpress.XtraEditors.Controls.LookUpColumnInfo(
                            "CODICE", 15, Manager.m_Localizer["idField"]));
                        repLookup.Columns.Add(new DevExpress.XtraEditors.Controls.LookUpColumnInfo(
                            "DESCRIZIONE", 50, mdbCol.MetaProperties.ShortDescription));
                        view.GridControl.RepositoryItems.Add(repLookup);
                        col.ColumnEdit = repLookup;
                        repLookup.AllowNullInput = allowNullInput;
                        repLookup.NullText = nullTextLookupEdit;
                    }
                }
            }
        }

        public bool Connected
        {
            get
            {
                return connected;
            }
        }

        /// <summary>
        /// Returns the class table by the current class's table name, so it needs a loaded class.
        /// </summary>
        public DataTable GetDataTable()
        {
            return classDataSet.Tables[mdbClass.Table.Name];
        }

        /// <summary>
        /// Gives the loaded class's code, or an empty string before any class is loaded.
        /// </summary>
        public string GetClassIdOrExpression()
        {
            string ret = "";
            if (mdbClass != null)
            {
                ret = mdbClass.Code;
            }
            return ret;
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

        /// <summary>
        /// Counts rows in the class table, including rows marked as deleted that have not yet been
        /// saved.
        /// </summary>
        public int GetRowCount()
        {
            return GetDataTable().Rows.Count;
        }

        public string GetHiddenColumns()
        {
            return m_HiddenColumns;
        }

        /// <summary>
        /// Removes the handlers that SetupView adds and clears the view's columns. Removal with a
        /// new delegate works because delegates with the same target and method compare equal.
        /// </summary>
        private void UnSetupView(ColumnView view)
        {
            view.InitNewRow -= new DevExpress.XtraGrid.Views.Grid.InitNewRowEventHandler(OnInitNewRow);
            view.RowUpdated -= new DevExpress.XtraGrid.Views.Base.RowObjectEventHandler(OnRowUpdated);
            view.ValidateRow -= new DevExpress.XtraGrid.Views.Base.ValidateRowEventHandler(OnValidateRow);

            if (view is BandedGridView)
            {
                var bandedGridView = (BandedGridView)view;
                bandedGridView.CustomColumnGroup -= new CustomColumnSortEventHandler(OnCustomColumnSort);
                bandedGridView.CustomDrawGroupRow -= new DevExpress.XtraGrid.Views.Base.RowObjectCustomDrawEventHandler(OnCustomDrawGroupRow);
                bandedGridView.GridMenuItemClick -= new DevExpress.XtraGrid.Views.Grid.GridMenuItemClickEventHandler(OnGridMenuItemClick);
                DeleteColumnsBandedGridView(bandedGridView);
            }
            else if (view is CardView)
            {
                var cardView = (CardView)view;

                DeleteColumnsCardView(cardView);
            }
        }

        /// <summary>
        /// Calls UnSetupView first, so calling it again for the same view neither doubles the event
        /// handlers nor duplicates columns. Views that are neither banded grids nor card views only
        /// get the three common handlers.
        /// </summary>
        public void SetupView(ColumnView view)
        {
            UnSetupView(view);

            view.InitNewRow += new DevExpress.XtraGrid.Views.Grid.InitNewRowEventHandler(OnInitNewRow);
            view.RowUpdated += new DevExpress.XtraGrid.Views.Base.RowObjectEventHandler(OnRowUpdated);
            view.ValidateRow += new DevExpress.XtraGrid.Views.Base.ValidateRowEventHandler(OnValidateRow);

            if (view is BandedGridView)
            {
                var bandedGridView = (BandedGridView)view;
                bandedGridView.CustomColumnGroup += new CustomColumnSortEventHandler(OnCustomColumnSort);
                bandedGridView.CustomDrawGroupRow += new DevExpress.XtraGrid.Views.Base.RowObjectCustomDrawEventHandler(OnCustomDrawGroupRow);
                bandedGridView.GridMenuItemClick += new DevExpress.XtraGrid.Views.Grid.GridMenuItemClickEventHandler(OnGridMenuItemClick);
                CreateColumnsBandedGridView(bandedGridView);
            }
            else if (view is CardView)
            {
                var cardView = (CardView) view;

                CreateColumnsCardView(cardView);
            }
        }

        /// <summary>
        /// Compares two DateTime values by calendar day only, so values on the same day at
        /// different hours give 0 and fall into the same group. When either value is not a DateTime
        /// the event is left unhandled and the grid's own comparison applies.
        /// </summary>
        public void OnCustomColumnSort(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnSortEventArgs e)
        {
            if (e.Value1 is DateTime && e.Value2 is DateTime)
            {
                DateTime v1 = (DateTime)e.Value1;
                v1 = new DateTime(v1.Year, v1.Month, v1.Day); // elimino le ore-min-secondi per
                                                              // ordinare solo per data
                DateTime v2 = (DateTime)e.Value2;
                v2 = new DateTime(v2.Year, v2.Month, v2.Day); // elimino le ore-min-secondi per
                                                              // ordinare solo per data
                if (v1 > v2)
                    e.Result = 1;
                else if (v1 < v2)
                    e.Result = -1;
                else
                    e.Result = 0;

                e.Handled = true;
            }
        }

        // Seleziona la riga della griglia mediante ricerca dei valori delle chiavi
        public bool LocateRowByMultipleValues(ColumnView view, object[] values)
        {
            if (values.Length != mdbClass.KeyColumns.Count)
            {
                return false;
            }

            int rowCount = 0;
            if (view is CardView)
            {
                rowCount = (view as CardView).RowCount;
            }
            else if (view is DevExpress.XtraGrid.Views.Grid.GridView)
            {
                rowCount = (view as DevExpress.XtraGrid.Views.Grid.GridView).DataRowCount;
            }
            else
            {
                return false;
            }

            // Prendo le colonne chiave
            IMDBColumns mdbKeyCols = mdbClass.KeyColumns;

            // Mi preparo le colonne della grid da confontare rispetto ai valori
            GridColumn[] gridColumns = new GridColumn[mdbKeyCols.Count];

            int iCount = 0;
            foreach (IMDBColumn mdbCol in mdbKeyCols)
            {
                GridColumn col = GridHelper.GetGridColumnByFieldName(view, mdbCol.Name);
                if (col == null)
                {
                    return false;
                }
                gridColumns[iCount] = col;
                iCount++;
            }

            // Data rows are addressed by handles 0 to rowCount - 1; every key column is compared
            // even after a mismatch, and the first row with all keys equal wins.
            for (int i = 0; i < rowCount; i++)
            {
                bool found = true;

                int k = 0;
                foreach (GridColumn col in gridColumns)
                {
                    if (!(view.GetRowCellValue(i, col).Equals(values[k])))
                    {
                        found = false;
                    }
                    k++;
                }

                if (found)
                {
                    view.FocusedRowHandle = i;
                    return true;
                }
            }

            return false;
        }

        // Restituisce i valori delle chiavi relativi alla riga corrente della griglia
        public bool GetCurrentRowKeyValues(ColumnView view, ref object[] values)
        {
            if (view.FocusedRowHandle == GridControl.InvalidRowHandle)
            {
                return false;
            }
            // Prendo le colonne chiave
            IMDBColumns mdbKeyCols = mdbClass.KeyColumns;
            values = new object[mdbKeyCols.Count];

            int iCount = 0;
            foreach (IMDBColumn mdbCol in mdbKeyCols)
            {
                GridColumn col = GridHelper.GetGridColumnByFieldName(view, mdbCol.Name);
                if (col == null)
                {
                    return false;
                }
                object value = view.GetRowCellValue(view.FocusedRowHandle, col);
                values[iCount] = value;
                iCount++;
            }
            return true;
        }

        public bool GetCurrentRowFieldValue(ColumnView view, string fieldName, ref object value)
        {
            if (view.FocusedRowHandle == GridControl.InvalidRowHandle)
            {
                return false;
            }
            GridColumn col = GridHelper.GetGridColumnByFieldName(view, fieldName);
            if (col == null)
            {
                return false;
            }
            value = view.GetRowCellValue(view.FocusedRowHandle, col);
            return true;
        }

        /// <summary>
        /// Does nothing when no row is focused; otherwise the value is written to the focused row
        /// through the view, which runs the view's own editing rules.
        /// </summary>
        public void SetRowCellValue(ColumnView view, string fieldName, object value)
        {
            if (view.FocusedRowHandle != GridControl.InvalidRowHandle)
            {
                view.SetRowCellValue(view.FocusedRowHandle, fieldName, value);
            }
        }

        /// <summary>
        /// Finds a visual-group column by name, ignoring case in the invariant culture; it returns
        /// null when no column matches.
        /// </summary>
        private IMDBColumn GetMDBColumnByFieldName(string fieldName)
        {
            foreach (IMDBColumnVisualGroup visualGroup in mdbClass.Table.MetaProperties.ColumnVisualGroupArray)
            {
                // Ciclo su tutte le colonne del gruppo
                foreach (IMDBColumn mdbCol in visualGroup.get_Columns(0))
                {
                    if (String.Compare(fieldName, mdbCol.Name, true, CultureInfo.InvariantCulture) == 0)
                    {
                        return mdbCol;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reloads one lookup table, for example after its source data changes; an unknown field
        /// name leads to an exception that is returned as false with its message.
        /// </summary>
        public bool RefreshLookupTable(string fieldName, out string errMsg)
        {
            errMsg = "";

            try
            {
                IMDBColumn mdbCol = GetMDBColumnByFieldName(fieldName);

                FillLookupTable(mdbCol);
            }
            catch (Exception e)
            {
                errMsg = e.Message;
                return false;
            }

            return true;
        }

        // Prende il valore di una colonna in base alla riga selezionata
        public object GetSelectedRowValue(BaseView view, int rowIndex, string fieldName)
        {
            object retValue;
            if (view is ColumnView)
            {
                ColumnView columnView = (ColumnView)view;
                int[] rows = columnView.GetSelectedRows();

                if (rows == null)
                    return null;

                if (rowIndex < 0 || rowIndex >= rows.Length)
                    return null;
                int safe_selectedRowHandle = rows[rowIndex];

                DataRowView dataRow = (DataRowView)columnView.GetRow(safe_selectedRowHandle);
                try
                {
                    retValue = dataRow[fieldName];
                }
                catch (ArgumentException)
                {
                    retValue = null;
                }
            }
            else
            {
                return null;
            }
            return retValue;
        }

        /// <summary>
        /// A column counts as long text when its physical OleDb type is LongVarChar or
        /// LongVarWChar.
        /// </summary>
        public bool IsColumnLongText(string a_FieldName)
        {
            IMDBColumn mdbCol = GetMDBColumnByFieldName(a_FieldName);

            return ((mdbCol.RealProperties.Type == (int)OleDbType.LongVarChar) ||
                (mdbCol.RealProperties.Type == (int)OleDbType.LongVarWChar));
        }

        /// <summary>
        /// After a row change raised during UpdateData, the history collected in RowChanging is
        /// written to the database; a failure is only shown in a message box and does not stop the
        /// update.
        /// </summary>
        private void classDataTable_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            // Registrazione nello storico degli elementi modificati
            if (m_InUpdateOperation)
            {
                string errorMessage;

                if (!m_HistoryOfValues.AddToDb(out errorMessage))
                {
                    MessageBox.Show(errorMessage);
                }
            }
        }

        /// <summary>
        /// Joins the key values in key-column order with commas, so keys 12 and A give "12,A". A
        /// deleted row no longer has a current version, so its original values are read instead.
        /// </summary>
        string GetKey(DataRow row)
        {
            string key = "";
            foreach (IMDBColumn col in mdbClass.KeyColumns)
            {
                if (key.Length > 0)
                    key += ",";
                key += row[col.Name, row.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Default].ToString();
            }
            return key;
        }

        /// <summary>
        /// Catalog key of a record, formed as table name, '!', then the joined key values; for
        /// table T with keys 12 and A it is "T!12,A".
        /// </summary>
        string GetDocCatKey(DataRow row)
        {
            return mdbClass.Table.Name + "!" + GetKey(row);
        }

        /// <summary>
        /// During UpdateData, the row's state before the change decides what is recorded: one
        /// CREATED or DELETED entry with an empty field name, or one MODIFIED entry per column
        /// whose original and current values differ, with both values. Two DBNull values compare
        /// equal, so columns that stay null are not recorded.
        /// </summary>
        private void classDataTable_RowChanging(object sender, DataRowChangeEventArgs e)
        {
            // E' stata creata, eliminata o cambiata una singola riga....
            // riga 0 -> campo campo cambiato
            // riga 1 -> vecchio valore
            // riga 2 -> valore impostato
            if (m_InUpdateOperation)
            {
                DataRow dataRow;

                if (e.Row.RowState == DataRowState.Added)
                {
                    dataRow = m_HistoryOfValues.NewRow();

                    dataRow["CodificaElemento"] = mdbClass.Code;
                    dataRow["Action"] = "CREATED";
                    dataRow["Key"] = GetKey(e.Row);
                    dataRow["FieldName"] = "";
                }
                else if (e.Row.RowState == DataRowState.Deleted)
                {
                    dataRow = m_HistoryOfValues.NewRow();

                    dataRow["CodificaElemento"] = mdbClass.Code;
                    dataRow["Action"] = "DELETED";
                    dataRow["Key"] = GetKey(e.Row);
                    dataRow["FieldName"] = "";
                }
                else if (e.Row.RowState == DataRowState.Modified)
                {
                    foreach (IMDBColumnVisualGroup visualGroup in mdbClass.Table.MetaProperties.ColumnVisualGroupArray)
                    {
                        foreach (IMDBColumn col in visualGroup.get_Columns(0))
                        {
                            string fieldName = col.Name;

                            Object origValue = e.Row[fieldName, DataRowVersion.Original];
                            Object currValue = e.Row[fieldName, DataRowVersion.Current];

                            if (!origValue.Equals(currValue))
                            {
                                dataRow = m_HistoryOfValues.NewRow();

                                dataRow["CodificaElemento"] = mdbClass.Code;
                                dataRow["Action"] = "MODIFIED";
                                dataRow["Key"] = GetKey(e.Row);
                                dataRow["FieldName"] = fieldName;
                                dataRow["OldValue"] = origValue;
                                dataRow["NewValue"] = currValue;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When an editor opens on a document column, its data source is replaced with a view of
        /// the catalog filtered to the documents whose KEY equals the focused record's catalog key,
        /// so only that record's documents can be chosen.
        /// </summary>
        public void View_ShownEditor(object sender, EventArgs e)
        {
            if (sender is ColumnView)
            {
                ColumnView columnView = (ColumnView)sender;
                IMDBColumn column = GetMDBColumnByFieldName(columnView.FocusedColumn.FieldName);
                if (column.MetaProperties.DataType == EMDBColumnMetaPropertyDataType.mpdtDocument)
                {
                    LookUpEdit editor = (LookUpEdit)columnView.ActiveEditor;
                    DataTable repositoryItemTable = (DataTable)editor.Properties.DataSource;
                    // https://supportcenter.devexpress.com/ticket/details/t606893/the-intermittent-crash-caused-by-wf-exception-in-adoboundlist-removelistchangedeventhandler-when
                    // Provo a creare una vista delle lookups per l'elemento specifico della riga corrente
                    m_DocCatDatasetClone = new DataView(repositoryItemTable);
                    DataRow row = columnView.GetDataRow(columnView.FocusedRowHandle);
                    m_DocCatDatasetClone.RowFilter = String.Format("[{0}] = '{1}'", m_DocCatKeyColumn, GetDocCatKey(row));
                    editor.Properties.DataSource = m_DocCatDatasetClone;
                }
            }
        }

        /// <summary>
        /// Disposes the filtered catalog view once the editor is hidden; it does nothing when no
        /// document editor was opened.
        /// </summary>
        public void View_HiddenEditor(object sender, EventArgs e)
        {
            if (m_DocCatDatasetClone != null)
            {
                m_DocCatDatasetClone.Dispose();
                m_DocCatDatasetClone = null;
            }
        }

        /// <summary>
        /// Takes new texts and formats from the localizer. Group rows and summaries read them on
        /// every call, while editors already built keep the null text they were given until
        /// SetupView runs again.
        /// </summary>
        public void OnLanguageChanged(Object sender, EventArgs args)
        {
            nullTextEdit = Manager.Localizer["nullText"];
            nullTextLookupEdit = Manager.Localizer["nullTextLookup"];
            groupingDateFormat = Manager.Localizer["groupingDateFormat"];
            summaryDateFormat = Manager.Localizer["summaryDateFormat"];
            summaryTimeFormat = Manager.Localizer["summaryTimeFormat"];
            summaryDateTimeFormat = Manager.Localizer["summaryDateTimeFormat"];
        }

        /// <summary>
        /// Fills the class's tooltip template from a row: [+Field] becomes the column's short
        /// description, [-Field] its raw value, and [Field] the lookup description when one
        /// matches, otherwise the raw value. With the template "Code [ID] - [Name]" and a row with
        /// ID 7 and Name Pump, the result is "Code 7 - Pump".
        /// </summary>
        public string ParseTooltipFields(DataRow row)
        {
            StringBuilder sb = new StringBuilder();
            int iPos = mdbClass.TooltipFields.IndexOf("[");
            int iEndPos = 0, iLastEndPos = 0;
            for (; iPos != -1; iPos = mdbClass.TooltipFields.IndexOf("[", iPos + 1))
            {
                iEndPos = mdbClass.TooltipFields.IndexOf("]", iPos + 1);
                // An opening bracket with no closing bracket ends the scan, and the rest of the
                // template is copied as it is.
                if (iEndPos == -1)
                    break;

                // Contenuto nelle parentesi quadre
                string contents = mdbClass.TooltipFields.Substring(iPos + 1, iEndPos - (iPos + 1));

                // An empty [] pair, or a column without metadata, is not replaced, so its text
                // stays in the output as written.
                if (!String.IsNullOrEmpty(contents))
                {
                    if (contents[0] == '+')
                    {
                        contents = contents.Substring(1);
                        IMDBColumn column = GetMDBColumnByFieldName(contents);
                        IMDBColumnMetaProperties meta = column.MetaProperties;
                        if (meta == null)
                            continue;

                        contents = meta.ShortDescription;
                    }
                    else
                    {
                        bool Logical = false;
                        if (contents[0] == '-')
                        {
                            Logical = true;
                            contents = contents.Substring(1);
                        }

                        IMDBColumn column = GetMDBColumnByFieldName(contents);
                        IMDBColumnMetaProperties meta = column.MetaProperties;
                        if (meta == null)
                            continue;

                        if (!Logical &&
                            (meta.GetLookupDataSource() != null ||
                            meta.DataType == EMDBColumnMetaPropertyDataType.mpdtDocument))
                        {

                            // Document columns have an empty lookup table, so they fall back to
                            // the raw value; a null cell matches the NULL row of a non-required
                            // lookup and shows its empty description.
                            DataTable lookupTable = lookupDataSet.Tables[contents];

                            bool badLookUp = true;
                            foreach (DataRow lookupRow in lookupTable.Rows)
                            {
                                if (lookupRow["CODICE"].ToString() == row[contents].ToString())
                                {
                                    contents = lookupRow["DESCRIZIONE"].ToString();
                                    badLookUp = false;
                                    break;
                                }
                            }
                            if (badLookUp == true)
                                contents = row[contents].ToString();
                        }
                        else
                        {
                            contents = row[contents].ToString();
                        }
                    }
                    sb.Append(mdbClass.TooltipFields.Substring(iLastEndPos, iPos - iLastEndPos));
                    sb.Append(contents);
                    // Moving the copy position past the closing bracket makes the next literal
                    // segment start right after this placeholder.
                    iLastEndPos = iEndPos + 1;
                }
            }
            sb.Append(mdbClass.TooltipFields.Substring(iLastEndPos));
            return sb.ToString();
        }

    }
}
