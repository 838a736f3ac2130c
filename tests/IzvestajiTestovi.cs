/*
 * Checks the named report exports: protocol B calls static methods of
 * EpH_C1_Helper.EpH_ExportToExcel, aliased here as B, which take their data from static start
 * events, and protocol A calls instance methods of EpH_ExcelExports. IzvozB and IzvozA attach the
 * handlers, run the export inside a Dijalozi scope that supplies the save path and answers "Yes"
 * to the open question, require success with no error message, then load the written file as an
 * XSSFWorkbook. Data builders return small tables, bound grids that need no form, and data sets.
 * Cells are checked at fixed positions or found by their text with Red.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BibliotekaKlasa;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using SolreNo.UI.Stampa;
using Xunit;
using B = SolreNo.UI.Stampa.EpH_C1_Helper;

namespace SolreNo.UI.Tests
{
    // Imenovani izvestaji u Excel: protokol A (EpH_ExcelExports) i protokol B (staticki EpH_C1_Helper.EpH_ExportToExcel).
    public class IzvestajiTestovi
    {
        /// <summary>
        /// A folder of its own; nothing here empties it, and NoviFajl deletes a file only right
        /// before it is written again.
        /// </summary>
        static readonly string Folder = Path.Combine(Path.GetTempPath(), "SolreNo_izvestaji");

        #region Podaci

        // Tabela stavki: sifra (int), naziv (string), kolicina i iznos (decimal).
        static DataTable Stavke(string ime = "Stavke")
        {
            // The name becomes the table name; Skup calls this once per sheet, and the receipt
            // test uses a copy named "Total" as its totals grid. 345.00m reads back from Excel as
            // 345.
            var dt = new DataTable(ime);
            dt.Columns.Add("Sifra", typeof(int));
            dt.Columns.Add("Naziv", typeof(string));
            dt.Columns.Add("Kolicina", typeof(decimal));
            dt.Columns.Add("Iznos", typeof(decimal));
            dt.Rows.Add(101, "Hleb", 2m, 120.50m);
            dt.Rows.Add(102, "Mleko", 3m, 345.00m);
            return dt;
        }

        // Grid vezan za tabelu (kao na formi pozivaoca).
        static DataGridView Grid(DataTable dt)
        {
            // Giving the grid a BindingContext lets it bind and create rows without being placed
            // on a form.
            var dgv = new DataGridView { BindingContext = new BindingContext(), AllowUserToAddRows = false };
            // Assigned after the binding context exists, so the rows are there for the loop below.
            dgv.DataSource = dt;
            // Mono: celija vezanog grida ima ValueType object; na .NET-u je to tip kolone, kao ovde
            foreach (DataGridViewRow r in dgv.Rows)
                foreach (DataGridViewCell c in r.Cells)
                    c.ValueType = c.OwningColumn.ValueType;
            // Callers dispose the grid with using.
            return dgv;
        }

        // Skup tabela sa istim kolonama (jedna po listu izvestaja).
        static DataSet Skup(params string[] imena)
        {
            // Every table has the same four columns and the same two rows.
            var ds = new DataSet();
            foreach (var ime in imena) ds.Tables.Add(Stavke(ime));
            return ds;
        }

        // Redovi POPDV pregleda: red grupe (grouping 100, poreska stopa) pa redovi dokumenata (grouping 0).
        static DataTable PopdvStavke()
        {
            // Row 1 is the group row with zero amounts and no document number; rows 2 and 3 are
            // documents with bases 1000 and 500 and taxes 200 and 100. The columns fk_st_645 and
            // Naziv_Fk_St_647 match the static item lists the preview test loads with the same
            // numbers.
            var dt = new DataTable("POPDV");
            dt.Columns.Add("Pk_Id", typeof(int));
            dt.Columns.Add("grouping", typeof(int));
            dt.Columns.Add("fk_st_645", typeof(int));
            dt.Columns.Add("naziv_fk_st_645", typeof(string));
            dt.Columns.Add("Naziv_Fk_St_647", typeof(string));
            dt.Columns.Add("TipUnosa", typeof(int));
            dt.Columns.Add("Datum", typeof(DateTime));
            dt.Columns.Add("sifra_OrgJed", typeof(string));
            dt.Columns.Add("naziv_OrgJed", typeof(string));
            dt.Columns.Add("sifra_id_Fk_St_28_2", typeof(string));
            dt.Columns.Add("naziv_id_Fk_St_28_2", typeof(string));
            dt.Columns.Add("broj_Racuna", typeof(string));
            dt.Columns.Add("Vrsta_Dokumenta_naziv", typeof(string));
            dt.Columns.Add("OS_Osnovica", typeof(decimal));
            dt.Columns.Add("OS_PDV", typeof(decimal));
            var d = new DateTime(2024, 3, 15);
            dt.Rows.Add(1, 100, 64501, "Opšta stopa 20%", "Sa PDV-om", 1, d, "01", "Centrala", "101", "Kupac d.o.o.", "", "", 0m, 0m);
            dt.Rows.Add(2, 0, 64501, "Opšta stopa 20%", "Sa PDV-om", 1, d, "01", "Centrala", "101", "Kupac d.o.o.", "R-1/24", "Račun", 1000m, 200m);
            dt.Rows.Add(3, 0, 64501, "Opšta stopa 20%", "Sa PDV-om", 2, d, "01", "Centrala", "102", "Drugi kupac", "R-2/24", "Račun", 500m, 100m);
            return dt;
        }

        /// <summary>
        /// Numbered texts "Red zaglavlja 1" to n let a test see exactly which header line landed in
        /// which sheet row.
        /// </summary>
        static List<string> Zaglavlje(int n) => Enumerable.Range(1, n).Select(i => "Red zaglavlja " + i).ToList();

        #endregion

        #region Pozivi

        // Protokol B: handler popuni argumente, metoda trazi fajl (SaveFileDialog) i pita da li da ga otvori.
        static IWorkbook IzvozB(string ime, Func<bool> metoda, Action<B.EpH_C1_StartExportEventArgs> popuni, out List<string> poruke)
        {
            // Each export gets a clean file path, and the stop counter must end at exactly one.
            string fajl = NoviFajl(ime);
            int stop = 0;
            B.EpH_C1_StartExportEventHandler start = (s, e) => popuni(e);
            B.EpH_C1_StopExportEventHandler kraj = (s, e) => stop++;
            // The events are static, so the handlers come off in finally even when the method
            // throws; left attached, they would run in later tests.
            B.EpH_ExportToExcel.EpOnEpH_C1_StartExport += start;
            B.EpH_ExportToExcel.EpOnEpH_C1_StopExport += kraj;
            bool ok;
            try
            {
                // "Yes" answers the open question; the export must still succeed.
                using (var d = new Dijalozi(fajl, "Yes"))
                {
                    ok = metoda();
                    // Copied before the scope is disposed.
                    poruke = d.Poruke;
                }
            }
            finally
            {
                B.EpH_ExportToExcel.EpOnEpH_C1_StartExport -= start;
                B.EpH_ExportToExcel.EpOnEpH_C1_StopExport -= kraj;
            }
            // On failure the recorded messages become the assertion text.
            Assert.True(ok, string.Join(" | ", poruke));
            Assert.Equal(1, stop);
            // Any message starting with "Greška" fails the test even when the method returned
            // true.
            Assert.DoesNotContain(poruke, p => p.StartsWith("Greška"));
            return Otvori(fajl);
        }

        // Protokol A: exporter sa gridom, handler popuni argumente, metoda trazi fajl i pita da li da ga otvori.
        static IWorkbook IzvozA(string ime, DataGridView dgv, Func<EpH_ExportToAny.EpH_ExcelExports, bool> metoda,
            Action<EpH_StartExportEventArgs> popuni, DataGridView total = null)
        {
            // The grid may be null, as for the production order, which takes only a data set; ime
            // serves as the title and Folder as the output path.
            string fajl = NoviFajl(ime);
            var x = new EpH_ExportToAny.EpH_ExcelExports();
            x.SetCurentExport(EpH_ExportType.GridExport, ime, dgv, Folder);
            EpH_StopExportEventArgs stop = null;
            // The handler alone fills the args; unlike the grid tests, nothing is preset.
            x.EpH_StartExport += (s, e) => popuni(e);
            x.EpH_StopExport += (s, e) => stop = e;
            // A null total means no totals grid.
            x.EpH_InitExportTotal += (s, e) => e.EpH_DGV = total;
            bool ok;
            List<string> poruke;
            using (var d = new Dijalozi(fajl, "Yes"))
            {
                ok = metoda(x);
                poruke = d.Poruke;
            }
            Assert.True(ok, string.Join(" | ", poruke));
            Assert.DoesNotContain(poruke, p => p.StartsWith("Greška"));
            // Unlike IzvozB, this requires the open question to have been asked.
            Assert.Contains(poruke, p => p.StartsWith("Pitanje"));
            Assert.False(stop.EpH_Cancel);
            // The stop args report the path returned by the save dialog.
            Assert.Equal(fajl, stop.EpH_FILE_NAME);
            return Otvori(fajl);
        }

        static string NoviFajl(string ime)
        {
            // Created on every call because no constructor does it in this class.
            Directory.CreateDirectory(Folder);
            string fajl = Path.Combine(Folder, ime + ".xlsx");
            // Removing a leftover file makes the existence check in Otvori prove a fresh write.
            File.Delete(fajl);
            return fajl;
        }

        static IWorkbook Otvori(string fajl)
        {
            // The path is the assertion message when the file is missing.
            Assert.True(File.Exists(fajl), fajl);
            // The workbook is read in full, so it stays usable after the stream closes.
            using (var fs = File.OpenRead(fajl))
                return new XSSFWorkbook(fs);
        }

        /// <summary>
        /// Null for a missing row or cell.
        /// </summary>
        static ICell Celija(ISheet s, int red, int kol) => s.GetRow(red)?.GetCell(kol);
        /// <summary>
        /// Unlike the grid tests, a missing cell gives null here, not an empty string.
        /// </summary>
        static string Tekst(ISheet s, int red, int kol) => Celija(s, red, kol)?.ToString();
        /// <summary>
        /// Expects the cell to exist and hold a number.
        /// </summary>
        static double Broj(ISheet s, int red, int kol) => Celija(s, red, kol).NumericCellValue;

        // Redovi lista u kojima se pojavljuje tekst (za proveru gde je izvestaj stavio podatak).
        static int Red(ISheet s, string tekst)
        {
            // Scans rows from first to last and returns the first one with a string cell equal to
            // the text; numeric cells never match. Returns -1 when nothing matches, which one test
            // uses to prove a customer is absent from a sheet.
            for (int r = s.FirstRowNum; r <= s.LastRowNum; r++)
                if (s.GetRow(r) != null && s.GetRow(r).Cells.Any(c => c.CellType == CellType.String && c.StringCellValue == tekst))
                    return r;
            return -1;
        }

        #endregion

        #region Protokol B

        // Tabelarni izvestaji: preduzece iz Setuj u redovima 0-2, naslov u redu 4, redovi zaglavlja ispod njega,
        // zaglavlje kolona u redu "kolone", pa redovi podataka (iz grida ili iz tabele).
        [Theory]
        [InlineData("EpH_PregledIsporuka_LP", 4, 9, false)]
        [InlineData("EpPregledOtkljucanihDokumenata_CI", 5, 10, false)]
        [InlineData("EpH_AnalitickiPrikazRezultataTargeta", 3, 8, false)]
        [InlineData("EpH_EpPregledNelikvidiranihPKVP", 2, 8, false)]
        [InlineData("EpH_EpFrmPredlogKala", 3, 8, true)]
        [InlineData("EpH_POPDV_Grupa", 1, 7, false)]
        [InlineData("EpH_POPDV_GrupaStavka", 1, 7, false)]
        [InlineData("EpH_RptBilansUspehaBudzetski", 2, 7, true)]
        [InlineData("EpH_EpRacunBodoviPreview", 4, 10, false)]
        [InlineData("EpH_EpSugerisanaProdaja_Preview_PregledUSP", 1, 6, false)]
        [InlineData("EpUgovoriJN_Preview", 4, 10, false)]
        [InlineData("EpH_EpUgovoriJN_UgovorenoRealizovano", 5, 10, false)]
        public void TabelarniIzvestaj_PisePreduzeceNaslovZaglavljeIRedove(string metoda, int redovaZaglavlja, int kolone, bool naslovIzZaglavlja)
        {
            var dt = Stavke();
            using (var dgv = Grid(dt))
            {
                // Looked up by name as a public static method; Invoke with no target and no
                // arguments returns its result boxed.
                var m = typeof(B.EpH_ExportToExcel).GetMethod(metoda);
                var wb = IzvozB(metoda, () => (bool)m.Invoke(null, null), e =>
                {
                    // Both the table and the grid are supplied; each report reads its rows from
                    // whichever it uses.
                    e.DT = dt; e.DGV = dgv; e.SHEET_NAME = "pregled stavki"; e.FILE_NAME = "Stavke"; e.REDOVI_ZAGLAVLJA = Zaglavlje(redovaZaglavlja);
                }, out var poruke);
                var s = wb.GetSheet("pregled stavki");
                // The company block fills rows 0 to 2.
                Assert.Equal("SolreNo d.o.o.", Tekst(s, 0, 0));
                Assert.Equal("Novi Sad", Tekst(s, 2, 0));
                // Otherwise the title is the sheet name with its first letter capitalized.
                Assert.Equal(naslovIzZaglavlja ? "Red zaglavlja 1" : "Pregled stavki", Tekst(s, 4, 0));
                Assert.Equal("Red zaglavlja " + redovaZaglavlja, Tekst(s, 4 + redovaZaglavlja - (naslovIzZaglavlja ? 1 : 0), 0));
                Assert.Equal(new[] { "Sifra", "Naziv", "Kolicina", "Iznos" }, Enumerable.Range(0, 4).Select(k => Tekst(s, kolone, k)));
                // The first data row is right below the column headers; Sifra stays numeric.
                Assert.Equal(101, Broj(s, kolone + 1, 0));
                Assert.Equal("Mleko", Tekst(s, kolone + 2, 1));
                // Iznos of the second row, in the fourth column.
                Assert.Equal(345.0, Broj(s, kolone + 2, 3));
                Assert.Contains(poruke, p => p.StartsWith("Pitanje"));
            }
        }

        [Fact]
        public void POPDV_Konfiguracija_ListPoTabeliSaNazivimaKolonaIzLeksema()
        {
            // Three tables give three sheets with fixed names, in table order.
            var ds = new DataSet();
            var grupa = ds.Tables.Add("Grupa");
            grupa.Columns.Add("Pk_Id", typeof(int)); grupa.Columns.Add("Sifra", typeof(int)); grupa.Columns.Add("Naziv", typeof(string));
            grupa.Rows.Add(7, 1, "Promet dobara");
            var stavka = ds.Tables.Add("GrupaStavka");
            stavka.Columns.Add("Pk_Id", typeof(int)); stavka.Columns.Add("SifraGrupe", typeof(int)); stavka.Columns.Add("NazivGrupe", typeof(string)); stavka.Columns.Add("VaziZaStorno", typeof(bool));
            stavka.Rows.Add(1, 1, "Promet dobara", true);
            stavka.Rows.Add(2, 1, "Promet dobara", false);
            var vrsta = ds.Tables.Add("GrupaVrsta");
            vrsta.Columns.Add("Fk_Id", typeof(int)); vrsta.Columns.Add("SifraGrupe", typeof(int)); vrsta.Columns.Add("DatumOd", typeof(DateTime)); vrsta.Columns.Add("Mnozitelj", typeof(decimal));
            vrsta.Rows.Add(1, 1, new DateTime(2024, 1, 1), 1.5m);

            var wb = IzvozB("Konfiguracija", B.EpH_ExportToExcel.EpH_POPDV_Konfiguracija, e =>
            {
                e.DS = ds; e.FILE_NAME = "POPDV konfiguracija"; e.REDOVI_ZAGLAVLJA = Zaglavlje(4);
            }, out var poruke);
            Assert.Equal(new[] { "Grupa", "Grupa-Stavka", "Grupa-VrstaPromene" }, Enumerable.Range(0, wb.NumberOfSheets).Select(i => wb.GetSheetName(i)));
            var s0 = wb.GetSheet("Grupa");
            Assert.Equal("SolreNo d.o.o.", Tekst(s0, 0, 0));
            // The first two header lines go to rows 4 and 5 of the first sheet; the second sheet
            // takes the third line into row 5.
            Assert.Equal("Red zaglavlja 1", Tekst(s0, 4, 0));
            Assert.Equal("Red zaglavlja 2", Tekst(s0, 5, 0));
            // Column captions come from lexemes rather than column names, and Pk_Id is not
            // exported, so Sifra starts in column 0.
            Assert.Equal(new[] { "Šifra", "Naziv" }, new[] { Tekst(s0, 7, 0), Tekst(s0, 7, 1) });
            Assert.Equal(1, Broj(s0, 8, 0));
            Assert.Equal("Promet dobara", Tekst(s0, 8, 1));
            var s1 = wb.GetSheet("Grupa-Stavka");
            Assert.Equal("Red zaglavlja 3", Tekst(s1, 5, 0));
            Assert.Equal("Važi za storno", Tekst(s1, 7, 2));
            // The boolean stays a boolean cell.
            Assert.True(Celija(s1, 8, 2).BooleanCellValue);
            Assert.Equal(0, s1.GetRow(8).OutlineLevel);
            Assert.Equal(1, s1.GetRow(9).OutlineLevel);   // isti naziv kao red iznad: podredjen
            var s2 = wb.GetSheet("Grupa-VrstaPromene");
            Assert.Equal(new[] { "Šifra", "Datum od", "Množitelj" }, Enumerable.Range(0, 3).Select(k => Tekst(s2, 7, k)));
            // Dates are written in day.month.year form.
            Assert.Equal("01.01.2024", Tekst(s2, 8, 1));
            Assert.Equal(1.5, Broj(s2, 8, 2));
        }

        [Fact]
        public void POPDV_Analiticki_PoljaObrascaPoTabelamaSkupa()
        {
            // Tables named after form sections are written one after another on a single sheet,
            // each under a section title.
            var ds = new DataSet();
            var pp1 = ds.Tables.Add("pp_1");
            pp1.Columns.Add("Pk_Id", typeof(int)); pp1.Columns.Add("Sifra", typeof(string)); pp1.Columns.Add("Naziv", typeof(string)); pp1.Columns.Add("Iznos", typeof(decimal));
            pp1.Rows.Add(1, "1.1", "Promet dobara koja se otpremaju u inostranstvo", 1500m);
            pp1.Rows.Add(2, "1.5", "Ukupan promet", 1500m);
            var pp3 = ds.Tables.Add("pp_3");
            pp3.Columns.Add("Sifra", typeof(string)); pp3.Columns.Add("Naziv", typeof(string)); pp3.Columns.Add("OpstaOsnovica", typeof(decimal)); pp3.Columns.Add("OpstaPdv", typeof(decimal)); pp3.Columns.Add("PosebnaOsnovica", typeof(decimal));
            pp3.Rows.Add("3.1", "Prvi prenos prava raspolaganja", 1000m, 200m, 0m);
            var zaglavlje = Zaglavlje(10);

            var wb = IzvozB("Analiticki", B.EpH_ExportToExcel.EpH_POPDV_Analiticki, e =>
            {
                e.DS = ds; e.SHEET_NAME = "POPDV"; e.REDOVI_ZAGLAVLJA = zaglavlje;
            }, out var poruke);
            var s = wb.GetSheet("POPDV");
            Assert.Equal("SolreNo d.o.o.", Tekst(s, 0, 0));
            Assert.Equal("Red zaglavlja 1", Tekst(s, 4, 0));
            Assert.Equal("Red zaglavlja 8", Tekst(s, 11, 0));
            // The first section title sits at row 13 with its first field row right under it,
            // Iznos in column 2.
            Assert.StartsWith("1. Promet dobara", Tekst(s, 13, 0));
            Assert.Equal("1.1", Tekst(s, 14, 0));
            Assert.Equal(1500, Broj(s, 14, 2));
            // Where the third section lands depends on what comes before it, so it is found by its
            // text.
            int r3 = Red(s, "3.1");
            Assert.Equal(1000, Broj(s, r3, 2));
            Assert.Equal("Red zaglavlja 10", Tekst(s, r3 + 3, 0));
        }

        [Theory]
        [InlineData("EpH_POPDV_Preview")]
        [InlineData("EpH_POPDV_Preview_Knjiga")]
        [InlineData("EpH_POPDV_Preview_Knjiga_Model1")]
        public void POPDV_Pregled_GrupeDokumentiINivoi(string metoda)
        {
            var dt = PopdvStavke();
            // The two static item lists use the same numbers as the fk_st_645 and Naziv_Fk_St_647
            // columns.
            var stope = EpControls.Base.Kolekcije.DajStaticneStavke.NapuniSamoKonfigurisane(645);
            var nacini = EpControls.Base.Kolekcije.DajStaticneStavke.Napuni(647);
            using (var dgv = Grid(dt))
            {
                // kolone knjige koje je korisnik izabrao na gridu (Model1)
                var kolone = dgv.Columns.Cast<DataGridViewColumn>()
                    .Where(c => new[] { "broj_Racuna", "Datum", "naziv_id_Fk_St_28_2", "OS_Osnovica", "OS_PDV" }.Contains(c.DataPropertyName)).ToList();
                var m = typeof(B.EpH_ExportToExcel).GetMethod(metoda);
                var wb = IzvozB(metoda, () => (bool)m.Invoke(null, null), e =>
                {
                    e.DT = dt; e.SHEET_NAME = "POPDV pregled"; e.REDOVI_ZAGLAVLJA = Zaglavlje(5);
                    // The fifth element is the list of columns chosen on the grid; the last is the
                    // model value cast to int.
                    e.DODATNI_PODACI = new object[] { stope, false, "POPDV", false, kolone, nacini, (int)RBPODV_MODEL_KNJ_MODEL1_RB.po_prodaji };
                    // Rows whose grouping value is 100 are the group rows; document rows under
                    // them get outline level 1.
                    e.OUTLINE_LEVELS = new B.EpH_OutlineLevels(new List<int> { 100 });
                }, out var poruke);
                var s = wb.GetSheet("POPDV pregled");
                Assert.Equal("SolreNo d.o.o.", Tekst(s, 0, 0));
                // The fifth header line ends at row 9.
                Assert.Equal("Red zaglavlja 5", Tekst(s, 9, 0));
                int dok = Red(s, "R-1/24");
                // Documents start below the header and column rows, after row 11.
                Assert.True(dok > 11, dok.ToString());
                // naslov kolone stoji iznad svojih podataka (Pk_Id se ne izvozi)
                Assert.Equal(s.GetRow(Red(s, "Broj")).Cells.First(c => c.ToString() == "Broj").ColumnIndex, s.GetRow(dok).Cells.First(c => c.ToString() == "R-1/24").ColumnIndex);
                // The row right above the first document holds the group texts.
                Assert.Contains("Opšta stopa 20%|Sa PDV-om".Split('|'), t => s.GetRow(dok - 1).Cells.Any(c => c.ToString().Contains(t)));   // red grupe iznad dokumenata
                Assert.Equal(1, s.GetRow(dok).OutlineLevel);
                // Base 1000 in the first document row, tax 100 in the second.
                Assert.Contains(s.GetRow(dok).Cells, c => c.CellType == CellType.Numeric && c.NumericCellValue == 1000);
                Assert.Contains(s.GetRow(dok + 1).Cells, c => c.CellType == CellType.Numeric && c.NumericCellValue == 100);
            }
        }

        [Fact]
        public void POPDV_GrupaVrstaPromene_PreskaceKoloneVeza()
        {
            // The link columns Pk_Id and fk_VrstaPromene are left out of the sheet; the rest keep
            // their column names as captions.
            var dt = new DataTable("GrupaVrstaPromene");
            dt.Columns.Add("Pk_Id", typeof(int)); dt.Columns.Add("Sifra", typeof(int)); dt.Columns.Add("fk_VrstaPromene", typeof(int));
            dt.Columns.Add("Naziv_StaticnaStavka", typeof(string)); dt.Columns.Add("Mnozitelj", typeof(decimal));
            dt.Rows.Add(1, 3, 77, "Promet dobara", -1m);
            using (var dgv = Grid(dt))
            {
                var wb = IzvozB("GrupaVrstaPromene", B.EpH_ExportToExcel.EpH_POPDV_GrupaVrstaPromene, e =>
                {
                    e.DT = dt; e.DGV = dgv; e.SHEET_NAME = "vrste promena"; e.REDOVI_ZAGLAVLJA = Zaglavlje(1);
                }, out var poruke);
                var s = wb.GetSheet("vrste promena");
                // The title is the sheet name with its first letter capitalized.
                Assert.Equal("Vrste promena", Tekst(s, 4, 0));
                Assert.Equal("Red zaglavlja 1", Tekst(s, 5, 0));
                Assert.Equal(new[] { "Sifra", "Naziv_StaticnaStavka", "Mnozitelj" }, Enumerable.Range(0, 3).Select(k => Tekst(s, 7, k)));
                Assert.Equal(3, Broj(s, 8, 0));
                Assert.Equal("Promet dobara", Tekst(s, 8, 1));
                // The negative multiplier stays a number.
                Assert.Equal(-1, Broj(s, 8, 2));
            }
        }

        [Fact]
        public void SugerisanaProdaja_BezGrida_ListPoTabeliSkupa()
        {
            // Six tables and no grid: each becomes a sheet with a fixed name in table order, and
            // DODATNI_PODACI holds one title per sheet.
            var ds = Skup("T0", "T1", "T2", "T3", "T4", "T5");
            var naslovi = Enumerable.Range(0, 6).Select(i => (object)("Naslov " + i)).ToArray();
            var wb = IzvozB("USP_DS", B.EpH_ExportToExcel.EpH_EpSugerisanaProdaja_Preview_PregledUSP, e =>
            {
                e.DS = ds; e.DODATNI_PODACI = naslovi; e.REDOVI_ZAGLAVLJA = Zaglavlje(4); e.SHEET_NAME = "USP";
            }, out var poruke);
            Assert.Equal(new[] { "SugerisanaProdaja", "OJ", "Analitika-Uslov", "Analitika-Uslov-izuzeci", "Analitika-Ponuda", "Analitika-Ponuda-izuzeci" },
                Enumerable.Range(0, wb.NumberOfSheets).Select(i => wb.GetSheetName(i)));
            var s = wb.GetSheet("OJ");
            // Sheet 1 takes "Naslov 1" as its title; the four header lines then fill rows 5 to 8.
            Assert.Equal("Naslov 1", Tekst(s, 4, 0));
            Assert.Equal("Red zaglavlja 4", Tekst(s, 8, 0));
            int r = Red(s, "Hleb");
            // Data starts at row 11 or later.
            Assert.True(r >= 11, r.ToString());
        }

        [Fact]
        public void UporedniPregledPrebacaja_ListoviIzlazIUlaz()
        {
            var ds = new DataSet();
            // Both tables have identical columns and only Broj differs, 11 for Izlaz and 22 for
            // Ulaz, so the check on Ulaz proves the right table landed there.
            foreach (var ime in new[] { "Izlaz", "Ulaz" })
            {
                var t = ds.Tables.Add(ime);
                t.Columns.Add("Id", typeof(int)); t.Columns.Add("SifraOJ", typeof(string)); t.Columns.Add("NazivOJ", typeof(string)); t.Columns.Add("KorisnikIzmenio", typeof(string));
                t.Columns.Add("Broj", typeof(int)); t.Columns.Add("Datum", typeof(DateTime)); t.Columns.Add("Iznos", typeof(decimal));
                t.Rows.Add(1, "01", "Centrala", "petar", ime == "Izlaz" ? 11 : 22, new DateTime(2024, 5, 2), 99.5m);
            }
            var wb = IzvozB("Uporedni", B.EpH_ExportToExcel.EpH_EpUporedniPregledPrebacaja, e =>
            {
                e.DS = ds; e.SHEET_NAME = "Uporedni pregled"; e.FILE_NAME = "Prebacaji"; e.REDOVI_ZAGLAVLJA = Zaglavlje(3);
            }, out var poruke);
            // Sheets are named after the tables.
            var s = wb.GetSheet("Ulaz");
            Assert.NotNull(wb.GetSheet("Izlaz"));
            // Here the title is in row 3 and the three header lines end at row 6, one row higher
            // than in the tabular reports.
            Assert.Equal("Uporedni pregled", Tekst(s, 3, 0));
            Assert.Equal("Red zaglavlja 3", Tekst(s, 6, 0));
            // Id and the user column are not among the exported columns, so the lexeme captions
            // start with the OJ code.
            Assert.Equal(new[] { "Šifra OJ", "Organizaciona jedinica", "Broj dokumenta", "Datum" }, Enumerable.Range(0, 4).Select(k => Tekst(s, 7, k)));
            // Broj in column 2, the date as text in 3, the amount in 4.
            Assert.Equal(22, Broj(s, 8, 2));
            Assert.Equal("02.05.2024", Tekst(s, 8, 3));
            Assert.Equal(99.5, Broj(s, 8, 4));
        }

        // Bez podataka izvestaj javlja gresku 5719, ne trazi fajl, vraca false i ipak javlja kraj exporta.
        [Theory]
        [InlineData("EpH_PregledIsporuka_LP")]
        [InlineData("EpH_POPDV_Analiticki")]
        [InlineData("EpH_EpUporedniPregledPrebacaja")]
        public void IzvestajBezPodataka_JavljaGreskuIVracaFalse(string metoda)
        {
            var m = typeof(B.EpH_ExportToExcel).GetMethod(metoda);
            int stop = 0;
            // An empty table and no data set give the report nothing to write.
            B.EpH_C1_StartExportEventHandler start = (s, e) => { e.DT = new DataTable(); e.DS = null; };
            B.EpH_C1_StopExportEventHandler kraj = (s, e) => stop++;
            B.EpH_ExportToExcel.EpOnEpH_C1_StartExport += start;
            B.EpH_ExportToExcel.EpOnEpH_C1_StopExport += kraj;
            try
            {
                // The path is there only so a save dialog would have an answer; the exact message
                // list proves none was shown.
                using (var d = new Dijalozi("/tmp/SolreNo_izvestaji/ne_sme.xlsx", "OK"))
                {
                    Assert.False((bool)m.Invoke(null, null));
                    Assert.Equal(new[] { "Greška: Nema podataka za ispis." }, d.Poruke);
                }
            }
            finally
            {
                B.EpH_ExportToExcel.EpOnEpH_C1_StartExport -= start;
                B.EpH_ExportToExcel.EpOnEpH_C1_StopExport -= kraj;
            }
            Assert.Equal(1, stop);
        }

        // Odgovor "Ne" na pitanje o otvaranju: fajl ostaje sacuvan, korisnik dobija obavestenje o uspehu.
        [Fact]
        public void OdgovorNeNaOtvaranje_ObavestenjeOUspehu()
        {
            var dt = Stavke();
            string fajl = NoviFajl("Ne");
            // No stop handler here; only the start event supplies data.
            B.EpH_C1_StartExportEventHandler start = (s, e) => { e.DT = dt; e.SHEET_NAME = "kalo"; e.REDOVI_ZAGLAVLJA = Zaglavlje(3); };
            B.EpH_ExportToExcel.EpOnEpH_C1_StartExport += start;
            try
            {
                // "No" declines opening the file.
                using (var d = new Dijalozi(fajl, "No"))
                {
                    Assert.True(B.EpH_ExportToExcel.EpH_EpFrmPredlogKala());
                    // The success notice is the last message.
                    Assert.Equal("Obaveštenje: Podaci su uspešno eksportovani.", d.Poruke.Last());
                }
            }
            finally { B.EpH_ExportToExcel.EpOnEpH_C1_StartExport -= start; }
            // With three header lines and the title taken from the first, this report puts its
            // column headers in row 8, so Hleb is in row 9.
            Assert.Equal("Hleb", Tekst(Otvori(fajl).GetSheet("kalo"), 9, 1));
        }

        #endregion

        #region Protokol A

        [Fact]
        public void Prijemnica_US_ZaglavljeIPotpisiPoFormatuDokumenta()
        {
            var dt = Stavke();
            using (var dgv = Grid(dt))
            using (var total = Grid(Stavke("Total")))
            {
                // The totals grid is a second copy of the items.
                var wb = IzvozA("Prijemnica", dgv, x => x.EpH_ExportExcel_Prijemnica_US(), e =>
                {
                    // The file name contains a slash.
                    e.EpH_FILE_NAME = "prijemnica 5/24"; e.EpH_SHEET_NAME = "Prijemnica";
                    e.EpH_REDOVI_ZAGLAVLJA = new List<string> { "Dobavljač: Mlekara a.d." };
                    // Two custom header lines take the place of the company block.
                    e.XCustomFormat.XCustomReportHeader = new List<string> { "Magacin 1", "Beograd" };
                    // A one-row footer spanning columns 0 and 1.
                    e.XCustomFormat.XCustomReportFooterRange = new List<EpH_ExcelRangeCustom_Data> { new EpH_ExcelRangeCustom_Data { ROW_FROM = 0, ROW_TO = 0, COLUMN_FROM = 0, COLUMN_TO = 1, RANGE_TEXT = "Primio" } };
                    e.XCustomFormat.XPRINTER_SETTINGS.Landscape = true;
                }, total);
                var s = wb.GetSheet("Prijemnica");
                Assert.Equal("Magacin 1", Tekst(s, 0, 0));
                Assert.Equal("Beograd", Tekst(s, 1, 0));
                // The title is built from the file name with its first letter capitalized and the
                // slash turned into an underscore.
                Assert.Equal("Prijemnica 5_24", Tekst(s, 3, 0));
                // The supplier line comes after the title.
                Assert.True(Red(s, "Dobavljač: Mlekara a.d.") > 3);
                int zag = Red(s, "Naziv");
                Assert.Equal(101, Broj(s, zag + 1, 0));
                Assert.Equal(345, Broj(s, zag + 2, 3));
                // Two data rows, an empty row, then the totals row four rows below the column
                // headers.
                Assert.Equal("Total :", Tekst(s, zag + 4, 0));
                // The footer follows the totals.
                Assert.True(Red(s, "Primio") > zag + 4);
                Assert.True(s.PrintSetup.Landscape);
            }
        }

        [Fact]
        public void Specifikacija_US_PodaciIPodesavanjaStampe()
        {
            var dt = Stavke();
            using (var dgv = Grid(dt))
            {
                var wb = IzvozA("Specifikacija", dgv, x => x.EpH_ExportExcel_Specifikacija_US(), e =>
                {
                    e.EpH_FILE_NAME = "specifikacija"; e.EpH_SHEET_NAME = "Specifikacija";
                    e.EpH_REDOVI_ZAGLAVLJA = new List<string> { "Kupac: Market d.o.o." };
                    e.XCustomFormat.XPRINTER_SETTINGS.Landscape = true;
                });
                var s = wb.GetSheet("Specifikacija");   // bez zaglavlja dokumenta: kolone od prvog reda
                // Column headers in row 0, data from row 1.
                Assert.Equal(new[] { "Sifra", "Naziv", "Kolicina", "Iznos" }, Enumerable.Range(0, 4).Select(k => Tekst(s, 0, k)));
                Assert.Equal(101, Broj(s, 1, 0));
                Assert.Equal(345, Broj(s, 2, 3));
                Assert.True(s.PrintSetup.Landscape);
            }
        }

        [Fact]
        public void EvidencijaRacuna_Model4_PreduzeceIzSetujIRedovi()
        {
            var dt = Stavke();
            using (var dgv = Grid(dt))
            {
                var wb = IzvozA("EvidencijaModel4", dgv, x => x.EpH_ExportExcel_EvidencijaRacunaPodaciDokumenataModel4(), e =>
                {
                    e.EpH_FILE_NAME = "evidencija računa"; e.EpH_SHEET_NAME = "Evidencija";
                    e.EpH_REDOVI_ZAGLAVLJA = new List<string> { "Period: 01.01.2024 - 31.01.2024" };
                });
                var s = wb.GetSheet("Evidencija");
                Assert.Equal("SolreNo d.o.o.", Tekst(s, 0, 0));
                Assert.Equal("Bulevar oslobođenja 1", Tekst(s, 1, 0));
                // The title is the file name with its first letter capitalized.
                Assert.Equal("Evidencija računa", Tekst(s, 4, 0));
                Assert.Equal("Period: 01.01.2024 - 31.01.2024", Tekst(s, 5, 0));
                // The column header row is found by text; it lies below the period line in row 5.
                int zag = Red(s, "Naziv");
                Assert.True(zag > 5, zag.ToString());
                Assert.Equal(101, Broj(s, zag + 1, 0));
                Assert.Equal("Mleko", Tekst(s, zag + 2, 1));
            }
        }

        // PDV evidencija: redovi po tipu (0 firma, 1 naslovi kolona iz leksema, ostalo podaci).
        static DataTable PdvEvidencija(string firma2 = null)
        {
            // TipReda 0 marks a company row, 1 the caption row, 2 a data row; IdIzvoza ties rows
            // to one export. With firma2 a second export adds a company row and one data row but
            // no caption row.
            var dt = new DataTable("PDV");
            dt.Columns.Add("TipReda", typeof(int)); dt.Columns.Add("Naziv", typeof(string)); dt.Columns.Add("PIB", typeof(string));
            dt.Columns.Add("Vrednost1", typeof(decimal)); dt.Columns.Add("IdIzvoza", typeof(int)); dt.Columns.Add("vrednost1_lex", typeof(string));
            // grid prikazuje sortiran pogled, redovi tabele su drugim redom
            dt.Rows.Add(1, "Naziv", "PIB", 0m, 1, "1579");
            dt.Rows.Add(0, "Firma A", "", 0m, 1, "");
            dt.Rows.Add(2, "Kupac d.o.o.", "100200300", 1000m, 1, "");
            if (firma2 != null)
            {
                dt.Rows.Add(0, firma2, "", 0m, 2, "");
                dt.Rows.Add(2, "Drugi kupac", "400500600", 250m, 2, "");
            }
            // Sorting by IdIzvoza then TipReda turns the table order 1, 0, 2 into company,
            // captions, data for the first export.
            dt.DefaultView.Sort = "IdIzvoza, TipReda";
            return dt;
        }

        static DataGridView PdvGrid(DataTable dt)
        {
            // Bound to the sorted view, so the grid shows rows in sorted order.
            var dgv = new DataGridView { BindingContext = new BindingContext(), AllowUserToAddRows = false };
            dgv.DataSource = dt.DefaultView;
            foreach (DataGridViewRow r in dgv.Rows)
                foreach (DataGridViewCell c in r.Cells)
                    c.ValueType = c.OwningColumn.ValueType;
            // With these two hidden, the checked cells show PIB in column 2 and the amount in
            // column 3.
            dgv.Columns["vrednost1_lex"].Visible = false;
            dgv.Columns["IdIzvoza"].Visible = false;
            return dgv;
        }

        [Fact]
        public void PDV_Evidencija_RedoviFirmeNaslovaIPodataka()
        {
            var dt = PdvEvidencija();
            using (var dgv = PdvGrid(dt))
            {
                var wb = IzvozA("PDV_Evidencija", dgv, x => x.EpH_ExportExcel_PDV_Evidencija(), e =>
                {
                    e.EpH_FILE_NAME = "PDV evidencija"; e.EpH_SHEET_NAME = "PDV";
                    e.EpH_DODATNI_PODACI = new object[] { new List<string> { "TipReda", "Naziv", "", "2", "IdIzvoza" } };
                });
                var s = wb.GetSheet("PDV");
                Assert.Equal("SolreNo d.o.o.", Tekst(s, 0, 0));
                Assert.Equal("PDV evidencija", Tekst(s, 4, 0));
                // The company row is found by text; the caption row follows it and the data row
                // comes after that.
                int firma = Red(s, "Firma A");
                Assert.True(firma > 4);
                // The amount column carries the caption Osnovica.
                Assert.Equal("Osnovica", Tekst(s, firma + 1, 3));
                Assert.Equal("100200300", Tekst(s, firma + 2, 2));
                Assert.Equal(1000, Broj(s, firma + 2, 3));
            }
        }

        [Fact]
        public void PDV_Evidencija_MultiSheet_ListPoIzvozu()
        {
            var dt = PdvEvidencija("Firma B");
            using (var dgv = PdvGrid(dt))
            {
                // Three names, the first "Sve"; with this data only the two firm names become
                // sheets.
                var nazivi = new List<EpH_CustomPodatak> { new EpH_CustomPodatak { DodatniPodatak1 = "Sve" }, new EpH_CustomPodatak { DodatniPodatak1 = "Firma A" }, new EpH_CustomPodatak { DodatniPodatak1 = "Firma B" } };
                var wb = IzvozA("PDV_MultiSheet", dgv, x => x.EpH_ExportExcel_PDV_Evidencija_MultiSheet(), e =>
                {
                    e.EpH_FILE_NAME = "PDV evidencija"; e.EpH_SHEET_NAME = "PDV";
                    e.EpH_DODATNI_PODACI = new object[] { new List<string> { "TipReda", "Naziv", "", "2", "IdIzvoza" }, nazivi };
                });
                Assert.Equal(new[] { "Firma A", "Firma B" }, Enumerable.Range(0, wb.NumberOfSheets).Select(i => wb.GetSheetName(i)));
                var a = wb.GetSheet("Firma A");
                // Each sheet's title appends its firm name in brackets to the file name.
                Assert.Equal("PDV evidencija - [Firma A]", Tekst(a, 4, 0));
                Assert.Equal(1000, Broj(a, Red(a, "Kupac d.o.o."), 3));
                Assert.Equal("Osnovica", Tekst(a, Red(a, "Kupac d.o.o.") - 1, 3));
                var b = wb.GetSheet("Firma B");
                Assert.Equal("PDV evidencija - [Firma B]", Tekst(b, 4, 0));
                Assert.Equal(250, Broj(b, Red(b, "Drugi kupac"), 3));
                // Rows of the first export do not appear on the second sheet.
                Assert.Equal(-1, Red(b, "Kupac d.o.o."));
            }
        }

        [Fact]
        public void NalogProizvodnjaDan_PopunjavaSablon()
        {
            // sablon koji aplikacija drzi u Templates pored programa
            string sablon = Path.Combine(Application.StartupPath, "Templates", "NP-100.xlsx");
            // Remembers whether Templates existed, so the finally removes only a folder this test
            // created.
            bool bioFolder = Directory.Exists(Path.GetDirectoryName(sablon));
            Directory.CreateDirectory(Path.GetDirectoryName(sablon));
            // A one-sheet template whose sheet name "Nalog" the export keeps.
            var t = new XSSFWorkbook();
            t.CreateSheet("Nalog").CreateRow(0).CreateCell(0).SetCellValue("Šablon NP-100");
            using (var fs = File.Create(sablon)) t.Write(fs);

            var ds = new DataSet();
            var pl = ds.Tables.Add("PL"); pl.Columns.Add("fk_PL", typeof(int)); pl.Columns.Add("naziv_PL", typeof(string));
            pl.Rows.Add(1, "Linija 1");
            var smene = ds.Tables.Add("Smene"); smene.Columns.Add("pk_smena", typeof(int)); smene.Columns.Add("naziv_smena", typeof(string));
            smene.Rows.Add(1, "Prva smena");
            var stavke = ds.Tables.Add("Stavke");
            foreach (var k in new[] { "fk_PL", "fk_stavka", "fk_artikal" }) stavke.Columns.Add(k, typeof(int));
            foreach (var k in new[] { "naziv_artikal", "litraza", "label_type", "vreme_od_s" }) stavke.Columns.Add(k, typeof(string));
            stavke.Columns.Add("kom_u_pak", typeof(decimal)); stavke.Columns.Add("kolicina", typeof(decimal));
            // Four products on one line, in the order they should appear across the sheet.
            stavke.Rows.Add(1, 10, 100, "Sok od jabuke", "0,33", "Sjajna", "06:00", 24m, 1200m);
            stavke.Rows.Add(1, 11, 101, "Sok od narandže", "0,33", "Sjajna", "09:00", 24m, 800m);
            stavke.Rows.Add(1, 12, 102, "Sok od višnje", "1,00", "Mat", "12:00", 6m, 400m);
            stavke.Rows.Add(1, 13, 103, "Limunada", "0,50", "Mat", "15:00", 12m, 600m);
            var sirovine = ds.Tables.Add("Sirovine"); sirovine.Columns.Add("fk_sirovina", typeof(int)); sirovine.Columns.Add("naziv_sirovina", typeof(string));
            sirovine.Columns.Add("veliko", typeof(bool)); sirovine.Columns.Add("total", typeof(decimal));
            sirovine.Rows.Add(5, "Šećer", true, 350m);
            var normativ = ds.Tables.Add("Normativ");
            foreach (var k in new[] { "fk_PL", "fk_artikal", "fk_sirovina" }) normativ.Columns.Add(k, typeof(int));
            normativ.Columns.Add("kolicina", typeof(decimal));
            normativ.Rows.Add(1, 100, 5, 12.5m);
            var opisi = ds.Tables.Add("Opisi"); opisi.Columns.Add("igcfk_smena", typeof(int)); opisi.Columns.Add("fk_stavka", typeof(int)); opisi.Columns.Add("Opis", typeof(string));
            opisi.Rows.Add(1, 10, "Pranje linije");

            var dan = new DateTime(2024, 6, 3);
            IWorkbook wb;
            try
            {
                // No grid; everything comes from the data set, the day and the template file name.
                wb = IzvozA("NalogProizvodnje", null, x => x.EpH_ExportExcel_NalogProizvodnjaDan(), e =>
                {
                    e.EpH_DS = ds; e.EpH_FILE_NAME = "Nalog proizvodnje"; e.EpH_DODATNI_PODACI = new object[] { dan, "NP-100.xlsx" };
                });
            }
            finally
            {
                // The template is removed even when the export fails.
                File.Delete(sablon);
                if (!bioFolder) Directory.Delete(Path.GetDirectoryName(sablon));
            }
            var s = wb.GetSheetAt(0);
            Assert.Equal("Nalog", s.SheetName);
            // A fixed label in row 1, column 1; the day line two rows below combines the weekday
            // and the short date.
            Assert.Equal("PRODUCTION SCHEDULE", Tekst(s, 1, 1));
            Assert.Equal(dan.DayOfWeek + ", " + dan.ToShortDateString(), Tekst(s, 3, 1));
            int proizvod = Red(s, "PRODUCT");
            // Products run across columns 2 to 5 in row order.
            Assert.Equal(new[] { "Sok od jabuke", "Sok od narandže", "Sok od višnje", "Limunada" }, Enumerable.Range(2, 4).Select(k => Tekst(s, proizvod, k)));
            // 1200 is the first product's quantity.
            Assert.Equal("1200", Tekst(s, Red(s, "SCHEDULED CASES"), 2));
            int secer = Red(s, "Šećer");
            Assert.Equal("350", Tekst(s, secer, 1));     // ukupno sirovine
            Assert.Equal("12.5", Tekst(s, secer, 2));    // po normativu za prvi proizvod
            // The shift section comes after the raw materials.
            Assert.True(Red(s, "Prva smena") > secer);
        }

        [Fact]
        public void Uredba_ANL_MultiSheet_TihoUFajlListPoTabeli()
        {
            // One row per table; its grouping text becomes the sheet name.
            Func<string, DataTable> tabela = grupa =>
            {
                var dt = new DataTable();
                foreach (var k in new[] { "SifraNazivGrupisanja", "Naziv", "RobnaMarka", "Barkod", "JME", "Period1" }) dt.Columns.Add(k, typeof(string));
                dt.Columns.Add("Rb", typeof(int));
                foreach (var k in new[] { "PPOR", "RedovnaProdajnaCena1", "CenaPoJediniciMere1", "AkcijskaCena1" }) dt.Columns.Add(k, typeof(decimal));
                dt.Rows.Add(grupa, "Mleko 1l", "Moja kravica", "8600000000011", "kom", "01.06-07.06", 1, 20m, 129.99m, 129.99m, 109.99m);
                return dt;
            };
            string fajl = NoviFajl("Uredba");
            // Built by hand instead of through IzvozA, because this export writes straight to the
            // file without the save dialog or open question that IzvozA requires.
            var x = new EpH_ExportToAny.EpH_ExcelExports();
            x.SetCurentExport(EpH_ExportType.GridExport, "Uredba", null, Folder);
            EpH_StopExportEventArgs stop = null;
            x.EpH_StartExport += (s, e) =>
            {
                e.EpH_FILE_NAME = fajl;
                // Company name, registration number, a flag, four optional dates of which only the
                // first is set, and one table per sheet.
                e.EpH_DODATNI_PODACI = new object[] { "SolreNo d.o.o.", "12345678", true,
                    new List<DateTime?> { new DateTime(2024, 6, 1), null, null, null }, new List<DataTable> { tabela("1. Beograd"), tabela("2. Novi Sad") } };
            };
            x.EpH_StopExport += (s, e) => stop = e;
            bool ok;
            // With a null path, an empty Poruke shows no dialog appeared.
            using (var d = new Dijalozi(null))
            {
                ok = x.EpH_ExportExcel_Uredba_ANL_MultiSheet();
                Assert.Empty(d.Poruke);
            }
            Assert.True(ok);
            Assert.False(stop.EpH_Cancel);
            var wb = Otvori(fajl);
            Assert.Equal(new[] { "1. Beograd", "2. Novi Sad" }, Enumerable.Range(0, wb.NumberOfSheets).Select(i => wb.GetSheetName(i)));
            var s2 = wb.GetSheet("2. Novi Sad");
            // The first two rows label the company name and the registration number in Cyrillic.
            Assert.Equal("Пословно име трговца: SolreNo d.o.o.", Tekst(s2, 0, 0));
            Assert.Equal("Матични број: 12345678", Tekst(s2, 1, 0));
            // Data starts at row 7: Rb in column 0, the name in 1, a 129.99 price in 6, the action
            // price 109.99 in 8 and the period in 9.
            Assert.Equal(1, Broj(s2, 7, 0));
            Assert.Equal("Mleko 1l", Tekst(s2, 7, 1));
            Assert.Equal(129.99, Broj(s2, 7, 6));
            Assert.Equal(109.99, Broj(s2, 7, 8));
            Assert.Equal("01.06-07.06", Tekst(s2, 7, 9));
        }

        #endregion
    }
}
