/*
 * Builds a multi-sheet Excel workbook from a DataGridView and then either saves and opens it
 * directly or asks the user where to save it. Rows are split into sheets by an export-id column:
 * each time that id changes, the sheet being filled gets its totals footer and page header, and a
 * new sheet is added. Subscribers to the start-export event supply the grid, column layout, header
 * rows, grouping definitions and an extra-data array. That array names the row-type, text,
 * grouping-index and export-id columns, and the sheet names. Row types choose between a merged
 * title row, a column-caption row, a subtotal row and an ordinary data row. The stop-export event
 * fires on every exit with the success flag and the saved path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using C1.C1Excel;

using CrystalDecisions.CrystalReports.Engine;

using Albeno.Windows.Controls;
using Albeno.Windows.Controls.GalromexDialogs;
using Application = System.Windows.Forms.Application;
using BazneKlase;
using EpH_StylesUNI = SolreNo.UI.Stampa.EpH_C1_Helper.EpH_StylesUNI;
using BibliotekaKlasa;

using Point = System.Drawing.Point;
using Image = System.Drawing.Image;
using BazneKlase.EpUtil;
using System.Runtime.InteropServices;

namespace SolreNo.UI.Stampa
{
    public partial class EpH_ExportToAny
    {

        #region EpH_ExcelExports

        public partial class EpH_ExcelExports : IEpH_ExportEventHelper
        {
            /// <summary>
            /// Returns true only after the workbook has been saved. It returns false when the extra
            /// data is malformed, a sheet cannot be added, a cell fails to be written or the save
            /// fails. It also returns false if any other exception escapes, after showing the
            /// message.
            /// </summary>
            public bool EpH_ExportExcel_PDV_Evidencija_MultiSheet()
            {
                // Stays false until the save path completes, so the finally block reports failure
                // for every early return.
                bool retVal = false;
                // Holds the saved file path for the stop-export event and stays empty if nothing
                // was written.
                string pFileName = "";

                try
                {
                    // Office 2007 compatibility makes the book save in the .xlsx format, which
                    // matches the extension chosen further down.
                    var book = new C1XLBook();
                    book.CompatibilityMode = CompatibilityMode.Office2007;

                    // Clears the sheet collection so that the book holds only the sheets added per
                    // export id, and book.Sheets[0] is the first group's sheet.
                    book.Sheets.Clear();

                    //first call the export helper if any and check if parameters are right or return with default options
                    int DEF_EpH_BrojRedovaZaglavlja = 1;
                    // These defaults give one row between the page header and the data, and a base
                    // row height of 23 that later row heights are multiplied from. A subscriber to
                    // the start event may replace them.
                    int DEF_EpH_RowZaglavljaHeight = 23;

                    // The event arguments start with an empty header-row list, empty column data,
                    // the current DGV and the default header counts. Subscribers fill or replace
                    // these before the export reads them back from togg.
                    EpH_StartExportEventArgs togg = new EpH_StartExportEventArgs(EXPORT_TYPE,
                    EpH_ExportMethodName, false, null, null, EpH_ExportToAny.NASLOV_IZVESTAJA, "",
                    new List<string>(), new List<EpH_DGV_Columns_Data>(), DGV,
                    null, DEF_EpH_BrojRedovaZaglavlja, DEF_EpH_RowZaglavljaHeight,
                    new object[] { }, ",", ",", false, true, false, false);

                    // Raised before anything reads togg, because every layout value below comes
                    // from what the handlers leave in it.
                    OnEpH_StartExport(new object(), togg);

                    // Prepares the shared EpH_StylesUNI styles for this book; it must run before
                    // any of those styles is cloned or assigned to a cell.
                    EpH_C1_Helper.EpH_StylesUNI.GetStylesUNI(book);

                    // Position data from extra-data element 0. Index 0 names the row-type column,
                    // 1 the label column, 3 holds the grouping column index as text, and 4 names
                    // the export-id column.
                    List<string> additional_data_pos = null;
                    // Naming data from extra-data element 1, indexed by group number. The sheet
                    // names and title suffixes come from DodatniPodatak1.
                    List<EpH_CustomPodatak> additional_data_namings = new List<EpH_CustomPodatak>();

                    // The grid column index up to which subtotal rows carry only their merged
                    // label; -1 until the extra data provides it.
                    int ItemGroupingCollumn = -1;
                    if (togg.EpH_DGV != null)
                    {
                        // The extra data is optional as a whole. When it is present, both elements
                        // must be valid lists or the export stops with an error.
                        if (togg.EpH_DODATNI_PODACI != null)
                        {
                            bool isOkValues = true;
                            try
                            {
                                // Any cast or index exception here, such as an array with only one
                                // element, is swallowed. The finally block then decides validity
                                // from which lists were actually assigned.
                                if (((object[])togg.EpH_DODATNI_PODACI).Count() > 0)
                                {
                                    if (((object[])togg.EpH_DODATNI_PODACI)[0] is List<string>)
                                    {
                                        additional_data_pos = ((object[])togg.EpH_DODATNI_PODACI)[0] as List<string>;
                                        // The grouping column arrives as a string at position 3
                                        // and is converted to an int here.
                                        ItemGroupingCollumn = AspExt.AspToInt32(additional_data_pos[3]);
                                    }

                                    if (((object[])togg.EpH_DODATNI_PODACI)[1] is List<EpH_CustomPodatak>)
                                    {
                                        additional_data_namings = ((object[])togg.EpH_DODATNI_PODACI)[1] as List<EpH_CustomPodatak>;
                                    }
                                }
                            }
                            catch { }
                            finally
                            {
                                // The namings list starts non-null, so it turns null only when
                                // element 1 exists but is not that list type.
                                if (additional_data_pos == null) { isOkValues = false; }
                                if (additional_data_namings == null) { isOkValues = false; }
                            }

                            if (!isOkValues)
                            {
                                PorukaDlg.PrikaziGresku("ERROR !!!");
                                // Returns false after the generic error message. The outer finally
                                // still raises the stop-export event with the failure flag.
                                return isOkValues;
                            }
                        }

                        // Works on a deep copy, so columns added from the grid below do not change
                        // the list the subscriber passed in.
                        List<EpH_DGV_Columns_Data> INTERN_EpH_COLUMNS_DATA = togg.EpH_COLUMNS_DATA.EpH_DeepClone<List<EpH_DGV_Columns_Data>>();
                        string fname = "";

                        // Row layout: rows 0-2 hold company data, row 4 the title, and extra
                        // header rows start at row 5. The data starts after one spare row plus the
                        // configured gap. Example: two header rows give count_page_header 3,
                        // gridview_header_top_row 8, and a first data row of 9 with the default
                        // gap of 1.
                        int page_row_row_index = togg.EpH_BrojRedovaZaglavlja;
                        int page_row_row_height = togg.EpH_RowZaglavljaHeight;
                        int start_page_header = 5;
                        int count_page_header = togg.EpH_REDOVI_ZAGLAVLJA.Count + 1;
                        int gridview_header_top_row = start_page_header + count_page_header;
                        int current_row_num = gridview_header_top_row + page_row_row_index;
                        int current_total_row_num = gridview_header_top_row + page_row_row_index;

                        int cell_num = 0;
                        int header_cell_num = 0;
                        int current_row_grouping = current_total_row_num;

                        // The column where a "pib" column was found in the current row. It marks
                        // the start of a merge that ends just before the first labelled "vrednost"
                        // column. It is -1 when none has been found.
                        int PopisIndex = -1;
                        string sheet_name;
                        // Cloned so that changing alignment or colour does not alter the shared
                        // ST_TOP_GRP style used by group headers.
                        XLStyle STY_TOP_GRP_CENTER = EpH_StylesUNI.ST_TOP_GRP.Clone();
                        XLStyle STY_TOP_GRP_RIGHT = EpH_StylesUNI.ST_TOP_GRP.Clone();
                        try
                        {
                            // Characters that are invalid in file paths become underscores in both
                            // names. A failure, such as a null name, leaves the names unchanged.
                            togg.EpH_SHEET_NAME = togg.EpH_SHEET_NAME.EpH_RemoveInvalidFilePathCharacters("_");
                            togg.EpH_FILE_NAME = togg.EpH_FILE_NAME.EpH_RemoveInvalidFilePathCharacters("_");
                        }
                        catch { }

                        // A blank sheet name falls back to "Izvestaj".
                        sheet_name = togg.EpH_SHEET_NAME.EpH_IsNullOrWhiteSpace() ? "Izvestaj" : togg.EpH_SHEET_NAME;
                        fname = togg.EpH_FILE_NAME;

                        // Truncated to 30 characters so the name stays within Excel's 31-character
                        // sheet name limit.
                        if (sheet_name.Length > 30)
                        {
                            sheet_name = sheet_name.Substring(0, 30);
                        }

                        // Centered, wrapped variant of the group style, used for type-0 title
                        // rows.
                        STY_TOP_GRP_CENTER = EpH_StylesUNI.ST_TOP_GRP.Clone();
                        STY_TOP_GRP_CENTER.AlignHorz = XLAlignHorzEnum.Center;
                        STY_TOP_GRP_CENTER.AlignVert = XLAlignVertEnum.Center;
                        STY_TOP_GRP_CENTER.WordWrap = true;

                        // Right-aligned, wrapped variant on a lightened background, used for the
                        // label and values of type-3 subtotal rows.
                        STY_TOP_GRP_RIGHT = EpH_StylesUNI.ST_TOP_GRP.Clone();
                        STY_TOP_GRP_RIGHT.AlignHorz = XLAlignHorzEnum.Right;
                        STY_TOP_GRP_RIGHT.AlignVert = XLAlignVertEnum.Center;
                        STY_TOP_GRP_RIGHT.WordWrap = true;
                        // ControlPaint.LightLight returns a much lighter tint of the group
                        // background, which sets subtotal rows apart from group headers.
                        STY_TOP_GRP_RIGHT.BackColor = ControlPaint.LightLight(EpH_StylesUNI.ST_TOP_GRP.BackColor);

                        // When the subscriber supplies no column layout, every visible grid column
                        // is used in grid order. This list's count bounds all merges and sets the
                        // column widths.
                        if (INTERN_EpH_COLUMNS_DATA.Count == 0)
                        {
                            if (togg.EpH_DGV != null)
                            {
                                foreach (DataGridViewColumn column in togg.EpH_DGV.Columns)
                                {
                                    if (!column.Visible) { continue; }

                                    INTERN_EpH_COLUMNS_DATA.Add(new EpH_DGV_Columns_Data(column));
                                    cell_num++;
                                }
                            }
                        }

                        object oColVrednost = null;
                        bool rowLight = false;
                        int cellsCount = 0;
                        // Reset because the loop above only counted columns; from here on cell_num
                        // is the output column of the current row.
                        cell_num = 0;
                        int grouping = 0;
                        bool isTotalToDo = false;
                        // Remains null until the first export id is seen; the first data row
                        // creates the first sheet.
                        XLSheet sheet = null;
                        // Counts export-id groups. It is incremented before the new sheet is
                        // named, so the first sheet takes its name from namings[1].
                        int brGrupe = 0;
                        // The current and previous export ids both start at -1, so any
                        // non-negative id on the first row starts a new sheet.
                        int _EXPORT_ID = -1;
                        int _last_EXPORT_ID = -1;
                        // Like PopisIndex, this is reset for each row. It holds the column of the
                        // first "vrednost" column whose companion "_lex" label is not blank, which
                        // is where a merge starting at PopisIndex stops.
                        int _last_Row_Number = -1;
                        foreach (DataGridViewRow row in togg.EpH_DGV.Rows)
                        {
                            // If the id cannot be read, _EXPORT_ID keeps the previous row's value,
                            // so the row stays on the current sheet.
                            try { _EXPORT_ID = AspExt.AspToInt32(row.Cells[additional_data_pos[4]].FormattedValue); }
                            catch { }

                            if (_EXPORT_ID == _last_EXPORT_ID) { }
                            else
                            {
                                /*Write Footer TOTALS*/
                                brGrupe++;
                                // Only an earlier sheet needs finishing. On the first group
                                // _last_EXPORT_ID is still -1, so nothing is written yet.
                                if (!(_last_EXPORT_ID < 0))
                                {
                                    int currentTotalSection = current_row_num;
                                    // Handlers may cancel the footer or supply a one-row grid of
                                    // totals and optional merge ranges for the label cells.
                                    EpH_InitExportTotalEventArgs tog = new EpH_InitExportTotalEventArgs(false, null, null, new List<EpH_ExcelRange_Data>(), null, new object[] { });
                                    OnEpH_InitExportTotal(new object(), tog);
                                    if (!tog.EpH_Cancel)
                                    {
                                        if (tog.EpH_DGV != null)
                                        {
                                            try
                                            {
                                                if (tog.EpH_DGV.DataSource != null)
                                                {
                                                    if (tog.EpH_DGV.Rows.Count > 0)
                                                    {
                                                        // The totals row is 11 * 40 = 440 units high.
                                                        sheet.Rows[current_row_num].Height = 11 * 40;
                                                        foreach (DataGridViewColumn column in tog.EpH_DGV.Columns)
                                                        {
                                                            if (!column.Visible) { continue; }
                                                            // Helper columns whose DataPropertyName contains
                                                            // grouping, group, expand or visible
                                                            // (case-insensitive) take no output column. This
                                                            // keeps the totals aligned with the exported data
                                                            // columns.
                                                            if (column.DataPropertyName.ToLower().Contains("grouping".ToLower())) { continue; }
                                                            if (column.DataPropertyName.ToLower().Contains("group".ToLower())) { continue; }
                                                            if (column.DataPropertyName.ToLower().Contains("expand".ToLower())) { continue; }
                                                            if (column.DataPropertyName.ToLower().Contains("Visible".ToLower())) { continue; }

                                                            // Starts as the formatted text. Numeric types are
                                                            // then converted so Excel stores numbers, and bool,
                                                            // date and time columns are left blank.
                                                            object oTotalVrednost = tog.EpH_DGV[column.Index, 0].FormattedValue.ToString();
                                                            if (column.ValueType == typeof(Int16))
                                                            {
                                                                oTotalVrednost = AspExt.AspToInt16(tog.EpH_DGV.Rows[0].Cells[column.Index].FormattedValue);
                                                                sheet[current_row_num, cell_num].Style = EpH_StylesUNI.ST_TOTAL_N;
                                                            }
                                                            else if (column.ValueType == typeof(int))
                                                            {
                                                                oTotalVrednost = AspExt.AspToInt32(tog.EpH_DGV.Rows[0].Cells[column.Index].FormattedValue);
                                                                sheet[current_row_num, cell_num].Style = EpH_StylesUNI.ST_TOTAL_N;
                                                            }
                                                            else if (column.ValueType == typeof(Int64))
                                                            {
                                                                oTotalVrednost = AspExt.AspToInt64(tog.EpH_DGV.Rows[0].Cells[column.Index].FormattedValue);
                                                                sheet[current_row_num, cell_num].Style = EpH_StylesUNI.ST_TOTAL_N;
                                                            }
                                                            else if (column.ValueType == typeof(decimal))
                                                            {
                                                                oTotalVrednost = AspExt.AspToDecimal(tog.EpH_DGV.Rows[0].Cells[column.Index].FormattedValue);
                                                                sheet[current_row_num, cell_num].Style = EpH_StylesUNI.ST_TOTAL_D;
                                                            }
                                                            else if (column.ValueType == typeof(bool))
                                                            {
                                                                oTotalVrednost = "";
                                                                sheet[current_row_num, cell_num].Style = EpH_StylesUNI.ST_TOTAL;
                                                            }
                                                            else if (column.ValueType == typeof(DateTime))
                                                            {
                                                                oTotalVrednost = "";
                                                                sheet[current_row_num, cell_num].Style = EpH_StylesUNI.ST_TOTAL;
                                                            }
                                                            else if (column.ValueType == typeof(TimeSpan))
                                                            {
                                                                oTotalVrednost = "";
                                                                sheet[current_row_num, cell_num].Style = EpH_StylesUNI.ST_TOTAL;
                                                            }
                                                            else
                                                            {
                                                                sheet[current_row_num, cell_num].Style = EpH_StylesUNI.ST_TOTAL;
                                                            }

                                                            sheet[current_row_num, cell_num].Value = oTotalVrednost;
                                                            cell_num++;
                                                        }

                                                        XLCellRange total_merge = null;
                                                        // The range data lists label merges for the totals
                                                        // row. ROW_FROM and ROW_TO are used as the first and
                                                        // last column, and the text goes into the first
                                                        // cell. Without range data, only cell 0 is styled
                                                        // and labelled "Total :".
                                                        if (tog.EpH_RANGE_DATA.Count > 0)
                                                        {
                                                            foreach (EpH_ExcelRange_Data item in tog.EpH_RANGE_DATA)
                                                            {
                                                                EpH_ExcelRange_Data EpH_Range_Data = item;

                                                                total_merge = new XLCellRange(current_row_num, current_row_num, EpH_Range_Data.ROW_FROM, EpH_Range_Data.ROW_TO);
                                                                EpH_StylesUNI.ST_TOTAL.Format = "";
                                                                EpH_StylesUNI.ST_TOTAL.AlignHorz = XLAlignHorzEnum.Left;
                                                                total_merge.Style = EpH_StylesUNI.ST_TOTAL;
                                                                sheet.MergedCells.Add(total_merge);
                                                                sheet[current_row_num, EpH_Range_Data.ROW_FROM].Value = EpH_Range_Data.RANGE_TEXT;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            total_merge = new XLCellRange(current_row_num, current_row_num, 0, 0);
                                                            EpH_StylesUNI.ST_TOTAL.Format = "";
                                                            EpH_StylesUNI.ST_TOTAL.AlignHorz = XLAlignHorzEnum.Left;
                                                            total_merge.Style = EpH_StylesUNI.ST_TOTAL;
                                                            sheet.MergedCells.Add(total_merge);
                                                            sheet[current_row_num, 0].Value = "Total :";
                                                        }
                                                    }

                                                }
                                            }
                                            catch { }
                                            finally
                                            {
                                                // Runs even if writing the totals throws, so the
                                                // page header code below starts from a consistent
                                                // row and column.
                                                current_row_num++;
                                                cell_num = 0;
                                            }
                                        }
                                    }


                                    //Top BAr Merged
                                    for (int i = 0; i <= gridview_header_top_row - 1; i++)
                                    {
                                        // Merges each header row from 0 up to
                                        // gridview_header_top_row - 1 across all output columns,
                                        // so company lines and the title span the full table
                                        // width.
                                        var mergeRge = new XLCellRange(i, i,0, INTERN_EpH_COLUMNS_DATA.Count - 1);
                                        sheet.MergedCells.Add(mergeRge);
                                    }

                                    // Company name, address and place come from the Setuj settings
                                    // into rows 0-2; row 3 stays empty.
                                    sheet[0, 0].Value = Setuj.pNazivAktivnogPreduzeca; sheet[0, 0].Style = EpH_StylesUNI.ST_HEADER_0;
                                    sheet[1, 0].Value = Setuj.pAdresaAktivnogPreduzeca; sheet[1, 0].Style = EpH_StylesUNI.ST_HEADER_0;
                                    sheet[2, 0].Value = Setuj.pMestoAktivnogPreduzeca; sheet[2, 0].Style = EpH_StylesUNI.ST_HEADER_0;

                                    // brGrupe was already incremented for the new group, so
                                    // brGrupe - 1 names the sheet being finished. Example: when
                                    // the second id appears, brGrupe is 2 and the finished sheet's
                                    // title uses namings[1], the same entry its name came from.
                                    sheet[4, 0].Value = fname.EpH_ToUpperFirstLetter() + " - [" + additional_data_namings[brGrupe -1].DodatniPodatak1 + "]";
                                    sheet[4, 0].Style = EpH_StylesUNI.ST_HEADER_N;

                                    // Extra header rows always start at row 5, directly below the
                                    // title row. The first one uses the stronger ST_HEADER_N1
                                    // style and the rest use ST_HEADER_0.
                                    current_row_num = start_page_header;

                                    if (togg.EpH_REDOVI_ZAGLAVLJA.Count > 0)
                                    {
                                        for (int i = 0; i < togg.EpH_REDOVI_ZAGLAVLJA.Count; i++)
                                        {
                                            sheet[current_row_num, 0].Value = togg.EpH_REDOVI_ZAGLAVLJA[i].ToString();
                                            sheet[current_row_num, 0].Style = (i == 0 ? EpH_StylesUNI.ST_HEADER_N1 : EpH_StylesUNI.ST_HEADER_0);
                                            current_row_num++;
                                        }
                                    }

                                    cell_num = 0;
                                    foreach (EpH_DGV_Columns_Data EpH_Column_Data in INTERN_EpH_COLUMNS_DATA)
                                    {
                                        EpH_DGV_Columns_Data column_headers = EpH_Column_Data;
                                        // Column widths come from the column layout and are
                                        // applied in list order to output columns 0, 1, 2 and so
                                        // on.
                                        sheet.Columns[cell_num].Width = column_headers.COLUMN_WIDTH;
                                        cell_num++;
                                    }
                                }

                                // Per-sheet state is reset so the new sheet starts writing at its
                                // first data row with no pending merge or grouping.
                                current_row_num = gridview_header_top_row + page_row_row_index;
                                cell_num = 0;
                                current_row_grouping = current_total_row_num;
                                oColVrednost = null; isTotalToDo = false;
                                cellsCount = 0;
                                grouping = 0;
                                rowLight = false;
                                PopisIndex = -1;
                                _last_Row_Number = -1;
                                try
                                {
                                    // The new sheet is named from namings[brGrupe]. If that index
                                    // is missing or the add fails, the export shows the message
                                    // and stops with false.
                                    sheet_name = additional_data_namings[brGrupe].DodatniPodatak1;
                                    sheet = book.Sheets.Add(sheet_name);
                                    // Sets a default width for columns without a layout width.
                                    // Outline summary rows sit above their detail rows, and
                                    // summary columns to the right.
                                    sheet.DefaultColumnWidth = 2000;
                                    sheet.OutlinesBelow = false;
                                    sheet.OutlinesRight = true;
                                }
                                catch (Exception ex)
                                {
                                    PorukaDlg.PrikaziGresku(ex.Message);
                                    return false;
                                }
                            }
                            // Stored after the sheet switch so that only a change in the id starts
                            // another sheet.
                            _last_EXPORT_ID = _EXPORT_ID;

                            if (togg.EpH_GROUP_ROW_ITEM_LIST.Count > 0)
                            {
                                if (!togg.EpH_GROUP_ROW_ITEM_LIST.GROUPING_COLUMN_NAME.EpH_IsNullOrWhiteSpace())
                                {
                                    // The grouping value is read from the configured grouping
                                    // column. Values below 100 set the row's outline level, so
                                    // Excel can collapse detail rows under their group.
                                    grouping = AspExt.AspToInt32(row.Cells[togg.EpH_GROUP_ROW_ITEM_LIST.GROUPING_COLUMN_NAME].FormattedValue);

                                    if (togg.EpH_GROUP_ROW_ITEM_LIST != null)
                                    {
                                        if (togg.EpH_GROUP_ROW_ITEM_LIST.Count > 0)
                                        {
                                            if (grouping < 100)
                                            {
                                                sheet.Rows[current_row_num].OutlineLevel = togg.EpH_GROUP_ROW_ITEM_LIST.GetOutlineLevelByGroup(grouping);
                                            }
                                        }
                                    }

                                    header_cell_num = 0;
                                    // Looks up the grouping definition whose GROUP_INDEX equals
                                    // the row's grouping value, and falls back to a new item when
                                    // none matches.
                                    EpH_DGV_GroupedRowItem EpH_GROUP_ITEM = togg.EpH_GROUP_ROW_ITEM_LIST.EpH_FirstOrDefault<EpH_DGV_GroupedRowItem>(gritem => gritem.GROUP_INDEX == grouping, new EpH_DGV_GroupedRowItem());

                                    // A non-zero group index turns this grid row into a merged
                                    // group header, "HEADER_TEXT : value", and skips its data
                                    // cells. Index 100 uses the ST_TOP_GRP style and other values
                                    // use ST_TOP1_GRP.
                                    if (EpH_GROUP_ITEM.GROUP_INDEX != 0)
                                    {
                                        sheet[current_row_num, header_cell_num].Value = EpH_GROUP_ITEM.HEADER_TEXT + " : " + row.Cells[EpH_GROUP_ITEM.GROUPED_COLUMN_NAME].FormattedValue.ToString();
                                        XLCellRange xl_header = new XLCellRange(current_row_num, current_row_num, header_cell_num, INTERN_EpH_COLUMNS_DATA.Count - 1);
                                        sheet.MergedCells.Add(xl_header);

                                        for (int i = 0; i <= INTERN_EpH_COLUMNS_DATA.Count - 1; i++)
                                        {
                                            sheet[current_row_num, i].Style = (EpH_GROUP_ITEM.GROUP_INDEX == 100 ? EpH_StylesUNI.ST_TOP_GRP : EpH_StylesUNI.ST_TOP1_GRP);
                                        }
                                        current_row_num++;
                                        header_cell_num++;
                                        continue;
                                    }
                                }
                            }

                            // The row type comes from the column named at position 0. 0 is a
                            // merged title, 1 a caption row and 3 a subtotal; any other value is
                            // an ordinary data row.
                            int ROW_TYPE = AspExt.AspToInt32(row.Cells[additional_data_pos[0]].FormattedValue);
                            // A placeholder; it is replaced before being added to the merged
                            // cells.
                            var mergeRange = new XLCellRange(0,0, 0, 0);


                            PopisIndex = -1; _last_Row_Number = -1;
                            switch (ROW_TYPE)
                            {
                                case 0:
                                    header_cell_num = 0;
                                    // Type 0 writes the label column's text into column 0, merges
                                    // it across all output columns and centers it. The row height
                                    // is page_row_row_height * 30, which is 690 with the default
                                    // of 23. The row's own cells are not written.
                                    sheet[current_row_num, header_cell_num].Value = row.Cells[additional_data_pos[1]].FormattedValue.ToString();
                                    XLCellRange h_header = new XLCellRange(current_row_num, current_row_num, header_cell_num, INTERN_EpH_COLUMNS_DATA.Count - 1);
                                    sheet.MergedCells.Add(h_header);

                                    for (int i = 0; i <= INTERN_EpH_COLUMNS_DATA.Count - 1; i++)
                                    {
                                        sheet[current_row_num, i].Style = STY_TOP_GRP_CENTER;
                                    }
                                    sheet.Rows[current_row_num].Height = page_row_row_height * 30;
                                    current_row_num++;
                                    header_cell_num++;
                                    continue;
                                case 1:
                                    header_cell_num = 0;
                                    for (int i = 0; i <= INTERN_EpH_COLUMNS_DATA.Count - 1; i++)
                                    {
                                        // Grid cells are indexed directly by i here, so this loop
                                        // assumes output column i corresponds to grid column i.
                                        if (row.Cells[i].OwningColumn.DataPropertyName.ToLower().Equals("pib"))
                                        {
                                            PopisIndex = i;
                                        }
                                       

                                        var name = INTERN_EpH_COLUMNS_DATA[i].COLUMN_HEADER_TEXT;
                                        try
                                        {
                                            // Captions of "vrednost" columns come from the row's
                                            // companion "<name>_lex" field in the DGV DataView,
                                            // passed through bfMojCaption. The DataView is indexed
                                            // by row.Index, so grid row order must match the view
                                            // order.
                                            if (row.Cells[i].OwningColumn.DataPropertyName.ToLower().StartsWith("vrednost"))
                                            {
                                                var nazivZaVrstuHeader = row.Cells[i].OwningColumn.DataPropertyName.ToLower() + "_lex";
                                                name = BazneFunkcije.bfMojCaption(((System.Data.DataView)DGV.DataSource)[row.Index][nazivZaVrstuHeader].ToString());
                                                // Only the first "vrednost" column with a non-blank
                                                // caption is recorded; it ends the merge that starts
                                                // at the "pib" column.
                                                if (_last_Row_Number < 0)
                                                {
                                                    if (!name.EpH_IsNullOrWhiteSpace())
                                                    {
                                                        _last_Row_Number = i;
                                                    }
                                                }
                                            }
                                        }
                                        catch { }
                                        // Merges from the "pib" column to the column before the
                                        // first captioned "vrednost" column, only when pib comes
                                        // first. Example: pib at 2 and the first caption at 5
                                        // merge columns 2-4 of this caption row.
                                        if (_last_Row_Number > 0 && _last_Row_Number == i && PopisIndex >= 0 && PopisIndex < _last_Row_Number)

                                        {
                                            mergeRange= new XLCellRange(current_row_num, current_row_num, PopisIndex, _last_Row_Number - 1);
                                            sheet.MergedCells.Add(mergeRange);
                                        }

                                        // The header style comes from GetHeaderStyle, using the
                                        // column index stored in the layout data.
                                        XLStyle header_style = GetHeaderStyle(INTERN_EpH_COLUMNS_DATA[i].COLUMN_INDEX, book);

                                        sheet[current_row_num, i].Style = header_style;
                                        sheet[current_row_num, i].Value = name;
                                    }
                                    // The caption row height is (page_row_row_height + 10) * 20,
                                    // which is 660 with the default of 23.
                                    sheet.Rows[current_row_num].Height = (page_row_row_height + 10) * 20;
                                    current_row_num++;
                                    header_cell_num++;
                                    continue;
                                case 3:
                                    header_cell_num = 0;
                                    // Type 3 puts the label column's text into column 0, then
                                    // merges and right-styles the label area. Unlike types 0 and 1
                                    // it falls through, so the row's values are still written.
                                    sheet[current_row_num, header_cell_num].Value = row.Cells[additional_data_pos[1]].FormattedValue.ToString();
                                    _last_Row_Number = -1;


                                    // Looks for the first "vrednost" column, at or after
                                    // ItemGroupingCollumn, whose "_lex" field is not blank; read
                                    // failures leave the value empty.
                                    for (int i = ItemGroupingCollumn; i <= INTERN_EpH_COLUMNS_DATA.Count - 1; i++)
                                    {
                                        try
                                        {
                                            if (row.Cells[i].OwningColumn.DataPropertyName.ToLower().StartsWith("vrednost"))
                                            {
                                                var nazivZaVrstuHeader = row.Cells[i].OwningColumn.DataPropertyName.ToLower() + "_lex";
                                                string value = "";
                                                try
                                                {
                                                    value = ((System.Data.DataView)DGV.DataSource)[row.Index][nazivZaVrstuHeader].ToString();
                                                }
                                                catch
                                                {
                                                }
                                                if (_last_Row_Number < 0)
                                                {
                                                    if (!value.EpH_IsNullOrWhiteSpace())
                                                    {
                                                        _last_Row_Number = i;
                                                    }
                                                }
                                            }
                                        }
                                        catch { }
                                    }

                                    // The label merge ends just before that column, or at
                                    // ItemGroupingCollumn if none was found. Example:
                                    // ItemGroupingCollumn 3 and a first labelled column of 6 merge
                                    // columns 0-5; with no labelled column the merge covers
                                    // columns 0-3.
                                    h_header = new XLCellRange(current_row_num, current_row_num, header_cell_num, _last_Row_Number > 0 ? _last_Row_Number - 1 : ItemGroupingCollumn);
                                    sheet.MergedCells.Add(h_header);
                                    for (int i = 0; i <= (_last_Row_Number > 0 ? _last_Row_Number - 1 : ItemGroupingCollumn); i++)
                                    {
                                        sheet[current_row_num, i].Style = STY_TOP_GRP_RIGHT;
                                    }
                                    break;
                                default:
                                    break;
                            }

                            // Cleared again because the data cells below search for pib and the
                            // first labelled "vrednost" column on their own.
                            PopisIndex = -1;
                            _last_Row_Number = -1;

                            // cell_num advances only for visible cells, so hidden grid columns are
                            // left out of the output.
                            foreach (DataGridViewCell cell in row.Cells)
                            {
                                try
                                {
                                    if (!cell.Visible) { continue; }
                                    // In subtotal rows, cells up to ItemGroupingCollumn are
                                    // covered by the merged label, so they are skipped while still
                                    // advancing the output column.
                                    if (ROW_TYPE == 3 && cell.OwningColumn.Index <= ItemGroupingCollumn) { cell_num++; continue; }
                                    oColVrednost = row.Cells[cell.OwningColumn.Name].FormattedValue.ToString();
                                    if (PopisIndex < 0)
                                    {
                                        // Here PopisIndex is the output column (cell_num) of the
                                        // pib cell, while the end of the merge below is a grid
                                        // column index.
                                        if (cell.OwningColumn.DataPropertyName.ToLower().Equals("pib"))
                                        {
                                            PopisIndex = cell_num;
                                        }
                                    }

                                    if (_last_Row_Number < 0)
                                    {
                                        if (cell.OwningColumn.DataPropertyName.ToLower().StartsWith("vrednost"))
                                        {
                                            // Same "_lex" lookup as in the caption row; the first
                                            // non-blank label marks where the pib merge in this
                                            // data row ends.
                                            var nazivZaVrstuHeader = cell.OwningColumn.DataPropertyName.ToLower() + "_lex";
                                            string value = "";
                                            try
                                            {
                                                value = ((System.Data.DataView)DGV.DataSource)[row.Index][nazivZaVrstuHeader].ToString();
                                            }
                                            catch { }
                                            if (_last_Row_Number < 0)
                                            {
                                                if (!value.EpH_IsNullOrWhiteSpace())
                                                {
                                                    _last_Row_Number = cell.OwningColumn.Index;
                                                }
                                            }
                                        }
                                    }

                                    oColVrednost = row.Cells[cell.OwningColumn.Name].FormattedValue.ToString();
                                    // A Tag on the column's DefaultCellStyle takes precedence over
                                    // the ValueType checks below. The Tag may be an EpDataTypes
                                    // value, a colour list or an export tag state.
                                    if (cell.OwningColumn.DefaultCellStyle.Tag != null)
                                    {
                                        if (cell.OwningColumn.DefaultCellStyle.Tag is EpDataTypes)
                                        {
                                            switch ((EpDataTypes)cell.OwningColumn.DefaultCellStyle.Tag)
                                            {
                                                case EpDataTypes.C1_AligneCenter:
                                                    // For the EpDataTypes tags the raw formatted value
                                                    // is kept, not the string form, and only the
                                                    // centered or date style is chosen.
                                                    oColVrednost = row.Cells[cell.OwningColumn.Name].FormattedValue;
                                                    sheet[current_row_num, cell_num].Style = (rowLight == false ? EpH_StylesUNI.ST_REGULAR_TEXT_CENTER : EpH_StylesUNI.ST_BOLD_TEXT_CENTER);
                                                    break;
                                                case EpDataTypes.C1_Date:
                                                    oColVrednost = row.Cells[cell.OwningColumn.Name].FormattedValue;
                                                    sheet[current_row_num, cell_num].Style = (rowLight == false ? EpH_StylesUNI.ST_REGULAR_DATE : EpH_StylesUNI.ST_BOLD_DATE);
                                                    break;
                                                case EpDataTypes.C1_DateTime:
                                                    oColVrednost = row.Cells[cell.OwningColumn.Name].FormattedValue;
                                                    sheet[current_row_num, cell_num].Style = (rowLight == false ? EpH_StylesUNI.ST_REGULAR_DATETIME : EpH_StylesUNI.ST_BOLD_DATETIME);
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        else if (cell.OwningColumn.DefaultCellStyle.Tag is List<Color>)
                                        {
                                            // The cell's integer value indexes the colour list.
                                            // Index 0 writes an empty cell; any larger index
                                            // writes BULLET_MARK in that colour, bold and one
                                            // point larger. Example: 2 shows the bullet in
                                            // clrz[2].
                                            int oColVrednostmark = AspExt.AspToInt32(row.Cells[cell.OwningColumn.Name].FormattedValue);
                                            List<Color> clrz = cell.OwningColumn.DefaultCellStyle.Tag as List<Color>;
                                            Color oColVrednostmarkcolor = clrz[oColVrednostmark];
                                            oColVrednost = oColVrednostmark > 0 ? EpH_ExportToAny.BULLET_MARK : "";
                                            sheet[current_row_num, cell_num].Style = EpH_StylesUNI.ST_CHECK_MARK;
                                            XLStyle cloned_style = sheet[current_row_num, cell_num].Style.Clone();
                                            cloned_style.Font = new Font(cloned_style.Font.FontFamily, cloned_style.Font.Size + 1, FontStyle.Bold);
                                            cloned_style.ForeColor = oColVrednostmarkcolor;
                                            sheet[current_row_num, cell_num].Style = cloned_style;
                                        }
                                        else if (cell.OwningColumn.DefaultCellStyle.Tag is EpH_ExportToAnyTagState)
                                        {
                                            EpH_ExportToAnyTagState export_state = (EpH_ExportToAnyTagState)cell.OwningColumn.DefaultCellStyle.Tag;
                                            switch (export_state)
                                            {
                                                case EpH_ExportToAnyTagState.EpH_Number:
                                                    // Stored as an int. When the formatted value is a
                                                    // string that is blank, an empty cell is written
                                                    // instead of 0. The column's own number format is
                                                    // copied onto a cloned numeric style.
                                                    oColVrednost = AspExt.AspToInt32(row.Cells[cell.OwningColumn.Name].FormattedValue);
                                                    try
                                                    {
                                                        if (cell.FormattedValueType == typeof(string))
                                                        {
                                                            if (row.Cells[cell.OwningColumn.Name].FormattedValue.ToString().EpH_IsNullOrWhiteSpace())
                                                            {
                                                                oColVrednost = "";
                                                            }
                                                            else
                                                            {
                                                                oColVrednost = AspExt.AspToInt32(row.Cells[cell.OwningColumn.Name].FormattedValue);
                                                            }
                                                        }
                                                    }
                                                    catch { }
                                                    sheet[current_row_num, cell_num].Style = (rowLight == false ? EpH_StylesUNI.ST_REGULAR_N : EpH_StylesUNI.ST_BOLD_N);

                                                    XLStyle cloned_style = sheet[current_row_num, cell_num].Style.Clone();
                                                    cloned_style.Format = cell.OwningColumn.DefaultCellStyle.Format;
                                                    sheet[current_row_num, cell_num].Style = cloned_style;
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                    }
                                    else if (cell.ValueType == typeof(Int16))
                                    {
                                        // Integer types are converted so Excel stores real numbers
                                        // with the numeric style.
                                        oColVrednost = AspExt.AspToInt16(row.Cells[cell.OwningColumn.Name].FormattedValue);
                                        sheet[current_row_num, cell_num].Style = (rowLight == false ? EpH_StylesUNI.ST_REGULAR_N : EpH_StylesUNI.ST_BOLD_N);
                                    }
                                    else if (cell.ValueType == typeof(int))
                                    {
                                        oColVrednost = AspExt.AspToInt32(row.Cells[cell.OwningColumn.Name].FormattedValue);
                                        sheet[current_row_num, cell_num].Style = (rowLight == false ? EpH_StylesUNI.ST_REGULAR_N : EpH_StylesUNI.ST_BOLD_N);
                                    }
                                    else if (cell.ValueType == typeof(Int64))
                                    {
                                        oColVrednost = AspExt.AspToInt64(row.Cells[cell.OwningColumn.Name].FormattedValue);
                                        sheet[current_row_num, cell_num].Style = (rowLight == false ? EpH_StylesUNI.ST_REGULAR_N : EpH_StylesUNI.ST_BOLD_N);
                                    }
                                    else if (cell.ValueType == typeof(DateTime))
                                    {
                                        DateTime dt = AspExt.AspToDateTime(row.Cells[cell.OwningColumn.Name].FormattedValue);
                                        // Dates before 1900, such as a default DateTime, are
                                        // written empty; other dates are written as dd.MM.yyyy
                                        // text with the date style.
                                        oColVrednost = (dt.Date.Year < 1900 ? "" : dt.Date.ToString("dd.MM.yyyy"));
                                        sheet[current_row_num, cell_num].Style = (rowLight == false ? EpH_StylesUNI.ST_REGULAR_DATE : EpH_StylesUNI.ST_BOLD_DATE);
                                    }
                                    else if (cell.ValueType == typeof(decimal))
                                    {
                                        // Decimals are stored as numbers, except that a blank
                                        // string formatted value gives an empty cell.
                                        oColVrednost = AspExt.AspToDecimal(row.Cells[cell.OwningColumn.Name].FormattedValue);
                                        try
                                        {
                                            if (cell.FormattedValueType == typeof(string))
                                            {
                                                if (row.Cells[cell.OwningColumn.Name].FormattedValue.ToString().EpH_IsNullOrWhiteSpace())
                                                {
                                                    oColVrednost = "";
                                                }
                                                else
                                                {
                                                    oColVrednost = AspExt.AspToDecimal(row.Cells[cell.OwningColumn.Name].FormattedValue);
                                                }
                                            }
                                        }
                                        catch { }
                                        sheet[current_row_num, cell_num].Style = (rowLight == false ? EpH_StylesUNI.ST_REGULAR_DECIMAL : EpH_StylesUNI.ST_BOLD_DECIMAL);
                                    }
                                    else if (cell.ValueType == typeof(bool))
                                    {
                                        bool oBooleanCheck = AspExt.AspToBoolean(row.Cells[cell.OwningColumn.Name].FormattedValue);
                                        // A true value shows CHECK_MARK and a false one an empty
                                        // cell, both with the check-mark style.
                                        oColVrednost = (AspExt.AspToBoolean(oBooleanCheck) ? EpH_ExportToAny.CHECK_MARK : "");
                                        sheet[current_row_num, cell_num].Style = EpH_StylesUNI.ST_CHECK_MARK;
                                    }
                                    else if (cell.ValueType != typeof(Image))
                                    {
                                        // Any other type except Image gets the text style. Image
                                        // cells keep whatever style the cell already has.
                                        sheet[current_row_num, cell_num].Style = (!rowLight ? EpH_StylesUNI.ST_REGULAR_T : EpH_StylesUNI.ST_BOLD_T);
                                    }

                                    if (isTotalToDo)
                                    {
                                        // A cloned bold copy takes the group background, 100
                                        // choosing ST_TOP_GRP and others ST_TOP1_GRP, so the
                                        // shared style stays unchanged.
                                        XLStyle cloned_style = sheet[current_row_num, cell_num].Style.Clone();
                                        cloned_style.Font = new Font(cloned_style.Font.FontFamily, cloned_style.Font.Size, FontStyle.Bold);
                                        cloned_style.BackColor = (grouping == 100 ? EpH_StylesUNI.ST_TOP_GRP.BackColor : EpH_StylesUNI.ST_TOP1_GRP.BackColor);
                                        sheet[current_row_num, cell_num].Style = cloned_style;
                                    }

                                    if (ROW_TYPE == 3)
                                    {
                                        // In subtotal rows every value cell is replaced by the
                                        // right-aligned group style with the #,##0.00 number
                                        // format.
                                        XLStyle cloned_style = STY_TOP_GRP_RIGHT.Clone();
                                        cloned_style.Format = "#,##0.00";
                                        sheet[current_row_num, cell_num].Style = cloned_style;
                                    }



                                    // When the first labelled "vrednost" column is reached,
                                    // columns from pib up to the one before it are merged in this
                                    // data row.
                                    if (_last_Row_Number > 0 && _last_Row_Number == cell.OwningColumn.Index && PopisIndex >= 0 && PopisIndex < _last_Row_Number)
                                    {
                                        mergeRange = new XLCellRange(current_row_num, current_row_num, PopisIndex, _last_Row_Number - 1);
                                        sheet.MergedCells.Add(mergeRange);
                                    }


                                    sheet[current_row_num, cell_num].Value = oColVrednost;
                                    cell_num++;
                                }
                                catch (Exception ex)
                                {
                                    // An error in any cell shows its message and stops the whole
                                    // export with false. The finally block still raises the
                                    // stop-export event.
                                    PorukaDlg.PrikaziGresku(ex.Message);
                                    return false;
                                }
                            }


                            // Subtotal rows advance by two, leaving an empty row after each one.
                            if (ROW_TYPE == 3)
                            {
                                current_row_num++;
                            }

                            current_row_num++;
                            cell_num = 0;

                        }
                        /*Write Footer TOTALS*/
                        int currentTotalLastSection = current_row_num;
                        // After the loop, the last sheet gets its totals footer, merged header
                        // rows, company lines, title and column widths, in the same way as every
                        // earlier sheet does when its group ends.
                        EpH_InitExportTotalEventArgs togLast = new EpH_InitExportTotalEventArgs(false, null, null, new List<EpH_ExcelRange_Data>(), null, new object[] { });
                        OnEpH_InitExportTotal(new object(), togLast);
                        if (!togLast.EpH_Cancel)
                        {
                            if (togLast.EpH_DGV != null)
                            {
                                try
                                {
                                    if (togLast.EpH_DGV.DataSource != null)
                                    {
                                        if (togLast.EpH_DGV.Rows.Count > 0)
                                        {
                                            // Same totals row as for earlier sheets: 440 units
                                            // high, helper columns skipped, numbers converted and
                                            // dates blanked.
                                            sheet.Rows[current_row_num].Height = 11 * 40;
                                            foreach (DataGridViewColumn column in togLast.EpH_DGV.Columns)
                                            {
                                                if (!column.Visible) { continue; }
                                                if (column.DataPropertyName.ToLower().Contains("grouping".ToLower())) { continue; }
                                                if (column.DataPropertyName.ToLower().Contains("group".ToLower())) { continue; }
                                                if (column.DataPropertyName.ToLower().Contains("expand".ToLower())) { continue; }
                                                if (column.DataPropertyName.ToLower().Contains("Visible".ToLower())) { continue; }

                                                object oTotalVrednost = togLast.EpH_DGV[column.Index, 0].FormattedValue.ToString();
                                                if (column.ValueType == typeof(Int16))
                                                {
                                                    oTotalVrednost = AspExt.AspToInt16(togLast.EpH_DGV.Rows[0].Cells[column.Index].FormattedValue);
                                                    sheet[current_row_num, cell_num].Style = EpH_StylesUNI.ST_TOTAL_N;
                                                }
                                                else if (column.ValueType == typeof(int))
                                                {
                                                    oTotalVrednost = AspExt.AspToInt32(togLast.EpH_DGV.Rows[0].Cells[column.Index].FormattedValue);
                                                    sheet[current_row_num, cell_num].Style = EpH_StylesUNI.ST_TOTAL_N;
                                                }
                                                else if (column.ValueType == typeof(Int64))
                                                {
                                                    oTotalVrednost = AspExt.AspToInt64(togLast.EpH_DGV.Rows[0].Cells[column.Index].FormattedValue);
                                                    sheet[current_row_num, cell_num].Style = EpH_StylesUNI.ST_TOTAL_N;
                                                }
                                                else if (column.ValueType == typeof(decimal))
                                                {
                                                    oTotalVrednost = AspExt.AspToDecimal(togLast.EpH_DGV.Rows[0].Cells[column.Index].FormattedValue);
                                                    sheet[current_row_num, cell_num].Style = EpH_StylesUNI.ST_TOTAL_D;
                                                }
                                                else if (column.ValueType == typeof(bool))
                                                {
                                                    oTotalVrednost = "";
                                                    sheet[current_row_num, cell_num].Style = EpH_StylesUNI.ST_TOTAL;
                                                }
                                                else if (column.ValueType == typeof(DateTime))
                                                {
                                                    oTotalVrednost = "";
                                                    sheet[current_row_num, cell_num].Style = EpH_StylesUNI.ST_TOTAL;
                                                }
                                                else if (column.ValueType == typeof(TimeSpan))
                                                {
                                                    oTotalVrednost = "";
                                                    sheet[current_row_num, cell_num].Style = EpH_StylesUNI.ST_TOTAL;
                                                }
                                                else
                                                {
                                                    sheet[current_row_num, cell_num].Style = EpH_StylesUNI.ST_TOTAL;
                                                }

                                                sheet[current_row_num, cell_num].Value = oTotalVrednost;
                                                cell_num++;
                                            }

                                            XLCellRange total_merge = null;
                                            // The same label merge as for earlier sheets: the
                                            // subscriber's ranges, or "Total :" in cell 0.
                                            if (togLast.EpH_RANGE_DATA.Count > 0)
                                            {
                                                foreach (EpH_ExcelRange_Data item in togLast.EpH_RANGE_DATA)
                                                {
                                                    EpH_ExcelRange_Data EpH_Range_Data = item;

                                                    total_merge = new XLCellRange(current_row_num, current_row_num, EpH_Range_Data.ROW_FROM, EpH_Range_Data.ROW_TO);
                                                    EpH_StylesUNI.ST_TOTAL.Format = "";
                                                    EpH_StylesUNI.ST_TOTAL.AlignHorz = XLAlignHorzEnum.Left;
                                                    total_merge.Style = EpH_StylesUNI.ST_TOTAL;
                                                    sheet.MergedCells.Add(total_merge);
                                                    sheet[current_row_num, EpH_Range_Data.ROW_FROM].Value = EpH_Range_Data.RANGE_TEXT;
                                                }
                                            }
                                            else
                                            {
                                                total_merge = new XLCellRange(current_row_num, current_row_num, 0, 0);
                                                EpH_StylesUNI.ST_TOTAL.Format = "";
                                                EpH_StylesUNI.ST_TOTAL.AlignHorz = XLAlignHorzEnum.Left;
                                                total_merge.Style = EpH_StylesUNI.ST_TOTAL;
                                                sheet.MergedCells.Add(total_merge);
                                                sheet[current_row_num, 0].Value = "Total :";
                                            }
                                        }

                                    }
                                }
                                catch { }
                                finally
                                {
                                    // Advances past the totals row even when writing it threw.
                                    current_row_num++;
                                    cell_num = 0;
                                }
                            }
                        }

                        //Top BAr Merged
                        for (int i = 0; i <= gridview_header_top_row - 1; i++)
                        {
                            var mergeRge = new XLCellRange(i, i, 0, INTERN_EpH_COLUMNS_DATA.Count - 1);
                            sheet.MergedCells.Add(mergeRge);
                        }

                        sheet[0, 0].Value = Setuj.pNazivAktivnogPreduzeca; sheet[0, 0].Style = EpH_StylesUNI.ST_HEADER_0;
                        sheet[1, 0].Value = Setuj.pAdresaAktivnogPreduzeca; sheet[1, 0].Style = EpH_StylesUNI.ST_HEADER_0;
                        sheet[2, 0].Value = Setuj.pMestoAktivnogPreduzeca; sheet[2, 0].Style = EpH_StylesUNI.ST_HEADER_0;

                        // On the last sheet brGrupe has not moved past it, so namings[brGrupe]
                        // matches the name the sheet was created with.
                        sheet[4, 0].Value = fname.EpH_ToUpperFirstLetter() + " - [" + additional_data_namings[brGrupe].DodatniPodatak1 + "]";
                        sheet[4, 0].Style = EpH_StylesUNI.ST_HEADER_N;

                        // Header rows are written last, into the fixed rows above the data, which
                        // were left free when the sheet was filled.
                        current_row_num = start_page_header;

                        if (togg.EpH_REDOVI_ZAGLAVLJA.Count > 0)
                        {
                            for (int i = 0; i < togg.EpH_REDOVI_ZAGLAVLJA.Count; i++)
                            {
                                sheet[current_row_num, 0].Value = togg.EpH_REDOVI_ZAGLAVLJA[i].ToString();
                                sheet[current_row_num, 0].Style = (i == 0 ? EpH_StylesUNI.ST_HEADER_N1 : EpH_StylesUNI.ST_HEADER_0);
                                current_row_num++;
                            }
                        }

                        cell_num = 0;
                        foreach (EpH_DGV_Columns_Data EpH_Column_Data in INTERN_EpH_COLUMNS_DATA)
                        {
                            EpH_DGV_Columns_Data column_headers = EpH_Column_Data;
                            sheet.Columns[cell_num].Width = column_headers.COLUMN_WIDTH;
                            cell_num++;
                        }
                    }


                    #region Temporarly settings

                    // Print settings go only to the first sheet: black and white, two copies, top
                    // and bottom margins of 1, no side margins, portrait, centered horizontally.
                    var ps = book.Sheets[0].PrintSettings;
                    // set settings
                    ps.BlackAndWhite = true;
                    ps.Copies = 2;
                    ps.MarginTop = 1;
                    ps.MarginBottom = 1;
                    ps.MarginLeft = 0;
                    ps.MarginRight = 0;
                    ps.Landscape = false;
                    ps.CenterHorizontal = true;

                    #endregion Temporarly settings

                    // Fixed to true, so the dialog offers only .xlsx, matching the Office 2007
                    // mode set on the book.
                    bool isExcel2010 = true;

                    using (SaveFileDialog dialog = new SaveFileDialog())
                    {
                        dialog.InitialDirectory = EpH_ExportToAny.PUTANJA_ZA_EXPORT;
                        // The suggested name is the file name plus a timestamp. The timestamp's
                        // colons are invalid in paths and are replaced by underscores.
                        dialog.FileName = togg.EpH_FILE_NAME + " - " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss").EpH_RemoveInvalidFilePathCharacters("_");
                        var extension = ".xlsx";
                        if (!isExcel2010)
                        {
                            dialog.Filter = "Excel|*.xls|Excel 2010|*.xlsx";
                            extension = ".xls";
                        }
                        else
                        {
                            dialog.Filter = "Excel 2010|*.xlsx";
                        }

                        dialog.FilterIndex = 1;

                        if (togg.EpH_OpenExcelAutomatically)
                        {
                            try
                            {
                                // With automatic opening there is no dialog. The book is saved in
                                // the export folder under the suggested name plus .xlsx, then
                                // opened.
                                string pFilePAth = EpH_ExportToAny.PUTANJA_ZA_EXPORT + "\\" + dialog.FileName + extension;
                                book.Save(pFilePAth);
                                pFileName = pFilePAth;
                                BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(pFilePAth);
                            }
                            catch (Exception e_process)
                            {
                                // This exact save message shows message 6829 as information rather
                                // than as an error; both branches return false.
                                if (e_process.Message == "Failed to create storage file.")
                                {
                                    PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                                    return false;
                                }
                                else
                                {
                                    PorukaDlg.PrikaziGresku(e_process.Message);
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            // The book is saved only if the user confirms the dialog; cancelling
                            // still returns true without writing anything.
                            if (dialog.ShowDialog() == DialogResult.OK)
                            {
                                try
                                {
                                    book.Save(dialog.FileName);
                                    pFileName = dialog.FileName;
                                }
                                catch (Exception e_process)
                                {
                                    if (e_process.Message == "Failed to create storage file.")
                                    {
                                        PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                                        return false;
                                    }
                                    else
                                    {
                                        PorukaDlg.PrikaziGresku(e_process.Message);
                                        return false;
                                    }
                                }

                                // After a successful save the user is asked (message 6915) whether
                                // to open the file; declining shows the message pair 4 and 4389
                                // instead.
                                if (PorukaDlg.PrikaziDialogPitanjeDaNe(BazneFunkcije.dajTextPoruke("6915")) == DialogResult.Yes)
                                {
                                    BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(dialog.FileName);
                                }
                                else
                                {
                                    EpMessageBox.Show(BazneFunkcije.dajTextPoruke("4"), BazneFunkcije.dajTextPoruke("4389"), true, EpMessageBoxType.OK, EpMessageBoxIcon.Information);
                                }
                            }
                        }
                    }

                    // Reached only when no earlier return occurred, including when the save dialog
                    // was cancelled.
                    retVal = true;
                }
                catch (Exception ept)
                {
                    PorukaDlg.PrikaziGresku(ept.Message);
                }
                finally
                {
                    // Raised on every exit, including early returns. It passes a failure flag that
                    // is true unless retVal was set, and the saved path, which is empty when
                    // nothing was written.
                    OnEpH_StopExport(new object(), new EpH_StopExportEventArgs(!retVal, pFileName));
                }

                return retVal;
            }
        }
        #endregion EpH_ExcelExports
    }
}
