// Stand-in for the DevExpress editors that ZenneVan uses: the user control base, the repository
// items that columns get (text, date, time, memo, lookup, checked combo) and the in-place editors
// that the grid shows over a cell. Written from the callers.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
	public class XtraUserControl : UserControl
	{
	}

	// An in-place editor: a text box whose text is read back as the column's value.
	public class BaseEdit : UserControl
	{
		protected Control m_Inner;

		public BaseEdit()
		{
			m_Inner = CreateInner();
			m_Inner.Dock = DockStyle.Fill;
			m_Inner.KeyDown += (s, e) => OnKeyDown(e);
			m_Inner.LostFocus += (s, e) => OnLostFocus(e);
			Controls.Add(m_Inner);
		}

		protected virtual Control CreateInner() { return new TextBox(); }

		public new void Focus() { m_Inner.Focus(); }

		internal virtual object EditValue
		{
			get { return m_Inner.Text.Length == 0 ? (object)DBNull.Value : m_Inner.Text; }
			set { m_Inner.Text = (value == null || value is DBNull) ? "" : Convert.ToString(value, CultureInfo.CurrentCulture); }
		}
	}

	// In-place lookup editor: a drop-down of the lookup's descriptions that gives back the code.
	public class LookUpEdit : BaseEdit
	{
		object m_Value = DBNull.Value;

		public RepositoryItemLookUpEdit Properties { get; } = new RepositoryItemLookUpEdit();

		protected override Control CreateInner()
		{
			ComboBox combo = new ComboBox();
			combo.DropDownStyle = ComboBoxStyle.DropDownList;
			combo.DropDown += (s, e) => Fill();
			combo.SelectionChangeCommitted += (s, e) => m_Value = ((Item)combo.SelectedItem).Code;
			return combo;
		}

		class Item
		{
			internal object Code;
			internal string Text;
			public override string ToString() { return Text; }
		}

		// Lists the rows of the current DataSource, which the view may narrow once the editor shows.
		void Fill()
		{
			ComboBox combo = (ComboBox)m_Inner;
			combo.Items.Clear();
			foreach(DataRowView row in Properties.Rows())
			{
				Item item = new Item { Code = row[Properties.ValueMember], Text = Convert.ToString(row[Properties.DisplayMember]) };
				combo.Items.Add(item);
				if(Convert.ToString(item.Code) == Convert.ToString(m_Value)) combo.SelectedItem = item;
			}
		}

		internal override object EditValue
		{
			get { return m_Value; }
			set
			{
				m_Value = value ?? DBNull.Value;
				Fill();
			}
		}
	}
}

namespace DevExpress.XtraEditors.Controls
{
	public class LookUpColumnInfo
	{
		public string FieldName { get; }
		public int Width { get; }
		public string Caption { get; }

		public LookUpColumnInfo(string a_FieldName, int a_Width, string a_Caption)
		{
			FieldName = a_FieldName;
			Width = a_Width;
			Caption = a_Caption;
		}
	}
}

namespace DevExpress.XtraEditors.Mask
{
	public enum MaskType { None, DateTime, Numeric }

	public class MaskProperties
	{
		public MaskType MaskType { get; set; }
		public string EditMask { get; set; } = "";
	}
}

namespace DevExpress.XtraEditors.Calendar
{
	// The month calendar that the date editor drops down.
	internal class CalendarPopup : MonthCalendar
	{
	}
}

namespace DevExpress.XtraEditors.Repository
{
	public enum ExportMode { Default, Value, DisplayText }

	public class RepositoryItem
	{
		public DefaultBoolean AllowNullInput { get; set; } = DefaultBoolean.Default;
		public string NullText { get; set; } = "";
		public bool AutoHeight { get; set; } = true;
		public ExportMode ExportMode { get; set; }

		// The text shown for a cell value: NullText for no value, else the column's format.
		internal virtual string GetDisplayText(object a_Value, FormatInfo a_Format)
		{
			if(a_Value == null || a_Value is DBNull) return NullText;
			return a_Format.Format(a_Value);
		}
	}

	public class RepositoryItemTextEdit : RepositoryItem
	{
		public MaskProperties Mask { get; } = new MaskProperties();

		internal override string GetDisplayText(object a_Value, FormatInfo a_Format)
		{
			if(Mask.MaskType == MaskType.DateTime && a_Value is DateTime && string.IsNullOrEmpty(a_Format.FormatString))
				return ((DateTime)a_Value).ToString("G");
			return base.GetDisplayText(a_Value, a_Format);
		}
	}

	public class RepositoryItemDateEdit : RepositoryItemTextEdit
	{
		internal override string GetDisplayText(object a_Value, FormatInfo a_Format)
		{
			if(a_Value is DateTime && string.IsNullOrEmpty(a_Format.FormatString)) return ((DateTime)a_Value).ToString("d");
			return base.GetDisplayText(a_Value, a_Format);
		}
	}

	public class RepositoryItemTimeEdit : RepositoryItemTextEdit
	{
		internal override string GetDisplayText(object a_Value, FormatInfo a_Format)
		{
			if(a_Value is DateTime && string.IsNullOrEmpty(a_Format.FormatString)) return ((DateTime)a_Value).ToString("T");
			return base.GetDisplayText(a_Value, a_Format);
		}
	}

	public class RepositoryItemMemoExEdit : RepositoryItemTextEdit
	{
		public bool WordWrap { get; set; }
		public bool ShowIcon { get; set; } = true;
	}

	public class RepositoryItemCheckEdit : RepositoryItem
	{
	}

	public class RepositoryItemImageComboBox : RepositoryItem
	{
	}

	// Shared by the lookup and the checked combo: a code column and a description column of a
	// table.
	public class RepositoryItemLookUpEditBase : RepositoryItem
	{
		public object DataSource { get; set; }
		public string ValueMember { get; set; } = "";
		public string DisplayMember { get; set; } = "";

		// The rows of the DataSource, a DataTable or a DataView.
		internal IEnumerable<DataRowView> Rows()
		{
			DataView view = DataSource is DataTable ? ((DataTable)DataSource).DefaultView : DataSource as DataView;
			if(view == null) yield break;
			foreach(DataRowView row in view) yield return row;
		}

		// The description of the row whose code is a_Code; null when no row has it.
		internal string FindDescription(object a_Code)
		{
			string code = Convert.ToString(a_Code, CultureInfo.InvariantCulture);
			foreach(DataRowView row in Rows())
				if(Convert.ToString(row[ValueMember], CultureInfo.InvariantCulture) == code) return Convert.ToString(row[DisplayMember]);
			return null;
		}
	}

	public class RepositoryItemLookUpEdit : RepositoryItemLookUpEditBase
	{
		public List<LookUpColumnInfo> Columns { get; } = new List<LookUpColumnInfo>();

		internal override string GetDisplayText(object a_Value, FormatInfo a_Format)
		{
			if(a_Value == null || a_Value is DBNull) return NullText;
			return FindDescription(a_Value) ?? a_Value.ToString();
		}
	}

	public class RepositoryItemCheckedComboBoxEdit : RepositoryItemLookUpEditBase
	{
		public bool AllowMultiSelect { get; set; }
		public char SeparatorChar { get; set; } = ',';

		// The cell holds codes joined by SeparatorChar; each is shown by its description.
		internal override string GetDisplayText(object a_Value, FormatInfo a_Format)
		{
			if(a_Value == null || a_Value is DBNull || a_Value.ToString().Length == 0) return NullText;
			List<string> texts = new List<string>();
			foreach(string code in a_Value.ToString().Split(SeparatorChar))
			{
				string c = code.Trim();
				texts.Add(FindDescription(c) ?? c);
			}
			return string.Join(SeparatorChar + " ", texts.ToArray());
		}
	}
}
