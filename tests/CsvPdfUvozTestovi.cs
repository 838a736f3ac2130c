/*
 * Exercises the grid export helpers (CSV, TXT, XML, PDF journal with QR code) and the Excel, CSV
 * and TXT import helpers end to end against real files in a temporary folder. Each test builds a
 * helper and calls SetCurentExport or SetCurentImport. It hooks the start event to supply the file
 * name, separator, extra data or column types, and hooks the stop event to capture the result. The
 * call that opens a file or message dialog runs inside a Dijalozi scope, which answers that
 * dialog. The shared fixtures are the Artikli table, the Grid wrapper and the Radna workbook
 * builder, while PdfSadrzaj reads the written PDF back into text lines and a bitmap.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using BibliotekaKlasa;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using SolreNo.UI.Stampa;
using Xunit;

namespace SolreNo.UI.Tests
{
    // Export grida u CSV, TXT, XML i PDF (zurnal POS racuna sa QR kodom) i uvoz Excel, CSV i TXT fajlova u DataTable.
    public class CsvPdfUvozTestovi : IDisposable
    {
        /// <summary>
        /// The GUID makes the folder unique per instance, and xUnit creates a new instance for
        /// every test, so each test starts with an empty folder; the assertion that the folder
        /// stays empty after failed exports depends on this.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "CsvPdfUvoz_" + Guid.NewGuid().ToString("N"));

        public CsvPdfUvozTestovi()
        {
            // Runs for every test instance before the folder is created, ahead of any export call.
            SolreNo.UI.Stubs.FontResolver.Postavi();
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // Cleanup errors are swallowed, so a file still held open cannot turn a passing test
            // into a failure.
            try { Directory.Delete(folder, true); } catch { }
        }

        #region Podaci

        /// <summary>
        /// Each call returns a fresh table, so a test that edits or appends rows cannot affect
        /// another test; the fourth column, napomena, is hidden by Grid, which is why exports are
        /// expected to contain only three columns.
        /// </summary>
        static DataTable Artikli()
        {
            var dt = new DataTable("Artikli");
            dt.Columns.Add("sifra", typeof(int));
            dt.Columns.Add("naziv", typeof(string));
            dt.Columns.Add("cena", typeof(decimal));
            dt.Columns.Add("napomena", typeof(string));
            dt.Rows.Add(1, "Hleb", 65.5m, "skriveno");
            dt.Rows.Add(2, "Mleko", 120m, "skriveno");
            return dt;
        }

        // Grid kakav forma izvestaja daje exportu: povezan na podatke, kolona "napomena" se ne prikazuje.
        static DataGridView Grid(object izvor, string clan = "")
        {
            // AllowUserToAddRows = false keeps the placeholder new row out of Rows. The grid is
            // never placed on a form, so it gets its own BindingContext; without one, setting
            // DataSource would generate no columns and the Columns lookups below would fail.
            var dgv = new DataGridView { AllowUserToAddRows = false, BindingContext = new BindingContext() };
            dgv.DataSource = izvor;
            dgv.DataMember = clan;
            // Only this header is changed: CSV and TXT output is expected to start with "Šifra",
            // so they use HeaderText, while the XML test expects "sifra", the table's column name.
            dgv.Columns["sifra"].HeaderText = "Šifra";
            dgv.Columns["napomena"].Visible = false;
            return dgv;
        }

        string Fajl(string ime) => Path.Combine(folder, ime);

        /// <summary>
        /// Writes each argument as one line and returns the full path, so tests can pass the result
        /// straight to the dialog answerer.
        /// </summary>
        string Csv(string ime, params string[] linije)
        {
            File.WriteAllLines(Fajl(ime), linije);
            return Fajl(ime);
        }

        /// <summary>
        /// Builds one sheet with a header row (Sifra, Naziv, Cena) and two data rows, with numbers
        /// stored as doubles; xlsx selects XSSF, otherwise HSSF produces the older .xls format.
        /// </summary>
        string Radna(string ime, bool xlsx)
        {
            IWorkbook wb = xlsx ? (IWorkbook)new XSSFWorkbook() : new HSSFWorkbook();
            var sh = wb.CreateSheet("Artikli");
            var zaglavlje = sh.CreateRow(0);
            zaglavlje.CreateCell(0).SetCellValue("Sifra");
            zaglavlje.CreateCell(1).SetCellValue("Naziv");
            zaglavlje.CreateCell(2).SetCellValue("Cena");
            var r = sh.CreateRow(1);
            r.CreateCell(0).SetCellValue(1); r.CreateCell(1).SetCellValue("Hleb"); r.CreateCell(2).SetCellValue(65.5);
            r = sh.CreateRow(2);
            r.CreateCell(0).SetCellValue(2); r.CreateCell(1).SetCellValue("Mleko"); r.CreateCell(2).SetCellValue(120);
            // The using closes the stream before the path is returned, so the import can open the
            // file.
            using (var fs = File.Create(Fajl(ime))) wb.Write(fs);
            return Fajl(ime);
        }

        /// <summary>
        /// The order matches the sheet and file columns: sifra, naziv, cena; every access creates a
        /// new list.
        /// </summary>
        static List<EpDataTypes> Tipovi => new List<EpDataTypes> { EpDataTypes.INT_32, EpDataTypes.STRING, EpDataTypes.DECIMAL };

        #endregion

        #region Export CSV, TXT, XML

        [Fact]
        public void CsvExport_UpisujeVidljiveKoloneSaZadatimSeparatorom()
        {
            var dt = Artikli();
            // This value contains the separator, a comma and quotes. The expected CSV wraps it in
            // quotes and doubles the inner quotes, so Mleko; 2,8% "Z" becomes "Mleko; 2,8% ""Z""".
            dt.Rows[1]["naziv"] = "Mleko; 2,8% \"Z\"";
            var x = new EpH_ExportToAny.EpH_CSVExports();
            x.SetCurentExport(EpH_ExportType.GridExport, "CSV", Grid(dt), folder);
            // The handler sets the separator to ";" for this export.
            x.EpH_StartExport += (s, e) => { e.EpH_FILE_NAME = "Artikli"; e.EpH_CSV_Separator = ";"; };
            EpH_StopExportEventArgs kraj = null;
            x.EpH_StopExport += (s, e) => kraj = e;

            bool ok;
            // The Dijalozi scope must exist before the export call, so its timer is already
            // running when the modal save dialog blocks the thread; disposing it stops the timer.
            using (new Dijalozi(Fajl("artikli.csv"))) ok = x.EpH_ExportCSV_UNI_DGV();

            Assert.True(ok);
            Assert.False(kraj.EpH_Cancel);
            // Expected numbers are 65.5 and 120, matching the decimal values 65.5m and 120m
            // written without trailing zeros.
            Assert.Equal(new[] { "Šifra;naziv;cena", "1;Hleb;65.5", "2;\"Mleko; 2,8% \"\"Z\"\"\";120" }, File.ReadAllLines(Fajl("artikli.csv")));
        }

        [Fact]
        public void TxtExport_UpisujeVidljiveKoloneIRedove()
        {
            var x = new EpH_ExportToAny.EpH_TxTExports();
            x.SetCurentExport(EpH_ExportType.GridExport, "TXT", Grid(Artikli()), folder);
            x.EpH_StartExport += (s, e) => e.EpH_FILE_NAME = "Artikli";

            bool ok;
            using (new Dijalozi(Fajl("artikli.txt"))) ok = x.EpH_ExportTxT_UNI_DGV();

            Assert.True(ok);
            Assert.Equal(new[] { "Šifra,naziv,cena", "1,Hleb,65.5", "2,Mleko,120" }, File.ReadAllLines(Fajl("artikli.txt")));
        }

        /// <summary>
        /// Four binding shapes: table, DataSet with DataMember "Artikli", DataView and
        /// BindingSource. The DataMember must match the table name for the DataSet case.
        /// </summary>
        public static IEnumerable<object[]> IzvoriGrida()
        {
            var ds = new DataSet(); ds.Tables.Add(Artikli());
            yield return new object[] { "tabela", Artikli(), "" };
            yield return new object[] { "dataset", ds, "Artikli" };
            yield return new object[] { "pogled", Artikli().DefaultView, "" };
            yield return new object[] { "bindingsource", new BindingSource(Artikli(), ""), "" };
        }

        [Theory]
        [MemberData(nameof(IzvoriGrida))]
        public void XmlExport_UpisujeVidljiveKoloneTabeleIzaGrida(string vrsta, object izvor, string clan)
        {
            // After binding, every row item is a DataRowView, so in each of the four cases a
            // second 2/Mleko/120 row is appended to the underlying table. The three expected rows
            // show the export reads the table behind the grid, duplicates included, and drops the
            // hidden column.
            var dgv = Grid(izvor, clan);
            ((DataRowView)dgv.Rows[0].DataBoundItem).Row.Table.Rows.Add(2, "Mleko", 120m, "drugi red istih vrednosti");
            var x = new EpH_ExportToAny.EpH_XmlExports();
            x.SetCurentExport(EpH_ExportType.GridExport, "XML", dgv, folder);
            x.EpH_StartExport += (s, e) => e.EpH_FILE_NAME = "Artikli";

            bool ok;
            using (new Dijalozi(Fajl(vrsta + ".xml"))) ok = x.EpH_ExportXml_UNI_DGV();

            Assert.True(ok);
            var ds = new DataSet();
            ds.ReadXml(Fajl(vrsta + ".xml"));
            var dt = ds.Tables[0];
            Assert.Equal(new[] { "sifra", "naziv", "cena" }, dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // ReadXml without a schema reads every value as text, so the comparison is on strings
            // such as "65.5".
            Assert.Equal(new[] { "1|Hleb|65.5", "2|Mleko|120", "2|Mleko|120" }, dt.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)));
        }

        /// <summary>
        /// Three refusal paths: no grid, a cancelled save dialog (Dijalozi with null clicks
        /// Cancel), and a grid with no data source. Poruke stays empty after the first call, so no
        /// dialog opened; it holds one entry after the second, the save dialog's title.
        /// </summary>
        [Fact]
        public void Export_BezGridaOtkazanDijalogIliGridBezPodataka_NistaNeUpisujeIJavljaPrekid()
        {
            var bezGrida = new EpH_ExportToAny.EpH_CSVExports();
            bezGrida.SetCurentExport(EpH_ExportType.GridExport, "CSV", null, folder);
            var otkazan = new EpH_ExportToAny.EpH_TxTExports();
            otkazan.SetCurentExport(EpH_ExportType.GridExport, "TXT", Grid(Artikli()), folder);
            var nepovezan = new EpH_ExportToAny.EpH_XmlExports();
            nepovezan.SetCurentExport(EpH_ExportType.GridExport, "XML", new DataGridView(), folder);
            otkazan.EpH_StartExport += (s, e) => e.EpH_FILE_NAME = "Artikli";
            nepovezan.EpH_StartExport += (s, e) => e.EpH_FILE_NAME = "Artikli";
            var prekidi = new List<bool>();
            bezGrida.EpH_StopExport += (s, e) => prekidi.Add(e.EpH_Cancel);
            otkazan.EpH_StopExport += (s, e) => prekidi.Add(e.EpH_Cancel);
            nepovezan.EpH_StopExport += (s, e) => prekidi.Add(e.EpH_Cancel);

            using (var d = new Dijalozi(null))
            {
                Assert.False(bezGrida.EpH_ExportCSV_UNI_DGV());
                Assert.Empty(d.Poruke);
                Assert.False(otkazan.EpH_ExportTxT_UNI_DGV());
                Assert.Single(d.Poruke);
            }
            using (new Dijalozi(Fajl("prazan.xml")))
                Assert.False(nepovezan.EpH_ExportXml_UNI_DGV());

            // Each helper raised its stop event exactly once, with EpH_Cancel set.
            Assert.Equal(new[] { true, true, true }, prekidi);
            // None of the three paths left a file behind.
            Assert.Empty(Directory.GetFiles(folder));
        }

        #endregion

        #region PDF zurnal i QR kod

        /// <summary>
        /// Five lines, each ending in CRLF; splitting on CRLF gives a sixth, empty element, which
        /// Take(5) drops before the comparison.
        /// </summary>
        const string Zurnal =
            "============ FISKALNI RAČUN ============\r\n" +
            "PIB:                           100000001\r\n" +
            "Hleb                              65,50\r\n" +
            "Ukupan iznos:                     65,50\r\n" +
            "======== KRAJ FISKALNOG RAČUNA =========\r\n";
        const string Url = "https://suf.purs.gov.rs/v/?vl=A1B2C3";

        /// <summary>
        /// Returns null when no barcode is found, which makes the equality assertions fail.
        /// </summary>
        static string Dekodiraj(Bitmap slika) => new ZXing.BarcodeReader().Decode(slika)?.Text;

        [Fact]
        public void PdfZurnal_UpisujeLinijeZurnalaIQrKodVerifikacije()
        {
            var x = new EpH_ExportToAny.EpH_PdfExports();
            x.SetCurentExport(EpH_ExportType.ExportToAnyFileType, "PDF", null, folder);
            // Element 0 is the journal text and element 1 is the text to encode in the QR code.
            x.EpH_StartExport += (s, e) => e.EpH_DODATNI_PODACI = new object[] { Zurnal, Url };
            EpH_StopExportEventArgs kraj = null;
            x.EpH_StopExport += (s, e) => kraj = e;

            bool ok;
            // The "No" answer declines the prompt to open the exported document, and the Contains
            // check confirms that prompt was shown.
            using (var d = new Dijalozi(Fajl("zurnal.pdf"), "No"))
            {
                ok = x.EpH_Export_PDF_Zurnal_PU();
                Assert.Contains(d.Poruke, p => p.Contains("otvorite exportovani dokument"));
            }

            Assert.True(ok);
            // The stop event carries the full path chosen in the save dialog.
            Assert.Equal(Fajl("zurnal.pdf"), kraj.EpH_FILE_NAME);
            var (tekst, qr) = PdfSadrzaj(Fajl("zurnal.pdf"));
            // Each journal line must come back as one text-show operation, in order.
            Assert.Equal(Zurnal.Split(new[] { "\r\n" }, StringSplitOptions.None).Take(5), tekst);
            Assert.Equal(Url, Dekodiraj(qr));
        }

        [Fact]
        public void PdfZurnal_BezZurnalaIliQrKoda_JavljaGreskuBezFajla()
        {
            var x = new EpH_ExportToAny.EpH_PdfExports();
            x.SetCurentExport(EpH_ExportType.ExportToAnyFileType, "PDF", null, folder);
            // The closure captures podaci, so changing it before each call makes the same handler
            // supply an empty array and then an array with only the journal.
            object[] podaci = null;
            x.EpH_StartExport += (s, e) => e.EpH_DODATNI_PODACI = podaci;
            var kraj = new List<EpH_StopExportEventArgs>();
            x.EpH_StopExport += (s, e) => kraj.Add(e);

            using (var d = new Dijalozi(Fajl("zurnal.pdf")))
            {
                podaci = new object[] { };
                Assert.False(x.EpH_Export_PDF_Zurnal_PU());
                podaci = new object[] { Zurnal };
                Assert.False(x.EpH_Export_PDF_Zurnal_PU());
                // Both incomplete inputs produce the same message.
                Assert.Equal(2, d.Poruke.Count(p => p.Contains("Nema podataka za eksport računa.")));
            }
            // Both failures set EpH_Greska and EpH_Cancel, and no PDF file is written.
            Assert.Equal(2, kraj.Count(k => k.EpH_Greska && k.EpH_Cancel));
            Assert.False(File.Exists(Fajl("zurnal.pdf")));
        }

        [Fact]
        public void QrKod_KaoBajtoviIKaoSlika_DekodiraSeUZadatiTekst()
        {
            var x = new EpH_ExportToAny.EpH_PdfExports();
            // The byte array must be an encoded image format that GDI+ can load from a stream.
            using (var izBajtova = new Bitmap(new MemoryStream(x.Get_QR_Code_AsByteArray(Url))))
                Assert.Equal(Url, Dekodiraj(izBajtova));
            using (var slika = new Bitmap(x.Get_QR_Code_AsImage(Url)))
                Assert.Equal(Url, Dekodiraj(slika));
        }

        // Linije teksta (glifovi iz Tj prevedeni ToUnicode mapom fonta) i QR slika sa prve strane PDF-a, procitani PDFsharp-om.
        static (List<string>, Bitmap) PdfSadrzaj(string putanja)
        {
            // Import mode gives direct access to the page's element dictionaries.
            using (var doc = PdfSharp.Pdf.IO.PdfReader.Open(putanja, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import))
            {
                // Each font's ToUnicode CMap is decompressed and its bfrange entries are expanded
                // into a glyph-to-character map. For example, <0003><0005><0041> maps 0003 to A,
                // 0004 to B and 0005 to C. Fonts without a ToUnicode CMap add no entries.
                var resursi = doc.Pages[0].Elements.GetDictionary("/Resources");
                var fontovi = resursi.Elements.GetDictionary("/Font");
                var glifovi = new Dictionary<string, string>();
                foreach (var ime in fontovi.Elements.Keys)
                {
                    var mapa = fontovi.Elements.GetDictionary(ime).Elements.GetDictionary("/ToUnicode");
                    string cmap = mapa == null ? "" : Raspakovano(mapa);
                    foreach (Match m in Regex.Matches(cmap, @"<([0-9A-Fa-f]{4})>\s*<([0-9A-Fa-f]{4})>\s*<([0-9A-Fa-f]{4})>"))
                        for (int g = Convert.ToInt32(m.Groups[1].Value, 16), u = Convert.ToInt32(m.Groups[3].Value, 16); g <= Convert.ToInt32(m.Groups[2].Value, 16); g++, u++)
                            glifovi[g.ToString("X4")] = ((char)u).ToString();
                }
                // All content streams of the page are decompressed and joined. Every Tj operand
                // then yields one line: a hex operand is split into 4-digit glyph codes looked up
                // in the map, and a literal operand has its backslash escapes removed.
                string sadrzaj = string.Concat(doc.Pages[0].Contents.Elements.Select(e => Raspakovano((PdfSharp.Pdf.PdfDictionary)((PdfSharp.Pdf.Advanced.PdfReference)e).Value)));
                // Tj sa heks glifovima (font sa ToUnicode) ili sa obicnim tekstom (ANSI font)
                var linije = Regex.Matches(sadrzaj, @"(?:<([0-9A-Fa-f\s]*)>|\(((?:[^()\\]|\\.)*)\))\s*Tj").Cast<Match>()
                    .Select(m => m.Groups[1].Success
                        ? string.Concat(Regex.Matches(Regex.Replace(m.Groups[1].Value, @"\s", ""), "....").Cast<Match>().Select(g => glifovi[g.Value.ToUpper()]))
                        : Regex.Replace(m.Groups[2].Value, @"\\(.)", "$1")).ToList();

                // The first XObject on the page is taken as the QR image.
                var slika = resursi.Elements.GetDictionary("/XObject").Elements.Values
                    .Select(e => (PdfSharp.Pdf.PdfDictionary)((PdfSharp.Pdf.Advanced.PdfReference)e).Value).First();
                // The decoded stream is read as 8-bit RGB, 3 bytes per pixel in row-major order
                // with no row padding.
                int sirina = slika.Elements.GetInteger("/Width"), visina = slika.Elements.GetInteger("/Height");
                slika.Stream.TryUnfilter();
                byte[] rgb = slika.Stream.Value;
                var bmp = new Bitmap(sirina, visina);
                for (int y = 0; y < visina; y++)
                    for (int x = 0; x < sirina; x++)
                    {
                        // For example, with a width of 10, pixel x = 2, y = 1 starts at byte (1 *
                        // 10 + 2) * 3 = 36.
                        int i = (y * sirina + x) * 3;
                        bmp.SetPixel(x, y, Color.FromArgb(rgb[i], rgb[i + 1], rgb[i + 2]));
                    }
                return (linije, bmp);
            }
        }

        /// <summary>
        /// TryUnfilter decodes the stream filters in place. ASCII decoding is enough because
        /// operators, hex strings and CMap syntax are ASCII.
        /// </summary>
        static string Raspakovano(PdfSharp.Pdf.PdfDictionary d)
        {
            d.Stream.TryUnfilter();
            return System.Text.Encoding.ASCII.GetString(d.Stream.Value);
        }

        #endregion

        #region Uvoz

        // Uvoz kako ga forma pokrece: fajl se bira u dijalogu, rezultat stize u EpH_StopImport.
        static EpH_StopImportEventArgs Uvezi(string fajl, Func<EpH_StopImportEventHandler, bool> pokreni)
        {
            // Stays null if the stop event is never raised.
            EpH_StopImportEventArgs kraj = null;
            // pokreni receives the capturing handler, subscribes it and starts the import while
            // the dialog answerer is active.
            using (new Dijalozi(fajl)) pokreni((s, e) => kraj = e);
            return kraj;
        }

        /// <summary>
        /// DBNull renders as an empty string, so a missing value shows up as a trailing "|", as in
        /// "2|Mleko|".
        /// </summary>
        static string[] Redovi(DataTable dt) => dt.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)).ToArray();
        /// <summary>
        /// Pairs each column name with its CLR type name, for example "cena:Decimal".
        /// </summary>
        static string[] Kolone(DataTable dt) => dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName + ":" + c.DataType.Name).ToArray();

        [Fact]
        public void ExcelUvoz_XlsxPrviRedZaImenaTipoviIzColumnsTypes()
        {
            var x = new EpH_ImportFromAny.EpH_ExcelImports();
            // With no grid, column types come only from EpH_COLUMNS_TYPES. The expected names are
            // lower-case even though the sheet headers are capitalized.
            x.SetCurentImport(EpH_ImportType.NONE, "Uvoz", null, folder);
            x.EpH_StartImport += (s, e) => e.EpH_COLUMNS_TYPES = Tipovi;

            var kraj = Uvezi(Radna("artikli.xlsx", true), k => { x.EpH_StopImport += k; return x.EpH_ImportFromExcel_UNI(); });

            Assert.False(kraj.EpH_Cancel);
            Assert.Equal(Fajl("artikli.xlsx"), kraj.EpH_FILE_NAME);
            Assert.Equal(new[] { "sifra:Int32", "naziv:String", "cena:Decimal" }, Kolone(kraj.EpH_DT));
            Assert.Equal(new[] { "1|Hleb|65.5", "2|Mleko|120" }, Redovi(kraj.EpH_DT));
        }

        [Fact]
        public void ExcelUvoz_XlsTipoviIzGrida()
        {
            var x = new EpH_ImportFromAny.EpH_ExcelImports();
            // A grid is supplied and no types are set through the start event; the expected types
            // match the grid table's columns.
            x.SetCurentImport(EpH_ImportType.NONE, "Uvoz", Grid(Artikli()), folder);

            var kraj = Uvezi(Radna("artikli.xls", false), k => { x.EpH_StopImport += k; return x.EpH_ImportFromExcel_UNI(); });

            Assert.False(kraj.EpH_Cancel);
            Assert.Equal(new[] { "sifra:Int32", "naziv:String", "cena:Decimal" }, Kolone(kraj.EpH_DT));
            Assert.Equal(new[] { "1|Hleb|65.5", "2|Mleko|120" }, Redovi(kraj.EpH_DT));
        }

        [Fact]
        public void CsvUvoz_PrviRedZaImenaKraciRedDopunjenPraznim()
        {
            var x = new EpH_ImportFromAny.EpH_CSVImports();
            x.SetCurentImport(EpH_ImportType.NONE, "Uvoz", null, folder);
            x.EpH_StartImport += (s, e) => e.EpH_COLUMNS_TYPES = Tipovi;
            // The header and one value are quoted, and the last line has only two fields; the
            // missing cena is expected to import as DBNull.
            string fajl = Csv("artikli.csv", "\"sifra\",\"naziv\",\"cena\"", "1,\"Hleb\",65.5", "2,Mleko");

            var kraj = Uvezi(fajl, k => { x.EpH_StopImport += k; return x.EpH_ImportFromCSV_UNI(); });

            Assert.False(kraj.EpH_Cancel);
            Assert.Equal(new[] { "sifra:Int32", "naziv:String", "cena:Decimal" }, Kolone(kraj.EpH_DT));
            Assert.Equal(new[] { "1|Hleb|65.5", "2|Mleko|" }, Redovi(kraj.EpH_DT));
        }

        [Fact]
        public void TxtUvoz_TipoviIzGrida()
        {
            var x = new EpH_ImportFromAny.EpH_TxTImports();
            x.SetCurentImport(EpH_ImportType.NONE, "Uvoz", Grid(Artikli()), folder);
            string fajl = Csv("artikli.txt", "sifra,naziv,cena", "1,Hleb,65.5", "2,Mleko,120");

            var kraj = Uvezi(fajl, k => { x.EpH_StopImport += k; return x.EpH_ImportFromTxT_UNI(); });

            Assert.False(kraj.EpH_Cancel);
            Assert.Equal(new[] { "sifra:Int32", "naziv:String", "cena:Decimal" }, Kolone(kraj.EpH_DT));
            Assert.Equal(new[] { "1|Hleb|65.5", "2|Mleko|120" }, Redovi(kraj.EpH_DT));
        }

        /// <summary>
        /// Three failing inputs: a cancelled open dialog, a .xlsx file that is plain text, and a
        /// data row with more cells than the header. Each must cancel with the same message and
        /// return an empty, non-null table.
        /// </summary>
        [Fact]
        public void Uvoz_OtkazanDijalogNeispravanFajlIliRedSaViseCelija_JavljaGresku()
        {
            var csv = new EpH_ImportFromAny.EpH_CSVImports();
            csv.SetCurentImport(EpH_ImportType.NONE, "Uvoz", null, folder);
            var excel = new EpH_ImportFromAny.EpH_ExcelImports();
            excel.SetCurentImport(EpH_ImportType.NONE, "Uvoz", null, folder);
            var txt = new EpH_ImportFromAny.EpH_TxTImports();
            txt.SetCurentImport(EpH_ImportType.NONE, "Uvoz", null, folder);
            // The extension claims Excel but the content is plain text.
            File.WriteAllText(Fajl("nije.xlsx"), "ovo nije Excel");

            var kraj = new[]
            {
                Uvezi(null, k => { csv.EpH_StopImport += k; return csv.EpH_ImportFromCSV_UNI(); }),
                Uvezi(Fajl("nije.xlsx"), k => { excel.EpH_StopImport += k; return excel.EpH_ImportFromExcel_UNI(); }),
                Uvezi(Csv("visak.txt", "sifra,naziv", "1,Hleb,65.5"), k => { txt.EpH_StopImport += k; return txt.EpH_ImportFromTxT_UNI(); }),
            };

            Assert.All(kraj, k =>
            {
                Assert.True(k.EpH_Cancel);
                Assert.Contains("Fajl za uvoz nije učitan.", k.EpH_Poruka);
                Assert.Equal(0, k.EpH_DT.Rows.Count);
            });
        }

        [Fact]
        public void ExcelUvozStariApi_TipoviIzDodatnihPodataka()
        {
            // This older entry point lives on the export helper and returns the table directly
            // instead of through a stop event.
            var x = new EpH_ExportToAny.EpH_ExcelExports();
            x.SetCurentExport(EpH_ExportType.GridExport, "Uvoz", null, folder);
            // Here the types come as System.Type values in the first element of
            // EpH_DODATNI_PODACI.
            x.EpH_StartExport += (s, e) => e.EpH_DODATNI_PODACI = new object[] { new List<Type> { typeof(int), typeof(string), typeof(decimal) } };
            string fajl = Radna("stari.xlsx", true);

            DataTable dt;
            using (new Dijalozi(fajl)) dt = x.EpH_ImportFromExcel();

            Assert.Equal(new[] { "sifra:Int32", "naziv:String", "cena:Decimal" }, Kolone(dt));
            Assert.Equal(new[] { "1|Hleb|65.5", "2|Mleko|120" }, Redovi(dt));
        }

        #endregion
    }
}
