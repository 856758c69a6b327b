// Stand-in for the DevExpress banded grid view: a grid view whose columns sit in bands, with the
// band captions painted above the column headers. Written from the callers.
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid.Views.BandedGrid
{
	/// <summary>
	/// Keeps bands and columns in step: setting a column's OwnerBand moves it between band lists
	/// and adds it to the band's view. DisplayColumns lists the shown columns band by band, and
	/// AddBandCells puts one caption cell above the headers for each visible band, as wide as its
	/// columns.
	/// </summary>
	public class BandedViewAppearances : GridViewAppearances { }

	public class BandedGridColumn : GridColumn
	{
		GridBand m_OwnerBand;

		// Setting the band also puts the column in the band's view.
		public GridBand OwnerBand
		{
			get { return m_OwnerBand; }
			set
			{
				if(m_OwnerBand == value) return;
				if(m_OwnerBand != null) m_OwnerBand.Columns.Remove(this);
				m_OwnerBand = value;
				if(value != null) value.Columns.Add(this);
			}
		}
	}

	public class BandedGridColumnCollection : IEnumerable<BandedGridColumn>
	{
		List<BandedGridColumn> m_List = new List<BandedGridColumn>();
		GridBand m_Band;

		internal BandedGridColumnCollection(GridBand a_Band) { m_Band = a_Band; }

		public int Count { get { return m_List.Count; } }
		public BandedGridColumn this[int a_Index] { get { return m_List[a_Index]; } }

		public int VisibleColumnCount
		{
			get { return m_List.FindAll(c => c.Visible && c.GroupIndex < 0).Count; }
		}

		public void Add(BandedGridColumn a_Column)
		{
			if(!m_List.Contains(a_Column)) m_List.Add(a_Column);
			a_Column.OwnerBand = m_Band;
			if(m_Band.View != null) m_Band.View.Columns.Add(a_Column);
		}

		internal void Remove(BandedGridColumn a_Column) { m_List.Remove(a_Column); }

		public IEnumerator<BandedGridColumn> GetEnumerator() { return m_List.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class GridBand
	{
		bool m_Visible = true;

		public string Caption { get; set; } = "";
		public BandedGridColumnCollection Columns { get; }
		internal BandedGridView View { get; set; }

		public GridBand() { Columns = new BandedGridColumnCollection(this); }

		public bool Visible
		{
			get { return m_Visible; }
			set
			{
				m_Visible = value;
				if(View != null) View.LayoutChanged();
			}
		}
	}

	public class GridBandCollection : IEnumerable<GridBand>
	{
		List<GridBand> m_List = new List<GridBand>();
		BandedGridView m_View;

		internal GridBandCollection(BandedGridView a_View) { m_View = a_View; }

		public int Count { get { return m_List.Count; } }
		public GridBand this[int a_Index] { get { return m_List[a_Index]; } }

		public GridBand Add()
		{
			GridBand band = new GridBand();
			band.View = m_View;
			m_List.Add(band);
			m_View.LayoutChanged();
			return band;
		}

		public void Clear()
		{
			foreach(GridBand band in m_List) band.View = null;
			m_List.Clear();
			m_View.LayoutChanged();
		}

		public IEnumerator<GridBand> GetEnumerator() { return m_List.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class BandedGridView : GridView
	{
		public GridBandCollection Bands { get; }

		public BandedGridView() { Bands = new GridBandCollection(this); }

		protected override BaseAppearanceCollection CreateAppearance() { return new BandedViewAppearances(); }

		// The shown columns of the shown bands, band by band.
		internal override List<GridColumn> DisplayColumns()
		{
			List<GridColumn> visible = VisibleColumnList();
			List<GridColumn> list = new List<GridColumn>();
			foreach(GridBand band in Bands)
			{
				if(!band.Visible) continue;
				foreach(GridColumn col in visible)
					if(col is BandedGridColumn && ((BandedGridColumn)col).OwnerBand == band) list.Add(col);
			}
			// Columns with no band are added at the end and shown here, whereas DevExpress shows a
			// banded-grid column only while it belongs to a visible band.
			foreach(GridColumn col in visible)
				if(!(col is BandedGridColumn) || ((BandedGridColumn)col).OwnerBand == null) list.Add(col);
			return list;
		}

		internal override int AddBandCells(List<LayoutCell> a_Cells, int a_Left, int a_Top)
		{
			List<GridColumn> columns = DisplayColumns();
			int x = a_Left;
			foreach(GridBand band in Bands)
			{
				if(!band.Visible) continue;
				int width = 0;
				foreach(GridColumn col in columns)
					if(((BandedGridColumn)col).OwnerBand == band) width += col.Width;
				if(width == 0) continue;
				a_Cells.Add(new LayoutCell { Bounds = new System.Drawing.Rectangle(x, a_Top, width, HeaderPixels), Kind = CellKind.Band, Text = band.Caption });
				x += width;
			}
			return HeaderPixels;
		}
	}
}
