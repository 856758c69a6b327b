/*
 * Tests that each view-state setter on Manager takes comma-separated names or name/value pairs,
 * drops names it does not know, and hands back a matching string from its getter. Every test
 * builds its own temporary demo database, loads a form through `TestDatabase.Load`, then checks
 * both the Manager getters and the DevExpress view behind the form. Tests run one at a time
 * because the helper assembly disables parallel runs.
 */
using System;
using System.IO;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Card;
using DevExpress.XtraGrid.Views.Grid;
using Xunit;

namespace ZenneVan.Tests
{
	public class ViewStateTests
	{
		/// <summary>
		/// `Load` makes the banded view the main view, so this cast works as long as a test has not
		/// switched the main view.
		/// </summary>
		static GridView Grid(TestDatabase a_Db) { return (GridView)a_Db.Manager.GetFormByHandle(a_Db.Form).Grid.MainView; }

		/// <summary>
		/// The same checks run once on a class code and once on an equivalent SQL expression.
		/// </summary>
		[Theory]
		[InlineData("ORDERS", DataSourceType.MDBClass)]
		[InlineData("select ID, NAME, CUSTOMER, AMOUNT from [ORDERS]", DataSourceType.SQLExpression)]
		public void HideSortGroup_RoundTripAsStrings_UnknownNamesSkipped(string a_Source, DataSourceType a_Type)
		{
			using(TestDatabase db = new TestDatabase())
			{
				Manager m = db.Load(a_Source, a_Type);
				m.SetHideColumns(db.Form, "NAME,NOPE");
				Assert.Equal("NAME", m.GetHideColumns(db.Form));
				// Sort data comes in name,direction pairs, so the unknown pair "NOPE,1" is dropped
				// whole and the first visible row carries the amount this sort puts first.
				m.SetSortData(db.Form, "AMOUNT,0,NOPE,1");
				Assert.Equal("AMOUNT,0", m.GetSortData(db.Form));
				Assert.Equal(3200.75, Grid(db).GetRowCellValue(0, "AMOUNT"));
				m.SetGroupData(db.Form, "CUSTOMER,NOPE");
				Assert.Equal("CUSTOMER", m.GetGroupData(db.Form));
				// Grouping by CUSTOMER puts it at the front of the sort string with direction 1,
				// and the earlier AMOUNT sort is kept behind it.
				Assert.Equal("CUSTOMER,1,AMOUNT,0", m.GetSortData(db.Form));
				Assert.Equal(3, Grid(db).RowCount);
			}
		}

		[Fact]
		public void HideBands_RoundTrip()
		{
			using(TestDatabase db = new TestDatabase())
			{
				Manager m = db.Load("ORDERS");
				m.SetHideBands(db.Form, "Details,Nope");
				Assert.Equal("Details", m.GetHideBands(db.Form));
			}
		}

		[Fact]
		public void Summaries_RoundTrip_WithFormatsByColumnType()
		{
			using(TestDatabase db = new TestDatabase())
			{
				Manager m = db.Load("ORDERS");
				// "NAME,Bogus" is dropped for its unknown summary kind, and the getter lists
				// ORDER_DATE before AMOUNT whatever order they were set in.
				m.SetTotalSummaryData(db.Form, "AMOUNT,Sum,ORDER_DATE,Max,NAME,Bogus");
				Assert.Equal("ORDER_DATE,Max,AMOUNT,Sum", m.GetTotalSummaryData(db.Form));
				GridView view = Grid(db);
				Assert.Equal("SUM={0:F2}", view.Columns["AMOUNT"].SummaryItem.DisplayFormat);
				Assert.Equal("MAX={0:d}", view.Columns["ORDER_DATE"].SummaryItem.DisplayFormat);
				m.SetGroupSummaryData(db.Form, "AMOUNT,Average");
				Assert.Equal("AMOUNT,Average", m.GetGroupSummaryData(db.Form));
			}
		}

		[Fact]
		public void GroupRows_ShowCaptionValueAndCount_DatesByDay()
		{
			using(TestDatabase db = new TestDatabase())
			{
				// Order 2 moves to an evening time on the same day as another order, so grouping
				// by day must count both in one group.
				db.Execute("UPDATE ORDERS SET ORDER_DATE = '2024-01-15 18:30:00' WHERE ID = 2");
				Manager m = db.Load("ORDERS");
				GridView view = Grid(db);
				m.SetGroupData(db.Form, "CUSTOMER");
				// Group rows have negative row handles, and -1 is the first of them.
				Assert.Equal("Customer: Rossi SpA (Count=2)", view.GetGroupRowDisplayText(-1));
				m.SetGroupData(db.Form, "ORDER_DATE");
				Assert.Equal(5, view.RowCount);
				string drawn = null;
				// A group row's text is built only while the group row is drawn, so the handler
				// keeps the first text it sees and the grid is sized and drawn to a bitmap to
				// trigger it.
				view.CustomDrawGroupRow += (s, e) => drawn = drawn ?? ((DevExpress.XtraGrid.Views.Grid.ViewInfo.GridGroupRowInfo)e.Info).GroupText;
				DevExpress.XtraGrid.GridControl grid = m.GetFormByHandle(db.Form).Grid;
				grid.Size = new System.Drawing.Size(800, 400);
				using(System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(800, 400)) grid.DrawToBitmap(bmp, new System.Drawing.Rectangle(0, 0, 800, 400));
				Assert.Equal("Order date: " + new DateTime(2024, 1, 15).ToString("G") + " (Count=2)", drawn);
			}
		}

		[Fact]
		public void FooterMenuSummary_GetsTheColumnTypeFormat()
		{
			using(TestDatabase db = new TestDatabase())
			{
				Manager m = db.Load("ORDERS");
				GridView view = Grid(db);
				// Setting the summary through the view's own non-public ApplySummary, not through
				// Manager, checks that Manager still reports it and gives it the format for the
				// column's type.
				typeof(GridView).GetMethod("ApplySummary", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
					.Invoke(view, new object[] { view.Columns["AMOUNT"], DevExpress.Data.SummaryItemType.Average });
				Assert.Equal("AMOUNT,Average", m.GetTotalSummaryData(db.Form));
				Assert.Equal("AVG={0:F2}", view.Columns["AMOUNT"].SummaryItem.DisplayFormat);
			}
		}

		[Fact]
		public void ExpandOnlyGroups_CollapsesTheInnermostLevel()
		{
			using(TestDatabase db = new TestDatabase())
			{
				Manager m = db.Load("ORDERS");
				m.SetGroupData(db.Form, "CUSTOMER,CATEGORY");
				m.ExpandOnlyGroups(db.Form);
				GridView view = Grid(db);
				// Three customer groups plus five category groups are visible, and the data rows
				// under the collapsed innermost level are not counted.
				Assert.Equal(3 + 5, view.RowCount);
				Assert.Equal(0, m.GetSelectedRowCount(db.Form));
			}
		}

		[Fact]
		public void ViewOperations()
		{
			using(TestDatabase db = new TestDatabase())
			{
				Manager m = db.Load("ORDERS");
				GridView view = Grid(db);
				int width = view.Columns["NAME"].Width;
				m.ApplayBestFit(db.Form, 77);
				Assert.NotEqual(width, view.Columns["NAME"].Width);
				// NOTES ends at exactly the width passed in, for both 77 and 333.
				Assert.Equal(77, view.Columns["NOTES"].Width);
				m.ApplayBestFit(db.Form, 333);
				Assert.Equal(333, view.Columns["NOTES"].Width);
				m.SetShowGroupingPanel(false);
				Assert.False(view.OptionsView.ShowGroupPanel);
				m.ColumnsCustomization(db.Form);
				Assert.True(view.CustomizationForm.TopMost);
				view.CustomizationForm.Close();
				m.SetFormWidth(db.Form, 640);
				m.SetFormHeight(db.Form, 320);
				Assert.Equal(640, m.GetFormByHandle(db.Form).Width);
				Assert.Equal(320, m.GetFormByHandle(db.Form).Height);
				view.SelectAll();
				Assert.Equal(6, m.GetSelectedRowCount(db.Form));
				string file = Path.GetTempFileName();
				m.SaveLayout(db.Form, file);
				// The saved layout is XML text, and any byte-order mark is trimmed before the
				// first character is checked.
				Assert.StartsWith("<", File.ReadAllText(file).TrimStart('\uFEFF'));
				File.Delete(file);
			}
		}

		[Fact]
		public void CardView_CaptionFromTheMessages()
		{
			using(TestDatabase db = new TestDatabase())
			{
				Manager m = db.Load("ORDERS");
				m.SetMainView(db.Form, GridType.Card);
				CardView card = (CardView)m.GetFormByHandle(db.Form).Grid.MainView;
				// The card caption format is read from the localized messages and must keep a {0}
				// placeholder.
				Assert.Equal(Manager.Localizer["cardCaptionFormat"], card.CardCaptionFormat);
				Assert.Contains("{0}", card.CardCaptionFormat);
			}
		}
	}
}
