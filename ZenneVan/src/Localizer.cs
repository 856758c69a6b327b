/*
 * Looks up message strings by id through a ResourceManager, in the current culture unless the
 * CultureInfo setter replaces it.
 */
using System.Globalization;
using System.Resources;

namespace ZenneVan
{
	public class Localizer
	{
		private const string		g_sMessageNotFound	= "Message({0}) not found !";
		private ResourceManager _rm;
		private CultureInfo		_cultureInfo;

		public Localizer(ResourceManager a_rm)
		{
			_rm				= a_rm;
			_cultureInfo	= CultureInfo.CurrentCulture;
		}

		public CultureInfo CultureInfo { set { _cultureInfo = value; } }

		public string GetMsg(string id)
		{
			if (string.IsNullOrEmpty(id)) return string.Format(g_sMessageNotFound, id);
			string currMsg = _rm.GetString(id, _cultureInfo);
			// An id with no resource comes back unchanged, but a null or empty id yields the
			// not-found text.
			return (currMsg == null) ? id : currMsg;
		}

		public string this[string id]
		{ get { return GetMsg(id); } }
	}
}
