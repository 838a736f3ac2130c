/*
 * Two POPDV export routines build an Excel 2007 workbook from data supplied by the handler of the
 * start-export event, then let the user save the workbook and optionally open it. Each method
 * raises OnEpH_C1_StartExport with an empty args object and reads back the table, grid, sheet
 * name, column headings and heading lines that the handler filled in. It writes one sheet row per
 * table row from row 8 on, then fills the title block in rows 0 to 6 and the column headings in
 * row 7. OnEpH_C1_StopExport is raised in a finally block on every exit. The two bodies match,
 * except that EpH_POPDV_Grupa reads a "Sifra" value from every row and EpH_POPDV_GrupaStavka also
 * converts bool columns.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;
using BazneKlase;
using Europos.Windows.Controls.HubieDialogs;
using BazneKlase.EpUtil;
using BibliotekaKlasa;
using System.Runtime.InteropServices;
using System.Data.Common;
using C1.C1Excel;
using System.Data;

namespace SolreNo.UI.Stampa
{
    public static partial class EpH_C1_Helper
    {
        public static partial class EpH_ExportToExcel
        {
            // KORISTI SE NA POPDV OBRASCU
            public static Boolean EpH_POPDV_Grupa()
            {
                // bRet becomes true only at the end of the try block, so every early return and
                // every caught exception makes the method report false.
                Boolean bRet = false;
                try
                {
                    // The args start with a null table and grid, empty strings and empty lists.
                    // The start-export handler is expected to replace them, and anything it leaves
                    // unset shows up below as null or empty.
                    EpH_C1_Helper.EpH_C1_StartExportEventArgs eh_c1_args = new EpH_C1_StartExportEventArgs(null, null, "", "", new List<string>(), new List<EpH_ExcelColumnsData>(), null, null, null);

                    // Raising the event hands eh_c1_args to the caller's handler. Every later read
                    // of DT, DGV, SHEET_NAME, COLUMNS_DATA or REDOVI_ZAGLAVLJA sees what that
                    // handler stored, so this call must stay before all of them.
                    OnEpH_C1_StartExport(new object(), eh_c1_args);

                    DataView dv = null;

                    // A missing table and an empty table both end with message 5719 and false.
                    // These returns sit inside the try, so the finally block still raises the
                    // stop-export event.
                    if (eh_c1_args.DT == null)
                    {
                        PorukaDlg.PrikaziGresku(EpH_C1_Helper.GetTekstPoruke(5719));
                        return false;
                    }

                    if (eh_c1_args.DT.Rows.Count <= 0)
                    {
                        PorukaDlg.PrikaziGresku(EpH_C1_Helper.GetTekstPoruke(5719));
                        return false;
                    }

                    // KONFIGURACIJA XL FAJLA
                    Color backColorBold = ColorTranslator.FromHtml("#C5EFF7");
                    // The Bold styles built from backColorBold are chosen only when rbr is not 0.
                    // The Stavka1 colours give a second, green-tinted set of bold styles.
                    Color foreColorBold = Color.Black;

                    Color backColorBold_Stavka1 = ColorTranslator.FromHtml("#C8F7C5");
                    Color foreColorBold_Stavka1 = Color.Black;

                    // LightLight returns a much paler tint of the given colour. That tint is
                    // shared by the heading style and the three total styles below.
                    Color dgvHeaderColor = ControlPaint.LightLight(ColorTranslator.FromHtml("#4ECDC4"));

                    // Clearing the new book's sheets means the only sheet saved is the one added
                    // below under the export name. Excel2007 mode matches the .xlsx-only filter
                    // offered in the save dialog.
                    C1XLBook c1xlbook = new C1XLBook();
                    c1xlbook.Sheets.Clear();
                    c1xlbook.CompatibilityMode = C1.C1Excel.CompatibilityMode.Excel2007;

                    // STILOVI
                    XLStyle styBoldIznos = new EpH_XLStyles.EpH_XLStyleBold(c1xlbook, "#,##0.00", backColorBold);
                    // Every style is created against c1xlbook, so styles belong to this one book
                    // and are rebuilt on each export. With "#,##0.00", a stored 1234.5 displays as
                    // 1,234.50.
                    XLStyle styNormalIznos = new EpH_XLStyles.EpH_XLStyleNormal(c1xlbook, "#,##0.00");

                    XLStyle styBoldIznos_Stavka1 = new EpH_XLStyles.EpH_XLStyleBold(c1xlbook, "#,##0.00", backColorBold_Stavka1);

                    XLStyle styBoldTekst = new EpH_XLStyles.EpH_XLStyleBold(c1xlbook, "", backColorBold);
                    XLStyle styNormalTekst = new EpH_XLStyles.EpH_XLStyleNormal(c1xlbook, "");
                    XLStyle styBoldTekst_Stavka1 = new EpH_XLStyles.EpH_XLStyleBold(c1xlbook, "", backColorBold_Stavka1);

                    XLStyle styBoldNumber = new EpH_XLStyles.EpH_XLStyleBold(c1xlbook, "#", backColorBold);
                    // The "#" format shows whole numbers with no decimals, and in Excel it shows a
                    // stored 0 as an empty-looking cell.
                    XLStyle styNormalNumber = new EpH_XLStyles.EpH_XLStyleNormal(c1xlbook, "#");
                    XLStyle styBoldNumber_Stavka1 = new EpH_XLStyles.EpH_XLStyleBold(c1xlbook, "#", backColorBold_Stavka1);

                    XLStyle stylezaglavlje = new EpH_XLStyles.EpH_XLStyleHeader(c1xlbook, dgvHeaderColor);
                    XLStyle styTableHeader = new EpH_XLStyles.EpH_XLStyleHeader(c1xlbook, 12);
                    XLStyle styZaglavljeNaziv = new EpH_XLStyles.EpH_XLStyleHeader(c1xlbook, 8);
                    XLStyle styAdresaZaglavlja = new EpH_XLStyles.EpH_XLStyleHeader(c1xlbook, 7.5F) { AlignHorz = XLAlignHorzEnum.Left };

                    XLStyle styTotal = new EpH_XLStyles.EpH_XLStyleTotal(c1xlbook, dgvHeaderColor);
                    XLStyle styTotalCelInt = new EpH_XLStyles.EpH_XLStyleTotal(c1xlbook, dgvHeaderColor)
                    {
                        Format = "#",
                        AlignHorz = XLAlignHorzEnum.Right,
                    };
                    XLStyle styTotalCellCena = new EpH_XLStyles.EpH_XLStyleTotal(c1xlbook, dgvHeaderColor)
                    {
                        Format = "#,##0.00",
                        AlignHorz = XLAlignHorzEnum.Right,
                    };

                    XLStyle StyZbirniRed = new EpH_XLStyles.EpH_XLStyleBold(c1xlbook, "", Color.Empty)
                    {
                        AlignHorz = XLAlignHorzEnum.Left,
                        AlignVert = XLAlignVertEnum.Top,
                        BorderBottom = XLLineStyleEnum.Double,
                    };

                    // Procenat
                    XLStyle styBoldIznos_Procenat = new EpH_XLStyles.EpH_XLStyleBold(c1xlbook, "#,##0.00%", backColorBold);

                    // The "#,##0.00%" format multiplies by 100 only for display, so a stored 0.2
                    // appears as 20.00%. Columns given these styles must therefore hold fractions,
                    // not whole percentages.
                    XLStyle styNormalIznos_Procenat = new EpH_XLStyles.EpH_XLStyleNormal(c1xlbook, "#,##0.00%");

                    XLStyle styBoldIznos_Stavka1_Procenat = new EpH_XLStyles.EpH_XLStyleBold(c1xlbook, "#,##0.00%", backColorBold_Stavka1);


                    // Spajam grupe zaglavlja koje prosledjuje pozivajuci model
                    List<EpH_ExcelColumnsData> _combinedListForExport = EpExtendedMethodes.EpH_DeepClone<List<EpH_ExcelColumnsData>>(eh_c1_args.COLUMNS_DATA);

                    // PODACI ZAGLAVLJA
                    string export_file_name = "";
                    // zaglavlje_start_row and zaglavlje_start_col serve as the write cursor for
                    // the whole method: first for data cells from row 8, then, after a reset, for
                    // the heading row 7.
                    Int32 zaglavlje_start_row = 8;
                    Int32 zaglavlje_start_col = 0;
                    Int32 i = 2;
                    Int32 headerIndexElementKolone = 0;

                    // PROVERA ZA PRAZNA ZAGLAVLJA
                    if (_combinedListForExport.Count == 0)
                    {
                        // Headings are taken from the grid only when the handler passed no
                        // COLUMNS_DATA and did supply a grid. _combinedListForExport is a deep
                        // clone of COLUMNS_DATA, so the columns appended here never reach the
                        // caller's list. If both are missing, the heading list stays empty.
                        if (eh_c1_args.DGV != null)
                        {
                            // KOLONE TABELE
                            foreach (DataGridViewColumn dgvCol in eh_c1_args.DGV.Columns)
                            {
                                // The key and audit columns are left out of the headings. The data
                                // loop below skips the same six names, so headings and data
                                // columns line up only when the grid and the table use the same
                                // column names in the same order.
                                if (IsContinue(dgvCol, "Pk_Id")) continue;
                                if (IsContinue(dgvCol, "Id")) continue;
                                if (IsContinue(dgvCol, "KorisnikUneo")) continue;
                                if (IsContinue(dgvCol, "KorisnikUneoDatum")) continue;
                                if (IsContinue(dgvCol, "KorisnikIzmenio")) continue;
                                if (IsContinue(dgvCol, "KorisnikIzmenioDatum")) continue;

                                // Each heading keeps the grid column's Index as ColumnIndex, which
                                // GetHeaderStyle later receives. The heading's style therefore
                                // follows the grid position, not the sheet position. Width comes
                                // from GetColumnWidth on the bound property name.
                                _combinedListForExport.Add(new EpH_ExcelColumnsData(dgvCol.HeaderText.ToString(), EpH_C1_Helper.GetColumnWidth(dgvCol.DataPropertyName), null, dgvCol.Index));
                                headerIndexElementKolone++;
                            }
                        }
                    }

                    // FAJL ĆE SE SALVOVATI SA IMENOM LISTE
                    export_file_name = eh_c1_args.SHEET_NAME;

                    // The sheet name is cut to 30 characters, so a 45-character name keeps its
                    // first 30. The cut name is used for the sheet and the suggested file name,
                    // while the full name goes into the title cell. A null SHEET_NAME throws here,
                    // and the outer catch returns false.
                    string str = export_file_name;
                    if (str.Length > 30)
                    {
                        str = str.Substring(0, 30);
                    }

                    XLSheet sheet = c1xlbook.Sheets.Add(str);

                    // RAZMAK ZA KOLONE
                    sheet.DefaultColumnWidth = 2000;

                    // ZA POČETAK REDA PODATAKA
                    zaglavlje_start_row = 7;
                    // Row 7 is reserved for the column headings, so the cursor is moved to 8 and
                    // data starts there. Rows 0 to 6 are filled only after all data is written.
                    zaglavlje_start_col = 0;
                    zaglavlje_start_row++;
                    Int32 data_start_row = zaglavlje_start_row;

                    // OMOGUĆAVAM RAD FUNKCIJE ZA GRUPISANJE SAMIH REDOVA
                    sheet.OutlinesBelow = false;
                    // OutlinesBelow false places outline summary rows above their detail rows, and
                    // OutlinesRight true places summary columns to the right. These settings
                    // matter only for grouping applied to the sheet.
                    sheet.OutlinesRight = true;

                    object row_value = null;
                    Boolean isCell1 = false;
                    Int32 one_decimal_type = -1;
                    // rbr is set to 0 here and not changed again in this method, so each rbr == 0
                    // test below picks the Normal style variant.
                    Int32 rbr = 0;

                    if (true)
                    {
                        // Rows are read through DefaultView, so any sort or RowFilter the caller
                        // placed on the view decides which rows are written and in what order.
                        // Each view row becomes one sheet row.
                        dv = eh_c1_args.DT.DefaultView;

                        // Every row is read for a "Sifra" column before its cells are written.
                        // That read is outside the per-cell try, so a table without the column
                        // throws to the outer catch, which shows the message and returns false
                        // with nothing saved.
                        foreach (DataRowView drv in dv)
                        {
                            // JEDNOCIFRENI TIP DECIMALNE VREDNOSTI
                            one_decimal_type = AspExt.AspToInt32(drv["Sifra"]);

                            // Columns are written in the table's order. The cursor moves only for
                            // columns that are actually written, so skipped columns leave no empty
                            // gaps in the sheet.
                            foreach (DataColumn dtCol in dv.Table.Columns)
                            {
                                try
                                {
                                    if (IsContinue(dtCol, "Pk_Id")) continue;
                                    if (IsContinue(dtCol, "Id".ToLower())) continue;
                                    if (IsContinue(dtCol, "KorisnikUneo".ToLower())) continue;
                                    if (IsContinue(dtCol, "KorisnikUneoDatum".ToLower())) continue;
                                    if (IsContinue(dtCol, "KorisnikIzmenio".ToLower())) continue;
                                    if (IsContinue(dtCol, "KorisnikIzmenioDatum".ToLower())) continue;

                                    // Each value starts as its string form, and that string is
                                    // what text columns, and any type not matched below, end up
                                    // writing. A DBNull field becomes an empty string.
                                    row_value = drv[dtCol.ColumnName].ToString();

                                    #region BOJENJE ZELJENIH KOLONA

                                    // Numeric fields are converted again from the raw field value,
                                    // so the cell holds a number that Excel can format and sum
                                    // rather than text.
                                    if (dtCol.DataType == typeof(Int16))
                                    {
                                        row_value = AspExt.AspToInt16(drv[dtCol.ColumnName]);
                                        sheet[zaglavlje_start_row, zaglavlje_start_col].Style = rbr == 0 ? styNormalNumber : styBoldNumber;
                                    }
                                    else if (dtCol.DataType == typeof(int))
                                    {
                                        row_value = AspExt.AspToInt32(drv[dtCol.ColumnName]);
                                        sheet[zaglavlje_start_row, zaglavlje_start_col].Style = rbr == 0 ? styNormalNumber : styBoldNumber;
                                    }
                                    else if (dtCol.DataType == typeof(Int64))
                                    {
                                        row_value = AspExt.AspToInt64(drv[dtCol.ColumnName]);
                                        sheet[zaglavlje_start_row, zaglavlje_start_col].Style = rbr == 0 ? styNormalNumber : styBoldNumber;
                                    }
                                    else if (dtCol.DataType == typeof(decimal))
                                    {
                                        // For decimal columns, the column name decides between
                                        // percent and amount formatting.
                                        row_value = AspExt.AspToDecimal(drv[dtCol.ColumnName]);

                                        // STIL ZA PROCENT DECIMALNE VREDNOSTI
                                        if (dtCol.ColumnName.ToLower().Contains("_1".ToLower()))
                                        {
                                            // Any column name containing "_1" gets the percent
                                            // style. For example, "Iznos_1" and also "Iznos_10"
                                            // are shown as percentages, while "Iznos" is shown as
                                            // an amount.
                                            sheet[zaglavlje_start_row, zaglavlje_start_col].Style = rbr == 0 ? styNormalIznos_Procenat : styBoldIznos_Procenat;
                                        }
                                        else
                                        {
                                            // DA STAVKA 1 NE MOZE BITI PROMENJENA
                                            sheet[zaglavlje_start_row, zaglavlje_start_col].Style = rbr == 0 ? styNormalIznos : styBoldIznos;
                                        }
                                    }
                                    else
                                    {
                                        // Every other type, such as dates and strings, keeps the
                                        // string value set above and the text style.
                                        sheet[zaglavlje_start_row, zaglavlje_start_col].Style = rbr == 0 ? styNormalTekst : styBoldTekst;
                                    }

                                    #endregion // BOJENJE ZELJENIH KOLONA

                                    // The style is set first and the value second on the same cell
                                    // under the cursor, and then the column cursor moves right.
                                    sheet[zaglavlje_start_row, zaglavlje_start_col].Value = row_value;
                                    zaglavlje_start_col++;
                                }
                                catch (Exception ex)
                                {
                                    // An error in any single cell stops the export at once: the
                                    // message is shown, the book is never saved, and the finally
                                    // block still raises the stop-export event.
                                    PorukaDlg.PrikaziGresku(ex.Message);
                                    return false;
                                }
                            }

                            // After each table row, the cursor moves to the next sheet row and
                            // back to column 0.
                            zaglavlje_start_row++;
                            zaglavlje_start_col = 0;
                        }
                    }

                    // For example, with 3 table rows the data fills rows 8, 9 and 10 and the loop
                    // leaves the cursor at 11. This step moves it to 12, the first row after a
                    // blank gap, and rw_Spajanja keeps that value.
                    zaglavlje_start_row++;
                    zaglavlje_start_col = 0;

                    // EXCEL SPAJANJA CELIJA TREBA DA SE RADE IZ ROOT-A
                    int rw_Spajanja = zaglavlje_start_row;

                    // SPAJANJE CELIJA U ROOT-u I IZ SAMOG FAJLA
                    for (int rw_index = 0; rw_index < 7; rw_index++)
                    {
                        // Rows 0 to 6 are each merged from column 0 to the last heading column, so
                        // 5 headings give a merge across columns 0 to 4. The width comes from the
                        // heading list, not from the table's column count.
                        XLCellRange rng = new C1.C1Excel.XLCellRange(rw_index, rw_index, 0, (_combinedListForExport.Count - 1));
                        sheet.MergedCells.Add(rng);
                    }

                    // PODACI ZAGLAVLJA
                    sheet[0, 0].Value = Setuj.pNazivAktivnogPreduzeca;
                    // Rows 0 to 2 hold the active company's name, address and place, all in the
                    // small left-aligned header style.
                    sheet[0, 0].Style = styAdresaZaglavlja;
                    sheet[1, 0].Value = Setuj.pAdresaAktivnogPreduzeca;
                    sheet[1, 0].Style = styAdresaZaglavlja;
                    sheet[2, 0].Value = Setuj.pMestoAktivnogPreduzeca;
                    sheet[2, 0].Style = styAdresaZaglavlja;
                    // Row 4 holds the full export name with its first letter upper-cased. Row 5
                    // takes the first entry of REDOVI_ZAGLAVLJA. If that list is empty, the index
                    // throws, and the outer catch turns it into a shown error and false.
                    sheet[4, 0].Value = EpExtendedMethodes.EpH_ToUpperFirstLetter(export_file_name);
                    sheet[4, 0].Style = styTableHeader;

                    // DA STAVKA 1 NE MOZE BITI PROMENJENA
                    sheet[5, 0].Value = eh_c1_args.REDOVI_ZAGLAVLJA[0].ToString();
                    sheet[5, 0].Style = styZaglavljeNaziv;

                    // NAZIVI KOLONA
                    zaglavlje_start_row = 7;
                    // The cursor goes back to row 7, the row that the data loop left free, so
                    // headings never overwrite data.
                    zaglavlje_start_col = 0;

                    // Row 7 is given extra height so that longer heading text has room.
                    sheet.Rows[7].Height = 440;

                    XLStyle grupa_style;
                    foreach (EpH_ExcelColumnsData the_column in _combinedListForExport)
                    {
                        // A heading style is built for each heading from its ColumnIndex and the
                        // same book. Headings are then written left to right in list order,
                        // starting at column 0.
                        grupa_style = GetHeaderStyle(the_column.ColumnIndex, c1xlbook);

                        sheet[zaglavlje_start_row, zaglavlje_start_col].Value = the_column.ColumnHeader;
                        sheet[zaglavlje_start_row, zaglavlje_start_col].Style = grupa_style;
                        zaglavlje_start_col++;
                    }

                    // PRINTING SETTINGS
                    XLPrintSettings print_settings = sheet.PrintSettings;
                    // The printout is set to black and white, two copies, top and bottom margins
                    // of 1, no side margins, portrait orientation, and horizontal centring on the
                    // page.
                    print_settings.BlackAndWhite = true;
                    print_settings.Copies = 2;
                    print_settings.MarginTop = 1;
                    print_settings.MarginBottom = 1;
                    print_settings.MarginLeft = 0;
                    print_settings.MarginRight = 0;
                    print_settings.Landscape = false;
                    print_settings.CenterHorizontal = true;

                    // While this flag is true, the dialog offers only .xlsx. Setting it to false
                    // would also list .xls as the first filter.
                    Boolean same_file_diff_format = true;

                    using (SaveFileDialog sfd = new SaveFileDialog())
                    {
                        // The save dialog is disposed when the using block ends, whichever path
                        // leaves it.
                        sfd.InitialDirectory = Convert.ToString(Environment.SpecialFolder.Personal);
                        // The suggested name is the cut sheet name, " - ", and the current time.
                        // The time string contains colons, which Windows file names do not accept,
                        // so it passes through EpH_RemoveInvalidFilePathCharacters with "_" first.
                        sfd.FileName = str + " - " + EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(System.DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), "_");

                        if (!same_file_diff_format)
                        {
                            sfd.Filter = "Excel|*.xls|Excel 2010|*.xlsx";
                        }
                        else
                        {
                            sfd.Filter = "Excel 2010|*.xlsx";
                        }

                        // FilterIndex counts from 1, so 1 selects the first filter, which here is
                        // the only one.
                        sfd.FilterIndex = 1;

                        // If the dialog is cancelled, nothing is saved, but the method still goes
                        // on to set bRet to true.
                        if (sfd.ShowDialog() == DialogResult.OK)
                        {
                            try
                            {
                                c1xlbook.Save(sfd.FileName);
                            }
                            catch (Exception ex)
                            {
                                // Only this exact save-error text is shown as information message
                                // 6829. Every other save error shows its raw message, and both
                                // paths return false.
                                if (ex.Message == "Failed to create storage file.")
                                {
                                    PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("6829"));
                                    return false;
                                }

                                PorukaDlg.PrikaziGresku(ex.Message);
                                return false;
                            }

                            // After a successful save, the user is asked question 6915. Yes opens
                            // the saved file; No shows information message 4389 instead.
                            if (PorukaDlg.PrikaziDialogPitanjeDaNe(BazneKlase.BazneFunkcije.dajTextPoruke("6915")) == DialogResult.Yes)
                            {
                                BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(sfd.FileName);
                            }
                            else
                            {
                                EpMessageBox.Show(BazneKlase.BazneFunkcije.dajTextPoruke("4"), BazneKlase.BazneFunkcije.dajTextPoruke("4389"), true, EpMessageBoxType.OK, EpMessageBoxIcon.Information);
                            }
                        }
                    }

                    // This is reached after a save, or after the dialog was cancelled.
                    bRet = true;
                }
                catch (Exception ex)
                {
                    // Any error outside the per-cell and save handlers, such as a missing "Sifra"
                    // column or an empty REDOVI_ZAGLAVLJA, is shown here and leaves bRet false.
                    PorukaDlg.PrikaziGresku(ex.Message);
                }
                finally
                {
                    // ZATVARAM I MOTKU
                    OnEpH_C1_StopExport(new object(), new EpH_C1_Helper.EpH_C1_StopExportEventArgs());
                }

                // The stop-export event has already run by this point, whatever the result.
                return bRet;
            }

            // KORISTI SE NA POPDV OBRASCU
            public static Boolean EpH_POPDV_GrupaStavka()
            {
                // Same flow as EpH_POPDV_Grupa: the result turns true only after the save step,
                // and every failure path returns false.
                Boolean bRet = false;
                try
                {
                    EpH_C1_Helper.EpH_C1_StartExportEventArgs eh_c1_args = new EpH_C1_StartExportEventArgs(null, null, "", "", new List<string>(), new List<EpH_ExcelColumnsData>(), null, null, null);

                    // The handler must fill eh_c1_args during this call; every field read below
                    // comes from it.
                    OnEpH_C1_StartExport(new object(), eh_c1_args);

                    DataView dv = null;

                    // Both a missing and an empty table show message 5719. The finally block still
                    // raises the stop-export event.
                    if (eh_c1_args.DT == null)
                    {
                        PorukaDlg.PrikaziGresku(EpH_C1_Helper.GetTekstPoruke(5719));
                        return false;
                    }

                    if (eh_c1_args.DT.Rows.Count <= 0)
                    {
                        PorukaDlg.PrikaziGresku(EpH_C1_Helper.GetTekstPoruke(5719));
                        return false;
                    }

                    // KONFIGURACIJA XL FAJLA
                    Color backColorBold = ColorTranslator.FromHtml("#C5EFF7");
                    Color foreColorBold = Color.Black;

                    Color backColorBold_Stavka1 = ColorTranslator.FromHtml("#C8F7C5");
                    Color foreColorBold_Stavka1 = Color.Black;

                    Color dgvHeaderColor = ControlPaint.LightLight(ColorTranslator.FromHtml("#4ECDC4"));

                    // The book starts with no sheets and in Excel 2007 mode, which matches the
                    // single .xlsx filter used later.
                    C1XLBook c1xlbook = new C1XLBook();
                    c1xlbook.Sheets.Clear();
                    c1xlbook.CompatibilityMode = C1.C1Excel.CompatibilityMode.Excel2007;

                    // STILOVI
                    XLStyle styBoldIznos = new EpH_XLStyles.EpH_XLStyleBold(c1xlbook, "#,##0.00", backColorBold);
                    XLStyle styNormalIznos = new EpH_XLStyles.EpH_XLStyleNormal(c1xlbook, "#,##0.00");

                    XLStyle styBoldIznos_Stavka1 = new EpH_XLStyles.EpH_XLStyleBold(c1xlbook, "#,##0.00", backColorBold_Stavka1);

                    XLStyle styBoldTekst = new EpH_XLStyles.EpH_XLStyleBold(c1xlbook, "", backColorBold);
                    XLStyle styNormalTekst = new EpH_XLStyles.EpH_XLStyleNormal(c1xlbook, "");
                    XLStyle styBoldTekst_Stavka1 = new EpH_XLStyles.EpH_XLStyleBold(c1xlbook, "", backColorBold_Stavka1);

                    XLStyle styBoldNumber = new EpH_XLStyles.EpH_XLStyleBold(c1xlbook, "#", backColorBold);
                    XLStyle styNormalNumber = new EpH_XLStyles.EpH_XLStyleNormal(c1xlbook, "#");
                    XLStyle styBoldNumber_Stavka1 = new EpH_XLStyles.EpH_XLStyleBold(c1xlbook, "#", backColorBold_Stavka1);

                    XLStyle stylezaglavlje = new EpH_XLStyles.EpH_XLStyleHeader(c1xlbook, dgvHeaderColor);
                    XLStyle styTableHeader = new EpH_XLStyles.EpH_XLStyleHeader(c1xlbook, 12);
                    XLStyle styZaglavljeNaziv = new EpH_XLStyles.EpH_XLStyleHeader(c1xlbook, 8);
                    XLStyle styAdresaZaglavlja = new EpH_XLStyles.EpH_XLStyleHeader(c1xlbook, 7.5F) { AlignHorz = XLAlignHorzEnum.Left };

                    XLStyle styTotal = new EpH_XLStyles.EpH_XLStyleTotal(c1xlbook, dgvHeaderColor);
                    XLStyle styTotalCelInt = new EpH_XLStyles.EpH_XLStyleTotal(c1xlbook, dgvHeaderColor)
                    {
                        Format = "#",
                        AlignHorz = XLAlignHorzEnum.Right,
                    };
                    XLStyle styTotalCellCena = new EpH_XLStyles.EpH_XLStyleTotal(c1xlbook, dgvHeaderColor)
                    {
                        Format = "#,##0.00",
                        AlignHorz = XLAlignHorzEnum.Right,
                    };

                    XLStyle StyZbirniRed = new EpH_XLStyles.EpH_XLStyleBold(c1xlbook, "", Color.Empty)
                    {
                        AlignHorz = XLAlignHorzEnum.Left,
                        AlignVert = XLAlignVertEnum.Top,
                        BorderBottom = XLLineStyleEnum.Double,
                    };

                    // Procenat
                    XLStyle styBoldIznos_Procenat = new EpH_XLStyles.EpH_XLStyleBold(c1xlbook, "#,##0.00%", backColorBold);

                    XLStyle styNormalIznos_Procenat = new EpH_XLStyles.EpH_XLStyleNormal(c1xlbook, "#,##0.00%");

                    XLStyle styBoldIznos_Stavka1_Procenat = new EpH_XLStyles.EpH_XLStyleBold(c1xlbook, "#,##0.00%", backColorBold_Stavka1);


                    // Spajam grupe zaglavlja koje prosledjuje pozivajuci model
                    List<EpH_ExcelColumnsData> _combinedListForExport = EpExtendedMethodes.EpH_DeepClone<List<EpH_ExcelColumnsData>>(eh_c1_args.COLUMNS_DATA);

                    // PODACI ZAGLAVLJA
                    string export_file_name = "";
                    // One cursor is shared by the data pass (from row 8) and the heading pass (row
                    // 7).
                    Int32 zaglavlje_start_row = 8;
                    Int32 zaglavlje_start_col = 0;
                    Int32 i = 2;
                    Int32 headerIndexElementKolone = 0;

                    // PROVERA ZA PRAZNA ZAGLAVLJA
                    if (_combinedListForExport.Count == 0)
                    {
                        // Grid columns become the headings only when COLUMNS_DATA is empty. They
                        // go into the cloned list, so the caller's list stays untouched.
                        if (eh_c1_args.DGV != null)
                        {
                            // KOLONE TABELE
                            foreach (DataGridViewColumn dgvCol in eh_c1_args.DGV.Columns)
                            {
                                if (IsContinue(dgvCol, "Pk_Id")) continue;
                                if (IsContinue(dgvCol, "Id")) continue;
                                if (IsContinue(dgvCol, "KorisnikUneo")) continue;
                                if (IsContinue(dgvCol, "KorisnikUneoDatum")) continue;
                                if (IsContinue(dgvCol, "KorisnikIzmenio")) continue;
                                if (IsContinue(dgvCol, "KorisnikIzmenioDatum")) continue;

                                _combinedListForExport.Add(new EpH_ExcelColumnsData(dgvCol.HeaderText.ToString(), EpH_C1_Helper.GetColumnWidth(dgvCol.DataPropertyName), null, dgvCol.Index));
                                headerIndexElementKolone++;
                            }
                        }
                    }

                    // FAJL ĆE SE SALVOVATI SA IMENOM LISTE
                    export_file_name = eh_c1_args.SHEET_NAME;

                    // Names longer than 30 characters are cut to their first 30 for the sheet and
                    // the file name.
                    string str = export_file_name;
                    if (str.Length > 30)
                    {
                        str = str.Substring(0, 30);
                    }

                    XLSheet sheet = c1xlbook.Sheets.Add(str);

                    // RAZMAK ZA KOLONE
                    sheet.DefaultColumnWidth = 2000;

                    // ZA POČETAK REDA PODATAKA
                    zaglavlje_start_row = 7;
                    zaglavlje_start_col = 0;
                    zaglavlje_start_row++;
                    // Data starts at row 8, below heading row 7 and the title rows 0 to 6.
                    Int32 data_start_row = zaglavlje_start_row;

                    // OMOGUĆAVAM RAD FUNKCIJE ZA GRUPISANJE SAMIH REDOVA
                    sheet.OutlinesBelow = false;
                    // With these settings, outline summary rows sit above their details and
                    // summary columns sit to the right.
                    sheet.OutlinesRight = true;

                    object row_value = null;
                    Boolean isCell1 = false;
                    Int32 one_decimal_type = -1;
                    Int32 rbr = 0;

                    if (true)
                    {
                        // The view's sort and filter decide which rows are written and in what
                        // order.
                        dv = eh_c1_args.DT.DefaultView;

                        // Unlike EpH_POPDV_Grupa, no "Sifra" value is read here, so the table does
                        // not need that column.
                        foreach (DataRowView drv in dv)
                        {
                            // Written columns fill consecutive sheet columns from 0, and skipped
                            // ones take no column.
                            foreach (DataColumn dtCol in dv.Table.Columns)
                            {
                                try
                                {
                                    // The same six key and audit column names skipped for headings
                                    // are skipped here, which keeps data aligned under the
                                    // headings.
                                    if (IsContinue(dtCol, "Pk_Id")) continue;
                                    if (IsContinue(dtCol, "Id")) continue;
                                    if (IsContinue(dtCol, "KorisnikUneo")) continue;
                                    if (IsContinue(dtCol, "KorisnikUneoDatum")) continue;
                                    if (IsContinue(dtCol, "KorisnikIzmenio")) continue;
                                    if (IsContinue(dtCol, "KorisnikIzmenioDatum")) continue;

                                    row_value = drv[dtCol.ColumnName].ToString();

                                    #region BOJENJE ZELJENIH KOLONA

                                    // rbr is never changed from 0 in this method, so the Normal
                                    // variants are the ones applied.
                                    if (dtCol.DataType == typeof(Int16))
                                    {
                                        row_value = AspExt.AspToInt16(drv[dtCol.ColumnName]);
                                        sheet[zaglavlje_start_row, zaglavlje_start_col].Style = rbr == 0 ? styNormalNumber : styBoldNumber;
                                    }
                                    else if (dtCol.DataType == typeof(int))
                                    {
                                        row_value = AspExt.AspToInt32(drv[dtCol.ColumnName]);
                                        sheet[zaglavlje_start_row, zaglavlje_start_col].Style = rbr == 0 ? styNormalNumber : styBoldNumber;
                                    }
                                    else if (dtCol.DataType == typeof(Int64))
                                    {
                                        row_value = AspExt.AspToInt64(drv[dtCol.ColumnName]);
                                        sheet[zaglavlje_start_row, zaglavlje_start_col].Style = rbr == 0 ? styNormalNumber : styBoldNumber;
                                    }
                                    else if (dtCol.DataType == typeof(decimal))
                                    {
                                        row_value = AspExt.AspToDecimal(drv[dtCol.ColumnName]);

                                        // STIL ZA PROCENT DECIMALNE VREDNOSTI
                                        if (dtCol.ColumnName.ToLower().Contains("_1".ToLower()))
                                        {
                                            sheet[zaglavlje_start_row, zaglavlje_start_col].Style = rbr == 0 ? styNormalIznos_Procenat : styBoldIznos_Procenat;
                                        }
                                        else
                                        {
                                            // DA STAVKA 1 NE MOZE BITI PROMENJENA
                                            sheet[zaglavlje_start_row, zaglavlje_start_col].Style = rbr == 0 ? styNormalIznos : styBoldIznos;
                                        }
                                    }
                                    else if (dtCol.DataType == typeof(bool))
                                    {
                                        // Bool columns are converted and given the number style.
                                        // This is the only type branch that EpH_POPDV_Grupa lacks.
                                        row_value = AspExt.AspToBoolean(drv[dtCol.ColumnName]);
                                        sheet[zaglavlje_start_row, zaglavlje_start_col].Style = rbr == 0 ? styNormalNumber : styBoldNumber;
                                    }
                                    else
                                    {
                                        sheet[zaglavlje_start_row, zaglavlje_start_col].Style = rbr == 0 ? styNormalTekst : styBoldTekst;
                                    }

                                    #endregion // BOJENJE ZELJENIH KOLONA

                                    sheet[zaglavlje_start_row, zaglavlje_start_col].Value = row_value;
                                    zaglavlje_start_col++;
                                }
                                catch (Exception ex)
                                {
                                    PorukaDlg.PrikaziGresku(ex.Message);
                                    return false;
                                }
                            }

                            // After the last row, this leaves the cursor one row past the data.
                            zaglavlje_start_row++;
                            zaglavlje_start_col = 0;
                        }
                    }

                    zaglavlje_start_row++;
                    zaglavlje_start_col = 0;

                    // EXCEL SPAJANJA CELIJA TREBA DA SE RADE IZ ROOT-A
                    int rw_Spajanja = zaglavlje_start_row;

                    // SPAJANJE CELIJA U ROOT-u I IZ SAMOG FAJLA
                    for (int rw_index = 0; rw_index < 7; rw_index++)
                    {
                        // Rows 0 to 6 are each merged across as many columns as there are
                        // headings; for example, 4 headings give columns 0 to 3.
                        XLCellRange rng = new C1.C1Excel.XLCellRange(rw_index, rw_index, 0, (_combinedListForExport.Count - 1));
                        sheet.MergedCells.Add(rng);
                    }

                    // PODACI ZAGLAVLJA
                    sheet[0, 0].Value = Setuj.pNazivAktivnogPreduzeca;
                    sheet[0, 0].Style = styAdresaZaglavlja;
                    sheet[1, 0].Value = Setuj.pAdresaAktivnogPreduzeca;
                    sheet[1, 0].Style = styAdresaZaglavlja;
                    sheet[2, 0].Value = Setuj.pMestoAktivnogPreduzeca;
                    sheet[2, 0].Style = styAdresaZaglavlja;
                    // The title row shows the full export name, not the 30-character sheet name.
                    sheet[4, 0].Value = EpExtendedMethodes.EpH_ToUpperFirstLetter(export_file_name);
                    sheet[4, 0].Style = styTableHeader;

                    // DA STAVKA 1 NE MOZE BITI PROMENJENA
                    sheet[5, 0].Value = eh_c1_args.REDOVI_ZAGLAVLJA[0];
                    // Row 5 receives the first REDOVI_ZAGLAVLJA entry as it is, without the
                    // ToString call used in EpH_POPDV_Grupa. An empty list throws before this line
                    // and ends in the outer catch.
                    sheet[5, 0].Style = styZaglavljeNaziv;

                    // NAZIVI KOLONA
                    zaglavlje_start_row = 7;
                    zaglavlje_start_col = 0;

                    // Heading row 7 is made taller than the data rows.
                    sheet.Rows[7].Height = 440;

                    XLStyle grupa_style;
                    foreach (EpH_ExcelColumnsData the_column in _combinedListForExport)
                    {
                        // Each heading's style depends on its ColumnIndex, the grid position for
                        // grid-derived headings.
                        grupa_style = GetHeaderStyle(the_column.ColumnIndex, c1xlbook);

                        sheet[zaglavlje_start_row, zaglavlje_start_col].Value = the_column.ColumnHeader;
                        sheet[zaglavlje_start_row, zaglavlje_start_col].Style = grupa_style;
                        zaglavlje_start_col++;
                    }

                    // PRINTING SETTINGS
                    XLPrintSettings print_settings = sheet.PrintSettings;
                    // The print settings match EpH_POPDV_Grupa: black and white, two copies,
                    // portrait and centred.
                    print_settings.BlackAndWhite = true;
                    print_settings.Copies = 2;
                    print_settings.MarginTop = 1;
                    print_settings.MarginBottom = 1;
                    print_settings.MarginLeft = 0;
                    print_settings.MarginRight = 0;
                    print_settings.Landscape = false;
                    print_settings.CenterHorizontal = true;

                    Boolean same_file_diff_format = true;

                    using (SaveFileDialog sfd = new SaveFileDialog())
                    {
                        sfd.InitialDirectory = Convert.ToString(Environment.SpecialFolder.Personal);
                        // Illegal characters in the timestamp, such as its colons, are replaced
                        // before it is joined to the cut sheet name.
                        sfd.FileName = str + " - " + EpExtendedMethodes.EpH_RemoveInvalidFilePathCharacters(System.DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), "_");

                        if (!same_file_diff_format)
                        {
                            sfd.Filter = "Excel|*.xls|Excel 2010|*.xlsx";
                        }
                        else
                        {
                            sfd.Filter = "Excel 2010|*.xlsx";
                        }

                        sfd.FilterIndex = 1;

                        // A cancelled dialog skips saving but still lets the method return true.
                        if (sfd.ShowDialog() == DialogResult.OK)
                        {
                            try
                            {
                                c1xlbook.Save(sfd.FileName);
                            }
                            catch (Exception ex)
                            {
                                // This one save-error text gets friendly message 6829, and all
                                // others show their raw text. Both paths return false after the
                                // finally block runs.
                                if (ex.Message == "Failed to create storage file.")
                                {
                                    PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("6829"));
                                    return false;
                                }

                                PorukaDlg.PrikaziGresku(ex.Message);
                                return false;
                            }

                            // After a successful save, Yes to question 6915 opens the file;
                            // otherwise message 4389 is shown.
                            if (PorukaDlg.PrikaziDialogPitanjeDaNe(BazneKlase.BazneFunkcije.dajTextPoruke("6915")) == DialogResult.Yes)
                            {
                                BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(sfd.FileName);
                            }
                            else
                            {
                                EpMessageBox.Show(BazneKlase.BazneFunkcije.dajTextPoruke("4"), BazneKlase.BazneFunkcije.dajTextPoruke("4389"), true, EpMessageBoxType.OK, EpMessageBoxIcon.Information);
                            }
                        }
                    }

                    bRet = true;
                }
                catch (Exception ex)
                {
                    // Errors raised outside the per-cell and save handlers end here, with bRet
                    // still false.
                    PorukaDlg.PrikaziGresku(ex.Message);
                }
                finally
                {
                    // ZATVARAM I MOTKU
                    OnEpH_C1_StopExport(new object(), new EpH_C1_Helper.EpH_C1_StopExportEventArgs());
                }

                // The stop-export event has run before this return on every path.
                return bRet;
            }
        }
    }
}
