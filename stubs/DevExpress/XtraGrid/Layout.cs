// Stand-in for the DevExpress view layout: the columns (and bands) with their visibility, width,
// sort and grouping, then the filter block (ActiveFilterString), then GroupSummarySortInfoState,
// written as XML. The reader stops at the end of the root element. Written from Manager's
// filter-history code, which cuts this text by property name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using DevExpress.Data;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.BandedGrid;

namespace DevExpress.XtraGrid.Views.Base
{
	public abstract partial class ColumnView
	{
		static XElement Property(string a_Name, object a_Value)
		{
			return new XElement("property", new XAttribute("name", a_Name), a_Value);
		}

		/// <summary>
		/// Only the columns, bands, filter string and an empty GroupSummarySortInfoState are
		/// written in this stub. DevExpress also saves other view settings, such as view options,
		/// depending on the view's OptionsLayout.
		/// </summary>
		public void SaveLayoutToStream(Stream a_Stream)
		{
			XElement root = new XElement("XtraSerializer", new XAttribute("version", "1.0"), new XAttribute("application", "View"));
			XElement columns = Property("Columns", null);
			foreach(GridColumn col in Columns)
				columns.Add(Property("Item", new object[] {
					Property("FieldName", col.FieldName), Property("Visible", col.Visible), Property("VisibleIndex", col.VisibleOrder),
					Property("Width", col.Width), Property("SortOrder", col.SortOrder), Property("SortIndex", col.SortIndex),
					Property("GroupIndex", col.GroupIndex) }));
			root.Add(columns);
			if(this is BandedGridView)
			{
				XElement bands = Property("Bands", null);
				foreach(GridBand band in ((BandedGridView)this).Bands)
					bands.Add(Property("Item", new object[] { Property("Caption", band.Caption), Property("Visible", band.Visible) }));
				root.Add(bands);
			}
			root.Add(Property("ActiveFilterString", ActiveFilterString));
			root.Add(Property("GroupSummarySortInfoState", null));
			XmlWriterSettings settings = new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true, Encoding = new System.Text.UTF8Encoding(false) };
			using(XmlWriter w = XmlWriter.Create(a_Stream, settings)) root.Save(w);
		}

		// Reads one layout from the stream and applies what it names; what follows the root
		// element is not read.
		public void RestoreLayoutFromStream(Stream a_Stream)
		{
			XElement root;
			using(XmlReader r = XmlReader.Create(a_Stream, new XmlReaderSettings { CloseInput = false }))
			{
				r.MoveToContent();
				root = XElement.Load(r.ReadSubtree());
			}
			BeginLoading();
			BeginSort();
			try
			{
				foreach(XElement p in root.Elements("property"))
				{
					string name = (string)p.Attribute("name");
					if(name == "Columns") RestoreColumns(p);
					else if(name == "Bands" && this is BandedGridView) RestoreBands(p);
					else if(name == "ActiveFilterString") ActiveFilterString = p.Value;
				}
			}
			finally
			{
				EndSort();
				EndLoading();
			}
		}

		static Dictionary<string, string> Items(XElement a_Item)
		{
			Dictionary<string, string> values = new Dictionary<string, string>();
			foreach(XElement p in a_Item.Elements("property")) values[(string)p.Attribute("name")] = p.Value;
			return values;
		}

		void RestoreColumns(XElement a_Columns)
		{
			foreach(XElement item in a_Columns.Elements("property"))
			{
				Dictionary<string, string> v = Items(item);
				// This stub finds a column by its FieldName. DevExpress matches each column of a
				// saved layout to the grid's column by the column's Name property.
				GridColumn col = v.ContainsKey("FieldName") ? Columns[v["FieldName"]] : null;
				if(col == null) continue;
				col.Visible = bool.Parse(v["Visible"]);
				col.VisibleOrder = int.Parse(v["VisibleIndex"]);
				col.Width = int.Parse(v["Width"]);
				col.SortOrder = (ColumnSortOrder)Enum.Parse(typeof(ColumnSortOrder), v["SortOrder"]);
				col.SortIndex = int.Parse(v["SortIndex"]);
				col.GroupIndex = int.Parse(v["GroupIndex"]);
				m_VisibleCounter = Math.Max(m_VisibleCounter, col.VisibleOrder);
				m_SortCounter = Math.Max(m_SortCounter, col.SortIndex);
			}
		}

		void RestoreBands(XElement a_Bands)
		{
			foreach(XElement item in a_Bands.Elements("property"))
			{
				Dictionary<string, string> v = Items(item);
				foreach(GridBand band in ((BandedGridView)this).Bands)
					if(band.Caption == v["Caption"]) band.Visible = bool.Parse(v["Visible"]);
			}
		}
	}
}
