/*
 * Defines the contract for an object that reads a table's structure and rows from a connection
 * string plus a class id or expression, configures DevExpress column views over that data, and
 * writes cell edits back. It also persists saved filters, graph descriptions with their XML, and
 * style tables, each behind a table-creating check. Most fallible operations report failure
 * through an out error string, not by throwing. LoadData takes no source arguments, so it depends
 * on state the provider already holds, such as what LoadStructure received.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;
using System.Collections.Generic;

using Interop.MDBDatabaseLib;
using DevExpress.XtraCharts;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Columns;

namespace ZenneVan {
  /// <summary>
  /// It has no access modifier, so the interface is internal to this assembly.
  /// </summary>
  interface IDataProvider { 

  void Clear();
  void ClearData();

  /// <summary>
  /// Matches a row by several values at once, as for a composite key.
  /// </summary>
  bool LocateRowByMultipleValues(ColumnView view, object[] values);
  bool GetCurrentRowKeyValues(ColumnView view, ref object[] values);
  bool GetCurrentRowFieldValue(ColumnView view, string fieldName, ref object value);

  bool LoadStructure(String connString, String classIdOrExpression, out string error);

  bool LoadData(out string error);
  
  void SetupView(ColumnView view);

  DataTable GetDataTable();

  String GetClassIdOrExpression();
  String GetTableName();

  String GetFilterSql();
  void SetFilterSql(String filterSql);

  int GetRowCount();

  String GetHiddenColumns();

  void SetRowCellValue(ColumnView view, string fieldName, object value);
  bool UpdateData(out string errorMessage);

  bool RefreshLookupTable(string fieldName, out string errMsg);

  object GetSelectedRowValue(BaseView view, int rowIndex, string fieldName);

  bool IsColumnLongText(string a_FieldName);

  string GetSummaryFormat(DevExpress.Data.SummaryItemType summaryItemType, string fieldName, string summaryFormat);

  string GetFieldFilter(string fieldName, out string errorMessage);
  void UpdateFilter(string fieldName, string filter, bool add, out string errorMessage);

  void UpdateGraph(string a_description, string a_xml, bool a_bAdd, out string errorMessage);

  void RenameGraph(string newName, string oldName, out string error);

  List<string> LoadGraphDescriptionList(out string errorMessage);

  void getGraphXml(string a_description, out string xml, out string errorMessage);

  void CheckCreateFilterTable(out string errorMessage);
  void CheckCreateGraphListTable(out string errorMessage);
  void CheckCreateStyleTable(string tblName, out string errorMessage);
  void SaveStyleTable(string tblName, string value, out string errorMessage);
  string LoadStyleTable(string tblName, string value, out string errorMessage);

  // edit
  void View_ShownEditor(object sender, EventArgs e);
  void View_HiddenEditor(object sender, EventArgs e);

  /// <summary>
  /// This has the same event-handler shape, so it can be subscribed to a language-change event.
  /// </summary>
  void OnLanguageChanged(object sender, EventArgs args);

  string ParseTooltipFields(DataRow row);


  }

}
