/*
 * Loads an XML message catalogue once and returns message text by numeric id for the current
 * thread's UI language. It falls back to a formatted not-found text. LoadMessages must succeed
 * before GetMsg returns real text, and LanguageId changes raise ActiveChanged only after a
 * catalogue is loaded.
 */
using System;
using System.Xml;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;


namespace ZenneVan
{
	#region XmlLocalizer
	[ComVisible(false)]
	public class XmlLocalizer
	{
		/// <summary>
		/// Null until LoadMessages succeeds; reset to null on failure so a later call can retry.
		/// </summary>
		private XmlDocument	m_Parser;
		private	string		m_MessageNotFound = "Message({0}) not found !";
		private string		m_Language = "";


		public event EventHandler ActiveChanged;

		public void RaiseActiveChanged()
		{
			if(ActiveChanged != null)
				ActiveChanged(null, EventArgs.Empty);
		}


		public XmlLocalizer()
		{
			m_Language	= "";
		}


		public virtual string Language
		{
			get { return m_Language; }
		}


		public virtual string LanguageId
		{
			get
			{
				return m_Language;
			}
			set
			{ 
				if(m_Language != value)
				{
					m_Language = value; 
					// Setting the id before any catalogue is loaded stores it but raises no event.
					if(m_Parser != null)
					{
						RaiseActiveChanged();
					}
				} 
			}
		}


		public bool LoadMessages(string a_MessagesFile, out string a_ErrMsg)
		{
			a_ErrMsg	= "";

			try
			{
				// Only the first successful call reads a file; later calls return true without loading.
				if(m_Parser == null)
				{
					m_Parser	= new XmlDocument();
					m_Parser.Load(a_MessagesFile);
				}
			}
			catch(Exception ex)
			{
				m_Parser	= null;
				a_ErrMsg	= ex.Message;
				return false;
			}
			return true;
		}


		public string GetMsg(int id)
		{
			// Returned when id is -1, nothing is loaded, or no node matches.
			string l_msg = String.Format(m_MessageNotFound, id);
			if (id != -1 && m_Parser != null)
			{
				// For id 7 under a German UI culture this selects //messages/message[@id=7]/de and
				// uses only the first match; the stored LanguageId plays no part.
				XmlNodeList	l_msgNodes = m_Parser.SelectNodes("//messages/message[@id="+id+"]/"+Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName);
				if(l_msgNodes.Count == 0)
					l_msg = String.Format(m_MessageNotFound, id);
				else
					l_msg = l_msgNodes.Item(0).InnerText;
            }

			return l_msg;
		}


	}
	#endregion

}
