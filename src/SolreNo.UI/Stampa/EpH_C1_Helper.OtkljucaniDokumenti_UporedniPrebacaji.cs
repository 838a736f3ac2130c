/*
 * Exports report data to Excel workbooks built with C1Excel. Each public export method first
 * raises the start-export event with an empty EpH_C1_StartExportEventArgs, so a subscriber can
 * fill in the data, sheet name, column list and header lines. It then checks that data, creates
 * the styles, writes the data rows below a fixed header block, merges and fills the header rows,
 * writes the column headings, sets print options, asks for a file name, saves the workbook and
 * offers to open it. EpPregledOtkljucanihDokumenata_CI writes one sheet from the rows of a
 * DataGridView. EpH_EpUporedniPregledPrebacaja writes one sheet per DataSet table, naming each
 * through GetSheetNameUporedniPregledPrebacaja. Both raise the stop-export event in a finally
 * block, so it follows the start event on every path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using C1.C1Excel;
using Albeno.Windows.Controls.HubieDialogs;
using BazneKlase;
using BazneKlase.EpUtil;
using BibliotekaKlasa;

namespace SolreNo.UI.Stampa
{
    public static partial class EpH_C1_Helper
    {
        public static partial class EpH_ExportToExcel
        {
            #region EpH_ExportGenericToExcel

            /// <summary>
            /// Returns a two-letter day abbreviation from the current culture's DayNames with its
            /// first letter upper-cased; for example, a day name "monday" gives "Mo". dan must be
            /// 0–6, otherwise the array index throws, and a day name shorter than two characters
            /// makes Substring throw.
            /// </summary>
            private static string GetDayName(int dan)
            {
                return EpExtendedMethodes.EpH_ToUpperFirstLetter(EpAplUtilities.CULTURE.AspCurrentCulture.DateTimeFormat.DayNames[dan].ToString().Substring(0, 2));
            }

            /// <summary>
            /// Builds a single-sheet workbook from the rows of args.DGV after a subscriber has
            /// filled args, then saves it where the user chooses. Returns true once the save dialog
            /// has been handled, and false on missing data, a failed save or any exception; the
            /// stop-export event is raised in every case.
            /// </summary>
            public static bool EpPregledOtkljucanihDokumenata_CI()
            {
                bool result = false;
                try
                {
                    // Every member starts empty or null; only the start-export handler can supply
                    // the table, grid, sheet name, header lines and column list that the rest of
                    // the method reads.
                    var args = new EpH_C1_StartExportEventArgs(null, null, "", "", new List<string>(),
                        new List<EpH_ExcelColumnsData>(), null, null, null);
                    // The handlers run synchronously here, so args is already filled when the
                    // checks below read it.
                    OnEpH_C1_StartExport(new object(), args);

                    DataView newView = null;

                    // A null table shows message 5719 and returns false; the outer finally still
                    // raises the stop-export event.
                    if (args.DT == null)
                    {
                        PorukaDlg.PrikaziGresku(GetTekstPoruke(5719));
                        return false;
                    }
                    // An empty table is treated like a missing one, with the same message.
                    if (args.DT.Rows.Count <= 0)
                    {
                        PorukaDlg.PrikaziGresku(GetTekstPoruke(5719));
                        return false;
                    }

                    // boja1 colours the bold "total" styles, boja2 the other bold styles, and
                    // bojaPosd, a lightened variant of its base colour, colours the header and
                    // total styles.
                    Color boja1 = ColorTranslator.FromHtml("#C5EFF7");
                    Color body1 = Color.Black;
                    Color boja2 = ColorTranslator.FromHtml("#C8F7C5");
                    Color body2 = Color.Black;
                    Color bojaPosd = ControlPaint.LightLight(ColorTranslator.FromHtml("#4ECDC4"));

                    // create workbook/worksheet 
                    C1XLBook book = new C1XLBook();
                    // Clearing the sheet collection means the workbook holds only the sheets this
                    // method adds.
                    book.Sheets.Clear();

                    //stilovi 
                    XLStyle _totalBoldNo = new EpH_XLStyles.EpH_XLStyleBold(book, "#,##0.00", boja1);
                    // The styles come in groups per kind of value: normal, bold on boja1 for total
                    // rows and bold on boja2. With "#,##0.00", the value 1234.5 is shown as
                    // 1,234.50.
                    XLStyle _normalNo = new EpH_XLStyles.EpH_XLStyleNormal(book, "#,##0.00");
                    XLStyle _normalBoldNo = new EpH_XLStyles.EpH_XLStyleBold(book, "#,##0.00", boja2);

                    XLStyle _totalBoldString = new EpH_XLStyles.EpH_XLStyleBold(book, "", boja1);
                    XLStyle _normalString = new EpH_XLStyles.EpH_XLStyleNormal(book, "");
                    XLStyle _normalBoldString = new EpH_XLStyles.EpH_XLStyleBold(book, "", boja2);

                    // The integer format "#" prints no digit for zero, so a 0 shows as an
                    // empty-looking cell, while 42 shows as 42.
                    XLStyle _totalBoldInteger = new EpH_XLStyles.EpH_XLStyleBold(book, "#", boja1);
                    XLStyle _normalInteger = new EpH_XLStyles.EpH_XLStyleNormal(book, "#");
                    XLStyle _normalBoldInteger = new EpH_XLStyles.EpH_XLStyleBold(book, "#", boja2);

                    // Header styles differ by font size: 12 for the report title, 8 for the first
                    // extra header line and 7.5, centred, for the company lines and the remaining
                    // header lines.
                    XLStyle EpStyleHeader = new EpH_XLStyles.EpH_XLStyleHeader(book, bojaPosd);
                    XLStyle EpNazivPreduzecaStyle = new EpH_XLStyles.EpH_XLStyleHeader(book, 12);
                    XLStyle EpOstaliHeaderStyle = new EpH_XLStyles.EpH_XLStyleHeader(book, 8);
                    XLStyle EpStyleSifraProdmesta = new EpH_XLStyles.EpH_XLStyleHeader(book, 7.5f);
                    EpStyleSifraProdmesta.AlignHorz = XLAlignHorzEnum.Center;

                    // The total styles, here and in the percent group, are created alongside the
                    // others, but the data loop below selects only the normal and bold integer,
                    // number and string styles.
                    XLStyle _total = new EpH_XLStyles.EpH_XLStyleTotal(book, bojaPosd);
                    XLStyle _totalInteger = new EpH_XLStyles.EpH_XLStyleTotal(book, bojaPosd);
                    _totalInteger.Format = "#";
                    _totalInteger.AlignHorz = XLAlignHorzEnum.Center;
                    XLStyle _totalNo = new EpH_XLStyles.EpH_XLStyleTotal(book, bojaPosd);
                    _totalNo.Format = "#,##0.00";
                    _totalNo.AlignHorz = XLAlignHorzEnum.Center;

                    //dodatni
                    XLStyle _underScore1 = new EpH_XLStyles.EpH_XLStyleBold(book, "", Color.Empty);
                    // A centred, bottom-aligned bold style with a double bottom border.
                    _underScore1.AlignHorz = XLAlignHorzEnum.Center;
                    _underScore1.AlignVert = XLAlignVertEnum.Bottom;
                    _underScore1.BorderBottom = XLLineStyleEnum.Double;

                    //procenat
                    XLStyle _totalBoldKoef = new EpH_XLStyles.EpH_XLStyleBold(book, "#,##0.00%", boja1);
                    // Percent format: 0.125 is displayed as 12.50%.
                    XLStyle _normalKoef = new EpH_XLStyles.EpH_XLStyleNormal(book, "#,##0.00%");
                    XLStyle _normalBoldKoef = new EpH_XLStyles.EpH_XLStyleBold(book, "#,##0.00%", boja2);

                    #region Generic Stampa tabelarnog prikaza => DataGridView ili DataTable

                    // The list is deep-cloned so that adding columns below does not change the
                    // caller's args.COLUMNS_DATA.
                    List<EpH_ExcelColumnsData> colsData =
                        EpExtendedMethodes.EpH_DeepClone<List<EpH_ExcelColumnsData>>(args.COLUMNS_DATA);

                    string currentGroup = "";
                    //inicijalizacija
                    int row = 9;
                    int column = 0;

                    // Columns are derived from the grid only when the caller supplied none. Hidden
                    // grid columns are left out, which matches the data loop, because it also
                    // skips hidden cells.
                    if (colsData.Count == 0 && args.DGV != null)
                    {
                        foreach (DataGridViewColumn column1 in args.DGV.Columns)
                        {
                            if (!column1.Visible) continue;

                            // The width is looked up by the column's DataPropertyName, and the
                            // grid column index is kept so GetHeaderStyle can style each heading.
                            colsData.Add(new EpH_ExcelColumnsData(column1.HeaderText.ToString(),
                                GetColumnWidth(column1.DataPropertyName), null, column1.Index));
                        }
                    }

                    // A missing or blank sheet name falls back to "Izvestaj".
                    string sheetName = EpExtendedMethodes.EpH_IsNullOrWhiteSpace(args.SHEET_NAME) ? "Izvestaj" : args.SHEET_NAME;

                    // currentGroup keeps the full, untruncated name, which becomes the title in
                    // row 4.
                    currentGroup = sheetName; //naziv radnog lista tj. file pdf

                    // Sheet names longer than 30 characters are cut to the first 30; a
                    // 45-character name keeps characters 0–29. The full name still appears in the
                    // title row.
                    if (sheetName.Length > 30)
                    {
                        sheetName = sheetName.Substring(0, 30);
                    }

                    XLSheet sheet = book.Sheets.Add(sheetName);

                    //setovanje izvesne sirine kolone
                    sheet.DefaultColumnWidth = 2000;

                    // Layout: rows 0–9 hold the header block, row 10 the column headings, and data
                    // starts at row 11 after the increment below.
                    row = 10;
                    column = 0;
                    // move to next line    
                    row++;
                    int nextrow = row;

                    //odnos Grupe i Subgrupe 
                    sheet.OutlinesBelow = false;
                    // Outline summary rows are placed above their detail rows and summary columns
                    // to the right.
                    sheet.OutlinesRight = true;

                    // 4. export
                    object val = null;
                    bool total = false;
                    int brojac = 0;

                    //upis podataka

                    newView = args.DT.DefaultView;

                    // Only args.DT was checked above, but the data rows come from args.DGV. If DGV
                    // is null, the resulting exception reaches the outer catch, which shows it and
                    // returns false.
                    foreach (DataGridViewRow rw in args.DGV.Rows)
                    {
                        foreach (DataGridViewCell cell in rw.Cells)
                        {
                            try
                            {
                                // A hidden cell is skipped without advancing column, so visible
                                // cells are packed to the left in the same order as the headings
                                // built from visible columns.
                                if (!cell.Visible)
                                {
                                    continue;
                                }

                                // By default the cell gets the grid's formatted text; the numeric
                                // branches below replace it with a converted number so Excel
                                // stores a real value.
                                val = rw.Cells[cell.OwningColumn.Name].FormattedValue.ToString();

                                // The style is chosen by the cell's value type; total stays false
                                // in this method, so the normal styles are used.
                                if (cell.ValueType == typeof(Int16))
                                {
                                    val = rw.Cells[cell.OwningColumn.Name].FormattedValue.AspToInt16();
                                    sheet[row, column].Style = (total == false) ? _normalInteger : _totalBoldInteger;
                                }
                                else if (cell.ValueType == typeof(Int32))
                                {
                                    val = rw.Cells[cell.OwningColumn.Name].FormattedValue.AspToInt32();
                                    sheet[row, column].Style = (total == false) ? _normalInteger : _totalBoldInteger;
                                }
                                else if (cell.ValueType == typeof(Int64))
                                {
                                    val = rw.Cells[cell.OwningColumn.Name].FormattedValue.AspToInt64();
                                    sheet[row, column].Style = (total == false) ? _normalInteger : _totalBoldInteger;
                                }
                                else if (cell.ValueType == typeof(Decimal))
                                {
                                    val = rw.Cells[cell.OwningColumn.Name].FormattedValue.AspToDecimal();
                                    sheet[row, column].Style = (total == false) ? _normalNo : _totalBoldNo;
                                }
                                else
                                {
                                    // Every other type, including dates and booleans, is written
                                    // as the grid's formatted text in the string style.
                                    sheet[row, column].Style = (total == false) ? _normalString : _totalBoldString;
                                }

                                sheet[row, column].Value = val;

                                column++;

                            }
                            catch (Exception ex)
                            {
                                // Any failure on a single cell stops the whole export with the
                                // exception message and returns false; the outer finally still
                                // raises the stop event.
                                PorukaDlg.PrikaziGresku(ex.Message);
                                return false;
                            }
                        }

                        // After each grid row, writing moves to the next sheet row and back to
                        // column 0.
                        row++;
                        column = 0;
                    }

                    // move to next line    
                    row++;
                    column = 0;

                    //spajanje celija zaglavlja
                    for (int mergeRow = 0; mergeRow < 10; mergeRow++)
                    {
                        // Each header row 0–9 is merged across every exported column; with 6
                        // columns, cells 0–5 of each row form one merged cell.
                        XLCellRange range = new XLCellRange(mergeRow, mergeRow, 0, colsData.Count - 1);
                        sheet.MergedCells.Add(range);
                    }

                    //Header za svaki radni list
                    sheet[0, 0].Value = Setuj.pNazivAktivnogPreduzeca;
                    // Rows 0–2 carry the active company's name, address and place from Setuj,
                    // centred in the small header style. Row 3 is left empty as a spacer.
                    sheet[0, 0].Style = EpStyleSifraProdmesta;
                    sheet[1, 0].Value = Setuj.pAdresaAktivnogPreduzeca;
                    sheet[1, 0].Style = EpStyleSifraProdmesta;
                    sheet[2, 0].Value = Setuj.pMestoAktivnogPreduzeca;
                    sheet[2, 0].Style = EpStyleSifraProdmesta;
                    // The title uses the untruncated sheet name with its first letter upper-cased,
                    // in the 12-point style.
                    sheet[4, 0].Value = EpExtendedMethodes.EpH_ToUpperFirstLetter(currentGroup);
                    sheet[4, 0].Style = EpNazivPreduzecaStyle;

                    // REDOVI_ZAGLAVLJA must contain at least five entries for rows 5–9. With
                    // fewer, the indexer throws, and the outer catch shows the error and returns
                    // false.
                    sheet[5, 0].Value = args.REDOVI_ZAGLAVLJA[0].ToString();
                    sheet[5, 0].Style = EpOstaliHeaderStyle;

                    sheet[6, 0].Value = args.REDOVI_ZAGLAVLJA[1].ToString();
                    sheet[6, 0].Style = EpStyleSifraProdmesta;
                    sheet[7, 0].Value = args.REDOVI_ZAGLAVLJA[2].ToString();
                    sheet[7, 0].Style = EpStyleSifraProdmesta;
                    sheet[8, 0].Value = args.REDOVI_ZAGLAVLJA[3].ToString();
                    sheet[8, 0].Style = EpStyleSifraProdmesta;
                    sheet[9, 0].Value = args.REDOVI_ZAGLAVLJA[4].ToString();
                    sheet[9, 0].Style = EpStyleSifraProdmesta;

                    // The column headings go in row 10, in the order of colsData, one column per
                    // entry from column 0.
                    column = 0;
                    //header
                    sheet.Rows[10].Height = 11 * 40;
                    foreach (var column1 in colsData)
                    {
                        // Each heading's style comes from GetHeaderStyle using the column's
                        // original index, not its position on the sheet.
                        XLStyle header = GetHeaderStyle(column1.ColumnIndex, book);

                        sheet[10, column].Value = column1.ColumnHeader;
                        sheet[10, column].Style = header;

                        column++;
                    }
#endregion

#region ExportToExcelRange

                    // Print options apply to this single sheet: black and white, two copies, no
                    // side margins, portrait, horizontally centred.
                    var print = sheet.PrintSettings;

                    // --------- setovanje stampe ----------
                    print.BlackAndWhite = true;
                    print.Copies = 2;
                    print.MarginTop = 1;
                    print.MarginBottom = 1;
                    print.MarginLeft = 0;
                    print.MarginRight = 0;
                    print.Landscape = false;
                    print.CenterHorizontal = true;
                    #endregion

                    //To control the way data is saved i.e. XLS or XLSX Excel 2010 only
                    bool functionReturnValue = true;
                    //User choosed the name for file
                    SaveFileDialog saveExcelFileDlg = new SaveFileDialog();
                    try
                    {

                        // The initial directory is taken from the text of the
                        // SpecialFolder.Personal enum value.
                        saveExcelFileDlg.InitialDirectory = Convert.ToString(Environment.SpecialFolder.Personal);
                        // The suggested file name is the truncated sheet name plus a timestamp.
                        // The time contains colons, which a Windows file name cannot hold, so the
                        // stamp goes through EpH_RemoveInvalidFilePathCharacters with "_" as the
                        // replacement.
                        saveExcelFileDlg.FileName = sheetName + " - " + EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), "_");

                        // functionReturnValue is set to true just above, so the dialog offers only
                        // the .xlsx filter.
                        if (functionReturnValue == false)
                        {
                            saveExcelFileDlg.Filter = "Excel|*.xls|Excel 2010|*.xlsx";
                        }
                        else
                        {
                            saveExcelFileDlg.Filter = "Excel 2010|*.xlsx";
                            //.xlsx  
                        }

                        // FilterIndex is 1-based, so 1 selects the first filter entry.
                        saveExcelFileDlg.FilterIndex = 1;
                        // If the user cancels, nothing is saved, and the method still reaches
                        // result = true below.
                        if (saveExcelFileDlg.ShowDialog() == DialogResult.OK)
                        {
                            try
                            {
                                book.Save(saveExcelFileDlg.FileName);
                            }
                            catch (Exception excl)
                            {
                                // A save failure with exactly this message shows info message
                                // 6829; any other failure shows the raw message. Both return
                                // false, and the finally blocks still dispose the dialog and raise
                                // the stop event.
                                if (excl.Message == @"Failed to create storage file.")
                                {
                                    PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                                    return false;
                                }
                                PorukaDlg.PrikaziGresku(excl.Message);
                                return false;
                            }



                            // After a successful save, question 6915 asks whether to open the
                            // file; Yes opens it with EpH_OtvoriDokument.
                            if (PorukaDlg.PrikaziDialogPitanjeDaNe(BazneFunkcije.dajTextPoruke("6915")) == DialogResult.Yes)
                            {
                                BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(saveExcelFileDlg.FileName);
                            }
                            else
                            {
                                // A No answer shows a yes/no message box built from texts 4 and
                                // 4389.
                                EpMessageBox.Show(BazneFunkcije.dajTextPoruke("4"), BazneFunkcije.dajTextPoruke("4389"), true, EpMessageBoxType.Buttons_Yes_No, EpMessageBoxIcon.Error);
                            }

                        }

                        // result becomes true whether the user saved the file or cancelled the
                        // dialog.
                        result = true;
                    }
                    finally
                    {
                        // The dialog is disposed on every exit from the inner try, including the
                        // early returns after a failed save.
                        if (saveExcelFileDlg != null)
                            ((IDisposable)saveExcelFileDlg).Dispose();
                    }
                }
                catch (Exception ex)
                {
                    // Any exception not handled above, such as missing header lines or a null
                    // grid, is shown to the user and leaves result false.
                    PorukaDlg.PrikaziGresku(ex.Message);
                }
                finally
                {
                    // The stop event is raised on every path after the start event, including
                    // validation returns and exceptions.
                    OnEpH_C1_StopExport(new object(), new EpH_C1_StopExportEventArgs());
                }

                return result;
            }

            /// <summary>
            /// Writes each table of args.DS to its own sheet, using the same header layout on each,
            /// and saves the workbook like the single-sheet export. At least two tables are
            /// required. Returns true once the save dialog has been handled, and false on missing
            /// data, a failed save or any exception.
            /// </summary>
            public static bool EpH_EpUporedniPregledPrebacaja()
            {
                bool result = false;
                try
                {
                    var args = new EpH_C1_StartExportEventArgs(null, null, "", "", new List<string>(),
                        new List<EpH_ExcelColumnsData>(), null, null, null);
                    OnEpH_C1_StartExport(new object(), args);

                    DataView newView = null;

                    // A missing DataSet shows message 5719 and returns false.
                    if (args.DS == null)
                    {
                        PorukaDlg.PrikaziGresku(GetTekstPoruke(5719));
                        return false;
                    }
                    // Fewer than two tables gives the same message, since the first two sheets are
                    // named by index as Izlaz and Ulaz.
                    if (args.DS.Tables.Count < 2)
                    {
                        PorukaDlg.PrikaziGresku(GetTekstPoruke(5719));
                        return false;
                    }

                    Color boja1 = ColorTranslator.FromHtml("#C5EFF7");
                    Color body1 = Color.Black;
                    Color boja2 = ColorTranslator.FromHtml("#C8F7C5");
                    Color body2 = Color.Black;
                    Color bojaPosd = ControlPaint.LightLight(ColorTranslator.FromHtml("#4ECDC4"));

                    // create workbook/worksheet 
                    C1XLBook book = new C1XLBook();
                    book.Sheets.Clear();

                    //stilovi 
                    XLStyle _totalBoldNo = new EpH_XLStyles.EpH_XLStyleBold(book, "#,##0.00", boja1);
                    XLStyle _normalNo = new EpH_XLStyles.EpH_XLStyleNormal(book, "#,##0.00");
                    XLStyle _normalBoldNo = new EpH_XLStyles.EpH_XLStyleBold(book, "#,##0.00", boja2);

                    XLStyle _totalBoldString = new EpH_XLStyles.EpH_XLStyleBold(book, "", boja1);
                    XLStyle _normalString = new EpH_XLStyles.EpH_XLStyleNormal(book, "");
                    XLStyle _normalBoldString = new EpH_XLStyles.EpH_XLStyleBold(book, "", boja2);

                    XLStyle _totalBoldInteger = new EpH_XLStyles.EpH_XLStyleBold(book, "#", boja1);
                    XLStyle _normalInteger = new EpH_XLStyles.EpH_XLStyleNormal(book, "#");
                    XLStyle _normalBoldInteger = new EpH_XLStyles.EpH_XLStyleBold(book, "#", boja2);

                    XLStyle EpStyleHeader = new EpH_XLStyles.EpH_XLStyleHeader(book, bojaPosd);
                    XLStyle EpNazivPreduzecaStyle = new EpH_XLStyles.EpH_XLStyleHeader(book, 12);
                    XLStyle EpOstaliHeaderStyle = new EpH_XLStyles.EpH_XLStyleHeader(book, 8);
                    XLStyle EpStyleSifraProdmesta = new EpH_XLStyles.EpH_XLStyleHeader(book, 7.5f);
                    EpStyleSifraProdmesta.AlignHorz = XLAlignHorzEnum.Center;

                    XLStyle _total = new EpH_XLStyles.EpH_XLStyleTotal(book, bojaPosd);
                    XLStyle _totalInteger = new EpH_XLStyles.EpH_XLStyleTotal(book, bojaPosd);
                    _totalInteger.Format = "#";
                    _totalInteger.AlignHorz = XLAlignHorzEnum.Center;
                    XLStyle _totalNo = new EpH_XLStyles.EpH_XLStyleTotal(book, bojaPosd);
                    _totalNo.Format = "#,##0.00";
                    _totalNo.AlignHorz = XLAlignHorzEnum.Center;

                    //dodatni
                    XLStyle _underScore1 = new EpH_XLStyles.EpH_XLStyleBold(book, "", Color.Empty);
                    _underScore1.AlignHorz = XLAlignHorzEnum.Center;
                    _underScore1.AlignVert = XLAlignVertEnum.Bottom;
                    _underScore1.BorderBottom = XLLineStyleEnum.Double;

                    //procenat
                    XLStyle _totalBoldKoef = new EpH_XLStyles.EpH_XLStyleBold(book, "#,##0.00%", boja1);
                    XLStyle _normalKoef = new EpH_XLStyles.EpH_XLStyleNormal(book, "#,##0.00%");
                    XLStyle _normalBoldKoef = new EpH_XLStyles.EpH_XLStyleBold(book, "#,##0.00%", boja2);

                    //ovde se ubacuju PS-i (tj. radni listovi)
                    for (int DSTablesCounter = 0; DSTablesCounter <= args.DS.Tables.Count - 1; DSTablesCounter++)
                    {
                        // Rows come from each table's DefaultView, so any Sort or RowFilter set on
                        // that view decides which rows appear and in what order.
                        newView = args.DS.Tables[DSTablesCounter].DefaultView;

                        // Table 0 gives "Izlaz", table 1 gives "Ulaz" and any further table gives
                        // an empty name.
                        string sheetName = GetSheetNameUporedniPregledPrebacaja(DSTablesCounter);

                        // The names produced by index are short; the 30-character cut only matters
                        // for longer names.
                        if (sheetName.Length > 30)
                        {
                            sheetName = sheetName.Substring(0, 30);
                        }

                        XLSheet sheet = book.Sheets.Add(sheetName);

                        #region Generic Stampa tabelarnog prikaza => DataGridView ili DataTable

                        // colsData is cloned again for every table, so each sheet starts from the
                        // caller's column list and adds its own derived columns.
                        List<EpH_ExcelColumnsData> colsData =
                            EpExtendedMethodes.EpH_DeepClone<List<EpH_ExcelColumnsData>>(args.COLUMNS_DATA);

                        string currentGroup = "";
                        string t_naslov = "";
                        //inicijalizacija
                        int row = 0;
                        int column = 0;

                        // When the caller supplies no columns, they are derived from this table's
                        // columns in table order, recording each column's Ordinal for
                        // GetHeaderStyle.
                        if (colsData.Count == 0 && newView != null)
                        {
                            foreach (DataColumn dcol in newView.Table.Columns)
                            {
                                // These five columns are excluded here and in the data loop by the
                                // same IsContinue checks, which keeps the headings aligned with
                                // the data columns.
                                if (IsContinue(dcol, "Id")) continue;
                                if (IsContinue(dcol, "fk_orgjed")) continue;
                                if (IsContinue(dcol, "oznacen")) continue;
                                if (IsContinue(dcol, "KorisnikIzmenio")) continue;
                                if (IsContinue(dcol, "KorisnikIzmenioDatum")) continue;

                                // The heading texts for six known columns come from
                                // GetTekstLekseme with fixed lexeme numbers.
                                if (IsContinue(dcol, "SifraOJ"))
                                {
                                    t_naslov = GetTekstLekseme(2373);
                                }
                                else if (IsContinue(dcol, "NazivOJ"))
                                {
                                    t_naslov = GetTekstLekseme(3257);
                                }
                                else if (IsContinue(dcol, "VSL"))
                                {
                                    t_naslov = GetTekstLekseme(9599);
                                }
                                else if (IsContinue(dcol, "VSL_NAZIV"))
                                {
                                    t_naslov = GetTekstLekseme(1307);
                                }
                                else if (IsContinue(dcol, "Broj"))
                                {
                                    t_naslov = GetTekstLekseme(5315);
                                }
                                else if (IsContinue(dcol, "Datum"))
                                {
                                    t_naslov = GetTekstLekseme(717);
                                }

                                // t_naslov is assigned only for the six names above, so any other
                                // column is added with whatever text t_naslov already holds,
                                // starting from an empty string on each sheet.
                                colsData.Add(new EpH_ExcelColumnsData(t_naslov,
                                    GetColumnWidth(dcol.ColumnName), null, dcol.Ordinal));
                            }
                        }

                        //setovanje izvesne sirine kolone
                        sheet.DefaultColumnWidth = 2000;

                        // Layout: rows 0–6 hold the header block, row 7 the column headings, and
                        // data starts at row 8.
                        row = 8;
                        column = 0;
                        int nextrow = row;

                        //odnos Grupe i Subgrupe 
                        sheet.OutlinesBelow = false;
                        sheet.OutlinesRight = true;

                        // 4. export
                        object val = null;
                        bool total = false;
                        int brojac = -1;

                        //upis podataka

                        foreach (DataRowView rw in newView)
                        {
                            // Columns are visited in table order, the same order used to build the
                            // headings, so each value lands under its heading.
                            foreach (DataColumn cell in newView.Table.Columns)
                            {
                                try
                                {
                                    // Skipping an excluded column does not advance column, so the
                                    // remaining values stay contiguous from column 0.
                                    if (IsContinue(cell, "Id")) continue;
                                    if (IsContinue(cell, "fk_orgjed")) continue;
                                    if (IsContinue(cell, "oznacen")) continue;
                                    if (IsContinue(cell, "KorisnikIzmenio")) continue;
                                    if (IsContinue(cell, "KorisnikIzmenioDatum")) continue;

                                    // The default value is the field's text; typed branches below
                                    // replace it with a converted value.
                                    val = rw[cell.ColumnName].ToString();

                                    if (cell.DataType == typeof(Int16))
                                    {
                                        val = rw[cell.ColumnName].AspToInt16();
                                        sheet[row, column].Style = (total == false) ? _normalInteger : _totalBoldInteger;
                                    }
                                    else if (cell.DataType == typeof(Int32))
                                    {
                                        val = rw[cell.ColumnName].AspToInt32();
                                        sheet[row, column].Style = (total == false) ? _normalInteger : _totalBoldInteger;
                                    }
                                    else if (cell.DataType == typeof(Int64))
                                    {
                                        val = rw[cell.ColumnName].AspToInt64();
                                        sheet[row, column].Style = (total == false) ? _normalInteger : _totalBoldInteger;
                                    }
                                    else if (cell.DataType == typeof(DateTime))
                                    {
                                        // Dates before 1900 are written as an empty string; other
                                        // dates as dd.MM.yyyy text in the string style. A default
                                        // DateTime, year 1, therefore produces an empty cell.
                                        DateTime date = rw[cell.ColumnName].AspToDateTime();
                                        val = (date.Date.Year < 1900) ? "" : date.Date.ToString("dd.MM.yyyy");
                                        sheet[row, column].Style = (total == false) ? _normalString : _totalBoldString;
                                    }
                                    else if (cell.DataType == typeof(Decimal))
                                    {
                                        val = rw[cell.ColumnName].AspToDecimal();
                                        sheet[row, column].Style = (total == false) ? _normalNo : _totalBoldNo;
                                    }
                                    else if (cell.DataType == typeof(Boolean))
                                    {
                                        // Boolean fields are written as converted boolean values
                                        // under the integer style.
                                        val = rw[cell.ColumnName].AspToBoolean();
                                        sheet[row, column].Style = (total == false) ? _normalInteger : _totalBoldInteger;
                                    }
                                    else
                                        sheet[row, column].Style = (total == false) ? _normalString : _totalBoldString;

                                    sheet[row, column].Value = val;

                                    column++;

                                }
                                catch (Exception ex)
                                {
                                    // Any failure on one field stops the whole export with the
                                    // exception message and returns false.
                                    PorukaDlg.PrikaziGresku(ex.Message);
                                    return false;
                                }
                            }

                            // After each view row, writing moves to the next sheet row and back to
                            // column 0.
                            row++;
                            column = 0;
                        }

                        // move to next line    
                        row++;
                        column = 0;

                        //spajanje celija zaglavlja
                        for (int mergeRow = 0; mergeRow < 7; mergeRow++)
                        {
                            // Header rows 0–6 are each merged across all exported columns of this
                            // sheet.
                            XLCellRange range = new XLCellRange(mergeRow, mergeRow, 0, colsData.Count - 1);
                            sheet.MergedCells.Add(range);
                        }

                        //Header za svaki radni list
                        sheet[0, 0].Value = Setuj.pNazivAktivnogPreduzeca;
                        // Rows 0–2 carry the active company's name, address and place from Setuj.
                        sheet[0, 0].Style = EpStyleSifraProdmesta;
                        sheet[1, 0].Value = Setuj.pAdresaAktivnogPreduzeca;
                        sheet[1, 0].Style = EpStyleSifraProdmesta;
                        sheet[2, 0].Value = Setuj.pMestoAktivnogPreduzeca;
                        sheet[2, 0].Style = EpStyleSifraProdmesta;
                        // Every sheet gets the same title, args.SHEET_NAME, in the 12-point style;
                        // a null name throws and is reported by the outer catch.
                        sheet[3, 0].Value = args.SHEET_NAME.ToString();
                        sheet[3, 0].Style = EpNazivPreduzecaStyle;

                        // REDOVI_ZAGLAVLJA must have at least three entries, for rows 4–6; with
                        // fewer, the outer catch reports the error.
                        sheet[4, 0].Value = args.REDOVI_ZAGLAVLJA[0].ToString();
                        sheet[4, 0].Style = EpOstaliHeaderStyle;

                        sheet[5, 0].Value = args.REDOVI_ZAGLAVLJA[1].ToString();
                        sheet[5, 0].Style = EpStyleSifraProdmesta;
                        sheet[6, 0].Value = args.REDOVI_ZAGLAVLJA[2].ToString();
                        sheet[6, 0].Style = EpStyleSifraProdmesta;

                        column = 0;
                        //header
                        sheet.Rows[7].Height = 11 * 40;
                        // Headings go in row 7, one per colsData entry from column 0, styled by
                        // GetHeaderStyle using the original column index.
                        foreach (var column1 in colsData)
                        {
                            XLStyle header = GetHeaderStyle(column1.ColumnIndex, book);

                            sheet[7, column].Value = column1.ColumnHeader;
                            sheet[7, column].Style = header;

                            column++;
                        }
                        #endregion
                    }

                    #region ExportToExcelRange

                    // Only the first sheet receives these print options; the other sheets keep the
                    // library defaults.
                    var print = book.Sheets[0].PrintSettings;

                    // --------- setovanje stampe ----------
                    print.BlackAndWhite = true;
                    print.Copies = 2;
                    print.MarginTop = 1;
                    print.MarginBottom = 1;
                    print.MarginLeft = 0;
                    print.MarginRight = 0;
                    print.Landscape = false;
                    print.CenterHorizontal = true;
                    #endregion

                    //To control the way data is saved i.e. XLS or XLSX Excel 2010 only
                    bool functionReturnValue = true;
                    //User choosed the name for file
                    SaveFileDialog saveExcelFileDlg = new SaveFileDialog();
                    try
                    {

                        saveExcelFileDlg.InitialDirectory = Convert.ToString(Environment.SpecialFolder.Personal);
                        // The suggested file name uses args.FILE_NAME rather than a sheet name,
                        // followed by a timestamp with characters that are invalid in file names
                        // replaced by "_".
                        saveExcelFileDlg.FileName = args.FILE_NAME + " - " + EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), "_");

                        // functionReturnValue is true, so only the .xlsx filter is offered.
                        if (functionReturnValue == false)
                        {
                            saveExcelFileDlg.Filter = "Excel|*.xls|Excel 2010|*.xlsx";
                        }
                        else
                        {
                            saveExcelFileDlg.Filter = "Excel 2010|*.xlsx";
                            //.xlsx  
                        }

                        saveExcelFileDlg.FilterIndex = 1;
                        // Cancelling the dialog skips saving, and result still becomes true below.
                        if (saveExcelFileDlg.ShowDialog() == DialogResult.OK)
                        {
                            try
                            {
                                book.Save(saveExcelFileDlg.FileName);
                            }
                            catch (Exception excl)
                            {
                                // This exact message shows info message 6829; other save errors
                                // show their own message. Both return false.
                                if (excl.Message == @"Failed to create storage file.")
                                {
                                    PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                                    return false;
                                }
                                PorukaDlg.PrikaziGresku(excl.Message);
                                return false;
                            }

                            // After saving, question 6915 offers to open the file.
                            if (PorukaDlg.PrikaziDialogPitanjeDaNe(BazneFunkcije.dajTextPoruke("6915")) == DialogResult.Yes)
                            {
                                BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(saveExcelFileDlg.FileName);
                            }
                            else
                            {
                                EpMessageBox.Show(BazneFunkcije.dajTextPoruke("4"), BazneFunkcije.dajTextPoruke("4389"), true, EpMessageBoxType.Buttons_Yes_No, EpMessageBoxIcon.Error);
                            }

                        }

                        // result is true once the dialog has been handled, saved or cancelled.
                        result = true;
                    }
                    finally
                    {
                        // The dialog is disposed on every exit from the inner try.
                        if (saveExcelFileDlg != null)
                            ((IDisposable)saveExcelFileDlg).Dispose();
                    }
                }
                catch (Exception ex)
                {
                    // Any unhandled exception is shown to the user and leaves result false.
                    PorukaDlg.PrikaziGresku(ex.Message);
                }
                finally
                {
                    // The stop event always follows the start event, whatever path the method
                    // took.
                    OnEpH_C1_StopExport(new object(), new EpH_C1_StopExportEventArgs());
                }

                return result;
            }


            /// <summary>
            /// Maps a table's position in the DataSet to its sheet name: 0 gives "Izlaz", 1 gives
            /// "Ulaz" and any other index an empty string.
            /// </summary>
            private static string GetSheetNameUporedniPregledPrebacaja(int tableIndex)
            {
                switch (tableIndex)
                {
                    case 0:
                        return "Izlaz";
                    case 1:
                        return "Ulaz";
                    default:
                        return "";
                }
            }
            #endregion
        }
    }
}
