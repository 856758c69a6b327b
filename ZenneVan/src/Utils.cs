using System.Runtime.InteropServices;

namespace ZenneVan
{
    [ComVisible(false)]
    public class Utils
    {
        #region Costruttori

        public Utils()
        {

        }
        #endregion
        #region Funzioni del modulo DatabaseUtils
        //Stringa compare case IN-sensitive
        //-1 se str1 < str2,
        //0 se str1 = str2
        //1 se str1 > str2
        public static int CompareNoCase(string str1, string str2)
        {
            return string.Compare(str1, str2, true, System.Globalization.CultureInfo.InvariantCulture);
        }
        #endregion
    }
}
