// Stand-in for the DevExpress base views: BaseView and ColumnView keep the columns, the bound
// DataTable's rows with the active filter and sort applied (data row handles 0..DataRowCount-1),
// focus, selection, the editing state and the row-edit events. Written from the callers.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid.Views.Base
{
	/// <summary>
	/// ColumnView keeps a DataView of the bound table and rebuilds its row list lazily in
	/// EnsureData whenever a data, filter or sort change marks it dirty. Row handles index that
	/// list, with the focused and selected rows tracked as DataRow objects so they survive a
	/// rebuild. An edit opens the cell's editor, posts its value into the row, and leaves the row
	/// in BeginEdit until UpdateCurrentRow lets ValidateRow accept it and commits it. A new row
	/// stays outside the table until that same commit.
	/// </summary>
	public enum ScrollVisibility { Never, Always, Auto }

	public class FocusedRowChangedEventArgs : EventArgs
	{
		public int PrevFocusedRowHandle { get; }
		public int FocusedRowHandle { get; }

		public FocusedRowChangedEventArgs(int a_Prev, int a_Focused)
		{
			PrevFocusedRowHandle = a_Prev;
			FocusedRowHandle = a_Focused;
		}
	}
	public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

	public class RowObjectEventArgs : EventArgs
	{
		public int RowHandle { get; }
		public object Row { get; }

		public RowObjectEventArgs(int a_RowHandle, object a_Row)
		{
			RowHandle = a_RowHandle;
			Row = a_Row;
		}
	}
	public delegate void RowObjectEventHandler(object sender, RowObjectEventArgs e);

	public class ValidateRowEventArgs : RowObjectEventArgs
	{
		public bool Valid { get; set; } = true;

		public ValidateRowEventArgs(int a_RowHandle, object a_Row) : base(a_RowHandle, a_Row) { }
	}
	public delegate void ValidateRowEventHandler(object sender, ValidateRowEventArgs e);

	public class RowObjectCustomDrawEventArgs : EventArgs
	{
		public object Info { get; }
		public int RowHandle { get; }

		public RowObjectCustomDrawEventArgs(int a_RowHandle, object a_Info)
		{
			RowHandle = a_RowHandle;
			Info = a_Info;
		}
	}
	public delegate void RowObjectCustomDrawEventHandler(object sender, RowObjectCustomDrawEventArgs e);

	public class CustomColumnSortEventArgs : EventArgs
	{
		public GridColumn Column { get; }
		public object Value1 { get; }
		public object Value2 { get; }
		public int Result { get; set; }
		public bool Handled { get; set; }

		public CustomColumnSortEventArgs(GridColumn a_Column, object a_Value1, object a_Value2)
		{
			Column = a_Column;
			Value1 = a_Value1;
			Value2 = a_Value2;
		}
	}
	public delegate void CustomColumnSortEventHandler(object sender, CustomColumnSortEventArgs e);

	public abstract partial class BaseView
	{
		public const int InvalidRowHandle = GridControl.InvalidRowHandle;

		int m_LoadingCount;
		BaseAppearanceCollection m_Appearance;

		public GridControl GridControl { get; internal set; }
		internal GridState State { get; set; } = GridState.Normal;
		protected bool IsLoading { get { return m_LoadingCount > 0; } }
		internal object Handler { get; set; }

		public BaseAppearanceCollection Appearance
		{
			get { return m_Appearance ?? (m_Appearance = CreateAppearance()); }
		}

		protected virtual BaseAppearanceCollection CreateAppearance() { return new BaseAppearanceCollection(); }

		public virtual ViewStyles ViewStyles { get { return null; } }
		public virtual bool IsEditing { get { return State == GridState.Editing; } }
		public virtual bool IsDefaultState { get { return State == GridState.Normal; } }
		public virtual bool IsDraggingState { get { return false; } }
		public virtual bool IsSizingState { get { return false; } }

		public virtual void CloseEditor() { }
		public virtual void HideEditor() { }

		// Repaints the view after a change of its layout.
		public virtual void LayoutChanged()
		{
			if(GridControl != null) GridControl.Invalidate();
		}

		internal void BeginLoading() { m_LoadingCount++; }
		internal void EndLoading() { m_LoadingCount--; }

		internal abstract void DataSourceChanged();
		internal abstract void Draw(Graphics a_Graphics, Rectangle a_Bounds);
		internal virtual void MouseDown(MouseEventArgs e) { }
		internal virtual void MouseUp(MouseEventArgs e) { }
		internal virtual void MouseDoubleClick(MouseEventArgs e) { }
		internal virtual void KeyDown(KeyEventArgs e) { }
		internal virtual int ContentHeight { get { return 0; } }
		internal int TopOffset;
	}

	// The appearances of a view, with their colours kept as XML in the layout file.
	public class BaseAppearanceCollection
	{
		Dictionary<string, AppearanceObject> m_Items = new Dictionary<string, AppearanceObject>();

		internal AppearanceObject this[string a_Name]
		{
			get
			{
				AppearanceObject app;
				if(!m_Items.TryGetValue(a_Name, out app))
				{
					app = new AppearanceObject(Color.Empty, Color.Empty);
					m_Items[a_Name] = app;
				}
				return app;
			}
		}

		/// <summary>
		/// Only the back and fore colours of each appearance are written, and RestoreLayoutFromXml
		/// reads only those. Other appearance settings, such as the font, are not kept here.
		/// </summary>
		public void SaveLayoutToXml(string a_FileName)
		{
			System.Xml.Linq.XElement root = new System.Xml.Linq.XElement("Appearances");
			foreach(KeyValuePair<string, AppearanceObject> item in m_Items)
				root.Add(new System.Xml.Linq.XElement("Appearance",
					new System.Xml.Linq.XAttribute("Name", item.Key),
					new System.Xml.Linq.XAttribute("BackColor", item.Value.BackColor.ToArgb()),
					new System.Xml.Linq.XAttribute("ForeColor", item.Value.ForeColor.ToArgb())));
			root.Save(a_FileName);
		}

		public void RestoreLayoutFromXml(string a_FileName)
		{
			System.Xml.Linq.XElement root = System.Xml.Linq.XElement.Load(a_FileName);
			foreach(System.Xml.Linq.XElement el in root.Elements("Appearance"))
			{
				AppearanceObject app = this[(string)el.Attribute("Name")];
				app.BackColor = Color.FromArgb((int)el.Attribute("BackColor"));
				app.ForeColor = Color.FromArgb((int)el.Attribute("ForeColor"));
			}
		}
	}

	public class ColumnViewOptionsBehavior
	{
		public bool Editable { get; set; } = true;
	}

	public class ColumnViewOptionsSelection
	{
		public bool MultiSelect { get; set; }
	}

	public class ColumnViewOptionsView
	{
	}

	public class ColumnViewOptionsFilter
	{
		public bool UseNewCustomFilterDialog { get; set; }
	}

	public abstract partial class ColumnView : BaseView
	{
		DataView m_DataView;
		bool m_Dirty = true;
		int m_SortLock;
		int m_VisibleCounter;
		int m_SortCounter;
		protected List<DataRowView> m_Rows = new List<DataRowView>();
		DataRow m_FocusedRow;
		int m_FocusedHandle = GridControl.InvalidRowHandle;
		HashSet<DataRow> m_SelectedRows = new HashSet<DataRow>();
		protected HashSet<int> m_SelectedGroups = new HashSet<int>();
		DataRow m_NewRow;
		DataRow m_EditedRow;
		protected BaseEdit m_ActiveEditor;
		protected GridColumn m_EditedColumn;
		protected int m_EditedHandle;
		Dictionary<GridColumn, string> m_ColumnErrors = new Dictionary<GridColumn, string>();

		public GridColumnCollection Columns { get; }
		public GridColumnSortInfoCollection SortInfo { get; }
		public ColumnViewOptionsBehavior OptionsBehavior { get; }
		public ColumnViewOptionsSelection OptionsSelection { get; }
		public ColumnViewOptionsView OptionsView { get; }
		public ColumnViewOptionsFilter OptionsFilter { get; } = new ColumnViewOptionsFilter();

		public event SelectionChangedEventHandler SelectionChanged;
		public event FocusedRowChangedEventHandler FocusedRowChanged;
		public event EventHandler ShownEditor;
		public event EventHandler HiddenEditor;
		public event InitNewRowEventHandler InitNewRow;
		public event ValidateRowEventHandler ValidateRow;
		public event RowObjectEventHandler RowUpdated;

		protected ColumnView()
		{
			Columns = new GridColumnCollection(this);
			SortInfo = new GridColumnSortInfoCollection(this);
			OptionsBehavior = CreateOptionsBehavior();
			OptionsSelection = CreateOptionsSelection();
			OptionsView = CreateOptionsView();
		}

		protected virtual ColumnViewOptionsBehavior CreateOptionsBehavior() { return new ColumnViewOptionsBehavior(); }
		protected virtual ColumnViewOptionsSelection CreateOptionsSelection() { return new ColumnViewOptionsSelection(); }
		protected virtual ColumnViewOptionsView CreateOptionsView() { return new ColumnViewOptionsView(); }

		#region Columns, sorting and filtering
		internal int NextVisibleIndex() { return ++m_VisibleCounter; }
		internal int NextSortIndex() { return ++m_SortCounter; }

		internal void ColumnChanged(bool a_Data)
		{
			if(a_Data) m_Dirty = true;
			LayoutChanged();
		}

		internal List<GridColumn> VisibleColumnList()
		{
			List<GridColumn> list = new List<GridColumn>();
			foreach(GridColumn col in Columns)
				if(col.Visible && col.GroupIndex < 0) list.Add(col);
			list.Sort((a, b) => a.VisibleOrder.CompareTo(b.VisibleOrder));
			return list;
		}

		internal List<GridColumn> GroupedColumnList()
		{
			List<GridColumn> list = new List<GridColumn>();
			foreach(GridColumn col in Columns)
				if(col.GroupIndex >= 0) list.Add(col);
			list.Sort((a, b) => a.GroupIndex.CompareTo(b.GroupIndex));
			return list;
		}

		internal List<GridColumn> SortedColumnList()
		{
			List<GridColumn> list = GroupedColumnList();
			List<GridColumn> sorted = new List<GridColumn>();
			foreach(GridColumn col in Columns)
				if(col.GroupIndex < 0 && col.SortOrder != ColumnSortOrder.None) sorted.Add(col);
			sorted.Sort((a, b) => a.SortIndex.CompareTo(b.SortIndex));
			list.AddRange(sorted);
			return list;
		}

		public List<GridColumn> GroupedColumns { get { return GroupedColumnList(); } }

		public void BeginSort() { m_SortLock++; }

		public void EndSort()
		{
			if(m_SortLock > 0) m_SortLock--;
			if(m_SortLock == 0) ColumnChanged(true);
		}

		public void ClearSorting()
		{
			BeginSort();
			foreach(GridColumn col in Columns)
				if(col.GroupIndex < 0) col.SortOrder = ColumnSortOrder.None;
			EndSort();
		}

		// All column filters joined by And; null when no column is filtered.
		public CriteriaOperator ActiveFilterCriteria
		{
			get
			{
				CriteriaOperator result = null;
				foreach(GridColumn col in Columns)
					result = GroupOperator.Combine(GroupOperatorType.And, result, col.FilterInfo.FilterCriteria);
				return result;
			}
		}

		// The filter as text. Setting it gives each column the conditions on its field.
		public string ActiveFilterString
		{
			get { return ReferenceEquals(ActiveFilterCriteria, null) ? "" : ActiveFilterCriteria.ToString(); }
			set
			{
				BeginSort();
				foreach(GridColumn col in Columns) col.FilterInfo = ColumnFilterInfo.Empty;
				// Only the binary conditions found in the parsed text are kept, each joined by And
				// to its column's filter. A condition on a field that has no column is dropped.
				// DevExpress instead keeps the whole criteria as the view's filter.
				foreach(BinaryOperator op in BinaryOperator.Conditions(CriteriaOperator.Parse(value)))
				{
					GridColumn col = Columns[op.PropertyName];
					if(col == null) continue;
					CriteriaOperator joined = GroupOperator.Combine(GroupOperatorType.And, col.FilterInfo.FilterCriteria, op);
					col.FilterInfo = new ColumnFilterInfo(joined.ToString(), joined.ToString());
				}
				EndSort();
			}
		}
		#endregion

		#region Data
		internal void BindData(DataTable a_Table)
		{
			if(m_DataView != null) m_DataView.ListChanged -= DataView_ListChanged;
			m_DataView = a_Table == null ? null : new DataView(a_Table);
			if(m_DataView != null) m_DataView.ListChanged += DataView_ListChanged;
			m_FocusedRow = null;
			m_SelectedRows.Clear();
			m_Dirty = true;
			EnsureData();
			if(m_Rows.Count > 0) FocusedRowHandle = 0;
			LayoutChanged();
		}

		internal override void DataSourceChanged()
		{
			BindData(GridControl == null ? null : GridControl.DataTable);
		}

		void DataView_ListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
		{
			m_Dirty = true;
			LayoutChanged();
		}

		// Rebuilds the row list from the table when something changed: filter, then sort.
		protected void EnsureData()
		{
			if(!m_Dirty || m_SortLock > 0) return;
			m_Dirty = false;
			m_Rows = new List<DataRowView>();
			if(m_DataView != null)
			{
				CriteriaOperator filter = ActiveFilterCriteria;
				foreach(DataRowView rv in m_DataView)
				{
					if(rv.Row == m_NewRow) continue;
					if(!ReferenceEquals(filter, null) && !filter.Fit(name => GetFilterValue(rv.Row, name))) continue;
					m_Rows.Add(rv);
				}
				List<GridColumn> sortColumns = SortedColumnList();
				if(sortColumns.Count > 0)
				{
					List<KeyValuePair<int, DataRowView>> indexed = new List<KeyValuePair<int, DataRowView>>();
					for(int i = 0; i < m_Rows.Count; i++) indexed.Add(new KeyValuePair<int, DataRowView>(i, m_Rows[i]));
					indexed.Sort((a, b) =>
					{
						foreach(GridColumn col in sortColumns)
						{
							int cmp = CompareValues(col, a.Value.Row, b.Value.Row);
							if(col.SortOrder == ColumnSortOrder.Descending) cmp = -cmp;
							if(cmp != 0) return cmp;
						}
						return a.Key.CompareTo(b.Key);
					});
					m_Rows = indexed.ConvertAll(p => p.Value);
				}
			}
			RowsBuilt();
			int handle = m_FocusedRow == null ? -1 : m_Rows.FindIndex(rv => rv.Row == m_FocusedRow);
			m_FocusedHandle = handle >= 0 ? handle : (m_FocusedHandle == GridControl.NewItemRowHandle ? m_FocusedHandle : GridControl.InvalidRowHandle);
			if(handle < 0 && m_FocusedHandle != GridControl.NewItemRowHandle) m_FocusedRow = null;
		}

		// Called after the row list was rebuilt; a grid view makes its groups here.
		protected virtual void RowsBuilt() { }

		object GetFilterValue(DataRow a_Row, string a_FieldName)
		{
			GridColumn col = Columns[a_FieldName];
			object value = a_Row.Table.Columns.Contains(a_FieldName) ? a_Row[a_FieldName] : null;
			if(col != null && col.GetFilterMode() == ColumnFilterMode.DisplayText) return GetDisplayText(col, value);
			return value;
		}

		protected virtual int CompareValues(GridColumn a_Column, DataRow a_Row1, DataRow a_Row2)
		{
			object v1 = a_Row1[a_Column.FieldName], v2 = a_Row2[a_Column.FieldName];
			if(a_Column.SortMode == ColumnSortMode.DisplayText)
				return string.Compare(GetDisplayText(a_Column, v1), GetDisplayText(a_Column, v2), StringComparison.CurrentCulture);
			return CompareRaw(v1, v2);
		}

		internal static int CompareRaw(object a_Value1, object a_Value2)
		{
			bool n1 = a_Value1 == null || a_Value1 is DBNull, n2 = a_Value2 == null || a_Value2 is DBNull;
			if(n1 || n2) return n1 == n2 ? 0 : (n1 ? -1 : 1);
			if(a_Value1 is IComparable && a_Value1.GetType() == a_Value2.GetType()) return ((IComparable)a_Value1).CompareTo(a_Value2);
			return string.Compare(a_Value1.ToString(), a_Value2.ToString(), StringComparison.CurrentCulture);
		}

		public int DataRowCount
		{
			get
			{
				EnsureData();
				return m_Rows.Count;
			}
		}

		public DataRow GetDataRow(int a_RowHandle)
		{
			if(a_RowHandle == GridControl.NewItemRowHandle) return m_NewRow;
			EnsureData();
			return a_RowHandle >= 0 && a_RowHandle < m_Rows.Count ? m_Rows[a_RowHandle].Row : null;
		}

		public object GetRow(int a_RowHandle)
		{
			EnsureData();
			return a_RowHandle >= 0 && a_RowHandle < m_Rows.Count ? m_Rows[a_RowHandle] : null;
		}

		public object GetRowCellValue(int a_RowHandle, GridColumn a_Column)
		{
			if(a_Column == null) return null;
			return GetRowCellValue(a_RowHandle, a_Column.FieldName);
		}

		public object GetRowCellValue(int a_RowHandle, string a_FieldName)
		{
			DataRow row = GetDataRow(a_RowHandle);
			if(row == null || !row.Table.Columns.Contains(a_FieldName)) return null;
			return row[a_FieldName];
		}

		// Writes a cell; the row stays in edit until UpdateCurrentRow ends it.
		public void SetRowCellValue(int a_RowHandle, GridColumn a_Column, object a_Value)
		{
			if(a_Column != null) SetRowCellValue(a_RowHandle, a_Column.FieldName, a_Value);
		}

		public void SetRowCellValue(int a_RowHandle, string a_FieldName, object a_Value)
		{
			if(a_RowHandle == GridControl.AutoFilterRowHandle)
			{
				SetAutoFilterValue(Columns[a_FieldName], a_Value);
				return;
			}
			DataRow row = GetDataRow(a_RowHandle);
			if(row == null || !row.Table.Columns.Contains(a_FieldName)) return;
			if(row != m_NewRow && m_EditedRow != row)
			{
				row.BeginEdit();
				m_EditedRow = row;
			}
			row[a_FieldName] = a_Value ?? DBNull.Value;
			LayoutChanged();
		}

		// A value for the auto-filter row cell of a column; a grid view turns it into the filter.
		internal virtual void SetAutoFilterValue(GridColumn a_Column, object a_Value) { }

		public string GetRowCellDisplayText(int a_RowHandle, GridColumn a_Column)
		{
			return GetDisplayText(a_Column, GetRowCellValue(a_RowHandle, a_Column));
		}

		internal string GetDisplayText(GridColumn a_Column, object a_Value)
		{
			RepositoryItem item = a_Column.ColumnEdit ?? new RepositoryItem();
			return item.GetDisplayText(a_Value, a_Column.DisplayFormat);
		}

		// The editor settings of a cell: the column's editor, or a plain text editor.
		public RepositoryItem GetRowCellRepositoryItem(int a_RowHandle, GridColumn a_Column)
		{
			return a_Column.ColumnEdit ?? new RepositoryItemTextEdit();
		}

		// The value of a filter written as the column shows it.
		protected string GetFilterDisplayTextByColumn(GridColumn a_Column, object a_Value)
		{
			return GetDisplayText(a_Column, a_Value);
		}

		public void SetColumnError(GridColumn a_Column, string a_Error)
		{
			if(a_Column == null) return;
			if(string.IsNullOrEmpty(a_Error)) m_ColumnErrors.Remove(a_Column);
			else m_ColumnErrors[a_Column] = a_Error;
			LayoutChanged();
		}

		internal string GetColumnError(GridColumn a_Column)
		{
			string error;
			return m_ColumnErrors.TryGetValue(a_Column, out error) ? error : null;
		}
		#endregion

		#region Focus and selection
		public int FocusedRowHandle
		{
			get
			{
				EnsureData();
				return m_FocusedHandle;
			}
			set
			{
				EnsureData();
				if(m_FocusedHandle == value) return;
				int prev = m_FocusedHandle;
				if(prev != GridControl.InvalidRowHandle && !UpdateCurrentRow()) return;
				// The post may change the rows: they are rebuilt before the row asked for is focused.
				EnsureData();
				m_FocusedHandle = value;
				m_FocusedRow = GetDataRow(value);
				if(!OptionsSelection.MultiSelect || m_SelectedRows.Count + m_SelectedGroups.Count <= 1)
				{
					m_SelectedRows.Clear();
					m_SelectedGroups.Clear();
					SelectRowCore(value);
					RaiseSelectionChanged();
				}
				if(FocusedRowChanged != null) FocusedRowChanged(this, new FocusedRowChangedEventArgs(prev, value));
				LayoutChanged();
			}
		}

		public virtual GridColumn FocusedColumn { get; set; }

		void SelectRowCore(int a_RowHandle)
		{
			if(a_RowHandle < 0 && a_RowHandle != GridControl.InvalidRowHandle && a_RowHandle != GridControl.NewItemRowHandle) m_SelectedGroups.Add(a_RowHandle);
			DataRow row = GetDataRow(a_RowHandle);
			if(row != null && row != m_NewRow) m_SelectedRows.Add(row);
		}

		protected void RaiseSelectionChanged()
		{
			if(SelectionChanged != null) SelectionChanged(this, new SelectionChangedEventArgs());
			LayoutChanged();
		}

		internal bool IsRowSelected(int a_RowHandle)
		{
			if(a_RowHandle < 0) return m_SelectedGroups.Contains(a_RowHandle);
			DataRow row = GetDataRow(a_RowHandle);
			return row != null && m_SelectedRows.Contains(row);
		}

		// The handles of the rows shown, in the order shown.
		internal virtual List<int> VisibleRowHandles()
		{
			EnsureData();
			List<int> list = new List<int>();
			for(int i = 0; i < m_Rows.Count; i++) list.Add(i);
			return list;
		}

		public int SelectedRowsCount { get { return GetSelectedRows().Length; } }

		public int[] GetSelectedRows()
		{
			List<int> list = new List<int>();
			foreach(int handle in VisibleRowHandles())
				if(IsRowSelected(handle)) list.Add(handle);
			// Selected rows inside collapsed groups still count.
			for(int i = 0; i < m_Rows.Count; i++)
				if(m_SelectedRows.Contains(m_Rows[i].Row) && !list.Contains(i)) list.Add(i);
			return list.ToArray();
		}

		public void SelectAll()
		{
			foreach(int handle in VisibleRowHandles()) SelectRowCore(handle);
			RaiseSelectionChanged();
		}

		public void ClearSelection()
		{
			m_SelectedRows.Clear();
			m_SelectedGroups.Clear();
			RaiseSelectionChanged();
		}

		// A click on a row: with Control the row is added to or taken from the selection.
		internal void ClickRow(int a_RowHandle, bool a_Toggle)
		{
			if(a_Toggle && OptionsSelection.MultiSelect)
			{
				if(IsRowSelected(a_RowHandle))
				{
					m_SelectedGroups.Remove(a_RowHandle);
					DataRow row = GetDataRow(a_RowHandle);
					if(row != null) m_SelectedRows.Remove(row);
				}
				else SelectRowCore(a_RowHandle);
				RaiseSelectionChanged();
				FocusedRowHandle = a_RowHandle;
				return;
			}
			if(m_SelectedRows.Count + m_SelectedGroups.Count > 1) ClearSelection();
			FocusedRowHandle = a_RowHandle;
		}
		#endregion

		#region Editing
		public BaseEdit ActiveEditor { get { return m_ActiveEditor; } }

		public virtual object EditingValue
		{
			get { return m_ActiveEditor == null ? null : m_ActiveEditor.EditValue; }
			set { if(m_ActiveEditor != null) m_ActiveEditor.EditValue = value; }
		}

		// Opens the editor of the focused cell when the view and the column can be edited.
		public void ShowEditor()
		{
			GridColumn col = FocusedColumn;
			if(col == null || m_ActiveEditor != null || !OptionsBehavior.Editable || col.OptionsColumn.ReadOnly) return;
			int handle = FocusedRowHandle;
			if(GetDataRow(handle) == null) return;
			Rectangle bounds = GetCellBounds(handle, col);
			if(bounds.IsEmpty) return;
			RepositoryItem item = col.ColumnEdit;
			// Only a lookup column gets its own drop-down here; every other column, such as a
			// date, memo or checked combo, is edited in a plain text box. DevExpress opens the
			// editor that the column's repository item defines.
			BaseEdit editor = item is RepositoryItemLookUpEdit ? new LookUpEdit() : new BaseEdit();
			if(editor is LookUpEdit)
			{
				RepositoryItemLookUpEdit source = (RepositoryItemLookUpEdit)item;
				((LookUpEdit)editor).Properties.DataSource = source.DataSource;
				((LookUpEdit)editor).Properties.ValueMember = source.ValueMember;
				((LookUpEdit)editor).Properties.DisplayMember = source.DisplayMember;
			}
			object value = GetRowCellValue(handle, col);
			editor.EditValue = value is DateTime || value is double ? GetDisplayText(col, value) : value;
			editor.Bounds = bounds;
			editor.BorderStyle = BorderStyle.FixedSingle;
			m_ActiveEditor = editor;
			m_EditedColumn = col;
			m_EditedHandle = handle;
			State = GridState.Editing;
			GridControl.Controls.Add(editor);
			editor.KeyDown += Editor_KeyDown;
			editor.Focus();
			if(ShownEditor != null) ShownEditor(this, EventArgs.Empty);
		}

		void Editor_KeyDown(object sender, KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Enter) CloseEditor();
			else if(e.KeyCode == Keys.Escape) HideEditor();
		}

		internal virtual Rectangle GetCellBounds(int a_RowHandle, GridColumn a_Column) { return Rectangle.Empty; }

		// Writes the editor's value to the cell and closes the editor.
		public override void CloseEditor()
		{
			if(m_ActiveEditor == null) return;
			object value = m_ActiveEditor.EditValue;
			GridColumn col = m_EditedColumn;
			int handle = m_EditedHandle;
			HideEditor();
			PostEditorValue(handle, col, value);
		}

		protected virtual void PostEditorValue(int a_RowHandle, GridColumn a_Column, object a_Value)
		{
			DataRow row = GetDataRow(a_RowHandle);
			if(row == null) return;
			Type type = row.Table.Columns[a_Column.FieldName].DataType;
			object converted = a_Value;
			if(a_Value is string && type != typeof(string))
			{
				try
				{
					converted = Convert.ChangeType(a_Value, type, CultureInfo.CurrentCulture);
				}
				catch(Exception)
				{
					// Text that does not convert to the column's type is dropped silently here and
					// the cell keeps its old value. By default DevExpress reports an invalid value
					// and keeps the editor open.
					return;
				}
			}
			SetRowCellValue(a_RowHandle, a_Column, converted);
		}

		// Closes the editor without keeping its value.
		public override void HideEditor()
		{
			if(m_ActiveEditor == null) return;
			BaseEdit editor = m_ActiveEditor;
			m_ActiveEditor = null;
			State = GridState.Normal;
			if(GridControl != null) GridControl.Controls.Remove(editor);
			editor.Dispose();
			if(HiddenEditor != null) HiddenEditor(this, EventArgs.Empty);
			if(GridControl != null) GridControl.Focus();
		}

		// Starts a new row: InitNewRow gives its defaults, UpdateCurrentRow adds it to the table.
		public void AddNewRow()
		{
			DataTable table = GridControl == null ? null : GridControl.DataTable;
			if(table == null || !UpdateCurrentRow()) return;
			m_NewRow = table.NewRow();
			int prev = m_FocusedHandle;
			m_FocusedHandle = GridControl.NewItemRowHandle;
			m_FocusedRow = m_NewRow;
			if(InitNewRow != null) InitNewRow(this, new InitNewRowEventArgs(GridControl.NewItemRowHandle));
			if(FocusedRowChanged != null) FocusedRowChanged(this, new FocusedRowChangedEventArgs(prev, m_FocusedHandle));
			LayoutChanged();
		}

		// Ends the edit of the focused row: ValidateRow may refuse it, RowUpdated follows a commit.
		public bool UpdateCurrentRow()
		{
			CloseEditor();
			DataRow row = m_NewRow ?? m_EditedRow;
			if(row == null) return true;
			int handle = m_NewRow != null ? GridControl.NewItemRowHandle : m_FocusedHandle;
			ValidateRowEventArgs e = new ValidateRowEventArgs(handle, row);
			if(ValidateRow != null) ValidateRow(this, e);
			if(!e.Valid) return false;
			m_ColumnErrors.Clear();
			if(m_NewRow != null)
			{
				m_NewRow = null;
				m_FocusedRow = row;
				row.Table.Rows.Add(row);
			}
			else
			{
				m_EditedRow = null;
				row.EndEdit();
			}
			m_Dirty = true;
			EnsureData();
			if(RowUpdated != null) RowUpdated(this, new RowObjectEventArgs(m_FocusedHandle, row));
			LayoutChanged();
			return true;
		}

		// Cancels the edit of the focused row.
		internal void CancelCurrentRow()
		{
			HideEditor();
			if(m_EditedRow != null) m_EditedRow.CancelEdit();
			m_EditedRow = null;
			if(m_NewRow != null)
			{
				m_NewRow = null;
				m_FocusedHandle = GridControl.InvalidRowHandle;
				m_Dirty = true;
				if(DataRowCount > 0) FocusedRowHandle = 0;
			}
			m_ColumnErrors.Clear();
			LayoutChanged();
		}

		public void DeleteSelectedRows()
		{
			CancelCurrentRow();
			List<DataRow> rows = new List<DataRow>();
			foreach(int handle in GetSelectedRows())
			{
				DataRow row = GetDataRow(handle);
				if(row != null) rows.Add(row);
			}
			foreach(DataRow row in rows) row.Delete();
			m_SelectedRows.Clear();
			m_SelectedGroups.Clear();
			m_Dirty = true;
			RaiseSelectionChanged();
		}
		#endregion
	}
}

namespace DevExpress.XtraGrid.Views.Base.ViewInfo
{
	public class BaseViewInfo
	{
		public static readonly Point EmptyPoint = new Point(-10000, -10000);
	}
}
