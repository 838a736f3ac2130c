/*
 * Builds an Excel workbook in memory with C1Excel from DataTable contents, asks the user where to
 * save it, saves it and may open the saved file. Each public method follows the same path: pick a
 * culture, write cells row by row with a style chosen from each value's runtime type, size the
 * columns through AutoSizeColumns, then show a SaveFileDialog. SiroviExcelC12007 writes an
 * optional header line from HeaderDetails above the rows, with no column-name row, and can freeze
 * rows and columns. Its shorter overloads fill in defaults. The ExportExcelPlainDetailGrid
 * variants write the column names as a header row and colour negative numbers red; which file
 * types the dialog offers and whether the file opens afterwards differ between them.
 */
using System;
using System.Data;
using System.Diagnostics;
using C1.C1Excel;
using System.Drawing;
using System.Globalization;

using InColor = System.Drawing.Color;
using System.Windows.Forms;
using Europos.Windows.Controls.HubieDialogs;
using BazneKlase;
using BazneKlase.EpUtil;

namespace SolreNo.UI.Stampa
{
    /// <summary>
    /// Pravi off-line excel na zah tev na MJ - bez Interop komponenata i drugih instalacija na serveru
    /// </summary>
    public partial class CreateExcelC1
    {
        /// <summary>
        /// Writes HeaderDetails as one horizontal line, then every row of Details beneath it. It
        /// sizes the columns, applies the freezes and the sheet name, and saves to a path the user
        /// picks; a failed save shows a message and returns. Podizem decides whether the user is
        /// asked to open the file.
        /// </summary>
        public static void SiroviExcelC12007(string HeaderTopic, System.Data.DataTable HeaderDetails, System.Data.DataTable Details, string SheetName, bool Podizem, Int32 ZamrzniPrvihXredova, Int32 ZamrzniPrvihYkolona)
        {
            // The culture is used for reading decimals and for formatting text while measuring
            // columns in AutoSizeColumns.
            CultureInfo cInfo;
            try
            {
                // Any exception from resolving the active language's culture name, not only an
                // unknown name, falls through to the catch.
                cInfo = System.Globalization.CultureInfo.GetCultureInfo(Europos.Init.AktivanJezik.Jezik.NazivKulture);
            }
            catch
            {
                // The fixed fallback culture keeps the export working when the active language
                // cannot supply a culture.
                cInfo = System.Globalization.CultureInfo.GetCultureInfo("sr-Latn-CS");
            }

            // Starting at -1 lets each block increment before writing: with a header, the header
            // goes to row 0 and details start at row 1; without one, details start at row 0.
            Int32 xRow = -1;
            Int32 xCol = 0;

            C1.C1Excel.XLCellRange myRange;

            C1.C1Excel.C1XLBook book = new C1.C1Excel.C1XLBook();
            // The book is built in Excel 2007 compatibility mode, matching the .xlsx-only filter
            // offered in the save dialog.
            book.CompatibilityMode = C1.C1Excel.CompatibilityMode.Excel2007;

            // All output goes to the first sheet of the new book.
            XLSheet sheet = book.Sheets[0];


            XLStyle headerDetailNaslovStyle = new XLStyle(book);

            headerDetailNaslovStyle.Font = new System.Drawing.Font("Tahoma", 9, FontStyle.Bold);
            headerDetailNaslovStyle.ForeColor = InColor.Black;

            // zaglavlje
            XLStyle naslovStyle = new XLStyle(book);

            naslovStyle.Font = new System.Drawing.Font("Tahoma", 14, FontStyle.Bold);
            naslovStyle.ForeColor = InColor.Black;


            naslovStyle.AlignHorz = XLAlignHorzEnum.Center;
            naslovStyle.AlignVert = XLAlignVertEnum.Center;

            // label
            XLStyle labelStyle = new XLStyle(book);

            labelStyle.Font = new System.Drawing.Font("Tahoma", 10, FontStyle.Bold);
            labelStyle.ForeColor = InColor.Black;


            labelStyle.AlignHorz = XLAlignHorzEnum.Center;
            labelStyle.AlignVert = XLAlignVertEnum.Center;

            //header labela
            XLStyle headerStyle = new XLStyle(book);

            headerStyle.Font = new System.Drawing.Font("Tahoma", 8, FontStyle.Bold);
            headerStyle.ForeColor = InColor.Black;

            headerStyle.AlignHorz = XLAlignHorzEnum.Center;
            headerStyle.AlignVert = XLAlignVertEnum.Center;
            headerStyle.BackColor = InColor.FromArgb(255, 255, 192);
            headerStyle.BorderBottom = XLLineStyleEnum.Thin;
            headerStyle.BorderTop = XLLineStyleEnum.Thin;
            headerStyle.BorderLeft = XLLineStyleEnum.Thin;
            headerStyle.BorderRight = XLLineStyleEnum.Thin;

            // Passed to AutoSizeColumns as the first row to measure, so the header line is
            // included in the column widths.
            Int32 pomRow = 0;

            // ispisi keder
            if (HeaderDetails != null && HeaderDetails.Rows.Count > 0)
            {
                xRow++;

                for (int i = 0; i < HeaderDetails.Rows.Count; i++)
                {
                    // Each HeaderDetails row becomes one cell across the same sheet row, and only
                    // its first column is read: three header rows fill columns 0, 1 and 2 of row
                    // 0.
                    sheet[xRow, i].Value = HeaderDetails.Rows[i][0].ToString();

                    // Header cells are centred, black, with 0 decimals and size 9, built by
                    // stilCelijeDetalja like the detail cells.
                    sheet[xRow, i].Style = stilCelijeDetalja(book, InColor.Black, 0, true, Poravnanje.Sredina, 9);
                }
            }

            Int32 boja = 0;
            Int32 pisanje = 0;

            Int32 decimale = 0;
            bool odnos = true;
            bool deo = true;

            // ispisi detalje
            if (Details != null && Details.Rows.Count > 0)
            {
                // Moves past the header line if one was written (0 to 1), or from -1 to 0 when
                // there was none.
                xRow++;

                for (int i = 0; i < Details.Rows.Count; i++)
                {
                    // Reset for every row; it selects the style in each switch below: 1 gives red,
                    // 2 gives black with the flag set to true, and any other value gives black
                    // with the flag set to false.
                    boja = 0;

                    for (int j = 0; j < Details.Columns.Count; j++)
                    {
                        // The branch is chosen from the runtime type of the stored value. A DBNull
                        // cell matches none of the typed branches and ends up in the last one,
                        // written as an empty string.
                        if (Details.Rows[i][j].GetType().Equals(typeof(System.DateTime)))
                        {
                            switch (boja)
                            {
                                case 1:
                                    sheet[xRow, j].Style = stilCelijeDetalja(book, InColor.Red, 0, true, Poravnanje.Sredina, 9);
                                    break;

                                case 2:
                                    sheet[xRow, j].Style = stilCelijeDetalja(book, InColor.Black, 0, true, Poravnanje.Sredina, 9);
                                    break;

                                default:
                                    sheet[xRow, j].Style = stilCelijeDetalja(book, InColor.Black, 0, false, Poravnanje.Sredina, 9);
                                    break;
                            }

                            // Dates are stored as text, not as Excel dates: day 5 of month 3
                            // becomes "05.03." followed by the four-digit year, whatever the
                            // active culture.
                            sheet[xRow, j].Value = Convert.ToDateTime(Details.Rows[i][j]).ToString("dd.MM.yyyy");
                        }
                        else if (Details.Rows[i][j].GetType().Equals(typeof(System.Decimal)))
                        {
                            // The value is already a decimal here, so the format provider does not
                            // change it.
                            decimal iznos = Convert.ToDecimal(Details.Rows[i][j], cInfo.NumberFormat);

                            // Columns whose name ends in "_kolf" get 3 decimals and all other
                            // decimal columns get 2: a column "iznos_kolf" holding 1.5 is styled
                            // for 1.500.
                            int decimala = Details.Columns[j].ColumnName.EndsWith("_kolf") ? 3 : 2;

                            switch (boja)
                            {
                                case 1:
                                    sheet[xRow, j].Style = stilCelijeDetalja(book, InColor.Red, decimala, true, Poravnanje.Desno, 9);
                                    break;

                                case 2:
                                    sheet[xRow, j].Style = stilCelijeDetalja(book, InColor.Black, decimala, true, Poravnanje.Desno, 9);
                                    break;

                                default:
                                    sheet[xRow, j].Style = stilCelijeDetalja(book, InColor.Black, decimala, false, Poravnanje.Desno, 9);
                                    break;
                            }

                            // Stored as a number, so Excel can compute with it, and its displayed
                            // decimals come from the style.
                            sheet[xRow, j].Value = iznos;
                        }
                        else if (Details.Rows[i][j].GetType().Equals(typeof(System.Int32)) ||
                                    Details.Rows[i][j].GetType().Equals(typeof(System.Int64)) ||
                                    Details.Rows[i][j].GetType().Equals(typeof(System.Int16)))
                        {
                            decimal iznos = Convert.ToDecimal(Details.Rows[i][j].ToString());

                            switch (boja)
                            {
                                case 1:
                                    sheet[xRow, j].Style = stilCelijeDetalja(book, InColor.Red, 0, true, Poravnanje.Desno, 9);
                                    break;

                                case 2:
                                    sheet[xRow, j].Style = stilCelijeDetalja(book, InColor.Black, 0, true, Poravnanje.Desno, 9);
                                    break;

                                default:
                                    sheet[xRow, j].Style = stilCelijeDetalja(book, InColor.Black, 0, false, Poravnanje.Desno, 9);
                                    break;
                            }

                            // The original Int16, Int32 or Int64 value is stored as a number and
                            // right aligned with 0 decimals.
                            sheet[xRow, j].Value = Details.Rows[i][j];

                        }
                        else
                        {
                            switch (boja)
                            {
                                case 1:
                                    sheet[xRow, j].Style = stilCelijeDetalja(book, InColor.Red, 0, true, Poravnanje.Levo, 9);
                                    break;

                                case 2:
                                    sheet[xRow, j].Style = stilCelijeDetalja(book, InColor.Black, 0, true, Poravnanje.Levo, 9);
                                    break;

                                default:
                                    sheet[xRow, j].Style = stilCelijeDetalja(book, InColor.Black, 0, false, Poravnanje.Levo, 9);
                                    break;
                            }

                            // Every other type, including strings, booleans and DBNull, is written
                            // as its ToString text, left aligned.
                            sheet[xRow, j].Value = Details.Rows[i][j].ToString();
                        }
                    }

                    // Advances once per Details row, after all of its columns are written.
                    xRow++;
                }

            }

            // Must run after all values and styles are set, because it measures the finished
            // cells.
            AutoSizeColumns(sheet, cInfo, pomRow);

            // Values of 0 or less leave rows unfrozen; the shorter overloads pass 0 for both
            // counts.
            if (ZamrzniPrvihXredova > 0)
                sheet.Rows.Frozen = ZamrzniPrvihXredova;

            if (ZamrzniPrvihYkolona > 0)
                sheet.Columns.Frozen = ZamrzniPrvihYkolona;

            // SheetName must not be null; an empty string keeps the sheet's existing name.
            if (SheetName.Length > 0)
                sheet.Name = SheetName;

            // Disposed in the finally below, which also runs on the early returns after a failed
            // save.
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();

            try
            {
                // The dialog opens in the user's Documents folder.
                saveFileDialog1.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                saveFileDialog1.Filter = "Excel 2007|*.xlsx";
                saveFileDialog1.FilterIndex = 1;

                // Cancelling the dialog leaves without saving and without any message.
                if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        book.Save(saveFileDialog1.FileName);
                    }
                    catch (System.Exception ex)
                    {
                        // The exception text is compared exactly. Only this message shows the info
                        // text 6829; any other failure shows its own message. Both cases return
                        // before the open prompt.
                        if (ex.Message == "Failed to create storage file.")
                        {
                            PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                            return;
                        }
                        else
                        {
                            PorukaDlg.PrikaziGresku(ex.Message);
                            return;
                        }
                    }

                    // With Podizem set, the user is asked (text 6915) whether to open the file.
                    // Yes opens it; No, or Podizem false, shows the information box built from
                    // texts 4 and 4389 instead.
                    if (Podizem)
                    {
                        if (PorukaDlg.PrikaziDialogPitanjeDaNe(BazneFunkcije.dajTextPoruke("6915")) == DialogResult.Yes)
                        {
                            BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(saveFileDialog1.FileName);
                        }
                        else
                            EpMessageBox.Show(BazneFunkcije.dajTextPoruke("4"), BazneFunkcije.dajTextPoruke("4389"), true, EpMessageBoxType.OK, EpMessageBoxIcon.Information);
                    }
                    else
                        EpMessageBox.Show(BazneFunkcije.dajTextPoruke("4"), BazneFunkcije.dajTextPoruke("4389"), true, EpMessageBoxType.OK, EpMessageBoxIcon.Information);
                }
            }
            finally
            {
                if (saveFileDialog1 != null)
                    saveFileDialog1.Dispose();
            }
        }

        /// <summary>
        /// Shortest form: no open prompt and no frozen rows or columns.
        /// </summary>
        public static void SiroviExcelC12007(string HeaderTopic, System.Data.DataTable HeaderDetails, System.Data.DataTable Details, string SheetName)
        { CreateExcelC1.SiroviExcelC12007(HeaderTopic, HeaderDetails, Details, SheetName, false); }
        /// <summary>
        /// Passes 0 for both freeze counts, so nothing is frozen.
        /// </summary>
        public static void SiroviExcelC12007(string HeaderTopic, System.Data.DataTable HeaderDetails, System.Data.DataTable Details, string SheetName, bool Podizem)
        { CreateExcelC1.SiroviExcelC12007(HeaderTopic, HeaderDetails, Details, SheetName, Podizem, 0, 0); }

        /// <summary>
        /// For each column, finds the widest rendered text from row xRow to the last used row.
        /// Cells inside any merged range are skipped, and the width is set only if some cell was
        /// measured. Each cell is checked against every merged range, so cost grows with rows ×
        /// columns × merged ranges.
        /// </summary>
        private static void AutoSizeColumns(XLSheet sheet, CultureInfo cInfo, int xRow)
        {
            // A screen Graphics is used only to measure text in pixels, and is disposed when
            // sizing ends.
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                for (int j = 0; j < sheet.Columns.Count; j++)
                {
                    // -1 marks a column with no measured value; its width is left unchanged.
                    int w = -1;
                    for (int i = xRow; i < sheet.Rows.Count; i++)
                    {
                        object o = sheet[i, j].Value;

                        bool preskoci = false;

                        for (int k = 0; k < sheet.MergedCells.Count; k++)
                        {
                            // A cell inside a merged range is skipped, because its text spans
                            // several columns and would widen this one alone.
                            if (i >= sheet.MergedCells[k].RowFrom && i <= sheet.MergedCells[k].RowTo
                                && j >= sheet.MergedCells[k].ColumnFrom && j <= sheet.MergedCells[k].ColumnTo)
                            {
                                preskoci = true;

                                break;
                            }
                        }

                        if (o != null && !preskoci)
                        {
                            string s = o.ToString();
                            XLStyle style = sheet[i, j].Style;

                            // Numbers whose style has a format are measured as Excel would show
                            // them. The Excel format is converted to a .NET format string and
                            // applied with cInfo. Strings are not IFormattable, so text and date
                            // cells are measured as their plain text.
                            if (style != null && style.Format.Length > 0 && o is IFormattable)
                            {
                                string f = XLStyle.FormatXLToDotNet(style.Format);
                                s = ((IFormattable)o).ToString(f, cInfo);
                            }

                            // Falls back to the book's default font when the cell style sets none,
                            // so the measurement matches the rendered font.
                            Font font = sheet.Book.DefaultFont;
                            if (style != null && style.Font != null)
                                font = style.Font;

                            // "XX" adds about two characters of padding, and Ceiling rounds up.
                            // Text measuring 87.3 px with the padding becomes 88 px.
                            Size size = Size.Ceiling(g.MeasureString(s + "XX", font));

                            if (size.Width > w) w = size.Width;
                        }
                    }

                    // Pixels are converted to twips, the unit C1Excel column widths use: the 88 px
                    // above becomes PixelsToTwips(88).
                    if (w > -1)
                        sheet.Columns[j].Width = C1XLBook.PixelsToTwips(w);
                }
            }
        }

        //export grida u excel
        public static void ExportExcelPlainDetailGrid(System.Data.DataTable Details, string SheetName)
        {
            // Writes the column names as a header row, then every row of Details below it. Numbers
            // are coloured red when negative, and every cell gets thin borders. After saving, the
            // file is opened without asking.
            CultureInfo cInfo;
            try
            {
                cInfo = System.Globalization.CultureInfo.GetCultureInfo(Europos.Init.AktivanJezik.Jezik.NazivKulture);
            }
            catch
            {
                cInfo = System.Globalization.CultureInfo.GetCultureInfo("sr-Latn-CS");
            }

            Int32 xRow = -1;
            Int32 xCol = 0;

            C1.C1Excel.XLCellRange myRange;

            C1.C1Excel.C1XLBook book = new C1.C1Excel.C1XLBook();
            //let them open in 2003



            XLSheet sheet = book.Sheets[0];




            XLStyle headerDetailNaslovStyle = new XLStyle(book);

            headerDetailNaslovStyle.Font = new System.Drawing.Font("Tahoma", 9, FontStyle.Bold);
            headerDetailNaslovStyle.ForeColor = InColor.Black;

            // zaglavlje
            XLStyle naslovStyle = new XLStyle(book);

            naslovStyle.Font = new System.Drawing.Font("Tahoma", 14, FontStyle.Bold);
            naslovStyle.ForeColor = InColor.Black;


            naslovStyle.AlignHorz = XLAlignHorzEnum.Center;
            naslovStyle.AlignVert = XLAlignVertEnum.Center;

            // label
            XLStyle labelStyle = new XLStyle(book);

            labelStyle.Font = new System.Drawing.Font("Tahoma", 10, FontStyle.Bold);
            labelStyle.ForeColor = InColor.Black;


            labelStyle.AlignHorz = XLAlignHorzEnum.Center;
            labelStyle.AlignVert = XLAlignVertEnum.Center;

            //header labela
            XLStyle headerStyle = new XLStyle(book);

            headerStyle.Font = new System.Drawing.Font("Tahoma", 8, FontStyle.Bold);
            headerStyle.ForeColor = InColor.Black;

            headerStyle.AlignHorz = XLAlignHorzEnum.Center;
            headerStyle.AlignVert = XLAlignVertEnum.Center;
            // A light yellow fill with thin borders on all four sides marks the column-name cells.
            headerStyle.BackColor = InColor.FromArgb(255, 255, 192);
            headerStyle.BorderBottom = XLLineStyleEnum.Thin;
            headerStyle.BorderTop = XLLineStyleEnum.Thin;
            headerStyle.BorderLeft = XLLineStyleEnum.Thin;
            headerStyle.BorderRight = XLLineStyleEnum.Thin;




            Int32 pomRow = xRow;


            // ispisi detalje
            if (Details != null && Details.Rows.Count > 0)
            {
                // Ispisuje header
                xRow++;
                // Runs only when Details has at least one row; an empty or null table produces a
                // sheet with no header either. Names go to row 0.
                for (int i = 0; i < Details.Columns.Count; i++)
                {
                    sheet[xRow, i].Value = Details.Columns[i].ColumnName;
                    // The same headerStyle object is assigned to every header cell.
                    sheet[xRow, i].Style = headerStyle;
                }

                // Ispisuje data iz data table-a
                xRow++;
                Decimal iznos;
                int decimala;
                for (int i = 0; i < Details.Rows.Count; i++)
                {
                    for (int j = 0; j < Details.Columns.Count; j++)
                    {
                        if (Details.Rows[i][j].GetType().Equals(typeof(System.DateTime)))
                        {
                            sheet[xRow, j].Style = stilCelijeDetalja(book, InColor.Black, 0, true, Poravnanje.Sredina, 9);

                            // Dates are stored as text in the active culture's short date pattern,
                            // so the text differs between languages.
                            sheet[xRow, j].Value = Convert.ToDateTime(Details.Rows[i][j]).ToString(cInfo.DateTimeFormat.ShortDatePattern);
                        }
                        else if (Details.Rows[i][j].GetType().Equals(typeof(System.Decimal)))
                        {
                            iznos = Convert.ToDecimal(Details.Rows[i][j], cInfo.NumberFormat);
                            decimala = Details.Columns[j].ColumnName.EndsWith("_kolf") ? 3 : 2;

                            // A negative amount is red and anything else black: -5.5 in a plain
                            // column is red with 2 decimals.
                            sheet[xRow, j].Style = stilCelijeDetalja(book, iznos < 0 ? InColor.Red : InColor.Black, decimala, true, Poravnanje.Desno, 9);

                            sheet[xRow, j].Value = iznos;
                        }
                        else if (Details.Rows[i][j].GetType().Equals(typeof(System.Int32)) ||
                                    Details.Rows[i][j].GetType().Equals(typeof(System.Int64)) ||
                                    Details.Rows[i][j].GetType().Equals(typeof(System.Int16)))
                        {
                            // Converted only to test the sign; the cell below receives the
                            // original integer.
                            iznos = Convert.ToDecimal(Details.Rows[i][j].ToString());

                            sheet[xRow, j].Style = stilCelijeDetalja(book, iznos < 0 ? InColor.Red : InColor.Black, 0, true, Poravnanje.Desno, 9);

                            sheet[xRow, j].Value = Details.Rows[i][j];

                        }
                        else
                        {
                            string val = Details.Rows[i][j].ToString();
                            // A cell holding exactly "X" is centred and bold; any other text is
                            // left aligned and regular. The font set next replaces the one
                            // stilCelijeDetalja chose.
                            sheet[xRow, j].Style = stilCelijeDetalja(book, InColor.Black, 0, true, val == "X" ? Poravnanje.Sredina : Poravnanje.Levo, 9);
                            if (val == "X")
                            {
                                sheet[xRow, j].Style.Font = new System.Drawing.Font("Tahoma", 9, FontStyle.Bold);
                            }
                            else
                            {
                                sheet[xRow, j].Style.Font = new System.Drawing.Font("Tahoma", 9, FontStyle.Regular);
                            }

                            // The chained assignment sets all four borders of the text cell to
                            // thin.
                            sheet[xRow, j].Style.BorderBottom = sheet[xRow, j].Style.BorderLeft = sheet[xRow, j].Style.BorderRight = sheet[xRow, j].Style.BorderTop = XLLineStyleEnum.Thin;

                            sheet[xRow, j].Value = val;
                        }
                    }

                    xRow++;
                }

            }




            // Starts measuring at row 0, so the column names also set the widths.
            AutoSizeColumns(sheet, cInfo, 0);

            if (SheetName.Length > 0)
                sheet.Name = SheetName;

            SaveFileDialog saveFileDialog1 = new SaveFileDialog();

            try
            {
                saveFileDialog1.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                // ForsiramXLSX limits the choice to .xlsx; otherwise .xls is offered as the second
                // filter.
                if (!ForsiramXLSX)
                {
                    saveFileDialog1.Filter = "Excel 2010|*.xlsx|Excel|*.xls";
                }
                else
                {
                    saveFileDialog1.Filter = "Excel 2010|*.xlsx";
                }

                saveFileDialog1.FilterIndex = 1;
                // Set only after a successful save. Both failure paths return before the file is
                // opened.
                string ugfile = String.Empty;
                if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        book.Save(saveFileDialog1.FileName);
                        ugfile = saveFileDialog1.FileName;
                    }
                    catch (System.Exception ex)
                    {
                        if (ex.Message == "Failed to create storage file.")
                        {
                            PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                            return;
                        }
                        else
                        {
                            PorukaDlg.PrikaziGresku(ex.Message);
                            return;
                        }
                    }

                    // The saved file is opened without asking, and any exception from opening it
                    // is swallowed silently.
                    try
                    { BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(ugfile); }
                    catch { }
                }
            }
            finally
            {
                if (saveFileDialog1 != null)
                    saveFileDialog1.Dispose();
            }
        }

        /// <summary>
        /// Same layout as the two-argument form. The dialog starts with fileName filled in, and
        /// cell formats are set to text. startuj decides opening: null asks the user, true opens
        /// the file, and false leaves it closed.
        /// </summary>
        public static void ExportExcelPlainDetailGrid(System.Data.DataTable Details, string SheetName, string fileName, bool? startuj)
        {
            CultureInfo cInfo;
            try
            {
                cInfo = System.Globalization.CultureInfo.GetCultureInfo(Europos.Init.AktivanJezik.Jezik.NazivKulture);
            }
            catch
            {
                cInfo = System.Globalization.CultureInfo.GetCultureInfo("sr-Latn-CS");
            }

            Int32 xRow = -1;
            Int32 xCol = 0;

            C1.C1Excel.XLCellRange myRange;

            C1.C1Excel.C1XLBook book = new C1.C1Excel.C1XLBook();
            // The book is built in Excel 2007 compatibility mode, matching the .xlsx-only filter
            // below.
            book.CompatibilityMode = C1.C1Excel.CompatibilityMode.Excel2007;



            XLSheet sheet = book.Sheets[0];




            XLStyle headerDetailNaslovStyle = new XLStyle(book);

            headerDetailNaslovStyle.Font = new System.Drawing.Font("Tahoma", 9, FontStyle.Bold);
            headerDetailNaslovStyle.ForeColor = InColor.Black;

            // zaglavlje
            XLStyle naslovStyle = new XLStyle(book);

            naslovStyle.Font = new System.Drawing.Font("Tahoma", 14, FontStyle.Bold);
            naslovStyle.ForeColor = InColor.Black;


            naslovStyle.AlignHorz = XLAlignHorzEnum.Center;
            naslovStyle.AlignVert = XLAlignVertEnum.Center;

            // label
            XLStyle labelStyle = new XLStyle(book);

            labelStyle.Font = new System.Drawing.Font("Tahoma", 10, FontStyle.Bold);
            labelStyle.ForeColor = InColor.Black;


            labelStyle.AlignHorz = XLAlignHorzEnum.Center;
            labelStyle.AlignVert = XLAlignVertEnum.Center;

            //header labela
            XLStyle headerStyle = new XLStyle(book);

            headerStyle.Font = new System.Drawing.Font("Tahoma", 8, FontStyle.Bold);
            headerStyle.ForeColor = InColor.Black;

            headerStyle.AlignHorz = XLAlignHorzEnum.Center;
            headerStyle.AlignVert = XLAlignVertEnum.Center;
            headerStyle.BackColor = InColor.FromArgb(255, 255, 192);
            headerStyle.BorderBottom = XLLineStyleEnum.Thin;
            headerStyle.BorderTop = XLLineStyleEnum.Thin;
            headerStyle.BorderLeft = XLLineStyleEnum.Thin;
            headerStyle.BorderRight = XLLineStyleEnum.Thin;




            Int32 pomRow = xRow;


            // ispisi detalje
            if (Details != null && Details.Rows.Count > 0)
            {
                // Ispisuje header
                xRow++;
                for (int i = 0; i < Details.Columns.Count; i++)
                {
                    sheet[xRow, i].Value = Details.Columns[i].ColumnName;
                    sheet[xRow, i].Style = headerStyle;
                    // "@" is Excel's text format, so the column names are stored and shown as
                    // text.
                    sheet[xRow, i].Style.Format = "@";
                }

                // Ispisuje data iz data table-a
                xRow++;
                Decimal iznos;
                int decimala;
                for (int i = 0; i < Details.Rows.Count; i++)
                {
                    for (int j = 0; j < Details.Columns.Count; j++)
                    {
                        if (Details.Rows[i][j].GetType().Equals(typeof(System.DateTime)))
                        {
                            sheet[xRow, j].Style = stilCelijeDetalja(book, InColor.Black, 0, true, Poravnanje.Sredina, 9);

                            // Like the two-argument form, dates are written as text in the
                            // culture's short date pattern.
                            sheet[xRow, j].Value = Convert.ToDateTime(Details.Rows[i][j]).ToString(cInfo.DateTimeFormat.ShortDatePattern);
                        }
                        else if (Details.Rows[i][j].GetType().Equals(typeof(System.Decimal)))
                        {
                            iznos = Convert.ToDecimal(Details.Rows[i][j], cInfo.NumberFormat);
                            decimala = Details.Columns[j].ColumnName.EndsWith("_kolf") ? 3 : 2;

                            // Negative amounts are red; "_kolf" columns get 3 decimals and other
                            // decimal columns 2.
                            sheet[xRow, j].Style = stilCelijeDetalja(book, iznos < 0 ? InColor.Red : InColor.Black, decimala, true, Poravnanje.Desno, 9);

                            sheet[xRow, j].Value = iznos;
                        }
                        else if (Details.Rows[i][j].GetType().Equals(typeof(System.Int32)) ||
                                    Details.Rows[i][j].GetType().Equals(typeof(System.Int64)) ||
                                    Details.Rows[i][j].GetType().Equals(typeof(System.Int16)))
                        {
                            iznos = Convert.ToDecimal(Details.Rows[i][j].ToString());

                            sheet[xRow, j].Style = stilCelijeDetalja(book, iznos < 0 ? InColor.Red : InColor.Black, 0, true, Poravnanje.Desno, 9);

                            sheet[xRow, j].Value = Details.Rows[i][j];

                        }
                        else
                        {
                            string val = Details.Rows[i][j].ToString();
                            sheet[xRow, j].Style = stilCelijeDetalja(book, InColor.Black, 0, true, val == "X" ? Poravnanje.Sredina : Poravnanje.Levo, 9);
                            if (val == "X")
                            {
                                sheet[xRow, j].Style.Font = new System.Drawing.Font("Tahoma", 9, FontStyle.Bold);
                            }
                            else
                            {
                                sheet[xRow, j].Style.Font = new System.Drawing.Font("Tahoma", 9, FontStyle.Regular);
                            }

                            sheet[xRow, j].Style.BorderBottom = sheet[xRow, j].Style.BorderLeft = sheet[xRow, j].Style.BorderRight = sheet[xRow, j].Style.BorderTop = XLLineStyleEnum.Thin;

                            sheet[xRow, j].Value = val;
                            // The value is a string, so AutoSizeColumns still measures it as plain
                            // text despite this format.
                            sheet[xRow, j].Style.Format = "@";
                        }
                    }

                    xRow++;
                }

            }




            AutoSizeColumns(sheet, cInfo, 0);

            if (SheetName.Length > 0)
                sheet.Name = SheetName;

            SaveFileDialog saveFileDialog1 = new SaveFileDialog();

            try
            {
                saveFileDialog1.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                saveFileDialog1.Filter = "Excel 2007|*.xlsx";
                saveFileDialog1.FilterIndex = 1;

                // A null or empty fileName leaves the dialog's name box blank.
                saveFileDialog1.FileName = fileName;
                string ugfile = String.Empty;
                if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        book.Save(saveFileDialog1.FileName);
                        ugfile = saveFileDialog1.FileName;
                    }
                    catch (System.Exception ex)
                    {
                        if (ex.Message == "Failed to create storage file.")
                        {
                            PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                            return;
                        }
                        else
                        {
                            PorukaDlg.PrikaziGresku(ex.Message);
                            return;
                        }
                    }

                    // With startuj null the user is asked (text 7157) and the file opens only on
                    // Yes. With true it opens without asking; with false it is neither asked about
                    // nor opened. Any exception while opening is ignored.
                    if (!startuj.HasValue)
                    {
                        if (PorukaDlg.PrikaziDialogPitanjeDaNe(BazneFunkcije.dajTextPoruke("7157")) == DialogResult.Yes)
                        {
                            try
                            { BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(ugfile); }
                            catch { }
                        }
                    }
                    else
                    {
                        if (startuj == true)
                        {
                            try
                            {
                                BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(ugfile);
                            }
                            catch { }
                        }
                    }
                }
            }
            finally
            {
                if (saveFileDialog1 != null)
                    saveFileDialog1.Dispose();
            }
        }
    }
}
