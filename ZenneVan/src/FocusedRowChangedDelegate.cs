/*
 * Declares a parameterless void callback type that is hidden from COM.
 */
namespace ZenneVan {
  [System.Runtime.InteropServices.ComVisible(false)]
  public delegate void FocusedRowChangedDelegate();
}
