/*
 * Adapts an XmlLocalizer to the DevExpress editors Localizer contract: both the string lookups and
 * the language name are forwarded to the one instance passed to the constructor.
 */
using System.Windows.Forms;
using System.Runtime.InteropServices;

using MDBDatabaseLib;

using DevExpress.XtraEditors.Controls;


namespace ZenneVan
{
  [ComVisible(false)]
  public class XmlEditorsLocalizer : Localizer
  {
    private XmlLocalizer m_XMLLocalizer;
    
    public XmlEditorsLocalizer(XmlLocalizer a_XMLLocalizer)
    {
      m_XMLLocalizer = a_XMLLocalizer;
    }

    public override string GetLocalizedString(StringId id)
    {
      // The lookup result is passed through unchanged.
      string s = m_XMLLocalizer.GetEditorsString(id);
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
