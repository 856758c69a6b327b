/*
 * Defines the public control surface for managing grid forms. Most calls address a form by the
 * long handle that CreateForm or AttachForm returns, and GetFormByHandle maps a handle back to its
 * form. Loading data, filter SQL, row count and lookup refresh take no handle, so they act on one
 * data source shared by all forms. Layout state such as hidden columns and bands, sorting,
 * grouping and summaries is read and written as strings, so it can be saved and restored. Fallible
 * calls report through a bool result with an out error string.
 */
namespace ZenneVan
{
  public interface IManager
  {
    void Clear();
    void ClearData();
    void ClearStructure();

    long CreateForm();
    long AttachForm(MDBForm form);
    void DeleteForm(long formHandle);

    void CreateView(long formHandle, GridType gridType);
    void SetupView(long formHandle, GridType gridType);

    void SetMainView(long formHandle, GridType gridType);
    GridType GetMainView(long formHandle);

    /// <summary>
    /// dataSourceType tells whether classIdOrExpression is read as a class id or as an SQL
    /// expression.
    /// </summary>
    bool LoadStructure(long wndHandle, string connString, DataSourceType dataSourceType, string classIdOrExpression, out string error);
    bool LoadData(out string error);
    void ConnectDataSource(long formHandle, bool applay);
    void CloseEditor(long formHandle);
    int GetSelectedRowCount(long formHandle);
    bool GetCurrentRowFieldValue(long formHandle, string fieldName, ref object value);

    void ApplayBestFit(long formHandle, int memoWidth);
    /// <summary>
    /// Column choice comes as one string; the boolean flags control whether all rows and the header
    /// are included.
    /// </summary>
    bool ExportTo(long formHandle, ExportType exportType, string visibleColumns, string fileName, string separator, bool saveAll, bool exportHeader, bool exportWVP, out string error);

    bool LocateRow(long formHandle, object[] values);

    string GetHideColumns(long formHandle);
    void SetHideColumns(long formHandle, string hideColumns);

    string GetHideBands(long formHandle);
    void SetHideBands(long formHandle, string hideBands);

    string GetSortData(long formHandle);
    void SetSortData(long formHandle, string sortData);

    string GetGroupData(long formHandle);
    void SetGroupData(long formHandle, string groupData);

    string GetTotalSummaryData(long formHandle);
    void SetTotalSummaryData(long formHandle, string totalSummaryData);

    string GetGroupSummaryData(long formHandle);
    void SetGroupSummaryData(long formHandle, string groupSummaryData);

    void ColumnsCustomization(long formHandle);

    string GetClassIdOrExpression();
    void SetFilterSql(string filterSQL);
    string GetFilterSql();

    void EnableEdit(long formHandle, bool enable);
    void EnableAddDeleteRow(long formHandle, bool enable);

    int GetRowCount();

    void AddNewRow(long formHandle);
    void DeleteSelectedRows(long formHandle);
    void SetCurrentRowFieldValue(long formHandle, string fieldName, object value);
    bool IsEditing(long formHandle);
    /// <summary>
    /// This returns false and fills errorMsg when the record cannot be saved.
    /// </summary>
    bool SaveRecord(long formHandle, bool forceSave, out string errorMsg);
    void UndoChanges(long formHandle);

    bool RefreshLookupTable(string fieldName, out string errMsg);

    void SetShowGroupingPanel(bool show);

    object GetSelectedRowValue(long formHandle, int rowIndex, string fieldName);

    MDBForm GetFormByHandle(long formHandle);

    void SetFormWidth(long formHandle, int width);
    void SetFormHeight(long formHandle, int height);
    void ShowSizes(long formHandle);

    string GetChartFieldName();

    void SetLanguage(string a_Language);

    void SetStyle(string a_Style);
    string GetStyle();
    string[] GetStylesList();

    void LoadFilters(long formHandle);
    void SaveFilters(long formHandle);

    void LoadFilterHistory(long formHandle, string table);
    void SaveFilterHistory(long formHandle, string table);

    void EraseFilters(long formHandle);

    void LoadGraphList();
    /// <summary>
    /// All three values come back through out parameters, with the bool reporting success.
    /// </summary>
    bool GetVersionString(out string assemblyName, out string version, out string frameworkVersion);

    #region "CardView"
    void ExpandOnlyGroups(long formHandle);
    #endregion
  }
}
