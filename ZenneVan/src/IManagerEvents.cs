/*
 * Declares a dual COM interface with one row-position notification method.
 */
namespace ZenneVan {
  [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
  public interface IManagerEvents
  {
    void CurrentRowPositionChanged();
  }
}
