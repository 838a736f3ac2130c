/*
 * Builds a multi-sheet Excel workbook from grid rows and saves it, optionally opening it
 * afterwards. The start-export event fills the shared event args `c`, and the method reads its
 * settings back from them. These include the list of sheet objects, optional sheet names, header
 * lines, column data and grouping rules. Each sheet gets a company header block, column headers
 * with optional collapsible bands, data rows with typed values and styles, and an optional totals
 * row supplied by a second event. The stop-export event fires in every case, including early
 * returns, carrying the success flag and the saved path.
 */
using BazneKlase;
using BibliotekaKlasa;
using C1.C1Excel;
using Europos.QR;
using Europos.Windows.Controls.HubieDialogs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SolreNo.UI.Stampa {
    using EpH_StylesUNI = EpH_C1_Helper.EpH_StylesUNI;

    public partial class EpH_ExportToAny {
        public partial class EpH_ExcelExports : IEpH_ExportEventHelper {
            /// <summary>
            /// Returns true only after the workbook has been built and the save branch has finished
            /// without an error return. A cancelled save dialog still yields true with an empty
            /// path. Any exception while writing a data cell, or a failed save, shows a message and
            /// returns false. Because every return sits inside the outer try, the finally block
            /// still raises the stop event with the cancel flag set.
            /// </summary>
            public bool EpH_ExportExcel_UNI_DGV_MSL() {
                bool isExportOk = false;
                // Stays empty unless a save succeeds; it is passed to the stop-export event at the
                // end.
                string exportFilePath = "";

                try {
                    #region ... tring to export ...
                    C1XLBook g = new C1XLBook();
                    // Selecting the 2007 compatibility mode matches the .xlsx extension used when
                    // saving below.
                    g.CompatibilityMode = C1.C1Excel.CompatibilityMode.Excel2007;

                    // Removes any default sheets so every sheet in the book comes from the loop
                    // below, and so g.Sheets.Count can serve as the zero-based index of the sheet
                    // being built.
                    g.Sheets.Clear();

                    // These two values are only defaults. The start-export handler may change them
                    // in `c`, and each sheet reads them back from `c.EpH_BrojRedovaZaglavlja` and
                    // `c.EpH_RowZaglavljaHeight`.
                    int BrojRedovaZaglavlja = 1;
                    int RowZaglavljaHeight = 23;
                    // The args start with empty lists, the report title NASLOV_IZVESTAJA, the grid
                    // DGV, and an empty extra-data array. Everything the rest of the method uses
                    // is read from `c` after the event, so the handler decides the sheets, columns
                    // and header lines.
                    EpH_StartExportEventArgs c = new EpH_StartExportEventArgs(EXPORT_TYPE, EpH_ExportMethodName, false, null, null, NASLOV_IZVESTAJA, "", new List<string>(), new List<EpH_DGV_Columns_Data>(), DGV, null, BrojRedovaZaglavlja, RowZaglavljaHeight, new object[] { }, ",", ",", false, true, false, false);
                    // Must run before anything is read from `c`, since the handler is what fills
                    // in the sheet list and column data.
                    OnEpH_StartExport(new object(), c);

                    #region ... init styles for sheet ...
                    // Styles are prepared against this workbook before any cell is styled, because
                    // every later EpH_StylesUNI.* reference assumes they exist.
                    EpH_C1_Helper.EpH_StylesUNI.GetStylesUNI(g);
                    #endregion

                    string nazivSheeta = "";
                    // The first element of the extra-data array is taken as the sheet list. If it
                    // has another type, `as` yields null and no sheet is built, which leaves
                    // isExportOk false.
                    var dodatniPodaci = ((object[])c.EpH_DODATNI_PODACI)[0] as EpH_MultiSheetList;
                    List<string> lstSheetNames = new List<string>();
                    // A missing second element or a cast failure is swallowed, leaving an empty
                    // name list, so sheet names then come from each item instead.
                    try {
                        lstSheetNames = ((object[])c.EpH_DODATNI_PODACI)[1] as List<string> ?? new List<string>();
                    } catch { }
                    // With no sheet list the whole build and save block is skipped, and the method
                    // returns false after raising the stop event.
                    if (dodatniPodaci != null) {
                        foreach (EpH_MultiSheetObject item in dodatniPodaci) {
                            // Each sheet starts from the result of EpH_DeepClone on
                            // `c.EpH_COLUMNS_DATA` rather than that list itself. Columns added
                            // below for one sheet therefore go into this sheet's own list.
                            List<EpH_DGV_Columns_Data> COLUMNS_DATA = EpExtendedMethodes.EpH_DeepClone(c.EpH_COLUMNS_DATA);

                            string myFileName = "";
                            int BrojRedovaZaglavlja1 = c.EpH_BrojRedovaZaglavlja;
                            int RowZaglavljaHeight1 = c.EpH_RowZaglavljaHeight;
                            // Row 5 is the first row of the custom header lines. Rows 0–2 hold the
                            // company data and row 4 holds the title.
                            int colZaglavljaHeaderTop = 5;
                            // The column header starts one blank row after the header lines. With
                            // two header lines it starts at 5 + 2 + 1 = 8, and with none at 6.
                            int colZaglavljaGridOffsetTo = colZaglavljaHeaderTop + c.EpH_REDOVI_ZAGLAVLJA.Count + 1;

                            // Data starts right below the column header rows. For example, offset
                            // 8 with one header row gives data from row 9.
                            int rowCounter = colZaglavljaGridOffsetTo + BrojRedovaZaglavlja1;

                            int colCount = 0;

                            // The file name becomes the title written at row 4. When names come
                            // from lstSheetNames, the sheet name replaces it.
                            myFileName = c.EpH_FILE_NAME;

                            nazivSheeta = "";
                            // An explicit name list takes priority over item.SHEET_NAME. It is
                            // indexed by the number of sheets already added, so the third sheet
                            // uses lstSheetNames[2]. If the list has only two names, the index
                            // fails and the catch names the sheet "Sheet3".
                            if (lstSheetNames.Count > 0) {
                                try {
                                    nazivSheeta = lstSheetNames[g.Sheets.Count].ToString();
                                    myFileName = nazivSheeta;
                                } catch {
                                    nazivSheeta = "Sheet" + (g.Sheets.Count + 1).ToString();
                                }
                            } else {
                                // Without a name list, a blank SHEET_NAME falls back to "Sheet"
                                // plus the one-based sheet position.
                                nazivSheeta = (item.SHEET_NAME.ToString().EpH_IsNullOrWhiteSpace() ? "Sheet" + (g.Sheets.Count + 1).ToString() : item.SHEET_NAME.ToString());
                            }

                            // Keeps at most 30 characters of the sheet name; a 35-character name
                            // loses its last 5.
                            if (nazivSheeta.Length > 30) {
                                nazivSheeta = nazivSheeta.Substring(0, 30);
                            }
                            XLSheet s = g.Sheets.Add(nazivSheeta);
                            s.DefaultColumnWidth = 2000;

                            // Column data is built from the grid columns only when the
                            // start-export handler supplied none. The columns come from the sheet
                            // list's SHEET_COLUMNS, not from the individual item.
                            if (COLUMNS_DATA.Count == 0) {
                                if (item != null) {
                                    foreach (DataGridViewColumn col in dodatniPodaci.SHEET_COLUMNS) {
                                        //ne prikazujemo sakrivene kolone
                                        if (!col.Visible) {
                                            // Hidden columns are skipped without advancing
                                            // colCount, so the Excel column index counts only
                                            // visible columns.
                                            continue;
                                        }
                                        COLUMNS_DATA.Add(new EpH_DGV_Columns_Data(col));
                                        // A header cell that implements IEpDGV_ColumnHeaderCell
                                        // and carries a non-blank EpKomentarKolone becomes an
                                        // Excel comment on that column's header row cell.
                                        if (col.HeaderCell is IEpDGV_ColumnHeaderCell) {
                                            string comment = ((IEpDGV_ColumnHeaderCell)col.HeaderCell).EpKomentarKolone;
                                            if (!comment.EpH_IsNullOrWhiteSpace()) {
                                                // The box height grows with the line count plus one.
                                                // For "a\nb" the split gives 2 parts, so lines = 3
                                                // and the height is 3*220+320 = 980, with a fixed
                                                // width of 5000.
                                                int lines = comment.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None).Count() + 1;
                                                s.Comments.Add(colZaglavljaGridOffsetTo, colCount, col.HeaderText, comment, true);
                                                // The comment just added is the last one in
                                                // s.Comments; only its size changes and its position
                                                // is kept.
                                                s.Comments[s.Comments.Count - 1].TextBox.Rectangle = new System.Drawing.Rectangle(s.Comments[s.Comments.Count - 1].TextBox.Rectangle.X, s.Comments[s.Comments.Count - 1].TextBox.Rectangle.Y, 5000, lines * 220 + 320);
                                            }
                                        }
                                        colCount++;
                                    }
                                }
                            }

                            object o = null;
                            bool isRowBold = false;
                            int grouping = 0;

                            // colCount is reset because the header-comment pass above left it at
                            // the number of visible columns, and data rows must start at column 0.
                            colCount = 0;
                            grouping = 0;
                            bool calculateTotal_SubTotal = false;
                            // Outline summary rows sit above their detail rows and to the right.
                            // This fits group heading rows being written before the rows they
                            // group.
                            s.OutlinesBelow = false;
                            s.OutlinesRight = true;

                            foreach (DataGridViewRow dataGridViewRow in item.SHEET_ROWS) {
                                //OUTLINE ROWS,GROUPED ROWS - start
                                if (c.EpH_GROUP_ROW_ITEM_LIST.Count > 0) {
                                    if (!c.EpH_GROUP_ROW_ITEM_LIST.GROUPING_COLUMN_NAME.EpH_IsNullOrWhiteSpace()) {
                                        grouping = AspExt.AspToInt32(dataGridViewRow.Cells[c.EpH_GROUP_ROW_ITEM_LIST.GROUPING_COLUMN_NAME].FormattedValue);
                                        #region ... postavi primarni nivo outline grupe ...
                                        if (c.EpH_GROUP_ROW_ITEM_LIST != null) {
                                            if (c.EpH_GROUP_ROW_ITEM_LIST.Count > 0) {
                                                // Only group values below 100 set an outline level
                                                // on the row; a value of 100 or more leaves the
                                                // row's level unchanged.
                                                if (grouping < 100) {
                                                    s.Rows[rowCounter].OutlineLevel = c.EpH_GROUP_ROW_ITEM_LIST.GetOutlineLevelByGroup(grouping);
                                                }
                                            }
                                        }
                                        #endregion
                                        int cellCounter = 0;
                                        // Looks up the group item whose GROUP_INDEX equals this
                                        // row's grouping value, falling back to a new
                                        // EpH_DGV_GroupedRowItem when none matches.
                                        EpH_DGV_GroupedRowItem gk = c.EpH_GROUP_ROW_ITEM_LIST.EpH_FirstOrDefault((p => grouping == p.GROUP_INDEX), new EpH_DGV_GroupedRowItem());
                                        // A row whose group item has a nonzero GROUP_INDEX is
                                        // written as a group heading instead of data. It holds
                                        // "HEADER_TEXT : value" merged across all columns, and the
                                        // loop moves to the next grid row without writing any of
                                        // its cells.
                                        if (gk.GROUP_INDEX != 0) {
                                            s[rowCounter, cellCounter].Value = gk.HEADER_TEXT + " : " + dataGridViewRow.Cells[(gk.GROUPED_COLUMN_NAME)].FormattedValue.ToString();
                                            var XLCellRange = new C1.C1Excel.XLCellRange(rowCounter, rowCounter, cellCounter, COLUMNS_DATA.Count - 1);
                                            s.MergedCells.Add(XLCellRange);
                                            for (int i = 0; i <= COLUMNS_DATA.Count - 1; i++) {
                                                // Group index 100 gets the ST_TOP_GRP style and any
                                                // other heading gets ST_TOP1_GRP, applied to every
                                                // cell of the merged range.
                                                s[rowCounter, i].Style = (gk.GROUP_INDEX == 100 ? EpH_StylesUNI.ST_TOP_GRP : EpH_StylesUNI.ST_TOP1_GRP);
                                            }
                                            rowCounter++;
                                            cellCounter++;
                                            continue;
                                        }
                                    }
                                }
                                //OUTLINE ROWS,GROUPED ROWS - end
                                foreach (DataGridViewCell dataGridViewCell in dataGridViewRow.Cells) {
                                    try {
                                        if (!dataGridViewCell.Visible) {
                                            continue;
                                        }
                                        // The formatted text is the default value. The branches
                                        // below replace it with a typed value, an image or a mark,
                                        // depending first on the column's style Tag and then on
                                        // the cell's value type.
                                        o = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.ToString();
                                        // A Tag on the column's DefaultCellStyle takes priority
                                        // over the value type. When a Tag is present, the
                                        // value-type branches further down are not consulted.
                                        if (dataGridViewCell.OwningColumn.DefaultCellStyle.Tag != null) {
                                            if (dataGridViewCell.OwningColumn.DefaultCellStyle.Tag is EpDataTypes) {
                                                switch ((EpDataTypes)dataGridViewCell.OwningColumn.DefaultCellStyle.Tag) {
                                                    case EpDataTypes.EpString: {
                                                            o = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue;

                                                            // The bold or regular variant of each style is
                                                            // chosen by isRowBold.
                                                            s[rowCounter, colCount].Style = (isRowBold ? EpH_StylesUNI.ST_BOLD_TEXT_CENTER : EpH_StylesUNI.ST_REGULAR_TEXT_CENTER);
                                                        }
                                                        break;
                                                    case EpDataTypes.EpDate: {
                                                            o = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue;

                                                            s[rowCounter, colCount].Style = (isRowBold ? EpH_StylesUNI.ST_BOLD_DATE : EpH_StylesUNI.ST_REGULAR_DATE);
                                                        }
                                                        break;
                                                    case EpDataTypes.EpDateTime: {
                                                            o = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue;

                                                            s[rowCounter, colCount].Style = (isRowBold ? EpH_StylesUNI.ST_BOLD_DATETIME : EpH_StylesUNI.ST_REGULAR_DATETIME);
                                                        }
                                                        break;
                                                    case EpDataTypes.EpTime: {
                                                            o = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue;

                                                            // Time values are kept as formatted text. A clone of
                                                            // the centered text style is set to right alignment
                                                            // and assigned to the cell.
                                                            var backup_ST_CELL_T = EpH_StylesUNI.ST_REGULAR_TEXT_CENTER.Clone();
                                                            backup_ST_CELL_T.AlignHorz = XLAlignHorzEnum.Right;

                                                            var backup_ST_CELL_T1 = EpH_StylesUNI.ST_BOLD_TEXT_CENTER.Clone();
                                                            backup_ST_CELL_T1.AlignHorz = XLAlignHorzEnum.Right;

                                                            s[rowCounter, colCount].Style = (isRowBold ? backup_ST_CELL_T1 : backup_ST_CELL_T);
                                                        }
                                                        break;
                                                    case EpDataTypes.EpDecimal: {
                                                            // Decimal columns store a real number so Excel can
                                                            // calculate with it. The clone takes the grid
                                                            // column's own Format string, so the sheet shows the
                                                            // same number format as the grid.
                                                            o = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.AspToDecimal();

                                                            var backup_ST_CELL_T = EpH_StylesUNI.ST_REGULAR_DECIMAL.Clone();
                                                            backup_ST_CELL_T.Format = dataGridViewCell.OwningColumn.DefaultCellStyle.Format;

                                                            var backup_ST_CELL_T1 = EpH_StylesUNI.ST_BOLD_DECIMAL.Clone();
                                                            backup_ST_CELL_T1.Format = dataGridViewCell.OwningColumn.DefaultCellStyle.Format;

                                                            s[rowCounter, colCount].Style = (isRowBold ? backup_ST_CELL_T1 : backup_ST_CELL_T);
                                                        }
                                                        break;
                                                }
                                            } else if (dataGridViewCell.OwningColumn.DefaultCellStyle.Tag is List<Color> && dataGridViewCell.ValueType == typeof(bool)) {
                                                bool checkValue = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.AspToBoolean();
                                                List<Color> lstColors = dataGridViewCell.OwningColumn.DefaultCellStyle.Tag as List<Color>;
                                                Color checkBoxColor = lstColors[checkValue ? 1 : 0];
                                                o = (checkValue ? BULLET_MARK : "");
                                                s[rowCounter, colCount].Style = EpH_StylesUNI.ST_CHECK_MARK;
                                                XLStyle backup = s[rowCounter, colCount].Style.Clone();
                                                backup.Font = new Font(backup.Font.FontFamily, backup.Font.Size + 1, System.Drawing.FontStyle.Bold);
                                                backup.ForeColor = checkBoxColor;
                                                s[rowCounter, colCount].Style = backup;
                                            } else if (dataGridViewCell.OwningColumn.DefaultCellStyle.Tag is List<Color>) {//DGV CheckBox Column
                                                int checkValue = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.AspToInt32();
                                                List<Color> lstColors = dataGridViewCell.OwningColumn.DefaultCellStyle.Tag as List<Color>;
                                                Color checkBoxColor = lstColors[checkValue];
                                                o = (checkValue > 0 ? BULLET_MARK : "");
                                                s[rowCounter, colCount].Style = EpH_StylesUNI.ST_CHECK_MARK;
                                                XLStyle backup = s[rowCounter, colCount].Style.Clone();
                                                backup.Font = new Font(backup.Font.FontFamily, backup.Font.Size + 1, System.Drawing.FontStyle.Bold);
                                                backup.ForeColor = checkBoxColor;
                                                s[rowCounter, colCount].Style = backup;
                                            } else if (dataGridViewCell.OwningColumn.DefaultCellStyle.Tag is EpH_ColorItemList) {
                                                int checkValue = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.AspToInt32();
                                                EpH_ColorItemList lstColors = dataGridViewCell.OwningColumn.DefaultCellStyle.Tag as EpH_ColorItemList;
                                                // The colour item is looked up by the integer value
                                                // through EpH_GetItem. Its ItemColor becomes the
                                                // mark's font colour.
                                                EpH_ColorItem chItem = lstColors.EpH_GetItem(checkValue);
                                                o = (checkValue > 0 ? BULLET_MARK : "");
                                                s[rowCounter, colCount].Style = EpH_StylesUNI.ST_CHECK_MARK;
                                                XLStyle backup = s[rowCounter, colCount].Style.Clone();
                                                backup.Font = new Font(backup.Font.FontFamily, backup.Font.Size + 1, System.Drawing.FontStyle.Bold);
                                                backup.ForeColor = chItem.ItemColor;
                                                s[rowCounter, colCount].Style = backup;
                                                // When the item asks for it, its ItemColorText
                                                // becomes an Excel comment on this data cell. The
                                                // comment title is the header cell's
                                                // EpAlternateHeaderText, or empty when the header
                                                // cell lacks that interface.
                                                if (chItem.ItemColorTextAsToolTip) {
                                                    string headerText = "";
                                                    if (dataGridViewCell.OwningColumn.HeaderCell is IEpDGV_ColumnHeaderCell) {
                                                        headerText = ((IEpDGV_ColumnHeaderCell)dataGridViewCell.OwningColumn.HeaderCell).EpAlternateHeaderText;
                                                    }
                                                    string comment = chItem.ItemColorText.ToString();
                                                    if (!comment.EpH_IsNullOrWhiteSpace()) {
                                                        // Same sizing as the header comments: split lines
                                                        // plus one, times 220, plus 320.
                                                        int lines = comment.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None).Count() + 1;
                                                        s.Comments.Add(rowCounter, colCount, headerText, comment, true);
                                                        s.Comments[s.Comments.Count - 1].TextBox.Rectangle = new System.Drawing.Rectangle(s.Comments[s.Comments.Count - 1].TextBox.Rectangle.X, s.Comments[s.Comments.Count - 1].TextBox.Rectangle.Y, 5000, lines * 220 + 320);
                                                    }
                                                }
                                            } else if (dataGridViewCell.OwningColumn.DefaultCellStyle.Tag is List<Image>) {
                                                // For an image-list Tag, the integer value selects
                                                // the image. An out-of-range index is swallowed,
                                                // leaving itm null and the cell empty.
                                                int checkValue = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.AspToInt32();
                                                List<Image> lstImages = dataGridViewCell.OwningColumn.DefaultCellStyle.Tag as List<Image>;
                                                Image itm = null;
                                                o = "";
                                                try {
                                                    itm = lstImages[checkValue];
                                                } catch {
                                                }
                                                if (itm != null) {
                                                    try {
                                                        var columnDataToCheckMaxWidth = COLUMNS_DATA[colCount];
                                                        // The image is fitted to the column's width,
                                                        // converted from twips to pixels, and to a height of
                                                        // 20. Any failure while resizing leaves the cell
                                                        // empty rather than aborting the row.
                                                        int maxWidth = C1XLBook.TwipsToPixels(columnDataToCheckMaxWidth.COLUMN_WIDTH);
                                                        int maxHeight = 20;
                                                        int neededWidth = 0;
                                                        int neededHeight = 0;
                                                        itm = EpH_GraphicsUtil.EpH_LoadAndResizeImage(itm, maxWidth, maxHeight, ref neededWidth, ref neededHeight);
                                                        o = itm;
                                                    } catch { }
                                                }
                                                s[rowCounter, colCount].Style = EpH_StylesUNI.ST_CHECK_MARK;
                                            } else if (dataGridViewCell.OwningColumn.DefaultCellStyle.Tag is EpH_ExportToAnyTagState) {
                                                switch ((EpH_ExportToAnyTagState)dataGridViewCell.OwningColumn.DefaultCellStyle.Tag) {
                                                    case EpH_ExportToAnyTagState.EpH_Decimal:
                                                        // Written as a decimal first so a non-string
                                                        // formatted value still exports as a number.
                                                        o = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.AspToDecimal();

                                                        s[rowCounter, colCount].Style = (isRowBold ? EpH_StylesUNI.ST_BOLD_N : EpH_StylesUNI.ST_REGULAR_N);

                                                        try {
                                                            // When the formatted value is a string, a blank one
                                                            // becomes an empty cell instead of 0, and anything
                                                            // else is converted to a decimal again.
                                                            if (dataGridViewCell.FormattedValueType == typeof(String)) {
                                                                if (dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.ToString().EpH_IsNullOrWhiteSpace()) {
                                                                    o = "";
                                                                } else {
                                                                    o = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.AspToDecimal();
                                                                }
                                                            }
                                                        } catch {
                                                        }

                                                        // The number style is cloned and given the grid
                                                        // column's Format, so the Excel cell shows the same
                                                        // format as the grid.
                                                        XLStyle backupEpH_Decimal = s[rowCounter, colCount].Style.Clone();
                                                        backupEpH_Decimal.Format = dataGridViewCell.OwningColumn.DefaultCellStyle.Format;
                                                        s[rowCounter, colCount].Style = backupEpH_Decimal;
                                                        break;
                                                    case EpH_ExportToAnyTagState.EpH_Integer:
                                                        // Same flow as the decimal case, but the value is
                                                        // written as an Int32.
                                                        o = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.AspToInt32();

                                                        s[rowCounter, colCount].Style = (isRowBold ? EpH_StylesUNI.ST_BOLD_N : EpH_StylesUNI.ST_REGULAR_N);

                                                        try {
                                                            if (dataGridViewCell.FormattedValueType == typeof(String)) {
                                                                if (dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.ToString().EpH_IsNullOrWhiteSpace()) {
                                                                    o = "";
                                                                } else {
                                                                    o = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.AspToInt32();
                                                                }
                                                            }
                                                        } catch {
                                                        }

                                                        XLStyle backupEpH_Integer = s[rowCounter, colCount].Style.Clone();
                                                        backupEpH_Integer.Format = dataGridViewCell.OwningColumn.DefaultCellStyle.Format;
                                                        s[rowCounter, colCount].Style = backupEpH_Integer;
                                                        break;
                                                    case EpH_ExportToAnyTagState.EpH_Boolean:
                                                        // Boolean-tagged columns hold 0/1 values. A
                                                        // non-string formatted value is written as that
                                                        // integer.
                                                        o = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.AspToInt32();

                                                        s[rowCounter, colCount].Style = (isRowBold ? EpH_StylesUNI.ST_BOLD_TEXT_CENTER : EpH_StylesUNI.ST_REGULAR_TEXT_CENTER);

                                                        try {
                                                            if (dataGridViewCell.FormattedValueType == typeof(String)) {
                                                                if (dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.ToString().EpH_IsNullOrWhiteSpace()) {
                                                                    o = "";
                                                                } else {
                                                                    // For string formatted values, 0 and 1 are replaced
                                                                    // by the captions "350" and "139" from bfMojCaption.
                                                                    // Any other integer keeps its numeric value.
                                                                    var checkValue1 = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.AspToInt32();
                                                                    if (checkValue1 == 0) {
                                                                        o = BazneFunkcije.bfMojCaption("350");
                                                                    } else if (checkValue1 == 1) {
                                                                        o = BazneFunkcije.bfMojCaption("139");
                                                                    }
                                                                }
                                                            }
                                                        } catch {
                                                        }

                                                        XLStyle backupEpH_Boolean = s[rowCounter, colCount].Style.Clone();
                                                        backupEpH_Boolean.Format = dataGridViewCell.OwningColumn.DefaultCellStyle.Format;
                                                        s[rowCounter, colCount].Style = backupEpH_Boolean;
                                                        break;
                                                }
                                            }
                                        } else if (dataGridViewCell.ValueType == typeof(short)) {
                                            // Columns without a Tag fall back to the cell's
                                            // ValueType; each integer width is converted to the
                                            // matching .NET type and uses the number style.
                                            o = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.AspToInt16();
                                            s[rowCounter, colCount].Style = (isRowBold ? EpH_StylesUNI.ST_BOLD_N : EpH_StylesUNI.ST_REGULAR_N);
                                        } else if (dataGridViewCell.ValueType == typeof(int)) {
                                            o = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.AspToInt32();
                                            s[rowCounter, colCount].Style = (isRowBold ? EpH_StylesUNI.ST_BOLD_N : EpH_StylesUNI.ST_REGULAR_N);
                                        } else if (dataGridViewCell.ValueType == typeof(long)) {
                                            o = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.AspToInt64();
                                            s[rowCounter, colCount].Style = (isRowBold ? EpH_StylesUNI.ST_BOLD_N : EpH_StylesUNI.ST_REGULAR_N);
                                        } else if (dataGridViewCell.ValueType == typeof(DateTime)) {
                                            DateTime date = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.AspToDateTime();
                                            // Dates before year 1900 are written as an empty cell;
                                            // for example, a default DateTime of year 1 becomes
                                            // "". Other dates are written as "dd.MM.yyyy" text, so
                                            // the cell holds a string, not a date value.
                                            o = date.Date.Year < 1900 ? "" : date.Date.ToString("dd.MM.yyyy");
                                            s[rowCounter, colCount].Style = (isRowBold ? EpH_StylesUNI.ST_BOLD_DATE : EpH_StylesUNI.ST_REGULAR_DATE);
                                        } else if (dataGridViewCell.ValueType == typeof(decimal)) {
                                            o = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.AspToDecimal();

                                            try {
                                                // A blank string formatted value becomes an empty
                                                // cell rather than 0; a non-string formatted value
                                                // keeps the decimal from the line above.
                                                if (dataGridViewCell.FormattedValueType == typeof(String)) {
                                                    if (dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.ToString().EpH_IsNullOrWhiteSpace()) {
                                                        o = "";
                                                    } else {
                                                        o = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.AspToDecimal();
                                                    }
                                                }
                                            } catch {
                                            }

                                            s[rowCounter, colCount].Style = (isRowBold ? EpH_StylesUNI.ST_BOLD_DECIMAL : EpH_StylesUNI.ST_REGULAR_DECIMAL);
                                        } else if (dataGridViewCell.ValueType == typeof(bool)) {
                                            bool checkVal = dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue.AspToBoolean();
                                            // True shows CHECK_MARK and false leaves the cell
                                            // empty; both use the check-mark style.
                                            o = (checkVal.AspToBoolean() ? CHECK_MARK : "");
                                            s[rowCounter, colCount].Style = EpH_StylesUNI.ST_CHECK_MARK;
                                        } else if (dataGridViewCell.ValueType == typeof(System.Drawing.Image)) {
                                            Image img = null;
                                            o = "";
                                            try {
                                                var columnDataToCheckMaxWidth = COLUMNS_DATA[colCount];
                                                // The cell's own image is used when present,
                                                // otherwise the image set on the column. A column
                                                // that is not a DataGridViewImageColumn throws here,
                                                // and the catch leaves the cell empty.
                                                img = (dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].FormattedValue as Image) ?? ((DataGridViewImageColumn)dataGridViewRow.Cells[dataGridViewCell.OwningColumn.Name].OwningColumn).Image;
                                                int maxWidth = C1XLBook.TwipsToPixels(columnDataToCheckMaxWidth.COLUMN_WIDTH);
                                                int maxHeight = 20;
                                                int neededWidth = 0;
                                                int neededHeight = 0;
                                                img = EpH_GraphicsUtil.EpH_LoadAndResizeImage(img, maxWidth, maxHeight, ref neededWidth, ref neededHeight);
                                                o = img;
                                            } catch { }
                                            s[rowCounter, colCount].Style = EpH_StylesUNI.ST_CHECK_MARK;
                                        } else {
                                            // Any other value type is written as its formatted
                                            // text with the plain text style.
                                            s[rowCounter, colCount].Style = (isRowBold ? EpH_StylesUNI.ST_BOLD_T : EpH_StylesUNI.ST_REGULAR_T);
                                        }
                                        if (calculateTotal_SubTotal) {
                                            var backup = s[rowCounter, colCount].Style.Clone();
                                            backup.Font = new Font(backup.Font.FontFamily, backup.Font.Size, System.Drawing.FontStyle.Bold);
                                            backup.BackColor = (grouping == 100 ? EpH_StylesUNI.ST_TOP_GRP.BackColor : EpH_StylesUNI.ST_TOP1_GRP.BackColor);
                                            s[rowCounter, colCount].Style = backup;
                                        }
                                        // The value is written after the style, and colCount
                                        // advances only for visible cells.
                                        s[rowCounter, colCount].Value = o;
                                        colCount++;
                                    } catch (Exception ex) {
                                        // A failure in any cell stops the whole export. The
                                        // message is shown, and the outer finally still raises the
                                        // stop event with the cancel flag.
                                        PorukaDlg.PrikaziGresku(ex.Message);
                                        return false;
                                    }
                                }
                                rowCounter++;
                                // Resetting colCount starts the next row at column 0.
                                colCount = 0;
                            }
                            //SUBTOTAL,TOTAL - start
                            rowCounter++;
                            // The increment just above leaves one blank row between the data and
                            // the totals row.
                            colCount = 0;
                            int rowTotalBegin = rowCounter;
                            // The totals event lets a handler supply a separate grid whose first
                            // row holds the totals, plus optional label ranges. Setting
                            // EpH_Cancel, or leaving the grid null or without a data source or
                            // rows, skips the totals row.
                            var getEpH_InitExportTotal = new EpH_InitExportTotalEventArgs(false, null, null, new List<EpH_ExcelRange_Data>() { }, null, new object[] { });
                            OnEpH_InitExportTotal(new object(), getEpH_InitExportTotal);
                            if (getEpH_InitExportTotal.EpH_Cancel == false) {
                                if (getEpH_InitExportTotal.EpH_DGV != null) {
                                    try {
                                        if (getEpH_InitExportTotal.EpH_DGV.DataSource != null) {
                                            if (getEpH_InitExportTotal.EpH_DGV.Rows.Count > 0) {
                                                // Fixed totals row height of 440.
                                                s.Rows[rowCounter].Height = 440;
                                                foreach (DataGridViewColumn col in getEpH_InitExportTotal.EpH_DGV.Columns) {
                                                    //ne prikazujemo sakrivene kolone
                                                    if (!col.Visible) {
                                                        continue;
                                                    }
                                                    //--------------------
                                                    if (col.DataPropertyName.ToLower().Contains("grouping".ToLower())) {
                                                        continue;
                                                    }
                                                    if (col.DataPropertyName.ToLower().Contains("group".ToLower())) {
                                                        continue;
                                                    }
                                                    if (col.DataPropertyName.ToLower().Contains("expand".ToLower())) {
                                                        continue;
                                                    }
                                                    if (col.DataPropertyName.ToLower().Contains("Visible".ToLower())) {
                                                        continue;
                                                    }

                                                    //--------------------
                                                    o = getEpH_InitExportTotal.EpH_DGV[col.Index, 0].FormattedValue.ToString();
                                                    // Any EpH_ExportToAnyTagState Tag is treated as
                                                    // decimal here. A blank string becomes an empty
                                                    // cell, and the style clone takes the column's
                                                    // Format.
                                                    if (col.DefaultCellStyle.Tag is EpH_ExportToAnyTagState) {
                                                        o = getEpH_InitExportTotal.EpH_DGV.Rows[0].Cells[col.Index].FormattedValue.AspToDecimal();
                                                        EpH_StylesUNI.ST_TOTAL_D.BackColor = Color.LightYellow;
                                                        s[rowCounter, colCount].Style = EpH_StylesUNI.ST_TOTAL_D;

                                                        o = getEpH_InitExportTotal.EpH_DGV.Rows[0].Cells[col.Index].FormattedValue.AspToDecimal();
                                                        try {
                                                            if (getEpH_InitExportTotal.EpH_DGV.Rows[0].Cells[col.Index].FormattedValueType == typeof(String)) {
                                                                if (getEpH_InitExportTotal.EpH_DGV.Rows[0].Cells[col.Index].FormattedValue.ToString().EpH_IsNullOrWhiteSpace()) {
                                                                    o = "";
                                                                } else {
                                                                    o = getEpH_InitExportTotal.EpH_DGV.Rows[0].Cells[col.Index].FormattedValue.AspToDecimal();
                                                                }
                                                            }
                                                        } catch {
                                                        }

                                                        // The yellow background is set on ST_TOTAL_D and the
                                                        // style is applied again, after which a clone
                                                        // receives the column's Format.
                                                        EpH_StylesUNI.ST_TOTAL_D.BackColor = Color.LightYellow;
                                                        s[rowCounter, colCount].Style = EpH_StylesUNI.ST_TOTAL_D;
                                                        XLStyle backup3 = s[rowCounter, colCount].Style.Clone();
                                                        backup3.Format = col.DefaultCellStyle.Format;
                                                        s[rowCounter, colCount].Style = backup3;
                                                    } else {
                                                        // Untagged total columns are typed by ValueType.
                                                        // Boolean, date and time-span totals are written as
                                                        // empty cells with the plain total style.
                                                        if (col.ValueType == typeof(short)) {
                                                            o = getEpH_InitExportTotal.EpH_DGV.Rows[0].Cells[col.Index].FormattedValue.AspToInt16();
                                                            s[rowCounter, colCount].Style = EpH_StylesUNI.ST_TOTAL_N;
                                                        } else if (col.ValueType == typeof(int)) {
                                                            o = getEpH_InitExportTotal.EpH_DGV.Rows[0].Cells[col.Index].FormattedValue.AspToInt32();
                                                            s[rowCounter, colCount].Style = EpH_StylesUNI.ST_TOTAL_N;
                                                        } else if (col.ValueType == typeof(long)) {
                                                            o = getEpH_InitExportTotal.EpH_DGV.Rows[0].Cells[col.Index].FormattedValue.AspToInt64();
                                                            s[rowCounter, colCount].Style = EpH_StylesUNI.ST_TOTAL_N;
                                                        } else if (col.ValueType == typeof(decimal)) {
                                                            o = getEpH_InitExportTotal.EpH_DGV.Rows[0].Cells[col.Index].FormattedValue.AspToDecimal();
                                                            s[rowCounter, colCount].Style = EpH_StylesUNI.ST_TOTAL_D;
                                                        } else if (col.ValueType == typeof(bool)) {
                                                            o = "";
                                                            s[rowCounter, colCount].Style = EpH_StylesUNI.ST_TOTAL;
                                                        } else if (col.ValueType == typeof(DateTime)) {
                                                            o = "";
                                                            s[rowCounter, colCount].Style = EpH_StylesUNI.ST_TOTAL;
                                                        } else if (col.ValueType == typeof(TimeSpan)) {
                                                            o = "";
                                                            s[rowCounter, colCount].Style = EpH_StylesUNI.ST_TOTAL;
                                                        } else {
                                                            s[rowCounter, colCount].Style = EpH_StylesUNI.ST_TOTAL;
                                                        }
                                                    }
                                                    s[rowCounter, colCount].Value = o;
                                                    colCount++;
                                                }

                                                XLCellRange cr2 = null;

                                                // Each range from the handler merges the totals row
                                                // from column ROW_FROM to column ROW_TO and puts
                                                // RANGE_TEXT in its first cell. Without ranges,
                                                // "Total :" goes into column 0.
                                                if (getEpH_InitExportTotal.EpH_RANGE_DATA.Count > 0) {
                                                    foreach (EpH_ExcelRange_Data item1 in getEpH_InitExportTotal.EpH_RANGE_DATA) {
                                                        cr2 = new C1.C1Excel.XLCellRange(rowCounter, rowCounter, item1.ROW_FROM, item1.ROW_TO);
                                                        // ST_TOTAL is set to an empty format and left
                                                        // alignment before being applied to the label range.
                                                        EpH_StylesUNI.ST_TOTAL.Format = "";
                                                        EpH_StylesUNI.ST_TOTAL.AlignHorz = XLAlignHorzEnum.Left;
                                                        cr2.Style = EpH_StylesUNI.ST_TOTAL;
                                                        s.MergedCells.Add(cr2);
                                                        s[rowCounter, item1.ROW_FROM].Value = item1.RANGE_TEXT;
                                                    }
                                                } else {
                                                    cr2 = new C1.C1Excel.XLCellRange(rowCounter, rowCounter, 0, 0);
                                                    EpH_StylesUNI.ST_TOTAL.Format = "";
                                                    EpH_StylesUNI.ST_TOTAL.AlignHorz = XLAlignHorzEnum.Left;
                                                    cr2.Style = EpH_StylesUNI.ST_TOTAL;
                                                    s.MergedCells.Add(cr2);
                                                    s[rowCounter, 0].Value = "Total :";
                                                }
                                            }
                                        }
                                    } catch {
                                    } finally {
                                        // Runs whether or not the totals row was written or failed
                                        // part way.
                                        rowCounter++;
                                        colCount = 0;
                                    }
                                }
                            }
                            //SUBTOTAL,TOTAL - end

                            int colCounter1 = 0;
                            // Every row above the column header is merged across all exported
                            // columns so the header texts span the table width. With an offset of
                            // 8 and 5 columns, rows 0–7 are each merged over columns 0–4.
                            for (int i = 0; i <= colZaglavljaGridOffsetTo - 1; i++) {
                                XLCellRange cr1 = new C1.C1Excel.XLCellRange(i, i, colCounter1, COLUMNS_DATA.Count - 1);
                                s.MergedCells.Add(cr1);
                            }

                            // Rows 0–2 hold the active company's name, address and place, as read
                            // from Setuj.
                            string naziv_firme = Setuj.pNazivAktivnogPreduzeca;
                            s[0, 0].Value = naziv_firme;
                            s[0, 0].Style = EpH_StylesUNI.ST_HEADER_0;

                            s[1, 0].Value = Setuj.pAdresaAktivnogPreduzeca;
                            s[1, 0].Style = EpH_StylesUNI.ST_HEADER_0;

                            s[2, 0].Value = Setuj.pMestoAktivnogPreduzeca;
                            s[2, 0].Style = EpH_StylesUNI.ST_HEADER_0;

                            //ovo je naslov vrste izvjestaja
                            s[4, 0].Value = myFileName.EpH_ToUpperFirstLetter();
                            // Row 4 holds the title: the file name or the sheet name, passed
                            // through EpH_ToUpperFirstLetter. Row 3 is left empty.
                            s[4, 0].Style = EpH_StylesUNI.ST_HEADER_N;

                            // rowCounter is reused here, after all data and totals have been
                            // written, to place the header lines from row 5 down.
                            rowCounter = colZaglavljaHeaderTop;
                            if (c.EpH_REDOVI_ZAGLAVLJA.Count > 0) {
                                for (int i = 0; i < c.EpH_REDOVI_ZAGLAVLJA.Count; i++) {
                                    s[rowCounter, 0].Value = c.EpH_REDOVI_ZAGLAVLJA[i].ToString();
                                    // The first header line gets ST_HEADER_N1 and the rest get
                                    // ST_HEADER_0.
                                    s[rowCounter, 0].Style = (i == 0 ? EpH_StylesUNI.ST_HEADER_N1 : EpH_StylesUNI.ST_HEADER_0);
                                    rowCounter++;
                                }
                            }

                            colCounter1 = 0;

                            for (int i = colZaglavljaGridOffsetTo; i <= colZaglavljaGridOffsetTo + (BrojRedovaZaglavlja1 - 1); i++) {
                                // Header rows are sized in twips at 20 per point; the default of
                                // 23 gives 460.
                                s.Rows[i].Height = RowZaglavljaHeight1 * 20; //20 twip
                            }

                            XLCellRange cr = null;

                            // colCounter1 is the Excel column of each column-data entry, in list
                            // order, so COLUMNS_DATA must follow the same order as the visible
                            // cells written above.
                            foreach (EpH_DGV_Columns_Data cData in COLUMNS_DATA) {
                                // A column with a non-empty COLLAPSE_FROM_TO_LIST also gets a band
                                // header. The band spans from its Column_ID to the last index in
                                // that list, on one header row.
                                if (cData.COLLAPSE_FROM_TO_LIST.Count > 0) {
                                    XLStyle backup = GetHeaderStyle(cData.COLUMN_INDEX, g);
                                    int lineBase = 0;
                                    try {
                                        // The band text is the first non-empty entry of
                                        // HEADER_LINES, and its index chooses the header row. If
                                        // every entry is empty, First throws and the catch keeps
                                        // index 0.
                                        var validLineIndex = cData.HEADER_LINES.Select((v, i) => new {
                                            Value = v,
                                            Index = i
                                        }).Where(p => p.Value != "").Select(p => p.Index);
                                        if (validLineIndex != null) {
                                            lineBase = validLineIndex.First();
                                        }
                                    } catch {
                                    }
                                    // With offset 8 and lineBase 1, the band sits on row 9, from
                                    // Column_ID to the last collapse column.
                                    cr = new C1.C1Excel.XLCellRange(colZaglavljaGridOffsetTo + lineBase, colZaglavljaGridOffsetTo + lineBase, cData.Column_ID, cData.COLLAPSE_FROM_TO_LIST[cData.COLLAPSE_FROM_TO_LIST.Count - 1]);
                                    s.MergedCells.Add(cr);

                                    for (int i = cr.RowFrom; i <= cr.RowTo; i++) {
                                        for (int j = cData.Column_ID; j <= cData.COLLAPSE_FROM_TO_LIST[cData.COLLAPSE_FROM_TO_LIST.Count - 1]; j++) {
                                            s[i, j].Style = backup;
                                            s[i, j].Value = cData.HEADER_LINES.GetValue(lineBase);
                                        }
                                    }

                                    int collapseColumns = 0;
                                    try {
                                        // Counts columns up to and including this one that carry a
                                        // collapse box; this branch uses <=. The column's own
                                        // header then starts that many rows lower, so it sits
                                        // below the band rows.
                                        collapseColumns = COLUMNS_DATA.OfType<EpH_DGV_Columns_Data>().Where(c1 => c1.Column_ID <= colCounter1 && c1.CollapseExpandBox).ToList().Count;
                                    } catch { }

                                    int collapseFromRow = colZaglavljaGridOffsetTo + collapseColumns;
                                    // For example, offset 8 with 3 header rows and a count of 1
                                    // merges rows 9–10 of this column for its header text.
                                    int collapseToRow = colZaglavljaGridOffsetTo + (BrojRedovaZaglavlja1 - 1);
                                    cr = new C1.C1Excel.XLCellRange(collapseFromRow, collapseToRow, colCounter1, colCounter1);

                                    XLStyle backup1 = GetHeaderStyle(cData.COLUMN_INDEX, g);
                                    s.MergedCells.Add(cr);
                                    for (int i = collapseFromRow; i <= collapseToRow; i++) {
                                        s[i, colCounter1].Style = backup1;
                                        s[i, colCounter1].Value = cData.COLUMN_HEADER_TEXT;
                                    }
                                    // Column width comes from the column data, in the same unit
                                    // that is converted to pixels for images above.
                                    s.Columns[colCounter1].Width = cData.COLUMN_WIDTH;
                                    if (cData.CollapseExpandBox) {
                                        if (cData.COLLAPSE_FROM_TO_LIST.Count > 0) {
                                            for (int i = 0; i < cData.COLLAPSE_FROM_TO_LIST.Count; i++) {
                                                // Every column listed in COLLAPSE_FROM_TO_LIST gets
                                                // outline level 1, so Excel can collapse them under
                                                // the box column.
                                                s.Columns[cData.COLLAPSE_FROM_TO_LIST[i]].OutlineLevel = 1;
                                            }
                                        }
                                    }
                                } else {
                                    int collapseColumns = 0;
                                    try {
                                        // For plain columns only earlier columns with a collapse
                                        // box are counted, using strict <, to push the header down
                                        // below their band rows.
                                        collapseColumns = COLUMNS_DATA.OfType<EpH_DGV_Columns_Data>().Where(c1 => c1.Column_ID < colCounter1 && c1.CollapseExpandBox).ToList().Count;
                                    } catch { }

                                    int collapseFromRow = colZaglavljaGridOffsetTo + collapseColumns;
                                    int collapseToRow = colZaglavljaGridOffsetTo + (BrojRedovaZaglavlja1 - 1);

                                    cr = new C1.C1Excel.XLCellRange(collapseFromRow, collapseToRow, colCounter1, colCounter1);
                                    XLStyle backup = GetHeaderStyle(cData.COLUMN_INDEX, g);
                                    s.MergedCells.Add(cr);
                                    for (int i = collapseFromRow; i <= collapseToRow; i++) {
                                        s[i, colCounter1].Style = backup;
                                        s[i, colCounter1].Value = cData.COLUMN_HEADER_TEXT;
                                    }
                                    s.Columns[colCounter1].Width = cData.COLUMN_WIDTH;
                                }
                                colCounter1++;
                            }
                        }
                        // Print settings are set on the first sheet only. It prints in black and
                        // white, two copies, portrait and centred horizontally, with top and
                        // bottom margins of 1 and no side margins.
                        XLPrintSettings xLPrintSettings1 = g.Sheets[0].PrintSettings;
                        xLPrintSettings1.BlackAndWhite = true;
                        xLPrintSettings1.Copies = 2;
                        xLPrintSettings1.MarginTop = 1.0;
                        xLPrintSettings1.MarginBottom = 1.0;
                        xLPrintSettings1.MarginLeft = 0.0;
                        xLPrintSettings1.MarginRight = 0.0;
                        xLPrintSettings1.Landscape = false;
                        xLPrintSettings1.CenterHorizontal = true;

                        #region ... saving and fast viewing for excel ...
                        // With this flag true, only the .xlsx filter and extension are offered.
                        var useNewExcel = true;
                        SaveFileDialog saveFileDialog = null;
                        using (saveFileDialog = new SaveFileDialog()) {
                            saveFileDialog.InitialDirectory = PUTANJA_ZA_EXPORT;
                            // The suggested name is the export file name, " - ", and the current
                            // time. Characters that are invalid in file paths, such as the colons
                            // of the time, are replaced with "_".
                            saveFileDialog.FileName = c.EpH_FILE_NAME + " - " + $@"{DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss").EpH_RemoveInvalidFilePathCharacters("_")}";
                            string extension = ".xlsx";
                            if (!useNewExcel) {
                                saveFileDialog.Filter = "Excel|*.xls|Excel 2010|*.xlsx";
                                extension = ".xls";
                            } else {
                                saveFileDialog.Filter = "Excel 2010|*.xlsx";
                            }
                            saveFileDialog.FilterIndex = 1;
                            // Three save paths follow. When EpH_BezOtvaranjaExportovanogDokumenta
                            // is set, a dialog saves the file without opening it. When
                            // EpH_OpenExcelAutomatically is set, the file is saved straight into
                            // PUTANJA_ZA_EXPORT and opened. Otherwise a dialog saves the file and
                            // the user is asked whether to open it.
                            if (c.EpH_BezOtvaranjaExportovanogDokumenta) {
                                if (saveFileDialog.ShowDialog() == DialogResult.OK) {
                                    try {
                                        g.Save(saveFileDialog.FileName);
                                        exportFilePath = saveFileDialog.FileName;
                                    } catch (Exception exc) {
                                        // The save error is recognised by comparing its exact
                                        // message text. That case shows message "6829" as
                                        // information, any other error is shown as an error, and
                                        // both return false.
                                        if (exc.Message == "Failed to create storage file.") {
                                            PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                                            return false;
                                        } else {
                                            PorukaDlg.PrikaziGresku(exc.Message);
                                            return false;
                                        }
                                    }
                                }
                            } else {
                                if (c.EpH_OpenExcelAutomatically) {
                                    try {
                                        // No dialog is shown on this path; the name and extension
                                        // come from the dialog's FileName property and are
                                        // appended to PUTANJA_ZA_EXPORT.
                                        var filePath = PUTANJA_ZA_EXPORT + @"\" + saveFileDialog.FileName + extension;
                                        g.Save(filePath);
                                        exportFilePath = filePath;
                                        BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(filePath);
                                    } catch (Exception exc) {
                                        if (exc.Message == "Failed to create storage file.") {
                                            PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                                            return false;
                                        } else {
                                            PorukaDlg.PrikaziGresku(exc.Message);
                                            return false;
                                        }
                                    }
                                } else {
                                    if (saveFileDialog.ShowDialog() == DialogResult.OK) {
                                        try {
                                            g.Save(saveFileDialog.FileName);
                                            exportFilePath = saveFileDialog.FileName;
                                        } catch (Exception exc) {
                                            if (exc.Message == "Failed to create storage file.") {
                                                PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                                                return false;
                                            } else {
                                                PorukaDlg.PrikaziGresku(exc.Message);
                                                return false;
                                            }
                                        }
                                        // A Yes to question "6915" opens the saved file. Otherwise
                                        // a message box with texts "4" and "4389" is shown.
                                        if (PorukaDlg.PrikaziDialogPitanjeDaNe(BazneFunkcije.dajTextPoruke("6915")) == DialogResult.Yes) {
                                            BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(saveFileDialog.FileName);
                                        } else {
                                            BazneKlase.EpUtil.EpMessageBox.Show(BazneFunkcije.dajTextPoruke("4"), BazneFunkcije.dajTextPoruke("4389"));
                                        }
                                    }
                                }
                            }
                        }
                        #endregion
                        // Reached even when a save dialog was cancelled, so success here does not
                        // guarantee a file was written.
                        isExportOk = true;
                    }
                    #endregion
                } catch (Exception ex) {
                    // Any other failure, including the casts of the extra-data array, shows the
                    // message and reports failure.
                    PorukaDlg.PrikaziGresku(ex.Message);
                    isExportOk = false;
                } finally {
                    // Always raised, so listeners get the stop event after every start event. The
                    // cancel flag is the inverse of success, and the path is empty when nothing
                    // was saved.
                    OnEpH_StopExport(new object(), new EpH_StopExportEventArgs(!isExportOk, exportFilePath));
                }
                return isExportOk;
            }
        }
    }
}
