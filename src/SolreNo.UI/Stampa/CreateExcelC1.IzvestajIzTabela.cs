/*
 * Builds a one-sheet Excel workbook from a set of DataTables and lets the user save it through a
 * file dialog. Both entry points fill the sheet in one top-to-bottom pass: optional company lines,
 * a topic row, header lines, a caption row, detail rows, summary tables and footer rows. A running
 * row index, totalRows, is advanced before and after each block, and those increments decide where
 * blank rows fall between blocks. Data cells get their styles from stilCelijeDetalja and column
 * widths are handed to AutoSizeColumns, with dates and decimals read through the active language's
 * culture. ExportExcel either confirms the save or asks to open the file, depending on a flag; the
 * ExportExcelOpen overloads fill in defaults and always ask whether to open the saved file.
 */
using System;
using System.Data;
using C1.C1Excel;
using System.Drawing;
using System.Windows.Forms;
using BazneKlase;
using System.Globalization;
using BazneKlase.EpUtil;
using Europos.Windows.Controls.HubieDialogs;

namespace SolreNo.UI.Stampa
{
    public partial class CreateExcelC1
    {
        /// <summary>
        /// Writes the report into a new workbook and saves it where the user chooses. Every table
        /// argument may be null or empty, and its block is then skipped; an empty HeaderTopic drops
        /// the topic row. The first column of subheaderi and subfooteri lists Details row indices
        /// whose cells get sub-row styling. Cancelling the dialog writes nothing, and a failed save
        /// is shown to the user instead of being thrown.
        /// </summary>
        public static void ExportExcel(string HeaderTopic, bool isHeaderReport, DataTable Header,
        DataTable HeaderDetails, DataTable Details, DataTable Footer, DataSet Summary, bool daLiFarbamNegativne,
        DataTable subheaderi, DataTable subfooteri, String SheetName, bool PitalicaStartuj)

        {

            // Culture used to format dates and to convert decimals. If looking up the active
            // language's culture throws for any reason, the catch falls back to sr-Latn-CS.
            CultureInfo numbers;

            try
            {
                numbers = System.Globalization.CultureInfo.GetCultureInfo(Europos.Init.AktivanJezik.Jezik.NazivKulture);
            }
            catch
            {
                numbers = System.Globalization.CultureInfo.GetCultureInfo("sr-Latn-CS");
            }


            // Index of the current sheet row. Starting at -1 lets the first increment land on row
            // 0, so when nothing is written above the details, the first block still begins at the
            // top of the sheet.
            int totalRows = -1;

            C1.C1Excel.XLCellRange range;
            // sheet refers to book.Sheets[0], so both spellings used below address the same cells.
            C1.C1Excel.C1XLBook book = new C1.C1Excel.C1XLBook();
            XLSheet sheet = book.Sheets[0];

            // Shared styles for the fixed top blocks and the caption row. Data cells instead get a
            // style built per cell by stilCelijeDetalja.
            C1.C1Excel.XLStyle styleHeader = new C1.C1Excel.XLStyle(book);
            styleHeader.Font = new Font("Tahoma", 9, FontStyle.Bold);
            styleHeader.ForeColor = Color.Black;

            C1.C1Excel.XLStyle styleReportTopic = new C1.C1Excel.XLStyle(book);
            styleReportTopic.Font = new Font("Tahoma", 14, FontStyle.Bold);
            styleReportTopic.ForeColor = Color.Black;
            styleReportTopic.AlignHorz = XLAlignHorzEnum.Center;
            styleReportTopic.AlignVert = XLAlignVertEnum.Center;

            C1.C1Excel.XLStyle styleReportHeader = new C1.C1Excel.XLStyle(book);
            styleReportHeader.Font = new Font("Tahoma", 10, FontStyle.Bold);
            styleReportHeader.ForeColor = Color.Black;
            styleReportHeader.AlignHorz = XLAlignHorzEnum.Center;
            styleReportHeader.AlignVert = XLAlignVertEnum.Center;

            C1.C1Excel.XLStyle styleReportHeaderDetails = new C1.C1Excel.XLStyle(book);
            styleReportHeaderDetails.Font = new Font("Tahoma", 8, FontStyle.Bold);
            styleReportHeaderDetails.ForeColor = Color.Black;
            styleReportHeaderDetails.AlignHorz = XLAlignHorzEnum.Center;
            styleReportHeaderDetails.AlignVert = XLAlignVertEnum.Center;
            // The light yellow fill and thin borders on all four sides set the caption cells apart
            // from the data below them.
            styleReportHeaderDetails.BackColor = Color.FromArgb(255, 255, 192);
            styleReportHeaderDetails.BorderBottom = XLLineStyleEnum.Thin;
            styleReportHeaderDetails.BorderTop = XLLineStyleEnum.Thin;
            styleReportHeaderDetails.BorderLeft = XLLineStyleEnum.Thin;
            styleReportHeaderDetails.BorderRight = XLLineStyleEnum.Thin;

            // Company lines taken from Setuj fill rows 0 to 2, each merged across columns 0 to 8.
            // After this block the counter holds 2, the last row written.
            if ( isHeaderReport ) {

                range = new XLCellRange(0, 0, 0, 8);
                sheet[0, 0].Style = styleHeader;
                book.Sheets[0].MergedCells.Add(range);
                book.Sheets[0][0, 0].Value = Setuj.pNazivAktivnogPreduzeca;
                totalRows++;

                range = new XLCellRange(1, 1, 0, 8);
                sheet[1, 0].Style = styleHeader;
                book.Sheets[0].MergedCells.Add(range);
                book.Sheets[0][1, 0].Value = Setuj.pAdresaAktivnogPreduzeca;
                totalRows++;

                range = new XLCellRange(2, 2, 0, 8);
                sheet[2, 0].Style = styleHeader;
                book.Sheets[0].MergedCells.Add(range);
                book.Sheets[0][2, 0].Value = Setuj.pMestoAktivnogPreduzeca;
                totalRows++;

            }

            
            // The topic goes on the row directly under the company lines, or on row 0 when there
            // are none. It is merged across the same nine columns.
            if (HeaderTopic != "")
            {
                totalRows++;

                range = new XLCellRange(totalRows, totalRows, 0, 8);
                book.Sheets[0].MergedCells.Add(range);
                book.Sheets[0][totalRows, 0].Value = HeaderTopic;
                sheet[totalRows, 0].Style = styleReportTopic;
            }

            //iz headera
            if (Header != null)
            {
                // Header lines follow the topic directly, each in its own merged row, and only the
                // first column of each Header row is read. The increment after each line leaves
                // totalRows on the next empty row instead of on the last row written.
                if (Header.Rows.Count > 0)
                {
                    totalRows++;
                    for (int i = 0; i < Header.Rows.Count; i++)
                    {
                        //iz headera
                        range = new XLCellRange(totalRows, totalRows, 0, 8);
                        book.Sheets[0].MergedCells.Add(range);
                        book.Sheets[0][totalRows, 0].Value = Header.Rows[i][0].ToString();
                        sheet[totalRows, 0].Style = styleReportHeader;
                        totalRows++;

                    }
                }
            }


            // Adds a spacer when anything was written above. Example: company rows 0 to 2, topic
            // on 3 and Header rows on 4 and 5 leave totalRows at 6, which becomes 7 here, so the
            // captions land on row 8. With only a topic on row 3, the value becomes 4 and the
            // captions land on 5.
            if(isHeaderReport || HeaderTopic != "" || ( Header != null && Header.Rows.Count > 0 )) totalRows++;

            // FirstRow is the row just above the caption row and is the row index handed to
            // AutoSizeColumns. The clamp turns the starting -1 into 0 when nothing was written
            // above, and the captions then start on row 0 themselves.
            int FirstRow = totalRows >= 0 ? totalRows : 0;

            //iz header detalja

            if (HeaderDetails != null)
            {
                // HeaderDetails is read transposed: the first column of its i-th row becomes the
                // caption for sheet column i, and all captions share one row.
                if (HeaderDetails.Rows.Count > 0)
                {
                    totalRows++;
                    for (int i = 0; i < HeaderDetails.Rows.Count; i++)
                    {
                        //iz headera

                        sheet[totalRows, i].Value = HeaderDetails.Rows[i][0].ToString();
                        sheet[totalRows, i].Style = styleReportHeaderDetails;


                    }
                    // When Details has rows, the counter stays on the caption row, because the
                    // Details block increments before it writes. Otherwise the counter steps past
                    // the captions so that the summary, which writes without a pre-increment,
                    // starts below them.
                    if (Details == null || Details.Rows.Count == 0) totalRows++;
                }
            }

            //iz detalja

            int iSubHeader = 0;
            int iSubFooter = 0;
            int iVrstaReda = 0;
            // A sub-row table that is null or empty counts as used up from the start, so its rows
            // are never indexed.
            bool nemaSubHeader = subheaderi == null || subheaderi.Rows.Count <= 0 ? true : false;
            bool nemaSubFooter = subfooteri == null || subfooteri.Rows.Count <= 0 ? true : false;
            if (Details != null)
            {
                if (Details.Rows.Count > 0)
                {
                    // This increment moves off the caption row, or off the last row written above,
                    // so the first detail row lands beneath it. With nothing before it, the
                    // counter moves from -1 to row 0.
                    totalRows++;
                    for (int i = 0; i < Details.Rows.Count; i++)
                    {
                        iVrstaReda = 0;
                        if (!nemaSubHeader)
                        {
                            // A single cursor walks subheaderi: only the entry at iSubHeader is
                            // compared with the current Details row, so the indices must ascend. A
                            // repeated or out-of-order index never matches and blocks every later
                            // entry. Example: entries 0, 4 and 9 mark Details rows 0, 4 and 9, and
                            // after the match on 9 the flag stops further reads.
                            if (Convert.ToInt32(subheaderi.Rows[iSubHeader][0]) == i)
                            {
                                if (iSubHeader == subheaderi.Rows.Count - 1) nemaSubHeader = true;
                                else iSubHeader++;
                                iVrstaReda = 1;
                            }
                        }
                        if (!nemaSubFooter)
                        {
                            // Sub-footers use the same cursor scheme. They are checked second, so
                            // a row listed in both tables ends with kind 2 (sub-footer) instead of
                            // 1 (sub-header).
                            if (Convert.ToInt32(subfooteri.Rows[iSubFooter][0]) == i)
                            {
                                if (iSubFooter == subfooteri.Rows.Count - 1) nemaSubFooter = true;
                                else iSubFooter++;
                                iVrstaReda = 2;
                            }
                        }
                        // Each cell is handled by the runtime type of its value: DateTime,
                        // decimal, the three integer types, or anything else. DBNull falls into
                        // the last group and is written as its empty string form.
                        for (int j = 0; j < Details.Columns.Count; j++)
                        {
                            if (Details.Rows[i][j].GetType().Equals(typeof(DateTime)))
                            {
                                // Sub-header rows are always red, whatever daLiFarbamNegativne
                                // says. Sub-footer rows and plain rows differ only in the fourth
                                // stilCelijeDetalja argument, which is true for both kinds of
                                // sub-row.
                                switch (iVrstaReda)
                                {
                                    case 1:
                                        sheet[totalRows, j].Style = stilCelijeDetalja(book, Color.Red, 0, true, Poravnanje.Sredina, 9);
                                        break;
                                    case 2:
                                        sheet[totalRows, j].Style = stilCelijeDetalja(book, Color.Black, 0, true, Poravnanje.Sredina, 9);
                                        break;
                                    default:
                                        sheet[totalRows, j].Style = stilCelijeDetalja(book, Color.Black, 0, false, Poravnanje.Sredina, 9);
                                        break;
                                }
                                // Dates are stored as text in the culture's short date pattern,
                                // not as Excel date values, so the sheet shows exactly the string
                                // formatted here.
                                sheet[totalRows, j].Value = Convert.ToDateTime(Details.Rows[i][j]).ToString(numbers.DateTimeFormat.ShortDatePattern); 
                            }
                            else if (Details.Rows[i][j].GetType().Equals(typeof(decimal)))
                            {
                                // The decimal is stored as a number, and its sign sets the colour
                                // only when daLiFarbamNegativne is on. Example: -5.25 is red with
                                // the flag on and black with it off.
                                decimal vDec = Convert.ToDecimal(Details.Rows[i][j], numbers.NumberFormat);
                                // Columns whose names end in _kolf pass 3 as the third
                                // stilCelijeDetalja argument; every other decimal column passes 2.
                                int vIndex = Details.Columns[j].ColumnName.EndsWith("_kolf") ? 3 : 2; 
                                switch (iVrstaReda)
                                {
                                    case 1:
                                        // A sub-header row is red even for positive values, unlike
                                        // the sign test in the other two cases.
                                        sheet[totalRows, j].Style = stilCelijeDetalja(book, Color.Red, vIndex, true, Poravnanje.Desno, 9);
                                        break;
                                    case 2:
                                        sheet[totalRows, j].Style = stilCelijeDetalja(book, vDec < 0 && daLiFarbamNegativne ? Color.Red : Color.Black, vIndex, true, Poravnanje.Desno, 9);
                                        break;
                                    default:
                                        sheet[totalRows, j].Style = stilCelijeDetalja(book, vDec < 0 && daLiFarbamNegativne ? Color.Red : Color.Black, vIndex, false, Poravnanje.Desno, 9);
                                        break;
                                }
                                sheet[totalRows, j].Value = vDec;
                            }
                            else if (Details.Rows[i][j].GetType().Equals(typeof(int)) || Details.Rows[i][j].GetType().Equals(typeof(long)) || Details.Rows[i][j].GetType().Equals(typeof(short)))
                            {
                                // The integer passes through its string form into a decimal only
                                // to test the sign. The cell still receives the original int, long
                                // or short value.
                                decimal vDec = Convert.ToDecimal(Details.Rows[i][j].ToString());
                                switch (iVrstaReda)
                                {
                                    case 1:
                                        // Integer cells always pass 0 as the third argument,
                                        // whatever the column name.
                                        sheet[totalRows, j].Style = stilCelijeDetalja(book, Color.Red, 0, true, Poravnanje.Desno, 9);
                                        break;
                                    case 2:
                                        sheet[totalRows, j].Style = stilCelijeDetalja(book, vDec < 0 && daLiFarbamNegativne ? Color.Red : Color.Black, 0, true, Poravnanje.Desno, 9);
                                        break;
                                    default:
                                        sheet[totalRows, j].Style = stilCelijeDetalja(book, vDec < 0 && daLiFarbamNegativne ? Color.Red : Color.Black, 0, false, Poravnanje.Desno, 9);
                                        break;
                                }
                                sheet[totalRows, j].Value = Details.Rows[i][j];
                            }
                            else
                            {
                                // Text and other values are left aligned. Only the sub-header case
                                // changes their colour, since they carry no sign to test.
                                switch (iVrstaReda)
                                {
                                    case 1:
                                        sheet[totalRows, j].Style = stilCelijeDetalja(book, Color.Red, 0, true, Poravnanje.Levo, 9);
                                        break;
                                    case 2:
                                        sheet[totalRows, j].Style = stilCelijeDetalja(book, Color.Black, 0, true, Poravnanje.Levo, 9);
                                        break;
                                    default:
                                        sheet[totalRows, j].Style = stilCelijeDetalja(book, Color.Black, 0, false, Poravnanje.Levo, 9);
                                        break;
                                }
                                sheet[totalRows, j].Value = Details.Rows[i][j].ToString();
                            }
                        }
                        // The counter advances once per Details row, so the next block starts on
                        // the row directly under the last detail row.
                        totalRows++;
                    }
                }
            }

            //iz Summary

            if (Summary != null)
            {
                // Each table in Summary is written row by row, starting directly under the
                // details, and every cell passes true as the fourth argument.
                if (Summary.Tables.Count > 0)
                {
                    for (int d = 0; d < Summary.Tables.Count; d++)
                    {
                        for (int i = 0; i < Summary.Tables[d].Rows.Count; i++)
                        {
                            for (int j = 0; j < Summary.Tables[d].Columns.Count; j++)
                            {
                                // Missing values in a DataRow are DBNull, which reaches the text
                                // branch below and is written as an empty string.
                                if (Summary.Tables[d].Rows[i][j] != null)
                                {
                                    if (Summary.Tables[d].Rows[i][j].GetType().Equals(typeof(DateTime)))
                                    {
                                        sheet[totalRows, j].Style = stilCelijeDetalja(book, Color.Black, 0, true, Poravnanje.Sredina, 9);
                                        sheet[totalRows, j].Value = Convert.ToDateTime(Summary.Tables[d].Rows[i][j]).ToString(numbers.DateTimeFormat.ShortDatePattern);
                                    }
                                    else if (Summary.Tables[d].Rows[i][j].GetType().Equals(typeof(decimal)))
                                    {
                                        decimal vDec = Convert.ToDecimal(Summary.Tables[d].Rows[i][j], numbers.NumberFormat);
                                        // Decimal columns follow the same _kolf rule as the
                                        // details (3 for those, 2 otherwise), and are red only for
                                        // negatives when the flag is set.
                                        if (Summary.Tables[d].Columns[j].ColumnName.EndsWith("_kolf"))
                                            sheet[totalRows, j].Style = stilCelijeDetalja(book, vDec < 0 && daLiFarbamNegativne ? Color.Red : Color.Black, 3, true, Poravnanje.Desno, 9);
                                        else
                                            sheet[totalRows, j].Style = stilCelijeDetalja(book, vDec < 0 && daLiFarbamNegativne ? Color.Red : Color.Black, 2, true, Poravnanje.Desno, 9);
                                        sheet[totalRows, j].Value = vDec;
                                    }
                                    else if (Summary.Tables[d].Rows[i][j].GetType().Equals(typeof(int)) || Summary.Tables[d].Rows[i][j].GetType().Equals(typeof(long)) || Summary.Tables[d].Rows[i][j].GetType().Equals(typeof(short)))
                                    {
                                        // The sign test works as in the details. The cell keeps
                                        // the raw integer value.
                                        decimal vDec = Convert.ToDecimal(Summary.Tables[d].Rows[i][j].ToString());
                                        sheet[totalRows, j].Style = stilCelijeDetalja(book, vDec < 0 && daLiFarbamNegativne ? Color.Red : Color.Black, 0, true, Poravnanje.Desno, 9);
                                        sheet[totalRows, j].Value = Summary.Tables[d].Rows[i][j];
                                    }
                                    else
                                    {
                                        sheet[totalRows, j].Style = stilCelijeDetalja(book, Color.Black, 0, true, Poravnanje.Levo, 9);
                                        sheet[totalRows, j].Value = Summary.Tables[d].Rows[i][j].ToString();
                                    }
                                }
                            }
                            totalRows++;
                        }
                        // This extra increment leaves one blank row after each summary table,
                        // including the last; an empty table still adds this one row.
                        totalRows++;
                    }
                }
            }

            //iz footer-a
            if (Footer != null)
            {
                // A pre-increment leaves one blank row before the footer. Every footer cell is
                // written as left-aligned black text with the false flag, whatever its type, so
                // numbers here are stored as strings.
                if (Footer.Rows.Count > 0)
                {
                    totalRows++;
                    for (int i = 0; i < Footer.Rows.Count; i++)
                    {
                        for (int j = 0; j < Footer.Columns.Count; j++)
                        {
                            sheet[totalRows, j].Style = stilCelijeDetalja(book, Color.Black, 0, false, Poravnanje.Levo, 9);
                            sheet[totalRows, j].Value = Footer.Rows[i][j].ToString();
                        }

                        totalRows++;
                    }
                }
            }

            // AutoSizeColumns receives the culture and FirstRow. The rows above FirstRow hold the
            // merged company, topic and header lines.
            AutoSizeColumns(sheet,numbers, FirstRow);

            // An empty SheetName keeps the sheet's existing name.
            if (SheetName.Length > 0)
                sheet.Name = SheetName;

            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                // The dialog opens in the user's Personal folder. When ForsiramXLSX is set, only
                // .xlsx is offered, and FilterIndex 1 (filter indices start at 1) preselects the
                // .xlsx entry in either case.
                dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                if (!ForsiramXLSX)
                {
                    dlg.Filter = "Excel 2010|*.xlsx|Excel|*.xls";
                }
                else
                {
                    dlg.Filter = "Excel 2010|*.xlsx";
                }
                dlg.FilterIndex = 1;
                // Any result other than OK ends the method without writing a file.
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        book.Save(dlg.FileName);
                    }
                    catch (Exception ex)
                    {
                        // This failure is recognised by its exact message text and answered with
                        // the info text for key 6829; any other exception shows its own message as
                        // an error. Both paths return, so the confirmation or open prompt is
                        // skipped.
                        if (ex.Message == "Failed to create storage file.")
                        {
                            PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                            return;
                        }
                        PorukaDlg.PrikaziGresku(ex.Message);
                        return;
                    }

                    // With PitalicaStartuj set, the user is asked, with text 6915, whether to open
                    // the file, and EpH_OtvoriDokument runs only on Yes. Otherwise an info box
                    // built from texts 4 and 4389 is shown.
                    if (PitalicaStartuj)
                    {
                        if (PorukaDlg.PrikaziDialogPitanjeDaNe(BazneFunkcije.dajTextPoruke("6915")) == System.Windows.Forms.DialogResult.Yes)
                        {
                            BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(dlg.FileName);
                        }
                    }
                    else
                        EpMessageBox.Show(BazneFunkcije.dajTextPoruke("4"), BazneFunkcije.dajTextPoruke("4389"), true, EpMessageBoxType.Info, EpMessageBoxIcon.Info);
                }
            }
        }

        /// <summary>
        /// Overload without summary tables: it passes Summary as null down the chain of
        /// ExportExcelOpen overloads.
        /// </summary>
        public static void ExportExcelOpen(string HeaderTopic, bool isHeaderReport, DataTable Header,
            DataTable HeaderDetails, DataTable Details, DataTable Footer, String SheetName)

        {
            ExportExcelOpen(HeaderTopic, isHeaderReport, Header, HeaderDetails, Details, Footer, null, SheetName);
        }

        /// <summary>
        /// Adds Summary to the call and turns negative colouring off.
        /// </summary>
        public static void ExportExcelOpen(string HeaderTopic, bool isHeaderReport, DataTable Header,
        DataTable HeaderDetails, DataTable Details, DataTable Footer, DataSet Summary, String SheetName)

        {
            ExportExcelOpen(HeaderTopic, isHeaderReport, Header, HeaderDetails, Details, Footer, Summary, false, SheetName);
        }
        /// <summary>
        /// Passes null for both sub-row tables, so no Details row gets sub-header or sub-footer
        /// styling.
        /// </summary>
        public static void ExportExcelOpen(string HeaderTopic, bool isHeaderReport, DataTable Header,
        DataTable HeaderDetails, DataTable Details, DataTable Footer, DataSet Summary, bool daLiFarbamNegativne, String SheetName)


        {
            ExportExcelOpen(HeaderTopic, isHeaderReport, Header, HeaderDetails, Details, Footer, Summary, daLiFarbamNegativne, null, null, SheetName);
        }
       
        /// <summary>
        /// Runs the same layout pass as ExportExcel, with three differences. The topic row is
        /// always written, even for an empty HeaderTopic. The spacer above the caption area is
        /// always added. After a successful save the user is always asked whether to open the file,
        /// and errors from opening it are shown instead of thrown.
        /// </summary>
        public static void ExportExcelOpen(string HeaderTopic, bool isHeaderReport, DataTable Header,
        DataTable HeaderDetails, DataTable Details, DataTable Footer, DataSet Summary, bool daLiFarbamNegativne,
        DataTable subheaderi, DataTable subfooteri, String SheetName)
        {

            // The culture lookup and its sr-Latn-CS fallback work as in ExportExcel.
            CultureInfo numbers;

            try
            {
                numbers = System.Globalization.CultureInfo.GetCultureInfo(Europos.Init.AktivanJezik.Jezik.NazivKulture);
            }
            catch
            {
                numbers = System.Globalization.CultureInfo.GetCultureInfo("sr-Latn-CS");
            }


            // Starts at -1 as in ExportExcel. Because the topic row is unconditional here, row 0
            // always holds either the company name or the topic.
            int totalRows = -1;

            C1.C1Excel.XLCellRange range;
            C1.C1Excel.C1XLBook book = new C1.C1Excel.C1XLBook();
            XLSheet sheet = book.Sheets[0];

            C1.C1Excel.XLStyle styleHeader = new C1.C1Excel.XLStyle(book);
            styleHeader.Font = new Font("Tahoma", 9, FontStyle.Bold);
            styleHeader.ForeColor = Color.Black;

            C1.C1Excel.XLStyle styleReportTopic = new C1.C1Excel.XLStyle(book);
            styleReportTopic.Font = new Font("Tahoma", 14, FontStyle.Bold);
            styleReportTopic.ForeColor = Color.Black;
            styleReportTopic.AlignHorz = XLAlignHorzEnum.Center;
            styleReportTopic.AlignVert = XLAlignVertEnum.Center;

            C1.C1Excel.XLStyle styleReportHeader = new C1.C1Excel.XLStyle(book);
            styleReportHeader.Font = new Font("Tahoma", 10, FontStyle.Bold);
            styleReportHeader.ForeColor = Color.Black;
            styleReportHeader.AlignHorz = XLAlignHorzEnum.Center;
            styleReportHeader.AlignVert = XLAlignVertEnum.Center;

            C1.C1Excel.XLStyle styleReportHeaderDetails = new C1.C1Excel.XLStyle(book);
            styleReportHeaderDetails.Font = new Font("Tahoma", 8, FontStyle.Bold);
            styleReportHeaderDetails.ForeColor = Color.Black;
            styleReportHeaderDetails.AlignHorz = XLAlignHorzEnum.Center;
            styleReportHeaderDetails.AlignVert = XLAlignVertEnum.Center;
            styleReportHeaderDetails.BackColor = Color.FromArgb(255, 255, 192);
            styleReportHeaderDetails.BorderBottom = XLLineStyleEnum.Thin;
            styleReportHeaderDetails.BorderTop = XLLineStyleEnum.Thin;
            styleReportHeaderDetails.BorderLeft = XLLineStyleEnum.Thin;
            styleReportHeaderDetails.BorderRight = XLLineStyleEnum.Thin;


            // The company lines on rows 0 to 2 are laid out exactly as in ExportExcel and leave
            // the counter at 2.
            if (isHeaderReport)
            {

                range = new XLCellRange(0, 0, 0, 8);
                sheet[0, 0].Style = styleHeader;
                book.Sheets[0].MergedCells.Add(range);
                book.Sheets[0][0, 0].Value = Setuj.pNazivAktivnogPreduzeca;
                totalRows++;

                range = new XLCellRange(1, 1, 0, 8);
                sheet[1, 0].Style = styleHeader;
                book.Sheets[0].MergedCells.Add(range);
                book.Sheets[0][1, 0].Value = Setuj.pAdresaAktivnogPreduzeca;
                totalRows++;

                range = new XLCellRange(2, 2, 0, 8);
                sheet[2, 0].Style = styleHeader;
                book.Sheets[0].MergedCells.Add(range);
                book.Sheets[0][2, 0].Value = Setuj.pMestoAktivnogPreduzeca;
                totalRows++;

            }

            // The topic row is written unconditionally, under the company lines or on row 0, so an
            // empty HeaderTopic still leaves an empty merged row in the topic style.
            totalRows++;

            range = new XLCellRange(totalRows, totalRows, 0, 8);
            book.Sheets[0].MergedCells.Add(range);
            book.Sheets[0][totalRows, 0].Value = HeaderTopic;
            sheet[totalRows, 0].Style = styleReportTopic;

            //iz headera
            if (Header != null)
            {
                // Header lines follow the topic directly. The post-increment leaves totalRows on
                // the first empty row after them.
                if (Header.Rows.Count > 0)
                {
                    totalRows++;
                    for (int i = 0; i < Header.Rows.Count; i++)
                    {
                        //iz headera
                        range = new XLCellRange(totalRows, totalRows, 0, 8);
                        book.Sheets[0].MergedCells.Add(range);
                        book.Sheets[0][totalRows, 0].Value = Header.Rows[i][0].ToString();
                        sheet[totalRows, 0].Style = styleReportHeader;
                        totalRows++;

                    }
                }
            }

            // This spacer is unconditional. Example: with no company lines and no Header, the
            // topic sits on row 0, this makes FirstRow 1, and the captions go on row 2.
            totalRows++;

            // No clamp is needed, because the topic row guarantees totalRows is at least 1 here.
            int FirstRow = totalRows;

            //iz header detalja

            if (HeaderDetails != null)
            {
                // The caption row sits one below FirstRow, with one cell per HeaderDetails row,
                // taken from that row's first column.
                if (HeaderDetails.Rows.Count > 0)
                {
                    totalRows++;
                    for (int i = 0; i < HeaderDetails.Rows.Count; i++)
                    {
                        //iz headera

                        sheet[totalRows, i].Value = HeaderDetails.Rows[i][0].ToString();
                        sheet[totalRows, i].Style = styleReportHeaderDetails;


                    }
                    // The counter steps past the captions only when there are no detail rows to
                    // move it on.
                    if (Details == null || Details.Rows.Count == 0) totalRows++;
                }
            }

            //iz detalja

            int iSubHeader = 0;
            int iSubFooter = 0;
            int iVrstaReda = 0;
            // A null or empty sub-row table is treated as used up before the loop starts.
            bool nemaSubHeader = subheaderi == null || subheaderi.Rows.Count <= 0 ? true : false;
            bool nemaSubFooter = subfooteri == null || subfooteri.Rows.Count <= 0 ? true : false;
            if (Details != null)
            {
                if (Details.Rows.Count > 0)
                {
                    // The first detail row lands directly under the caption row, or directly under
                    // the spacer when there are no captions.
                    totalRows++;
                    for (int i = 0; i < Details.Rows.Count; i++)
                    {
                        iVrstaReda = 0;
                        if (!nemaSubHeader)
                        {
                            // The same single-cursor walk over ascending row indices as in
                            // ExportExcel; a match sets iVrstaReda to 1 and moves the cursor on,
                            // or ends matching after the last entry.
                            if (Convert.ToInt32(subheaderi.Rows[iSubHeader][0]) == i)
                            {
                                if (iSubHeader == subheaderi.Rows.Count - 1) nemaSubHeader = true;
                                else iSubHeader++;
                                iVrstaReda = 1;
                            }
                        }
                        if (!nemaSubFooter)
                        {
                            // Checked after the sub-header test, so a row present in both lists
                            // ends with kind 2.
                            if (Convert.ToInt32(subfooteri.Rows[iSubFooter][0]) == i)
                            {
                                if (iSubFooter == subfooteri.Rows.Count - 1) nemaSubFooter = true;
                                else iSubFooter++;
                                iVrstaReda = 2;
                            }
                        }
                        for (int j = 0; j < Details.Columns.Count; j++)
                        {
                            // Cells are dispatched on the value's type, as in ExportExcel: dates
                            // as short-date text, decimals and integers as numbers, anything else
                            // as its string.
                            if (Details.Rows[i][j].GetType().Equals(typeof(DateTime)))
                            {
                                switch (iVrstaReda)
                                {
                                    case 1:
                                        sheet[totalRows, j].Style = stilCelijeDetalja(book, Color.Red, 0, true, Poravnanje.Sredina, 9);
                                        break;
                                    case 2:
                                        sheet[totalRows, j].Style = stilCelijeDetalja(book, Color.Black, 0, true, Poravnanje.Sredina, 9);
                                        break;
                                    default:
                                        sheet[totalRows, j].Style = stilCelijeDetalja(book, Color.Black, 0, false, Poravnanje.Sredina, 9);
                                        break;
                                }
                                sheet[totalRows, j].Value = Convert.ToDateTime(Details.Rows[i][j]).ToString(numbers.DateTimeFormat.ShortDatePattern); 
                            }
                            else if (Details.Rows[i][j].GetType().Equals(typeof(decimal)))
                            {
                                decimal vDec = Convert.ToDecimal(Details.Rows[i][j], numbers.NumberFormat);
                                // _kolf columns pass 3 and all other decimal columns pass 2 as the
                                // third stilCelijeDetalja argument.
                                int vIndex = Details.Columns[j].ColumnName.EndsWith("_kolf") ? 3 : 2; 
                                switch (iVrstaReda)
                                {
                                    case 1:
                                        sheet[totalRows, j].Style = stilCelijeDetalja(book, Color.Red, vIndex, true, Poravnanje.Desno, 9);
                                        break;
                                    case 2:
                                        sheet[totalRows, j].Style = stilCelijeDetalja(book, vDec < 0 && daLiFarbamNegativne ? Color.Red : Color.Black, vIndex, true, Poravnanje.Desno, 9);
                                        break;
                                    default:
                                        sheet[totalRows, j].Style = stilCelijeDetalja(book, vDec < 0 && daLiFarbamNegativne ? Color.Red : Color.Black, vIndex, false, Poravnanje.Desno, 9);
                                        break;
                                }
                                sheet[totalRows, j].Value = vDec;
                            }
                            else if (Details.Rows[i][j].GetType().Equals(typeof(int)) || Details.Rows[i][j].GetType().Equals(typeof(long)) || Details.Rows[i][j].GetType().Equals(typeof(short)))
                            {
                                // The string round-trip to decimal serves only the sign test; the
                                // cell keeps the original integer.
                                decimal vDec = Convert.ToDecimal(Details.Rows[i][j].ToString());
                                switch (iVrstaReda)
                                {
                                    case 1:
                                        sheet[totalRows, j].Style = stilCelijeDetalja(book, Color.Red, 0, true, Poravnanje.Desno, 9);
                                        break;
                                    case 2:
                                        sheet[totalRows, j].Style = stilCelijeDetalja(book, vDec < 0 && daLiFarbamNegativne ? Color.Red : Color.Black, 0, true, Poravnanje.Desno, 9);
                                        break;
                                    default:
                                        sheet[totalRows, j].Style = stilCelijeDetalja(book, vDec < 0 && daLiFarbamNegativne ? Color.Red : Color.Black, 0, false, Poravnanje.Desno, 9);
                                        break;
                                }
                                sheet[totalRows, j].Value = Details.Rows[i][j];
                            }
                            else
                            {
                                switch (iVrstaReda)
                                {
                                    case 1:
                                        sheet[totalRows, j].Style = stilCelijeDetalja(book, Color.Red, 0, true, Poravnanje.Levo, 9);
                                        break;
                                    case 2:
                                        sheet[totalRows, j].Style = stilCelijeDetalja(book, Color.Black, 0, true, Poravnanje.Levo, 9);
                                        break;
                                    default:
                                        sheet[totalRows, j].Style = stilCelijeDetalja(book, Color.Black, 0, false, Poravnanje.Levo, 9);
                                        break;
                                }
                                sheet[totalRows, j].Value = Details.Rows[i][j].ToString();
                            }
                        }
                        // One sheet row per Details row, with no gap before the summary block.
                        totalRows++;
                    }
                }
            }

            //iz Summary

            if (Summary != null)
            {
                // Summary tables follow the details directly, each cell styled with the true flag,
                // colouring negatives only when daLiFarbamNegativne is set.
                if (Summary.Tables.Count > 0)
                {
                    for (int d = 0; d < Summary.Tables.Count; d++)
                    {
                        for (int i = 0; i < Summary.Tables[d].Rows.Count; i++)
                        {
                            for (int j = 0; j < Summary.Tables[d].Columns.Count; j++)
                            {
                                if (Summary.Tables[d].Rows[i][j] != null)
                                {
                                    if (Summary.Tables[d].Rows[i][j].GetType().Equals(typeof(DateTime)))
                                    {
                                        sheet[totalRows, j].Style = stilCelijeDetalja(book, Color.Black, 0, true, Poravnanje.Sredina, 9);
                                        sheet[totalRows, j].Value = Convert.ToDateTime(Summary.Tables[d].Rows[i][j]).ToString(numbers.DateTimeFormat.ShortDatePattern);
                                    }
                                    else if (Summary.Tables[d].Rows[i][j].GetType().Equals(typeof(decimal)))
                                    {
                                        decimal vDec = Convert.ToDecimal(Summary.Tables[d].Rows[i][j], numbers.NumberFormat);
                                        if (Summary.Tables[d].Columns[j].ColumnName.EndsWith("_kolf"))
                                            sheet[totalRows, j].Style = stilCelijeDetalja(book, vDec < 0 && daLiFarbamNegativne ? Color.Red : Color.Black, 3, true, Poravnanje.Desno, 9);
                                        else
                                            sheet[totalRows, j].Style = stilCelijeDetalja(book, vDec < 0 && daLiFarbamNegativne ? Color.Red : Color.Black, 2, true, Poravnanje.Desno, 9);
                                        sheet[totalRows, j].Value = vDec;
                                    }
                                    else if (Summary.Tables[d].Rows[i][j].GetType().Equals(typeof(int)) || Summary.Tables[d].Rows[i][j].GetType().Equals(typeof(long)) || Summary.Tables[d].Rows[i][j].GetType().Equals(typeof(short)))
                                    {
                                        decimal vDec = Convert.ToDecimal(Summary.Tables[d].Rows[i][j].ToString());
                                        sheet[totalRows, j].Style = stilCelijeDetalja(book, vDec < 0 && daLiFarbamNegativne ? Color.Red : Color.Black, 0, true, Poravnanje.Desno, 9);
                                        sheet[totalRows, j].Value = Summary.Tables[d].Rows[i][j];
                                    }
                                    else
                                    {
                                        sheet[totalRows, j].Style = stilCelijeDetalja(book, Color.Black, 0, true, Poravnanje.Levo, 9);
                                        sheet[totalRows, j].Value = Summary.Tables[d].Rows[i][j].ToString();
                                    }
                                }
                            }
                            totalRows++;
                        }
                        // One blank row follows every summary table.
                        totalRows++;
                    }
                }
            }

            //iz footer-a
            if (Footer != null)
            {
                // The footer starts after one blank row and writes every value as left-aligned
                // text.
                if (Footer.Rows.Count > 0)
                {
                    totalRows++;
                    for (int i = 0; i < Footer.Rows.Count; i++)
                    {
                        for (int j = 0; j < Footer.Columns.Count; j++)
                        {
                            sheet[totalRows, j].Style = stilCelijeDetalja(book, Color.Black, 0, false, Poravnanje.Levo, 9);
                            sheet[totalRows, j].Value = Footer.Rows[i][j].ToString();
                        }

                        totalRows++;
                    }
                }
            }

            // Column sizing uses the same FirstRow rule, which here is never below 1.
            AutoSizeColumns(sheet,numbers, FirstRow);

            if (SheetName.Length > 0)
                sheet.Name = SheetName;

            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                string fileName;
                Exception ex;
                DialogResult openFile;
                fileName = "";
                // fileName starts empty and is set only inside the save attempt, before book.Save
                // runs, so the open step below always sees the chosen path.
                dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                if (!ForsiramXLSX)
                {
                    dlg.Filter = "Excel 2010|*.xlsx|Excel|*.xls";
                }
                else
                {
                    dlg.Filter = "Excel 2010|*.xlsx";
                }

                
                
                dlg.FilterIndex = 1;
                // Cancelling leaves the method with nothing saved and no prompt shown.
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        fileName = dlg.FileName;
                        book.Save(fileName);
                    }
                    catch (Exception exp)
                    {
                        ex = exp;

                        // The 6829 text is chosen by exact match on the exception message; any
                        // other failure shows the raw message. Both paths return before the open
                        // prompt.
                        if (ex.Message == "Failed to create storage file.")
                        {
                            PorukaDlg.PrikaziInfoPoruku(BazneFunkcije.dajTextPoruke("6829"));
                        }
                        else {
                            PorukaDlg.PrikaziGresku(ex.Message);
                        }
                        return;
                    }




                    // The question joins texts 4389 and 7157 with a newline, and only a Yes answer
                    // leads to opening the file.
                    openFile = PorukaDlg.PrikaziDialogPitanjeDaNe(BazneFunkcije.dajTextPoruke("4389") + "\n" + BazneFunkcije.dajTextPoruke("7157"), true);

                    if (openFile == DialogResult.Yes)
                    {
                        // A failure while opening the saved file is reported as text 625 followed
                        // by the exception message. The file already written stays where it was
                        // saved.
                        try
                        {

                            BibliotekaKlasa.EpAplUtilities.EpH_OtvoriDokument(fileName);
                        }
                        catch (Exception exp)
                        {
                            ex = exp;
                            PorukaDlg.PrikaziGresku(BazneFunkcije.dajTextPoruke("625")+"\n"+ex.Message);
                        }

                    }




                }
            }
        }

    }
}
