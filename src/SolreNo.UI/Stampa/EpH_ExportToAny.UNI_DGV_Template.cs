/*
 * Builds an Excel workbook from a DataGridView and saves it as an .xlsx file, with event handlers
 * supplying the grid and its settings. Handlers of OnEpH_StartExport fill in an args object. The
 * rest of the method reads that object for the grid, the column list, the sheet and file names,
 * and the number of header rows. Data rows are written first, starting under the header block, and
 * group rows become merged caption rows. Handlers of OnEpH_InitExportTotal may then supply a
 * second grid whose first row becomes a totals line. Header cells are written last, then print
 * settings are applied and the book is saved, and OnEpH_StopExport is raised from finally on every
 * exit, including the early returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C1.C1Excel;
using System.Windows.Forms;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using BibliotekaKlasa;
using Europos.Excel;
using Europos.Windows.Controls.HubieDialogs;

namespace SolreNo.UI.Stampa
{
    /// <summary>
    /// EpControls !!!
    /// Internal Exports
    /// 03.04.2012
    /// </summary>
    public partial class EpH_ExportToAny
    {
        #region Options_For_Export_Class_Functions:EXCEL
        /// <summary>
        /// EpControls !!!
        /// Internal Exports - Excel
        /// 03.04.2012
        /// </summary>
        public partial class EpH_ExcelExports : BibliotekaKlasa.IEpH_ExportEventHelper
        {
            #region Export UNI DGV
            /// <summary>
            /// EpControls !!!
            /// Internal Exports - Excel - Export DGV
            /// 03.04.2012
            /// </summary>
            public bool EpH_ExportExcel_UNI_DGV_Template()
            {
                //DGROUP:INIT

                var RS = false;

                // Holds the comment text of the header cell being inspected while the column list
                // is built from the grid's visible columns.
                var CommentsText = "";
                // Stays empty unless a save succeeds. It is handed to OnEpH_StopExport in finally,
                // so handlers receive an empty name when the export fails or the user cancels the
                // save dialog.
                var RetFileName = "";
                C1.C1Excel.C1XLBook C1_WBookExport;

                // Chooses the header layout. True gives each column one header block merged over
                // all header rows. False lets columns with a COLLAPSE_FROM_TO_LIST draw a group
                // caption and column outlines. It defaults to true and may be replaced by the
                // first element of EpH_DODATNI_PODACI.
                var ReportType = true;

                // These defaults are passed into the start-export args, so handlers see them, and
                // both are read back from the args after the event. RowZaglavlja is the number of
                // header rows above the data. RowHeights is multiplied by 20 when the header rows
                // are sized.
                var RowZaglavlja = 1;
                var RowHeights = 23;
                try
                {
                    // The book is emptied of its default sheets, so the one sheet added below is
                    // Sheets[0]. The print settings at the end address that sheet by index.
                    C1_WBookExport = new C1.C1Excel.C1XLBook();
                    C1_WBookExport.CompatibilityMode = C1.C1Excel.CompatibilityMode.NoLimits;
                    C1_WBookExport.Sheets.Clear();

                    // The args start with the report title, empty column and file-name values,
                    // this.DGV and the default header values. Everything after the event reads
                    // grid, names, columns and flags from this object, so whatever a handler
                    // changes here is what gets exported.
                    BibliotekaKlasa.EpH_StartExportEventArgs EpH_StartExportEventArgs = new BibliotekaKlasa.EpH_StartExportEventArgs(
                     EXPORT_TYPE,
                     EpH_ExportMethodName,
                     false,
                     null,
                     null,
                     EpH_ExportToAny.NASLOV_IZVESTAJA,
                     "",
                     new List<string>(),
                     new List<BibliotekaKlasa.EpH_DGV_Columns_Data>(),
                     this.DGV,
                     null,
                     RowZaglavlja,
                     RowHeights,
                     new object[] { },
                     ",",
                     ",",
                     false,
                     true,
                     false,
                     false
                 )
                    ;
                    // Must be raised before any of the args' properties are read, since handlers
                    // supply the grid and settings through it.
                    OnEpH_StartExport(new System.Object(), EpH_StartExportEventArgs);


                    // Prepares the EpH_StylesUNI styles for this workbook before any cell is
                    // styled. Every style assigned below is either one of these styles or a clone
                    // of one.
                    EpH_C1_Helper.EpH_StylesUNI.GetStylesUNI(C1_WBookExport);

                    // Without a grid the whole body is skipped. Nothing is saved, RS stays false,
                    // and finally still raises OnEpH_StopExport.
                    if (EpH_StartExportEventArgs.EpH_DGV != null)
                    {

                        int columnIndex;
                        List<BibliotekaKlasa.EpH_DGV_Columns_Data> EpH_COLUMNS_DATA_LIST;
                        // The method works on the result of EpH_DeepClone, not on the list held by
                        // the args. Entries appended below and the header pass at the end both use
                        // this copy.
                        EpH_COLUMNS_DATA_LIST = BibliotekaKlasa.EpExtendedMethodes.EpH_DeepClone(EpH_StartExportEventArgs.EpH_COLUMNS_DATA);

                        // Read back after the handler, so a handler can change the header row
                        // count and height from their defaults.
                        RowZaglavlja = EpH_StartExportEventArgs.EpH_BrojRedovaZaglavlja;
                        RowHeights = EpH_StartExportEventArgs.EpH_RowZaglavljaHeight;

                        //DGROUP:CheckIfSheetNameisempty
                        int row = 0;
                        // Data starts directly under the header block. With row 0 and RowZaglavlja
                        // 1 the first data row is 1; with 3 header rows it is 3. currentRow1 is
                        // the one write cursor shared by group captions, data rows and the totals
                        // row.
                        int scvStartRow = row + RowZaglavlja;
                        columnIndex = 0;
                        int currentRow1 = scvStartRow;

                        // Sheet and file names are passed through
                        // EpH_RemoveInvalidFilePathCharacters with "_". Any exception from that
                        // helper is ignored and the names stay as they were.
                        try
                        {
                            EpH_StartExportEventArgs.EpH_SHEET_NAME = BibliotekaKlasa.EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(EpH_StartExportEventArgs.EpH_SHEET_NAME, "_");
                            EpH_StartExportEventArgs.EpH_FILE_NAME = BibliotekaKlasa.EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(EpH_StartExportEventArgs.EpH_FILE_NAME, "_");
                        }
                        catch
                        {
                        }
                        // A blank or whitespace sheet name falls back to "Izvestaj". A longer name
                        // is cut to its first 30 characters, keeping it within Excel's
                        // 31-character sheet-name limit; a 35-character name keeps characters 0 to
                        // 29.
                        var EpDGV_SheetNameAsText = BibliotekaKlasa.EpExtendedMethodes.EpH_IsNullOrWhiteSpace(EpH_StartExportEventArgs.EpH_SHEET_NAME) ? "Izvestaj" : EpH_StartExportEventArgs.EpH_SHEET_NAME;
                        if (EpDGV_SheetNameAsText.Length > 30)
                        {
                            EpDGV_SheetNameAsText = EpDGV_SheetNameAsText.Substring(0, 30);
                        }

                        XLSheet sheet = C1_WBookExport.Sheets.Add(EpDGV_SheetNameAsText);
                        // Applies to every column that does not get an explicit Width in the
                        // header pass at the end.
                        sheet.DefaultColumnWidth = 2000;

                        // Only the first element of EpH_DODATNI_PODACI is used, converted with
                        // AspToBoolean. A null array, an empty array or a failed conversion leaves
                        // ReportType at true.
                        if (EpH_StartExportEventArgs.EpH_DODATNI_PODACI != null)
                        {
                            try
                            {
                                if (EpH_StartExportEventArgs.EpH_DODATNI_PODACI.Count() > 0)
                                {
                                    ReportType = EpH_StartExportEventArgs.EpH_DODATNI_PODACI[0].AspToBoolean();
                                }
                            }
                            catch
                            {
                            }
                        }

                        //DGROUP:ProcessCollumn
                        if (EpH_COLUMNS_DATA_LIST.Count == 0)
                        {
                            if (EpH_StartExportEventArgs.EpH_DGV != null)
                            {
                                foreach (DataGridViewColumn DGV_RCol in EpH_StartExportEventArgs.EpH_DGV.Columns)
                                {
                                    if (!DGV_RCol.Visible)
                                    {
                                        continue;
                                    }
                                    EpH_COLUMNS_DATA_LIST.Add(new BibliotekaKlasa.EpH_DGV_Columns_Data(DGV_RCol));


                                    // Header cells implementing IEpDGV_ColumnHeaderCell can carry
                                    // EpKomentarKolone. When that text is not blank it becomes a
                                    // sheet comment at row 0, in the column's position among the
                                    // visible columns, with the header text as the third argument.
                                    if (DGV_RCol.HeaderCell is BibliotekaKlasa.IEpDGV_ColumnHeaderCell)
                                    {
                                        CommentsText = ((BibliotekaKlasa.IEpDGV_ColumnHeaderCell)DGV_RCol.HeaderCell).EpKomentarKolone;

                                        if (!BibliotekaKlasa.EpExtendedMethodes.EpH_IsNullOrWhiteSpace(CommentsText))
                                        {
                                            // The comment box height comes from the line count.
                                            // Split returns one entry per line, and one is added.
                                            // A two-line comment gives 2 + 1 = 3, so the height is
                                            // 3 * 220 + 320 = 980; a single line gives 760. The
                                            // width is fixed at 5000, and the box resized is the
                                            // last one in the collection, the comment just added.
                                            var splittedCommentText = CommentsText.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None).Count() + 1;
                                            sheet.Comments.Add(row, columnIndex, DGV_RCol.HeaderText, CommentsText, true);

                                            sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle = new Rectangle(sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle.X,
                                          sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle.Y, 5000,
                                          (splittedCommentText) * 220 + 320);
                                        }
                                    }

                                    // Counts visible columns only, matching the sheet column the
                                    // next visible column's comment lands in.
                                    columnIndex++;

                                }
                            }
                        }


                        //DGROUP:INITVARS

                        object cellValue = null;
                        bool jeBold = false;
                        int BROJ_GRUPE;
                        columnIndex = 0;
                        int nGrouping = 0;
                        bool ImaGroup = false;



                        // Places summary rows above their detail rows, so each group caption row
                        // sits above the rows it folds. Outline buttons for column groups go to
                        // the right.
                        sheet.OutlinesBelow = false;
                        sheet.OutlinesRight = true;
                        // Each grid row produces exactly one sheet row, either a group caption or
                        // a data row, and currentRow1 advances by one in both cases.
                        foreach (DataGridViewRow ob in EpH_StartExportEventArgs.EpH_DGV.Rows)
                        {
                            // Grouping applies only when the handler supplied group items and
                            // named a grouping column. That column's formatted value, converted to
                            // an integer, selects the group for the row.
                            if (EpH_StartExportEventArgs.EpH_GROUP_ROW_ITEM_LIST.Count > 0)
                            {
                                if (!BibliotekaKlasa.EpExtendedMethodes.EpH_IsNullOrWhiteSpace(EpH_StartExportEventArgs.EpH_GROUP_ROW_ITEM_LIST.GROUPING_COLUMN_NAME))
                                {

                                    nGrouping = ob.Cells[EpH_StartExportEventArgs.EpH_GROUP_ROW_ITEM_LIST.GROUPING_COLUMN_NAME].FormattedValue.AspToInt32();

                                    if (EpH_StartExportEventArgs.EpH_GROUP_ROW_ITEM_LIST != null)
                                    {
                                        if (EpH_StartExportEventArgs.EpH_GROUP_ROW_ITEM_LIST.Count > 0)
                                        {
                                            // Grouping values below 100 receive an outline level
                                            // from GetOutlineLevelByGroup. Values of 100 or more
                                            // get no level set and stay at the outline's top.
                                            if (nGrouping < 100)
                                            {
                                                sheet.Rows[currentRow1].OutlineLevel = EpH_StartExportEventArgs.EpH_GROUP_ROW_ITEM_LIST.GetOutlineLevelByGroup(nGrouping);
                                            }
                                        }
                                    }

                                    BROJ_GRUPE = 0;
                                    // Finds the group item whose GROUP_INDEX equals the row's
                                    // grouping value; a row matching no item gets the fallback
                                    // item. The row becomes a caption only when the found item's
                                    // GROUP_INDEX is nonzero, so an item with index 0 never turns
                                    // a row into a caption.
                                    var _E_R_GROUP_DGV = BibliotekaKlasa.EpExtendedMethodes.EpH_FirstOrDefault(EpH_StartExportEventArgs.EpH_GROUP_ROW_ITEM_LIST, p => p.GROUP_INDEX == nGrouping, new BibliotekaKlasa.EpH_DGV_GroupedRowItem());
                                    if (_E_R_GROUP_DGV.GROUP_INDEX != 0)
                                    {
                                        // The caption is HEADER_TEXT, then " : ", then the
                                        // formatted value of the GROUPED_COLUMN_NAME cell; "City"
                                        // and "Paris" give "City : Paris". It is written to column
                                        // 0, because BROJ_GRUPE was just reset to 0, and merged
                                        // across as many columns as the column list holds.
                                        sheet[currentRow1, BROJ_GRUPE].Value = "" + _E_R_GROUP_DGV.HEADER_TEXT + " : " + ob.Cells[_E_R_GROUP_DGV.GROUPED_COLUMN_NAME].FormattedValue.ToString();
                                        C1.C1Excel.XLCellRange CR6 = new XLCellRange(currentRow1, currentRow1, BROJ_GRUPE, EpH_COLUMNS_DATA_LIST.Count - 1);
                                        sheet.MergedCells.Add(CR6);
                                        for (int j = 0; j <= EpH_COLUMNS_DATA_LIST.Count - 1; j++)
                                        {
                                            // GROUP_INDEX 100 uses ST_TOP_GRP and any other
                                            // caption index uses ST_TOP1_GRP. Every cell of the
                                            // merged range receives the style, so fill and borders
                                            // cover the whole row.
                                            sheet[currentRow1, j].Style = _E_R_GROUP_DGV.GROUP_INDEX == 100 ? EpH_C1_Helper.EpH_StylesUNI.ST_TOP_GRP : EpH_C1_Helper.EpH_StylesUNI.ST_TOP1_GRP;
                                        }



                                        currentRow1 += 1;
                                        BROJ_GRUPE += 1;
                                        // Skips the data cells of a caption row. columnIndex needs
                                        // no reset because the cell loop did not run for this row.
                                        continue;
                                    }
                                }
                            }

                            // Hidden cells are skipped without advancing columnIndex, which keeps
                            // data cells aligned with the visible-column header positions.
                            foreach (DataGridViewCell c in ob.Cells)
                            {
                                try
                                {
                                    if (!c.Visible)
                                    {
                                        continue;
                                    }

                                    // The formatted text is the default value. The branches below
                                    // replace it with a typed value where the type is known. The
                                    // Image branch, unmatched ExportToAnyTagState values and the
                                    // plain-text fallback write this text.
                                    cellValue = ob.Cells[c.OwningColumn.Name].FormattedValue.ToString();
                                    // A non-null column Tag decides the conversion, and the cell's
                                    // ValueType decides only when the Tag is null. A Tag of any
                                    // type not tested below keeps the text value and sets no new
                                    // style.
                                    if (c.OwningColumn.DefaultCellStyle.Tag != null)
                                    {
                                        if (c.OwningColumn.DefaultCellStyle.Tag is BibliotekaKlasa.EpDataTypes)
                                        {
                                            switch ((BibliotekaKlasa.EpDataTypes)c.OwningColumn.DefaultCellStyle.Tag)
                                            {
                                                // dtString, dtDate and dtDateTime keep the grid's
                                                // formatted value object as it is and differ only in
                                                // the style chosen.
                                                case BibliotekaKlasa.EpDataTypes.dtString:
                                                    cellValue = ob.Cells[c.OwningColumn.Name].FormattedValue;
                                                    sheet[currentRow1, columnIndex].Style = !jeBold ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER;
                                                    break;

                                                case BibliotekaKlasa.EpDataTypes.dtDate:
                                                    cellValue = ob.Cells[c.OwningColumn.Name].FormattedValue;
                                                    sheet[currentRow1, columnIndex].Style = !jeBold ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATE : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATE;
                                                    break;

                                                case BibliotekaKlasa.EpDataTypes.dtDateTime:
                                                    cellValue = ob.Cells[c.OwningColumn.Name].FormattedValue;
                                                    sheet[currentRow1, columnIndex].Style = !jeBold ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATETIME : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATETIME;
                                                    break;

                                                // Right-aligns clones of the centred text styles, so
                                                // the shared EpH_StylesUNI styles themselves are not
                                                // changed.
                                                case BibliotekaKlasa.EpDataTypes.dtTime:
                                                    cellValue = ob.Cells[c.OwningColumn.Name].FormattedValue;
                                                    XLStyle xstyle1 = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER.Clone();
                                                    xstyle1.AlignHorz = XLAlignHorzEnum.Right;
                                                    XLStyle xstyle2 = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER.Clone();
                                                    xstyle2.AlignHorz = XLAlignHorzEnum.Right;
                                                    sheet[currentRow1, columnIndex].Style = !jeBold ? xstyle1 : xstyle2;
                                                    break;

                                                // Converted with AspToDecimal so the sheet stores a
                                                // number. The column's DefaultCellStyle.Format
                                                // string is copied as it stands onto a clone of the
                                                // decimal style.
                                                case BibliotekaKlasa.EpDataTypes.dtDecimal:
                                                    cellValue = ob.Cells[c.OwningColumn.Name].FormattedValue.AspToDecimal();
                                                    XLStyle xstyle3 = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DECIMAL.Clone();
                                                    xstyle3.Format = c.OwningColumn.DefaultCellStyle.Format;
                                                    XLStyle xstyle4 = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DECIMAL.Clone();
                                                    xstyle4.Format = c.OwningColumn.DefaultCellStyle.Format;
                                                    sheet[currentRow1, columnIndex].Style = !jeBold ? xstyle3 : xstyle4;
                                                    break;

                                            }
                                        }
                                        else if (c.OwningColumn.DefaultCellStyle.Tag is List<Color> && (c.ValueType == typeof(bool)))
                                        {
                                            bool bulletState = ob.Cells[c.OwningColumn.Name].FormattedValue.AspToBoolean();
                                            var colorList = c.OwningColumn.DefaultCellStyle.Tag as List<Color>;
                                            var itemColor = colorList[bulletState ? 1 : 0];
                                            cellValue = bulletState ? BULLET_MARK : "";
                                            sheet[currentRow1, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                            var xStyle = sheet[currentRow1, columnIndex].Style.Clone();
                                            xStyle.Font = new Font(xStyle.Font.FontFamily, xStyle.Font.Size + 1f, FontStyle.Bold);
                                            xStyle.ForeColor = itemColor;
                                            sheet[currentRow1, columnIndex].Style = xStyle;
                                        }
                                        else if (c.OwningColumn.DefaultCellStyle.Tag is List<Color>)
                                        {
                                            int bulletState = ob.Cells[c.OwningColumn.Name].FormattedValue.AspToInt32();
                                            var colorList = c.OwningColumn.DefaultCellStyle.Tag as List<Color>;
                                            var itemColor = colorList[bulletState];
                                            cellValue = (bulletState > 0) ? BULLET_MARK : "";
                                            sheet[currentRow1, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                            var xStyle = sheet[currentRow1, columnIndex].Style.Clone();
                                            xStyle.Font = new Font(xStyle.Font.FontFamily, xStyle.Font.Size + 1f, FontStyle.Bold);
                                            xStyle.ForeColor = itemColor;
                                            sheet[currentRow1, columnIndex].Style = xStyle;
                                        }
                                        else if (c.OwningColumn.DefaultCellStyle.Tag is BibliotekaKlasa.EpH_ColorItemList)
                                        {
                                            Int32 bulletState = ob.Cells[c.OwningColumn.Name].FormattedValue.AspToInt32();
                                            var colorList = c.OwningColumn.DefaultCellStyle.Tag as BibliotekaKlasa.EpH_ColorItemList;
                                            var colorStateInfo = colorList.EpH_GetItem(bulletState);
                                            var itemColor = colorStateInfo.ItemColor;
                                            cellValue = (bulletState > 0) ? BULLET_MARK : "";
                                            sheet[currentRow1, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                            var xStyle = sheet[currentRow1, columnIndex].Style.Clone();
                                            xStyle.Font = new Font(xStyle.Font.FontFamily, xStyle.Font.Size + 1f, FontStyle.Bold);
                                            xStyle.ForeColor = itemColor;
                                            sheet[currentRow1, columnIndex].Style = xStyle;

                                            // When the item has ItemColorTextAsToolTip set, its
                                            // ItemColorText becomes a comment on this data cell,
                                            // sized by the same (lines + 1) * 220 + 320 rule with
                                            // width 5000. EpAlternateHeaderText goes in the third
                                            // argument; it is empty when the header cell is not
                                            // IEpDGV_ColumnHeaderCell.
                                            if (colorStateInfo.ItemColorTextAsToolTip)
                                            {
                                                string columnPrefix = "";
                                                if (c.OwningColumn.HeaderCell is BibliotekaKlasa.IEpDGV_ColumnHeaderCell)
                                                {
                                                    columnPrefix = ((BibliotekaKlasa.IEpDGV_ColumnHeaderCell)c.OwningColumn.HeaderCell).EpAlternateHeaderText;
                                                }
                                                var columnComment = colorStateInfo.ItemColorText.ToString();
                                                if (!BibliotekaKlasa.EpExtendedMethodes.EpH_IsNullOrWhiteSpace(columnComment))
                                                {
                                                    var splittedCommentText = columnComment.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None).Count() + 1;
                                                    sheet.Comments.Add(currentRow1, columnIndex, columnPrefix, columnComment, true);

                                                    sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle = new Rectangle(sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle.X,
                                                  sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle.Y, 5000,
                                                  (splittedCommentText) * 220 + 320);
                                                }
                                            }

                                        }
                                        else if (c.OwningColumn.DefaultCellStyle.Tag is BibliotekaKlasa.EpH_ExportToAnyTagState)
                                        {
                                            // Each handled EpH_ExportToAnyTagState value converts
                                            // the cell and copies the column's Format onto a
                                            // cloned style. Other values reach default, keeping
                                            // the text value with no style.
                                            switch ((BibliotekaKlasa.EpH_ExportToAnyTagState)c.OwningColumn.DefaultCellStyle.Tag)
                                            {
                                                // The value is first converted with AspToDecimal.
                                                // When the cell's formatted type is string, a blank
                                                // value becomes "" so the sheet cell stays empty
                                                // rather than holding the conversion result, and a
                                                // non-blank value is converted again. Exceptions in
                                                // this step are ignored and the first conversion is
                                                // kept.
                                                case BibliotekaKlasa.EpH_ExportToAnyTagState.EpDataTypes_Decimal:
                                                    cellValue = ob.Cells[c.OwningColumn.Name].FormattedValue.AspToDecimal();

                                                    try
                                                    {
                                                        if (c.FormattedValueType == typeof(string))
                                                        {
                                                            if (BibliotekaKlasa.EpExtendedMethodes.EpH_IsNullOrWhiteSpace(ob.Cells[c.OwningColumn.Name].FormattedValue.ToString()))
                                                            {
                                                                cellValue = "";
                                                            }
                                                            else
                                                            {
                                                                cellValue = ob.Cells[c.OwningColumn.Name].FormattedValue.AspToDecimal();
                                                            }
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }

                                                    sheet[currentRow1, columnIndex].Style = !jeBold ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;

                                                    XLStyle xstyle5 = sheet[currentRow1, columnIndex].Style.Clone();
                                                    xstyle5.Format = c.OwningColumn.DefaultCellStyle.Format;
                                                    sheet[currentRow1, columnIndex].Style = xstyle5;
                                                    break;

                                                // Follows the same rule as the decimal case, using
                                                // AspToInt32: a blank string value gives an empty
                                                // cell, and anything else is stored as an integer.
                                                case BibliotekaKlasa.EpH_ExportToAnyTagState.EpDataTypes_Int32:
                                                    cellValue = ob.Cells[c.OwningColumn.Name].FormattedValue.AspToInt32();
                                                    try
                                                    {
                                                        if (c.FormattedValueType == typeof(string))
                                                        {
                                                            if (BibliotekaKlasa.EpExtendedMethodes.EpH_IsNullOrWhiteSpace(ob.Cells[c.OwningColumn.Name].FormattedValue.ToString()))
                                                            {
                                                                cellValue = "";
                                                            }
                                                            else
                                                            {
                                                                cellValue = ob.Cells[c.OwningColumn.Name].FormattedValue.AspToInt32();
                                                            }
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    sheet[currentRow1, columnIndex].Style = !jeBold ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;

                                                    XLStyle xstyle6 = sheet[currentRow1, columnIndex].Style.Clone();
                                                    xstyle6.Format = c.OwningColumn.DefaultCellStyle.Format;
                                                    sheet[currentRow1, columnIndex].Style = xstyle6;
                                                    break;

                                                // A blank value gives an empty cell. Integers 0 and
                                                // 1 are replaced with the captions bfMojCaption
                                                // returns for "350" and "139", and any other integer
                                                // stays a number. The centred text style carries the
                                                // column's Format.
                                                case BibliotekaKlasa.EpH_ExportToAnyTagState.EpDataTypes_Int32_DA_NE:
                                                    cellValue = ob.Cells[c.OwningColumn.Name].FormattedValue.AspToInt32();
                                                    try
                                                    {
                                                        if (c.FormattedValueType == typeof(string))
                                                        {
                                                            if (BibliotekaKlasa.EpExtendedMethodes.EpH_IsNullOrWhiteSpace(ob.Cells[c.OwningColumn.Name].FormattedValue.ToString()))
                                                            {
                                                                cellValue = "";
                                                            }
                                                            else
                                                            {
                                                                int bulletState = ob.Cells[c.OwningColumn.Name].FormattedValue.AspToInt32();
                                                                if (bulletState == 0)
                                                                {
                                                                    cellValue = BazneKlase.BazneFunkcije.bfMojCaption("350");
                                                                }
                                                                else if (bulletState == 1)
                                                                {
                                                                    cellValue = BazneKlase.BazneFunkcije.bfMojCaption("139");
                                                                }
                                                            }
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }
                                                    sheet[currentRow1, columnIndex].Style = !jeBold ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER;

                                                    XLStyle xstyle7 = sheet[currentRow1, columnIndex].Style.Clone();
                                                    xstyle7.Format = c.OwningColumn.DefaultCellStyle.Format;
                                                    sheet[currentRow1, columnIndex].Style = xstyle7;
                                                    break;

                                                default:
                                                    break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Without a Tag, the cell's ValueType chooses the
                                        // conversion. Int16, Int32 and Int64 use the matching Asp
                                        // conversion with the numeric style. Decimals use the
                                        // decimal style without the column's Format.
                                        if (c.ValueType == typeof(Int16))
                                        {
                                            cellValue = ob.Cells[c.OwningColumn.Name].FormattedValue.AspToInt16();
                                            sheet[currentRow1, columnIndex].Style = !jeBold ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                        }
                                        else if (c.ValueType == typeof(Int32))
                                        {
                                            cellValue = ob.Cells[c.OwningColumn.Name].FormattedValue.AspToInt32();
                                            sheet[currentRow1, columnIndex].Style = !jeBold ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                        }
                                        else if (c.ValueType == typeof(Int64))
                                        {
                                            cellValue = ob.Cells[c.OwningColumn.Name].FormattedValue.AspToInt64();
                                            sheet[currentRow1, columnIndex].Style = !jeBold ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                        }
                                        else if (c.ValueType == typeof(DateTime))
                                        {
                                            // Dates before year 1900 are written as an empty cell,
                                            // so DateTime.MinValue, in year 1, gives no value.
                                            // Later dates are written as a "dd.MM.yyyy" string,
                                            // not as a date value.
                                            var dtValue = ob.Cells[c.OwningColumn.Name].FormattedValue.AspToDateTime();
                                            cellValue = dtValue.Date.Year < 1900 ? "" : dtValue.Date.ToString("dd.MM.yyyy");
                                            sheet[currentRow1, columnIndex].Style = !jeBold ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATE : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATE;
                                        }
                                        else if (c.ValueType == typeof(Decimal))
                                        {
                                            cellValue = ob.Cells[c.OwningColumn.Name].FormattedValue.AspToDecimal();
                                            sheet[currentRow1, columnIndex].Style = !jeBold ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DECIMAL : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DECIMAL;
                                        }
                                        else if (c.ValueType == typeof(bool))
                                        {
                                            // Bool cells without a Tag become CHECK_MARK for true
                                            // and empty for false, in the check-mark style.
                                            bool tf = ob.Cells[c.OwningColumn.Name].FormattedValue.AspToBoolean();
                                            cellValue = tf.AspToBoolean() ? CHECK_MARK : "";
                                            sheet[currentRow1, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                        }
                                        else if (c.ValueType == typeof(Image))
                                        {
                                        }
                                        else
                                        {
                                            sheet[currentRow1, columnIndex].Style = !jeBold ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_T : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_T;
                                        }
                                    }

                                    if (ImaGroup)
                                    {
                                        XLStyle xstyle7 = sheet[currentRow1, columnIndex].Style.Clone();
                                        xstyle7.Font = new Font(xstyle7.Font.FontFamily, xstyle7.Font.Size, FontStyle.Bold);

                                        xstyle7.BackColor = (nGrouping == 100) ? EpH_C1_Helper.EpH_StylesUNI.ST_TOP_GRP.BackColor : EpH_C1_Helper.EpH_StylesUNI.ST_TOP1_GRP.BackColor;

                                        sheet[currentRow1, columnIndex].Style = xstyle7;
                                    }

                                    // After the value is written, the cell's style is cloned onto
                                    // the whole sheet column. Each column therefore ends with the
                                    // style of the last styled cell written in it, and cells with
                                    // no style, such as images, leave the column style alone.
                                    sheet[currentRow1, columnIndex].Value = cellValue;
                                    if (sheet[currentRow1, columnIndex].Style != null)
                                    {
                                        sheet.Columns[columnIndex].Style = sheet[currentRow1, columnIndex].Style.Clone();
                                    }
                                    columnIndex += 1;
                                }
                                catch (Exception ex)
                                {
                                    PorukaDlg.PrikaziGresku(ex.Message);
                                    return false;
                                }
                            }


                            currentRow1 += 1;
                            columnIndex = 0;
                        }
                        // The extra increment leaves one empty row between the last data row and
                        // the totals row.
                        currentRow1 += 1;
                        columnIndex = 0;


                        //DGROUP:SUMA_SEKCIJA_CD
                        var EpH_InitExportTotalEventArgs = new BibliotekaKlasa.EpH_InitExportTotalEventArgs(false, null, null, new List<BibliotekaKlasa.EpH_ExcelRange_Data>(), null, new object[] { });
                        OnEpH_InitExportTotal(new System.Object(), EpH_InitExportTotalEventArgs);

                        //DGROUP:CHECK_EpH_DGV2
                        if (EpH_InitExportTotalEventArgs.EpH_Cancel == false)
                        {
                            // Totals are written only when the grid has a DataSource and at least
                            // one row, and only Rows[0] is read. Any exception abandons the totals
                            // silently, and finally moves the cursor past the totals row either
                            // way.
                            if (EpH_InitExportTotalEventArgs.EpH_DGV != null)
                            {
                                try
                                {
                                    if (EpH_InitExportTotalEventArgs.EpH_DGV.DataSource != null)
                                    {
                                        if (EpH_InitExportTotalEventArgs.EpH_DGV.Rows.Count > 0)
                                        {
                                            sheet.Rows[currentRow1].Height = 440;

                                            object ValueTotal;

                                            // Columns are skipped when hidden or when their
                                            // DataPropertyName contains "grouping", "group",
                                            // "expand" or "visible", ignoring case, so a name such
                                            // as "IsVisible" is skipped too. Skipped columns do
                                            // not advance columnIndex. Totals line up with the
                                            // data columns only if both grids keep the same
                                            // visible columns in the same order.
                                            foreach (DataGridViewColumn col in EpH_InitExportTotalEventArgs.EpH_DGV.Columns)
                                            {
                                                if (!col.Visible)
                                                {
                                                    continue;
                                                }

                                                if (col.DataPropertyName.ToLower().Contains("grouping".ToLower()))
                                                {
                                                    continue;
                                                }
                                                if (col.DataPropertyName.ToLower().Contains("group".ToLower()))
                                                {
                                                    continue;
                                                }
                                                if (col.DataPropertyName.ToLower().Contains("expand".ToLower()))
                                                {
                                                    continue;
                                                }
                                                if (col.DataPropertyName.ToLower().Contains("Visible".ToLower()))
                                                {
                                                    continue;
                                                }

                                                // The default total is the formatted text of row 0.
                                                // Any EpH_ExportToAnyTagState Tag, whatever its
                                                // value, converts to decimal with ST_TOTAL_D. A
                                                // blank string becomes an empty cell, and the
                                                // column's Format is copied onto a clone.
                                                ValueTotal = EpH_InitExportTotalEventArgs.EpH_DGV[col.Index, 0].FormattedValue.ToString();
                                                if (col.DefaultCellStyle.Tag is BibliotekaKlasa.EpH_ExportToAnyTagState)
                                                {
                                                    ValueTotal = EpH_InitExportTotalEventArgs.EpH_DGV.Rows[0].Cells[col.Index].FormattedValue.AspToDecimal();

                                                    // LightYellow is set on ST_TOTAL_D's BackColor
                                                    // before that style is assigned, and the assignment
                                                    // is repeated after the conversion step.
                                                    EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D.BackColor = System.Drawing.Color.LightYellow;
                                                    sheet[currentRow1, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D;
                                                    ValueTotal = EpH_InitExportTotalEventArgs.EpH_DGV.Rows[0].Cells[col.Index].FormattedValue.AspToDecimal();
                                                    try
                                                    {
                                                        if (EpH_InitExportTotalEventArgs.EpH_DGV.Rows[0].Cells[col.Index].FormattedValueType == typeof(string))
                                                        {
                                                            if (BibliotekaKlasa.EpExtendedMethodes.EpH_IsNullOrWhiteSpace(EpH_InitExportTotalEventArgs.EpH_DGV.Rows[0].Cells[col.Index].FormattedValue.ToString()))
                                                            {
                                                                ValueTotal = "";
                                                            }
                                                            else
                                                            {
                                                                ValueTotal = EpH_InitExportTotalEventArgs.EpH_DGV.Rows[0].Cells[col.Index].FormattedValue.AspToDecimal();
                                                            }
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }

                                                    EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D.BackColor = System.Drawing.Color.LightYellow;
                                                    sheet[currentRow1, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D;

                                                    XLStyle xstyle7 = sheet[currentRow1, columnIndex].Style.Clone();
                                                    xstyle7.Format = col.DefaultCellStyle.Format;
                                                    sheet[currentRow1, columnIndex].Style = xstyle7;
                                                }
                                                else
                                                {
                                                    // Without that Tag the column's ValueType decides.
                                                    // Integers use ST_TOTAL_N and decimals ST_TOTAL_D.
                                                    // Bool, DateTime and TimeSpan totals are emptied,
                                                    // and other types keep the formatted text in
                                                    // ST_TOTAL.
                                                    if (col.ValueType == typeof(Int16))
                                                    {
                                                        ValueTotal = EpH_InitExportTotalEventArgs.EpH_DGV.Rows[0].Cells[col.Index].FormattedValue.AspToInt16();
                                                        sheet[currentRow1, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_N;
                                                    }
                                                    else if (col.ValueType == typeof(Int32))
                                                    {
                                                        ValueTotal = EpH_InitExportTotalEventArgs.EpH_DGV.Rows[0].Cells[col.Index].FormattedValue.AspToInt32();
                                                        sheet[currentRow1, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_N;

                                                    }
                                                    else if (col.ValueType == typeof(Int64))
                                                    {
                                                        ValueTotal = EpH_InitExportTotalEventArgs.EpH_DGV.Rows[0].Cells[col.Index].FormattedValue.AspToInt64();
                                                        sheet[currentRow1, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_N;

                                                    }
                                                    else if (col.ValueType == typeof(Decimal))
                                                    {
                                                        ValueTotal = EpH_InitExportTotalEventArgs.EpH_DGV.Rows[0].Cells[col.Index].FormattedValue.AspToDecimal();
                                                        sheet[currentRow1, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D;
                                                    }
                                                    else if (col.ValueType == typeof(bool))
                                                    {
                                                        ValueTotal = "";
                                                        sheet[currentRow1, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                    }
                                                    else if (col.ValueType == typeof(DateTime))
                                                    {
                                                        ValueTotal = "";
                                                        sheet[currentRow1, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                    }
                                                    else if (col.ValueType == typeof(TimeSpan))
                                                    {
                                                        ValueTotal = "";
                                                        sheet[currentRow1, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                    }
                                                    else
                                                    {
                                                        sheet[currentRow1, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                    }
                                                }
                                                sheet[currentRow1, columnIndex].Value = ValueTotal;
                                                columnIndex += 1;
                                            }

                                            // Each EpH_RANGE_DATA item merges the totals row from
                                            // column ROW_FROM through ROW_TO and writes RANGE_TEXT
                                            // at ROW_FROM, replacing any total already there.
                                            // ST_TOTAL has its format cleared and is left-aligned
                                            // before it becomes the merge style.
                                            XLCellRange mergedCells3 = null;
                                            if (EpH_InitExportTotalEventArgs.EpH_RANGE_DATA.Count > 0)
                                            {
                                                foreach (var r in EpH_InitExportTotalEventArgs.EpH_RANGE_DATA)
                                                {
                                                    mergedCells3 = new XLCellRange(currentRow1, currentRow1, r.ROW_FROM, r.ROW_TO);
                                                    EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.Format = "";
                                                    EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.AlignHorz = C1.C1Excel.XLAlignHorzEnum.Left;
                                                    mergedCells3.Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;

                                                    sheet.MergedCells.Add(mergedCells3);
                                                    sheet[currentRow1, r.ROW_FROM].Value = r.RANGE_TEXT;
                                                }
                                            }
                                            else
                                            {
                                                // With no ranges, column 0 gets "Total :", replacing
                                                // whatever total value the loop above wrote there.
                                                mergedCells3 = new XLCellRange(currentRow1, currentRow1, 0, 0);
                                                EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.Format = "";
                                                EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.AlignHorz = C1.C1Excel.XLAlignHorzEnum.Left;
                                                mergedCells3.Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;

                                                sheet.MergedCells.Add(mergedCells3);
                                                sheet[currentRow1, 0].Value = "Total :";
                                            }


                                        }
                                    }
                                }
                                catch
                                {
                                }
                                finally
                                {
                                    currentRow1 += 1;
                                    columnIndex = 0;
                                }
                            }
                        }


                        XLCellRange mergedCells1 = null;

                        columnIndex = 0;
                        // Header rows 0 through RowZaglavlja - 1 get a height of RowHeights * 20;
                        // the default 23 gives 460. The data and totals are already written, but
                        // they sit below these rows.
                        for (int j = row; j <= row + (RowZaglavlja - 1); j++)
                        {
                            sheet.Rows[j].Height = RowHeights * 20;
                        }
                        // Merging Cells

                        //DGROUP:ImportExcel_ISPIS_HEADER_ZAGLAVLJE_FINAL

                        XLCellRange mergedCells2 = null;
                        // Walks the column list in order. columnIndex is the sheet position, while
                        // d.COLUMN_INDEX is what GetHeaderStyle receives. A list supplied by the
                        // handler is used as it stands, including its length.
                        foreach (var d in EpH_COLUMNS_DATA_LIST)
                        {
                            // Each column's header text is merged vertically over all header rows;
                            // RowZaglavlja 3 merges rows 0 to 2. The column width comes from
                            // COLUMN_WIDTH.
                            if (ReportType)
                            {
                                int currentRow = row;
                                int currentHederzaglavljeRow = row + (RowZaglavlja - 1);

                                mergedCells2 = new XLCellRange(currentRow, currentHederzaglavljeRow, columnIndex, columnIndex);
                                XLStyle STT = GetHeaderStyle(d.COLUMN_INDEX, C1_WBookExport);

                                sheet.MergedCells.Add(mergedCells2);

                                for (int j = currentRow; j < currentHederzaglavljeRow + 1; j++)
                                {
                                    sheet[j, columnIndex].Style = STT;
                                    sheet[j, columnIndex].Value = d.COLUMN_HEADER_TEXT;
                                }
                                sheet.Columns[columnIndex].Width = d.COLUMN_WIDTH;
                            }
                            else
                            {
                                if (d.COLLAPSE_FROM_TO_LIST.Count > 0)
                                {
                                    XLStyle STT = GetHeaderStyle(d.COLUMN_INDEX, C1_WBookExport);

                                    int firstLine = 0;
                                    try
                                    {
                                        // firstLine is the index of the first non-empty entry in
                                        // HEADER_LINES, so {"", "Sales", ""} gives 1. When every
                                        // entry is empty, First throws and the catch leaves
                                        // firstLine at 0.
                                        var firstIndex = d.HEADER_LINES.Select((v, i) => new { Index = i, Value = v }).Where(p => p.Value != "").Select(p => p.Index);
                                        if (firstIndex != null)
                                        {
                                            firstLine = firstIndex.First();
                                        }
                                    }catch
                                    {
                                    }

                                    // The group caption occupies one row, row + firstLine, merged
                                    // from column Column_ID to the last column in
                                    // COLLAPSE_FROM_TO_LIST. Every cell in it receives the header
                                    // style and the text of that header line.
                                    mergedCells1 = new XLCellRange(row + firstLine, row + firstLine, d.Column_ID, d.COLLAPSE_FROM_TO_LIST[d.COLLAPSE_FROM_TO_LIST.Count - 1]);
                                    sheet.MergedCells.Add(mergedCells1);

                                    for (int j = mergedCells1.RowFrom; j <= mergedCells1.RowTo; j++)
                                    {
                                        for (int k = d.Column_ID; k <= d.COLLAPSE_FROM_TO_LIST[d.COLLAPSE_FROM_TO_LIST.Count - 1]; k++)
                                        {

                                            sheet[j, k].Style = STT;
                                            sheet[j, k].Value = d.HEADER_LINES.GetValue(firstLine);
                                        }
                                    }

                                    // The column's own header starts one row lower for each
                                    // earlier column (Column_ID < columnIndex) that has
                                    // CollapseExpandBox set. With two such columns and
                                    // RowZaglavlja 3, the header is merged over row 2 only. A
                                    // failed count leaves the shift at 0.
                                    int coungHideColse = 0;
                                    try
                                    {
                                        coungHideColse = EpH_COLUMNS_DATA_LIST.OfType<BibliotekaKlasa.EpH_DGV_Columns_Data>().Where(p => p.Column_ID < columnIndex && p.CollapseExpandBox).ToList().Count();
                                    }
                                    catch
                                    {
                                    }
                                    int currentRow = row + coungHideColse;
                                    int currentHederzaglavljeRow = row + (RowZaglavlja - 1);

                                    mergedCells1 = new XLCellRange(currentRow, currentHederzaglavljeRow, columnIndex, columnIndex);
                                    STT = GetHeaderStyle(d.COLUMN_INDEX, C1_WBookExport);

                                    sheet.MergedCells.Add(mergedCells1);

                                    for (int j = currentRow; j < currentHederzaglavljeRow + 1; j++)
                                    {
                                        sheet[j, columnIndex].Style = STT;
                                        sheet[j, columnIndex].Value = d.COLUMN_HEADER_TEXT;
                                    }
                                    sheet.Columns[columnIndex].Width = d.COLUMN_WIDTH;


                                    // Each column listed in COLLAPSE_FROM_TO_LIST gets
                                    // OutlineLevel 1, so Excel can fold them under one outline
                                    // button, placed to the right because OutlinesRight is true.
                                    if (d.CollapseExpandBox == true)
                                    {
                                        if (d.COLLAPSE_FROM_TO_LIST.Count > 0)
                                        {
                                            for (int j = 0; j < d.COLLAPSE_FROM_TO_LIST.Count; j++)
                                            {
                                                sheet.Columns[d.COLLAPSE_FROM_TO_LIST[j]].OutlineLevel = 1;
                                            }
                                        }

                                    }
                                }
                                else
                                {
                                    // Columns without a collapse list get the same downward shift,
                                    // so their headers line up with those of collapse-group
                                    // columns in the same layout.
                                    int coungHideColse = 0;
                                    try
                                    {
                                        coungHideColse = EpH_COLUMNS_DATA_LIST.OfType<BibliotekaKlasa.EpH_DGV_Columns_Data>().Where(p => p.Column_ID < columnIndex && p.CollapseExpandBox).ToList().Count();
                                    }
                                    catch
                                    {
                                    }
                                    int currentRow = row + coungHideColse;
                                    int currentHederzaglavljeRow = row + (RowZaglavlja - 1);

                                    mergedCells2 = new XLCellRange(currentRow, currentHederzaglavljeRow, columnIndex, columnIndex);
                                    XLStyle STT = GetHeaderStyle(d.COLUMN_INDEX, C1_WBookExport);

                                    sheet.MergedCells.Add(mergedCells2);

                                    for (int j = currentRow; j < currentHederzaglavljeRow + 1; j++)
                                    {
                                        sheet[j, columnIndex].Style = STT;
                                        sheet[j, columnIndex].Value = d.COLUMN_HEADER_TEXT;
                                    }
                                    sheet.Columns[columnIndex].Width = d.COLUMN_WIDTH;
                                }
                            }
                            columnIndex += 1;
                        }


                        // Sheets[0] is the only sheet, added above. The settings are monochrome, 2
                        // copies, top and bottom margins 1.0, left and right 0, portrait, and
                        // centred horizontally.
                        C1.C1Excel.XLPrintSettings SS = C1_WBookExport.Sheets[0].PrintSettings;
                        SS.BlackAndWhite = true;
                        SS.Copies = 2;
                        SS.MarginTop = 1.0;
                        SS.MarginBottom = 1.0;
                        SS.MarginLeft = 0.0;
                        SS.MarginRight = 0.0;
                        SS.Landscape = false;
                        SS.CenterHorizontal = true;

                        //DGROUP:ExportToExcel
                        var excelFormat = true;
                        string StrFileName;
                        using (SaveFileDialog sfd = new SaveFileDialog())
                        {
                            sfd.InitialDirectory = EpH_ExportToAny.PUTANJA_ZA_EXPORT;
                            // The suggested name is the cleaned file name, " - ", and a timestamp
                            // passed through the same character cleaner, since ':' is not allowed
                            // in Windows file names.
                            sfd.FileName = EpH_StartExportEventArgs.EpH_FILE_NAME + " - " + BibliotekaKlasa.EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), "_");
                            var defaultExt = ".xlsx";
                            if (!excelFormat)
                            {
                                sfd.Filter = string.Format("{0}|*.xls|{1}|*.xlsx", "Excel", "Excel 2010");
                                defaultExt = ".xls";
                            }
                            else
                            {
                                sfd.Filter = string.Format("{0}|*.xlsx", "Excel 2010");
                            }

                            sfd.FilterIndex = 1;
                            // When EpH_BezOtvaranjaExportovanogDokumenta is true, the user picks a
                            // path and the file is saved without being opened. Cancelling saves
                            // nothing, RS still becomes true, and RetFileName stays empty.
                            if (EpH_StartExportEventArgs.EpH_BezOtvaranjaExportovanogDokumenta == true)
                            {
                                if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                {

                                    try
                                    {
                                        C1_WBookExport.Save(sfd.FileName);
                                        RetFileName = sfd.FileName;
                                    }
                                    catch (Exception ex)
                                    {
                                        // A save failure with exactly this message shows the info
                                        // text from dajTextPoruke("6829"). Any other failure shows
                                        // the raw message. Both return false, and finally reports
                                        // the failure.
                                        if (ex.Message == "Failed to create storage file.")
                                        {
                                            PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("6829"));
                                            return false;
                                        }
                                        else
                                        {
                                            PorukaDlg.PrikaziGresku(ex.Message);
                                            return false;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Automatic opening skips the dialog. The path is
                                // PUTANJA_ZA_EXPORT, a backslash, the suggested name and ".xlsx";
                                // the file is saved there and then opened with EpH_OtvoriDokument.
                                if (EpH_StartExportEventArgs.EpH_OpenExcelAutomatically)
                                {
                                    try
                                    {
                                        StrFileName = EpH_ExportToAny.PUTANJA_ZA_EXPORT + "\\" + sfd.FileName + defaultExt;

                                        C1_WBookExport.Save(StrFileName);
                                        RetFileName = StrFileName;
                                        BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(StrFileName);
                                    }
                                    catch (Exception ex)
                                    {
                                        if (ex.Message == "Failed to create storage file.")
                                        {
                                            PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("6829"));
                                            return false;
                                        }
                                        else
                                        {
                                            PorukaDlg.PrikaziGresku(ex.Message);
                                            return false;
                                        }
                                    }
                                }
                                else
                                {
                                    // Otherwise the user picks a path, and after saving a yes/no
                                    // question decides whether the file is opened. Answering no
                                    // shows an information box instead.
                                    if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                    {
                                        try
                                        {
                                            C1_WBookExport.Save(sfd.FileName);
                                            RetFileName = sfd.FileName;
                                        }
                                        catch (Exception ex)
                                        {
                                            if (ex.Message == "Failed to create storage file.")
                                            {
                                                PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("6829"));
                                                return false;
                                            }
                                            else
                                            {
                                                PorukaDlg.PrikaziGresku(ex.Message);
                                                return false;
                                            }
                                        }

                                        if (PorukaDlg.PrikaziDialogPitanjeDaNe(BazneKlase.BazneFunkcije.dajTextPoruke("6915")) == System.Windows.Forms.DialogResult.Yes)
                                        {
                                            BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(sfd.FileName);
                                        }
                                        else
                                        {
                                            BazneKlase.EpUtil.EpMessageBox.Show(BazneKlase.BazneFunkcije.dajTextPoruke("4"), BazneKlase.BazneFunkcije.dajTextPoruke("4389"), true, BazneKlase.EpUtil.EpMessageBoxType.OK, BazneKlase.EpUtil.EpMessageBoxIcon.Information);
                                        }
                                    }
                                }
                            }
                        }

                        // RS becomes true once the grid path reaches this point, including when
                        // the user cancelled the save dialog. RetFileName shows whether a file was
                        // actually written.
                        RS = true;
                    }

                }
                catch (Exception ex)
                {
                    // Any exception not caught deeper lands here. Its message is shown and RS
                    // stays false.
                    PorukaDlg.PrikaziGresku(ex.Message);
                }
                finally
                {
                    // Raised on every exit, including the returns inside the body. The first
                    // argument is true whenever RS is false, and RetFileName is passed along
                    // whether or not it was set.
                    OnEpH_StopExport(new System.Object(), new BibliotekaKlasa.EpH_StopExportEventArgs(!RS, RetFileName));
                }

                // Returns true only when the grid path ran to its end; every early return has
                // already given false.
                return RS;

            }

            #endregion



        }
        #endregion

    }
}
