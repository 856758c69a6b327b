// Stand-in for the DevExpress card view: one card per data row, with its caption and the shown
// fields as "Caption: text" lines. Written from the callers.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid.Views.Card
{
	public class CardViewAppearances : BaseAppearanceCollection { }

	public class CardOptionsView : ColumnViewOptionsView
	{
		public bool ShowCardCaption { get; set; } = true;
		public bool ShowEmptyFields { get; set; } = true;
		/// <summary>
		/// Draw reads only ShowCardCaption, ShowEmptyFields and ShowLines, so in this stub this
		/// flag and ShowQuickCustomizeButton are kept but change nothing. In DevExpress they show
		/// field hints and the quick customize button.
		/// </summary>
		public bool ShowFieldHints { get; set; } = true;
		public bool ShowLines { get; set; } = true;
		public bool ShowQuickCustomizeButton { get; set; } = true;
	}

	public class CardOptionsPrint
	{
		public bool PrintSelectedCardsOnly { get; set; }
	}

	public class CardView : ColumnView
	{
		const int CardWidth = 220, LinePixels = 18, Gap = 10;
		List<KeyValuePair<Rectangle, int>> m_Cards = new List<KeyValuePair<Rectangle, int>>();
		int m_ContentHeight;

		public string CardCaptionFormat { get; set; } = "Record N {0}";
		/// <summary>
		/// This stub's drawing never reads this value, and the grid's scroll bar stays on screen
		/// whatever it holds, unlike DevExpress, which follows this setting.
		/// </summary>
		public ScrollVisibility VertScrollVisibility { get; set; } = ScrollVisibility.Auto;
		public new CardOptionsView OptionsView { get { return (CardOptionsView)base.OptionsView; } }
		public CardOptionsPrint OptionsPrint { get; } = new CardOptionsPrint();

		protected override ColumnViewOptionsView CreateOptionsView() { return new CardOptionsView(); }
		protected override BaseAppearanceCollection CreateAppearance() { return new CardViewAppearances(); }

		public int RowCount { get { return DataRowCount; } }

		internal override int ContentHeight { get { return m_ContentHeight; } }

		// The caption of a card: CardCaptionFormat with the record number.
		internal string GetCardCaption(int a_RowHandle)
		{
			try
			{
				return string.Format(CardCaptionFormat, a_RowHandle + 1);
			}
			catch(FormatException)
			{
				return CardCaptionFormat;
			}
		}

		internal override void Draw(Graphics g, Rectangle a_Bounds)
		{
			List<GridColumn> columns = VisibleColumnList();
			DevExpress.Skins.SkinContainer skin = DevExpress.LookAndFeel.UserLookAndFeel.Default.Skin;
			Font font = GridControl.Font;
			int height = (columns.Count + (OptionsView.ShowCardCaption ? 1 : 0)) * LinePixels + 8;
			int perLine = Math.Max(1, (a_Bounds.Width - Gap) / (CardWidth + Gap));
			m_Cards.Clear();
			int rows = DataRowCount;
			for(int i = 0; i < rows; i++)
			{
				int x = a_Bounds.Left + Gap + (i % perLine) * (CardWidth + Gap);
				int y = a_Bounds.Top + Gap + (i / perLine) * (height + Gap) - TopOffset;
				Rectangle r = new Rectangle(x, y, CardWidth, height);
				m_Cards.Add(new KeyValuePair<Rectangle, int>(r, i));
				if(r.Bottom < a_Bounds.Top || r.Top > a_Bounds.Bottom) continue;
				bool focused = i == FocusedRowHandle, selected = IsRowSelected(i);
				g.FillRectangle(Brushes.White, r);
				g.DrawRectangle(focused ? Pens.Black : Pens.Silver, r);
				int line = r.Top + 4;
				if(OptionsView.ShowCardCaption)
				{
					using(Brush b = new SolidBrush(selected || focused ? skin.Focus : skin.Header))
						g.FillRectangle(b, r.Left + 1, line - 3, r.Width - 1, LinePixels);
					g.DrawString(GetCardCaption(i), font, selected || focused ? Brushes.White : Brushes.Black, r.Left + 4, line);
					line += LinePixels;
				}
				foreach(GridColumn col in columns)
				{
					string text = GetRowCellDisplayText(i, col);
					if(!OptionsView.ShowEmptyFields && text.Length == 0) continue;
					g.DrawString(col.Caption + ":", font, Brushes.DimGray, new RectangleF(r.Left + 4, line, CardWidth / 2 - 6, LinePixels));
					g.DrawString(text, font, Brushes.Black, new RectangleF(r.Left + CardWidth / 2, line, CardWidth / 2 - 4, LinePixels));
					if(OptionsView.ShowLines) g.DrawLine(Pens.Gainsboro, r.Left + 4, line + LinePixels - 2, r.Right - 4, line + LinePixels - 2);
					line += LinePixels;
				}
			}
			m_ContentHeight = ((rows + perLine - 1) / perLine) * (height + Gap) + Gap;
		}

		internal override void MouseDown(MouseEventArgs e)
		{
			foreach(KeyValuePair<Rectangle, int> card in m_Cards)
				if(card.Key.Contains(e.Location)) ClickRow(card.Value, (Control.ModifierKeys & Keys.Control) != 0);
		}
	}
}
