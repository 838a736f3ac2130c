/*
 * Exports the rows of a DataGridView into a new single-sheet Excel 2007 workbook through C1Excel,
 * then saves it, opens it, or both. The method raises the start-export event first and reads the
 * grid, column list, names, grouping list and print format back from the event arguments, so
 * handlers can change them before any cell is written. Visible cells are written row by row from
 * sheet row 1. Each cell is converted and styled by its column's DefaultCellStyle.Tag, or by the
 * cell's ValueType when there is no Tag. Header row 0 is filled afterwards from the column list.
 * The stop-export event is raised in finally on every exit path and carries the failure flag and
 * the saved path.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using BibliotekaKlasa;
using BazneKlase;
using Europos.Windows.Controls.HubieDialogs;

using C1.C1Excel;

namespace SolreNo.UI.Stampa
{
    #region helper

    public partial class EpH_ExportToAny
    {
        #region export to excel

        public partial class EpH_ExcelExports : IEpH_ExportEventHelper
        {
            #region methode
                
            /// <summary>
            /// Returns true once the workbook has been built and the save step has finished.
            /// Returns false when a cell conversion, a save, or anything else throws. A cancelled
            /// save dialog still ends with true and an empty document path.
            /// </summary>
            public bool EpH_ExportExcel_Specifikacija_US()
            {
                #region init ydin

                // Starts false and is set true only at the very end, so the finally block reports
                // failure for every early return and every exception.
                bool exportExcelStatus = false;
                // Path of the written file. It stays empty unless a Save call succeeds, and it is
                // handed to the stop-export event in finally.
                string exportExcelDoc = "";
                // Holds the comment text of the most recently read column header. It is
                // overwritten through the assignment inside the if condition of the column loop.
                string exportCommentColumnText = "";

                try
                {

                    #region init local variables

                    C1XLBook book;
                    // Number of header rows above the data. With the zero offsets below, the
                    // header takes row 0 and data starts at row 1.
                    int rowIndexHeader = 1;
                    // Header height in points. It is multiplied by 20 later because C1Excel row
                    // heights are in twips, so 23 becomes 460.
                    int headerRowHeight = 23;
                    #endregion

                    #region create new workboock
                    book = new C1XLBook();
                    // Excel2007 mode gives the .xlsx format, which matches the only filter the
                    // save dialog offers below.
                    book.CompatibilityMode = CompatibilityMode.Excel2007;
                    // Clearing leaves the book empty, so the sheet added below becomes Sheets[0],
                    // the sheet whose print settings are set later.
                    book.Sheets.Clear();

                    #endregion

                    #region start export 1

                    // fireded on beginning of the export (start, initialisation) 
                    EpH_StartExportEventArgs startExportArgs = new EpH_StartExportEventArgs(EXPORT_TYPE, EpH_ExportMethodName, false, null, null, EpH_ExportToAny.NASLOV_IZVESTAJA, "", new List<string>(), new List<EpH_DGV_Columns_Data>(), DGV, null, rowIndexHeader, headerRowHeight, new object[] { }, ",", ",", false, true, false, false, new EpH_CustomFormatExcelDocument());
                    // Handlers receive startExportArgs and may replace its grid, column list,
                    // names, group list or custom format. Everything below reads those members
                    // back from the arguments rather than from the values passed to the
                    // constructor here.
                    this.OnEpH_StartExport(new object(), startExportArgs);

                    #endregion

                    #region re-init bosses

                    // Called with the new book before any cell takes one of the EpH_StylesUNI
                    // styles used in the loops below.
                    EpH_C1_Helper.EpH_StylesUNI.GetStylesUNI(book);

                    #endregion

                    #region DataTable Export

                    #region DataGridView Export

                    // Without a grid nothing is built and no file is saved, but exportExcelStatus
                    // stays false, so the stop event reports failure.
                    if (startExportArgs.EpH_DGV != null)
                    {
                        #region init local helpers

                        // kopira listu replciraju citavu listu
                        List<EpH_DGV_Columns_Data> columnsDataList = startExportArgs.EpH_COLUMNS_DATA.EpH_DeepClone<List<EpH_DGV_Columns_Data>>();

                        #endregion

                        #region init variables

                        // dokument koji se exportuje
                        string exportDoc = "";

                        // indeksi
                        int rowIndexComment = 0;
                        int rowIndexTitle = 0;
                        // With both offsets at zero the data block begins at row 0, where the
                        // column headers are written. rowIndexColumns is then 0 + 1 = 1, the first
                        // row that receives grid data.
                        int rowIndexBeginData = rowIndexTitle + rowIndexComment;
                        int rowIndexHeaderBegin = rowIndexBeginData + rowIndexHeader;
                        int rowIndexColumns = rowIndexBeginData + rowIndexHeader;
                        // Counts visible columns while they are collected, giving the sheet column
                        // each header comment is attached to. It is reset to 0 before the row
                        // loop.
                        int uiDataGridViewRow = 0;
                        int rowIndexExport = rowIndexColumns;

                        // pokusaj da konri izvestaj u excel property
                        try
                        {
                            // Any exception while cleaning the names is swallowed, and the export
                            // continues with the names as they were. The blank check below then
                            // supplies the default sheet name when needed.
                            startExportArgs.EpH_SHEET_NAME = startExportArgs.EpH_SHEET_NAME.EpH_RemoveInvalidFilePathCharacters("_");
                            startExportArgs.EpH_FILE_NAME = startExportArgs.EpH_FILE_NAME.EpH_RemoveInvalidFilePathCharacters("_");
                        }
                        catch { }


                        // setting sheet name and adding sheet
                        string sheetName = (startExportArgs.EpH_SHEET_NAME.EpH_IsNullOrWhiteSpace()) ? "Izvestaj" : startExportArgs.EpH_SHEET_NAME;
                        exportDoc = startExportArgs.EpH_FILE_NAME;
                        // Excel limits sheet names to 31 characters. Cutting at 30 keeps, for
                        // example, only the first 30 characters of a 45-character name.
                        if (sheetName.Length > 30) sheetName = sheetName.Substring(0, 30);

                        XLSheet sheet = book.Sheets.Add(sheetName);

                        // sheet seeting
                        sheet.DefaultColumnWidth = 2000;
                        sheet.Scale = 100;

                        #endregion


                        // , load columns from dataGridView collumns property
                        if (columnsDataList.Count == 0 && startExportArgs.EpH_DGV != null)
                            foreach (DataGridViewColumn dataGridViewColumn in startExportArgs.EpH_DGV.Columns)
                            {
                                // This loop runs only when handlers left the column list empty.
                                // Hidden columns are skipped here just as the row loop skips
                                // hidden cells, so list position k matches sheet column k.
                                if (!dataGridViewColumn.Visible) continue;

                                // The entry built from the grid column is later read for the
                                // header text, the width and the index used for the header style.
                                columnsDataList.Add(new EpH_DGV_Columns_Data(dataGridViewColumn));

                                // The assignment inside the condition stores the header cell's
                                // comment text. A column gets a sheet comment only when its header
                                // cell implements IEpDGV_ColumnHeaderCell and that text is not
                                // blank.
                                if (dataGridViewColumn.HeaderCell is IEpDGV_ColumnHeaderCell &&
                                    !(exportCommentColumnText = ((IEpDGV_ColumnHeaderCell)dataGridViewColumn.HeaderCell).EpKomentarKolone) .EpH_IsNullOrWhiteSpace())
                                {
                                    // One more than the number of text lines, counting \r\n, \r
                                    // and \n as breaks. Two lines give 3, so the box height below
                                    // becomes 3 * 220 + 320 = 980.
                                    int CommentHeight = exportCommentColumnText.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None).Count() + 1;

                                    // Attaches the comment to the header row cell of the current
                                    // visible column, passing the header text along with the
                                    // comment text.
                                    sheet.Comments.Add(rowIndexBeginData, uiDataGridViewRow, dataGridViewColumn.HeaderText, exportCommentColumnText, true);
                                    // The comment just added is the last one in the collection.
                                    // Its box keeps the position chosen by Add, is widened to
                                    // 5000, and gets a height that grows by 220 per line.
                                    sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle = new System.Drawing.Rectangle(sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle.X,
                                                                                                                                sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle.Y,
                                                                                                                                5000,
                                                                                                                                (CommentHeight * 220 + 320));
                                }


                                // Advanced only for visible columns, so the next comment lands in
                                // the next sheet column.
                                uiDataGridViewRow++;
                            }


                        // Reassigned for every visible cell, first with the formatted string and
                        // then, depending on the branch, with a number, caption, mark or image.
                        object cellValue = null;
                        object headerCellValue = null;

                        // When true, every cell of the row is made bold and given a group
                        // background in the block after the type formatting. It starts false here.
                        bool isGroupingRow = false;
                        // Selects between the regular variant (value 0) and the bold variant (any
                        // other value) in the style ternaries below.
                        int groupingRowHomogenityTAG = 0;
                        uiDataGridViewRow = 0;
                        // Integer read from the grouping column of the current row when a grouping
                        // list is set. It also picks the group background colour.
                        int groupingRowTAG = 0;
                        // Outline summary rows sit above their detail rows and to the right of
                        // them.
                        sheet.OutlinesBelow = false;
                        sheet.OutlinesRight = true;

                        int columnsCount = columnsDataList.Count - 1;
                        int countColumn = 0;
                        // export data from DataGridView Rows
                        foreach (DataGridViewRow dataGridViewRow in startExportArgs.EpH_DGV.Rows)
                        {

                            // When a grouping list with a grouping column name is given, rows
                            // whose grouping column converts to a non-zero integer are skipped.
                            // Only rows with 0 there are exported.
                            if (startExportArgs.EpH_GROUP_ROW_ITEM_LIST.Count > 0)
                            {
                                if (!startExportArgs.EpH_GROUP_ROW_ITEM_LIST.GROUPING_COLUMN_NAME.EpH_IsNullOrWhiteSpace())
                                {
                                    groupingRowTAG = dataGridViewRow.Cells[startExportArgs.EpH_GROUP_ROW_ITEM_LIST.GROUPING_COLUMN_NAME].FormattedValue.AspToInt32();
                                    if (groupingRowTAG != 0) continue;
                                }
                            }

                            // foreach columns in curent row
                            foreach (DataGridViewCell dataGridViewCell in dataGridViewRow.Cells)
                            {
                                // Every cell is handled inside this try, so any conversion or
                                // styling error stops the whole export at the catch below.
                                try
                                {

                                    // skip invisible columns
                                    if (!dataGridViewCell.Visible) continue;

                                    // grab FormattedValue 
                                    cellValue = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.ToString();

                                    #region format cell using Tag property from   dataGridViewCell.OwningColumn.DefaultCellStyle.Tag

                                    // A Tag on the column's default style takes precedence, and
                                    // value-type formatting is used only when the Tag is null. A
                                    // Tag of an unhandled type leaves the formatted string in the
                                    // cell without assigning a style.
                                    if (dataGridViewCell.OwningColumn.DefaultCellStyle.Tag != null)
                                    {
                                        // EpDataTypes
                                        if (dataGridViewCell.OwningColumn.DefaultCellStyle.Tag is EpDataTypes)
                                        {
                                            // EpDataTypes values not listed in this switch keep
                                            // the formatted string, and no style is set for the
                                            // cell.
                                            switch ((EpDataTypes)dataGridViewCell.OwningColumn.DefaultCellStyle.Tag)
                                            {

                                                // The formatted value is written unchanged and
                                                // centred.
                                                case EpDataTypes.ET_97_BOOL_YESNO_EXPORT_DA_NE_ALIAS_AKTIVNOSTISTATUSOMMANUDA:
                                                    cellValue = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue;
                                                    sheet[rowIndexExport, countColumn].Style = groupingRowHomogenityTAG == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER;
                                                    break;

                                                // Dates keep the grid's formatted value and take the
                                                // date style. Date-time values take the date-time
                                                // style.
                                                case EpDataTypes.ET_99_DATUM:
                                                    cellValue = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue;
                                                    sheet[rowIndexExport, countColumn].Style = groupingRowHomogenityTAG == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATE : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATE;
                                                    break;

                                                case EpDataTypes.ET_98_DATUM_VREME:
                                                    cellValue = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue;
                                                    sheet[rowIndexExport, countColumn].Style = groupingRowHomogenityTAG == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATETIME : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATETIME;
                                                    break;

                                                case EpDataTypes.ET_100_VREME:
                                                    cellValue = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue;
                                                    // Both shared centred styles are cloned before
                                                    // switching to right alignment, so the shared styles
                                                    // stay centred for other cells.
                                                    XLStyle styleTime = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER.Clone();
                                                    styleTime.AlignHorz = XLAlignHorzEnum.Right;
                                                    XLStyle styleTimeBold = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER.Clone();
                                                    styleTimeBold.AlignHorz = XLAlignHorzEnum.Right;
                                                    sheet[rowIndexExport, countColumn].Style = groupingRowHomogenityTAG == 0 ? styleTime : styleTimeBold;
                                                    break;

                                                // The value is converted to decimal so Excel stores
                                                // a number. The column's format string is copied
                                                // onto cloned decimal styles, leaving the shared
                                                // ones untouched.
                                                case EpDataTypes.ET_03_MONEY:
                                                    cellValue = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.AspToDecimal();
                                                    XLStyle decimalStyle = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DECIMAL.Clone();
                                                    decimalStyle.Format = dataGridViewCell.OwningColumn.DefaultCellStyle.Format;
                                                    XLStyle decimalBoldStyle = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DECIMAL.Clone();
                                                    decimalBoldStyle.Format = dataGridViewCell.OwningColumn.DefaultCellStyle.Format;
                                                    sheet[rowIndexExport, countColumn].Style = groupingRowHomogenityTAG == 0 ? decimalStyle : decimalBoldStyle;
                                                    break;
                                            }
                                        }

                                        // bool and List<Color> - check icon
                                        else if (dataGridViewCell.OwningColumn.DefaultCellStyle.Tag is List<Color> && dataGridViewCell.ValueType == typeof(bool))
                                        {
                                            #region convert

                                            // The colour list is indexed by the boolean: false
                                            // uses entry 0 and true uses entry 1, so the list
                                            // needs at least two colours. True writes BULLET_MARK
                                            // and false writes an empty string.
                                            bool tempVal = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.AspToBoolean();
                                            List<Color> tempCollor = dataGridViewCell.OwningColumn.DefaultCellStyle.Tag as List<Color>;
                                            Color tempColor = tempCollor[tempVal ? 1 : 0];
                                            cellValue = tempVal ? EpH_ExportToAny.BULLET_MARK : "";

                                            // The check-mark style is assigned first so the clone
                                            // below starts from it. The clone gets a bold font one
                                            // point larger and the chosen colour, while
                                            // ST_CHECK_MARK itself is not changed.
                                            sheet[rowIndexExport, countColumn].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                            XLStyle tempStyle = sheet[rowIndexExport, countColumn].Style.Clone();
                                            tempStyle.Font = new System.Drawing.Font(tempStyle.Font.FontFamily, tempStyle.Font.Size + 1, System.Drawing.FontStyle.Bold);
                                            tempStyle.ForeColor = tempColor;
                                            sheet[rowIndexExport, countColumn].Style = tempStyle;

                                            #endregion
                                        }

                                        // int and List<Color> - number of levels depend on number of colors defined in List<Color>
                                        else if (dataGridViewCell.OwningColumn.DefaultCellStyle.Tag is List<Color>)
                                        {
                                            #region convert

                                            // The integer indexes the colour list directly; for
                                            // example, 2 selects the third colour. A value outside
                                            // the list throws and ends the export through the cell
                                            // catch. Any value above 0 writes BULLET_MARK.
                                            int tempVal = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.AspToInt32();
                                            List<Color> tempCollor = dataGridViewCell.OwningColumn.DefaultCellStyle.Tag as List<Color>;
                                            Color tempColor = tempCollor[tempVal];
                                            cellValue = tempVal > 0 ? EpH_ExportToAny.BULLET_MARK : "";

                                            sheet[rowIndexExport, countColumn].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                            XLStyle tempStyle = sheet[rowIndexExport, countColumn].Style.Clone();
                                            tempStyle.Font = new System.Drawing.Font(tempStyle.Font.FontFamily, tempStyle.Font.Size + 1, System.Drawing.FontStyle.Bold);
                                            tempStyle.ForeColor = tempColor;
                                            sheet[rowIndexExport, countColumn].Style = tempStyle;
                                            #endregion
                                        }

                                        // find custom formatting for cell value using enum EpH_ExportToAnyTagState 
                                        else if (dataGridViewCell.OwningColumn.DefaultCellStyle.Tag is EpH_ExportToAnyTagState)
                                        {
                                            switch ((EpH_ExportToAnyTagState)dataGridViewCell.OwningColumn.DefaultCellStyle.Tag)
                                            {
                                                case EpH_ExportToAnyTagState.NN_0_NEGATIVE_0_POSITIVE_NO_DECIMAL:
                                                    // The value is converted to int first. When the grid
                                                    // formats this column as a string, a blank value
                                                    // becomes an empty cell instead of 0. Errors in that
                                                    // check are ignored, and the int is kept.
                                                    cellValue = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.AspToInt32();
                                                    try
                                                    {
                                                        if (dataGridViewCell.FormattedValueType == typeof(string))
                                                        {
                                                            if (dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.ToString().EpH_IsNullOrWhiteSpace()) cellValue = "";
                                                            else cellValue = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.AspToInt32();
                                                        }

                                                    }
                                                    catch { }
                                                    // The N style chosen by the ternary is cloned and
                                                    // given the column's format string, so the shared
                                                    // style keeps its own format.
                                                    sheet[rowIndexExport, countColumn].Style = groupingRowHomogenityTAG == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                                    XLStyle styleNN = sheet[rowIndexExport, countColumn].Style.Clone();
                                                    styleNN.Format = dataGridViewCell.OwningColumn.DefaultCellStyle.Format;
                                                    sheet[rowIndexExport, countColumn].Style = styleNN;
                                                    break;

                                                case EpH_ExportToAnyTagState.NN_0_NE_1_DA_NO_DECIMAL:
                                                    // Handled like the previous case, except that a
                                                    // non-blank string value of 0 or 1 is replaced by
                                                    // the caption bfMojCaption returns for key 350 or
                                                    // 139. Other numbers stay integers.
                                                    cellValue = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.AspToInt32();
                                                    try
                                                    {
                                                        if (dataGridViewCell.FormattedValueType == typeof(string))
                                                        {
                                                            if (dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.ToString().EpH_IsNullOrWhiteSpace()) cellValue = "";
                                                            else
                                                            {
                                                                int tempVal = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.AspToInt32();
                                                                if (tempVal == 0) cellValue = BazneFunkcije.bfMojCaption("350");
                                                                else if (tempVal == 1) cellValue = BazneFunkcije.bfMojCaption("139");
                                                            }
                                                        }

                                                    }
                                                    catch { }
                                                    sheet[rowIndexExport, countColumn].Style = groupingRowHomogenityTAG == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER;
                                                    // styleNN is the variable declared in the previous
                                                    // case, because a switch block shares one scope.
                                                    // Here it is reassigned to a clone of the centred
                                                    // text style that carries the column format.
                                                    styleNN = sheet[rowIndexExport, countColumn].Style.Clone();
                                                    styleNN.Format = dataGridViewCell.OwningColumn.DefaultCellStyle.Format;
                                                    sheet[rowIndexExport, countColumn].Style = styleNN;
                                                    break;

                                                default:
                                                    break;

                                            }
                                        }

                                    }

                                    #endregion

                                    #region format cell using value type

                                    // if no previous type specified
                                    else if (dataGridViewCell.ValueType == typeof(Int16))
                                    {
                                        #region cell type int16

                                        // Int16, int and Int64 columns are written as numbers of
                                        // the matching width in the regular or bold N style.
                                        cellValue = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.AspToInt16();
                                        sheet[rowIndexExport, countColumn].Style = groupingRowHomogenityTAG == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;

                                        #endregion
                                    }

                                    else if (dataGridViewCell.ValueType == typeof(int))
                                    {
                                        #region cell type int

                                        cellValue = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.AspToInt32();
                                        sheet[rowIndexExport, countColumn].Style = groupingRowHomogenityTAG == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;

                                        #endregion
                                    }

                                    else if (dataGridViewCell.ValueType == typeof(Int64))
                                    {
                                        #region cell type long

                                        cellValue = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.AspToInt64();
                                        sheet[rowIndexExport, countColumn].Style = groupingRowHomogenityTAG == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;

                                        #endregion
                                    }

                                    else if (dataGridViewCell.ValueType == typeof(DateTime))
                                    {
                                        #region cell type date
                                        // The date is written as text in dd.MM.yyyy form, not as
                                        // an Excel date value. Any year before 1900, such as the
                                        // year 1 of a default DateTime, gives an empty cell.
                                        DateTime tempDate = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.AspToDateTime();
                                        cellValue = tempDate.Date.Year < 1900 ? "" : tempDate.Date.ToString("dd.MM.yyyy");
                                        sheet[rowIndexExport, countColumn].Style = groupingRowHomogenityTAG == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATE : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATE;

                                        #endregion
                                    }

                                    else if (dataGridViewCell.ValueType == typeof(decimal))
                                    {
                                        #region cell type decimal
                                        // Converted to decimal first. When the formatted value is
                                        // a blank string, the cell becomes empty instead of 0, and
                                        // a failing check keeps the converted decimal.
                                        cellValue = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.AspToDecimal();

                                        try
                                        {
                                            if (dataGridViewCell.FormattedValueType == typeof(string))
                                            {
                                                if (dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.ToString().EpH_IsNullOrWhiteSpace()) cellValue = "";
                                                else cellValue = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.AspToDecimal();
                                            }

                                        }
                                        catch { }

                                        sheet[rowIndexExport, countColumn].Style = groupingRowHomogenityTAG == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DECIMAL : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DECIMAL;
                                        #endregion

                                    }

                                    else if (dataGridViewCell.ValueType == typeof(bool))
                                    {
                                        #region cell type bool

                                        // True writes CHECK_MARK and false writes an empty string,
                                        // both in the check-mark style.
                                        bool cellValueBool = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.AspToBoolean();
                                        cellValue = cellValueBool.AspToBoolean() ? EpH_ExportToAny.CHECK_MARK : "";
                                        sheet[rowIndexExport, countColumn].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                        #endregion

                                    }

                                    else if (dataGridViewCell.ValueType == typeof(System.Drawing.Image))
                                    {
                                        #region cell type image
                                        System.Drawing.Image imagea = null;
                                        // Starts empty, so a failed image load writes an empty
                                        // cell instead of the string read earlier.
                                        cellValue = "";

                                        try
                                        {


                                            // countColumn counts the visible cells written so far
                                            // in this row, so it indexes the column-list entry for
                                            // this sheet column.
                                            EpH_DGV_Columns_Data columnXData = columnsDataList[countColumn];

                                            // Falls back to the image column's own Image when the
                                            // formatted value is not an image.
                                            imagea = (dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue as System.Drawing.Image) ?? ((DataGridViewImageColumn)dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].OwningColumn).Image;

                                            // The column width is stored in twips. Converted to
                                            // pixels, it bounds the resized image, whose height is
                                            // fixed at 20 pixels.
                                            int width = C1XLBook.TwipsToPixels(columnXData.COLUMN_WIDTH);
                                            int height = 20;
                                            int oldWidth = default(Int32);
                                            int oldHeight = default(Int32);

                                            // Any failure in loading or resizing is swallowed,
                                            // leaving the empty string as the cell value.
                                            imagea = EpH_GraphicsUtil.EpH_LoadAndResizeImage(imagea, width, height, ref oldWidth, ref oldHeight);
                                            cellValue = imagea;
                                        }
                                        catch { }
                                        sheet[rowIndexExport, countColumn].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                        #endregion
                                    }

                                    else
                                    {
                                        #region cell type string
                                        // Every other value type is written as its formatted
                                        // string with the regular or bold text style.
                                        sheet[rowIndexExport, countColumn].Style = groupingRowHomogenityTAG == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_T : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_T;
                                        sheet[rowIndexExport, countColumn].Style.WordWrap = true;
                                        #endregion
                                    }

                                    #endregion


                                    #region update style for grouping rows
                                    if (isGroupingRow)
                                    {
                                        // The style is cloned so bold and the group background
                                        // apply only to this cell. groupingRowTAG 100 takes the
                                        // ST_TOP_GRP background, and any other value takes
                                        // ST_TOP1_GRP.
                                        XLStyle tempStyle = sheet[rowIndexExport, countColumn].Style.Clone();
                                        tempStyle.Font = new System.Drawing.Font(tempStyle.Font.FontFamily, tempStyle.Font.Size, System.Drawing.FontStyle.Bold);
                                        tempStyle.BackColor = groupingRowTAG == 100 ? EpH_C1_Helper.EpH_StylesUNI.ST_TOP_GRP.BackColor : EpH_C1_Helper.EpH_StylesUNI.ST_TOP1_GRP.BackColor;
                                        sheet[rowIndexExport, countColumn].Style = tempStyle;
                                    }
                                    #endregion

                                    #region export the value
                                    // The value is written after the style, so the cell keeps
                                    // both. It may be a string, number, caption, mark or image.
                                    sheet[rowIndexExport, countColumn].Value = cellValue;

                                    // Advanced only for visible cells, which keeps the sheet
                                    // columns contiguous and aligned with the column list.
                                    countColumn++;
                                    #endregion
                                }
                                catch (Exception ex)
                                {
                                    // One failing cell aborts the export. The message is shown and
                                    // false is returned, and the finally block still raises the
                                    // stop event with the failure flag.
                                    PorukaDlg.PrikaziGresku(ex.Message);
                                    return false;
                                }

                            }


                            #region format whole row
                            // where is cursor (row and collumn) will be write
                            if (dataGridViewRow.Tag != null)
                            {
                                // init
                                Color rowColor = Color.Empty;
                                try
                                {
                                    // Only a Color Tag sets the colour. Any other Tag leaves
                                    // Color.Empty, which is still applied to every cell of the row
                                    // below.
                                    if (dataGridViewRow.Tag is Color)
                                        rowColor = (Color)dataGridViewRow.Tag;
                                }
                                catch { }

                                // write
                                try
                                {
                                    try
                                    {
                                        // The range covers only the current row, from column 0 to
                                        // the last entry of the column list, so the outer loop
                                        // runs once. Errors here are swallowed, and the row keeps
                                        // its previous styles.
                                        XLCellRange dataRowRange = new C1.C1Excel.XLCellRange(rowIndexExport, rowIndexExport, 0, (columnsDataList.Count - 1));
                                        int i = 0;
                                        XLStyle rowStyle = null;
                                        for (int j = dataRowRange.RowFrom; j <= dataRowRange.RowTo; j++)
                                        {
                                            for (int k = 0; k <= (columnsDataList.Count - 1); k++)
                                            {
                                                // Each cell's style is cloned before BackColor
                                                // changes, so styles shared with other cells keep
                                                // their own colour.
                                                rowStyle = sheet[j, k].Style.Clone();
                                                rowStyle.BackColor = rowColor;
                                                sheet[j, k].Style = rowStyle;
                                            }

                                        }
                                    }
                                    catch { }


                                }
                                finally { }


                            }
                            #endregion

                            // row index of the current row
                            rowIndexExport = ++rowIndexExport;
                            // After each exported grid row, rowIndexExport moves down one row and
                            // countColumn returns to the first column. Skipped grouping rows do
                            // not advance it, so exported rows stay contiguous.
                            countColumn = 0;
                        }

                        // prazan red

                        rowIndexExport = ++rowIndexExport;
                        // The header pass walks the column list from sheet column 0. The height
                        // loop before it covers rows 0 to rowIndexHeader - 1, here only row 0,
                        // setting 23 * 20 = 460 twips.
                        int exportColNumber = 0;
                        countColumn = 0;

                        // colun header
                        for (int i = rowIndexBeginData; i <= (rowIndexBeginData + (rowIndexHeader - 1)); i++)
                            sheet.Rows[i].Height = headerRowHeight * 20;

                        // exportColNumber move cursor to next colun
                        XLCellRange columnRange = null;
                        string columnHeader = "";
                        foreach (EpH_DGV_Columns_Data columnIP in columnsDataList)
                        {
                            // A non-blank alternate header text replaces the column's own header
                            // text.
                            columnHeader = (columnIP.COLUMN_ALTERNATE_HEADER_TEXT.EpH_IsNullOrWhiteSpace()) ? columnIP.COLUMN_HEADER_TEXT : columnIP.COLUMN_ALTERNATE_HEADER_TEXT;
                            // The header style is looked up by the column's grid index, within
                            // this book.
                            XLStyle headerStyle = EpH_ExportToAny.GetHeaderStyle(columnIP.COLUMN_INDEX, book);
                            sheet[rowIndexBeginData, exportColNumber].Style = headerStyle;
                            sheet[rowIndexBeginData, exportColNumber].Value = columnHeader;
                            // Column widths come from the column list in twips, the same unit that
                            // is converted with TwipsToPixels when sizing images.
                            sheet.Columns[exportColNumber].Width = columnIP.COLUMN_WIDTH;
                            exportColNumber++;
                        }
                        #endregion

                    #endregion

                        #region print setings

                        // Sheets[0] is the sheet added above, the only one after Clear. Every
                        // setting is copied from the custom format, which start handlers may have
                        // replaced.
                        XLPrintSettings ps = book.Sheets[0].PrintSettings;
                        ps.BlackAndWhite = startExportArgs.XCustomFormat.XPRINTER_SETTINGS.BlackAndWhite;
                        ps.Copies = startExportArgs.XCustomFormat.XPRINTER_SETTINGS.Copies;
                        ps.MarginTop = startExportArgs.XCustomFormat.XPRINTER_SETTINGS.MarginTop;
                        // When a footer is printed, the bottom margin is fixed at 0.75 instead of
                        // the configured value.
                        ps.MarginBottom = startExportArgs.XCustomFormat.XPrintFooter ? 0.75 : startExportArgs.XCustomFormat.XPRINTER_SETTINGS.MarginBottom;
                        ps.MarginLeft = startExportArgs.XCustomFormat.XPRINTER_SETTINGS.MarginLeft;
                        ps.MarginRight = startExportArgs.XCustomFormat.XPRINTER_SETTINGS.MarginRight;
                        ps.Landscape = startExportArgs.XCustomFormat.XPRINTER_SETTINGS.Landscape;
                        ps.CenterHorizontal = startExportArgs.XCustomFormat.XPRINTER_SETTINGS.CenterHorizontal;
                        ps.ScalingFactor = startExportArgs.XCustomFormat.XPRINTER_SETTINGS.ScalingFactor;
                        ps.StartPage = startExportArgs.XCustomFormat.XPRINTER_SETTINGS.StartPage;
                        // &L and &R are Excel header/footer codes that place the two captions in
                        // the left and right footer sections. Without XPrintFooter the footer is
                        // empty.
                        ps.Footer = startExportArgs.XCustomFormat.XPrintFooter ? "&L" + BazneFunkcije.bfMojCaption("8171") + "&R" + BazneFunkcije.bfMojCaption("9174") : "";

                        #endregion

                        #region export to excel
                        // Set to true, so the else branch below runs: the filter offers only .xlsx
                        // and postfix stays ".xlsx", matching Excel2007 mode.
                        bool is97_2003 = true;

                        // The dialog's FileName also serves as the base name in the branch that
                        // saves without showing the dialog.
                        using (SaveFileDialog xlsSaveFileDialog1 = new SaveFileDialog())
                        {
                            xlsSaveFileDialog1.InitialDirectory = EpH_ExportToAny.PUTANJA_ZA_EXPORT;
                            // The suggested name is the file name, " - " and the current time
                            // stamp. The stamp is passed through
                            // EpH_RemoveInvalidFilePathCharacters with "_", as the sheet and file
                            // names were above.
                            xlsSaveFileDialog1.FileName = startExportArgs.EpH_FILE_NAME + " - " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss").EpH_RemoveInvalidFilePathCharacters("_");
                            string postfix = ".xlsx";
                            if (is97_2003 == false)
                            {
                                xlsSaveFileDialog1.Filter = "Excel|*.xls|Excel 2010|*.xlsx";
                                postfix = ".xls";
                            }
                            else
                            {
                                xlsSaveFileDialog1.Filter = "Excel 2010|*.xlsx";
                            }
                            xlsSaveFileDialog1.FilterIndex = 1;

                            // save excel file
                            if (startExportArgs.EpH_BezOtvaranjaExportovanogDokumenta)
                            {
                                // In this branch the user chooses a path and the book is saved but
                                // not opened. Cancelling the dialog writes nothing.
                                if (xlsSaveFileDialog1.ShowDialog() == DialogResult.OK)
                                {
                                    try
                                    {
                                        book.Save(xlsSaveFileDialog1.FileName);
                                        exportExcelDoc = xlsSaveFileDialog1.FileName;
                                    }
                                    catch (Exception e2003_20070open)
                                    {
                                        // A save failure whose message is exactly "Failed to
                                        // create storage file." shows message text 6829 as
                                        // information. Any other failure shows its own message as
                                        // an error. Both end the export with false.
                                        if (e2003_20070open.Message == "Failed to create storage file.")
                                        {
                                            PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                                            return false;
                                        }
                                        else
                                        {
                                            PorukaDlg.PrikaziGresku(e2003_20070open.Message);
                                            return false;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (startExportArgs.EpH_OpenExcelAutomatically)
                                {
                                    try
                                    {
                                        // No dialog is shown here. The path joins
                                        // PUTANJA_ZA_EXPORT, a backslash, the suggested FileName
                                        // and postfix, then the saved file is opened at once.
                                        string tempFilePath = EpH_ExportToAny.PUTANJA_ZA_EXPORT + @"\" + xlsSaveFileDialog1.FileName + postfix;

                                        book.Save(tempFilePath);
                                        exportExcelDoc = tempFilePath;
                                        BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(tempFilePath);
                                    }
                                    catch (Exception excelExportException)
                                    {
                                        // Failure handling matches the first branch: the
                                        // storage-file message gives text 6829, anything else
                                        // shows the error, and both return false.
                                        if (excelExportException.Message == "Failed to create storage file.")
                                        {
                                            PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                                            return false;
                                        }
                                        else
                                        {
                                            PorukaDlg.PrikaziGresku(excelExportException.Message);
                                            return false;
                                        }
                                    }
                                }
                                else
                                {

                                    // The user picks a path. After a successful save, a yes/no
                                    // question decides between opening the file and showing an
                                    // information message.
                                    if (xlsSaveFileDialog1.ShowDialog() == DialogResult.OK)
                                    {
                                        // save
                                        try
                                        {
                                            book.Save(xlsSaveFileDialog1.FileName);
                                            exportExcelDoc = xlsSaveFileDialog1.FileName;
                                        }
                                        catch (Exception excelExportException)
                                        {
                                            // Same failure handling as the other save branches,
                                            // returning false before any question is asked.
                                            if (excelExportException.Message == "Failed to create storage file.")
                                            {
                                                PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                                                return false;
                                            }
                                            else
                                            {
                                                PorukaDlg.PrikaziGresku(excelExportException.Message);
                                                return false;
                                            }
                                        }
                                        // open
                                        if (PorukaDlg.PrikaziDialogPitanjeDaNe(BazneFunkcije.dajTextPoruke("6915")) == DialogResult.Yes)
                                        {
                                            BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(xlsSaveFileDialog1.FileName);
                                        }
                                        else
                                        {
                                            BazneKlase.EpUtil.EpMessageBox.Show(BazneFunkcije.dajTextPoruke("4"), BazneFunkcije.dajTextPoruke("4389"), true, BazneKlase.EpUtil.EpMessageBoxType.EP_11_OK, BazneKlase.EpUtil.EpMessageBoxIcon.EP_2_INFORMATION);
                                        }
                                    }
                                }
                            }

                        }

                        #endregion


                        // Also reached when a save dialog was cancelled, so success can come with
                        // an empty exportExcelDoc.
                        exportExcelStatus = true;
                    }
                }
                catch (Exception exportError)
                {
                    // Errors outside the per-cell handler are shown here, and exportExcelStatus
                    // stays false.
                    PorukaDlg.PrikaziGresku(exportError.Message);
                }
                #endregion

                finally
                {
                    // Runs on every exit, including the early returns inside the try. The first
                    // argument is true when the export failed, and the second is the saved path or
                    // an empty string.
                    this.OnEpH_StopExport(new object(), new EpH_StopExportEventArgs(!exportExcelStatus, exportExcelDoc));
                }

                return exportExcelStatus;
            }


            #endregion

        }

        #endregion
    }
    #endregion
}
