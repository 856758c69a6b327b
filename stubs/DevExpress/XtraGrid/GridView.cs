// Stand-in for the rest of the DevExpress GridView (DevExpressXtraGridViewsGrid holds the part
// with its options, size properties, focused column and filter-row criteria): grouping with
// group rows (negative handles), summaries, the column and footer menus, the customization form,
// best fit, painting and hit testing. Written from the callers.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.Customization;
using DevExpress.XtraGrid.Views.Grid.Handler;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Views.Grid
{
	/// <summary>
	/// Stands in for the grouping, painting, hit testing and menu part of the DevExpress GridView.
	/// RowsBuilt cuts the sorted rows into nested groups with negative handles and lists the
	/// handles shown, according to which group keys are expanded. BuildLayout places every part of
	/// the view as a LayoutCell rectangle, and Draw, CalcHitInfo and GetCellBounds all work from
	/// that list. Unlike DevExpress, which draws skinned elements with expand buttons and images,
	/// this stub paints flat rectangles with text.
	/// </summary>
	public class GridViewAppearances : BaseAppearanceCollection { }

	public partial class GridView
	{
		// Fields behind the project's GridView properties.
		int fixedLineWidth = 2, indicatorWidth = -1, columnPanelRowHeight = -1, rowSeparatorHeight, footerPanelHeight = -1;
		ScrollVisibility horzScrollVisibility = ScrollVisibility.Auto, vertScrollVisibility = ScrollVisibility.Auto;
		int rowHeight = -1, groupRowHeight = -1, previewLineCount = -1, bestFitMaxRowCount = -1, defaultRelationIndex;
		string groupFormat = "{0}: [#image]{1} {2}", childGridLevelName = "", vertScrollTipFieldName = "", previewFieldName = "", groupPanelText = "", newItemRowText = "";
		int previewFieldHandle = -1;
		GroupSummarySortInfoCollection groupSummarySortInfo = new GroupSummarySortInfoCollection();
		GroupFooterShowMode groupFooterShowMode = GroupFooterShowMode.VisibleIfExpanded;
		ViewStyles viewStyles = new ViewStyles();
		Rectangle customizationFormBounds;
		CustomizationForm customizationForm;
		GridColumn fFocusedColumn;
		int leftCoord;
		GridOptionsHint _optionsHint = new GridOptionsHint();
		GridOptionsDetail _optionsDetail = new GridOptionsDetail();
		GridOptionsCustomization _optionsCustomization = new GridOptionsCustomization();
		GridOptionsNavigation _optionsNavigation = new GridOptionsNavigation();
		GridOptionsMenu _optionsMenu = new GridOptionsMenu();
		GridOptionsPrint _optionsPrint = new GridOptionsPrint();

		/// <summary>
		/// Layout gives every data row and group row RowPixels, every header HeaderPixels and the
		/// group panel GroupPanelPixels. The rowHeight, groupRowHeight and columnPanelRowHeight
		/// fields above play no part in it. In DevExpress, by contrast, RowHeight, GroupRowHeight
		/// and ColumnPanelRowHeight change those heights.
		/// </summary>
		internal const int RowPixels = 20, HeaderPixels = 22, GroupPanelPixels = 32;

		class GroupRow
		{
			internal int Handle, Level, FirstRow, RowCount;
			internal GridColumn Column;
			internal object Value;
			internal string Key;
			internal List<GroupRow> Children = new List<GroupRow>();
		}

		List<GroupRow> m_Groups = new List<GroupRow>();
		List<GroupRow> m_TopGroups = new List<GroupRow>();
		HashSet<string> m_Expanded = new HashSet<string>();
		List<int> m_VisibleRows = new List<int>();
		List<LayoutCell> m_Layout = new List<LayoutCell>();

		public GridViewInfo ViewInfo { get; } = new GridViewInfo();
		public GridGroupSummaryItemCollection GroupSummary { get; } = new GridGroupSummaryItemCollection();
		public DrawFocusRectStyle FocusRectStyle { get; set; } = DrawFocusRectStyle.CellFocus;

		public event CustomColumnSortEventHandler CustomColumnGroup;
		public event RowObjectCustomDrawEventHandler CustomDrawGroupRow;
		public event GridMenuItemClickEventHandler GridMenuItemClick;
		public event PopupMenuShowingEventHandler PopupMenuShowing;
		public event EventHandler ShowCustomizationForm;

		public GridView()
		{
			Handler = new GridHandler();
			GroupSummary.Changed += (s, e) => LayoutChanged();
		}

		protected override ColumnViewOptionsBehavior CreateOptionsBehavior() { return new GridOptionsBehavior(); }
		protected override ColumnViewOptionsSelection CreateOptionsSelection() { return new GridOptionsSelection(); }
		protected override ColumnViewOptionsView CreateOptionsView() { return new GridOptionsView(); }
		protected override BaseAppearanceCollection CreateAppearance() { return new GridViewAppearances(); }

		#region Grouping
		public void ClearGrouping()
		{
			BeginSort();
			foreach(GridColumn col in Columns) col.GroupIndex = -1;
			EndSort();
		}

		// Splits the sorted rows into groups, level by level, and lists the rows shown.
		protected override void RowsBuilt()
		{
			m_Groups.Clear();
			List<GridColumn> grouped = GroupedColumnList();
			m_TopGroups = grouped.Count == 0 ? new List<GroupRow>() : BuildGroups(grouped, 0, 0, m_Rows.Count, "");
			m_VisibleRows = new List<int>();
			if(grouped.Count == 0)
				for(int i = 0; i < m_Rows.Count; i++) m_VisibleRows.Add(i);
			else
				AddVisible(m_TopGroups);
		}

		List<GroupRow> BuildGroups(List<GridColumn> a_Columns, int a_Level, int a_First, int a_End, string a_ParentKey)
		{
			List<GroupRow> groups = new List<GroupRow>();
			GridColumn col = a_Columns[a_Level];
			int start = a_First;
			while(start < a_End)
			{
				object value = m_Rows[start].Row[col.FieldName];
				int end = start + 1;
				while(end < a_End && SameGroup(col, value, m_Rows[end].Row[col.FieldName])) end++;
				GroupRow g = new GroupRow();
				m_Groups.Add(g);
				g.Handle = -m_Groups.Count;
				g.Level = a_Level;
				g.Column = col;
				g.Value = value;
				g.FirstRow = start;
				g.RowCount = end - start;
				g.Key = a_ParentKey + "\u0001" + Convert.ToString(value, CultureInfo.InvariantCulture);
				if(a_Level + 1 < a_Columns.Count) g.Children = BuildGroups(a_Columns, a_Level + 1, start, end, g.Key);
				groups.Add(g);
				start = end;
			}
			return groups;
		}

		// CustomColumnGroup decides for a column sorted in a custom way; else equal values group.
		bool SameGroup(GridColumn a_Column, object a_Value1, object a_Value2)
		{
			if(a_Column.SortMode == ColumnSortMode.Custom && CustomColumnGroup != null)
			{
				CustomColumnSortEventArgs e = new CustomColumnSortEventArgs(a_Column, a_Value1, a_Value2);
				CustomColumnGroup(this, e);
				if(e.Handled) return e.Result == 0;
			}
			return CompareRaw(a_Value1, a_Value2) == 0;
		}

		protected override int CompareValues(GridColumn a_Column, DataRow a_Row1, DataRow a_Row2)
		{
			if(a_Column.GroupIndex >= 0 && a_Column.SortMode == ColumnSortMode.Custom && CustomColumnGroup != null)
			{
				CustomColumnSortEventArgs e = new CustomColumnSortEventArgs(a_Column, a_Row1[a_Column.FieldName], a_Row2[a_Column.FieldName]);
				CustomColumnGroup(this, e);
				if(e.Handled) return e.Result;
			}
			return base.CompareValues(a_Column, a_Row1, a_Row2);
		}

		void AddVisible(List<GroupRow> a_Groups)
		{
			foreach(GroupRow g in a_Groups)
			{
				m_VisibleRows.Add(g.Handle);
				if(!m_Expanded.Contains(g.Key)) continue;
				if(g.Children.Count > 0) AddVisible(g.Children);
				else for(int i = g.FirstRow; i < g.FirstRow + g.RowCount; i++) m_VisibleRows.Add(i);
			}
		}

		GroupRow GetGroup(int a_RowHandle)
		{
			EnsureData();
			int index = -a_RowHandle - 1;
			return a_RowHandle < 0 && index < m_Groups.Count ? m_Groups[index] : null;
		}

		internal override List<int> VisibleRowHandles()
		{
			EnsureData();
			return new List<int>(m_VisibleRows);
		}

		// Rows shown: group rows and the data rows of expanded groups.
		public int RowCount { get { return VisibleRowHandles().Count; } }

		public object GetGroupRowValue(int a_RowHandle)
		{
			GroupRow g = GetGroup(a_RowHandle);
			return g == null ? null : g.Value;
		}

		List<object> GroupValues(GroupRow a_Group, string a_FieldName)
		{
			List<object> values = new List<object>();
			for(int i = a_Group.FirstRow; i < a_Group.FirstRow + a_Group.RowCount; i++)
				values.Add(m_Rows[i].Row.Table.Columns.Contains(a_FieldName) ? m_Rows[i].Row[a_FieldName] : null);
			return values;
		}

		// The group summaries that belong to the group row, e.g. "(Count=3)"; "" when none.
		public string GetGroupSummaryText(int a_RowHandle)
		{
			GroupRow g = GetGroup(a_RowHandle);
			if(g == null) return "";
			List<string> texts = new List<string>();
			foreach(GridSummaryItem item in GroupSummary)
			{
				if(item is GridGroupSummaryItem && ((GridGroupSummaryItem)item).ShowInGroupColumnFooter != null) continue;
				string text = item.GetText(GroupValues(g, item.FieldName), true);
				if(text.Length > 0) texts.Add(text);
			}
			return texts.Count == 0 ? "" : "(" + string.Join(", ", texts.ToArray()) + ")";
		}

		// A group row's text made with GroupFormat: caption, value and summaries.
		public string GetGroupRowDisplayText(int a_RowHandle)
		{
			GroupRow g = GetGroup(a_RowHandle);
			if(g == null) return "";
			// The [#image] placeholder is simply dropped, so no group image is ever drawn where
			// DevExpress would place one from the format.
			string format = GroupFormat.Replace("[#image]", "");
			return string.Format(format, g.Column.Caption, GetDisplayText(g.Column, g.Value), GetGroupSummaryText(a_RowHandle)).Trim();
		}

		public void ExpandAllGroups()
		{
			EnsureData();
			foreach(GroupRow g in m_Groups) m_Expanded.Add(g.Key);
			RowsBuilt();
			LayoutChanged();
		}

		public void CollapseGroupRow(int a_RowHandle)
		{
			GroupRow g = GetGroup(a_RowHandle);
			if(g == null) return;
			m_Expanded.Remove(g.Key);
			RowsBuilt();
			LayoutChanged();
		}

		void ToggleGroup(int a_RowHandle)
		{
			GroupRow g = GetGroup(a_RowHandle);
			if(g == null) return;
			if(!m_Expanded.Remove(g.Key)) m_Expanded.Add(g.Key);
			RowsBuilt();
			LayoutChanged();
		}
		#endregion

		#region Members the project's GridView part calls
		/// <summary>
		/// This only asks for a new layout and leaves LeftCoord unchanged. In DevExpress,
		/// MakeColumnVisible scrolls the view sideways until the column shows.
		/// </summary>
		protected void MakeColumnVisible(GridColumn a_Column) { LayoutChanged(); }
		protected void UpdateCellViewInfo(int a_RowHandle, GridColumn a_Column, Point a_Point) { LayoutChanged(); }
		protected void DoFocusedColumnChanged(GridColumn a_Old, GridColumn a_New) { LayoutChanged(); }
		protected object GetDetailInfo(int a_RowHandle, bool a_Check) { return null; }
		protected void DoLeftCoordChanged() { LayoutChanged(); }

		// The width of all columns side by side.
		protected int CalcHScrollRange()
		{
			int width = GroupedColumnList().Count * LevelIndent;
			foreach(GridColumn col in DisplayColumns()) width += col.Width;
			return width;
		}
		#endregion

		#region Customization and best fit
		public void ColumnsCustomization()
		{
			if(customizationForm == null || customizationForm.IsDisposed)
			{
				customizationForm = new CustomizationForm(this);
				if(!customizationFormBounds.IsEmpty) customizationForm.Bounds = customizationFormBounds;
				customizationForm.FormClosed += (s, e) => customizationForm = null;
			}
			if(ShowCustomizationForm != null) ShowCustomizationForm(this, EventArgs.Empty);
			customizationForm.Fill();
			customizationForm.Show();
		}

		// Widens each shown column to its caption and its texts, over at most BestFitMaxRowCount rows.
		public void BestFitColumns()
		{
			EnsureData();
			using(Bitmap bmp = new Bitmap(1, 1))
			using(Graphics g = Graphics.FromImage(bmp))
			{
				Font font = GridControl != null ? GridControl.Font : SystemFonts.DefaultFont;
				int rows = BestFitMaxRowCount < 0 ? m_Rows.Count : Math.Min(BestFitMaxRowCount, m_Rows.Count);
				foreach(GridColumn col in Columns)
				{
					float width = g.MeasureString(col.Caption, font).Width;
					for(int i = 0; i < rows; i++)
						width = Math.Max(width, g.MeasureString(GetRowCellDisplayText(i, col), font).Width);
					col.Width = (int)Math.Ceiling(width) + 12;
				}
			}
			LayoutChanged();
		}
		#endregion

		#region Layout and painting
		// The shown columns in their order; a banded view orders them by band.
		internal virtual List<GridColumn> DisplayColumns() { return VisibleColumnList(); }

		internal enum CellKind { GroupPanel, GroupPanelColumn, Band, Header, Filter, GroupRow, Data, Footer, GroupFooter }

		internal class LayoutCell
		{
			internal Rectangle Bounds;
			internal CellKind Kind;
			internal int RowHandle = GridControl.InvalidRowHandle;
			internal GridColumn Column;
			internal string Text;
		}

		// Adds the band headers of a banded view above the column headers.
		internal virtual int AddBandCells(List<LayoutCell> a_Cells, int a_Left, int a_Top) { return 0; }

		int m_ContentHeight;
		internal override int ContentHeight { get { return m_ContentHeight; } }

		// Places every part of the view inside a_Bounds.
		List<LayoutCell> BuildLayout(Rectangle a_Bounds)
		{
			EnsureData();
			List<LayoutCell> cells = new List<LayoutCell>();
			int top = a_Bounds.Top;
			List<GridColumn> grouped = GroupedColumnList();
			if(OptionsView.ShowGroupPanel)
			{
				cells.Add(new LayoutCell { Bounds = new Rectangle(a_Bounds.Left, top, a_Bounds.Width, GroupPanelPixels), Kind = CellKind.GroupPanel,
					Text = grouped.Count == 0 ? (GroupPanelText.Length > 0 ? GroupPanelText : "Drag a column header here to group by that column") : "" });
				int x = a_Bounds.Left + 6;
				foreach(GridColumn col in grouped)
				{
					cells.Add(new LayoutCell { Bounds = new Rectangle(x, top + 5, col.Width, HeaderPixels), Kind = CellKind.GroupPanelColumn, Column = col, Text = col.Caption });
					x += col.Width + 10;
				}
				top += GroupPanelPixels;
			}
			int indent = grouped.Count * LevelIndent;
			int left = a_Bounds.Left + indent - LeftCoord;
			List<GridColumn> columns = DisplayColumns();
			ViewInfo.ViewRects.ColumnPanelWidth = a_Bounds.Width;
			top += AddBandCells(cells, left, top);
			int cx = left;
			foreach(GridColumn col in columns)
			{
				cells.Add(new LayoutCell { Bounds = new Rectangle(cx, top, col.Width, HeaderPixels), Kind = CellKind.Header, Column = col, Text = col.Caption });
				cx += col.Width;
			}
			top += HeaderPixels;
			if(OptionsView.ShowAutoFilterRow)
			{
				cx = left;
				foreach(GridColumn col in columns)
				{
					cells.Add(new LayoutCell { Bounds = new Rectangle(cx, top, col.Width, RowPixels), Kind = CellKind.Filter, Column = col, RowHandle = GridControl.AutoFilterRowHandle,
						Text = col.FilterInfo.Value != null ? GetFilterDisplayTextByColumn(col, col.FilterInfo.Value) : "" });
					cx += col.Width;
				}
				top += RowPixels;
			}
			int rowsTop = top;
			int footerHeight = OptionsView.ShowFooter ? HeaderPixels : 0;
			int y = top - TopOffset;
			List<int> handles = new List<int>(m_VisibleRows);
			if(FocusedRowHandle == GridControl.NewItemRowHandle) handles.Add(GridControl.NewItemRowHandle);
			for(int i = 0; i < handles.Count; i++)
			{
				int handle = handles[i];
				GroupRow g = GetGroup(handle);
				if(g != null && handle != GridControl.NewItemRowHandle)
				{
					int gx = a_Bounds.Left + g.Level * LevelIndent - LeftCoord;
					cells.Add(new LayoutCell { Bounds = new Rectangle(gx, y, Math.Max(cx - gx, a_Bounds.Right - gx), RowPixels), Kind = CellKind.GroupRow, RowHandle = handle, Column = g.Column });
					y += RowPixels;
				}
				else
				{
					cx = left;
					foreach(GridColumn col in columns)
					{
						cells.Add(new LayoutCell { Bounds = new Rectangle(cx, y, col.Width, RowPixels), Kind = CellKind.Data, Column = col, RowHandle = handle });
						cx += col.Width;
					}
					y += RowPixels;
				}
				y += AddGroupFooter(cells, handles, i, left, columns, y);
			}
			m_ContentHeight = y + TopOffset - rowsTop + footerHeight;
			if(OptionsView.ShowFooter)
			{
				int fy = Math.Min(y, a_Bounds.Bottom - footerHeight);
				cx = left;
				foreach(GridColumn col in columns)
				{
					cells.Add(new LayoutCell { Bounds = new Rectangle(cx, fy, col.Width, footerHeight), Kind = CellKind.Footer, Column = col, Text = GetFooterText(col) });
					cx += col.Width;
				}
			}
			return cells;
		}

		// The total summary of a column over the filtered rows; "" for none.
		internal string GetFooterText(GridColumn a_Column)
		{
			EnsureData();
			List<object> values = new List<object>();
			foreach(DataRowView rv in m_Rows) values.Add(rv.Row.Table.Columns.Contains(a_Column.FieldName) ? rv.Row[a_Column.FieldName] : null);
			return a_Column.SummaryItem.GetText(values, false);
		}

		internal int GetGroupLevel(int a_RowHandle)
		{
			GroupRow g = GetGroup(a_RowHandle);
			return g == null ? 0 : g.Level;
		}

		// The group footer texts by column when a_RowHandle is the last row of an innermost group
		// and group footers are shown; null otherwise.
		internal Dictionary<GridColumn, string> GetGroupFooterTexts(int a_RowHandle)
		{
			// Footers appear here only in the VisibleAlways mode, and only under innermost groups.
			// In DevExpress, the default VisibleIfExpanded mode also shows a footer under each
			// expanded group, and outer group levels get footers too.
			if(OptionsView.GroupFooterShowMode != GroupFooterShowMode.VisibleAlways || GroupedColumnList().Count == 0 || a_RowHandle < 0) return null;
			GroupRow inner = null;
			foreach(GroupRow g in m_Groups)
				if(g.Children.Count == 0 && a_RowHandle >= g.FirstRow && a_RowHandle < g.FirstRow + g.RowCount) inner = g;
			if(inner == null || a_RowHandle != inner.FirstRow + inner.RowCount - 1) return null;
			Dictionary<GridColumn, string> texts = new Dictionary<GridColumn, string>();
			foreach(GridSummaryItem item in GroupSummary)
			{
				GridColumn col = item is GridGroupSummaryItem ? ((GridGroupSummaryItem)item).ShowInGroupColumnFooter : null;
				if(col == null) continue;
				string text = item.GetText(GroupValues(inner, item.FieldName), true);
				texts[col] = texts.ContainsKey(col) ? texts[col] + " " + text : text;
			}
			return texts;
		}

		// A group footer after the last row of an expanded group; its height, or 0.
		int AddGroupFooter(List<LayoutCell> a_Cells, List<int> a_Handles, int a_Index, int a_Left, List<GridColumn> a_Columns, int a_Top)
		{
			Dictionary<GridColumn, string> texts = GetGroupFooterTexts(a_Handles[a_Index]);
			if(texts == null) return 0;
			int cx = a_Left;
			foreach(GridColumn col in a_Columns)
			{
				a_Cells.Add(new LayoutCell { Bounds = new Rectangle(cx, a_Top, col.Width, RowPixels), Kind = CellKind.GroupFooter, Column = col, Text = texts.ContainsKey(col) ? texts[col] : "" });
				cx += col.Width;
			}
			return RowPixels;
		}

		internal override void Draw(Graphics g, Rectangle a_Bounds)
		{
			m_Layout = BuildLayout(a_Bounds);
			DevExpress.Skins.SkinContainer skin = DevExpress.LookAndFeel.UserLookAndFeel.Default.Skin;
			Font font = GridControl.Font;
			Font bold = new Font(font, FontStyle.Bold);
			int rowsTop = a_Bounds.Top;
			foreach(LayoutCell c in m_Layout)
				if(c.Kind == CellKind.Header || c.Kind == CellKind.Filter) rowsTop = Math.Max(rowsTop, c.Bounds.Bottom);
			foreach(LayoutCell c in m_Layout)
			{
				bool scrolled = c.Kind == CellKind.Data || c.Kind == CellKind.GroupRow || c.Kind == CellKind.GroupFooter;
				if(scrolled && (c.Bounds.Bottom <= rowsTop || c.Bounds.Top >= a_Bounds.Bottom)) continue;
				Region clip = g.Clip;
				if(scrolled) g.SetClip(Rectangle.FromLTRB(a_Bounds.Left, rowsTop, a_Bounds.Right, a_Bounds.Bottom));
				DrawCell(g, c, skin, font, bold);
				g.Clip = clip;
			}
			bold.Dispose();
		}

		Color AppearanceColor(string a_Name, Color a_Default)
		{
			Color c = Appearance[a_Name].BackColor;
			return c.IsEmpty || c.A == 0 ? a_Default : c;
		}

		void DrawCell(Graphics g, LayoutCell c, DevExpress.Skins.SkinContainer a_Skin, Font a_Font, Font a_Bold)
		{
			Rectangle r = c.Bounds;
			Color back = Color.White, fore = Color.Black;
			string text = c.Text ?? "";
			Font font = a_Font;
			StringFormat sf = new StringFormat { LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter, FormatFlags = StringFormatFlags.NoWrap };
			switch(c.Kind)
			{
				case CellKind.GroupPanel: back = AppearanceColor("GroupPanel", ControlPaint.Light(a_Skin.Header)); fore = Color.Gray; break;
				case CellKind.Band:
				case CellKind.Header:
				case CellKind.GroupPanelColumn:
					back = AppearanceColor("HeaderPanel", a_Skin.Header);
					sf.Alignment = c.Kind == CellKind.Band ? StringAlignment.Center : StringAlignment.Near;
					if(c.Column != null && c.Column.SortOrder != ColumnSortOrder.None) text += c.Column.SortOrder == ColumnSortOrder.Ascending ? " \u25B2" : " \u25BC";
					if(c.Column != null && c.Column.FilterInfo.FilterString.Length > 0) text += " \u2691";
					break;
				case CellKind.Filter: back = AppearanceColor("FilterPanel", Color.FromArgb(250, 250, 235)); break;
				case CellKind.Footer:
				case CellKind.GroupFooter: back = AppearanceColor("FooterPanel", ControlPaint.Light(a_Skin.Header)); break;
				case CellKind.GroupRow:
				{
					back = AppearanceColor("GroupRow", ControlPaint.LightLight(a_Skin.Header));
					font = a_Bold;
					GridGroupRowInfo info = new GridGroupRowInfo(c.RowHandle, c.Column, GetGroupRowDisplayText(c.RowHandle));
					if(CustomDrawGroupRow != null) CustomDrawGroupRow(this, new RowObjectCustomDrawEventArgs(c.RowHandle, info));
					GroupRow gr = GetGroup(c.RowHandle);
					// The group's state is shown only by a leading + or − in the row text, in
					// place of the expand button that DevExpress draws at the row's left.
					text = (gr != null && m_Expanded.Contains(gr.Key) ? "\u2212 " : "+ ") + info.GroupText;
					if(IsRowSelected(c.RowHandle) || FocusedRowHandle == c.RowHandle) { back = a_Skin.Focus; fore = Color.White; }
					break;
				}
				case CellKind.Data:
				{
					int index = m_VisibleRows.IndexOf(c.RowHandle);
					back = OptionsView.EnableAppearanceEvenRow && index % 2 == 1 ? AppearanceColor("EvenRow", a_Skin.EvenRow) : AppearanceColor("Row", a_Skin.Row);
					text = GetRowCellDisplayText(c.RowHandle, c.Column);
					if(IsRowSelected(c.RowHandle) || c.RowHandle == FocusedRowHandle)
					{
						back = c.RowHandle == FocusedRowHandle && FocusedColumn == c.Column && FocusRectStyle == DrawFocusRectStyle.CellFocus ? ControlPaint.Dark(a_Skin.Focus) : a_Skin.Focus;
						fore = Color.White;
					}
					if(c.RowHandle == FocusedRowHandle && GetColumnError(c.Column) != null) { back = Color.MistyRose; fore = Color.DarkRed; }
					if(IsNumeric(c.Column)) sf.Alignment = StringAlignment.Far;
					break;
				}
			}
			using(Brush b = new SolidBrush(back)) g.FillRectangle(b, r);
			g.DrawRectangle(Pens.Silver, r.X, r.Y, r.Width - 1, r.Height - 1);
			Rectangle tr = Rectangle.Inflate(r, -3, 0);
			using(Brush b = new SolidBrush(fore)) g.DrawString(text, font, b, tr, sf);
		}

		bool IsNumeric(GridColumn a_Column)
		{
			DataTable table = GridControl.DataTable;
			if(table == null || !table.Columns.Contains(a_Column.FieldName) || a_Column.ColumnEdit is DevExpress.XtraEditors.Repository.RepositoryItemLookUpEditBase) return false;
			Type t = table.Columns[a_Column.FieldName].DataType;
			return t == typeof(int) || t == typeof(long) || t == typeof(double) || t == typeof(decimal) || t == typeof(short) || t == typeof(float);
		}

		public GridHitInfo CalcHitInfo(Point a_Point)
		{
			GridHitInfo info = new GridHitInfo();
			if(GridControl != null && m_Layout.Count == 0) m_Layout = BuildLayout(GridControl.ViewBounds);
			for(int i = m_Layout.Count - 1; i >= 0; i--)
			{
				LayoutCell c = m_Layout[i];
				if(!c.Bounds.Contains(a_Point)) continue;
				info.Column = c.Column;
				info.RowHandle = c.RowHandle;
				info.InRowCell = c.Kind == CellKind.Data;
				info.InColumnHeader = c.Kind == CellKind.Header;
				info.InFooter = c.Kind == CellKind.Footer;
				info.InFilterRow = c.Kind == CellKind.Filter;
				info.InGroupRow = c.Kind == CellKind.GroupRow;
				info.InGroupPanel = c.Kind == CellKind.GroupPanel || c.Kind == CellKind.GroupPanelColumn;
				break;
			}
			return info;
		}

		internal override Rectangle GetCellBounds(int a_RowHandle, GridColumn a_Column)
		{
			if(GridControl != null) m_Layout = BuildLayout(GridControl.ViewBounds);
			foreach(LayoutCell c in m_Layout)
				if((c.Kind == CellKind.Data || c.Kind == CellKind.Filter) && c.RowHandle == a_RowHandle && c.Column == a_Column) return c.Bounds;
			return Rectangle.Empty;
		}
		#endregion

		#region Mouse, keys and menus
		internal override void MouseDown(MouseEventArgs e)
		{
			GridHitInfo hit = CalcHitInfo(e.Location);
			((GridHandler)Handler).DownPointHitInfo = hit;
			if(hit.InColumnHeader && hit.Column != null)
			{
				if(e.Button != MouseButtons.Right) State = GridState.ColumnDown;
				else if(OptionsMenu.EnableColumnMenu) ShowColumnMenu(hit.Column, e.Location);
				return;
			}
			// A right click on a grouped column in the group panel ungroups that column at once.
			// DevExpress instead opens a context menu there and changes no grouping until an item
			// is picked.
			if(hit.InGroupPanel && hit.Column != null && e.Button == MouseButtons.Right)
			{
				hit.Column.GroupIndex = -1;
				return;
			}
			if(hit.InFooter && hit.Column != null && e.Button == MouseButtons.Right && OptionsMenu.EnableFooterMenu)
			{
				ShowFooterMenu(hit.Column, e.Location);
				return;
			}
			if(hit.InFilterRow && hit.Column != null)
			{
				ShowFilterEditor(hit.Column);
				return;
			}
			if(hit.InGroupRow)
			{
				ClickRow(hit.RowHandle, (Control.ModifierKeys & Keys.Control) != 0);
				if(e.Clicks > 1 || e.X < GridControl.ViewBounds.Left + (GetGroup(hit.RowHandle).Level + 1) * LevelIndent + 12) ToggleGroup(hit.RowHandle);
				return;
			}
			if(hit.InRowCell || hit.RowHandle == GridControl.NewItemRowHandle)
			{
				if(m_ActiveEditor != null) CloseEditor();
				bool sameCell = hit.RowHandle == FocusedRowHandle && hit.Column == FocusedColumn;
				ClickRow(hit.RowHandle, (Control.ModifierKeys & Keys.Control) != 0);
				FocusedColumn = hit.Column;
				if(sameCell && e.Button == MouseButtons.Left) ShowEditor();
			}
		}

		// A header let go over the group panel groups by its column; over itself it sorts.
		internal override void MouseUp(MouseEventArgs e)
		{
			if(State != GridState.ColumnDown) return;
			State = GridState.Normal;
			GridColumn column = ((GridHandler)Handler).DownPointHitInfo.Column;
			GridHitInfo hit = CalcHitInfo(e.Location);
			if(hit.InGroupPanel)
			{
				if(column.GroupIndex < 0) column.GroupIndex = GroupedColumnList().Count;
				return;
			}
			if(hit.Column != column) return;
			BeginSort();
			ColumnSortOrder order = column.SortOrder == ColumnSortOrder.Ascending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending;
			if((Control.ModifierKeys & Keys.Shift) == 0)
				foreach(GridColumn col in Columns)
					if(col != column && col.GroupIndex < 0) col.SortOrder = ColumnSortOrder.None;
			column.SortOrder = order;
			EndSort();
		}

		internal override void MouseDoubleClick(MouseEventArgs e)
		{
			GridHitInfo hit = CalcHitInfo(e.Location);
			if(hit.InRowCell && OptionsBehavior.Editable) ShowEditor();
		}

		/// <summary>
		/// Only Down, Up, F2, Enter, Escape and Ctrl+A do anything here. Page Up, Page Down, Home
		/// and End move no focus, and Left and Right do not collapse or expand a focused group row
		/// as they do in DevExpress.
		/// </summary>
		internal override void KeyDown(KeyEventArgs e)
		{
			List<int> handles = VisibleRowHandles();
			int index = handles.IndexOf(FocusedRowHandle);
			if(e.KeyCode == Keys.Down && index + 1 < handles.Count) FocusedRowHandle = handles[index + 1];
			else if(e.KeyCode == Keys.Up && index > 0) FocusedRowHandle = handles[index - 1];
			else if(e.KeyCode == Keys.F2 || e.KeyCode == Keys.Enter) ShowEditor();
			else if(e.KeyCode == Keys.Escape) CancelCurrentRow();
			else if(e.KeyCode == Keys.A && e.Control && OptionsSelection.MultiSelect) SelectAll();
		}

		// The filter row's editor: its value goes through CreateFilterRowInfo into the column.
		void ShowFilterEditor(GridColumn a_Column)
		{
			Rectangle bounds = GetCellBounds(GridControl.AutoFilterRowHandle, a_Column);
			if(bounds.IsEmpty) return;
			// The filter row always gets a plain text box here, whatever the column's ColumnEdit.
			// DevExpress edits a filter row cell with the column's own editor. The typed text then
			// passes through ConvertFilterValue before it becomes the filter.
			DevExpress.XtraEditors.BaseEdit editor = new DevExpress.XtraEditors.BaseEdit();
			editor.Bounds = bounds;
			editor.EditValue = a_Column.FilterInfo.Value;
			bool done = false;
			Action apply = () =>
			{
				if(done) return;
				done = true;
				object value = editor.EditValue is DBNull ? null : editor.EditValue;
				GridControl.Controls.Remove(editor);
				editor.Dispose();
				SetAutoFilterValue(a_Column, value);
			};
			editor.KeyDown += (s, e) => { if(e.KeyCode == Keys.Enter) apply(); };
			editor.LostFocus += (s, e) => apply();
			GridControl.Controls.Add(editor);
			editor.Focus();
		}

		internal override void SetAutoFilterValue(GridColumn a_Column, object a_Value)
		{
			if(a_Column != null) a_Column.FilterInfo = CreateFilterRowInfo(a_Column, ConvertFilterValue(a_Column, a_Value));
		}

		// A typed filter value in the column's type where it converts; the text otherwise.
		object ConvertFilterValue(GridColumn a_Column, object a_Value)
		{
			DataTable table = GridControl == null ? null : GridControl.DataTable;
			if(!(a_Value is string) || table == null || !table.Columns.Contains(a_Column.FieldName)) return a_Value;
			try
			{
				return Convert.ChangeType(a_Value, table.Columns[a_Column.FieldName].DataType, CultureInfo.CurrentCulture);
			}
			catch(Exception)
			{
				return a_Value;
			}
		}

		void ShowMenu(List<DevExpress.Utils.Menu.DXMenuItem> a_Items, Point a_Location)
		{
			ContextMenuStrip strip = new ContextMenuStrip();
			foreach(DevExpress.Utils.Menu.DXMenuItem item in a_Items)
			{
				if(item.BeginGroup && strip.Items.Count > 0) strip.Items.Add(new ToolStripSeparator());
				DevExpress.Utils.Menu.DXMenuItem current = item;
				strip.Items.Add(item.Caption, null, (s, e) => { if(current.Click != null) current.Click(current, e); });
			}
			strip.Show(GridControl, a_Location);
		}

		void ShowColumnMenu(GridColumn a_Column, Point a_Location)
		{
			// The menu offers only these six items, shown as a plain ContextMenuStrip. It lacks
			// the Clear Sorting, Group By Box, Filter Editor and Best Fit (all columns) entries
			// that the DevExpress column header menu has.
			DevExpress.XtraGrid.Menu.GridViewColumnMenu menu = new DevExpress.XtraGrid.Menu.GridViewColumnMenu(a_Column);
			menu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem("Sort Ascending", (s, e) => a_Column.SortOrder = ColumnSortOrder.Ascending));
			menu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem("Sort Descending", (s, e) => a_Column.SortOrder = ColumnSortOrder.Descending));
			menu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem("Group By This Column", (s, e) => a_Column.GroupIndex = GroupedColumnList().Count) { BeginGroup = true });
			menu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem("Hide This Column", (s, e) => a_Column.Visible = false));
			menu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem("Column Chooser", (s, e) => ColumnsCustomization()));
			menu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem("Best Fit", (s, e) => BestFitColumns()));
			if(PopupMenuShowing != null) PopupMenuShowing(this, new PopupMenuShowingEventArgs(GridMenuType.Column, menu));
			ShowMenu(menu.Items, a_Location);
		}

		// The footer menu: a summary kind for the column, its format given by GridMenuItemClick.
		void ShowFooterMenu(GridColumn a_Column, Point a_Location)
		{
			DevExpress.XtraGrid.Menu.GridViewMenu menu = new DevExpress.XtraGrid.Menu.GridViewMenu();
			foreach(SummaryItemType type in new SummaryItemType[] { SummaryItemType.Sum, SummaryItemType.Min, SummaryItemType.Max, SummaryItemType.Count, SummaryItemType.Average, SummaryItemType.None })
			{
				SummaryItemType t = type;
				if((t == SummaryItemType.Sum || t == SummaryItemType.Average) && !IsNumeric(a_Column)) continue;
				menu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem(t.ToString(), (s, e) => ApplySummary(a_Column, t)));
			}
			if(PopupMenuShowing != null) PopupMenuShowing(this, new PopupMenuShowingEventArgs(GridMenuType.Summary, menu));
			ShowMenu(menu.Items, a_Location);
		}

		internal void ApplySummary(GridColumn a_Column, SummaryItemType a_Type)
		{
			GridMenuItemClickEventArgs e = new GridMenuItemClickEventArgs(GridMenuType.Summary, a_Column, a_Type, a_Column.SummaryItem.GetDisplayFormatByType(a_Type, false));
			if(GridMenuItemClick != null) GridMenuItemClick(this, e);
			a_Column.SummaryItem.FieldName = a_Column.FieldName;
			a_Column.SummaryItem.SetSummary(a_Type, e.SummaryFormat);
			LayoutChanged();
		}
		#endregion
	}
}
