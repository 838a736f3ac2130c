/*
 * Builds an Excel workbook with one sheet per grid supplied by an export event handler, then saves
 * it and can open it. The start-export event fills its args with a sheet list, optional sheet
 * names, column data and header settings. Each sheet then gets header-cell comments, data rows
 * formatted by each column's DefaultCellStyle.Tag or ValueType, optional group header rows with
 * outline levels, and an optional totals row from a second event. The header row is written last,
 * on row 0. Print settings go on the first sheet, and the file is saved either through a dialog or
 * directly into the export folder. The stop-export event fires from the outer finally with the
 * failure flag and the saved path.
 */
using System;
using System.Collections.Generic;
using C1.C1Excel;
//=========================================================================
using BazneKlase;
using BazneKlase.EpUtil;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using BibliotekaKlasa;
using Europos.Windows.Controls.HubieDialogs;

namespace SolreNo.UI.Stampa
{
    public partial class EpH_ExportToAny
    {
        public partial class EpH_ExcelExports : IEpH_ExportEventHelper
        {

            /// <summary>
            /// Returns true once every sheet is built and the save stage finishes without an
            /// exception. Returns false when any cell, save or setup step throws. A cancelled save
            /// dialog still returns true, but the stop event then gets an empty path.
            /// </summary>
            public bool EpH_ExportExcel_UNI_DGV_MSL_RAW()
            {
                // exRET stays false until the save stage completes. The outer finally passes
                // !exRET to the stop event, so any early return or exception is reported as a
                // failed export.
                bool exRET;
                // Holds the path written by a successful Save, and stays empty otherwise. It is
                // handed to OnEpH_StopExport in the outer finally.
                string exFileExported;
                string exExcelSheetName;
                // Reused for each header-cell comment. It is declared outside the try so the sheet
                // loop can overwrite it column by column.
                string exColKomentar;
                /*  */
                exRET = false;
                exFileExported = "";
                exColKomentar = "";
                try
                {
                    int intColumnHeadersCount;
                    int intRowHeadersHeight;
                    int intStartHeadersRowIndex;
                    int intCurrentLastRow;
                    C1XLBook exWorkbook;
                    XLSheet exCurrentSheet;
                    int exCurrentColumnIndex;
                    EpH_StartExportEventArgs exEpH_StartExportEventArgs;
                    EpH_MultiSheetList exSheetsList;
                    List<EpH_DGV_Columns_Data> exColumnsData;
                    Object exValue;
                    XLCellRange exRange;
                    XLStyle exCellStyleForGroupping;
                    bool exIsBOLD;
                    List<Color> exLstCelColor;
                    Color exCelColor;
                    Int32 exValueIndex;
                    XLStyle exCellStyle_CheckMark;
                    EpH_ColorItemList exCelColorItemList;
                    EpH_ColorItem exCelColorItem;
                    String exColumnAlternateHeaderText;
                    String exCommentText;
                    XLStyle xExcelCellStyle;
                    DateTime exTempDate;
                    Boolean exCurrentValue;
                    Image exCurrentImage;
                    EpH_DGV_Columns_Data exColumnData;
                    int iWidthInPixels;
                    int iHeightInPixels;
                    int iImageInMaxWidth;
                    int iImageInMaxHeight;
                    Exception exException;
                    EpH_InitExportTotalEventArgs exEpH_InitExportTotalEventArgs;
                    Object exTotalValue;
                    DataGridViewColumn exDGV_Column_EpH_PrikaziMe;
                    String exHeaderText;
                    XLStyle exHeaderStyle;
                    EpH_DGV_GroupedRowItem exGroupedRowItem;
                    int exGroupColumnIndex;
                    int exBrojRedovaKomentara;
                    XLPrintSettings exPrintSettings;
                    bool exIsXlsx;
                    SaveFileDialog exSaveFile;
                    string fileExt;
                    String exFileToSave;

                    try
                    {
                        // Sheets are cleared right after creation, so the first sheet that exists
                        // is the one added for the first grid. Sheets.Count therefore equals the
                        // number of grids already exported.
                        exWorkbook = new C1XLBook();
                        exWorkbook.CompatibilityMode = CompatibilityMode.Excel2007;
                        exWorkbook.Sheets.Clear();
                        // These two values are only defaults handed to the start event. Each sheet
                        // reads them back from the event args, so a handler can change the number
                        // of header rows and their height.
                        intColumnHeadersCount = 1;
                        intRowHeadersHeight = 23;
                        // The handler of OnEpH_StartExport must fill EpH_DODATNI_PODACI,
                        // EpH_COLUMNS_DATA and EpH_GROUP_ROW_ITEM_LIST before the code below reads
                        // them. That is why this call comes before any sheet work.
                        exEpH_StartExportEventArgs = new EpH_StartExportEventArgs(EXPORT_TYPE,
                                                                                  EpH_ExportMethodName,
                                                                                  false,
                                                                                  null,
                                                                                  null,
                                                                                  NASLOV_IZVESTAJA,
                                                                                  "",
                                                                                  new List<string>(),
                                                                                  new List<EpH_DGV_Columns_Data>(),
                                                                                  DGV,
                                                                                  null,
                                                                                  intColumnHeadersCount,
                                                                                  intRowHeadersHeight,
                                                                                  new object[] { },
                                                                                  ",",
                                                                                  ",",
                                                                                  false,
                                                                                  true,
                                                                                  false,
                                                                                  false);
                        OnEpH_StartExport(new object(), exEpH_StartExportEventArgs);
                        // Loads the shared ST_* styles into this workbook. Every style assignment
                        // below reads them, so this call must come before the sheet loop.
                        EpH_C1_Helper.EpH_StylesUNI.GetStylesUNI(exWorkbook);
                        exExcelSheetName = "";
                        // Element 0 of the handler's object array must be an EpH_MultiSheetList.
                        // If the array is empty the indexing throws and the outer catch shows the
                        // message. If the element has another type, `as` yields null and no sheet
                        // is built, so exRET stays false.
                        exSheetsList = (((Object[])exEpH_StartExportEventArgs.EpH_DODATNI_PODACI)[0]) as EpH_MultiSheetList;
                        List<string> exLstSheetNames = new List<string>();
                        try
                        {
                            // Element 1 is optional. A missing element throws and the empty catch
                            // keeps the empty list, while an element of another type falls back to
                            // an empty list through `??`.
                            exLstSheetNames = ((Object[])exEpH_StartExportEventArgs.EpH_DODATNI_PODACI)[1] as List<string> ?? new List<string>();
                        }
                        catch { }
                        // With no sheet list, the code skips both the sheets and the save stage,
                        // and the method returns false.
                        if (exSheetsList != null)
                        {
                            foreach (EpH_MultiSheetObject exGrid in exSheetsList)
                            {
                                int grouping;
                                // Each sheet starts from EpH_DeepClone of the handler's column
                                // data. Columns found on this sheet are appended to that result,
                                // and it drives header text, widths and image sizing for this
                                // sheet only.
                                exColumnsData = exEpH_StartExportEventArgs.EpH_COLUMNS_DATA.EpH_DeepClone();

                                intColumnHeadersCount = exEpH_StartExportEventArgs.EpH_BrojRedovaZaglavlja;
                                intRowHeadersHeight = exEpH_StartExportEventArgs.EpH_RowZaglavljaHeight;
                                intStartHeadersRowIndex = 0;
                                // Data rows start directly below the header rows. With the default
                                // single header row, intCurrentLastRow is 1, and row 0 is left for
                                // the headers written at the end of the loop.
                                intCurrentLastRow = intStartHeadersRowIndex + intColumnHeadersCount;
                                exCurrentColumnIndex = 0;
                                exExcelSheetName = "";
                                // Explicit names take priority and are matched by position, using
                                // the count of sheets already added. For example, if the third
                                // grid has only two names, index 2 throws and the catch names the
                                // sheet "Sheet3".
                                if (exLstSheetNames.Count > 0)
                                {
                                    try
                                    {
                                        exExcelSheetName = exLstSheetNames[exWorkbook.Sheets.Count].ToString();
                                    }
                                    catch
                                    {
                                        exExcelSheetName = "Sheet" + (exWorkbook.Sheets.Count + 1);
                                    }
                                }
                                else
                                {
                                    // Without a names list, the grid's own SHEET_NAME is used. A
                                    // blank value falls back to "Sheet" plus the one-based
                                    // position of the new sheet.
                                    if (exGrid.SHEET_NAME.ToString().EpH_IsNullOrWhiteSpace())
                                    {
                                        exExcelSheetName = "Sheet" + (exWorkbook.Sheets.Count + 1);
                                    }
                                    else
                                    {
                                        exExcelSheetName = exGrid.SHEET_NAME.ToString();
                                    }
                                }
                                // Excel limits sheet names to 31 characters, so any longer name is
                                // cut to its first 30.
                                if (exExcelSheetName.Length > 30)
                                {
                                    exExcelSheetName = exExcelSheetName.Substring(0, 30);
                                }
                                exCurrentSheet = exWorkbook.Sheets.Add(exExcelSheetName);
                                // Applies to columns that never get a width. Every exported column
                                // is later given COLUMN_WIDTH in the header pass, which overrides
                                // this default.
                                exCurrentSheet.DefaultColumnWidth = 2000;
                                // Builds column data only when the handler supplied none. The list
                                // is filled from the visible columns of
                                // exSheetsList.SHEET_COLUMNS, so exColumnsData ends up in the same
                                // order as the visible cells written per row.
                                if (exColumnsData.Count == 0)
                                {
                                    if (exGrid != null)
                                    {
                                        foreach (DataGridViewColumn EpH_DGV_Column_EpH_PrikaziMe in exSheetsList.SHEET_COLUMNS)
                                        {
                                            exDGV_Column_EpH_PrikaziMe = EpH_DGV_Column_EpH_PrikaziMe;
                                            // Hidden columns are skipped before
                                            // exCurrentColumnIndex advances. This keeps comment
                                            // positions and the later header positions in step
                                            // with the visible data cells.
                                            if (!exDGV_Column_EpH_PrikaziMe.Visible)
                                                continue;

                                            exColumnsData.Add(new EpH_DGV_Columns_Data(exDGV_Column_EpH_PrikaziMe));
                                            if (exDGV_Column_EpH_PrikaziMe.HeaderCell is IEpDGV_ColumnHeaderCell)
                                            {
                                                // Only header cells implementing
                                                // IEpDGV_ColumnHeaderCell can carry a column
                                                // comment. Others just add their column data with no
                                                // note.
                                                exColKomentar = ((IEpDGV_ColumnHeaderCell)exDGV_Column_EpH_PrikaziMe.HeaderCell).EpKomentarKolone;
                                                if (!exColKomentar.EpH_IsNullOrWhiteSpace())
                                                {
                                                    // The comment box height grows with the number of
                                                    // lines. For example, text with two line breaks
                                                    // splits into 3 parts, giving 4, and a height of 4 *
                                                    // 220 + 320 = 1200 with a fixed width of 5000.
                                                    exBrojRedovaKomentara = exColKomentar.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None).Count() + 1;

                                                    // The comment is attached to the header row at the
                                                    // column's sheet position. The last entry in
                                                    // Comments is the one just added, which is why it is
                                                    // resized through Count - 1.
                                                    exCurrentSheet.Comments.Add(intStartHeadersRowIndex, exCurrentColumnIndex, exDGV_Column_EpH_PrikaziMe.HeaderText, exColKomentar, true);
                                                    exCurrentSheet.Comments[exCurrentSheet.Comments.Count - 1].TextBox.Rectangle = new System.Drawing.Rectangle(
                                                        exCurrentSheet.Comments[exCurrentSheet.Comments.Count - 1].TextBox.Rectangle.X,
                                                        exCurrentSheet.Comments[exCurrentSheet.Comments.Count - 1].TextBox.Rectangle.Y,
                                                        5000,
                                                        exBrojRedovaKomentara * 220 + 320);
                                                }
                                            }
                                            exCurrentColumnIndex++;
                                        }
                                    }

                                }

                                // Resets the per-row cursors before the data pass, because the
                                // column-comment pass above has advanced exCurrentColumnIndex past
                                // the last column.
                                exValue = null;
                                exIsBOLD = false;
                                exCurrentColumnIndex = 0;
                                grouping = 0;

                                // OutlinesBelow false puts the summary row of each outline group
                                // above its detail rows. This matches the group header rows
                                // written above their grouped rows.
                                exCurrentSheet.OutlinesBelow = false;
                                exCurrentSheet.OutlinesRight = true;

                                foreach (DataGridViewRow exRow in exGrid.SHEET_ROWS)
                                {
                                    // Grouping applies only when the handler supplied group items
                                    // and named a grouping column. Otherwise every grid row is
                                    // written as an ordinary data row.
                                    if (exEpH_StartExportEventArgs.EpH_GROUP_ROW_ITEM_LIST.Count > 0)
                                    {
                                        if (!exEpH_StartExportEventArgs.EpH_GROUP_ROW_ITEM_LIST.GROUPING_COLUMN_NAME.EpH_IsNullOrWhiteSpace())
                                        {
                                            // The grouping value is read from the formatted text
                                            // of the grouping column and converted to an int. It
                                            // selects both the outline level and the matching
                                            // group item.
                                            grouping = AspExt.AspToInt32(exRow.Cells[exEpH_StartExportEventArgs.EpH_GROUP_ROW_ITEM_LIST.GROUPING_COLUMN_NAME].FormattedValue);

                                            if (exEpH_StartExportEventArgs.EpH_GROUP_ROW_ITEM_LIST != null)
                                            {
                                                if (exEpH_StartExportEventArgs.EpH_GROUP_ROW_ITEM_LIST.Count > 0)
                                                {
                                                    // A grouping value of 100 or more gets no outline
                                                    // level from GetOutlineLevelByGroup. Smaller values
                                                    // set the level of the sheet row about to be
                                                    // written.
                                                    if (grouping < 100)
                                                    {
                                                        exCurrentSheet.Rows[intCurrentLastRow].OutlineLevel = exEpH_StartExportEventArgs.EpH_GROUP_ROW_ITEM_LIST.GetOutlineLevelByGroup(grouping);
                                                    }
                                                }
                                            }

                                            exGroupColumnIndex = 0;
                                            // Looks up the group item whose GROUP_INDEX equals
                                            // this row's grouping value. When there is no match, a
                                            // default-constructed item is used instead.
                                            exGroupedRowItem = EpExtendedMethodes.EpH_FirstOrDefault(exEpH_StartExportEventArgs.EpH_GROUP_ROW_ITEM_LIST,
                                                                                                    (x) => x.GROUP_INDEX == grouping,
                                                                                                    new EpH_DGV_GroupedRowItem());

                                            //red iznad grupisanih proizvoda
                                            if (exGroupedRowItem.GROUP_INDEX != 0)
                                            {
                                                exCurrentSheet[intCurrentLastRow, exGroupColumnIndex].Value = exGroupedRowItem.HEADER_TEXT + " : " + exRow.Cells[exGroupedRowItem.GROUPED_COLUMN_NAME].FormattedValue.ToString();
                                                // The merge covers column 0 through the last
                                                // exported column. With 5 columns in exColumnsData,
                                                // that is columns 0 to 4 on the current row.
                                                exRange = new XLCellRange(intCurrentLastRow, intCurrentLastRow, exGroupColumnIndex, exColumnsData.Count - 1);
                                                exCurrentSheet.MergedCells.Add(exRange);
                                                for (int h = 0; h <= exColumnsData.Count - 1; h++)
                                                {
                                                    // GROUP_INDEX 100 takes ST_TOP_GRP and every other
                                                    // index takes ST_TOP1_GRP. The style is set on each
                                                    // merged cell so the whole band looks uniform.
                                                    exCurrentSheet[intCurrentLastRow, h].Style = exGroupedRowItem.GROUP_INDEX == 100 ? EpH_C1_Helper.EpH_StylesUNI.ST_TOP_GRP : EpH_C1_Helper.EpH_StylesUNI.ST_TOP1_GRP;
                                                }
                                                intCurrentLastRow = intCurrentLastRow + 1;
                                                continue;
                                            }
                                        }
                                    }

                                    foreach (DataGridViewCell exCell in exRow.Cells)
                                    {
                                        try
                                        {
                                            // Hidden cells are skipped without advancing
                                            // exCurrentColumnIndex. This keeps each written cell
                                            // under the header produced for the same visible
                                            // column.
                                            if (!exCell.Visible)
                                                continue;

                                            // The default value is the cell's formatted text.
                                            // Branches below replace it with a typed value, a
                                            // mark, an image or an empty string. A Tag of an
                                            // unhandled type leaves this text with no style set.
                                            exValue = exRow.Cells[exCell.OwningColumn.Name].FormattedValue.ToString();

                                            // A column's DefaultCellStyle.Tag takes priority over
                                            // its ValueType. Tagged columns never reach the Int,
                                            // DateTime, Decimal, Boolean or Image branches further
                                            // down.
                                            if (exCell.OwningColumn.DefaultCellStyle.Tag != null)
                                            {
                                                if (exCell.OwningColumn.DefaultCellStyle.Tag is EpDataTypes)
                                                {
                                                    switch ((EpDataTypes)exCell.OwningColumn.DefaultCellStyle.Tag)
                                                    {
                                                        // EpTextCenter, EpDate and EpDateTime keep the raw
                                                        // formatted value and only choose a style. The date
                                                        // styles therefore apply to whatever value the
                                                        // grid's formatting produced.
                                                        case EpDataTypes.EpTextCenter:
                                                            exValue = exRow.Cells[exCell.OwningColumn.Name].FormattedValue;
                                                            exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style = (exIsBOLD == false) ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER;
                                                            break;
                                                        case EpDataTypes.EpDate:
                                                            exValue = exRow.Cells[exCell.OwningColumn.Name].FormattedValue;
                                                            exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style = (exIsBOLD == false) ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATE : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATE;
                                                            break;
                                                        case EpDataTypes.EpDateTime:
                                                            exValue = exRow.Cells[exCell.OwningColumn.Name].FormattedValue;
                                                            exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style = (exIsBOLD == false) ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATETIME : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATETIME;
                                                            break;
                                                        // Both centered styles are cloned before alignment
                                                        // is forced to Center. This way the shared ST_*
                                                        // objects loaded by GetStylesUNI are not changed.
                                                        case EpDataTypes.EpBoolCenter:
                                                            exValue = exRow.Cells[exCell.OwningColumn.Name].FormattedValue;
                                                            XLStyle exStyle_1 = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER.Clone();
                                                            exStyle_1.AlignHorz = XLAlignHorzEnum.Center;
                                                            XLStyle exStyle_2 = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER.Clone();
                                                            exStyle_2.AlignHorz = XLAlignHorzEnum.Center;
                                                            exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style = (exIsBOLD == false) ? exStyle_1 : exStyle_2;
                                                            break;
                                                        // Converts the value to decimal so Excel stores a
                                                        // number. It copies the grid column's Format string
                                                        // into a cloned decimal style, so the sheet uses the
                                                        // same number format as the grid.
                                                        case EpDataTypes.EpDecimal:
                                                            exValue = AspExt.AspToDecimal(exRow.Cells[exCell.OwningColumn.Name].FormattedValue);
                                                            XLStyle exStyle_3 = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DECIMAL.Clone();
                                                            exStyle_3.Format = exCell.OwningColumn.DefaultCellStyle.Format;
                                                            XLStyle exStyle_4 = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DECIMAL.Clone();
                                                            exStyle_4.Format = exCell.OwningColumn.DefaultCellStyle.Format;
                                                            exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style = (exIsBOLD == false) ? exStyle_3 : exStyle_4;
                                                            break;
                                                    }
                                                }
                                                else if (exCell.OwningColumn.DefaultCellStyle.Tag is List<Color> && exCell.ValueType == typeof(Boolean))
                                                {
                                                    exCurrentValue = AspExt.AspToBoolean(exRow.Cells[exCell.OwningColumn.Name].FormattedValue);
                                                    exLstCelColor = exCell.OwningColumn.DefaultCellStyle.Tag as List<Color>;
                                                    exCelColor = exLstCelColor[(exCurrentValue ? 1 : 0)];
                                                    exValue = exCurrentValue ? BULLET_MARK : "";
                                                    exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;

                                                    /*  */
                                                    exCellStyle_CheckMark = exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style.Clone();
                                                    exCellStyle_CheckMark.Font = new Font(exCellStyle_CheckMark.Font.FontFamily, exCellStyle_CheckMark.Font.Size + 1, FontStyle.Bold);
                                                    exCellStyle_CheckMark.ForeColor = exCelColor;
                                                    exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style = exCellStyle_CheckMark;
                                                }
                                                else if (exCell.OwningColumn.DefaultCellStyle.Tag is List<Color>)
                                                {
                                                    exValueIndex = AspExt.AspToInt32(exRow.Cells[exCell.OwningColumn.Name].FormattedValue);
                                                    exLstCelColor = exCell.OwningColumn.DefaultCellStyle.Tag as List<Color>;
                                                    exCelColor = exLstCelColor[exValueIndex];
                                                    exValue = exValueIndex > 0 ? BULLET_MARK : "";
                                                    exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;

                                                    /*  */
                                                    exCellStyle_CheckMark = exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style.Clone();
                                                    exCellStyle_CheckMark.Font = new Font(exCellStyle_CheckMark.Font.FontFamily, exCellStyle_CheckMark.Font.Size + 1, FontStyle.Bold);
                                                    exCellStyle_CheckMark.ForeColor = exCelColor;
                                                    exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style = exCellStyle_CheckMark;
                                                }
                                                else if (exCell.OwningColumn.DefaultCellStyle.Tag is EpH_ColorItemList)
                                                {
                                                    exValueIndex = AspExt.AspToInt32(exRow.Cells[exCell.OwningColumn.Name].FormattedValue);
                                                    exCelColorItemList = exCell.OwningColumn.DefaultCellStyle.Tag as EpH_ColorItemList;
                                                    // The integer value selects an item from
                                                    // EpH_ColorItemList. Any value greater than 0 shows
                                                    // BULLET_MARK in the item's color, using the same
                                                    // enlarged bold check-mark style as the
                                                    // list-of-colors branch.
                                                    exCelColorItem = exCelColorItemList.EpH_GetItem(exValueIndex);
                                                    exValue = exValueIndex > 0 ? BULLET_MARK : "";
                                                    exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                                    exCellStyle_CheckMark = exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style.Clone();
                                                    exCellStyle_CheckMark.Font = new Font(exCellStyle_CheckMark.Font.FontFamily, exCellStyle_CheckMark.Font.Size + 1, FontStyle.Bold);
                                                    exCellStyle_CheckMark.ForeColor = exCelColorItem.ItemColor;
                                                    exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style = exCellStyle_CheckMark;

                                                    /*  */
                                                    if (exCelColorItem.ItemColorTextAsToolTip)
                                                    {
                                                        /*  */
                                                        exColumnAlternateHeaderText = "";
                                                        if (exCell.OwningColumn.HeaderCell is IEpDGV_ColumnHeaderCell)
                                                        {
                                                            exColumnAlternateHeaderText = ((IEpDGV_ColumnHeaderCell)exCell.OwningColumn.HeaderCell).EpAlternateHeaderText;
                                                        }
                                                        /*  */
                                                        exCommentText = exCelColorItem.ItemColorText.ToString();
                                                        if (!exCommentText.EpH_IsNullOrWhiteSpace())
                                                        {
                                                            exBrojRedovaKomentara = exCommentText.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None).Count() + 1;
                                                            exCurrentSheet.Comments.Add(intCurrentLastRow, exCurrentColumnIndex, exColumnAlternateHeaderText, exCommentText, true);
                                                            exCurrentSheet.Comments[exCurrentSheet.Comments.Count - 1].TextBox.Rectangle = new System.Drawing.Rectangle(
                                                                exCurrentSheet.Comments[exCurrentSheet.Comments.Count - 1].TextBox.Rectangle.X,
                                                                exCurrentSheet.Comments[exCurrentSheet.Comments.Count - 1].TextBox.Rectangle.Y,
                                                                5000,
                                                                exBrojRedovaKomentara * 220 + 320);
                                                        }
                                                    }
                                                }
                                                else if (exCell.OwningColumn.DefaultCellStyle.Tag is EpH_ExportToAnyTagState)
                                                {
                                                    switch ((EpH_ExportToAnyTagState)exCell.OwningColumn.DefaultCellStyle.Tag)
                                                    {
                                                        // The value is first converted to decimal. When the
                                                        // formatted value is a blank string the cell is
                                                        // written as "" instead, so an empty grid cell stays
                                                        // empty in the sheet. The column's Format is then
                                                        // copied onto a clone of the number style.
                                                        case EpH_ExportToAnyTagState.EpNumberDecimal:
                                                            exValue = AspExt.AspToDecimal(exRow.Cells[exCell.OwningColumn.Name].FormattedValue);
                                                            try
                                                            {
                                                                if (exCell.FormattedValueType == typeof(String))
                                                                {
                                                                    if (exRow.Cells[exCell.OwningColumn.Name].FormattedValue.ToString().EpH_IsNullOrWhiteSpace())
                                                                    {
                                                                        exValue = "";
                                                                    }
                                                                    else
                                                                    {
                                                                        exValue = AspExt.AspToDecimal(exRow.Cells[exCell.OwningColumn.Name].FormattedValue);
                                                                    }
                                                                }
                                                            }
                                                            catch
                                                            {
                                                            }

                                                            exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style = (exIsBOLD == false) ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                                            xExcelCellStyle = exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style.Clone();
                                                            xExcelCellStyle.Format = exCell.OwningColumn.DefaultCellStyle.Format;
                                                            exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style = xExcelCellStyle;

                                                            break;
                                                        // Same flow as EpNumberDecimal but with Int32
                                                        // conversion: a blank formatted string becomes "",
                                                        // and the column's Format is applied through a
                                                        // cloned number style.
                                                        case EpH_ExportToAnyTagState.EpNumberInt32:
                                                            exValue = AspExt.AspToInt32(exRow.Cells[exCell.OwningColumn.Name].FormattedValue);
                                                            try
                                                            {
                                                                if (exCell.FormattedValueType == typeof(String))
                                                                {
                                                                    if (exRow.Cells[exCell.OwningColumn.Name].FormattedValue.ToString().EpH_IsNullOrWhiteSpace())
                                                                    {
                                                                        exValue = "";
                                                                    }
                                                                    else
                                                                    {
                                                                        exValue = AspExt.AspToInt32(exRow.Cells[exCell.OwningColumn.Name].FormattedValue);
                                                                    }
                                                                }
                                                            }
                                                            catch
                                                            {
                                                            }
                                                            exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style = (exIsBOLD == false) ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                                            xExcelCellStyle = exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style.Clone();
                                                            xExcelCellStyle.Format = exCell.OwningColumn.DefaultCellStyle.Format;
                                                            exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style = xExcelCellStyle;

                                                            break;
                                                        // Non-blank string values 0 and 1 are replaced by
                                                        // captions from bfMojCaption with codes "350" and
                                                        // "139". Any other integer stays numeric, and a
                                                        // blank value becomes "". The result is centered as
                                                        // text.
                                                        case EpH_ExportToAnyTagState.EpBoolAs01:
                                                            exValue = AspExt.AspToInt32(exRow.Cells[exCell.OwningColumn.Name].FormattedValue);
                                                            try
                                                            {
                                                                if (exCell.FormattedValueType == typeof(String))
                                                                {
                                                                    if (exRow.Cells[exCell.OwningColumn.Name].FormattedValue.ToString().EpH_IsNullOrWhiteSpace())
                                                                    {
                                                                        exValue = "";
                                                                    }
                                                                    else
                                                                    {
                                                                        exValueIndex = AspExt.AspToInt32(exRow.Cells[exCell.OwningColumn.Name].FormattedValue);
                                                                        if (exValueIndex == 0)
                                                                        {
                                                                            exValue = BazneFunkcije.bfMojCaption("350");
                                                                        }
                                                                        else if (exValueIndex == 1)
                                                                        {
                                                                            exValue = BazneFunkcije.bfMojCaption("139");
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            catch
                                                            {
                                                            }

                                                            exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style = (exIsBOLD == false) ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER;
                                                            xExcelCellStyle = exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style.Clone();
                                                            xExcelCellStyle.Format = exCell.OwningColumn.DefaultCellStyle.Format;
                                                            exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style = xExcelCellStyle;

                                                            break;
                                                        // Any other EpH_ExportToAnyTagState value keeps the
                                                        // formatted text and sets no style on the cell.
                                                        default:
                                                            break;
                                                    }
                                                }
                                            }
                                            else if (exCell.ValueType == typeof(Int16))
                                            {
                                                exValue = AspExt.AspToInt16(exRow.Cells[exCell.OwningColumn.Name].FormattedValue);
                                                exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style = (exIsBOLD == false) ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                            }
                                            else if (exCell.ValueType == typeof(Int32))
                                            {
                                                exValue = AspExt.AspToInt32(exRow.Cells[exCell.OwningColumn.Name].FormattedValue);
                                                exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style = (exIsBOLD == false) ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                            }
                                            else if (exCell.ValueType == typeof(Int64))
                                            {
                                                exValue = AspExt.AspToInt64(exRow.Cells[exCell.OwningColumn.Name].FormattedValue);
                                                exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style = (exIsBOLD == false) ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                            }
                                            else if (exCell.ValueType == typeof(DateTime))
                                            {
                                                // Any year before 1900 is written as an empty cell.
                                                // Other dates are written as the string
                                                // "dd.MM.yyyy", so the cell holds text shown with
                                                // the date style, not an Excel date value.
                                                exTempDate = AspExt.AspToDateTime(exRow.Cells[exCell.OwningColumn.Name].FormattedValue);
                                                exValue = (exTempDate.Date.Year < 1900) ? "" : exTempDate.Date.ToString("dd.MM.yyyy");
                                                exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style = (exIsBOLD == false) ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATE : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATE;
                                            }
                                            else if (exCell.ValueType == typeof(Decimal))
                                            {
                                                // Converted to decimal, except that a blank
                                                // formatted string is written as "" so empty amounts
                                                // do not appear as numbers. No column Format is
                                                // copied here, unlike the tagged decimal cases.
                                                exValue = AspExt.AspToDecimal(exRow.Cells[exCell.OwningColumn.Name].FormattedValue);
                                                try
                                                {
                                                    if (exCell.FormattedValueType == typeof(String))
                                                    {
                                                        if (exRow.Cells[exCell.OwningColumn.Name].FormattedValue.ToString().EpH_IsNullOrWhiteSpace())
                                                        {
                                                            exValue = "";
                                                        }
                                                        else
                                                        {
                                                            exValue = AspExt.AspToDecimal(exRow.Cells[exCell.OwningColumn.Name].FormattedValue);
                                                        }
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style = (exIsBOLD == false) ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DECIMAL : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DECIMAL;
                                            }
                                            else if (exCell.ValueType == typeof(Boolean))
                                            {
                                                // True becomes CHECK_MARK and false becomes an empty
                                                // cell. Both use ST_CHECK_MARK, and no color is
                                                // applied.
                                                exCurrentValue = AspExt.AspToBoolean(exRow.Cells[exCell.OwningColumn.Name].FormattedValue);
                                                exValue = AspExt.AspToBoolean(exCurrentValue) ? CHECK_MARK : "";
                                                exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                            }
                                            else if (exCell.ValueType == typeof(Image))
                                            {
                                                exCurrentImage = null;
                                                exValue = "";

                                                try
                                                {
                                                    // Image sizing needs this column's width from
                                                    // exColumnsData at the same visible position. If the
                                                    // position is out of range, or the image cannot be
                                                    // loaded, the empty catch leaves the cell as "".
                                                    exColumnData = exColumnsData[exCurrentColumnIndex];
                                                    // The cell's own image is used when its formatted
                                                    // value is an Image. Otherwise the owning
                                                    // DataGridViewImageColumn's Image is used.
                                                    exCurrentImage = (exRow.Cells[exCell.OwningColumn.Name].FormattedValue as Image) ?? ((DataGridViewImageColumn)exRow.Cells[exCell.OwningColumn.Name].OwningColumn).Image;

                                                    // The image is fitted into the column width,
                                                    // converted from twips to pixels, and a fixed height
                                                    // of 20 pixels. The resized image becomes the cell
                                                    // value.
                                                    iWidthInPixels = C1XLBook.TwipsToPixels(exColumnData.COLUMN_WIDTH);
                                                    iHeightInPixels = 20;

                                                    iImageInMaxWidth = 0;
                                                    iImageInMaxHeight = 0;

                                                    exCurrentImage = EpH_GraphicsUtil.EpH_LoadAndResizeImage(exCurrentImage, iWidthInPixels, iHeightInPixels, ref iImageInMaxWidth, ref iImageInMaxHeight);
                                                    exValue = exCurrentImage;
                                                }
                                                catch { }
                                                exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                            }
                                            else
                                            {
                                                // Any remaining type keeps the formatted text from
                                                // above and uses the plain text style.
                                                exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style = (exIsBOLD == false) ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_T : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_T;
                                            }

                                            if (exIsBOLD)
                                            {
                                                exCellStyleForGroupping = exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style.Clone();
                                                exCellStyleForGroupping.Font = new Font(exCellStyleForGroupping.Font.FontFamily, exCellStyleForGroupping.Font.Size, FontStyle.Bold);
                                                exCellStyleForGroupping.BackColor = (grouping == 100) ? EpH_C1_Helper.EpH_StylesUNI.ST_TOP_GRP.BackColor : EpH_C1_Helper.EpH_StylesUNI.ST_TOP1_GRP.BackColor;
                                                exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style = exCellStyleForGroupping;
                                            }

                                            // The value is written after every style branch,
                                            // because those branches may have replaced exValue
                                            // with a typed value, a mark, "" or an image.
                                            exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Value = exValue;
                                            exCurrentColumnIndex++;
                                        }
                                        catch (Exception ex)
                                        {
                                            // An exception in any cell shows its message and ends
                                            // the whole export with false. The outer finally still
                                            // raises the stop event and reports the failure.
                                            exException = ex;
                                            PorukaDlg.PrikaziGresku(exException.Message);
                                            return false;
                                        }
                                    }
                                    // Advances to the next sheet row after each grid row and
                                    // resets the column cursor. Group header rows do their own
                                    // advance before `continue`.
                                    intCurrentLastRow = intCurrentLastRow + 1;
                                    exCurrentColumnIndex = 0;
                                }
                                // Skips one more row, leaving a blank row between the last data
                                // row and the totals row.
                                intCurrentLastRow = intCurrentLastRow + 1;
                                exCurrentColumnIndex = 0;

                                //********************************************************************************************************
                                /*                                      ROW SUMIRANJE                                          */
                                exEpH_InitExportTotalEventArgs = new EpH_InitExportTotalEventArgs(false,
                                                                                                  null,
                                                                                                  null,
                                                                                                  new List<EpH_ExcelRange_Data>(),
                                                                                                  null,
                                                                                                  new Object[] { });

                                // The handler can cancel the totals row or supply a grid through
                                // EpH_DGV. Only row 0 of that grid is read. It can also add merged
                                // label ranges through EpH_RANGE_DATA.
                                OnEpH_InitExportTotal(new object(), exEpH_InitExportTotalEventArgs);


                                if (!exEpH_InitExportTotalEventArgs.EpH_Cancel)
                                {
                                    if (exEpH_InitExportTotalEventArgs.EpH_DGV != null)
                                    {
                                        try
                                        {
                                            if (exEpH_InitExportTotalEventArgs.EpH_DGV.DataSource != null)
                                            {
                                                // The totals row is written only when the supplied
                                                // grid has a data source and at least one row. Any
                                                // exception in this block is swallowed, so a failing
                                                // totals row never fails the export.
                                                if (exEpH_InitExportTotalEventArgs.EpH_DGV.Rows.Count > 0)
                                                {
                                                    exCurrentSheet.Rows[intCurrentLastRow].Height = 440;
                                                    foreach (DataGridViewColumn DGV_Column_EpH_PrikaziMe in exEpH_InitExportTotalEventArgs.EpH_DGV.Columns)
                                                    {
                                                        exDGV_Column_EpH_PrikaziMe = DGV_Column_EpH_PrikaziMe;

                                                        if (!exDGV_Column_EpH_PrikaziMe.Visible)
                                                            continue;

                                                        // Hidden columns and columns whose DataPropertyName
                                                        // contains "grouping", "group", "expand" or
                                                        // "visible" (checked case-insensitively) are skipped
                                                        // without advancing the column cursor. Totals line
                                                        // up with the data columns only when the remaining
                                                        // columns match the exported ones in order.
                                                        if (exDGV_Column_EpH_PrikaziMe.DataPropertyName.ToLower().Contains("grouping".ToLower()))
                                                        {
                                                            continue;
                                                        }

                                                        if (exDGV_Column_EpH_PrikaziMe.DataPropertyName.ToLower().Contains("group".ToLower()))
                                                        {
                                                            continue;
                                                        }

                                                        if (exDGV_Column_EpH_PrikaziMe.DataPropertyName.ToLower().Contains("expand".ToLower()))
                                                        {
                                                            continue;
                                                        }

                                                        if (exDGV_Column_EpH_PrikaziMe.DataPropertyName.ToLower().Contains("Visible".ToLower()))
                                                        {
                                                            continue;
                                                        }

                                                        exTotalValue = exEpH_InitExportTotalEventArgs.EpH_DGV[exDGV_Column_EpH_PrikaziMe.Index, 0].FormattedValue.ToString();
                                                        // A column tagged with any EpH_ExportToAnyTagState
                                                        // gets a decimal total, or "" when its formatted
                                                        // string is blank. It uses ST_TOTAL_D with a
                                                        // LightYellow back color and the column's Format
                                                        // copied onto a clone.
                                                        if (exDGV_Column_EpH_PrikaziMe.DefaultCellStyle.Tag is EpH_ExportToAnyTagState)
                                                        {
                                                            exTotalValue = AspExt.AspToDecimal(exEpH_InitExportTotalEventArgs.EpH_DGV.Rows[0].Cells[exDGV_Column_EpH_PrikaziMe.Index].FormattedValue);
                                                            EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D.BackColor = Color.LightYellow;
                                                            exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D;
                                                            exTotalValue = AspExt.AspToDecimal(exEpH_InitExportTotalEventArgs.EpH_DGV.Rows[0].Cells[exDGV_Column_EpH_PrikaziMe.Index].FormattedValue);
                                                            try
                                                            {
                                                                if (exEpH_InitExportTotalEventArgs.EpH_DGV.Rows[0].Cells[exDGV_Column_EpH_PrikaziMe.Index].FormattedValueType == typeof(String))
                                                                {
                                                                    if (exEpH_InitExportTotalEventArgs.EpH_DGV.Rows[0].Cells[exDGV_Column_EpH_PrikaziMe.Index].FormattedValue.ToString().EpH_IsNullOrWhiteSpace())
                                                                    {
                                                                        exTotalValue = "";
                                                                    }
                                                                    else
                                                                    {
                                                                        exTotalValue = AspExt.AspToDecimal(exEpH_InitExportTotalEventArgs.EpH_DGV.Rows[0].Cells[exDGV_Column_EpH_PrikaziMe.Index].FormattedValue);
                                                                    }
                                                                }
                                                            }
                                                            catch
                                                            {
                                                            }
                                                            EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D.BackColor = Color.LightYellow;
                                                            exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D;

                                                            xExcelCellStyle = exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style.Clone();
                                                            xExcelCellStyle.Format = exDGV_Column_EpH_PrikaziMe.DefaultCellStyle.Format;
                                                            exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style = xExcelCellStyle;
                                                        }
                                                        else
                                                        {
                                                            // Untagged totals are converted by ValueType.
                                                            // Integers use ST_TOTAL_N and decimals use
                                                            // ST_TOTAL_D. Boolean, DateTime and TimeSpan columns
                                                            // show an empty ST_TOTAL cell, and any other type
                                                            // keeps its formatted text.
                                                            if (exDGV_Column_EpH_PrikaziMe.ValueType == typeof(Int16))
                                                            {
                                                                exTotalValue = AspExt.AspToInt16(exEpH_InitExportTotalEventArgs.EpH_DGV.Rows[0].Cells[exDGV_Column_EpH_PrikaziMe.Index].FormattedValue);
                                                                exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_N;
                                                            }
                                                            else if (exDGV_Column_EpH_PrikaziMe.ValueType == typeof(Int32))
                                                            {
                                                                exTotalValue = AspExt.AspToInt32(exEpH_InitExportTotalEventArgs.EpH_DGV.Rows[0].Cells[exDGV_Column_EpH_PrikaziMe.Index].FormattedValue);
                                                                exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_N;
                                                            }
                                                            else if (exDGV_Column_EpH_PrikaziMe.ValueType == typeof(Int64))
                                                            {
                                                                exTotalValue = AspExt.AspToInt64(exEpH_InitExportTotalEventArgs.EpH_DGV.Rows[0].Cells[exDGV_Column_EpH_PrikaziMe.Index].FormattedValue);
                                                                exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_N;
                                                            }
                                                            else if (exDGV_Column_EpH_PrikaziMe.ValueType == typeof(Decimal))
                                                            {
                                                                exTotalValue = AspExt.AspToDecimal(exEpH_InitExportTotalEventArgs.EpH_DGV.Rows[0].Cells[exDGV_Column_EpH_PrikaziMe.Index].FormattedValue);
                                                                exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D;
                                                            }
                                                            else if (exDGV_Column_EpH_PrikaziMe.ValueType == typeof(Boolean))
                                                            {
                                                                exTotalValue = "";
                                                                exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                            }
                                                            else if (exDGV_Column_EpH_PrikaziMe.ValueType == typeof(DateTime))
                                                            {
                                                                exTotalValue = "";
                                                                exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                            }
                                                            else if (exDGV_Column_EpH_PrikaziMe.ValueType == typeof(TimeSpan))
                                                            {
                                                                exTotalValue = "";
                                                                exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                            }

                                                            else
                                                            {
                                                                exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                            }
                                                        }
                                                        exCurrentSheet[intCurrentLastRow, exCurrentColumnIndex].Value = exTotalValue;
                                                        exCurrentColumnIndex++;
                                                    }

                                                    exRange = null;
                                                    // Each handler-supplied range merges one span of the
                                                    // totals row and writes RANGE_TEXT in its first
                                                    // cell. ROW_FROM and ROW_TO are passed as the first
                                                    // and last column of that span.
                                                    if (exEpH_InitExportTotalEventArgs.EpH_RANGE_DATA.Count > 0)
                                                    {
                                                        foreach (EpH_ExcelRange_Data xRange in exEpH_InitExportTotalEventArgs.EpH_RANGE_DATA)
                                                        {
                                                            exRange = new XLCellRange(intCurrentLastRow, intCurrentLastRow, xRange.ROW_FROM, xRange.ROW_TO);
                                                            EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.Format = "";
                                                            EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.AlignHorz = XLAlignHorzEnum.Left;
                                                            exRange.Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                            exCurrentSheet.MergedCells.Add(exRange);
                                                            exCurrentSheet[intCurrentLastRow, xRange.ROW_FROM].Value = xRange.RANGE_TEXT;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Without handler ranges, column 0 of the totals row
                                                        // is overwritten with the label "Total :", replacing
                                                        // any total that was written there.
                                                        exRange = new XLCellRange(intCurrentLastRow, intCurrentLastRow, 0, 0);
                                                        EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.Format = "";
                                                        EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.AlignHorz = XLAlignHorzEnum.Left;
                                                        exRange.Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                        exCurrentSheet.MergedCells.Add(exRange);
                                                        exCurrentSheet[intCurrentLastRow, 0].Value = "Total :";
                                                    }
                                                }
                                            }
                                        }
                                        catch { }
                                        finally
                                        {
                                            // The totals row is counted even when it failed or was
                                            // skipped inside the try, so the row cursor always
                                            // moves past it.
                                            intCurrentLastRow = intCurrentLastRow + 1;
                                            exCurrentColumnIndex = 0;
                                        }
                                    }
                                }

                                /*                                      ROW SUMIRANJE                                          */
                                //********************************************************************************************************

                                exCurrentColumnIndex = 0;
                                // Header rows get their height only after the data is written.
                                // With the default 23, each of the intColumnHeadersCount rows
                                // starting at row 0 becomes 23 * 20 = 460 high.
                                for (int k = intStartHeadersRowIndex; k <= intStartHeadersRowIndex + (intColumnHeadersCount - 1); k++)
                                {
                                    exCurrentSheet.Rows[k].Height = intRowHeadersHeight * 20;
                                }
                                exHeaderText = "";
                                foreach (EpH_DGV_Columns_Data exColumnDataItem in exColumnsData)
                                {
                                    exColumnData = exColumnDataItem;
                                    // A non-blank alternate header text takes priority over the
                                    // column's header text. Columns are laid out left to right in
                                    // exColumnsData order, and each width is COLUMN_WIDTH, the
                                    // same value converted with TwipsToPixels for images.
                                    exHeaderText = exColumnData.COLUMN_ALTERNATE_HEADER_TEXT.EpH_IsNullOrWhiteSpace() ? exColumnData.COLUMN_HEADER_TEXT : exColumnData.COLUMN_ALTERNATE_HEADER_TEXT;
                                    // The header style is chosen by the column's original
                                    // COLUMN_INDEX, not by its position in the sheet.
                                    exHeaderStyle = EpH_ExportToAny.GetHeaderStyle(exColumnData.COLUMN_INDEX, exWorkbook);
                                    exCurrentSheet[intStartHeadersRowIndex, exCurrentColumnIndex].Style = exHeaderStyle;
                                    exCurrentSheet[intStartHeadersRowIndex, exCurrentColumnIndex].Value = exHeaderText;
                                    exCurrentSheet.Columns[exCurrentColumnIndex].Width = exColumnData.COLUMN_WIDTH;
                                    exCurrentColumnIndex++;
                                }
                            }

                            // Print settings are applied only to the first sheet: black and white,
                            // two copies, top and bottom margins of 1, no side margins, portrait,
                            // and centered horizontally.
                            exPrintSettings = exWorkbook.Sheets[0].PrintSettings;
                            exPrintSettings.BlackAndWhite = true;
                            exPrintSettings.Copies = 2;
                            exPrintSettings.MarginTop = 1d;
                            exPrintSettings.MarginBottom = 1d;
                            exPrintSettings.MarginLeft = 0d;
                            exPrintSettings.MarginRight = 0d;
                            exPrintSettings.Landscape = false;
                            exPrintSettings.CenterHorizontal = true;

                            exIsXlsx = true;
                            exSaveFile = new SaveFileDialog();
                            try
                            {
                                exSaveFile.InitialDirectory = PUTANJA_ZA_EXPORT;
                                // The suggested name is EpH_FILE_NAME, then " - ", then the
                                // current time in "dd.MM.yyyy HH:mm:ss" form. The time is passed
                                // through EpH_RemoveInvalidFilePathCharacters with "_" as the
                                // replacement argument, since characters such as the colons cannot
                                // appear in Windows file names.
                                exSaveFile.FileName = exEpH_StartExportEventArgs.EpH_FILE_NAME + " - " + EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), "_");
                                fileExt = ".xlsx";
                                if (!exIsXlsx)
                                {
                                    exSaveFile.Filter = "Excel|*.xls|Excel 2010|*.xlsx";
                                    fileExt = ".xls";
                                }
                                else
                                {
                                    exSaveFile.Filter = "Excel 2010|*.xlsx";
                                }
                                exSaveFile.FilterIndex = 1;
                                /*  */
                                if (exEpH_StartExportEventArgs.EpH_BezOtvaranjaExportovanogDokumenta)
                                {
                                    if (exSaveFile.ShowDialog() == DialogResult.OK)
                                    {
                                        try
                                        {
                                            exWorkbook.Save(exSaveFile.FileName);
                                            exFileExported = exSaveFile.FileName;
                                        }
                                        catch (Exception ex)
                                        {
                                            exException = ex;
                                            // A save exception with the message "Failed to create
                                            // storage file." shows the info text from code "6829"
                                            // instead of the raw error. Every other exception
                                            // shows its own message. Both end the export with
                                            // false.
                                            if (exException.Message == "Failed to create storage file.")
                                            {
                                                PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                                                return false;
                                            }
                                            PorukaDlg.PrikaziGresku(exException.Message);
                                            return false;
                                        }
                                    }
                                }
                                else
                                {
                                    // With EpH_OpenExcelAutomatically, no dialog is shown. The
                                    // file is saved as the export folder, then the suggested name,
                                    // then ".xlsx", and opened right after saving.
                                    if (exEpH_StartExportEventArgs.EpH_OpenExcelAutomatically)
                                    {
                                        try
                                        {
                                            exFileToSave = EpH_ExportToAny.PUTANJA_ZA_EXPORT + "\\" + exSaveFile.FileName + fileExt;
                                            exWorkbook.Save(exFileToSave);
                                            exFileExported = exFileToSave;
                                            BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(exFileToSave);
                                        }
                                        catch (Exception ex)
                                        {
                                            exException = ex;
                                            if (exException.Message == "Failed to create storage file.")
                                            {
                                                PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                                                return false;
                                            }
                                            PorukaDlg.PrikaziGresku(exException.Message);
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        // In the default mode the user picks the path. After a
                                        // successful save, a yes/no question decides whether the
                                        // file is opened; No shows an information message instead.
                                        if (exSaveFile.ShowDialog() == DialogResult.OK)
                                        {
                                            try
                                            {
                                                exWorkbook.Save(exSaveFile.FileName);
                                                exFileExported = exSaveFile.FileName;
                                            }
                                            catch (Exception ex)
                                            {
                                                exException = ex;
                                                if (exException.Message == "Failed to create storage file.")
                                                {
                                                    PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                                                    return false;
                                                }
                                                PorukaDlg.PrikaziGresku(exException.Message);
                                                return false;
                                            }

                                            if (PorukaDlg.PrikaziDialogPitanjeDaNe(BazneFunkcije.dajTextPoruke("6915")) == DialogResult.Yes)
                                            {
                                                BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(exSaveFile.FileName);
                                            }
                                            else
                                            {
                                                EpMessageBox.Show(BazneFunkcije.dajTextPoruke("4"),
                                                                  BazneFunkcije.dajTextPoruke("4389"),
                                                                  true,
                                                                  EpMessageBoxType.OK,
                                                                  EpMessageBoxIcon.Information);
                                            }
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                // The dialog is disposed in finally, so it is released on every
                                // path through the save stage, including the early returns after a
                                // failed save.
                                if (exSaveFile != null)
                                {
                                    exSaveFile.Dispose();
                                }
                            }
                            // Reached only when the save stage finished without returning early. A
                            // cancelled dialog also gets here, so the result is true even though
                            // no file path was recorded.
                            exRET = true;
                        }
                    }
                    catch (Exception exception)
                    {
                        // Errors that are not caught per cell or per save, such as a missing
                        // EpH_DODATNI_PODACI element, are shown to the user, and exRET stays
                        // false.
                        exException = exception;
                        PorukaDlg.PrikaziGresku(exException.Message);
                    }
                }
                finally
                {
                    /**/
                    OnEpH_StopExport(new object(), new EpH_StopExportEventArgs(!exRET, exFileExported));
                }
                // Returns false unless the sheet list existed and the save stage completed. The
                // stop event has already been raised by the finally.
                return exRET;
            }
        }
    }
}
