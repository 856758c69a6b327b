/*
 * Adapts an XmlLocalizer to the DevExpress XtraGrid GridLocalizer contract by forwarding each
 * GridStringId lookup and the Language property to the instance given at construction. It is built
 * the same way as XmlEditorsLocalizer.
 */
using System.Windows.Forms;
using System.Runtime.InteropServices;

using MDBDatabaseLib;
using XMLLocaleLib;

using DevExpress.XtraGrid.Localization;

namespace ZenneVan
{
  [ComVisible(false)]
  public class XmlGridLocalizer : GridLocalizer
  {
    private XmlLocalizer m_XMLLocalizer;

    public XmlGridLocalizer(XmlLocalizer a_XMLLocalizer)
    {
      m_XMLLocalizer = a_XMLLocalizer;
    }

    public override string GetLocalizedString(GridStringId id)
    {
      // The result is returned as is, with no fallback here.
      string s = m_XMLLocalizer.GetGridString(id);
      return s;
    }

    public override string Language
    {
      get
      {
        return m_XMLLocalizer.Language;
      }
    }
  }
}
