// Stand-in for the DevExpress charting control, drawing through ZedGraph: the chart control keeps
// its series, draws them from its DataSource and saves/loads them as XML.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using ZedGraph;

namespace DevExpress.XtraCharts;

/// <summary>
/// A chart of the series bound to a DataTable: each series takes its argument column as the text
/// labels on X and sums its value column per argument on Y, or, when the first series is a Pie,
/// the chart is that series' pie.
/// </summary>
public class ChartControl : Control
{
    private const string RootElement = "Chart";
    private const string SeriesElement = "Series";

    private static readonly Color[] Palette =
    {
        Color.SteelBlue, Color.IndianRed, Color.SeaGreen, Color.DarkOrange,
        Color.MediumPurple, Color.Goldenrod, Color.Teal, Color.SlateGray
    };

    private DataTable dataSource;

    public ChartControl()
    {
        SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
            ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        BackColor = Color.White;
        Series = new SeriesCollection(this);
    }

    public SeriesCollection Series { get; }

    /// <summary>The DataTable the series read.</summary>
    public object DataSource
    {
        get { return dataSource; }
        set
        {
            dataSource = value as DataTable;
            Invalidate();
        }
    }

    /// <summary>Reads the data source again and repaints.</summary>
    public void RefreshData()
    {
        Invalidate();
    }

    /// <summary>
    /// Writes the series as UTF-8 XML without byte-order mark or declaration:
    /// &lt;Chart Version="1"&gt;&lt;Series Name=".." View="Bar" ArgumentDataMember=".." ValueDataMember=".." /&gt;...&lt;/Chart&gt;.
    /// </summary>
    public void SaveToStream(Stream stream)
    {
        XmlWriterSettings settings = new XmlWriterSettings
        {
            Encoding = new UTF8Encoding(false),
            OmitXmlDeclaration = true,
            Indent = true,
            CloseOutput = false
        };
        using (XmlWriter writer = XmlWriter.Create(stream, settings))
        {
            writer.WriteStartElement(RootElement);
            writer.WriteAttributeString("Version", "1");
            foreach (Series series in Series)
            {
                writer.WriteStartElement(SeriesElement);
                writer.WriteAttributeString("Name", series.Name ?? "");
                writer.WriteAttributeString("View", series.ViewType.ToString());
                writer.WriteAttributeString("ArgumentDataMember", series.ArgumentDataMember ?? "");
                writer.WriteAttributeString("ValueDataMember", series.ValueDataMember ?? "");
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }

    /// <summary>
    /// Replaces the series with those written by SaveToStream. Reading stops at the end of the root
    /// element, so whatever follows it (such as zero padding) is not read.
    /// </summary>
    public void LoadFromStream(Stream stream)
    {
        XElement root;
        using (XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings { CloseInput = false }))
        {
            reader.MoveToContent();
            root = XElement.Load(reader.ReadSubtree());
        }
        if (root.Name != RootElement)
        {
            throw new XmlException("The stream does not hold a chart: root element <" + RootElement + "> expected.");
        }

        Series.Clear();
        foreach (XElement element in root.Elements(SeriesElement))
        {
            Series.Add(ReadSeries(element));
        }
    }

    /// <summary>
    /// Shows the chart on a landscape page in a print preview dialog. With no printer installed
    /// (where the WinForms preview only reports an error), the same page is shown as an image.
    /// </summary>
    public void ShowRibbonPrintPreview()
    {
        if (PrinterSettings.InstalledPrinters.Count == 0)
        {
            ShowPageImage();
            return;
        }

        using (PrintDocument document = new PrintDocument())
        using (PrintPreviewDialog dialog = new PrintPreviewDialog())
        {
            document.DocumentName = "Chart";
            document.DefaultPageSettings.Landscape = true;
            document.PrintPage += (sender, e) =>
            {
                DrawChart(e.Graphics, e.MarginBounds);
                e.HasMorePages = false;
            };
            dialog.Document = document;
            dialog.Width = 900;
            dialog.Height = 700;
            dialog.ShowDialog(FindForm());
        }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        if (ClientSize.Width > 1 && ClientSize.Height > 1)
        {
            DrawChart(e.Graphics, ClientRectangle);
        }
    }

    /// <summary>An A4 landscape page at 100 dpi with one-inch margins, shown in a modal window.</summary>
    private void ShowPageImage()
    {
        using (Bitmap page = new Bitmap(1169, 827))
        using (Form form = new Form())
        {
            using (Graphics graphics = Graphics.FromImage(page))
            {
                graphics.Clear(Color.White);
                DrawChart(graphics, new Rectangle(100, 100, page.Width - 200, page.Height - 200));
            }
            form.Text = "Print preview (no printer installed)";
            form.StartPosition = FormStartPosition.CenterParent;
            form.ShowInTaskbar = false;
            form.Size = new Size(900, 700);
            form.BackColor = Color.Gray;
            form.Padding = new Padding(12);
            form.Controls.Add(new PictureBox
            {
                Dock = DockStyle.Fill,
                BackColor = Color.Gray,
                SizeMode = PictureBoxSizeMode.Zoom,
                Image = page
            });
            form.ShowDialog(FindForm());
        }
    }

    private static Series ReadSeries(XElement element)
    {
        // An unknown view name (for example from a newer writer) falls back to Bar so the chart
        // still loads.
        ViewType viewType;
        if (!Enum.TryParse((string)element.Attribute("View") ?? "", true, out viewType))
        {
            viewType = ViewType.Bar;
        }
        return new Series((string)element.Attribute("Name") ?? "", viewType)
        {
            ArgumentDataMember = (string)element.Attribute("ArgumentDataMember") ?? "",
            ValueDataMember = (string)element.Attribute("ValueDataMember") ?? ""
        };
    }

    private void DrawChart(Graphics graphics, Rectangle bounds)
    {
        GraphPane pane = new GraphPane(bounds, "", "", "");
        pane.IsFontsScaled = false;
        pane.Border.IsVisible = false;
        pane.Fill = new Fill(Color.White);
        pane.Title.IsVisible = false;

        if (Series.Count > 0 && Series[0].ViewType == ViewType.Pie)
        {
            AddPie(pane, Series[0]);
        }
        else
        {
            AddXYSeries(pane);
        }

        pane.AxisChange(graphics);
        pane.Draw(graphics);
    }

    private void AddPie(GraphPane pane, Series series)
    {
        pane.Title.Text = series.Name;
        pane.Title.IsVisible = series.Name.Length > 0;
        pane.XAxis.IsVisible = false;
        pane.YAxis.IsVisible = false;
        pane.Chart.Border.IsVisible = false;
        pane.Legend.Position = LegendPos.Right;

        List<string> labels = new List<string>();
        Dictionary<string, double> sums = SumByArgument(series, labels, new HashSet<string>());
        int colour = 0;
        foreach (string label in labels)
        {
            // A pie has no place for negative or zero slices.
            if (sums[label] > 0)
            {
                pane.AddPieSlice(sums[label], Palette[colour % Palette.Length], 0, label);
                colour++;
            }
        }
    }

    private void AddXYSeries(GraphPane pane)
    {
        List<Series> drawn = Series.Where(s => s.ViewType != ViewType.Pie).ToList();
        List<string> labels = new List<string>();
        HashSet<string> known = new HashSet<string>();
        List<Dictionary<string, double>> sums = drawn.Select(s => SumByArgument(s, labels, known)).ToList();

        double[] x = Enumerable.Range(1, labels.Count).Select(i => (double)i).ToArray();
        for (int i = 0; i < drawn.Count; i++)
        {
            Series series = drawn[i];
            Color color = Palette[i % Palette.Length];
            double[] y = labels.Select(l => sums[i].TryGetValue(l, out double v) ? v : PointPairBase.Missing).ToArray();
            switch (series.ViewType)
            {
                case ViewType.Line:
                    pane.AddCurve(series.Name, x, y, color, SymbolType.Circle).Symbol.Fill = new Fill(color);
                    break;
                case ViewType.Point:
                    LineItem points = pane.AddCurve(series.Name, x, y, color, SymbolType.Circle);
                    points.Line.IsVisible = false;
                    points.Symbol.Fill = new Fill(color);
                    points.Symbol.Size = 9;
                    break;
                default:
                    pane.AddBar(series.Name, x, y, color).Bar.Fill = new Fill(color);
                    break;
            }
        }

        // ZedGraph draws the first curve of its list on top: lines and points go before the bars
        // so the bars do not hide them.
        List<CurveItem> bars = pane.CurveList.Where(c => c is BarItem).ToList();
        pane.CurveList.RemoveAll(c => c is BarItem);
        pane.CurveList.AddRange(bars);

        pane.XAxis.Type = AxisType.Text;
        pane.XAxis.Scale.TextLabels = labels.ToArray();
        pane.XAxis.Scale.FontSpec.Angle = labels.Count > 12 ? 90 : 0;
        pane.XAxis.MajorTic.IsBetweenLabels = true;
        pane.XAxis.Title.Text = string.Join(", ", drawn.Select(s => s.ArgumentDataMember).Distinct());
        pane.YAxis.Title.Text = string.Join(", ", drawn.Select(s => s.ValueDataMember).Distinct());
        pane.YAxis.MajorGrid.IsVisible = true;
        pane.Legend.IsVisible = drawn.Count > 0;
    }

    /// <summary>
    /// The sum of the series' value column per argument text, over the rows of the data source;
    /// arguments not yet in <paramref name="known"/> are appended to <paramref name="labels"/> in row
    /// order. Rows with a null argument or a value that is not a number are left out.
    /// </summary>
    private Dictionary<string, double> SumByArgument(Series series, List<string> labels, HashSet<string> known)
    {
        Dictionary<string, double> sums = new Dictionary<string, double>();
        DataTable table = dataSource;
        if (table == null
            || !table.Columns.Contains(series.ArgumentDataMember)
            || !table.Columns.Contains(series.ValueDataMember))
        {
            return sums;
        }

        DataColumn argumentColumn = table.Columns[series.ArgumentDataMember];
        DataColumn valueColumn = table.Columns[series.ValueDataMember];
        foreach (DataRow row in table.Rows)
        {
            if (row.RowState == DataRowState.Deleted || row.IsNull(argumentColumn) || row.IsNull(valueColumn))
            {
                continue;
            }
            double value;
            try
            {
                value = Convert.ToDouble(row[valueColumn], CultureInfo.CurrentCulture);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                continue;
            }

            string label = ArgumentText(row[argumentColumn]);
            if (sums.ContainsKey(label))
            {
                sums[label] += value;
            }
            else
            {
                sums[label] = value;
                if (known.Add(label))
                {
                    labels.Add(label);
                }
            }
        }
        return sums;
    }

    private static string ArgumentText(object argument)
    {
        if (argument is DateTime date && date.TimeOfDay == TimeSpan.Zero)
        {
            return date.ToString("d", CultureInfo.CurrentCulture);
        }
        return Convert.ToString(argument, CultureInfo.CurrentCulture);
    }
}
