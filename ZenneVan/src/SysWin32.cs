using System.Data.OleDb;
using System.Windows.Forms;
using System.Resources;
using System.Runtime.InteropServices;

namespace ZenneVan
{
    //
    // Summary:
    //      This class holds the needed Win32 API methods.
    //

    [ComVisibleAttribute(false)]
    public class SysWin32
    {

        /// <summary>
        /// The SendMessage function sends the specified message to a window or windows.
        /// 
        /// Parameters:
        /// 
        /// hWnd
        /// 
        ///     [in] Handle to the window whose window procedure will receive the message. If this parameter is HWND_BROADCAST,
        ///     the message is sent to all top-level windows in the system, including disabled or invisible unowned windows,
        ///     overlapped windows, and pop-up windows; but the message is not sent to child windows.
        ///
        /// Msg
        /// 
        ///     [in] Specifies the message to be sent.
        /// 
        /// wParam
        /// 
        ///     [in] Specifies additional message-specific information.
        /// 
        /// lParam
        /// 
        ///     [in] Specifies additional message-specific information.
        /// 
        /// Return value 
        /// 
        ///     The return value specifies the result of the message processing; it depends on the message sent.
        /// 
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="Msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(int hWnd, uint Msg, uint wParam, uint lParam);
    }

}
