// Stand-in for the DevExpress grid columns, their filters, sort info and summary items. Written
// from the callers in DevExpressXtraGridViewsGrid and ZenneVan.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid.Columns
{
	public enum ColumnSortMode { Default, Value, DisplayText, Custom }
	public enum ColumnFilterMode { Value, DisplayText }
	public enum AutoFilterCondition { Default, Like, Equals }
	public enum ColumnFilterType { None, Custom, AutoFilter, Value }

	public class OptionsColumn
	{
		public bool ReadOnly { get; set; }
	}

	public class OptionsColumnFilter
	{
		public AutoFilterCondition AutoFilterCondition { get; set; }
	}

	// A column's filter: the criteria text, the caption shown for it, the value typed in the
	// filter row and how it was made.
	public class ColumnFilterInfo
	{
		public static readonly ColumnFilterInfo Empty = new ColumnFilterInfo("", "");

		public string FilterString { get; }
		public string DisplayText { get; }
		public object Value { get; }
		public ColumnFilterType Type { get; }

		public ColumnFilterInfo(string a_FilterString, string a_DisplayText)
			: this(a_FilterString, a_DisplayText, null, string.IsNullOrEmpty(a_FilterString) ? ColumnFilterType.None : ColumnFilterType.Custom)
		{
		}

		public ColumnFilterInfo(string a_FilterString, string a_DisplayText, object a_Value, ColumnFilterType a_Type)
		{
			FilterString = a_FilterString ?? "";
			DisplayText = a_DisplayText ?? "";
			Value = a_Value;
			Type = a_Type;
		}

		internal CriteriaOperator FilterCriteria { get { return CriteriaOperator.Parse(FilterString); } }
	}

	public class GridColumn
	{
		ColumnFilterInfo m_FilterInfo = ColumnFilterInfo.Empty;
		ColumnSortOrder m_SortOrder;
		int m_GroupIndex = -1;
		bool m_Visible;

		public string FieldName { get; set; } = "";
		public string Caption { get; set; } = "";
		public int Width { get; set; } = 75;
		public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
		public OptionsColumnFilter OptionsFilter { get; } = new OptionsColumnFilter();
		public RepositoryItem ColumnEdit { get; set; }
		public ColumnSortMode SortMode { get; set; }
		public ColumnFilterMode FilterMode { get; set; }
		public FormatInfo DisplayFormat { get; } = new FormatInfo();
		public GridColumnSummaryItem SummaryItem { get; } = new GridColumnSummaryItem();
		public ColumnView View { get; internal set; }
		internal int VisibleOrder = -1;
		internal int SortIndex;

		public bool Visible
		{
			get { return m_Visible; }
			set
			{
				if(m_Visible == value) return;
				m_Visible = value;
				VisibleOrder = value && View != null ? View.NextVisibleIndex() : -1;
				Changed(false);
			}
		}

		// The place among the view's shown columns, -1 when hidden; setting it shows the column there.
		public int VisibleIndex
		{
			get { return View.VisibleColumnList().IndexOf(this); }
			set
			{
				List<GridColumn> list = View.VisibleColumnList();
				list.Remove(this);
				list.Insert(value, this);
				m_Visible = true;
				foreach(GridColumn col in list) col.VisibleOrder = View.NextVisibleIndex();
				Changed(false);
			}
		}

		public ColumnSortOrder SortOrder
		{
			get { return m_SortOrder; }
			set
			{
				if(m_SortOrder == value) return;
				if(m_SortOrder == ColumnSortOrder.None && View != null) SortIndex = View.NextSortIndex();
				m_SortOrder = value;
				Changed(true);
			}
		}

		// Setting a group index also sorts the column ascending when it has no order yet.
		public int GroupIndex
		{
			get { return m_GroupIndex; }
			set
			{
				if(value < 0) value = -1;
				if(m_GroupIndex == value) return;
				m_GroupIndex = value;
				if(value >= 0 && m_SortOrder == ColumnSortOrder.None) SortOrder = ColumnSortOrder.Ascending;
				Changed(true);
			}
		}

		public ColumnFilterInfo FilterInfo
		{
			get { return m_FilterInfo; }
			set
			{
				m_FilterInfo = value ?? ColumnFilterInfo.Empty;
				Changed(true);
			}
		}

		public ColumnFilterMode GetFilterMode() { return FilterMode; }

		// Rows a banded column spans in its band; always one here.
		public int RowCount { get { return 1; } }

		void Changed(bool a_Data)
		{
			if(View != null) View.ColumnChanged(a_Data);
		}
	}

	public class GridColumnSortInfo
	{
		public GridColumn Column { get; }
		public ColumnSortOrder SortOrder { get { return Column.SortOrder; } }

		internal GridColumnSortInfo(GridColumn a_Column) { Column = a_Column; }
	}

	// The sorted columns of a view: the grouped ones first, by group index, then the others in the
	// order they were sorted.
	public class GridColumnSortInfoCollection : IEnumerable<GridColumnSortInfo>
	{
		ColumnView m_View;

		internal GridColumnSortInfoCollection(ColumnView a_View) { m_View = a_View; }

		public int GroupCount { get { return m_View.GroupedColumnList().Count; } }

		public IEnumerator<GridColumnSortInfo> GetEnumerator()
		{
			foreach(GridColumn col in m_View.SortedColumnList()) yield return new GridColumnSortInfo(col);
		}

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	/// <summary>
	/// For edits this stub has only Add and Clear. The DevExpress collection also has members such
	/// as AddField and Remove.
	/// </summary>
	public class GridColumnCollection : IEnumerable<GridColumn>
	{
		List<GridColumn> m_List = new List<GridColumn>();
		ColumnView m_View;

		internal GridColumnCollection(ColumnView a_View) { m_View = a_View; }

		public int Count { get { return m_List.Count; } }
		public GridColumn this[int a_Index] { get { return m_List[a_Index]; } }

		// The column with that field name, ignoring case; null when there is none.
		public GridColumn this[string a_FieldName]
		{
			get { return m_List.Find(c => string.Compare(c.FieldName, a_FieldName, true, CultureInfo.InvariantCulture) == 0); }
		}

		public void Add(GridColumn a_Column)
		{
			if(m_List.Contains(a_Column)) return;
			m_List.Add(a_Column);
			a_Column.View = m_View;
			if(a_Column.Visible) a_Column.VisibleOrder = m_View.NextVisibleIndex();
			m_View.ColumnChanged(true);
		}

		public void Clear()
		{
			foreach(GridColumn col in m_List) col.View = null;
			m_List.Clear();
			m_View.ColumnChanged(true);
		}

		public IEnumerator<GridColumn> GetEnumerator() { return m_List.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
}

namespace DevExpress.XtraGrid
{
	public class GridSummaryItem
	{
		public string FieldName { get; set; } = "";
		public SummaryItemType SummaryType { get; set; } = SummaryItemType.None;
		public string DisplayFormat { get; set; } = "";

		public void SetSummary(SummaryItemType a_Type, string a_DisplayFormat)
		{
			SummaryType = a_Type;
			DisplayFormat = a_DisplayFormat;
		}

		// The default format of a summary kind; a group summary's is wrapped in brackets.
		public string GetDisplayFormatByType(SummaryItemType a_Type, bool a_Group)
		{
			string format;
			switch(a_Type)
			{
				case SummaryItemType.Sum: format = "SUM={0:#.##}"; break;
				case SummaryItemType.Min: format = "MIN={0}"; break;
				case SummaryItemType.Max: format = "MAX={0}"; break;
				case SummaryItemType.Count: format = "Count={0}"; break;
				case SummaryItemType.Average: format = "AVG={0:#.##}"; break;
				default: format = "{0}"; break;
			}
			return a_Group ? "(" + format + ")" : format;
		}

		// The summary of the field over the rows, as text; "" for no summary.
		internal string GetText(IList<object> a_Values, bool a_Group)
		{
			// In this stub a custom summary gives empty text. In DevExpress the view's
			// CustomSummaryCalculate event supplies the value of a custom summary.
			if(SummaryType == SummaryItemType.None || SummaryType == SummaryItemType.Custom) return "";
			object value = Calculate(a_Values);
			string format = DisplayFormat.Length > 0 ? DisplayFormat : GetDisplayFormatByType(SummaryType, false);
			try
			{
				return string.Format(format, value);
			}
			catch(FormatException)
			{
				return Convert.ToString(value);
			}
		}

		object Calculate(IList<object> a_Values)
		{
			List<object> values = new List<object>();
			foreach(object v in a_Values)
				if(v != null && !(v is DBNull)) values.Add(v);
			if(SummaryType == SummaryItemType.Count) return a_Values.Count;
			if(values.Count == 0) return null;
			if(SummaryType == SummaryItemType.Min || SummaryType == SummaryItemType.Max)
			{
				object best = values[0];
				foreach(object v in values)
				{
					int cmp = Comparer.Default.Compare(v, best);
					if(SummaryType == SummaryItemType.Min ? cmp < 0 : cmp > 0) best = v;
				}
				return best;
			}
			// Sum and average take the numbers among the values.
			double sum = 0, d;
			int count = 0;
			foreach(object v in values)
				if(!(v is string) && double.TryParse(Convert.ToString(v, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out d))
				{
					sum += d;
					count++;
				}
			if(count == 0) return null;
			return SummaryType == SummaryItemType.Sum ? sum : sum / count;
		}
	}

	public class GridColumnSummaryItem : GridSummaryItem
	{
	}

	public class GridGroupSummaryItem : GridSummaryItem
	{
		public GridColumn ShowInGroupColumnFooter { get; set; }
	}

	public class GridGroupSummaryItemCollection : IEnumerable<GridSummaryItem>
	{
		List<GridSummaryItem> m_List = new List<GridSummaryItem>();
		internal event EventHandler Changed;

		public int Count { get { return m_List.Count; } }
		public GridSummaryItem this[int a_Index] { get { return m_List[a_Index]; } }

		public void Add(GridSummaryItem a_Item)
		{
			m_List.Add(a_Item);
			if(Changed != null) Changed(this, EventArgs.Empty);
		}

		public void Clear()
		{
			m_List.Clear();
			if(Changed != null) Changed(this, EventArgs.Empty);
		}

		public IEnumerator<GridSummaryItem> GetEnumerator() { return m_List.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	// The project's GridView keeps one; nothing sorts groups by summary here.
	public class GroupSummarySortInfoCollection
	{
	}
}
