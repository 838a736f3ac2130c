/*
 * Exercises the grid-to-Excel exporters against a small bound item table and reads each produced
 * xlsx back with NPOI to check where titles, column headers, data, totals and print settings land.
 * Izvezi drives one EpH_ExcelExports instance through its start, total and stop events and checks
 * the returned flag against the stop event's cancel flag. KrozDijalog wraps that in a Dijalozi
 * scope that hands the save dialog a path and answers the open question, then loads and deletes
 * the file. Every grid sits on one form per test instance, which is shown on first use and
 * disposed in Dispose, where the files in the temp folder are removed too.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BazneKlase;
using BibliotekaKlasa;
using NPOI.SS.UserModel;
using SolreNo.UI.Stampa;
using Xunit;

namespace SolreNo.UI.Tests
{
    // Exporti grida u Excel (EpH_ExportToAny.EpH_ExcelExports, protokol A; staticki EpH_C1_Helper, protokol B)
    public class ExcelGridTestovi : IDisposable
    {
        /// <summary>
        /// Static so the constructor, Dispose and every helper agree on one folder; Dispose removes
        /// only its top-level files, which is why the test that needs the izvoz subfolder deletes
        /// that folder itself before running.
        /// </summary>
        static readonly string Folder = Path.Combine(Path.GetTempPath(), "SolreNo_excel");
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own form; every grid
        /// made by Grid is added to it and goes away when Dispose disposes the form.
        /// </summary>
        readonly Form forma = new Form { Text = "Pregled artikala" };

        public ExcelGridTestovi()
        {
            // Does nothing when the folder already exists, so tests running one after another
            // reuse it.
            Directory.CreateDirectory(Folder);
        }

        public void Dispose()
        {
            forma.Dispose();
            // Runs after the form is disposed, so no grid still refers to an exported file; files
            // a test already deleted are simply not listed.
            foreach (string f in Directory.GetFiles(Folder)) File.Delete(f);
        }

        // zaglavlje kolone sa komentarom, kao sto ga imaju gridovi aplikacije
        class ZaglavljeSaKomentarom : DataGridViewColumnHeaderCell, IEpDGV_ColumnHeaderCell
        {
            /// <summary>
            /// The first test fills this with a text that must come back as the cell comment on the
            /// exported Naziv header.
            /// </summary>
            public string EpKomentarKolone { get; set; }
            /// <summary>
            /// Never set by the tests in this file.
            /// </summary>
            public string EpAlternateHeaderText { get; set; }
        }

        /// <summary>
        /// Takes the first redova of three fixed rows, so 0 gives the five columns with no rows and
        /// anything above 3 still gives three. Aktivan is true for Hleb and Sir and false for
        /// Mleko, which drives the active/inactive sheet split; Tip is 1 only for Hleb, which makes
        /// Hleb the master row in the master-detail tests.
        /// </summary>
        static DataTable Tabela(int redova = 3)
        {
            var dt = new DataTable("Artikli");
            dt.Columns.Add("Sifra", typeof(int));
            dt.Columns.Add("Naziv", typeof(string));
            dt.Columns.Add("Iznos", typeof(decimal));
            dt.Columns.Add("Aktivan", typeof(bool));
            dt.Columns.Add("Tip", typeof(int));
            // The amounts read back from Excel as 55.5, 120 and 980.25, and their sum 55.5 + 120 +
            // 980.25 = 1155.75 is the value the first test puts into its totals grid.
            var podaci = new object[][] { new object[] { 1, "Hleb", 55.5m, true, 1 }, new object[] { 2, "Mleko", 120m, false, 2 }, new object[] { 3, "Sir", 980.25m, true, 2 } };
            foreach (var red in podaci.Take(redova)) dt.Rows.Add(red);
            return dt;
        }

        // grid na prikazanoj formi: tek tada ima kolone i redove
        DataGridView Grid(DataTable dt = null)
        {
            // Turning off the new-row placeholder keeps the row count equal to the table's rows,
            // which the LastRowNum checks depend on.
            var dgv = new DataGridView { DataSource = dt ?? Tabela(), AllowUserToAddRows = false };
            forma.Controls.Add(dgv);
            // Only the first call shows the form; later grids join the form that is already
            // visible, so a test can build several grids (main, totals, second sheet) that all get
            // rows.
            if (!forma.Visible) forma.Show();
            // Pumping the message queue lets the binding create columns and rows before they are
            // read below. The loop after it only touches columns that exist at this point, so
            // columns a test adds afterwards, such as the image column, need no DataPropertyName.
            Application.DoEvents();
            // Mono celijama vezanog grida ne daje tip kolone tabele (ValueType ostaje object), .NET daje
            foreach (DataGridViewRow r in dgv.Rows)
                foreach (DataGridViewCell c in r.Cells) c.ValueType = ((DataTable)dgv.DataSource).Columns[c.OwningColumn.DataPropertyName].DataType;
            // The returned grid stays owned by the form; callers only change its columns and cell
            // values.
            return dgv;
        }

        // protokol A: SetCurentExport, handler na EpH_StartExport (+ EpH_InitExportTotal), metoda, EpH_StopExport
        static EpH_StopExportEventArgs Izvezi(DataGridView dgv, Func<EpH_ExportToAny.EpH_ExcelExports, bool> metoda,
            Action<EpH_StartExportEventArgs> podesi = null, string putanja = "", DataGridView total = null, bool uspeh = true)
        {
            // A fresh exporter per call, so handlers from one export never see another. The start
            // handler first sets file name "Artikli", sheet "Lista" and one header row, then calls
            // podesi, so podesi can override any of them; the silent RAW test, for example,
            // replaces the file name with a full path.
            var x = new EpH_ExportToAny.EpH_ExcelExports();
            // putanja is the output folder, empty by default; ProveriIzvestaj expects the file
            // name "Artikli", not this title string, in row 4 unless told otherwise.
            x.SetCurentExport(EpH_ExportType.GridExport, "Test", dgv, putanja);
            EpH_StopExportEventArgs stop = null;
            x.EpH_StartExport += (s, e) =>
            {
                e.EpH_FILE_NAME = "Artikli";
                e.EpH_SHEET_NAME = "Lista";
                // ProveriIzvestaj expects this line in row 5; the line is appended, so the args
                // must arrive with a list already in place.
                e.EpH_REDOVI_ZAGLAVLJA.Add("Period: 2024");
                podesi?.Invoke(e);
            };
            // A null total, the default, means the export gets no totals grid; the first test
            // passes a one-row grid here.
            x.EpH_InitExportTotal += (s, e) => e.EpH_DGV = total;
            // Keeps the last stop args so the caller can read the final file name and error flags.
            x.EpH_StopExport += (s, e) => stop = e;
            // The method's result must equal uspeh, and the stop event must have fired by the time
            // it returns, or stop is still null on the next line.
            Assert.Equal(uspeh, metoda(x));
            // Success and cancel are tied: a successful export reports Cancel false, a failed one
            // Cancel true.
            Assert.Equal(!uspeh, stop.EpH_Cancel);
            return stop;
        }

        // izvoz kroz dijalog za snimanje (korisnik upisuje ime fajla), pa na pitanje "otvoriti?" odgovara zadatim dugmetom
        static ISheet[] KrozDijalog(DataGridView dgv, Func<EpH_ExportToAny.EpH_ExcelExports, bool> metoda, Action<EpH_StartExportEventArgs> podesi = null,
            string ime = null, string odgovor = "No")
        {
            // Without a name, a 32-digit hex Guid keeps files of different calls apart;
            // File.Delete on a missing file does nothing, so the export has to create the file
            // fresh.
            string fajl = Path.Combine(Folder, (ime ?? Guid.NewGuid().ToString("N")) + ".xlsx");
            File.Delete(fajl);
            // The scope gives the save dialog this path and answers the open question with
            // odgovor; the default "No" keeps the file from being opened.
            using (var d = new Dijalozi(fajl, odgovor))
            {
                var stop = Izvezi(dgv, metoda, podesi);
                // Shows the exporter took the path returned by the save dialog rather than the
                // name set in the start handler.
                Assert.Equal(fajl, stop.EpH_FILE_NAME);
                // The open question is the message text looked up by code 6915, prefixed with the
                // question kind.
                Assert.Contains("Pitanje: " + BazneFunkcije.dajTextPoruke("6915"), d.Poruke);
            }
            // Read only after the scope is disposed, when the export has finished.
            var listovi = Listovi(fajl);
            // Deleted right after loading; the sheets stay usable because the workbook was already
            // read from the closed stream.
            File.Delete(fajl);
            return listovi;
        }

        /// <summary>
        /// Returns every sheet in workbook order, so multi-sheet tests can compare sheet names by
        /// position; WorkbookFactory detects the file format from the stream.
        /// </summary>
        static ISheet[] Listovi(string fajl)
        {
            using (var fs = File.OpenRead(fajl))
            {
                var wb = WorkbookFactory.Create(fs);
                return Enumerable.Range(0, wb.NumberOfSheets).Select(wb.GetSheetAt).ToArray();
            }
        }

        /// <summary>
        /// A missing row or cell reads as an empty string, so an expected "" matches both absent
        /// cells and cells written empty, such as Mleko's false Aktivan. Numeric cells print
        /// without trailing zeros, e.g. 120m comes back as "120".
        /// </summary>
        static string T(ISheet s, int red, int kol)
        {
            return s.GetRow(red)?.GetCell(kol)?.ToString() ?? "";
        }

        /// <summary>
        /// Every call in this file passes 5 to cover all columns of the test table.
        /// </summary>
        static string[] Red(ISheet s, int red, int kolona = 4)
        {
            return Enumerable.Range(0, kolona).Select(k => T(s, red, k)).ToArray();
        }

        /// <summary>
        /// The column header row expected in every layout, in table column order.
        /// </summary>
        static readonly string[] Kolone = { "Sifra", "Naziv", "Iznos", "Aktivan", "Tip" };

        // zaglavlje dokumenta (firma, naslov, red zaglavlja), pa kolone od reda 7 i podaci od reda 8
        static void ProveriIzvestaj(ISheet s, string naslov = "Artikli")
        {
            // Rows 0 to 2 hold the company block, rows 3 and 6 are not checked; naslov differs
            // from "Artikli" only for the multi-sheet export, whose title is the sheet's own name.
            Assert.Equal("SolreNo d.o.o.", T(s, 0, 0));
            Assert.Equal("Bulevar oslobođenja 1", T(s, 1, 0));
            Assert.Equal("Novi Sad", T(s, 2, 0));
            Assert.Equal(naslov, T(s, 4, 0));
            Assert.Equal("Period: 2024", T(s, 5, 0));
            // Column headers sit in row 7, so the first data row is 8 and the third is 10.
            Assert.Equal(Kolone, Red(s, 7, 5));
        }

        [Fact]
        public void UNI_DGV_UTempFolder_ZaglavljeKomentarCekiranjeTotal()
        {
            var dgv = Grid();
            // Replacing the header cell keeps Value as the visible text and adds the comment
            // through the interface property.
            dgv.Columns["Naziv"].HeaderCell = new ZaglavljeSaKomentarom { Value = "Naziv", EpKomentarKolone = "Naziv artikla" };
            // A second grid with one row serves as the totals grid; it is placed on the same form.
            var total = Grid(Tabela(1));
            // Tags the Iznos column of the totals grid as decimal; the last assertion reads its
            // value back as a number.
            total.Columns["Iznos"].DefaultCellStyle.Tag = EpH_ExportToAnyTagState.Decimal;
            // 1155.75 is the sum of the three Iznos values of the main grid.
            total.Rows[0].Cells["Iznos"].Value = 1155.75m;

            // Writing straight to the temp folder skips the save dialog, so no Dijalozi scope is
            // needed.
            var stop = Izvezi(dgv, x => x.EpH_ExportExcel_UNI_DGV(), e => e.EpH_BezDialogaDirektnoUtempFolder = true, total: total);

            // The file lands in the temp path with a name starting "Artikli - ".
            Assert.StartsWith(Path.GetTempPath() + "Artikli - ", stop.EpH_FILE_NAME);
            var s = Listovi(stop.EpH_FILE_NAME).Single();
            File.Delete(stop.EpH_FILE_NAME);
            Assert.Equal("Lista", s.SheetName);
            ProveriIzvestaj(s);
            Assert.Equal("Naziv artikla", s.GetRow(7).GetCell(1).CellComment.String.String);
            // True booleans come back as a check mark.
            Assert.Equal(new[] { "1", "Hleb", "55.5", "✔", "1" }, Red(s, 8, 5));
            Assert.Equal(new[] { "3", "Sir", "980.25", "✔", "2" }, Red(s, 10, 5));
            // The amount stays a numeric cell, not text.
            Assert.Equal(CellType.Numeric, s.GetRow(10).GetCell(2).CellType);
            // Data fills rows 8 to 10, row 11 stays empty, then the totals row at 12 is labelled
            // "Total :" with the total under the Iznos column.
            Assert.Equal("Total :", T(s, 12, 0));
            Assert.Equal(1155.75, s.GetRow(12).GetCell(2).NumericCellValue);
        }

        // kolone sa zajednickim zaglavljem ("Artikal") i kolona slika: svaki red nosi svoju sliku
        [Fact]
        public void UNI_DGV_ZajednickoZaglavljeISlikeRedova()
        {
            var dgv = Grid();
            // With two header rows the part before the line break becomes a shared header in row 7
            // over both columns, while row 8 keeps the full header text.
            dgv.Columns["Naziv"].HeaderText = "Artikal\nNaziv";
            dgv.Columns["Iznos"].HeaderText = "Artikal\nIznos";
            // Added after Grid returns, so the type loop in Grid never sees this column.
            dgv.Columns.Add(new DataGridViewImageColumn { Name = "Slika" });
            // Every row gets its own small bitmap.
            foreach (DataGridViewRow r in dgv.Rows) r.Cells["Slika"].Value = new System.Drawing.Bitmap(4, 4);

            // Two header rows push every data row down by one: Hleb moves from row 8 to 9.
            var stop = Izvezi(dgv, x => x.EpH_ExportExcel_UNI_DGV(), e => { e.EpH_BezDialogaDirektnoUtempFolder = true; e.EpH_BrojRedovaZaglavlja = 2; });

            var s = Listovi(stop.EpH_FILE_NAME).Single();
            File.Delete(stop.EpH_FILE_NAME);
            Assert.Equal(new[] { "Artikal", "Artikal" }, new[] { T(s, 7, 1), T(s, 7, 2) });
            Assert.Equal(new[] { "Artikal\nNaziv", "Artikal\nIznos" }, new[] { T(s, 8, 1), T(s, 8, 2) });
            Assert.Equal("Hleb", T(s, 9, 1));
            // The image column is the sixth, index 5; its cell holds the bitmap's type name.
            Assert.Equal("System.Drawing.Bitmap", T(s, 9, 5));
        }

        [Fact]
        public void UNI_DGVXXX_DijalogPaPitanjeOtvaranja()
        {
            // Same layout as the standard export; Mleko is the second data row, row 9, with its
            // false Aktivan left empty.
            var s = KrozDijalog(Grid(), x => x.EpH_ExportExcel_UNI_DGVXXX()).Single();
            ProveriIzvestaj(s);
            Assert.Equal(new[] { "2", "Mleko", "120", "", "2" }, Red(s, 9, 5));
        }

        [Fact]
        public void UNI_DGV_Template_BezZaglavljaDokumenta()
        {
            // With this extra data the sheet starts with the column headers in row 0 and data from
            // row 1.
            var s = KrozDijalog(Grid(), x => x.EpH_ExportExcel_UNI_DGV_Template(), e => e.EpH_DODATNI_PODACI = new object[] { true }).Single();
            Assert.Equal(Kolone, Red(s, 0, 5));
            Assert.Equal(new[] { "1", "Hleb", "55.5", "✔", "1" }, Red(s, 1, 5));
            // LastRowNum 3 means exactly the three data rows below the header and no totals row.
            Assert.Equal(3, s.LastRowNum);
        }

        [Fact]
        public void C1Helper_UNI_DGV_StatickiKrozDijalog()
        {
            var dgv = Grid();
            string fajl = Path.Combine(Folder, "staticki.xlsx");
            File.Delete(fajl);
            // The static method has no grid of its own, so the start handler supplies it together
            // with the names and the header row.
            EpH_C1_Helper.EpH_C1_StartExportEventHandler start = (o, e) =>
            {
                e.DGV = dgv; e.FILE_NAME = "Artikli"; e.SHEET_NAME = "Lista"; e.REDOVI_ZAGLAVLJA.Add("Period: 2024");
            };
            bool stop = false;
            EpH_C1_Helper.EpH_C1_StopExportEventHandler kraj = (o, e) => stop = true;
            // The events are static, so the handlers are removed in finally; left attached, they
            // would fire in other tests.
            EpH_C1_Helper.EpH_ExportToExcel.EpOnEpH_C1_StartExport += start;
            EpH_C1_Helper.EpH_ExportToExcel.EpOnEpH_C1_StopExport += kraj;
            try
            {
                using (var d = new Dijalozi(fajl, "No"))
                {
                    Assert.True(EpH_C1_Helper.EpH_ExportToExcel.EpH_ExportExcel_UNI_DGV());
                    Assert.Contains("Pitanje: " + BazneFunkcije.dajTextPoruke("6915"), d.Poruke);
                }
            }
            finally
            {
                EpH_C1_Helper.EpH_ExportToExcel.EpOnEpH_C1_StartExport -= start;
                EpH_C1_Helper.EpH_ExportToExcel.EpOnEpH_C1_StopExport -= kraj;
            }
            // The stop event must have fired by the time the method returned.
            Assert.True(stop);
            var s = Listovi(fajl).Single();
            ProveriIzvestaj(s);
            // The third data row is in row 10, the same layout as the instance exporter.
            Assert.Equal(new[] { "3", "Sir", "980.25", "✔", "2" }, Red(s, 10, 5));
        }

        [Fact]
        public void RAW_Silent_SnimaNaZadatuPutanjuBezDijaloga()
        {
            string fajl = Path.Combine(Folder, "tiho.xlsx");
            File.Delete(fajl);
            // A null path: no dialog is expected, and an empty Poruke proves none was shown.
            using (var d = new Dijalozi(null))
            {
                // The silent variant saves to the full path given as the file name.
                var stop = Izvezi(Grid(), x => x.EpH_ExportExcel_UNI_DGV_RAW_Silent(), e => e.EpH_FILE_NAME = fajl);
                Assert.Equal(fajl, stop.EpH_FILE_NAME);
                Assert.Empty(d.Poruke);
            }
            var s = Listovi(fajl).Single();
            // RAW output has no document header: columns in row 0, data from row 1.
            Assert.Equal(Kolone, Red(s, 0, 5));
            Assert.Equal(new[] { "1", "Hleb", "55.5", "✔", "1" }, Red(s, 1, 5));
        }

        [Fact]
        public void RAW_DijalogPaOtvaranjeSnimljenog()
        {
            // korisnik trazi da se dokument otvori: na ovoj masini nema programa za njega, posao ipak uspeva
            var s = KrozDijalog(Grid(), x => x.EpH_ExportExcel_UNI_DGV_RAW(), odgovor: "Yes").Single();
            // RAW layout again; the third data row is row 3.
            Assert.Equal(Kolone, Red(s, 0, 5));
            Assert.Equal(new[] { "3", "Sir", "980.25", "✔", "2" }, Red(s, 3, 5));
        }

        [Fact]
        public void CUSTOM_ZaglavljePodnozjeIStampa()
        {
            var s = KrozDijalog(Grid(), x => x.EpH_ExportExcel_UNI_DGV_CUSTOM(), e =>
            {
                // These two lines take the place of the company block in rows 0 and 1.
                e.XCustomFormat.XCustomReportHeader.AddRange(new[] { "Kupac: Maxi", "PIB: 100" });
                // A footer range spanning columns 0 to 2 with the text checked below.
                e.XCustomFormat.XCustomReportFooterRange.Add(new EpH_ExcelRangeCustom_Data { ROW_FROM = 1, ROW_TO = 1, COLUMN_FROM = 0, COLUMN_TO = 2, RANGE_TEXT = "Potpis" });
                e.XCustomFormat.XPRINTER_SETTINGS.Landscape = true;
            }).Single();
            // posebno zaglavlje umesto podataka firme, pa naslov i redovi zaglavlja, kolone, podaci i podnozje posle totala
            Assert.Equal(new[] { "Kupac: Maxi", "PIB: 100", "", "Artikli", "Period: 2024" }, Enumerable.Range(0, 5).Select(r => T(s, r, 0)));
            // Columns land in row 6, one row earlier than the standard layout, since the custom
            // header uses two lines instead of three: rows 0 and 1 header, 2 empty, 3 title, 4
            // header line, 6 columns, 7 to 9 data.
            Assert.Equal(Kolone, Red(s, 6, 5));
            Assert.Equal(new[] { "3", "Sir", "980.25", "✔", "2" }, Red(s, 9, 5));
            // The footer with ROW_FROM 1 ends up in row 12, three rows below the last data row 9.
            Assert.Equal("Potpis", T(s, 12, 0));
            // Landscape set through the printer settings reaches the sheet's print setup.
            Assert.True(s.PrintSetup.Landscape);

            // bez posebnog zaglavlja: podaci firme, pa naslov iznad redova zaglavlja
            ProveriIzvestaj(KrozDijalog(Grid(), x => x.EpH_ExportExcel_UNI_DGV_CUSTOM()).Single());
        }

        [Fact]
        public void RAW_CUSTOM_PodesavanjaStampe()
        {
            var s = KrozDijalog(Grid(), x => x.EpH_ExportExcel_UNI_DGV_RAW_CUSTOM(), e =>
            {
                e.XCustomFormat.XPRINTER_SETTINGS.Landscape = true;
                // Both print settings are read back from PrintSetup.
                e.XCustomFormat.XPRINTER_SETTINGS.Copies = 3;
            }).Single();
            Assert.Equal(Kolone, Red(s, 0, 5));
            // Mleko is data row 2 of the RAW layout.
            Assert.Equal(new[] { "2", "Mleko", "120", "", "2" }, Red(s, 2, 5));
            Assert.True(s.PrintSetup.Landscape);
            Assert.Equal(3, s.PrintSetup.Copies);
        }

        object[] DvaGrida()
        {
            // The first element holds the grids, one per sheet, the second the sheet names,
            // matched by index; the second grid has one row. The grid passed as the main grid adds
            // no sheet of its own.
            return new object[] { new List<DataGridView> { Grid(), Grid(Tabela(1)) }, new List<string> { "Prvi", "Drugi" } };
        }

        [Fact]
        public void MultiSheet_ListPoGridu()
        {
            var l = KrozDijalog(Grid(), x => x.EpH_ExportExcel_UNI_DGV_MultiSheet(), e => e.EpH_DODATNI_PODACI = DvaGrida());
            // Sheet order follows the lists.
            Assert.Equal(new[] { "Prvi", "Drugi" }, l.Select(s => s.SheetName));
            // Each sheet uses its name as the title in row 4.
            ProveriIzvestaj(l[0], "Prvi");
            Assert.Equal(new[] { "3", "Sir", "980.25", "✔", "2" }, Red(l[0], 10, 5));
            Assert.Equal(new[] { "1", "Hleb", "55.5", "✔", "1" }, Red(l[1], 8, 5));
            // The one-row sheet ends at its only data row, 8.
            Assert.Equal(8, l[1].LastRowNum);
        }

        [Fact]
        public void MultiSheet_RAW_ListPoGridu()
        {
            var l = KrozDijalog(Grid(), x => x.EpH_ExportExcel_UNI_DGV_MultiSheet_RAW(), e => e.EpH_DODATNI_PODACI = DvaGrida());
            Assert.Equal(new[] { "Prvi", "Drugi" }, l.Select(s => s.SheetName));
            Assert.Equal(Kolone, Red(l[0], 0, 5));
            // RAW sheets start with the header in row 0, so LastRowNum equals the number of data
            // rows: 3 and 1.
            Assert.Equal(3, l[0].LastRowNum);
            Assert.Equal(new[] { "1", "Hleb", "55.5", "✔", "1" }, Red(l[1], 1, 5));
            Assert.Equal(1, l[1].LastRowNum);
        }

        // aktivni i neaktivni artikli na posebnim listovima: redovi (MSL) ili filter redova tabele (ROWFLT)
        static object[] AktivniNeaktivni(DataGridView dgv)
        {
            // The same object serves both split styles: SHEET_ROWS lists the grid rows for the
            // row-based exports, ROW_FILTER gives a DataView filter expression for the
            // filter-based ones. Hleb and Sir go to Aktivni, Mleko to Neaktivni.
            var redovi = dgv.Rows.Cast<DataGridViewRow>().ToList();
            // Both sheets share all grid columns.
            var lista = new EpH_MultiSheetList { SHEET_COLUMNS = dgv.Columns.Cast<DataGridViewColumn>().ToList() };
            lista.Add(new EpH_MultiSheetObject { SHEET_NAME = "Aktivni", ROW_FILTER = "Aktivan = true", SHEET_ROWS = redovi.Where(r => (bool)r.Cells["Aktivan"].Value).ToList() });
            lista.Add(new EpH_MultiSheetObject { SHEET_NAME = "Neaktivni", ROW_FILTER = "Aktivan = false", SHEET_ROWS = redovi.Where(r => !(bool)r.Cells["Aktivan"].Value).ToList() });
            return new object[] { lista, new List<string>() };
        }

        static void ProveriListove(ISheet[] l, int prviRed)
        {
            // prviRed is the first data row: 8 in the report layout, 1 in RAW. For 8, Aktivni has
            // its header at 7, Hleb at 8, Sir at 9 and ends at 9; Neaktivni has Mleko at 8 and
            // ends at 8.
            Assert.Equal(new[] { "Aktivni", "Neaktivni" }, l.Select(s => s.SheetName));
            Assert.Equal(Kolone, Red(l[0], prviRed - 1, 5));
            Assert.Equal(new[] { "Hleb", "Sir" }, new[] { T(l[0], prviRed, 1), T(l[0], prviRed + 1, 1) });
            Assert.Equal(prviRed + 1, l[0].LastRowNum);
            Assert.Equal(new[] { "2", "Mleko", "120", "", "2" }, Red(l[1], prviRed, 5));
            Assert.Equal(prviRed, l[1].LastRowNum);
        }

        [Fact]
        public void MSL_ListPoGrupiRedova()
        {
            var dgv = Grid();
            var l = KrozDijalog(dgv, x => x.EpH_ExportExcel_UNI_DGV_MSL(), e => e.EpH_DODATNI_PODACI = AktivniNeaktivni(dgv));
            // Only the first sheet's report header is checked.
            ProveriIzvestaj(l[0]);
            ProveriListove(l, 8);
        }

        [Fact]
        public void MSL_RedGrupeIzKoloneGrupisanja_PostajeNaslovGrupe()
        {
            var dgv = Grid();
            var l = KrozDijalog(dgv, x => x.EpH_ExportExcel_UNI_DGV_MSL(), e =>
            {
                e.EpH_DODATNI_PODACI = AktivniNeaktivni(dgv);
                // Rows are grouped by their Tip value.
                e.EpH_GROUP_ROW_ITEM_LIST = new EpH_DGV_GroupedRowsItemList { GROUPING_COLUMN_NAME = "Tip" };
                // Rows whose group value is 2 are written as group title rows built from Naziv and
                // the header text.
                e.EpH_GROUP_ROW_ITEM_LIST.Add(new EpH_DGV_GroupedRowItem { GROUP_INDEX = 2, GROUPED_COLUMN_NAME = "Naziv", HEADER_TEXT = "Grupa" });
            });
            // On Aktivni, Hleb (Tip 1) stays a data row at 8, while Sir (Tip 2) is written as
            // "Grupa : Sir" in the first column of row 9.
            Assert.Equal(new[] { "Hleb", "Grupa : Sir" }, new[] { T(l[0], 8, 1), T(l[0], 9, 0) });
        }

        [Fact]
        public void MSL_RAW_ListPoGrupiRedova()
        {
            var dgv = Grid();
            // RAW layout, so the first data row is 1.
            ProveriListove(KrozDijalog(dgv, x => x.EpH_ExportExcel_UNI_DGV_MSL_RAW(), e => e.EpH_DODATNI_PODACI = AktivniNeaktivni(dgv)), 1);
        }

        [Fact]
        public void MS_ROWFLT_ListPoFilteruTabele()
        {
            var dgv = Grid();
            // The filter-based export gives the same sheets and layout as the row-based one.
            var l = KrozDijalog(dgv, x => x.EpH_ExportExcel_UNI_DGV_MS_ROWFLT(), e => e.EpH_DODATNI_PODACI = AktivniNeaktivni(dgv));
            ProveriIzvestaj(l[0]);
            ProveriListove(l, 8);
        }

        [Fact]
        public void MS_ROWFLT_RAW_ListPoFilteruTabele()
        {
            var dgv = Grid();
            // RAW layout, first data row 1.
            ProveriListove(KrozDijalog(dgv, x => x.EpH_ExportExcel_UNI_DGV_MS_ROWFLT_RAW(), e => e.EpH_DODATNI_PODACI = AktivniNeaktivni(dgv)), 1);
        }

        // master red (Tip 1) i njegovi detalji (Tip 2): detalji nose samo kolone povezane sa detaljem, na nivou 1
        static object[] MasterDetalj(DataGridView dgv)
        {
            // One link copies Naziv into detail rows, with its own color; the Tip column goes in
            // as the second element to tell master rows from detail rows.
            var veze = new EpMasterDetailDGVColumnDataList { new EpMasterDetailDGVColumnData { XTableColumn = dgv.Columns["Naziv"], XDetailColumn = dgv.Columns["Naziv"], XDetailColumnColor = System.Drawing.Color.LightBlue } };
            return new object[] { veze, dgv.Columns["Tip"] };
        }

        static void ProveriMasterDetalj(ISheet s, int prviRed, bool nivoi)
        {
            // Tip is 1 only for Hleb, so Hleb is the full master row and Mleko and Sir follow as
            // detail rows showing only Naziv.
            Assert.Equal(Kolone, Red(s, prviRed - 1, 5));
            Assert.Equal(new[] { "1", "Hleb", "55.5", "✔", "1" }, Red(s, prviRed, 5));
            Assert.Equal(new[] { "", "Mleko", "", "", "" }, Red(s, prviRed + 1, 5));
            Assert.Equal(new[] { "", "Sir", "", "", "" }, Red(s, prviRed + 2, 5));
            // Detail rows sit one outline level down in the report layout and stay flat in RAW.
            Assert.Equal(nivoi ? 1 : 0, s.GetRow(prviRed + 1).OutlineLevel);
        }

        [Fact]
        public void MDC_MasterDetalj()
        {
            var dgv = Grid();
            var s = KrozDijalog(dgv, x => x.EpH_ExportExcel_UNI_DGV_MDC(), e => e.EpH_DODATNI_PODACI = MasterDetalj(dgv)).Single();
            ProveriIzvestaj(s);
            // Report layout: data starts at row 8 with outline levels.
            ProveriMasterDetalj(s, 8, true);
        }

        [Fact]
        public void MDC_RAW_MasterDetalj()
        {
            var dgv = Grid();
            // RAW layout: data starts at row 1 without outline levels.
            ProveriMasterDetalj(KrozDijalog(dgv, x => x.EpH_ExportExcel_UNI_DGV_MDC_RAW(), e => e.EpH_DODATNI_PODACI = MasterDetalj(dgv)).Single(), 1, false);
        }

        [Fact]
        public void IzlaznaPutanja_AutomatskoOtvaranjeUZadatiFolderKojiSePravi()
        {
            string folder = Path.Combine(Folder, "izvoz");
            // Removed first so the test proves the export creates a missing output folder.
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
            using (var d = new Dijalozi(null))
            {
                // The folder goes in as putanja; with automatic opening neither a save dialog nor
                // the open question appears.
                var stop = Izvezi(Grid(), x => x.EpH_ExportExcel_UNI_DGV(), e => e.EpH_OpenExcelAutomatically = true, folder);
                Assert.Empty(d.Poruke);
                Assert.True(Directory.Exists(folder));
                // Exactly one matching file exists; backslashes in the reported name are turned
                // into slashes to compare with the path GetFiles returns.
                Assert.Equal(Directory.GetFiles(folder, "Artikli - *.xlsx").Single(), stop.EpH_FILE_NAME.Replace('\\', '/'));
                ProveriIzvestaj(Listovi(stop.EpH_FILE_NAME).Single());
                File.Delete(stop.EpH_FILE_NAME);
            }
        }

        [Fact]
        public void IzlaznaPutanja_BezOtvaranjaSnimaKrozDijalogBezPitanja()
        {
            string fajl = Path.Combine(Folder, "bez_otvaranja.xlsx");
            File.Delete(fajl);
            using (var d = new Dijalozi(fajl))
            {
                // Skips the open question but still asks for the file through the save dialog.
                var stop = Izvezi(Grid(), x => x.EpH_ExportExcel_UNI_DGV(), e => e.EpH_BezOtvaranjaExportovanogDokumenta = true);
                Assert.Equal(fajl, stop.EpH_FILE_NAME);
                // "Save As" is the only message recorded.
                Assert.Equal(new[] { "Save As" }, d.Poruke);
            }
            // Standard layout, first data row 8.
            Assert.Equal(new[] { "1", "Hleb", "55.5", "✔", "1" }, Red(Listovi(fajl).Single(), 8, 5));
        }

        [Fact]
        public void PrazanGrid_SamoZaglavlje()
        {
            // Empty table: five columns and no rows.
            var stop = Izvezi(Grid(Tabela(0)), x => x.EpH_ExportExcel_UNI_DGV(), e => e.EpH_BezDialogaDirektnoUtempFolder = true);
            var s = Listovi(stop.EpH_FILE_NAME).Single();
            File.Delete(stop.EpH_FILE_NAME);
            ProveriIzvestaj(s);
            // The sheet ends at the column header row 7: no data rows and no totals row.
            Assert.Equal(7, s.LastRowNum);
        }

        [Fact]
        public void NeuspeloSnimanje_JavljaSeKrozStopExportIliPoruku()
        {
            // The message text with code 6829 is expected in both failure paths.
            string poruka = BazneFunkcije.dajTextPoruke("6829");
            using (var d = new Dijalozi(null))
            {
                // Saving into a folder that does not exist fails; the silent variant reports it
                // only through the stop args.
                var stop = Izvezi(Grid(), x => x.EpH_ExportExcel_UNI_DGV_RAW_Silent(), e => e.EpH_FILE_NAME = "/nepostojeci_folder/a.xlsx", uspeh: false);
                Assert.True(stop.EpH_Greska);
                Assert.Equal(poruka, stop.EpH_Poruka);
                Assert.Empty(d.Poruke);
            }
            // The save dialog returns a path under /proc, where files cannot be created on Linux,
            // and the following message box is answered with OK.
            using (var d = new Dijalozi("/proc/SolreNo_artikli.xlsx", "OK"))
            {
                var stop = Izvezi(Grid(), x => x.EpH_ExportExcel_UNI_DGV(), uspeh: false);
                // After the failure the stop args carry an empty file name.
                Assert.Equal("", stop.EpH_FILE_NAME);
                // The save dialog comes first, then the failure text as an information message.
                Assert.Equal(new[] { "Save As", "Informacija: " + poruka }, d.Poruke);
            }
            // grid se posle neuspelog izvoza po filteru vraca na svoje podatke
            var dgv = Grid();
            // Kept to show that the filter-based export, even when it fails, leaves the grid bound
            // to the same source object.
            object izvor = dgv.DataSource;
            using (new Dijalozi("/proc/SolreNo_artikli.xlsx", "OK"))
                Izvezi(dgv, x => x.EpH_ExportExcel_UNI_DGV_MS_ROWFLT_RAW(), e => e.EpH_DODATNI_PODACI = AktivniNeaktivni(dgv), uspeh: false);
            Assert.Same(izvor, dgv.DataSource);
        }
    }
}
