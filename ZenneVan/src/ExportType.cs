/*
 * Lists seven output formats; Xml, the first member, has the value zero.
 */
namespace ZenneVan
{
  public enum ExportType { Xml, Html, Excel, Excelx, Text, Docx, Pdf }
}
