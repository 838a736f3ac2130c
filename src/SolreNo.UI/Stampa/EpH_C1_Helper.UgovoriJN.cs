/*
 * Builds an Excel workbook from report data that other code supplies through the StartExport
 * event, then lets the user save it and optionally open it. Both methods take the same path: they
 * raise OnEpH_C1_StartExport with an empty EpH_C1_StartExportEventArgs and reject a missing or
 * empty DataTable. They then create styles on a fresh C1XLBook and write data rows from row 11
 * down. After that they fill the company and title block in rows 0–9 and the column captions in
 * row 10, and finally show a SaveFileDialog. The first method reads values from the DataTable's
 * default view and picks formats by column name and data type; the second reads the formatted text
 * of the visible DataGridView cells. In every outcome the finally block raises
 * OnEpH_C1_StopExport, and each method returns true only after its try block runs to the end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using BibliotekaKlasa;
using Europos.Windows.Controls.HubieDialogs;

namespace SolreNo.UI.Stampa
{
    public static partial class EpH_C1_Helper
    {
        // Od vise Eksport mogucnosti u excel-u, #2
        public static partial class EpH_ExportToExcel
        {
            // DGV
            public static bool EpUgovoriJN_Preview()
            {
                // Stays false unless the whole try block completes; the outer catch reports the
                // error and leaves it false.
                bool vrednost = false;

                try
                {
                    // The arguments are nulls, empty strings and empty lists, so the export
                    // depends on the StartExport handling to fill DT, DGV, SHEET_NAME,
                    // COLUMNS_DATA and REDOVI_ZAGLAVLJA on this same object, and everything below
                    // reads them from here.
                    EpH_C1_StartExportEventArgs referenca = new EpH_C1_StartExportEventArgs(
                         null
                        , null
                        , ""
                        , ""
                        , new List<string>()
                        , new List<EpH_ExcelColumnsData>()
                        , null
                        , null
                        , null);

                    // Raised before any check, so the start notification goes out even when the
                    // report then turns out to be empty; the matching stop notification comes from
                    // the finally block.
                    OnEpH_C1_StartExport(new object(), referenca);

                    DataView rowValue = null;

                    #region Validations

                    // A null table and a table with zero rows get the same message and both return
                    // false; because that return happens inside try, the finally block still
                    // raises StopExport.
                    if (referenca.DT == null)
                    {
                        PorukaDlg.PrikaziGresku(GetTekstPoruke(5719)); // Izvještaj nema podataka. Žao nam je, ali ne možete štampati Excel izvještaj
                        return false;
                    }
                    else if (referenca.DT.Rows.Count <= 0)
                    {
                        PorukaDlg.PrikaziGresku(GetTekstPoruke(5719)); // Izvještaj nema podataka. Žao nam je, ali ne možete štampati Excel izvještaj
                        return false;
                    }

                    #endregion Validations

                    #region Define colors...

                    // These colours feed the style constructors below: primaryA backs the bold
                    // styles, secondaryA the alternative bold styles, and tertiaryA, lightened by
                    // ControlPaint.LightLight, the header and total styles.
                    System.Drawing.Color primaryA = System.Drawing.ColorTranslator.FromHtml("#C5EFF7");
                    System.Drawing.Color primaryB = System.Drawing.Color.Black;

                    System.Drawing.Color secondaryA = System.Drawing.ColorTranslator.FromHtml("#C8F7C5");
                    System.Drawing.Color secondaryB = System.Drawing.Color.Black;

                    System.Drawing.Color tertiaryA = System.Windows.Forms.ControlPaint.LightLight(System.Drawing.ColorTranslator.FromHtml("#4ECDC4"));

                    #endregion Define colors...

                    #region Define XLStyles...

                    // Clearing the sheets first means the Add further down leaves a workbook whose
                    // only sheet is this report.
                    C1.C1Excel.C1XLBook workbook = new C1.C1Excel.C1XLBook();
                    workbook.Sheets.Clear();

                    // Styles come in parallel sets that differ by the format string passed in:
                    // "#,##0.00" for decimals, "" for text and "#" for whole numbers, each as a
                    // normal style, a bold style on primaryA and a bold style on secondaryA.
                    C1.C1Excel.XLStyle stilBold = new EpH_XLStyles.EpH_XLStyleBold(workbook, "#,##0.00", primaryA);

                    C1.C1Excel.XLStyle stil = new EpH_XLStyles.EpH_XLStyleNormal(workbook, "#,##0.00");

                    C1.C1Excel.XLStyle stilAlternativeBold = new EpH_XLStyles.EpH_XLStyleBold(workbook, "#,##0.00", secondaryA);

                    // ---

                    C1.C1Excel.XLStyle stilBoldString = new EpH_XLStyles.EpH_XLStyleBold(workbook, "", primaryA);

                    C1.C1Excel.XLStyle stilNormalString = new EpH_XLStyles.EpH_XLStyleNormal(workbook, "");

                    C1.C1Excel.XLStyle stilAlternativeBoldString = new EpH_XLStyles.EpH_XLStyleBold(workbook, "", secondaryA);

                    // ---

                    C1.C1Excel.XLStyle stilBoldInt = new EpH_XLStyles.EpH_XLStyleBold(workbook, "#", primaryA);

                    C1.C1Excel.XLStyle stilNormalInt = new EpH_XLStyles.EpH_XLStyleNormal(workbook, "#");

                    C1.C1Excel.XLStyle stilAlternativeBoldInt = new EpH_XLStyles.EpH_XLStyleBold(workbook, "#", secondaryA);

                    // ---

                    C1.C1Excel.XLStyle stilHeader = new EpH_XLStyles.EpH_XLStyleHeader(workbook, tertiaryA);

                    // These overloads take a number instead of a colour; going by their use below,
                    // the large one styles the report title, the medium one the first extra header
                    // line, and the small one the company lines and the remaining header lines.
                    C1.C1Excel.XLStyle stilHeaderLarge = new EpH_XLStyles.EpH_XLStyleHeader(workbook, 12);
                    C1.C1Excel.XLStyle stilHeaderMedium = new EpH_XLStyles.EpH_XLStyleHeader(workbook, 8);

                    EpH_XLStyles.EpH_XLStyleHeader stilHeaderSmall = new EpH_XLStyles.EpH_XLStyleHeader(workbook, 7.5f);
                    // Left alignment is set after construction, so the company lines and the
                    // smaller header lines start at the left edge of their merged rows.
                    stilHeaderSmall.AlignHorz = C1.C1Excel.XLAlignHorzEnum.Left;

                    // ---

                    C1.C1Excel.XLStyle stilTotal = new EpH_XLStyles.EpH_XLStyleTotal(workbook, tertiaryA);

                    // Both total styles start from the same constructor as stilTotal and are then
                    // given an integer or a decimal format and right alignment.
                    EpH_XLStyles.EpH_XLStyleTotal stilTotalInt = new EpH_XLStyles.EpH_XLStyleTotal(workbook, tertiaryA);
                    stilTotalInt.Format = "#";
                    stilTotalInt.AlignHorz = C1.C1Excel.XLAlignHorzEnum.Right;

                    EpH_XLStyles.EpH_XLStyleTotal stilTotalDouble = new EpH_XLStyles.EpH_XLStyleTotal(workbook, tertiaryA);
                    stilTotalDouble.Format = "#,##0.00";
                    stilTotalDouble.AlignHorz = C1.C1Excel.XLAlignHorzEnum.Right;

                    // ---

                    EpH_XLStyles.EpH_XLStyleBold stilBorderBold = new EpH_XLStyles.EpH_XLStyleBold(workbook, "", Color.Empty);
                    stilBorderBold.AlignHorz = C1.C1Excel.XLAlignHorzEnum.Left;
                    stilBorderBold.AlignVert = C1.C1Excel.XLAlignVertEnum.Top;
                    stilBorderBold.BorderBottom = C1.C1Excel.XLLineStyleEnum.Double;

                    // --- Razlika ---

                    // Ugovoreno, bold, procenat
                    C1.C1Excel.XLStyle stilBoldDoublePercentage = new EpH_XLStyles.EpH_XLStyleBold(workbook, "#,##0.00%", primaryA);

                    // Ugovoreno, procenat
                    C1.C1Excel.XLStyle stilDoublePercentage = new EpH_XLStyles.EpH_XLStyleNormal(workbook, "#,##0.00%");

                    // Realizovano, bold, procenat
                    C1.C1Excel.XLStyle stilAlternativeBoldDoublePercentage = new EpH_XLStyles.EpH_XLStyleBold(workbook, "#,##0.00%", secondaryA);

                    // Used for the three check-mark columns, so the mark sits centred in its cell.
                    EpH_XLStyles.EpH_XLStyleNormal stilNormalStringCenter = new EpH_XLStyles.EpH_XLStyleNormal(workbook, "");
                    stilNormalStringCenter.AlignHorz = C1.C1Excel.XLAlignHorzEnum.Center;

                    #endregion Define XLStyles...

                    // Column definitions supplied through COLUMNS_DATA are taken through
                    // EpH_DeepClone; only when that yields an empty list are definitions built
                    // from the grid below, and with no grid the list stays empty.
                    List<EpH_ExcelColumnsData> columnsData = referenca.COLUMNS_DATA.EpH_DeepClone<List<EpH_ExcelColumnsData>>();

                    String sheetName = "";
                    // Starting point of the row cursor; the arithmetic before the data loop turns
                    // it into the first data row, which has to stay below row 10 because row 10
                    // receives the column captions.
                    Int32 rowIndex = 7;
                    Int32 columnIndex = 0;
                    Int32 skipColumns = 1;

                    if (columnsData.Count == 0)
                    {
                        if (referenca.DGV != null)
                        {
                            String headerText = "";
                            // columnWidth is not reset per column, so a visible column whose name
                            // matches none of the cases below keeps the width of the previous
                            // column, or 500 if no column came before it.
                            Int32 columnWidth = 500;

                            // Grid columns are visited in collection order, and each one that
                            // survives the filters gets the next sequential ColumnIndex, so
                            // skipped columns leave no gap in the numbering.
                            foreach (DataGridViewColumn item in referenca.DGV.Columns)
                            {
                                headerText = item.HeaderText;

                                // Pk_Id, ID, FK_Partner and any hidden column are never exported,
                                // so they get no header entry.
                                if (IsContinue(item, "Pk_Id"))
                                    continue;
                                else if (IsContinue(item, "ID"))
                                    continue;
                                else if (IsContinue(item, "FK_Partner"))
                                    continue;
                                else if (item.Visible == false)
                                    continue;

                                // Each known column name maps to a fixed width. For example,
                                // NazivPartner and Opis get 2400, the value and percentage columns
                                // 1200, and the three flag columns 500.
                                if (IsContinue(item, "RBR"))
                                    columnWidth = 600;
                                else if (IsContinue(item, "Broj"))
                                    columnWidth = 1000;
                                else if (IsContinue(item, "SifraPartner"))
                                    columnWidth = 1000;
                                else if (IsContinue(item, "NazivPartner"))
                                    columnWidth = 2400;
                                else if (IsContinue(item, "BrojJN"))
                                    columnWidth = 1500;
                                else if (IsContinue(item, "BrojUgovora"))
                                    columnWidth = 1500;
                                else if (IsContinue(item, "DatumDoUgovora"))
                                    columnWidth = 1100;
                                else if (IsContinue(item, "VrednostBezPDV"))
                                    columnWidth = 1200;
                                else if (IsContinue(item, "Azuriran"))
                                    columnWidth = 500;
                                else if (IsContinue(item, "Storniran"))
                                    columnWidth = 500;
                                else if (IsContinue(item, "PostojiRealizacija"))
                                    columnWidth = 500;
                                else if (IsContinue(item, "Opis"))
                                    columnWidth = 2400;
                                else if (IsContinue(item, "UkRealVrednostBezPDV"))
                                    columnWidth = 1200;
                                else if (IsContinue(item, "ProcenatRealizacije"))
                                    columnWidth = 1200;
                                else if (IsContinue(item, "PreostalaVredZaRealizaciju"))
                                    columnWidth = 1200;

                                // The post-increment gives the first kept column index 0, the
                                // second 1 and so on; these indexes later choose the header style
                                // and the sheet column whose width is set.
                                columnsData.Add(new EpH_ExcelColumnsData(headerText, columnWidth, null, columnIndex++));
                            }
                        }
                    }

                    skipColumns = 2;

                    #region Add worksheet, fill it with data

                    // No fallback name is applied here, so a null SHEET_NAME throws at the Length
                    // check and the outer catch reports it; the untruncated name is kept in
                    // sheetName for the title cell.
                    String worksheetName = referenca.SHEET_NAME;
                    sheetName = worksheetName;

                    // Keeps at most 30 characters: a 42-character title is cut to its first 30
                    // characters for the tab and the suggested file name, while the title cell
                    // still shows all 42.
                    if (worksheetName.Length > 30)
                    {
                        worksheetName = worksheetName.Substring(0, 30);
                    }

                    C1.C1Excel.XLSheet worksheet = workbook.Sheets.Add(worksheetName);
                    // Columns that get no explicit width in the caption loop use this default.
                    worksheet.DefaultColumnWidth = 2000;

                    // 7 + 3 + 1 gives row 11, the first data row, directly under the caption row
                    // 10.
                    rowIndex += 3;
                    columnIndex = 0;
                    rowIndex++;

                    // value stack
                    Object cellValue = null;
                    Boolean useAlternativeStyle = false;
                    Int32 rowCount = 0;

                    worksheet.OutlinesBelow = false;
                    worksheet.OutlinesRight = true;

                    // Rows come from the table's default view, so any sort or row filter set on
                    // that view decides which rows are exported and in what order.
                    rowValue = referenca.DT.DefaultView;

                    foreach (System.Data.DataRowView row in rowValue)
                    {
                        // Table columns are walked in table order and written to consecutive sheet
                        // columns starting at 0; only columns that pass the filters advance
                        // columnIndex.
                        foreach (DataColumn item in rowValue.Table.Columns)
                        {
                            try
                            {
                                // A column is kept only if it is not one of the id columns and the
                                // grid column that EpH_GetColumnByDataPropertyName finds for its
                                // name is visible; if that lookup gives null, reading Visible
                                // throws into the catch below and ends the export.
                                if (IsContinue(item, "Pk_Id"))
                                    continue;
                                else if (IsContinue(item, "ID"))
                                    continue;
                                else if (IsContinue(item, "FK_Partner"))
                                    continue;
                                else if (referenca.DGV.EpH_GetColumnByDataPropertyName(item.ColumnName).Visible == false)
                                    continue;

                                // Starts from the value's text, so the flag checks and the
                                // fallback branch for other types work on a string, and the typed
                                // branches below replace it with a converted value.
                                cellValue = row[item.ColumnName].ToString();

                                // The three flag columns become CHECK_MARK or an empty string:
                                // Azuriran counts as set only when AspToInt16 gives 1, and the
                                // other two count as set when AspToBoolean gives true.
                                if (IsContinue(item, "Azuriran"))
                                {
                                    cellValue = cellValue.AspToInt16() == 1 ? CHECK_MARK : "";
                                    worksheet[rowIndex, columnIndex].Style = stilNormalStringCenter;
                                }
                                else if (IsContinue(item, "Storniran"))
                                {
                                    cellValue = cellValue.AspToBoolean() ? CHECK_MARK : "";
                                    worksheet[rowIndex, columnIndex].Style = stilNormalStringCenter;
                                }
                                else if (IsContinue(item, "PostojiRealizacija"))
                                {
                                    cellValue = cellValue.AspToBoolean() ? CHECK_MARK : "";
                                    worksheet[rowIndex, columnIndex].Style = stilNormalStringCenter;
                                }
                                else if (item.DataType == typeof(Int16))
                                {
                                    // Whole-number columns are converted with the Asp helper that
                                    // matches their width and written as numbers, so the "#"
                                    // format of the integer styles applies.
                                    cellValue = row[item.ColumnName].AspToInt16();
                                    worksheet[rowIndex, columnIndex].Style = rowCount == 0 ? stilNormalInt : stilBoldInt;
                                }
                                else if (item.DataType == typeof(Int32))
                                {
                                    cellValue = row[item.ColumnName].AspToInt32();
                                    worksheet[rowIndex, columnIndex].Style = rowCount == 0 ? stilNormalInt : stilBoldInt;
                                }
                                else if (item.DataType == typeof(Int64))
                                {
                                    cellValue = row[item.ColumnName].AspToInt64();
                                    worksheet[rowIndex, columnIndex].Style = rowCount == 0 ? stilNormalInt : stilBoldInt;
                                }
                                else if (item.DataType == typeof(decimal))
                                {
                                    // The percentage style is chosen by name alone. A decimal
                                    // column named Iznos_1 holding 0.25 shows as 25.00%, while a
                                    // value of 1234.5 in another decimal column shows as 1,234.50.
                                    // Because Contains is used, a name such as X_12 also matches.
                                    cellValue = row[item.ColumnName].AspToDecimal();

                                    // Procenat
                                    if (item.ColumnName.ToLower().Contains("_1".ToLower()))
                                        worksheet[rowIndex, columnIndex].Style = rowCount == 0 ? stilDoublePercentage : stilBoldDoublePercentage;
                                    else
                                        worksheet[rowIndex, columnIndex].Style = rowCount == 0 ? stil : stilBold;
                                }
                                else if (item.DataType == typeof(DateTime))
                                {
                                    // Dates before year 1900, such as DateTime.MinValue in year 1,
                                    // become an empty cell; later dates are written as dd.MM.yyyy
                                    // text rather than as Excel date values.
                                    DateTime dt = row[item.ColumnName].AspToDateTime();

                                    cellValue = dt.Date.Year < 1900 ? "" : dt.Date.ToString("dd.MM.yyyy");
                                    worksheet[rowIndex, columnIndex].Style = rowCount == 0 ? stil : stilBold;
                                }
                                else
                                {
                                    // Any other type, such as strings, keeps the text from
                                    // ToString with the plain text style.
                                    worksheet[rowIndex, columnIndex].Style = rowCount == 0 ? stilNormalString : stilBoldString;
                                }

                                worksheet[rowIndex, columnIndex].Value = cellValue;

                                columnIndex++;
                            }
                            catch (Exception ex)
                            {
                                // Any failure while writing a cell shows the exception text and
                                // returns false at once, so the workbook is never offered for
                                // saving; the outer finally still raises StopExport.
                                PorukaDlg.PrikaziGresku(ex.Message);
                                return false;
                            }
                        }

                        rowIndex++;
                        columnIndex = 0;
                    }

                    rowIndex += 1;
                    columnIndex = 0;

                    #endregion Add worksheet, fill it with data

                    #region Add Header To Excel Worksheet

                    // Rows 0 to 8 are merged across all exported columns so that the company and
                    // title lines span the table width; with 12 column definitions, each of these
                    // rows becomes one cell over columns 0–11.
                    Int32 mergedColumns = 9;
                    Int32 mergeRange = columnIndex;

                    int _temp = rowIndex;

                    for (int i = 0; i < mergedColumns; i++)
                    {
                        // XLCellRange takes the first row, the last row, the first column and the
                        // last column, so each merge covers exactly one row.
                        C1.C1Excel.XLCellRange merge = new C1.C1Excel.XLCellRange(i, i, 0, columnsData.Count - 1);
                        worksheet.MergedCells.Add(merge);
                    }

                    // Rows 0–2 take the three values from BazneKlase.Setuj, and row 3 stays empty
                    // between them and the title.
                    worksheet[0, 0].Value = BazneKlase.Setuj.pNazivAktivnogPreduzeca;
                    worksheet[0, 0].Style = stilHeaderSmall;

                    worksheet[1, 0].Value = BazneKlase.Setuj.pAdresaAktivnogPreduzeca;
                    worksheet[1, 0].Style = stilHeaderSmall;

                    worksheet[2, 0].Value = BazneKlase.Setuj.pMestoAktivnogPreduzeca;
                    worksheet[2, 0].Style = stilHeaderSmall;

                    // The title uses the untruncated sheetName passed through
                    // EpH_ToUpperFirstLetter, not the 30-character tab name.
                    worksheet[4, 0].Value = sheetName.EpH_ToUpperFirstLetter(); ;
                    worksheet[4, 0].Style = stilHeaderLarge;

                    // Rows 5–8 take the first four entries of REDOVI_ZAGLAVLJA, so that collection
                    // needs at least four; a shorter one throws after the data is already written,
                    // and the outer catch reports it.
                    worksheet[5, 0].Value = referenca.REDOVI_ZAGLAVLJA[0].ToString();
                    worksheet[5, 0].Style = stilHeaderMedium;

                    columnIndex = 0;

                    worksheet[6, 0].Value = referenca.REDOVI_ZAGLAVLJA[1].ToString();
                    worksheet[6, 0].Style = stilHeaderSmall;

                    worksheet[7, 0].Value = referenca.REDOVI_ZAGLAVLJA[2].ToString();
                    worksheet[7, 0].Style = stilHeaderSmall;

                    worksheet[8, 0].Value = referenca.REDOVI_ZAGLAVLJA[3].ToString();
                    worksheet[8, 0].Style = stilHeaderSmall;

                    // Row 10 is the caption row filled by the loop below; it gets its own height
                    // of 440.
                    worksheet.Rows[10].Height = 440;

                    C1.C1Excel.XLStyle stilHeaderData;
                    // Captions go to consecutive sheet columns in list order, while the style and
                    // the width use each entry's ColumnIndex; for grid-built entries the two match
                    // because ColumnIndex was assigned sequentially.
                    foreach (EpH_ExcelColumnsData column in columnsData)
                    {
                        stilHeaderData = GetHeaderStyle(column.ColumnIndex, workbook);
                        worksheet[10, columnIndex].Value = column.ColumnHeader;
                        worksheet[10, columnIndex].Style = stilHeaderData;
                        worksheet.Columns[column.ColumnIndex].Width = column.ColumnWidth;
                        columnIndex++;
                    }

                    #endregion Add Header To Excel Worksheet

                    #region Save workbook to disk

                    // Print settings are stored on the sheet, so they have to be set before
                    // workbook.Save to end up in the file.
                    C1.C1Excel.XLPrintSettings plotSettings = worksheet.PrintSettings;
                    plotSettings.BlackAndWhite = true;
                    plotSettings.Copies = 2;

                    plotSettings.MarginTop = 1;
                    plotSettings.MarginBottom = 1;
                    plotSettings.MarginLeft = 0;
                    plotSettings.MarginRight = 0;

                    plotSettings.Landscape = false;
                    plotSettings.CenterHorizontal = true;

                    bool xlsNotSupported = true;

                    // saveFileDialog1
                    SaveFileDialog saveFileDialog1 = new SaveFileDialog();
                    try
                    {
                        // The dialog opens in the user's documents folder and suggests the
                        // shortened sheet name, " - " and the current timestamp; only the
                        // timestamp text passes through EpH_RemoveInvalidFilePathCharacters with
                        // "_", and the sheet name is used as it is.
                        saveFileDialog1.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        saveFileDialog1.FileName = worksheetName
                                    + " - " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss").EpH_RemoveInvalidFilePathCharacters("_");

                        // With xlsNotSupported set to true, the else branch runs and only the
                        // .xlsx filter is offered, which FilterIndex 1 then selects.
                        if (!xlsNotSupported)
                        {
                            saveFileDialog1.Filter = "Excel|*.xls|Excel 2010|*.xlsx";
                        }
                        else
                        {
                            saveFileDialog1.Filter = "Excel 2010|*.xlsx";
                        }

                        saveFileDialog1.FilterIndex = 1;
                        // Blocks until the user picks a file or cancels; only OK leads to Save.
                        DialogResult result = saveFileDialog1.ShowDialog();

                        if (result == DialogResult.OK)
                        {
                            try
                            {
                                // Save is the only step that touches the disk; everything before
                                // it builds the workbook in memory.
                                workbook.Save(saveFileDialog1.FileName);
                            }
                            catch (Exception ex)
                            {
                                // The message text is matched exactly, so only this one failure
                                // gets prompt 6829 and any other save error shows its own text;
                                // both paths return false.
                                if (ex.Message == "Failed to create storage file.")
                                {
                                    PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("6829"));// "Molimo Vas da zatvorite Excel fajl, te pokušate ponovo!"
                                    return false;
                                }
                                PorukaDlg.PrikaziGresku(ex.Message);
                                return false;
                            }

                            // After a successful save the user is asked whether to open the file:
                            // Yes hands the path to EpH_OtvoriDokument, and No shows an
                            // information box built from messages 4 and 4389.
                            if ((PorukaDlg.PrikaziDialogPitanjeDaNe(BazneKlase.BazneFunkcije.dajTextPoruke("6915")) == DialogResult.Yes)) //"Da li želite da vidite snimljen dokument?"
                            {
                                BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(saveFileDialog1.FileName); // Otvaranje ...
                            }
                            else
                            {
                                BazneKlase.EpUtil.EpMessageBox.Show(BazneKlase.BazneFunkcije.dajTextPoruke("4"), BazneKlase.BazneFunkcije.dajTextPoruke("4389"), true, BazneKlase.EpUtil.EpMessageBoxType.Undefined, BazneKlase.EpUtil.EpMessageBoxIcon.Information);
                            }
                        }
                    }
                    finally
                    {
                        // The dialog is disposed whether saving succeeded, failed or was
                        // cancelled, including on the returns from the inner catch.
                        if (saveFileDialog1 != null) saveFileDialog1.Dispose();
                    }

                    #endregion Save workbook to disk

                    // Also reached when the save dialog was cancelled, so true means the workbook
                    // was built without error, not that a file was written.
                    vrednost = true;
                }
                catch (Exception ex)
                {
                    // Errors outside the per-cell catch, such as a failure while building styles
                    // or the header block, are shown here and leave the result false.
                    PorukaDlg.PrikaziGresku(ex.Message);
                }
                finally
                {
                    // Runs on every exit from the try, including the validation returns and the
                    // per-cell failure return, so StopExport always follows the StartExport raised
                    // above.
                    OnEpH_C1_StopExport(new object(), new EpH_C1_StopExportEventArgs());
                }

                return vrednost;
            }

            // DGV
            public static bool EpH_EpUgovoriJN_UgovorenoRealizovano()
            {
                bool vrednost = false;

                try
                {
                    EpH_C1_StartExportEventArgs referenca = new EpH_C1_StartExportEventArgs(
                         null
                        , null
                        , ""
                        , ""
                        , new List<string>()
                        , new List<EpH_ExcelColumnsData>()
                        , null
                        , null
                        , null);

                    // The handling of this event must also supply DGV: the data rows below are
                    // read from the grid while DT is only checked for rows, and a missing grid
                    // throws when its rows are read, which the outer catch then reports.
                    OnEpH_C1_StartExport(new object(), referenca);

                    DataView rowValue = null;

                    #region Validations

                    // An empty DT stops the export even though the rows actually written come from
                    // the grid.
                    if (referenca.DT == null)
                    {
                        PorukaDlg.PrikaziGresku(GetTekstPoruke(5719)); // Izvještaj nema podataka. Žao nam je, ali ne možete štampati Excel izvještaj
                        return false;
                    }
                    else if (referenca.DT.Rows.Count <= 0)
                    {
                        PorukaDlg.PrikaziGresku(GetTekstPoruke(5719)); // Izvještaj nema podataka. Žao nam je, ali ne možete štampati Excel izvještaj
                        return false;
                    }

                    #endregion Validations

                    #region Define colors...

                    System.Drawing.Color primaryA = System.Drawing.ColorTranslator.FromHtml("#C5EFF7");
                    System.Drawing.Color primaryB = System.Drawing.Color.Black;

                    System.Drawing.Color secondaryA = System.Drawing.ColorTranslator.FromHtml("#C8F7C5");
                    System.Drawing.Color secondaryB = System.Drawing.Color.Black;

                    System.Drawing.Color tertiaryA = System.Windows.Forms.ControlPaint.LightLight(System.Drawing.ColorTranslator.FromHtml("#4ECDC4"));

                    #endregion Define colors...

                    #region Define XLStyles...

                    C1.C1Excel.C1XLBook workbook = new C1.C1Excel.C1XLBook();
                    workbook.Sheets.Clear();

                    C1.C1Excel.XLStyle stilBold = new EpH_XLStyles.EpH_XLStyleBold(workbook, "#,##0.00", primaryA);

                    C1.C1Excel.XLStyle stil = new EpH_XLStyles.EpH_XLStyleNormal(workbook, "#,##0.00");

                    C1.C1Excel.XLStyle stilAlternativeBold = new EpH_XLStyles.EpH_XLStyleBold(workbook, "#,##0.00", secondaryA);

                    // ---

                    C1.C1Excel.XLStyle stilBoldString = new EpH_XLStyles.EpH_XLStyleBold(workbook, "", primaryA);

                    C1.C1Excel.XLStyle stilNormalString = new EpH_XLStyles.EpH_XLStyleNormal(workbook, "");

                    C1.C1Excel.XLStyle stilAlternativeBoldString = new EpH_XLStyles.EpH_XLStyleBold(workbook, "", secondaryA);

                    // ---

                    C1.C1Excel.XLStyle stilBoldInt = new EpH_XLStyles.EpH_XLStyleBold(workbook, "#", primaryA);

                    C1.C1Excel.XLStyle stilNormalInt = new EpH_XLStyles.EpH_XLStyleNormal(workbook, "#");

                    C1.C1Excel.XLStyle stilAlternativeBoldInt = new EpH_XLStyles.EpH_XLStyleBold(workbook, "#", secondaryA);

                    // ---

                    C1.C1Excel.XLStyle stilHeader = new EpH_XLStyles.EpH_XLStyleHeader(workbook, tertiaryA);

                    C1.C1Excel.XLStyle stilHeaderLarge = new EpH_XLStyles.EpH_XLStyleHeader(workbook, 12);
                    C1.C1Excel.XLStyle stilHeaderMedium = new EpH_XLStyles.EpH_XLStyleHeader(workbook, 8);

                    EpH_XLStyles.EpH_XLStyleHeader stilHeaderSmall = new EpH_XLStyles.EpH_XLStyleHeader(workbook, 7.5f);
                    stilHeaderSmall.AlignHorz = C1.C1Excel.XLAlignHorzEnum.Left;

                    // ---

                    C1.C1Excel.XLStyle stilTotal = new EpH_XLStyles.EpH_XLStyleTotal(workbook, tertiaryA);

                    EpH_XLStyles.EpH_XLStyleTotal stilTotalInt = new EpH_XLStyles.EpH_XLStyleTotal(workbook, tertiaryA);
                    stilTotalInt.Format = "#";
                    stilTotalInt.AlignHorz = C1.C1Excel.XLAlignHorzEnum.Right;

                    EpH_XLStyles.EpH_XLStyleTotal stilTotalDouble = new EpH_XLStyles.EpH_XLStyleTotal(workbook, tertiaryA);
                    stilTotalDouble.Format = "#,##0.00";
                    stilTotalDouble.AlignHorz = C1.C1Excel.XLAlignHorzEnum.Right;

                    // ---

                    EpH_XLStyles.EpH_XLStyleBold stilBorderBold = new EpH_XLStyles.EpH_XLStyleBold(workbook, "", Color.Empty);
                    stilBorderBold.AlignHorz = C1.C1Excel.XLAlignHorzEnum.Left;
                    stilBorderBold.AlignVert = C1.C1Excel.XLAlignVertEnum.Top;
                    stilBorderBold.BorderBottom = C1.C1Excel.XLLineStyleEnum.Double;

                    // --- Razlika ---

                    // Ugovoreno, bold, procenat
                    C1.C1Excel.XLStyle stilBoldDoublePercentage = new EpH_XLStyles.EpH_XLStyleBold(workbook, "#,##0.00%", primaryA);

                    // Ugovoreno, procenat
                    C1.C1Excel.XLStyle stilDoublePercentage = new EpH_XLStyles.EpH_XLStyleNormal(workbook, "#,##0.00%");

                    // Realizovano, bold, procenat
                    C1.C1Excel.XLStyle stilAlternativeBoldDoublePercentage = new EpH_XLStyles.EpH_XLStyleBold(workbook, "#,##0.00%", secondaryA);

                    #endregion Define XLStyles...

                    // As in the first method, definitions from COLUMNS_DATA take priority;
                    // otherwise every visible grid column is added, with no name-based skipping of
                    // id columns.
                    List<EpH_ExcelColumnsData> columnsData = referenca.COLUMNS_DATA.EpH_DeepClone<List<EpH_ExcelColumnsData>>();

                    String sheetName = "";
                    // The cursor starts at 9 and becomes 11 before the data loop (9 + 1 + 1), the
                    // same first data row as in the first method, because row 9 now carries a
                    // fifth header line.
                    Int32 rowIndex = 9;
                    Int32 columnIndex = 0;
                    Int32 skipColumns = 1;

                    if (columnsData.Count == 0)
                    {
                        if (referenca.DGV != null)
                        {
                            foreach (DataGridViewColumn item in referenca.DGV.Columns)
                            {
                                if (item.Visible == false)
                                    continue;

                                // The width comes from GetColumnWidth by the bound property name,
                                // and ColumnIndex is the grid's own Index, which counts hidden
                                // columns too: with a hidden column at index 1, the visible
                                // columns get 0, 2, 3 and so on.
                                columnsData.Add(new EpH_ExcelColumnsData(item.HeaderText.ToString(), GetColumnWidth(item.DataPropertyName), null, item.Index));

                                columnIndex++;
                            }
                        }
                    }

                    // A null or whitespace SHEET_NAME falls back to "Izvestaj", which the tab, the
                    // title and the suggested file name then use.
                    String worksheetName = referenca.SHEET_NAME.EpH_IsNullOrWhiteSpace() ? "Izvestaj" : referenca.SHEET_NAME;
                    sheetName = worksheetName;

                    skipColumns = 2;

                    #region Add worksheet, fill it with data

                    // Same 30-character cut as in the first method, while the full name stays in
                    // sheetName for the title cell.
                    if (worksheetName.Length > 30)
                    {
                        worksheetName = worksheetName.Substring(0, 30);
                    }

                    C1.C1Excel.XLSheet worksheet = workbook.Sheets.Add(worksheetName);
                    worksheet.DefaultColumnWidth = 2000;

                    rowIndex += 1;
                    columnIndex = 0;
                    rowIndex++;

                    // value stack
                    Object cellValue = null;
                    Boolean useAlternativeStyle = false;
                    Int32 rowCount = 0;

                    worksheet.OutlinesBelow = false;
                    worksheet.OutlinesRight = true;

                    rowValue = referenca.DT.DefaultView;

                    // Rows are taken from the grid in its current row order, so the grid's sort
                    // decides the sheet order; the rows of DT are not read here.
                    foreach (DataGridViewRow rowD in referenca.DGV.Rows)
                    {
                        // Cells are visited in the grid's column order and hidden ones are
                        // skipped, so visible cells are packed into consecutive sheet columns
                        // starting at 0.
                        foreach (DataGridViewCell item in rowD.Cells)
                        {
                            try
                            {
                                if (item.Visible == false)
                                    continue;

                                // The cell's formatted text is the default value, so strings,
                                // dates and booleans appear as the grid displays them.
                                cellValue = rowD.Cells[item.OwningColumn.Name].FormattedValue.ToString();

                                // For numeric value types, the Asp conversion is applied to the
                                // formatted text rather than to the raw cell value, so the number
                                // written depends on how that helper reads the grid's display
                                // format.
                                if (item.ValueType == typeof(Int16))
                                {
                                    cellValue = rowD.Cells[item.OwningColumn.Name].FormattedValue.AspToInt16();
                                    worksheet[rowIndex, columnIndex].Style = rowCount == 0 ? stilNormalInt : stilBoldInt;
                                }
                                else if (item.ValueType == typeof(Int32))
                                {
                                    cellValue = rowD.Cells[item.OwningColumn.Name].FormattedValue.AspToInt32();
                                    worksheet[rowIndex, columnIndex].Style = rowCount == 0 ? stilNormalInt : stilBoldInt;
                                }
                                else if (item.ValueType == typeof(Int64))
                                {
                                    cellValue = rowD.Cells[item.OwningColumn.Name].FormattedValue.AspToInt64();
                                    worksheet[rowIndex, columnIndex].Style = rowCount == 0 ? stilNormalInt : stilBoldInt;
                                }
                                else if (item.ValueType == typeof(decimal))
                                {
                                    // Decimals always get the "#,##0.00" styles here; this method
                                    // has no percentage case.
                                    cellValue = rowD.Cells[item.OwningColumn.Name].FormattedValue.AspToDecimal();
                                    worksheet[rowIndex, columnIndex].Style = rowCount == 0 ? stil : stilBold;
                                }
                                else
                                {
                                    worksheet[rowIndex, columnIndex].Style = rowCount == 0 ? stilNormalString : stilBoldString;
                                }

                                worksheet[rowIndex, columnIndex].Value = cellValue;

                                columnIndex++;
                            }
                            catch (Exception ex)
                            {
                                // A failing cell ends the export with false before any save, as in
                                // the first method.
                                PorukaDlg.PrikaziGresku(ex.Message);
                                return false;
                            }
                        }

                        rowIndex++;
                        columnIndex = 0;
                    }

                    rowIndex += 1;
                    columnIndex = 0;

                    #endregion Add worksheet, fill it with data

                    #region Add Header To Excel Worksheet

                    // Ten rows, 0–9, are merged across the exported columns, one more than in the
                    // first method, to cover the fifth header line.
                    Int32 mergedColumns = 10;
                    Int32 mergeRange = columnIndex;

                    int _temp = rowIndex;

                    for (int i = 0; i < mergedColumns; i++)
                    {
                        C1.C1Excel.XLCellRange merge = new C1.C1Excel.XLCellRange(i, i, 0, columnsData.Count - 1);
                        worksheet.MergedCells.Add(merge);
                    }

                    worksheet[0, 0].Value = BazneKlase.Setuj.pNazivAktivnogPreduzeca;
                    worksheet[0, 0].Style = stilHeaderSmall;

                    worksheet[1, 0].Value = BazneKlase.Setuj.pAdresaAktivnogPreduzeca;
                    worksheet[1, 0].Style = stilHeaderSmall;

                    worksheet[2, 0].Value = BazneKlase.Setuj.pMestoAktivnogPreduzeca;
                    worksheet[2, 0].Style = stilHeaderSmall;

                    worksheet[4, 0].Value = sheetName.EpH_ToUpperFirstLetter(); ;
                    worksheet[4, 0].Style = stilHeaderLarge;

                    worksheet[5, 0].Value = referenca.REDOVI_ZAGLAVLJA[0].ToString();
                    worksheet[5, 0].Style = stilHeaderMedium;

                    worksheet[6, 0].Value = referenca.REDOVI_ZAGLAVLJA[1].ToString();
                    worksheet[6, 0].Style = stilHeaderSmall;

                    worksheet[7, 0].Value = referenca.REDOVI_ZAGLAVLJA[2].ToString();
                    worksheet[7, 0].Style = stilHeaderSmall;

                    worksheet[8, 0].Value = referenca.REDOVI_ZAGLAVLJA[3].ToString();
                    worksheet[8, 0].Style = stilHeaderSmall;

                    // This fifth line means REDOVI_ZAGLAVLJA needs at least five entries for this
                    // method.
                    worksheet[9, 0].Value = referenca.REDOVI_ZAGLAVLJA[4].ToString();
                    worksheet[9, 0].Style = stilHeaderSmall;

                    columnIndex = 0;

                    // Row 10 still holds the captions and sits directly under the header block,
                    // which now ends at row 9.
                    worksheet.Rows[10].Height = 440;

                    C1.C1Excel.XLStyle stilHeaderData;
                    // Captions are written to consecutive columns while GetHeaderStyle receives
                    // the grid Index stored in ColumnIndex, so with hidden grid columns the style
                    // index and the sheet column differ; this loop sets no column widths, so the
                    // sheet default of 2000 applies.
                    foreach (EpH_ExcelColumnsData column in columnsData)
                    {
                        stilHeaderData = GetHeaderStyle(column.ColumnIndex, workbook);
                        worksheet[10, columnIndex].Value = column.ColumnHeader;
                        worksheet[10, columnIndex].Style = stilHeaderData;

                        columnIndex++;
                    }

                    #endregion Add Header To Excel Worksheet

                    #region Save workbook to disk

                    // Print settings match the first method and likewise have to be set before
                    // Save.
                    C1.C1Excel.XLPrintSettings plotSettings = worksheet.PrintSettings;
                    plotSettings.BlackAndWhite = true;
                    plotSettings.Copies = 2;

                    plotSettings.MarginTop = 1;
                    plotSettings.MarginBottom = 1;
                    plotSettings.MarginLeft = 0;
                    plotSettings.MarginRight = 0;

                    plotSettings.Landscape = false;
                    plotSettings.CenterHorizontal = true;

                    bool xlsNotSupported = true;

                    // saveFileDialog1
                    SaveFileDialog saveFileDialog1 = new SaveFileDialog();
                    try
                    {
                        saveFileDialog1.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        saveFileDialog1.FileName = worksheetName
                                    + " - " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss").EpH_RemoveInvalidFilePathCharacters("_");

                        //FilterIndex property represents the index of the filter currently selected in the file dialog box.
                        //A description of a set of file format filters followed by the extensions that represent those filters. Multiple file name filters are separated by the pipe character ( | ).
                        if (!xlsNotSupported)
                        {
                            saveFileDialog1.Filter = "Excel|*.xls|Excel 2010|*.xlsx";
                        }
                        else
                        {
                            saveFileDialog1.Filter = "Excel 2010|*.xlsx";
                        }

                        saveFileDialog1.FilterIndex = 1;
                        DialogResult result = saveFileDialog1.ShowDialog();

                        if (result == DialogResult.OK)
                        {
                            try
                            {
                                // A file exists only after this call; if the dialog is cancelled,
                                // this call is skipped and the method still returns true.
                                workbook.Save(saveFileDialog1.FileName);
                            }
                            catch (Exception ex)
                            {
                                // Exact text match, as in the first method; every save failure
                                // returns false.
                                if (ex.Message == "Failed to create storage file.")
                                {
                                    PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("6829"));// "Molimo Vas da zatvorite Excel fajl, te pokušate ponovo!"
                                    return false;
                                }
                                PorukaDlg.PrikaziGresku(ex.Message);
                                return false;
                            }

                            if ((PorukaDlg.PrikaziDialogPitanjeDaNe(BazneKlase.BazneFunkcije.dajTextPoruke("6915")) == DialogResult.Yes)) //"Da li želite da vidite snimljen dokument?"
                            {
                                BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(saveFileDialog1.FileName); // Otvaranje ...
                            }
                            else
                            {
                                BazneKlase.EpUtil.EpMessageBox.Show(BazneKlase.BazneFunkcije.dajTextPoruke("4"), BazneKlase.BazneFunkcije.dajTextPoruke("4389"), true, BazneKlase.EpUtil.EpMessageBoxType.Undefined, BazneKlase.EpUtil.EpMessageBoxIcon.Information);
                            }
                        }
                    }
                    finally
                    {
                        // The dialog is disposed on every path out of the save block, including
                        // the returns from the inner catch.
                        if (saveFileDialog1 != null) saveFileDialog1.Dispose();
                    }

                    #endregion Save workbook to disk

                    // As in the first method, true means the workbook was built without error,
                    // whether or not it was saved.
                    vrednost = true;
                }
                catch (Exception ex)
                {
                    PorukaDlg.PrikaziGresku(ex.Message);
                }
                finally
                {
                    // Raised on every exit, including the validation returns and the per-cell
                    // failure return.
                    OnEpH_C1_StopExport(new object(), new EpH_C1_StopExportEventArgs());
                }

                return vrednost;
            }
        }
    }
}
