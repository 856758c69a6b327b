/*
 * Tests Manager.ExportTo on the ORDERS grid for each ExportType by reading the written file back
 * as text. The checks cover the bands, captions and rows, plus the options: a column list, only
 * the current row, no header, raw numbers and the separator. They also check that the view is
 * unchanged after an export, including a card view, grouping with summaries, and failures. Export
 * writes to a temporary file, asserts success, and hands the file to ReadBack. ReadBack uses NPOI
 * for Excel and Docx, XDocument for Xml and the pdftotext program for Pdf, and returns text or
 * html as written.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using DevExpress.XtraGrid.Views.Grid;
using NPOI.SS.UserModel;
using NPOI.XWPF.UserModel;
using Xunit;

namespace ZenneVan.Tests
{
	public class ExportTests
	{
		/// <summary>
		/// An empty a_Columns exports every column, and a_All false exports only the row set by
		/// LocateRow. With a_Wvp false an amount comes out raw (480); with true it comes out
		/// formatted (480.00). The file is deleted in finally even when reading it back throws.
		/// </summary>
		static string Export(TestDatabase a_Db, ExportType a_Type, string a_Columns = "", bool a_All = true, bool a_Header = true, bool a_Wvp = true, string a_Separator = null)
		{
			string file = Path.Combine(Path.GetTempPath(), "zennevan-export-" + Guid.NewGuid().ToString("N"));
			string error;
			Assert.True(a_Db.Manager.ExportTo(a_Db.Form, a_Type, a_Columns, file, a_Separator, a_All, a_Header, a_Wvp, out error));
			Assert.Equal("", error);
			try { return ReadBack(a_Type, file); }
			finally { File.Delete(file); }
		}

		// The file's cells as text: a line per row, the cells joined by "|" (text and html as written).
		static string ReadBack(ExportType a_Type, string a_File)
		{
			if(a_Type == ExportType.Pdf)
			{
				// Needs pdftotext on the PATH; "-" sends the extracted text to standard output.
				ProcessStartInfo info = new ProcessStartInfo("pdftotext", "-layout \"" + a_File + "\" -") { UseShellExecute = false, RedirectStandardOutput = true };
				using(Process p = Process.Start(info)) { string text = p.StandardOutput.ReadToEnd(); p.WaitForExit(); return text; }
			}
			using(FileStream stream = File.OpenRead(a_File))
			{
				if(a_Type == ExportType.Excel || a_Type == ExportType.Excelx)
				{
					ISheet sheet = WorkbookFactory.Create(stream).GetSheetAt(0);
					// Reads rows 0 to LastRowNum of the first sheet.
					return string.Join("\n", Enumerable.Range(0, sheet.LastRowNum + 1).Select(r => string.Join("|", sheet.GetRow(r).Cells.Select(c => c.ToString()))));
				}
				if(a_Type == ExportType.Docx)
					return string.Join("\n", new XWPFDocument(stream).Tables[0].Rows.Select(r => string.Join("|", r.GetTableCells().Select(c => c.GetText()))));
			}
			if(a_Type == ExportType.Xml)
				return string.Join("\n", XDocument.Load(a_File).Root.Elements("Row").Select(r => string.Join("|", r.Elements("Cell").Select(c => c.Attribute("Index").Value + ":" + c.Attribute("Type").Value + ":" + c.Value))));
			return File.ReadAllText(a_File);
		}

		[Theory]
		[InlineData(ExportType.Xml, "0:Number:3|1:String:Server setup|2:String:Rossi SpA|3:String:02/20/2024|4:Number:3200.75")]
		[InlineData(ExportType.Html, "<tr><td align=\"right\">3</td><td>Server setup</td><td>Rossi SpA</td><td>02/20/2024</td><td align=\"right\">3200.75</td>")]
		[InlineData(ExportType.Excel, "3|Server setup|Rossi SpA|02/20/2024|3200.75|Services")]
		[InlineData(ExportType.Excelx, "3|Server setup|Rossi SpA|02/20/2024|3200.75|Services")]
		[InlineData(ExportType.Text, "3;Server setup;Rossi SpA;02/20/2024;3200.75;Services;Export;")]
		[InlineData(ExportType.Docx, "3|Server setup|Rossi SpA|02/20/2024|3200.75|Services")]
		[InlineData(ExportType.Pdf, "Server setup")]
		public void EachFormat_WritesBandsCaptionsAndRows(ExportType a_Type, string a_Row)
		{
			using(TestDatabase db = new TestDatabase())
			{
				db.Load("ORDERS");
				string text = Export(db, a_Type);
				Assert.Contains(a_Row, text);
				// Band captions, column captions and values of other rows must appear in every
				// format.
				foreach(string s in new[] { "Order", "Details", "Order no.", "Amount", "Laptops", "Keyboards", "89.9" }) Assert.Contains(s, text);
			}
		}

		[Fact]
		public void Options_ColumnsSelectedRowsNoHeaderRawNumbers_ViewRestored()
		{
			using(TestDatabase db = new TestDatabase())
			{
				Manager m = db.Load("ORDERS");
				GridView view = (GridView)m.GetFormByHandle(db.Form).Grid.MainView;
				string banded = Export(db, ExportType.Text);
				// The key is passed as a long, matching SQLite integers.
				m.LocateRow(db.Form, new object[] { 2L });
				// No header and raw numbers: one line with the separator only between cells,
				// ending in "\r\n".
				Assert.Equal("2;Office licences;480\r\n", Export(db, ExportType.Text, "ID,NAME,AMOUNT", false, false, false));
				Assert.Equal("Office licences|480.00\r\n", Export(db, ExportType.Text, "NAME,AMOUNT", false, false, true, "|"));
				Assert.Equal("0:Number:2|1:String:Office licences|2:Number:480", Export(db, ExportType.Xml, "ID,NAME,AMOUNT", false, false, false));
				// After exports with options, no column is hidden, AMOUNT keeps format F2, every
				// band is visible, and a full export matches the first one.
				Assert.Equal("", m.GetHideColumns(db.Form));
				Assert.Equal("F2", view.Columns["AMOUNT"].DisplayFormat.FormatString);
				Assert.True(((DevExpress.XtraGrid.Views.BandedGrid.BandedGridView)view).Bands.Cast<DevExpress.XtraGrid.Views.BandedGrid.GridBand>().All(b => b.Visible));
				Assert.Equal(banded, Export(db, ExportType.Text));

				m.SetMainView(db.Form, GridType.Card);
				string all = Export(db, ExportType.Text);
				string card = Export(db, ExportType.Text, "NAME,AMOUNT");
				Assert.StartsWith("Name;Amount\r\nLaptops;1250.50\r\n", card);
				// Seven lines: the caption line "Name;Amount" and six rows.
				Assert.Equal(7, card.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).Length);
				Assert.Equal("0:String:Office licences", Export(db, ExportType.Xml, "NAME", false).Split('\n')[1]);
				Assert.Equal(all, Export(db, ExportType.Text));
				string error;
				// An ExportType value with no format makes ExportTo return false.
				Assert.False(m.ExportTo(db.Form, (ExportType)99, "", Path.GetTempFileName(), null, true, true, true, out error));
				// A file that cannot be written: the export fails, with its message, the view put back.
				TestDatabase.AnswerYes(() => Assert.False(m.ExportTo(db.Form, ExportType.Text, "NAME", "/nonexistent/orders.txt", null, true, true, true, out error)));
				// The error message names the file.
				Assert.Contains("orders.txt", error);
				Assert.Equal(all, Export(db, ExportType.Text));
			}
		}

		[Fact]
		public void Xml_Grouped_HeaderOffDropsBandsCaptionsGroupRowsAndFooters()
		{
			using(TestDatabase db = new TestDatabase())
			{
				Manager m = db.Load("ORDERS");
				m.SetGroupData(db.Form, "CUSTOMER");
				m.SetTotalSummaryData(db.Form, "AMOUNT,Sum");
				m.SetGroupSummaryData(db.Form, "AMOUNT,Sum");
				((GridView)m.GetFormByHandle(db.Form).Grid.MainView).ExpandAllGroups();
				string all = Export(db, ExportType.Xml);
				// With grouping, index 0 holds the group row's text, and the band, caption and
				// data cells start at index 1.
				Assert.Contains("0:String:Customer: Rossi SpA", all);
				Assert.Contains("4:String:SUM=6631.34", all);
				Assert.StartsWith("1:String:Order|4:String:Details\n1:String:Order no.|", all);

				string bare = Export(db, ExportType.Xml, "", true, false);
				string[] rows = bare.Split('\n');
				Assert.Equal(6, rows.Length);
				// With the header off, only the six data rows remain, each starting at index 1.
				Assert.All(rows, r => Assert.StartsWith("1:Number:", r));
				Assert.DoesNotContain("Customer", bare);
				Assert.DoesNotContain("SUM", bare);
				m.LocateRow(db.Form, new object[] { 5L });
				Assert.StartsWith("1:Number:5|2:String:Support contract|", Export(db, ExportType.Xml, "", false, false));
			}
		}
	}
}
