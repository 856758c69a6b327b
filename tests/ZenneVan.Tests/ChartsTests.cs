/*
 * Tests the chart features of Manager over a TestDatabase: the Chart item of a column's header
 * menu, charting the rows that pass both the SQL filter and the grid filter, and saving, listing,
 * renaming and deleting charts in [$$GraphList]. Each test opens its own TestDatabase, disposes
 * it, and loads ORDERS either as an MDB class or as an SQL expression. Private members of
 * GridView, DXMenuItem and GraphHelper are reached through reflection with the Inner flags. Menus
 * come from ColumnMenu, and GraphHelper buttons are pressed through Click.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.Utils.Menu;
using DevExpress.XtraCharts;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Views.Grid;
using Xunit;

namespace ZenneVan.Tests
{
	public class ChartsTests
	{
		/// <summary>
		/// The ORDERS table given as an SQL expression, so each theory runs once on the class and
		/// once on this query.
		/// </summary>
		const string OrdersSql = "select ID, NAME, AMOUNT, CATEGORY, NOTES from [ORDERS]";
		const BindingFlags Inner = BindingFlags.Instance | BindingFlags.NonPublic;

		/// <summary>
		/// Picks the source type from the text. StartsWith is case-sensitive, so only a source
		/// beginning with lowercase "select" loads as SQLExpression. For example, OrdersSql becomes
		/// an SQLExpression and "ORDERS" becomes an MDBClass.
		/// </summary>
		static Manager Load(TestDatabase a_Db, string a_Source)
		{
			return a_Db.Load(a_Source, a_Source.StartsWith("select") ? DataSourceType.SQLExpression : DataSourceType.MDBClass);
		}

		/// <summary>
		/// The view is fetched again on each call, so a test gets the form's current main view.
		/// </summary>
		static GridView MainView(TestDatabase a_Db)
		{
			return (GridView)a_Db.Manager.GetFormByHandle(a_Db.Form).Grid.MainView;
		}

		// A right click on the column's header: the items of the menu the view shows.
		static List<DXMenuItem> ColumnMenu(GridView a_View, string a_Field)
		{
			List<DXMenuItem> items = null;
			PopupMenuShowingEventHandler read = (s, e) => items = e.Menu.Items;
			a_View.PopupMenuShowing += read;
			// ShowColumnMenu is not public, so it is invoked by reflection. The handler copies
			// e.Menu.Items while the menu is being built and is then detached, so a later call
			// sees only its own menu. If the event is not raised, items stays null.
			typeof(GridView).GetMethod("ShowColumnMenu", Inner).Invoke(a_View, new object[] { a_View.Columns[a_Field], Point.Empty });
			a_View.PopupMenuShowing -= read;
			return items;
		}

		[Fact]
		public void ColumnMenu_OffersChartOnlyForColumnsThatAreNotLongText()
		{
			using(TestDatabase db = new TestDatabase())
			{
				Manager manager = db.Load("ORDERS");
				List<DXMenuItem> notes = ColumnMenu(MainView(db), "NOTES");
				// Opening NOTES's menu leaves the chart field name empty, while AMOUNT's menu sets
				// it to "AMOUNT".
				Assert.DoesNotContain(notes, i => i.Caption == Manager.m_Localizer["Chart"]);
				Assert.Equal("", manager.GetChartFieldName());

				// The Chart item is expected to be the menu's last item.
				DXMenuItem chart = ColumnMenu(MainView(db), "AMOUNT").Last();
				Assert.Equal(Manager.m_Localizer["Chart"], chart.Caption);
				Assert.Equal("AMOUNT", manager.GetChartFieldName());
			}
		}

		// The Chart item's click with a filter in SQL and one in the grid: the chart gets the rows
		// that match both, and the SQL filter alone is back afterwards.
		[Theory]
		[InlineData("ORDERS")]
		[InlineData(OrdersSql)]
		public void ChartItem_ChartsRowsOfBothFilters_ThenReloadsWithSqlFilter(string a_Source)
		{
			using(TestDatabase db = new TestDatabase())
			{
				Manager manager = Load(db, a_Source);
				string error;
				// The SQL filter alone gives 6 rows, the count checked after the chart closes. The
				// grid filter on CATEGORY narrows the charted rows to IDs 1, 4 and 6.
				manager.SetFilterSql("AMOUNT > 100 OR ID = 6");
				manager.LoadData(out error);
				MainView(db).ActiveFilterString = "[CATEGORY] = 'HW'";
				// Another form, showing its card view, does not change the chart's rows.
				db.AddForm(GridType.Card);

				List<int> charted = null;
				// The test depends on the Click call not returning while GraphHelper is open. A
				// WinForms Timer ticks only while messages are pumped, and it polls every 50 ms
				// for the open GraphHelper. It then reads the charted IDs from the GraphHelper's
				// DataTable and closes it; if none ever opens, charted stays null and the assert
				// fails.
				Timer timer = new Timer { Interval = 50 };
				timer.Tick += (s, e) =>
				{
					GraphHelper helper = Application.OpenForms.OfType<GraphHelper>().FirstOrDefault();
					if(helper == null) return;
					timer.Stop();
					charted = ((DataTable)helper.mainChartControl.DataSource).Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["ID"])).ToList();
					helper.Close();
				};
				timer.Start();
				DXMenuItem chart = ColumnMenu(MainView(db), "AMOUNT").Last();
				((EventHandler)typeof(DXMenuItem).GetField("Click", Inner).GetValue(chart))(chart, EventArgs.Empty);
				timer.Dispose();

				Assert.Equal(new[] { 1, 4, 6 }, charted);
				Assert.Equal("AMOUNT > 100 OR ID = 6", manager.GetFilterSql());
				Assert.Equal(6, manager.GetRowCount());
			}
		}

		/// <summary>
		/// One "name/view/argument/value" text per series, for example "Amounts/Bar/NAME/AMOUNT".
		/// </summary>
		static string[] Describe(ChartControl a_Chart)
		{
			return a_Chart.Series.Select(s => s.Name + "/" + s.ViewType + "/" + s.ArgumentDataMember + "/" + s.ValueDataMember).ToArray();
		}

		static T Field<T>(GraphHelper a_Helper, string a_Name)
		{
			return (T)typeof(GraphHelper).GetField(a_Name, Inner).GetValue(a_Helper);
		}

		static void Click(GraphHelper a_Helper, string a_Button)
		{
			TestDatabase.AnswerYes(() => Field<ToolStripButton>(a_Helper, a_Button).PerformClick());
		}

		// A chart saved from GraphHelper is stored as its XML alone and loads back the same series;
		// a copy saved under another chart's name overwrites that chart only.
		[Theory]
		[InlineData("ORDERS")]
		[InlineData(OrdersSql)]
		public void GraphHelper_SavesAndLoadsTheSameSeries_CopyOverwritesOnlyTheTarget(string a_Source)
		{
			using(TestDatabase db = new TestDatabase())
			{
				Manager manager = Load(db, a_Source);
				// "Other" exists beforehand, so the later save under that name must overwrite it.
				manager.SaveGraph("Other", "<Chart />");
				using(GraphHelper helper = new GraphHelper(manager))
				{
					helper.setDataTable((DataTable)manager.GetFormByHandle(db.Form).Grid.DataSource);
					helper.Show();
					Click(helper, "NewButton");
					Field<ToolStripTextBox>(helper, "NewGraphNameText").Text = "Orders chart";
					helper.mainChartControl.Series.Add(new Series("Amounts", ViewType.Bar) { ArgumentDataMember = "NAME", ValueDataMember = "AMOUNT" });
					helper.mainChartControl.Series.Add(new Series("Numbers", ViewType.Line) { ArgumentDataMember = "NAME", ValueDataMember = "ID" });
					string[] series = Describe(helper.mainChartControl);
					Click(helper, "SaveButton");
					string xml = manager.GetGraphXML("Orders chart");
					// instr gives 0 when the stored bytes hold no x'00', and SQLite integers come
					// back as long, hence 0L.
					Assert.Equal(0L, db.Scalar("SELECT instr(CAST(XML AS BLOB), x'00') FROM [$$GraphList] WHERE ShortDescription = 'Orders chart'"));
					Assert.Equal(series, Describe(helper.mainChartControl));

					Click(helper, "EditFromThisButton");
					Field<ToolStripTextBox>(helper, "NewGraphNameText").Text = "Other";
					Click(helper, "SaveButton");
					// Still exactly two names, so saving the copy as "Other" replaced that chart
					// instead of adding a third.
					Assert.Equal(new[] { "Orders chart", "Other" }, manager.GetGraphDescriptionList().OrderBy(d => d));
					Assert.Equal(xml, manager.GetGraphXML("Other"));
				}
			}
		}

		// Save, list, read, update and delete touch the charts of the loaded table only.
		[Theory]
		[InlineData("ORDERS")]
		[InlineData(OrdersSql)]
		public void Charts_AreKeptPerTable(string a_Source)
		{
			using(TestDatabase db = new TestDatabase())
			{
				// A chart named 'Shared' under CUSTOMERS, with the same description as one saved
				// below for the loaded table. The columns are TableName, ShortDescription and XML,
				// as the later queries use them.
				db.Execute("INSERT INTO [$$GraphList] VALUES ('CUSTOMERS', 'Shared', '<Chart Version=\"1\" />')");
				Manager manager = Load(db, a_Source);
				manager.LoadGraphList();
				manager.SaveGraph("Shared", "<Chart />");
				manager.SaveGraph("Other", "<Chart />");
				// The CUSTOMERS chart is absent, and the list keeps the order the charts were
				// saved in.
				Assert.Equal(new[] { "Shared", "Other" }, manager.GetGraphDescriptionList());

				manager.UpdateGraph("Shared", "<Chart Updated=\"1\" />");
				Assert.Equal("<Chart Updated=\"1\" />", manager.GetGraphXML("Shared"));
				manager.DeleteGraph("Shared");
				Assert.Equal(new[] { "Other" }, manager.GetGraphDescriptionList());
				Assert.Equal("", manager.GetGraphXML("Shared"));
				// The update and delete of "Shared" left the CUSTOMERS row as inserted.
				Assert.Equal("<Chart Version=\"1\" />", db.Scalar("SELECT XML FROM [$$GraphList] WHERE TableName = 'CUSTOMERS'"));
			}
		}

		// A rename while updating renames the chart of the loaded table, not a namesake elsewhere.
		[Theory]
		[InlineData("ORDERS")]
		[InlineData(OrdersSql)]
		public void RenameGraph_RenamesOnlyInTheLoadedTable(string a_Source)
		{
			using(TestDatabase db = new TestDatabase())
			{
				db.Execute("INSERT INTO [$$GraphList] VALUES ('CUSTOMERS', 'Sales', '<Chart />')");
				Manager manager = Load(db, a_Source);
				manager.SaveGraph("Sales", "<Chart Orders=\"1\" />");
				// The new name is the first argument and the old name the second.
				manager.RenameGraph("Sales 2024", "Sales");
				Assert.Equal(new[] { "Sales 2024" }, manager.GetGraphDescriptionList());
				Assert.Equal("<Chart Orders=\"1\" />", manager.GetGraphXML("Sales 2024"));
				Assert.Equal("Sales", db.Scalar("SELECT ShortDescription FROM [$$GraphList] WHERE TableName = 'CUSTOMERS'"));
			}
		}
	}
}
