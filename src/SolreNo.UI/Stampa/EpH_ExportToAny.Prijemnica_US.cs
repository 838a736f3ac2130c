/*
 * Builds a one-sheet Excel workbook from a DataGridView, then saves it to the temp folder, to a
 * file the user picks or to the export folder, and can open it afterwards. The method first raises
 * a start event. The argument object it passes in supplies the grid, the column data, the header
 * lines, the grouping settings and the custom format. Data rows are written below a reserved
 * header block, followed by a totals row taken from a second event and an optional footer. The
 * header block and column headers are filled in last, on top rows that were skipped earlier. The
 * row cursor g carries the write position through these stages, so they must stay in this order. A
 * stop event reports the outcome in every case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using C1.C1Excel;
using System.IO;
using Albeno.Windows.Controls.HubieDialogs;
using BibliotekaKlasa;
using BazneKlase;
using System.Diagnostics;

namespace SolreNo.UI.Stampa
{
    public partial class EpH_ExportToAny
    {
        public partial class EpH_ExcelExports : IEpH_ExportEventHelper
        {
            /// <summary>
            /// Returns true only when the workbook was built and the chosen save path finished
            /// without error. Every failure path shows a message and returns false. That includes a
            /// null grid, an error on any cell, a failed save and any unexpected exception. The
            /// finally block raises the stop event on all of these paths.
            /// </summary>
            public bool EpH_ExportExcel_Prijemnica_US()
            {
                // Stays false until the last statement of the successful path. The stop event
                // reports its negation as the failed flag, and the method returns it.
                bool jeliUspesno = false;
                // Remains empty unless a save succeeds. It is then set to the path that was
                // written, so the stop event can report where the file went. A cancelled save
                // dialog leaves it empty while the method still returns true.
                string putanjaPrijemniceExel = "";

                string poljeKomentara = "";
                C1XLBook book = null;

                try
                {
                    #region Start export event

                    book = new C1XLBook();
                    book.CompatibilityMode = C1.C1Excel.CompatibilityMode.Excel2007; //Može da  [sadrži maksimalno 1.048.576 redova ,su u redu za Excel 2007+ (Excel 97–2003 maksimum je 65.536 redova)]
                    // Clearing the sheets leaves the sheet added below as the only one, at index
                    // 0. The print settings are later read from book.Sheets[0], so they land on
                    // that sheet.
                    book.Sheets.Clear();

                    // These are only defaults for the start event arguments. After the event, both
                    // are overwritten with the header row count and row height from the argument
                    // object.
                    int redniBrojPoSkipRowu = 1;
                    int newSkipRow = 23;

                    // The event argument object is created with defaults: empty column and header
                    // lists, no grouping and a fresh custom format. Whatever the object holds
                    // after OnEpH_StartExport returns drives the rest of the export. Its grid,
                    // column data, header lines, sheet and file names, and save flags are all read
                    // from it.
                    EpH_StartExportEventArgs e = new EpH_StartExportEventArgs(EXPORT_TYPE, EpH_ExportMethodName, false, null, null, EpH_ExportToAny.NASLOV_IZVESTAJA, "虱VтeтβвЛио↔⇔▲▼", new List<string>(), new List<EpH_DGV_Columns_Data>(), DGV, null, redniBrojPoSkipRowu, newSkipRow, new object[0], ",", ",", false, true, false, false, new EpH_CustomFormatExcelDocument());
                    this.OnEpH_StartExport(new object(), e);

                    // Registers the shared style set on this book. Every ST_* style used below,
                    // and GetHeaderStyle, depend on this call running before any cell is styled.
                    EpH_C1_Helper.EpH_StylesUNI.GetStylesUNI(book);

                    #endregion

                    // With no grid there is nothing to export. The method skips straight to the
                    // finally block and returns false, and no file is written.
                    if (e.EpH_DGV != null)
                    {
                        #region obeležene stvari

                        // The column list is deep-cloned. Columns added here when it is empty
                        // therefore never change the list held by the event arguments.
                        List<EpH_DGV_Columns_Data> EpH_DGV_Columns_Data_Temp = EpExtendedMethodes.EpH_DeepClone<List<EpH_DGV_Columns_Data>>(e.EpH_COLUMNS_DATA);

                        String worksheetName = "";
                        string nazivDokumenta = "";

                        redniBrojPoSkipRowu = e.EpH_BrojRedovaZaglavlja;
                        newSkipRow = e.EpH_RowZaglavljaHeight;

                        // c1 is the number of rows above the filter lines. By default it is 5:
                        // three company rows, a blank row and the document title row. With custom
                        // header lines it becomes their count plus 2 (one blank row and the
                        // title). For example, 3 custom lines give c1 = 5. Any exception while
                        // reading the custom header, such as a missing format object, keeps the
                        // value 5.
                        int c1 = 5;

                        try
                        {
                            if (e.XCustomFormat.XCustomReportHeader.Count > 0)
                            {
                                c1 = e.XCustomFormat.XCustomReportHeader.Count + 2;
                            }
                        }
                        catch { }
                        int c2 = e.EpH_REDOVI_ZAGLAVLJA.Count + 1; //1 je zbog toga što između prikazaca dokumenta i filtera postoji prazan jedan red
                        // Without the document header, both counts drop to zero, so the column
                        // headers start at row 0.
                        if (!e.EpH_ExportSaZaglavljemDokumenta)
                        {
                            c1 = 0;
                            c2 = 0;
                        }

                        // c4 is the first column-header row. Example: 3 custom header lines (c1 =
                        // 5) and 2 filter lines (c2 = 3) give c4 = 8. Rows 0 to 7 then hold the
                        // header block, and the column headers start at row 8.
                        int c4 = c1 + c2;

                        int columnIndex = 0;
                        int grouping = 0;
                        // g is the next sheet row to write. Data begins after the column-header
                        // rows. Continuing the example with 2 header rows, g starts at 10, leaving
                        // rows 8 and 9 for the headers written at the end.
                        int g = c4 + redniBrojPoSkipRowu;

                        try
                        {
                            // Both names are cleaned before use: the sheet name becomes the
                            // worksheet title, and the file name becomes part of every saved path.
                            // A failure here leaves them unchanged.
                            e.EpH_SHEET_NAME = EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(e.EpH_SHEET_NAME, "_");
                            e.EpH_FILE_NAME = EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(e.EpH_FILE_NAME, "_");
                        }
                        catch { }

                        #endregion

                        #region setovanje FILTERA i POSTAVKI i CustomRenget za IZVOZ u EXCEL

                        // An empty or whitespace sheet name falls back to "Izvestaj".
                        worksheetName = EpExtendedMethodes.EpH_IsNullOrWhiteSpace(e.EpH_SHEET_NAME) ? "Izvestaj" : e.EpH_SHEET_NAME;
                        nazivDokumenta = e.EpH_FILE_NAME;

                        // Excel limits sheet names to 31 characters. Cutting to 30 keeps longer
                        // names within that limit.
                        if (worksheetName.Length > 30)
                        {
                            worksheetName = worksheetName.Substring(0, 30);
                        }

                        //SHEET naziv kartice Excela
                        XLSheet sheet = book.Sheets.Add(worksheetName);
                        // Widths on this sheet are in twips, the same unit as COLUMN_WIDTH, which
                        // is converted with TwipsToPixels further down.
                        sheet.DefaultColumnWidth = 2000;
                        sheet.Scale = 100;

                        // When the event supplied no column data, a list is built from the grid's
                        // visible columns in display order. This list decides how many sheet
                        // columns are merged, styled and given headers, so it must match the
                        // visible cells written per row.
                        if (EpH_DGV_Columns_Data_Temp.Count == 0)
                        {
                            if (e.EpH_DGV != null)
                            {
                                foreach (DataGridViewColumn dgvc in e.EpH_DGV.Columns)
                                {
                                    if (!dgvc.Visible)
                                    {
                                        continue;
                                    }

                                    EpH_DGV_Columns_Data_Temp.Add(new EpH_DGV_Columns_Data(dgvc));

                                    // Header cells that carry a column remark become Excel
                                    // comments on the first column-header row (c4). The comment is
                                    // placed at the sheet column counted over visible columns
                                    // only.
                                    if (dgvc.HeaderCell is IEpDGV_ColumnHeaderCell)
                                    {
                                        poljeKomentara = ((IEpDGV_ColumnHeaderCell)dgvc.HeaderCell).EpKomentarKolone;
                                        if (!poljeKomentara.EpH_IsNullOrWhiteSpace())
                                        {
                                            // The note height grows with the line count of the
                                            // remark. A two-line remark splits into 2 parts, and
                                            // adding 1 gives 3. The height is then 3 × 220 + 320 =
                                            // 980, with a fixed width of 5000.
                                            int poljeKomentaraBrojRedova = poljeKomentara.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None).Count() + 1;
                                            sheet.Comments.Add(c4, columnIndex, dgvc.HeaderText, poljeKomentara, true);
                                            sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle = new System.Drawing.Rectangle(sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle.X, sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle.Y, 5000, (poljeKomentaraBrojRedova * 220) + 320);
                                        }
                                    }

                                    columnIndex++;
                                }
                            }
                        }

                        #endregion

                        #region prolaz koda za izvoz i setovanje stilova

                        // value1 holds the value for the current cell. totalSum is shared by the
                        // group aggregate cells and the totals row.
                        object value1 = null;
                        object totalSum = null;

                        // isGroup and groupRow start false. While they stay false, the regular,
                        // non-bold style variants are chosen in the cell loop below.
                        bool isGroup = false;
                        int totalLvl = 0;

                        columnIndex = 0;
                        grouping = 0;
                        bool groupRow = false;
                        // Outline summary rows sit above their detail rows. This matches group
                        // header rows being written before their members.
                        sheet.OutlinesBelow = false;
                        sheet.OutlinesRight = true;
                        // This is the last column that a group header merge can cover. It defaults
                        // to the final column, and an aggregate list moves it to just before the
                        // first aggregate column.
                        int firstSumsColb = EpH_DGV_Columns_Data_Temp.Count - 1;

                        #region UŽIVO PRIKAZ PODATAKA POČINJE EVO OVDE

                        // Each grid row produces exactly one sheet row at g. A row is written
                        // either as a group header with its aggregates, or as a data row with one
                        // cell per visible column.
                        foreach (DataGridViewRow dgvr in e.EpH_DGV.Rows)
                        {
                            #region Grupisanje u e.EpD_DGV

                            // Grouping is handled only when the group list has items and names a
                            // grouping column. Otherwise every row is written as plain data.
                            if (e.EpH_GROUP_ROW_ITEM_LIST.Count > 0)
                            {
                                if (!EpExtendedMethodes.EpH_IsNullOrWhiteSpace(e.EpH_GROUP_ROW_ITEM_LIST.GROUPING_COLUMN_NAME))
                                {
                                    // The grouping value is read from the named column's formatted
                                    // text and converted to an int. The value 100 marks the top
                                    // group level, and values from 100 down mark nested levels.
                                    grouping = AspExt.AspToInt32(dgvr.Cells[e.EpH_GROUP_ROW_ITEM_LIST.GROUPING_COLUMN_NAME].FormattedValue);

                                    try
                                    {
                                        // Example: an aggregate first at column 6 makes group
                                        // header merges stop at column 5, so the aggregate cells
                                        // stay separate. With an empty aggregate list the index
                                        // access throws, and the default from above is kept.
                                        firstSumsColb = e.EpH_GROUP_ROW_ITEM_LIST.AGGREGATE_ITEMS_LIST[0].INDEX - 1;
                                    }
                                    catch { }

                                    if (e.EpH_GROUP_ROW_ITEM_LIST != null)
                                    {
                                        if (e.EpH_GROUP_ROW_ITEM_LIST.Count > 0)
                                        {
                                            // Rows whose grouping value is below 100 get an
                                            // outline level from the group list. Grouping 100
                                            // leaves the level unset, so those rows stay outside
                                            // the outline.
                                            if (grouping < 100)
                                            {
                                                sheet.Rows[g].OutlineLevel = e.EpH_GROUP_ROW_ITEM_LIST.GetOutlineLevelByGroup(grouping);
                                            }
                                        }
                                    }

                                    // Looks up the group item whose GROUP_INDEX equals this row's
                                    // grouping value. When none matches, the supplied fallback
                                    // item is returned. A GROUP_INDEX of 0 sends the row to the
                                    // ordinary data path.
                                    EpH_DGV_GroupedRowItem groupedRowItem = EpExtendedMethodes.EpH_FirstOrDefault<EpH_DGV_GroupedRowItem>(e.EpH_GROUP_ROW_ITEM_LIST, item => grouping == item.GROUP_INDEX, new EpH_DGV_GroupedRowItem());
                                    if (groupedRowItem.GROUP_INDEX != 0)
                                    {
                                        // The group label is indented by one column per level
                                        // below 100. GROUP_INDEX 100 gives totalLvl 0, so the
                                        // label goes in column 0. GROUP_INDEX 98 gives 2, so
                                        // columns 0 and 1 are merged as padding and the label goes
                                        // in column 2.
                                        totalLvl = 100 - groupedRowItem.GROUP_INDEX;
                                        sheet[g, totalLvl].Value = groupedRowItem.HEADER_TEXT + " : " + dgvr.Cells[groupedRowItem.GROUPED_COLUMN_NAME].FormattedValue.ToString();

                                        if (totalLvl > 0)
                                        {
                                            XLCellRange range = new XLCellRange(g, g, 0, totalLvl - 1);
                                            sheet.MergedCells.Add(range);

                                            for (int i = 0; i <= (totalLvl - 1); i++)
                                            {
                                                // Top-level groups (index 100) use ST_TOP_GRP. Every
                                                // lower level uses ST_TOP1_GRP.
                                                sheet[g, i].Style = groupedRowItem.GROUP_INDEX == 100 ? EpH_C1_Helper.EpH_StylesUNI.ST_TOP_GRP : EpH_C1_Helper.EpH_StylesUNI.ST_TOP1_GRP;
                                            }
                                        }

                                        // Merges the label from its indent column up to
                                        // firstSumsColb, leaving the aggregate columns as separate
                                        // cells.
                                        XLCellRange range1 = new XLCellRange(g, g, totalLvl, firstSumsColb);
                                        sheet.MergedCells.Add(range1);

                                        // Applies the group style to all exported columns. Cells
                                        // that are later merged keep a matching background.
                                        for (int i = 0; i <= (EpH_DGV_Columns_Data_Temp.Count - 1); i++)
                                        {
                                            sheet[g, i].Style = groupedRowItem.GROUP_INDEX == 100 ? EpH_C1_Helper.EpH_StylesUNI.ST_TOP_GRP : EpH_C1_Helper.EpH_StylesUNI.ST_TOP1_GRP;
                                        }

                                        if (e.EpH_GROUP_ROW_ITEM_LIST.AGGREGATE_ITEMS_LIST.Count > 0)
                                        {
                                            // The aggregate style starts as a copy of the group
                                            // style in column 0. It is then given the number
                                            // format and alignment of each aggregate's data type.
                                            XLStyle group_aggregation_row_style = sheet[g, 0].Style.Clone();

                                            foreach (var aggItem in e.EpH_GROUP_ROW_ITEM_LIST.AGGREGATE_ITEMS_LIST)
                                            {
                                                // Aggregates read the group row's own cell at
                                                // aggItem.INDEX, a grid cell index, and are written
                                                // to the same sheet column index. Types not listed
                                                // in the switch keep the formatted text.
                                                totalSum = dgvr.Cells[aggItem.INDEX].FormattedValue.ToString();
                                                switch (aggItem.DATA_TYPE)
                                                {
                                                    case EpAggregationDataType.YYYYMMDD:
                                                        DateTime dt = AspExt.AspToDateTime(dgvr.Cells[aggItem.INDEX].FormattedValue);
                                                        // Dates before 1900 are written as empty text. This
                                                        // includes DateTime.MinValue, which is year 1. Other
                                                        // dates become dd.MM.yyyy text.
                                                        totalSum = dt.Date.Year < 1900 ? "" : dt.Date.ToString("dd.MM.yyyy");
                                                        group_aggregation_row_style.Format = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER.Format;
                                                        group_aggregation_row_style.AlignHorz = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER.AlignHorz;
                                                        break;
                                                    case EpAggregationDataType.decim:
                                                        totalSum = AspExt.AspToDecimal(dgvr.Cells[aggItem.INDEX].FormattedValue);
                                                        group_aggregation_row_style.Format = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DECIMAL.Format;
                                                        group_aggregation_row_style.AlignHorz = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DECIMAL.AlignHorz;
                                                        break;
                                                    case EpAggregationDataType.int16:
                                                        totalSum = AspExt.AspToInt16(dgvr.Cells[aggItem.INDEX].FormattedValue);
                                                        group_aggregation_row_style.Format = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N.Format;
                                                        group_aggregation_row_style.AlignHorz = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N.AlignHorz;
                                                        break;
                                                    case EpAggregationDataType.int32:
                                                        totalSum = AspExt.AspToInt32(dgvr.Cells[aggItem.INDEX].FormattedValue);
                                                        group_aggregation_row_style.Format = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N.Format;
                                                        group_aggregation_row_style.AlignHorz = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N.AlignHorz;
                                                        break;
                                                    case EpAggregationDataType.int64:
                                                        totalSum = AspExt.AspToInt64(dgvr.Cells[aggItem.INDEX].FormattedValue);
                                                        group_aggregation_row_style.Format = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N.Format;
                                                        group_aggregation_row_style.AlignHorz = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N.AlignHorz;
                                                        break;
                                                }

                                                // Each aggregate cell gets its own clone, so later
                                                // changes to the shared working style cannot alter
                                                // cells already written.
                                                sheet[g, aggItem.INDEX].Style = group_aggregation_row_style.Clone();
                                                sheet[g, aggItem.INDEX].Value = totalSum;
                                            }
                                        }

                                        // A group header row consumes its sheet row and skips the
                                        // data-cell loop. Its visible cells are therefore never
                                        // written as ordinary data.
                                        g++;
                                        continue;
                                    }
                                }
                            }

                            #endregion
                            #region Prolaz za validne kolone za prikaz u e.EpD_DGV sa podacima CORE

                            // Writes the row's cells left to right. columnIndex advances only for
                            // visible cells, so hidden grid columns leave no gap in the sheet.
                            foreach (DataGridViewCell dgvc in dgvr.Cells)
                            {
                                try
                                {
                                    if (!dgvc.Visible)
                                    {
                                        continue;
                                    }

                                    // By default the cell gets the formatted text. The branches
                                    // below replace it with a typed value or an image when the
                                    // column's style Tag or value type calls for it.
                                    value1 = dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue.ToString();

                                    // A Tag on the column's default style takes precedence over
                                    // the value type. It selects date handling, coloured marks,
                                    // image lists or explicit int and bit handling.
                                    if (dgvc.OwningColumn.DefaultCellStyle.Tag != null)
                                    {
                                        if (dgvc.OwningColumn.DefaultCellStyle.Tag is EpDataTypes)
                                        {
                                            #region EpDataTypes

                                            switch ((EpDataTypes)dgvc.OwningColumn.DefaultCellStyle.Tag)
                                            {
                                                // DATE, DATE_TIME and YYYYMMDDHH24MISS pass the
                                                // formatted value through unchanged. Only the style
                                                // decides how the cell looks.
                                                case EpDataTypes.DATE:
                                                    value1 = dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue;
                                                    sheet[g, columnIndex].Style = isGroup ? EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATE : EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATE;
                                                    break;

                                                case EpDataTypes.DATE_TIME:
                                                    value1 = dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue;
                                                    sheet[g, columnIndex].Style = isGroup ? EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATETIME : EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATETIME;
                                                    break;
                                                case EpDataTypes.TIME:
                                                    value1 = dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue;
                                                    // TIME uses the centred text styles cloned and
                                                    // right-aligned. The shared style objects stay
                                                    // centred for other cells.
                                                    XLStyle xlsStyle8 = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER.Clone();
                                                    xlsStyle8.AlignHorz = XLAlignHorzEnum.Right;
                                                    XLStyle xlsStyle88 = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER.Clone();
                                                    xlsStyle88.AlignHorz = XLAlignHorzEnum.Right;
                                                    sheet[g, columnIndex].Style = isGroup ? xlsStyle88 : xlsStyle8;
                                                    break;
                                                // DECIMAL copies the grid column's format string
                                                // onto a clone of the decimal style. The sheet then
                                                // shows the same number format as the grid.
                                                case EpDataTypes.DECIMAL:
                                                    value1 = AspExt.AspToDecimal(dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue);
                                                    XLStyle xlsStyle4 = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DECIMAL.Clone();
                                                    xlsStyle4.Format = dgvc.OwningColumn.DefaultCellStyle.Format;
                                                    XLStyle xlsStyle44 = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DECIMAL.Clone();
                                                    xlsStyle44.Format = dgvc.OwningColumn.DefaultCellStyle.Format;
                                                    sheet[g, columnIndex].Style = isGroup ? xlsStyle44 : xlsStyle4;
                                                    break;
                                                case EpDataTypes.YYYYMMDDHH24MISS:
                                                    value1 = dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue;
                                                    sheet[g, columnIndex].Style = isGroup ? EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER : EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER;
                                                    break;
                                            }

                                            #endregion
                                        }
                                        else if (dgvc.OwningColumn.DefaultCellStyle.Tag is List<Color>
                                                 && dgvc.ValueType == typeof(bool))
                                        {
                                            #region List<Color> bool

                                            // For bool cells, the Tag list holds the colour for
                                            // false at index 0 and for true at index 1. It must
                                            // have at least two entries. True is shown as the
                                            // bullet mark in that colour, and false as empty text
                                            // in the index 0 colour.
                                            bool value = AspExt.AspToBoolean(dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue);
                                            List<Color> CHAR_COLORS = ((List<Color>)dgvc.OwningColumn.DefaultCellStyle.Tag);
                                            Color boja = CHAR_COLORS[value ? 1 : 0];
                                            value1 = value ? EpH_ExportToAny.BULLET_MARK : "";
                                            sheet[g, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                            XLStyle xlStyle = sheet[g, columnIndex].Style.Clone();
                                            xlStyle.Font = new Font(xlStyle.Font.FontFamily, xlStyle.Font.Size + 1, FontStyle.Bold);
                                            xlStyle.ForeColor = boja;
                                            sheet[g, columnIndex].Style = xlStyle;

                                            #endregion
                                        }
                                        else if (dgvc.OwningColumn.DefaultCellStyle.Tag is List<Color>
                                                 && dgvc.ValueType != typeof(bool))
                                        {
                                            #region List<Color> int

                                            // For non-bool cells, the integer value indexes the
                                            // colour list directly. For example, a value of 2 uses
                                            // CHAR_COLORS[2], and any value above 0 shows the
                                            // bullet. A value outside the list throws, and the
                                            // cell handler below reports that as an error.
                                            int value = AspExt.AspToInt32(dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue);
                                            List<Color> CHAR_COLORS = ((List<Color>)dgvc.OwningColumn.DefaultCellStyle.Tag);
                                            Color boja = CHAR_COLORS[value];
                                            value1 = (value > 0) ? EpH_ExportToAny.BULLET_MARK : "";
                                            sheet[g, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                            XLStyle xlStyle = sheet[g, columnIndex].Style.Clone();
                                            xlStyle.Font = new Font(xlStyle.Font.FontFamily, xlStyle.Font.Size + 1, FontStyle.Bold);
                                            xlStyle.ForeColor = boja;
                                            sheet[g, columnIndex].Style = xlStyle;

                                            #endregion
                                        }
                                        else if (dgvc.OwningColumn.DefaultCellStyle.Tag is List<Image>)
                                        {
                                            // The cell's integer value selects an image from the
                                            // Tag list. An index outside the list is caught, which
                                            // leaves the cell empty.
                                            int checkBoxIndex = AspExt.AspToInt32(dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue);
                                            List<Image> images = dgvc.OwningColumn.DefaultCellStyle.Tag as List<Image>;
                                            Image image = null;
                                            value1 = "";

                                            try
                                            {
                                                image = images[checkBoxIndex];
                                            }
                                            catch { }

                                            if (image != null)
                                            {
                                                try
                                                {
                                                    EpH_DGV_Columns_Data epH_DGV_Columns_Data = EpH_DGV_Columns_Data_Temp[columnIndex];
                                                    // The picture is scaled to the exported column's
                                                    // width, converted from twips to pixels, and to a
                                                    // height of 20 pixels. The image object becomes the
                                                    // cell value.
                                                    int imageStandardWidth = C1XLBook.TwipsToPixels(epH_DGV_Columns_Data.COLUMN_WIDTH);
                                                    int imageStandardHeight = 20;

                                                    int imageResizedWidth = 0;
                                                    int imageResizedHeight = 0;

                                                    image = EpH_GraphicsUtil.EpH_LoadAndResizeImage(image, imageStandardWidth, imageStandardHeight, ref imageResizedWidth, ref imageResizedHeight);
                                                    value1 = image;
                                                }
                                                catch { }
                                            }
                                            sheet[g, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                        }
                                        else if (dgvc.OwningColumn.DefaultCellStyle.Tag is EpH_ExportToAnyTagState)
                                        {
                                            switch (((EpH_ExportToAnyTagState)dgvc.OwningColumn.DefaultCellStyle.Tag))
                                            {
                                                case EpH_ExportToAnyTagState.EpH_INT32:
                                                    value1 = AspExt.AspToInt32(dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue);
                                                    try
                                                    {
                                                        // When the grid formats this column as text, a blank
                                                        // formatted value keeps the cell empty rather than
                                                        // storing the converted number.
                                                        if (dgvc.FormattedValueType == typeof(string))
                                                        {
                                                            if (dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue.ToString().EpH_IsNullOrWhiteSpace())
                                                            {
                                                                value1 = "";
                                                            }
                                                            else
                                                            {
                                                                value1 = AspExt.AspToInt32(dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue);
                                                            }
                                                        }
                                                    }
                                                    catch { }
                                                    // The integer style is cloned and given the grid
                                                    // column's format string, so the shared style is not
                                                    // changed.
                                                    sheet[g, columnIndex].Style = isGroup ? EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N : EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N;
                                                    XLStyle xlStyle = sheet[g, columnIndex].Style.Clone();
                                                    xlStyle.Format = dgvc.OwningColumn.DefaultCellStyle.Format;
                                                    sheet[g, columnIndex].Style = xlStyle;
                                                    break;
                                                case EpH_ExportToAnyTagState.EpH_BIT:
                                                    value1 = AspExt.AspToInt32(dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue);

                                                    try
                                                    {
                                                        if (dgvc.FormattedValueType == typeof(string))
                                                        {
                                                            if (dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue.ToString().EpH_IsNullOrWhiteSpace())
                                                            {
                                                                value1 = "";
                                                            }
                                                            else
                                                            {
                                                                // Bit columns shown as text map 0 and 1 to two
                                                                // localized captions. Any other value keeps the
                                                                // converted integer, and a blank value stays empty.
                                                                int booll = AspExt.AspToInt32(dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue);
                                                                if (booll == 0)
                                                                {
                                                                    value1 = BazneFunkcije.bfMojCaption("350");
                                                                }
                                                                else if (booll == 1)
                                                                {
                                                                    value1 = BazneFunkcije.bfMojCaption("139");
                                                                }
                                                            }
                                                        }
                                                    }
                                                    catch { }

                                                    sheet[g, columnIndex].Style = isGroup ? EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER : EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER;
                                                    XLStyle xlStyle2 = sheet[g, columnIndex].Style.Clone();
                                                    xlStyle2.Format = dgvc.OwningColumn.DefaultCellStyle.Format;
                                                    sheet[g, columnIndex].Style = xlStyle2;
                                                    break;
                                            }
                                        }
                                    }
                                    else if (dgvc.ValueType == typeof(Int16))
                                    {
                                        #region Int16

                                        value1 = AspExt.AspToInt16(dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue);
                                        sheet[g, columnIndex].Style = isGroup ? EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N : EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N;

                                        #endregion
                                    }
                                    else if (dgvc.ValueType == typeof(Int32))
                                    {
                                        #region Int32

                                        value1 = AspExt.AspToInt32(dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue);
                                        sheet[g, columnIndex].Style = isGroup ? EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N : EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N;

                                        #endregion
                                    }
                                    else if (dgvc.ValueType == typeof(Int64))
                                    {
                                        #region Int64

                                        value1 = AspExt.AspToInt64(dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue);
                                        sheet[g, columnIndex].Style = isGroup ? EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N : EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N;

                                        #endregion
                                    }
                                    else if (dgvc.ValueType == typeof(DateTime))
                                    {
                                        #region DateTime

                                        // Dates before 1900, such as DateTime.MinValue, are
                                        // written as empty text. Other dates are written as
                                        // dd.MM.yyyy text, not as Excel date values.
                                        DateTime dt = AspExt.AspToDateTime(dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue);
                                        value1 = dt.Date.Year < 1900 ? "" : dt.Date.ToString("dd.MM.yyyy");
                                        sheet[g, columnIndex].Style = isGroup ? EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATE : EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATE;

                                        #endregion
                                    }
                                    else if (dgvc.ValueType == typeof(Decimal))
                                    {
                                        #region Decimal

                                        // As with int columns, a text-formatted blank stays empty
                                        // instead of being stored as a converted number.
                                        value1 = AspExt.AspToDecimal(dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue);

                                        try
                                        {
                                            if (dgvc.FormattedValueType == typeof(string))
                                            {
                                                if (dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue.ToString().EpH_IsNullOrWhiteSpace())
                                                {
                                                    value1 = "";
                                                }
                                                else
                                                {
                                                    value1 = AspExt.AspToDecimal(dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue);
                                                }
                                            }
                                        }
                                        catch { }

                                        sheet[g, columnIndex].Style = isGroup ? EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DECIMAL : EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DECIMAL;

                                        #endregion
                                    }
                                    else if (dgvc.ValueType == typeof(bool))
                                    {
                                        // True becomes the check mark. False becomes empty text.
                                        bool value = AspExt.AspToBoolean(dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue);
                                        value1 = AspExt.AspToBoolean(value) ? EpH_ExportToAny.CHECK_MARK : "";
                                        sheet[g, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                    }
                                    else if (dgvc.ValueType == typeof(Image))
                                    {
                                        //PRETVARANJE U STANDARDNU FORMU
                                        Image image = null;
                                        value1 = "";

                                        try
                                        {
                                            EpH_DGV_Columns_Data epH_DGV_Columns_Data = EpH_DGV_Columns_Data_Temp[columnIndex];
                                            // The cell's own image is used when present. Otherwise
                                            // the image column's default Image is used. For a
                                            // non-image column the cast throws, which is caught
                                            // and leaves the cell empty.
                                            image = (dgvr.Cells[dgvc.OwningColumn.Name].FormattedValue as Image) ?? ((DataGridViewImageColumn)dgvr.Cells[dgvc.OwningColumn.Name].OwningColumn).Image;
                                            int imageStandardWidth = C1XLBook.TwipsToPixels(epH_DGV_Columns_Data.COLUMN_WIDTH);
                                            int imageStandardHeight = 20;

                                            int imageResizedWidth = 0;
                                            int imageResizedHeight = 0;

                                            image = EpH_GraphicsUtil.EpH_LoadAndResizeImage(image, imageStandardWidth, imageStandardHeight, ref imageResizedWidth, ref imageResizedHeight);
                                            value1 = image;
                                        }
                                        catch { }
                                        sheet[g, columnIndex].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                    }
                                    else
                                    {
                                        #region type

                                        // Any other type keeps the formatted text and wraps it.
                                        // The wrap flag is set on the style instance that was just
                                        // assigned.
                                        sheet[g, columnIndex].Style = isGroup ? EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_T : EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_T;
                                        sheet[g, columnIndex].Style.WordWrap = true;

                                        #endregion
                                    }

                                    // Bolds the cell and tints it with the group background, using
                                    // the top-level colour when the grouping value is 100.
                                    if (groupRow)
                                    {
                                        XLStyle group_style = sheet[g, columnIndex].Style.Clone();
                                        group_style.Font = new Font(group_style.Font.FontFamily, group_style.Font.Size, FontStyle.Bold);
                                        group_style.BackColor = grouping == 100 ? EpH_C1_Helper.EpH_StylesUNI.ST_TOP_GRP.BackColor : EpH_C1_Helper.EpH_StylesUNI.ST_TOP1_GRP.BackColor;
                                        sheet[g, columnIndex].Style = group_style;
                                    }

                                    // Style and value are set per cell. Columns that no branch
                                    // matched still receive the formatted text chosen above.
                                    sheet[g, columnIndex].Value = value1;
                                    columnIndex++;
                                }
                                catch (Exception ex)
                                {
                                    // One failing cell stops the whole export. The error is shown
                                    // and false is returned, and no file is saved.
                                    PorukaDlg.PrikaziGresku(ex.Message);
                                    return false;
                                }
                            }

                            #endregion
                            #region Callback

                            // A Color in the row Tag paints every exported column of this sheet
                            // row with that background. Any other non-null Tag paints them with
                            // Color.Empty.
                            if (dgvr.Tag != null)
                            {
                                Color callbackHighlight = Color.Empty;

                                try
                                {
                                    if (dgvr.Tag is Color)
                                    {
                                        //ima callback za zapise
                                        callbackHighlight = (Color)dgvr.Tag;
                                    }
                                }
                                catch { }

                                try
                                {
                                    XLCellRange range = new XLCellRange(g, g, 0, (EpH_DGV_Columns_Data_Temp.Count - 1));
                                    XLStyle xlStyle = null;

                                    for (int r = range.RowFrom; r <= range.RowTo; r++)
                                    {
                                        for (int c = 0; c <= (EpH_DGV_Columns_Data_Temp.Count - 1); c++)
                                        {
                                            xlStyle = sheet[r, c].Style.Clone();
                                            xlStyle.BackColor = callbackHighlight;
                                            sheet[r, c].Style = xlStyle;
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }

                            #endregion

                            // Moves to the next sheet row and restarts the column count for the
                            // next grid row.
                            g++;
                            columnIndex = 0;

                        }
                        // Leaves one blank row between the data and the totals row.
                        g++;
                        columnIndex = 0;

                        #endregion

                        #endregion
                        #region TOTAL

                        // The totals row sits one row below the last data row. Its values come
                        // from row 0 of the grid returned by the init-total event, not from the
                        // data grid.
                        int totalRow = g;
                        EpH_InitExportTotalEventArgs e2 = new EpH_InitExportTotalEventArgs(false, null, null, new List<EpH_ExcelRange_Data>(), null, new object[0]);
                        this.OnEpH_InitExportTotal(new object(), e2);

                        // These style objects are cloned once and then reused. xlSTYLE0 is one
                        // object shared by every non-decimal total cell, and setting its BackColor
                        // again for each cell changes them all alike.
                        XLStyle xlSTYLE0 = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_N.Clone();
                        xlSTYLE0.BorderLeft = XLLineStyleEnum.None;
                        xlSTYLE0.BorderRight = XLLineStyleEnum.None;
                        XLStyle xlSTYLE1 = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.Clone();
                        xlSTYLE1.BorderLeft = XLLineStyleEnum.None;
                        xlSTYLE1.BorderRight = XLLineStyleEnum.None;

                        // A cancelled event, or one that returns no grid, writes no totals row and
                        // does not advance g.
                        if (!e2.EpH_Cancel)
                        {
                            if (e2.EpH_DGV != null)
                            {
                                try
                                {
                                    if (e2.EpH_DGV.DataSource != null)
                                    {
                                        if (e2.EpH_DGV.Rows.Count > 0)
                                        {
                                            // Height is in twips: 440 twips is 22 points.
                                            sheet.Rows[totalRow].Height = 440;

                                            foreach (DataGridViewColumn dgvc in e2.EpH_DGV.Columns)
                                            {
                                                if (!dgvc.Visible)
                                                {
                                                    continue;
                                                }
                                                // Skips columns whose data property name contains
                                                // "grouping", "group", "expand" or "visible", in any
                                                // case. They are not counted in columnIndex, so the
                                                // totals line up only when the same columns are left
                                                // out of the data rows.
                                                if (dgvc.DataPropertyName.ToLower().Contains("grouping".ToLower()))
                                                {
                                                    continue;
                                                }
                                                if (dgvc.DataPropertyName.ToLower().Contains("group".ToLower()))
                                                {
                                                    continue;
                                                }
                                                if (dgvc.DataPropertyName.ToLower().Contains("expand".ToLower()))
                                                {
                                                    continue;
                                                }
                                                if (dgvc.DataPropertyName.ToLower().Contains("Visible".ToLower()))
                                                {
                                                    continue;
                                                }

                                                // Each total starts as the formatted text from row
                                                // 0. The typed branches below replace it with a
                                                // number or empty text.
                                                totalSum = e2.EpH_DGV[dgvc.Index, 0].FormattedValue.ToString();

                                                if (dgvc.ValueType == typeof(Int16))
                                                {
                                                    #region Int16sum

                                                    totalSum = AspExt.AspToInt16(e2.EpH_DGV.Rows[0].Cells[dgvc.Index].FormattedValue);
                                                    xlSTYLE0.BackColor = Color.LightYellow;
                                                    sheet[totalRow, columnIndex].Style = xlSTYLE0;

                                                    #endregion
                                                }
                                                else if (dgvc.ValueType == typeof(Int32))
                                                {
                                                    #region Int32sum

                                                    totalSum = AspExt.AspToInt32(e2.EpH_DGV.Rows[0].Cells[dgvc.Index].FormattedValue);
                                                    xlSTYLE0.BackColor = Color.LightYellow;
                                                    sheet[totalRow, columnIndex].Style = xlSTYLE0;

                                                    #endregion
                                                }
                                                else if (dgvc.ValueType == typeof(Int64))
                                                {
                                                    #region Int64sum

                                                    totalSum = AspExt.AspToInt64(e2.EpH_DGV.Rows[0].Cells[dgvc.Index].FormattedValue);
                                                    xlSTYLE0.BackColor = Color.LightYellow;
                                                    sheet[totalRow, columnIndex].Style = xlSTYLE0;

                                                    #endregion
                                                }
                                                else if (dgvc.ValueType == typeof(Decimal))
                                                {
                                                    #region Decimalsum

                                                    totalSum = AspExt.AspToDecimal(e2.EpH_DGV.Rows[0].Cells[dgvc.Index].FormattedValue);
                                                    XLStyle xlSTYLE4 = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D.Clone();
                                                    xlSTYLE4.BackColor = Color.LightYellow;
                                                    xlSTYLE4.BorderLeft = XLLineStyleEnum.None;
                                                    xlSTYLE4.BorderRight = XLLineStyleEnum.None;

                                                    // A zero decimal total is written as empty text, so
                                                    // a column that sums to nothing shows blank.
                                                    if (AspExt.AspToDecimal(e2.EpH_DGV.Rows[0].Cells[dgvc.Index].FormattedValue) == 0m)
                                                    {
                                                        totalSum = "";
                                                    }

                                                    if (!EpExtendedMethodes.EpH_IsNullOrWhiteSpace(dgvc.DefaultCellStyle.Format))
                                                    {
                                                        xlSTYLE4.Format = dgvc.DefaultCellStyle.Format;
                                                    }

                                                    sheet[totalRow, columnIndex].Style = xlSTYLE4;

                                                    #endregion
                                                }
                                                else if (dgvc.ValueType == typeof(bool))
                                                {
                                                    totalSum = "";
                                                    xlSTYLE0.BackColor = Color.LightYellow;
                                                    sheet[totalRow, columnIndex].Style = xlSTYLE0;
                                                }
                                                else if (dgvc.ValueType == typeof(DateTime))
                                                {
                                                    totalSum = "";
                                                    xlSTYLE0.BackColor = Color.LightYellow;
                                                    sheet[totalRow, columnIndex].Style = xlSTYLE0;
                                                }
                                                else if (dgvc.ValueType == typeof(TimeSpan))
                                                {
                                                    totalSum = "";
                                                    xlSTYLE0.BackColor = Color.LightYellow;
                                                    sheet[totalRow, columnIndex].Style = xlSTYLE0;
                                                }
                                                else
                                                {
                                                    xlSTYLE0.BackColor = Color.LightYellow;
                                                    sheet[totalRow, columnIndex].Style = xlSTYLE0;
                                                }

                                                sheet[totalRow, columnIndex].Value = totalSum;
                                                columnIndex++;
                                            }

                                            XLCellRange xlItemRanges = null;
                                            // Each range item merges cells of the totals row and
                                            // writes its text there. ROW_FROM and ROW_TO are used
                                            // as the first and last column. With no items, column
                                            // 0 gets the text "Total :".
                                            if (e2.EpH_RANGE_DATA.Count > 0)
                                            {
                                                foreach (EpH_ExcelRange_Data item in e2.EpH_RANGE_DATA)
                                                {
                                                    xlItemRanges = new XLCellRange(totalRow, totalRow, item.ROW_FROM, item.ROW_TO);
                                                    xlSTYLE1.Format = "";
                                                    xlSTYLE1.AlignHorz = XLAlignHorzEnum.Left;
                                                    xlSTYLE1.BackColor = Color.LightYellow;
                                                    xlItemRanges.Style = xlSTYLE1;
                                                    sheet.MergedCells.Add(xlItemRanges);

                                                    sheet[totalRow, item.ROW_FROM].Value = item.RANGE_TEXT;
                                                    sheet[totalRow, item.ROW_FROM].Style.WordWrap = false;
                                                    sheet[totalRow, item.ROW_FROM].Style.Font = new Font("Arial", 7.25f, FontStyle.Bold);
                                                    sheet[totalRow, item.ROW_FROM].Style.AlignHorz = XLAlignHorzEnum.Left;
                                                }
                                            }
                                            else
                                            {
                                                xlItemRanges = new XLCellRange(totalRow, totalRow, 0, 0);
                                                xlSTYLE1.Format = "";
                                                xlSTYLE1.AlignHorz = XLAlignHorzEnum.Left;
                                                xlSTYLE1.BackColor = Color.LightYellow;
                                                xlItemRanges.Style = xlSTYLE1;
                                                sheet.MergedCells.Add(xlItemRanges);

                                                sheet[totalRow, 0].Value = "Total :";
                                            }
                                        }
                                    }
                                }
                                catch { }
                                finally
                                {
                                    // Runs whenever a totals grid was supplied, even if it had no
                                    // data source, had no rows or an error was caught. The footer
                                    // offset therefore counts this row in those cases as well.
                                    g++;
                                    columnIndex = 0;
                                }
                            }
                        }

                        #endregion

                        #region Footer

                        if (e.XCustomFormat.XCustomReportFooterRange.Count > 0)
                        {
                            // Footer ranges are offset from three rows below the last written row.
                            // An item with ROW_FROM 0 starts at g + 3.
                            int xtotalRow = g + 3;
                            XLStyle xlstyle0 = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_T.Clone();
                            xlstyle0.AlignHorz = XLAlignHorzEnum.Center;
                            xlstyle0.AlignVert = XLAlignVertEnum.Center;

                            foreach (EpH_ExcelRangeCustom_Data item in e.XCustomFormat.XCustomReportFooterRange)
                            {
                                XLCellRange range = new XLCellRange(xtotalRow + item.ROW_FROM, xtotalRow + item.ROW_TO, item.COLUMN_FROM, item.COLUMN_TO);
                                // The ranges are merged and given a centred style. The text is
                                // written into the top-left cell.
                                range.Style = xlstyle0;
                                sheet.MergedCells.Add(range);

                                sheet[xtotalRow + item.ROW_FROM, item.COLUMN_FROM].Value = item.RANGE_TEXT;
                            }
                        }

                        #endregion
                        #region HEADER

                        int brojSmesteniR = 0;

                        if (e.EpH_ExportSaZaglavljemDokumenta)
                        {
                            // Each header-block row is merged across all exported columns so its
                            // text spans the table.
                            for (brojSmesteniR = 0; brojSmesteniR <= (c4 - 1); brojSmesteniR++)
                            {
                                XLCellRange range = new XLCellRange(brojSmesteniR, brojSmesteniR, 0, EpH_DGV_Columns_Data_Temp.Count - 1);
                                sheet.MergedCells.Add(range);
                            }

                            int h = 0;
                            // With custom header lines, they fill rows 0 upward. The title is then
                            // placed after one blank row: three lines put it at row 4. Without
                            // them, company name, address and place fill rows 0 to 2, and the
                            // title goes at row 4.
                            if (e.XCustomFormat.XCustomReportHeader.Count > 0)
                            {
                                foreach (string item in e.XCustomFormat.XCustomReportHeader)
                                {
                                    sheet[h, 0].Value = item;
                                    sheet[h, 0].Style = EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_0;
                                    h++;
                                }
                                h = e.XCustomFormat.XCustomReportHeader.Count;
                                h++;
                            }
                            else
                            {
                                sheet[0, 0].Value = Setuj.pNazivAktivnogPreduzeca;
                                sheet[0, 0].Style = EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_0;

                                sheet[1, 0].Value = Setuj.pAdresaAktivnogPreduzeca;
                                sheet[1, 0].Style = EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_0;

                                sheet[2, 0].Value = Setuj.pMestoAktivnogPreduzeca;
                                sheet[2, 0].Style = EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_0;
                                h += 4;
                            }

                            // The title is the file name with its first letter upper-cased.
                            sheet[h, 0].Value = nazivDokumenta.EpH_ToUpperFirstLetter();
                            sheet[h, 0].Style = EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_N;

                            // The filter lines start at row c1, directly under the title's blank
                            // row. The first line gets the ST_HEADER_N2 style and the rest get
                            // ST_HEADER_1. The blank row counted in c2 follows them.
                            g = c1;
                            if (e.EpH_REDOVI_ZAGLAVLJA.Count > 0)
                            {
                                for (int ix = 0; ix < e.EpH_REDOVI_ZAGLAVLJA.Count; ix++)
                                {
                                    sheet[g, 0].Value = e.EpH_REDOVI_ZAGLAVLJA[ix].ToString();
                                    sheet[g, 0].Style = ix == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_N2 : EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_1;
                                    g++;
                                }
                            }
                        }

                        #endregion

                        columnIndex = 0;

                        #region Skipovanje redova

                        // Sets the height of the rows reserved for column headers, c4 through c4 +
                        // redniBrojPoSkipRowu − 1. The default of 23 gives 460 twips.
                        for (int i = c4; i <= (c4 + (redniBrojPoSkipRowu - 1)); i++)
                        {
                            sheet.Rows[i].Height = newSkipRow * 20;
                        }

                        #endregion

                        #region collapse

                        XLCellRange range789 = null;

                        // Writes one column header per entry, in list order. columnIndex therefore
                        // pairs each entry with the sheet column its data was written to.
                        foreach (EpH_DGV_Columns_Data dgvc in EpH_DGV_Columns_Data_Temp)
                        {
                            var poljeData = dgvc as EpH_DGV_Columns_Data;

                            if (poljeData.COLLAPSE_FROM_TO_LIST.Count <= 0)
                            {
                                #region Ostale kolone se prikažu po očekivanju

                                int brojacColloumHEADER = 0;
                                try
                                {
                                    // The header cell starts below one row per column that has a
                                    // non-zero advanceFilter. It ends on the last reserved header
                                    // row. Example: c4 = 8, two header rows and one such column
                                    // give a merge from row 9 to row 9.
                                    brojacColloumHEADER = EpH_DGV_Columns_Data_Temp.OfType<EpH_DGV_Columns_Data>().Where(p => p.advanceFilter != 0).ToList().Count();
                                }
                                catch { }

                                int ifalse = c4 + brojacColloumHEADER;
                                int itrue = c4 + (redniBrojPoSkipRowu - 1);

                                range789 = new XLCellRange(ifalse, itrue, columnIndex, columnIndex);
                                // Fetches the header style by the column's own index in the book
                                // where the styles were registered.
                                XLStyle headerStyle2 = EpH_ExportToAny.GetHeaderStyle(poljeData.COLUMN_INDEX, book);
                                sheet.MergedCells.Add(range789);

                                for (int i = ifalse; i < itrue + 1; i++)
                                {
                                    sheet[i, columnIndex].Style = headerStyle2;
                                    sheet[i, columnIndex].Value = poljeData.COLUMN_HEADER_TEXT;
                                }

                                sheet.Columns[columnIndex].Width = poljeData.COLUMN_WIDTH;

                                #endregion
                            }
                            else
                            {
                                #region Kolone u collapse režimu

                                XLStyle headerStyle1 = EpH_ExportToAny.GetHeaderStyle(poljeData.COLUMN_INDEX, book);
                                int headerLineIndex = 0;
                                try
                                {
                                    IEnumerable<int> neprazneLinije = poljeData.HEADER_LINES.Select((v, idx) => new { Index = idx, Value = v }).Where(p => p.Value != "").Select(p => p.Index);
                                    if (neprazneLinije != null)
                                    {
                                        headerLineIndex = neprazneLinije.First();
                                    }
                                }
                                catch { }

                                // The last entry of the collapse list is taken as the right edge
                                // of the shared header. The caption spans from Column_ID to that
                                // column.
                                int lastCollapseColumn = poljeData.COLLAPSE_FROM_TO_LIST[poljeData.COLLAPSE_FROM_TO_LIST.Count - 1];

                                // The shared caption occupies one row, c4 plus the index of its
                                // first non-empty header line.
                                range789 = new XLCellRange(c4 + headerLineIndex, c4 + headerLineIndex, poljeData.Column_ID, lastCollapseColumn);
                                sheet.MergedCells.Add(range789);

                                for (int r = range789.RowFrom; r <= range789.RowTo; r++)
                                {
                                    for (int c = poljeData.Column_ID; c <= lastCollapseColumn; c++)
                                    {
                                        sheet[r, c].Style = headerStyle1;
                                        sheet[r, c].Value = poljeData.HEADER_LINES.GetValue(headerLineIndex);
                                    }
                                }

                                int brojacColloumCollapse = 0;
                                try
                                {
                                    // Below the shared caption, the column's own header starts at
                                    // c4 plus the number of columns whose collapse list is empty.
                                    brojacColloumCollapse = EpH_DGV_Columns_Data_Temp.OfType<EpH_DGV_Columns_Data>().Where(p => p.COLLAPSE_FROM_TO_LIST.Count == 0).ToList().Count();
                                }
                                catch { }

                                int itrueCollapse = c4 + brojacColloumCollapse;
                                int itrueCollapse1 = c4 + (redniBrojPoSkipRowu - 1);

                                range789 = new XLCellRange(itrueCollapse, itrueCollapse1, columnIndex, columnIndex);
                                XLStyle headerStyle2 = EpH_ExportToAny.GetHeaderStyle(poljeData.COLUMN_INDEX, book);
                                sheet.MergedCells.Add(range789);

                                for (int i = itrueCollapse; i < itrueCollapse1 + 1; i++)
                                {
                                    sheet[i, columnIndex].Style = headerStyle2;
                                    sheet[i, columnIndex].Value = poljeData.COLUMN_HEADER_TEXT;
                                }

                                sheet.Columns[columnIndex].Width = poljeData.COLUMN_WIDTH;

                                // With the expand box enabled, every column in the collapse list
                                // gets outline level 1, so Excel can collapse them as a group.
                                if (poljeData.CollapseExpandBox == true)
                                {
                                    if (poljeData.COLLAPSE_FROM_TO_LIST.Count > 0)
                                    {
                                        for (int ix = 0; ix < poljeData.COLLAPSE_FROM_TO_LIST.Count; ix++)
                                        {
                                            sheet.Columns[poljeData.COLLAPSE_FROM_TO_LIST[ix]].OutlineLevel = 1;
                                        }
                                    }
                                }

                                #endregion
                            }
                            columnIndex++;
                        }

                        #endregion

                        #region mergovanje

                        // When requested, rows 0 through the last column-header row are repeated
                        // at the top of every printed page.
                        if (e.XCustomFormat.XRepeatReportHeader == true)
                        {
                            int titleRow = c4 + redniBrojPoSkipRowu - 1;
                            sheet.SetRangeToRepeat(0, titleRow, 0, EpH_DGV_Columns_Data_Temp.Count);
                        }

                        #endregion

                        #region PrinterSetings and print

                        // Print settings are copied one to one from the custom format onto the
                        // single sheet at index 0.
                        var printerSettings = book.Sheets[0].PrintSettings;
                        printerSettings.BlackAndWhite = e.XCustomFormat.XPRINTER_SETTINGS.BlackAndWhite;
                        printerSettings.Copies = e.XCustomFormat.XPRINTER_SETTINGS.Copies;
                        printerSettings.MarginTop = e.XCustomFormat.XPRINTER_SETTINGS.MarginTop;
                        // Printing the footer forces a 0.75 bottom margin, leaving space for the
                        // footer line.
                        printerSettings.MarginBottom = e.XCustomFormat.XPrintFooter ? 0.75 : e.XCustomFormat.XPRINTER_SETTINGS.MarginBottom; //0.75 
                        printerSettings.MarginLeft = e.XCustomFormat.XPRINTER_SETTINGS.MarginLeft;
                        printerSettings.MarginRight = e.XCustomFormat.XPRINTER_SETTINGS.MarginRight;
                        printerSettings.Landscape = e.XCustomFormat.XPRINTER_SETTINGS.Landscape;
                        printerSettings.CenterHorizontal = e.XCustomFormat.XPRINTER_SETTINGS.CenterHorizontal;
                        printerSettings.ScalingFactor = e.XCustomFormat.XPRINTER_SETTINGS.ScalingFactor;
                        printerSettings.StartPage = e.XCustomFormat.XPRINTER_SETTINGS.StartPage;
                        // "&L" and "&R" are Excel footer codes for the left and right sections.
                        // Each section receives a localized caption.
                        printerSettings.Footer = e.XCustomFormat.XPrintFooter ? "&L" + BazneFunkcije.bfMojCaption("8171") + "&R" + BazneFunkcije.bfMojCaption("9174") : "";

                        #endregion

                        #region save file

                        // This is held true and not changed, so the temp path always gets ".xlsx"
                        // and the dialog offers only the xlsx filter.
                        bool xlsxFormat = true;

                        // Without a dialog, the file goes straight to the system temp folder. It
                        // is named after the file name plus a timestamp and is not opened.
                        if (e.EpH_BezDialogaDirektnoUtempFolder)
                        {
                            //zadavanje i cuvanje iskljucenjem IO dijaloga
                            string tempPath = System.IO.Path.GetTempPath();

                            string fileFormat = ".xlsx";
                            if (!xlsxFormat)
                            {
                                fileFormat = ".xls";
                            }

                            // The timestamp contains colons, which Windows does not allow in file
                            // names. It is passed through EpH_RemoveInvalidFilePathCharacters with
                            // "_" before being appended.
                            string fileName = e.EpH_FILE_NAME + " - " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss").EpH_RemoveInvalidFilePathCharacters("_") + fileFormat;
                            string fileTempForExport = tempPath + fileName;

                            try
                            {
                                book.Save(fileTempForExport);
                                putanjaPrijemniceExel = fileTempForExport;
                            }
                            catch (Exception ex)
                            {

                                // An exception with exactly this message text shows a localized
                                // info message instead of the raw error. Both paths return false,
                                // and the finally block still raises the stop event.
                                if (ex.Message == "Failed to create storage file.")
                                {
                                    PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                                    return false;
                                }

                                PorukaDlg.PrikaziGresku(ex.Message);
                                return false;
                            }
                        }
                        else
                        {
                            // Three paths follow. The first asks for a path and saves without
                            // opening. The second saves directly into the export folder and opens
                            // the file. The third asks for a path, saves, and then asks whether to
                            // open the file.
                            SaveFileDialog saveFileDialog = new SaveFileDialog();

                            try
                            {
                                saveFileDialog.InitialDirectory = EpH_ExportToAny.PUTANJA_ZA_EXPORT;
                                saveFileDialog.FileName = e.EpH_FILE_NAME + " - " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss").EpH_RemoveInvalidFilePathCharacters("_");
                                string xFileFormat = ".xlsx";
                                if (xlsxFormat)
                                {
                                    saveFileDialog.Filter = "Excel 2010|*.xlsx";
                                }
                                else
                                {
                                    saveFileDialog.Filter = "Excel|*.xls|Excel 2010|*.xlsx";
                                    xFileFormat = ".xls";
                                }

                                saveFileDialog.FilterIndex = 1;
                                // When the file should not be opened, cancelling the dialog writes
                                // nothing. The method still reaches the success flag with an empty
                                // path.
                                if (e.EpH_BezOtvaranjaExportovanogDokumenta)
                                {
                                    if (saveFileDialog.ShowDialog() == DialogResult.OK)
                                    {
                                        try
                                        {
                                            book.Save(saveFileDialog.FileName);
                                            putanjaPrijemniceExel = saveFileDialog.FileName;
                                        }
                                        catch (Exception ex)
                                        {
                                            if (ex.Message == "Failed to create storage file.")
                                            {
                                                PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                                                return false;
                                            }
                                            PorukaDlg.PrikaziGresku(ex.Message);
                                            return false;
                                        }
                                    }
                                }
                                else
                                {
                                    if (e.EpH_OpenExcelAutomatically)
                                    {
                                        try
                                        {
                                            // No dialog is shown here. The preset FileName, which
                                            // is the file name plus a timestamp, is joined to the
                                            // export folder together with the extension.
                                            string savePath = EpH_ExportToAny.PUTANJA_ZA_EXPORT + "\\" + saveFileDialog.FileName + xFileFormat;
                                            book.Save(savePath);
                                            putanjaPrijemniceExel = savePath;
                                            BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(savePath);
                                        }
                                        catch (Exception ex)
                                        {
                                            if (ex.Message == "Failed to create storage file.")
                                            {
                                                PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                                                return false;
                                            }
                                            PorukaDlg.PrikaziGresku(ex.Message);
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        if (saveFileDialog.ShowDialog() == DialogResult.OK)
                                        {
                                            try
                                            {
                                                book.Save(saveFileDialog.FileName);
                                                putanjaPrijemniceExel = saveFileDialog.FileName;
                                            }
                                            catch (Exception ex)
                                            {
                                                if (ex.Message == "Failed to create storage file.")
                                                {
                                                    PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                                                    return false;
                                                }
                                                PorukaDlg.PrikaziGresku(ex.Message);
                                                return false;
                                            }

                                            // After a successful save, the user chooses whether to
                                            // open the file now. Otherwise a localized
                                            // confirmation is shown.
                                            if (PorukaDlg.PrikaziDialogPitanjeDaNe(BazneFunkcije.dajTextPoruke("6915")) == DialogResult.Yes)
                                            {
                                                BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(saveFileDialog.FileName);
                                            }
                                            else
                                            {
                                                BazneKlase.EpUtil.EpMessageBox.Show(BazneFunkcije.dajTextPoruke("4"), BazneFunkcije.dajTextPoruke("4389"), true, BazneKlase.EpUtil.EpMessageBoxType.OK, BazneKlase.EpUtil.EpMessageBoxIcon.Information);
                                            }
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                // The dialog is disposed on every path, including the early
                                // returns inside the try.
                                if (saveFileDialog != null)
                                    saveFileDialog.Dispose();
                            }
                        }

                        #endregion

                        // Reached only when every step above finished without returning early. A
                        // cancelled dialog also counts as success here.
                        jeliUspesno = true;

                    }

                }
                catch (Exception ex)
                {
                    // Any unexpected exception is shown to the user. jeliUspesno stays false, so
                    // the method returns false.
                    PorukaDlg.PrikaziGresku(ex.Message);
                }
                finally
                {
                    // Raised on every exit, including the early returns. It reports failure as the
                    // negated success flag, along with whatever path was saved.
                    this.OnEpH_StopExport(new object(), new EpH_StopExportEventArgs(jeliUspesno == false, putanjaPrijemniceExel));
                }

                return jeliUspesno;
            }

        }
    }
}
