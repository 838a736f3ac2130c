/*
 * Exports the rows of a master/detail DataGridView to a one-sheet Excel 2007 workbook built with
 * C1Excel and saves it to disk. A start event lets handlers fill the shared event-args object: the
 * grid, the sheet and file names, column data, grouping rows, and an extra-data array holding the
 * master/detail column map and the column that gives each row its type. Everything after the event
 * reads those fields back. Data rows are written from sheet row 1 down, with a value and style
 * chosen per cell from the column's style tag or value type, and row 0 receives header texts,
 * widths and optional header comments. The workbook is then saved silently into the export folder
 * or through a save dialog, depending on two flags in the args, and a stop event in the finally
 * block reports failure or success with the saved path.
 */
using BazneKlase;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;

using System.Runtime.InteropServices;
using C1.C1Excel;
using C1.Win.C1Input;
using crEngine = CrystalDecisions.CrystalReports.Engine;
using crShared = CrystalDecisions.Shared;
using Europos.QR;


namespace SolreNo.UI.Stampa
{
    public partial class EpH_ExportToAny
    {

        public partial class EpH_ExcelExports : BibliotekaKlasa.IEpH_ExportEventHelper
        {

            /// <summary>
            /// Returns true once the workbook is built and the save step ends without error,
            /// including when the user cancels the save dialog. Returns false when the start event
            /// leaves no grid, when a cell or the save fails, or on any other exception. Each of
            /// these failures shows a message first, except the case with no grid.
            /// </summary>
            public bool EpH_ExportExcel_UNI_DGV_MDC_RAW()
            {
                // Read by the finally block, so the stop event reports failure unless execution
                // reaches the end of the grid branch.
                bool retVal = false;
                // Stays empty unless a save succeeds, so listeners of the stop event get an empty
                // path on failure or on a cancelled dialog.
                string pFILE_NAME = "";
                // Shared scratch text: it holds a column's comment text while headers are read,
                // and later the header text used for cell comments.
                string alternateHeaderText = "";
                #region HEAD
                try
                {
                    /// INICIJALIZACIJA
                    var workbook = new C1XLBook();
                    // Excel 2007 compatibility is set before any sheet exists, in line with the
                    // .xlsx files this method saves.
                    workbook.CompatibilityMode = CompatibilityMode.Excel2007;
                    // Clearing removes any sheet the new book starts with, so the sheet added
                    // below is the only one and the print settings can later address it as
                    // Sheets[0].
                    workbook.Sheets.Clear();



                    // One header row: data starts at sheet row 1, and the height loop after the
                    // data sizes rows 0 to SET_HEADER_ROW_COUNT - 1.
                    int SET_HEADER_ROW_COUNT = 1;
                    // Header height in points, passed to handlers in the start args and used for
                    // the header row height after the data.
                    int HIGHT = 23;

                    // Everything the handlers may read or change travels in this one object: the
                    // grid, the title, the header row count and height, and an empty extra-data
                    // array that a handler has to replace for master/detail data to be found.
                    BibliotekaKlasa.EpH_StartExportEventArgs eh_args = new BibliotekaKlasa.EpH_StartExportEventArgs(EXPORT_TYPE, EpH_ExportMethodName, false, null, null, EpH_ExportToAny.NASLOV_IZVESTAJA, "", new List<string>(), new List<BibliotekaKlasa.EpH_DGV_Columns_Data>(), DGV, null, SET_HEADER_ROW_COUNT, HIGHT, new object[] { }, ",", ",", false, true, false, false);
                    // Handlers run before any eh_args field is read below, so sheet name, file
                    // name, column data, grouping list, extra data and save flags all come from
                    // what they left. Because the call sits inside the try, a throwing handler
                    // still leads to the stop event.
                    OnEpH_StartExport(new object(), eh_args);
                    // Fills the shared ST_* styles for this workbook; it has to run before the
                    // first cell is styled, since every branch below assigns those style objects
                    // or clones of them.
                    EpH_C1_Helper.EpH_StylesUNI.GetStylesUNI(workbook);


                    // Default empty map, kept if the extra-data array cannot supply one; then no
                    // column of a type 2 row is mapped and those cells come out empty.
                    BibliotekaKlasa.EpMasterDetailDGVColumnDataList md_col_data_list = new BibliotekaKlasa.EpMasterDetailDGVColumnDataList();
                    BibliotekaKlasa.EpH_TipRedaMasterDetailComponent md_tip_reda = BibliotekaKlasa.EpH_TipRedaMasterDetailComponent.NULA;
                    // Column whose value gives each row its type; it stays null unless the second
                    // extra-data slot holds a DataGridViewColumn.
                    DataGridViewColumn colMasterRecognize = null;

                    // Slot 0 is expected to hold the master/detail column map and slot 1 the
                    // row-type column; a missing or too short array is swallowed here and the
                    // defaults above stay.
                    try
                    {
                        md_col_data_list = ((object[])eh_args.EpH_DODATNI_PODACI)[0] as BibliotekaKlasa.EpMasterDetailDGVColumnDataList;
                        colMasterRecognize = ((object[])eh_args.EpH_DODATNI_PODACI)[1] as DataGridViewColumn;
                    }
                    catch { }


                    // Without a grid nothing is built or saved: retVal stays false and the stop
                    // event reports failure without any message shown.
                    if (eh_args.EpH_DGV != null)
                    {
                        // Columns added in the comments region go to the list EpH_DeepClone
                        // returns, which the rest of the export works from.
                        List<BibliotekaKlasa.EpH_DGV_Columns_Data> EpH_COLUMNS_DATA = BibliotekaKlasa.EpExtendedMethodes.EpH_DeepClone(eh_args.EpH_COLUMNS_DATA);
                        string file_full_name = "";


                        #region Kreiranje Excel

                        #region Inicijalizacija I
                        // Sheet coordinates: with both offsets 0 and one header row, iFlexColAdd
                        // is 0 (the header row), iFlexRowAdd and iFlexRow start at 1 (the first
                        // data row), and iFlexCol counts header columns.
                        int irow = 0;
                        int icol = 0;
                        int iFlexColAdd = irow + icol;
                        int iFlexRowAdd = iFlexColAdd + SET_HEADER_ROW_COUNT;
                        int iFlexRow = iFlexColAdd + SET_HEADER_ROW_COUNT;
                        int iFlexCol = 0;

                        string sheetName = "";

                        // Sheet and file names set by handlers are cleaned before use with "_" as
                        // the replacement; if cleaning fails they stay as they were.
                        try
                        {
                            eh_args.EpH_SHEET_NAME = BibliotekaKlasa.EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(eh_args.EpH_SHEET_NAME, "_");
                            eh_args.EpH_FILE_NAME = BibliotekaKlasa.EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(eh_args.EpH_FILE_NAME, "_");
                        }
                        catch { }

                        // Blank or missing sheet names fall back to a fixed name.
                        if (BibliotekaKlasa.EpExtendedMethodes.EpH_IsNullOrWhiteSpace(eh_args.EpH_SHEET_NAME))
                        {
                            sheetName = "Izvestaj";
                        }
                        else
                        {
                            sheetName = eh_args.EpH_SHEET_NAME;
                        }

                        file_full_name = eh_args.EpH_FILE_NAME;

                        // Names are cut to 30 characters, under Excel's 31-character sheet name
                        // limit; a 45-character name keeps its first 30.
                        if (sheetName.Length > 30)
                        {
                            sheetName = sheetName.Substring(0, 30);
                        }

                        var sheet = workbook.Sheets.Add(sheetName);


                        // Width for columns that get no width of their own; each column listed in
                        // the column data gets its own width in the header loop.
                        sheet.DefaultColumnWidth = 2000;


                        #endregion
                        #region Comments

                        // Column data is built from the grid only when no handler supplied any;
                        // supplied column data skips this block, and then no header comments are
                        // added.
                        if (EpH_COLUMNS_DATA.Count == 0)
                        {
                            if (eh_args.EpH_DGV != null)
                            {
                                foreach (DataGridViewColumn col in eh_args.EpH_DGV.Columns)
                                {
                                    // Hidden columns are skipped here and their cells are skipped
                                    // in the row loop, so entry n of EpH_COLUMNS_DATA, comment
                                    // column n and sheet column n all belong to the same visible
                                    // grid column.
                                    if (!col.Visible)
                                        continue;

                                    EpH_COLUMNS_DATA.Add(new BibliotekaKlasa.EpH_DGV_Columns_Data(col));

                                    // Only header cells implementing IEpDGV_ColumnHeaderCell carry
                                    // comment text; other columns still get an entry but no
                                    // comment.
                                    if (col.HeaderCell is BibliotekaKlasa.IEpDGV_ColumnHeaderCell)
                                    {
                                        alternateHeaderText = ((BibliotekaKlasa.IEpDGV_ColumnHeaderCell)col.HeaderCell).EpKomentarKolone;
                                        if (!BibliotekaKlasa.EpExtendedMethodes.EpH_IsNullOrWhiteSpace(alternateHeaderText))
                                        {
                                            // Box height grows with the number of text lines plus
                                            // one spare: text with 2 lines gives lines = 3 and a
                                            // height of 3 * 220 + 320 = 980, at a fixed width of
                                            // 5000.
                                            int lines = alternateHeaderText.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None).Count() + 1;

                                            // add a comment to a cell
                                            sheet.Comments.Add(iFlexColAdd, iFlexCol, col.HeaderText, alternateHeaderText, true);
                                            // The comment just added is the last in the
                                            // collection, so its box is resized through index
                                            // Count - 1 while its position is kept.
                                            sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle = new System.Drawing.Rectangle(sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle.X, sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle.Y, 5000, (lines * 220) + 320);

                                        }
                                    }

                                    // Advances only for visible columns, keeping each comment on
                                    // the header cell above that column's data.
                                    iFlexCol++;
                                }
                            }
                        }



                        #endregion


                        #region export

                        object value = null;
                        object valueDetail = null;
                        bool showDetail = false;
                        int ioTip = 0;
                        iFlexCol = 0;
                        int rowType = 0;
                        bool redak = false;
                        // Outline summary rows go above their detail rows, and summary columns to
                        // the right of theirs.
                        sheet.OutlinesBelow = false;
                        sheet.OutlinesRight = true;

                        int numberOfColumns = EpH_COLUMNS_DATA.Count - 1;
                        int klaseIndex = 0;
                        int moId = -1;

                        // One sheet row per exported grid row; skipped rows never reach the
                        // increment at the end, so the sheet has no gaps.
                        foreach (DataGridViewRow drv in eh_args.EpH_DGV.Rows)
                        {


                            // When a grouping column is named, only rows whose grouping value
                            // converts to 0 are exported; any other value skips the row.
                            if (eh_args.EpH_GROUP_ROW_ITEM_LIST.Count > 0)
                            {
                                if (!BibliotekaKlasa.EpExtendedMethodes.EpH_IsNullOrWhiteSpace(eh_args.EpH_GROUP_ROW_ITEM_LIST.GROUPING_COLUMN_NAME))
                                {
                                    rowType = BibliotekaKlasa.AspExt.AspToInt32(drv.Cells[eh_args.EpH_GROUP_ROW_ITEM_LIST.GROUPING_COLUMN_NAME].FormattedValue);

                                    if (rowType != 0)
                                        continue;
                                }
                            }



                            /// Row tipovi (za export)
                            /// 0 - regularni
                            /// 1 - header REDOVI
                            /// 2 - footer REDOVI
                            /// 
                            /// -1 = GetBottomTotals
                            /// 100 - GetTopTotals
                            /// 101 - GetTopPocetnoStanje
                            /// 
                            rowType = BibliotekaKlasa.AspExt.AspToInt32(drv.Cells[colMasterRecognize.Name].FormattedValue);

                            // Cells come in column index order; ioTip counts only the visible ones
                            // and is this row's sheet column.
                            foreach (DataGridViewCell drvCell in drv.Cells)
                            {
                                try
                                {
                                    if (!drvCell.Visible) continue;

                                    // A non-negative moId means the cell gets a value; only type 2
                                    // rows can turn it negative.
                                    moId = drvCell.OwningColumn.Index;
                                    if (rowType == 2)
                                    {
                                        try
                                        {
                                            // For type 2 rows a cell gets a value only if the
                                            // master/detail map has an entry whose MasterColumn is
                                            // this cell's column. The detail column's index only
                                            // gates the write; the value still comes from the
                                            // cell's own column. With no entry, First throws, moId
                                            // becomes -1 and the cell is left empty.
                                            moId = md_col_data_list.OfType<BibliotekaKlasa.EpMasterDetailDGVColumnData>().Where(x => x.MasterColumn == drvCell.OwningColumn).First().XDetailColumn.Index;
                                        }
                                        catch { moId = -1; }
                                    }



                                    // Default value is the displayed text; any branch below that
                                    // does not assign value writes this string.
                                    value = drv.Cells[drvCell.OwningColumn.Name].FormattedValue.ToString();

                                    if (moId >= 0)
                                    {
                                        // A column's DefaultCellStyle.Tag, when set, decides
                                        // conversion and style ahead of the cell's value type; a
                                        // tag of any type not handled below keeps the text value
                                        // and sets no style.
                                        if (drvCell.OwningColumn.DefaultCellStyle.Tag != null)
                                        {
                                            if (drvCell.OwningColumn.DefaultCellStyle.Tag is BibliotekaKlasa.EpDataTypes)
                                            {
                                                // INT, DATE and DATETIME keep the formatted value as
                                                // it is and only pick a style; a tag value not
                                                // listed here keeps the text and sets no style.
                                                switch ((BibliotekaKlasa.EpDataTypes)drvCell.OwningColumn.DefaultCellStyle.Tag)
                                                {
                                                    case BibliotekaKlasa.EpDataTypes.INT:
                                                        value = drv.Cells[drvCell.OwningColumn.Name].FormattedValue;
                                                        sheet[iFlexRowAdd, ioTip].Style = redak == false ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER;
                                                        break;
                                                    case BibliotekaKlasa.EpDataTypes.DATE:
                                                        value = drv.Cells[drvCell.OwningColumn.Name].FormattedValue;
                                                        sheet[iFlexRowAdd, ioTip].Style = redak == false ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATE : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATE;
                                                        break;
                                                    case BibliotekaKlasa.EpDataTypes.DATETIME:
                                                        value = drv.Cells[drvCell.OwningColumn.Name].FormattedValue;
                                                        sheet[iFlexRowAdd, ioTip].Style = redak == false ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATETIME : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATETIME;
                                                        break;
                                                    case BibliotekaKlasa.EpDataTypes.JMJ:
                                                        value = drv.Cells[drvCell.OwningColumn.Name].FormattedValue;
                                                        // Styles are cloned before their alignment changes,
                                                        // so the shared ST_* objects used by other cells
                                                        // stay as they are.
                                                        XLStyle centerStyle1 = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER.Clone();
                                                        centerStyle1.AlignHorz = XLAlignHorzEnum.Right;
                                                        XLStyle centerStyle2 = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER.Clone();
                                                        centerStyle2.AlignHorz = XLAlignHorzEnum.Right;
                                                        sheet[iFlexRowAdd, ioTip].Style = redak == false ? centerStyle1 : centerStyle2;
                                                        break;
                                                    case BibliotekaKlasa.EpDataTypes.DEC:
                                                        // Decimals are converted to numbers and take the
                                                        // grid column's own Format string, set on clones of
                                                        // the shared decimal styles.
                                                        value = BibliotekaKlasa.AspExt.AspToDecimal(drv.Cells[drvCell.OwningColumn.Name].FormattedValue);
                                                        XLStyle decStyle1 = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DECIMAL.Clone();
                                                        decStyle1.Format = drvCell.OwningColumn.DefaultCellStyle.Format;
                                                        XLStyle decStyle2 = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DECIMAL.Clone();
                                                        decStyle2.Format = drvCell.OwningColumn.DefaultCellStyle.Format;
                                                        sheet[iFlexRowAdd, ioTip].Style = redak == false ? decStyle1 : decStyle2;
                                                        break;
                                                }
                                            }
                                            else if (drvCell.OwningColumn.DefaultCellStyle.Tag is List<Color> && drvCell.ValueType == typeof(bool))
                                            {
                                                var val = BibliotekaKlasa.AspExt.AspToBoolean(drv.Cells[drvCell.OwningColumn.Name].FormattedValue);
                                                var valColors = drvCell.OwningColumn.DefaultCellStyle.Tag as List<Color>;
                                                var valColor = valColors[val ? 1 : 0];

                                                value = val ? BULLET_MARK : "";
                                                sheet[iFlexRowAdd, ioTip].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                                var valStyle = sheet[iFlexRowAdd, ioTip].Style.Clone();
                                                // The mark is bold with its font size raised by 1
                                                // and drawn in the chosen colour, on a clone so the
                                                // shared check-mark style keeps its font.
                                                valStyle.Font = new Font(valStyle.Font.FontFamily, valStyle.Font.Size + 1, FontStyle.Bold);
                                                valStyle.ForeColor = valColor;
                                                sheet[iFlexRowAdd, ioTip].Style = valStyle;

                                            }
                                            else if (drvCell.OwningColumn.DefaultCellStyle.Tag is List<Color>)
                                            {
                                                // For other columns the integer value indexes the
                                                // colour list directly: 0 picks entry 0 with no
                                                // mark, and 2 picks entry 2 with a mark. A value
                                                // with no entry throws, and the cell catch below
                                                // shows the error and ends the export with false.
                                                var val = BibliotekaKlasa.AspExt.AspToInt32(drv.Cells[drvCell.OwningColumn.Name].FormattedValue);
                                                var valColors = drvCell.OwningColumn.DefaultCellStyle.Tag as List<Color>;
                                                var valColor = valColors[val];

                                                value = val > 0 ? BULLET_MARK : "";
                                                sheet[iFlexRowAdd, ioTip].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                                var valStyle = sheet[iFlexRowAdd, ioTip].Style.Clone();
                                                valStyle.Font = new Font(valStyle.Font.FontFamily, valStyle.Font.Size + 1, FontStyle.Bold);
                                                valStyle.ForeColor = valColor;
                                                sheet[iFlexRowAdd, ioTip].Style = valStyle;

                                            }
                                            else if (drvCell.OwningColumn.DefaultCellStyle.Tag is BibliotekaKlasa.EpH_ColorItemList)
                                            {
                                                var val = BibliotekaKlasa.AspExt.AspToInt32(drv.Cells[drvCell.OwningColumn.Name].FormattedValue);
                                                var valColors = drvCell.OwningColumn.DefaultCellStyle.Tag as BibliotekaKlasa.EpH_ColorItemList;
                                                // EpH_GetItem picks the colour item for the value;
                                                // as with the colour list, only values above 0 show
                                                // a mark.
                                                var valColor = valColors.EpH_GetItem(val);

                                                value = val > 0 ? BULLET_MARK : "";
                                                sheet[iFlexRowAdd, ioTip].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                                var valStyle = sheet[iFlexRowAdd, ioTip].Style.Clone();
                                                valStyle.Font = new Font(valStyle.Font.FontFamily, valStyle.Font.Size + 1, FontStyle.Bold);
                                                valStyle.ForeColor = valColor.ItemColor;
                                                sheet[iFlexRowAdd, ioTip].Style = valStyle;

                                                if (valColor.ItemColorTextAsToolTip)
                                                {
                                                    // Reset for each cell so a header text from an
                                                    // earlier column never lands in this comment.
                                                    alternateHeaderText = "";
                                                    if (drvCell.OwningColumn.HeaderCell is BibliotekaKlasa.IEpDGV_ColumnHeaderCell)
                                                    {
                                                        alternateHeaderText = ((BibliotekaKlasa.IEpDGV_ColumnHeaderCell)drvCell.OwningColumn.HeaderCell).EpAlternateHeaderText;
                                                    }
                                                    var toolTipStatus = valColor.ItemColorText.ToString();
                                                    if (!BibliotekaKlasa.EpExtendedMethodes.EpH_IsNullOrWhiteSpace(toolTipStatus))
                                                    {
                                                        // Same sizing as the header comments: a one-line
                                                        // text gives lines = 2 and a height of 2 * 220 + 320
                                                        // = 760.
                                                        int lines = toolTipStatus.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None).Count() + 1;

                                                        // add a comment to a cell
                                                        sheet.Comments.Add(iFlexRowAdd, ioTip, alternateHeaderText, toolTipStatus, true);
                                                        // The comment sits on the data cell itself at
                                                        // iFlexRowAdd, ioTip and carries the column's
                                                        // alternate header text and the colour item's text;
                                                        // it is resized as the last entry of the collection.
                                                        sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle = new System.Drawing.Rectangle(sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle.X, sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle.Y, 5000, (lines * 220) + 320);
                                                    }

                                                }
                                            }
                                            else if (drvCell.OwningColumn.DefaultCellStyle.Tag is BibliotekaKlasa.EpH_ExportToAnyTagState)
                                            {
                                                switch ((BibliotekaKlasa.EpH_ExportToAnyTagState)drvCell.OwningColumn.DefaultCellStyle.Tag)
                                                {
                                                    // Blank text in a string-formatted cell is written
                                                    // as an empty cell instead of the converted number;
                                                    // non-blank text is converted again.
                                                    case BibliotekaKlasa.EpH_ExportToAnyTagState.DECIMAL:
                                                        value = BibliotekaKlasa.AspExt.AspToDecimal(drv.Cells[drvCell.OwningColumn.Name].FormattedValue);

                                                        try
                                                        {
                                                            if (drvCell.FormattedValueType == typeof(string))
                                                            {
                                                                if (BibliotekaKlasa.EpExtendedMethodes.EpH_IsNullOrWhiteSpace(drv.Cells[drvCell.OwningColumn.Name].FormattedValue.ToString()))
                                                                {
                                                                    value = "";
                                                                }
                                                                else
                                                                {
                                                                    value = BibliotekaKlasa.AspExt.AspToDecimal(drv.Cells[drvCell.OwningColumn.Name].FormattedValue);
                                                                }
                                                            }
                                                        }
                                                        catch { }
                                                        // The number style is cloned and given the grid
                                                        // column's Format string, so the shared style keeps
                                                        // its own format.
                                                        sheet[iFlexRowAdd, ioTip].Style = redak == false ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                                        XLStyle rightStyle = sheet[iFlexRowAdd, ioTip].Style.Clone();
                                                        rightStyle.Format = drvCell.OwningColumn.DefaultCellStyle.Format;
                                                        sheet[iFlexRowAdd, ioTip].Style = rightStyle;
                                                        break;

                                                    // Same blank handling as DECIMAL, with integer
                                                    // conversion.
                                                    case BibliotekaKlasa.EpH_ExportToAnyTagState.INT:
                                                        value = BibliotekaKlasa.AspExt.AspToInt32(drv.Cells[drvCell.OwningColumn.Name].FormattedValue);

                                                        try
                                                        {
                                                            if (drvCell.FormattedValueType == typeof(string))
                                                            {
                                                                if (BibliotekaKlasa.EpExtendedMethodes.EpH_IsNullOrWhiteSpace(drv.Cells[drvCell.OwningColumn.Name].FormattedValue.ToString()))
                                                                {
                                                                    value = "";
                                                                }
                                                                else
                                                                {
                                                                    value = BibliotekaKlasa.AspExt.AspToInt32(drv.Cells[drvCell.OwningColumn.Name].FormattedValue);
                                                                }
                                                            }
                                                        }
                                                        catch { }
                                                        sheet[iFlexRowAdd, ioTip].Style = redak == false ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                                        XLStyle rightStyle1 = sheet[iFlexRowAdd, ioTip].Style.Clone();
                                                        rightStyle1.Format = drvCell.OwningColumn.DefaultCellStyle.Format;
                                                        sheet[iFlexRowAdd, ioTip].Style = rightStyle1;
                                                        break;

                                                    // Integer flag column: in a string-formatted cell, 0
                                                    // and 1 become the captions with keys 350 and 139,
                                                    // blank text becomes an empty cell, and any other
                                                    // number keeps its integer value.
                                                    case BibliotekaKlasa.EpH_ExportToAnyTagState.BOLCOL:
                                                        value = BibliotekaKlasa.AspExt.AspToInt32(drv.Cells[drvCell.OwningColumn.Name].FormattedValue);
                                                        try
                                                        {
                                                            if (drvCell.FormattedValueType == typeof(string))
                                                            {
                                                                if (BibliotekaKlasa.EpExtendedMethodes.EpH_IsNullOrWhiteSpace(drv.Cells[drvCell.OwningColumn.Name].FormattedValue.ToString()))
                                                                {
                                                                    value = "";
                                                                }
                                                                else
                                                                {
                                                                    int ituDaNe = BibliotekaKlasa.AspExt.AspToInt32(drv.Cells[drvCell.OwningColumn.Name].FormattedValue);
                                                                    if (ituDaNe == 0)
                                                                    {
                                                                        value = BazneKlase.BazneFunkcije.bfMojCaption("350");
                                                                    }
                                                                    else if (ituDaNe == 1)
                                                                    {
                                                                        value = BazneKlase.BazneFunkcije.bfMojCaption("139");
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        catch { }
                                                        // Centered, with the column's Format set on a clone
                                                        // of the shared style.
                                                        sheet[iFlexRowAdd, ioTip].Style = redak == false ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER;
                                                        XLStyle centerStyleFormat = sheet[iFlexRowAdd, ioTip].Style.Clone();
                                                        centerStyleFormat.Format = drvCell.OwningColumn.DefaultCellStyle.Format;
                                                        sheet[iFlexRowAdd, ioTip].Style = centerStyleFormat;
                                                        break;
                                                }
                                            }

                                        }//obicno ispitivanje tipova podataka u dgv ekvivalentu
                                        else if (drvCell.ValueType == typeof(System.Int16))
                                        {
                                            // Without a tag the cell's value type decides; Int16,
                                            // Int32 and Int64 are written as numbers with the
                                            // number style.
                                            value = BibliotekaKlasa.AspExt.AspToInt16(drv.Cells[drvCell.OwningColumn.Name].FormattedValue);

                                            sheet[iFlexRowAdd, ioTip].Style = redak == false ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                        }
                                        else if (drvCell.ValueType == typeof(System.Int32))
                                        {
                                            value = BibliotekaKlasa.AspExt.AspToInt32(drv.Cells[drvCell.OwningColumn.Name].FormattedValue);

                                            sheet[iFlexRowAdd, ioTip].Style = redak == false ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                        }
                                        else if (drvCell.ValueType == typeof(System.Int64))
                                        {
                                            value = BibliotekaKlasa.AspExt.AspToInt64(drv.Cells[drvCell.OwningColumn.Name].FormattedValue);

                                            sheet[iFlexRowAdd, ioTip].Style = redak == false ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                        }
                                        else if (drvCell.ValueType == typeof(System.DateTime))
                                        {
                                            DateTime dtVrijednost = BibliotekaKlasa.AspExt.AspToDateTime(drv.Cells[drvCell.OwningColumn.Name].FormattedValue);
                                            // Dates before year 1900, such as a default DateTime
                                            // of year 1, are written as empty; other dates are
                                            // written as dd.MM.yyyy text rather than as date
                                            // values.
                                            value = dtVrijednost.Date.Year < 1900 ? "" : dtVrijednost.Date.ToString("dd.MM.yyyy");

                                            sheet[iFlexRowAdd, ioTip].Style = redak == false ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATE : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATE;
                                        }
                                        else if (drvCell.ValueType == typeof(System.Decimal))
                                        {
                                            value = BibliotekaKlasa.AspExt.AspToDecimal(drv.Cells[drvCell.OwningColumn.Name].FormattedValue);

                                            try
                                            {
                                                // As with tagged decimals, blank string-formatted
                                                // cells stay empty.
                                                if (drvCell.FormattedValueType == typeof(string))
                                                {
                                                    if (BibliotekaKlasa.EpExtendedMethodes.EpH_IsNullOrWhiteSpace(drv.Cells[drvCell.OwningColumn.Name].FormattedValue.ToString()))
                                                    {
                                                        value = "";
                                                    }
                                                    else
                                                    {
                                                        value = BibliotekaKlasa.AspExt.AspToDecimal(drv.Cells[drvCell.OwningColumn.Name].FormattedValue);
                                                    }
                                                }
                                            }
                                            catch { }

                                            sheet[iFlexRowAdd, ioTip].Style = redak == false ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DECIMAL : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DECIMAL;

                                        }
                                        else if (drvCell.ValueType == typeof(System.Boolean))
                                        {
                                            var valueBool = BibliotekaKlasa.AspExt.AspToBoolean(drv.Cells[drvCell.OwningColumn.Name].FormattedValue);

                                            // True writes CHECK_MARK and false an empty cell.
                                            value = BibliotekaKlasa.AspExt.AspToBoolean(valueBool) ? CHECK_MARK : "";

                                            sheet[iFlexRowAdd, ioTip].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                        }
                                        else if (drvCell.ValueType == typeof(Image))
                                        {
                                            Image imageColGalley = null;
                                            value = "";

                                            try
                                            {
                                                // Column data is looked up by sheet column index,
                                                // which relies on EpH_COLUMNS_DATA listing exactly
                                                // the visible columns in grid order.
                                                var colData = EpH_COLUMNS_DATA[ioTip];
                                                // Uses the cell's own image, or the image set on its
                                                // image column when the cell has none.
                                                imageColGalley = (drv.Cells[drvCell.OwningColumn.Name].FormattedValue as Image) ?? ((DataGridViewImageColumn)drv.Cells[drvCell.OwningColumn.Name].OwningColumn).Image;
                                                // The image is fitted to the column width converted
                                                // from twips to pixels and a height of 20; any
                                                // failure in this block leaves the cell empty.
                                                int imageCOLOUMN_WIDTH = C1XLBook.TwipsToPixels(colData.COLUMN_WIDTH);
                                                int imageCOLOUMN_HEIGHT = 20;
                                                int widthResult = 0;
                                                int heigthResult = 0;

                                                imageColGalley = BibliotekaKlasa.EpH_GraphicsUtil.EpH_LoadAndResizeImage(imageColGalley, imageCOLOUMN_WIDTH, imageCOLOUMN_HEIGHT, ref widthResult, ref heigthResult);

                                                // The resized image itself becomes the cell value.
                                                value = imageColGalley;
                                            }
                                            catch { }

                                            sheet[iFlexRowAdd, ioTip].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                        }
                                        else
                                        {
                                            // Any other value type keeps the formatted text with
                                            // the text style.
                                            sheet[iFlexRowAdd, ioTip].Style = redak == false ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_T : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_T;
                                        }



                                        if (showDetail)
                                        {
                                            XLStyle boldStyle = sheet[iFlexRowAdd, ioTip].Style.Clone();
                                            boldStyle.Font = new Font(boldStyle.Font.FontFamily, boldStyle.Font.Size, FontStyle.Bold);
                                            boldStyle.BackColor = rowType == 100 ? EpH_C1_Helper.EpH_StylesUNI.ST_TOP_GRP.BackColor : EpH_C1_Helper.EpH_StylesUNI.ST_TOP1_GRP.BackColor;
                                            sheet[iFlexRowAdd, ioTip].Style = boldStyle;
                                        }
                                    }
                                    else
                                    {
                                        // Unmapped cells of type 2 rows still take a sheet column,
                                        // left empty, so later cells in the row keep their
                                        // positions.
                                        value = "";
                                    }

                                    sheet[iFlexRowAdd, ioTip].Value = value;

                                    // Advances only after a visible cell is written, since hidden
                                    // cells continue before this point.
                                    ioTip++;
                                }//try
                                catch (Exception ex)
                                {
                                    // One failing cell stops the whole export: the message is
                                    // shown and false is returned, and the finally block still
                                    // raises the stop event.
                                    Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(ex.Message);
                                    return false;
                                }

                            }//for each ćeliju u redu
                            // The next grid row goes one sheet row lower, starting again at column
                            // 0.
                            iFlexRowAdd++;
                            ioTip = 0;
                        }//for each red


                        iFlexRow = iFlexRowAdd;
                        iFlexRowAdd = 0;
                        ioTip = 0;

                        int cellIndex = 0;


                        // Sizes every header row; here that is only row 0, since iFlexColAdd is 0
                        // and one header row is set.
                        for (int iRedniBroj = iFlexColAdd; iRedniBroj <= iFlexColAdd + (SET_HEADER_ROW_COUNT - 1); iRedniBroj++)
                        {
                            // Height is in twips, 20 per point, so 23 becomes 460.
                            sheet.Rows[iRedniBroj].Height = HIGHT * 20;
                        }


                        BibliotekaKlasa.EpH_DGV_Columns_Data cData = null;
                        XLCellRange range = null;
                        string text = "";


                        int increase = 0;
                        // Header row: one cell per column data entry, written after the data. Cell
                        // i heads sheet column i, which lines up with the data only when the list
                        // holds the visible columns in grid order.
                        foreach (BibliotekaKlasa.EpH_DGV_Columns_Data loop in EpH_COLUMNS_DATA)
                        {
                            cData = loop;
                            increase = 0;
                            // An alternate header text, when not blank, replaces the grid header
                            // text.
                            text = BibliotekaKlasa.EpExtendedMethodes.EpH_IsNullOrWhiteSpace(cData.COLUMN_ALTERNATE_HEADER_TEXT) ? cData.COLUMN_HEADER_TEXT : cData.COLUMN_ALTERNATE_HEADER_TEXT;
                            var headerStyle = GetHeaderStyle(cData.COLUMN_INDEX, workbook);
                            sheet[0 + increase, cellIndex].Style = headerStyle;
                            sheet[0 + increase, cellIndex].Value = text;
                            // Column width comes from the column data, in the same twip units that
                            // the image branch converts with TwipsToPixels.
                            sheet.Columns[cellIndex].Width = cData.COLUMN_WIDTH;
                            cellIndex++;
                        }

                        //page setup, da što manje traka na štampi
                        XLPrintSettings xlps = workbook.Sheets[0].PrintSettings;

                        // Print setup for the single sheet: black and white, two copies, 1.0 top
                        // and bottom margins, no side margins, portrait, centered across the page.
                        xlps.BlackAndWhite = true;
                        xlps.Copies = 2;
                        xlps.MarginTop = 1.0;
                        xlps.MarginBottom = 1.0;
                        xlps.MarginLeft = 0.0;
                        xlps.MarginRight = 0.0;
                        xlps.Landscape = false;
                        xlps.CenterHorizontal = true;
                        #endregion
                        #endregion


                        bool showDialogSuccess = true;

                        using (SaveFileDialog SaveFileDialog = new SaveFileDialog())
                        {


                            SaveFileDialog.InitialDirectory = EpH_ExportToAny.PUTANJA_ZA_EXPORT;
                            // Suggested name is the handler's file name, a dash and the current
                            // time stamp; the stamp goes through the same cleaning call and "_"
                            // replacement as the sheet and file names.
                            SaveFileDialog.FileName = eh_args.EpH_FILE_NAME + " - " + BibliotekaKlasa.EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), "_");

                            // Appended to the suggested name when the file is saved without a
                            // dialog.
                            string checkExtension = ".xlsx";
                            if (!showDialogSuccess)
                            {
                                SaveFileDialog.Filter = "Excel|*.xls|Excel 2010|*.xlsx";
                                checkExtension = ".xls";
                            }
                            else
                            {
                                SaveFileDialog.Filter = "Excel 2010|*.xlsx";
                            }
                            SaveFileDialog.FilterIndex = 1;

                            // Three save paths. With EpH_BezOtvaranjaExportovanogDokumenta the
                            // user picks a path and nothing is opened. Otherwise
                            // EpH_OpenExcelAutomatically saves straight into the export folder and
                            // opens the file. Otherwise the user picks a path and is then asked
                            // whether to open it.
                            if (eh_args.EpH_BezOtvaranjaExportovanogDokumenta)
                            {
                                // Cancelling saves nothing, yet the method still ends with retVal
                                // true and an empty pFILE_NAME.
                                if (SaveFileDialog.ShowDialog() == DialogResult.OK)
                                {
                                    try
                                    {
                                        workbook.Save(SaveFileDialog.FileName);
                                        pFILE_NAME = SaveFileDialog.FileName;
                                    }
                                    catch (Exception exi)
                                    {
                                        // This exact exception message gets a dedicated info text
                                        // with key 6829, and every other save error shows its own
                                        // message; both end the export with false.
                                        if (exi.Message == "Failed to create storage file.")
                                        {
                                            Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                                            return false;
                                        }
                                        Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(exi.Message);
                                        return false;
                                    }
                                }
                            }
                            else
                            {
                                if (eh_args.EpH_OpenExcelAutomatically)
                                {
                                    try
                                    {
                                        // No dialog is shown here; its FileName only supplies the
                                        // suggested name, giving export folder + \ + name + .xlsx.
                                        string nameWithPath = EpH_ExportToAny.PUTANJA_ZA_EXPORT + @"\" + SaveFileDialog.FileName + checkExtension;

                                        workbook.Save(nameWithPath);
                                        pFILE_NAME = nameWithPath;

                                        // The saved file is opened right away, with no question
                                        // asked.
                                        BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(nameWithPath);
                                    }
                                    catch (Exception exi)
                                    {
                                        // Same error handling as the dialog save above.
                                        if (exi.Message == "Failed to create storage file.")
                                        {
                                            Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                                            return false;
                                        }
                                        Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(exi.Message);
                                        return false;
                                    }
                                }
                                else
                                {
                                    if (SaveFileDialog.ShowDialog() == DialogResult.OK)
                                    {
                                        try
                                        {
                                            workbook.Save(SaveFileDialog.FileName);
                                            pFILE_NAME = SaveFileDialog.FileName;
                                        }
                                        catch (Exception exi)
                                        {
                                            if (exi.Message == "Failed to create storage file.")
                                            {
                                                Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                                                return false;
                                            }
                                            Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(exi.Message);
                                            return false;
                                        }

                                        // After a dialog save the user decides whether to open the
                                        // file; declining shows a message built from texts 4 and
                                        // 4389.
                                        if (Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziDialogPitanjeDaNe(BazneFunkcije.dajTextPoruke("6915")) == DialogResult.Yes)
                                        {
                                            BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(SaveFileDialog.FileName);
                                        }
                                        else
                                        {
                                            BazneKlase.EpUtil.EpMessageBox.Show(BazneFunkcije.dajTextPoruke("4"), BazneFunkcije.dajTextPoruke("4389"), true, BazneKlase.EpUtil.EpMessageBoxType.OK, BazneKlase.EpUtil.EpMessageBoxIcon.Asterisk);
                                        }
                                    }
                                }
                            }
                        }


                        // Reached after every save path that did not return early, including a
                        // cancelled dialog.
                        retVal = true;

                    }

                }
                catch (Exception ex)
                {
                    // Any exception not handled further in shows its message, and retVal stays
                    // false.
                    Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(ex.Message);
                }
                finally
                {

                    // Runs on every exit from the try, including early returns. It passes a
                    // failure flag (the inverse of retVal) and the saved path, or empty text when
                    // nothing was saved.
                    OnEpH_StopExport(new object(), new BibliotekaKlasa.EpH_StopExportEventArgs(!retVal, pFILE_NAME));

                }

                return retVal;
                #endregion
            }



        }//end of class
    }
}
