/*
 * Covers localisation, skins, version text, message lookup and the behaviour of the project's grid
 * view extensions. SetLanguage, Localizer and XmlLocalizer supply texts to the grid and the host.
 * SetStyle switches the skin of every form, and GridHelper finds columns and bands. Other cases
 * check that view size properties are clamped, obsolete option flags apply only inside
 * BeginInit/EndInit, customization form bounds are adjusted, and FocusedColumn and LeftCoord
 * behave as expected. xUnit creates and disposes an instance for each case, so Dispose puts back
 * the UI culture and the default skin that a case may change.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Threading;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Card;
using DevExpress.XtraGrid.Views.Grid;
using Xunit;

#pragma warning disable 618

namespace ZenneVan.Tests
{
	public class LanguageAndClassesTests : IDisposable
	{
		/// <summary>
		/// Captured when the instance is built, before the case runs, so Dispose restores the
		/// culture the XmlLocalizer case sets on the thread.
		/// </summary>
		readonly CultureInfo m_UICulture = Thread.CurrentThread.CurrentUICulture;

		public void Dispose()
		{
			Thread.CurrentThread.CurrentUICulture = m_UICulture;
			// SetStyle changes the shared default look and feel. Resetting it keeps later cases
			// from painting with another skin.
			DevExpress.LookAndFeel.UserLookAndFeel.Default.SkinName = "(Default)";
		}

		// A grid view that counts its layout passes.
		class CountingView : GridView
		{
			/// <summary>
			/// Each property case compares this counter before and after one assignment, so only
			/// the passes caused by that assignment are counted.
			/// </summary>
			public int Passes;
			public override void LayoutChanged() { Passes++; base.LayoutChanged(); }
		}

		static BandedGridView Banded(Manager a_Manager, long a_Form)
		{
			// Takes the first banded view among all the grid's views, whether or not it is the
			// main view, since SetupView also creates a card view.
			return a_Manager.GetFormByHandle(a_Form).Grid.Views.OfType<BandedGridView>().First();
		}

		// The host's order: the provider exists (LoadStructure), SetLanguage, then SetupView makes the columns.
		[Theory]
		[InlineData("I", "Record N. {0}", "(nessuno)", "Codice", "Dati", "Grafico")]
		[InlineData("E", "Record No. {0}", "(none)", "Code", "Data", "Chart")]
		[InlineData("D", "Datensatz Nr. {0}", "(keine)", "Code", "Daten", "Diagramm")]
		[InlineData("P", "Registro N.º {0}", "(nenhum)", "Código", "Dados", "Gráfico")]
		[InlineData("S", "Registro N.º {0}", "(ninguno)", "Código", "Datos", "Gráfico")]
		[InlineData("X", "Record N. {0}", "(nessuno)", "Codice", "Dati", "Grafico")]
		public void SetLanguage_MessagesReachTheGrid(string a_Code, string a_Card, string a_Null, string a_Id, string a_Band, string a_Chart)
		{
			using(TestDatabase db = new TestDatabase())
			{
				Manager manager = db.Load("ORDERS");
				// The last data row shows that an unknown code such as 'X' gives the same texts as
				// 'I'.
				manager.SetLanguage(a_Code);
				manager.SetupView(db.Form, GridType.Banded);
				BandedGridView view = Banded(manager, db.Form);
				// The card view built by SetupView in the same grid gets its caption format from
				// the chosen language.
				Assert.Equal(a_Card, manager.GetFormByHandle(db.Form).Grid.Views.OfType<CardView>().First().CardCaptionFormat);
				// Row 4 is expected to have no CATEGORY, so the cell shows the localized null
				// text.
				Assert.Equal(a_Null, view.GetRowCellDisplayText(4, view.Columns["CATEGORY"]));
				RepositoryItemLookUpEdit lookup = (RepositoryItemLookUpEdit)view.Columns["CUSTOMER"].ColumnEdit;
				Assert.Equal(a_Id, lookup.Columns[0].Caption);
				// The static Localizer follows the language set on this manager.
				Assert.Equal(a_Chart, Manager.Localizer["Chart"]);

				manager = db.Load("select ID, NAME from [ORDERS]", DataSourceType.SQLExpression);
				manager.SetLanguage(a_Code);
				manager.SetupView(db.Form, GridType.Banded);
				// A query has no metadata bands, so its single band takes the localized caption
				// passed as a_Band.
				Assert.Equal(a_Band, Banded(manager, db.Form).Bands[0].Caption);
			}
		}

		[Fact]
		public void SetStyle_ListedSkinRepaintsEveryForm_DefaultNamesMapToDefault()
		{
			using(TestDatabase db = new TestDatabase())
			{
				Manager manager = db.Load("ORDERS");
				// The handle of the first form is kept because the second Load moves db.Form to a
				// new form.
				long first = db.Form;
				db.Load("ORDERS");
				// Subset only requires these four names to be listed; other skins may be present
				// too.
				Assert.Subset(new HashSet<string>(manager.GetStylesList()), new HashSet<string> { "(Default)", "Caramel", "Lilian", "Dark" });

				GridControl[] grids = { manager.GetFormByHandle(first).Grid, manager.GetFormByHandle(db.Form).Grid };
				Color[] before = grids.Select(HeaderColor).ToArray();
				manager.SetStyle("Dark");
				Assert.Equal("Dark", manager.GetStyle());
				// Both grids change colour, so SetStyle repaints every form, not only the last
				// one.
				for(int i = 0; i < grids.Length; i++) Assert.NotEqual(before[i], HeaderColor(grids[i]));

				// An empty name is taken as the default skin, and the first grid paints as it did
				// at the start.
				manager.SetStyle("");
				Assert.Equal("(Default)", manager.GetStyle());
				Assert.Equal(before[0], HeaderColor(grids[0]));
				manager.SetStyle("Lilian");
				manager.SetLanguage("D");
				// After SetLanguage("D"), the name '(Standard)' is also mapped to '(Default)'.
				manager.SetStyle("(Standard)");
				Assert.Equal("(Default)", manager.GetStyle());
			}
		}

		// The colour of the first band header as the grid paints it.
		static Color HeaderColor(GridControl a_Grid)
		{
			// The bitmap matches the grid's size. A grid of zero width or height would make the
			// Bitmap constructor throw.
			using(Bitmap bmp = new Bitmap(a_Grid.Width, a_Grid.Height))
			{
				a_Grid.DrawToBitmap(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height));
				return bmp.GetPixel(10, 40);
			}
		}

		[Fact]
		public void GetVersionString_NameVersionAndRuntime()
		{
			string name, version, runtime;
			// GetVersionString reports success through its return value and fills all three outs.
			// The runtime is the assembly's ImageRuntimeVersion.
			Assert.True(new Manager().GetVersionString(out name, out version, out runtime));
			Assert.Equal("ZenneVan", name);
			Assert.Equal("31.0.0000.0000", version);
			Assert.Equal(typeof(Manager).Assembly.ImageRuntimeVersion, runtime);
		}

		[Fact]
		public void Localizer_ResourceText_IdWhenMissing_NotFoundForEmptyId()
		{
			// Messages come from the embedded resource set of the manager's assembly, and the
			// culture is chosen on the localizer, not on the thread.
			Localizer localizer = new Localizer(new ResourceManager("ZenneVan.L10n.msg", typeof(Manager).Assembly));
			localizer.CultureInfo = new CultureInfo("de");
			Assert.Equal("Diagramm", localizer["Chart"]);
			// A missing id returns the id itself, while an empty or null id returns the fixed
			// not-found text instead.
			Assert.Equal("noSuchMessage", localizer["noSuchMessage"]);
			Assert.Equal("Message() not found !", localizer[""]);
			Assert.Equal("Message() not found !", localizer.GetMsg(null));
		}

		[Fact]
		public void XmlLocalizer_LoadsOnce_MessageInUILanguage_ActiveChangedOnlyWhenLoaded()
		{
			string file = Path.GetTempFileName(), other = Path.GetTempFileName();
			// Message 7 has Italian and German texts; the other file gives it a different German
			// text.
			File.WriteAllText(file, "<messages><message id=\"7\"><it>Salva</it><de>Speichern</de></message></messages>");
			File.WriteAllText(other, "<messages><message id=\"7\"><de>Anders</de></message></messages>");
			try
			{
				XmlLocalizer localizer = new XmlLocalizer();
				int changes = 0;
				localizer.ActiveChanged += (s, e) => changes++;
				string error;
				// Setting LanguageId before any messages are loaded raises no ActiveChanged.
				localizer.LanguageId = "D";
				Assert.Equal(0, changes);
				// Before loading, GetMsg returns the not-found text with the id in it.
				Assert.Equal("Message(7) not found !", localizer.GetMsg(7));

				// A failed load leaves nothing loaded: no change is raised and a later file is read.
				Assert.False(localizer.LoadMessages(file + ".missing", out error));
				Assert.NotEqual("", error);
				localizer.LanguageId = "E";
				Assert.Equal(0, changes);

				Assert.True(localizer.LoadMessages(file, out error));
				// The second load reports success, but the German text read below is still the
				// first file's, so messages loaded once are kept.
				Assert.True(localizer.LoadMessages(other, out error));
				Thread.CurrentThread.CurrentUICulture = new CultureInfo("de");
				// The text is picked by the thread's UI culture, not by LanguageId, which is still
				// 'E' here.
				Assert.Equal("Speichern", localizer.GetMsg(7));
				Thread.CurrentThread.CurrentUICulture = new CultureInfo("pt");
				// Portuguese has no text for message 7, and GetMsg returns not-found instead of
				// falling back to another language.
				Assert.Equal("Message(7) not found !", localizer.GetMsg(7));
				Assert.Equal("Message(8) not found !", localizer.GetMsg(8));
				Assert.Equal("Message(-1) not found !", localizer.GetMsg(-1));

				localizer.LanguageId = "I";
				localizer.LanguageId = "I";
				// The change from 'E' to 'I' raises ActiveChanged once; setting the same value
				// again raises nothing.
				Assert.Equal(1, changes);
			}
			finally
			{
				// The temporary files are deleted even when an assertion fails.
				File.Delete(file);
				File.Delete(other);
			}
		}

		[Fact]
		public void GridHelper_FindsColumnsAndBandsIgnoringCase()
		{
			using(TestDatabase db = new TestDatabase())
			{
				BandedGridView view = Banded(db.Load("ORDERS"), db.Form);
				Assert.Same(view.Columns["ORDER_DATE"], GridHelper.GetGridColumnByFieldName(view, "order_date"));
				// The field name must match whole: 'ORDER' finds nothing although 'ORDER_DATE'
				// exists.
				Assert.Null(GridHelper.GetGridColumnByFieldName(view, "ORDER"));
				Assert.Same(view.Bands[1], GridHelper.GetGridBandsByCaption(view, "DETAILS"));
				// Band captions are matched whole and ignoring case, so 'DETAILS' finds Details
				// but 'Detail' finds nothing.
				Assert.Null(GridHelper.GetGridBandsByCaption(view, "Detail"));
				// Ignoring case, 'abc' sorts before 'abd' because 'c' comes before 'd'.
				Assert.True(Utils.CompareNoCase("abc", "ABD") < 0);
			}
		}

		[Fact]
		public void SizeProperties_AreClamped_LayoutPassOnlyOnChange()
		{
			CountingView view = new CountingView();
			// Attaching the view to a grid control gives LayoutChanged a grid to work with.
			new GridControl().MainView = view;
			// Each tuple is a setter, a getter, the value assigned, the value expected back and
			// the layout passes expected. The rows run in order and each result depends on the
			// value the row before left. For example, FixedLineWidth 20 reads back 12 with one
			// pass, then 99 also gives 12 with no pass because nothing changed, and 0 becomes 1
			// with one pass.
			var cases = new List<Tuple<Action<int>, Func<int>, int, int, int>>
			{
				Tuple.Create<Action<int>, Func<int>, int, int, int>(v => view.FixedLineWidth = v, () => view.FixedLineWidth, 20, 12, 1),
				Tuple.Create<Action<int>, Func<int>, int, int, int>(v => view.FixedLineWidth = v, () => view.FixedLineWidth, 99, 12, 0),
				Tuple.Create<Action<int>, Func<int>, int, int, int>(v => view.FixedLineWidth = v, () => view.FixedLineWidth, 0, 1, 1),
				Tuple.Create<Action<int>, Func<int>, int, int, int>(v => view.IndicatorWidth = v, () => view.IndicatorWidth, 3, -1, 0),
				Tuple.Create<Action<int>, Func<int>, int, int, int>(v => view.IndicatorWidth = v, () => view.IndicatorWidth, 4, 4, 1),
				Tuple.Create<Action<int>, Func<int>, int, int, int>(v => view.ColumnPanelRowHeight = v, () => view.ColumnPanelRowHeight, -7, -1, 0),
				Tuple.Create<Action<int>, Func<int>, int, int, int>(v => view.ColumnPanelRowHeight = v, () => view.ColumnPanelRowHeight, 0, 0, 1),
				Tuple.Create<Action<int>, Func<int>, int, int, int>(v => view.RowSeparatorHeight = v, () => view.RowSeparatorHeight, 500, 100, 1),
				Tuple.Create<Action<int>, Func<int>, int, int, int>(v => view.RowSeparatorHeight = v, () => view.RowSeparatorHeight, -1, 0, 1),
				Tuple.Create<Action<int>, Func<int>, int, int, int>(v => view.FooterPanelHeight = v, () => view.FooterPanelHeight, -5, -1, 0),
				Tuple.Create<Action<int>, Func<int>, int, int, int>(v => view.RowHeight = v, () => view.RowHeight, 0, 0, 1),
				Tuple.Create<Action<int>, Func<int>, int, int, int>(v => view.RowHeight = v, () => view.RowHeight, -3, -1, 1),
				Tuple.Create<Action<int>, Func<int>, int, int, int>(v => view.GroupRowHeight = v, () => view.GroupRowHeight, 101, 100, 1),
				Tuple.Create<Action<int>, Func<int>, int, int, int>(v => view.GroupRowHeight = v, () => view.GroupRowHeight, -2, -1, 1),
				Tuple.Create<Action<int>, Func<int>, int, int, int>(v => view.PreviewLineCount = v, () => view.PreviewLineCount, 0, -1, 0),
				Tuple.Create<Action<int>, Func<int>, int, int, int>(v => view.PreviewLineCount = v, () => view.PreviewLineCount, 1, 1, 1),
				Tuple.Create<Action<int>, Func<int>, int, int, int>(v => view.BestFitMaxRowCount = v, () => view.BestFitMaxRowCount, 5, 5, 0),
				Tuple.Create<Action<int>, Func<int>, int, int, int>(v => view.BestFitMaxRowCount = v, () => view.BestFitMaxRowCount, -4, -1, 0),
				Tuple.Create<Action<int>, Func<int>, int, int, int>(v => view.DefaultRelationIndex = v, () => view.DefaultRelationIndex, -1, 0, 0),
				Tuple.Create<Action<int>, Func<int>, int, int, int>(v => view.DefaultRelationIndex = v, () => view.DefaultRelationIndex, 2, 2, 1),
			};
			foreach(var c in cases)
			{
				int passes = view.Passes;
				// Assigning the value may clamp it, and a layout pass counts only when the stored
				// value actually changes.
				c.Item1(c.Item3);
				Assert.Equal(c.Item4, c.Item2());
				Assert.Equal(c.Item5, view.Passes - passes);
			}
		}

		[Fact]
		public void ObsoleteFlagSetters_ActOnlyWhileLoading()
		{
			using(TestDatabase db = new TestDatabase())
			{
				GridControl grid = db.Load("ORDERS").GetFormByHandle(db.Form).Grid;
				BandedGridView view = (BandedGridView)grid.MainView;
				bool footer = view.OptionsView.ShowFooter;
				// Outside BeginInit/EndInit the flag setters do nothing. The footer flag is set to
				// the opposite of the current state so that a change would show.
				view.ViewOptions = footer ? ViewOptionsFlags.None : ViewOptionsFlags.ShowFooter;
				view.BehaviorOptions = BehaviorOptionsFlags.Editable;
				Assert.Equal(footer, view.OptionsView.ShowFooter);
				Assert.False(view.OptionsBehavior.Editable);

				// Between BeginInit and EndInit the flags are applied. Options not named in a flag
				// set are switched off, as the false checks below show.
				grid.BeginInit();
				view.BehaviorOptions = BehaviorOptionsFlags.Editable | BehaviorOptionsFlags.MultiSelect | BehaviorOptionsFlags.RowAutoHeight;
				view.ViewOptions = ViewOptionsFlags.ShowFooter;
				view.PrintOptions = PrintOptionsFlags.PrintFooter;
				view.MenuOptions = MenuOptionsFlags.EnableFooterMenu;
				grid.EndInit();
				Assert.True(view.OptionsBehavior.Editable && view.OptionsSelection.MultiSelect && view.OptionsView.RowAutoHeight);
				Assert.False(view.OptionsCustomization.AllowColumnMoving);
				Assert.True(view.OptionsView.ShowFooter && !view.OptionsView.ShowGroupPanel);
				Assert.True(view.OptionsPrint.PrintFooter && !view.OptionsPrint.PrintHeader);
				Assert.True(view.OptionsMenu.EnableFooterMenu && !view.OptionsMenu.EnableColumnMenu);
				// Reading BehaviorOptions back gives None even though the flags were applied.
				Assert.Equal(BehaviorOptionsFlags.None, view.BehaviorOptions);
			}
		}

		[Fact]
		public void CustomizationFormBounds_SmallSidesStoredAsZero_LiveFormKeepsItsSide()
		{
			using(TestDatabase db = new TestDatabase())
			{
				Manager manager = db.Load("ORDERS");
				BandedGridView view = Banded(manager, db.Form);
				// The working area of the screen nearest the far point is the one the bounds are
				// pulled onto.
				Rectangle screen = System.Windows.Forms.Screen.GetWorkingArea(new Point(100000, 100000));
				view.CustomizationFormBounds = new Rectangle(100000, 100000, 150, 300);
				// The rectangle is moved inside that area. Its x is 200 short of the right edge
				// although the width given is 150, and that small width is stored as 0 while the
				// height 300 is kept.
				Assert.Equal(new Rectangle(screen.Right - 200, screen.Bottom - 300, 0, 300), view.CustomizationFormBounds);
				// An empty rectangle is stored unchanged.
				view.CustomizationFormBounds = Rectangle.Empty;
				Assert.Equal(Rectangle.Empty, view.CustomizationFormBounds);

				manager.ColumnsCustomization(db.Form);
				int width = view.CustomizationForm.Width;
				view.CustomizationFormBounds = new Rectangle(screen.Left + 10, screen.Top + 10, 100, 150);
				// With the form open, the new position and height are applied, but the form keeps
				// its own width instead of taking 100.
				Assert.Equal(new Rectangle(screen.Left + 10, screen.Top + 10, width, 150), view.CustomizationForm.Bounds);
				view.CustomizationForm.Close();
			}
		}

		[Fact]
		public void FocusedColumn_ClosesTheEditorAndPostsItsValue_EditingValueOnlyWhileEditing()
		{
			using(TestDatabase db = new TestDatabase())
			{
				Manager manager = db.Load("ORDERS");
				BandedGridView view = Banded(manager, db.Form);
				manager.EnableEdit(db.Form, true);
				view.FocusedRowHandle = 0;
				view.FocusedColumn = view.Columns["NAME"];
				// EditingValue is null while no editor is open.
				Assert.Null(view.EditingValue);
				view.ShowEditor();
				Assert.True(manager.IsEditing(db.Form));
				Assert.Equal("Laptops", view.EditingValue);
				view.EditingValue = "Tablets";

				// Moving the focus to another column closes the open editor and posts 'Tablets'
				// into row 0.
				view.FocusedColumn = view.Columns["AMOUNT"];
				Assert.False(manager.IsEditing(db.Form));
				Assert.Null(view.EditingValue);
				Assert.Same(view.Columns["AMOUNT"], view.FocusedColumn);
				Assert.Equal("Tablets", view.GetRowCellValue(0, view.Columns["NAME"]));
				Assert.Null(view.PressedColumn);
			}
		}

		[Fact]
		public void FocusedColumn_LayoutPassOnlyOnChange()
		{
			CountingView view = new CountingView();
			new GridControl().MainView = view;
			GridColumn column = new GridColumn { FieldName = "A" };
			view.Columns.Add(column);
			// The first focus change causes at least one layout pass; setting the same column
			// again causes none.
			view.FocusedColumn = column;
			int passes = view.Passes;
			Assert.True(passes > 0);
			view.FocusedColumn = column;
			Assert.Equal(passes, view.Passes);
		}

		[Fact]
		public void LeftCoord_HeldWithinScrollRange_ZeroWithAutoWidth()
		{
			using(TestDatabase db = new TestDatabase())
			{
				BandedGridView view = Banded(db.Load("ORDERS"), db.Form);
				// With auto width off, the columns can be wider than the panel, so the view can
				// scroll sideways.
				view.OptionsView.ColumnAutoWidth = false;
				// Grouping by NAME takes it out of the scrolled width, which is why the range
				// counts only visible ungrouped columns.
				view.Columns["NAME"].GroupIndex = 0;
				// Painting once makes ViewInfo compute the panel rectangles the expected value is
				// read from.
				HeaderColor(view.GridControl);
				int range = view.LevelIndent + view.Columns.Where(c => c.Visible && c.GroupIndex < 0).Sum(c => c.Width);
				view.LeftCoord = 100000;
				// The largest LeftCoord is the column range minus the visible panel width, and a
				// larger value is cut down to that.
				Assert.Equal(range - view.ViewInfo.ViewRects.ColumnPanelWidth, view.LeftCoord);
				view.LeftCoord = -10;
				Assert.Equal(0, view.LeftCoord);

				view.LeftCoord = 50;
				view.OptionsView.ColumnAutoWidth = true;
				// With auto width LeftCoord reads 0, yet the stored 50 comes back once auto width
				// is off again.
				Assert.Equal(0, view.LeftCoord);
				view.OptionsView.ColumnAutoWidth = false;
				Assert.Equal(50, view.LeftCoord);
			}
		}
	}
}
