/*
 * Checks row operations through the Manager. They include reading the focused and selected rows,
 * locating a row by key, keeping the record when the view changes, tooltips and lookup texts.
 * Adding, editing and deleting rows are checked with their entries in [$$HistoryOfValues], along
 * with the cell editor, undo and failed saves, read-only SQL expressions and the events passed to
 * the host. Each case loads ORDERS, or a query, into a TestDatabase and works on the grid of
 * db.Form.
 */
using System;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using Xunit;

namespace ZenneVan.Tests
{
	public class RowsTests
	{
		/// <summary>
		/// Cast to ColumnView, so the helper works whether the form shows a banded or a card view.
		/// </summary>
		static ColumnView MainView(TestDatabase a_Db) { return (ColumnView)a_Db.Manager.GetFormByHandle(a_Db.Form).Grid.MainView; }

		static void Raise(Control a_Control, string a_Method, EventArgs a_Args)
		{
			// Invoking the protected On method by reflection runs the grid's override, as if
			// Windows had sent the message, without a visible window.
			typeof(Control).GetMethod(a_Method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(a_Control, new object[] { a_Args });
		}

		[Fact]
		public void ReadingRows_CurrentSelectedAndLocate()
		{
			using(TestDatabase db = new TestDatabase())
			{
				Manager m = db.Load("ORDERS");
				object value = null;
				// The value comes back through the ref argument, and the return value reports
				// success.
				Assert.True(m.GetCurrentRowFieldValue(db.Form, "NAME", ref value));
				Assert.Equal("Laptops", value);
				Assert.Equal(1, m.GetSelectedRowCount(db.Form));
				Assert.Equal("Laptops", m.GetSelectedRowValue(db.Form, 0, "NAME"));
				// Index 1 is past the single selected row and gives null.
				Assert.Null(m.GetSelectedRowValue(db.Form, 1, "NAME"));
				// The key is passed as a long, the type the ID values read back as in these cases.
				Assert.True(m.LocateRow(db.Form, new object[] { 4L }));
				Assert.True(m.GetCurrentRowFieldValue(db.Form, "NAME", ref value));
				Assert.Equal("Monitors", value);
				// A key that no row has makes LocateRow return false.
				Assert.False(m.LocateRow(db.Form, new object[] { 99L }));
			}
		}

		[Fact]
		public void SetMainView_KeepsTheFocusedRecord()
		{
			using(TestDatabase db = new TestDatabase())
			{
				Manager m = db.Load("ORDERS");
				m.LocateRow(db.Form, new object[] { 3L });
				// Switching to the card view keeps the focus on the record located above.
				m.SetMainView(db.Form, GridType.Card);
				object value = null;
				m.GetCurrentRowFieldValue(db.Form, "ID", ref value);
				Assert.Equal(3L, value);
			}
		}

		[Fact]
		public void Tooltip_FromTheClassTooltipFields()
		{
			using(TestDatabase db = new TestDatabase())
			{
				Manager m = db.Load("ORDERS");
				// The grid of a second form has its tooltips as well.
				GridControl grid = m.GetFormByHandle(db.AddForm(GridType.Banded)).Grid;
				// The grid is given a size so that rows are laid out under the mouse point used
				// below.
				grid.Size = new Size(800, 400);
				string text = null;
				grid.ToolTipController.GetActiveObjectInfo += (s, e) => text = e.Info == null ? null : e.Info.Text;
				// The text combines a caption with the row's name and, in brackets, its customer.
				Raise(grid, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 10, 130, 0));
				Assert.Equal("Name: Office licences (Bianchi Srl)", text);
			}
		}

		[Fact]
		public void Lookups_TagboxAndDocuments_ShowTheirTexts()
		{
			using(TestDatabase db = new TestDatabase())
			{
				db.Load("ORDERS");
				ColumnView view = MainView(db);
				Assert.Equal("Rossi SpA", view.GetRowCellDisplayText(0, view.Columns["CUSTOMER"]));
				// TAGBOX values are shown as their descriptions joined by '; '.
				Assert.Equal("Export; Urgent", view.GetRowCellDisplayText(0, view.Columns["TAGS"]));
				Assert.Equal("/srv/docs/orders/1/invoice.pdf", view.GetRowCellDisplayText(0, view.Columns["DOCUMENT"]));
				DataTable categories = (DataTable)((DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit)view.Columns["CATEGORY"].ColumnEdit).DataSource;
				// The category lookup starts with a row whose code is DBNull.
				Assert.True(categories.Rows[0]["CODICE"] is DBNull);
				db.Execute("UPDATE CATEGORIES SET DESCRIZIONE = 'Devices' WHERE CODICE = 'HW'");
				string error;
				// RefreshLookupTable reads the changed description again, so the grid shows the
				// new text.
				Assert.True(db.Manager.RefreshLookupTable("CATEGORY", out error));
				Assert.Equal("Devices", view.GetRowCellDisplayText(0, view.Columns["CATEGORY"]));

				// The TAGBOX values of a row whose text key holds an apostrophe.
				db.Execute("CREATE TABLE PARTS (CODE VARCHAR(10) NOT NULL PRIMARY KEY, TAGS VARCHAR(100)); INSERT INTO PARTS VALUES ('O''RING', 'GIFT');" +
					"INSERT INTO [$$MDBClasses] (Code, TableName) VALUES ('PARTS', 'PARTS'); INSERT INTO [$$MDBVisualGroups] (TableName, Name) VALUES ('PARTS', 'Part');" +
					"INSERT INTO [$$MDBColumns] (TableName, ColumnName, VisualGroup, Position, DataType, Length, VisualizationType, LookupQuery, LookupTable) VALUES" +
					" ('PARTS', 'CODE', 'Part', 1, 'Text', 10, '', NULL, NULL), ('PARTS', 'TAGS', 'Part', 2, 'Text', 100, 'TAGBOX', 'SELECT CODICE, DESCRIZIONE FROM TAGS', 'TAGS');" +
					"INSERT INTO [$$MultiSelect] (NomeTabella, NomeCampo, FromKey, ToKey) VALUES ('PARTS', 'TAGS', 'O''RING', 'GIFT'), ('PARTS', 'TAGS', 'O''RING', 'URG');");
				// Loading PARTS moves db.Form to the new form, which MainView then reads.
				db.Load("PARTS");
				Assert.Equal("Gift wrap; Urgent", MainView(db).GetRowCellDisplayText(0, MainView(db).Columns["TAGS"]));
			}
		}

		[Fact]
		public void AddNewRow_GetsDefaults_RequiredColumnRefused_ThenSavedWithHistory()
		{
			using(TestDatabase db = new TestDatabase())
			{
				Manager m = db.Load("ORDERS");
				m.EnableEdit(db.Form, true);
				int changed = 0;
				// The counter shows how many times the host hears of a write.
				m.DataSourceChanged += () => changed++;
				m.AddNewRow(db.Form);
				object value = null;
				m.GetCurrentRowFieldValue(db.Form, "ID", ref value);
				// The new row gets the next ID after the 6 stored ones, and CUSTOMER starts at 1.
				Assert.Equal(7L, value);
				m.GetCurrentRowFieldValue(db.Form, "CUSTOMER", ref value);
				Assert.Equal(1L, value);
				string error;
				Assert.True(m.SaveRecord(db.Form, false, out error));
				// SaveRecord returns true, but the row with NAME still empty is not written, so
				// the table still has 6 rows.
				Assert.Equal(6L, db.Scalar("SELECT COUNT(*) FROM ORDERS"));
				m.SetCurrentRowFieldValue(db.Form, "NAME", "Mice");
				Assert.True(m.SaveRecord(db.Form, false, out error));
				Assert.Equal("Mice", db.Scalar("SELECT NAME FROM ORDERS WHERE ID = 7"));
				// One event in total over both saves, raised for the insert that was written.
				Assert.Equal(1, changed);
				// The history stores the key as text.
				Assert.Equal("7", db.Scalar("SELECT [Key] FROM [$$HistoryOfValues] WHERE Action = 'CREATED'"));
			}
		}

		[Fact]
		public void EditAndDelete_WriteHistory()
		{
			using(TestDatabase db = new TestDatabase())
			{
				// A column hidden by the metadata is read as well, so its row can be saved.
				db.Execute("UPDATE [$$MDBColumns] SET Visible = 0 WHERE ColumnName = 'NOTES'");
				Manager m = db.Load("ORDERS");
				m.EnableEdit(db.Form, true);
				// Row 1 is focused after loading, so its NAME changes from Laptops.
				m.SetCurrentRowFieldValue(db.Form, "NAME", "Notebooks");
				// Leaving the edited row saves it and focuses the row asked for.
				Assert.True(m.LocateRow(db.Form, new object[] { 2L }));
				object value = null;
				m.GetCurrentRowFieldValue(db.Form, "ID", ref value);
				Assert.Equal(2L, value);
				// Only the edited cell is logged, not the TAGBOX values joined while loading.
				Assert.Equal("NAME|Laptops|Notebooks", db.Scalar("SELECT group_concat(FieldName || '|' || OldValue || '|' || NewValue) FROM [$$HistoryOfValues] WHERE Action = 'MODIFIED'"));
				// The hidden NOTES value is kept when the row is written back.
				Assert.Equal("Two units, delivery by courier", db.Scalar("SELECT NOTES FROM ORDERS WHERE ID = 1"));
				string error;
				// The focused row 2 is marked as deleted and written only by the forced save that
				// follows.
				m.DeleteSelectedRows(db.Form);
				Assert.True(m.SaveRecord(db.Form, true, out error));
				Assert.Equal(0L, db.Scalar("SELECT COUNT(*) FROM ORDERS WHERE ID = 2"));
				Assert.Equal("2", db.Scalar("SELECT [Key] FROM [$$HistoryOfValues] WHERE Action = 'DELETED'"));
			}
		}

		[Fact]
		public void CellEditor_IsEditingUntilClosed_ValueKept()
		{
			using(TestDatabase db = new TestDatabase())
			{
				Manager m = db.Load("ORDERS");
				m.EnableEdit(db.Form, true);
				ColumnView view = MainView(db);
				view.FocusedColumn = view.Columns["NAME"];
				view.ShowEditor();
				Assert.True(m.IsEditing(db.Form));
				view.EditingValue = "Tablets";
				// CloseEditor posts the edited value to the row before the editor closes.
				m.CloseEditor(db.Form);
				Assert.False(m.IsEditing(db.Form));
				object value = null;
				m.GetCurrentRowFieldValue(db.Form, "NAME", ref value);
				Assert.Equal("Tablets", value);
			}
		}

		[Fact]
		public void DocumentEditor_ListsTheDocumentsOfTheRow()
		{
			using(TestDatabase db = new TestDatabase())
			{
				Manager m = db.Load("ORDERS");
				m.EnableEdit(db.Form, true);
				ColumnView view = MainView(db);
				view.FocusedColumn = view.Columns["DOCUMENT"];
				view.ShowEditor();
				DataView documents = (DataView)((DevExpress.XtraEditors.LookUpEdit)view.ActiveEditor).Properties.DataSource;
				// The editor's list is a DataView over the focused row's documents, two for order
				// 1.
				Assert.Equal(2, documents.Count);
				m.CloseEditor(db.Form);
			}
		}

		[Fact]
		public void UndoChanges_RejectsPendingEdits()
		{
			using(TestDatabase db = new TestDatabase())
			{
				Manager m = db.Load("ORDERS");
				DataTable table = (DataTable)m.GetFormByHandle(db.Form).Grid.DataSource;
				// The change is made straight in the DataTable, with no editor involved.
				table.Rows[0]["NAME"] = "Changed";
				m.UndoChanges(db.Form);
				Assert.Equal("Laptops", table.Rows[0]["NAME"]);
			}
		}

		[Fact]
		public void FailedForcedSave_ReturnsMessageAndRejectsChanges()
		{
			using(TestDatabase db = new TestDatabase())
			{
				Manager m = db.Load("ORDERS");
				DataTable table = (DataTable)m.GetFormByHandle(db.Form).Grid.DataSource;
				table.Rows[0]["NAME"] = DBNull.Value;
				string error;
				// A forced save that violates NOT NULL returns false with the database message,
				// and the pending change is rejected, bringing back Laptops.
				Assert.False(m.SaveRecord(db.Form, true, out error));
				Assert.Contains("NOT NULL", error);
				Assert.Equal("Laptops", table.Rows[0]["NAME"]);
			}
		}

		[Fact]
		public void SqlExpression_IsReadOnly()
		{
			using(TestDatabase db = new TestDatabase())
			{
				Manager m = db.Load("select ID, NAME from [ORDERS]", DataSourceType.SQLExpression);
				// A query's columns are read-only and SaveRecord refuses with a fixed message.
				Assert.True(MainView(db).Columns["NAME"].OptionsColumn.ReadOnly);
				string error;
				Assert.False(m.SaveRecord(db.Form, false, out error));
				Assert.Equal("not possible to edit data", error);
			}
		}

		[Fact]
		public void Events_ReachTheHost()
		{
			using(TestDatabase db = new TestDatabase())
			{
				Manager m = db.Load("ORDERS");
				int doubleClick = 0, selection = 0, focus = 0;
				m.DoubleClick += () => doubleClick++;
				m.SelectionChanged += () => selection++;
				m.FocusedRowChanged += () => focus++;
				GridControl grid = m.GetFormByHandle(db.Form).Grid;
				Raise(grid, "OnDoubleClick", EventArgs.Empty);
				// Moving to order 5 raises exactly one focus change; selection may fire more than
				// once, so only one or more is required.
				m.LocateRow(db.Form, new object[] { 5L });
				Assert.Equal(1, doubleClick);
				Assert.Equal(1, focus);
				Assert.True(selection > 0);
			}
		}
	}
}
