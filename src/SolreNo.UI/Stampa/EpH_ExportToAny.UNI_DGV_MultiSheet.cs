/*
 * Exports several DataGridView controls into one Excel workbook through the C1Excel library, one
 * sheet per grid, then saves it and may open it. The method first raises a start-export event, and
 * its handler supplies through the shared EpH_StartExportEventArgs the grids, optional tab names,
 * column layout, extra header lines, grouping rules and save flags. For each grid it writes the
 * data rows first and then a totals row supplied by a second event. Only after that does it fill
 * the company header, the title and the column-header block above the data. A stop-export event is
 * raised from the finally block on every exit, carrying the failure flag and the saved path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using BibliotekaKlasa;
using BazneKlase;
using System.Data;
using System.Drawing;
using BazneKlase.EpUtil;
using C1.C1Excel;

namespace SolreNo.UI.Stampa
{
    public partial class EpH_ExportToAny
    {
        public partial class EpH_ExcelExports : IEpH_ExportEventHelper
        {
            /// <summary>
            /// Returns true once the workbook is built and the chosen save path has finished
            /// without a reported error. A cell error or a save error shows a message and returns
            /// false. A cancelled save dialog still counts as success, with an empty file path.
            /// Every return sits inside the outer try, so OnEpH_StopExport in the finally block
            /// also runs for the early returns.
            /// </summary>
            public bool EpH_ExportExcel_UNI_DGV_MultiSheet()
            {
                // Stays false until the very end, so the finally block reports failure for every
                // early return and for every exception caught by the outer catch.
                bool Uspesno = false;
                // Stays empty when no file is written, for example when the user cancels the save
                // dialog; the stop-export event receives it as is.
                string ExportedFilePath = "";
                // Shared by the header-comment pass for every column of every grid; it is
                // overwritten before each use.
                string txtComment = "";

                try
                {
                    C1XLBook book = new C1XLBook();
                    // Sets the output format to the xlsx generation, which matches the single
                    // .xlsx filter and suffix used when saving.
                    book.CompatibilityMode = CompatibilityMode.Excel2007;
                    // Starts with no sheets, so book.Sheets.Count always equals the number of
                    // grids already exported; the tab-name lookup below uses it as an index.
                    book.Sheets.Clear();
                    // Number of column-header rows on each sheet. The handler can change it
                    // through EpH_BrojRedovaZaglavlja, which is read again for each grid.
                    int BrojZaglavlja = 1;
                    // Column-header row height in grid units; it is multiplied by 20 when applied
                    // to the sheet rows.
                    int RowZaglavljaHeight = 23;


                    // The start arguments carry empty defaults: no header lines, no column data,
                    // and an empty object[] as additional data. The start-event handler is
                    // expected to fill them. In particular, EpH_DODATNI_PODACI must hold the grid
                    // list at index 0, because indexing the empty default array throws and the
                    // outer catch then reports the error.
                    EpH_StartExportEventArgs SEEA = new EpH_StartExportEventArgs(EXPORT_TYPE, EpH_ExportMethodName, false,
                        null, null, EpH_ExportToAny.NASLOV_IZVESTAJA, "",
                        new List<string>(),
                        new List<EpH_DGV_Columns_Data>(),
                        DGV, null, BrojZaglavlja, RowZaglavljaHeight,
                        new object[] { }, ",", ",", false, true, false, false);

                    // Must run before anything reads SEEA. Every later setting, including the
                    // grids, tab names, columns, grouping, file name and save flags, comes from
                    // what the handler left in it.
                    OnEpH_StartExport(new object(), SEEA);


                    // Called once, before any ST_* style from EpH_StylesUNI is assigned to a cell
                    // on any sheet.
                    EpH_C1_Helper.EpH_StylesUNI.GetStylesUNI(book);

                    // Sheet name of the grid being processed; it is reset at the start of each
                    // grid.
                    string lextabName = "";

                    // Element 0 must be a List<DataGridView>. Any other type makes the as-cast
                    // yield null, and then no sheet is built at all.
                    List<DataGridView> ldgv = ((object[])SEEA.EpH_DODATNI_PODACI)[0] as List<DataGridView>;
                    List<string> ltabNames = new List<string>();
                    try
                    {
                        // Element 1 is optional. A missing element, a wrong type or a null all end
                        // in an empty list, and an empty list switches sheet naming to the grid's
                        // DefaultCellStyle.Tag.
                        ltabNames = ((object[])SEEA.EpH_DODATNI_PODACI)[1] as List<string> ?? new List<string>();
                    }
                    catch { }
                    if (ldgv != null)
                    {
                        // Each grid becomes its own sheet. All per-grid state (column list, row
                        // and column indexes, grouping predicate, header height) is set up again
                        // at the top of this loop.
                        foreach (DataGridView lDGV in ldgv)
                        {
                            // Cached predicate for looking up groups. The lambda captures the
                            // grouping variable itself, so the single delegate always compares
                            // against the current row's grouping value.
                            Func<EpH_DGV_GroupedRowItem, bool> lfunc = null;
                            int columnIndex = 0;
                            // Group number of the current data row; it stays 0 when no grouping is
                            // configured.
                            int grouping = 0;

                            // Deep clone, so that columns added for this grid when the handler
                            // supplied none do not go into the shared SEEA list and show up on
                            // later sheets.
                            List<EpH_DGV_Columns_Data> lclGVC = SEEA.EpH_COLUMNS_DATA.EpH_DeepClone();

                            string lcolumnHeaderName = "";

                            // Reset from the handler's value, because the variable is shared
                            // across loop iterations.
                            BrojZaglavlja = SEEA.EpH_BrojRedovaZaglavlja;
                            // Both branches of the conditional produce the grid's
                            // ColumnHeadersHeight. When the two values differ it takes the grid's
                            // value, and when they are equal they are the same number.
                            try { RowZaglavljaHeight = SEEA.EpH_RowZaglavljaHeight != lDGV.ColumnHeadersHeight ? lDGV.ColumnHeadersHeight : SEEA.EpH_RowZaglavljaHeight; }
                            catch { }

                            // Fixed first row for the extra header lines. Rows 0 to 2 hold the
                            // company name, address and place, row 3 stays empty and row 4 holds
                            // the title.
                            int HederLinijeRow = 5;
                            // The extra header lines plus one empty row that separates them from
                            // the column headers.
                            int RowDodatnihNazivaLinija = SEEA.EpH_REDOVI_ZAGLAVLJA.Count + 1;
                            int TotalHederLinijeRow = HederLinijeRow + RowDodatnihNazivaLinija;
                            // Worked example with zero-based sheet rows: two extra header lines
                            // give RowDodatnihNazivaLinija 3 and TotalHederLinijeRow 8, so the
                            // column headers start on row 8. With BrojZaglavlja 1, the first data
                            // row is 9.
                            int rowIndex = TotalHederLinijeRow + BrojZaglavlja;

                            // Title written to row 4. It is replaced by the tab name only when a
                            // name from ltabNames is actually taken.
                            lcolumnHeaderName = SEEA.EpH_FILE_NAME;

                            lextabName = "";
                            // A supplied tab-name list takes priority over the grid's own Tag for
                            // naming the sheet.
                            if (ltabNames.Count > 0)
                            {
                                try
                                {
                                    // book.Sheets.Count is this grid's zero-based position,
                                    // because one sheet is added per grid after the initial Clear.
                                    // With the names First and Second and three grids, the third
                                    // lookup is out of range, so the third sheet falls back to
                                    // Sheet3 and keeps the file name as its title.
                                    lextabName = ltabNames[book.Sheets.Count].ToString();
                                    lcolumnHeaderName = lextabName;
                                }
                                catch 
                                {
                                    lextabName = "Sheet" + (book.Sheets.Count + 1);
                                }
                            }
                            else
                            {
                                // Without a tab-name list, the grid's DefaultCellStyle.Tag names
                                // the sheet when it is not blank; otherwise the sheet is named
                                // Sheet plus its one-based position. The title in row 4 then
                                // remains EpH_FILE_NAME.
                                lextabName = (lDGV.DefaultCellStyle.Tag ?? "").ToString().EpH_IsNullOrWhiteSpace() ? "Sheet" + (book.Sheets.Count + 1) : lDGV.DefaultCellStyle.Tag.ToString();
                            }
                            // Keeps sheet names to at most 30 characters before the sheet is
                            // created with that name.
                            if (lextabName.Length>30)
                            {
                                lextabName = lextabName.Substring(0, 30);
                            }

                          
                            // Adding the sheet here raises book.Sheets.Count, so the next grid's
                            // index and fallback name move on by one.
                            XLSheet sheet = book.Sheets.Add(lextabName);
                            // Width for any column that is not set explicitly. The column-header
                            // pass later sets each layout column from COLUMN_WIDTH.
                            sheet.DefaultColumnWidth = 2000;





                            // Only when the handler supplied no column layout is it built here
                            // from the grid's visible columns, in the order of the Columns
                            // collection. Header comments are attached to the sheet in the same
                            // pass.
                            if (lclGVC.Count == 0)
                            {
                                if (lDGV != null)
                                {
                                    // Iterates lDGV.Columns, which is the same grid whose rows are
                                    // exported below.
                                    foreach (DataGridViewColumn col in lDGV.Columns)
                                    {
                                        // Hidden columns are skipped without advancing
                                        // columnIndex, so the sheet columns hold only the visible
                                        // columns, packed to the left.
                                        if (col.Visible == false) { continue; }

                                        lclGVC.Add(new EpH_DGV_Columns_Data(col));

                                        // Only header cells that implement IEpDGV_ColumnHeaderCell
                                        // can carry a column comment.
                                        if (col.HeaderCell is IEpDGV_ColumnHeaderCell)
                                        {
                                            // A non-blank EpKomentarKolone becomes an Excel cell
                                            // comment on the first column-header row.
                                            txtComment = (col.HeaderCell as IEpDGV_ColumnHeaderCell).EpKomentarKolone;
                                            if (!txtComment.EpH_IsNullOrWhiteSpace())
                                            {
                                                // The line count plus one drives the comment box
                                                // height. Text containing one line break splits into
                                                // 2 parts, giving 3, so the height is 3 * 220 + 320
                                                // = 980, with a fixed width of 5000.
                                                int commentRowCount = txtComment.Split(new string[] { Environment.NewLine, "\r", "\n" }, StringSplitOptions.None).Count() + 1;

                                                // The comment is placed on row TotalHederLinijeRow
                                                // at the column's packed position, with the grid
                                                // header text as its author.
                                                sheet.Comments.Add(TotalHederLinijeRow, columnIndex, col.HeaderText, txtComment, true);
                                                // The comment just added is the last one in the
                                                // collection. Its box keeps its X and Y position and
                                                // only receives the computed width and height.
                                                sheet.Comments.ElementAt(sheet.Comments.Count - 1).TextBox.Rectangle = new System.Drawing.Rectangle(
                                                    sheet.Comments.ElementAt(sheet.Comments.Count - 1).TextBox.Rectangle.X,
                                                    sheet.Comments.ElementAt(sheet.Comments.Count - 1).TextBox.Rectangle.Y,
                                                    5000,
                                                    (commentRowCount * 220) + 320);
                                            }
                                        }
                                        // Counts only the visible columns, matching the packed
                                        // sheet positions.
                                        columnIndex++;
                                    }
                                }
                            }


                            // Value written to the current cell. Depending on the branch below, it
                            // can be a string, a number or an Image.
                            object cellText = null;

                            Boolean boldStyle = false;




                            // Reset before the data rows, so the count from the comment pass does
                            // not carry into the first data row.
                            columnIndex = 0;

                            // Cleared so that a value from a previous grid cannot affect the first
                            // row of this one.
                            grouping = 0;



                            bool BELI_RED = false;
                            // Outline summary rows are placed above their detail rows, and summary
                            // columns to the right of the columns they group.
                            sheet.OutlinesBelow = false;
                            sheet.OutlinesRight = true;


                            // Data rows are written starting at rowIndex, below the header block.
                            // The header block itself is filled only after the data and totals are
                            // done.
                            foreach (DataGridViewRow row in lDGV.Rows)
                            {

                                // Grouping applies only when the handler supplied group items and
                                // named a grouping column. That column's formatted value is read
                                // as an integer group number for each row.
                                if (SEEA.EpH_GROUP_ROW_ITEM_LIST.Count > 0)
                                {
                                    if (!SEEA.EpH_GROUP_ROW_ITEM_LIST.GROUPING_COLUMN_NAME.EpH_IsNullOrWhiteSpace())
                                    {
                                        grouping = row.Cells[SEEA.EpH_GROUP_ROW_ITEM_LIST.GROUPING_COLUMN_NAME].FormattedValue.AspToInt32();

                                        // Group numbers below 100 set the sheet row's outline
                                        // level through the group list. Numbers of 100 and above
                                        // leave the row's level unchanged.
                                        if (SEEA.EpH_GROUP_ROW_ITEM_LIST != null)
                                            if (SEEA.EpH_GROUP_ROW_ITEM_LIST.Count > 0)
                                                if (grouping < 100)
                                                    sheet.Rows[rowIndex].OutlineLevel = SEEA.EpH_GROUP_ROW_ITEM_LIST.GetOutlineLevelByGroup(grouping);

                                        // Caption column for group rows; it is set to 0 on every
                                        // row, so captions always start in column 0.
                                        int lgroupRowIndex = 0;
                                        // Looks up the group item whose GROUP_INDEX equals this
                                        // row's number. When none matches, the new item passed in
                                        // as the default is returned.
                                        EpH_DGV_GroupedRowItem lEDGVGRI = SEEA.EpH_GROUP_ROW_ITEM_LIST.EpH_FirstOrDefault(lfunc ?? (lfunc = p => p.GROUP_INDEX == grouping), new EpH_DGV_GroupedRowItem());

                                        // A row whose matched item has a GROUP_INDEX other than 0
                                        // is a group caption row. It is written as one merged
                                        // title rather than as data, and the continue skips the
                                        // cell loop for it.
                                        if (lEDGVGRI.GROUP_INDEX != 0)
                                        {
                                            // The caption text is the item's HEADER_TEXT, a colon,
                                            // and the row's formatted value from
                                            // GROUPED_COLUMN_NAME.
                                            sheet[rowIndex, lgroupRowIndex].Value = lEDGVGRI.HEADER_TEXT + " : " + row.Cells[lEDGVGRI.GROUPED_COLUMN_NAME].FormattedValue.ToString();
                                            // Merges from column 0 to the last layout column, so
                                            // the caption spans the full width of the sheet.
                                            XLCellRange mergCells = new XLCellRange(rowIndex, rowIndex, lgroupRowIndex, lclGVC.Count - 1);
                                            sheet.MergedCells.Add(mergCells);

                                            for (int i = 0; i <= lclGVC.Count - 1; i++)
                                            {
                                                // Group 100 uses ST_TOP_GRP and every other group
                                                // uses ST_TOP1_GRP. Every cell in the merged range
                                                // receives the style, not only the first one.
                                                sheet[rowIndex, i].Style = lEDGVGRI.GROUP_INDEX == 100 ? EpH_C1_Helper.EpH_StylesUNI.ST_TOP_GRP : EpH_C1_Helper.EpH_StylesUNI.ST_TOP1_GRP;
                                            }
                                            // A caption row takes up one sheet row, just like a
                                            // data row.
                                            rowIndex = rowIndex + 1;
                                            lgroupRowIndex += 1;
                                            continue;
                                        }

                                    }
                                }


                                // Cells are visited in the order of the row's Cells collection.
                                // columnIndex advances only for visible cells, which keeps the
                                // data aligned with the packed header columns.
                                foreach (DataGridViewCell cell in row.Cells)
                                {
                                    try
                                    {
                                        if (!cell.Visible)
                                        {
                                            continue;
                                        }


                                        // Default value is the formatted value as text. The
                                        // branches below replace it with typed values where the
                                        // column asks for them.
                                        cellText = row.Cells[cell.OwningColumn.Name].FormattedValue.ToString();


                                        // A non-null column Tag takes priority over the cell's
                                        // ValueType. If the Tag is of a type not handled below, or
                                        // is an EpDataTypes value with no case, the text value is
                                        // kept and no style is set for that cell.
                                        if (cell.OwningColumn.DefaultCellStyle.Tag != null)
                                        {
                                            if (cell.OwningColumn.DefaultCellStyle.Tag is EpDataTypes)
                                            {
                                                switch ((EpDataTypes)cell.OwningColumn.DefaultCellStyle.Tag)
                                                {
                                                    case EpDataTypes.DataTypeImage:

                                                        // Image-tagged columns keep the raw formatted value
                                                        // object instead of its text, and are centred.
                                                        cellText = row.Cells[cell.OwningColumn.Name].FormattedValue;
                                                        sheet[rowIndex, columnIndex].Style = BELI_RED == false ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER;
                                                        break;

                                                    case EpDataTypes.DataTypeDate:

                                                        // Date-tagged columns keep the formatted value
                                                        // object and receive a date style.
                                                        cellText = row.Cells[cell.OwningColumn.Name].FormattedValue;
                                                        sheet[rowIndex, columnIndex].Style = BELI_RED == false ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATE : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATE;
                                                        break;

                                                    case EpDataTypes.DataTypeDateTime:

                                                        // Date-time columns work the same way, but with the
                                                        // date-time style.
                                                        cellText = row.Cells[cell.OwningColumn.Name].FormattedValue;
                                                        sheet[rowIndex, columnIndex].Style = BELI_RED == false ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATETIME : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATETIME;
                                                        break;


                                                    case EpDataTypes.DataTypeTime:

                                                        // Time values are kept as their formatted value and
                                                        // shown right-aligned.
                                                        cellText = row.Cells[cell.OwningColumn.Name].FormattedValue;
                                                        // The centre styles are cloned before being
                                                        // right-aligned, so the shared ST_* objects keep
                                                        // their centre alignment for other cells.
                                                        XLStyle cxl1 = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER.Clone();
                                                        cxl1.AlignHorz = XLAlignHorzEnum.Right;

                                                        XLStyle  cxl2 = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER.Clone();
                                                        cxl2.AlignHorz = XLAlignHorzEnum.Right;


                                                        sheet[rowIndex, columnIndex].Style = BELI_RED == false ? cxl1: cxl2;
                                                        break;

                                                    case EpDataTypes.DataTypeDecimal:

                                                        // The formatted value is converted to decimal, so
                                                        // Excel receives a number rather than text.
                                                        cellText = row.Cells[cell.OwningColumn.Name].FormattedValue.AspToDecimal();

                                                        // Both clones take the column's own
                                                        // DefaultCellStyle.Format, so the sheet shows the
                                                        // same number format as the grid.
                                                        XLStyle cxl3 = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DECIMAL.Clone();
                                                        cxl3.Format = cell.OwningColumn.DefaultCellStyle.Format;

                                                        XLStyle cxl4 = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DECIMAL.Clone();

                                                        cxl4.Format = cell.OwningColumn.DefaultCellStyle.Format;

                                                        sheet[rowIndex, columnIndex].Style = BELI_RED == false ? cxl3 : cxl4;
                                                        break;
                                                }
                                            }
                                            else if (cell.OwningColumn.DefaultCellStyle.Tag is List<Color> && cell.ValueType == typeof(bool))
                                            {
                                                // For a bool column whose Tag is a colour list,
                                                // false selects colour 0 and true selects colour 1,
                                                // so the list needs at least two entries.
                                                Boolean statusValue = row.Cells[cell.OwningColumn.Name].FormattedValue.AspToBoolean();
                                                List<Color> lColors = cell.OwningColumn.DefaultCellStyle.Tag as List<Color>;
                                                Color lItemColor = lColors[statusValue ? 1 : 0];

                                                // A true value shows BULLET_MARK in the selected
                                                // colour; false leaves the cell empty.
                                                cellText = statusValue == true ? BULLET_MARK : "";
                                                sheet[rowIndex, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;


                                                // Cloned from ST_CHECK_MARK, so the bold font one
                                                // point larger and the colour apply only to this
                                                // cell.
                                                XLStyle lStyle = sheet[rowIndex, columnIndex].Style.Clone();
                                                lStyle.Font = new Font(lStyle.Font.FontFamily, lStyle.Font.Size + 1, FontStyle.Bold);
                                                lStyle.ForeColor = lItemColor;
                                                sheet[rowIndex, columnIndex].Style = lStyle;
                                            }
                                            else if (cell.OwningColumn.DefaultCellStyle.Tag is List<Color>)
                                            {
                                                // For non-bool columns the integer value indexes the
                                                // colour list directly. A value outside the list
                                                // throws, the cell's catch reports it, and the
                                                // export ends with false.
                                                int intStatusValue = row.Cells[cell.OwningColumn.Name].FormattedValue.AspToInt32();
                                                List<Color> lColors = cell.OwningColumn.DefaultCellStyle.Tag as List<Color>;
                                                Color lItemColor = lColors[intStatusValue];

                                                // Only positive values get the bullet; 0 or negative
                                                // values leave the text empty.
                                                cellText = intStatusValue > 0 ? BULLET_MARK : "";
                                                sheet[rowIndex, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;

                                                XLStyle lStyle = sheet[rowIndex, columnIndex].Style.Clone();
                                                lStyle.Font = new Font(lStyle.Font.FontFamily, lStyle.Font.Size + 1, FontStyle.Bold);
                                                lStyle.ForeColor = lItemColor;
                                                sheet[rowIndex, columnIndex].Style = lStyle;
                                            }
                                            else if (cell.OwningColumn.DefaultCellStyle.Tag is EpH_ColorItemList)
                                            {
                                                int intStatusValue = row.Cells[cell.OwningColumn.Name].FormattedValue.AspToInt32();
                                                EpH_ColorItemList lColorItemList = cell.OwningColumn.DefaultCellStyle.Tag as EpH_ColorItemList;
                                                // The integer value selects an EpH_ColorItem, and
                                                // its ItemColor becomes the font colour of the
                                                // bullet.
                                                EpH_ColorItem lColorItem = lColorItemList.EpH_GetItem(intStatusValue);
                                                cellText = intStatusValue > 0 ? BULLET_MARK : "";

                                                sheet[rowIndex, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;

                                                XLStyle lStyle = sheet[rowIndex, columnIndex].Style.Clone();
                                                lStyle.Font = new Font(lStyle.Font.FontFamily, lStyle.Font.Size + 1, FontStyle.Bold);
                                                lStyle.ForeColor = lColorItem.ItemColor;
                                                sheet[rowIndex, columnIndex].Style = lStyle;

                                                // When the item is flagged, its ItemColorText is
                                                // attached as an Excel comment on this data cell,
                                                // with the header's EpAlternateHeaderText as the
                                                // author. A blank text adds no comment.
                                                if (lColorItem.ItemColorTextAsToolTip)
                                                {
                                                 
                                                    // Stays empty for header cells that do not implement
                                                    // IEpDGV_ColumnHeaderCell, so such comments have an
                                                    // empty author.
                                                    string lColumnHeaderName = "";
                                                    if (cell.OwningColumn.HeaderCell is IEpDGV_ColumnHeaderCell)
                                                    {
                                                        lColumnHeaderName = (cell.OwningColumn.HeaderCell as IEpDGV_ColumnHeaderCell).EpAlternateHeaderText;
                                                    }
                                                    string lAsTooltipText = lColorItem.ItemColorText.ToString();


                                                    if (!lAsTooltipText.EpH_IsNullOrWhiteSpace())
                                                    {
                                                        // Uses the same box sizing as the header comments:
                                                        // the line count plus one, times 220, plus 320.
                                                        int commentRowCount = lAsTooltipText.Split(new string[] { Environment.NewLine, "\r", "\n" }, StringSplitOptions.None).Count() + 1;

                                                        // The comment is placed on the data cell itself at
                                                        // rowIndex and the packed column position.
                                                        sheet.Comments.Add(rowIndex, columnIndex, lColumnHeaderName, lAsTooltipText, true);
                                                        sheet.Comments.ElementAt(sheet.Comments.Count - 1).TextBox.Rectangle = new System.Drawing.Rectangle(
                                                            sheet.Comments.ElementAt(sheet.Comments.Count - 1).TextBox.Rectangle.X,
                                                            sheet.Comments.ElementAt(sheet.Comments.Count - 1).TextBox.Rectangle.Y,
                                                            5000,
                                                            (commentRowCount * 220) + 320);
                                                    }
                                                }
                                            }
                                            else if (cell.OwningColumn.DefaultCellStyle.Tag is List<Image>)
                                            {
                                                // The integer value indexes the image list. An
                                                // out-of-range index is swallowed and leaves the
                                                // cell empty.
                                                int intStatusValue = row.Cells[cell.OwningColumn.Name].FormattedValue.AspToInt32();
                                                List<Image> lImageItems = cell.OwningColumn.DefaultCellStyle.Tag as List<Image>;
                                                Image lImageItem = null;
                                                cellText = "";
                                                try
                                                {
                                                    lImageItem = lImageItems[intStatusValue];
                                                }
                                                catch { }


                                                if (lImageItem != null)
                                                {
                                                    try
                                                    {
                                                        // The layout entry at the packed position supplies
                                                        // the column width used to scale the image.
                                                        EpH_DGV_Columns_Data lDGVGVC = lclGVC[columnIndex];

                                                        // COLUMN_WIDTH is treated as twips and converted to
                                                        // pixels, so the image fits the column width and is
                                                        // at most 20 pixels high.
                                                        Int32 maxImageWidth = C1XLBook.TwipsToPixels(lDGVGVC.COLUMN_WIDTH);
                                                        Int32 maxImageHeight = 20;

                                                        Int32 orgImageWidth = 0;
                                                        Int32 orgImageHeight = 0;

                                                        // A resize failure is swallowed and leaves the cell
                                                        // empty. The original size comes back through the
                                                        // ref arguments but is not used afterwards.
                                                        lImageItem = EpH_GraphicsUtil.EpH_LoadAndResizeImage(lImageItem, maxImageWidth, maxImageHeight, ref orgImageWidth, ref orgImageHeight);

                                                        cellText = lImageItem;
                                                    }
                                                    catch { }
                                                }

                                                // The check-mark style is set whether or not an
                                                // image was found.
                                                sheet[rowIndex, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                            }
                                            else if (cell.OwningColumn.DefaultCellStyle.Tag is EpH_ExportToAnyTagState)
                                            {
                                                switch ((EpH_ExportToAnyTagState)cell.OwningColumn.DefaultCellStyle.Tag)
                                                {
                                                    // Integer stored values are exported as decimal
                                                    // numbers with the column's format. A blank text
                                                    // value becomes an empty cell instead of zero.
                                                    case EpH_ExportToAnyTagState.ViewIntegerAsDecimal:

                                                        cellText = row.Cells[cell.OwningColumn.Name].FormattedValue.AspToDecimal();
                                                        try
                                                        {
                                                            // The blank check runs only when the cell's
                                                            // formatted type is string; otherwise the decimal
                                                            // converted above is kept.
                                                            if (cell.FormattedValueType == typeof(string))
                                                            {
                                                                if (row.Cells[cell.OwningColumn.Name].FormattedValue.ToString().EpH_IsNullOrWhiteSpace())
                                                                {
                                                                    cellText = "";
                                                                }
                                                                else
                                                                {
                                                                    cellText = row.Cells[cell.OwningColumn.Name].FormattedValue.AspToDecimal();
                                                                }
                                                            }
                                                        }
                                                        catch { }

                                                        // A numeric base style is set first, then cloned so
                                                        // that only this cell carries the column's format.
                                                        sheet[rowIndex, columnIndex].Style = BELI_RED == false ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;

                                                        XLStyle lStyle1 = sheet[rowIndex, columnIndex].Style.Clone();
                                                        lStyle1.Format = cell.OwningColumn.DefaultCellStyle.Format;
                                                        sheet[rowIndex, columnIndex].Style = lStyle1;
                                                        break;

                                                    // Exports the value as an integer number, following
                                                    // the same blank-to-empty rule.
                                                    case EpH_ExportToAnyTagState.ViewBitAsInteger:

                                                        cellText = row.Cells[cell.OwningColumn.Name].FormattedValue.AspToInt32();
                                                        try
                                                        {
                                                            if (cell.FormattedValueType == typeof(string))
                                                            {
                                                                if (row.Cells[cell.OwningColumn.Name].FormattedValue.ToString().EpH_IsNullOrWhiteSpace())
                                                                {
                                                                    cellText = "";
                                                                }
                                                                else
                                                                {
                                                                    cellText = row.Cells[cell.OwningColumn.Name].FormattedValue.AspToInt32();
                                                                }
                                                            }
                                                        }
                                                        catch { }

                                                        sheet[rowIndex, columnIndex].Style = BELI_RED == false ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;

                                                        XLStyle lStyle2 = sheet[rowIndex, columnIndex].Style.Clone();
                                                        lStyle2.Format = cell.OwningColumn.DefaultCellStyle.Format;
                                                        sheet[rowIndex, columnIndex].Style = lStyle2;
                                                        break;

                                                    // Integer values shown as captions: 0 and 1 are
                                                    // replaced by the texts bfMojCaption returns for two
                                                    // fixed ids, any other number stays an integer, and
                                                    // blank text becomes empty.
                                                    case EpH_ExportToAnyTagState.ViewIntegerAsBit:

                                                        cellText = row.Cells[cell.OwningColumn.Name].FormattedValue.AspToInt32();
                                                        try
                                                        {
                                                            if (cell.FormattedValueType == typeof(string))
                                                            {
                                                                if (row.Cells[cell.OwningColumn.Name].FormattedValue.ToString().EpH_IsNullOrWhiteSpace())
                                                                {
                                                                    cellText = "";
                                                                }
                                                                else
                                                                {
                                                                    // The caption replacement happens only in the
                                                                    // string-formatted branch. For non-string formatted
                                                                    // types the plain integer from above remains.
                                                                    int lIntVal = row.Cells[cell.OwningColumn.Name].FormattedValue.AspToInt32();
                                                                    if (lIntVal == 0)
                                                                    {
                                                                        cellText = BazneFunkcije.bfMojCaption("350");
                                                                    }
                                                                    else if (lIntVal == 1)
                                                                    {
                                                                        cellText = BazneFunkcije.bfMojCaption("139");
                                                                    }

                                                                }
                                                            }
                                                        }
                                                        catch { }


                                                        // Centred text style, cloned with the column format
                                                        // applied.
                                                        sheet[rowIndex, columnIndex].Style = BELI_RED == false ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER;
                                                        XLStyle lStyle3 = sheet[rowIndex, columnIndex].Style.Clone();
                                                        lStyle3.Format = cell.OwningColumn.DefaultCellStyle.Format;
                                                        sheet[rowIndex, columnIndex].Style = lStyle3;
                                                        break;
                                                }
                                            }
                                        }
                                        else if (cell.ValueType == typeof(Int16))
                                        {
                                            // Without a Tag, the cell's ValueType chooses the
                                            // conversion. 16-, 32- and 64-bit integers are written
                                            // as numbers of the matching width.
                                            cellText = row.Cells[cell.OwningColumn.Name].FormattedValue.AspToInt16();
                                            sheet[rowIndex, columnIndex].Style = BELI_RED == false ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                        }
                                        else if (cell.ValueType == typeof(Int32))
                                        {
                                            cellText = row.Cells[cell.OwningColumn.Name].FormattedValue.AspToInt32();
                                            sheet[rowIndex, columnIndex].Style = BELI_RED == false ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                        }
                                        else if (cell.ValueType == typeof(Int64))
                                        {
                                            cellText = row.Cells[cell.OwningColumn.Name].FormattedValue.AspToInt64();
                                            sheet[rowIndex, columnIndex].Style = BELI_RED == false ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                        }
                                        else if (cell.ValueType == typeof(DateTime))
                                        {
                                            // The formatted value is parsed back into a DateTime.
                                            DateTime dateRValue = row.Cells[cell.OwningColumn.Name].FormattedValue.AspToDateTime();
                                            // Dates before the year 1900 become an empty cell.
                                            // Other dates are written as dd.MM.yyyy text, so the
                                            // cell holds a string even though it has a date style.
                                            // For example, 5 March 2021 is written as 05.03.2021.
                                            cellText = (dateRValue.Date.Year < 1900 ? "" : dateRValue.Date.ToString("dd.MM.yyyy"));
                                            sheet[rowIndex, columnIndex].Style = BELI_RED == false ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATE : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATE;
                                        }
                                        else if (cell.ValueType == typeof(decimal))
                                        {
                                            // Decimal value; blank formatted text is written as
                                            // empty instead of zero.
                                            cellText = row.Cells[cell.OwningColumn.Name].FormattedValue.AspToDecimal();

                                            try
                                            {
                                                if (cell.FormattedValueType == typeof(string))
                                                {
                                                    if (row.Cells[cell.OwningColumn.Name].FormattedValue.ToString().EpH_IsNullOrWhiteSpace())
                                                    {
                                                        cellText = "";
                                                    }
                                                    else
                                                    {
                                                        cellText = row.Cells[cell.OwningColumn.Name].FormattedValue.AspToDecimal();
                                                    }
                                                }
                                            }
                                            catch { }

                                            sheet[rowIndex, columnIndex].Style = BELI_RED == false ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DECIMAL : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DECIMAL;
                                        }
                                        else if (cell.ValueType == typeof(bool))
                                        {
                                            // Bools become CHECK_MARK or an empty cell, both in
                                            // the check-mark style.
                                            Boolean statusValue = row.Cells[cell.OwningColumn.Name].FormattedValue.AspToBoolean();
                                            cellText = statusValue.AspToBoolean() == true ? CHECK_MARK : "";
                                            sheet[rowIndex, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                        }
                                        else if (cell.ValueType == typeof(Image))
                                        {
                                            Image lImageItem = null;
                                            cellText = "";
                                            try
                                            {
                                                EpH_DGV_Columns_Data lDGVGVC = lclGVC[columnIndex];
                                                // Takes the image from the formatted value, or from
                                                // the column's default Image when that is null. The
                                                // cast assumes a DataGridViewImageColumn, and any
                                                // failure is swallowed, leaving the cell empty.
                                                lImageItem = (row.Cells[cell.OwningColumn.Name].FormattedValue as Image) ?? ((DataGridViewImageColumn)row.Cells[cell.OwningColumn.Name].OwningColumn).Image;

                                                // Same fitting as the tagged image lists: the column
                                                // width in pixels and a height of at most 20.
                                                Int32 maxImageWidth = C1XLBook.TwipsToPixels(lDGVGVC.COLUMN_WIDTH);
                                                Int32 maxImageHeight = 20;

                                                Int32 orgImageWidth = 0;
                                                Int32 orgImageHeight = 0;

                                                lImageItem = EpH_GraphicsUtil.EpH_LoadAndResizeImage(lImageItem, maxImageWidth, maxImageHeight, ref orgImageWidth, ref orgImageHeight);
                                                cellText = lImageItem;

                                            }
                                            catch { }

                                            sheet[rowIndex, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                        }
                                        else
                                        {
                                            // Any other value type keeps the formatted text and
                                            // gets the plain text style.
                                            sheet[rowIndex, columnIndex].Style = BELI_RED == false ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_T : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_T;
                                        }

                                        if (boldStyle == true)
                                        {

                                            XLStyle ccstyle = sheet[rowIndex, columnIndex].Style.Clone();
                                            ccstyle.Font = new Font(ccstyle.Font.FontFamily, ccstyle.Font.Size, FontStyle.Bold);

                                            ccstyle.BackColor = (grouping == 100 ? EpH_C1_Helper.EpH_StylesUNI.ST_TOP_GRP.BackColor : EpH_C1_Helper.EpH_StylesUNI.ST_TOP1_GRP.BackColor);


                                            sheet[rowIndex, columnIndex].Style = ccstyle;
                                        }
                                        // The value is set once per visible cell, whichever branch
                                        // chose it.
                                        sheet[rowIndex, columnIndex].Value = cellText;
                                        columnIndex++;

                                    }
                                    catch (Exception ex)
                                    {
                                        // An error in any single cell ends the whole export with
                                        // false; the finally block still raises the stop event.
                                        Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(ex.Message);
                                        return false;
                                    }
                                }


                                // Moves on to the next data row, restarting at column 0.
                                rowIndex++;
                                columnIndex = 0;

                            }

                            //TOTALS
                            rowIndex++;
                            // The increment just above leaves one empty row between the last data
                            // row and the totals row.
                            columnIndex = 0;

                            // The totals handler may cancel, supply a grid whose first row holds
                            // the totals, and add merge ranges with text in EpH_RANGE_DATA.
                            EpH_InitExportTotalEventArgs IETTA = new EpH_InitExportTotalEventArgs(false, null, null,
                             new List<EpH_ExcelRange_Data>(),
                                    null, new object[] { });

                            // Raised once per sheet, after that sheet's data rows are written.
                            OnEpH_InitExportTotal(new object(), IETTA);

                            if (IETTA.EpH_Cancel == false)
                            {


                                // Totals are written only for a supplied grid that has a data
                                // source and at least one row, and only row 0 of it is read.
                                if (IETTA.EpH_DGV != null)
                                {
                                    // Any exception while writing totals is swallowed, so a partly
                                    // written totals row may remain.
                                    try
                                    {
                                        if (IETTA.EpH_DGV.DataSource != null)
                                        {
                                            if (IETTA.EpH_DGV.Rows.Count > 0)
                                            {
                                                // The totals row gets a fixed height of 440.
                                                sheet.Rows[rowIndex].Height = 440;
                                                foreach (DataGridViewColumn col in IETTA.EpH_DGV.Columns)
                                                {
                                                    if (col.Visible == false) { continue; }
                                                    // Columns whose DataPropertyName contains group,
                                                    // expand or visible, in any letter case, are treated
                                                    // as helper columns and skipped. The grouping check
                                                    // is already covered by the group check.
                                                    if (col.DataPropertyName.ToLower().Contains("grouping".ToLower())) { continue; }
                                                    if (col.DataPropertyName.ToLower().Contains("group".ToLower())) { continue; }
                                                    if (col.DataPropertyName.ToLower().Contains("expand".ToLower())) { continue; }
                                                    if (col.DataPropertyName.ToLower().Contains("Visible".ToLower())) { continue; }





                                                    // Default value is the formatted text of row 0.
                                                    cellText = IETTA.EpH_DGV[col.Index, 0].FormattedValue.ToString();


                                                    // Any EpH_ExportToAnyTagState tag makes the total a
                                                    // decimal with the column's format, whatever the
                                                    // specific state is.
                                                    if (col.DefaultCellStyle.Tag is EpH_ExportToAnyTagState)
                                                    {
                                                        cellText = IETTA.EpH_DGV.Rows[0].Cells[col.Index].FormattedValue.AspToDecimal();
                                                        EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D.BackColor = Color.LightYellow;
                                                        sheet[rowIndex, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D;
                                                        cellText = IETTA.EpH_DGV.Rows[0].Cells[col.Index].FormattedValue.AspToDecimal();


                                                        // Blank formatted text is written as empty instead
                                                        // of zero.
                                                        try
                                                        {
                                                            if (IETTA.EpH_DGV.Rows[0].Cells[col.Index].FormattedValueType == typeof(string))
                                                            {
                                                                if (IETTA.EpH_DGV.Rows[0].Cells[col.Index].FormattedValue.ToString().EpH_IsNullOrWhiteSpace())
                                                                {
                                                                    cellText = "";
                                                                }
                                                                else
                                                                {
                                                                    cellText = IETTA.EpH_DGV.Rows[0].Cells[col.Index].FormattedValue.AspToDecimal();
                                                                }
                                                            }
                                                        }
                                                        catch { }

                                                        EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D.BackColor = Color.LightYellow;
                                                        sheet[rowIndex, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D;

                                                        // Cloned so that only this cell carries the column
                                                        // format.
                                                        XLStyle lStyle = sheet[rowIndex, columnIndex].Style.Clone();
                                                        lStyle.Format = col.DefaultCellStyle.Format;
                                                        sheet[rowIndex, columnIndex].Style = lStyle;
                                                    }
                                                    else
                                                    {
                                                        // Integer totals keep their width and use
                                                        // ST_TOTAL_N; decimal totals use ST_TOTAL_D.
                                                        if (col.ValueType == typeof(Int16))
                                                        {
                                                            cellText = IETTA.EpH_DGV.Rows[0].Cells[col.Index].FormattedValue.AspToInt16();
                                                            EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_N.BackColor = Color.LightYellow;
                                                            sheet[rowIndex, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_N;
                                                        }
                                                        else if (col.ValueType == typeof(Int32))
                                                        {
                                                            cellText = IETTA.EpH_DGV.Rows[0].Cells[col.Index].FormattedValue.AspToInt32();
                                                            EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_N.BackColor = Color.LightYellow;
                                                            sheet[rowIndex, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_N;
                                                        }
                                                        else if (col.ValueType == typeof(Int64))
                                                        {
                                                            cellText = IETTA.EpH_DGV.Rows[0].Cells[col.Index].FormattedValue.AspToInt64();
                                                            EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_N.BackColor = Color.LightYellow;
                                                            sheet[rowIndex, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_N;
                                                        }
                                                        else if (col.ValueType == typeof(Decimal))
                                                        {
                                                            cellText = IETTA.EpH_DGV.Rows[0].Cells[col.Index].FormattedValue.AspToDecimal();
                                                            EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D.BackColor = Color.LightYellow;
                                                            sheet[rowIndex, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D;
                                                        }
                                                        else if (col.ValueType == typeof(Boolean))
                                                        {
                                                            // Boolean, DateTime and TimeSpan columns get no
                                                            // total value; their cells are left empty in the
                                                            // total style.
                                                            cellText = "";
                                                            EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.BackColor = Color.LightYellow;
                                                            sheet[rowIndex, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                        }
                                                        else if (col.ValueType == typeof(DateTime))
                                                        {
                                                            cellText = "";
                                                            EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.BackColor = Color.LightYellow;
                                                            sheet[rowIndex, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                        }
                                                        else if (col.ValueType == typeof(TimeSpan))
                                                        {
                                                            cellText = "";
                                                            EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.BackColor = Color.LightYellow;
                                                            sheet[rowIndex, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                        }
                                                        else
                                                        {

                                                            // Any other type keeps the formatted text of row 0.
                                                            EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.BackColor = Color.LightYellow;
                                                            sheet[rowIndex, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                        }
                                                    }

                                                    sheet[rowIndex, columnIndex].Value = cellText;
                                                    // Advances only for columns actually written, so
                                                    // totals stay aligned with the packed data columns.
                                                    columnIndex++;
                                                }

                                                XLCellRange mergCells = null;

                                                //EpH_ExcelRange_Data
                                                if (IETTA.EpH_RANGE_DATA.Count > 0)
                                                {
                                                    // Each range merges the totals row from ROW_FROM to
                                                    // ROW_TO, used here as column indexes, and writes
                                                    // RANGE_TEXT into its first cell, replacing any
                                                    // total written there.
                                                    foreach (EpH_ExcelRange_Data RangeData in IETTA.EpH_RANGE_DATA)
                                                    {
                                                        mergCells = new XLCellRange(rowIndex, rowIndex, RangeData.ROW_FROM, RangeData.ROW_TO);

                                                        // ST_TOTAL is given an empty format, left alignment
                                                        // and the yellow background before it is set on the
                                                        // range.
                                                        EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.Format = "";
                                                        EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.AlignHorz = XLAlignHorzEnum.Left;
                                                        EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.BackColor = Color.LightYellow;
                                                        mergCells.Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;


                                                        sheet.MergedCells.Add(mergCells);
                                                        sheet[rowIndex, RangeData.ROW_FROM].Value = RangeData.RANGE_TEXT;
                                                    }
                                                }
                                                else
                                                {
                                                    // Without ranges, the single cell in column 0 gets
                                                    // the label Total :, which replaces the value of the
                                                    // first total column.
                                                    mergCells = new XLCellRange(rowIndex, rowIndex, 0, 0);

                                                    EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.Format = "";
                                                    EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.AlignHorz = XLAlignHorzEnum.Left;
                                                    EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.BackColor = Color.LightYellow;
                                                    mergCells.Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;


                                                    sheet.MergedCells.Add(mergCells);
                                                    sheet[rowIndex, 0].Value = "Total :";
                                                }
                                            }
                                        }
                                    }
                                    catch { }
                                    finally
                                    {
                                        // Runs whenever a totals grid was supplied, even after an
                                        // exception, leaving rowIndex just past the totals row.
                                        rowIndex++;
                                        columnIndex = 0;
                                    }
                                }
                            }

                            //TOTALS


                  



                            XLCellRange mergCell = null;
                            // Each row above the column headers, from 0 to TotalHederLinijeRow -
                            // 1, is merged across all layout columns, so the company lines, title
                            // and extra header lines span the sheet width.
                            for (int i = 0; i <= TotalHederLinijeRow - 1; i++)
                            {
                                mergCell = new XLCellRange(i, i, 0, lclGVC.Count - 1);
                                sheet.MergedCells.Add(mergCell);
                            }

                            // Rows 0 to 2 carry the active company's name, address and place from
                            // Setuj.
                            sheet[0, 0].Value = BazneKlase.Setuj.pNazivAktivnogPreduzeca;
                            sheet[0, 0].Style = EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_0;

                            sheet[1, 0].Value = BazneKlase.Setuj.pAdresaAktivnogPreduzeca;
                            sheet[1, 0].Style = EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_0;

                            sheet[2, 0].Value = BazneKlase.Setuj.pMestoAktivnogPreduzeca;
                            sheet[2, 0].Style = EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_0;




                            // Title in row 4, with its first letter upper-cased.
                            sheet[4, 0].Value = lcolumnHeaderName.EpH_ToUpperFirstLetter();
                            sheet[4, 0].Style = EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_N;



                            // Extra header lines start at row 5. rowIndex is reused here because
                            // the data and totals are already written.
                            rowIndex = HederLinijeRow;

                            if (SEEA.EpH_REDOVI_ZAGLAVLJA.Count > 0)
                            {
                                for (int i = 0; i <= SEEA.EpH_REDOVI_ZAGLAVLJA.Count - 1; i++)
                                {
                                    sheet[rowIndex, 0].Value = SEEA.EpH_REDOVI_ZAGLAVLJA[i].ToString();
                                    // The first extra line uses ST_HEADER_N1; the rest use
                                    // ST_HEADER_0.
                                    sheet[rowIndex, 0].Style = i == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_N1 : EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_0;
                                    rowIndex++;
                                }
                            }




                            // Reset so the header pass counts layout entries from sheet column 0.
                            columnIndex = 0;



                            // Each column-header row, from TotalHederLinijeRow to
                            // TotalHederLinijeRow + BrojZaglavlja - 1, gets RowZaglavljaHeight *
                            // 20; for example, a height of 23 gives 460.
                            for (int i = TotalHederLinijeRow; i <= TotalHederLinijeRow + (BrojZaglavlja - 1); i++)
                            {
                                sheet.Rows[i].Height = RowZaglavljaHeight * 20;
                            }






                            XLCellRange range = null;
                            // Writes the column-header block. columnIndex counts layout entries
                            // and is the sheet column for each entry, while Column_ID and
                            // COLLAPSE_FROM_TO_LIST address the columns that a collapsible group
                            // spans.
                            foreach (EpH_DGV_Columns_Data GVC in lclGVC)
                            {
                                EpH_DGV_Columns_Data lGVCData = GVC;

                                // Columns with a collapse list also get a group caption above
                                // their own header.
                                if (lGVCData.COLLAPSE_FROM_TO_LIST.Count > 0)
                                {
                                    XLStyle lHeaderStyle = GetHeaderStyle(lGVCData.COLUMN_INDEX, book);

                                    int lHeaderRowIndex = 0;
                                    try
                                    {
                                        // Finds the positions of non-empty entries in HEADER_LINES
                                        // and takes the first. When all entries are empty, First
                                        // throws, the catch keeps 0, and the caption goes on the
                                        // first header row.
                                        var query = lGVCData.HEADER_LINES
                                                                            .Select((v, i) => new { Index = i, Value = v })
                                                                            .Where(p => p.Value != "")
                                                                            .Select(p => p.Index);

                                        if (query != null)
                                        {
                                            lHeaderRowIndex = query.First();
                                        }
                                    }
                                    catch { }


                                    // Merges the caption row from Column_ID to the last column
                                    // listed in COLLAPSE_FROM_TO_LIST.
                                    range = new XLCellRange(TotalHederLinijeRow + lHeaderRowIndex,
                                                    TotalHederLinijeRow + lHeaderRowIndex,
                                                    lGVCData.Column_ID,
                                                    lGVCData.COLLAPSE_FROM_TO_LIST[lGVCData.COLLAPSE_FROM_TO_LIST.Count - 1]);

                                    sheet.MergedCells.Add(range);



                                    // Every cell of the merged range receives the style and the
                                    // caption text, not only the first cell.
                                    for (int i = range.RowFrom; i <= range.RowTo; i++)
                                    {

                                        for (int j = lGVCData.Column_ID; j <= lGVCData.COLLAPSE_FROM_TO_LIST[lGVCData.COLLAPSE_FROM_TO_LIST.Count - 1]; j++)
                                        {
                                            sheet[i, j].Style = lHeaderStyle;
                                            sheet[i, j].Value = lGVCData.HEADER_LINES.GetValue(lHeaderRowIndex);
                                        }
                                    }

                                    int actualHeadersCount = 0;

                                    try
                                    {
                                        // Counts collapsible columns up to and including this
                                        // position. Each one pushes this column's own header down
                                        // one row, below the caption rows.
                                        actualHeadersCount = lclGVC.OfType<EpH_DGV_Columns_Data>().ToList().Where(me => me.Column_ID <= columnIndex && me.CollapseExpandBox).ToList().Count();
                                    }
                                    catch { }

                                    int lHeaderRowIndexStart = TotalHederLinijeRow + actualHeadersCount;
                                    // Example: TotalHederLinijeRow 8, BrojZaglavlja 2 and one
                                    // counted collapsible column give rows 9 to 9. Once the count
                                    // reaches BrojZaglavlja, the start row passes the end row and
                                    // the fill loop writes nothing.
                                    int lHeaderRowIndexEnd = TotalHederLinijeRow + (BrojZaglavlja - 1);

                                    range = new XLCellRange(lHeaderRowIndexStart, lHeaderRowIndexEnd, columnIndex, columnIndex);
                                    lHeaderStyle = GetHeaderStyle(lGVCData.COLUMN_INDEX, book);

                                    sheet.MergedCells.Add(range);

                                    // Every row of the merged header range gets the style and the
                                    // column header text.
                                    for (int i = lHeaderRowIndexStart; i <= lHeaderRowIndexEnd; i++)
                                    {
                                        sheet[i, columnIndex].Style = lHeaderStyle;
                                        sheet[i, columnIndex].Value = lGVCData.COLUMN_HEADER_TEXT;
                                    }



                                    // The column width comes from the layout data, in the same
                                    // units as the image-fitting conversion.
                                    sheet.Columns[columnIndex].Width = lGVCData.COLUMN_WIDTH;


                                    // When the column has a collapse box, every column in its list
                                    // gets outline level 1, so they collapse together.
                                    if (lGVCData.CollapseExpandBox)
                                    {
                                        if (lGVCData.COLLAPSE_FROM_TO_LIST.Count > 0)
                                        {
                                            for (int i = 0; i < lGVCData.COLLAPSE_FROM_TO_LIST.Count; i++)
                                            {
                                                sheet.Columns[lGVCData.COLLAPSE_FROM_TO_LIST[i]].OutlineLevel = 1;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    int actualHeadersCount = 0;

                                    try
                                    {
                                        // Columns without a collapse list count only collapsible
                                        // columns strictly before their position, then fill their
                                        // header the same way.
                                        actualHeadersCount = lclGVC.OfType<EpH_DGV_Columns_Data>().ToList().Where(me => me.Column_ID < columnIndex && me.CollapseExpandBox).ToList().Count();
                                    }
                                    catch { }

                                    int lHeaderRowIndexStart = TotalHederLinijeRow + actualHeadersCount;
                                    int lHeaderRowIndexEnd = TotalHederLinijeRow + (BrojZaglavlja - 1);

                                    range = new XLCellRange(lHeaderRowIndexStart, lHeaderRowIndexEnd, columnIndex, columnIndex);
                                    XLStyle lHeaderStyle = GetHeaderStyle(lGVCData.COLUMN_INDEX, book);

                                    sheet.MergedCells.Add(range);

                                    for (int i = lHeaderRowIndexStart; i <= lHeaderRowIndexEnd; i++)
                                    {
                                        sheet[i, columnIndex].Style = lHeaderStyle;
                                        sheet[i, columnIndex].Value = lGVCData.COLUMN_HEADER_TEXT;
                                    }



                                    // Non-collapsible columns get their width from the layout data
                                    // as well.
                                    sheet.Columns[columnIndex].Width = lGVCData.COLUMN_WIDTH;
                                }

                                // Moves to the next sheet column for the next layout entry.
                                columnIndex++;
                            }

                         


                        }
                    }

                    // Print settings are applied to the first sheet only: black and white, two
                    // copies, portrait, centred horizontally, top and bottom margins of 1 and no
                    // side margins.
                    XLPrintSettings settings = book.Sheets[0].PrintSettings;
                    settings.BlackAndWhite = true;
                    settings.Copies = 2;
                    settings.MarginTop = 1;
                    settings.MarginBottom = 1;
                    settings.MarginLeft = 0;
                    settings.MarginRight = 0;
                    settings.Landscape = false;
                    settings.CenterHorizontal = true;





                    // Selects the xlsx filter and suffix, matching the compatibility mode set on
                    // the book.
                    bool IsNewVersionExcel = true;

                    using (SaveFileDialog svd1 = new SaveFileDialog())
                    {
                        svd1.InitialDirectory = PUTANJA_ZA_EXPORT;
                        // Default name is the export file name, a separator and the current
                        // timestamp. Only the timestamp passes through
                        // EpH_RemoveInvalidFilePathCharacters, which replaces the characters it
                        // treats as invalid with _.
                        svd1.FileName = SEEA.EpH_FILE_NAME + " - " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss").EpH_RemoveInvalidFilePathCharacters("_");
                        


                        string lFileSufix = ".xlsx";

                        if (IsNewVersionExcel == false)
                        {
                            svd1.Filter = "Excel|*.xls|Excel 2010|*.xlsx";
                            lFileSufix = ".xls";
                        }
                        else
                        {
                            svd1.Filter = "Excel 2010|*.xlsx";
                        }

                        svd1.FilterIndex = 1;

                        // Three save paths. When this flag is set, the dialog saves without
                        // opening the file. Otherwise, the automatic flag saves without a dialog
                        // and opens the file. Otherwise, the dialog saves and the user is asked
                        // whether to open it.
                        if (SEEA.EpH_BezOtvaranjaExportovanogDokumenta == true)
                        {
                            // Cancelling writes nothing, but the method still returns true with an
                            // empty path.
                            if (svd1.ShowDialog() == DialogResult.OK)
                            {
                                try
                                {
                                    book.Save(svd1.FileName);
                                    ExportedFilePath = svd1.FileName;
                                }
                                catch (Exception ex)
                                {
                                    // This specific library message shows the text for message
                                    // 6829 as an info dialog; any other error shows its raw
                                    // message. Both cases return false.
                                    if (ex.Message == "Failed to create storage file.")
                                    {
                                        Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("6829"));
                                        return false;
                                    }

                                    Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(ex.Message);
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            if (SEEA.EpH_OpenExcelAutomatically == true)
                            {
                                try
                                {
                                    // The path is the export folder, a backslash, the default file
                                    // name and .xlsx; no dialog is shown.
                                    string filex = PUTANJA_ZA_EXPORT + @"\" + svd1.FileName + lFileSufix;
                                    book.Save(filex);
                                    ExportedFilePath = filex;
                                    // Opens the saved file immediately after saving.
                                    BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(filex);
                                }
                                catch (Exception ex)
                                {
                                    if (ex.Message == "Failed to create storage file.")
                                    {
                                        Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("6829"));
                                        return false;
                                    }

                                    Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(ex.Message);
                                    return false;
                                }
                            }
                            else
                            {
                                // Cancelling here also leaves the path empty and still returns
                                // true.
                                if (svd1.ShowDialog() == DialogResult.OK)
                                {
                                    try
                                    {
                                        book.Save(svd1.FileName);
                                        ExportedFilePath = svd1.FileName;
                                    }
                                    catch (Exception ex)
                                    {
                                        if (ex.Message == "Failed to create storage file.")
                                        {
                                            Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("6829"));
                                            return false;
                                        }

                                        Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(ex.Message);
                                        return false;
                                    }
                                    // After a save through the dialog, the user is asked whether
                                    // to open the file. Answering no shows an information box
                                    // instead.
                                    if (Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziDialogPitanjeDaNe(BazneKlase.BazneFunkcije.dajTextPoruke("6915")) == System.Windows.Forms.DialogResult.Yes)
                                    {
                                        BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(svd1.FileName);
                                    }
                                    else
                                    {
                                        BazneKlase.EpUtil.EpMessageBox.Show(BazneKlase.BazneFunkcije.dajTextPoruke("4"), BazneKlase.BazneFunkcije.dajTextPoruke("4389"), true, EpMessageBoxType.Info, EpMessageBoxIcon.Information);
                                    }
                                }
                            }
                        }
                    }

                    // Reached only when no return happened above, including after a cancelled
                    // dialog.
                    Uspesno = true;
                }
                catch (Exception ex)
                {
                    // Errors outside the per-cell handler, such as a missing grid list, are shown
                    // here and leave Uspesno false.
                    Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(ex.Message);
                }
                finally
                {
                    // The stop event receives the failure flag, which is the inverse of Uspesno,
                    // and the path, which is empty when nothing was saved.
                    OnEpH_StopExport(new object(), new EpH_StopExportEventArgs(!Uspesno, ExportedFilePath));
                }

                return Uspesno;
            }
        }
    }
}
