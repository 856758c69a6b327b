/*
 * Exports a banded grid view through an export provider. The exportHeader flag turns off header
 * content, band captions, footers, group footers and group rows all at once, so that only data
 * rows remain. Row cells are written by LoadRowData, which sends each cell either as display text
 * or as its raw value. Both public flags are read during export, so they must be set before the
 * export runs.
 */
using DevExpress.XtraGrid.Export;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.Utils;
using DevExpress.XtraPrinting;
using DevExpress.Utils.Drawing;
using DevExpress.XtraExport;
using System.Runtime.InteropServices;

namespace ZenneVan
{
    [ComVisible(false)]
    public class CustomBandedViewExportLink: BandedViewExportLink {

        /// <summary>
        /// Starts true in the constructor; when false, every header, band, footer and group-row
        /// loader below does nothing.
        /// </summary>
        public bool exportHeader;
        /// <summary>
        /// Defaults to false; when true, cells exported as text get wrapped in double quotes,
        /// except those whose display text is "NULL".
        /// </summary>
        public bool quoteString;

        public CustomBandedViewExportLink(BaseView view, IExportProvider provider)
            : base(view, provider){

            exportHeader = true;
        }

        protected override void LoadHeaderContent(BandExportInfo info, int startRow) {

            if (exportHeader) {
                base.LoadHeaderContent(info, startRow);
            }

            return;

        }

        protected override void LoadBands(ref int row)
        {

            if (exportHeader) {
                base.LoadBands(ref row);
            }

            return;

        }

        protected override void LoadBand(BandExportInfo info, int startRow)
        {
            if (exportHeader)
            {
                base.LoadBand(info, startRow);
            }

            return;

        }

        protected override void LoadFooterContent(BandExportInfo info, int startRow) {

            if (exportHeader) {
                base.LoadFooterContent(info, startRow);
            }

            return;

        }

        /// <summary>
        /// Group footers count as header content here, so turning off exportHeader also drops group
        /// summaries.
        /// </summary>
        protected override void LoadGroupFooterContent(ref int row, int handle)
        {

            if (exportHeader)
            {
                base.LoadGroupFooterContent(ref row, handle);
            }

            return;


        }

        /// <summary>
        /// Group rows are suppressed by the same flag, so a grouped view exports only its data rows
        /// when headers are off.
        /// </summary>
        protected override void LoadGroupRowContent(ref int row, int handle)
        {

            if (exportHeader)
            {
                base.LoadGroupRowContent(ref row, handle);
            }

            return;


        }


        /// <summary>
        /// Runs the base layout first and then calls CorrectHeight(1) on each band info when
        /// headers are off.
        /// </summary>
        protected override void CalcBandInfos()
        {

            base.CalcBandInfos();

            if (!exportHeader) {

                for (int i = 0; i < bandInfos.Count; i++) {

                    bandInfos[i].CorrectHeight(1);

                }

            }

            return;

        }


        /// <summary>
        /// Bands that have children recurse with the same row and handle, so only leaf bands write
        /// cells.
        /// </summary>
        protected override void LoadRowData(BandExportInfo info, int level, int row, int handle) {                       

            if (!info.HasChildren) {

                int col = info.Col;
                int width = info.Width;

                // The leftmost band is shifted right past its first column's offset. If it has no
                // visible columns, it is shifted by the number of grouped columns instead; for
                // example, with two group levels, col grows by 2 and width shrinks by 2.
                if (IsMostLeftBand(info)){
                    if (info.Band.Columns.VisibleColumnCount > 0)
                    {
                        col += info.ColumnInfos[0][0].Col;
                        width -= info.ColumnInfos[0][0].Col;
                    }
                    else {
                        col += ((ColumnView)this.View).SortInfo.GroupCount;
                        width -= ((ColumnView)this.View).SortInfo.GroupCount;
                    }

                }

                if (info.ColumnInfos.Count > 0)
                {
                    SetBorders(col, row, width, this.GetRowHeight(handle), fProvider.RegisterStyle(this.GetDataRowStyle(handle)));
                    int newRow = row;
                    // Each ColumnInfos entry is one line of stacked columns inside the band. After
                    // a line is written, newRow moves down by that line's MaxRowCount, so the next
                    // line starts below it.
                    for (int i = 0; i < info.ColumnInfos.Count; i++)
                    {
                        for (int j = 0; j < info.ColumnInfos[i].Count; j++)
                        {
                            fProvider.SetCellStyleAndUnion(info.Col + info.ColumnInfos[i][j].Col, newRow, info.ColumnInfos[i][j].UnionWidth, info.ColumnInfos[i][j].Column.RowCount, this.GetDataRowCellStyle(handle, info.ColumnInfos[i][j].Column));
                            if (ExportCellsAsDisplayText)
                            {
                                fProvider.SetCellString(info.Col + info.ColumnInfos[i][j].Col, newRow, ((ColumnView)this.View).GetRowCellDisplayText(handle, info.ColumnInfos[i][j].Column));
                            }
                            else
                            {

                                string displayText = ((ColumnView)this.View).GetRowCellDisplayText(handle, info.ColumnInfos[i][j].Column);
                                object cellValue = ((ColumnView)this.View).GetRowCellValue(handle, info.ColumnInfos[i][j].Column);
     
                                string cellValueString = (cellValue != null) ? cellValue.ToString() : string.Empty;
                                if (cellValueString == null) {
                                    cellValueString = string.Empty;
                                }
                                // A value counts as text if it is a string, or if its display text
                                // differs from ToString() and it is not a double. For example, the
                                // int 5 shown as "5" is written raw, and the double 3.5 shown as
                                // "3.50" is also written raw.
                                bool isString = (cellValue is string || (displayText != cellValueString && !(cellValue is double)));

                                if (isString)
                                {

                                    // The display text "NULL" becomes an empty cell and is never
                                    // quoted.
                                    if (displayText == "NULL") {
                                        displayText = "";
                                    } else if (this.quoteString) {
                                        displayText = "\"" + displayText + "\"";
                                    }
                                    
                                    fProvider.SetCellData(info.Col + info.ColumnInfos[i][j].Col, newRow, displayText);
                                 
                                }
                                else {

                                    fProvider.SetCellData(info.Col + info.ColumnInfos[i][j].Col, newRow, cellValue);
                                }
                               
                            }
                        }
                        newRow += info.ColumnInfos[i].MaxRowCount;
                    }
                }
                else
                {
                    // A leaf band with no column infos only gets a styled, merged area over its
                    // span, with no cell data.
                    fProvider.SetCellStyleAndUnion(col, row, width, this.GetRowHeight(handle), this.GetDataRowStyle(handle));
                }
            }
            else {
                for (int i = 0; i < info.Children.Length; i++)
                {
                    LoadRowData(info.Children[i],level, row, handle);                        
                }
            }

        }

    }
}
