/*
 * Builds a spreadsheet workbook from a DataGridView and saves it, with helpers for the export
 * folder, the active window title and the column-caption style. EpH_ExportExcel_UNI_DGVXXX raises
 * a start event whose arguments supply the grid, columns, header lines and names, then writes the
 * grid's visible cells row by row. Next it raises a total event, whose optional totals grid
 * provides its first row as a total line. It then fills the company and title header above the
 * table, sets print options, and either saves straight into the export folder and opens the file
 * or lets the user choose a path. A stop event is raised from a finally block with the outcome and
 * the saved path, and the export folder is cached in a static field shared by all exports.
 */
using System;
using BibliotekaKlasa;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using C1.Win.C1Input;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using C1.C1Excel;
using System.Diagnostics;
using BazneKlase;
using CrystalDecisions.Windows.Forms;
using System.Drawing.Printing;
using PdfSharp.Pdf;
using Europos.Windows.Controls.HubieDialogs;
using Europos.Windows.Controls;
using BazneKlase.EpUtil;

namespace SolreNo.UI.Stampa
{
    public partial class EpH_ExportToAny
    {
        #region "prvati metodi"

        #region "GetHeaderStyle"
        /// <summary>
        /// Stil zaglavlja kolone u Excel sheet-u
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        private static XLStyle GetHeaderStyle(int column, C1XLBook xlbook1)
        {
            // Each call builds a new XLStyle attached to the given book. It uses bold 8-point
            // Arial on a light-yellow fill, centred both ways and word-wrapped, with a double
            // bottom border and thin grey (192,192,192) borders elsewhere.
            XLStyle style = new XLStyle(xlbook1);
            style.Font = new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Bold);
            style.BackColor = System.Drawing.Color.LightYellow;
            style.ForeColor = System.Drawing.Color.Black;
            style.AlignHorz = XLAlignHorzEnum.Center;
            style.AlignVert = XLAlignVertEnum.Center;
            style.BorderBottom = XLLineStyleEnum.Double;
            style.BorderLeft = XLLineStyleEnum.Thin;
            style.BorderRight = XLLineStyleEnum.Thin;
            style.BorderTop = XLLineStyleEnum.Thin;
            style.WordWrap = true;
            style.BorderColorBottom = style.BorderColorTop = style.BorderColorRight = style.BorderColorLeft = System.Drawing.Color.FromArgb(192, 192, 192);
            return style;
        }
        #endregion

        #region "PUTANJA_ZA_EXPORT"
        /// <summary>
        /// Each read goes through Get_PUTANJA_ZA_EXPORT, so it may check or create the folder on
        /// disk.
        /// </summary>
        private static String PUTANJA_ZA_EXPORT
        {
            get
            {
                return Get_PUTANJA_ZA_EXPORT();
            }
        }

        /// <summary>
        /// An empty or whitespace value in xPUTANJA_ZA_EXPORT is replaced by the user's Personal
        /// folder, and a missing folder is created. The result is written back to the static field,
        /// so later calls reuse it.
        /// </summary>
        private static String Get_PUTANJA_ZA_EXPORT()
        {
            try
            {
                if (EpExtendedMethodes.EpH_IsNullOrWhiteSpace(xPUTANJA_ZA_EXPORT))
                {
                    xPUTANJA_ZA_EXPORT = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                }

                // If creating the folder fails, the path falls back to the Personal folder rather
                // than keeping a path that could not be created.
                if (Directory.Exists(xPUTANJA_ZA_EXPORT) == false)
                {
                    try
                    {
                        Directory.CreateDirectory(xPUTANJA_ZA_EXPORT);
                    }
                    catch
                    {
                        xPUTANJA_ZA_EXPORT = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                    }
                }
            }
            catch
            {
            }
            // Any other exception is swallowed, and the caller gets whatever value the field held
            // at that point.
            return xPUTANJA_ZA_EXPORT;
        }
        #endregion

        #region "NASLOV"
        /// <summary>
        /// Vraca textual naslova ekrana koji je trenutno aktivan
        /// </summary>
        private static String NASLOV_IZVESTAJA
        {
            get
            {
                return Get_NASLOV_IZVESTAJA();
            }
        }
        /// <summary>
        /// Takes the Text of the last form in Application.OpenForms as the report title. With no
        /// open forms Last() throws, the exception is caught and an empty string is returned.
        /// </summary>
        private static String Get_NASLOV_IZVESTAJA()
        {
            String naslov = "";
            try
            {
                naslov = Application.OpenForms.Cast<Form>().Last().Text;
            }
            catch
            {
            }
            return naslov;
        }
        #endregion

        #endregion

        private static String BULLET_MARK = "■";
        /// <summary>
        /// Written into boolean cells whose value is true; false cells get an empty string.
        /// </summary>
        private static String CHECK_MARK = "✔";
        /// <summary>
        /// Cached export folder shared by every export; it stays empty until Get_PUTANJA_ZA_EXPORT
        /// fills it.
        /// </summary>
        [
        Browsable(true),
        Description("Piutanja na koju se smstaju eksportovani fajlovi"),
        Category("EuroPos : Properties")
        ]
        private static String xPUTANJA_ZA_EXPORT = "";

        #region "EpH_ExcelExports"
        public partial class EpH_ExcelExports : IEpH_ExportEventHelper
        {
            #region "events"
            /// <summary>
            /// Delegate fields typed for the stop, start and total-initialization handlers. The
            /// export calls OnEpH_StartExport before building, OnEpH_InitExportTotal after the data
            /// rows, and OnEpH_StopExport in its finally block.
            /// </summary>
            private EpH_StopExportEventHandler EpH_StopExportEvent;
            private EpH_StartExportEventHandler EpH_StartExportEvent;
            private EpH_InitExportTotalEventHandler EpH_InitExportTotalEvent;

            private DataGridView dGV = null;

            private EpH_ExportType eXPORT_TYPE = EpH_ExportType.GridExport;

            private string epH_ExportMethodName = "";
            private string uSER_DEFINED_EXPORT_PATH = "";
            #endregion

            #region "EpH_ExportExcel_UNIversal"
            /// <summary>
            /// Eksport nekog DataGridViewu u Excel
            /// </summary>
            /// <returns></returns>
            public Boolean EpH_ExportExcel_UNI_DGVXXX()
            {
                // Becomes true only after the save branch finishes without returning early, and is
                // passed negated to the stop event.
                Boolean isUSPESNO = false;
                // Full path of the saved file; it stays empty when nothing is saved, e.g. after a
                // cancelled save dialog, and goes to the stop event as is.
                String xEXPORT_FILE_NAME_FULL = "";
                String xSHEET_NAME = "";
                // Everything from building the workbook to saving it runs inside this try. An
                // exception shows its message and leaves the result false, and the finally block
                // still raises the stop event.
                try
                {
                    // Create new workbook 
                    C1XLBook book = new C1XLBook();
                    // The C1XLBook is initialized with 3 sheets, so clear them
                    book.Sheets.Clear();

                    //1. ------------------------------------------------------------------------
                    // Instanciramo EpH_START_EXPORT_EVENT_ARGS
                    EpH_StartExportEventArgs EpH_START_EXPORT_EVENT_ARGS = new EpH_StartExportEventArgs(EXPORT_TYPE, EpH_ExportMethodName, 
                        false, null, null, EpH_ExportToAny.NASLOV_IZVESTAJA, "", 
                        new List<string>(), new List<EpH_DGV_Columns_Data>(), DGV, null, 0, 
                        0, new object[] { }, ",", 
                        ",", true, true, false, false);
                    //2. -------------------------------------------------------------------------
                    OnEpH_StartExport(new object(), EpH_START_EXPORT_EVENT_ARGS);
                    //3. --------------------------- Prekazujemo instancu za c1 styles -----------
                    EpH_C1_Helper.EpH_StylesUNI.GetStylesUNI(book);
                    // --------
                    //4. -------------------------------------------------------------------------
                    if (EpH_START_EXPORT_EVENT_ARGS.EpH_DGV != null)
                    {
                        // After the start event, the grid, column list, header lines, sheet name,
                        // file name and auto-open flag are all read back from the start arguments,
                        // so a handler may set them. The column list is deep-cloned so that
                        // columns added below from the grid do not change the list held by the
                        // arguments.
                        List<EpH_DGV_Columns_Data> COLUMNS_DATA = EpExtendedMethodes.EpH_DeepClone(EpH_START_EXPORT_EVENT_ARGS.EpH_COLUMNS_DATA);

                        int rowCurrentIndex = 0;
                        string xEXPORT_FILE_NAME = "";
                        // Fixed layout: rows 0–2 hold the company lines, row 3 is blank, row 4
                        // holds the file name, and extra header lines start at row 5. With two
                        // header lines rowHeaderTitleCount is 3, so the caption row rowStartTable
                        // is 8, row 7 stays blank, and data starts at row 9.
                        int rowStartINDEX = 5;
                        int rowHeaderTitleCount = EpH_START_EXPORT_EVENT_ARGS.EpH_REDOVI_ZAGLAVLJA.Count + 1;
                        int rowStartTable = rowStartINDEX + rowHeaderTitleCount;
                        int rowDetailsIndex = rowStartTable + 1;
                        // Current sheet column; it is reset to 0 before each row that is written.
                        int columnSHEPER = 0;
                        int rowNewIndex = rowDetailsIndex;

                        // kreiramo string za destination sheet name
                        String sheet_name = EpExtendedMethodes.EpH_IsNullOrWhiteSpace(EpH_START_EXPORT_EVENT_ARGS.EpH_SHEET_NAME) ? "Izvestaj" : EpH_START_EXPORT_EVENT_ARGS.EpH_SHEET_NAME;
                        xSHEET_NAME = sheet_name;
                        xEXPORT_FILE_NAME = EpH_START_EXPORT_EVENT_ARGS.EpH_FILE_NAME;
                        // Longer names are cut to their first 30 characters before the sheet is
                        // added; xSHEET_NAME keeps the full name.
                        if (sheet_name.Length > 30)
                        {
                            sheet_name = sheet_name.Substring(0, 30);
                        }
                        // The book was emptied above, so this is its only sheet and the Sheets[0]
                        // that later gets the print settings.
                        XLSheet sheet = book.Sheets.Add(sheet_name);

                        // Sirina ce biti 2000
                        sheet.DefaultColumnWidth = 2000;

                        // Sumaru prikazujemo desno
                        sheet.OutlinesBelow = false;
                        // With OutlinesBelow false and OutlinesRight true, outline summary rows
                        // sit above their detail rows and summary columns to the right of theirs.
                        sheet.OutlinesRight = true;

                        // Ako nema podataka o kolonama, uzimamo vidljive kolone iz DGV
                        if (COLUMNS_DATA.Count == 0)
                        {
                            // When the arguments carry no columns, every visible grid column
                            // becomes an EpH_DGV_Columns_Data in grid order. These entries drive
                            // the caption row and the merge width of the header rows.
                            if (EpH_START_EXPORT_EVENT_ARGS.EpH_DGV != null)
                            {
                                foreach (DataGridViewColumn columnLocal in EpH_START_EXPORT_EVENT_ARGS.EpH_DGV.Columns)
                                {
                                    if (columnLocal.Visible == false) { continue; }
                                    COLUMNS_DATA.Add(new EpH_DGV_Columns_Data(columnLocal));
                                    rowCurrentIndex++;
                                }
                            }
                        }

                        Object cellValue = null;
                        Boolean isBulletOrCheckMarkIsInDGV = false;
                        int typeROW = 0;
                        // rowCurrentIndex is reset here and not changed inside the loop, so each
                        // rowCurrentIndex == 0 choice below picks the regular style, not the bold
                        // one.
                        rowCurrentIndex = 0;
                        // Each grid row becomes one sheet row starting at rowDetailsIndex. Visible
                        // cells are packed from column 0 without gaps, in the grid's cell order.
                        foreach (DataGridViewRow rowView in EpH_START_EXPORT_EVENT_ARGS.EpH_DGV.Rows)
                        {
                            // Upis vrednosti i stila celija reda
                            foreach (DataGridViewCell cell in rowView.Cells)
                            {
                                try
                                {
                                    if (cell.Visible == false) { continue; }
                                    // The default value is the formatted text as a string; the
                                    // branches below replace it with a typed value where the
                                    // column type calls for one.
                                    cellValue = rowView.Cells[cell.OwningColumn.Name].FormattedValue.ToString();
                                    // A column with a DefaultCellStyle.Tag skips the type-based
                                    // conversions. Only the EpDTBoolAsBulletStarCheckMarkYesNo tag
                                    // changes anything: it keeps the raw formatted value (not its
                                    // string) and centres it. Other tags leave the string with no
                                    // style set.
                                    if (cell.OwningColumn.DefaultCellStyle.Tag != null)
                                    {
                                        if (cell.OwningColumn.DefaultCellStyle.Tag is EpDataTypes)
                                        {
                                            EpDataTypes tag_val = (EpDataTypes)cell.OwningColumn.DefaultCellStyle.Tag;
                                            if (tag_val == EpDataTypes.EpDTBoolAsBulletStarCheckMarkYesNo)
                                            {
                                                cellValue = rowView.Cells[cell.OwningColumn.Name].FormattedValue;
                                                sheet[rowNewIndex, columnSHEPER].Style = rowCurrentIndex == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Integer cells are stored through AspToInt16, AspToInt32
                                        // or AspToInt64 instead of as text, with the numeric
                                        // style.
                                        if (cell.ValueType == typeof(Int16))
                                        {
                                            cellValue = rowView.Cells[cell.OwningColumn.Name].FormattedValue.AspToInt16();
                                            sheet[rowNewIndex, columnSHEPER].Style = rowCurrentIndex == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                        }
                                        else if (cell.ValueType == typeof(Int32))
                                        {
                                            cellValue = rowView.Cells[cell.OwningColumn.Name].FormattedValue.AspToInt32();
                                            sheet[rowNewIndex, columnSHEPER].Style = rowCurrentIndex == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                        }
                                        else if (cell.ValueType == typeof(Int64))
                                        {
                                            cellValue = rowView.Cells[cell.OwningColumn.Name].FormattedValue.AspToInt64();
                                            sheet[rowNewIndex, columnSHEPER].Style = rowCurrentIndex == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_N : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_N;
                                        }
                                        else if (cell.ValueType == typeof(DateTime))
                                        {
                                            DateTime cellValueInner = rowView.Cells[cell.OwningColumn.Name].FormattedValue.AspToDateTime();
                                            // Dates before year 1900, e.g. DateTime.MinValue (year
                                            // 1), are written as an empty cell; others are written
                                            // as text in dd.MM.yyyy form.
                                            cellValue = cellValueInner.Date.Year < 1900 ? "" : cellValueInner.Date.ToString("dd.MM.yyyy");
                                            sheet[rowNewIndex, columnSHEPER].Style = rowCurrentIndex == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_TEXT_CENTER : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_TEXT_CENTER;
                                        }
                                        else if (cell.ValueType == typeof(Decimal))
                                        {
                                            // Decimal cells are stored through AspToDecimal with
                                            // the decimal style.
                                            cellValue = rowView.Cells[cell.OwningColumn.Name].FormattedValue.AspToDecimal();
                                            sheet[rowNewIndex, columnSHEPER].Style = rowCurrentIndex == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_DECIMAL : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_DECIMAL;
                                        }
                                        else if (cell.ValueType == typeof(bool))
                                        {
                                            // A true value becomes the check mark and false an
                                            // empty string, both styled with ST_CHECK_MARK.
                                            Boolean cellValueInner = rowView.Cells[cell.OwningColumn.Name].FormattedValue.AspToBoolean();
                                            cellValue = cellValueInner.AspToBoolean() ? CHECK_MARK : "";
                                            sheet[rowNewIndex, columnSHEPER].Style = EpH_C1_Helper.EpH_StylesUNI.ST_CHECK_MARK;
                                        }
                                        else if (cell.ValueType == typeof(Image))
                                        {
                                        }
                                        else
                                        {
                                            // Any other type keeps the formatted string with the
                                            // text style. Image cells match no style branch and
                                            // still get their formatted text written below.
                                            sheet[rowNewIndex, columnSHEPER].Style = rowCurrentIndex == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_REGULAR_T : EpH_C1_Helper.EpH_StylesUNI.ST_BOLD_T;
                                        }
                                    }
                                    sheet[rowNewIndex, columnSHEPER].Value = cellValue;
                                    columnSHEPER++;

                                }
                                catch (Exception ex)
                                {
                                    // A failure on any one cell shows the error and ends the whole
                                    // export with false. The finally block still raises the stop
                                    // event, marked as not successful.
                                    PorukaDlg.PrikaziGresku(ex.Message);
                                    return false;
                                }
                            }

                            rowNewIndex++;
                            columnSHEPER = 0;
                        }


                        //2020.02.26 formiranje total reda
                        rowNewIndex++;
                        columnSHEPER = 0;

                        // The extra increment above leaves one empty row between the data and the
                        // total line. With three data rows starting at row 9, the loop ends at 12
                        // and the total row is 13.
                        int rowTotalIndex = rowNewIndex;
                        // The total event gets its own arguments. A handler can cancel the total
                        // line, supply a grid whose first row holds the totals, and list ranges to
                        // merge with a caption.
                        EpH_InitExportTotalEventArgs EpH_INTI_EXPORT_TOTAL_EVENT_ARGS = new EpH_InitExportTotalEventArgs(false, null, null,
                            new List<EpH_ExcelRange_Data>(), null, new object[] { });
                        OnEpH_InitExportTotal(new object(), EpH_INTI_EXPORT_TOTAL_EVENT_ARGS);
                        if (EpH_INTI_EXPORT_TOTAL_EVENT_ARGS.EpH_Cancel == false)
                        {

                            // With no totals grid nothing is written and rowNewIndex is not
                            // advanced. A grid with no data source or no rows writes nothing
                            // either, but the finally block below still advances the row.
                            if (EpH_INTI_EXPORT_TOTAL_EVENT_ARGS.EpH_DGV != null)
                            {
                                try
                                {
                                    if (EpH_INTI_EXPORT_TOTAL_EVENT_ARGS.EpH_DGV.DataSource != null)
                                    {
                                        if (EpH_INTI_EXPORT_TOTAL_EVENT_ARGS.EpH_DGV.Rows.Count > 0)
                                        {
                                            // Only row 0 of the totals grid is read. Its visible
                                            // columns are packed from sheet column 0 in column
                                            // order.
                                            sheet.Rows[rowNewIndex].Height = 440;
                                            foreach (DataGridViewColumn column in EpH_INTI_EXPORT_TOTAL_EVENT_ARGS.EpH_DGV.Columns)
                                            {
                                                if (column.Visible == false) { continue; }
                                                // Columns whose DataPropertyName contains
                                                // "grouping", "group", "expand" or "visible" in any
                                                // letter case are skipped, e.g. "IsVisible" or
                                                // "GroupKey".
                                                if (column.DataPropertyName.ToLower().Contains("grouping".ToLower())) { continue; }
                                                if (column.DataPropertyName.ToLower().Contains("group".ToLower())) { continue; }
                                                if (column.DataPropertyName.ToLower().Contains("expand".ToLower())) { continue; }
                                                if (column.DataPropertyName.ToLower().Contains("Visible".ToLower())) { continue; }
                                                // Starts as the formatted text. Numeric types
                                                // replace it with a typed value, while bool,
                                                // DateTime and TimeSpan columns are blanked.
                                                cellValue = EpH_INTI_EXPORT_TOTAL_EVENT_ARGS.EpH_DGV[column.Index, 0].FormattedValue.ToString();
                                                if (column.ValueType == typeof(Int16))
                                                {
                                                    cellValue = EpH_INTI_EXPORT_TOTAL_EVENT_ARGS.EpH_DGV.Rows[0].Cells[column.Index].FormattedValue.AspToInt16();
                                                    sheet[rowNewIndex, columnSHEPER].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_N;
                                                }
                                                else if (column.ValueType == typeof(Int32))
                                                {
                                                    cellValue = EpH_INTI_EXPORT_TOTAL_EVENT_ARGS.EpH_DGV.Rows[0].Cells[column.Index].FormattedValue.AspToInt32();
                                                    sheet[rowNewIndex, columnSHEPER].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_N;
                                                }
                                                else if (column.ValueType == typeof(Int64))
                                                {
                                                    cellValue = EpH_INTI_EXPORT_TOTAL_EVENT_ARGS.EpH_DGV.Rows[0].Cells[column.Index].FormattedValue.AspToInt64();
                                                    sheet[rowNewIndex, columnSHEPER].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_N;
                                                }
                                                else if (column.ValueType == typeof(Decimal))
                                                {
                                                    cellValue = EpH_INTI_EXPORT_TOTAL_EVENT_ARGS.EpH_DGV.Rows[0].Cells[column.Index].FormattedValue.AspToDecimal();
                                                    sheet[rowNewIndex, columnSHEPER].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL_D;
                                                }
                                                else if (column.ValueType == typeof(bool))
                                                {
                                                    // false je na pozicji 0,0 pa moramo da definisemo ovde posebno sa cellValue = "";
                                                    cellValue = "";
                                                    sheet[rowNewIndex, columnSHEPER].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                }
                                                else if (column.ValueType == typeof(DateTime))
                                                {
                                                    // Dates and time spans are written as an empty total
                                                    // cell with the plain total style.
                                                    cellValue = "";
                                                    sheet[rowNewIndex, columnSHEPER].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                }
                                                else if (column.ValueType == typeof(TimeSpan))
                                                {
                                                    cellValue = "";
                                                    sheet[rowNewIndex, columnSHEPER].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                }
                                                else
                                                {
                                                    sheet[rowNewIndex, columnSHEPER].Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                }
                                                // postavi vrednost
                                                sheet[rowNewIndex, columnSHEPER].Value = cellValue;
                                                columnSHEPER++;
                                            }

                                            XLCellRange cellRange = null;
                                            // Each range from the handler merges columns ROW_FROM
                                            // through ROW_TO of the total row and writes
                                            // RANGE_TEXT into its first cell. The ROW_ values are
                                            // used as column indexes here.
                                            if (EpH_INTI_EXPORT_TOTAL_EVENT_ARGS.EpH_RANGE_DATA.Count > 0)
                                            {
                                                foreach (EpH_ExcelRange_Data range_data in EpH_INTI_EXPORT_TOTAL_EVENT_ARGS.EpH_RANGE_DATA)
                                                {
                                                    cellRange = new XLCellRange(rowNewIndex, rowNewIndex, range_data.ROW_FROM, range_data.ROW_TO);
                                                    // The shared ST_TOTAL style object is changed to
                                                    // have no number format and left alignment before it
                                                    // is set on the range.
                                                    EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.Format = "";
                                                    EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.AlignHorz = XLAlignHorzEnum.Left;
                                                    cellRange.Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                    sheet.MergedCells.Add(cellRange);
                                                    sheet[rowNewIndex, range_data.ROW_FROM].Value = range_data.RANGE_TEXT;
                                                }
                                            }
                                            else
                                            {
                                                // Without ranges, a single-cell range at column 0 is
                                                // styled and merged. The caption "Total :" then
                                                // replaces whatever the totals grid put in that
                                                // cell.
                                                cellRange = new XLCellRange(rowNewIndex, rowNewIndex, 0, 0);
                                                EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.Format = "";
                                                EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL.AlignHorz = XLAlignHorzEnum.Left;
                                                cellRange.Style = EpH_C1_Helper.EpH_StylesUNI.ST_TOTAL;
                                                sheet.MergedCells.Add(cellRange);
                                                sheet[rowNewIndex, 0].Value = "Total :";
                                            }
                                        }
                                    }
                                }
                                catch { }
                                finally
                                {
                                    // Any exception while writing the total line is swallowed.
                                    // This advance runs regardless, so the header code below is
                                    // still reached.
                                    rowNewIndex++;
                                    columnSHEPER = 0;
                                }
                            }
                        }

                        #region "Sheet - Header Job/Details"
                        // Sada formiramo hader
                        int rowPopunjen = 0;
                        // Rows 0 through rowStartTable-1 are each merged across as many columns as
                        // COLUMNS_DATA has, so the header texts span the table width; 6 columns
                        // give merges over columns 0–5.
                        for (rowPopunjen = 0; rowPopunjen < rowStartTable; rowPopunjen++)
                        {
                            XLCellRange cellRange = new XLCellRange(rowPopunjen, rowPopunjen, 0, COLUMNS_DATA.Count - 1);
                            sheet.MergedCells.Add(cellRange);
                        }

                        // Company name, address and place go into rows 0–2 from the static Setuj
                        // values; row 3 is left blank.
                        sheet[0, 0].Value = Setuj.pNazivAktivnogPreduzeca;
                        sheet[0, 0].Style = EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_0;

                        sheet[1, 0].Value = Setuj.pAdresaAktivnogPreduzeca;
                        sheet[1, 0].Style = EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_0;

                        sheet[2, 0].Value = Setuj.pMestoAktivnogPreduzeca;
                        sheet[2, 0].Style = EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_0;

                        // Row 4 holds the file name from the start arguments, with its first
                        // letter upper-cased.
                        sheet[4, 0].Value = xEXPORT_FILE_NAME.EpH_ToUpperFirstLetter();
                        sheet[4, 0].Style = EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_N;

                        rowCurrentIndex = rowStartINDEX;
                        // Extra header lines fill rows 5 onward; the first uses ST_HEADER_N1 and
                        // the rest ST_HEADER_0. The row after the last one stays empty before the
                        // caption row.
                        if (EpH_START_EXPORT_EVENT_ARGS.EpH_REDOVI_ZAGLAVLJA.Count > 0)
                        {
                            for (rowPopunjen = 0; rowPopunjen < EpH_START_EXPORT_EVENT_ARGS.EpH_REDOVI_ZAGLAVLJA.Count; rowPopunjen++)
                            {
                                sheet[rowCurrentIndex, 0].Value = EpH_START_EXPORT_EVENT_ARGS.EpH_REDOVI_ZAGLAVLJA[rowPopunjen].ToString();
                                sheet[rowCurrentIndex, 0].Style = rowPopunjen == 0 ? EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_N1 : EpH_C1_Helper.EpH_StylesUNI.ST_HEADER_0;
                                rowCurrentIndex++;
                            }
                        }

                        columnSHEPER = 0;

                        // write header of the Sheet
                        sheet.Rows[rowStartTable].Height = 440;
                        // Caption row: one cell per COLUMNS_DATA entry, each with a freshly built
                        // header style. Each entry's COLUMN_WIDTH sets its sheet column width,
                        // overriding the 2000 default.
                        foreach (EpH_DGV_Columns_Data column in COLUMNS_DATA)
                        {
                            XLStyle styleLocal = EpH_ExportToAny.GetHeaderStyle(column.COLUMN_INDEX, book);
                            sheet[rowStartTable, columnSHEPER].Value = column.COLUMN_HEADER_TEXT;
                            sheet[rowStartTable, columnSHEPER].Style = styleLocal;
                            sheet.Columns[columnSHEPER].Width = column.COLUMN_WIDTH;
                            columnSHEPER++;
                        }
                        #endregion
                    }

                    // Set the print parameters
                    XLPrintSettings ps = book.Sheets[0].PrintSettings;
                    // Print settings apply to the first sheet: black and white, two copies,
                    // portrait, centred horizontally, with top and bottom margins of 1 and no side
                    // margins.
                    ps.BlackAndWhite = true;
                    ps.Copies = 2;
                    ps.MarginTop = 1;
                    ps.MarginBottom = 1;
                    ps.MarginLeft = 0;
                    ps.MarginRight = 0;
                    ps.Landscape = false;
                    ps.CenterHorizontal = true;

                    // Let the user save the resulting spreadsheet
                    Boolean isExcel2010 = true;
                    using (SaveFileDialog _dlg = new SaveFileDialog())
                    {
                        // The dialog starts in the cached export folder. The proposed name is the
                        // file name plus " - " and the current date and time, with characters that
                        // EpH_RemoveInvalidFilePathCharacters rejects replaced by "_".
                        _dlg.InitialDirectory = EpH_ExportToAny.PUTANJA_ZA_EXPORT;
                        _dlg.FileName = EpH_START_EXPORT_EVENT_ARGS.EpH_FILE_NAME + " - "
                            + EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), "_");
                        String xEXT = ".xlsx";
                        // isExcel2010 is set to true just above, so the filter offers only .xlsx
                        // and xEXT stays ".xlsx".
                        if (isExcel2010 == false)
                        {
                            _dlg.Filter = "Excel|*.xls|Excel 2010|*.xlsx";
                            xEXT = ".xls";
                        }
                        else
                        {
                            _dlg.Filter = "Excel 2010|*.xlsx";
                        }
                        _dlg.FilterIndex = 1;


                        // With the auto-open flag the dialog is never shown: the book is saved
                        // directly as folder\name.xlsx and then opened.
                        if (EpH_START_EXPORT_EVENT_ARGS.EpH_OpenExcelAutomatically)
                        {
                            try
                            {
                                String savePath = EpH_ExportToAny.PUTANJA_ZA_EXPORT + "\\" + _dlg.FileName + xEXT;
                                book.Save(savePath);
                                xEXPORT_FILE_NAME_FULL = savePath;
                                BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(savePath);
                            }
                            catch (Exception ex)
                            {
                                // A save failure whose message is exactly "Failed to create
                                // storage file." is shown as the information text with key 6829.
                                // Any other message is shown as an error, and both cases end the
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
                            // Otherwise the user picks the path. Cancelling writes nothing, but
                            // the method still reports success with an empty file path.
                            if (_dlg.ShowDialog() == DialogResult.OK)
                            {
                                try
                                {
                                    book.Save(_dlg.FileName);
                                    xEXPORT_FILE_NAME_FULL = _dlg.FileName;
                                }
                                catch (Exception ex)
                                {
                                    // Same handling as the direct save: the storage-file message
                                    // gets info text 6829, any other error is shown, and the
                                    // export returns false.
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

                                // After a successful save the user is asked whether to open the
                                // file. Declining shows an information box built from message
                                // texts 4 and 4389.
                                if (PorukaDlg.PrikaziDialogPitanjeDaNe(BazneFunkcije.dajTextPoruke("6915")) == DialogResult.Yes)
                                {
                                    BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(_dlg.FileName);
                                }
                                else
                                {
                                    EpMessageBox.Show(BazneFunkcije.dajTextPoruke("4"), BazneFunkcije.dajTextPoruke("4389"), true, EpMessageBoxType.OK, EpMessageBoxIcon.Information);
                                }
                            }
                        }
                    }

                    // Reached after either save branch finishes, including a cancelled dialog.
                    isUSPESNO = true;

                }
                catch (Exception ex)
                {
                    // Errors not caught above, such as ones from event handlers or sheet access,
                    // are shown here and leave the result false.
                    PorukaDlg.PrikaziGresku(ex.Message);
                }
                finally
                {
                    // Runs after success, an early return or a caught exception. The first
                    // argument is true when the export did not succeed, and the second is the
                    // saved path or an empty string.
                    OnEpH_StopExport(new Object(), new EpH_StopExportEventArgs(!isUSPESNO, xEXPORT_FILE_NAME_FULL));
                }
                return isUSPESNO;
            }
            #endregion
        }
        #endregion
    }
}
