/*
 * Declares four parameterless notification methods that an event listener must implement.
 */
namespace ZenneVan {
  public interface ManagerEvents {
    void DoubleClick();
    void DataSourceChanged();
    void SelectionChanged(); 
    void FocusedRowChanged();
  }
}
