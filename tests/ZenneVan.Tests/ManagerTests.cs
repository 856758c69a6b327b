/*
 * Checks the Manager's forms and loading. A handle from CreateForm resolves to an MDBForm until
 * DeleteForm disposes that form. A metadata class or a bracketed SQL expression gives bands,
 * columns and rows, and an unknown class fails with a message. The main view can switch between
 * card and banded, and ClearData and Clear remove rows, then forms and structure.
 */
using System.Linq;
using DevExpress.XtraGrid.Views.BandedGrid;
using Xunit;

namespace ZenneVan.Tests
{
	public class ManagerTests
	{
		[Fact]
		public void CreateForm_GetFormByHandle_DeleteForm()
		{
			Manager manager = new Manager();
			long handle = manager.CreateForm();
			MDBForm form = manager.GetFormByHandle(handle);
			Assert.NotNull(form);
			manager.DeleteForm(handle);
			Assert.Null(manager.GetFormByHandle(handle));
			// DeleteForm disposes the form as well as dropping its handle.
			Assert.True(form.IsDisposed);
		}

		[Fact]
		public void MetadataClass_LoadsBandsCaptionsAndRows()
		{
			using(TestDatabase db = new TestDatabase())
			{
				Manager manager = db.Load("ORDERS");
				BandedGridView view = (BandedGridView)manager.GetFormByHandle(db.Form).Grid.MainView;
				// Band and column captions come from the class metadata, not from the field names.
				Assert.Equal(new[] { "Order", "Details" }, view.Bands.Select(b => b.Caption).ToArray());
				Assert.Equal("Order no.", view.Columns["ID"].Caption);
				Assert.Equal(6, manager.GetRowCount());
				Assert.Equal(6, view.DataRowCount);
				Assert.Equal("ORDERS", manager.GetClassIdOrExpression());
			}
		}

		[Fact]
		public void SqlExpression_TakesTableNameFromBracketsAndColumnsFromQuery()
		{
			using(TestDatabase db = new TestDatabase())
			{
				const string sql = "select ID, NAME from [ORDERS]";
				Manager manager = db.Load(sql, DataSourceType.SQLExpression);
				BandedGridView view = (BandedGridView)manager.GetFormByHandle(db.Form).Grid.MainView;
				Assert.Equal(new[] { "ID", "NAME" }, view.Columns.Select(c => c.FieldName).ToArray());
				// The DataTable is named after the bracketed table in the query.
				Assert.Equal("ORDERS", manager.GetFormByHandle(db.Form).Grid.DataSource is System.Data.DataTable t ? t.TableName : null);
				Assert.Equal(6, manager.GetRowCount());
				Assert.Equal(sql, manager.GetClassIdOrExpression());
			}
		}

		[Fact]
		public void LoadStructure_UnknownClass_ReturnsFalseWithMessage()
		{
			using(TestDatabase db = new TestDatabase())
			{
				string error;
				// LoadStructure returns false and names the missing class in its message rather
				// than throwing.
				Assert.False(db.Manager.LoadStructure(0, db.ConnectionString, DataSourceType.MDBClass, "NOPE", out error));
				Assert.Contains("NOPE", error);
			}
		}

		[Fact]
		public void SetMainView_SwitchesCardAndBanded()
		{
			using(TestDatabase db = new TestDatabase())
			{
				Manager manager = db.Load("ORDERS");
				Assert.Equal(GridType.Banded, manager.GetMainView(db.Form));
				manager.SetMainView(db.Form, GridType.Card);
				Assert.Equal(GridType.Card, manager.GetMainView(db.Form));
				manager.SetMainView(db.Form, GridType.Banded);
				Assert.Equal(GridType.Banded, manager.GetMainView(db.Form));
			}
		}

		[Fact]
		public void ClearData_EmptiesRows_Clear_DropsFormsDataAndStructure()
		{
			using(TestDatabase db = new TestDatabase())
			{
				Manager manager = db.Load("ORDERS");
				// ClearData empties the rows but keeps the form; Clear removes the form as well
				// and resets the class to an empty string.
				manager.ClearData();
				Assert.Equal(0, manager.GetRowCount());
				manager.Clear();
				Assert.Null(manager.GetFormByHandle(db.Form));
				Assert.Equal("", manager.GetClassIdOrExpression());
			}
		}
	}
}
