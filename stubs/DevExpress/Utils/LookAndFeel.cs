// Stand-in for the DevExpress skins: a few named colour schemes, the global skin name, and the
// registration of the extra skins. Grids repaint with the scheme when the name changes.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace DevExpress.Skins
{
	public class SkinContainer
	{
		public string SkinName { get; }
		internal Color Header { get; }
		internal Color Row { get; }
		internal Color EvenRow { get; }
		internal Color Focus { get; }

		internal SkinContainer(string a_Name, Color a_Header, Color a_Row, Color a_EvenRow, Color a_Focus)
		{
			SkinName = a_Name;
			Header = a_Header;
			Row = a_Row;
			EvenRow = a_EvenRow;
			Focus = a_Focus;
		}
	}

	public class SkinManager
	{
		public static SkinManager Default { get; } = new SkinManager();

		public List<SkinContainer> Skins { get; } = new List<SkinContainer>
		{
			new SkinContainer("(Default)", SystemColors.Control, Color.White, Color.FromArgb(242, 242, 242), SystemColors.Highlight),
			new SkinContainer("Flat", Color.Gainsboro, Color.White, Color.WhiteSmoke, Color.SteelBlue),
		};

		internal SkinContainer GetSkin(string a_Name)
		{
			foreach(SkinContainer skin in Skins)
				if(skin.SkinName == a_Name) return skin;
			return Skins[0];
		}
	}
}

namespace DevExpress.UserSkins
{
	public static class BonusSkins
	{
		// Adds the extra skins once.
		public static void Register()
		{
			// In this stub, Register adds only the three colour schemes below, whereas
			// DevExpress's BonusSkins.Register registers its whole set of bonus skins.
			List<DevExpress.Skins.SkinContainer> skins = DevExpress.Skins.SkinManager.Default.Skins;
			if(skins.Exists(s => s.SkinName == "Caramel")) return;
			skins.Add(new DevExpress.Skins.SkinContainer("Caramel", Color.FromArgb(222, 200, 160), Color.FromArgb(255, 250, 240), Color.FromArgb(245, 235, 215), Color.SaddleBrown));
			skins.Add(new DevExpress.Skins.SkinContainer("Lilian", Color.FromArgb(210, 200, 230), Color.White, Color.FromArgb(245, 240, 250), Color.MediumPurple));
			skins.Add(new DevExpress.Skins.SkinContainer("Dark", Color.FromArgb(60, 60, 60), Color.FromArgb(230, 230, 230), Color.FromArgb(210, 210, 210), Color.Black));
		}
	}
}

namespace DevExpress.LookAndFeel
{
	public class UserLookAndFeel
	{
		public static UserLookAndFeel Default { get; } = new UserLookAndFeel();

		string m_SkinName = "(Default)";
		/// <summary>
		/// This event is internal in this stub, whereas DevExpress's UserLookAndFeel has a public
		/// StyleChanged event.
		/// </summary>
		internal event EventHandler StyleChanged;

		public string SkinName
		{
			get { return m_SkinName; }
			set
			{
				if(m_SkinName == value) return;
				m_SkinName = value;
				if(StyleChanged != null) StyleChanged(this, EventArgs.Empty);
			}
		}

		internal DevExpress.Skins.SkinContainer Skin { get { return DevExpress.Skins.SkinManager.Default.GetSkin(m_SkinName); } }
	}
}
