/*
 * Exports report data to a one-sheet Excel workbook built with C1Excel and lets the user save it.
 * Each method passes an empty EpH_C1_StartExportEventArgs to OnEpH_C1_StartExport, then reads the
 * table, grid, sheet name, column list and header lines back from that same object, so whatever
 * handles the start call must fill it first. Each method then builds styles, writes the data rows
 * from sheet row 9 on, fills rows 0–8 with a page header, sets print options and shows a save
 * dialog. EpH_EpPregledNelikvidiranihPKVP reads its rows from a DataGridView, while
 * EpH_EpFrmPredlogKala reads them from the table's default view and adds a signature block below
 * the data. OnEpH_C1_StopExport sits in a finally block, so it runs on every exit from the try
 * block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
using BazneKlase;
using BazneKlase.EpUtil;
using BibliotekaKlasa;
using C1.C1Excel;
using Europos.Windows.Controls.HubieDialogs;

namespace SolreNo.UI.Stampa
{
    public static partial class EpH_C1_Helper
    {
        public static partial class EpH_ExportToExcel
        {

            /// <summary>
            /// Writes the visible cells of the grid from the start-export arguments to a new sheet
            /// and offers it for saving. It returns true once the save stage ends without an
            /// exception, which includes the user cancelling the save dialog. It returns false on a
            /// missing or empty table, on a failing cell or save, or on any exception the outer
            /// handler catches, and it shows a message in each of these cases.
            /// </summary>
            public static bool EpH_EpPregledNelikvidiranihPKVP()
            {
                // Set to true only at the end of the try block, so an early return or a caught
                // exception leaves it false.
                var exported = false;

                try
                {
                    //ekstrakcija podataka
                    var vEpH_C1_StartExportEventArgs = new EpH_C1_StartExportEventArgs(null, null, "", "", new List<string>(), new List<EpH_ExcelColumnsData>(), null, null, null);
                    OnEpH_C1_StartExport(new object(), vEpH_C1_StartExportEventArgs);

                    DataView vDataView = null;

                    // A missing table and a table with zero rows both show message 5719 and stop
                    // the export. The return still passes through the finally block, so the
                    // stop-export call still happens.
                    if (vEpH_C1_StartExportEventArgs.DT == null)
                    {
                        PorukaDlg.PrikaziGresku(GetTekstPoruke(5719));
                        return false;
                    }

                    // Here the table only decides whether the export goes ahead. The cell values
                    // below are read from the DGV rows, not from DT.
                    if (!(vEpH_C1_StartExportEventArgs.DT.Rows.Count > 0))
                    {
                        PorukaDlg.PrikaziGresku(GetTekstPoruke(5719));
                        return false;
                    }

                    #region Stilovi
                    // The odd-row styles below get the blueEven fill and the ...Negative variants
                    // get greenEven. The even-row styles are built without a fill argument.
                    var blueEven = ColorTranslator.FromHtml("#C5EFF7");
                    var blackColor = Color.Black; //negativne vrednosti u bilansu

                    var greenEven = ColorTranslator.FromHtml("#C8F7C5");
                    var blackColor1 = Color.Black;

                    var Heading1 = ControlPaint.LightLight(ColorTranslator.FromHtml("#4ECDC4")); //plava

                    var workBook = new C1XLBook();

                    workBook.Sheets.Clear();

                    // All styles are created against workBook. The formats are "#,##0.00" for
                    // decimals (thousands separators and two decimals, so 1234.5 shows as
                    // 1,234.50), "#" for whole numbers and "#,##0.00%" for percentages.
                    XLStyle boldOddQtyStyle = new EpH_XLStyles.EpH_XLStyleBold(workBook, "#,##0.00", blueEven);
                    XLStyle boldEvenQtyStyle = new EpH_XLStyles.EpH_XLStyleNormal(workBook, "#,##0.00");

                    XLStyle boldEvenQtyStyleNegative = new EpH_XLStyles.EpH_XLStyleBold(workBook, "#,##0.00", greenEven);

                    XLStyle boldOddStyle = new EpH_XLStyles.EpH_XLStyleBold(workBook, "", blueEven);
                    XLStyle boldEvenStyle = new EpH_XLStyles.EpH_XLStyleNormal(workBook, "");

                    XLStyle boldEvenStyleNegative = new EpH_XLStyles.EpH_XLStyleBold(workBook, "", greenEven);

                    XLStyle boldOddIntStyle = new EpH_XLStyles.EpH_XLStyleBold(workBook, "#", blueEven);
                    XLStyle boldEvenIntStyle = new EpH_XLStyles.EpH_XLStyleNormal(workBook, "#");

                    XLStyle boldEvenIntStyleNegative = new EpH_XLStyles.EpH_XLStyleBold(workBook, "#", greenEven);

                    // mainTitle, preTitle and organTitle differ only in the number passed (12, 8
                    // and 7.5). organTitle is left-aligned because it is used for the company
                    // lines and the last header line, which sit in rows merged across the table.
                    XLStyle outerTitle = new EpH_XLStyles.EpH_XLStyleHeader(workBook, Heading1);
                    XLStyle mainTitle = new EpH_XLStyles.EpH_XLStyleHeader(workBook, 12);
                    XLStyle preTitle = new EpH_XLStyles.EpH_XLStyleHeader(workBook, 8);
                    XLStyle organTitle = new EpH_XLStyles.EpH_XLStyleHeader(workBook, 7.5f);
                    organTitle.AlignHorz = XLAlignHorzEnum.Left;

                    XLStyle TotalStyle = new EpH_XLStyles.EpH_XLStyleTotal(workBook, Heading1);

                    XLStyle TotalStyleC1 = new EpH_XLStyles.EpH_XLStyleTotal(workBook, Heading1);
                    TotalStyleC1.Format = "#";
                    TotalStyleC1.AlignHorz = XLAlignHorzEnum.Right;

                    XLStyle TotalStyleQty = new EpH_XLStyles.EpH_XLStyleTotal(workBook, Heading1);
                    TotalStyleQty.Format = "#,##0.00";
                    TotalStyleQty.AlignHorz = XLAlignHorzEnum.Right;

                    XLStyle HeadTotalStyle = new EpH_XLStyles.EpH_XLStyleBold(workBook, "", Color.Empty);
                    HeadTotalStyle.AlignHorz = XLAlignHorzEnum.Left;
                    HeadTotalStyle.AlignVert = XLAlignVertEnum.Top;
                    HeadTotalStyle.BorderBottom = XLLineStyleEnum.Double;

                    XLStyle boldOddPerStyle = new EpH_XLStyles.EpH_XLStyleBold(workBook, "#,##0.00%", blueEven);
                    XLStyle boldEvenPerStyle = new EpH_XLStyles.EpH_XLStyleNormal(workBook, "#,##0.00%");
                    XLStyle boldEvenPerStyleNegative = new EpH_XLStyles.EpH_XLStyleBold(workBook, "#,##0.00%", greenEven);

                    #endregion                    //posle ucitavanja podataka pozovi logiku za pravljenje na klijentu 

                    // columns_data supplies the header texts in row 8 and the merge width of rows
                    // 0–7. It is filled from the grid below only when it comes back empty.
                    var columns_data = (List<EpH_ExcelColumnsData>)vEpH_C1_StartExportEventArgs.COLUMNS_DATA.EpH_DeepClone();

                    string excel_file_name_new = "";
                    int row_index = 7;
                    int column_index = 0;

                    #region Header

                    int RowCount1 = 2; //naslov reporta 

                    #endregion

                    #region Header

                    // When no columns were supplied, they are taken from the grid and hidden ones
                    // are skipped, matching the data loop, which also skips hidden cells. Both
                    // loops walk the grid collections in column index order, not in the order the
                    // columns are displayed.
                    if (columns_data.Count == 0)
                    {
                        if (vEpH_C1_StartExportEventArgs.DGV != null)
                        {
                            foreach (DataGridViewColumn dc in vEpH_C1_StartExportEventArgs.DGV.Columns)
                            {
                                if (!dc.Visible) continue;

                                // The width comes from GetColumnWidth on the data property name.
                                // The stored index is the grid column's Index, which
                                // GetHeaderStyle later receives. The column_index counted here is
                                // reset before it is used again.
                                columns_data.Add(new EpH_ExcelColumnsData(dc.HeaderText.ToString(), GetColumnWidth(dc.DataPropertyName), null, dc.Index));
                                column_index++;
                            }
                        }
                    }

                    // A null or blank sheet name falls back to "Izvestaj". The full name is kept
                    // in excel_file_name_new for the title in row 4, while the sheet and the
                    // suggested file name use the shortened one. For example, a 42-character name
                    // keeps only its first 30 characters.
                    String SheetName = vEpH_C1_StartExportEventArgs.SHEET_NAME.EpH_IsNullOrWhiteSpace()
                        ? "Izvestaj"
                        : vEpH_C1_StartExportEventArgs.SHEET_NAME;
                    excel_file_name_new = SheetName;
                    if (SheetName.Length > 30)
                        SheetName = SheetName.Substring(0, 30); //ogranicenje na kraj flovera

                    // The book was cleared just above, so this is its only sheet.
                    XLSheet mySheet = workBook.Sheets.Add(SheetName);
                    // The default width applies to every column that is not given its own width;
                    // this method sets none.
                    mySheet.DefaultColumnWidth = 2000;

                    // Rows 0–8 are kept for the page header, which is written after the data.
                    // Incrementing to 9 makes row 9 the first data row.
                    row_index = 8;
                    column_index = 0;

                    row_index++;

                    int MryRows = row_index;

                    //sada ide ostatak tabele
                    mySheet.OutlinesBelow = false;
                    // Outline settings for grouped rows and columns; nothing in this method groups
                    // any.
                    mySheet.OutlinesRight = true;
                    object my_cell_value = null;

                    //brojaci za Odd i Even OF Rows
                    var IsOdd = false;
                    var Odd = 0;

                    vDataView = vEpH_C1_StartExportEventArgs.DT.DefaultView;

                    //obrada DGV-a
                    foreach (DataGridViewRow item in vEpH_C1_StartExportEventArgs.DGV.Rows)
                    {
                        #region bodyloop

                        // Each grid row becomes one sheet row from row 9 down. A null DGV makes
                        // the outer foreach throw, and the outer catch shows the error and leaves
                        // the result false.
                        foreach (DataGridViewCell grd_cell in item.Cells)
                        {
                            try
                            {
                                // Hidden cells are skipped without moving column_index, so the
                                // visible cells fill adjacent sheet columns from column 0.
                                if (!grd_cell.Visible) continue;

                                // The cell's formatted text is stored first as the fallback value.
                                // For Int16, Int32, Int64 and Decimal value types it is replaced
                                // by the AspTo... conversion of that same formatted value, so the
                                // sheet holds a number the style format can act on. Any other type
                                // is written as text. A null FormattedValue makes ToString throw,
                                // and the inner catch handles it.
                                my_cell_value = item.Cells[grd_cell.OwningColumn.Name].FormattedValue.ToString();
                                if (grd_cell.ValueType == typeof(Int16))
                                {
                                    my_cell_value = item.Cells[grd_cell.OwningColumn.Name].FormattedValue.AspToInt16();
                                    // Odd chooses between the even and odd variant of each style
                                    // family; when it is 0 the even variant is used.
                                    mySheet[row_index, column_index].Style = Odd == 0 ? boldEvenIntStyle : boldOddIntStyle;
                                }
                                else if (grd_cell.ValueType == typeof(Int32))
                                {
                                    my_cell_value = item.Cells[grd_cell.OwningColumn.Name].FormattedValue.AspToInt32();
                                    mySheet[row_index, column_index].Style = Odd == 0 ? boldEvenIntStyle : boldOddIntStyle;
                                }
                                else if (grd_cell.ValueType == typeof(Int64))
                                {
                                    my_cell_value = item.Cells[grd_cell.OwningColumn.Name].FormattedValue.AspToInt64();
                                    mySheet[row_index, column_index].Style = Odd == 0 ? boldEvenIntStyle : boldOddIntStyle;
                                }
                                else if (grd_cell.ValueType == typeof(Decimal))
                                {
                                    my_cell_value = item.Cells[grd_cell.OwningColumn.Name].FormattedValue.AspToDecimal();
                                    // Decimal cells get the two-decimal quantity style, while the
                                    // three integer types share the "#" style.
                                    mySheet[row_index, column_index].Style = Odd == 0 ? boldEvenQtyStyle : boldOddQtyStyle;

                                }
                                else
                                {
                                    mySheet[row_index, column_index].Style = Odd == 0 ? boldEvenStyle : boldOddStyle;
                                }

                                // Style and Value are both set on the cell reached through
                                // mySheet[row_index, column_index], so they always land in the
                                // same cell.
                                mySheet[row_index, column_index].Value = my_cell_value;

                                column_index += 1;
                            }
                            catch (Exception ex)
                            {
                                // One failing cell stops the whole export at once: the partly
                                // built book is dropped, no save dialog appears, and the finally
                                // block still calls stop-export.
                                PorukaDlg.PrikaziGresku(ex.Message);
                                return false;
                            }

                        }

                        #endregion                        //kraj 1 reda


                        // Moves to the next sheet row with the column cursor back at 0. With three
                        // grid rows the data fills rows 9–11 and row_index ends at 12.
                        row_index += 1;
                        column_index = 0;
                    }


                    #region Footer

                    // Leaves one blank row below the data; in the three-row example row_index
                    // becomes 13. The header rows below are written after the data but at fixed
                    // rows 0–8.
                    row_index += 1;
                    column_index = 0;

                    int FootIndex = row_index;

                    #region Ukupno

                    // Each of rows 0 through 7 is merged across all header columns, so the texts
                    // placed in column 0 span the table. With 6 columns each merge covers columns
                    // 0–5.
                    for (var i = 0; i < 8; i++)
                    {
                        var XlRange = new XLCellRange(i, i, 0, columns_data.Count - 1);
                        mySheet.MergedCells.Add(XlRange);
                    }

                    // The company name, address and place come from the active-company values in
                    // Setuj. Rows 3 and 7 stay empty.
                    mySheet[0, 0].Value = Setuj.pNazivAktivnogPreduzeca;
                    mySheet[0, 0].Style = organTitle;

                    mySheet[1, 0].Value = Setuj.pAdresaAktivnogPreduzeca;
                    mySheet[1, 0].Style = organTitle;

                    mySheet[2, 0].Value = Setuj.pMestoAktivnogPreduzeca;
                    mySheet[2, 0].Style = organTitle;

                    // Row 4 shows the full sheet name, before the 30-character cut, with its first
                    // letter made upper case by EpH_ToUpperFirstLetter.
                    mySheet[4, 0].Value = excel_file_name_new.EpH_ToUpperFirstLetter();
                    mySheet[4, 0].Style = mainTitle;

                    // REDOVI_ZAGLAVLJA must hold at least two entries here. With fewer, the index
                    // throws and the outer catch reports it and returns false.
                    mySheet[5, 0].Value = vEpH_C1_StartExportEventArgs.REDOVI_ZAGLAVLJA[0].ToString();
                    mySheet[5, 0].Style = preTitle;

                    column_index = 0;

                    mySheet[6, 0].Value = vEpH_C1_StartExportEventArgs.REDOVI_ZAGLAVLJA[1].ToString();
                    mySheet[6, 0].Style = organTitle;

                    // Row 8 is made taller for the column headers. Each header cell's position
                    // comes from the running column_index, so headers appear in list order, while
                    // its style comes from GetHeaderStyle on the stored column index.
                    mySheet.Rows[8].Height = 440;
                    foreach (EpH_ExcelColumnsData item in columns_data)
                    {
                        XLStyle hstyle = GetHeaderStyle(item.ColumnIndex, workBook);

                        mySheet[8, column_index].Value = item.ColumnHeader;
                        mySheet[8, column_index].Style = hstyle;



                        column_index++;
                    }


                    #endregion

                    #endregion

                    #region Printerrr setteri

                    // These print settings apply to this sheet only: black and white, two copies,
                    // top and bottom margins of 1.0, no side margins, portrait, centred across the
                    // page.
                    XLPrintSettings PSA4 = mySheet.PrintSettings;
                    PSA4.BlackAndWhite = true;
                    PSA4.Copies = 2;
                    PSA4.MarginTop = 1.0;
                    PSA4.MarginBottom = 1.0;
                    PSA4.MarginLeft = 0.0;
                    PSA4.MarginRight = 0.0;
                    PSA4.Landscape = false;
                    PSA4.CenterHorizontal = true;
                    #endregion Printerrr setteri


                    // With this flag true the dialog offers only .xlsx. Set to false, it would
                    // list .xls first, and FilterIndex 1 would then preselect .xls.
                    var vrsta_izvestaja = true;

                    #region SaveFileDialog

                    // The suggested name is the possibly shortened sheet name, " - " and the
                    // current time as dd.MM.yyyy HH:mm:ss, passed through
                    // EpH_RemoveInvalidFilePathCharacters with "_". Colons, as in the time part,
                    // are not allowed in Windows file names. The using block disposes the dialog
                    // afterwards.
                    using (var vSaveFileDialog = new SaveFileDialog
                    {
                        InitialDirectory = Convert.ToString(Environment.SpecialFolder.Personal),
                        FileName = SheetName + @" - " +
                               (System.DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss").EpH_RemoveInvalidFilePathCharacters("_"))
                    })
                    {
                        if (vrsta_izvestaja == false)
                            vSaveFileDialog.Filter = @"Excel|*.xls|Excel 2010|*.xlsx";
                        else
                            vSaveFileDialog.Filter = @"Excel 2010|*.xlsx";

                        vSaveFileDialog.FilterIndex = 1;

                        //prikaz snimanja fajla
                        if (vSaveFileDialog.ShowDialog() == DialogResult.OK)
                        {
                            try
                            {
                                // This runs only when the user confirms the dialog. On Cancel
                                // nothing is saved, no message is shown, and the method still goes
                                // on to set exported to true.
                                workBook.Save(vSaveFileDialog.FileName);
                            }
                            catch (Exception ex)
                            {
                                // A save failure whose message is exactly "Failed to create
                                // storage file." shows information message 6829 instead of the raw
                                // error. The check compares the exact text, so any other wording
                                // falls through to the generic error. Both paths return false.
                                if (ex.Message == "Failed to create storage file.")
                                {
                                    PorukaDlg.PrikaziInfoPoruku(
                                        BazneKlase.BazneFunkcije.dajTextPoruke("6829"));
                                    return false;
                                }

                                PorukaDlg.PrikaziGresku(ex.Message);
                                return false;
                            }

                            // After saving, question 6915 decides what happens next: Yes opens the
                            // file through EpH_OtvoriDokument, and No shows a message box with
                            // texts 4 and 4389.
                            if (PorukaDlg.PrikaziDialogPitanjeDaNe(BazneKlase.BazneFunkcije.dajTextPoruke("6915")) ==
                                DialogResult.Yes)
                            {
                                BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(vSaveFileDialog.FileName);
                            }
                            else
                            {
                                EpMessageBox.Show(
                                    BazneKlase.BazneFunkcije.dajTextPoruke("4"),
                                    BazneKlase.BazneFunkcije.dajTextPoruke("4389"),
                                    true,
                                    EpMessageBoxType.OK,
                                    EpMessageBoxIcon.Information);
                            }
                        }
                    }

                    #endregion //SaveFileDialog
                    #endregion

                    // Reached after the dialog closes, whether or not a file was written.
                    exported = true;
                }
                catch (Exception ex)
                {
                    // Any exception not handled inside, such as one from the start-export call or
                    // from the header rows, is shown here and leaves exported false.
                    PorukaDlg.PrikaziGresku(ex.Message);
                }
                finally
                {
                    // Runs after the early returns in the try block as well, so every start-export
                    // call is followed by a stop-export call.
                    OnEpH_C1_StopExport(new object(), new EpH_C1_StopExportEventArgs());
                }

                return exported;
            }

            /// <summary>
            /// Follows the same flow as the grid export, with four differences: rows come from
            /// DT.DefaultView, every table column is written, the header uses three header lines
            /// and fixed column widths, and a signature block follows the data. The return value
            /// follows the same rules: true after the save stage, false after early exits and
            /// caught errors.
            /// </summary>
            public static bool EpH_EpFrmPredlogKala()
            {
                var exported = false;

                try
                {
                    //ekstrakcija podataka
                    var vEpH_C1_StartExportEventArgs = new EpH_C1_StartExportEventArgs(null, null, "", "", new List<string>(), new List<EpH_ExcelColumnsData>(), null, null, null);
                    OnEpH_C1_StartExport(new object(), vEpH_C1_StartExportEventArgs);

                    DataView vDataView = null;

                    // A missing or empty table stops here with message 5719. Unlike the grid
                    // export, DT is also where the cell values come from.
                    if (vEpH_C1_StartExportEventArgs.DT == null)
                    {
                        PorukaDlg.PrikaziGresku(GetTekstPoruke(5719));
                        return false;
                    }

                    if (!(vEpH_C1_StartExportEventArgs.DT.Rows.Count > 0))
                    {
                        PorukaDlg.PrikaziGresku(GetTekstPoruke(5719));
                        return false;
                    }

                    // Looping over DefaultView follows its current sort and RowFilter, so rows the
                    // view filters out are not exported.
                    vDataView = vEpH_C1_StartExportEventArgs.DT.DefaultView;

                    #region Stilovi
                    var blueEven = ColorTranslator.FromHtml("#C5EFF7");
                    var blackColor = Color.Black; //negativne vrednosti u bilansu

                    var greenEven = ColorTranslator.FromHtml("#C8F7C5");
                    var blackColor1 = Color.Black;

                    var Heading1 = ControlPaint.LightLight(ColorTranslator.FromHtml("#4ECDC4")); //plava

                    var workBook = new C1XLBook();

                    workBook.Sheets.Clear();

                    XLStyle boldOddQtyStyle = new EpH_XLStyles.EpH_XLStyleBold(workBook, "#,##0.00", blueEven);
                    XLStyle boldEvenQtyStyle = new EpH_XLStyles.EpH_XLStyleNormal(workBook, "#,##0.00");

                    XLStyle boldEvenQtyStyleNegative = new EpH_XLStyles.EpH_XLStyleBold(workBook, "#,##0.00", greenEven);

                    XLStyle boldOddStyle = new EpH_XLStyles.EpH_XLStyleBold(workBook, "", blueEven);
                    XLStyle boldEvenStyle = new EpH_XLStyles.EpH_XLStyleNormal(workBook, "");

                    XLStyle boldEvenStyleNegative = new EpH_XLStyles.EpH_XLStyleBold(workBook, "", greenEven);

                    XLStyle boldOddIntStyle = new EpH_XLStyles.EpH_XLStyleBold(workBook, "#", blueEven);
                    XLStyle boldEvenIntStyle = new EpH_XLStyles.EpH_XLStyleNormal(workBook, "#");

                    XLStyle boldEvenIntStyleNegative = new EpH_XLStyles.EpH_XLStyleBold(workBook, "#", greenEven);

                    XLStyle outerTitle = new EpH_XLStyles.EpH_XLStyleHeader(workBook, Heading1);
                    XLStyle mainTitle = new EpH_XLStyles.EpH_XLStyleHeader(workBook, 12);
                    XLStyle preTitle = new EpH_XLStyles.EpH_XLStyleHeader(workBook, 8);
                    XLStyle organTitle = new EpH_XLStyles.EpH_XLStyleHeader(workBook, 7.5f);
                    organTitle.AlignHorz = XLAlignHorzEnum.Left;

                    XLStyle TotalStyle = new EpH_XLStyles.EpH_XLStyleTotal(workBook, Heading1);

                    XLStyle TotalStyleC1 = new EpH_XLStyles.EpH_XLStyleTotal(workBook, Heading1);
                    TotalStyleC1.Format = "#";
                    TotalStyleC1.AlignHorz = XLAlignHorzEnum.Right;

                    XLStyle TotalStyleQty = new EpH_XLStyles.EpH_XLStyleTotal(workBook, Heading1);
                    TotalStyleQty.Format = "#,##0.00";
                    TotalStyleQty.AlignHorz = XLAlignHorzEnum.Right;

                    XLStyle HeadTotalStyle = new EpH_XLStyles.EpH_XLStyleBold(workBook, "", Color.Empty);
                    HeadTotalStyle.AlignHorz = XLAlignHorzEnum.Left;
                    HeadTotalStyle.AlignVert = XLAlignVertEnum.Top;
                    HeadTotalStyle.BorderBottom = XLLineStyleEnum.Double;

                    XLStyle boldOddPerStyle = new EpH_XLStyles.EpH_XLStyleBold(workBook, "#,##0.00%", blueEven);
                    XLStyle boldEvenPerStyle = new EpH_XLStyles.EpH_XLStyleNormal(workBook, "#,##0.00%");
                    XLStyle boldEvenPerStyleNegative = new EpH_XLStyles.EpH_XLStyleBold(workBook, "#,##0.00%", greenEven);

                    // wropWrapStyle keeps only a thin bottom border. That border draws the
                    // signature lines under the blank merged cells of the signature block.
                    var wropWrapStyle = new EpH_XLStyles.EpH_XLStyleNormal(workBook, "");
                    wropWrapStyle.BorderTop = XLLineStyleEnum.None;
                    wropWrapStyle.BorderLeft = XLLineStyleEnum.None;
                    wropWrapStyle.BorderRight = XLLineStyleEnum.None;
                    wropWrapStyle.BorderBottom = XLLineStyleEnum.Thin;

                    #endregion                    //posle ucitavanja podataka pozovi logiku za pravljenje na klijentu 


                    // columns_data sets the header texts, header styles, column widths and merge
                    // width. It is filled below only when the start-export handler supplied no
                    // columns.
                    var columns_data = (List<EpH_ExcelColumnsData>)vEpH_C1_StartExportEventArgs.COLUMNS_DATA.EpH_DeepClone();

                    string excel_file_name_new = "";
                    int row_index = 7;
                    int column_index = 0;

                    #region Header

                    int RowCount1 = 2; //naslov reporta 

                    #endregion

                    #region Header

                    // With no supplied columns, every table column is used, with its Caption as
                    // the header and its Ordinal as the index. Header positions and the width
                    // switch below then match the data loop's column order.
                    if (columns_data.Count == 0)
                    {
                        if (vDataView != null)
                        {
                            foreach (DataColumn dc in vDataView.Table.Columns)
                            {
                                columns_data.Add(new EpH_ExcelColumnsData(dc.Caption, GetColumnWidth(dc.ColumnName), null, dc.Ordinal));
                            }
                        }
                    }

                    String SheetName = vEpH_C1_StartExportEventArgs.SHEET_NAME.EpH_IsNullOrWhiteSpace()
                        ? "Izvestaj"
                        : vEpH_C1_StartExportEventArgs.SHEET_NAME;
                    excel_file_name_new = SheetName;
                    // Same 30-character cut as in the grid export. Here the full name only feeds
                    // excel_file_name_new, because row 4 shows the first header line instead.
                    if (SheetName.Length > 30)
                        SheetName = SheetName.Substring(0, 30); //ogranicenje na kraj flovera

                    XLSheet mySheet = workBook.Sheets.Add(SheetName);
                    mySheet.DefaultColumnWidth = 2000;

                    row_index = 8;
                    column_index = 0;

                    // Data starts at row 9, below the fixed header block.
                    row_index++;

                    int MryRows = row_index;

                    //sada ide ostatak tabele
                    mySheet.OutlinesBelow = false;
                    mySheet.OutlinesRight = true;
                    object my_cell_value = null;

                    //brojaci za Odd i Even OF Rows
                    var IsOdd = false;
                    var Odd = 0;

                    vDataView = vEpH_C1_StartExportEventArgs.DT.DefaultView;

                    //obrada podataka
                    foreach (DataRowView item in vDataView)
                    {
                        #region bodyloop

                        // Every table column is written in table order, whatever columns_data
                        // holds. If the handler supplies a column list that differs from the
                        // table, headers and data no longer line up.
                        foreach (DataColumn dc in vDataView.Table.Columns)
                        {
                            try
                            {
                                // A DBNull value gives "" from ToString. Int16, Int32, Int64 and
                                // Decimal columns are converted again with the AspTo... helpers
                                // and get a numeric style; all other types stay as text.
                                my_cell_value = item[dc.ColumnName].ToString();
                                if (dc.DataType == typeof(Int16))
                                {
                                    my_cell_value = item[dc.ColumnName].AspToInt16();
                                    mySheet[row_index, column_index].Style = Odd == 0 ? boldEvenIntStyle : boldOddIntStyle;
                                }
                                else if (dc.DataType == typeof(Int32))
                                {
                                    my_cell_value = item[dc.ColumnName].AspToInt32();
                                    mySheet[row_index, column_index].Style = Odd == 0 ? boldEvenIntStyle : boldOddIntStyle;
                                }
                                else if (dc.DataType == typeof(Int64))
                                {
                                    my_cell_value = item[dc.ColumnName].AspToInt64();
                                    mySheet[row_index, column_index].Style = Odd == 0 ? boldEvenIntStyle : boldOddIntStyle;
                                }
                                else if (dc.DataType == typeof(Decimal))
                                {
                                    my_cell_value = item[dc.ColumnName].AspToDecimal();
                                    mySheet[row_index, column_index].Style = Odd == 0 ? boldEvenQtyStyle : boldOddQtyStyle;

                                }
                                else
                                {
                                    mySheet[row_index, column_index].Style = Odd == 0 ? boldEvenStyle : boldOddStyle;
                                }

                                mySheet[row_index, column_index].Value = my_cell_value;

                                column_index += 1;
                            }
                            catch (Exception ex)
                            {
                                // A failure on any cell ends the export with an error message and
                                // false, without a save dialog.
                                PorukaDlg.PrikaziGresku(ex.Message);
                                return false;
                            }

                        }

                        #endregion                        //kraj 1 reda


                        // With 4 table rows the data fills rows 9–12 and row_index ends at 13; the
                        // blank gap below then makes it 14.
                        row_index += 1;
                        column_index = 0;
                    }


                    #region Footer

                    row_index += 1;
                    column_index = 0;

                    int FootIndex = row_index;

                    #region Ukupno

                    // Merges rows 0–7 across all header columns, as in the grid export.
                    for (var i = 0; i < 8; i++)
                    {
                        var XlRange = new XLCellRange(i, i, 0, columns_data.Count - 1);
                        mySheet.MergedCells.Add(XlRange);
                    }

                    mySheet[0, 0].Value = Setuj.pNazivAktivnogPreduzeca;
                    mySheet[0, 0].Style = organTitle;

                    mySheet[1, 0].Value = Setuj.pAdresaAktivnogPreduzeca;
                    mySheet[1, 0].Style = organTitle;

                    mySheet[2, 0].Value = Setuj.pMestoAktivnogPreduzeca;
                    mySheet[2, 0].Style = organTitle;

                    // The three header lines fill rows 4, 5 and 6, so REDOVI_ZAGLAVLJA needs at
                    // least three entries. With fewer, the index throws and the outer catch
                    // returns false.
                    mySheet[4, 0].Value = vEpH_C1_StartExportEventArgs.REDOVI_ZAGLAVLJA[0].ToString();
                    mySheet[4, 0].Style = mainTitle;

                    mySheet[5, 0].Value = vEpH_C1_StartExportEventArgs.REDOVI_ZAGLAVLJA[1].ToString();
                    mySheet[5, 0].Style = preTitle;

                    column_index = 0;

                    mySheet[6, 0].Value = vEpH_C1_StartExportEventArgs.REDOVI_ZAGLAVLJA[2].ToString();
                    mySheet[6, 0].Style = organTitle;

                    // Header texts and styles go into row 8 in list order, and row 8 is made
                    // taller.
                    mySheet.Rows[8].Height = 440;
                    foreach (EpH_ExcelColumnsData item in columns_data)
                    {
                        XLStyle hstyle = GetHeaderStyle(item.ColumnIndex, workBook);

                        mySheet[8, column_index].Value = item.ColumnHeader;
                        mySheet[8, column_index].Style = hstyle;

                        // Widths are set by the stored column index, not the header position; the
                        // two agree when the list comes from table ordinals. Columns 0, 1 and 3
                        // are narrow, and column 2 is widest with a word-wrapping column style.
                        // Any other index gets 1400.
                        switch (item.ColumnIndex)
                        {
                            case 0:
                                mySheet.Columns[0].Width = 400;
                                break;

                            case 1:
                                mySheet.Columns[1].Width = 1000;
                                break;

                            case 2:
                                mySheet.Columns[2].Width = 3500;
                                mySheet.Columns[2].Style = new XLStyle(workBook);
                                mySheet.Columns[2].Style.WordWrap = true;
                                break;

                            case 3:
                                mySheet.Columns[3].Width = 600;

                                break;

                            default:
                                mySheet.Columns[item.ColumnIndex].Width = 1400;

                                break;
                        }
                        column_index++;
                    }


                    #endregion

                    //Serr, Dire, Rece, Odob
                    var XlRange3 = new XLCellRange(row_index, row_index, columns_data.Count - 2, columns_data.Count - 1);
                    // The signature block merges the last two columns on each of its rows; with 6
                    // columns that is columns 4–5. This row gets label 16386, and three underlined
                    // rows follow it, each three rows further down.
                    mySheet.MergedCells.Add(XlRange3);
                    mySheet[row_index, columns_data.Count - 2].Value = GetTekstLekseme(16386); //serr
                    // The label uses a clone of organTitle with centred alignment, while
                    // organTitle itself stays left-aligned for the header rows.
                    var signatureTitle = organTitle.Clone();
                    signatureTitle.AlignHorz = XLAlignHorzEnum.Center;
                    mySheet[row_index, columns_data.Count - 2].Style = signatureTitle;

                    // Three rows separate each signature line. In the four-row example the label
                    // is at row 14 and the lines are at rows 17, 20 and 23.
                    row_index = row_index + 3;

                    //printuj redove za potpis
                    //Serr, Dire, Rece, Odob
                    var XlRange4 = new XLCellRange(row_index, row_index, columns_data.Count - 2, columns_data.Count - 1);
                    mySheet.MergedCells.Add(XlRange4);
                    mySheet[row_index, columns_data.Count - 1].Value = "";
                    // Both cells of the merged pair get the bottom-border style, so the line spans
                    // the full merged width.
                    mySheet[row_index, columns_data.Count - 2].Style = wropWrapStyle;
                    mySheet[row_index, columns_data.Count - 1].Style = wropWrapStyle;

                    row_index = row_index + 3;

                    //printuj redove za potpis
                    //Serr, Dire, Rece, Odob
                    var XlRange5 = new XLCellRange(row_index, row_index, columns_data.Count - 2, columns_data.Count - 1);
                    mySheet.MergedCells.Add(XlRange5);
                    mySheet[row_index, columns_data.Count - 2].Value = "";
                    mySheet[row_index, columns_data.Count - 1].Value = "";
                    mySheet[row_index, columns_data.Count - 2].Style = wropWrapStyle;
                    mySheet[row_index, columns_data.Count - 1].Style = wropWrapStyle;

                    row_index = row_index + 3;

                    //printuj redove za potpis
                    //Serr, Dire, Rece, Odob
                    var XlRange6 = new XLCellRange(row_index, row_index, columns_data.Count - 2, columns_data.Count - 1);
                    mySheet.MergedCells.Add(XlRange6);
                    mySheet[row_index, columns_data.Count - 2].Value = "";
                    mySheet[row_index, columns_data.Count - 1].Value = "";
                    mySheet[row_index, columns_data.Count - 2].Style = wropWrapStyle;
                    mySheet[row_index, columns_data.Count - 1].Style = wropWrapStyle;
                    #endregion

                    #region Printerrr setteri

                    // Same print setup as the grid export.
                    XLPrintSettings PSA4 = mySheet.PrintSettings;
                    PSA4.BlackAndWhite = true;
                    PSA4.Copies = 2;
                    PSA4.MarginTop = 1.0;
                    PSA4.MarginBottom = 1.0;
                    PSA4.MarginLeft = 0.0;
                    PSA4.MarginRight = 0.0;
                    PSA4.Landscape = false;
                    PSA4.CenterHorizontal = true;
                    #endregion Printerrr setteri


                    var vrsta_izvestaja = true;

                    #region SaveFileDialog

                    // The save and open steps match the grid export, including the exact-text
                    // check on the storage error and a true result after Cancel.
                    using (var vSaveFileDialog = new SaveFileDialog
                    {
                        InitialDirectory = Convert.ToString(Environment.SpecialFolder.Personal),
                        FileName = SheetName + @" - " +
                               (System.DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss").EpH_RemoveInvalidFilePathCharacters("_"))
                    })
                    {
                        if (vrsta_izvestaja == false)
                            vSaveFileDialog.Filter = @"Excel|*.xls|Excel 2010|*.xlsx";
                        else
                            vSaveFileDialog.Filter = @"Excel 2010|*.xlsx";

                        vSaveFileDialog.FilterIndex = 1;

                        //prikaz snimanja fajla
                        if (vSaveFileDialog.ShowDialog() == DialogResult.OK)
                        {
                            try
                            {
                                workBook.Save(vSaveFileDialog.FileName);
                            }
                            catch (Exception ex)
                            {
                                if (ex.Message == "Failed to create storage file.")
                                {
                                    PorukaDlg.PrikaziInfoPoruku(
                                        BazneKlase.BazneFunkcije.dajTextPoruke("6829"));
                                    return false;
                                }

                                PorukaDlg.PrikaziGresku(ex.Message);
                                return false;
                            }

                            if (PorukaDlg.PrikaziDialogPitanjeDaNe(BazneKlase.BazneFunkcije.dajTextPoruke("6915")) ==
                                DialogResult.Yes)
                            {
                                BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(vSaveFileDialog.FileName);
                            }
                            else
                            {
                                EpMessageBox.Show(
                                    BazneKlase.BazneFunkcije.dajTextPoruke("4"),
                                    BazneKlase.BazneFunkcije.dajTextPoruke("4389"),
                                    true,
                                    EpMessageBoxType.OK,
                                    EpMessageBoxIcon.Information);
                            }
                        }
                    }

                    #endregion //SaveFileDialog

                    #endregion

                    exported = true;
                }
                catch (Exception ex)
                {
                    PorukaDlg.PrikaziGresku(ex.Message);
                }
                finally
                {
                    // The matching stop-export call, run on every exit from the try block.
                    OnEpH_C1_StopExport(new object(), new EpH_C1_StopExportEventArgs());
                }

                return exported;
            }




        }

    }

}
