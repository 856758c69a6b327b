/*
 * Checks how the main grid view filters rows. Text typed into the auto-filter row becomes column
 * criteria, and the rows the view then shows are compared with the rows LoadData returns when the
 * same criteria go to SetFilterSql as a WHERE clause. Other cases cover saving column filters to
 * [$$ZenneVanFilters] and reading them back with LoadFilters, and saving, restoring and erasing a
 * filter layout in a named history table. Each case builds a TestDatabase, loads ORDERS or an SQL
 * expression, and reaches the grid through GetFormByHandle(db.Form).
 */
using System;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using Xunit;

namespace ZenneVan.Tests
{
	public class FiltersTests
	{
		/// <summary>
		/// Looks the view up again on each call, so it follows whatever view the form holds at that
		/// moment. The cast accepts the banded main view, because BandedGridView derives from
		/// GridView.
		/// </summary>
		static GridView View(TestDatabase a_Db)
		{
			return (GridView)a_Db.Manager.GetFormByHandle(a_Db.Form).Grid.MainView;
		}

		// The order numbers of the rows the view shows.
		static int[] Ids(GridView a_View)
		{
			// Data rows have handles 0 to DataRowCount - 1 in display order, so the result
			// reflects the active filter and sort. Group rows have negative handles and are not
			// read.
			return Enumerable.Range(0, a_View.DataRowCount).Select(i => Convert.ToInt32(a_View.GetRowCellValue(i, "ID"))).ToArray();
		}

		/// <summary>
		/// Writing into the auto-filter row cell makes the grid build a column filter, as if a user
		/// had typed there. The column must exist under that field name.
		/// </summary>
		static void Type(GridView a_View, string a_Field, object a_Value)
		{
			a_View.SetRowCellValue(GridControl.AutoFilterRowHandle, a_View.Columns[a_Field], a_Value);
		}

		// The rows LoadData reads with the view's filter as the SQL filter.
		static int[] IdsThroughSql(TestDatabase a_Db)
		{
			string error;
			// The criteria are turned into a WHERE clause before the view filter is cleared.
			// Clearing first would pass an empty filter to SetFilterSql.
			a_Db.Manager.SetFilterSql(CriteriaToWhereClauseHelper.GetDataSetWhere(View(a_Db).ActiveFilterCriteria));
			// With the view filter left in place it would still hide rows after the reload, and
			// matching IDs would prove nothing about the SQL filter.
			View(a_Db).ActiveFilterString = "";
			// The out message appears in the assertion output if LoadData returns false.
			Assert.True(a_Db.Manager.LoadData(out error), error);
			return Ids(View(a_Db));
		}

		[Fact]
		public void SetFilterSql_NextLoadDataReadsOnlyMatchingRows()
		{
			using(TestDatabase db = new TestDatabase())
			{
				Manager manager = db.Load("ORDERS");
				manager.SetFilterSql("AMOUNT > 500");
				Assert.Equal("AMOUNT > 500", manager.GetFilterSql());
				// The row count is still 6 because the SQL filter only takes effect on the next
				// LoadData.
				Assert.Equal(6, manager.GetRowCount());
				string error;
				Assert.True(manager.LoadData(out error), error);
				Assert.Equal(new[] { 1, 3, 4, 5 }, Ids(View(db)));
			}
		}

		[Fact]
		public void AutoFilterRow_TypedTextFiltersByPrefix_SameRowsAsSql()
		{
			using(TestDatabase db = new TestDatabase())
			{
				db.Load("ORDERS");
				GridView view = View(db);
				// Lower-case 's' here and upper-case 'S' in the history case select the same rows,
				// 3 and 5, so the prefix match ignores case.
				Type(view, "NAME", "s");
				Assert.Equal("[NAME] Like 's%'", view.Columns["NAME"].FilterInfo.FilterString);
				// The display text uses the column caption, not the field name.
				Assert.Equal("[Name] ~ 's'", view.Columns["NAME"].FilterInfo.DisplayText);
				Assert.Equal(new[] { 3, 5 }, Ids(view));
				Assert.Equal(new[] { 3, 5 }, IdsThroughSql(db));
			}
		}

		[Fact]
		public void AutoFilterRow_EqualsForCheckDateLookupImageCombo_AndColumnOption()
		{
			using(TestDatabase db = new TestDatabase())
			{
				db.Load("ORDERS");
				GridView view = View(db);
				view.Columns["ID"].ColumnEdit = new RepositoryItemCheckEdit();
				view.Columns["CATEGORY"].ColumnEdit = new RepositoryItemImageComboBox();
				// Even with Like set here, the image combo editor makes CATEGORY compare with '=',
				// as the expected filter string shows.
				view.Columns["CATEGORY"].OptionsFilter.AutoFilterCondition = AutoFilterCondition.Like;
				view.Columns["NAME"].OptionsFilter.AutoFilterCondition = AutoFilterCondition.Equals;
				Type(view, "ID", "1");
				Type(view, "CATEGORY", "HW");
				Type(view, "NAME", "Laptops");
				// Parentheses are stripped so that only the operators and the order of the three
				// conditions are compared. That order is ID, NAME, CATEGORY, not the order in
				// which they were typed.
				Assert.Equal("[ID] = 1 And [NAME] = 'Laptops' And [CATEGORY] = 'HW'", view.ActiveFilterString.Replace("(", "").Replace(")", ""));
				view.ActiveFilterString = "";
				// A lookup column filters on its key: the text '2' becomes the number 2 in the
				// criteria, while the display text shows the looked-up customer name.
				Type(view, "CUSTOMER", "2");
				Type(view, "ORDER_DATE", new DateTime(2024, 3, 28));
				Assert.Equal("[Customer] = 'Bianchi Srl'", view.Columns["CUSTOMER"].FilterInfo.DisplayText);
				Assert.Equal("[CUSTOMER] = 2 And [ORDER_DATE] = #2024-03-28#", view.ActiveFilterString);
				// Only order 5 has customer 2 on that date, and the SQL path returns the same
				// single row.
				Assert.Equal(new[] { 5 }, Ids(view));
				Assert.Equal(new[] { 5 }, IdsThroughSql(db));
			}
		}

		[Fact]
		public void AutoFilterRow_DisplayTextModeForcesLike_EmptyValueClears()
		{
			using(TestDatabase db = new TestDatabase())
			{
				db.Load("ORDERS");
				GridView view = View(db);
				// In DisplayText mode the lookup is matched by its shown text with Like. So 'bian'
				// finds the rows whose customer is shown as Bianchi Srl, 2 and 5.
				view.Columns["CUSTOMER"].FilterMode = ColumnFilterMode.DisplayText;
				Type(view, "CUSTOMER", "bian");
				Assert.Equal("[CUSTOMER] Like 'bian%'", view.Columns["CUSTOMER"].FilterInfo.FilterString);
				Assert.Equal(new[] { 2, 5 }, Ids(view));
				// An empty value removes the column filter altogether, and all 6 rows come back.
				Type(view, "CUSTOMER", "");
				Assert.Equal(ColumnFilterType.None, view.Columns["CUSTOMER"].FilterInfo.Type);
				Assert.Equal(6, view.DataRowCount);
			}
		}

		[Fact]
		public void SaveFilters_InsertsUpdatesDeletes_LoadFiltersPutsThemBack()
		{
			using(TestDatabase db = new TestDatabase())
			{
				Manager manager = db.Load("ORDERS");
				GridView view = View(db);
				Type(view, "NAME", "S");
				Type(view, "CUSTOMER", 2);
				manager.SaveFilters(db.Form);
				// A second save with the same filters updates the stored rows instead of adding
				// more, as the single entry per field below shows.
				manager.SaveFilters(db.Form);
				// The stored filters are read with the reader closed: another connection can write.
				db.Execute("UPDATE ORDERS SET AMOUNT = 90 WHERE ID = 6");
				// group_concat joins the stored rows of this data source, one 'field=filter;'
				// piece each.
				Assert.Equal("NAME=[NAME] Like 'S%';CUSTOMER=[CUSTOMER] = 2;", db.Scalar(
					"select group_concat(FieldName || '=' || Filter || ';', '') from [$$ZenneVanFilters] where DataSource = 'ORDERS'"));
				Type(view, "NAME", "O");
				// Setting CUSTOMER to null clears its filter, so the save below deletes its row
				// and updates the NAME row to the new prefix.
				Type(view, "CUSTOMER", null);
				manager.SaveFilters(db.Form);
				// This query has no DataSource condition: after the delete, the whole table holds
				// just the NAME row.
				Assert.Equal("NAME=[NAME] Like 'O%';", db.Scalar(
					"select group_concat(FieldName || '=' || Filter || ';', '') from [$$ZenneVanFilters]"));
				view.ActiveFilterString = "";
				// Only the NAME filter is restored, and order 2 is the one row whose name starts
				// with 'O'.
				manager.LoadFilters(db.Form);
				Assert.Equal("[NAME] Like 'O%'", view.ActiveFilterString);
				Assert.Equal(new[] { 2 }, Ids(view));
			}
		}

		[Fact]
		public void SaveFilters_CreatesMissingFilterTable()
		{
			using(TestDatabase db = new TestDatabase())
			{
				// The table is dropped before Load so that SaveFilters has to create it.
				db.Execute("DROP TABLE [$$ZenneVanFilters]");
				Manager manager = db.Load("ORDERS");
				Type(View(db), "NAME", "K");
				manager.SaveFilters(db.Form);
				Assert.Equal("[NAME] Like 'K%'", db.Scalar("select Filter from [$$ZenneVanFilters] where DataSource = 'ORDERS' and FieldName = 'NAME'"));
			}
		}

		[Fact]
		public void FilterHistory_KeepsLastFilterBlock_LoadRestores_EraseClears()
		{
			using(TestDatabase db = new TestDatabase())
			{
				Manager manager = db.Load("ORDERS");
				GridView view = View(db);
				Type(view, "NAME", "O");
				manager.SaveFilterHistory(db.Form, "FILTERS1");
				view.ActiveFilterString = "";
				Type(view, "NAME", "S");
				// The second save to the same history table replaces the first, leaving one row
				// whose Blocco holds the newer 'S' filter.
				manager.SaveFilterHistory(db.Form, "FILTERS1");
				Assert.Equal(1L, db.Scalar("select count(*) from FILTERS1"));
				Assert.StartsWith("<property name=\"ActiveFilterString\">[NAME] Like 'S%'</property>", (string)db.Scalar("select Blocco from FILTERS1"));
				view.ActiveFilterString = "";
				// Restoring the layout brings back the 'S' prefix filter, so rows 3 and 5
				// reappear.
				manager.LoadFilterHistory(db.Form, "FILTERS1");
				Assert.Equal(new[] { 3, 5 }, Ids(view));
				// EraseFilters clears the view filter, so the empty filter string and all 6 rows
				// follow.
				manager.EraseFilters(db.Form);
				Assert.Equal("", view.ActiveFilterString);
				Assert.Equal(6, view.DataRowCount);
			}
		}

		// The long layout of an SQL expression with many columns is saved, reloaded and erased whole.
		[Fact]
		public void FilterHistory_SqlExpressionWithLongLayout_ReloadsAndErases()
		{
			using(TestDatabase db = new TestDatabase())
			{
				// Sixty aliases of NAME, N0 to N59, each add a column, which lengthens the saved
				// layout.
				string columns = string.Join(", ", Enumerable.Range(0, 60).Select(i => "NAME AS N" + i));
				Manager manager = db.Load("select ID, NAME, " + columns + " from [ORDERS]", DataSourceType.SQLExpression);
				GridView view = View(db);
				Type(view, "NAME", "S");
				manager.SaveFilterHistory(db.Form, "FILTERS2");
				view.ActiveFilterString = "";
				manager.LoadFilterHistory(db.Form, "FILTERS2");
				Assert.Equal(new[] { 3, 5 }, Ids(view));
				manager.EraseFilters(db.Form);
				Assert.Equal(6, view.DataRowCount);
			}
		}
	}
}
