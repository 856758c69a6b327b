/*
 * Finds a column in a grid view by field name, or a band in a banded grid view by caption. Each
 * lookup scans in order and returns the first entry for which Utils.CompareNoCase returns 0, or
 * null if none does.
 */
using System.Runtime.InteropServices;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.BandedGrid;

namespace ZenneVan;

/// <summary>
/// Hidden from COM clients.
/// </summary>
[ComVisible(false)]
public class GridHelper
{
    public static GridColumn GetGridColumnByFieldName(ColumnView view, string fieldName)
    {
        for (int i = 0; i < view.Columns.Count; i++)
        {
            GridColumn column = view.Columns[i];
            if (Utils.CompareNoCase(fieldName, column.FieldName) == 0)
            {
                return column;
            }
        }

        return null;
    }

    public static GridBand GetGridBandsByCaption(BandedGridView view, string caption)
    {
        for (int i = 0; i < view.Bands.Count; i++)
        {
            GridBand band = view.Bands[i];
            if (Utils.CompareNoCase(caption, band.Caption) == 0)
            {
                return band;
            }
        }

        return null;
    }
}
