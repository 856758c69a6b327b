// Stand-in for the DevExpress charting control, drawing through ZedGraph: a chart series and the
// chart's series collection.
using System;
using System.Collections.ObjectModel;

namespace DevExpress.XtraCharts;

/// <summary>How a series is drawn.</summary>
public enum ViewType
{
    Bar,
    Line,
    Pie,
    Point
}

/// <summary>
/// One series of a chart: its name, how it is drawn and the two columns of the chart's data
/// source it reads (argument on X, value on Y).
/// </summary>
public class Series
{
    public Series()
        : this("", ViewType.Bar)
    {
    }

    public Series(string name, ViewType viewType)
    {
        Name = name;
        ViewType = viewType;
        ArgumentDataMember = "";
        ValueDataMember = "";
    }

    public string Name { get; set; }

    public ViewType ViewType { get; set; }

    public string ArgumentDataMember { get; set; }

    public string ValueDataMember { get; set; }

    public override string ToString()
    {
        return Name;
    }
}

/// <summary>The series of a chart; adding or clearing repaints the chart that owns it.</summary>
public class SeriesCollection : Collection<Series>
{
    private readonly ChartControl owner;

    internal SeriesCollection(ChartControl owner)
    {
        this.owner = owner;
    }

    protected override void InsertItem(int index, Series item)
    {
        if (item == null)
        {
            throw new ArgumentNullException(nameof(item));
        }
        base.InsertItem(index, item);
        owner.Invalidate();
    }

    protected override void ClearItems()
    {
        base.ClearItems();
        owner.Invalidate();
    }
}
