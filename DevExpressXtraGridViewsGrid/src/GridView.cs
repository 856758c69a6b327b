/*
 * Turns a value typed into the auto-filter row into a column filter, and exposes the grid view's
 * option objects and its layout-related settings. Most setters first clamp the value to an allowed
 * range. They then return early if nothing changed, and otherwise call LayoutChanged so the view
 * recalculates. The option properties pair serialization attributes with ShouldSerialize methods
 * that ask the option object itself. The legacy flag properties act only while the view is loading
 * and copy the flags into the option objects. The state properties derive dragging, sizing and
 * editing from State.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Utils;
using DevExpress.Utils.Serializing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Base.ViewInfo;
using DevExpress.XtraGrid.Views.Grid.Customization;
using DevExpress.XtraGrid.Views.Grid.Handler;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
namespace DevExpress.XtraGrid.Views.Grid {
	public partial class GridView : ColumnView, IGridDesignTime, IDataControllerRelationSupport, IDataControllerValidationSupport, DevExpress.Accessibility.IAccessibleGrid {
		/// <summary>
		/// A null value, or one whose ToString is empty, clears the column's auto filter by
		/// returning ColumnFilterInfo.Empty. Otherwise the value becomes an Equals or Like
		/// criterion on the column's FieldName, together with display text for the filter panel.
		/// </summary>
		ColumnFilterInfo CreateFilterRowInfo(GridColumn column, object _value) {
			string s = _value == null ? null : _value.ToString();
			if(_value == null || s == string.Empty) return ColumnFilterInfo.Empty;
			// The editor is looked up under the filter row's handle, so the condition follows the
			// editor kind that is used to show the filter-row cell.
			RepositoryItem ri = GetRowCellRepositoryItem(GridControl.AutoFilterRowHandle, column) as RepositoryItem;
			// A column left at Default is treated as Like.
			AutoFilterCondition acond = column.OptionsFilter.AutoFilterCondition;
			if(acond == AutoFilterCondition.Default) acond = AutoFilterCondition.Like;
			// Check, date, lookup and image-combo editors switch the condition to Equals, whatever
			// the column asked for.
			if((ri is RepositoryItemCheckEdit) || (ri is RepositoryItemDateEdit) || (ri is RepositoryItemLookUpEdit) || (ri is RepositoryItemImageComboBox)) {
				acond = AutoFilterCondition.Equals;
			}
			// This runs after the editor rule, so a column filtered by display text always gets
			// Like, even with one of the editors above.
			if(column.GetFilterMode() == ColumnFilterMode.DisplayText)
				acond = AutoFilterCondition.Like;
			CriteriaOperator co;
			// Equals compares the raw value, keeping its type. Like uses the string with "%"
			// appended, a starts-with match: typing "Ann" gives FieldName Like 'Ann%'.
			if(acond == AutoFilterCondition.Equals) {
				co = new BinaryOperator(column.FieldName, _value, BinaryOperatorType.Equal);
			} else {
				co = new BinaryOperator(column.FieldName, s + "%", DevExpress.Data.Filtering.BinaryOperatorType.Like);
			}
			// The criterion is kept in its text form; the raw value is stored alongside it and
			// marked as an AutoFilter entry.
			string filterString = co.ToString();
			return new ColumnFilterInfo(filterString, GetAutoFilterDisplayText(column, _value, acond), _value, ColumnFilterType.AutoFilter);
		}
		/// <summary>
		/// Builds "[Caption] op 'text'", where op is "=" for Equals and "~" for Like. For a column
		/// captioned Name and the value Ann under Like, this gives "[Name] ~ 'Ann'". The text comes
		/// from the column's filter display text, not from the raw value.
		/// </summary>
		private string GetAutoFilterDisplayText(GridColumn column, object _value, AutoFilterCondition condition) {
			string valueStr = GetFilterDisplayTextByColumn(column, _value);
			string filterStr = string.Format("{0} '{1}'", condition == AutoFilterCondition.Equals ? "=" : "~", valueStr);
			return string.Format("[{0}] {1}", column.Caption, filterStr);
		}
		#region options
		/// <summary>
		/// Each option object decides for itself whether it differs from its defaults; the designer
		/// and the layout serializer write it out only when this returns true.
		/// </summary>
		internal bool ShouldSerializeOptionsBehavior() { return OptionsBehavior.ShouldSerializeCore(this); }
		/// <summary>
		/// OptionsBehavior, OptionsSelection and OptionsView are not separate fields. They recast
		/// the base class's object with "as", so they return null if the base holds some other
		/// type.
		/// </summary>
		[XtraSerializableProperty(XtraSerializationVisibility.Content, XtraSerializationFlags.Cached), Category("Options"), DXDescription("DevExpress.XtraGrid.Views.Grid.GridView,OptionsBehavior"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public new GridOptionsBehavior OptionsBehavior { get { return base.OptionsBehavior as GridOptionsBehavior; } }
		private bool ShouldSerializeOptionsHint() { return OptionsHint.ShouldSerializeCore(this); }
		[XtraSerializableProperty(XtraSerializationVisibility.Content, XtraSerializationFlags.Cached), Category("Options"), DXDescription("DevExpress.XtraGrid.Views.Grid.GridView,OptionsHint"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public GridOptionsHint OptionsHint { get { return _optionsHint; } }
		private bool ShouldSerializeOptionsDetail() { return OptionsDetail.ShouldSerializeCore(this); }
		[XtraSerializableProperty(XtraSerializationVisibility.Content, XtraSerializationFlags.Cached), Category("Options"), DXDescription("DevExpress.XtraGrid.Views.Grid.GridView,OptionsDetail"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public GridOptionsDetail OptionsDetail { get { return _optionsDetail; } }
		private bool ShouldSerializeOptionsCustomization() { return OptionsCustomization.ShouldSerializeCore(this); }
		[XtraSerializableProperty(XtraSerializationVisibility.Content, XtraSerializationFlags.Cached), Category("Options"), DXDescription("DevExpress.XtraGrid.Views.Grid.GridView,OptionsCustomization"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public GridOptionsCustomization OptionsCustomization { get { return _optionsCustomization; } }
		private bool ShouldSerializeOptionsNavigation() { return OptionsNavigation.ShouldSerializeCore(this); }
		[XtraSerializableProperty(XtraSerializationVisibility.Content, XtraSerializationFlags.Cached), Category("Options"), DXDescription("DevExpress.XtraGrid.Views.Grid.GridView,OptionsNavigation"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public GridOptionsNavigation OptionsNavigation { get { return _optionsNavigation; } }
		private bool ShouldSerializeOptionsSelection() { return OptionsSelection.ShouldSerializeCore(this); }
		[XtraSerializableProperty(XtraSerializationVisibility.Content, XtraSerializationFlags.Cached), Category("Options"), DXDescription("DevExpress.XtraGrid.Views.Grid.GridView,OptionsSelection"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public new GridOptionsSelection OptionsSelection { get { return base.OptionsSelection as GridOptionsSelection; } }
		private bool ShouldSerializeOptionsView() { return OptionsView.ShouldSerializeCore(this); }
		[XtraSerializableProperty(XtraSerializationVisibility.Content, XtraSerializationFlags.Cached), Category("Options"), DevExpress.Utils.Serializing.XtraSerializablePropertyId(4), DXDescription("DevExpress.XtraGrid.Views.Grid.GridView,OptionsView"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public new GridOptionsView OptionsView { get { return base.OptionsView as GridOptionsView; } }
		private bool ShouldSerializeOptionsMenu() { return OptionsMenu.ShouldSerializeCore(this); }
		[XtraSerializableProperty(XtraSerializationVisibility.Content, XtraSerializationFlags.Cached), Category("Options"), DXDescription("DevExpress.XtraGrid.Views.Grid.GridView,OptionsMenu"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public GridOptionsMenu OptionsMenu { get { return _optionsMenu; } }
		private bool ShouldSerializeOptionsPrint() { return OptionsPrint.ShouldSerializeCore(this); }
		[XtraSerializableProperty(XtraSerializationVisibility.Content, XtraSerializationFlags.Cached), Category("Options"), DXDescription("DevExpress.XtraGrid.Views.Grid.GridView,OptionsPrint"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public GridOptionsPrint OptionsPrint { get { return _optionsPrint; } }
		#endregion
		[Category("Appearance"), XtraSerializableProperty, DXDescription("DevExpress.XtraGrid.Views.Grid.GridView,FixedLineWidth"), DefaultValue(2)]
		public virtual int FixedLineWidth {
			get { return fixedLineWidth; }
			// Clamped to 1..12: 0 becomes 1 and 20 becomes 12.
			set {
				if(value < 1) value = 1;
				if(value > 12) value = 12;
				if(FixedLineWidth == value) return;
				fixedLineWidth = value;
				LayoutChanged();
			}
		}
		[XtraSerializableProperty, DXDescription("DevExpress.XtraGrid.Views.Grid.GridView,IndicatorWidth"), DefaultValue(-1), Category("Appearance")]
		public virtual int IndicatorWidth {
			get { return indicatorWidth; }
			set {
				// Any width below 4 becomes -1, the default: 3 gives -1, while 4 is kept.
				if(value < 4) value = -1;
				if(IndicatorWidth == value) return;
				indicatorWidth = value;
				LayoutChanged();
			}
		}
		[Category("Appearance"), XtraSerializableProperty, DXDescription("DevExpress.XtraGrid.Views.Grid.GridView,ColumnPanelRowHeight"), DefaultValue(-1)]
		public virtual int ColumnPanelRowHeight {
			get { return columnPanelRowHeight; }
			set {
				// -1 is the lowest value kept, so anything more negative becomes -1; 0 and larger
				// are stored as given.
				if(value < -1) value = -1;
				if(ColumnPanelRowHeight == value) return;
				columnPanelRowHeight = value;
				LayoutChanged();
			}
		}
		[XtraSerializableProperty, Category("Appearance"), DefaultValue(0), DXDescription("DevExpress.XtraGrid.Views.Grid.GridView,RowSeparatorHeight")]
		public virtual int RowSeparatorHeight {
			get { return rowSeparatorHeight; }
			set {
				// Clamped to 0..100.
				if(value < 0) value = 0;
				if(value > 100) value = 100;
				if(RowSeparatorHeight == value) return;
				rowSeparatorHeight = value;
				LayoutChanged();
			}
		}
		[XtraSerializableProperty, DefaultValue(-1), DXDescription("DevExpress.XtraGrid.Views.Grid.GridView,FooterPanelHeight"), Category("Appearance")]
		public virtual int FooterPanelHeight {
			get { return footerPanelHeight; }
			set {
				// As with ColumnPanelRowHeight, anything below -1 is raised to -1.
				if(value < -1) value = -1;
				if(FooterPanelHeight == value) return;
				footerPanelHeight = value;
				LayoutChanged();
			}
		}
		[XtraSerializableProperty, DefaultValue(ScrollVisibility.Auto), DXDescription("DevExpress.XtraGrid.Views.Grid.GridView,HorzScrollVisibility"), Category("Behavior")]
		public ScrollVisibility HorzScrollVisibility {
			get { return horzScrollVisibility; }
			set {
				// No range check; only a change of value triggers a layout update.
				if(HorzScrollVisibility == value) return;
				horzScrollVisibility = value;
				LayoutChanged();
			}
		}
		[XtraSerializableProperty, DefaultValue(ScrollVisibility.Auto), DXDescription("DevExpress.XtraGrid.Views.Grid.GridView,VertScrollVisibility"), Category("Behavior")]
		public ScrollVisibility VertScrollVisibility {
			get { return vertScrollVisibility; }
			set {
				if(VertScrollVisibility == value) return;
				vertScrollVisibility = value;
				LayoutChanged();
			}
		}
		[XtraSerializableProperty, DefaultValue(-1), DXDescription("DevExpress.XtraGrid.Views.Grid.GridView,RowHeight"), Category("Appearance")]
		public int RowHeight {
			get { return rowHeight; }
			set {
				// Any negative height becomes -1, the default; 0 is stored as is.
				if(value < 0) value = -1;
				if(RowHeight == value) return;
				rowHeight = value;
				LayoutChanged();
			}
		}
		[XtraSerializableProperty, DefaultValue(-1), DXDescription("DevExpress.XtraGrid.Views.Grid.GridView,GroupRowHeight"), Category("Appearance")]
		public int GroupRowHeight {
			get { return groupRowHeight; }
			set {
				// Negative values become -1 and values over 100 are capped at 100, so 150 is
				// stored as 100.
				if(value < 0) value = -1;
				if(value > 100) value = 100;
				if(GroupRowHeight == value) return;
				groupRowHeight = value;
				LayoutChanged();
			}
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never), Obsolete("The Customization form can be resized at runtime. Use the CustomizationFormBounds property to specify the size of the form, in pixels.")]
		public int CustomizationRowCount {
			// Always reports 7 and ignores assignments; only the member is kept.
			get { return 7; }
			set { }
		}
		[XtraSerializableProperty, DefaultValue("{0}: [#image]{1} {2}"), Category("Appearance"), Localizable(true), DXDescription("DevExpress.XtraGrid.Views.Grid.GridView,GroupFormat")]
		public string GroupFormat {
			get { return groupFormat; }
			set {
				// Unlike the field-name properties, null is not turned into an empty string here.
				if(GroupFormat != value) {
					groupFormat = value;
					LayoutChanged();
				}
			}
		}
		[XtraSerializableProperty, DefaultValue(""), DXDescription("DevExpress.XtraGrid.Views.Grid.GridView,ChildGridLevelName"), Category("Appearance"), Localizable(true)]
		public string ChildGridLevelName {
			get { return childGridLevelName; }
			set {
				if(ChildGridLevelName == value) return;
				childGridLevelName = value;
				LayoutChanged();
			}
		}
		[XtraSerializableProperty, DefaultValue(""), DXDescription("DevExpress.XtraGrid.Views.Grid.GridView,VertScrollTipFieldName"), Category("Appearance"), Localizable(true), TypeConverter("DevExpress.XtraGrid.TypeConverters.FieldNameTypeConverter, DevExpress.XtraGrid3.Design")]
		public string VertScrollTipFieldName {
			get { return vertScrollTipFieldName; }
			set {
				// Null is stored as "", so the field is never null. Changing it does not call
				// LayoutChanged.
				if(value == null) value = "";
				if(VertScrollTipFieldName == value) return;
				vertScrollTipFieldName = value;
			}
		}
		[XtraSerializableProperty, DefaultValue(""), DXDescription("DevExpress.XtraGrid.Views.Grid.GridView,PreviewFieldName"), Category("Appearance"), Localizable(true), TypeConverter("DevExpress.XtraGrid.TypeConverters.FieldNameTypeConverter, DevExpress.XtraGrid3.Design")]
		public string PreviewFieldName {
			get { return previewFieldName; }
			set {
				if(value == null) value = "";
				if(PreviewFieldName == value) return;
				previewFieldName = value;
				// Resets the cached field handle to -1, so the handle for the previous field name
				// is not reused.
				previewFieldHandle = -1;
				LayoutChanged();
			}
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public GroupSummarySortInfoCollection GroupSummarySortInfo {
			get { return groupSummarySortInfo; }
		}
		[XtraSerializableProperty, DefaultValue(""), DXDescription("DevExpress.XtraGrid.Views.Grid.GridView,GroupPanelText"), Category("Appearance"), Localizable(true)]
		public string GroupPanelText {
			get { return groupPanelText; }
			set {
				if(GroupPanelText == value) return;
				groupPanelText = value;
				LayoutChanged();
			}
		}
		[XtraSerializableProperty, DefaultValue(""), DXDescription("DevExpress.XtraGrid.Views.Grid.GridView,NewItemRowText"), Category("Appearance"), Localizable(true)]
		public string NewItemRowText {
			get { return newItemRowText; }
			set {
				if(NewItemRowText == value) return;
				newItemRowText = value;
				LayoutChanged();
			}
		}
		[XtraSerializableProperty, DefaultValue(GroupFooterShowMode.VisibleIfExpanded), DXDescription("DevExpress.XtraGrid.Views.Grid.GridView,GroupFooterShowMode"), Category("Appearance")]
		public GroupFooterShowMode GroupFooterShowMode {
			get { return groupFooterShowMode; }
			set {
				if(value == GroupFooterShowMode) return;
				groupFooterShowMode = value;
				LayoutChanged();
			}
		}
		[XtraSerializableProperty, DefaultValue(-1), DXDescription("DevExpress.XtraGrid.Views.Grid.GridView,PreviewLineCount"), Category("Appearance")]
		public int PreviewLineCount {
			get { return previewLineCount; }
			set {
				// Values below 1 become -1, the default, so 0 and 1 behave differently: 0 gives -1
				// and 1 is kept.
				if(value < 1) value = -1;
				if(previewLineCount != value) {
					previewLineCount = value;
					LayoutChanged();
				}
			}
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Obsolete("You must use the OptionsBehavior, OptionsNavigation, OptionsDetail, OptionsSelection, OptionsCustomization properties instead")]
		public BehaviorOptionsFlags BehaviorOptions {
			// Always reads as None, so the legacy flags are never round-tripped.
			get { return BehaviorOptionsFlags.None; }
			set {
				// Assignments outside loading are silently dropped; during loading each option
				// object takes the bits it understands.
				if(IsLoading) { 
					OptionsBehavior.ConvertFromFlags(value);
					// These two flags have no converter and map straight onto single booleans.
					OptionsView.RowAutoHeight = (value & BehaviorOptionsFlags.RowAutoHeight) != 0;
					OptionsSelection.MultiSelect = (value & BehaviorOptionsFlags.MultiSelect) != 0;
					OptionsDetail.ConvertFromFlags(value);
					OptionsNavigation.ConvertFromFlags(value);
					OptionsCustomization.ConvertFromFlags(value);
				}
			}
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Obsolete("You must use the OptionsPrint property instead")]
		public PrintOptionsFlags PrintOptions {
			get { return PrintOptionsFlags.None; }
			set {
				// Same rule as BehaviorOptions: the flags apply only while loading.
				if(IsLoading) OptionsPrint.ConvertFromFlags(value);
			}
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Obsolete("You must use the OptionsView property instead")]
		public ViewOptionsFlags ViewOptions {
			get { return ViewOptionsFlags.None; }
			set {
				if(IsLoading) OptionsView.ConvertFromFlags(value);
			}
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Obsolete("You must use the OptionsMenu property instead")]
		public MenuOptionsFlags MenuOptions {
			get { return MenuOptionsFlags.None; }
			set {
				if(IsLoading) OptionsMenu.ConvertFromFlags(value);
			}
		}
		[Category("Appearance"), Editor("DevExpress.XtraGrid.Utils.GridStylesEditor, DevExpress.XtraGrid3.Design", typeof(System.Drawing.Design.UITypeEditor)), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(false)]
		public override ViewStyles ViewStyles { get { return viewStyles; } }
		[XtraSerializableProperty, Category("Behavior"), DefaultValue(-1), DXDescription("DevExpress.XtraGrid.Views.Grid.GridView,BestFitMaxRowCount")]
		public int BestFitMaxRowCount {
			get { return bestFitMaxRowCount; }
			set {
				// Negative values become -1. There is no equality check or LayoutChanged here, so
				// a change has no effect until the next best-fit run.
				if(value < 0) value = -1;
				bestFitMaxRowCount = value;
			}
		}
		[Browsable(false)]
		public override bool IsDefaultState { get { return State == GridState.Normal; } }
		[Browsable(false)]
		public override bool IsDraggingState { 
			get { 
				// Only column dragging counts as dragging.
				if(State == GridState.ColumnDragging) return true; 
				return false;
			} 
		}
		[Browsable(false)]
		public override bool IsSizingState {
			// Column, detail and row sizing all count as sizing.
			get { return State == GridState.ColumnSizing || State == GridState.RowDetailSizing || State == GridState.RowSizing; }
		}
		[Browsable(false)]
		public override bool IsEditing { get { return State == GridState.Editing; } }
		/// <summary>
		/// Written out only when the bounds are not empty.
		/// </summary>
		bool ShouldSerializeCustomizationFormBounds() { return !CustomizationFormBounds.IsEmpty; }
		[Browsable(false), XtraSerializableProperty]
		public Rectangle CustomizationFormBounds {
			get { return customizationFormBounds; }
			set {
				// Empty bounds are stored as given. Otherwise a width under 200 or a height under
				// 100 is stored as 0, while the location is worked out against a size of at least
				// 200 by 100. Example: {10, 10, 150, 300} is stored with width 0, and its location
				// is computed for 200 by 300.
				if(value != Rectangle.Empty) {
					Size sz = value.Size; 
					if(value.Width < 200) value.Width = 0;
					if(value.Height < 100) value.Height = 0;
					sz.Width = Math.Max(200, value.Width);
					sz.Height = Math.Max(100, value.Height);
					value.Location = DevExpress.Utils.ControlUtils.CalcLocation(value.Location, value.Location, sz);
				}
				// The comparison uses the adjusted bounds, so two inputs that clamp to the same
				// rectangle do not reapply it.
				if(CustomizationFormBounds == value) return;
				customizationFormBounds = value;
				if(CustomizationForm != null && !value.IsEmpty) {
					// Rectangle is a value type, so only this local copy takes the open form's
					// current width or height; the stored bounds keep 0 for that size.
					if(value.Width == 0) value.Width = CustomizationForm.Bounds.Width;
					if(value.Height == 0) value.Height = CustomizationForm.Bounds.Height;
					CustomizationForm.Bounds = value;
				}
			}
		}
		[Browsable(false)]
		public CustomizationForm CustomizationForm { get { return customizationForm; } }
		[DXDescription("DevExpress.XtraGrid.Views.Grid.GridView,DefaultRelationIndex"), Category("Behavior"), DefaultValue(0)]
		public virtual int DefaultRelationIndex {
			get { return defaultRelationIndex; }
			set {
				// Negative indexes become 0.
				if(value < 0) value = 0;
				if(DefaultRelationIndex == value) return;
				defaultRelationIndex = value;
				LayoutChanged();
			}
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override object EditingValue {
			get { 					
				// Reports a value only while the view is in the Editing state and has an active
				// editor; otherwise it returns null. The setter always passes to the base.
				return IsEditing && ActiveEditor != null ? base.EditingValue : null;
			}
			set {
				base.EditingValue = value;
			}
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override GridColumn FocusedColumn {
			get { 
				return fFocusedColumn;
			} 
			set {
				// The editor is closed before the column changes, so a pending edit is ended while
				// the old column is still focused. Then both the old and the new cell are
				// refreshed, and the change is raised last. A null value skips the scroll into
				// view.
				if(FocusedColumn == value) return;
				GridColumn oldColumn = fFocusedColumn;
				CloseEditor();
				fFocusedColumn = value;
				if(value != null) MakeColumnVisible(value);
				// The old column's cell is refreshed only if that column still belongs to a view.
				if(oldColumn != null && oldColumn.View != null) UpdateCellViewInfo(FocusedRowHandle, oldColumn, BaseViewInfo.EmptyPoint);
				UpdateCellViewInfo(FocusedRowHandle, fFocusedColumn, BaseViewInfo.EmptyPoint);
				DoFocusedColumnChanged(oldColumn, FocusedColumn);
			}
		}
		[Browsable(false)]
		public bool IsShowDetailButtons {
			get {
				// All three must hold: master-view mode, the show-detail-buttons option, and
				// detail info found for an invalid row handle.
				return OptionsDetail.EnableMasterViewMode && OptionsView.ShowDetailButtons && GetDetailInfo(InvalidRowHandle, true) != null;
			}
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int LeftCoord {
			get {
				// Auto-width columns never scroll sideways, so the offset always reads 0 in that
				// mode.
				return OptionsView.ColumnAutoWidth? 0: leftCoord;
			}
			set {
				// The upper limit is the scroll range minus the visible column panel width: with a
				// range of 1000 and a panel of 600 the most is 400. The zero check runs after it,
				// so a panel wider than the range gives a negative limit that then becomes 0.
				if(value > CalcHScrollRange() - ViewInfo.ViewRects.ColumnPanelWidth)
					value = CalcHScrollRange() - ViewInfo.ViewRects.ColumnPanelWidth;
				if(value < 0 || OptionsView.ColumnAutoWidth) value = 0;
				if(LeftCoord != value) {
					// Any open editor is closed before the offset changes and the change is
					// raised.
					CloseEditor();
					leftCoord = value;
					DoLeftCoordChanged();
				}
			}
		}
		[Browsable(false)]
		public virtual int LevelIndent { 
			get { 
				// Before view info exists the indent is 14. After that it is the plus/minus button
				// width plus 8, so a 9-pixel button gives 17.
				if(ViewInfo == null) return 14; 
				return ViewInfo.PlusMinusButtonSize.Width + 8; 
			} 
		}
		[Browsable(false)]
		public GridColumn PressedColumn {
			get {
				// Only in the ColumnDown state does this return the column hit at the mouse-down
				// point, read through the GridHandler; in every other state it is null.
				if(State == GridState.ColumnDown) return ((GridHandler)Handler).DownPointHitInfo.Column;
				return null;
			}
		}
		[Browsable(false)]
		public virtual int PreviewIndent { get { return 20; } }
	}
}
