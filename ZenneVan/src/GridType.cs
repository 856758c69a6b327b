/*
 * Lists view layouts; None, the first member, is the zero default.
 */
namespace ZenneVan {
  public enum GridType { None, Banded, Card }
}
