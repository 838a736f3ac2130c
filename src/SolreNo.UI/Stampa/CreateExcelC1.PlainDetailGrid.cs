/*
 * Both methods write the rows of a DataTable to the first sheet of a C1 Excel workbook and then
 * save it. ExportTemplatePlainDetailGrid starts from a template file and writes only data cells,
 * below any rows the caller asks it to skip. ExportExcelPlainDetailGrid starts from an empty book
 * and writes an optional row of merged group captions, a column caption row, the data, and an
 * optional SUM row under the data. In both, each cell's style, alignment and format is picked from
 * the runtime type of its value and from the ColumnFormat at the same column index. Saving goes
 * through a SaveFileDialog, or straight to a given folder, and may then open the saved file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BazneKlase;
using C1.C1Excel;
using Albeno.Windows.Controls.GalromexDialogs;
using DataTable = System.Data.DataTable;
using Exception = System.Exception;

// za generisanje excel fajla - template

namespace SolreNo.UI.Stampa
{
    public partial class CreateExcelC1
    {
        /// <summary>
        /// Fills a copy of the template at templatePath with Details and saves it where the user
        /// picks. formatKolona is read by column index, so it needs at least as many entries as
        /// Details has columns. startuj decides whether the saved file is opened afterwards.
        /// </summary>
        public static void ExportTemplatePlainDetailGrid(DataTable Details, string SheetName, string templatePath,
            string fileName, string header, int skipRows, bool imaGrid, List<ColumnFormat> formatKolona,
            bool? startuj)
        {
            // If the active language's culture name cannot be resolved, sr-Latn-CS is used
            // instead. The chosen culture sets the date pattern and the number format used when
            // reading decimals.
            System.Globalization.CultureInfo ci;
            try
            {
                ci = System.Globalization.CultureInfo.GetCultureInfo(Albeno.Init.AktivanJezik.Jezik.NazivKulture);
            }
            catch
            {
                ci = System.Globalization.CultureInfo.GetCultureInfo("sr-Latn-CS");
            }


            // i is the zero-based sheet row of the last row written, so -1 means no row has been
            // written yet.
            int i = -1;

            XLCellRange r;
            var book = new C1XLBook();
            // The template supplies the sheet layout; only cells written below replace its
            // content.
            book.Load(templatePath);
            // to support the xlsx file extension
            book.CompatibilityMode = CompatibilityMode.Excel2007;

            // set the sheet
            XLSheet sheet = book.Sheets[0];

            var stilNaslova = new XLStyle(book)
            {
                Font = new System.Drawing.Font("Tahoma", 9, System.Drawing.FontStyle.Bold),
                ForeColor = System.Drawing.Color.Black
            };

            var stilNaslovaZaglavlja = new XLStyle(book)
            {
                Font = new System.Drawing.Font("Tahoma", 14, System.Drawing.FontStyle.Bold),
                ForeColor = System.Drawing.Color.Black,
                AlignHorz = XLAlignHorzEnum.Center,
                AlignVert = XLAlignVertEnum.Center
            };

            var stilNaslovaDetalja2 = new XLStyle(book)
            {
                Font = new System.Drawing.Font("Tahoma", 10, System.Drawing.FontStyle.Bold),
                ForeColor = System.Drawing.Color.Black,
                AlignHorz = XLAlignHorzEnum.Center,
                AlignVert = XLAlignVertEnum.Center
            };

            var stilNaslovaDetalja = new XLStyle(book)
            {
                Font = new System.Drawing.Font("Tahoma", 8, System.Drawing.FontStyle.Bold),
                ForeColor = System.Drawing.Color.Black,
                AlignHorz = XLAlignHorzEnum.Center,
                AlignVert = XLAlignVertEnum.Center,
                BackColor = System.Drawing.Color.FromArgb(255, 255, 192),
                BorderBottom = XLLineStyleEnum.Thin,
                BorderTop = XLLineStyleEnum.Thin,
                BorderLeft = XLLineStyleEnum.Thin,
                BorderRight = XLLineStyleEnum.Thin
            };

            // za merge celija iznad zaglavlja
            int pomocni = i;
            // Skipped rows move the data block down. Example: skipRows = 3 takes i from -1 to 2,
            // and the two increments below put the first data row at index 4, which is Excel row
            // 5. With skipRows = 0 the first data row is index 1, so template row 0 is never
            // touched.
            if (skipRows > 0) i = i + skipRows;

            // An empty or null table writes no cells, but the sheet is still named and the file is
            // still saved.
            if (Details != null && Details.Rows.Count > 0)
            {
                i++;

                // The header text becomes the printed page header; it is not written into any
                // cell.
                if (!string.IsNullOrEmpty(header)) sheet.PrintSettings.Header = header;

                i++;


                // Each table row becomes one sheet row starting at i, and table column k becomes
                // sheet column k.
                for (int j = 0; j < Details.Rows.Count; j++)
                {
                    for (int k = 0; k < Details.Columns.Count; k++)
                        if (Details.Rows[j][k].GetType().Equals(typeof(DateTime)))
                        {
                            // Dates are written as text in the culture's short date pattern,
                            // centred, so Excel stores the formatted string and not a date serial.
                            sheet[i, k].Style = stilCelijeDetalja(book, System.Drawing.Color.Black, 0, true,
                                Poravnanje.Sredina, formatKolona[k].velicina);
                            sheet[i, k].Value =
                                Convert.ToDateTime(Details.Rows[j][k]).ToString(ci.DateTimeFormat.ShortDatePattern);
                            sheet[i, k].Style.WordWrap = formatKolona[k].wrap;
                        }
                        else
                        {
                            if (Details.Rows[j][k].GetType().Equals(typeof(decimal)))
                            {
                                // Decimals are stored as numbers. A negative value gets a red
                                // style, and formatKolona[k].brojDecimala is passed as the decimal
                                // count. Example: -12.5 in a column with brojDecimala 2 is written
                                // in red and right-aligned.
                                decimal vrednost = Convert.ToDecimal(Details.Rows[j][k], ci.NumberFormat);
                                int brDec = formatKolona[k].brojDecimala;
                                sheet[i, k].Style = stilCelijeDetalja(book,
                                    vrednost < 0 ? System.Drawing.Color.Red : System.Drawing.Color.Black, brDec, true,
                                    Poravnanje.Desno, formatKolona[k].velicina);
                                sheet[i, k].Value = vrednost;


                                if (imaGrid)
                                    sheet[i, k].Style.BorderTop = sheet[i, k].Style.BorderRight =
                                        sheet[i, k].Style.BorderLeft = sheet[i, k].Style.BorderBottom =
                                            XLLineStyleEnum.Thin;
                                sheet[i, k].Style.WordWrap = formatKolona[k].wrap;
                            }
                            else
                            {
                                // int, long and short values are parsed from their string form
                                // only to test the sign for the red colour. The original value,
                                // not the decimal, is written into the cell.
                                if (Details.Rows[j][k].GetType().Equals(typeof(int)) ||
                                    Details.Rows[j][k].GetType().Equals(typeof(long)) ||
                                    Details.Rows[j][k].GetType().Equals(typeof(short)))
                                {
                                    decimal vrednost = Convert.ToDecimal(Details.Rows[j][k].ToString());
                                    sheet[i, k].Style = stilCelijeDetalja(book,
                                        vrednost < 0 ? System.Drawing.Color.Red : System.Drawing.Color.Black, 0, true,
                                        formatKolona[k].poravnanje, formatKolona[k].velicina);
                                    sheet[i, k].Value = Details.Rows[j][k];
                                    if (imaGrid)
                                        sheet[i, k].Style.BorderTop = sheet[i, k].Style.BorderRight =
                                            sheet[i, k].Style.BorderLeft = sheet[i, k].Style.BorderBottom =
                                                XLLineStyleEnum.Thin;
                                    sheet[i, k].Style.WordWrap = formatKolona[k].wrap;
                                }
                                else
                                {
                                    // All other types, including DBNull, which becomes an empty
                                    // string, are written as text. A cell whose text is exactly
                                    // "X" is centred and bold; any other text uses the column's
                                    // alignment and a regular font.
                                    string vrednost = Details.Rows[j][k].ToString();
                                    sheet[i, k].Style = stilCelijeDetalja(book, System.Drawing.Color.Black, 0, true,
                                        vrednost == "X" ? Poravnanje.Sredina : formatKolona[k].poravnanje,
                                        formatKolona[k].velicina);
                                    if (vrednost == "X")
                                        sheet[i, k].Style.Font = new System.Drawing.Font("Tahoma",
                                            formatKolona[k].velicina, System.Drawing.FontStyle.Bold);
                                    else
                                        sheet[i, k].Style.Font = new System.Drawing.Font("Tahoma",
                                            formatKolona[k].velicina, System.Drawing.FontStyle.Regular);

                                    if (imaGrid)
                                        sheet[i, k].Style.BorderTop = sheet[i, k].Style.BorderRight =
                                            sheet[i, k].Style.BorderLeft = sheet[i, k].Style.BorderBottom =
                                                XLLineStyleEnum.Thin;
                                    sheet[i, k].Style.WordWrap = formatKolona[k].wrap;
                                    sheet[i, k].Value = vrednost;
                                    // The "@" format makes Excel treat the cell as text, so
                                    // digit-only strings keep leading zeros and are not converted
                                    // to numbers.
                                    sheet[i, k].Style.Format = "@";
                                }
                            }
                        }

                    i++;
                }
            }

            // SheetName must not be null here; an empty string keeps the template's sheet name.
            if (SheetName.Length > 0) sheet.Name = SheetName;
            // write the file

            // daje folder dokumenata u korisnik folderu
            SaveFileDialog dialogSnimi = new SaveFileDialog();
            try
            {
                dialogSnimi.InitialDirectory = Convert.ToString(Environment.SpecialFolder.Personal);
                // The .xls format holds at most 65,536 rows per sheet. Above 65,000 rows, or when
                // the class-level ForsiramXLSX flag is set, only the .xlsx filter is offered and
                // the book is kept in Excel 2007 mode. Details is used here without a null check,
                // so this path needs a non-null table.
                if (Details.Rows.Count > 65000 || ForsiramXLSX)
                {
                    dialogSnimi.Filter = "Excel 2007|*.xlsx";
                    book.CompatibilityMode = CompatibilityMode.Excel2007;
                }
                else
                {
                    dialogSnimi.Filter = "Excel 2007|*.xlsx|Excel|*.xls";
                }

                dialogSnimi.FilterIndex = 1;
                dialogSnimi.FileName = fileName;
                string snimanje = string.Empty;
                // If the dialog is cancelled, nothing is saved and no message is shown.
                if (dialogSnimi.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // The format follows the extension the user ends up with. Only a .xls name
                        // (case-insensitive) switches the book to Excel 2003 mode; any other
                        // extension keeps Excel 2007.
                        if (Path.GetExtension(dialogSnimi.FileName).ToLower() == ".xls")
                        {
                            book.CompatibilityMode = CompatibilityMode.Excel2003;
                        }

                        book.Save(dialogSnimi.FileName);
                        snimanje = dialogSnimi.FileName;
                    }
                    catch (Exception ex)
                    {
                        // This exact library message gets the localized info text 6829. Any other
                        // failure shows its raw message. Both return before the file can be
                        // opened.
                        if (ex.Message == "Failed to create storage file.")
                        {
                            PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("6829"));
                            return;
                        }

                        PorukaDlg.PrikaziGresku(ex.Message);
                        return;
                    }

                    // pitamo korisnika da li želi da mu se fajl otvori odmah
                    if (startuj.HasValue == false)
                    {
                        // Used when startuj is null. If the user answers Yes, the file is opened;
                        // any failure while opening is ignored.
                        if (PorukaDlg.PrikaziDialogPitanjeDaNe(BazneFunkcije.dajTextPoruke("7157")) ==
                            DialogResult.Yes)
                        {
                            try
                            {
                                BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(snimanje);
                            }
                            catch
                            {
                                ;
                            }
                        }
                    }
                    else if (startuj.GetValueOrDefault() && startuj != null)
                    {
                        // startuj true opens the file without asking; startuj false never opens
                        // it.
                        try
                        {
                            BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(snimanje);
                        }
                        catch
                        {
                            ;
                        }
                    }
                }
            }
            finally
            {
                // The finally block disposes the dialog even when saving fails and the method
                // returns early.
                if (dialogSnimi != null) ((IDisposable)dialogSnimi).Dispose();
            }


            // This is only reached when the method does not return from inside the save block.
            book.Dispose();
        }

        /// <summary>
        /// Keeps the original signature. Passing empty Putanja and Extenzija makes the full
        /// overload ask for the target file through a dialog.
        /// </summary>
        public static void ExportExcelPlainDetailGrid(DataTable Details, DataTable HeaderReplace, int pocetak,
            int kraj, int duzinaBloka, string SheetName, string fileName, bool imaGrid,
            List<ColumnFormat> formatKolona, bool? startuj)
        {
            ExportExcelPlainDetailGrid(Details, HeaderReplace, pocetak, kraj, duzinaBloka, SheetName, fileName, imaGrid,
                formatKolona, startuj, "" ,"");
        }

        /// <summary>
        /// Builds a new workbook from Details with an optional merged caption row taken from
        /// HeaderReplace, a caption row from formatKolona[].naziv, data rows and an optional totals
        /// row. It saves to Putanja with Extenzija, or through a dialog when Putanja is empty.
        /// </summary>
        public static void ExportExcelPlainDetailGrid(DataTable Details, DataTable HeaderReplace, int pocetak,
            int kraj, int duzinaBloka, string SheetName, string fileName, bool imaGrid,
            List<ColumnFormat> formatKolona, bool? startuj ,string Putanja ,string Extenzija)
        {
            // The culture is resolved the same way as in the template export, with the same
            // fallback.
            System.Globalization.CultureInfo ci;
            try
            {
                ci = System.Globalization.CultureInfo.GetCultureInfo(Albeno.Init.AktivanJezik.Jezik.NazivKulture);
            }
            catch
            {
                ci = System.Globalization.CultureInfo.GetCultureInfo("sr-Latn-CS");
            }

            // The row counter i starts at -1. It is moved forward for each header row and reset
            // later when the totals row position is worked out.
            int i = -1;

            XLCellRange r;
            var book = new C1XLBook();
            // to support the xlsx file extension
            book.CompatibilityMode = CompatibilityMode.Excel2007;

            // set the sheet
            XLSheet sheet = book.Sheets[0];

            var stilNaslova = new XLStyle(book)
            {
                Font = new System.Drawing.Font("Tahoma", 9, System.Drawing.FontStyle.Bold),
                ForeColor = System.Drawing.Color.Black
            };

            var stilNaslovaZaglavlja = new XLStyle(book)
            {
                Font = new System.Drawing.Font("Tahoma", 14, System.Drawing.FontStyle.Bold),
                ForeColor = System.Drawing.Color.Black,
                AlignHorz = XLAlignHorzEnum.Center,
                AlignVert = XLAlignVertEnum.Center
            };

            var stilNaslovaDetalja2 = new XLStyle(book)
            {
                Font = new System.Drawing.Font("Tahoma", 10, System.Drawing.FontStyle.Bold),
                ForeColor = System.Drawing.Color.Black,
                AlignHorz = XLAlignHorzEnum.Center,
                AlignVert = XLAlignVertEnum.Center
            };

            var stilNaslovaDetalja = new XLStyle(book)
            {
                Font = new System.Drawing.Font("Tahoma", 8, System.Drawing.FontStyle.Bold),
                ForeColor = System.Drawing.Color.Black,
                AlignHorz = XLAlignHorzEnum.Center,
                AlignVert = XLAlignVertEnum.Center,
                BackColor = System.Drawing.Color.FromArgb(255, 255, 192),
                BorderBottom = XLLineStyleEnum.Thin,
                BorderTop = XLLineStyleEnum.Thin,
                BorderLeft = XLLineStyleEnum.Thin,
                BorderRight = XLLineStyleEnum.Thin
            };

            // za merge celija iznad zaglavlja
            int pomocni = i;
          
            // A caption row from HeaderReplace takes sheet row 0, which pushes the column captions
            // down by one row.
            if (HeaderReplace != null && HeaderReplace.Rows.Count > 0)
            {
                i++;
            }
            if (Details != null && Details.Rows.Count > 0)
            {
                // The group captions cover columns pocetak to kraj in blocks of duzinaBloka
                // columns, so duzinaBloka must be greater than zero. Each block takes the next
                // HeaderReplace row's "Naziv", so HeaderReplace needs one row per block.
                if (HeaderReplace != null && HeaderReplace.Rows.Count > 0)
                {
                    int j = 0;
                    for (int k = pocetak; k <= kraj; k++)
                    {
                        // A block starts when the distance from pocetak is a multiple of the block
                        // length. Example: pocetak = 2, kraj = 7 and duzinaBloka = 3 give blocks
                        // at columns 2 and 5, merged as C:E and F:H, labelled from HeaderReplace
                        // rows 0 and 1.
                        if ((k - pocetak) % duzinaBloka == 0)
                        {
                            // The merge always spans a full duzinaBloka columns, even when it
                            // passes kraj.
                            XLCellRange rr = new XLCellRange(i, i, k, k + duzinaBloka - 1);
                          
                            sheet.MergedCells.Add(rr);

                            sheet[i, k].Value = HeaderReplace.Rows[j].Field<string>("Naziv");
                            sheet[i, k].Style = stilNaslovaDetalja;
                            sheet[i, k].Style.AlignHorz
                                = XLAlignHorzEnum.Center;
                            sheet[i, k].Style.Format = "@";
                            // Every cell in the merged block, not just the first, gets the caption
                            // style and thin borders, so the border is drawn around the whole
                            // merged area.
                            for (int p = 0; p < duzinaBloka; p++)
                            {
                                sheet[i, k + p].Style = stilNaslovaDetalja;
                                sheet[i, k + p].Style.AlignHorz
                                    = XLAlignHorzEnum.Center;
                                sheet[i, k + p].Style.Format = "@";
                                sheet[i, k + p].Style.BorderTop = sheet[i, k + p].Style.BorderRight =
                                    sheet[i, k + p].Style.BorderLeft = sheet[i, k + p].Style.BorderBottom =
                                        XLLineStyleEnum.Thin;
                            }

                            j++;
                        }
                    }
                }

                // The column caption row comes next: index 1 with group captions, index 0 without.
                i++;
                
                    for (int j = 0; j < Details.Columns.Count; j++)
                    {
                        // Captions come from formatKolona by column index, so formatKolona needs
                        // at least as many entries as Details has columns.
                        sheet[i, j].Value = formatKolona[j].naziv;
                        sheet[i, j].Style = stilNaslovaDetalja;
                        sheet[i, j].Style.Format = "@";
                    }

                i++;

                // Data starts one row below the captions, at index 2 or 1.
                for (int j = 0; j < Details.Rows.Count; j++)
                {
                    for (int k = 0; k < Details.Columns.Count; k++)
                    {
                        // The type checks work as in the template export, but the font size is
                        // fixed at 9 instead of taken from formatKolona.
                        if (Details.Rows[j][k].GetType().Equals(typeof(System.DateTime)))
                        {
                            sheet[i, k].Style = stilCelijeDetalja(book, System.Drawing.Color.Black, 0, true, Poravnanje.Sredina, 9);
                            sheet[i, k].Value = Convert.ToDateTime(Details.Rows[j][k]).ToString(ci.DateTimeFormat.ShortDatePattern);
                        }
                        else if (Details.Rows[j][k].GetType().Equals(typeof(decimal)))
                        {
                            // As in the template export, decimals are stored as numbers, in red
                            // when negative, with the column's brojDecimala.
                            decimal vrednost = Convert.ToDecimal(Details.Rows[j][k], ci.NumberFormat);
                            int brDec = formatKolona[k].brojDecimala;
                             
                                sheet[i, k].Style = stilCelijeDetalja(book, vrednost < 0 ? System.Drawing.Color.Red : System.Drawing.Color.Black, brDec, true, Poravnanje.Desno, 9);
 
                            sheet[i, k].Value = vrednost;
                            if (imaGrid) sheet[i, k].Style.BorderTop = sheet[i, k].Style.BorderRight = sheet[i, k].Style.BorderLeft = sheet[i, k].Style.BorderBottom = XLLineStyleEnum.Thin;
                        }
                        else if (Details.Rows[j][k].GetType().Equals(typeof(int)) ||
                                 Details.Rows[j][k].GetType().Equals(typeof(Int64)) ||
                                 Details.Rows[j][k].GetType().Equals(typeof(Int16)))
                        {
                            // The parsed decimal is used only to pick the colour; the cell
                            // receives the original integer value.
                            decimal vrednost = Convert.ToDecimal(Details.Rows[j][k].ToString());
                            sheet[i, k].Style = stilCelijeDetalja(book, vrednost < 0 ? System.Drawing.Color.Red : System.Drawing.Color.Black, 0, true, formatKolona[k].poravnanje, 9);
                            sheet[i, k].Value = Details.Rows[j][k];
                            if (imaGrid) sheet[i, k].Style.BorderTop = sheet[i, k].Style.BorderRight = sheet[i, k].Style.BorderLeft = sheet[i, k].Style.BorderBottom = XLLineStyleEnum.Thin;
                        }
                        else
                        {
                            string vrednost = Details.Rows[j][k].ToString();
                            // Text and DBNull values are written as text: "X" is centred and bold,
                            // and anything else uses the column's alignment with a regular font.
                            sheet[i, k].Style = stilCelijeDetalja(book, System.Drawing.Color.Black, 0, true, vrednost == "X" ? Poravnanje.Sredina : formatKolona[k].poravnanje, 9);
                            if (vrednost == "X")
                                sheet[i, k].Style.Font = new System.Drawing.Font("Tahoma", 9, System.Drawing.FontStyle.Bold);
                            else
                                sheet[i, k].Style.Font = new System.Drawing.Font("Tahoma", 9, System.Drawing.FontStyle.Regular);

                            if (imaGrid) sheet[i, k].Style.BorderTop = sheet[i, k].Style.BorderRight = sheet[i, k].Style.BorderLeft = sheet[i, k].Style.BorderBottom = XLLineStyleEnum.Thin;
                            sheet[i, k].Value = vrednost;
                            sheet[i, k].Style.Format = "@";
                        }

                        // This runs after the type-specific style, so each data cell takes its
                        // background from formatKolona[k].bojakolone whatever its type.
                        sheet[i, k].Style.BackColor = formatKolona[k].bojakolone;
                    }

                    i++;
                }
            }
                
            // ukoliko je data tabela sa kojom se radi merge, pa popunjavanje, onda van 
            // ove petlje dodajem još jednu liniju
            i = pomocni;
            if (HeaderReplace != null && HeaderReplace.Rows.Count > 0)
            {
                i++;
            
            }
            // The totals row is placed again from the start: i goes from -1, plus 1 when there is
            // a group caption row, plus 2, which makes i the index of the first data row.
            if (Details != null && Details.Rows.Count > 0)
            {
                // A totals row is written only if at least one column has imaFormulu set.
                var formatFunckija = formatKolona.Where(kolona => kolona.imaFormulu).Count();
                if (formatFunckija > 0)
                {
                    i = i + 2; // da se docrta ispod vlasnog reda
                    for (int j = 0; j < Details.Columns.Count; j++)
                    {
                        // The totals row sits at i + Details.Rows.Count, directly under the last
                        // data row. Every column gets the same yellow background and thin borders
                        // as the captions. Columns without a formula stay empty.
                        sheet[i + Details.Rows.Count, j].Value = "";
                        sheet[i + Details.Rows.Count, j].Style = stilCelijeDetalja(book,
                            System.Drawing.Color.Black, formatKolona[j].brojDecimala, true, formatKolona[j].poravnanje, 9);


                        sheet[i + Details.Rows.Count, j].Style.BackColor = System.Drawing.Color.FromArgb(255, 255, 192);
                        sheet[i + Details.Rows.Count, j].Style.BorderBottom = XLLineStyleEnum.Thin;
                        sheet[i + Details.Rows.Count, j].Style.BorderTop = XLLineStyleEnum.Thin;
                        sheet[i + Details.Rows.Count, j].Style.BorderLeft = XLLineStyleEnum.Thin;
                        sheet[i + Details.Rows.Count, j].Style.BorderRight = XLLineStyleEnum.Thin;

                        if (formatKolona[j].imaFormulu == true)
                        {
                            string slVelikoslovo;
                            // Converts the zero-based column index to an Excel column name.
                            // Indexes 0–25 give A–Z. From 26 up, (j-26)/26 and (j-26)%26 give two
                            // letters: 26 is AA, 27 is AB and 52 is BA.
                            if (j + 1 <= 26)
                                slVelikoslovo = new String(Convert.ToChar(((byte) 65) + (j%26)), 1);
                            else
                                slVelikoslovo = new String(Convert.ToChar(((byte) 65) + ((j - 26)/26)), 1) +
                                                new String(Convert.ToChar(((byte) 65) + ((j - 26)%26)), 1);


                            // The SUM range is written in 1-based Excel row numbers. Example: with
                            // a group caption row and 3 data rows, i is 2 and the data is at
                            // indexes 2–4, so the formula reads SUM(C3:C5) for column 2, and the
                            // totals cell is at index 5.
                            sheet[i + Details.Rows.Count, j].Formula = "SUM(" + slVelikoslovo + (i + 1).ToString() +
                                                                        ":" + slVelikoslovo +
                                                                        (i + Details.Rows.Count).ToString() + ")";
                        }
                    }
                }
            }
            // AutoSizeColumns is called after every cell, including the totals row, has been
            // written.
            AutoSizeColumns(sheet, ci, 0);
            // SheetName must not be null; an empty string keeps the default sheet name.
            if (SheetName.Length > 0) sheet.Name = SheetName;
            // write the file
            if (Putanja == "")
            {
                // The dialog is used only when Putanja is exactly empty. The using block disposes
                // it on every exit, including the early returns after a failed save.
                using (SaveFileDialog dialogSnimi = new SaveFileDialog())
                {
                    // daje folder dokumenata u korisnik folderu
                    dialogSnimi.InitialDirectory = Convert.ToString(Environment.SpecialFolder.Personal);
                    // As in the template export, more than 65,000 rows or ForsiramXLSX limits the
                    // choice to .xlsx.
                    if (Details.Rows.Count > 65000 || ForsiramXLSX)
                    {
                        dialogSnimi.Filter = "Excel 2007|*.xlsx";
                        book.CompatibilityMode = CompatibilityMode.Excel2007;
                    }
                    else
                    {
                        dialogSnimi.Filter = "Excel 2007|*.xlsx|Excel|*.xls";
                    }

                    dialogSnimi.FilterIndex = 1;
                    dialogSnimi.FileName = fileName;
                    string snimanje = string.Empty;
                    // If the dialog is cancelled, nothing is saved and no message is shown.
                    if (dialogSnimi.ShowDialog() == DialogResult.OK)
                    {
                        try
                        {
                            // A .xls name, compared case-insensitively, switches the book to Excel
                            // 2003 mode before saving.
                            if (Path.GetExtension(dialogSnimi.FileName).ToLower() == ".xls")
                            {
                                book.CompatibilityMode = CompatibilityMode.Excel2003;
                            }

                            book.Save(dialogSnimi.FileName);
                            snimanje = dialogSnimi.FileName;
                        }
                        catch (Exception ex)
                        {
                            // The library's storage-creation failure gets the localized text 6829;
                            // any other exception shows its raw message. Either way the method
                            // returns before the book is disposed.
                            if (ex.Message == "Failed to create storage file.")
                            {
                                PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("6829"));
                                return;
                            }

                            PorukaDlg.PrikaziGresku(ex.Message);
                            return;
                        }

                        // prikaz info poruke da je uspesno snimljen
                        PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("3682"));

                        // On the dialog path only startuj true opens the file. Unlike the Putanja
                        // path, a null startuj does not ask.
                        if (startuj.GetValueOrDefault() == true && startuj != null)
                        {
                            try
                            {
                                BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(snimanje);
                            }
                            catch
                            {
                                ;
                            }
                        }
                    }
                }
            }
            else
            {
                // The full path is Putanja, a backslash, fileName, a dot and Extenzija. Example:
                // "D:\Izvoz", "lista" and "xlsx" give D:\Izvoz\lista.xlsx.
                string snimanje = string.Empty;
                // jer je definisan opcioni parametar izvan foldera 
                snimanje = Putanja + "\\" + fileName + "."  + Extenzija ;
                
                try
                {
                    // The comparison is case-sensitive. Only "xls" selects Excel 2003 and only
                    // "xlsx" selects Excel 2007; any other extension keeps the Excel 2007 mode set
                    // when the book was created.
                    if (Extenzija == "xls")
                    {
                        book.CompatibilityMode = CompatibilityMode.Excel2003;
                    }

                    if (Extenzija == "xlsx")
                    {
                        book.CompatibilityMode = CompatibilityMode.Excel2007;
                    }
                    book.Save(snimanje);

                }
                catch (Exception ex)
                {
                    // Failures are reported as on the dialog path, and the method returns without
                    // opening anything.
                    if (ex.Message == "Failed to create storage file.")
                    {
                        PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("6829"));
                        return;
                    }

                    PorukaDlg.PrikaziGresku(ex.Message);
                    return;
                }

                // On the Putanja path a successful save is always confirmed before the open
                // decision.
                PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("3682"));
                // pitamo korisnika da li želi da mu se fajl otvori odmah
                if (startuj.HasValue == false)
                {
                    // With a null startuj the user is asked; a Yes opens the file, and any error
                    // while opening is ignored.
                    if (PorukaDlg.PrikaziDialogPitanjeDaNe(BazneFunkcije.dajTextPoruke("7157")) ==
                        System.Windows.Forms.DialogResult.Yes)
                    {
                        try
                        {
                            BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(snimanje);
                        }
                        catch
                        {
                            ;
                        }
                    }
                }
                else
                {
                    // startuj true opens the file without asking; false leaves it closed.
                    if (startuj.GetValueOrDefault() == true && startuj != null)
                    {
                        try
                        {
                            BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(snimanje);
                        }
                        catch
                        {
                            ;
                        }


                        
                    }
                }             
            }

            // Reached after a successful save, or when the dialog was cancelled.
            book.Dispose();
        }
    }
}
