/*
 * Exercises CreateExcelC1's static export methods from start to finish. Each test builds its input
 * in memory as DataTables, DataSets or an ExcelSheetsCollection of positioned cells, calls an
 * export inside a using block of Dijalozi, then reopens the written file with NPOI and checks
 * text, numbers, merges, fonts, fills, widths and panes. Input cells use 1-based DocumentRow and
 * DocumentCol, while NPOI reads are 0-based, so Celija(1,1) in Listovi is read back as T(s,0,0).
 * Messages are matched through Pita by message id. CreateExcelC1 holds static state (ForsiramXLSX,
 * events, PutanjaExporta), so handlers are detached in finally blocks and Dispose resets
 * ForsiramXLSX.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using BibliotekaKlasa.Kolekcije;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using SolreNo.UI.Stampa;
using Xunit;

namespace SolreNo.UI.Tests
{
    // CreateExcelC1 (protokol C): staticke metode primaju podatke kao parametre, snimaju preko SaveFileDialog-a
    // (ili bez njega) i pitaju/otvaraju; upisanu radnu knjigu citamo NPOI-jem.
    public class CreateExcelC1Testovi : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test and disposes it afterwards, so this resets the
        /// static flag that ForsiramXLSX_BiraXlsxUmestoXls sets and that ExportExcelOpenOffice is
        /// expected to switch on. Without the reset, the .xlsx-only choice would carry into later
        /// tests.
        /// </summary>
        public void Dispose()
        {
            CreateExcelC1.ForsiramXLSX = false;
        }

        #region uzorci i citanje

        /// <summary>
        /// Returns a path in a shared temp subfolder after deleting any earlier file with that
        /// name. File.Delete does nothing when the file is absent, so File.Exists and Citaj only
        /// succeed for a file written by the current run.
        /// </summary>
        static string Fajl(string ime)
        {
            string dir = Path.Combine(Path.GetTempPath(), "CreateExcelC1Testovi");
            Directory.CreateDirectory(dir);
            string f = Path.Combine(dir, ime);
            File.Delete(f);
            return f;
        }

        /// <summary>
        /// Five typed columns and three rows used as report details. The second row holds the only
        /// negative values (Iznos -45.25, Komada -1), which the red-font asserts look for.
        /// Kolicina_kolf carries three-decimal quantities such as 2.125.
        /// </summary>
        static DataTable Detalji()
        {
            var t = new DataTable("Artikli");
            t.Columns.Add("Naziv", typeof(string));
            t.Columns.Add("Iznos", typeof(decimal));
            t.Columns.Add("Kolicina_kolf", typeof(decimal));
            t.Columns.Add("Datum", typeof(DateTime));
            t.Columns.Add("Komada", typeof(int));
            t.Rows.Add("Hleb", 120.5m, 2.125m, new DateTime(2024, 3, 1), 3);
            t.Rows.Add("Mleko", -45.25m, 1m, new DateTime(2024, 3, 2), -1);
            t.Rows.Add("Sir", 999.99m, 0.5m, new DateTime(2024, 3, 3), 7);
            return t;
        }

        static DataTable Kolona(params object[] vrednosti)
        {
            var t = new DataTable();
            // The column type follows the first value, so Kolona(1074.24m) gives a decimal column
            // and Kolona(0) an int column; with no values it falls back to string. Each value
            // becomes one row, so Kolona("Naziv", "Iznos") is a two-row list of header texts, not
            // two columns.
            t.Columns.Add("Tekst", vrednosti.Length > 0 ? vrednosti[0].GetType() : typeof(string));
            foreach (object v in vrednosti) t.Rows.Add(v);
            return t;
        }

        /// <summary>
        /// Builds one positioned cell with 1-based row and column; the defaults give an unmerged
        /// plain String cell with no bold and no back color.
        /// </summary>
        static ExcelDocumentObject Celija(int red, int kol, object v, ExcelObjectType tip = ExcelObjectType.String, bool merge = false, bool bold = false, bool pozadina = false)
        {
            return new ExcelDocumentObject { DocumentRow = red, DocumentCol = kol, Value = v, TipObjekta = tip, DaLiMerge = merge, FontBold = bold, ImaBackColor = pozadina };
        }

        // list "Prodaja": naslov spojen preko kolona 1-3, zaglavlje i dva reda; list "Zbir": jedan red.
        // pomak: prazni redovi na vrhu (za zaglavlje preduzeca kad je isHeaderReport)
        static ExcelSheetsCollection Listovi(int pomak = 0)
        {
            var prodaja = new ExcelDocumentCollection { SheetName = "Prodaja" };
            prodaja.Add(Celija(1, 1, "Pregled prodaje", merge: true, bold: true));
            prodaja.Add(Celija(1, 2, "", merge: true));
            prodaja.Add(Celija(1, 3, "", merge: true));
            prodaja.Add(Celija(2, 1, "Artikal", ExcelObjectType.Detalj, bold: true, pozadina: true));
            prodaja.Add(Celija(2, 2, "Cena", ExcelObjectType.Detalj, bold: true, pozadina: true));
            prodaja.Add(Celija(2, 3, "Kolicina", ExcelObjectType.Detalj, bold: true, pozadina: true));
            prodaja.Add(Celija(3, 1, "Hleb"));
            prodaja.Add(Celija(3, 2, 120.5m, ExcelObjectType.Cena));
            prodaja.Add(Celija(3, 3, 2.125m, ExcelObjectType.Kolicina));
            prodaja.Add(Celija(4, 1, "Sir"));
            prodaja.Add(Celija(4, 2, 999.99m, ExcelObjectType.Cena));
            prodaja.Add(Celija(4, 3, 0.5m, ExcelObjectType.Kolicina));
            var zbir = new ExcelDocumentCollection { SheetName = "Zbir" };
            zbir.Add(Celija(1, 1, "Ukupno", bold: true));
            zbir.Add(Celija(1, 2, 1120.49m, ExcelObjectType.Cena));
            // Shifting only DocumentRow leaves blank rows on top. With pomak 3 the title moves
            // from row 1 to row 4, which NPOI reads back at index 3, below the header lines the
            // export writes into rows 0-2.
            foreach (var o in prodaja.Concat(zbir)) o.DocumentRow += pomak;
            return new ExcelSheetsCollection { prodaja, zbir };
        }

        static IWorkbook Citaj(string fajl)
        {
            // Checking existence first gives a readable failure instead of an exception from
            // File.OpenRead. WorkbookFactory picks HSSF or XSSF from the stream content, which
            // some tests check with IsType.
            Assert.True(File.Exists(fajl), "nema fajla " + fajl);
            using (var fs = File.OpenRead(fajl))
                return WorkbookFactory.Create(fs);
        }

        static ICell C(ISheet s, int r, int c)
        {
            // The null-conditional access gives null for a missing row as well as a missing cell,
            // so asserts can test for absence.
            return s.GetRow(r)?.GetCell(c);
        }

        static string T(ISheet s, int r, int c)
        {
            ICell c1 = C(s, r, c);
            if (c1 == null) return null;
            // Numeric cells are rendered with the invariant culture, so 2.125 reads as "2.125"
            // whatever the machine locale. Every other cell type goes through StringCellValue.
            return c1.CellType == CellType.Numeric ? c1.NumericCellValue.ToString(System.Globalization.CultureInfo.InvariantCulture) : c1.StringCellValue;
        }

        static double N(ISheet s, int r, int c)
        {
            // Unlike T, this throws NullReferenceException when the row or cell is missing, which
            // fails the test at that point.
            return C(s, r, c).NumericCellValue;
        }

        static bool Spojeno(ISheet s, int red, int odKol, int doKol)
        {
            // True only for a single-row region covering exactly odKol to doKol (0-based); a wider
            // or narrower region does not count.
            return s.MergedRegions.Any(m => m.FirstRow == red && m.LastRow == red && m.FirstColumn == odKol && m.LastColumn == doKol);
        }

        /// <summary>
        /// XSSF fonts carry their own RGB, while HSSF fonts refer to the workbook palette, so the
        /// .xls branch resolves the color through the HSSFWorkbook to an RGB triplet. The
        /// null-conditional passes a missing color through as null.
        /// </summary>
        static byte[] BojaFonta(IWorkbook wb, ICell c)
        {
            IFont f = c.CellStyle.GetFont(wb);
            if (f is XSSFFont xf) return xf.GetXSSFColor()?.RGB;
            return ((HSSFFont)f).GetHSSFColor((HSSFWorkbook)wb)?.GetTriplet();
        }

        static byte[] BojaPozadine(ICell c)
        {
            // The fill foreground color is the one Excel paints for a solid fill. The as-cast
            // below turns any color type other than XSSF or HSSF into null.
            IColor b = c.CellStyle.FillForegroundColorColor;
            if (b is XSSFColor xc) return xc.RGB;
            return (b as NPOI.HSSF.Util.HSSFColor)?.GetTriplet();
        }

        static bool Crveno(byte[] rgb)
        {
            // Requires an exact 255,0,0 match, so a darker red or a null color counts as not red.
            return rgb != null && rgb[0] == 255 && rgb[1] == 0 && rgb[2] == 0;
        }

        static bool Pita(Dijalozi d, string idPoruke)
        {
            // Looks up the text for the message id and checks whether any string in d.Poruke
            // contains it, so the asserts do not depend on that text.
            string tekst = BazneKlase.BazneFunkcije.dajTextPoruke(idPoruke);
            return d.Poruke.Any(p => p.Contains(tekst));
        }

        #endregion

        #region izvestaj iz tabela (Header, HeaderDetails, Details, Footer)

        // skraceni poziv (bez PitalicaStartuj): ne pita za otvaranje, javlja da je izvezeno
        [Fact]
        public void ExportExcel_IzvestajIzTabela_SaZbirom_PodzaglavljimaICrvenimNegativnim()
        {
            // Expected layout: header rows 0-2 with row 0 merged over columns 0-8, then the title
            // at 3, the subtitle table at 4, column names at 7, details at 8-10, the sum at 11 and
            // the footer table at 14. Kolona(0) and Kolona(2) pass detail row indexes 0 and 2. The
            // asserts expect row 0 (Hleb) in red and row 2 (Sir) in bold but not red.
            string f = Fajl("izvestaj.xlsx");
            var zbir = new DataSet();
            zbir.Tables.Add(Kolona(1074.24m));
            using (var d = new Dijalozi(f, "Yes"))
            {
                CreateExcelC1.ExportExcel("Promet artikala", true, Kolona("Period: mart 2024"), Kolona("Naziv", "Iznos", "Kolicina", "Datum", "Komada"),
                    Detalji(), Kolona("Sastavio: Petar"), zbir, true, Kolona(0), Kolona(2), "Promet");
                Assert.False(Pita(d, "6915"));
                Assert.True(Pita(d, "4389"));
            }

            ISheet s = Citaj(f).GetSheet("Promet");
            Assert.NotNull(s);
            // Row 0 is expected to hold the company name written above the report.
            Assert.Equal("SolreNo d.o.o.", T(s, 0, 0));
            Assert.True(Spojeno(s, 0, 0, 8));
            Assert.Equal("Promet artikala", T(s, 3, 0));
            Assert.Equal("Period: mart 2024", T(s, 4, 0));
            Assert.Equal("Naziv", T(s, 7, 0));
            Assert.Equal("Komada", T(s, 7, 4));
            Assert.Equal("Hleb", T(s, 8, 0));
            Assert.Equal(120.5, N(s, 8, 1));
            // The Kolicina_kolf column is expected to carry a three-decimal format, shown by the
            // "#0.000" string.
            Assert.Equal("#0.000", C(s, 8, 2).CellStyle.GetDataFormatString());
            Assert.True(Crveno(BojaFonta(s.Workbook, C(s, 8, 0))));       // podzaglavlje (red 0)
            Assert.True(Crveno(BojaFonta(s.Workbook, C(s, 9, 1))));       // negativan iznos
            Assert.False(Crveno(BojaFonta(s.Workbook, C(s, 10, 1))));     // podnozje (red 2), pozitivno
            Assert.True(C(s, 10, 0).CellStyle.GetFont(s.Workbook).IsBold);
            Assert.Equal(1074.24, N(s, 11, 0));
            Assert.Equal("Sastavio: Petar", T(s, 14, 0));
        }

        [Fact]
        public void ExportExcel_IzvestajIzTabela_PitalicaStartujPitaZaOtvaranje()
        {
            string f = Fajl("pitalica.xlsx");
            using (var d = new Dijalozi(f, "No"))
            {
                // The call has no title, header tables or sum, so the details are expected from
                // row 0. The trailing true is added here, and the message for 6915 is then
                // expected.
                CreateExcelC1.ExportExcel("", false, null, null, Detalji(), null, null, false, null, null, "Artikli", true);
                Assert.True(Pita(d, "6915"));
            }
            ISheet s = Citaj(f).GetSheet("Artikli");
            Assert.Equal("Hleb", T(s, 0, 0));
            Assert.Equal(-45.25, N(s, 1, 1));
            // The argument after the sum is false here, and the negative amount is expected
            // without the red font it gets in the first test, where that argument is true.
            Assert.False(Crveno(BojaFonta(s.Workbook, C(s, 1, 1))));
        }

        [Fact]
        public void ExportExcelOpen_PitaDaLiDaOtvoriIzvezeniIzvestaj()
        {
            string f = Fajl("open.xlsx");
            using (var d = new Dijalozi(f, "No"))
            {
                // Expected rows are title 0, column names 2 and details from 3. The negative Mleko
                // amount lands at row 4 and is expected in red.
                CreateExcelC1.ExportExcelOpen("Promet", false, null, Kolona("Naziv", "Iznos"), Detalji(), null, null, true, null, null, "Otvoren");
                Assert.True(Pita(d, "7157"));
            }
            ISheet s = Citaj(f).GetSheet("Otvoren");
            Assert.Equal("Promet", T(s, 0, 0));
            Assert.Equal("Naziv", T(s, 2, 0));
            Assert.Equal("Hleb", T(s, 3, 0));
            Assert.True(Crveno(BojaFonta(s.Workbook, C(s, 4, 1))));

            // bez redova detalja zbir ide ispod naziva kolona
            var zbir = new DataSet();
            zbir.Tables.Add(Kolona(1074.24m));
            f = Fajl("open_zbir.xlsx");
            using (new Dijalozi(f, "No"))
                CreateExcelC1.ExportExcelOpen("Promet", false, null, Kolona("Naziv", "Iznos"), Detalji().Clone(), null, zbir, true, null, null, "Otvoren");
            s = Citaj(f).GetSheet("Otvoren");
            Assert.Equal("Naziv", T(s, 2, 0));
            Assert.Equal(1074.24, N(s, 3, 0));
        }

        #endregion

        #region kolekcija listova (ExcelSheetsCollection)

        [Fact]
        public void ExportExcel_KolekcijaListova_VracaPutanjuSpajaCelijeIPrimenjujeMargine()
        {
            string f = Fajl("listovi.xls");
            var listovi = new List<int>();
            // Records each sheet index the event is raised for and sets Landscape and Handled. The
            // event is static, so the handler is detached in finally; otherwise it would also fire
            // in later tests.
            EpOnBeforeExportExcelEventHandler pre = e => { listovi.Add(e.Sheet); e.Landscape = true; e.Handled = true; };
            CreateExcelC1.EpOnBeforeExportExcel += pre;
            string putanja;
            try
            {
                using (var d = new Dijalozi(f, "Yes"))
                    putanja = CreateExcelC1.ExportExcel(Listovi(), false);
            }
            finally { CreateExcelC1.EpOnBeforeExportExcel -= pre; }

            Assert.Equal(f, putanja);
            IWorkbook wb = Citaj(f);
            // The .xls name from Fajl is expected to produce a binary HSSF workbook, and the event
            // to be raised once per sheet in order.
            Assert.IsType<HSSFWorkbook>(wb);
            Assert.Equal(new[] { 0, 1 }, listovi);
            ISheet s = wb.GetSheet("Prodaja");
            Assert.Equal("Pregled prodaje", T(s, 0, 0));
            Assert.True(Spojeno(s, 0, 0, 2));
            Assert.Equal("Artikal", T(s, 1, 0));
            Assert.Equal(999.99, N(s, 3, 1));
            Assert.True(s.PrintSetup.Landscape);
            Assert.Equal(1120.49, N(wb.GetSheet("Zbir"), 0, 1));
        }

        [Fact]
        public void ExportExcel_KolekcijaListova_SaPitanjemZaOtvaranje()
        {
            string f = Fajl("listovi_pitanje.xlsx");
            using (var d = new Dijalozi(f, "No"))
            {
                // The only change from the test above is the trailing true, and with it the
                // message for 6915 is expected.
                CreateExcelC1.ExportExcel(Listovi(), false, true);
                Assert.True(Pita(d, "6915"));
            }
            Assert.Equal("Hleb", T(Citaj(f).GetSheet("Prodaja"), 2, 0));
        }

        [Fact]
        public void ExportExcel_KolekcijaListova_SaSirinamaKolona()
        {
            string f = Fajl("sirine.xlsx");
            using (var d = new Dijalozi(f, "No"))
                CreateExcelC1.ExportExcel(Listovi(3), true, new List<int> { 40, 300, 40 });

            ISheet s = Citaj(f).GetSheet("Prodaja");
            Assert.Equal("SolreNo d.o.o.", T(s, 0, 0));
            Assert.Equal("Novi Sad", T(s, 2, 0));
            Assert.Equal("Pregled prodaje", T(s, 3, 0));
            Assert.True(Spojeno(s, 3, 0, 2));
            // GetColumnWidth is in 1/256 of a character width, and multiplying by 7 turns it into
            // pixels at about 7 pixels per character. The range 290-310 allows for rounding in
            // that conversion.
            Assert.InRange(s.GetColumnWidth(1) / 256.0 * 7, 290, 310);
            Assert.Equal("Hleb", T(s, 5, 0));
        }

        [Fact]
        public void ExportExcel_KolekcijaListova_ObojenoZaglavljePrekoEpOnFormatDataHeader()
        {
            string f = Fajl("boja.xlsx");
            var opsezi = new List<string>();
            // Records each reported range as row:from-to and sets XSetStyle. Only the merged title
            // (row 0, columns 0-2) is expected, so the header cells with ImaBackColor do not raise
            // this event.
            EpOnFormatDataHeaderEventHandler zaglavlje = e => { opsezi.Add(e.RowFrom + ":" + e.ColumnFrom + "-" + e.ColumnTo); e.XSetStyle = true; };
            CreateExcelC1.EpOnFormatDataHeader += zaglavlje;
            try
            {
                using (var d = new Dijalozi(f, "No"))
                    CreateExcelC1.ExportExcel(Listovi(), false, new List<int> { 40, 40, 40 }, Color.LightGreen);
            }
            finally { CreateExcelC1.EpOnFormatDataHeader -= zaglavlje; }

            Assert.Equal(new[] { "0:0-2" }, opsezi);
            ISheet s = Citaj(f).GetSheet("Prodaja");
            Assert.True(Spojeno(s, 0, 0, 2));
            // Color.LightGreen is 144,238,144, so the title fill is expected to be exactly the
            // color passed in.
            Assert.Equal(new byte[] { 144, 238, 144 }, BojaPozadine(C(s, 0, 0)));
            Assert.Equal(2.125, N(s, 2, 2));
        }

        [Fact]
        public void ExportExcel_KolekcijaListova_UTemplateSaZamrznutimKolonama()
        {
            // Only the template's file name is passed, so it has to sit in Templates under
            // Application.StartupPath. The finally block deletes it even if the export throws.
            string templates = Path.Combine(Application.StartupPath, "Templates");
            Directory.CreateDirectory(templates);
            string template = Path.Combine(templates, "SolreNo_sablon.xlsx");
            using (var wb = new XSSFWorkbook())
            {
                wb.CreateSheet("Prvi");
                wb.CreateSheet("Drugi");
                using (var fs = File.Create(template)) wb.Write(fs);
            }
            string f = Fajl("template.xlsx");
            try
            {
                using (var d = new Dijalozi(f, "No"))
                    CreateExcelC1.ExportExcel(Listovi(), false, new List<int> { 40, 40, 40 }, Color.LightGreen, "SolreNo_sablon.xlsx", 1, 0);
            }
            finally { File.Delete(template); }

            IWorkbook rez = Citaj(f);
            ISheet s = rez.GetSheetAt(0);
            // The export is expected to reuse the template's first sheet under the name Prodaja,
            // freeze one column (VerticalSplitPosition 1) and hide the second template sheet.
            Assert.Equal("Prodaja", s.SheetName);
            Assert.Equal("Pregled prodaje", T(s, 0, 0));
            Assert.True(Spojeno(s, 0, 0, 2));
            Assert.Equal(1, s.PaneInformation.VerticalSplitPosition);
            Assert.True(rez.IsSheetHidden(1));
        }

        [Fact]
        public void ExportExcelOpen_KolekcijaListova()
        {
            string f = Fajl("listovi_open.xlsx");
            using (var d = new Dijalozi(f, "No"))
            {
                CreateExcelC1.ExportExcelOpen(Listovi(), false);
                Assert.True(Pita(d, "7157"));
            }
            IWorkbook wb = Citaj(f);
            Assert.True(Spojeno(wb.GetSheet("Prodaja"), 0, 0, 2));
            Assert.Equal("Ukupno", T(wb.GetSheet("Zbir"), 0, 0));
        }

        [Fact]
        public void ExportExcelDirectTorraRelFix_SnimaBezDijalogaPodZadatimImenom()
        {
            string osnova = Fajl("torra");
            // The saved name gets a suffix after torra_, so outputs of earlier runs are deleted
            // first. That lets Single find exactly the file from this run.
            foreach (string stari in Directory.GetFiles(Path.GetDirectoryName(osnova), "torra_*")) File.Delete(stari);
            // Dijalozi gets no path here, and the export is expected to show no message at all.
            using (var d = new Dijalozi(null))
            {
                CreateExcelC1.ExportExcelDirectTorraRelFix(Listovi(), false, new List<int> { 40, 40, 40 }, osnova, 2);
                Assert.Empty(d.Poruke);
            }
            string f = Directory.GetFiles(Path.GetDirectoryName(osnova), "torra_*.xlsx").Single();
            ISheet s = Citaj(f).GetSheet("Prodaja");
            Assert.Equal("Sir", T(s, 3, 0));
            Assert.True(Spojeno(s, 0, 0, 2));
            // At 96 dpi one pixel is 15 twips, so 900 twips is 60 pixels, the value this width
            // conversion is rounded to.
            Assert.Equal(60, Math.Round(s.GetColumnWidth(2) / 256.0 * 7));   // od kolone "odakle" sirina 900 twipsa
        }

        // MergeovanaCelija: tekst moze biti i u sredini spojenog opsega; prazne celije sa DaLiMerge ga sire levo i desno,
        // a celija bez DaLiMerge ga prekida (svaka varijanta ima svoj algoritam)
        [Theory]
        [InlineData("osnovni")]
        [InlineData("sirine")]
        [InlineData("boja")]
        [InlineData("open")]
        public void KolekcijaListova_SpojeneCelijeOkoTeksta(string varijanta)
        {
            // Row 6 (read at index 5) adds two merge runs. Columns 1-3 have the text in the middle
            // cell, the unmerged "-" at column 4 breaks the run, and columns 5-6 have the text
            // first. Expected regions on that row are 0-2 and 4-5; with the title that makes
            // three.
            var listovi = Listovi();
            var prodaja = listovi[0];
            prodaja.Add(Celija(6, 1, "", merge: true));
            prodaja.Add(Celija(6, 2, "Napomena", merge: true));
            prodaja.Add(Celija(6, 3, "", merge: true));
            prodaja.Add(Celija(6, 4, "-"));
            prodaja.Add(Celija(6, 5, "Potpis", merge: true));
            prodaja.Add(Celija(6, 6, "", merge: true));
            string f = Fajl("spojene_" + varijanta + ".xlsx");
            var sirine = new List<int> { 40, 40, 40, 40, 40, 40 };
            using (var d = new Dijalozi(f, "No"))
            {
                if (varijanta == "osnovni") CreateExcelC1.ExportExcel(listovi, false);
                if (varijanta == "sirine") CreateExcelC1.ExportExcel(listovi, false, sirine);
                if (varijanta == "boja") CreateExcelC1.ExportExcel(listovi, false, sirine, Color.White);
                if (varijanta == "open") CreateExcelC1.ExportExcelOpen(listovi, false);
            }
            ISheet s = Citaj(f).GetSheet("Prodaja");
            // The text is expected in the cell where it was given (index 1), not moved to the left
            // edge of its region.
            Assert.Equal("Napomena", T(s, 5, 1));
            Assert.True(Spojeno(s, 5, 0, 2));
            Assert.True(Spojeno(s, 5, 4, 5));
            Assert.Equal(3, s.MergedRegions.Count);
        }

        #endregion

        #region tabele bez zaglavlja izvestaja (PlainDetailGrid, Sirovi, template, OpenOffice)

        [Fact]
        public void ExportExcelPlainDetailGrid_Tabela()
        {
            string f = Fajl("plain.xlsx");
            using (var d = new Dijalozi(f))
                CreateExcelC1.ExportExcelPlainDetailGrid(Detalji(), "Plain");

            ISheet s = Citaj(f).GetSheet("Plain");
            // With no header tables, the DataTable's own column names form row 0, Kolicina_kolf
            // included as written, and the data follows from row 1.
            Assert.Equal("Kolicina_kolf", T(s, 0, 2));
            Assert.Equal("Hleb", T(s, 1, 0));
            Assert.Equal(2.125, N(s, 1, 2));
            Assert.Equal(7, N(s, 3, 4));
        }

        [Fact]
        public void ExportExcelPlainDetailGrid_TabelaPodImenom_StartujNullPita()
        {
            string f = Fajl("plain_ime.xlsx");
            using (var d = new Dijalozi(f, "No"))
            {
                // With startuj null the message for 7157 is expected; the theory below expects it
                // neither for true nor for false.
                CreateExcelC1.ExportExcelPlainDetailGrid(Detalji(), "Artikli", "artikli", null);
                Assert.True(Pita(d, "7157"));
            }
            Assert.Equal("Mleko", T(Citaj(f).GetSheet("Artikli"), 2, 0));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ExportExcelPlainDetailGrid_StartujTrueIliFalse_NePita(bool startuj)
        {
            string f = Fajl("plain_startuj.xlsx");
            using (var d = new Dijalozi(f, "No"))
            {
                CreateExcelC1.ExportExcelPlainDetailGrid(Detalji(), "Artikli", "artikli", startuj);
                Assert.False(Pita(d, "7157"));
            }
            Assert.True(File.Exists(f));
        }

        static List<ColumnFormat> Formati()
        {
            return new List<ColumnFormat>
            {
                new ColumnFormat { naziv = "Artikal", velicina = 9, poravnanje = CreateExcelC1.Poravnanje.Levo, bojakolone = Color.White },
                new ColumnFormat { naziv = "Iznos", brojDecimala = 2, velicina = 9, imaFormulu = true, poravnanje = CreateExcelC1.Poravnanje.Desno, bojakolone = Color.White },
                new ColumnFormat { naziv = "Kolicina", brojDecimala = 3, velicina = 9, poravnanje = CreateExcelC1.Poravnanje.Desno, bojakolone = Color.White },
                new ColumnFormat { naziv = "Datum", velicina = 9, wrap = true, poravnanje = CreateExcelC1.Poravnanje.Sredina, bojakolone = Color.White },
                new ColumnFormat { naziv = "Komada", velicina = 9, poravnanje = CreateExcelC1.Poravnanje.Desno, bojakolone = Color.LightYellow },
            };
        }

        [Fact]
        public void ExportExcelPlainDetailGrid_SaZamenomZaglavljaIFormatimaKolona()
        {
            string f = Fajl("zamena.xlsx");
            // One-row table whose text is expected as a merged block above the column names, at
            // row 0, columns 1-2.
            var blokovi = new DataTable();
            blokovi.Columns.Add("Naziv", typeof(string));
            blokovi.Rows.Add("Vrednosti");
            using (var d = new Dijalozi(f))
            {
                CreateExcelC1.ExportExcelPlainDetailGrid(Detalji(), blokovi, 1, 2, 2, "Zamena", "zamena", true, Formati(), false);
                Assert.True(Pita(d, "3682"));
            }
            ISheet s = Citaj(f).GetSheet("Zamena");
            Assert.Equal("Vrednosti", T(s, 0, 1));
            Assert.True(Spojeno(s, 0, 1, 2));
            Assert.Equal("Kolicina", T(s, 1, 2));
            Assert.Equal("Hleb", T(s, 2, 0));
            // Formati sets imaFormulu on Iznos. Below the data rows at indexes 2-4 (Excel rows
            // 3-5), row 5 is expected to hold a SUM over column B of those rows.
            Assert.Equal("SUM(B3:B5)", C(s, 5, 1).CellFormula);
        }

        [Fact]
        public void ExportExcelPlainDetailGrid_UZadatFolderKaoXls_BezDijaloga()
        {
            string f = Fajl("direktno.xls");
            using (var d = new Dijalozi(null, "No"))
            {
                // Dijalozi gets no path here. The folder and "xls" are passed instead, and the
                // file is expected as direktno.xls in that folder, the same path Fajl returned.
                CreateExcelC1.ExportExcelPlainDetailGrid(Detalji(), null, 0, 0, 1, "Direktno", "direktno", false, Formati(), null, Path.GetDirectoryName(f), "xls");
                Assert.True(Pita(d, "7157"));
            }
            IWorkbook wb = Citaj(f);
            Assert.IsType<HSSFWorkbook>(wb);
            Assert.Equal("Artikal", T(wb.GetSheet("Direktno"), 0, 0));
        }

        [Fact]
        public void ExportExcelPlainDetailGrid_DataSetPoListovima()
        {
            string f = Fajl("dataset.xlsx");
            var ds = new DataSet();
            ds.Tables.Add(Detalji());
            var druga = Kolona("a", "b");
            druga.TableName = "Druga";
            ds.Tables.Add(druga);
            using (var d = new Dijalozi(f, "No"))
            {
                // Each DataSet table goes to its own sheet, named from the list in order. The
                // second table's Tekst header is in row 0, so "b" lands in row 2.
                CreateExcelC1.ExportExcelPlainDetailGrid(ds, new List<string> { "Artikli", "Slova" }, "dataset", null);
                Assert.True(Pita(d, "7157"));
            }
            IWorkbook wb = Citaj(f);
            ISheet s = wb.GetSheet("Artikli");
            Assert.Equal("Naziv", T(s, 0, 0));
            Assert.Equal("Hleb", T(s, 1, 0));
            Assert.True(Crveno(BojaFonta(wb, C(s, 2, 1))));
            Assert.Equal("b", T(wb.GetSheet("Slova"), 2, 0));
        }

        [Fact]
        public void SiroviExcelC12007_ZamrzavaRedoveIKolone()
        {
            string f = Fajl("sirovi.xlsx");
            using (var d = new Dijalozi(f, "No"))
            {
                // The two trailing 1s are expected back as a freeze of one row and one column.
                CreateExcelC1.SiroviExcelC12007("Sirovi", Kolona("Naziv", "Iznos", "Kolicina", "Datum", "Komada"), Detalji(), "Sirovi", true, 1, 1);
                Assert.True(Pita(d, "6915"));
            }
            ISheet s = Citaj(f).GetSheet("Sirovi");
            Assert.Equal("Naziv", T(s, 0, 0));
            Assert.Equal("Hleb", T(s, 1, 0));
            Assert.Equal(1, s.PaneInformation.HorizontalSplitPosition);
            Assert.Equal(1, s.PaneInformation.VerticalSplitPosition);
        }

        [Fact]
        public void ExportTemplatePlainDetailGrid_PopunjavaTemplate()
        {
            string template = Fajl("sablon_plain.xlsx");
            using (var wb = new XSSFWorkbook())
            {
                ICell logo = wb.CreateSheet("Sablon").CreateRow(0).CreateCell(0);
                logo.SetCellValue("Logo firme");
                logo.CellStyle = wb.CreateCellStyle();
                logo.CellStyle.SetFont(wb.CreateFont());
                logo.CellStyle.GetFont(wb).IsBold = true;
                using (var fs = File.Create(template)) wb.Write(fs);
            }
            // ispuna bez tipa, <patternFill/>, kako je pisu openpyxl i drugi: "bez ispune"
            using (var zip = new ZipArchive(File.Open(template, FileMode.Open), ZipArchiveMode.Update))
            {
                string stilovi;
                // The styles part is read into memory before its entry is deleted, then written
                // back whole into a newly created entry with the changed fill element.
                using (var r = new StreamReader(zip.GetEntry("xl/styles.xml").Open())) stilovi = r.ReadToEnd();
                zip.GetEntry("xl/styles.xml").Delete();
                using (var w = new StreamWriter(zip.CreateEntry("xl/styles.xml").Open()))
                    w.Write(stilovi.Replace("<patternFill patternType=\"none\"/>", "<patternFill/>"));
            }
            string f = Fajl("popunjen.xlsx");
            using (var d = new Dijalozi(f, "No"))
                CreateExcelC1.ExportTemplatePlainDetailGrid(Detalji(), "Popunjen", template, "popunjen", "Zaglavlje", 2, true, Formati(), false);

            ISheet s = Citaj(f).GetSheet("Popunjen");
            Assert.Equal("Logo firme", T(s, 0, 0));
            Assert.Equal("Hleb", T(s, 3, 0));
            Assert.Equal(999.99, N(s, 5, 1));
            Assert.Equal("#0.000", C(s, 3, 2).CellStyle.GetDataFormatString());
        }

        static DataSet SaKljucevima()
        {
            // Adds pk_Artikal and FK_Grupa after Komada. The OpenOffice test expects both to be
            // left out, leaving nothing at column 5.
            var ds = new DataSet();
            var t = Detalji();
            t.Columns.Add("pk_Artikal", typeof(int));
            t.Columns.Add("FK_Grupa", typeof(int));
            ds.Tables.Add(t);
            return ds;
        }

        [Fact]
        public void ExportExcelOpenOffice_BezKljucnihKolona_PostavljaPutanjuExporta()
        {
            string f = Fajl("openoffice.xlsx");
            C1ExcelConfigurationOverride rez;
            using (var d = new Dijalozi(f))
                rez = CreateExcelC1.ExportExcelOpenOffice(SaKljucevima(), "openoffice", false, true);

            Assert.Equal(C1ExcelConfigurationOverride.Override, rez);
            Assert.Equal(f, CreateExcelC1.PutanjaExporta);
            Assert.True(CreateExcelC1.ForsiramXLSX);
            ISheet s = Citaj(f).GetSheet("Artikli");
            Assert.Equal("Komada", T(s, 0, 4));
            Assert.Null(C(s, 0, 5));
            Assert.Equal("Sir", T(s, 3, 0));
        }

        [Fact]
        public void ExportExcelOpenOfficeDataSetOverride_BezKonfiguracije5198_NeIzvozi()
        {
            using (var d = new Dijalozi(null))
            {
                // Without a path, this overload is expected to return Default and show no message.
                Assert.Equal(C1ExcelConfigurationOverride.Default, CreateExcelC1.ExportExcelOpenOfficeDataSetOverride(SaKljucevima(), "x", false));
                Assert.Empty(d.Poruke);
            }
        }

        #endregion

        #region prazan sablon za uvoz

        [Fact]
        public void GenerateExcelVoidTableHeader_PrazanSablonSaZaglavljem()
        {
            string f = Fajl("sablon_uvoz.xlsx");
            // Clone keeps only the columns, so the template gets a header row and no data.
            var t = Detalji().Clone();
            bool ok;
            using (var d = new Dijalozi(f))
                ok = CreateExcelC1.GenerateExcelVoidTableHeader(t, "sablon_uvoz", GenerateExcelVoidTableHeaderStatus.SaveDialogOpenFile, 3);

            Assert.True(ok);
            ISheet s = Citaj(f).GetSheet("Artikli");
            Assert.Equal("Naziv", T(s, 0, 0));
            Assert.Equal("Komada", T(s, 0, 4));
            Assert.Equal("@", C(s, 3, 0).CellStyle.GetDataFormatString());
            Assert.Null(s.GetRow(4));
        }

        [Fact]
        public void GenerateExcelVoidTableHeader_ZaMail_BezOutlookaJaviIObrise()
        {
            string folder = Path.Combine(Application.StartupPath, "EpDownload");
            Directory.CreateDirectory(folder);
            string f = Path.Combine(folder, "SolreNo_mail.xls");
            string zaglavlje = null;
            bool ok;
            // PriPoruci reads the file while the message is shown, because the file is expected to
            // be gone once the call returns. The captured header at (0,1) shows the file was
            // written with column names first.
            using (var d = new Dijalozi(null) { PriPoruci = p => zaglavlje = T(Citaj(f).GetSheetAt(0), 0, 1) })
            {
                ok = CreateExcelC1.GenerateExcelVoidTableHeader(Detalji().Clone(), "SolreNo_mail", GenerateExcelVoidTableHeaderStatus.GenerateForMail, 2);
                Assert.True(Pita(d, "6934"));
            }
            Assert.True(ok);
            Assert.Equal("Iznos", zaglavlje);
            Assert.False(File.Exists(f));
        }

        #endregion

        #region ForsiramXLSX

        // ForsiramXLSX = true: dijalog nudi samo .xlsx, pa korisnik koji bira "Excel" (.xls) ipak dobija .xlsx
        [Theory]
        [InlineData(false, ".xls")]
        [InlineData(true, ".xlsx")]
        public void ForsiramXLSX_BiraXlsxUmestoXls(bool forsiram, string ekstenzija)
        {
            CreateExcelC1.ForsiramXLSX = forsiram;
            string f = Fajl("forsiram");
            // Fajl is given no extension, so every forsiram* file from earlier runs is removed.
            // Single then finds the one file, with whatever extension the export chose.
            foreach (string stari in Directory.GetFiles(Path.GetDirectoryName(f), "forsiram*")) File.Delete(stari);
            using (var d = new Dijalozi(f, "No") { TipFajla = "Excel" })
            {
                CreateExcelC1.ExportExcelPlainDetailGrid(new DataSet { Tables = { Detalji() } }, new List<string> { "A" }, "forsiram", false);
                // With ForsiramXLSX on, "Excel" is expected to be missing from the offered types,
                // and the file to be saved as .xlsx even though TipFajla asked for "Excel".
                Assert.Equal(!forsiram, d.TipoviFajla.Contains("Excel"));
            }
            string snimljen = Directory.GetFiles(Path.GetDirectoryName(f), "forsiram*").Single();
            Assert.Equal(ekstenzija, Path.GetExtension(snimljen));
            Assert.Equal("Hleb", T(Citaj(snimljen).GetSheet("A"), 1, 0));
        }

        #endregion
    }
}
