// Stand-in for the DevExpress grid control: it holds the views, binds the main view to its
// DataTable, paints the main view, scrolls it, and has the navigator with the append and remove
// buttons. Written from the callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid
{
	public partial class GridControl : UserControl, ISupportInitialize
	{
		public const int InvalidRowHandle = int.MinValue;
		public const int NewItemRowHandle = int.MinValue + 1;
		public const int AutoFilterRowHandle = -999997;

		object m_DataSource;
		BaseView m_MainView;
		DevExpress.Utils.ToolTipController m_ToolTipController;
		VScrollBar m_ScrollBar = new VScrollBar();
		ControlNavigator m_Navigator;
		bool m_UseEmbeddedNavigator;

		public DevExpress.XtraGrid.Repository.ViewRepositoryCollection ViewCollection { get; }
		public DevExpress.XtraGrid.Repository.ViewRepositoryCollection Views { get { return ViewCollection; } }
		public List<RepositoryItem> RepositoryItems { get; } = new List<RepositoryItem>();

		public GridControl()
		{
			ViewCollection = new DevExpress.XtraGrid.Repository.ViewRepositoryCollection(this);
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			BackColor = Color.White;
			m_ScrollBar.Dock = DockStyle.Right;
			m_ScrollBar.Scroll += (s, e) => { if(m_MainView != null) { m_MainView.TopOffset = m_ScrollBar.Value; Invalidate(); } };
			Controls.Add(m_ScrollBar);
			m_Navigator = new ControlNavigator(this);
			m_Navigator.Dock = DockStyle.Bottom;
			m_Navigator.Visible = false;
			Controls.Add(m_Navigator);
			DevExpress.LookAndFeel.UserLookAndFeel.Default.StyleChanged += (s, e) => Invalidate();
			// A new grid shows a plain grid view until another view is made the main one.
			MainView = new DevExpress.XtraGrid.Views.Grid.GridView();
		}

		// While the grid is initialised its views are loading.
		public void BeginInit()
		{
			foreach(BaseView view in ViewCollection) view.BeginLoading();
		}

		public void EndInit()
		{
			foreach(BaseView view in ViewCollection) view.EndLoading();
		}

		public bool UseEmbeddedNavigator
		{
			get { return m_UseEmbeddedNavigator; }
			set
			{
				m_UseEmbeddedNavigator = value;
				m_Navigator.Visible = value;
			}
		}

		public ControlNavigator EmbeddedNavigator { get { return m_Navigator; } }

		public BaseView MainView
		{
			get { return m_MainView; }
			set
			{
				if(m_MainView == value) return;
				if(m_MainView != null) m_MainView.HideEditor();
				m_MainView = value;
				if(value != null && !ViewCollection.Contains(value)) ViewCollection.Add(value);
				if(value != null)
				{
					value.TopOffset = 0;
					value.DataSourceChanged();
				}
				Invalidate();
			}
		}

		public object DataSource
		{
			get { return m_DataSource; }
			set
			{
				m_DataSource = value;
				foreach(BaseView view in ViewCollection) view.DataSourceChanged();
				Invalidate();
			}
		}

		/// <summary>
		/// Only a DataTable, or the table behind a DataView, comes out here, and any other data
		/// source gives null. DevExpress binds to other list sources too, such as any IList or
		/// IListSource.
		/// </summary>
		internal DataTable DataTable
		{
			get
			{
				if(m_DataSource is DataView) return ((DataView)m_DataSource).Table;
				return m_DataSource as DataTable;
			}
		}

		public DevExpress.Utils.ToolTipController ToolTipController
		{
			get { return m_ToolTipController; }
			set { m_ToolTipController = value; }
		}

		// The view that paints at a point of the control: the main view.
		public BaseView GetViewAt(Point a_Point)
		{
			// In this stub any point inside the control gives the main view. In DevExpress a point
			// over an expanded detail view gives that detail view.
			return ClientRectangle.Contains(a_Point) ? m_MainView : null;
		}

		internal Rectangle ViewBounds
		{
			get
			{
				Rectangle r = ClientRectangle;
				r.Width -= m_ScrollBar.Width;
				if(m_Navigator.Visible) r.Height -= m_Navigator.Height;
				return r;
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if(m_MainView == null) return;
			Rectangle bounds = ViewBounds;
			m_MainView.Draw(e.Graphics, bounds);
			int max = Math.Max(0, m_MainView.ContentHeight - bounds.Height / 2);
			m_ScrollBar.Maximum = max + m_ScrollBar.LargeChange;
			m_ScrollBar.LargeChange = Math.Max(1, bounds.Height / 2);
			m_ScrollBar.SmallChange = 20;
			if(m_MainView.TopOffset > max) m_MainView.TopOffset = max;
			m_ScrollBar.Value = Math.Min(m_MainView.TopOffset, m_ScrollBar.Maximum);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			if(m_MainView != null) m_MainView.MouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if(m_MainView != null) m_MainView.MouseUp(e);
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			if(m_MainView != null) m_MainView.MouseDoubleClick(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if(m_ToolTipController != null) m_ToolTipController.ShowFor(this, e.Location);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			if(m_MainView == null) return;
			m_MainView.TopOffset = Math.Max(0, Math.Min(m_ScrollBar.Maximum - m_ScrollBar.LargeChange, m_MainView.TopOffset - e.Delta / 3));
			Invalidate();
		}

		protected override bool IsInputKey(Keys keyData)
		{
			return (keyData & Keys.KeyCode) == Keys.Up || (keyData & Keys.KeyCode) == Keys.Down || base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if(m_MainView != null) m_MainView.KeyDown(e);
		}
	}

	public class NavigatorButton
	{
		Button m_Button;

		internal NavigatorButton(Button a_Button) { m_Button = a_Button; }

		public bool Enabled
		{
			get { return m_Button.Enabled; }
			set { m_Button.Enabled = value; }
		}
	}

	/// <summary>
	/// This stub has only the append and remove buttons. The DevExpress navigator also has buttons
	/// that move to the first, previous, next and last record and that edit, end or cancel an edit.
	/// </summary>
	public class NavigatorButtons
	{
		public NavigatorButton Append { get; internal set; }
		public NavigatorButton Remove { get; internal set; }
	}

	// The strip under the rows with the buttons that add a row and delete the selected rows.
	public class ControlNavigator : FlowLayoutPanel
	{
		public NavigatorButtons Buttons { get; } = new NavigatorButtons();

		internal ControlNavigator(GridControl a_Grid)
		{
			Height = 28;
			Buttons.Append = new NavigatorButton(AddButton("+", () => ((ColumnView)a_Grid.MainView).AddNewRow(), a_Grid));
			Buttons.Remove = new NavigatorButton(AddButton("-", () => ((ColumnView)a_Grid.MainView).DeleteSelectedRows(), a_Grid));
		}

		Button AddButton(string a_Text, Action a_Click, GridControl a_Grid)
		{
			Button button = new Button();
			button.Text = a_Text;
			button.Size = new Size(26, 22);
			button.Click += (s, e) => { if(a_Grid.MainView is ColumnView) a_Click(); };
			Controls.Add(button);
			return button;
		}
	}
}

namespace DevExpress.XtraGrid.Repository
{
	public class ViewRepositoryCollection : IEnumerable<BaseView>
	{
		List<BaseView> m_List = new List<BaseView>();
		GridControl m_Grid;

		internal ViewRepositoryCollection(GridControl a_Grid) { m_Grid = a_Grid; }

		public int Count { get { return m_List.Count; } }
		public BaseView this[int a_Index] { get { return m_List[a_Index]; } }
		internal bool Contains(BaseView a_View) { return m_List.Contains(a_View); }

		public void Add(BaseView a_View)
		{
			if(m_List.Contains(a_View)) return;
			m_List.Add(a_View);
			a_View.GridControl = m_Grid;
			a_View.DataSourceChanged();
		}

		public IEnumerator<BaseView> GetEnumerator() { return m_List.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
}
