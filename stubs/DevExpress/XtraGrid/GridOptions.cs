// Stand-in for the option objects, flags and small types of the DevExpress grid view that
// ZenneVan and the project's GridView part use. Written from the callers.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid.Views.Grid
{
	public enum GridState { Normal, Editing, ColumnDown, ColumnDragging, ColumnSizing, RowDetailSizing, RowSizing }
	public enum GroupFooterShowMode { Hidden, VisibleIfExpanded, VisibleAlways }
	public enum DrawFocusRectStyle { None, RowFocus, CellFocus }
	public enum GridMenuType { Column, Summary, Group, Row, User }

	[Flags]
	public enum BehaviorOptionsFlags { None = 0, Editable = 1, RowAutoHeight = 2, MultiSelect = 4, AllowZoomDetail = 8, AutoMoveRowFocus = 16, AllowColumnMoving = 32 }
	[Flags]
	public enum PrintOptionsFlags { None = 0, PrintHeader = 1, PrintFooter = 2 }
	[Flags]
	public enum ViewOptionsFlags { None = 0, ShowGroupPanel = 1, ShowFooter = 2 }
	[Flags]
	public enum MenuOptionsFlags { None = 0, EnableColumnMenu = 1, EnableFooterMenu = 2 }

	public interface IGridDesignTime { }

	// Option objects: each says whether it differs from its defaults for the layout writer.
	public abstract class GridOptionsBase
	{
		/// <summary>
		/// In this stub this and the other ShouldSerializeCore methods always return true, so every
		/// option object counts as changed. In DevExpress they return true only when some setting
		/// differs from its default.
		/// </summary>
		internal bool ShouldSerializeCore(object a_Owner) { return true; }
	}

	public class GridOptionsBehavior : ColumnViewOptionsBehavior
	{
		public bool AutoMoveRowFocus { get; set; } = true;

		internal bool ShouldSerializeCore(object a_Owner) { return true; }

		internal void ConvertFromFlags(BehaviorOptionsFlags a_Flags)
		{
			Editable = (a_Flags & BehaviorOptionsFlags.Editable) != 0;
			AutoMoveRowFocus = (a_Flags & BehaviorOptionsFlags.AutoMoveRowFocus) != 0;
		}
	}

	public class GridOptionsSelection : ColumnViewOptionsSelection
	{
		public bool InvertSelection { get; set; }

		internal bool ShouldSerializeCore(object a_Owner) { return true; }
	}

	public class GridOptionsView : ColumnViewOptionsView
	{
		public bool ColumnAutoWidth { get; set; } = true;
		public GroupFooterShowMode GroupFooterShowMode { get; set; } = GroupFooterShowMode.VisibleIfExpanded;
		public bool ShowFooter { get; set; }
		public bool ShowAutoFilterRow { get; set; }
		public bool EnableAppearanceEvenRow { get; set; }
		public bool ShowGroupPanel { get; set; } = true;
		public bool RowAutoHeight { get; set; }
		public bool ShowDetailButtons { get; set; } = true;

		internal bool ShouldSerializeCore(object a_Owner) { return true; }

		internal void ConvertFromFlags(ViewOptionsFlags a_Flags)
		{
			ShowGroupPanel = (a_Flags & ViewOptionsFlags.ShowGroupPanel) != 0;
			ShowFooter = (a_Flags & ViewOptionsFlags.ShowFooter) != 0;
		}
	}

	/// <summary>
	/// This stub's class is empty. The DevExpress GridOptionsHint holds flags such as ShowCellHints
	/// and ShowColumnHeaderHints.
	/// </summary>
	public class GridOptionsHint : GridOptionsBase { }

	public class GridOptionsDetail : GridOptionsBase
	{
		public bool EnableMasterViewMode { get; set; } = true;

		internal void ConvertFromFlags(BehaviorOptionsFlags a_Flags)
		{
			EnableMasterViewMode = (a_Flags & BehaviorOptionsFlags.AllowZoomDetail) != 0;
		}
	}

	public class GridOptionsCustomization : GridOptionsBase
	{
		public bool AllowColumnMoving { get; set; } = true;

		internal void ConvertFromFlags(BehaviorOptionsFlags a_Flags)
		{
			AllowColumnMoving = (a_Flags & BehaviorOptionsFlags.AllowColumnMoving) != 0;
		}
	}

	public class GridOptionsNavigation : GridOptionsBase
	{
		public bool AutoMoveRowFocus { get; set; } = true;

		internal void ConvertFromFlags(BehaviorOptionsFlags a_Flags)
		{
			AutoMoveRowFocus = (a_Flags & BehaviorOptionsFlags.AutoMoveRowFocus) != 0;
		}
	}

	public class GridOptionsMenu : GridOptionsBase
	{
		public bool EnableColumnMenu { get; set; } = true;
		public bool EnableFooterMenu { get; set; } = true;

		internal void ConvertFromFlags(MenuOptionsFlags a_Flags)
		{
			EnableColumnMenu = (a_Flags & MenuOptionsFlags.EnableColumnMenu) != 0;
			EnableFooterMenu = (a_Flags & MenuOptionsFlags.EnableFooterMenu) != 0;
		}
	}

	public class GridOptionsPrint : GridOptionsBase
	{
		public bool PrintHeader { get; set; } = true;
		public bool PrintBandHeader { get; set; } = true;
		public bool PrintFooter { get; set; } = true;
		public bool PrintSelectedRowsOnly { get; set; }
		public bool PrintDetails { get; set; }

		internal void ConvertFromFlags(PrintOptionsFlags a_Flags)
		{
			PrintHeader = (a_Flags & PrintOptionsFlags.PrintHeader) != 0;
			PrintFooter = (a_Flags & PrintOptionsFlags.PrintFooter) != 0;
		}
	}

	// The view's style set; the grid keeps one for the project's ViewStyles property.
	public class ViewStyles { }

	public class InitNewRowEventArgs : EventArgs
	{
		public int RowHandle { get; }

		public InitNewRowEventArgs(int a_RowHandle) { RowHandle = a_RowHandle; }
	}
	public delegate void InitNewRowEventHandler(object sender, InitNewRowEventArgs e);

	public class PopupMenuShowingEventArgs : EventArgs
	{
		public GridMenuType MenuType { get; }
		public DevExpress.XtraGrid.Menu.GridViewMenu Menu { get; }

		public PopupMenuShowingEventArgs(GridMenuType a_Type, DevExpress.XtraGrid.Menu.GridViewMenu a_Menu)
		{
			MenuType = a_Type;
			Menu = a_Menu;
		}
	}
	public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

	public class GridMenuItemClickEventArgs : EventArgs
	{
		public GridMenuType MenuType { get; }
		public GridColumn Column { get; }
		public DevExpress.Data.SummaryItemType SummaryType { get; }
		public string SummaryFormat { get; set; }

		public GridMenuItemClickEventArgs(GridMenuType a_Type, GridColumn a_Column, DevExpress.Data.SummaryItemType a_SummaryType, string a_SummaryFormat)
		{
			MenuType = a_Type;
			Column = a_Column;
			SummaryType = a_SummaryType;
			SummaryFormat = a_SummaryFormat;
		}
	}
	public delegate void GridMenuItemClickEventHandler(object sender, GridMenuItemClickEventArgs e);
}

namespace DevExpress.XtraGrid.Views.Grid.Customization
{
	// The column chooser: lists the hidden columns; a double click shows one again.
	public class CustomizationForm : Form
	{
		ListBox m_List = new ListBox();
		DevExpress.XtraGrid.Views.Grid.GridView m_View;

		internal CustomizationForm(DevExpress.XtraGrid.Views.Grid.GridView a_View)
		{
			m_View = a_View;
			Text = "Customization";
			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			Size = new Size(200, 260);
			StartPosition = FormStartPosition.Manual;
			m_List.Dock = DockStyle.Fill;
			m_List.DoubleClick += (s, e) =>
			{
				GridColumn col = m_List.SelectedItem is ColumnItem ? ((ColumnItem)m_List.SelectedItem).Column : null;
				if(col != null) col.Visible = true;
				Fill();
			};
			Controls.Add(m_List);
			Fill();
		}

		internal void Fill()
		{
			m_List.Items.Clear();
			foreach(GridColumn col in m_View.Columns)
				if(!col.Visible) m_List.Items.Add(new ColumnItem(col));
		}

		class ColumnItem
		{
			internal GridColumn Column;
			internal ColumnItem(GridColumn a_Column) { Column = a_Column; }
			public override string ToString() { return Column.Caption; }
		}
	}
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
	public class GridHitInfo
	{
		public int RowHandle { get; internal set; } = GridControl.InvalidRowHandle;
		public GridColumn Column { get; internal set; }
		public bool InRowCell { get; internal set; }
		public bool InDataRow { get { return RowHandle >= 0; } }
		internal bool InColumnHeader;
		internal bool InFooter;
		internal bool InFilterRow;
		internal bool InGroupRow;
		internal bool InGroupPanel;
	}

	public class GridGroupRowInfo
	{
		public int RowHandle { get; }
		public GridColumn Column { get; }
		public string GroupText { get; set; }

		internal GridGroupRowInfo(int a_RowHandle, GridColumn a_Column, string a_GroupText)
		{
			RowHandle = a_RowHandle;
			Column = a_Column;
			GroupText = a_GroupText;
		}
	}

	public class GridViewRects
	{
		public int ColumnPanelWidth { get; internal set; }
	}

	public class GridViewInfo
	{
		public GridViewRects ViewRects { get; } = new GridViewRects();
		public Size PlusMinusButtonSize { get { return new Size(9, 9); } }
	}
}

namespace DevExpress.XtraGrid.Views.Grid.Handler
{
	// Keeps where the mouse went down, for the pressed column header.
	public class GridHandler
	{
		public DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo DownPointHitInfo { get; internal set; } = new DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo();
	}
}

namespace DevExpress.XtraGrid.Menu
{
	public class GridViewMenu
	{
		public System.Collections.Generic.List<DevExpress.Utils.Menu.DXMenuItem> Items { get; } = new System.Collections.Generic.List<DevExpress.Utils.Menu.DXMenuItem>();
	}

	public class GridViewColumnMenu : GridViewMenu
	{
		public GridColumn Column { get; }

		internal GridViewColumnMenu(GridColumn a_Column) { Column = a_Column; }
	}
}
