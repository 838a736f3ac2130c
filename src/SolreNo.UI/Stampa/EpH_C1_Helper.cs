/*
 * Builds an XLSX workbook with one sheet per table of a DataSet supplied by a start-export event
 * handler, then lets the user save it and optionally open it. EpH_POPDV_Konfiguracija raises
 * OnEpH_C1_StartExport with empty arguments and relies on the handler to fill DS, COLUMNS_DATA,
 * REDOVI_ZAGLAVLJA and FILE_NAME. On each sheet it writes company title rows, a header row and
 * data rows, and from the second sheet on it groups runs of rows that repeat the first column into
 * outlines. GetSheetName supplies the names for the first three tables. OnEpH_C1_StopExport is
 * raised from a finally block, so it fires on every way out of the method, whether the export
 * succeeds, fails or is cancelled.
 */
using BazneKlase;
using BibliotekaKlasa;
using C1.C1Excel;
using EpControls;
using Europos.Windows.Controls;
using Europos.Windows.Controls.HubieDialogs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SolreNo.UI.Stampa
{
    /// <summary>
    /// Posebne nadogradnje za rad sa C1 kontrolama
    /// </summary>
    public static partial class EpH_C1_Helper
    {
        /// <summary>
        /// Posebne nadogradnje za rad sa C1 kontrolama, c1FlexGrid
        /// </summary>
        public static partial class EpH_ExportToExcel
        {
            /// <summary>
            /// Ispis Grupa-Stavka za POPDV konfiguraciju
            /// </summary>
            /// <returns></returns>
            public static bool EpH_POPDV_Konfiguracija()
            {
                // ret stays false unless the whole build and the save step complete; every early
                // return inside the try also yields false.
                bool ret = false;

                try
                {
                    // Every data field starts null or empty, and the OnEpH_C1_StartExport handler
                    // is expected to replace them. DS, COLUMNS_DATA, REDOVI_ZAGLAVLJA and
                    // FILE_NAME are all read below.
                    EpH_C1_StartExportEventArgs epH_C1_StartExportEvent = new EpH_C1_StartExportEventArgs(null, null, string.Empty, string.Empty, new List<string>(), new List<EpH_ExcelColumnsData>(), null, null, null);
                    OnEpH_C1_StartExport(new object(), epH_C1_StartExportEvent);

                    DataView Dataview = null;
                    // A missing DataSet, or one with fewer than three tables, stops the export
                    // with the same error message and returns false; the finally block still
                    // raises the stop event.
                    if (epH_C1_StartExportEvent.DS == null) { PorukaDlg.PrikaziGresku(GetTekstPoruke(5719)); return false; }
                    if (epH_C1_StartExportEvent.DS.Tables.Count < 3) { PorukaDlg.PrikaziGresku(GetTekstPoruke(5719)); return false; }

                    Color SiveKolonaHeader = ColorTranslator.FromHtml("#C5EFF7");
                    Color SiveKolonaText = Color.Black;
                    Color SiveKolonaHeaderTitle = ColorTranslator.FromHtml("#C8F7C5");
                    Color SiveKolonaTextTitle = Color.Black;
                    // ControlPaint.LightLight produces a much lighter tint of the given colour,
                    // used as the fill of the header and total style variants.
                    Color stilTotalniRed = ControlPaint.LightLight(ColorTranslator.FromHtml("#4ECDC4"));

                    // Clearing the sheet collection means Sheets[0] later refers to the sheet
                    // written for the first table, which is the one the print settings are applied
                    // to.
                    C1XLBook c1XLBook = new C1XLBook();
                    c1XLBook.Sheets.Clear();
                    c1XLBook.CompatibilityMode = C1.C1Excel.CompatibilityMode.XLSX;

                    // Styles come in pairs: the Bold variants carry a fill colour and the Normal
                    // variants carry none. "#,##0.00" shows two decimals with thousands grouping,
                    // "#" shows whole numbers, and the empty format is the one paired with text
                    // and date cells.
                    XLStyle stilSiveKolone = new EpH_XLStyles.EpH_XLStyleBold(c1XLBook, "#,##0.00", SiveKolonaHeader);
                    XLStyle stilSiveKolone2 = new EpH_XLStyles.EpH_XLStyleNormal(c1XLBook, "#,##0.00");
                    XLStyle stilSiveKolonaTitle = new EpH_XLStyles.EpH_XLStyleBold(c1XLBook, "#,##0.00", SiveKolonaHeaderTitle);
                    XLStyle stilSiveKolonaString = new EpH_XLStyles.EpH_XLStyleBold(c1XLBook, "", SiveKolonaHeader);
                    XLStyle stilSiveKolonaString2 = new EpH_XLStyles.EpH_XLStyleNormal(c1XLBook, "");
                    XLStyle stilSiveKolonaTitleString = new EpH_XLStyles.EpH_XLStyleBold(c1XLBook, "", SiveKolonaHeaderTitle);
                    XLStyle stilSiveKolonaInt = new EpH_XLStyles.EpH_XLStyleBold(c1XLBook, "#", SiveKolonaHeader);
                    XLStyle stilSiveKolonaInt2 = new EpH_XLStyles.EpH_XLStyleNormal(c1XLBook, "#");
                    XLStyle stilSiveKolonaTitleInt = new EpH_XLStyles.EpH_XLStyleBold(c1XLBook, "#", SiveKolonaHeaderTitle);
                    // Header variants take either a fill colour or a font size. 12F is used for
                    // the main title in row 4, 8F for the per-sheet subtitle in row 5, and the
                    // left-aligned 7.5F style for the company lines in rows 0 to 2.
                    XLStyle stilSiveKolonaTitleString2 = new EpH_XLStyles.EpH_XLStyleHeader(c1XLBook, stilTotalniRed);
                    XLStyle stilSiveKolonaTitleString3 = new EpH_XLStyles.EpH_XLStyleHeader(c1XLBook, 12F);
                    XLStyle stilSiveKolonaTitleString5 = new EpH_XLStyles.EpH_XLStyleHeader(c1XLBook, 8F);
                    XLStyle stilSiveKolonaTitleString7 = new EpH_XLStyles.EpH_XLStyleHeader(c1XLBook, 7.5F) { AlignHorz = XLAlignHorzEnum.Left };
                    XLStyle stilSiveKolonaTitleInt2 = new EpH_XLStyles.EpH_XLStyleTotal(c1XLBook, stilTotalniRed);
                    XLStyle stilSiveKolonaTitleInt3 = new EpH_XLStyles.EpH_XLStyleTotal(c1XLBook, stilTotalniRed) { Format = "#", AlignHorz = XLAlignHorzEnum.Right };
                    XLStyle stilSiveKolonaTitleInt4 = new EpH_XLStyles.EpH_XLStyleTotal(c1XLBook, stilTotalniRed) { Format = "#,##0.00", AlignHorz = XLAlignHorzEnum.Right };
                    XLStyle stilSiveKolonaEmpty1 = new EpH_XLStyles.EpH_XLStyleBold(c1XLBook, "", Color.Empty) { AlignHorz = XLAlignHorzEnum.Left, AlignVert = XLAlignVertEnum.Top, BorderBottom = XLLineStyleEnum.Thin };
                    // The percent format multiplies by 100 for display, so a stored 0.125 appears
                    // as 12.50%.
                    XLStyle stilSiveKolonaDecimal = new EpH_XLStyles.EpH_XLStyleBold(c1XLBook, "#,##0.00%", SiveKolonaHeader);
                    XLStyle stilSiveKolonaDecimal2 = new EpH_XLStyles.EpH_XLStyleNormal(c1XLBook, "#,##0.00%");
                    XLStyle stilSiveKolonaTitleDecimal = new EpH_XLStyles.EpH_XLStyleBold(c1XLBook, "#,##0.00%", SiveKolonaHeaderTitle);


                    // Tables are written in DataSet order. The index i selects the column rules,
                    // the sheet name and the subtitle; only indices 0, 1 and 2 have rules of their
                    // own.
                    for (int i = 0; i <= epH_C1_StartExportEvent.DS.Tables.Count - 1; i++)
                    {
                        Dataview = epH_C1_StartExportEvent.DS.Tables[i].DefaultView;

                        // Names are cut to 30 characters because Excel limits sheet names to 31.
                        // The three names from GetSheetName are all shorter; the longest,
                        // "Grupa-VrstaPromene", has 18.
                        string SheetName = GetSheetName(i);
                        if (SheetName.Length > 30) SheetName = SheetName.Substring(0, 30);
                        XLSheet c1XLSheet = c1XLBook.Sheets.Add(SheetName);
                        // A deep clone is taken for each sheet, so columns appended from the
                        // DataTable below stay local to that sheet and do not pile up in the
                        // handler's list across tables.
                        List<EpH_ExcelColumnsData> columnsData = EpExtendedMethodes.EpH_DeepClone(epH_C1_StartExportEvent.COLUMNS_DATA);

                        string columnHeader = "";

                        string naziv = "";

                        // Only when the handler supplied no column definitions are they derived
                        // from the table. Audit and key columns are skipped, known names get a
                        // lexeme text or a fixed label, and each kept column is appended with its
                        // width from GetColumnWidth and its ordinal as ColumnIndex.
                        if (columnsData.Count == 0)
                        {
                            if (Dataview != null)
                            {
                                foreach (DataColumn column in Dataview.Table.Columns)
                                {
                                    #region Grupa
                                    // These skip lists must match the ones in the row loop below.
                                    // Header cell k and data cell k are both placed at sheet
                                    // column k, counted over kept columns only, so a column
                                    // skipped in one loop but not the other shifts every later
                                    // value under the wrong header.
                                    if (i == 0)
                                    {
                                        if (IsContinue(column, "Pk_Id")) { continue; }
                                        else if (IsContinue(column, "Id")) { continue; }
                                        else if (IsContinue(column, "KorisnikUneo")) { continue; }
                                        else if (IsContinue(column, "KorisnikUneoDatum")) { continue; }
                                        else if (IsContinue(column, "KorisnikIzmenio")) { continue; }
                                        else if (IsContinue(column, "KorisnikIzmenioDatum")) { continue; }
                                        else if (IsContinue(column, "Sifra")) { columnHeader = GetTekstLekseme(25); }
                                        else if (IsContinue(column, "Naziv")) { columnHeader = GetTekstLekseme(26); }
                                        else if (IsContinue(column, "Naziv_Skr")) { columnHeader = GetTekstLekseme(27); }
                                        else if (IsContinue(column, "Opis")) { columnHeader = GetTekstLekseme(28); }
                                        else if (IsContinue(column, "Fk_St_645")) { columnHeader = "ID St 645"; }
                                        else if (IsContinue(column, "Naziv_Fk_St_645")) { columnHeader = GetTekstLekseme(15960); }
                                    }
                                    #endregion

                                    #region Grupa-Stavka
                                    else if (i == 1)
                                    {
                                        if (IsContinue(column, "Pk_Id")) { continue; }
                                        else if (IsContinue(column, "Id")) { continue; }
                                        else if (IsContinue(column, "KorisnikUneo")) { continue; }
                                        else if (IsContinue(column, "KorisnikUneoDatum")) { continue; }
                                        else if (IsContinue(column, "KorisnikIzmenio")) { continue; }
                                        else if (IsContinue(column, "KorisnikIzmenioDatum")) { continue; }
                                        else if (IsContinue(column, "SifraGrupe")) { columnHeader = GetTekstLekseme(25); }
                                        else if (IsContinue(column, "NazivGrupe")) { columnHeader = GetTekstLekseme(26); }
                                        else if (IsContinue(column, "Fk_St_236")) { columnHeader = "ID St 236"; }
                                        else if (IsContinue(column, "Naziv_St_236")) { columnHeader = GetTekstLekseme(16131); }
                                        else if (IsContinue(column, "Fk_St_647")) { columnHeader = "ID St 647"; }
                                        else if (IsContinue(column, "Naziv_St_647")) { columnHeader = GetTekstLekseme(16126); }
                                        else if (IsContinue(column, "Formula_1")) { columnHeader = "Formula 1"; }
                                        else if (IsContinue(column, "Formula_2")) { columnHeader = "Formula 2"; }
                                        else if (IsContinue(column, "VaziZaStorno")) { columnHeader = GetTekstLekseme(16151); }
                                        else if (IsContinue(column, "VaziZaValidaciju")) { columnHeader = GetTekstLekseme(16161); }

                                    }
                                    #endregion

                                    #region Grupa-VrstaPromene
                                    else if (i == 2)
                                    {
                                        if (IsContinue(column, "Pk_Id")) { continue; }
                                        else if (IsContinue(column, "Id")) { continue; }
                                        else if (IsContinue(column, "Fk_Id")) { continue; }
                                        else if (IsContinue(column, "SifraGrupe")) { columnHeader = GetTekstLekseme(25); }
                                        else if (IsContinue(column, "NazivGrupe")) { columnHeader = GetTekstLekseme(26); }
                                        else if (IsContinue(column, "DatumOd")) { columnHeader = GetTekstLekseme(30); }
                                        else if (IsContinue(column, "DatumDo")) { columnHeader = GetTekstLekseme(31); }
                                        else if (IsContinue(column, "Sifra")) { columnHeader = GetTekstLekseme(25); }
                                        else if (IsContinue(column, "Alfa_Sifra")) { columnHeader = GetTekstLekseme(33); }
                                        else if (IsContinue(column, "Naziv")) { columnHeader = GetTekstLekseme(26); }
                                        else if (IsContinue(column, "Id_StaticnaStavka")) { columnHeader = "ID SS 217"; }
                                        else if (IsContinue(column, "Naziv_StaticnaStavka")) { columnHeader = GetTekstLekseme(26); }
                                        else if (IsContinue(column, "Mnozitelj")) { columnHeader = GetTekstLekseme(568); }
                                    }
                                    #endregion

                                    // ColumnIndex stores the DataTable ordinal, not the sheet
                                    // column. For example, if the first two columns are skipped,
                                    // the column with ordinal 2 is written to sheet column 0, yet
                                    // GetHeaderStyle later receives 2.
                                    columnsData.Add(new EpH_ExcelColumnsData(columnHeader, GetColumnWidth(column.ColumnName), (EpH_GrupaKolona)null, column.Ordinal));
                                }
                            }
                        }

                        // Layout: rows 0 to 2 hold the company name, address and place, row 4 the
                        // main title, row 5 the sheet subtitle and row 7 the column headers. Data
                        // therefore starts at row 8, which is why rowIt begins there.
                        c1XLSheet.DefaultColumnWidth = 2000;
                        int rowIt = 8;
                        int colIt = 0;

                        // With OutlinesBelow false, the collapse control sits above each grouped
                        // run. This matches the grouping below, where the first row of a run stays
                        // at level 0 and the rows after it become its detail.
                        c1XLSheet.OutlinesBelow = false;
                        c1XLSheet.OutlinesRight = true;

                        object value = null;
                        // isFirstRow is not changed anywhere in this method, so every cell takes
                        // the first operand of each conditional, which is the Normal style without
                        // fill.
                        bool isFirstRow = true;
                        // Rows are read through DefaultView, so any sort or filter the handler set
                        // on the view decides which rows appear and in what order.
                        foreach (DataRowView rowView in Dataview)
                        {
                            foreach (DataColumn column in Dataview.Table.Columns)
                            {
                                // Any exception while converting or writing a cell shows its
                                // message and returns false at once. No file is saved, the partly
                                // built workbook is dropped, and the outer finally still raises
                                // the stop event.
                                try
                                {
                                    #region Grupa
                                    if (i == 0)
                                    {
                                        if (IsContinue(column, "Pk_Id")) { continue; }
                                        else if (IsContinue(column, "Id")) { continue; }
                                        else if (IsContinue(column, "KorisnikUneo")) { continue; }
                                        else if (IsContinue(column, "KorisnikUneoDatum")) { continue; }
                                        else if (IsContinue(column, "KorisnikIzmenio")) { continue; }
                                        else if (IsContinue(column, "KorisnikIzmenioDatum")) { continue; }
                                    }
                                    #endregion

                                    #region Grupa-Stavka
                                    else if (i == 1)
                                    {
                                        if (IsContinue(column, "Pk_Id")) { continue; }
                                        else if (IsContinue(column, "Id")) { continue; }
                                        else if (IsContinue(column, "KorisnikUneo")) { continue; }
                                        else if (IsContinue(column, "KorisnikUneoDatum")) { continue; }
                                        else if (IsContinue(column, "KorisnikIzmenio")) { continue; }
                                        else if (IsContinue(column, "KorisnikIzmenioDatum")) { continue; }
                                    }
                                    #endregion

                                    #region Grupa-VrstaPromene
                                    else if (i == 2)
                                    {
                                        if (IsContinue(column, "Pk_Id")) { continue; }
                                        else if (IsContinue(column, "Id")) { continue; }
                                        else if (IsContinue(column, "Fk_Id")) { continue; }
                                    }
                                    #endregion

                                    // value starts as the string form of the cell. It is replaced
                                    // by a typed value only for the numeric, date and boolean
                                    // column types, so that Excel receives those as values rather
                                    // than text.
                                    value = rowView[column.ColumnName].ToString();

                                    // short, int and long values go through the AspExt converters
                                    // and share the whole-number style "#".
                                    if (column.DataType == typeof(short))
                                    {
                                        value = AspExt.AspToInt16(rowView[column.ColumnName]);
                                        c1XLSheet[rowIt, colIt].Style = isFirstRow ? stilSiveKolonaInt2 : stilSiveKolonaInt;
                                    }
                                    else if (column.DataType == typeof(int))
                                    {
                                        value = AspExt.AspToInt32(rowView[column.ColumnName]);
                                        c1XLSheet[rowIt, colIt].Style = isFirstRow ? stilSiveKolonaInt2 : stilSiveKolonaInt;
                                    }
                                    else if (column.DataType == typeof(long))
                                    {
                                        value = AspExt.AspToInt64(rowView[column.ColumnName]);
                                        c1XLSheet[rowIt, colIt].Style = isFirstRow ? stilSiveKolonaInt2 : stilSiveKolonaInt;
                                    }
                                    else if (column.DataType == typeof(DateTime))
                                    {
                                        DateTime datum = AspExt.AspToDateTime(rowView[column.ColumnName]);
                                        // A year below 1900 becomes empty text, so a minimum date
                                        // such as DateTime.MinValue (year 1) shows as a blank
                                        // cell. Any other date is written as day.month.year text,
                                        // not as an Excel date value.
                                        value = datum.Date.Year < 1900 ? "" : datum.Date.ToString("dd.MM.yyyy");
                                        c1XLSheet[rowIt, colIt].Style = isFirstRow ? stilSiveKolonaString2 : stilSiveKolonaString;
                                    }
                                    else if (column.DataType == typeof(decimal))
                                    {
                                        value = AspExt.AspToDecimal(rowView[column.ColumnName]);
                                        c1XLSheet[rowIt, colIt].Style = isFirstRow ? stilSiveKolone2 : stilSiveKolone;
                                    }
                                    else if (column.DataType == typeof(bool))
                                    {
                                        // A boolean is stored as converted and is given the same
                                        // whole-number style as the integer types.
                                        value = AspExt.AspToBoolean(rowView[column.ColumnName]);
                                        c1XLSheet[rowIt, colIt].Style = isFirstRow ? stilSiveKolonaInt2 : stilSiveKolonaInt;
                                    }
                                    else c1XLSheet[rowIt, colIt].Style = isFirstRow ? stilSiveKolonaString2 : stilSiveKolonaString;

                                    c1XLSheet[rowIt, colIt].Value = value;

                                    // colIt advances only for written columns, which keeps each
                                    // data cell under the header built from the matching entry of
                                    // columnsData.
                                    colIt++;
                                }
                                catch (Exception e)
                                {
                                    PorukaDlg.PrikaziGresku(e.Message);
                                    return false;
                                }
                            }
                            // Moves to the next data row and restarts at sheet column 0.
                            rowIt++;
                            colIt = 0;
                        }

                        rowIt++;
                        colIt = 0;

                        int colCounter;
                        // Rows 0 to 6 are each merged across the full width of the table, from
                        // column 0 to columnsData.Count - 1, so the title texts span the header
                        // row. With 9 columns, for example, each of the seven rows becomes a
                        // single cell over columns 0 to 8. The XLCellRange arguments are first
                        // row, last row, first column, last column.
                        for (colCounter = 0; colCounter < 7; colCounter++)
                        {
                            XLCellRange mergedCells = new XLCellRange(colCounter, colCounter, 0, columnsData.Count - 1);
                            c1XLSheet.MergedCells.Add(mergedCells);
                        }

                        //Vrsta i zaglavlje izvoza
                        c1XLSheet[0, 0].Value = (object)Setuj.pNazivAktivnogPreduzeca;
                        // The company name, address and place are read from Setuj and share the
                        // small left-aligned header style.
                        c1XLSheet[0, 0].Style = stilSiveKolonaTitleString7;

                        c1XLSheet[1, 0].Value = (object)Setuj.pAdresaAktivnogPreduzeca;
                        c1XLSheet[1, 0].Style = stilSiveKolonaTitleString7;

                        c1XLSheet[2, 0].Value = (object)Setuj.pMestoAktivnogPreduzeca;
                        c1XLSheet[2, 0].Style = stilSiveKolonaTitleString7;

                        // REDOVI_ZAGLAVLJA[0] is the main title on every sheet, and entries 1 to 3
                        // are the subtitles of sheets 0 to 2. The handler must therefore supply at
                        // least four entries; otherwise the index error ends the export through
                        // the outer catch. Sheets beyond index 2 get no subtitle.
                        c1XLSheet[4, 0].Value = (object)epH_C1_StartExportEvent.REDOVI_ZAGLAVLJA[0].ToString();
                        c1XLSheet[4, 0].Style = stilSiveKolonaTitleString3;

                        if (i == 0)
                        {
                            c1XLSheet[5, 0].Value = (object)epH_C1_StartExportEvent.REDOVI_ZAGLAVLJA[1].ToString();
                            c1XLSheet[5, 0].Style = stilSiveKolonaTitleString5;
                        }
                        else if (i == 1)
                        {
                            c1XLSheet[5, 0].Value = (object)epH_C1_StartExportEvent.REDOVI_ZAGLAVLJA[2].ToString();
                            c1XLSheet[5, 0].Style = stilSiveKolonaTitleString5;
                        }
                        else if (i == 2)
                        {
                            c1XLSheet[5, 0].Value = (object)epH_C1_StartExportEvent.REDOVI_ZAGLAVLJA[3].ToString();
                            c1XLSheet[5, 0].Style = stilSiveKolonaTitleString5;
                        }

                        colIt = 0;
                        // Row 7 is made taller than the default rows so the header texts fit.
                        c1XLSheet.Rows[7].Height = 440;
                        //Logika za Kolone Naziva
                        foreach (EpH_ExcelColumnsData columnData in columnsData)
                        {
                            // GetHeaderStyle receives the DataTable ordinal stored in ColumnIndex,
                            // not the sheet column, together with the book the style belongs to.
                            XLStyle headerStyle = GetHeaderStyle(columnData.ColumnIndex, c1XLBook);
                            c1XLSheet[7, colIt].Value = (object)columnData.ColumnHeader;
                            c1XLSheet[7, colIt].Style = headerStyle;
                            colIt++;
                        }

                        // Outlining is applied from the second sheet on; the first sheet lists its
                        // rows without nesting.
                        if (i > 0)
                        {
                            naziv = "";

                            try
                            {
                                // colCounter is reused here as a row index. A row whose column 0
                                // text equals the previous row's gets outline level 1; for
                                // example, values A, A, A, B, B give levels 0, 1, 1, 0, 1, so the
                                // first row of each group stays visible as the collapsible head.
                                for (colCounter = 8; colCounter < c1XLSheet.Rows.Count; colCounter++)
                                {
                                    // If a column 0 cell holds no value, ToString throws and the
                                    // empty catch ends grouping for the rest of this sheet without
                                    // any message, while the export goes on.
                                    if (naziv != c1XLSheet[colCounter, 0].Value.ToString())
                                    {
                                        naziv = c1XLSheet[colCounter, 0].Value.ToString();
                                    }
                                    else
                                    {
                                        c1XLSheet.Rows[colCounter].OutlineLevel = 1;
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }

                    }

                    //Podesavanja stampanja
                    XLPrintSettings PrintSettings = c1XLBook.Sheets[0].PrintSettings;

                    // These settings are applied to Sheets[0] only, which is the sheet of the
                    // first table; the other sheets keep their own defaults.
                    PrintSettings.BlackAndWhite = true;
                    PrintSettings.Copies = 2;
                    PrintSettings.MarginTop = 1d;
                    PrintSettings.MarginBottom = 1d;
                    PrintSettings.MarginLeft = 0d;
                    PrintSettings.MarginRight = 0d;
                    PrintSettings.Landscape = false;
                    PrintSettings.CenterHorizontal = true;

                    // The flag is fixed to true, so only the .xlsx filter is offered and
                    // FilterIndex 1 selects it, in line with the XLSX CompatibilityMode set on the
                    // book.
                    bool IsExcel2010Kompatibilan = true;

                    SaveFileDialog saveFileDialog = new SaveFileDialog();

                    try
                    {
                        saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        // The colons in HH:mm:ss are not valid in Windows file names, which is why
                        // the timestamp goes through EpH_RemoveInvalidFilePathCharacters with "_"
                        // as the replacement before being appended to FILE_NAME.
                        saveFileDialog.FileName = epH_C1_StartExportEvent.FILE_NAME + " - " + EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), "_");

                        if (!IsExcel2010Kompatibilan)
                        {
                            saveFileDialog.Filter = "Excel|*.xls|Excel 2010|*.xlsx";
                        }
                        else
                            saveFileDialog.Filter = "Excel 2010|*.xlsx";

                        saveFileDialog.FilterIndex = 1;

                        // If the user cancels, nothing is saved, no message appears and the method
                        // still returns true.
                        if (saveFileDialog.ShowDialog() == DialogResult.OK)
                        {
                            try
                            {
                                c1XLBook.Save(saveFileDialog.FileName);
                            }
                            catch (Exception e)
                            {
                                // A failure with exactly this message text gets a dedicated
                                // information message instead of the raw error. The test compares
                                // the exception text, so any other wording falls through to the
                                // generic error. Both paths return false.
                                if (e.Message == "Failed to create storage file.")
                                {
                                    PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                                    return false;
                                }

                                PorukaDlg.PrikaziGresku(e.Message);
                                return false;
                            }

                            // After a successful save the user is asked whether to open the file.
                            // Yes passes the saved path to EpH_OtvoriDokument; No shows an
                            // information box instead.
                            if (PorukaDlg.PrikaziDialogPitanjeDaNe(BazneFunkcije.dajTextPoruke("6915")) == DialogResult.Yes)
                                BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(saveFileDialog.FileName);
                            else
                                BazneKlase.EpUtil.EpMessageBox.Show(BazneFunkcije.dajTextPoruke("4"), BazneFunkcije.dajTextPoruke("4389"), true, BazneKlase.EpUtil.EpMessageBoxType.Info, BazneKlase.EpUtil.EpMessageBoxIcon.Asterix);
                        }
                    }
                    finally
                    {
                        // The dialog is disposed on every path out of the inner try, including the
                        // early returns after a failed save.
                        if (saveFileDialog != null) saveFileDialog.Dispose();
                    }
                    // Reached only when no earlier return was taken; a cancelled save dialog also
                    // arrives here and counts as success.
                    ret = true;
                }
                catch (Exception e)
                {
                    // Any exception not caught by the per-cell handler, such as a missing
                    // REDOVI_ZAGLAVLJA entry, is shown as a message, and ret stays false.
                    PorukaDlg.PrikaziGresku(e.Message);
                }
                finally
                {
                    // Runs on every exit, including early returns and caught exceptions; a new
                    // object is passed as sender rather than any caller reference.
                    OnEpH_C1_StopExport(new object(), new EpH_C1_StopExportEventArgs());
                }

                return ret;
            }
            /// <summary>
            /// Dohvata ime Excela dokumenta za ispis uvezene grupe
            /// </summary>
            /// <param name="tableIndex"></param>
            /// <returns></returns>
            private static string GetSheetName(int tableIndex)
            {
                // Indices 0 to 2 map to the names of the three tables this export expects. Any
                // other index yields an empty string, which the loop then passes to Sheets.Add as
                // the sheet name.
                switch (tableIndex)
                {
                    case 0: return "Grupa";
                    case 1: return "Grupa-Stavka";
                    case 2: return "Grupa-VrstaPromene";
                    default: return string.Empty;
                }
            }
            /// <summary>
            /// Dohvata ime Excela dokumenta za ispis generalne sugerisane prodaje
            /// </summary>
            /// <param name="tableIndex"></param>
            /// <returns></returns>
            private static string GetSheetNameSUPR(int tableIndex)
            {
                // Maps six table indices to sheet names in the same way as GetSheetName, but for a
                // six-table layout; any other index returns an empty string.
                switch (tableIndex)
                {
                    case 0: return "SugerisanaProdaja";
                    case 1: return "OJ";
                    case 2: return "Analitika-Uslov";
                    case 3: return "Analitika-Uslov-izuzeci";
                    case 4: return "Analitika-Ponuda";
                    case 5: return "Analitika-Ponuda-izuzeci";
                    default: return string.Empty;
                }
            }
        }
    }
}
