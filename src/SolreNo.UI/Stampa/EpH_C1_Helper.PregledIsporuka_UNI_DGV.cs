/*
 * Exports a WinForms DataGridView to an Excel workbook through C1Excel, then lets the user save it
 * and optionally open it. Both export methods build an EpH_C1_StartExportEventArgs with empty
 * inputs and pass it to OnEpH_C1_StartExport. They then read the grid, the sheet and file names,
 * the header lines and the column definitions back from that same object. Each writes a header
 * block (company name, address, place, a title and the caller's lines), a row of column captions,
 * and one sheet row per grid row, styling each cell by its column's value type. Both raise
 * OnEpH_C1_StopExport from a finally block, so a stop notification follows every call, whichever
 * path it leaves by.
 */
using System;
using System.Collections.Generic;
using System.Data;
using BazneKlase;
using BazneKlase.EpUtil;
using C1.C1Excel;
using BibliotekaKlasa;
using Winforms = System.Windows.Forms;
using System.Linq;
using Albeno.Windows.Controls.HubieDialogs;

namespace SolreNo.UI.Stampa
{
    public static partial class EpH_C1_Helper
    {
        //#################################################################################################################################
        #region C1_EXPORT TO EXCEL

        #region EVENTS
        public delegate void EpH_C1_StartExportEventHandler(object sender, EpH_C1_StartExportEventArgs e);
        /// <summary>
        /// Carries the export inputs between OnEpH_C1_StartExport and the export methods. Both
        /// methods construct it with empty values, call the start event with it, and then read DT,
        /// DGV, SHEET_NAME, FILE_NAME, REDOVI_ZAGLAVLJA and COLUMNS_DATA back from the same
        /// instance. So the values present after that call decide what is exported.
        /// </summary>
        public class EpH_C1_StartExportEventArgs : System.EventArgs
        {
            /// <summary>
            /// The list fields start non-null, and the constructor keeps them non-null by
            /// substituting fresh empty lists for null arguments. DT, DS, DGV and DODATNI_PODACI
            /// may stay null.
            /// </summary>
            private DataTable xDT = null;
            private DataSet xDS = null;
            private string xFILE_NAME = "";
            private string xSHEET_NAME = "";
            private List<string> xREDOVI_ZAGLAVLJA = new List<string>();
            private List<EpH_ExcelColumnsData> xCOLUMNS_DATA = new List<EpH_ExcelColumnsData>();
            private Winforms.DataGridView xDGV = null;
            private object[] xDODATNI_PODACI = null;
            private EpH_OutlineLevels xOUTLINE_LEVELS = null;
            public EpH_C1_StartExportEventArgs(DataTable dt, DataSet ds, string file_name, string sheet_name, List<string> redovi_zaglavlja, List<EpH_ExcelColumnsData> cOLUMNS_DATA, Winforms.DataGridView dgv, object[] dODATNI_PODACI, EpH_OutlineLevels outline_levels)
            {
                xDT = dt;
                xDS = ds;
                // A blank or whitespace file name becomes "EXPORT_FILE". EpH_ExportExcel_UNI_DGV
                // uses FILE_NAME both as the title in row 4 and as the start of the suggested save
                // name, so it is not blank there unless a setter changes it later.
                xFILE_NAME = EpExtendedMethodes.EpH_IsNullOrWhiteSpace(file_name) ? "EXPORT_FILE" : file_name;
                // A blank sheet name becomes "SHEET". The export methods' own fallback to
                // "Izvestaj" therefore only takes effect if SHEET_NAME is blanked after
                // construction.
                xSHEET_NAME = EpExtendedMethodes.EpH_IsNullOrWhiteSpace(sheet_name) ? "SHEET" : sheet_name;
                // Non-null lists are passed through EpH_DeepClone rather than stored as given. A
                // null list becomes a new empty list, so later Count checks need no null test.
                xREDOVI_ZAGLAVLJA = redovi_zaglavlja != null ? redovi_zaglavlja.EpH_DeepClone() : new List<string>();
                xCOLUMNS_DATA = cOLUMNS_DATA != null ? cOLUMNS_DATA.EpH_DeepClone() : new List<EpH_ExcelColumnsData>();
                xDGV = dgv;
                xDODATNI_PODACI = dODATNI_PODACI;
                // A null outline level argument becomes an EpH_OutlineLevels built over an empty
                // int list.
                xOUTLINE_LEVELS = outline_levels != null ? outline_levels.EpH_DeepClone() : new EpH_OutlineLevels(new List<int>());
            }

            /// <summary>
            /// Every property has a public setter, which lets code running during
            /// OnEpH_C1_StartExport replace the inputs that the export reads afterwards.
            /// </summary>
            public DataTable DT { get { return xDT; } set { xDT = value; } }
            public DataSet DS { get { return xDS; } set { xDS = value; } }
            public string FILE_NAME { get { return xFILE_NAME; } set { xFILE_NAME = value; } }
            public string SHEET_NAME { get { return xSHEET_NAME; } set { xSHEET_NAME = value; } }
            public List<string> REDOVI_ZAGLAVLJA { get { return xREDOVI_ZAGLAVLJA; } set { xREDOVI_ZAGLAVLJA = value; } }
            public List<EpH_ExcelColumnsData> COLUMNS_DATA { get { return xCOLUMNS_DATA; } set { xCOLUMNS_DATA = value; } }
            public Winforms.DataGridView DGV { get { return xDGV; } set { xDGV = value; } }
            public object[] DODATNI_PODACI { get { return xDODATNI_PODACI; } set { xDODATNI_PODACI = value; } }
            public EpH_OutlineLevels OUTLINE_LEVELS { get { return xOUTLINE_LEVELS; } set { xOUTLINE_LEVELS = value; } }
        }
        public delegate void EpH_C1_StopExportEventHandler(object sender, EpH_C1_StopExportEventArgs e);
        /// <summary>
        /// Carries no data; it only marks the end of an export and is raised from the finally block
        /// of both export methods.
        /// </summary>
        public class EpH_C1_StopExportEventArgs : System.EventArgs
        {
            public EpH_C1_StopExportEventArgs()
            {

            }
        }
        #endregion EVENTS

        public static partial class EpH_ExportToExcel
        {
            /// <summary>
            /// Export to Excel, pregled isporuka (LP)
            /// </summary>
            /// <returns></returns>
            public static bool EpH_PregledIsporuka_LP()
            {
                // Exports the grid in args.DGV into one sheet: header lines in rows 0 to 8, column
                // captions in row 9 and grid rows from row 10. Returns true once the method gets
                // past the save dialog, including when the user cancels it. Returns false when DT
                // is missing or empty, when a cell or the save fails, or when any other exception
                // reaches the outer catch.
                bool xFUNC_RESULT = false;
                try
                {
                    // Starts with every input empty; OnEpH_C1_StartExport runs with this object,
                    // and everything below reads its inputs from args after that call.
                    EpH_C1_StartExportEventArgs args = new EpH_C1_StartExportEventArgs(null, null, "", "", new List<string>(), new List<EpH_ExcelColumnsData>(), null, null, null);
                    OnEpH_C1_StartExport(new object(), args);

                    DataView dv = null;
                    // A null DT, or one with zero rows, stops the export with message 5719 before
                    // any workbook is created, and the finally block still raises the stop event.
                    // The rows written later come from args.DGV, not from DT, so here DT only has
                    // to be present and non-empty.
                    if (args.DT == null)
                    {
                        PorukaDlg.PrikaziGresku(GetTekstPoruke(5719));
                        return false;
                    }
                    if (args.DT.Rows.Count <= 0)
                    {
                        PorukaDlg.PrikaziGresku(GetTekstPoruke(5719));
                        return false;
                    }
                    else
                    {
                        dv = args.DT.DefaultView;
                    }

                    XLStyle EPH_XL_BOLD_W_BG_BLUE = null
                          , EPH_XL_NORMAL_W_BG_WHITE = null
                          , EPH_XL_BOLD_W_BG_GREEN = null;

                    XLStyle EPH_XL_BOLD_W_BG_BLUE_T = null
                          , EPH_XL_NORMAL_W_BG_WHITE_T = null
                          , EPH_XL_BOLD_W_BG_GREEN_T = null;

                    XLStyle EPH_XL_BOLD_W_BG_BLUE_N = null
                          , EPH_XL_NORMAL_W_BG_WHITE_N = null
                          , EPH_XL_BOLD_W_BG_GREEN_N = null;

                    // HEADERI DATOTEKE I SHEET-a
                    EpH_XLStyles.EpH_XLStyleHeader EPH_XL_HEADER = null, EPH_XL_HEADER_D = null, EPH_XL_HEADER_XS = null, EPH_XL_HEADER_XXS = null;

                    // TOTALI
                    EpH_XLStyles.EpH_XLStyleTotal EPH_XL_TOTAL_BASIC = null;
                    EpH_XLStyles.EpH_XLStyleTotal EPH_XL_TOTAL_INT = null;
                    EpH_XLStyles.EpH_XLStyleTotal EPH_XL_TOTAL_DEC = null;

                    // OSTALI STILOVI
                    XLStyle EPH_XL_BOLD_ROW_TOP_BORDER = null;

                    // PROCENTI
                    XLStyle EPH_XL_BOLD_W_BG_BLUE_P = null
                          , EPH_XL_NORMAL_W_BG_WHITE_P = null
                          , EPH_XL_BOLD_W_BG_GREEN_P = null;

                    XLStyle EPH_XL_BOLD_W_BG_BLUE_C = null
                          , EPH_XL_NORMAL_W_BG_WHITE_C = null
                          , EPH_XL_BOLD_W_BG_GREEN_C = null;

                    // INICIJALIZACIJA FORMATIRANJA UZ INPUT BOJA
                    System.Drawing.Color EPH_CLR_DEFAULT_BLUE = System.Drawing.ColorTranslator.FromHtml("#C5EFF7");
                    System.Drawing.Color EPH_CLR_DEFAULT_BLACK = System.Drawing.Color.Black;
                    System.Drawing.Color EPH_CLR_DEFAULT_GREEN = System.Drawing.ColorTranslator.FromHtml("#C8F7C5");
                    System.Drawing.Color EPH_CLR_DEFAULT_VICE = System.Windows.Forms.ControlPaint.LightLight(System.Drawing.ColorTranslator.FromHtml("#4ECDC4"));

                    // Sheets.Clear empties the new book so that the sheet added further down is
                    // its only sheet.
                    C1.C1Excel.C1XLBook EP_BOOK = new C1.C1Excel.C1XLBook();
                    EP_BOOK.Sheets.Clear();

                    // Three style families share the blue, white and green scheme and differ by
                    // number format. "#,##0.00" gives two decimals with group separators (1234.5
                    // shows as 1,234.50 under an English locale), "" is plain text and "#" is a
                    // whole number. Each style is created against EP_BOOK, the workbook whose
                    // cells use it.
                    EPH_XL_BOLD_W_BG_BLUE = new EpH_XLStyles.EpH_XLStyleBold(EP_BOOK, "#,##0.00", EPH_CLR_DEFAULT_BLUE);
                    EPH_XL_NORMAL_W_BG_WHITE = new EpH_XLStyles.EpH_XLStyleNormal(EP_BOOK, "#,##0.00");
                    EPH_XL_BOLD_W_BG_GREEN = new EpH_XLStyles.EpH_XLStyleBold(EP_BOOK, "#,##0.00", EPH_CLR_DEFAULT_GREEN);

                    EPH_XL_BOLD_W_BG_BLUE_T = new EpH_XLStyles.EpH_XLStyleBold(EP_BOOK, "", EPH_CLR_DEFAULT_BLUE);
                    EPH_XL_NORMAL_W_BG_WHITE_T = new EpH_XLStyles.EpH_XLStyleNormal(EP_BOOK, "");
                    EPH_XL_BOLD_W_BG_GREEN_T = new EpH_XLStyles.EpH_XLStyleBold(EP_BOOK, "", EPH_CLR_DEFAULT_GREEN);

                    EPH_XL_BOLD_W_BG_BLUE_N = new EpH_XLStyles.EpH_XLStyleBold(EP_BOOK, "#", EPH_CLR_DEFAULT_BLUE);
                    EPH_XL_NORMAL_W_BG_WHITE_N = new EpH_XLStyles.EpH_XLStyleNormal(EP_BOOK, "#");
                    EPH_XL_BOLD_W_BG_GREEN_N = new EpH_XLStyles.EpH_XLStyleBold(EP_BOOK, "#", EPH_CLR_DEFAULT_GREEN);

                    // EPH_XL_HEADER uses the light tint; the others take 12, 8 and 7.5 as their
                    // constructor argument. _D (12) styles the title, _XS (8) the first sub-header
                    // line, and _XXS (7.5) the company lines and remaining sub-header lines, left
                    // aligned.
                    EPH_XL_HEADER = new EpH_XLStyles.EpH_XLStyleHeader(EP_BOOK, EPH_CLR_DEFAULT_VICE);
                    EPH_XL_HEADER_D = new EpH_XLStyles.EpH_XLStyleHeader(EP_BOOK, 12f);
                    EPH_XL_HEADER_XS = new EpH_XLStyles.EpH_XLStyleHeader(EP_BOOK, 8f);
                    EPH_XL_HEADER_XXS = new EpH_XLStyles.EpH_XLStyleHeader(EP_BOOK, 7.5f);
                    EPH_XL_HEADER_XXS.AlignHorz = XLAlignHorzEnum.Left;

                    EPH_XL_TOTAL_BASIC = new EpH_XLStyles.EpH_XLStyleTotal(EP_BOOK, EPH_CLR_DEFAULT_VICE);
                    EPH_XL_TOTAL_INT = new EpH_XLStyles.EpH_XLStyleTotal(EP_BOOK, EPH_CLR_DEFAULT_VICE);
                    EPH_XL_TOTAL_DEC = new EpH_XLStyles.EpH_XLStyleTotal(EP_BOOK, EPH_CLR_DEFAULT_VICE);

                    // The total styles share one fill; the integer variant uses "#" and the
                    // decimal one "#,##0.00", both right aligned.
                    EPH_XL_TOTAL_INT.Format = "#";
                    EPH_XL_TOTAL_INT.AlignHorz = XLAlignHorzEnum.Right;

                    EPH_XL_TOTAL_DEC.Format = "#,##0.00";
                    EPH_XL_TOTAL_DEC.AlignHorz = XLAlignHorzEnum.Right;

                    EPH_XL_BOLD_ROW_TOP_BORDER = new EpH_XLStyles.EpH_XLStyleBold(EP_BOOK, "", System.Drawing.Color.Empty);
                    EPH_XL_BOLD_ROW_TOP_BORDER.AlignHorz = XLAlignHorzEnum.Left;
                    EPH_XL_BOLD_ROW_TOP_BORDER.AlignVert = XLAlignVertEnum.Top;
                    EPH_XL_BOLD_ROW_TOP_BORDER.BorderBottom = XLLineStyleEnum.Double;

                    // Percentage styles: the % in the format makes Excel show the value multiplied
                    // by 100, so 0.125 displays as 12.50%.
                    EPH_XL_BOLD_W_BG_BLUE_P = new EpH_XLStyles.EpH_XLStyleBold(EP_BOOK, "#,##0.00%", EPH_CLR_DEFAULT_BLUE);
                    EPH_XL_NORMAL_W_BG_WHITE_P = new EpH_XLStyles.EpH_XLStyleNormal(EP_BOOK, "#,##0.00%");
                    EPH_XL_BOLD_W_BG_GREEN_P = new EpH_XLStyles.EpH_XLStyleBold(EP_BOOK, "#,##0.00%", EPH_CLR_DEFAULT_GREEN);

                    // Text styles that differ from the _T set only by centred alignment; the white
                    // and blue ones are the ones picked for date columns.
                    EPH_XL_BOLD_W_BG_BLUE_C = new EpH_XLStyles.EpH_XLStyleBold(EP_BOOK, "", EPH_CLR_DEFAULT_BLUE);
                    EPH_XL_BOLD_W_BG_BLUE_C.AlignHorz = XLAlignHorzEnum.Center;
                    EPH_XL_NORMAL_W_BG_WHITE_C = new EpH_XLStyles.EpH_XLStyleNormal(EP_BOOK, "");
                    EPH_XL_NORMAL_W_BG_WHITE_C.AlignHorz = XLAlignHorzEnum.Center;
                    EPH_XL_BOLD_W_BG_GREEN_C = new EpH_XLStyles.EpH_XLStyleBold(EP_BOOK, "", EPH_CLR_DEFAULT_GREEN);
                    EPH_XL_BOLD_W_BG_GREEN_C.AlignHorz = XLAlignHorzEnum.Center;

                    // Column definitions supply the caption text, width and grid index for the
                    // caption row; when empty, the branch below fills this list from the grid.
                    List<EpH_ExcelColumnsData> lstColumnsData = args.COLUMNS_DATA.EpH_DeepClone();

                    // inicijalno podesavanje
                    string report_title = "";
                    // header_rows is the index of the caption row: rows 0 to 8 hold the page
                    // header and data starts at header_rows + 1.
                    int header_rows = 9;
                    int startCol = 0;
                    int dataColCount = 2;

                    #region AUTOMATSKO KOLIČINO
                    // With no caller-supplied columns, adds one entry per visible grid column in
                    // Columns collection order. The data loop also skips invisible cells in column
                    // order, so captions line up with the data columns.
                    if (lstColumnsData.Count == 0)
                    {
                        // kolone nisu definisane onda formiraj automatski
                        if (args.DGV != null)
                        {
                            foreach (Winforms.DataGridViewColumn item in args.DGV.Columns)
                            {
                                if (!item.Visible)
                                    continue;
                                // The Excel width is the grid column's pixel width times 15, so a
                                // 100 pixel column becomes 1500. The last argument keeps the grid
                                // column index for GetHeaderStyle.
                                lstColumnsData.Add(new EpH_ExcelColumnsData(item.HeaderText.ToString(), item.Width * 15, null, item.Index));
                                startCol++;
                            }
                        }
                    } 
                    #endregion AUTOMATSKO KOLIČINO                                       

                    // SHEET_NAME becomes both the untruncated title in row 4 and the sheet name.
                    // Excel limits sheet names to 31 characters, so the sheet name is cut to its
                    // first 30; a 45 character name keeps only its first 30.
                    string sheet_name = EpExtendedMethodes.EpH_IsNullOrWhiteSpace(args.SHEET_NAME) ? "Izvestaj" : args.SHEET_NAME;
                    report_title = sheet_name;

                    if (sheet_name.Length > 30)
                    {
                        sheet_name = sheet_name.Substring(0, 30);
                    }
                    XLSheet sheet = EP_BOOK.Sheets.Add(sheet_name);

                    sheet.DefaultColumnWidth = 2000;

                    #region SVE VRSTE TABLICA                                                           
                    // These resets repeat the initial values and discard the count the automatic
                    // column branch left in startCol, because from here on startCol tracks the
                    // current output column.
                    header_rows = 9;
                    startCol = 0;

                    // Data starts one row below the caption row, at row 10.
                    int row = header_rows + 1;
                    // Summary rows of outline groups sit above their detail rows, and summary
                    // columns to the right of theirs.
                    sheet.OutlinesBelow = false;
                    sheet.OutlinesRight = true;

                    object VALUE_BIND = null;
                    // JEL_TOTAL_3 is never changed in this method, so every cell gets the white
                    // normal style of its type rather than the bold blue one.
                    int JEL_TOTAL_3 = 0;

                    // args.DGV is required here; a null grid raises an exception that the outer
                    // catch reports, and the method then returns false. Each grid row becomes one
                    // sheet row.
                    foreach (Winforms.DataGridViewRow dgvItem in args.DGV.Rows)
                    {
                        #region RECORDS
                        // Cells are visited in column index order, and startCol advances only for
                        // visible cells, so sheet columns are packed with no gaps where hidden
                        // columns were.
                        foreach (Winforms.DataGridViewCell dgvColumn in dgvItem.Cells)
                        {
                            try
                            {
                                // IZOSTAVI NEVIDLJIVE KOLONE
                                if (!dgvColumn.Visible)
                                    continue;

                                // The formatted text is the default value; the type branches below
                                // replace it with a converted number or with date text.
                                VALUE_BIND = dgvItem.Cells[dgvColumn.OwningColumn.Name].FormattedValue.ToString();

                                #region COLUMN FORMATTING     

                                // The branch is chosen by the cell's ValueType. Converting
                                // FormattedValue back with AspExt makes Excel store a number
                                // rather than the text shown in the grid. Int16, int and long all
                                // use the "#" styles.
                                if (dgvColumn.ValueType == typeof(Int16))
                                {
                                    VALUE_BIND = AspExt.AspToInt16(dgvItem.Cells[dgvColumn.OwningColumn.Name].FormattedValue);
                                    sheet[row, startCol].Style = JEL_TOTAL_3 == 0 ? EPH_XL_NORMAL_W_BG_WHITE_N : EPH_XL_BOLD_W_BG_BLUE_N;
                                }
                                else if (dgvColumn.ValueType == typeof(int))
                                {
                                    VALUE_BIND = AspExt.AspToInt32(dgvItem.Cells[dgvColumn.OwningColumn.Name].FormattedValue);
                                    sheet[row, startCol].Style = JEL_TOTAL_3 == 0 ? EPH_XL_NORMAL_W_BG_WHITE_N : EPH_XL_BOLD_W_BG_BLUE_N;
                                }
                                else if (dgvColumn.ValueType == typeof(long))
                                {
                                    VALUE_BIND = AspExt.AspToInt64(dgvItem.Cells[dgvColumn.OwningColumn.Name].FormattedValue);
                                    sheet[row, startCol].Style = JEL_TOTAL_3 == 0 ? EPH_XL_NORMAL_W_BG_WHITE_N : EPH_XL_BOLD_W_BG_BLUE_N;
                                }
                                else if (dgvColumn.ValueType == typeof(DateTime))
                                {
                                    DateTime iVal = AspExt.AspToDateTime(dgvItem.Cells[dgvColumn.OwningColumn.Name].FormattedValue);
                                    // Dates before year 1900 become an empty string, all others
                                    // dd.MM.yyyy text; 15 March 2021 becomes "15.03.2021". The
                                    // stored value is text, not an Excel date.
                                    VALUE_BIND = iVal.Date.Year < 1900 ? "" : iVal.Date.ToString("dd.MM.yyyy");
                                    sheet[row, startCol].Style = JEL_TOTAL_3 == 0 ? EPH_XL_NORMAL_W_BG_WHITE_C : EPH_XL_BOLD_W_BG_BLUE_C;
                                }
                                else if (dgvColumn.ValueType == typeof(decimal))
                                {
                                    // Decimal values use the two-decimal styles.
                                    VALUE_BIND = AspExt.AspToDecimal(dgvItem.Cells[dgvColumn.OwningColumn.Name].FormattedValue);
                                    sheet[row, startCol].Style = JEL_TOTAL_3 == 0 ? EPH_XL_NORMAL_W_BG_WHITE : EPH_XL_BOLD_W_BG_BLUE;
                                }
                                else
                                {
                                    // Every other type, strings included, keeps the formatted text
                                    // and the plain text style.
                                    sheet[row, startCol].Style = JEL_TOTAL_3 == 0 ? EPH_XL_NORMAL_W_BG_WHITE_T : EPH_XL_BOLD_W_BG_BLUE_T;
                                }

                                #endregion COLUMN FORMATTING

                                sheet[row, startCol].Value = VALUE_BIND;
                                startCol++;
                            }
                            catch (Exception ex)
                            {
                                // A failure on any cell stops the whole export with an error
                                // message. Nothing has been saved yet, and the finally block still
                                // raises the stop event.
                                PorukaDlg.PrikaziGresku(ex.Message);
                                return false;
                            }
                        }
                        #endregion RECORDS
                        row++;
                        startCol = 0;
                    }
                    #endregion SVE VRSTE TABLICA    

                    #region TOTALI                    
                    row++;
                    startCol = 0;

                    // Merges each header row 0 to 8 across as many columns as lstColumnsData
                    // holds, so a header line spans the table; with five columns, each row is
                    // merged over columns 0 to 4.
                    for (int iRow = 0; iRow < header_rows; iRow++)
                    {
                        XLCellRange headerRange = new XLCellRange(iRow, iRow, 0, lstColumnsData.Count - 1);
                        sheet.MergedCells.Add(headerRange);
                    }

                    #endregion TOTALI

                    #region GENERAL STYLES
                    // Company name, address and place come from Setuj and fill rows 0 to 2; row 3
                    // stays empty.
                    sheet[0, 0].Value = Setuj.pNazivAktivnogPreduzeca;
                    sheet[0, 0].Style = EPH_XL_HEADER_XXS;

                    sheet[1, 0].Value = Setuj.pAdresaAktivnogPreduzeca;
                    sheet[1, 0].Style = EPH_XL_HEADER_XXS;

                    sheet[2, 0].Value = Setuj.pMestoAktivnogPreduzeca;
                    sheet[2, 0].Style = EPH_XL_HEADER_XXS;

                    // Row 4 holds the report title: the full, untruncated sheet name passed
                    // through EpH_ToUpperFirstLetter.
                    sheet[4, 0].Value = report_title.EpH_ToUpperFirstLetter();
                    sheet[4, 0].Style = EPH_XL_HEADER_D;

                    // Rows 5 to 8 take REDOVI_ZAGLAVLJA[0] to [3], so the list needs at least four
                    // entries. With fewer, the indexer throws, and the outer catch shows the error
                    // and returns false before the save dialog appears.
                    sheet[5, 0].Value = args.REDOVI_ZAGLAVLJA[0].ToString();
                    sheet[5, 0].Style = EPH_XL_HEADER_XS;

                    sheet[6, 0].Value = args.REDOVI_ZAGLAVLJA[1].ToString();
                    sheet[6, 0].Style = EPH_XL_HEADER_XXS;

                    sheet[7, 0].Value = args.REDOVI_ZAGLAVLJA[2].ToString();
                    sheet[7, 0].Style = EPH_XL_HEADER_XXS;

                    sheet[8, 0].Value = args.REDOVI_ZAGLAVLJA[3].ToString();
                    sheet[8, 0].Style = EPH_XL_HEADER_XXS;

                    startCol = 0;

                    sheet.Rows[header_rows].Height = 680;

                    XLStyle eph_xl_style = null;
                    foreach (EpH_ExcelColumnsData item in lstColumnsData)
                    {
                        // Each caption cell gets the style GetHeaderStyle returns for that
                        // column's grid index, and its sheet column gets the entry's ColumnWidth.
                        // Captions go into consecutive columns from 0, matching how the data cells
                        // were packed.
                        eph_xl_style = GetHeaderStyle(item.ColumnIndex, EP_BOOK);

                        sheet[header_rows, startCol].Value = item.ColumnHeader;
                        sheet[header_rows, startCol].Style = eph_xl_style;

                        sheet.Columns[startCol].Width = item.ColumnWidth;

                        startCol++;
                    }
                    #endregion GENERAL STYLES

                    #region EXPORT AND PRINTING SETTINGS                   
                    // Page setup: black and white, two copies, top and bottom margins of 1, no
                    // side margins, centred horizontally, portrait.
                    XLPrintSettings printSettings = sheet.PrintSettings;
                    printSettings.BlackAndWhite = true;
                    printSettings.Copies = 2;
                    printSettings.MarginTop = 1;
                    printSettings.MarginBottom = 1;
                    printSettings.MarginLeft = 0;
                    printSettings.MarginRight = 0;
                    printSettings.CenterHorizontal = true;

                    // EH_XLS_MODE_IS_A4 is true here, so the dialog offers only the .xlsx filter.
                    bool EH_XLS_MODE_IS_A4 = true;
                    printSettings.Landscape = false;
                    #endregion EXPORT AND PRINTING SETTINGS    
                    
                    #region SAVE AND OPEN DIALOG
                    using (var svf = new Winforms.SaveFileDialog())
                    {
                        svf.InitialDirectory = Convert.ToString(System.Environment.SpecialFolder.Personal);
                        // The suggested name is the sheet name, " - " and the current time. The
                        // time contains colons, which Windows file names do not allow, so it goes
                        // through EpH_RemoveInvalidFilePathCharacters with "_" as the replacement.
                        svf.FileName = sheet_name + " - " + EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), "_");
                        if (!EH_XLS_MODE_IS_A4)
                        {
                            svf.Filter = "Excel|*.xls|Excel 2010|*.xlsx";
                        }
                        else
                        {
                            svf.Filter = "Excel 2010|*.xlsx";
                        }

                        svf.FilterIndex = 1;
                        // Cancelling the dialog skips saving and the follow-up question, yet the
                        // method still sets its result to true.
                        if (svf.ShowDialog() == Winforms.DialogResult.OK)
                        {
                            try
                            {
                                EP_BOOK.Save(svf.FileName);
                            }
                            catch (Exception ex)
                            {
                                // The save error is recognised by its exact message text. "Failed
                                // to create storage file." gets informational message 6829, and
                                // any other error shows its own message; both return false.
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

                            // After a successful save, a yes or no question (message 6915) decides
                            // whether EpH_OtvoriDokument opens the saved file; answering no shows
                            // an EpMessageBox with texts 4 and 4389.
                            if (PorukaDlg.PrikaziDialogPitanjeDaNe(BazneFunkcije.dajTextPoruke("6915")) == Winforms.DialogResult.Yes)
                            {
                                BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(svf.FileName);
                            }
                            else
                            {
                                EpMessageBox.Show(BazneFunkcije.dajTextPoruke("4"), BazneFunkcije.dajTextPoruke("4389"), true, EpMessageBoxType.Ok, EpMessageBoxIcon.Information);
                            }

                        }

                    }
                    #endregion SAVE AND OPEN DIALOG

                    xFUNC_RESULT = true;
                }
                catch (Exception ex)
                {
                    PorukaDlg.PrikaziGresku(ex.Message);
                }
                finally
                {
                    // Runs on every exit, including the early returns for missing data or a failed
                    // cell or save, so each call produces exactly one stop event.
                    OnEpH_C1_StopExport(new object(), new EpH_C1_StopExportEventArgs());
                }

                return xFUNC_RESULT;
            }

            /// <summary>
            /// Export to Excel, universal function
            /// </summary>
            /// <returns></returns>
            public static bool EpH_ExportExcel_UNI_DGV()
            {
                // Exports args.DGV under a header of variable height: company lines, a title from
                // FILE_NAME, every REDOVI_ZAGLAVLJA line, one free row, the caption row and then
                // the grid rows. Unlike EpH_PregledIsporuka_LP it does not check DT, accepts any
                // number of header lines and handles bool columns. Its result is true once past
                // the save dialog and false on a failed cell, a failed save or a caught exception.
                bool xFUNC_RESULT = false;
                try
                {
                    C1XLBook book = new C1XLBook();
                    book.Sheets.Clear();

                    // #################################### GENERIȆKI STILOVI ######################################     
                    EpH_C1_StartExportEventArgs args = new EpH_C1_StartExportEventArgs(null, null, "", "", new List<string>(), new List<EpH_ExcelColumnsData>(), null, null, null);
                    OnEpH_C1_StartExport(new object(), args);
                    
                    // EpH_StylesUNI.GetStylesUNI receives this book before any EpH_StylesUNI.ST_*
                    // style is assigned to a cell below.
                    EpH_StylesUNI.GetStylesUNI(book);
                    // ####################################################################################################
                    
                    #region SVE VRSTE DGV TABELA            
                    if (args.DGV != null)
                    {
                        #region inicijalno podesavanje

                        // Column definitions for captions and widths; when empty, they are filled
                        // from the visible grid columns further down.
                        List<EpH_ExcelColumnsData> lstColumnsData = args.COLUMNS_DATA.EpH_DeepClone();

                        string sheet_name = "";
                        // Rows 0 to 4 hold the company lines and the title, and the
                        // REDOVI_ZAGLAVLJA lines start at row 5. After them comes one free row,
                        // then the caption row at mete_startRow, then data. With three header
                        // lines, load_statistics is 4, mete_startRow is 9 and data starts at row
                        // 10; with none, captions sit in row 6 and data starts at row 7.
                        int header_rows = 5;
                        int load_statistics = args.REDOVI_ZAGLAVLJA.Count + 1;
                        int mete_startRow = header_rows + load_statistics;

                        int startRow = mete_startRow + 1;
                        int startCol = 0;
                        #endregion inicijalno podesavanje

                        sheet_name = EpExtendedMethodes.EpH_IsNullOrWhiteSpace(args.SHEET_NAME) ? "Izvestaj" : args.SHEET_NAME;
                        // FILE_NAME, not the sheet name, becomes the title in row 4 and the start
                        // of the suggested file name.
                        string file_name = args.FILE_NAME;

                        // The sheet name is cut to 30 characters to stay within Excel's sheet name
                        // limit.
                        if (sheet_name.Length > 30)
                        {
                            sheet_name = sheet_name.Substring(0, 30);
                        }
                        XLSheet sheet = book.Sheets.Add(sheet_name);

                        sheet.DefaultColumnWidth = 2000;

                        sheet.OutlinesBelow = false;
                        sheet.OutlinesRight = true;

                        #region AUTOMATSKO KOLIČINO
                        // With no caller-supplied columns, adds one entry per visible grid column
                        // in Columns collection order, each 15 times the pixel width, matching the
                        // order in which visible cells are written.
                        if (lstColumnsData.Count == 0)
                        {
                            // kolone nisu definisane onda formiraj automatski
                            if (args.DGV != null)
                            {
                                foreach (Winforms.DataGridViewColumn item in args.DGV.Columns)
                                {
                                    if (!item.Visible)
                                        continue;

                                    lstColumnsData.Add(new EpH_ExcelColumnsData(item.HeaderText.ToString(), item.Width * 15, null, item.Index));
                                    startCol++;
                                }
                            }
                        }
                        #endregion AUTOMATSKO KOLIČINO                                       

                        // row starts at the first data row; col is the output column and goes back
                        // to 0 after each grid row.
                        int row = startRow;
                        int col = 0;

                        #region EXPORT DGV REDOVA U C1 EXCEL

                        object VALUE_BIND = null;
                        // JEL_TOTAL_OD stays false in this method, so every branch that tests it
                        // picks the regular style.
                        bool JEL_TOTAL_OD = false;

                        foreach (Winforms.DataGridViewRow dgvItem in args.DGV.Rows)
                        {
                            #region RECORDS BODY
                            foreach (Winforms.DataGridViewCell dgvColumn in dgvItem.Cells)
                            {
                                try
                                {
                                    // IZOSTAVI NEVIDLJIVE KOLONE
                                    if (!dgvColumn.Visible)
                                        continue;

                                    VALUE_BIND = dgvItem.Cells[dgvColumn.OwningColumn.Name].FormattedValue.ToString();

                                    #region COLUMN FORMATTING     
                                    // u slucaju da imamo bool
                                    if (dgvColumn.OwningColumn.DefaultCellStyle.Tag != null)
                                    {
                                        // A column whose DefaultCellStyle.Tag is set is handled
                                        // only here, before ValueType is looked at. An
                                        // EpDataTypes.BOOLEAN tag writes the raw FormattedValue
                                        // with the centred text style. Any other Tag value leaves
                                        // the formatted text in the cell and assigns no style.
                                        if (dgvColumn.OwningColumn.DefaultCellStyle.Tag is EpDataTypes)
                                        {
                                            EpDataTypes EPTAG = (EpDataTypes)dgvColumn.OwningColumn.DefaultCellStyle.Tag;

                                            if (EPTAG == EpDataTypes.BOOLEAN)
                                            {
                                                VALUE_BIND = dgvItem.Cells[dgvColumn.OwningColumn.Name].FormattedValue;
                                                sheet[row, col].Style = (JEL_TOTAL_OD) ? EpH_StylesUNI.ST_BOLD_TEXT_CENTER : EpH_StylesUNI.ST_REGULAR_TEXT_CENTER;
                                            }
                                        }
                                    }
                                    // proveri ostale
                                    else if (dgvColumn.ValueType == typeof(Int16))
                                    {
                                        // Int16, int and long values are converted from
                                        // FormattedValue so Excel stores numbers, styled with the
                                        // ST_*_N styles.
                                        VALUE_BIND = AspExt.AspToInt16(dgvItem.Cells[dgvColumn.OwningColumn.Name].FormattedValue);
                                        sheet[row, col].Style = (JEL_TOTAL_OD) ? EpH_StylesUNI.ST_BOLD_N : EpH_StylesUNI.ST_REGULAR_N;
                                    }
                                    else if (dgvColumn.ValueType == typeof(int))
                                    {
                                        VALUE_BIND = AspExt.AspToInt32(dgvItem.Cells[dgvColumn.OwningColumn.Name].FormattedValue);
                                        sheet[row, col].Style = (JEL_TOTAL_OD) ? EpH_StylesUNI.ST_BOLD_N : EpH_StylesUNI.ST_REGULAR_N;
                                    }
                                    else if (dgvColumn.ValueType == typeof(long))
                                    {
                                        VALUE_BIND = AspExt.AspToInt64(dgvItem.Cells[dgvColumn.OwningColumn.Name].FormattedValue);
                                        sheet[row, col].Style = (JEL_TOTAL_OD) ? EpH_StylesUNI.ST_BOLD_N : EpH_StylesUNI.ST_REGULAR_N;
                                    }
                                    else if (dgvColumn.ValueType == typeof(DateTime))
                                    {
                                        // A date in year 1899 or earlier, such as
                                        // DateTime.MinValue (year 1), is written as an empty
                                        // string; later dates become dd.MM.yyyy text in the
                                        // centred style.
                                        DateTime iVal = AspExt.AspToDateTime(dgvItem.Cells[dgvColumn.OwningColumn.Name].FormattedValue);
                                        VALUE_BIND = iVal.Date.Year < 1900 ? "" : iVal.Date.ToString("dd.MM.yyyy");
                                        sheet[row, col].Style = (JEL_TOTAL_OD) ? EpH_StylesUNI.ST_BOLD_TEXT_CENTER : EpH_StylesUNI.ST_REGULAR_TEXT_CENTER;
                                    }
                                    else if (dgvColumn.ValueType == typeof(decimal))
                                    {
                                        // Decimals are stored as numbers with the decimal styles.
                                        VALUE_BIND = AspExt.AspToDecimal(dgvItem.Cells[dgvColumn.OwningColumn.Name].FormattedValue);
                                        sheet[row, col].Style = (JEL_TOTAL_OD) ? EpH_StylesUNI.ST_BOLD_DECIMAL : EpH_StylesUNI.ST_REGULAR_DECIMAL;
                                    }
                                    else if (dgvColumn.ValueType == typeof(bool))
                                    {
                                        // bool columns without a Tag become CHECK_MARK when true
                                        // and an empty string when false, always styled with
                                        // ST_CHECK_MARK whatever JEL_TOTAL_OD holds.
                                        bool iVal = AspExt.AspToBoolean(dgvItem.Cells[dgvColumn.OwningColumn.Name].FormattedValue);
                                        VALUE_BIND = AspExt.AspToBoolean(iVal) ? CHECK_MARK : "";

                                        sheet[row, col].Style = EpH_StylesUNI.ST_CHECK_MARK;
                                    }
                                    else
                                    {
                                        // Every other type keeps the formatted text with the text
                                        // style.
                                        sheet[row, col].Style = (JEL_TOTAL_OD) ? EpH_StylesUNI.ST_BOLD_T : EpH_StylesUNI.ST_REGULAR_T;
                                    }

                                    #endregion COLUMN FORMATTING

                                    sheet[row, col].Value = VALUE_BIND;

                                    col++;
                                }
                                catch (Exception ex)
                                {
                                    // A failure on any cell stops the export with an error message
                                    // before anything is saved; the stop event is still raised.
                                    PorukaDlg.PrikaziGresku(ex.Message);
                                    return false;
                                }
                            }
                            #endregion RECORDS BODY

                            row++;
                            col = 0;
                        }
                        #endregion EXPORT DGV REDOVA U C1 EXCEL

                        #region TOTALI                    
                        row++;
                        col = 0;

                        #region HEADERS

                        // Merges every row above the caption row, 0 to mete_startRow - 1, across
                        // all exported columns. This covers the free row and every
                        // REDOVI_ZAGLAVLJA row, however many there are.
                        for (int iRow = 0; iRow < mete_startRow; iRow++)
                        {
                            XLCellRange headerRange = new XLCellRange(iRow, iRow, 0, lstColumnsData.Count - 1);
                            sheet.MergedCells.Add(headerRange);
                        }

                        #endregion HEADERS
                        #endregion TOTALI

                        #region GENERAL STYLES
                        // Rows 0 to 2 hold company name, address and place from Setuj; row 3 stays
                        // empty.
                        sheet[0, 0].Value = Setuj.pNazivAktivnogPreduzeca;
                        sheet[0, 0].Style = EpH_StylesUNI.ST_HEADER_0;

                        sheet[1, 0].Value = Setuj.pAdresaAktivnogPreduzeca;
                        sheet[1, 0].Style = EpH_StylesUNI.ST_HEADER_0;

                        sheet[2, 0].Value = Setuj.pMestoAktivnogPreduzeca;
                        sheet[2, 0].Style = EpH_StylesUNI.ST_HEADER_0;

                        sheet[4, 0].Value = file_name.EpH_ToUpperFirstLetter();
                        sheet[4, 0].Style = EpH_StylesUNI.ST_HEADER_N;

                        // Header lines fill consecutive rows from row 5: the first uses
                        // ST_HEADER_N1 and the rest ST_HEADER_0. With lines A, B and C, A lands at
                        // row 5 and B and C at rows 6 and 7, leaving row 8 free above the captions
                        // at row 9.
                        int hedrRow = header_rows;
                        if (args.REDOVI_ZAGLAVLJA.Count > 0)
                        {
                            for (int iTitleRow = 0; iTitleRow < args.REDOVI_ZAGLAVLJA.Count; iTitleRow++)
                            {
                                sheet[hedrRow, 0].Value = args.REDOVI_ZAGLAVLJA[iTitleRow].ToString();
                                sheet[hedrRow, 0].Style = iTitleRow == 0 ? EpH_StylesUNI.ST_HEADER_N1 : EpH_StylesUNI.ST_HEADER_0;
                                hedrRow++;
                            }
                        }

                        col = 0;

                        // The caption row sits at mete_startRow, so its position moves with the
                        // number of header lines; its height is fixed at 440.
                        sheet.Rows[mete_startRow].Height = 440;

                        foreach (EpH_ExcelColumnsData item in lstColumnsData)
                        {
                            // Each caption takes the style GetHeaderStyle gives for its grid
                            // column index, and its column takes the entry's width, filling
                            // columns from 0 in list order.
                            XLStyle EP_TOTAL_STYLE = EpH_C1_Helper.GetHeaderStyle(item.ColumnIndex, book);

                            sheet[mete_startRow, col].Value = item.ColumnHeader;
                            sheet[mete_startRow, col].Style = EP_TOTAL_STYLE;

                            sheet.Columns[col].Width = item.ColumnWidth;

                            col++;
                        }
                        #endregion GENERAL STYLES
                    }
                    #endregion SVE VRSTE DGV TABELA                       

                    #region EXPORT AND PRINTING SETTINGS                   
                    // Print settings are taken from the first sheet of the book, which is the
                    // sheet added above when a grid is supplied.
                    XLPrintSettings printSettings = book.Sheets[0].PrintSettings;
                    printSettings.BlackAndWhite = true;
                    printSettings.Copies = 2;
                    printSettings.MarginTop = 1;
                    printSettings.MarginBottom = 1;
                    printSettings.MarginLeft = 0;
                    printSettings.MarginRight = 0;
                    printSettings.CenterHorizontal = true;

                    // XLS_MODE_IS_A4 is true here, so only the .xlsx filter is offered.
                    bool XLS_MODE_IS_A4 = true;
                    printSettings.Landscape = false;

                    #endregion EXPORT AND PRINTING SETTINGS
                    
                    #region SAVE AND OPEN DIALOG
                    //======================================
                    using (var svf = new Winforms.SaveFileDialog())
                    {
                        svf.InitialDirectory = Convert.ToString(System.Environment.SpecialFolder.Personal);
                        // The suggested name is FILE_NAME, " - " and the current time, with
                        // characters that are invalid in file names, such as the colons, replaced
                        // by "_".
                        svf.FileName = args.FILE_NAME + " - " + EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), "_");
                        if (!XLS_MODE_IS_A4)
                        {
                            svf.Filter = "Excel|*.xls|Excel 2010|*.xlsx";
                        }
                        else
                        {
                            svf.Filter = "Excel 2010|*.xlsx";
                        }

                        svf.FilterIndex = 1;
                        // Cancelling the dialog skips the save and the question, but the method
                        // still returns true.
                        if (svf.ShowDialog() == Winforms.DialogResult.OK)
                        {
                            try
                            {
                                book.Save(svf.FileName);
                            }
                            catch (Exception ex)
                            {
                                // The save error is recognised by its exact message text: "Failed
                                // to create storage file." shows message 6829, and anything else
                                // shows the exception message; both return false.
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

                            // A yes answer to question 6915 opens the saved file; otherwise an
                            // EpMessageBox shows texts 4 and 4389.
                            if (PorukaDlg.PrikaziDialogPitanjeDaNe(BazneFunkcije.dajTextPoruke("6915")) == Winforms.DialogResult.Yes)
                            {
                                BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(svf.FileName);
                            }
                            else
                            {
                                EpMessageBox.Show(BazneFunkcije.dajTextPoruke("4"), BazneFunkcije.dajTextPoruke("4389"), true, EpMessageBoxType.Ok, EpMessageBoxIcon.Information);
                            }

                        }

                    }
                    #endregion SAVE AND OPEN DIALOG

                    xFUNC_RESULT = true;
                }
                catch (Exception ex)
                {
                    PorukaDlg.PrikaziGresku(ex.Message);
                }
                finally
                {
                    // Raised on every exit, including the early returns, so each call ends with
                    // exactly one stop event.
                    OnEpH_C1_StopExport(new object(), new EpH_C1_StopExportEventArgs());
                }

                return xFUNC_RESULT;
            }            
        }
        
        #endregion C1_EXPORT
    }
}
