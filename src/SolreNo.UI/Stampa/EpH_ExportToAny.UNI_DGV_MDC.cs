/*
 * Exports a master/detail DataGridView to a single-sheet Excel 2007 workbook built with C1Excel,
 * and returns whether the export finished. A start event lets handlers fill
 * EpH_StartExportEventArgs with the grid, the document header lines, the column layout and an
 * object array holding the master/detail column map and the column that marks each row's kind. The
 * sheet is filled in a fixed order: data rows below a reserved header area, then a totals row
 * supplied by a second event, then the document header and merged column headers above the data,
 * then print settings. The book is then saved to the temp folder or through a save dialog,
 * depending on flags in the event args. A stop event always reports the outcome and the saved
 * path.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using C1.C1Excel;
using System.IO;
using System.Drawing;
using System.Linq;
using System.Data;
using BazneKlase;
using BazneKlase.EpUtil;
using BibliotekaKlasa;
using EpH_StylesUNI = SolreNo.UI.Stampa.EpH_C1_Helper.EpH_StylesUNI;
using Albeno.Windows.Controls.HubieDialogs;

namespace SolreNo.UI.Stampa
{
    public partial class EpH_ExportToAny
    {
        public partial class EpH_ExcelExports : IEpH_ExportEventHelper
        {
            /// <summary>
            /// Takes no arguments: it works from members of the enclosing class (EXPORT_TYPE,
            /// NASLOV_IZVESTAJA, DGV, PUTANJA_ZA_EXPORT, BULLET_MARK, CHECK_MARK) and from whatever
            /// event handlers write into the args objects. It returns true only when the start
            /// event supplied a grid and every step up to the save handling finished without an
            /// early return. A false result from a save error or a caught exception has already
            /// shown its message to the user.
            /// </summary>
            public bool EpH_ExportExcel_UNI_DGV_MDC()
            {
                // EpH_Return and EpH_XlS_FilePathName are declared outside the try so that the
                // finally block can pass both to the stop event, even when an exception or an
                // early return cuts the export short.
                bool EpH_Return = false;
                string EpH_XlS_FilePathName = "";
                string COMMENT = "";
                try
                {
                    // Excel2007 compatibility mode matches the .xlsx extension used when saving.
                    // Clearing the sheets leaves the sheet added later as the only one, so it is
                    // Sheets[0] when the print settings are applied near the end.
                    C1XLBook c1XLBook1 = new C1XLBook();
                    c1XLBook1.CompatibilityMode = CompatibilityMode.Excel2007;
                    c1XLBook1.Sheets.Clear();
                    int columnIndex = 1;
                    int rowIndex = 1;
                    // These defaults are only passed into the start event args. HEADER_LINE_END is
                    // the number of column-header rows and HEADER_LINE_HEIGHT is their height in
                    // points. Both are read back from the args after the handlers have run.
                    int HEADER_LINE_END = 1;
                    int HEADER_LINE_HEIGHT = 23;

                    // The args start with no header lines, no column layout and an empty object
                    // array. Start-event handlers are expected to replace these and to set the
                    // grid, file name, sheet name and flags that the rest of the method reads from
                    // this object.
                    EpH_StartExportEventArgs e = new EpH_StartExportEventArgs(
                    EXPORT_TYPE,
                    EpH_ExportMethodName,
                    false,
                    (DataTable)null,
                    (DataSet)null,
                    NASLOV_IZVESTAJA,
                    "",
                    new List<string>(),
                    new List<EpH_DGV_Columns_Data>(),
                    DGV,
                    (EpH_DGV_GroupedRowsItemList)null,
                    HEADER_LINE_END,
                    HEADER_LINE_HEIGHT,
                    new object[0],
                    ",",
                    ",",
                    false,
                    true,
                    false,
                    false
                    );
                    // Raising the event here, before anything reads e, is what gives handlers the
                    // chance to fill in the grid, the columns and the extra data. Every later
                    // decision depends on the values they leave in e.
                    OnEpH_StartExport(new object(), e);

                    // Creates the shared EpH_StylesUNI styles for this book. This must happen
                    // before any cell is styled, because the static style fields used below are
                    // assigned straight to cells.
                    EpH_StylesUNI.GetStylesUNI(c1XLBook1);

                    // This empty list is the fallback for the master/detail column map when the
                    // extra data does not supply one.
                    EpMasterDetailDGVColumnDataList dgVColumnDataList = new EpMasterDetailDGVColumnDataList();

                    EpH_TipRedaMasterDetailComponent RedaItemType = EpH_TipRedaMasterDetailComponent.EpH_RedaItem;
                    DataGridViewColumn columnDETAIL_MARK = null;
                    try
                    {
                        // EpH_DODATNI_PODACI is expected to be an object array: element 0 holds
                        // the master/detail column map and element 1 holds the grid column whose
                        // value tells a row's kind. With the default empty array, indexing element
                        // 0 throws. The catch then leaves the empty list in place and the mark
                        // column null. A wrong type at either position gives null through the as
                        // cast.
                        dgVColumnDataList = ((object[])e.EpH_DODATNI_PODACI)[0] as EpMasterDetailDGVColumnDataList;
                        columnDETAIL_MARK = ((object[])e.EpH_DODATNI_PODACI)[1] as DataGridViewColumn ;
                    }
                    catch { }

                    // Without a grid nothing is written. EpH_Return stays false, and the finally
                    // block still raises the stop event with the failure flag set.
                    if (e.EpH_DGV != null)
                    {
                        List<EpH_DGV_Columns_Data> columns = e.EpH_COLUMNS_DATA.EpH_DeepClone<List<EpH_DGV_Columns_Data>>();

                        string XlS_FileName = "";
                        // The header row count and height are read back only now, after the start
                        // event, so any value a handler set replaces the defaults above.
                        HEADER_LINE_END = e.EpH_BrojRedovaZaglavlja;
                        HEADER_LINE_HEIGHT = e.EpH_RowZaglavljaHeight;

                        // Layout rows: when document headers are wanted, five fixed rows come
                        // first, then one row per header line plus one spare. For example, two
                        // header lines give DOCUMENT_HEADER_END 3, so HEADER_TOP is 8. With two
                        // column-header rows, data then starts at row 10. Without document headers
                        // both offsets are 0, so the column headers start at row 0.
                        int TOP_OFFSET = 5;
                        int DOCUMENT_HEADER_END = e.EpH_REDOVI_ZAGLAVLJA.Count + 1;
                        if (!e.EpH_ExportSaZaglavljemDokumenta)
                        {
                            TOP_OFFSET = 0;
                            DOCUMENT_HEADER_END = 0;
                        }

                        int HEADER_TOP = TOP_OFFSET + DOCUMENT_HEADER_END;

                        int ACTIVE_HEADER_END = HEADER_TOP + HEADER_LINE_END;
                        // rowIndex now points at the first data row, directly under the
                        // column-header block. columnIndex counts sheet columns from 0 and is
                        // reset at the start of every row.
                        rowIndex = HEADER_TOP + HEADER_LINE_END;
                        columnIndex = 0;
                        int ActiveRowIndex = rowIndex;
                        try
                        {
                            // Both names go through EpH_RemoveInvalidFilePathCharacters with "_"
                            // as the replacement. Any exception here is swallowed, which leaves
                            // the names as the handler set them.
                            e.EpH_SHEET_NAME = e.EpH_SHEET_NAME.EpH_RemoveInvalidFilePathCharacters("_");
                            e.EpH_FILE_NAME = e.EpH_FILE_NAME.EpH_RemoveInvalidFilePathCharacters("_");
                        }
                        catch { }

                        // A blank sheet name falls back to "Izvestaj". Longer names are cut to
                        // their first 30 characters before the sheet is added.
                        string SheeName = (e.EpH_SHEET_NAME.EpH_IsNullOrWhiteSpace() ? "Izvestaj" : e.EpH_SHEET_NAME);
                        XlS_FileName = e.EpH_FILE_NAME;

                        if (SheeName.Length > 30)
                        {
                            SheeName = SheeName.Substring(0, 30);
                        }

                        XLSheet sheet1 = c1XLBook1.Sheets.Add(SheeName);
                        // A default width of 2000 for every column; the header loop near the end
                        // sets each exported column's own width from its layout entry.
                        sheet1.DefaultColumnWidth = 2000;

                        // The grid's columns are used only when the handler supplied no layout. In
                        // that case one entry is built per visible grid column, so position n in
                        // the list matches sheet column n. Later code, such as the image resizing,
                        // relies on this match.
                        if (columns.Count == 0)
                        {
                            if (e.EpH_DGV != null)
                            {
                                foreach (DataGridViewColumn column in e.EpH_DGV.Columns)
                                {
                                    if (!column.Visible)
                                        continue;
                                    columns.Add(new EpH_DGV_Columns_Data(column));
                                    if (column.HeaderCell is IEpDGV_ColumnHeaderCell)
                                    {
                                        // A header cell that implements IEpDGV_ColumnHeaderCell
                                        // can carry a column comment. When that comment is not
                                        // blank it becomes an Excel note on the top column-header
                                        // row, above this column.
                                        COMMENT = ((IEpDGV_ColumnHeaderCell)column.HeaderCell).EpKomentarKolone;
                                        if (!COMMENT.EpH_IsNullOrWhiteSpace())
                                        {
                                            // The note box gets a fixed width of 5000, and its
                                            // height grows with the number of lines in the
                                            // comment. For example, a two-line comment gives
                                            // RowCount 3, so the height is 3 * 220 + 320 = 980.
                                            int RowCount = COMMENT.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None).Count() + 1;
                                            sheet1.Comments.Add(HEADER_TOP, columnIndex, column.HeaderText, COMMENT, true);
                                            sheet1.Comments[sheet1.Comments.Count - 1].TextBox.Rectangle = new System.Drawing.Rectangle(sheet1.Comments[sheet1.Comments.Count - 1].TextBox.Rectangle.X, sheet1.Comments[sheet1.Comments.Count - 1].TextBox.Rectangle.Y, 5000, (RowCount * 220) + 320);
                                        }
                                    }
                                    columnIndex += 1;
                                }
                            }
                        }
                        object oj = null;
                        object EpH_Vrednost = null;
                        bool IsGroupRowData = false;

                        int GroupRowLevel = 0;
                        columnIndex = 0;
                        int GroupLevelColorIndex = 0;

                        bool IsGroupRow = false;
                        // With OutlinesBelow false, the summary row of each outline group sits
                        // above its detail rows. This matches master rows coming before their
                        // detail rows in the grid. OutlinesRight does the same for the column
                        // outline set up in the header section.
                        sheet1.OutlinesBelow = false;
                        sheet1.OutlinesRight = true;

                        // columnIndex (lower case) is the sheet column and advances once for every
                        // visible cell. ColumnIndex (upper case) is only a flag: when it is
                        // negative, the cell is written empty.
                        int ColumnCount = columns.Count - 1;
                        int CELL_LEFT_COLOR_LENGHT = 0;
                        int ColumnIndex = -1;
                        XLStyle EpH_XLStyle_Active_VIP = null;

                        // Each grid row, including hidden ones, becomes one sheet row, written in
                        // grid order starting at the first data row.
                        foreach (DataGridViewRow oi in e.EpH_DGV.Rows)
                        {
                            // Rows whose mark-column value formats to 2 are detail rows and get
                            // outline level 1, so Excel can collapse them under the master row
                            // above. Every other row stays at level 0. This line needs
                            // columnDETAIL_MARK to have come through the extra data.
                            sheet1.Rows[rowIndex].OutlineLevel = oi.Cells[columnDETAIL_MARK.Name].FormattedValue.AspToInt32() == 2 ? 1 : 0;
                            EpMasterDetailDGVColumnData EpMasterDetaildata = null;
                            foreach (DataGridViewCell cell in oi.Cells)
                            {
                                if (!cell.Visible)
                                    continue;
                                ColumnIndex = cell.OwningColumn.Index;
                                try
                                {
                                    // If the column appears in the master/detail map, ColumnIndex
                                    // becomes the index of the mapped detail column and the map
                                    // entry is kept for styling below. When there is no match,
                                    // First throws and control passes to the catch.
                                    EpMasterDetaildata = dgVColumnDataList.OfType<EpMasterDetailDGVColumnData>().Where(od => od.XTableColumn == cell.OwningColumn).First();
                                    ColumnIndex = EpMasterDetaildata.XDetailColumn.Index;
                                }
                                catch 
                                {
                                    // On a detail row, an unmapped column gets ColumnIndex -1, so
                                    // that sheet cell is left blank. On master or aggregate rows
                                    // an unmapped column still exports its own value.
                                    if(oi.Cells[columnDETAIL_MARK.Name].FormattedValue.AspToInt32() == 2)
                                    {
                                        ColumnIndex = -1;
                                    }
                                    EpMasterDetaildata = null;
                                }

                                // The formatted text of the cell's own column is the default
                                // value. The branches below replace it with a typed value, a mark
                                // or an image when the column's tag or value type calls for it.
                                oj = oi.Cells[cell.OwningColumn.Name].FormattedValue.ToString();
                                if(ColumnIndex >= 0)
                                {                        
                                    // A column's DefaultCellStyle.Tag takes precedence over its
                                    // ValueType. The value-type branches further down are used
                                    // only when the tag is null.
                                    if (cell.OwningColumn.DefaultCellStyle.Tag != null)
                                    {
                                        if (cell.OwningColumn.DefaultCellStyle.Tag is EpDataTypes)
                                        {
                                            // For EpDataTypes tags, the bold variant of each style
                                            // is picked when GroupLevelColorIndex is non-zero. An
                                            // EpDataTypes value not listed here leaves the text
                                            // value with no style set by this branch.
                                            switch ((EpDataTypes)cell.OwningColumn.DefaultCellStyle.Tag)
                                            {
                                                case EpDataTypes.EpH_Boolean:
                                                    oj = oi.Cells[cell.OwningColumn.Name].FormattedValue;
                                                    sheet1[rowIndex, columnIndex].Style = (GroupLevelColorIndex == 0 ? EpH_StylesUNI.ST_REGULAR_TEXT_CENTER : EpH_StylesUNI.ST_BOLD_TEXT_CENTER);
                                                    break;
                                                case EpDataTypes.EpH_Date:
                                                    oj = oi.Cells[cell.OwningColumn.Name].FormattedValue;
                                                    sheet1[rowIndex, columnIndex].Style = (GroupLevelColorIndex == 0 ? EpH_StylesUNI.ST_REGULAR_DATE : EpH_StylesUNI.ST_BOLD_DATE);
                                                    break;
                                                case EpDataTypes.EpH_DateTime:
                                                    oj = oi.Cells[cell.OwningColumn.Name].FormattedValue;
                                                    sheet1[rowIndex, columnIndex].Style = (GroupLevelColorIndex == 0 ? EpH_StylesUNI.ST_REGULAR_DATETIME : EpH_StylesUNI.ST_BOLD_DATETIME);
                                                    break;
                                                case EpDataTypes.EpH_FlagCenter:
                                                    oj = oi.Cells[cell.OwningColumn.Name].FormattedValue;
                                                    // The centre styles are cloned before being
                                                    // right-aligned, so the shared EpH_StylesUNI
                                                    // instances assigned to other cells keep their own
                                                    // alignment.
                                                    XLStyle ST_REGULAR_TEXT_CENTER = EpH_StylesUNI.ST_REGULAR_TEXT_CENTER.Clone();
                                                    ST_REGULAR_TEXT_CENTER.AlignHorz = XLAlignHorzEnum.Right;
                                                    XLStyle ST_BOLD_TEXT_CENTER = EpH_StylesUNI.ST_BOLD_TEXT_CENTER.Clone();
                                                    ST_BOLD_TEXT_CENTER.AlignHorz = XLAlignHorzEnum.Right;
                                                    sheet1[rowIndex, columnIndex].Style = (GroupLevelColorIndex == 0 ? ST_REGULAR_TEXT_CENTER : ST_BOLD_TEXT_CENTER);
                                                    break;
                                                case EpDataTypes.EpH_Decimal:
                                                    // The value is converted to decimal so Excel stores
                                                    // a number. The decimal style is cloned and given
                                                    // the grid column's format string, so the sheet
                                                    // shows the same format as the grid.
                                                    oj = oi.Cells[cell.OwningColumn.Name].FormattedValue.AspToDecimal();
                                                    XLStyle DoubleReg = EpH_StylesUNI.ST_REGULAR_DECIMAL.Clone();
                                                    DoubleReg.Format = cell.OwningColumn.DefaultCellStyle.Format;
                                                    XLStyle DoubleBold = EpH_StylesUNI.ST_BOLD_DECIMAL.Clone();
                                                    DoubleBold.Format = cell.OwningColumn.DefaultCellStyle.Format;
                                                    sheet1[rowIndex, columnIndex].Style = (GroupLevelColorIndex == 0 ? DoubleReg : DoubleBold);
                                                    break;
                                            }
                                        }
                                        else if (cell.OwningColumn.DefaultCellStyle.Tag is List<Color> && cell.ValueType == typeof(bool))
                                        {

                                            // For bool columns tagged with a colour list, true
                                            // picks element 1 and false picks element 0 as the
                                            // font colour. A true value is written as BULLET_MARK
                                            // and a false value as an empty string, using a bold
                                            // font one point larger than the check-mark style.
                                            bool EpH_CellValue = oi.Cells[cell.OwningColumn.Name].FormattedValue.AspToBoolean();
                                            List<Color> EpH_ListColors1 = cell.OwningColumn.DefaultCellStyle.Tag as List<Color>;
                                            Color Color1 = EpH_ListColors1[(EpH_CellValue ? 1 : 0)];
                                            oj = EpH_CellValue ? BULLET_MARK : "";
                                            sheet1[rowIndex, columnIndex].Style = EpH_StylesUNI.ST_CHECK_MARK;
                                            EpH_XLStyle_Active_VIP = sheet1[rowIndex, columnIndex].Style.Clone();
                                            EpH_XLStyle_Active_VIP.Font = new Font(EpH_XLStyle_Active_VIP.Font.FontFamily, EpH_XLStyle_Active_VIP.Font.Size + 1.000f, FontStyle.Bold);
                                            EpH_XLStyle_Active_VIP.ForeColor = Color1;
                                            sheet1[rowIndex, columnIndex].Style = EpH_XLStyle_Active_VIP;

                                        }
                                        else if (cell.OwningColumn.DefaultCellStyle.Tag is List<Color>)
                                        {
                                            // For integer-coded columns the cell value indexes the
                                            // colour list directly. For example, value 2 takes the
                                            // third colour and, being above 0, writes BULLET_MARK,
                                            // while 0 writes an empty string. A value past the end
                                            // of the list throws, which is caught by the outer
                                            // handler and ends the export.
                                            int EpH_Active_CellValue = oi.Cells[cell.OwningColumn.Name].FormattedValue.AspToInt32();
                                            List<Color> EpH_ListColors2 = cell.OwningColumn.DefaultCellStyle.Tag as List<Color>;
                                            Color Color2 = EpH_ListColors2[EpH_Active_CellValue];
                                            oj = EpH_Active_CellValue > 0 ? BULLET_MARK : "";
                                            sheet1[rowIndex, columnIndex].Style = EpH_StylesUNI.ST_CHECK_MARK;
                                            EpH_XLStyle_Active_VIP = sheet1[rowIndex, columnIndex].Style.Clone();
                                            EpH_XLStyle_Active_VIP.Font = new Font(EpH_XLStyle_Active_VIP.Font.FontFamily, EpH_XLStyle_Active_VIP.Font.Size + 1.000f, FontStyle.Bold);
                                            EpH_XLStyle_Active_VIP.ForeColor = Color2;
                                            sheet1[rowIndex, columnIndex].Style = EpH_XLStyle_Active_VIP;
                                        }
                                        else if (cell.OwningColumn.DefaultCellStyle.Tag is EpH_ColorItemList)
                                        {
                                            int EpH_Active_CellValue = oi.Cells[cell.OwningColumn.Name].FormattedValue.AspToInt32();
                                            EpH_ColorItemList EpH_ListColors2 = cell.OwningColumn.DefaultCellStyle.Tag as EpH_ColorItemList;
                                            // For an EpH_ColorItemList tag, the colour comes from
                                            // the item that EpH_GetItem returns for the cell
                                            // value. When that item has ItemColorTextAsToolTip
                                            // set, its text is also attached as a note on this
                                            // data cell.
                                            EpH_ColorItem EpH_ColorItem = EpH_ListColors2.EpH_GetItem(EpH_Active_CellValue);
                                            oj = EpH_Active_CellValue > 0 ? BULLET_MARK : "";
                                            sheet1[rowIndex, columnIndex].Style = EpH_StylesUNI.ST_CHECK_MARK;
                                            EpH_XLStyle_Active_VIP = sheet1[rowIndex, columnIndex].Style.Clone();
                                            EpH_XLStyle_Active_VIP.Font = new Font(EpH_XLStyle_Active_VIP.Font.FontFamily, EpH_XLStyle_Active_VIP.Font.Size + 1.000f, FontStyle.Bold);
                                            EpH_XLStyle_Active_VIP.ForeColor = EpH_ColorItem.ItemColor;
                                            sheet1[rowIndex, columnIndex].Style = EpH_XLStyle_Active_VIP;
                                            if (EpH_ColorItem.ItemColorTextAsToolTip)
                                            {
                                                string CommentHeaderText = "";
                                                if (cell.OwningColumn.HeaderCell is IEpDGV_ColumnHeaderCell)
                                                {
                                                    // The note title is the header cell's
                                                    // EpAlternateHeaderText when the header cell
                                                    // implements IEpDGV_ColumnHeaderCell; otherwise it
                                                    // is empty. The note box is sized the same way as
                                                    // the header notes.
                                                    CommentHeaderText = ((IEpDGV_ColumnHeaderCell)cell.OwningColumn.HeaderCell).EpAlternateHeaderText;
                                                }
                                                string CommentText = EpH_ColorItem.ItemColorText.ToString();
                                                if (!CommentText.EpH_IsNullOrWhiteSpace())
                                                {
                                                    int RowCount = CommentText.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None).Count() + 1;
                                                    sheet1.Comments.Add(rowIndex, columnIndex, CommentHeaderText, CommentText, true);
                                                    sheet1.Comments[sheet1.Comments.Count - 1].TextBox.Rectangle = new System.Drawing.Rectangle(sheet1.Comments[sheet1.Comments.Count - 1].TextBox.Rectangle.X, sheet1.Comments[sheet1.Comments.Count - 1].TextBox.Rectangle.Y, 5000, (RowCount * 220) + 320);
                                                }
                                            }
                                        }
                                        else if (cell.OwningColumn.DefaultCellStyle.Tag is List<Image>)
                                        {
                                            int EpH_Active_CellValue = oi.Cells[cell.OwningColumn.Name].FormattedValue.AspToInt32();
                                            List<Image> EpH_ListColors2 = cell.OwningColumn.DefaultCellStyle.Tag as List<Image>;
                                            Image image = null;
                                            oj = "";
                                            try
                                            {
                                                // The cell value indexes the image list. An
                                                // out-of-range value is caught, leaving image null,
                                                // so the cell is written as an empty string.
                                                image = EpH_ListColors2[EpH_Active_CellValue];
                                            }
                                            catch { }
                                            if (image != null)
                                            {
                                                try
                                                {
                                                    // The column width is looked up by sheet position in
                                                    // the column list and converted from twips to
                                                    // pixels. The image is then resized to fit that
                                                    // width and a height of 20. Any failure while
                                                    // resizing leaves the empty string as the value.
                                                    EpH_DGV_Columns_Data data = columns[columnIndex];
                                                    int EpH_mWidth = C1.C1Excel.C1XLBook.TwipsToPixels(data.COLUMN_WIDTH);
                                                    int mHeight = 20;
                                                    int EpH_MarginF = 0;
                                                    int EpH_BorderF = 0;
                                                    image = EpH_GraphicsUtil.EpH_LoadAndResizeImage(image, EpH_mWidth, mHeight, ref EpH_MarginF, ref EpH_BorderF);
                                                    oj = image;
                                                }
                                                catch
                                                {

                                                }

                                            }
                                            sheet1[rowIndex, columnIndex].Style = EpH_StylesUNI.ST_CHECK_MARK;
                                        }
                                        else if (cell.OwningColumn.DefaultCellStyle.Tag is EpH_ExportToAnyTagState)
                                        {
                                            switch ((EpH_ExportToAnyTagState)cell.OwningColumn.DefaultCellStyle.Tag)
                                            {
                                                case EpH_ExportToAnyTagState.EpH_TagNumber:
                                                    // For EpH_TagNumber the value becomes a decimal.
                                                    // When the formatted value is a blank string it is
                                                    // written as an empty string instead, so the sheet
                                                    // shows an empty cell rather than 0.
                                                    oj = oi.Cells[cell.OwningColumn.Name].FormattedValue.AspToDecimal();
                                                    try
                                                    {
                                                        if (cell.FormattedValueType == typeof(string))
                                                        {
                                                            if (oi.Cells[cell.OwningColumn.Name].FormattedValue.ToString().EpH_IsNullOrWhiteSpace())
                                                            {
                                                                oj = "";
                                                            }
                                                            else
                                                            {
                                                                oj = oi.Cells[cell.OwningColumn.Name].FormattedValue.AspToDecimal();
                                                            }
                                                        }
                                                    }
                                                    catch { }


                                                    // The number style is cloned and given the grid
                                                    // column's format string. This way each column keeps
                                                    // its own number format without changing the shared
                                                    // ST_REGULAR_N or ST_BOLD_N styles.
                                                    sheet1[rowIndex, columnIndex].Style = (GroupLevelColorIndex == 0 ? EpH_StylesUNI.ST_REGULAR_N : EpH_StylesUNI.ST_BOLD_N);
                                                    XLStyle ActiveStP = sheet1[rowIndex, columnIndex].Style.Clone();
                                                    ActiveStP.Format = cell.OwningColumn.DefaultCellStyle.Format;
                                                    sheet1[rowIndex, columnIndex].Style = ActiveStP;
                                                    break;

                                                case EpH_ExportToAnyTagState.EpH_TagNumberInt:
                                                    // For EpH_TagNumberInt the value is an integer, with
                                                    // the same blank-string rule as the decimal case and
                                                    // the same per-column format.
                                                    oj = oi.Cells[cell.OwningColumn.Name].FormattedValue.AspToInt32();
                                                    try
                                                    {
                                                        if (cell.FormattedValueType == typeof(string))
                                                        {
                                                            if (oi.Cells[cell.OwningColumn.Name].FormattedValue.ToString().EpH_IsNullOrWhiteSpace())
                                                            {
                                                                oj = "";
                                                            }
                                                            else
                                                            {
                                                                oj = oi.Cells[cell.OwningColumn.Name].FormattedValue.AspToInt32();
                                                            }
                                                        }
                                                    }
                                                    catch { }

                                                    sheet1[rowIndex, columnIndex].Style = (GroupLevelColorIndex == 0 ? EpH_StylesUNI.ST_REGULAR_N : EpH_StylesUNI.ST_BOLD_N);
                                                    ActiveStP = sheet1[rowIndex, columnIndex].Style.Clone();
                                                    ActiveStP.Format = cell.OwningColumn.DefaultCellStyle.Format;
                                                    sheet1[rowIndex, columnIndex].Style = ActiveStP;
                                                    break;
                                                case EpH_ExportToAnyTagState.EpH_TagYN:
                                                    // For EpH_TagYN, a blank formatted string becomes an
                                                    // empty cell. The values 0 and 1 are replaced by two
                                                    // different captions from
                                                    // BazneFunkcije.bfMojCaption, and any other number
                                                    // stays as its integer.
                                                    oj = oi.Cells[cell.OwningColumn.Name].FormattedValue.AspToInt32();
                                                    try
                                                    {
                                                        if (cell.FormattedValueType == typeof(string))
                                                        {
                                                            if (oi.Cells[cell.OwningColumn.Name].FormattedValue.ToString().EpH_IsNullOrWhiteSpace())
                                                            {
                                                                oj = "";
                                                            }
                                                            else
                                                            {
                                                                int YN = oi.Cells[cell.OwningColumn.Name].FormattedValue.AspToInt32();
                                                                if (YN == 0)
                                                                {
                                                                    oj = BazneFunkcije.bfMojCaption("350");
                                                                }
                                                                else
                                                                {
                                                                    if (YN == 1)
                                                                    {
                                                                        oj = BazneFunkcije.bfMojCaption("139");
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    catch { }
                                                    sheet1[rowIndex, columnIndex].Style = (GroupLevelColorIndex == 0 ? EpH_StylesUNI.ST_REGULAR_TEXT_CENTER : EpH_StylesUNI.ST_BOLD_TEXT_CENTER);
                                                    ActiveStP = sheet1[rowIndex, columnIndex].Style.Clone();
                                                    ActiveStP.Format = cell.OwningColumn.DefaultCellStyle.Format;
                                                    sheet1[rowIndex, columnIndex].Style = ActiveStP;
                                                    break;
                                            }
                                        }
                                    }

                                    else if (cell.ValueType == typeof(short))
                                    {
                                        // These value-type branches run only for untagged columns.
                                        // Integer and decimal types are converted so Excel stores
                                        // numbers, using the number or decimal style.
                                        oj = oi.Cells[cell.OwningColumn.Name].FormattedValue.AspToInt16();
                                        sheet1[rowIndex, columnIndex].Style = (GroupLevelColorIndex == 0 ? EpH_StylesUNI.ST_REGULAR_N : EpH_StylesUNI.ST_BOLD_N);
                                    }
                                    else if (cell.ValueType == typeof(Int32))
                                    {
                                        oj = oi.Cells[cell.OwningColumn.Name].FormattedValue.AspToInt32();
                                        sheet1[rowIndex, columnIndex].Style = (GroupLevelColorIndex == 0 ? EpH_StylesUNI.ST_REGULAR_N : EpH_StylesUNI.ST_BOLD_N);
                                    }
                                    else if (cell.ValueType == typeof(Int64))
                                    {
                                        oj = oi.Cells[cell.OwningColumn.Name].FormattedValue.AspToInt64();
                                        sheet1[rowIndex, columnIndex].Style = (GroupLevelColorIndex == 0 ? EpH_StylesUNI.ST_REGULAR_N : EpH_StylesUNI.ST_BOLD_N);
                                    }
                                    else if (cell.ValueType == typeof(DateTime))
                                    {
                                        DateTime datum = oi.Cells[cell.OwningColumn.Name].FormattedValue.AspToDateTime();
                                        // Dates before the year 1900 are written empty; for
                                        // example DateTime.MinValue, year 1, gives an empty cell.
                                        // Other dates are written as dd.MM.yyyy text in the date
                                        // style.
                                        oj = (datum.Date.Year < 1900 ? "" : datum.Date.ToString("dd.MM.yyyy"));
                                        sheet1[rowIndex, columnIndex].Style = (GroupLevelColorIndex == 0 ? EpH_StylesUNI.ST_REGULAR_DATE : EpH_StylesUNI.ST_BOLD_DATE);
                                    }
                                    else if (cell.ValueType == typeof(decimal))
                                    {
                                        // A blank formatted string in a decimal column is written
                                        // as an empty string, so the sheet shows an empty cell
                                        // instead of 0.
                                        oj = oi.Cells[cell.OwningColumn.Name].FormattedValue.AspToDecimal();
                                        try
                                        {
                                            if (cell.FormattedValueType == typeof(string))
                                            {
                                                if (oi.Cells[cell.OwningColumn.Name].FormattedValue.ToString().EpH_IsNullOrWhiteSpace())
                                                {
                                                    oj = "";
                                                }
                                                else
                                                {
                                                    oj = oi.Cells[cell.OwningColumn.Name].FormattedValue.AspToDecimal();
                                                }
                                            }
                                        }
                                        catch { }
                                        sheet1[rowIndex, columnIndex].Style = (GroupLevelColorIndex == 0 ? EpH_StylesUNI.ST_REGULAR_DECIMAL : EpH_StylesUNI.ST_BOLD_DECIMAL);
                                    }
                                    else if (cell.ValueType == typeof(bool))
                                    {
                                        // Plain bool columns export CHECK_MARK for true and an
                                        // empty string for false, using the check-mark style.
                                        bool IsCheckBox = oi.Cells[cell.OwningColumn.Name].FormattedValue.AspToBoolean();
                                        oj = (IsCheckBox.AspToBoolean() == true ? CHECK_MARK : "");
                                        sheet1[rowIndex, columnIndex].Style = EpH_StylesUNI.ST_CHECK_MARK;
                                    }
                                    else if (cell.ValueType == typeof(Image))
                                    {
                                        Image image = null;
                                        oj = "";
                                        try
                                        {
                                            EpH_DGV_Columns_Data data = columns[columnIndex];
                                            // The image comes from the formatted value, or from
                                            // the column's own Image when the cell has none. Like
                                            // the tagged images, it is resized to the column's
                                            // pixel width and a height of 20. Any failure leaves
                                            // the cell empty.
                                            image = (oi.Cells[cell.OwningColumn.Name].FormattedValue as Image) ?? ((DataGridViewImageColumn)oi.Cells[cell.OwningColumn.Name].OwningColumn).Image;
                                            int EpH_mWidth = C1.C1Excel.C1XLBook.TwipsToPixels(data.COLUMN_WIDTH);
                                            int mHeight = 20;
                                            int EpH_MarginF = 0;
                                            int EpH_BorderF = 0;
                                            image = EpH_GraphicsUtil.EpH_LoadAndResizeImage(image, EpH_mWidth, mHeight, ref EpH_MarginF, ref EpH_BorderF);
                                            oj = image;
                                        }
                                        catch { }

                                        sheet1[rowIndex, columnIndex].Style = EpH_StylesUNI.ST_CHECK_MARK;
                                    }

                                    else
                                    {
                                        // Every other value type keeps its formatted text, using
                                        // the text style.
                                        sheet1[rowIndex, columnIndex].Style = (GroupLevelColorIndex == 0 ? EpH_StylesUNI.ST_REGULAR_T : EpH_StylesUNI.ST_BOLD_T);
                                    }


                                    // When IsGroupRow is set, the chosen style is cloned with a
                                    // bold font and a group background. The background is
                                    // ST_TOP_GRP's back colour when CELL_LEFT_COLOR_LENGHT is 100,
                                    // and ST_TOP1_GRP's otherwise.
                                    if (IsGroupRow)
                                    {
                                        EpH_XLStyle_Active_VIP = sheet1[rowIndex, columnIndex].Style.Clone();
                                        EpH_XLStyle_Active_VIP.Font = new Font(EpH_XLStyle_Active_VIP.Font.FontFamily, EpH_XLStyle_Active_VIP.Font.Size, FontStyle.Bold);
                                        EpH_XLStyle_Active_VIP.BackColor = CELL_LEFT_COLOR_LENGHT == 100 ? EpH_StylesUNI.ST_TOP_GRP.BackColor : EpH_StylesUNI.ST_TOP1_GRP.BackColor;
                                        sheet1[rowIndex, columnIndex].Style = EpH_XLStyle_Active_VIP;
                                    }
                                }
                                else
                                {
                                    // A negative ColumnIndex, meaning an unmapped column on a
                                    // detail row, writes an empty value and assigns no style.
                                    oj = "";
                                }
                                
                                // The master/detail styling is laid over the type style after it
                                // has been chosen. It replaces only the font weight and the back
                                // colour, so the number formats and alignment set above are kept.
                                if (EpMasterDetaildata != null)
                                {
                                    // Detail rows (mark 2) get a regular font on the mapped detail
                                    // column's colour. Aggregate rows (mark 1) get a bold font on
                                    // that colour, but only in columns whose map entry has
                                    // XIsAggregateColumn set; other columns on those rows keep
                                    // their type style.
                                    if(oi.Cells[columnDETAIL_MARK.Name].FormattedValue.AspToInt32() == 2)
                                    {
                                        try
                                        {
                                            EpH_XLStyle_Active_VIP = sheet1[rowIndex, columnIndex].Style.Clone();
                                            EpH_XLStyle_Active_VIP.Font = new Font(EpH_XLStyle_Active_VIP.Font.FontFamily, EpH_XLStyle_Active_VIP.Font.Size, FontStyle.Regular);
                                            EpH_XLStyle_Active_VIP.BackColor = EpMasterDetaildata.XDetailColumnColor;
                                            sheet1[rowIndex, columnIndex].Style = EpH_XLStyle_Active_VIP;
                                        }
                                        catch {}
                                    }
                                    else if (oi.Cells[columnDETAIL_MARK.Name].FormattedValue.AspToInt32() == 1) /*Aggregate*/
                                    {
                                        try
                                        {
                                            if (EpMasterDetaildata.XIsAggregateColumn)
                                            {
                                                EpH_XLStyle_Active_VIP = sheet1[rowIndex, columnIndex].Style.Clone();
                                                EpH_XLStyle_Active_VIP.Font = new Font(EpH_XLStyle_Active_VIP.Font.FontFamily, EpH_XLStyle_Active_VIP.Font.Size, FontStyle.Bold);
                                                EpH_XLStyle_Active_VIP.BackColor = EpMasterDetaildata.XDetailColumnColor;
                                                sheet1[rowIndex, columnIndex].Style = EpH_XLStyle_Active_VIP;
                                            }
                                        }
                                        catch { }
                                    }
                                }

                                // The value is written after all styling, and columnIndex advances
                                // once for every visible cell, including cells written empty.
                                sheet1[rowIndex, columnIndex].Value = oj;
                                columnIndex += 1;
                            }
                            rowIndex += 1;
                            columnIndex = 0;
                        }
                        // Skipping one more row leaves a blank row between the last data row and
                        // the totals row.
                        rowIndex += 1;
                        columnIndex = 0;

                        #region Exportuje se total formatiran i po potrebi obojen
                        int rowIndex1 = rowIndex;
                        // The totals event lets a handler supply a separate grid holding the
                        // totals, plus optional ranges of merged label cells. Setting EpH_Cancel,
                        // or leaving the grid null, skips the totals row.
                        EpH_InitExportTotalEventArgs data1 = new EpH_InitExportTotalEventArgs(false, (DataTable)null, (DataSet)null, new List<EpH_ExcelRange_Data>(), (DataGridView)null, new object[0]);
                        OnEpH_InitExportTotal(new object(), data1);
                        if (!data1.EpH_Cancel)
                        {
                            if (data1.EpH_DGV != null)
                            {
                                try
                                {
                                    if (data1.EpH_DGV.DataSource != null)
                                    {
                                        // Only the first row of the totals grid is exported. An
                                        // empty grid, or one without a DataSource, writes nothing,
                                        // but rowIndex still advances in the finally block.
                                        if (data1.EpH_DGV.Rows.Count > 0)
                                        {
                                            // The totals row is made taller; 440 twips is 22
                                            // points.
                                            sheet1.Rows[rowIndex].Height = 440;
                                            foreach (DataGridViewColumn column1 in data1.EpH_DGV.Columns)
                                            {
                                                if (!column1.Visible)
                                                    continue;
                                                // Visible columns whose DataPropertyName contains
                                                // "group", "expand" or "visible", in any letter
                                                // case, are skipped. The remaining totals columns
                                                // fill consecutive sheet columns from 0, so they
                                                // line up with data columns only when the two grids
                                                // list them in the same order.
                                                if (column1.DataPropertyName.ToLower().Contains("grouping".ToLower()))
                                                {
                                                    continue;
                                                }
                                                if (column1.DataPropertyName.ToLower().Contains("group".ToLower()))
                                                {
                                                    continue;
                                                }
                                                if (column1.DataPropertyName.ToLower().Contains("expand".ToLower()))
                                                {
                                                    continue;
                                                }
                                                if (column1.DataPropertyName.ToLower().Contains("Visible".ToLower()))
                                                {
                                                    continue;
                                                }
                                                oj = data1.EpH_DGV[column1.Index, 0].FormattedValue.ToString();
                                                // For a totals column with any
                                                // EpH_ExportToAnyTagState tag, the value is a
                                                // decimal, or an empty string for a blank formatted
                                                // string. The style is the total decimal style,
                                                // cloned and given the column's format string.
                                                if (column1.DefaultCellStyle.Tag is EpH_ExportToAnyTagState)
                                                {
                                                    oj = data1.EpH_DGV.Rows[0].Cells[column1.Index].FormattedValue.AspToDecimal();

                                                    // The light-yellow back colour is set on the shared
                                                    // ST_TOTAL_D style object itself. Every cell that
                                                    // holds that instance therefore shows the same
                                                    // colour.
                                                    EpH_StylesUNI.ST_TOTAL_D.BackColor = Color.LightYellow;
                                                    sheet1[rowIndex, columnIndex].Style = EpH_StylesUNI.ST_TOTAL_D;

                                                    oj = data1.EpH_DGV.Rows[0].Cells[column1.Index].FormattedValue.AspToDecimal();
                                                    try
                                                    {
                                                        if (data1.EpH_DGV.Rows[0].Cells[column1.Index].FormattedValueType == typeof(string))
                                                        {
                                                            if (data1.EpH_DGV.Rows[0].Cells[column1.Index].FormattedValue.ToString().EpH_IsNullOrWhiteSpace())
                                                            {
                                                                oj = "";
                                                            }
                                                            else
                                                            {
                                                                oj = data1.EpH_DGV.Rows[0].Cells[column1.Index].FormattedValue.AspToDecimal();
                                                            }
                                                        }
                                                    }
                                                    catch { }

                                                    EpH_StylesUNI.ST_TOTAL_D.BackColor = Color.LightYellow;
                                                    sheet1[rowIndex, columnIndex].Style = EpH_StylesUNI.ST_TOTAL_D;
                                                    XLStyle ActiveStP = sheet1[rowIndex, columnIndex].Style.Clone();
                                                    ActiveStP.Format = column1.DefaultCellStyle.Format;
                                                    sheet1[rowIndex, columnIndex].Style = ActiveStP;
                                                }
                                                else
                                                {
                                                    // Untagged totals columns are typed by ValueType:
                                                    // integer and decimal types keep their number. Bool,
                                                    // DateTime and TimeSpan columns are written empty,
                                                    // and any other type keeps its formatted text.
                                                    if (column1.ValueType == typeof(short))
                                                    {
                                                        oj = data1.EpH_DGV.Rows[0].Cells[column1.Index].FormattedValue.AspToInt16();
                                                        EpH_StylesUNI.ST_TOTAL_N.BackColor = Color.LightYellow;
                                                        sheet1[rowIndex, columnIndex].Style = EpH_StylesUNI.ST_TOTAL_N;
                                                    }
                                                    else if (column1.ValueType == typeof(Int32))
                                                    {
                                                        oj = data1.EpH_DGV.Rows[0].Cells[column1.Index].FormattedValue.AspToInt32();
                                                        EpH_StylesUNI.ST_TOTAL_N.BackColor = Color.LightYellow;
                                                        sheet1[rowIndex, columnIndex].Style = EpH_StylesUNI.ST_TOTAL_N;
                                                    }
                                                    else if (column1.ValueType == typeof(Int64))
                                                    {
                                                        oj = data1.EpH_DGV.Rows[0].Cells[column1.Index].FormattedValue.AspToInt64();
                                                        EpH_StylesUNI.ST_TOTAL_N.BackColor = Color.LightYellow;
                                                        sheet1[rowIndex, columnIndex].Style = EpH_StylesUNI.ST_TOTAL_N;
                                                    }
                                                    else if (column1.ValueType == typeof(decimal))
                                                    {
                                                        oj = data1.EpH_DGV.Rows[0].Cells[column1.Index].FormattedValue.AspToDecimal();
                                                        EpH_StylesUNI.ST_TOTAL_D.BackColor = Color.LightYellow;
                                                        sheet1[rowIndex, columnIndex].Style = EpH_StylesUNI.ST_TOTAL_D;
                                                    }
                                                    else if (column1.ValueType == typeof(bool))
                                                    {
                                                        oj = "";
                                                        EpH_StylesUNI.ST_TOTAL.BackColor = Color.LightYellow;
                                                        sheet1[rowIndex, columnIndex].Style = EpH_StylesUNI.ST_TOTAL;
                                                    }
                                                    else if (column1.ValueType == typeof(DateTime))
                                                    {
                                                        oj = "";
                                                        EpH_StylesUNI.ST_TOTAL.BackColor = Color.LightYellow;
                                                        sheet1[rowIndex, columnIndex].Style = EpH_StylesUNI.ST_TOTAL;
                                                    }
                                                    else if (column1.ValueType == typeof(TimeSpan))
                                                    {
                                                        oj = "";
                                                        EpH_StylesUNI.ST_TOTAL.BackColor = Color.LightYellow;
                                                        sheet1[rowIndex, columnIndex].Style = EpH_StylesUNI.ST_TOTAL;
                                                    }
                                                    else
                                                    {
                                                        EpH_StylesUNI.ST_TOTAL.BackColor = Color.LightYellow;
                                                        sheet1[rowIndex, columnIndex].Style = EpH_StylesUNI.ST_TOTAL;
                                                    }
                                                }
                                                sheet1[rowIndex, columnIndex].Value = oj;
                                                columnIndex += 1;
                                            }
                                            XLCellRange EpH_RANGE = null;
                                            // Each range item merges part of the totals row and
                                            // writes RANGE_TEXT in its first cell. ROW_FROM and
                                            // ROW_TO are passed as the column bounds of a one-row
                                            // range. For example, ROW_FROM 0 and ROW_TO 2 merge
                                            // columns 0 to 2 and put the text in column 0.
                                            if (data1.EpH_RANGE_DATA.Count > 0)
                                            {
                                                foreach (EpH_ExcelRange_Data item in data1.EpH_RANGE_DATA)
                                                {
                                                    EpH_RANGE = new XLCellRange(rowIndex, rowIndex, item.ROW_FROM, item.ROW_TO);

                                                    EpH_StylesUNI.ST_TOTAL.Format = "";
                                                    EpH_StylesUNI.ST_TOTAL.AlignHorz = XLAlignHorzEnum.Left;
                                                    EpH_StylesUNI.ST_TOTAL.BackColor = Color.LightYellow;
                                                    EpH_RANGE.Style = EpH_StylesUNI.ST_TOTAL;

                                                    sheet1.MergedCells.Add(EpH_RANGE);
                                                    sheet1[rowIndex, item.ROW_FROM].Value = item.RANGE_TEXT;
                                                }
                                            }
                                            else
                                            {
                                                // Without range items, column 0 of the totals row
                                                // gets the label "Total :", replacing any total
                                                // value just written there. The one-cell range takes
                                                // the left-aligned, unformatted total style.
                                                EpH_RANGE = new XLCellRange(rowIndex, rowIndex, 0, 0);

                                                EpH_StylesUNI.ST_TOTAL.Format = "";
                                                EpH_StylesUNI.ST_TOTAL.AlignHorz = XLAlignHorzEnum.Left;
                                                EpH_StylesUNI.ST_TOTAL.BackColor = Color.LightYellow;
                                                EpH_RANGE.Style = EpH_StylesUNI.ST_TOTAL;

                                                sheet1.MergedCells.Add(EpH_RANGE);
                                                sheet1[rowIndex, 0].Value = "Total :";
                                            }
                                        }
                                    }
                                }
                                catch { }
                                finally
                                {
                                    // Any exception in the totals block is swallowed. The finally
                                    // block still moves rowIndex down one row.
                                    rowIndex += 1;
                                    columnIndex = 0;
                                }

                            }
                        }
                        #endregion

                        #region Zaglavlje dokumenta
                        // The document header is written last, into the rows reserved above the
                        // column headers. Each row from 0 to HEADER_TOP - 1 is merged across all
                        // exported columns. For example, HEADER_TOP 8 merges rows 0 to 7.
                        int i = 0;

                        if (e.EpH_ExportSaZaglavljemDokumenta)
                        {
                            int j;
                            for (j = i; i <= HEADER_TOP - 1; i++)
                            {
                                XLCellRange range = new XLCellRange(i, i, 0, columns.Count - 1);
                                sheet1.MergedCells.Add(range);
                            }

                            // Rows 0, 1 and 2 hold three values from Setuj, row 3 stays empty, and
                            // row 4 holds the file name passed through EpH_ToUpperFirstLetter. All
                            // of these rows lie inside the five-row TOP_OFFSET block.
                            sheet1[0, 0].Value = Setuj.pNazivAktivnogPreduzeca; sheet1[0, 0].Style = EpH_StylesUNI.ST_HEADER_0;
                            sheet1[1, 0].Value = Setuj.pAdresaAktivnogPreduzeca; sheet1[1, 0].Style = EpH_StylesUNI.ST_HEADER_0;
                            sheet1[2, 0].Value = Setuj.pMestoAktivnogPreduzeca; sheet1[2, 0].Style = EpH_StylesUNI.ST_HEADER_0;
                            sheet1[4, 0].Value = XlS_FileName.EpH_ToUpperFirstLetter(); sheet1[4, 0].Style = EpH_StylesUNI.ST_HEADER_N;

                            // The header lines from the start event are written from row 5
                            // downwards, one per row, with the first line in ST_HEADER_N1 and the
                            // rest in ST_HEADER_0. The spare row counted in DOCUMENT_HEADER_END
                            // stays empty before the column headers.
                            rowIndex = TOP_OFFSET;
                            if (e.EpH_REDOVI_ZAGLAVLJA.Count > 0)
                            {
                                for (j = 0; j < e.EpH_REDOVI_ZAGLAVLJA.Count; j++)
                                {
                                    sheet1[rowIndex, 0].Value = e.EpH_REDOVI_ZAGLAVLJA[j].ToString(); sheet1[rowIndex, 0].Style = (j == 0 ? EpH_StylesUNI.ST_HEADER_N1 : EpH_StylesUNI.ST_HEADER_0);
                                    rowIndex++;
                                }
                            }
                        }

                        columnIndex = 0;
                        #endregion
                        // Header heights are set in points times 20, which is twips. For example,
                        // the default 23 gives 460 for each of the column-header rows.
                        for (int j = HEADER_TOP; j <= HEADER_TOP + (HEADER_LINE_END - 1); j++)
                        {
                            sheet1.Rows[j].Height = (HEADER_LINE_HEIGHT * 20);
                        }

                        XLCellRange range1 = null;
                        int HeaderRowCount = 0;
                        int FromRow = 0;

                        #region Formatiranje header kolona
                        // The column headers are built from the column list, with columnIndex
                        // giving each entry's sheet column. This relies on list order matching the
                        // order in which the data cells were written.
                        foreach (EpH_DGV_Columns_Data item in columns)
                        {
                            EpH_DGV_Columns_Data cell2 = item;

                            // A column whose COLLAPSE_FROM_TO_LIST is not empty opens a group: a
                            // group caption is merged across the columns it spans, and the
                            // column's own caption is placed in the rows below it.
                            if (cell2.COLLAPSE_FROM_TO_LIST.Count > 0)
                            {
                                XLStyle headerStyle1 = GetHeaderStyle(cell2.COLUMN_INDEX, c1XLBook1);
                                int CellRowHeaderLength = 0;
                                try
                                {
                                    // Finds the first non-empty entry in HEADER_LINES. When every
                                    // entry is empty, First throws, the catch swallows it, and
                                    // CellRowHeaderLength stays 0, so the group caption goes on
                                    // the top header row.
                                    var vv = cell2.HEADER_LINES.Select((v, index) => new { Index = index, Value = v }).Where(p => p.Value != "");
                                    if (vv != null)
                                    {
                                        CellRowHeaderLength = vv.First().Index;
                                    }
                                }
                                catch { }
                                // The group caption row is HEADER_TOP plus the index of that first
                                // non-empty line. It is merged from Column_ID to the last entry of
                                // the collapse list. For example, with HEADER_TOP 8, index 0,
                                // Column_ID 3 and a last entry of 5, row 8 is merged across
                                // columns 3 to 5.
                                range1 = new XLCellRange(HEADER_TOP + CellRowHeaderLength, HEADER_TOP + CellRowHeaderLength, cell2.Column_ID, cell2.COLLAPSE_FROM_TO_LIST[cell2.COLLAPSE_FROM_TO_LIST.Count - 1]);
                                sheet1.MergedCells.Add(range1);

                                int CellRowIndex1 = 0;
                                FromRow = range1.RowFrom;
                                for (i = FromRow; i <= range1.RowTo; i++)
                                {
                                    for (int CollapseColumn = cell2.Column_ID; CollapseColumn <= cell2.COLLAPSE_FROM_TO_LIST[cell2.COLLAPSE_FROM_TO_LIST.Count - 1]; CollapseColumn++)
                                    {
                                        sheet1[i, CollapseColumn].Style = headerStyle1;
                                        // Every cell of the merged range gets the same style and
                                        // the same caption, so borders and fill cover the whole
                                        // merged area.
                                        sheet1[i, CollapseColumn].Value = cell2.HEADER_LINES.GetValue(CellRowHeaderLength);
                                    }

                                }

                                int HEADER_COUNT = 0;
                                try
                                {
                                    HEADER_COUNT = CellRowHeaderLength + 1;
                                }
                                catch { }

                                // The column's own caption is merged from the row under the group
                                // caption down to the last header row. For example, with
                                // HEADER_TOP 8, index 0 and HEADER_LINE_END 2, this covers row 9
                                // only.
                                FromRow = HEADER_TOP + HEADER_COUNT;
                                int ToRow = HEADER_TOP + (HEADER_LINE_END - 1);
                                range1 = new XLCellRange(FromRow, ToRow, columnIndex, columnIndex);

                                XLStyle headerStyle2 = GetHeaderStyle(cell2.COLUMN_INDEX, c1XLBook1);
                                sheet1.MergedCells.Add(range1);
                                for (i = FromRow; i <= ToRow; i++)
                                {
                                    sheet1[i, columnIndex].Style = headerStyle2;
                                    sheet1[i, columnIndex].Value = cell2.COLUMN_HEADER_TEXT;
                                }

                                sheet1.Columns[columnIndex].Width = cell2.COLUMN_WIDTH;
                                // When CollapseExpandBox is set, every column listed in
                                // COLLAPSE_FROM_TO_LIST gets outline level 1. This lets Excel
                                // collapse them, with the outline button to the right because
                                // OutlinesRight is true.
                                if (cell2.CollapseExpandBox)
                                {
                                    if (cell2.COLLAPSE_FROM_TO_LIST.Count > 0)
                                    {
                                        for (int g3 = 0; g3 < cell2.COLLAPSE_FROM_TO_LIST.Count; g3++)
                                        {
                                            sheet1.Columns[cell2.COLLAPSE_FROM_TO_LIST[g3]].OutlineLevel = 1;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                HeaderRowCount = 0;
                                try
                                {
                                    // An ordinary column's header starts lower by the number of
                                    // earlier columns, where Column_ID is below the current sheet
                                    // column, that have CollapseExpandBox set. For example, one
                                    // such earlier column moves the header down one row, so
                                    // FromRow is HEADER_TOP + 1.
                                    HeaderRowCount = columns.Where(c => c.Column_ID < columnIndex && c.CollapseExpandBox).ToList().Count;
                                }
                                catch { }

                                FromRow = HEADER_TOP + HeaderRowCount;
                                int ToRow = HEADER_TOP + (HEADER_LINE_END - 1);
                                range1 = new XLCellRange(FromRow, ToRow, columnIndex, columnIndex);
                                XLStyle headerStyle = GetHeaderStyle(cell2.COLUMN_INDEX, c1XLBook1);
                                sheet1.MergedCells.Add(range1);
                                for (i = FromRow; i <= ToRow; i++)
                                {
                                    sheet1[i, columnIndex].Style = headerStyle;
                                    sheet1[i, columnIndex].Value = cell2.COLUMN_HEADER_TEXT;
                                }

                                sheet1.Columns[columnIndex].Width = cell2.COLUMN_WIDTH;
                            }
                            columnIndex += 1;
                        }
                        #endregion


                        #region Print settings
                        // Print settings go to Sheets[0], which is sheet1, because the book's
                        // sheets were cleared before that sheet was added. The sheet prints in
                        // black and white, two copies, portrait, centred horizontally.
                        XLPrintSettings printSettings1 = c1XLBook1.Sheets[0].PrintSettings;
                        printSettings1.BlackAndWhite = true;
                        printSettings1.Copies = 2;
                        printSettings1.MarginTop = 1;
                        printSettings1.MarginBottom = 1;
                        printSettings1.MarginLeft = 0;
                        printSettings1.MarginRight = 0;
                        printSettings1.Landscape = false;
                        printSettings1.CenterHorizontal = true;
                        // With OnlyxLsx true, the extension is .xlsx and the dialog offers only
                        // the Excel 2010 filter.
                        bool OnlyxLsx = true;


                        // The temp-folder path saves without any dialog. The file name is the
                        // export name, " - ", and the current time formatted as dd.MM.yyyy
                        // HH:mm:ss, passed through EpH_RemoveInvalidFilePathCharacters, with the
                        // extension added.
                        if (e.EpH_BezDialogaDirektnoUtempFolder)
                        {
                            string fileName = Path.GetTempPath();
                            string ExportType = ".xlsx";
                            if (!OnlyxLsx)
                            {
                                ExportType = ".xls";
                            }
                            string TempFilFileName = e.EpH_FILE_NAME + " - " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss").EpH_RemoveInvalidFilePathCharacters("_") + ExportType;
                            
                            string FilePathName = fileName + TempFilFileName;
                            try
                            {
                                c1XLBook1.Save(FilePathName);

                                EpH_XlS_FilePathName = FilePathName;


                            }
                            catch (Exception ex)
                            {
                                // A save failure whose message is exactly "Failed to create
                                // storage file." shows a text from dajTextPoruke instead of the
                                // raw message. Either way the method returns false, and the
                                // finally block reports the failure.
                                if (ex.Message == "Failed to create storage file.")
                                {
                                    PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("6829"));
                                    return false;
                                }
                                PorukaDlg.PrikaziGresku(ex.Message);
                                return false;
                            }
                        }
                        else
                        {
                            using (SaveFileDialog saveFileDialog1 = new SaveFileDialog())
                            {
                                saveFileDialog1.InitialDirectory = PUTANJA_ZA_EXPORT;
                                // The dialog's file name is preset to the export name plus the
                                // timestamp. In the automatic-open branch below, this preset name
                                // is used to build the path without showing the dialog.
                                saveFileDialog1.FileName = e.EpH_FILE_NAME + " - " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss").EpH_RemoveInvalidFilePathCharacters("_");
                                string exportType = ".xlsx";
                                if (!OnlyxLsx)
                                {
                                    saveFileDialog1.Filter = "Excel|*.xls|Excel 2010|*.xlsx";
                                    exportType = ".xls";
                                }
                                else
                                {
                                    saveFileDialog1.Filter = "Excel 2010|*.xlsx";
                                }
                                saveFileDialog1.FilterIndex = 1;
                                // When EpH_BezOtvaranjaExportovanogDokumenta is set, the user
                                // picks the file in the dialog and the book is saved there without
                                // being opened.
                                if (e.EpH_BezOtvaranjaExportovanogDokumenta)
                                {
                                    if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                                    {
                                        try
                                        {
                                            c1XLBook1.Save(saveFileDialog1.FileName);
                                            EpH_XlS_FilePathName = saveFileDialog1.FileName;
                                        }
                                        catch (Exception ex)
                                        {
                                            if (ex.Message == "Failed to create storage file.")
                                            {
                                                PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("6829"));
                                                return false;
                                            }
                                            PorukaDlg.PrikaziGresku(ex.Message);
                                            return false;
                                        }

                                    }
                                }
                                else
                                {
                                    // When EpH_OpenExcelAutomatically is set, no dialog is shown.
                                    // The book is saved under PUTANJA_ZA_EXPORT as the preset name
                                    // plus the extension, and is then opened with
                                    // EpH_OtvoriDokument.
                                    if (e.EpH_OpenExcelAutomatically)
                                    {
                                        try
                                        {
                                            string SaveFileN = EpH_ExportToAny.PUTANJA_ZA_EXPORT + "\\" + saveFileDialog1.FileName + exportType;
                                            c1XLBook1.Save(SaveFileN);
                                            EpH_XlS_FilePathName = SaveFileN;
                                            BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(SaveFileN);
                                        }
                                        catch (Exception ex)
                                        {
                                            if (ex.Message == "Failed to create storage file.")
                                            {
                                                PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("6829"));
                                                return false;
                                            }
                                            PorukaDlg.PrikaziGresku(ex.Message);
                                            return false;
                                        }


                                    }
                                    else
                                    {
                                        // Otherwise the user picks the file. After a successful
                                        // save, a yes/no question decides whether the document is
                                        // opened, and answering no shows a message box instead.
                                        if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                                        {
                                            try
                                            {
                                                c1XLBook1.Save(saveFileDialog1.FileName);
                                                EpH_XlS_FilePathName = saveFileDialog1.FileName;
                                            }
                                            catch (Exception ex)
                                            {
                                                if (ex.Message == "Failed to create storage file.")
                                                {
                                                    PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("6829"));
                                                    return false;
                                                }
                                                PorukaDlg.PrikaziGresku(ex.Message);
                                                return false;
                                            }
                                            if (PorukaDlg.PrikaziDialogPitanjeDaNe(BazneKlase.BazneFunkcije.dajTextPoruke("6915")) == DialogResult.Yes)
                                            {
                                                BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(saveFileDialog1.FileName);
                                            }
                                            else
                                            {
                                                EpMessageBox.Show(BazneKlase.BazneFunkcije.dajTextPoruke("4"), BazneKlase.BazneFunkcije.dajTextPoruke("4389"), true, EpMessageBoxType.YesNo, EpMessageBoxIcon.Information);
                                            }
                                        }
                                    }
                                }
                            }
           
                        }


                        #endregion
                        // Reached after any save branch that did not return false, including a
                        // cancelled save dialog. In that case EpH_XlS_FilePathName is still empty.
                        EpH_Return = true;
                    }
                    
                }
                catch (Exception ex)
                {
                    // Any exception not handled earlier is shown as an error. EpH_Return stays
                    // false, because the assignment above was not reached.
                    PorukaDlg.PrikaziGresku(ex.Message);
                }
                finally
                {
                    // The stop event is raised on every exit path, including the early returns
                    // inside the try. Its first argument is true when the export failed, and it
                    // carries the saved path, which is empty when nothing was saved.
                    OnEpH_StopExport(new object(), new EpH_StopExportEventArgs(!EpH_Return, EpH_XlS_FilePathName));
                }
                return EpH_Return;
            }
        }
    }
}
