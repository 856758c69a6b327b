// Stand-in for the DevExpress charting control, drawing through ZedGraph: the dialog that the chart
// designer shows.
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraCharts.Wizard;

/// <summary>
/// The designer's dialog: picks a series to edit (or a new one), its name, its kind and its
/// argument and value columns from the data source. It only reads the chart; the designer applies
/// the choices after OK.
/// </summary>
public class ChartDesignerForm : Form
{
    private const string NewSeriesItem = "(new series)";

    private readonly ChartControl chart;
    private readonly DataTable table;
    private readonly ComboBox seriesCombo = NewCombo();
    private readonly TextBox nameText = new TextBox();
    private readonly ComboBox viewCombo = NewCombo();
    private readonly ComboBox argumentCombo = NewCombo();
    private readonly ComboBox valueCombo = NewCombo();
    private readonly Button okButton = new Button();

    /// <summary>
    /// In this stub the dialog asks only for one series' name, kind and two columns, whereas the
    /// DevExpress chart designer edits the whole chart and its elements.
    /// </summary>
    public ChartDesignerForm(ChartControl chart, DataTable table, string warning)
    {
        this.chart = chart;
        this.table = table;

        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        ClientSize = new Size(380, 250);

        AddRow(0, "Series", seriesCombo);
        AddRow(1, "Name", nameText);
        AddRow(2, "Kind", viewCombo);
        AddRow(3, "Argument (X)", argumentCombo);
        AddRow(4, "Value (Y)", valueCombo);

        Label warningLabel = new Label
        {
            Text = table == null || table.Columns.Count == 0 ? "The chart has no data source columns." : warning,
            ForeColor = Color.DarkRed,
            Location = new Point(12, 168),
            Size = new Size(356, 34)
        };
        Controls.Add(warningLabel);

        okButton.Text = "OK";
        okButton.DialogResult = DialogResult.OK;
        okButton.SetBounds(212, 212, 75, 26);
        Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
        cancelButton.SetBounds(293, 212, 75, 26);
        Controls.Add(okButton);
        Controls.Add(cancelButton);
        AcceptButton = okButton;
        CancelButton = cancelButton;

        seriesCombo.Items.Add(NewSeriesItem);
        foreach (Series series in chart.Series)
        {
            seriesCombo.Items.Add(series);
        }
        // The list offers only the four kinds of this stub's ViewType, whereas DevExpress's
        // ViewType has many more, such as area, spline and stacked views.
        viewCombo.Items.AddRange(Enum.GetValues(typeof(ViewType)).Cast<object>().ToArray());
        if (table != null)
        {
            foreach (DataColumn column in table.Columns)
            {
                argumentCombo.Items.Add(column.ColumnName);
                valueCombo.Items.Add(column.ColumnName);
            }
        }

        seriesCombo.SelectedIndexChanged += (sender, e) => ShowSeries();
        nameText.TextChanged += (sender, e) => UpdateOk();
        argumentCombo.SelectedIndexChanged += (sender, e) => UpdateOk();
        valueCombo.SelectedIndexChanged += (sender, e) => UpdateOk();

        // An existing series is offered for editing first; with none, the dialog starts on a new one.
        seriesCombo.SelectedIndex = chart.Series.Count > 0 ? 1 : 0;
    }

    /// <summary>The series picked for editing, or null for a new series.</summary>
    public Series EditedSeries => seriesCombo.SelectedItem as Series;

    public string SeriesName => nameText.Text.Trim();

    public ViewType SeriesViewType => (ViewType)viewCombo.SelectedItem;

    public string ArgumentDataMember => argumentCombo.SelectedItem as string ?? "";

    public string ValueDataMember => valueCombo.SelectedItem as string ?? "";

    private static ComboBox NewCombo()
    {
        return new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
    }

    private void AddRow(int row, string caption, Control editor)
    {
        int top = 12 + row * 31;
        Controls.Add(new Label { Text = caption, Location = new Point(12, top + 3), Size = new Size(100, 20) });
        editor.Location = new Point(118, top);
        editor.Width = 250;
        Controls.Add(editor);
    }

    private void ShowSeries()
    {
        Series series = EditedSeries;
        if (series != null)
        {
            nameText.Text = series.Name;
            viewCombo.SelectedItem = series.ViewType;
            argumentCombo.SelectedItem = argumentCombo.Items.Contains(series.ArgumentDataMember) ? series.ArgumentDataMember : null;
            valueCombo.SelectedItem = valueCombo.Items.Contains(series.ValueDataMember) ? series.ValueDataMember : null;
        }
        else
        {
            // A new series starts on the first column as argument and the first other numeric
            // column as value.
            nameText.Text = "Series " + (chart.Series.Count + 1);
            viewCombo.SelectedItem = ViewType.Bar;
            argumentCombo.SelectedIndex = argumentCombo.Items.Count > 0 ? 0 : -1;
            DataColumn value = table?.Columns.Cast<DataColumn>()
                .FirstOrDefault(c => c.Ordinal > 0 && IsNumeric(c.DataType));
            valueCombo.SelectedItem = value?.ColumnName;
        }
        UpdateOk();
    }

    private void UpdateOk()
    {
        okButton.Enabled = SeriesName.Length > 0 && argumentCombo.SelectedIndex >= 0 && valueCombo.SelectedIndex >= 0;
    }

    private static bool IsNumeric(Type type)
    {
        switch (Type.GetTypeCode(type))
        {
            case TypeCode.Byte:
            case TypeCode.SByte:
            case TypeCode.Int16:
            case TypeCode.UInt16:
            case TypeCode.Int32:
            case TypeCode.UInt32:
            case TypeCode.Int64:
            case TypeCode.UInt64:
            case TypeCode.Single:
            case TypeCode.Double:
            case TypeCode.Decimal:
                return true;
            default:
                return false;
        }
    }
}
