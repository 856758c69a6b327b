// Stand-in for the DevExpress grid's file exports: the option objects and the GridControl.ExportTo*
// methods that Manager calls. One walk of the main view gives the rows of cells; each format writes
// them: HTML table, .xls/.xlsx (NPOI), text with a separator, .docx table (NPOI), .pdf (PdfSharpCore).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Card;
using DevExpress.XtraGrid.Views.Grid;
using NPOI.OpenXmlFormats.Wordprocessing;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XWPF.UserModel;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;

namespace DevExpress.XtraPrinting
{
	public class TextExportOptions
	{
		public string Separator { get; set; } = "\t";
	}

	public class DocxExportOptions
	{
	}
}

namespace DevExpress.XtraGrid.Export
{
	// One cell to export: the text the view shows, the number behind it when the text is the plain
	// number (else null), and how many columns it covers.
	internal class ExportCell
	{
		public string Text;
		public double? Number;
		public int Span = 1;
	}

	// A line of cells: a header (band or column captions), a group row, a data row or the footer.
	internal class ExportRow : List<ExportCell>
	{
		public bool IsHeader;
	}
}

namespace DevExpress.XtraGrid
{
	using DevExpress.XtraGrid.Export;

	public partial class GridControl
	{
		// The main view as rows of cells: band captions, column captions, then the shown rows (only
		// the selected ones when the print options say so), then the footer when the view prints one.
		internal List<ExportRow> ExportRows(out int a_ColumnCount)
		{
			List<ExportRow> rows = new List<ExportRow>();
			ColumnView view = MainView as ColumnView;
			GridView grid = view as GridView;
			List<GridColumn> columns = view == null ? new List<GridColumn>() : grid != null ? grid.DisplayColumns() : view.VisibleColumnList();
			a_ColumnCount = columns.Count;
			if(view == null) return rows;
			if(view is BandedGridView && grid.OptionsPrint.PrintBandHeader && columns.Count > 0)
			{
				ExportRow bands = new ExportRow { IsHeader = true };
				GridBand last = null;
				foreach(GridColumn col in columns)
				{
					GridBand band = ((BandedGridColumn)col).OwnerBand;
					if(bands.Count > 0 && band == last) bands[bands.Count - 1].Span++;
					else bands.Add(new ExportCell { Text = band == null ? "" : band.Caption });
					last = band;
				}
				rows.Add(bands);
			}
			if(grid == null || grid.OptionsPrint.PrintHeader)
			{
				ExportRow captions = new ExportRow { IsHeader = true };
				foreach(GridColumn col in columns) captions.Add(new ExportCell { Text = col.Caption });
				rows.Add(captions);
			}
			bool selectedOnly = grid != null ? grid.OptionsPrint.PrintSelectedRowsOnly : view is CardView && ((CardView)view).OptionsPrint.PrintSelectedCardsOnly;
			foreach(int handle in view.VisibleRowHandles())
			{
				if(selectedOnly && !view.IsRowSelected(handle)) continue;
				ExportRow row = new ExportRow();
				if(handle < 0) row.Add(new ExportCell { Text = grid.GetGroupRowDisplayText(handle), Span = Math.Max(1, columns.Count) });
				else foreach(GridColumn col in columns) row.Add(DataCell(view.GetRowCellDisplayText(handle, col), view.GetRowCellValue(handle, col)));
				rows.Add(row);
			}
			if(grid != null && grid.OptionsView.ShowFooter && grid.OptionsPrint.PrintFooter)
			{
				ExportRow footer = new ExportRow();
				foreach(GridColumn col in columns) footer.Add(new ExportCell { Text = grid.GetFooterText(col) });
				if(footer.Exists(c => c.Text.Length > 0)) rows.Add(footer);
			}
			return rows;
		}

		// A cell is a number when its value is numeric and the view shows the plain value: the text
		// reads back as that value (trailing zeros allowed; no grouping, currency or lookup text).
		static ExportCell DataCell(string a_Text, object a_Value)
		{
			ExportCell cell = new ExportCell { Text = a_Text ?? "" };
			TypeCode code = a_Value == null ? TypeCode.Empty : Type.GetTypeCode(a_Value.GetType());
			decimal shown;
			if(code < TypeCode.SByte || code > TypeCode.Decimal || !decimal.TryParse(cell.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out shown)) return cell;
			try
			{
				if(shown == Convert.ToDecimal(a_Value, CultureInfo.InvariantCulture)) cell.Number = (double)shown;
			}
			catch(OverflowException)
			{
			}
			return cell;
		}

		public void ExportToHtml(string a_FileName)
		{
			int columns;
			StringBuilder html = new StringBuilder("<!DOCTYPE html>\n<html>\n<head><meta charset=\"utf-8\"><title>");
			html.Append(WebUtility.HtmlEncode(FindForm() == null ? "" : FindForm().Text)).Append("</title></head>\n<body>\n<table border=\"1\" cellspacing=\"0\" cellpadding=\"2\">\n");
			foreach(ExportRow row in ExportRows(out columns))
			{
				html.Append("<tr>");
				foreach(ExportCell cell in row)
				{
					string tag = row.IsHeader ? "th" : "td";
					html.Append('<').Append(tag);
					if(cell.Span > 1) html.Append(" colspan=\"").Append(cell.Span).Append('"');
					if(cell.Number != null) html.Append(" align=\"right\"");
					html.Append('>').Append(WebUtility.HtmlEncode(cell.Text)).Append("</").Append(tag).Append('>');
				}
				html.Append("</tr>\n");
			}
			html.Append("</table>\n</body>\n</html>\n");
			File.WriteAllText(a_FileName, html.ToString(), new UTF8Encoding(false));
		}

		public void ExportToXls(string a_FileName) { ExportToWorkbook(new NPOI.HSSF.UserModel.HSSFWorkbook(), a_FileName); }
		public void ExportToXlsx(string a_FileName) { ExportToWorkbook(new NPOI.XSSF.UserModel.XSSFWorkbook(), a_FileName); }

		// One sheet: a row per export row, spans merged, captions bold, plain numbers as numbers.
		void ExportToWorkbook(IWorkbook a_Book, string a_FileName)
		{
			int columns;
			ISheet sheet = a_Book.CreateSheet("Sheet1");
			ICellStyle bold = a_Book.CreateCellStyle();
			IFont font = a_Book.CreateFont();
			font.IsBold = true;
			bold.SetFont(font);
			List<ExportRow> rows = ExportRows(out columns);
			for(int r = 0; r < rows.Count; r++)
			{
				IRow line = sheet.CreateRow(r);
				int c = 0;
				foreach(ExportCell cell in rows[r])
				{
					NPOI.SS.UserModel.ICell target = line.CreateCell(c);
					if(cell.Number != null) target.SetCellValue(cell.Number.Value);
					else target.SetCellValue(cell.Text);
					if(rows[r].IsHeader) target.CellStyle = bold;
					if(cell.Span > 1) sheet.AddMergedRegion(new CellRangeAddress(r, r, c, c + cell.Span - 1));
					c += cell.Span;
				}
			}
			for(int c = 0; c < columns; c++) sheet.AutoSizeColumn(c);
			using(FileStream stream = new FileStream(a_FileName, FileMode.Create, FileAccess.Write)) a_Book.Write(stream);
			a_Book.Close();
		}

		// A line per row, the cells joined by the separator (a cell holding it, a quote or a line break
		// goes in quotes); a caption over several columns is followed by empty cells.
		public void ExportToText(string a_FileName, DevExpress.XtraPrinting.TextExportOptions a_Options)
		{
			int columns;
			string separator = a_Options == null || a_Options.Separator == null ? "\t" : a_Options.Separator;
			StringBuilder text = new StringBuilder();
			foreach(ExportRow row in ExportRows(out columns))
			{
				List<string> cells = new List<string>();
				foreach(ExportCell cell in row)
				{
					bool quote = separator.Length > 0 && cell.Text.Contains(separator) || cell.Text.IndexOfAny(new char[] { '"', '\r', '\n' }) >= 0;
					cells.Add(quote ? "\"" + cell.Text.Replace("\"", "\"\"") + "\"" : cell.Text);
					if(row.IsHeader) for(int i = 1; i < cell.Span; i++) cells.Add("");
				}
				text.Append(string.Join(separator, cells.ToArray())).Append("\r\n");
			}
			File.WriteAllText(a_FileName, text.ToString(), new UTF8Encoding(false));
		}

		// A Word table with a row per export row; spans merged across, captions bold.
		public void ExportToDocx(string a_FileName, DevExpress.XtraPrinting.DocxExportOptions a_Options)
		{
			int columns;
			List<ExportRow> rows = ExportRows(out columns);
			XWPFDocument doc = new XWPFDocument();
			if(rows.Count > 0 && columns > 0)
			{
				XWPFTable table = doc.CreateTable(rows.Count, columns);
				for(int r = 0; r < rows.Count; r++)
				{
					int c = 0;
					foreach(ExportCell cell in rows[r])
					{
						XWPFTableCell target = table.GetRow(r).GetCell(c);
						XWPFRun run = target.Paragraphs[0].CreateRun();
						run.SetText(cell.Text);
						run.IsBold = rows[r].IsHeader;
						if(cell.Number != null) target.Paragraphs[0].Alignment = ParagraphAlignment.RIGHT;
						for(int i = 0; cell.Span > 1 && i < cell.Span; i++)
							table.GetRow(r).GetCell(c + i).GetCTTc().AddNewTcPr().AddNewHMerge().val = i == 0 ? ST_Merge.restart : ST_Merge.@continue;
						c += cell.Span;
					}
				}
			}
			using(FileStream stream = new FileStream(a_FileName, FileMode.Create, FileAccess.Write)) doc.Write(stream);
		}

		// A ruled table of text on A4 pages (landscape when it is wide), the captions repeated on
		// each page; columns as wide as their text, shrunk to the page, text cut to its cell.
		public void ExportToPdf(string a_FileName)
		{
			int columns;
			List<ExportRow> rows = ExportRows(out columns);
			XFont font = new XFont("DejaVu Sans", 8), bold = new XFont("DejaVu Sans", 8, XFontStyle.Bold);
			const double margin = 36, pad = 3;
			double[] widths = new double[columns];
			XGraphics measure = XGraphics.CreateMeasureContext(new XSize(2000, 2000), XGraphicsUnit.Point, XPageDirection.Downwards);
			foreach(ExportRow row in rows)
				for(int i = 0, c = 0; i < row.Count; c += row[i].Span, i++)
					if(row[i].Span == 1) widths[c] = Math.Max(widths[c], Math.Min(200, measure.MeasureString(row[i].Text, row.IsHeader ? bold : font).Width + 2 * pad));
			// A caption or group row wider than its columns widens them evenly.
			foreach(ExportRow row in rows)
				for(int i = 0, c = 0; i < row.Count; c += row[i].Span, i++)
				{
					double need = Math.Min(400, measure.MeasureString(row[i].Text, row.IsHeader ? bold : font).Width + 2 * pad), have = 0;
					for(int k = c; k < c + row[i].Span && k < columns; k++) have += widths[k];
					if(need > have) for(int k = c; k < c + row[i].Span && k < columns; k++) widths[k] += (need - have) / row[i].Span;
				}
			double total = 0;
			foreach(double w in widths) total += w;
			PdfDocument doc = new PdfDocument();
			bool landscape = total > PdfSharpCore.PageSizeConverter.ToSize(PdfSharpCore.PageSize.A4).Width - 2 * margin;
			double height = font.GetHeight() + 2 * pad, y = 0, bottom = 0, scale = 1;
			XGraphics g = null;
			List<ExportRow> headers = rows.FindAll(r => r.IsHeader);
			for(int r = 0; r <= rows.Count; r++)
			{
				if(g == null || (r < rows.Count && y + height > bottom))
				{
					if(g != null) g.Dispose();
					PdfPage page = doc.AddPage();
					page.Size = PdfSharpCore.PageSize.A4;
					page.Orientation = landscape ? PdfSharpCore.PageOrientation.Landscape : PdfSharpCore.PageOrientation.Portrait;
					g = XGraphics.FromPdfPage(page);
					scale = total > page.Width - 2 * margin ? (page.Width - 2 * margin) / total : 1;
					bottom = page.Height - margin;
					y = margin;
					if(r > 0 && !rows[r].IsHeader) foreach(ExportRow header in headers) y = DrawPdfRow(g, header, widths, scale, margin, y, height, pad, bold);
				}
				if(r < rows.Count) y = DrawPdfRow(g, rows[r], widths, scale, margin, y, height, pad, rows[r].IsHeader ? bold : font);
			}
			g.Dispose();
			doc.Save(a_FileName);
		}

		static double DrawPdfRow(XGraphics a_Graphics, ExportRow a_Row, double[] a_Widths, double a_Scale, double a_Left, double a_Top, double a_Height, double a_Pad, XFont a_Font)
		{
			double x = a_Left;
			for(int i = 0, c = 0; i < a_Row.Count; c += a_Row[i].Span, i++)
			{
				double width = 0;
				for(int k = c; k < c + a_Row[i].Span && k < a_Widths.Length; k++) width += a_Widths[k] * a_Scale;
				XRect box = new XRect(x, a_Top, width, a_Height);
				if(a_Row.IsHeader) a_Graphics.DrawRectangle(XBrushes.Gainsboro, box);
				a_Graphics.DrawRectangle(XPens.Gray, box);
				string text = a_Row[i].Text;
				if(a_Graphics.MeasureString(text, a_Font).Width > width - 2 * a_Pad)
				{
					while(text.Length > 0 && a_Graphics.MeasureString(text + "…", a_Font).Width > width - 2 * a_Pad) text = text.Substring(0, text.Length - 1);
					text += "…";
				}
				XRect inner = new XRect(x + a_Pad, a_Top, Math.Max(0, width - 2 * a_Pad), a_Height);
				a_Graphics.DrawString(text, a_Font, XBrushes.Black, inner, a_Row[i].Number != null ? XStringFormats.CenterRight : XStringFormats.CenterLeft);
				x += width;
			}
			return a_Top + a_Height;
		}
	}
}
