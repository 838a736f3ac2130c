/*
 * Builds a one-sheet Excel 2007 workbook with C1Excel from a DataGridView and saves it to the temp
 * folder, to a path picked in a save dialog, or straight to the export folder. OnEpH_StartExport
 * runs first, and the code then reads the grid, the column list, the header lines, the file and
 * sheet names and the save flags back from its args. OnEpH_InitExportTotal then supplies an
 * optional one-row totals grid. The sheet is filled out of order: data and group rows go below a
 * reserved title and header area, the totals row follows them, and only then are the company title
 * block and the column headers written into the rows left free above. OnEpH_StopExport fires last
 * from the finally block, with the negated result and whatever path was saved.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using BazneKlase;
using BazneKlase.EpUtil;

using BibliotekaKlasa;

using C1.C1Excel;

using Europos.Windows.Controls.HubieDialogs;

using EpH_StylesUNI = SolreNo.UI.Stampa.EpH_C1_Helper.EpH_StylesUNI;

using DataTable = System.Data.DataTable;
using DataSet = System.Data.DataSet;
using DataRow = System.Data.DataRow;
using DataColumn = System.Data.DataColumn;

using static BazneKlase.Setuj;
using static BazneKlase.BazneFunkcije;
using static BibliotekaKlasa.AspExt;
using static BibliotekaKlasa.EpExtendedMethodes;
using static BibliotekaKlasa.EpH_GraphicsUtil;
using static SolreNo.UI.Stampa.EpH_ExportToAny;

namespace SolreNo.UI.Stampa
{
    public partial class EpH_ExportToAny
    {
        /// <summary>
        /// MS Excel Export helper class
        /// </summary>
        public partial class EpH_ExcelExports : IEpH_ExportEventHelper
        {
            /// <summary>
            /// Returns true only when the whole workbook was built and the save step finished
            /// without an exception. A cancelled save dialog still ends with true and an empty
            /// path. Every early return false still passes through the finally block, so the stop
            /// event is raised exactly once per call.
            /// </summary>
            public bool EpH_ExportExcel_EvidencijaRacunaPodaciDokumenataModel4()
            {
                // Set to true only on the last step of the success path, so the outer catch and
                // every early exit report false.
                bool result = false;
                // Stays empty unless a Save call succeeds, and the stop event receives it as it
                // stands at that point.
                string outFilePath = "";
                string EpH_SHEET_NAME = "";
                try
                {
                    //1
                    var c1Book = new C1XLBook();
                    // The save paths below always use the .xlsx extension, which matches this
                    // compatibility mode.
                    c1Book.CompatibilityMode = CompatibilityMode.Excel2007;
                    // Clearing the sheets first means the only sheet is the one added below, so
                    // Sheets[0] in the print settings refers to it.
                    c1Book.Sheets.Clear();
                    // Default of one column-header row, 23 units high; both values are passed to
                    // the start event and read back from it afterwards.
                    int EpH_BrojRedovaZaglavlja = 1;
                    int EpH_RowZaglavljaHeight = 23;

                    // The grid, the column list, the header lines, the names and the flags are all
                    // read from this object after the start event. Whatever its handlers set here
                    // decides what the export contains and how it is saved.
                    var args = new EpH_StartExportEventArgs(EXPORT_TYPE, EpH_ExportMethodName, false, null, null, NASLOV_IZVESTAJA, "", new List<string>(), new List<EpH_DGV_Columns_Data>(), DGV, null, EpH_BrojRedovaZaglavlja, EpH_RowZaglavljaHeight, new object[] { }, ",", ",", false, true, false, false);

                    // Must run before any field of args is read, because the code below takes its
                    // grid, columns, names and flags from args rather than from the class.
                    OnEpH_StartExport(new object(), args);

                    // Called with the new book before any EpH_StylesUNI style is assigned to a
                    // cell in this method.
                    EpH_StylesUNI.GetStylesUNI(c1Book);

                    // With no grid, nothing is built or saved; result stays false and only the
                    // stop event fires.
                    if (args.EpH_DGV != null)
                    {
                        //1
                        var columnList = EpExtendedMethodes.EpH_DeepClone(args.EpH_COLUMNS_DATA);
                        // Filled from args.EpH_FILE_NAME after the name has been cleaned; it is
                        // used as the title text in the document header.
                        string outFileName = "";

                        //1
                        EpH_BrojRedovaZaglavlja = args.EpH_BrojRedovaZaglavlja;
                        // Header row count and height are taken back from args, so a handler can
                        // change how many column-header rows are reserved.
                        EpH_RowZaglavljaHeight = args.EpH_RowZaglavljaHeight;
                        // Layout with a document header: rows 0 to 2 hold the company data, row 4
                        // the title, and the extra header lines start at row 5. lineCount is the
                        // number of extra lines plus one blank row.
                        int startHeadRowIndex = 5;
                        int lineCount = args.EpH_REDOVI_ZAGLAVLJA.Count + 1;
                        // Without a document header, the column headers start at row 0 and nothing
                        // is reserved above them.
                        if (!args.EpH_ExportSaZaglavljemDokumenta)
                        {
                            startHeadRowIndex = 0;
                            lineCount = 0;
                        }

                        //1
                        int headRowIndex = startHeadRowIndex + lineCount;
                        // Worked example: with 2 extra header lines and 1 header row, lineCount is
                        // 3, headRowIndex is 8, and data starts at row 9. Without a document
                        // header, data starts at row 1.
                        int dataRowIndex = headRowIndex + EpH_BrojRedovaZaglavlja;
                        int rowIndex = headRowIndex + EpH_BrojRedovaZaglavlja;
                        int columnIndex = 0;

                        //1
                        try
                        {
                            // Both names pass through the same cleaning helper with "_" as the
                            // replacement; if it throws, the names stay as they were.
                            args.EpH_SHEET_NAME = EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(args.EpH_SHEET_NAME, "_");
                            args.EpH_FILE_NAME = EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(args.EpH_FILE_NAME, "_");
                        }
                        catch { }

                        // A blank sheet name falls back to "Izvestaj".
                        EpH_SHEET_NAME = EpExtendedMethodes.EpH_IsNullOrWhiteSpace(args.EpH_SHEET_NAME) ? "Izvestaj" : args.EpH_SHEET_NAME;
                        outFileName = args.EpH_FILE_NAME;

                        // The sheet name is cut to its first 30 characters before the sheet is
                        // created.
                        if (EpH_SHEET_NAME.Length > 30)
                            EpH_SHEET_NAME = EpH_SHEET_NAME.Substring(0, 30);

                        //1
                        var sheet = c1Book.Sheets.Add(EpH_SHEET_NAME);
                        // The default width applies to any column that the header pass below does
                        // not size explicitly.
                        sheet.DefaultColumnWidth = 2000;

                        // Columns are derived from the grid only when the start event supplied
                        // none. In that case columnList holds the visible grid columns, in
                        // display-collection order.
                        if (columnList.Count == 0)
                        {
                            if (args.EpH_DGV != null)
                            {
                                foreach (DataGridViewColumn col in args.EpH_DGV.Columns)
                                {
                                    // Hidden columns get no entry and do not advance columnIndex,
                                    // so the column indexes in the sheet count visible columns
                                    // only.
                                    if (!col.Visible) continue;

                                    columnList.Add(new EpH_DGV_Columns_Data(col));

                                    // Only header cells that implement IEpDGV_ColumnHeaderCell can
                                    // carry a column comment; the comment is attached to the
                                    // header row cell of that column.
                                    if (col.HeaderCell is IEpDGV_ColumnHeaderCell)
                                    {
                                        var EPH_KOMENTAR = ((IEpDGV_ColumnHeaderCell)col.HeaderCell).EpKomentarKolone;

                                        if (!EpH_IsNullOrWhiteSpace(EPH_KOMENTAR))
                                        {
                                            // The note box is sized by line count: 220 units per
                                            // line plus 320. For example, 3 lines give a height of
                                            // 980, with a fixed width of 5000.
                                            int countLines = EPH_KOMENTAR.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None).Count();
                                            sheet.Comments.Add(headRowIndex, columnIndex, col.HeaderText, EPH_KOMENTAR, true);
                                            // Comments[Count - 1] is the comment added on the
                                            // previous line; its position is kept and only its
                                            // size is changed.
                                            sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle = new Rectangle(sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle.X, sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle.Y, 5000, countLines * 220 + 320);
                                        }
                                    }
                                    columnIndex++;
                                }
                            }
                        }

                        //1
                        object cellData = null;
                        object cellDataFormatted = null;
                        XLStyle currstyle = null;

                        var isONE = false;
                        var oddRow = 0;
                        columnIndex = 0;
                        var grouping = 0;
                        var isSumRow = false;
                        // Outline summary rows sit above their detail rows, which matches group
                        // rows being written before the rows they head.
                        sheet.OutlinesBelow = false;
                        sheet.OutlinesRight = true;

                        // By default, a group label merge runs to the last column; when the group
                        // list has aggregates, this is narrowed per row to just before the first
                        // aggregate column.
                        var lastCollumnIndex = columnList.Count - 1;
                        var groupColumnIndex = 0;

                        //1
                        foreach (DataGridViewRow dataRow in args.EpH_DGV.Rows)
                        {
                            // Group handling runs only when the start event supplied group items
                            // and a grouping column name. Otherwise every grid row is written as a
                            // plain data row.
                            if (args.EpH_GROUP_ROW_ITEM_LIST.Count > 0)
                            {
                                if (!EpExtendedMethodes.EpH_IsNullOrWhiteSpace(args.EpH_GROUP_ROW_ITEM_LIST.GROUPING_COLUMN_NAME))
                                {
                                    // The grouping column's formatted value is read as an integer.
                                    // It selects the group item and also decides the outline level
                                    // of the row.
                                    grouping = BibliotekaKlasa.AspExt.AspToInt32(dataRow.Cells[args.EpH_GROUP_ROW_ITEM_LIST.GROUPING_COLUMN_NAME].FormattedValue);

                                    try
                                    {
                                        // When AGGREGATE_ITEMS_LIST is empty, the indexer throws,
                                        // the empty catch swallows it, and lastCollumnIndex keeps
                                        // its earlier value.
                                        lastCollumnIndex = args.EpH_GROUP_ROW_ITEM_LIST.AGGREGATE_ITEMS_LIST[0].INDEX - 1;
                                    }
                                    catch { }
                                    if (args.EpH_GROUP_ROW_ITEM_LIST != null)
                                    {
                                        if (args.EpH_GROUP_ROW_ITEM_LIST.Count > 0)
                                        {
                                            // Only grouping values below 100 receive an outline
                                            // level from GetOutlineLevelByGroup; rows with higher
                                            // values keep the level they already have.
                                            if (grouping < 100)
                                            {
                                                sheet.Rows[rowIndex].OutlineLevel = args.EpH_GROUP_ROW_ITEM_LIST.GetOutlineLevelByGroup(grouping);
                                            }
                                        }
                                    }

                                    // Finds the group item whose GROUP_INDEX equals the row's
                                    // grouping value, or falls back to a newly built item when
                                    // none matches.
                                    var groupData = EpExtendedMethodes.EpH_FirstOrDefault(args.EpH_GROUP_ROW_ITEM_LIST, p => p.GROUP_INDEX == grouping, new EpH_DGV_GroupedRowItem());

                                    // A GROUP_INDEX of 0 means the row is not a group header, so
                                    // it falls through to the normal cell loop.
                                    if (groupData.GROUP_INDEX != 0)
                                    {
                                        // The label column moves left as GROUP_INDEX rises. For
                                        // example, GROUP_INDEX 100 puts the label in column 0, and
                                        // 98 puts it in column 2.
                                        groupColumnIndex = 100 - groupData.GROUP_INDEX;
                                        // The label is the group's header text, a colon, and the
                                        // formatted value of the grouped column in this row.
                                        sheet[rowIndex, groupColumnIndex].Value = (groupData.HEADER_TEXT + " : " + dataRow.Cells[groupData.GROUPED_COLUMN_NAME].FormattedValue.ToString());

                                        // For deeper groups, the cells to the left of the label
                                        // are merged into one block and given the group style, so
                                        // the label appears indented.
                                        if (groupColumnIndex > 0)
                                        {
                                            var r0 = new XLCellRange(rowIndex, rowIndex, 0, groupColumnIndex - 1);
                                            sheet.MergedCells.Add(r0);
                                            for (var i = 0; i <= groupColumnIndex - 1; i++)
                                            {
                                                sheet[rowIndex, i].Style = groupData.GROUP_INDEX == 100 ? EpH_StylesUNI.ST_TOP_GRP : EpH_StylesUNI.ST_TOP1_GRP;
                                            }
                                        }

                                        // The label is merged from its own column through
                                        // lastCollumnIndex, which leaves any aggregate columns to
                                        // its right free.
                                        var r1 = new XLCellRange(rowIndex, rowIndex, groupColumnIndex, lastCollumnIndex);
                                        sheet.MergedCells.Add(r1);

                                        // Every column of the row gets the group style. Group
                                        // index 100 uses ST_TOP_GRP, and any other index uses
                                        // ST_TOP1_GRP.
                                        for (var i = 0; i <= columnList.Count - 1; i++)
                                        {
                                            sheet[rowIndex, i].Style = groupData.GROUP_INDEX == 100 ? EpH_StylesUNI.ST_TOP_GRP : EpH_StylesUNI.ST_TOP1_GRP;
                                        }

                                        // Aggragation
                                        if (args.EpH_GROUP_ROW_ITEM_LIST.AGGREGATE_ITEMS_LIST.Count > 0)
                                        {
                                            // The aggregate styles start from the group style just
                                            // applied to column 0, so aggregate cells share its
                                            // colours and differ only in format and alignment.
                                            var baseAggregationStyle = sheet[rowIndex, 0].Style.Clone();

                                            foreach (EpH_DGV_AggregationItem aggregationItem in args.EpH_GROUP_ROW_ITEM_LIST.AGGREGATE_ITEMS_LIST)
                                            {
                                                // A fresh clone for each aggregate keeps one item's
                                                // format from carrying over to the next.
                                                var aggregationStyle = baseAggregationStyle.Clone();
                                                // An aggregate type not listed in the switch is
                                                // written as the formatted text with the plain group
                                                // style.
                                                cellDataFormatted = dataRow.Cells[aggregationItem.INDEX].FormattedValue.ToString();
                                                switch (aggregationItem.DATA_TYPE)
                                                {
                                                    case EpAggregationDataType.TYPEDATE:
                                                        var date = AspToDateTime(dataRow.Cells[aggregationItem.INDEX].FormattedValue);
                                                        // Dates before 1900, such as an unset DateTime, are
                                                        // written as an empty string. Other dates become
                                                        // dd.MM.yyyy text, not Excel date values.
                                                        cellDataFormatted = date.Date.Year < 1900 ? "" : date.Date.ToString("dd.MM.yyyy");
                                                        aggregationStyle.Format = EpH_StylesUNI.ST_BOLD_TEXT_CENTER.Format;
                                                        aggregationStyle.AlignHorz = EpH_StylesUNI.ST_BOLD_TEXT_CENTER.AlignHorz;
                                                        break;

                                                    case EpAggregationDataType.TYPEDECIMAL:
                                                        cellDataFormatted = AspToDecimal(dataRow.Cells[aggregationItem.INDEX].FormattedValue);
                                                        aggregationStyle.Format = EpH_StylesUNI.ST_BOLD_DECIMAL.Format;
                                                        aggregationStyle.AlignHorz = EpH_StylesUNI.ST_BOLD_DECIMAL.AlignHorz;
                                                        break;

                                                    case EpAggregationDataType.TYPEINT16:
                                                        cellDataFormatted = AspToInt16(dataRow.Cells[aggregationItem.INDEX].FormattedValue);
                                                        aggregationStyle.Format = EpH_StylesUNI.ST_BOLD_N.Format;
                                                        aggregationStyle.AlignHorz = EpH_StylesUNI.ST_BOLD_N.AlignHorz;
                                                        break;

                                                    case EpAggregationDataType.TYPEINT32:
                                                        cellDataFormatted = AspToInt32(dataRow.Cells[aggregationItem.INDEX].FormattedValue);
                                                        aggregationStyle.Format = EpH_StylesUNI.ST_BOLD_N.Format;
                                                        aggregationStyle.AlignHorz = EpH_StylesUNI.ST_BOLD_N.AlignHorz;
                                                        break;

                                                    case EpAggregationDataType.TYPEINT64:
                                                        cellDataFormatted = AspToInt64(dataRow.Cells[aggregationItem.INDEX].FormattedValue);
                                                        aggregationStyle.Format = EpH_StylesUNI.ST_BOLD_N.Format;
                                                        aggregationStyle.AlignHorz = EpH_StylesUNI.ST_BOLD_N.AlignHorz;
                                                        break;
                                                }
                                                // Aggregate values are placed at their grid column
                                                // index, so the grid column indexes must line up
                                                // with the sheet columns.
                                                sheet[rowIndex, aggregationItem.INDEX].Style = aggregationStyle;
                                                sheet[rowIndex, aggregationItem.INDEX].Value = cellDataFormatted;
                                            }
                                        }

                                        // A group row takes a single sheet row and skips the
                                        // normal cell loop; the next grid row goes on the
                                        // following sheet row.
                                        rowIndex++;
                                        continue;
                                    }
                                }
                            }
                            // Iterates all cells of the row in grid order, and hidden cells are
                            // skipped without advancing columnIndex. This keeps the sheet columns
                            // aligned with the header pass below.
                            foreach (DataGridViewCell dataCell in dataRow.Cells)
                            {
                                try
                                {
                                    // Any exception for a cell, including an index out of range,
                                    // ends the whole export: an error is shown and the method
                                    // returns false.
                                    if (!dataCell.Visible) continue;

                                    // The default value is the formatted text. The branches below
                                    // replace it with a typed value or a mark depending on the
                                    // column's style Tag or its value type.
                                    cellData = dataRow.Cells[dataCell.OwningColumn.Name].FormattedValue.ToString();

                                    // 1 new - special for type date
                                    if (dataCell.OwningColumn.DefaultCellStyle.Tag != null && !(dataCell.OwningColumn.DefaultCellStyle.Tag is Color))
                                    {
                                        // A non-Color Tag takes priority over the value type. The
                                        // supported forms are an EpDataTypes value, a colour list,
                                        // or an EpH_ExportToAnyTagState value; any other Tag
                                        // leaves the text with no style set here.
                                        if (dataCell.OwningColumn.DefaultCellStyle.Tag is EpDataTypes)
                                        {
                                            switch ((EpDataTypes)dataCell.OwningColumn.DefaultCellStyle.Tag)
                                            {
                                                case EpDataTypes.TYPETIME:
                                                    cellData = dataRow.Cells[dataCell.OwningColumn.Name].FormattedValue;
                                                    // Time, date and date-time cells keep the grid's
                                                    // formatted value and only get an aligned or date
                                                    // style.
                                                    sheet[rowIndex, columnIndex].Style = (!isONE ? EpH_StylesUNI.ST_REGULAR_TEXT_CENTER : EpH_StylesUNI.ST_BOLD_TEXT_CENTER);
                                                    break;

                                                case EpDataTypes.TYPEDATE:
                                                    cellData = dataRow.Cells[dataCell.OwningColumn.Name].FormattedValue;
                                                    sheet[rowIndex, columnIndex].Style = (!isONE ? EpH_StylesUNI.ST_REGULAR_DATE : EpH_StylesUNI.ST_BOLD_DATE);
                                                    break;

                                                case EpDataTypes.TYPEDATETIME:
                                                    cellData = dataRow.Cells[dataCell.OwningColumn.Name].FormattedValue;
                                                    sheet[rowIndex, columnIndex].Style = (!isONE ? EpH_StylesUNI.ST_REGULAR_DATETIME : EpH_StylesUNI.ST_BOLD_DATETIME);
                                                    break;

                                                case EpDataTypes.TYPEBOOLEAN:
                                                    cellData = dataRow.Cells[dataCell.OwningColumn.Name].FormattedValue;
                                                    // Clones are taken so that right alignment changes
                                                    // only this cell and not the shared centre styles.
                                                    var st_regular_text_center = EpH_StylesUNI.ST_REGULAR_TEXT_CENTER.Clone();
                                                    st_regular_text_center.AlignHorz = XLAlignHorzEnum.Right;
                                                    var st_bold_text_center = EpH_StylesUNI.ST_BOLD_TEXT_CENTER.Clone();
                                                    st_bold_text_center.AlignHorz = XLAlignHorzEnum.Right;

                                                    sheet[rowIndex, columnIndex].Style = (!isONE ? st_regular_text_center : st_bold_text_center);
                                                    break;

                                                case EpDataTypes.TYPEDECIMAL:
                                                    cellData = AspToDecimal(dataRow.Cells[dataCell.OwningColumn.Name].FormattedValue);
                                                    var regularStyle = EpH_StylesUNI.ST_REGULAR_DECIMAL.Clone();
                                                    // The grid column's own format string replaces the
                                                    // default decimal format, so the sheet shows the
                                                    // same number of decimals as the grid.
                                                    regularStyle.Format = dataCell.OwningColumn.DefaultCellStyle.Format;

                                                    var boldStyle = EpH_StylesUNI.ST_BOLD_DECIMAL.Clone();
                                                    boldStyle.Format = dataCell.OwningColumn.DefaultCellStyle.Format;

                                                    sheet[rowIndex, columnIndex].Style = (!isONE ? regularStyle : boldStyle);
                                                    break;
                                            }
                                        }
                                        else if (dataCell.OwningColumn.DefaultCellStyle.Tag is List<Color> && dataCell.ValueType == typeof(Boolean))
                                        {
                                            // For a Boolean cell with a colour list, the second
                                            // colour is used for true and the first for false.
                                            // True shows BULLET_MARK and false shows an empty
                                            // cell.
                                            var _boolean = AspToBoolean(dataRow.Cells[dataCell.OwningColumn.Name].FormattedValue);
                                            var c = dataCell.OwningColumn.DefaultCellStyle.Tag as List<Color>;
                                            // The list must hold at least two colours, or the
                                            // indexer throws and the cell catch ends the export.
                                            var _col = c[_boolean ? 1 : 0];
                                            cellData = _boolean ? BULLET_MARK : "";

                                            sheet[rowIndex, columnIndex].Style = EpH_StylesUNI.ST_CHECK_MARK;
                                            currstyle = sheet[rowIndex, columnIndex].Style.Clone();
                                            currstyle.Font = new Font(currstyle.Font.FontFamily, currstyle.Font.Size + 1, FontStyle.Bold);
                                            currstyle.ForeColor = _col;
                                            sheet[rowIndex, columnIndex].Style = currstyle;
                                        }
                                        else if (dataCell.OwningColumn.DefaultCellStyle.Tag is List<Color>)
                                        {
                                            // The cell's integer value indexes the colour list
                                            // directly. For example, value 2 uses the third colour
                                            // and shows BULLET_MARK, and value 0 uses the first
                                            // colour with an empty cell.
                                            var indexColor = BibliotekaKlasa.AspExt.AspToInt32(dataRow.Cells[dataCell.OwningColumn.Name].FormattedValue);
                                            var c = dataCell.OwningColumn.DefaultCellStyle.Tag as List<Color>;
                                            // A value outside the list throws here and is handled
                                            // like any other cell failure.
                                            var _col = c[indexColor];
                                            cellData = indexColor > 0 ? BULLET_MARK : "";

                                            sheet[rowIndex, columnIndex].Style = EpH_StylesUNI.ST_CHECK_MARK;
                                            currstyle = sheet[rowIndex, columnIndex].Style.Clone();
                                            currstyle.Font = new Font(currstyle.Font.FontFamily, currstyle.Font.Size + 1, FontStyle.Bold);
                                            currstyle.ForeColor = _col;
                                            sheet[rowIndex, columnIndex].Style = currstyle;
                                        }
                                        else if (dataCell.OwningColumn.DefaultCellStyle.Tag is EpH_ExportToAnyTagState)
                                        {
                                            switch ((EpH_ExportToAnyTagState)dataCell.OwningColumn.DefaultCellStyle.Tag)
                                            {
                                                case EpH_ExportToAnyTagState.Integer:
                                                    // Converted to an integer first. If the formatted
                                                    // value is text and blank, the cell is written empty
                                                    // instead of the converted number.
                                                    cellData = BibliotekaKlasa.AspExt.AspToInt32(dataRow.Cells[dataCell.OwningColumn.Name].FormattedValue);
                                                    // 1 null broj
                                                    try
                                                    {
                                                        if (dataCell.FormattedValueType == typeof(string))
                                                        {
                                                            if (EpH_IsNullOrWhiteSpace(dataRow.Cells[dataCell.OwningColumn.Name].FormattedValue.ToString()))
                                                            {
                                                                cellData = "";
                                                            }
                                                            else
                                                            {
                                                                cellData = BibliotekaKlasa.AspExt.AspToInt32(dataRow.Cells[dataCell.OwningColumn.Name].FormattedValue);
                                                            }
                                                        }
                                                    }
                                                    catch { }

                                                    // After the numeric style is applied, it is cloned
                                                    // and given the grid column's format string.
                                                    sheet[rowIndex, columnIndex].Style = (!isONE ? EpH_StylesUNI.ST_REGULAR_N : EpH_StylesUNI.ST_BOLD_N);
                                                    var regN = sheet[rowIndex, columnIndex].Style.Clone();
                                                    regN.Format = dataCell.OwningColumn.DefaultCellStyle.Format;
                                                    sheet[rowIndex, columnIndex].Style = regN;
                                                    break;

                                                case EpH_ExportToAnyTagState.YesNo:
                                                    // Yes/no columns: a blank text value gives an empty
                                                    // cell, 0 and 1 are replaced by the captions 350 and
                                                    // 139, and any other value stays as the integer.
                                                    cellData = BibliotekaKlasa.AspExt.AspToInt32(dataRow.Cells[dataCell.OwningColumn.Name].FormattedValue);
                                                    // 1 null broj
                                                    try
                                                    {
                                                        if (dataCell.FormattedValueType == typeof(string))
                                                        {
                                                            if (EpH_IsNullOrWhiteSpace(dataRow.Cells[dataCell.OwningColumn.Name].FormattedValue.ToString()))
                                                            {
                                                                cellData = "";
                                                            }
                                                            else
                                                            {
                                                                var value = AspToInt32(dataRow.Cells[dataCell.OwningColumn.Name].FormattedValue);
                                                                if (value == 0)
                                                                {
                                                                    cellData = bfMojCaption("350");
                                                                }
                                                                else if (value == 1)
                                                                {
                                                                    cellData = bfMojCaption("139");
                                                                }
                                                            }
                                                        }
                                                    }
                                                    catch { }

                                                    sheet[rowIndex, columnIndex].Style = (!isONE ? EpH_StylesUNI.ST_REGULAR_TEXT_CENTER : EpH_StylesUNI.ST_BOLD_TEXT_CENTER);
                                                    regN = sheet[rowIndex, columnIndex].Style.Clone();
                                                    regN.Format = dataCell.OwningColumn.DefaultCellStyle.Format;
                                                    sheet[rowIndex, columnIndex].Style = regN;
                                                    break;
                                            }
                                        }
                                    }
                                    else if (dataCell.ValueType == typeof(Int16))
                                    {
                                        // Plain integer columns without a Tag are written as
                                        // numbers; blank values are not turned into empty cells
                                        // here.
                                        cellData = BibliotekaKlasa.AspExt.AspToInt16(dataRow.Cells[dataCell.OwningColumn.Name].FormattedValue);

                                        sheet[rowIndex, columnIndex].Style = (!isONE ? EpH_StylesUNI.ST_REGULAR_N : EpH_StylesUNI.ST_BOLD_N);
                                    }
                                    else if (dataCell.ValueType == typeof(Int32))
                                    {
                                        cellData = BibliotekaKlasa.AspExt.AspToInt32(dataRow.Cells[dataCell.OwningColumn.Name].FormattedValue);

                                        sheet[rowIndex, columnIndex].Style = (!isONE ? EpH_StylesUNI.ST_REGULAR_N : EpH_StylesUNI.ST_BOLD_N);
                                    }
                                    else if (dataCell.ValueType == typeof(Int64))
                                    {
                                        cellData = BibliotekaKlasa.AspExt.AspToInt64(dataRow.Cells[dataCell.OwningColumn.Name].FormattedValue);

                                        sheet[rowIndex, columnIndex].Style = (!isONE ? EpH_StylesUNI.ST_REGULAR_N : EpH_StylesUNI.ST_BOLD_N);
                                    }
                                    else if (dataCell.ValueType == typeof(DateTime))
                                    {
                                        var date = AspToDateTime(dataRow.Cells[dataCell.OwningColumn.Name].FormattedValue);
                                        // DateTime values become dd.MM.yyyy text, and values
                                        // before 1900 become an empty string, the same rule as the
                                        // date aggregates.
                                        cellData = date.Date.Year < 1900 ? "" : date.Date.ToString("dd.MM.yyyy");

                                        sheet[rowIndex, columnIndex].Style = (!isONE ? EpH_StylesUNI.ST_REGULAR_DATE : EpH_StylesUNI.ST_BOLD_DATE);
                                    }
                                    else if (dataCell.ValueType == typeof(Decimal))
                                    {
                                        // Decimal cells keep the numeric value, except that a
                                        // blank text value is written as an empty cell rather than
                                        // a zero.
                                        cellData = BibliotekaKlasa.AspExt.AspToDecimal(dataRow.Cells[dataCell.OwningColumn.Name].FormattedValue);

                                        // 1 null broj
                                        try
                                        {
                                            if (dataCell.FormattedValueType == typeof(string))
                                            {
                                                if (EpH_IsNullOrWhiteSpace(dataRow.Cells[dataCell.OwningColumn.Name].FormattedValue.ToString()))
                                                {
                                                    cellData = "";
                                                }
                                                else
                                                {
                                                    cellData = BibliotekaKlasa.AspExt.AspToDecimal(dataRow.Cells[dataCell.OwningColumn.Name].FormattedValue);
                                                }
                                            }
                                        }
                                        catch { }
                                        sheet[rowIndex, columnIndex].Style = (!isONE ? EpH_StylesUNI.ST_REGULAR_DECIMAL : EpH_StylesUNI.ST_BOLD_DECIMAL);
                                    }
                                    else if (dataCell.ValueType == typeof(Boolean))
                                    {
                                        var boolData = BibliotekaKlasa.AspExt.AspToBoolean(dataRow.Cells[dataCell.OwningColumn.Name].FormattedValue);
                                        // True shows CHECK_MARK and anything else shows an empty
                                        // cell.
                                        cellData = BibliotekaKlasa.AspExt.AspToBoolean(boolData) ? CHECK_MARK : "";

                                        sheet[rowIndex, columnIndex].Style = EpH_StylesUNI.ST_CHECK_MARK;
                                    }
                                    else if (dataCell.ValueType == typeof(Image))
                                    {
                                        Image img = null;
                                        cellData = "";

                                        try
                                        {
                                            // Takes the column data at the same index as the sheet
                                            // column, which relies on visible cells matching the
                                            // order of columnList.
                                            var currentColumn = columnList[columnIndex];
                                            // Uses the image in the cell, or the column's default
                                            // image when the cell has none.
                                            img = (dataRow.Cells[dataCell.OwningColumn.Name].FormattedValue as Image) ?? ((DataGridViewImageColumn)dataRow.Cells[dataCell.OwningColumn.Name].OwningColumn).Image;

                                            // The target width comes from the column width,
                                            // converted from twips to pixels, and the height is
                                            // fixed at 20.
                                            var w = C1XLBook.TwipsToPixels((Double)currentColumn.COLUMN_WIDTH);
                                            var h = 20;

                                            int outWidth = 0;
                                            int outHeight = 0;

                                            // If loading or resizing fails, the cell keeps the
                                            // empty string and the export continues.
                                            img = EpH_LoadAndResizeImage(img, w, h, ref outWidth, ref outHeight);
                                            cellData = (Image)img;
                                        }
                                        catch { }

                                        sheet[rowIndex, columnIndex].Style = EpH_StylesUNI.ST_CHECK_MARK;
                                    }
                                    else
                                    {
                                        // Any other value type is written as the formatted text
                                        // with the text style.
                                        sheet[rowIndex, columnIndex].Style = (!isONE ? EpH_StylesUNI.ST_REGULAR_T : EpH_StylesUNI.ST_BOLD_T);
                                    }

                                    // A Color Tag adds a background on top of whatever style the
                                    // branches chose, using a clone so the shared style is left
                                    // unchanged.
                                    if (dataCell.OwningColumn.DefaultCellStyle.Tag is Color)
                                    {
                                        if (sheet[rowIndex, columnIndex].Style != null)
                                            currstyle = sheet[rowIndex, columnIndex].Style.Clone();
                                        else
                                            currstyle = new XLStyle(c1Book);

                                        currstyle.BackColor = (Color)dataCell.OwningColumn.DefaultCellStyle.Tag;
                                        sheet[rowIndex, columnIndex].Style = currstyle;
                                    }
                                    if (isSumRow)
                                    {
                                        currstyle = sheet[rowIndex, columnIndex].Style.Clone();
                                        currstyle.Font = new Font(currstyle.Font.FontFamily, currstyle.Font.Size, FontStyle.Bold);
                                        currstyle.BackColor = (grouping == 100) ? EpH_StylesUNI.ST_TOP_GRP.BackColor : EpH_StylesUNI.ST_TOP1_GRP.BackColor;
                                        sheet[rowIndex, columnIndex].Style = currstyle;
                                    }
                                    // The value is assigned after the style, and columnIndex
                                    // advances only for visible cells.
                                    sheet[rowIndex, columnIndex].Value = cellData;
                                    columnIndex++;
                                }
                                catch (Exception ex)
                                {
                                    // Returning here skips saving, but the finally block still
                                    // raises the stop event with the failure flag.
                                    PorukaDlg.PrikaziGresku(ex.Message);
                                    return false;
                                }
                            }
                            // Each grid row, plain or group, takes exactly one sheet row.
                            rowIndex++; // 1
                            columnIndex = 0;//1
                        }

                        // Leaves one blank row between the last data row and the totals row.
                        rowIndex++;
                        columnIndex = 0;

                        var rowForSum = rowIndex;

                        // The totals args start empty; the handler of the next call fills them
                        // with a grid, range data or the cancel flag.
                        var args2 = new EpH_InitExportTotalEventArgs(false, null, null, new List<EpH_ExcelRange_Data>(), null, new object[] { });
                        OnEpH_InitExportTotal(new object(), args2);

                        // The totals row is written only when it is not cancelled and the totals
                        // grid has a data source and at least one row; only the first row of that
                        // grid is used.
                        if (!args2.EpH_Cancel)
                        {
                            if (args2.EpH_DGV != null)
                            {
                                try
                                {
                                    if (args2.EpH_DGV.DataSource != null)
                                    {
                                        if (args2.EpH_DGV.Rows.Count > 0)
                                        {
                                            // The row height is set before any of its cells are
                                            // written.
                                            sheet.Rows[rowIndex].Height = 440;
                                            foreach (DataGridViewColumn col in args2.EpH_DGV.Columns)
                                            {
                                                if (!col.Visible) continue;

                                                // Columns whose data property name contains
                                                // grouping, group, expand or visible, in any case,
                                                // are left out of the totals row, so later total
                                                // cells shift left.
                                                if (col.DataPropertyName.ToLower().Contains("grouping".ToLower())) continue;
                                                if (col.DataPropertyName.ToLower().Contains("group".ToLower())) continue;
                                                if (col.DataPropertyName.ToLower().Contains("expand".ToLower())) continue;
                                                if (col.DataPropertyName.ToLower().Contains("Visible".ToLower())) continue;

                                                // The default is the formatted text; the numeric
                                                // branches replace it with the converted value of
                                                // row 0.
                                                cellData = args2.EpH_DGV[col.Index, 0].FormattedValue.ToString();

                                                if (col.ValueType == typeof(Int16))
                                                {
                                                    cellData = BibliotekaKlasa.AspExt.AspToInt16(args2.EpH_DGV.Rows[0].Cells[col.Index].FormattedValue);

                                                    // BackColor is set on the shared total style itself,
                                                    // so every cell already using ST_TOTAL_N shows the
                                                    // same colour.
                                                    EpH_StylesUNI.ST_TOTAL_N.BackColor = Color.LightYellow;
                                                    sheet[rowIndex, columnIndex].Style = EpH_StylesUNI.ST_TOTAL_N;
                                                }
                                                else if (col.ValueType == typeof(Int32))
                                                {
                                                    cellData = BibliotekaKlasa.AspExt.AspToInt32(args2.EpH_DGV.Rows[0].Cells[col.Index].FormattedValue);

                                                    EpH_StylesUNI.ST_TOTAL_N.BackColor = Color.LightYellow;
                                                    sheet[rowIndex, columnIndex].Style = EpH_StylesUNI.ST_TOTAL_N;
                                                }
                                                else if (col.ValueType == typeof(Int64))
                                                {
                                                    cellData = BibliotekaKlasa.AspExt.AspToInt64(args2.EpH_DGV.Rows[0].Cells[col.Index].FormattedValue);

                                                    EpH_StylesUNI.ST_TOTAL_N.BackColor = Color.LightYellow;
                                                    sheet[rowIndex, columnIndex].Style = EpH_StylesUNI.ST_TOTAL_N;
                                                }
                                                else if (col.ValueType == typeof(Decimal))
                                                {
                                                    cellData = BibliotekaKlasa.AspExt.AspToDecimal(args2.EpH_DGV.Rows[0].Cells[col.Index].FormattedValue);

                                                    EpH_StylesUNI.ST_TOTAL_D.BackColor = Color.LightYellow;
                                                    sheet[rowIndex, columnIndex].Style = EpH_StylesUNI.ST_TOTAL_D;
                                                }
                                                else if (col.ValueType == typeof(Boolean))
                                                {
                                                    // Boolean, date and time totals are written empty.
                                                    cellData = "";
                                                    EpH_StylesUNI.ST_TOTAL.BackColor = Color.LightYellow;
                                                    sheet[rowIndex, columnIndex].Style = EpH_StylesUNI.ST_TOTAL;
                                                }
                                                else if (col.ValueType == typeof(System.DateTime))
                                                {
                                                    cellData = "";
                                                    EpH_StylesUNI.ST_TOTAL.BackColor = Color.LightYellow;
                                                    sheet[rowIndex, columnIndex].Style = EpH_StylesUNI.ST_TOTAL;
                                                }
                                                else if (col.ValueType == typeof(System.TimeSpan))
                                                {
                                                    cellData = "";
                                                    EpH_StylesUNI.ST_TOTAL.BackColor = Color.LightYellow;
                                                    sheet[rowIndex, columnIndex].Style = EpH_StylesUNI.ST_TOTAL;
                                                }
                                                else
                                                {
                                                    EpH_StylesUNI.ST_TOTAL.BackColor = Color.LightYellow;
                                                    sheet[rowIndex, columnIndex].Style = EpH_StylesUNI.ST_TOTAL;
                                                }

                                                // Written at the running columnIndex, which counts
                                                // only the columns kept by the checks above.
                                                sheet[rowIndex, columnIndex].Value = cellData;
                                                columnIndex++;
                                            }

                                            XLCellRange r1 = null;

                                            // Each range item merges a span of the totals row; its
                                            // ROW_FROM and ROW_TO are used as the first and last
                                            // column, and its text goes in the first column.
                                            if (args2.EpH_RANGE_DATA.Count > 0)
                                            {
                                                foreach (var itemRange in args2.EpH_RANGE_DATA)
                                                {
                                                    r1 = new XLCellRange(rowIndex, rowIndex, itemRange.ROW_FROM, itemRange.ROW_TO);
                                                    EpH_StylesUNI.ST_TOTAL.Format = "";
                                                    EpH_StylesUNI.ST_TOTAL.AlignHorz = XLAlignHorzEnum.Left;
                                                    EpH_StylesUNI.ST_TOTAL.BackColor = Color.LightYellow;
                                                    // The shared ST_TOTAL is first changed to no format
                                                    // and left alignment, so any total cells already
                                                    // styled with it change as well.
                                                    r1.Style = EpH_StylesUNI.ST_TOTAL;
                                                    sheet.MergedCells.Add(r1);
                                                    sheet[rowIndex, itemRange.ROW_FROM].Value = itemRange.RANGE_TEXT;
                                                }
                                            }
                                            else
                                            {
                                                // With no range data, a single-cell range in column
                                                // 0 is styled and the fixed label "Total :" is
                                                // written there.
                                                r1 = new XLCellRange(rowIndex, rowIndex, 0, 0);
                                                EpH_StylesUNI.ST_TOTAL.Format = "";
                                                EpH_StylesUNI.ST_TOTAL.AlignHorz = XLAlignHorzEnum.Left;
                                                EpH_StylesUNI.ST_TOTAL.BackColor = Color.LightYellow;
                                                r1.Style = EpH_StylesUNI.ST_TOTAL;
                                                sheet.MergedCells.Add(r1);
                                                sheet[rowIndex, 0].Value = "Total :";
                                            }
                                        }
                                    }
                                }
                                catch { }
                                finally
                                {
                                    // Advances the row whether or not the totals row was written,
                                    // as long as a totals grid was supplied.
                                    rowIndex++;
                                    columnIndex = 0;
                                }
                            }
                        }

                        var index = 0;

                        //1
                        if (args.EpH_ExportSaZaglavljemDokumenta)
                        {
                            // Each reserved row above the column headers is merged across all
                            // exported columns, so the title texts span the table width.
                            for (index = 0; index <= headRowIndex - 1; index++)
                            {
                                var r = new XLCellRange(index, index, 0, columnList.Count - 1);
                                sheet.MergedCells.Add(r);
                            }

                            // The company name, address and place occupy the first three rows; row
                            // 3 stays empty.
                            sheet[0, 0].Value = pNazivAktivnogPreduzeca;
                            sheet[0, 0].Style = EpH_StylesUNI.ST_HEADER_0;
                            sheet[1, 0].Value = pAdresaAktivnogPreduzeca;
                            sheet[1, 0].Style = EpH_StylesUNI.ST_HEADER_0;
                            sheet[2, 0].Value = pMestoAktivnogPreduzeca;
                            sheet[2, 0].Style = EpH_StylesUNI.ST_HEADER_0;

                            // The cleaned file name, with its first letter made upper case,
                            // becomes the title in row 4.
                            sheet[4, 0].Value = EpExtendedMethodes.EpH_ToUpperFirstLetter(outFileName);
                            sheet[4, 0].Style = EpH_StylesUNI.ST_HEADER_N;

                            // The extra header lines restart at row 5. The first one uses
                            // ST_HEADER_N1 and the rest use ST_HEADER_0.
                            rowIndex = startHeadRowIndex;
                            if (args.EpH_REDOVI_ZAGLAVLJA.Count > 0)
                            {
                                for (index = 0; index <= args.EpH_REDOVI_ZAGLAVLJA.Count - 1; index++)
                                {
                                    sheet[rowIndex, 0].Value = args.EpH_REDOVI_ZAGLAVLJA[index].ToString();
                                    sheet[rowIndex, 0].Style = index == 0 ? EpH_StylesUNI.ST_HEADER_N1 : EpH_StylesUNI.ST_HEADER_0;
                                    rowIndex++;
                                }
                            }
                        }

                        // Reset so the header pass walks the columns from the first one, in the
                        // same order as the data cells.
                        columnIndex = 0;

                        //1
                        for (index = headRowIndex; index <= headRowIndex + (EpH_BrojRedovaZaglavlja - 1); index++)

                        {
                            // The header height is multiplied by 20, so 23 becomes 460 in sheet
                            // units.
                            sheet.Rows[index].Height = EpH_RowZaglavljaHeight * 20;
                        }

                        XLCellRange r2 = null;
                        foreach (var dgvColumn in columnList)
                        {
                            var item = dgvColumn;
                            //1 za sve kolone koje prelaze u vise kolona u specificnostima
                            if (item.COLLAPSE_FROM_TO_LIST.Count > 0)
                            {
                                // Columns with a collapse list also get a spanning caption row
                                // above their own header, covering the columns they collapse.
                                var styleCH = GetHeaderStyle(item.COLUMN_INDEX, c1Book);
                                // Index of the first non-empty entry in HEADER_LINES. When all
                                // entries are empty, First throws, the catch runs, and the caption
                                // goes in the first header row.
                                int firstRowIndex = 0;
                                //1
                                try
                                {
                                    IEnumerable<int> lineList = item.HEADER_LINES.Select((v, i) => new { Index = i, Value = v }).Where(p => p.Value != "").Select(p => p.Index);
                                    if (lineList != null)
                                    {
                                        firstRowIndex = lineList.First();
                                    }
                                }
                                catch { }

                                // The caption spans one row, from the column's Column_ID to the
                                // last column in its collapse list.
                                r2 = new XLCellRange(headRowIndex + firstRowIndex, headRowIndex + firstRowIndex, item.Column_ID, item.COLLAPSE_FROM_TO_LIST[item.COLLAPSE_FROM_TO_LIST.Count - 1]);
                                sheet.MergedCells.Add(r2);

                                var currentHeaderLinesItemIndex = 0;
                                for (index = r2.RowFrom; index <= r2.RowTo; index++)

                                    for (var d = item.Column_ID; d <= item.COLLAPSE_FROM_TO_LIST[item.COLLAPSE_FROM_TO_LIST.Count - 1]; d++)
                                    {
                                        sheet[index, d].Style = styleCH;
                                        // Every cell in the merged span gets the same style and
                                        // caption text; only the first cell is shown once they are
                                        // merged.
                                        sheet[index, d].Value = (object)item.HEADER_LINES.GetValue(firstRowIndex);
                                    }

                                //1
                                var c1 = 0;
                                try
                                {
                                    // Counts the columns with SINGLE_HEADER_ROW_COUNT above 0;
                                    // that many header rows are kept free above each column's own
                                    // header text.
                                    c1 = columnList.OfType<EpH_DGV_Columns_Data>().Where(p => p.SINGLE_HEADER_ROW_COUNT > 0).ToList().Count();
                                }
                                catch { }

                                // Example: with headRowIndex 8, two header rows and one such
                                // column, the column's own header covers row 9 only.
                                int rowFrom = headRowIndex + c1;
                                var rowTo = headRowIndex + (EpH_BrojRedovaZaglavlja - 1);
                                r2 = new XLCellRange(rowFrom, rowTo, columnIndex, columnIndex);
                                styleCH = GetHeaderStyle(item.COLUMN_INDEX, c1Book);
                                sheet.MergedCells.Add(r2);
                                for (index = rowFrom; index <= rowTo; index++)
                                {
                                    sheet[index, columnIndex].Style = styleCH;
                                    sheet[index, columnIndex].Value = item.COLUMN_HEADER_TEXT;
                                }

                                //1
                                sheet.Columns[columnIndex].Width = item.COLUMN_WIDTH;

                                // For a column with a collapse-expand box, every column in its
                                // collapse list gets outline level 1, so Excel can fold them.
                                if (item.CollapseExpandBox)
                                {
                                    if (item.COLLAPSE_FROM_TO_LIST.Count > 0)
                                    {
                                        for (var i = 0; i <= item.COLLAPSE_FROM_TO_LIST.Count - 1; i++)
                                        {
                                            sheet.Columns[item.COLLAPSE_FROM_TO_LIST[i]].OutlineLevel = 1;
                                        }
                                    }
                                }
                            }
                            else // nema collapse od i do
                            {
                                int countSingleLine = 0;
                                try
                                {
                                    // Columns without a collapse list use the same row offset, so
                                    // their headers line up with those of the collapsing columns.
                                    countSingleLine = columnList.OfType<EpH_DGV_Columns_Data>().Where(p => p.SINGLE_HEADER_ROW_COUNT > 0).ToList().Count();
                                }
                                catch { }

                                int rowFrom = headRowIndex + countSingleLine;
                                var rowTo = headRowIndex + (EpH_BrojRedovaZaglavlja - 1);
                                // The header text fills every cell of the vertical range, which is
                                // then shown merged.
                                r2 = new XLCellRange(rowFrom, rowTo, columnIndex, columnIndex);
                                var styleCh = GetHeaderStyle(item.COLUMN_INDEX, c1Book);
                                sheet.MergedCells.Add(r2);
                                for (index = rowFrom; index <= rowTo; index++)
                                {
                                    sheet[index, columnIndex].Style = styleCh;
                                    sheet[index, columnIndex].Value = item.COLUMN_HEADER_TEXT;
                                }

                                //1
                                sheet.Columns[columnIndex].Width = item.COLUMN_WIDTH;
                            }

                            //1
                            columnIndex++;
                        }

                        //2 BLACK AND WHITE PRINT SETTINGS
                        var printSettings = c1Book.Sheets[0].PrintSettings;
                        // The print settings apply to the single sheet: black and white, two
                        // copies, top and bottom margins of 1, no side margins, portrait, centred
                        // horizontally.
                        printSettings.BlackAndWhite = true;
                        printSettings.Copies = 2;
                        printSettings.MarginTop = 1;
                        printSettings.MarginBottom = 1;
                        printSettings.MarginLeft = 0.0;
                        printSettings.MarginRight = 0.0;
                        printSettings.Landscape = false;
                        printSettings.CenterHorizontal = true;

                        var isNewExcel = true;

                        // Three save modes: straight to the temp folder, through a save dialog
                        // without opening the file, or either saving and opening automatically or
                        // saving through a dialog and asking whether to open the file.
                        if (args.EpH_BezDialogaDirektnoUtempFolder)
                        {
                            //1
                            string fileDir = Path.GetTempPath();
                            string exlExt = ".xlsx";

                            if (!isNewExcel) exlExt = ".xls";

                            // The file name is the export name plus a timestamp, with the
                            // timestamp passed through the same cleaning helper as the names.
                            var fileNameFinal = args.EpH_FILE_NAME + " - " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss").EpH_RemoveInvalidFilePathCharacters("_");
                            // The temp path is joined directly to the file name.
                            string fileOut = fileDir + fileNameFinal + exlExt;

                            try
                            {
                                c1Book.Save(fileOut);

                                outFilePath = fileOut;
                            }
                            catch (Exception ex)
                            {
                                // One specific exception message gets the info message 6829; any
                                // other failure shows the raw error text. In both cases the method
                                // returns false.
                                if (ex.Message == "Failed to create storage file.")
                                {
                                    PorukaDlg.PrikaziInfoPoruku(dajTextPoruke("6829"));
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
                            //1
                            var save = new SaveFileDialog();

                            try
                            {
                                // The dialog opens in the configured export folder, with the
                                // timestamped name already filled in.
                                save.InitialDirectory = PUTANJA_ZA_EXPORT;

                                // The same timestamped name is also used by the automatic-open
                                // branch below, which never shows the dialog.
                                save.FileName = args.EpH_FILE_NAME + " - " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss").EpH_RemoveInvalidFilePathCharacters("_");
                                string exlExt = ".xlsx";

                                if (!isNewExcel)
                                {
                                    save.Filter = "Excel|*.xls|Excel 2010|*.xlsx";
                                    exlExt = ".xls";
                                }
                                else
                                {
                                    save.Filter = "Excel 2010|*.xlsx";
                                }
                                save.FilterIndex = 1;

                                // In this mode the file is only saved, never opened. Cancelling
                                // the dialog leaves outFilePath empty, but result still ends as
                                // true.
                                if (args.EpH_BezOtvaranjaExportovanogDokumenta)
                                {
                                    if (save.ShowDialog() == DialogResult.OK)
                                    {
                                        try
                                        {
                                            c1Book.Save(save.FileName);
                                            outFilePath = save.FileName;
                                        }
                                        catch (Exception ex)
                                        {
                                            if (ex.Message == "Failed to create storage file.")
                                            {
                                                PorukaDlg.PrikaziInfoPoruku(dajTextPoruke("6829"));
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
                                    if (args.EpH_OpenExcelAutomatically)
                                    {
                                        // Without a dialog, the path is the export folder, a
                                        // backslash, the prefilled name and the extension; the
                                        // saved file is then opened right away.
                                        var fileO = PUTANJA_ZA_EXPORT + "\\" + save.FileName + exlExt;
                                        try
                                        {
                                            c1Book.Save(fileO);
                                            outFilePath = fileO;
                                            BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(fileO);
                                        }
                                        catch (Exception ex)
                                        {
                                            if (ex.Message == "Failed to create storage file.")
                                            {
                                                PorukaDlg.PrikaziInfoPoruku(dajTextPoruke("6829"));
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
                                        // Default mode: save through the dialog, then ask with
                                        // message 6915 whether to open the file.
                                        if (save.ShowDialog() == DialogResult.OK)
                                        {
                                            try
                                            {
                                                c1Book.Save(save.FileName);
                                                outFilePath = save.FileName;
                                            }
                                            catch (Exception ex)
                                            {
                                                if (ex.Message == "Failed to create storage file.")
                                                {
                                                    PorukaDlg.PrikaziInfoPoruku(dajTextPoruke("6829"));
                                                    return false;
                                                }
                                                else
                                                {
                                                    PorukaDlg.PrikaziGresku(ex.Message);
                                                    return false;
                                                }
                                            }

                                            if (PorukaDlg.PrikaziDialogPitanjeDaNe(dajTextPoruke("6915")) == DialogResult.Yes)
                                            {
                                                BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(save.FileName);
                                            }
                                            else
                                            {
                                                // When the user declines to open the file, a second
                                                // yes/no message box is shown with messages 4 and
                                                // 4389; its answer is not used.
                                                EpMessageBox.Show(dajTextPoruke("4"), dajTextPoruke("4389"), true, EpMessageBoxType.YesNo, EpMessageBoxIcon.Question);
                                            }
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                // The dialog is disposed on every path out of the save block,
                                // including the early returns.
                                if (save != null) ((IDisposable)save).Dispose();
                            }
                        }
                        // Reached only when a grid was supplied and no step returned early.
                        result = true;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception not caught by an inner handler is shown, and the method
                    // returns result, which is still false at this point.
                    PorukaDlg.PrikaziGresku(ex.Message);
                    return result;
                }
                finally
                {
                    // Always raised, on success, failure or early return; the first argument is
                    // true whenever result is false.
                    OnEpH_StopExport(new object(), new EpH_StopExportEventArgs(!result, outFilePath));
                }
                // Reached on success, and also when no grid was supplied, in which case result is
                // false.
                return result;
            }
        }
    }
}
