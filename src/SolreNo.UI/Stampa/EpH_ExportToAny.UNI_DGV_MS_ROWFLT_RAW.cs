/*
 * Exports a data grid to an .xlsx workbook built with C1Excel, one sheet per entry of a
 * multi-sheet list, each sheet showing the grid's rows under that entry's row filter. A
 * start-export handler fills the event arguments with the sheet list, optional sheet names, column
 * data, grouping and header layout; rows are then written cell by cell, with styles chosen from
 * the column's Tag or the cell's value type. A total-export handler may supply a one-row totals
 * grid that is appended under each sheet's data. The grid is bound to a copied table during the
 * export and its source is put back afterwards, and a stop-export event reports whether the export
 * completed and where it was saved.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using BazneKlase;
using BazneKlase.EpUtil;
using BibliotekaKlasa;
using C1.C1Excel;
using Europos.Windows.Controls.HubieDialogs;

namespace SolreNo.UI.Stampa
{
    public partial class EpH_ExportToAny
    {
        public partial class EpH_ExcelExports : IEpH_ExportEventHelper
        {
            /// <summary>
            /// Returns true once the sheets are built and the save step has run, even when the user
            /// cancels the save dialog. Returns false when no multi-sheet list is supplied, when a
            /// cell or the save fails, or when any other exception reaches the outer catch.
            /// </summary>
            public bool EpH_ExportExcel_UNI_DGV_MS_ROWFLT_RAW()
            {
                // Set to true only after the save step; it is the return value, and its negation
                // goes to the stop-export event as the not-completed flag.
                bool OPERATIVNO_RADJEN_EXPORT = false;
                // The grid and its original data source are declared outside the try so the
                // finally block can rebind the source even when the export fails midway.
                object EpH_DataTableSource = null;
                DataGridView EpH_DGV_Izvor = null;
                // Full path of the saved file. It stays empty when nothing is saved, including a
                // canceled save dialog, and is passed to the stop-export event.
                string LOKACIJA_SA_IMENOM_FAJLA = "";
                // Holds the current column's header comment while the sheet columns are read; it
                // is overwritten for each column that has one.
                string COMMENT_FOR_COLUMN_HEADER_CELL = "";

                try
                {
                    // The book is created in Excel 2007 mode and its sheets are cleared, so the
                    // sheet count starts at 0. That count is later used as the index into the
                    // sheet-name list and for numbering default names.
                    C1XLBook EpH_C1xlBook = new C1XLBook();
                    EpH_C1xlBook.CompatibilityMode = CompatibilityMode.Excel2007;
                    EpH_C1xlBook.Sheets.Clear();

                    // Default header layout: one header row, 23 points high. Both are passed into
                    // the start arguments and read back from them for every sheet, so a start
                    // handler can change them.
                    int EpH_BrojRedovaZaglavlja = 1;
                    int EpH_RowZaglavljaHeight = 23;

                    // The arguments start with no table, no data set, empty column data and no
                    // grouping list, and carry the grid DGV, the report title and the header
                    // layout. Every later read of the sheet list, sheet names, columns, grouping,
                    // file name and open options therefore depends on what the start handler puts
                    // into these arguments.
                    EpH_StartExportEventArgs EpH_StartExportEventArgs = new EpH_StartExportEventArgs(EXPORT_TYPE, this.EpH_ExportMethodName, false, (DataTable)null, (DataSet)null, NASLOV_IZVESTAJA, "", new List<string>(), new List<EpH_DGV_Columns_Data>(), DGV, (EpH_DGV_GroupedRowsItemList)null, EpH_BrojRedovaZaglavlja, EpH_RowZaglavljaHeight, new Object[] { }, ",", ",", false, true, false, false);
                    // Raised before any data is read, so the handler can fill the arguments first.
                    OnEpH_StartExport(new Object(), EpH_StartExportEventArgs);

                    // Runs before any cell is styled, because every style assigned below is taken
                    // from EpH_StylesUNI.
                    EpH_C1_Helper.EpH_StylesUNI.GetStylesUNI(EpH_C1xlBook);
                    string SHEET_NAME = "";

                    // EpH_DODATNI_PODACI must be an object array by now. Its element 0 is taken as
                    // the multi-sheet list; an element of another type gives null through the
                    // as-cast, and then no sheet is built.
                    EpH_MultiSheetList EpH_MultiSheetList = ((object[])EpH_StartExportEventArgs.EpH_DODATNI_PODACI)[0] as EpH_MultiSheetList;
                    List<string> EpH_SheetNameList = new List<string>();
                    // A missing second element throws and is swallowed, and an element of another
                    // type gives null and falls back through ??. Either way the name list stays
                    // empty, and sheet names then come from each multi-sheet entry.
                    try
                    {
                        EpH_SheetNameList = ((object[])EpH_StartExportEventArgs.EpH_DODATNI_PODACI)[1] as List<string> ?? new List<string>();
                    }
                    catch
                    {

                    }

                    // The original source and grid are kept here so the source can be rebound
                    // after the grid has been pointed at the copy.
                    EpH_DataTableSource = EpH_StartExportEventArgs.EpH_DGV.DataSource;
                    EpH_DGV_Izvor = EpH_StartExportEventArgs.EpH_DGV;
                    // Starts as an empty table, so a source of any kind not handled below exports
                    // no data rows from the copy.
                    DataTable EpH_DataTable = new DataTable();
                    // The source is copied, not referenced, so setting DefaultView.RowFilter for
                    // each sheet never touches the table the grid showed before the export.
                    if (DGV.DataSource is DataTable)
                    {
                        EpH_DataTable = (DGV.DataSource as DataTable).Copy();
                    }
                    else if (DGV.DataSource is DataView)
                    {
                        // Copies the view's whole underlying table. The view's own filter and sort
                        // are not carried over, and the per-sheet filter takes their place.
                        EpH_DataTable = (DGV.DataSource as DataView).Table.Copy();
                    }
                    else if (DGV.DataSource is BindingSource)
                    {
                        // Walks down nested BindingSource objects until a source of another type
                        // is reached. For example, BindingSource → BindingSource → DataTable ends
                        // at the DataTable.
                        object OSNOVNA_LISTA_PODATAKA_SELORI = DGV.DataSource;

                        while (OSNOVNA_LISTA_PODATAKA_SELORI is BindingSource)
                        {
                            OSNOVNA_LISTA_PODATAKA_SELORI = (OSNOVNA_LISTA_PODATAKA_SELORI as BindingSource).DataSource;
                        }

                        if (OSNOVNA_LISTA_PODATAKA_SELORI is DataTable)
                        {
                            EpH_DataTable = (OSNOVNA_LISTA_PODATAKA_SELORI as DataTable).Copy();
                        }
                        else if (OSNOVNA_LISTA_PODATAKA_SELORI is DataView)
                        {
                            EpH_DataTable = (OSNOVNA_LISTA_PODATAKA_SELORI as DataView).Table.Copy();
                        }
                        else if (OSNOVNA_LISTA_PODATAKA_SELORI is DataSet)
                        {
                            // The table is picked by the outer BindingSource's DataMember, not by
                            // any inner one's. An unknown member name gives a null table, and the
                            // copy then throws into the outer catch.
                            DataTable EpH_tbl = (OSNOVNA_LISTA_PODATAKA_SELORI as DataSet).Tables[((BindingSource)DGV.DataSource).DataMember];
                            EpH_DataTable = EpH_tbl.Copy();
                        }
                    }
                    else if (DGV.DataSource is DataSet)
                    {
                        // For a bound data set, the grid's DataMember names the table to copy.
                        DataTable EpH_tbl = (DGV.DataSource as DataSet).Tables[DGV.DataMember];
                        EpH_DataTable = EpH_tbl.Copy();
                    }

                    // With no multi-sheet list, nothing is written or saved, the method returns
                    // false and the stop event reports the export as not completed.
                    if (EpH_MultiSheetList != null)
                    {
                        // Each entry produces one sheet; the same copied table is reused, and only
                        // the entry's row filter changes between sheets.
                        foreach (var MS_Item in EpH_MultiSheetList)
                        {
                            #region EpH_MultiSheetObj

                            int grouping = 0;
                            // Deep-cloned per sheet, so columns added while building one sheet
                            // neither pile up in the handler's list nor leak into the next sheet.
                            // If the handler supplied columns, every sheet gets its own copy of
                            // the same list.
                            List<EpH_DGV_Columns_Data> EpH_COLUMNS_DATA = EpExtendedMethodes.EpH_DeepClone(EpH_StartExportEventArgs.EpH_COLUMNS_DATA);
                            string FILE_NAME = "";

                            // Read again for each sheet, so the start handler's values apply to
                            // all sheets alike.
                            EpH_BrojRedovaZaglavlja = EpH_StartExportEventArgs.EpH_BrojRedovaZaglavlja; // sa ovim povecavate zaglavle npr na 2, pa mozete u 2 red pisati u zaglavlje, osi se mennja i height exporta
                            EpH_RowZaglavljaHeight = EpH_StartExportEventArgs.EpH_RowZaglavljaHeight;   // visina jednog reda zaglavlja u Pt-ima daje readne tabele jer je merena u twipsima

                            int colIndex = 0;
                            int rowIndex = 0;
                            // Both terms are 0, so the header begins on the first sheet row.
                            int prvi_red_zaglavlje = colIndex + rowIndex;  // definisace se, na kom redu ce biti na pocetku export datagrida izvestaj zaglavlje
                            // Data starts right under the header rows. With the default single
                            // header row, the first data row is row 1.
                            int poslednji_red_zaglavlje = prvi_red_zaglavlje + EpH_BrojRedovaZaglavlja;
                            int row = prvi_red_zaglavlje + EpH_BrojRedovaZaglavlja;
                            int col = 0;

                            int onemogucen_row_za_render = row;

                            FILE_NAME = EpH_StartExportEventArgs.EpH_FILE_NAME;

                            SHEET_NAME = "";
                            // Names are matched to sheets by position, using the current sheet
                            // count as the index. With two names, the third sheet's index is 2,
                            // which is out of range, so the catch names it Sheet3; a null name
                            // also lands in the catch.
                            if (EpH_SheetNameList.Count > 0)
                            {
                                try
                                {
                                    SHEET_NAME = EpH_SheetNameList[EpH_C1xlBook.Sheets.Count].ToString();
                                    FILE_NAME = SHEET_NAME;
                                }
                                catch
                                {
                                    SHEET_NAME = "Sheet" + (EpH_C1xlBook.Sheets.Count + 1).ToString();
                                }

                            }
                            else
                            {
                                // Without a name list, the entry's SHEET_NAME is used unless it is
                                // blank. A blank name is replaced by "Sheet" plus one more than
                                // the number of sheets already added.
                                SHEET_NAME = EpExtendedMethodes.EpH_IsNullOrWhiteSpace(MS_Item.SHEET_NAME.ToString()) ? "Sheet" + (EpH_C1xlBook.Sheets.Count + 1).ToString() : MS_Item.SHEET_NAME.ToString();
                            }

                            // Excel rejects sheet names longer than 31 characters. Cutting at 30
                            // stays within that limit; for example, a 40-character name keeps only
                            // its first 30.
                            if (SHEET_NAME.Length > 30)
                            {
                                SHEET_NAME = SHEET_NAME.Substring(0, 30);
                            }
                            XLSheet sheet = EpH_C1xlBook.Sheets.Add(SHEET_NAME);
                            // C1Excel measures widths in twips (1/1440 inch), so 2000 is about
                            // 1.39 inches. The header step later sets every exported column's
                            // width from its column data.
                            sheet.DefaultColumnWidth = 2000;  // default width za kolone
                            #region KOLONE
                            // Columns are built from the multi-sheet list only when the start
                            // handler supplied none. SHEET_COLUMNS belongs to the list, not to the
                            // entry, so every sheet gets the same columns.
                            if (EpH_COLUMNS_DATA.Count == 0)
                            {
                                if (MS_Item != null)
                                {
                                    foreach (DataGridViewColumn dgv_column in EpH_MultiSheetList.SHEET_COLUMNS)
                                    {
                                        DataGridViewColumn column = dgv_column;

                                        // Only visible columns are exported, and col advances only
                                        // for them, so a column's position in EpH_COLUMNS_DATA
                                        // equals its sheet column.
                                        if (column.Visible)
                                        {
                                            #region DODAJ_KOMENTARE_NA_HEADER_CELL_KOLONE
                                            EpH_COLUMNS_DATA.Add(new EpH_DGV_Columns_Data(column));
                                            // Only header cells implementing
                                            // IEpDGV_ColumnHeaderCell can carry a comment; a blank
                                            // comment adds nothing.
                                            if (column.HeaderCell is IEpDGV_ColumnHeaderCell)
                                            {
                                                COMMENT_FOR_COLUMN_HEADER_CELL = ((IEpDGV_ColumnHeaderCell)column.HeaderCell).EpKomentarKolone;
                                                if (!EpExtendedMethodes.EpH_IsNullOrWhiteSpace(COMMENT_FOR_COLUMN_HEADER_CELL))
                                                {
                                                    // Counts the comment's lines plus one spare, which
                                                    // drives the box height below. A two-line comment
                                                    // gives 3.
                                                    int lineCount = COMMENT_FOR_COLUMN_HEADER_CELL.Split(new String[] { "\r\n", "\r", "\n" }, StringSplitOptions.None).Count() + 1;

                                                    // The comment is attached to this column's cell in
                                                    // the first header row, passed together with the
                                                    // column's header text.
                                                    sheet.Comments.Add(prvi_red_zaglavlje, col, column.HeaderText, COMMENT_FOR_COLUMN_HEADER_CELL, true);
                                                    // The comment just added is the last one in the
                                                    // collection. Its box is resized to width 5000 and
                                                    // height 220 per counted line plus 320, so 3 counted
                                                    // lines give 980.
                                                    sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle = new Rectangle(sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle.X,
                                                        sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle.Y,
                                                                 5000,
                                                                lineCount * 220 + 320);
                                                }
                                            }
                                            #endregion

                                            col++;
                                        }
                                    }
                                }
                            }
                            #endregion

                            // Holds the value written to the current cell. Each branch below may
                            // replace it, and it falls back to the cell's formatted text.
                            object sum = null;
                            bool sum_format = false;
                            // Every style choice below picks the regular style when this is 0 and
                            // the bold style otherwise.
                            int edit = 0;   // default vrednost. Moze biti 1


                            col = 0;

                            grouping = 0;

                            // When true, every data cell gets a bold font and the group background
                            // color; see the block after the type branches.
                            bool ParentRowItem_List_Begin = false;

                            sheet.OutlinesBelow = false;    // ovo omogusava outline header gore (odnosno trouglic za exapand collapse da se nalaz u prvoj celiji na gore a ne na dole normalno)
                            sheet.OutlinesRight = true;     // ovo omogucava desni outline

                            // A DataTable bound to a DataGridView is shown through its
                            // DefaultView, so setting the entry's ROW_FILTER on the copy decides
                            // which rows the grid exposes. Each sheet replaces the previous
                            // sheet's filter on the same copy.
                            EpH_StartExportEventArgs.EpH_DGV.DataSource = EpH_DataTable;
                            ((System.Data.DataTable)EpH_StartExportEventArgs.EpH_DGV.DataSource).DefaultView.RowFilter = MS_Item.ROW_FILTER;
                            // The grid's rows are walked rather than the table's, so the values
                            // exported are the cells' FormattedValue, with the grid's formatting
                            // applied.
                            foreach (DataGridViewRow row_d in EpH_StartExportEventArgs.EpH_DGV.Rows)
                            {
                                if (EpH_StartExportEventArgs.EpH_GROUP_ROW_ITEM_LIST.Count > 0)
                                {
                                    if (!EpExtendedMethodes.EpH_IsNullOrWhiteSpace(EpH_StartExportEventArgs.EpH_GROUP_ROW_ITEM_LIST.GROUPING_COLUMN_NAME))
                                    {
                                        // The formatted value of the grouping column becomes this
                                        // row's group index, converted to an integer.
                                        grouping = AspExt.AspToInt32(row_d.Cells[EpH_StartExportEventArgs.EpH_GROUP_ROW_ITEM_LIST.GROUPING_COLUMN_NAME].FormattedValue);

                                        #region EpH_MarkAsParent
                                        if (EpH_StartExportEventArgs.EpH_GROUP_ROW_ITEM_LIST != null)
                                        {
                                            if (EpH_StartExportEventArgs.EpH_GROUP_ROW_ITEM_LIST.Count > 0)
                                            {

                                                // Indexes below 100 get an Excel outline level from
                                                // the grouping list, so those rows can be collapsed.
                                                // Index 100 gets no outline level.
                                                if (grouping < 100)
                                                {
                                                    sheet.Rows[row].OutlineLevel = EpH_StartExportEventArgs.EpH_GROUP_ROW_ITEM_LIST.GetOutlineLevelByGroup(grouping);
                                                }


                                            }
                                        }
                                        #endregion

                                        int c = 0;
                                        // Looks up the group whose GROUP_INDEX equals this row's
                                        // index; with no match, a new default item stands in. The
                                        // row is treated as a group header only when the found
                                        // item's GROUP_INDEX is non-zero.
                                        EpH_DGV_GroupedRowItem item = EpExtendedMethodes.EpH_FirstOrDefault(EpH_StartExportEventArgs.EpH_GROUP_ROW_ITEM_LIST, x => x.GROUP_INDEX == grouping, new EpH_DGV_GroupedRowItem());
                                        if (item.GROUP_INDEX != 0)
                                        {
                                            // The header line is the group's HEADER_TEXT, a colon
                                            // and this row's value in the grouped column. For
                                            // example, HEADER_TEXT Region and value North give
                                            // "Region : North".
                                            sheet[row, c].Value = item.HEADER_TEXT + " : " + row_d.Cells[item.GROUPED_COLUMN_NAME].FormattedValue.ToString();
                                            // Merges the header across every exported column, from
                                            // the first column to column EpH_COLUMNS_DATA.Count -
                                            // 1.
                                            XLCellRange cr = new XLCellRange(row, row, c, EpH_COLUMNS_DATA.Count - 1);
                                            sheet.MergedCells.Add(cr);

                                            for (int i = 0; i <= EpH_COLUMNS_DATA.Count - 1; i++)
                                            {
                                                // Group 100 uses the top-group style and every other
                                                // group the second-level group style, applied to
                                                // each cell of the merged span.
                                                sheet[row, i].Style = item.GROUP_INDEX == 100 ? EpH_C1_Helper.EpH_StylesUNI.ST_TOP_GRP : EpH_C1_Helper.EpH_StylesUNI.ST_TOP1_GRP;
                                            }
                                            // The header takes its own sheet row, and the grid
                                            // row's data cells are skipped, so a group-header row
                                            // produces exactly one sheet row.
                                            row++;
                                            c++;

                                            continue;
                                        }
                                    }
                                }
                                // Cells are walked in the row's collection order and written to
                                // consecutive sheet columns. Headers match the data only when the
                                // column data lists the visible columns in that same order.
                                foreach (DataGridViewCell cell in row_d.Cells)
                                {
                                    try
                                    {
                                        // Hidden cells take no sheet column, which keeps the data
                                        // aligned with the visible-only column list.
                                        if (!cell.Visible)
                                        {
                                            continue;
                                        }

                                        // The default value is the formatted text.
                                        sum = row_d.Cells[cell.OwningColumn.Name].FormattedValue.ToString();

                                        #region DataGridViewEpHDatePicker

                                        // A non-null Tag decides the export format. A Tag matching
                                        // none of the branches below keeps the formatted text with
                                        // no style set, because the value-type branches are
                                        // skipped once this branch is entered.
                                        if (cell.OwningColumn.DefaultCellStyle.Tag != null)
                                        {
                                            if (cell.OwningColumn.DefaultCellStyle.Tag is EpDataTypes)
                                            {
                                                // EpDataTypes values not listed in the cases also
                                                // keep the formatted text and no style.
                                                switch ((EpDataTypes)(cell.OwningColumn.DefaultCellStyle.Tag))
                                                {
                                                    case EpDataTypes.VreExport:
                                                        // The boxed formatted value is written as is, not
                                                        // its string, with centered text styling.
                                                        sum = row_d.Cells[cell.OwningColumn.Name].FormattedValue;
                                                        sheet[row, col].Style = edit == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER;
                                                        break;

                                                    case EpDataTypes.Datum:
                                                        // The formatted value goes out unchanged under the
                                                        // date style, so the cell shows whatever the grid
                                                        // displayed.
                                                        sum = row_d.Cells[cell.OwningColumn.Name].FormattedValue;
                                                        sheet[row, col].Style = edit == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATE : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATE;
                                                        break;

                                                    case EpDataTypes.DatumVreme:
                                                        sum = row_d.Cells[cell.OwningColumn.Name].FormattedValue;
                                                        sheet[row, col].Style = edit == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATETIME : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATETIME;
                                                        break;

                                                    case EpDataTypes.Godina:
                                                        sum = row_d.Cells[cell.OwningColumn.Name].FormattedValue;

                                                        // The styles are cloned before right-aligning, so
                                                        // the shared centered styles used by other columns
                                                        // stay centered.
                                                        XLStyle ST_REGULAR_TEXT_CENTER = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER.Clone();
                                                        ST_REGULAR_TEXT_CENTER.AlignHorz = XLAlignHorzEnum.Right;

                                                        XLStyle ST_BOLD_TEXT_CENTER = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER.Clone();
                                                        ST_BOLD_TEXT_CENTER.AlignHorz = XLAlignHorzEnum.Right;

                                                        sheet[row, col].Style = edit == 0 ? ST_REGULAR_TEXT_CENTER : ST_BOLD_TEXT_CENTER;
                                                        break;

                                                    case EpDataTypes.Decimala:
                                                        // The cell holds a real decimal, and the column's
                                                        // display format is copied onto cloned decimal
                                                        // styles, so Excel shows the number as the grid did
                                                        // without changing the shared styles.
                                                        sum = AspExt.AspToDecimal(row_d.Cells[cell.OwningColumn.Name].FormattedValue);

                                                        XLStyle ST_REGULAR_DECIMAL = EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DECIMAL.Clone();
                                                        ST_REGULAR_DECIMAL.Format = cell.OwningColumn.DefaultCellStyle.Format;

                                                        XLStyle ST_BOLD_DECIMAL = EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DECIMAL.Clone();
                                                        ST_BOLD_DECIMAL.Format = cell.OwningColumn.DefaultCellStyle.Format;

                                                        sheet[row, col].Style = edit == 0 ? ST_REGULAR_DECIMAL : ST_BOLD_DECIMAL;
                                                        break;
                                                }
                                            }
                                            else if (cell.OwningColumn.DefaultCellStyle.Tag is List<Color> && (Type)cell.ValueType == typeof(bool))
                                            {
                                                bool vr = AspExt.AspToBoolean(row_d.Cells[cell.OwningColumn.Name].FormattedValue);
                                                List<Color> List_Tag = cell.OwningColumn.DefaultCellStyle.Tag as List<Color>;
                                                Color _Color = List_Tag[vr ? 1 : 0];

                                                // The bullet marks true, and false leaves the cell
                                                // blank; the chosen color is applied to the font
                                                // either way.
                                                sum = vr ? BULLET_MARK : "";
                                                sheet[row, col].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                                XLStyle _ItemStyle = sheet[row, col].Style.Clone();
                                                // The font is one point larger and bold, set on a
                                                // clone so the shared check-mark style is untouched.
                                                _ItemStyle.Font = new Font(_ItemStyle.Font.FontFamily, _ItemStyle.Font.Size + 1, FontStyle.Bold);
                                                _ItemStyle.ForeColor = _Color;
                                                sheet[row, col].Style = _ItemStyle;
                                            }
                                            else if (cell.OwningColumn.DefaultCellStyle.Tag is List<Color>)
                                            {
                                                // The cell value is the index into the color list.
                                                // For example, 2 picks the third color; a value
                                                // beyond the list throws, and the per-cell catch
                                                // ends the export with an error.
                                                int ItemIndex = AspExt.AspToInt32(row_d.Cells[cell.OwningColumn.Name].FormattedValue);
                                                List<Color> List_Tag = cell.OwningColumn.DefaultCellStyle.Tag as List<Color>;
                                                Color _Color = List_Tag[ItemIndex + 0];

                                                // Values above 0 get a bullet, and 0 leaves the cell
                                                // blank while still setting the font color.
                                                sum = ItemIndex > 0 ? BULLET_MARK : "";
                                                sheet[row, col].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                                XLStyle _ItemStyle = sheet[row, col].Style.Clone();
                                                _ItemStyle.Font = new Font(_ItemStyle.Font.FontFamily, _ItemStyle.Font.Size + 1, FontStyle.Bold);
                                                _ItemStyle.ForeColor = _Color;
                                                sheet[row, col].Style = _ItemStyle;
                                            }
                                            else if (cell.OwningColumn.DefaultCellStyle.Tag is EpH_ColorItemList)
                                            {
                                                // EpH_GetItem resolves the cell's integer value to a
                                                // color item, whose ItemColor becomes the font
                                                // color.
                                                int ItemIndex = AspExt.AspToInt32(row_d.Cells[cell.OwningColumn.Name].FormattedValue);
                                                EpH_ColorItemList List_Tag = cell.OwningColumn.DefaultCellStyle.Tag as EpH_ColorItemList;
                                                EpH_ColorItem Item = List_Tag.EpH_GetItem(ItemIndex);

                                                sum = ItemIndex > 0 ? BULLET_MARK : "";
                                                sheet[row, col].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                                XLStyle _ItemStyle = sheet[row, col].Style.Clone();
                                                _ItemStyle.Font = new Font(_ItemStyle.Font.FontFamily, _ItemStyle.Font.Size + 1, FontStyle.Bold);
                                                _ItemStyle.ForeColor = Item.ItemColor;
                                                sheet[row, col].Style = _ItemStyle;

                                                // When the item asks for it, its ItemColorText is
                                                // added as a comment on this data cell. The comment
                                                // uses the column's alternate header text, which
                                                // stays empty for ordinary header cells.
                                                if (Item.ItemColorTextAsToolTip)
                                                {
                                                    string DGV_AlternativnoZaglavlje = "";
                                                    if (cell.OwningColumn.HeaderCell is IEpDGV_ColumnHeaderCell)
                                                    {
                                                        DGV_AlternativnoZaglavlje = ((IEpDGV_ColumnHeaderCell)cell.OwningColumn.HeaderCell).EpAlternateHeaderText;
                                                    }

                                                    string comment = Item.ItemColorText.ToString();
                                                    if (!EpExtendedMethodes.EpH_IsNullOrWhiteSpace(comment))
                                                    {
                                                        // Same sizing rule as the header comments: lines
                                                        // plus one, so a single-line text gives a height of
                                                        // 2 × 220 + 320 = 760.
                                                        int lineCount = comment.Split(new String[] { "\r\n", "\r", "\n" }, StringSplitOptions.None).Count() + 1;

                                                        sheet.Comments.Add(row, col, DGV_AlternativnoZaglavlje, comment, true);
                                                        sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle = new Rectangle(sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle.X,
                                                            sheet.Comments[sheet.Comments.Count - 1].TextBox.Rectangle.Y,
                                                                     5000,
                                                                    lineCount * 220 + 320);
                                                    }
                                                }
                                            }
                                            else if (cell.OwningColumn.DefaultCellStyle.Tag is EpH_ExportToAnyTagState)
                                            {
                                                switch ((EpH_ExportToAnyTagState)cell.OwningColumn.DefaultCellStyle.Tag)
                                                {
                                                    case EpH_ExportToAnyTagState.TN100000000000:
                                                        // Exported as a decimal; the column's display format
                                                        // is applied to the style further down.
                                                        sum = AspExt.AspToDecimal(row_d.Cells[cell.OwningColumn.Name].FormattedValue);

                                                        #region TRIM_NBSP
                                                        // When the grid formats the value as text, a blank
                                                        // formatted value exports as an empty cell instead
                                                        // of the 0 the conversion would give. Any exception
                                                        // here is ignored, and the earlier conversion
                                                        // stands.
                                                        try
                                                        {
                                                            if ((Type)cell.FormattedValueType == typeof(string))
                                                            {
                                                                if (
                                                                    EpExtendedMethodes.EpH_IsNullOrWhiteSpace(row_d.Cells[cell.OwningColumn.Name].FormattedValue.ToString())
                                                                    )
                                                                {
                                                                    sum = "";
                                                                }
                                                                else
                                                                {
                                                                    sum = AspExt.AspToDecimal(row_d.Cells[cell.OwningColumn.Name].FormattedValue);
                                                                }
                                                            }

                                                        }
                                                        catch
                                                        {

                                                        }
                                                        #endregion

                                                        // Starts from the numeric style, then applies the
                                                        // column's display format on a clone, so the shared
                                                        // style keeps its own format.
                                                        sheet[row, col].Style = edit == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;

                                                        XLStyle Style_TN100000000000 = sheet[row, col].Style.Clone();
                                                        Style_TN100000000000.Format = cell.OwningColumn.DefaultCellStyle.Format;
                                                        sheet[row, col].Style = Style_TN100000000000;

                                                        break;

                                                    case EpH_ExportToAnyTagState.TN1:
                                                        // Same handling as the decimal state, but converted
                                                        // to an integer.
                                                        sum = AspExt.AspToInt32(row_d.Cells[cell.OwningColumn.Name].FormattedValue);

                                                        #region TRIM_NBSP
                                                        try
                                                        {
                                                            if ((Type)cell.FormattedValueType == typeof(string))
                                                            {
                                                                if (
                                                                    EpExtendedMethodes.EpH_IsNullOrWhiteSpace(row_d.Cells[cell.OwningColumn.Name].FormattedValue.ToString())
                                                                    )
                                                                {
                                                                    sum = "";
                                                                }
                                                                else
                                                                {
                                                                    sum = AspExt.AspToInt32(row_d.Cells[cell.OwningColumn.Name].FormattedValue);
                                                                }
                                                            }

                                                        }
                                                        catch
                                                        {

                                                        }
                                                        #endregion

                                                        sheet[row, col].Style = edit == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;


                                                        XLStyle Style_TN1 = sheet[row, col].Style.Clone();
                                                        Style_TN1.Format = cell.OwningColumn.DefaultCellStyle.Format;
                                                        sheet[row, col].Style = Style_TN1;

                                                        break;

                                                    case EpH_ExportToAnyTagState.YESNO_IND:
                                                        // The numeric value is used when the formatted value
                                                        // is not text.
                                                        sum = AspExt.AspToInt32(row_d.Cells[cell.OwningColumn.Name].FormattedValue);
                                                        #region TRIM_NBSP
                                                        try
                                                        {
                                                            if ((Type)cell.FormattedValueType == typeof(string))
                                                            {
                                                                // For text values, a blank becomes an empty cell,
                                                                // and 0 and 1 become captions looked up by key. Any
                                                                // other number stays the integer from the first
                                                                // conversion.
                                                                if (
                                                                    EpExtendedMethodes.EpH_IsNullOrWhiteSpace(row_d.Cells[cell.OwningColumn.Name].FormattedValue.ToString())
                                                                    )
                                                                {
                                                                    sum = "";
                                                                }
                                                                else
                                                                {
                                                                    int vrednost = AspExt.AspToInt32(row_d.Cells[cell.OwningColumn.Name].FormattedValue);
                                                                    if (vrednost == 0)
                                                                    {
                                                                        sum = BazneFunkcije.bfMojCaption("350"); // ne
                                                                    }
                                                                    else if (vrednost == 1)
                                                                    {
                                                                        sum = BazneFunkcije.bfMojCaption("139"); // da
                                                                    }

                                                                }
                                                            }

                                                        }
                                                        catch
                                                        {

                                                        }
                                                        #endregion

                                                        // Yes/no values are centered, and a clone applies
                                                        // the column's format as in the other states.
                                                        sheet[row, col].Style = edit == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER;

                                                        XLStyle Style_YESNO_IND = sheet[row, col].Style.Clone();
                                                        Style_YESNO_IND.Format = cell.OwningColumn.DefaultCellStyle.Format;
                                                        sheet[row, col].Style = Style_YESNO_IND;

                                                        break;
                                                }
                                            }
                                        }
                                        else if ((Type)cell.ValueType == typeof(short))
                                        {
                                            // Columns with no Tag are typed by the cell's
                                            // ValueType; short, int and long are converted and get
                                            // the numeric style.
                                            sum = AspExt.AspToInt16(row_d.Cells[cell.OwningColumn.Name].FormattedValue);
                                            sheet[row, col].Style = edit == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                        }
                                        else if ((Type)cell.ValueType == typeof(int))
                                        {
                                            sum = AspExt.AspToInt32(row_d.Cells[cell.OwningColumn.Name].FormattedValue);
                                            sheet[row, col].Style = edit == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                        }
                                        else if ((Type)cell.ValueType == typeof(long))
                                        {
                                            sum = AspExt.AspToInt64(row_d.Cells[cell.OwningColumn.Name].FormattedValue);
                                            sheet[row, col].Style = edit == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                        }
                                        else if ((Type)cell.ValueType == typeof(DateTime))
                                        {
                                            // Years below 1900, such as year 1 of
                                            // DateTime.MinValue, export as blank. Other dates
                                            // become dd.MM.yyyy text, so the cell holds a string
                                            // under the date style rather than an Excel date
                                            // value.
                                            var date = AspExt.AspToDateTime(row_d.Cells[cell.OwningColumn.Name].FormattedValue);
                                            sum = date.Date.Year < 1900 ? "" : date.Date.ToString("dd.MM.yyyy");
                                            sheet[row, col].Style = edit == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DATE : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DATE;

                                        }
                                        else if ((Type)cell.ValueType == typeof(decimal))
                                        {
                                            // Decimal cells use the same blank-to-empty rule as
                                            // the tagged numeric states, but with the shared
                                            // decimal style and no column format.
                                            sum = AspExt.AspToDecimal(row_d.Cells[cell.OwningColumn.Name].FormattedValue);

                                            #region TRIM_NBSP
                                            try
                                            {
                                                if ((Type)cell.FormattedValueType == typeof(string))
                                                {
                                                    if (
                                                        EpExtendedMethodes.EpH_IsNullOrWhiteSpace(row_d.Cells[cell.OwningColumn.Name].FormattedValue.ToString())
                                                        )
                                                    {
                                                        sum = "";
                                                    }
                                                    else
                                                    {
                                                        sum = AspExt.AspToDecimal(row_d.Cells[cell.OwningColumn.Name].FormattedValue);
                                                    }
                                                }

                                            }
                                            catch
                                            {

                                            }
                                            #endregion

                                            sheet[row, col].Style = edit == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DECIMAL : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DECIMAL;
                                        }
                                        else if ((Type)cell.ValueType == typeof(bool))
                                        {
                                            // True exports CHECK_MARK and false a blank cell, both
                                            // in the check-mark style.
                                            var isCheked = AspExt.AspToBoolean(row_d.Cells[cell.OwningColumn.Name].FormattedValue);
                                            sum = AspExt.AspToBoolean(isCheked) ? CHECK_MARK : "";
                                            sheet[row, col].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                        }
                                        else if ((Type)cell.ValueType == typeof(Image))
                                        {
                                            // The value starts empty, so any failure while loading
                                            // or resizing the image leaves the cell blank instead
                                            // of ending the export.
                                            Image image = null;
                                            sum = "";
                                            try
                                            {
                                                // Column data is looked up by the sheet column,
                                                // relying on the one-to-one order of visible
                                                // columns. An index outside the list throws and
                                                // leaves the cell blank.
                                                EpH_DGV_Columns_Data EpH_Item = EpH_COLUMNS_DATA[col];
                                                // Uses the cell's own image or, when it has none,
                                                // the column's default Image. For a non-image
                                                // column, the as-cast yields null, and the catch
                                                // leaves the cell blank.
                                                image = (row_d.Cells[cell.OwningColumn.Name].FormattedValue as Image) ?? (row_d.Cells[cell.OwningColumn.Name].OwningColumn as DataGridViewImageColumn).Image;

                                                // COLUMN_WIDTH is in twips and is converted to
                                                // pixels for the resize bound.
                                                int column_width_pixels = C1XLBook.TwipsToPixels((double)EpH_Item.COLUMN_WIDTH);

                                                int row_height_pixels = 20;
                                                int img_w_out = 0;
                                                int img_h_out = 0;

                                                // Fits the image within the column's pixel width and
                                                // a 20-pixel height before it becomes the cell
                                                // value.
                                                image = EpH_GraphicsUtil.EpH_LoadAndResizeImage(image, column_width_pixels, row_height_pixels, ref img_w_out, ref img_h_out);

                                                sum = image;
                                            }
                                            catch
                                            {

                                            }



                                            sheet[row, col].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                        }
                                        else
                                        {
                                            sheet[row, col].Style = edit == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_T : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_T;
                                        }

                                        // Applies bold and the group background on a clone of
                                        // whatever style the branch chose, using the top-group
                                        // color for group 100 and the second-level color
                                        // otherwise.
                                        if (ParentRowItem_List_Begin)
                                        {

                                            XLStyle ITEM_STYLE = sheet[row, col].Style.Clone();
                                            ITEM_STYLE.Font = new Font(ITEM_STYLE.Font.FontFamily, ITEM_STYLE.Font.Size, FontStyle.Bold);

                                            ITEM_STYLE.BackColor = grouping == 100 ? EpH_C1_Helper.EpH_StylesUNI.ST_TOP_GRP.BackColor : EpH_C1_Helper.EpH_StylesUNI.ST_TOP1_GRP.BackColor;
                                            sheet[row, col].Style = ITEM_STYLE;
                                        }

                                        // The value may be text, a number, a boxed formatted value
                                        // or an image, depending on the branch taken.
                                        sheet[row, col].Value = sum;
                                        col++;
                                        #endregion

                                    }
                                    catch (Exception ex)
                                    {
                                        // A failure in any cell aborts the whole export: the
                                        // message is shown and false is returned without saving,
                                        // while the outer finally still rebinds the source and
                                        // raises the stop event.
                                        PorukaDlg.PrikaziGresku(ex.Message);
                                        return false;
                                    }
                                }
                                // Moves to the next sheet row; hidden cells took no column, so col
                                // restarts at 0.
                                row++;
                                col = 0;
                            }
                            // Leaves one empty row between the data and the totals row.
                            row++;
                            col = 0;

                            int sum_row = row;

                            // The totals arguments start with no grid and no ranges. A handler may
                            // supply a one-row grid in EpH_DGV and merge ranges in EpH_RANGE_DATA,
                            // or set EpH_Cancel to skip totals. The event is raised once per
                            // sheet, so each sheet can get its own totals.
                            EpH_InitExportTotalEventArgs EpH_InitExportTotalEventArgs = new EpH_InitExportTotalEventArgs(false, (DataTable)null, (DataSet)null, new List<EpH_ExcelRange_Data>(), (DataGridView)null, new object[] { });
                            OnEpH_InitExportTotal(new Object(), EpH_InitExportTotalEventArgs);

                            if (!EpH_InitExportTotalEventArgs.EpH_Cancel)
                            {
                                if (EpH_InitExportTotalEventArgs.EpH_DGV != null)
                                {
                                    // Totals are written only for a supplied grid with a data
                                    // source and at least one row, and only its first row is read.
                                    // Any error while writing them is swallowed, and the sheet
                                    // keeps what was already written.
                                    try
                                    {
                                        if (EpH_InitExportTotalEventArgs.EpH_DGV.DataSource != null)
                                        {
                                            if (EpH_InitExportTotalEventArgs.EpH_DGV.Rows.Count > 0)
                                            {
                                                // Row heights are in twips: 20 × 22 gives 440, which
                                                // is 22 points.
                                                sheet.Rows[row].Height = 20 * 22;

                                                #region SETUJ HEADER

                                                // Totals columns are walked in collection order into
                                                // consecutive sheet columns, so the totals grid must
                                                // list its exported columns in the same order as the
                                                // data for values to fall under the right headers.
                                                foreach (object generic_column in EpH_InitExportTotalEventArgs.EpH_DGV.Columns)
                                                {
                                                    DataGridViewColumn column = (DataGridViewColumn)generic_column;
                                                    if (!column.Visible) continue;
                                                    // Columns whose DataPropertyName contains grouping,
                                                    // group, expand or visible, in any letter case, are
                                                    // skipped. For example, GroupId and IsVisible take
                                                    // no column.
                                                    if (column.DataPropertyName.ToLower().Contains("grouping".ToLower())) continue;
                                                    if (column.DataPropertyName.ToLower().Contains("group".ToLower())) continue;
                                                    if (column.DataPropertyName.ToLower().Contains("expand".ToLower())) continue;
                                                    if (column.DataPropertyName.ToLower().Contains("Visible".ToLower())) continue;

                                                    // The default total is the formatted text of the
                                                    // first totals row.
                                                    sum = EpH_InitExportTotalEventArgs.EpH_DGV[column.Index, 0].FormattedValue.ToString();

                                                    #region DataGridViewEpHDatePicker
                                                    if (column.DefaultCellStyle.Tag is EpH_ExportToAnyTagState)
                                                    {
                                                        #region DROP YAIL SUM CONVERSION || DROP THE SUM HEADER
                                                        sum = AspExt.AspToDecimal(EpH_InitExportTotalEventArgs.EpH_DGV.Rows[0].Cells[column.Index].FormattedValue);
                                                        #endregion

                                                        #region TRIM_NBSP
                                                        // This sets the color on the shared ST_TOTAL_D
                                                        // instance itself, not a clone, so every cell using
                                                        // that style in this and later sheets shows light
                                                        // yellow.
                                                        EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D.BackColor = Color.LightYellow;

                                                        sheet[row, col].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D;
                                                        #endregion

                                                        sum = AspExt.AspToDecimal(EpH_InitExportTotalEventArgs.EpH_DGV.Rows[0].Cells[column.Index].FormattedValue);
                                                        #region TRIM_NBSP
                                                        // Same blank-to-empty rule as the data cells,
                                                        // applied to the totals grid's first row.
                                                        try
                                                        {
                                                            if ((Type)EpH_InitExportTotalEventArgs.EpH_DGV.Rows[0].Cells[column.Index].FormattedValueType == typeof(string))
                                                            {
                                                                if (
                                                                    EpExtendedMethodes.EpH_IsNullOrWhiteSpace(EpH_InitExportTotalEventArgs.EpH_DGV.Rows[0].Cells[column.Index].FormattedValue.ToString())
                                                                    )
                                                                {
                                                                    sum = "";
                                                                }
                                                                else
                                                                {
                                                                    sum = AspExt.AspToDecimal(EpH_InitExportTotalEventArgs.EpH_DGV.Rows[0].Cells[column.Index].FormattedValue);
                                                                }
                                                            }

                                                        }
                                                        catch
                                                        {

                                                        }
                                                        #endregion

                                                        EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D.BackColor = Color.LightYellow;
                                                        sheet[row, col].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D;

                                                        // The column's display format is applied on a clone,
                                                        // after the shared total style is chosen.
                                                        XLStyle Style_EpH_ExportToAnyTagState = sheet[row, col].Style.Clone();
                                                        Style_EpH_ExportToAnyTagState.Format = column.DefaultCellStyle.Format;
                                                        sheet[row, col].Style = Style_EpH_ExportToAnyTagState;
                                                    }
                                                    else
                                                    {
                                                        // Untagged totals follow the column's value type:
                                                        // integer types get the integer total style, and
                                                        // decimals get the decimal total style.
                                                        if ((Type)column.ValueType == typeof(short))
                                                        {
                                                            sum = AspExt.AspToInt16(EpH_InitExportTotalEventArgs.EpH_DGV.Rows[0].Cells[column.Index].FormattedValue);
                                                            sheet[row, col].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_N;
                                                        }
                                                        else if ((Type)column.ValueType == typeof(int))
                                                        {
                                                            sum = AspExt.AspToInt32(EpH_InitExportTotalEventArgs.EpH_DGV.Rows[0].Cells[column.Index].FormattedValue);
                                                            sheet[row, col].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_N;
                                                        }
                                                        else if ((Type)column.ValueType == typeof(long))
                                                        {
                                                            sum = AspExt.AspToInt64(EpH_InitExportTotalEventArgs.EpH_DGV.Rows[0].Cells[column.Index].FormattedValue);
                                                            sheet[row, col].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_N;
                                                        }
                                                        else if ((Type)column.ValueType == typeof(decimal))
                                                        {
                                                            sum = AspExt.AspToDecimal(EpH_InitExportTotalEventArgs.EpH_DGV.Rows[0].Cells[column.Index].FormattedValue);
                                                            sheet[row, col].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D;
                                                        }
                                                        else if ((Type)column.ValueType == typeof(bool))
                                                        {
                                                            // Booleans, dates and time spans have no total
                                                            // value; their cells stay blank but keep the total
                                                            // style.
                                                            sum = "";
                                                            sheet[row, col].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                        }
                                                        else if ((Type)column.ValueType == typeof(DateTime))
                                                        {
                                                            sum = "";
                                                            sheet[row, col].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;

                                                        }
                                                        else if ((Type)column.ValueType == typeof(TimeSpan))
                                                        {
                                                            sum = "";
                                                            sheet[row, col].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                        }
                                                        else
                                                        {
                                                            // Any other type exports the formatted text under
                                                            // the plain total style.
                                                            sheet[row, col].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                        }
                                                    }

                                                    sheet[row, col].Value = sum;
                                                    col++;
                                                    #endregion

                                                }
                                                #endregion

                                                #region SAMO ZA SUMU
                                                // da mergujemo naslov, tu se nalazi naslov u totalima
                                                XLCellRange merge_range = null;

                                                // Each range merges cells of the totals row from
                                                // ROW_FROM to ROW_TO, which fill the column
                                                // positions of XLCellRange(rowFrom, rowTo, colFrom,
                                                // colTo), and writes RANGE_TEXT into the range's
                                                // first cell. For example, ROW_FROM 0 and ROW_TO 2
                                                // merge the first three columns.
                                                if (EpH_InitExportTotalEventArgs.EpH_RANGE_DATA.Count > 0)
                                                {
                                                    foreach (EpH_ExcelRange_Data item in EpH_InitExportTotalEventArgs.EpH_RANGE_DATA)
                                                    {
                                                        merge_range = new XLCellRange(row, row, item.ROW_FROM, item.ROW_TO);
                                                        // Changes the shared ST_TOTAL instance rather than a
                                                        // clone: its format is cleared and it becomes
                                                        // left-aligned for every later use as well.
                                                        EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.Format = "";
                                                        EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.AlignHorz = XLAlignHorzEnum.Left;
                                                        merge_range.Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                        sheet.MergedCells.Add(merge_range);
                                                        sheet[row, item.ROW_FROM].Value = item.RANGE_TEXT;
                                                    }
                                                }
                                                else
                                                {
                                                    // Without ranges, the first cell of the totals row
                                                    // is overwritten by the label "Total :", replacing
                                                    // any total written there; the single-cell merge
                                                    // only carries the style.
                                                    merge_range = new XLCellRange(row, row, 0, 0);
                                                    EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.Format = "";
                                                    EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.AlignHorz = XLAlignHorzEnum.Left;
                                                    merge_range.Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                    sheet.MergedCells.Add(merge_range);
                                                    sheet[row, 0].Value = "Total :";
                                                }

                                                #endregion

                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    finally
                                    {
                                        // Runs whether the totals were written, skipped or failed,
                                        // as long as a totals grid was supplied.
                                        row++;  // total row
                                        col = 0;
                                    }
                                }
                            }

                            #region SET HEADER HeaderBackColor, Zaglavlje, bold
                            // Header cells are written from the first sheet column onward, one for
                            // each column data entry.
                            col = 0;
                            #region HEADER nullable


                            // Each header row gets EpH_RowZaglavljaHeight points as twips. The
                            // default 23 gives 460, and with three header rows, rows 0 to 2 are
                            // sized.
                            for (int row_index = prvi_red_zaglavlje; row_index <= prvi_red_zaglavlje + (EpH_BrojRedovaZaglavlja - 1); row_index++)
                            {
                                sheet.Rows[row_index].Height = EpH_RowZaglavljaHeight * 20;
                            }

                            #endregion



                            XLCellRange header_range = null;
                            string TEXT_KOLONE = "";
                            // Only the first header row receives text here; any further header
                            // rows are sized but not filled by this method.
                            foreach (EpH_DGV_Columns_Data col_data in EpH_COLUMNS_DATA)
                            {
                                EpH_DGV_Columns_Data col_data2 = col_data;

                                {
                                    int row_for_header = prvi_red_zaglavlje;

                                    // A non-blank alternate header text takes precedence over the
                                    // column's header text.
                                    TEXT_KOLONE = EpExtendedMethodes.EpH_IsNullOrWhiteSpace(col_data2.COLUMN_ALTERNATE_HEADER_TEXT) ? col_data2.COLUMN_HEADER_TEXT : col_data2.COLUMN_ALTERNATE_HEADER_TEXT;
                                    // The style is chosen by the grid column's COLUMN_INDEX, not
                                    // by the sheet column.
                                    XLStyle STYLE = (GetHeaderStyle(col_data2.COLUMN_INDEX, EpH_C1xlBook));
                                    sheet[row_for_header, col].Style = STYLE;
                                    sheet[row_for_header, col].Value = TEXT_KOLONE;


                                    // Replaces the sheet's default width with the column's stored
                                    // width in twips.
                                    sheet.Columns[col].Width = col_data2.COLUMN_WIDTH;
                                }

                                col++;

                            }
                            #endregion
                        }

                        #region PUNJENJE I SNIMANJE C1XLBOOK
                        // Print settings are set only on the first sheet; later sheets keep
                        // C1Excel's defaults.
                        XLPrintSettings prn = EpH_C1xlBook.Sheets[0].PrintSettings;
                        // The first sheet prints black and white, two copies, portrait, centered
                        // horizontally, with top and bottom margins of 1 and no side margins.
                        prn.BlackAndWhite = true;
                        prn.Copies = 2;
                        prn.MarginTop = 1;
                        prn.MarginBottom = 1;
                        prn.MarginLeft = 0;
                        prn.MarginRight = 0;
                        prn.Landscape = false;
                        prn.CenterHorizontal = true;

                        // snimanje izvestaja u .xlsx formatu
                        bool EpH_IS_EXCEL_FILE_TYPE = true;

                        // Disposed in the finally below on every path, including the early returns
                        // after failed saves.
                        SaveFileDialog sfd = new SaveFileDialog();
                        try
                        {
                            sfd.InitialDirectory = PUTANJA_ZA_EXPORT;

                            // The suggested name is the start handler's file name, " - " and the
                            // current time, with characters invalid in file names replaced by
                            // underscores, such as the colons of HH:mm:ss.
                            sfd.FileName = EpH_StartExportEventArgs.EpH_FILE_NAME + " - " + EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), "_");
                            string KONR_FILE_TYPE = ".xlsx";

                            // The flag is set to true just above, so only the .xlsx filter is
                            // offered and the extension stays ".xlsx".
                            if (!EpH_IS_EXCEL_FILE_TYPE)
                            {
                                sfd.Filter = "Excel|*.xls|Excel 2010|*.xlsx";
                                KONR_FILE_TYPE = ".xls";
                            }
                            else
                            {
                                sfd.Filter = "Excel 2010|*.xlsx";
                            }

                            sfd.FilterIndex = 1;

                            // When EpH_BezOtvaranjaExportovanogDokumenta is set, the user picks
                            // the path and the file is saved without being opened.
                            if (EpH_StartExportEventArgs.EpH_BezOtvaranjaExportovanogDokumenta) // otvori dijaloshni prozor
                            {
                                // A canceled dialog saves nothing, yet the export still counts as
                                // completed and reports an empty path.
                                if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                {
                                    try
                                    {
                                        EpH_C1xlBook.Save(sfd.FileName);
                                        LOKACIJA_SA_IMENOM_FAJLA = sfd.FileName;
                                    }
                                    catch (Exception ex)
                                    {
                                        // This exact exception message is replaced by a localized
                                        // info text; any other save error shows its own message.
                                        // Both end the export with false.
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
                                // Saves without any dialog and opens the file right away.
                                if (EpH_StartExportEventArgs.EpH_OpenExcelAutomatically) // snimi i otvori
                                {
                                    try
                                    {
                                        // The path is PUTANJA_ZA_EXPORT, a backslash, the
                                        // suggested name and the extension; sfd.FileName here
                                        // still holds only the name set above.
                                        string putanja_FILE_NAME = PUTANJA_ZA_EXPORT + "\\" + sfd.FileName + KONR_FILE_TYPE;
                                        EpH_C1xlBook.Save(putanja_FILE_NAME);
                                        LOKACIJA_SA_IMENOM_FAJLA = putanja_FILE_NAME;
                                        BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(putanja_FILE_NAME);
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
                                    // Neither flag is set, so the user picks the path, and after
                                    // saving is asked whether to open the file.
                                    if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                    {
                                        try
                                        {
                                            EpH_C1xlBook.Save(sfd.FileName);
                                            LOKACIJA_SA_IMENOM_FAJLA = sfd.FileName;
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

                                        // Yes opens the saved file; otherwise a localized
                                        // information message is shown.
                                        if (PorukaDlg.PrikaziDialogPitanjeDaNe(BazneFunkcije.dajTextPoruke("6915")) == System.Windows.Forms.DialogResult.Yes)
                                        {
                                            BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(sfd.FileName);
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
                            if (sfd != null) sfd.Dispose();
                        }
                        // Rebinds the grid's original source once the file step is done, so the
                        // on-screen grid no longer shows the filtered copy.
                        EpH_StartExportEventArgs.EpH_DGV.DataSource = EpH_DataTableSource;

                        // Reached also when the user canceled the save dialog, so completion means
                        // the save step ran, not that a file exists.
                        OPERATIVNO_RADJEN_EXPORT = true;

                        #endregion PUNJENJE I SNIMANJE C1XLBOOK
                    }
                    #endregion

                }
                catch (Exception ex)
                {
                    // Any error not handled earlier is shown to the user, and the return value
                    // stays false.
                    PorukaDlg.PrikaziGresku(ex.Message);
                }
                finally
                {
                    // Rebinds the original source if an early return or exception left the copy
                    // bound; on the normal path it was already restored, so nothing changes.
                    if (EpH_DGV_Izvor != null && EpH_DGV_Izvor.DataSource != EpH_DataTableSource) EpH_DGV_Izvor.DataSource = EpH_DataTableSource;
                    // Raised on every exit path, including early returns from the cell loop and
                    // failed saves, with true as the first argument when the export did not
                    // complete.
                    OnEpH_StopExport(new Object(), new EpH_StopExportEventArgs(!OPERATIVNO_RADJEN_EXPORT, LOKACIJA_SA_IMENOM_FAJLA));
                }

                // True only when the save step was reached; every failure path leaves it false.
                return OPERATIVNO_RADJEN_EXPORT;

            }
        }
    }
}
