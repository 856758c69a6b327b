// Stand-in for the DevExpress export links: they walk a view's bands, headers, rows, group rows
// and footers and hand the cells to an export provider, which writes the XML file. Written from
// the callers (Manager.ExportTo and CustomBandedViewExportLink).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;
using DevExpress.Utils.Drawing;
using DevExpress.XtraExport;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Export;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Card;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraExport
{
	public interface IExportProvider
	{
		int RegisterStyle(AppearanceObject a_Style);
		void SetCellStyleAndUnion(int a_Col, int a_Row, int a_Width, int a_Height, AppearanceObject a_Style);
		void SetCellString(int a_Col, int a_Row, string a_Text);
		void SetCellData(int a_Col, int a_Row, object a_Data);
		void Commit();
	}

	// Collects the cells and writes them as rows of cells to an XML file.
	public class ExportXmlProvider : IExportProvider
	{
		string m_FileName;
		List<AppearanceObject> m_Styles = new List<AppearanceObject>();
		SortedDictionary<int, SortedDictionary<int, object>> m_Cells = new SortedDictionary<int, SortedDictionary<int, object>>();

		public ExportXmlProvider(string a_FileName) { m_FileName = a_FileName; }

		public int RegisterStyle(AppearanceObject a_Style)
		{
			m_Styles.Add(a_Style);
			return m_Styles.Count - 1;
		}

		/// <summary>
		/// This stub ignores the style and the span, so no merged cells or appearance reach the
		/// XML; the library's providers apply both.
		/// </summary>
		public void SetCellStyleAndUnion(int a_Col, int a_Row, int a_Width, int a_Height, AppearanceObject a_Style) { }

		public void SetCellString(int a_Col, int a_Row, string a_Text) { SetCellData(a_Col, a_Row, a_Text); }

		public void SetCellData(int a_Col, int a_Row, object a_Data)
		{
			SortedDictionary<int, object> row;
			if(!m_Cells.TryGetValue(a_Row, out row)) m_Cells[a_Row] = row = new SortedDictionary<int, object>();
			row[a_Col] = a_Data;
		}

		public void Commit()
		{
			XmlWriterSettings settings = new XmlWriterSettings { Indent = true, Encoding = new System.Text.UTF8Encoding(false) };
			using(XmlWriter w = XmlWriter.Create(m_FileName, settings))
			{
				w.WriteStartElement("Table");
				foreach(KeyValuePair<int, SortedDictionary<int, object>> row in m_Cells)
				{
					w.WriteStartElement("Row");
					foreach(KeyValuePair<int, object> cell in row.Value)
					{
						w.WriteStartElement("Cell");
						w.WriteAttributeString("Index", cell.Key.ToString());
						object data = cell.Value;
						w.WriteAttributeString("Type", data is string || data == null || data is DBNull ? "String" : data is DateTime ? "DateTime" : "Number");
						w.WriteString(data is IFormattable ? ((IFormattable)data).ToString(null, System.Globalization.CultureInfo.InvariantCulture) : Convert.ToString(data));
						w.WriteEndElement();
					}
					w.WriteEndElement();
				}
				w.WriteEndElement();
			}
		}
	}
}

namespace DevExpress.XtraGrid.Export
{
	public class ColumnExportInfo
	{
		public BandedGridColumn Column { get; internal set; }
		public int Col { get; internal set; }
		public int UnionWidth { get; internal set; } = 1;
	}

	// One line of columns in a band; a band here has one line.
	public class ColumnExportInfoLine : List<ColumnExportInfo>
	{
		/// <summary>
		/// Fixed at one, so every shown column of a band goes in a single line, whereas DevExpress
		/// banded views can stack a band's columns in several rows.
		/// </summary>
		public int MaxRowCount { get { return 1; } }
	}

	public class BandExportInfo
	{
		public GridBand Band { get; internal set; }
		public int Col { get; internal set; }
		public int Width { get; internal set; }
		public int Height { get; private set; } = 1;
		/// <summary>
		/// Always empty here, since CalcBandInfos walks only the top-level Bands collection;
		/// DevExpress bands can nest child bands.
		/// </summary>
		public BandExportInfo[] Children { get; internal set; } = new BandExportInfo[0];
		public bool HasChildren { get { return Children.Length > 0; } }
		public List<ColumnExportInfoLine> ColumnInfos { get; } = new List<ColumnExportInfoLine>();

		public void CorrectHeight(int a_Height) { Height = a_Height; }
	}

	public abstract class BaseExportLink
	{
		protected IExportProvider fProvider;

		public BaseView View { get; }
		public bool ExportAll { get; set; } = true;
		public bool ExportCellsAsDisplayText { get; set; }

		protected BaseExportLink(BaseView a_View, IExportProvider a_Provider)
		{
			View = a_View;
			fProvider = a_Provider;
		}

		// Writes the view to the provider, and the provider to its file when a_Commit is set.
		public void ExportTo(bool a_Commit)
		{
			Export();
			if(a_Commit) fProvider.Commit();
		}

		protected abstract void Export();

		// The rows to write: all shown rows, or only the selected ones.
		protected List<int> RowsToExport()
		{
			ColumnView view = (ColumnView)View;
			List<int> rows = view.VisibleRowHandles();
			if(!ExportAll) rows = rows.FindAll(h => view.IsRowSelected(h));
			return rows;
		}

		/// <summary>
		/// Fixed values in this stub: every row is one line high and takes the Row appearance for
		/// itself and each cell, where the library uses the row's own height and cell styles.
		/// </summary>
		protected int GetRowHeight(int a_RowHandle) { return 1; }
		protected AppearanceObject GetDataRowStyle(int a_RowHandle) { return View.Appearance["Row"]; }
		protected AppearanceObject GetDataRowCellStyle(int a_RowHandle, GridColumn a_Column) { return View.Appearance["Row"]; }

		// The XML cells carry no borders, so there is nothing to write for them.
		protected void SetBorders(int a_Col, int a_Row, int a_Width, int a_Height, int a_Style) { }

		protected void WriteCell(int a_Col, int a_Row, int a_Handle, GridColumn a_Column)
		{
			ColumnView view = (ColumnView)View;
			if(ExportCellsAsDisplayText) fProvider.SetCellString(a_Col, a_Row, view.GetRowCellDisplayText(a_Handle, a_Column));
			else fProvider.SetCellData(a_Col, a_Row, view.GetRowCellValue(a_Handle, a_Column));
		}
	}

	public class BandedViewExportLink : BaseExportLink
	{
		protected List<BandExportInfo> bandInfos = new List<BandExportInfo>();

		public bool ExpandAll { get; set; } = true;
		/// <summary>
		/// Nothing in this stub reads this flag, so detail views are never written; DevExpress
		/// exports details when it is set.
		/// </summary>
		public bool ExportDetails { get; set; }

		public BandedViewExportLink(BaseView a_View, IExportProvider a_Provider) : base(a_View, a_Provider) { }

		GridView GridView { get { return (GridView)View; } }

		// One export column per shown column, the leftmost band starting after the group indent.
		protected virtual void CalcBandInfos()
		{
			bandInfos.Clear();
			BandedGridView view = View as BandedGridView;
			int col = 0, indent = GridView.SortInfo.GroupCount;
			List<GridColumn> columns = GridView.DisplayColumns();
			foreach(GridBand band in view.Bands)
			{
				if(!band.Visible) continue;
				BandExportInfo info = new BandExportInfo { Band = band, Col = col };
				ColumnExportInfoLine line = new ColumnExportInfoLine();
				int offset = bandInfos.Count == 0 ? indent : 0;
				foreach(GridColumn c in columns)
					if(((BandedGridColumn)c).OwnerBand == band) line.Add(new ColumnExportInfo { Column = (BandedGridColumn)c, Col = offset + line.Count });
				if(line.Count == 0) continue;
				info.ColumnInfos.Add(line);
				info.Width = offset + line.Count;
				bandInfos.Add(info);
				col += info.Width;
			}
		}

		protected bool IsMostLeftBand(BandExportInfo a_Info) { return bandInfos.Count > 0 && bandInfos[0] == a_Info; }

		protected override void Export()
		{
			CalcBandInfos();
			int row = 0;
			LoadBands(ref row);
			foreach(BandExportInfo info in bandInfos) LoadHeaderContent(info, row);
			if(GridView.OptionsPrint.PrintHeader) row++;
			if(ExpandAll) GridView.ExpandAllGroups();
			foreach(int handle in RowsToExport())
			{
				if(handle < 0)
				{
					LoadGroupRowContent(ref row, handle);
					continue;
				}
				foreach(BandExportInfo info in bandInfos) LoadRowData(info, 0, row, handle);
				row++;
				LoadGroupFooterContent(ref row, handle);
			}
			if(GridView.OptionsView.ShowFooter && GridView.OptionsPrint.PrintFooter)
			{
				foreach(BandExportInfo info in bandInfos) LoadFooterContent(info, row);
				row++;
			}
		}

		protected virtual void LoadBands(ref int a_Row)
		{
			if(!GridView.OptionsPrint.PrintBandHeader || bandInfos.Count == 0) return;
			foreach(BandExportInfo info in bandInfos) LoadBand(info, a_Row);
			a_Row++;
		}

		protected virtual void LoadBand(BandExportInfo a_Info, int a_StartRow)
		{
			fProvider.SetCellStyleAndUnion(a_Info.Col, a_StartRow, a_Info.Width, 1, View.Appearance["BandPanel"]);
			fProvider.SetCellString(a_Info.Col + (IsMostLeftBand(a_Info) ? GridView.SortInfo.GroupCount : 0), a_StartRow, a_Info.Band.Caption);
		}

		protected virtual void LoadHeaderContent(BandExportInfo a_Info, int a_StartRow)
		{
			if(!GridView.OptionsPrint.PrintHeader) return;
			foreach(ColumnExportInfoLine line in a_Info.ColumnInfos)
				foreach(ColumnExportInfo c in line) fProvider.SetCellString(a_Info.Col + c.Col, a_StartRow, c.Column.Caption);
		}

		protected virtual void LoadFooterContent(BandExportInfo a_Info, int a_StartRow)
		{
			foreach(ColumnExportInfoLine line in a_Info.ColumnInfos)
				foreach(ColumnExportInfo c in line)
				{
					string text = GridView.GetFooterText(c.Column);
					if(text.Length > 0) fProvider.SetCellString(a_Info.Col + c.Col, a_StartRow, text);
				}
		}

		protected virtual void LoadGroupRowContent(ref int a_Row, int a_Handle)
		{
			fProvider.SetCellString(GridView.GetGroupLevel(a_Handle), a_Row, GridView.GetGroupRowDisplayText(a_Handle));
			a_Row++;
		}

		// Writes the group footer after the last row of a group that shows one.
		protected virtual void LoadGroupFooterContent(ref int a_Row, int a_Handle)
		{
			Dictionary<GridColumn, string> texts = GridView.GetGroupFooterTexts(a_Handle);
			if(texts == null) return;
			foreach(BandExportInfo info in bandInfos)
				foreach(ColumnExportInfoLine line in info.ColumnInfos)
					foreach(ColumnExportInfo c in line)
						if(texts.ContainsKey(c.Column)) fProvider.SetCellString(info.Col + c.Col, a_Row, texts[c.Column]);
			a_Row++;
		}

		protected virtual void LoadRowData(BandExportInfo a_Info, int a_Level, int a_Row, int a_Handle)
		{
			foreach(ColumnExportInfoLine line in a_Info.ColumnInfos)
				foreach(ColumnExportInfo c in line) WriteCell(a_Info.Col + c.Col, a_Row, a_Handle, c.Column);
		}
	}

	// A card view as a table: the captions, then one line per card.
	public class CardViewExportLink : BaseExportLink
	{
		public CardViewExportLink(BaseView a_View, IExportProvider a_Provider) : base(a_View, a_Provider) { }

		protected override void Export()
		{
			CardView view = (CardView)View;
			List<GridColumn> columns = view.VisibleColumnList();
			for(int i = 0; i < columns.Count; i++) fProvider.SetCellString(i, 0, columns[i].Caption);
			int row = 1;
			foreach(int handle in RowsToExport())
			{
				for(int i = 0; i < columns.Count; i++) WriteCell(i, row, handle, columns[i]);
				row++;
			}
		}
	}
}

namespace DevExpress.XtraGrid.Views.Base
{
	public abstract partial class BaseView
	{
		// The link that writes this view to an export provider.
		public virtual BaseExportLink CreateExportLink(IExportProvider a_Provider)
		{
			if(this is CardView) return new CardViewExportLink(this, a_Provider);
			return new BandedViewExportLink(this, a_Provider);
		}
	}
}
