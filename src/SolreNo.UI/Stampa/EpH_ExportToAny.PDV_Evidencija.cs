/*
 * Turns the rows of a DataGridView into a single-sheet C1 Excel workbook and saves it, showing
 * errors and prompts through the application's dialogs. A start-export event lets handlers fill in
 * the grid, column list, header lines, file and sheet names and a list of column names that drive
 * the layout. Each grid row then becomes one sheet row whose layout depends on a row-type column:
 * group header, full-width firm line, column headings, firm summary or plain data. A second event
 * can supply a one-row totals grid, after which the company header, report title, extra header
 * lines, column widths and print settings are written. The book is then either saved straight to
 * the export folder and opened, or saved through a save dialog, and a stop-export event is always
 * raised with the outcome and saved path.
 */
using BazneKlase;
using BazneKlase.EpUtil;
using BibliotekaKlasa;
using C1.C1Excel;
using Albeno.Windows.Controls.GalromexDialogs;
using EpH_StylesUNI = SolreNo.UI.Stampa.EpH_C1_Helper.EpH_StylesUNI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SolreNo.UI.Stampa
{
    public partial class EpH_ExportToAny
    {
        public partial class EpH_ExcelExports : BibliotekaKlasa.IEpH_ExportEventHelper
        {
            /// <summary>
            /// Returns true once the workbook has been built and the save step finished without an
            /// exception; a cancelled save dialog also ends with true and an empty path. Every
            /// error path returns false, and the finally block raises the stop event in all cases.
            /// </summary>
            public bool EpH_ExportExcel_PDV_Evidencija()
            {

                // Stays false until the last step of the try block, so any early return or
                // exception reaches the finally block with false and the stop event is told the
                // export did not succeed.
                bool bRET_VALUE = false;
                // Filled only after a save succeeds; otherwise the stop event receives an empty
                // path.
                string EpH_EXPORTED_FILE_PATH = "";
                
                try
                {
                    XLSheet xlSheet;
                    // Defaults handed to the start-event arguments; the values used for layout are
                    // read back from those arguments after the event.
                    int INDEX_ROW_ZAGLAVLJA = 1;
                    int ROW_HEIGHT_ZAGLAVLJA = 23;
                    
                    // NoLimits mode lifts the row and column limits of the older file format,
                    // which matters for long grids.
                    C1XLBook xLBook = new C1XLBook();
                    xLBook.CompatibilityMode = CompatibilityMode.NoLimits;
                    // Removing the default sheet leaves the book empty, so the sheet added below
                    // is the only one and is the sheet that Sheets[0] later refers to for print
                    // settings.
                    xLBook.Sheets.Clear();

                    // Handlers of the start event can replace any of these values; everything
                    // after the event reads the grid, columns, header lines and names from
                    // ARGS_START rather than from this object's own fields.
                    EpH_StartExportEventArgs ARGS_START = new EpH_StartExportEventArgs(EXPORT_TYPE, this.EpH_ExportMethodName, false,
                                                                                        null, null, EpH_ExportToAny.NASLOV_IZVESTAJA, "", new List<string>(), new List<EpH_DGV_Columns_Data>(), DGV,
                                                                                        null, INDEX_ROW_ZAGLAVLJA, ROW_HEIGHT_ZAGLAVLJA,
                                                                                        new object[0], ",", ",", false, true, false, false);

                    this.OnEpH_StartExport(new object(), ARGS_START);

                    // Registers the shared EpH_StylesUNI styles with this book; this must run
                    // before any of those styles is assigned to a cell.
                    EpH_StylesUNI.GetStylesUNI(xLBook);

                    // Entry 0 names the row-type column, entry 1 names the column whose text fills
                    // firm rows, and entry 3 is parsed as the grid column index where values start
                    // in firm summary rows.
                    List<string> headerMaster = null;
                    // Stays -1 when no usable fourth entry is supplied.
                    int indexKolonaFirst = -1;

                    if (ARGS_START.EpH_DGV != null)
                    {
                        if (ARGS_START.EpH_DODATNI_PODACI != null)
                        {
                            // Assumed valid until the finally block finds that no list was taken
                            // from the extra data.
                            bool headerMasterOk = true;

                            // Any exception here is swallowed. Because headerMaster is assigned
                            // before its fourth entry is read, a list with fewer than four entries
                            // still counts as valid and leaves indexKolonaFirst at -1.
                            try
                            {
                                if (ARGS_START.EpH_DODATNI_PODACI.Count() > 0)
                                {
                                    if (ARGS_START.EpH_DODATNI_PODACI[0] is List<string>)
                                    {
                                        headerMaster = ARGS_START.EpH_DODATNI_PODACI[0] as List<string>;
                                        indexKolonaFirst = AspExt.AspToInt32(headerMaster[3]);
                                    }
                                }
                            }
                            catch { }
                            finally
                            {
                                if(headerMaster == null)
                                {
                                    headerMasterOk = false;
                                }
                            }

                            // Without the column-name list the row types cannot be read, so the
                            // export stops with a generic error; the finally block still raises
                            // the stop event.
                            if (!headerMasterOk)
                            {
                                PorukaDlg.PrikaziGresku("ERROR !!!");
                                return false;
                            }
                        }

                        // A deep copy, so columns added below when the handler supplied none do
                        // not change the list held by the event arguments.
                        List<EpH_DGV_Columns_Data> FilteredDataExportedColumns_List = ARGS_START.EpH_COLUMNS_DATA.EpH_DeepClone();
                        string EpExportFileName = "";

                        int BrojRedovaZaglavlja = ARGS_START.EpH_BrojRedovaZaglavlja;
                        int RowZaglavljaHeight = ARGS_START.EpH_RowZaglavljaHeight;

                        // Rows 0 to 2 hold the company name, address and place, row 3 is blank and
                        // row 4 holds the title, so the extra header lines start at row 5.
                        int RowIndex = 5;
                        // One row per extra header line plus one blank row after them.
                        int RowIndexZaglavljeNaslov = ARGS_START.EpH_REDOVI_ZAGLAVLJA.Count + 1;

                        // First row after the whole top block; for example two header lines give 2
                        // + 1 = 3 and 5 + 3 = 8, so rows 0 to 7 are later merged across all
                        // columns.
                        int RowIndex_ZaglavljeTabele = RowIndex + RowIndexZaglavljeNaslov;

                        int RowIndex_ColumnHeaderText = RowIndex_ZaglavljeTabele + BrojRedovaZaglavlja;

                        // Data starts after the table-header rows; with the example above and one
                        // header row it starts at row 9.
                        int RowIndex_ColumnData = RowIndex_ZaglavljeTabele + BrojRedovaZaglavlja;

                        int colIdx = 0;
                        // Write cursor for the sheet; every written row, blank separator and
                        // totals row advances it.
                        int RowIndex2 = RowIndex_ColumnData;
                        int iKolaUkupno = 0;

                        try
                        {
                            // Replaces characters not allowed in file paths with "_"; a failure
                            // here, such as a null name, is ignored and the names stay as they
                            // were.
                            ARGS_START.EpH_SHEET_NAME = ARGS_START.EpH_SHEET_NAME.EpH_RemoveInvalidFilePathCharacters("_");
                            ARGS_START.EpH_FILE_NAME = ARGS_START.EpH_FILE_NAME.EpH_RemoveInvalidFilePathCharacters("_");
                        }
                        catch { }

                        // Falls back to "Izvestaj" for a blank sheet name, then cuts the name to
                        // 30 characters to stay within Excel's 31-character limit for sheet names.
                        string strOut = (ARGS_START.EpH_SHEET_NAME.EpH_IsNullOrWhiteSpace() ? "Izvestaj" : ARGS_START.EpH_SHEET_NAME);
                        EpExportFileName = ARGS_START.EpH_FILE_NAME;

                        if (strOut.Length > 30)
                        {
                            strOut = strOut.Substring(0, 30);
                        }

                        xlSheet = xLBook.Sheets.Add(strOut);
                        // Baseline width only; each exported column gets its own width near the
                        // end of the method.
                        xlSheet.DefaultColumnWidth = 2000;

                        // Centred, wrapped style used across the merged cells of firm rows (row
                        // type 0).
                        XLStyle ST_CENTAR_TextWrap = EpH_StylesUNI.ST_TOP_GRP.Clone();
                        ST_CENTAR_TextWrap.AlignHorz = XLAlignHorzEnum.Center;
                        ST_CENTAR_TextWrap.AlignVert = XLAlignVertEnum.Center;
                        ST_CENTAR_TextWrap.WordWrap = true;

                        // Right-aligned wrapped style with a lighter shade of the group
                        // background, used for firm summary rows (row type 3); a clone with a
                        // number format is made from it for their value cells.
                        XLStyle STYLE_GROUPING_FLOAT = EpH_StylesUNI.ST_TOP_GRP.Clone();
                        STYLE_GROUPING_FLOAT.AlignHorz = XLAlignHorzEnum.Right;
                        STYLE_GROUPING_FLOAT.AlignVert = XLAlignVertEnum.Center;
                        STYLE_GROUPING_FLOAT.WordWrap = true;
                        STYLE_GROUPING_FLOAT.BackColor = ControlPaint.LightLight(EpH_StylesUNI.ST_TOP_GRP.BackColor);


                        #region ZAGLAVLJE KOLONE | SETUJE => FilteredDataExportedColumns_List - u slucaju da nisu prosledjeni podaci o kolonama za export.
                        // When the handler supplied no column list, every visible grid column is
                        // taken in collection order. This list's count sets the width of every
                        // full-row merge and the number of columns that get widths.
                        if (FilteredDataExportedColumns_List.Count == 0)
                        {
                            if (ARGS_START.EpH_DGV != null)
                            {
                                foreach (DataGridViewColumn column in ARGS_START.EpH_DGV.Columns)
                                {
                                    if (!column.Visible) { continue; }

                                    FilteredDataExportedColumns_List.Add(new EpH_DGV_Columns_Data(column));

                                    iKolaUkupno++;
                                }
                            }
                        }
                        #endregion

                        object colval = null;
                        bool HEADER_GRPOUP_ROW_BACKGROUNDCOLOR = false;

                        // Stays 0 throughout this method, so every paired style choice below takes
                        // the regular, non-bold variant.
                        int colBOLD = 0;
                        int colStart = 0;
                        iKolaUkupno = 0;
                        int grouping = 0;

                        bool TOTALS_BOLD = false;

                        // With summaries above and to the right, a group header row written before
                        // its detail rows becomes the row that a collapsed outline keeps visible.
                        xlSheet.OutlinesBelow = false;
                        xlSheet.OutlinesRight = true;

                        int indexKolonaPIB = -1;
                        int indexKolonaVrednost = -1;

                        // Each grid row becomes a group header row, a firm row (type 0), a
                        // column-heading row (type 1), a firm summary row (type 3, followed by a
                        // blank row) or a plain data row for any other type.
                        foreach (DataGridViewRow row in ARGS_START.EpH_DGV.Rows)
                        {
                            // Reset for every row; PIB and first-value positions are found again
                            // for each row.
                            indexKolonaPIB = -1;
                            indexKolonaVrednost = -1;

                            #region 16.08.2024. OVERRIDE -> Export u Excel => kada je izvestaj grupisan => saljem sadrzaj za zaglavlje grupe u zaseban red. U Excelu ne moze zbog Merging ćelija da budu grupisane.
                            if (ARGS_START.EpH_GROUP_ROW_ITEM_LIST .Count > 0)
                            {
                                if (!ARGS_START.EpH_GROUP_ROW_ITEM_LIST.GROUPING_COLUMN_NAME.EpH_IsNullOrWhiteSpace())
                                {
                                    // The value in the grouping column gives the group index of
                                    // this row.
                                    grouping = AspExt.AspToInt32(row.Cells[ARGS_START.EpH_GROUP_ROW_ITEM_LIST.GROUPING_COLUMN_NAME].FormattedValue);

                                    #region Zaglavlje Grupna redova
                                    if (ARGS_START.EpH_GROUP_ROW_ITEM_LIST != null)
                                    {
                                        if (ARGS_START.EpH_GROUP_ROW_ITEM_LIST.Count > 0)
                                        {
                                            // Rows of group 100 get no outline level from the
                                            // group list; only lower indexes are indented through
                                            // GetOutlineLevelByGroup.
                                            if(grouping < 100)
                                            {
                                                xlSheet.Rows[RowIndex2].OutlineLevel = ARGS_START.EpH_GROUP_ROW_ITEM_LIST.GetOutlineLevelByGroup(grouping);
                                            }
                                        }
                                    }

                                    #region Ispisi samo zaglavlje grupne
                                    colStart = 0;
                                    // Looks up the group item for this index; when none matches, a
                                    // new empty item is returned and the row is treated as a group
                                    // header only if its GROUP_INDEX is nonzero.
                                    EpH_DGV_GroupedRowItem iRow = ARGS_START.EpH_GROUP_ROW_ITEM_LIST.EpH_FirstOrDefault(x => x.GROUP_INDEX == grouping, new EpH_DGV_GroupedRowItem());
                                    if (iRow.GROUP_INDEX != 0)
                                    {
                                        // Header text is "HEADER_TEXT : value of the grouped
                                        // column", written once in column 0 and merged across all
                                        // exported columns because merged cells cannot be grouped
                                        // cell by cell.
                                        xlSheet[RowIndex2, colStart].Value = iRow.HEADER_TEXT + " : " + row.Cells[iRow.GROUPED_COLUMN_NAME].FormattedValue.ToString();
                                        XLCellRange cellHeader = new XLCellRange(RowIndex2, RowIndex2, colStart, FilteredDataExportedColumns_List.Count - 1);

                                        xlSheet.MergedCells.Add(cellHeader);

                                        for (int colIdxA = 0; colIdxA <= FilteredDataExportedColumns_List.Count - 1; ++colIdxA)
                                        {
                                            #region  Stilovi ZAGLAVLJA GRUPE
                                            // Group 100 uses the top group style and every other
                                            // group the second-level style, so the merged band is
                                            // shaded by level.
                                            switch (iRow.GROUP_INDEX)
                                                {
                                                case 100:
                                                xlSheet[RowIndex2, colIdxA].Style = EpH_StylesUNI.ST_TOP_GRP;
                                                break;

                                                default:
                                                xlSheet[RowIndex2, colIdxA].Style = EpH_StylesUNI.ST_TOP1_GRP;
                                                break;
                                            }
                                            #endregion
                                        }

                                        // The continue skips the row-type dispatch and the cell
                                        // loop, so a group header row never writes its own cell
                                        // values.
                                        RowIndex2++;
                                        colStart++;

                                        continue;
                                    }
                                    #endregion
                                    #endregion
                                }
                            }
                            #endregion


                            // Row type comes from the column named by the first entry of the
                            // column-name list; the values 0, 1 and 3 get special layouts and
                            // every other value goes straight to the cell loop.
                            int tipReda = AspExt.AspToInt32(row.Cells[headerMaster[0]].FormattedValue);

                            switch (tipReda)
                            {
                                #region Firma / Preduzece / Objekat
                                case 0:
                                    // Firm row: the text from the column named by the second entry
                                    // is written in column 0 and merged across every exported
                                    // column.
                                    colStart = 0;

                                        xlSheet[RowIndex2, colStart].Value = row.Cells[headerMaster[1]].FormattedValue.ToString();

                                        //Ispis firme preko svih kolona
                                        XLCellRange range = new XLCellRange(RowIndex2, RowIndex2, colStart, FilteredDataExportedColumns_List.Count - 1);
                                        xlSheet.MergedCells.Add(range);

                                        for (int colIdxA = 0; colIdxA <= FilteredDataExportedColumns_List.Count - 1; ++colIdxA)
                                        {
                                            xlSheet[RowIndex2, colIdxA].Style = ST_CENTAR_TextWrap;
                                        }

                                        // Scales the configured header height; with the default of
                                        // 23 this sets 23 * 30 = 690.
                                        xlSheet.Rows[RowIndex2].Height = (RowZaglavljaHeight * 30);
                                        RowIndex2++;
                                        colStart++;
                                    // Skips the cell loop, so no other cells of a firm row are
                                    // written.
                                    continue;
                                #endregion

                                #region Naslov Zaglavlja Redovi
                                // Column-heading row: the exported column list and the grid cells
                                // are read by the same position, so they must line up one to one.
                                case 1:
                                    colStart = 0;

                                    for (int colIdxA = 0; colIdxA <= FilteredDataExportedColumns_List.Count - 1; ++colIdxA)
                                    {
                                        // PIB is found by the bound property name "pib" in any
                                        // letter case; without a guard, a later match replaces an
                                        // earlier one.
                                        if(row.Cells[colIdxA].OwningColumn.DataPropertyName.ToLower().Equals("pib"))
                                        {
                                            indexKolonaPIB = colIdxA;
                                        }

                                        string headertext = FilteredDataExportedColumns_List[colIdxA].COLUMN_HEADER_TEXT;

                                        try
                                        {
                                            // Columns whose property name starts with "vrednost"
                                            // take their heading from the "<name>_lex" field of
                                            // the same row in this.DGV's DataView, so ARGS_START's
                                            // grid rows must index that DataView. A missing field
                                            // is ignored and the plain column heading stays.
                                            if (row.Cells[colIdxA].OwningColumn.DataPropertyName.ToLower().StartsWith("vrednost"))
                                            {
                                                string columnName = row.Cells[colIdxA].OwningColumn.DataPropertyName.ToLower() + "_lex";

                                                headertext = BazneFunkcije.bfMojCaption(((DataView)this.DGV.DataSource)[row.Index][columnName].ToString());

                                                // Only the first value column with a non-blank
                                                // caption is recorded; it marks where the value
                                                // columns begin.
                                                if(indexKolonaVrednost < 0)
                                                {
                                                    if (!headertext.EpH_IsNullOrWhiteSpace())
                                                    {
                                                        indexKolonaVrednost = colIdxA;
                                                    }
                                                }
                                            }
                                        }
                                        catch
                                        {
                                        }

                                        // On reaching that column, the cells from PIB up to the
                                        // column before it are merged; for example PIB at 2 and
                                        // the first caption at 5 merge columns 2 to 4 of this row.
                                        if(indexKolonaVrednost == colIdxA && indexKolonaPIB >= 0)
                                        {
                                            XLCellRange rangeVrednost = new XLCellRange(RowIndex2, RowIndex2, indexKolonaPIB, indexKolonaVrednost - 1);
                                            xlSheet.MergedCells.Add(rangeVrednost);
                                        }

                                        // Heading style is chosen by the column's own index
                                        // through GetHeaderStyle.
                                        XLStyle stZaglavlje = EpH_ExportToAny.GetHeaderStyle(FilteredDataExportedColumns_List[colIdxA].COLUMN_INDEX, xLBook);
                                        xlSheet[RowIndex2, colIdxA].Style = stZaglavlje;
                                        xlSheet[RowIndex2, colIdxA].Value = headertext;
                                    }

                                    // With the default header height of 23 this sets (23 + 10) *
                                    // 20 = 660.
                                    xlSheet.Rows[RowIndex2].Height = ((RowZaglavljaHeight + 10) * 20); // Naslovi zaglavlja tabele
                                    RowIndex2++;
                                    colStart++;
                                    // Skips the cell loop; the heading row has no data values.
                                    continue;
                                #endregion

                                #region FIRMA / SLEDECI RED
                                // Firm summary row: the firm text goes in column 0 and the cells
                                // up to the first value column are merged so the text can run
                                // across them.
                                case 3:
                                    colStart = 0;

                                    xlSheet[RowIndex2, colStart].Value = row.Cells[headerMaster[1]].FormattedValue.ToString();

                                    // Searched again from indexKolonaFirst, so value columns left
                                    // of that index are not considered for this merge.
                                    indexKolonaVrednost = -1;
                                    for (int colIdxA = indexKolonaFirst; colIdxA <= FilteredDataExportedColumns_List.Count - 1; ++colIdxA)
                                    {
                                        try
                                        {
                                            // Same "<name>_lex" lookup as in the heading row, but
                                            // only to find the first value column whose caption is
                                            // not blank; exceptions for missing fields are
                                            // ignored.
                                            if (row.Cells[colIdxA].OwningColumn.DataPropertyName.ToLower().StartsWith("vrednost"))
                                            {
                                                string columnName = row.Cells[colIdxA].OwningColumn.DataPropertyName.ToLower() + "_lex";

                                                string headertext = "";
                                                try
                                                {
                                                    headertext = ((DataView)this.DGV.DataSource)[row.Index][columnName].ToString();
                                                }
                                                catch { }

                                                if (indexKolonaVrednost < 0)
                                                {
                                                    if (!headertext.EpH_IsNullOrWhiteSpace())
                                                    {
                                                        indexKolonaVrednost = colIdxA;
                                                    }
                                                }
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }

                                    // Merges column 0 up to the column before the first value
                                    // column, or up to indexKolonaFirst when none was found; for
                                    // example with indexKolonaFirst 3 and the first value at 6
                                    // this merges 0 to 5, with no value column it merges 0 to 3.
                                    XLCellRange range2 = new XLCellRange(RowIndex2, RowIndex2, colStart, (indexKolonaVrednost > 0) ? (indexKolonaVrednost - 1) : indexKolonaFirst);
                                    xlSheet.MergedCells.Add(range2);

                                    // Covers the same span as the merge so the whole merged band
                                    // shows the summary style.
                                    for (int colIdxA = 0; colIdxA <= ((indexKolonaVrednost > 0) ? (indexKolonaVrednost - 1) : indexKolonaFirst); ++colIdxA)
                                    {
                                        xlSheet[RowIndex2, colIdxA].Style = STYLE_GROUPING_FLOAT;
                                    }
                                    // Unlike the other types this uses break, so the row still
                                    // goes through the cell loop and its values land on the same
                                    // sheet row.
                                    break;
                                #endregion
                            }

                            #region 23.10.2025. // PROMENJENO DA SE INDEXIRAJU KOLONE PO PODACIMA IZ OPSTEG GRIDA A NE GRIDA KOJI SE EXPORTUJE
                            // Found again in sheet-column terms, counting only visible cells,
                            // because the cell loop places values by the visible-cell counter
                            // colIdx.
                            indexKolonaPIB = -1;
                            indexKolonaVrednost = -1;

                            // Visible cells are written into consecutive sheet columns from 0;
                            // hidden cells are skipped without advancing colIdx, so sheet columns
                            // match the exported column list only when it equals the visible
                            // columns in order.
                            foreach (DataGridViewCell cell in row.Cells)
                            {
                                try
                                {
                                    if (!cell.Visible) { continue; }

                                    // For firm summary rows, cells at or left of grid column
                                    // indexKolonaFirst are left empty but still advance colIdx,
                                    // keeping later values under their headings beside the merged
                                    // firm text.
                                    if(tipReda == 3 && cell.OwningColumn.Index <= indexKolonaFirst) // ovaj deo uvek vezi sa gore u case3!!! to je ova FIRMA / SLEDECI red a kaka je indexKolonaFirst
                                    {
                                        colIdx++;
                                        continue;
                                    }

                                    // The formatted text is the default value; the typed branches
                                    // below replace it with a converted value.
                                    colval = row.Cells[cell.OwningColumn.Name].FormattedValue.ToString();

                                    // Only the first PIB column found in this row is kept.
                                    if (indexKolonaPIB < 0) // SETUJ GDE JE PIB 
                                    {
                                        if (cell.OwningColumn.DataPropertyName.ToLower().Equals("pib"))
                                        {
                                            indexKolonaPIB = colIdx;
                                        }
                                    }

                                    // Same caption rule as in the heading rows, so data-row merges
                                    // span the same columns as the heading merge.
                                    if (indexKolonaVrednost < 0) // SETUJ GDE POCINJU KOLONE VREDNOST ZA MERGE
                                    {
                                        if (cell.OwningColumn.DataPropertyName.ToLower().StartsWith("vrednost"))
                                        {
                                            string columnName = cell.OwningColumn.DataPropertyName.ToLower() + "_lex";

                                            string headertext = "";
                                            try 
                                            {
                                                headertext = ((DataView)this.DGV.DataSource)[row.Index][columnName].ToString();
                                            }
                                            catch { }

                                            if (indexKolonaVrednost < 0)
                                            {
                                                if (!headertext.EpH_IsNullOrWhiteSpace())
                                                {
                                                    indexKolonaVrednost = colIdx;
                                                }
                                            }
                                        }
                                    }
                                    // PROMENJENO DA SE INDEXIRAJU KOLONE PO PODACIMA IZ OPSTEG GRIDA A NE GRIDA KOJI SE EXPORTUJE
                                    #endregion

                                    #region INDIVIDUALNE KOLONE U ODNOSU NA NJIHOVA SVOJSTVA
                                    if (cell.OwningColumn.DefaultCellStyle.Tag != null)
                                    {
                                        // A column's style Tag takes precedence over its value
                                        // type. A Tag of another type, or an EpDataTypes value
                                        // other than the three handled, leaves the formatted text
                                        // and sets no style.
                                        if (cell.OwningColumn.DefaultCellStyle.Tag is EpDataTypes)
                                        {
                                            switch ((EpDataTypes)cell.OwningColumn.DefaultCellStyle.Tag)
                                            {
                                                #region Integer Tip Podatka
                                                // Integer columns keep the grid's formatted value
                                                // and are centred.
                                                case EpDataTypes.Integer:
                                                    colval = row.Cells[cell.OwningColumn.Name].FormattedValue;
                                                    xlSheet[RowIndex2, colIdx].Style = (colBOLD == 0) ? EpH_StylesUNI.ST_REGULAR_TEXT_CENTER : EpH_StylesUNI.ST_BOLD_TEXT_CENTER;
                                                    break;
                                                #endregion

                                                #region Date Tip Podatka
                                                case EpDataTypes.Date:
                                                    colval = row.Cells[cell.OwningColumn.Name].FormattedValue;
                                                    xlSheet[RowIndex2, colIdx].Style = (colBOLD == 0) ? EpH_StylesUNI.ST_REGULAR_DATE : EpH_StylesUNI.ST_BOLD_DATE;
                                                    break;
                                                #endregion

                                                #region Datum Tip podatka
                                                case EpDataTypes.DateTime:
                                                    colval = row.Cells[cell.OwningColumn.Name].FormattedValue;
                                                    xlSheet[RowIndex2, colIdx].Style = (colBOLD == 0) ? EpH_StylesUNI.ST_REGULAR_DATETIME : EpH_StylesUNI.ST_BOLD_DATETIME;
                                                    break;
                                                #endregion
                                            }
                                        }
                                        else if (cell.OwningColumn.DefaultCellStyle.Tag is List<Color>)
                                        {
                                            // The cell's value is read as an index into the
                                            // column's colour list: a value above 0 shows the
                                            // bullet mark in that colour and 0 shows an empty
                                            // cell. For example 2 with a list of three colours
                                            // uses the third colour; an index outside the list
                                            // throws and aborts the export in the catch below.
                                            int idx = AspExt.AspToInt32(row.Cells[cell.OwningColumn.Name].FormattedValue);
                                            List<Color> tagColors = cell.OwningColumn.DefaultCellStyle.Tag as List<Color>;

                                            Color cellForeColor = tagColors[idx];

                                            colval = ((idx > 0) ? EpH_ExportToAny.BULLET_MARK : "");
                                            xlSheet[RowIndex2, colIdx].Style = EpH_StylesUNI.ST_CHECK_MARK;
                                            // Edits a clone, so the shared check-mark style stays
                                            // unchanged for other cells; the bullet is bold and
                                            // one point larger.
                                            XLStyle checkMark = xlSheet[RowIndex2, colIdx].Style.Clone();
                                            checkMark.Font = new Font(checkMark.Font.FontFamily, checkMark.Font.Size + 1, FontStyle.Bold);
                                            checkMark.ForeColor = cellForeColor;
                                            xlSheet[RowIndex2, colIdx].Style = checkMark;
                                        }
                                        else if (cell.OwningColumn.DefaultCellStyle.Tag is EpH_ExportToAnyTagState)
                                        {
                                            EpH_ExportToAnyTagState tagState = (EpH_ExportToAnyTagState)cell.OwningColumn.DefaultCellStyle.Tag;

                                            switch (tagState)
                                            {
                                                #region Integer Tip Podatka
                                                case EpH_ExportToAnyTagState.EpH_Integer:
                                                    // Integer from the formatted value; the block below
                                                    // turns a blank string into an empty cell instead of
                                                    // a number.
                                                    colval = AspExt.AspToInt32(row.Cells[cell.OwningColumn.Name].FormattedValue);

                                                    #region ZA PMV
                                                    try
                                                    {
                                                        // When the grid formats the value as text, a blank
                                                        // text means no value.
                                                        if(cell.FormattedValueType == typeof(string)) // po difoltu je INT
                                                        {
                                                            if (row.Cells[cell.OwningColumn.Name].FormattedValue.ToString().EpH_IsNullOrWhiteSpace())
                                                            {
                                                                colval = "";
                                                            }
                                                            else
                                                            {
                                                                colval = AspExt.AspToInt32(row.Cells[cell.OwningColumn.Name].FormattedValue);
                                                            }
                                                        }
                                                    }
                                                    catch { }
                                                    #endregion

                                                    xlSheet[RowIndex2, colIdx].Style = (colBOLD == 0) ? EpH_StylesUNI.ST_REGULAR_N : EpH_StylesUNI.ST_BOLD_N;

                                                    // The column's own display format is copied onto a
                                                    // clone, so the shared numeric style is not altered
                                                    // for other columns.
                                                    XLStyle stINT = xlSheet[RowIndex2, colIdx].Style.Clone();
                                                    stINT.Format = cell.OwningColumn.DefaultCellStyle.Format;

                                                    xlSheet[RowIndex2, colIdx].Style = stINT;

                                                    break;
                                                #endregion
                                            }
                                        }
                                    }
                                    #endregion
                                    #region Standardni Tip Podataka
                                    else if (cell.ValueType == typeof(short))
                                    {
                                        // short, int and long values are converted to numbers so
                                        // Excel stores them as numeric cells.
                                        colval = AspExt.AspToInt16(row.Cells[cell.OwningColumn.Name].FormattedValue);
                                        xlSheet[RowIndex2, colIdx].Style = (colBOLD == 0) ? EpH_StylesUNI.ST_REGULAR_N : EpH_StylesUNI.ST_BOLD_N;
                                    }
                                    else if (cell.ValueType == typeof(int))
                                    {
                                        colval = AspExt.AspToInt32(row.Cells[cell.OwningColumn.Name].FormattedValue);
                                        xlSheet[RowIndex2, colIdx].Style = (colBOLD == 0) ? EpH_StylesUNI.ST_REGULAR_N : EpH_StylesUNI.ST_BOLD_N;
                                    }
                                    else if (cell.ValueType == typeof(long))
                                    {
                                        colval = AspExt.AspToInt64(row.Cells[cell.OwningColumn.Name].FormattedValue);
                                        xlSheet[RowIndex2, colIdx].Style = (colBOLD == 0) ? EpH_StylesUNI.ST_REGULAR_N : EpH_StylesUNI.ST_BOLD_N;
                                    }
                                    else if (cell.ValueType == typeof(DateTime))
                                    {
                                        // Dates before 1900 are written as empty; later dates are
                                        // written as dd.MM.yyyy text, so the cell holds a string
                                        // rather than an Excel date.
                                        DateTime Datum = AspExt.AspToDateTime(row.Cells[cell.OwningColumn.Name].FormattedValue);
                                        colval = (Datum.Date.Year < 1900) ? "" : Datum.Date.ToString("dd.MM.yyyy");

                                        xlSheet[RowIndex2, colIdx].Style = (colBOLD == 0) ? EpH_StylesUNI.ST_REGULAR_DATE : EpH_StylesUNI.ST_BOLD_DATE;
                                    }
                                    else if (cell.ValueType == typeof(decimal))
                                    {
                                        // Decimal values follow the same blank-string rule as the
                                        // tagged integers above.
                                        colval = AspExt.AspToDecimal(row.Cells[cell.OwningColumn.Name].FormattedValue);

                                        #region ZA PMV
                                        try
                                        {
                                            if (cell.FormattedValueType == typeof(string))
                                            {
                                                if (row.Cells[cell.OwningColumn.Name].FormattedValue.ToString().EpH_IsNullOrWhiteSpace())
                                                {
                                                    colval = "";
                                                }
                                                else
                                                {
                                                    colval = AspExt.AspToDecimal(row.Cells[cell.OwningColumn.Name].FormattedValue);
                                                }
                                            }
                                        }
                                        catch { }
                                        #endregion

                                        xlSheet[RowIndex2, colIdx].Style = (colBOLD == 0) ? EpH_StylesUNI.ST_REGULAR_DECIMAL : EpH_StylesUNI.ST_BOLD_DECIMAL;
                                    }
                                    else if (cell.ValueType == typeof(bool))
                                    {
                                        // True is shown as the check mark and false as an empty
                                        // cell.
                                        bool value = AspExt.AspToBoolean(row.Cells[cell.OwningColumn.Name].FormattedValue);
                                        colval = (AspExt.AspToBoolean(value)) ? EpH_ExportToAny.CHECK_MARK : "";
                                        xlSheet[RowIndex2, colIdx].Style = (EpH_StylesUNI.ST_CHECK_MARK);
                                    }
                                    else if (cell.ValueType == typeof(Image)) { }
                                    else
                                    {
                                        // Any other type keeps the formatted text and gets the
                                        // text style.
                                        xlSheet[RowIndex2, colIdx].Style = (colBOLD == 0) ? EpH_StylesUNI.ST_REGULAR_T : EpH_StylesUNI.ST_BOLD_T;
                                    }
                                    #endregion

                                    #region Bold Stilovi za Grupne redove
                                    // Bold copy of the cell's current style with the background of
                                    // its group level: group 100 uses the top group colour and
                                    // every other group the second-level colour.
                                    if (HEADER_GRPOUP_ROW_BACKGROUNDCOLOR)
                                    {
                                        XLStyle boldStyle = xlSheet[RowIndex2, colIdx].Style.Clone();
                                        boldStyle.Font = new Font(boldStyle.Font.FontFamily, boldStyle.Font.Size, FontStyle.Bold);

                                        boldStyle.BackColor = (grouping == 100) ? EpH_StylesUNI.ST_TOP_GRP.BackColor : EpH_StylesUNI.ST_TOP1_GRP.BackColor;

                                        xlSheet[RowIndex2, colIdx].Style = boldStyle;
                                    }

                                    // Firm summary cells drop their typed style for the summary
                                    // style with two decimals and thousands separators, so 1234.5
                                    // shows as 1,234.50; text values are written unchanged.
                                    if (tipReda == 3)
                                    {
                                        // A new clone per cell, so the summary style itself never
                                        // gets the number format.
                                        XLStyle boldStyle = STYLE_GROUPING_FLOAT.Clone();
                                        boldStyle.Format = "#,##0.00";
 
                                        xlSheet[RowIndex2, colIdx].Style = boldStyle;
                                    }
                                    #endregion

                                    // indexKolonaVrednost is set on this same pass, so the
                                    // PIB-to-value merge happens exactly once per row, when the
                                    // cursor reaches the first value column.
                                    if (indexKolonaVrednost == colIdx && indexKolonaPIB >= 0)
                                    {
                                        XLCellRange range = new XLCellRange(RowIndex2, RowIndex2, indexKolonaPIB, indexKolonaVrednost - 1);
                                        xlSheet.MergedCells.Add(range);
                                    }

                                    // The value is written after the style so the style's format
                                    // applies to it.
                                    xlSheet[RowIndex2, colIdx].Value = colval;
                                    colIdx++;
                                }
                                catch (Exception ex)
                                {
                                    PorukaDlg.PrikaziGresku(ex.Message);
                                    return false;
                                }
                            }

                            // Firm summary rows are followed by an extra blank row.
                            if (tipReda == 3)
                            {
                                RowIndex2++;
                            }

                            RowIndex2++;
                            colIdx = 0;
                        }
                        // Leaves one blank row between the data and the totals row.
                        RowIndex2++;
                        colIdx = 0;
   

                        #region Inicijalizacija red TOTAL-a u gridu
                        int TOTAL_ROW_INDEX = RowIndex2;
                        // Second event: handlers may cancel the totals row, supply a grid whose
                        // first row holds the totals, and supply ranges to merge for labels.
                        EpH_InitExportTotalEventArgs ARGS_INIT = new EpH_InitExportTotalEventArgs(false, null, null, new List<EpH_ExcelRange_Data>(), null, new object[0]);
                        this.OnEpH_InitExportTotal(new object(), ARGS_INIT);

                        if (!ARGS_INIT.EpH_Cancel)
                        {
                            if (ARGS_INIT.EpH_DGV != null)
                            {
                                try
                                {
                                    if (ARGS_INIT.EpH_DGV.DataSource != null)
                                    {
                                        // Only the first row of the totals grid is exported.
                                        if (ARGS_INIT.EpH_DGV.Rows.Count > 0)
                                        {
                                            // Gives the totals row a fixed height of 440.
                                            xlSheet.Rows[RowIndex2].Height = 440;

                                            foreach (DataGridViewColumn column in ARGS_INIT.EpH_DGV.Columns)
                                            {
                                                if (!column.Visible) { continue; }

                                                // Columns whose property names contain "grouping",
                                                // "group", "expand" or "visible" in any letter case
                                                // are helper columns and are left out; the remaining
                                                // visible columns fill sheet columns from 0.
                                                if (column.DataPropertyName.ToLower().Contains("grouping".ToLower()))
                                                {
                                                    continue;
                                                }
                                                if (column.DataPropertyName.ToLower().Contains("group".ToLower()))
                                                {
                                                    continue;
                                                }

                                                if (column.DataPropertyName.ToLower().Contains("expand".ToLower()))
                                                {
                                                    continue;
                                                }                                            

                                                if (column.DataPropertyName.ToLower().Contains("Visible".ToLower()))
                                                {
                                                    continue;
                                                }

                                                // The formatted text is the default; numeric types
                                                // are converted below and bool, date and TimeSpan
                                                // totals are left blank.
                                                colval = ARGS_INIT.EpH_DGV[column.Index, 0].FormattedValue.ToString();

                                                if (column.ValueType == typeof(short))
                                                {
                                                    colval = AspExt.AspToInt16(ARGS_INIT.EpH_DGV.Rows[0].Cells[column.Index].FormattedValue);
                                                    xlSheet[RowIndex2, colIdx].Style = EpH_StylesUNI.ST_TOTAL_N;
                                                }
                                                else if (column.ValueType == typeof(int))
                                                {
                                                    colval = AspExt.AspToInt32(ARGS_INIT.EpH_DGV.Rows[0].Cells[column.Index].FormattedValue);
                                                    xlSheet[RowIndex2, colIdx].Style = EpH_StylesUNI.ST_TOTAL_N;
                                                }
                                                else if (column.ValueType == typeof(long))
                                                {
                                                    colval = AspExt.AspToInt64(ARGS_INIT.EpH_DGV.Rows[0].Cells[column.Index].FormattedValue);
                                                    xlSheet[RowIndex2, colIdx].Style = EpH_StylesUNI.ST_TOTAL_N;
                                                }
                                                else if (column.ValueType == typeof(decimal))
                                                {
                                                    colval = AspExt.AspToDecimal(ARGS_INIT.EpH_DGV.Rows[0].Cells[column.Index].FormattedValue);
                                                    xlSheet[RowIndex2, colIdx].Style = EpH_StylesUNI.ST_TOTAL_D;
                                                }
                                                else if (column.ValueType == typeof(bool))
                                                {
                                                    colval = "";
                                                    xlSheet[RowIndex2, colIdx].Style = EpH_StylesUNI.ST_TOTAL;
                                                }
                                                else if (column.ValueType == typeof(DateTime))
                                                {
                                                    colval = "";
                                                    xlSheet[RowIndex2, colIdx].Style = EpH_StylesUNI.ST_TOTAL;
                                                }
                                                else if (column.ValueType == typeof(TimeSpan))
                                                {
                                                    colval = "";
                                                    xlSheet[RowIndex2, colIdx].Style = EpH_StylesUNI.ST_TOTAL;
                                                }
                                                else
                                                {
                                                    xlSheet[RowIndex2, colIdx].Style = EpH_StylesUNI.ST_TOTAL;
                                                }

                                                xlSheet[RowIndex2, colIdx].Value = colval;
                                                colIdx++;
                                            }
                                    #endregion

                                        #region Za PMV - ne koristi se za shell
                                            XLCellRange totalSum = null; ;

                                            // Each range merges columns ROW_FROM to ROW_TO of the
                                            // totals row and writes its label in the first of
                                            // them, over any total already written there.
                                            if (ARGS_INIT.EpH_RANGE_DATA.Count > 0)
                                            {
                                                foreach (EpH_ExcelRange_Data rangeSum in ARGS_INIT.EpH_RANGE_DATA)
                                                {
                                                    totalSum = new XLCellRange(RowIndex2, RowIndex2, rangeSum.ROW_FROM, rangeSum.ROW_TO);

                                                    // Changes the shared ST_TOTAL object itself,
                                                    // clearing its format and aligning it left before it
                                                    // is given to the merged range.
                                                    EpH_StylesUNI.ST_TOTAL.Format = "";
                                                    EpH_StylesUNI.ST_TOTAL.AlignHorz = XLAlignHorzEnum.Left;
                                                    totalSum.Style = EpH_StylesUNI.ST_TOTAL;
                                                    xlSheet.MergedCells.Add(totalSum);
                                                    xlSheet[RowIndex2, rangeSum.ROW_FROM].Value = rangeSum.RANGE_TEXT;
                                                }
                                            }
                                            else
                                            {
                                                // With no ranges, the label "Total :" goes into
                                                // column 0, replacing that column's total.
                                                totalSum = new XLCellRange(RowIndex2, RowIndex2, 0, 0);

                                                EpH_StylesUNI.ST_TOTAL.Format = "";
                                                EpH_StylesUNI.ST_TOTAL.AlignHorz = XLAlignHorzEnum.Left;
                                                totalSum.Style = EpH_StylesUNI.ST_TOTAL;
                                                xlSheet.MergedCells.Add(totalSum);
                                                xlSheet[RowIndex2, 0].Value = "Total :";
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
                                    RowIndex2++;
                                    colIdx = 0;
                                }
                            }
                        }



                        int currentRow;
                        int iii;
                        // Rows 0 up to the one before the table header are each merged across all
                        // exported columns, so the company lines, title and header lines span the
                        // full table width.
                        for (currentRow = 0; currentRow <= (RowIndex_ZaglavljeTabele - 1); ++currentRow)
                        {
                            XLCellRange range = new XLCellRange(currentRow, currentRow, 0, FilteredDataExportedColumns_List.Count - 1);
                            xlSheet.MergedCells.Add(range);
                        }

                        // Company name, address and place come from the active-company settings
                        // and fill rows 0 to 2.
                        xlSheet[0, 0].Value = Setuj.pNazivAktivnogPreduzeca;
                        xlSheet[0, 0].Style = EpH_StylesUNI.ST_HEADER_0;
                        xlSheet[1, 0].Value = Setuj.pAdresaAktivnogPreduzeca;
                        xlSheet[1, 0].Style = EpH_StylesUNI.ST_HEADER_0;
                        xlSheet[2, 0].Value = Setuj.pMestoAktivnogPreduzeca;
                        xlSheet[2, 0].Style = EpH_StylesUNI.ST_HEADER_0;

                        // Row 4 carries the file name, first letter upper-cased, as the report
                        // title.
                        xlSheet[4, 0].Value = EpExtendedMethodes.EpH_ToUpperFirstLetter(EpExportFileName);
                        xlSheet[4, 0].Style = EpH_StylesUNI.ST_HEADER_N;

                        #region Ispis zaglavlja u excel file
                        // Rewinds the cursor to row 5, above the data, to write the extra header
                        // lines; the first line gets its own style.
                        RowIndex2 = RowIndex;

                        if (ARGS_START.EpH_REDOVI_ZAGLAVLJA.Count > 0)
                        {
                            for (iii = 0; iii < ARGS_START.EpH_REDOVI_ZAGLAVLJA.Count; iii++)
                            {
                                xlSheet[RowIndex2, 0].Value = ARGS_START.EpH_REDOVI_ZAGLAVLJA[iii].ToString();
                                xlSheet[RowIndex2, 0].Style = (iii == 0) ? EpH_StylesUNI.ST_HEADER_N1 : EpH_StylesUNI.ST_HEADER_0;
                                RowIndex2++;
                            }
                        }

                        #endregion
                        #region Podesavanje sirine kolona
                            // Widths follow the exported column list by position, matching how the
                            // heading rows index that list.
                            colIdx = 0;

                            foreach (EpH_DGV_Columns_Data col in FilteredDataExportedColumns_List)
                            {
                                xlSheet.Columns[colIdx].Width = col.COLUMN_WIDTH;
                                colIdx++;
                            }

                            #endregion
                    } // PMV 


                    // Print settings go to the first sheet, the only one added: black and white,
                    // two copies, top and bottom margins 1, no side margins, portrait and centred
                    // horizontally.
                    XLPrintSettings xlPrintSettings = xLBook.Sheets[0].PrintSettings;
                    xlPrintSettings.BlackAndWhite = true;
                    xlPrintSettings.Copies = 2;

                    xlPrintSettings.MarginTop = 1;
                    xlPrintSettings.MarginBottom = 1;
                    xlPrintSettings.MarginLeft = 0;
                    xlPrintSettings.MarginRight = 0;

                    xlPrintSettings.Landscape = false;
                    xlPrintSettings.CenterHorizontal = true;

                    // With this flag true the dialog offers only the .xlsx filter and the
                    // extension stays .xlsx.
                    bool fileFormat2010 = true;

                    using (SaveFileDialog saveFileDialog = new SaveFileDialog())
                    {
                        saveFileDialog.InitialDirectory = EpH_ExportToAny.PUTANJA_ZA_EXPORT;
                        // Suggested name is the file name, " - " and the current time as
                        // dd.MM.yyyy HH:mm:ss, with characters the helper finds invalid in a path
                        // replaced by "_".
                        saveFileDialog.FileName = ARGS_START.EpH_FILE_NAME + " - " + EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), "_");
                            string extensionfile = ".xlsx";

                        if (!fileFormat2010)
                        {
                            saveFileDialog.Filter = "Excel|*.xls|Excel 2010|*.xlsx";
                            extensionfile = ".xls";
                        }
                        else { saveFileDialog.Filter = "Excel 2010|*.xlsx"; }

                        #region Showdialog
                            saveFileDialog.FilterIndex = 1;

                            // When the handlers ask for automatic opening, no dialog is shown: the
                            // book is saved as export folder + "\" + suggested name + ".xlsx", the
                            // path is recorded and the file is opened.
                            if (ARGS_START.EpH_OpenExcelAutomatically)
                            {
                                try
                                {
                                    string fajlFullPath = EpH_ExportToAny.PUTANJA_ZA_EXPORT + @"\" + saveFileDialog.FileName + extensionfile;

                                    xLBook.Save(fajlFullPath);

                                   EpH_EXPORTED_FILE_PATH = fajlFullPath;

                                    BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(fajlFullPath);
                                }
                                catch (Exception ex)
                                {
                                    // This exact message text from the save gets the info message
                                    // "6829" instead of the raw error; both branches end the
                                    // export with false.
                                    if (ex.Message == "Failed to create storage file.")
                                    {
                                        PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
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
                                #region saveFileDialog
                                // Only an OK result saves; after OK the dialog's FileName holds
                                // the full path chosen.
                                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                                {
                                try
                                {
                                        xLBook.Save(saveFileDialog.FileName);

                                        EpH_EXPORTED_FILE_PATH = saveFileDialog.FileName;

                                    }
                                catch (Exception ex)
                                {                                    
                                        // Same handling as the automatic branch: the known storage
                                        // message shows "6829", any other error shows its message,
                                        // and both return false.
                                        if (ex.Message == "Failed to create storage file.")
                                        {
                                            PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                                            return false;
                                        }
                                        else
                                        {
                                            PorukaDlg.PrikaziGresku(ex.Message);
                                            return false;
                                        }
                                    }
                                        
                                    // After a successful save the user is asked whether to open
                                    // the file; answering no shows an information message instead.
                                    if (PorukaDlg.PrikaziDialogPitanjeDaNe(BazneFunkcije.dajTextPoruke("6915")) == DialogResult.Yes)
                                    {
                                        BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(saveFileDialog.FileName);
                                    }
                                    else
                                    {
                                        EpMessageBox.Show(BazneFunkcije.dajTextPoruke("4"),
                                                            BazneFunkcije.dajTextPoruke("4389"),
                                                            true, EpMessageBoxType.Information, EpMessageBoxIcon.Information);
                                    }
                                }

                                #endregion                        
                            }
                        #endregion
                    } // Using SaveFileDialog

                    // Reached only when no exception or early return happened, including when the
                    // save dialog was cancelled.
                    bRET_VALUE = true;
                }
                catch (Exception ex)
                {
                    // Any exception not handled above is shown and the method returns false.
                    PorukaDlg.PrikaziGresku(ex.Message);
                }
                finally
                {
                    // Always raised; its first argument is true whenever the export did not reach
                    // success, and the path is empty unless a save succeeded.
                    this.OnEpH_StopExport(new object(), new EpH_StopExportEventArgs(!bRET_VALUE, EpH_EXPORTED_FILE_PATH));
                }

                return bRET_VALUE;
            }

            
        }
    }
}
