// Stand-in for the DevExpress utility types that ZenneVan uses: formats, appearances, tooltips,
// menu items, and the attributes the project's GridView part carries. Written from the callers.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
	public enum DefaultBoolean { True, False, Default }

	public enum FormatType { None, Numeric, DateTime, Custom }

	public class FormatInfo
	{
		public FormatType FormatType { get; set; }
		public string FormatString { get; set; } = "";

		// The value formatted with FormatString; plain text when it is empty or does not apply.
		internal string Format(object a_Value)
		{
			if(a_Value == null || a_Value is DBNull) return "";
			if(FormatType != FormatType.None && !string.IsNullOrEmpty(FormatString) && a_Value is IFormattable)
				return ((IFormattable)a_Value).ToString(FormatString, null);
			return a_Value.ToString();
		}
	}

	[AttributeUsage(AttributeTargets.All)]
	public class DXDescriptionAttribute : Attribute
	{
		public DXDescriptionAttribute(string a_Description) { }
	}

	public static class ControlUtils
	{
		// Moves a rectangle of the given size at a_Location so that it lies on the screen that
		// holds a_Point.
		public static Point CalcLocation(Point a_Location, Point a_Point, Size a_Size)
		{
			Rectangle screen = Screen.GetWorkingArea(a_Point);
			int x = Math.Max(screen.Left, Math.Min(a_Location.X, screen.Right - a_Size.Width));
			int y = Math.Max(screen.Top, Math.Min(a_Location.Y, screen.Bottom - a_Size.Height));
			return new Point(x, y);
		}
	}

	public class ToolTipControlInfo
	{
		public object Object { get; }
		public string Text { get; }

		public ToolTipControlInfo(object a_Object, string a_Text)
		{
			Object = a_Object;
			Text = a_Text;
		}
	}

	public class ToolTipControllerGetActiveObjectInfoEventArgs : EventArgs
	{
		public Control SelectedControl { get; }
		public Point ControlMousePosition { get; }
		public ToolTipControlInfo Info { get; set; }

		public ToolTipControllerGetActiveObjectInfoEventArgs(Control a_Control, Point a_Position)
		{
			SelectedControl = a_Control;
			ControlMousePosition = a_Position;
		}
	}

	public delegate void ToolTipControllerGetActiveObjectInfoEventHandler(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e);

	// Asks its handlers for the tooltip of the point under the mouse and shows it.
	public class ToolTipController
	{
		ToolTip m_ToolTip = new ToolTip();
		object m_ShownObject;

		public event ToolTipControllerGetActiveObjectInfoEventHandler GetActiveObjectInfo;

		internal void ShowFor(Control a_Control, Point a_Position)
		{
			ToolTipControllerGetActiveObjectInfoEventArgs e = new ToolTipControllerGetActiveObjectInfoEventArgs(a_Control, a_Position);
			if(GetActiveObjectInfo != null) GetActiveObjectInfo(this, e);
			if(e.Info == null)
			{
				if(m_ShownObject != null) m_ToolTip.Hide(a_Control);
				m_ShownObject = null;
				return;
			}
			if(Equals(e.Info.Object, m_ShownObject)) return;
			m_ShownObject = e.Info.Object;
			if(a_Control.TopLevelControl is Form) m_ToolTip.Show(e.Info.Text, a_Control, a_Position.X + 12, a_Position.Y + 16, 5000);
		}
	}
}

namespace DevExpress.Utils.Drawing
{
	// The colours of a part of a view (rows, headers, ...), also used as an exported cell's style.
	public class AppearanceObject
	{
		public Color BackColor { get; set; }
		public Color ForeColor { get; set; }

		public AppearanceObject(Color a_BackColor, Color a_ForeColor)
		{
			BackColor = a_BackColor;
			ForeColor = a_ForeColor;
		}
	}
}

namespace DevExpress.Utils.Menu
{
	public class DXMenuItem
	{
		public string Caption { get; }
		public bool BeginGroup { get; set; }
		internal EventHandler Click;

		public DXMenuItem(string a_Caption, EventHandler a_Click)
		{
			Caption = a_Caption;
			Click = a_Click;
		}
	}
}

namespace DevExpress.Utils.Serializing
{
	public enum XtraSerializationVisibility { Visible, Content }

	[Flags]
	public enum XtraSerializationFlags { None = 0, Cached = 1 }

	[AttributeUsage(AttributeTargets.Property)]
	public class XtraSerializablePropertyAttribute : Attribute
	{
		public XtraSerializablePropertyAttribute() { }
		public XtraSerializablePropertyAttribute(XtraSerializationVisibility a_Visibility, XtraSerializationFlags a_Flags) { }
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class XtraSerializablePropertyIdAttribute : Attribute
	{
		public XtraSerializablePropertyIdAttribute(int a_Id) { }
	}
}
