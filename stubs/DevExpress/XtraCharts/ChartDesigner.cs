// Stand-in for the DevExpress charting control, drawing through ZedGraph: the chart designer, which
// adds a series to a chart or edits one of its series.
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraCharts.Wizard;

namespace DevExpress.XtraCharts.Designer;

/// <summary>
/// Opens a modal dialog over a chart; OK adds the series described there, or updates the series
/// picked for editing, and refreshes the chart; Cancel leaves the chart as it was.
/// </summary>
public class ChartDesigner
{
    /// <summary>Row count above which the dialog warns that drawing may be slow.</summary>
    private const int LargeDataSetRows = 10000;

    private readonly ChartControl chart;

    public ChartDesigner(ChartControl chart)
    {
        this.chart = chart;
        Caption = "Chart Designer";
    }

    public string Caption { get; set; }

    /// <summary>When true, the dialog warns if the data source holds more than 10000 rows.</summary>
    public bool EnableLargeDataSetWarning { get; set; }

    public DialogResult ShowDialog()
    {
        DataTable table = chart.DataSource as DataTable;
        string warning = "";
        if (EnableLargeDataSetWarning && table != null && table.Rows.Count > LargeDataSetRows)
        {
            warning = "The data source holds " + table.Rows.Count + " rows; drawing the chart may be slow.";
        }

        using (ChartDesignerForm form = new ChartDesignerForm(chart, table, warning))
        {
            form.Text = Caption;
            DialogResult result = form.ShowDialog(chart.FindForm());
            if (result == DialogResult.OK)
            {
                Series series = form.EditedSeries ?? new Series();
                series.Name = form.SeriesName;
                series.ViewType = form.SeriesViewType;
                series.ArgumentDataMember = form.ArgumentDataMember;
                series.ValueDataMember = form.ValueDataMember;
                if (form.EditedSeries == null)
                {
                    chart.Series.Add(series);
                }
                chart.RefreshData();
            }
            return result;
        }
    }
}
