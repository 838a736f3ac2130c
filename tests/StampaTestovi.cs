/*
 * Exercises loading external reports, re-sorting a report that is already loaded, and the vertical
 * print and export button strip, judging results by the text that ends up in an exported PDF. Each
 * instance gets its own temp folder, while the report files and the download folder sit under the
 * startup path; the constructor creates them and Dispose removes them. Pdf exports a
 * ReportDocument to a fresh file, and TekstPdf reads back its strings joined with '|', so expected
 * values list the report name, then table names, column names and cells in output order. Dialog
 * answers are set through Dijalozi, and its Poruke shows which messages appeared.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using CrystalDecisions.Windows.Forms;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.IO;
using SolreNo.UI.Controls.WPrintButtonsVertical;
using SolreNo.UI.Stampa;
using Xunit;

namespace SolreNo.UI.Tests
{
    // Crystal izvestaji (stand-in: .rpt se samo pamti, ExportToDisk pise PDF sa redovima povezanih podataka),
    // LoadExternalReport, SortiranjePostojecegIzvestaja i traka WPrintButtonsVertical na formi sa CrystalReportViewer-om.
    public class StampaTestovi : IDisposable
    {
        /// <summary>
        /// Report files are written here because loading by namespace and name is expected to find
        /// them in this folder, e.g. ("Magacin", "Kartica") resolves to
        /// ExternalReports\Magacin\Kartica.rpt.
        /// </summary>
        static readonly string Izvestaji = Path.Combine(Application.StartupPath, "ExternalReports");
        /// <summary>
        /// Mail export is expected to save its PDF here and remove it afterwards, which the mail
        /// tests assert.
        /// </summary>
        static readonly string Download = Path.Combine(Application.StartupPath, "EpDownload");
        /// <summary>
        /// A new GUID per instance keeps repeated or parallel runs from sharing exported files.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "stampa_" + Guid.NewGuid().ToString("N"));

        public StampaTestovi()
        {
            // Runs before any report is exported to PDF.
            SolreNo.UI.Stubs.FontResolver.Postavi();
            Directory.CreateDirectory(dir);
            Directory.CreateDirectory(Path.Combine(Izvestaji, "Magacin"));
            Directory.CreateDirectory(Download);
            File.WriteAllText(Path.Combine(Izvestaji, "Magacin", "Kartica.rpt"), "rpt");
            // Artikli.rpt sits in the root so it loads without a namespace, while Kartica exists
            // only under Magacin.
            File.WriteAllText(Path.Combine(Izvestaji, "Artikli.rpt"), "rpt");
        }

        public void Dispose()
        {
            // Removes only what the constructor made, and deletes the shared folders only when
            // they are empty, so other entries in them survive.
            Directory.Delete(dir, true);
            Directory.Delete(Path.Combine(Izvestaji, "Magacin"), true);
            File.Delete(Path.Combine(Izvestaji, "Artikli.rpt"));
            foreach (string folder in new[] { Izvestaji, Download })
                if (!Directory.EnumerateFileSystemEntries(folder).Any())
                    Directory.Delete(folder);
        }

        /// <summary>
        /// Prices 120, 85 and 99 give each sort key a distinct order: cena ascending gives sifra 2,
        /// 3, 1, and naziv gives 2, 1, 3.
        /// </summary>
        static DataTable Artikli()
        {
            var t = new DataTable("Artikli");
            t.Columns.Add("sifra", typeof(int));
            t.Columns.Add("naziv", typeof(string));
            t.Columns.Add("cena", typeof(decimal));
            t.Rows.Add(1, "Cokolada", 120m);
            t.Rows.Add(2, "Brasno", 85m);
            t.Rows.Add(3, "Secer", 99m);
            return t;
        }

        /// <summary>
        /// Second table that follows the data table in the expected PDF text.
        /// </summary>
        static DataTable Leksemi()
        {
            var t = new DataTable("Leksemi");
            t.Columns.Add("naslov", typeof(string));
            t.Rows.Add("Cenovnik");
            return t;
        }

        /// <summary>
        /// Each caller builds fresh tables, because a DataTable that already belongs to one DataSet
        /// cannot be added to another.
        /// </summary>
        static DataSet Podaci(params DataTable[] tabele)
        {
            var ds = new DataSet("Stampa");
            ds.Tables.AddRange(tabele);
            return ds;
        }

        // Tekst PDF-a redom kojim je ispisan (podaci su ASCII, pa PDFsharp pise obicne stringove).
        static string TekstPdf(string putanja)
        {
            // Checking the header first makes an export that wrote something other than a PDF fail
            // here.
            Assert.Equal("%PDF", File.ReadAllText(putanja).Substring(0, 4));
            // Import mode opens the file for reading. Only Tj operators are collected and their
            // first operand is cast to CString, so text written with other operators would not
            // appear.
            using (PdfDocument pdf = PdfReader.Open(putanja, PdfDocumentOpenMode.Import))
                return string.Join("|", pdf.Pages.Cast<PdfPage>().SelectMany(p => ContentReader.ReadContent(p).OfType<COperator>())
                    .Where(o => o.Name == "Tj").Select(o => ((CString)o.Operands[0]).Value));
        }

        string Pdf(ReportDocument rpt)
        {
            // A random name keeps several exports of one report, e.g. after each re-sort, from
            // overwriting each other.
            string fajl = Path.Combine(dir, Guid.NewGuid().ToString("N") + ".pdf");
            rpt.ExportToDisk(ExportFormatType.PortableDocFormat, fajl);
            return TekstPdf(fajl);
        }

        // Forma izvestaja: viewer sa izvestajem i traka; kao IAutomatskiMail daje parametre automatskog maila kad ih ima.
        class FormaIzvestaja : Form, IAutomatskiMail
        {
            public readonly CrystalReportViewer Viewer = new CrystalReportViewer();
            public readonly WPrintButtonsVertical Traka = new WPrintButtonsVertical();
            /// <summary>
            /// When null, ParametriAutomatskogMaila returns false; when set, it supplies the report
            /// for automatic mail and may itself return null to reach the error path.
            /// </summary>
            public Func<ReportDocument> AutomatskiIzvestaj;
            /// <summary>
            /// Handlers attached to the strip's events append here, so the order of clicks can be
            /// checked.
            /// </summary>
            public readonly List<string> Dogadjaji = new List<string>();

            public FormaIzvestaja(ReportDocument rpt, Action<WPrintButtonsVertical> podesi = null)
            {
                // The mail test expects its file as Cenovnik.pdf, matching this name.
                Name = "Cenovnik";
                ShowInTaskbar = false;
                Viewer.ReportSource = rpt;
                Controls.Add(Viewer);
                Controls.Add(Traka);
                // Optional hook that sets the strip's flags before the form is shown.
                podesi?.Invoke(Traka);
            }

            public Button Dugme(string ime)
            {
                // A missing name gives null, and the cast keeps it null, so the later member
                // access throws.
                return (Button)Traka.wPanel.Controls[ime];
            }

            public string[] Stavke(string lista)
            {
                // The items listed follow the strip's flags at the moment of the call.
                return ((ListBox)Traka.wPanel.Controls[lista]).Items.Cast<string>().ToArray();
            }

            // Korisnik otvara listu dugmetom i klikne stavku.
            public void Izaberi(string dugme, string lista, string stavka)
            {
                // The button click is expected to open the list before an item can be chosen.
                Dugme(dugme).PerformClick();
                var l = (ListBox)Traka.wPanel.Controls[lista];
                // IndexOf gives -1 for an unknown item, and GetItemRectangle then throws
                // ArgumentOutOfRangeException.
                var r = l.GetItemRectangle(l.Items.IndexOf(stavka));
                // ListBox has no public way to simulate a click, so the protected OnMouseDown is
                // invoked through reflection at a point 2 pixels inside the item's rectangle.
                typeof(Control).GetMethod("OnMouseDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(l, new object[] { new MouseEventArgs(MouseButtons.Left, 1, r.X + 2, r.Y + 2, 0) });
            }

            public ReportDocument DajReportDokument(string automatskiModelStampe, string naslovStampe)
            {
                // Throws NullReferenceException if AutomatskiIzvestaj is null.
                return AutomatskiIzvestaj();
            }

            public bool ParametriAutomatskogMaila(out string subject, out string body, out string primalac,
                out string automatskiModelStampe, out string nazivFajla, out string naslovStampe)
            {
                // The out parameters are filled even when the result is false, as C# requires them
                // to be assigned before returning.
                subject = "Cenovnik"; body = "U prilogu je cenovnik."; primalac = "kupac@example.com";
                automatskiModelStampe = "Artikli"; nazivFajla = "CenovnikAuto"; naslovStampe = "Cenovnik";
                return AutomatskiIzvestaj != null;
            }
        }

        static FormaIzvestaja Prikazi(FormaIzvestaja f)
        {
            f.Show();
            // DoEvents lets the shown form process pending messages before controls are read or
            // clicked.
            Application.DoEvents();
            return f;
        }

        static void SamoIzvoz(WPrintButtonsVertical t, bool mail, bool pdf)
        {
            // Turns off the other export options, so the button's text and action come down to the
            // chosen one, e.g. mail false and pdf true shows PDF.
            t.DaLiSiroviExcel = t.DaLiZaTemplate = t.DaLiOpenOffice = t.DaLiC1 = false;
            t.DaLiMail = mail;
            t.DaLiPDF = pdf;
        }

        [Fact]
        public void VratiModelStampe_UcitavaIzvestajIzNamespaceaIPovezujePodatke()
        {
            ReportDocument rpt = LoadExternalReport.VratiModelStampe("Magacin", "Kartica", Podaci(Artikli()));

            // The report name comes first, then the bound table's name, its columns and its rows
            // in order.
            Assert.Equal("Kartica|Artikli|sifra|naziv|cena|1|Cokolada|120|2|Brasno|85|3|Secer|99", Pdf(rpt));
        }

        [Fact]
        public void VratiModelStampe_BezNamespaceaCitaIzKorenaNepostojeciDajePorukuINull()
        {
            // Answering OK lets the error message box for the missing report return.
            using (var d = new Dijalozi(null, "OK"))
            {
                // Without a namespace the file is read from the report root, and a successful load
                // shows no message.
                Assert.StartsWith("Artikli|Artikli|sifra", Pdf(LoadExternalReport.VratiModelStampe("Artikli", Podaci(Artikli()))));
                Assert.Empty(d.Poruke);

                // The root lookup fails, so the expected result is null plus one error naming the
                // report.
                Assert.Null(LoadExternalReport.VratiModelStampe("Kartica", Podaci(Artikli())));
                Assert.Equal(new[] { "Greška: Neuspelo učitavanje externog izveštaja: \nKartica" }, d.Poruke);
            }
        }

        [Fact]
        public void PresortiraniReport_SaViewera_PrevezujePodatkeSortiraneStringomSorta()
        {
            ReportDocument rpt = LoadExternalReport.VratiModelStampe("Artikli", Podaci(Artikli()));
            var viewer = new CrystalReportViewer { ReportSource = rpt };

            // The same instance is returned and its text changes, so the report is re-bound in
            // place and the viewer keeps showing it; cena DESC orders sifra 1 (120), 3 (99), 2
            // (85), and the data table comes before Leksemi.
            Assert.Same(rpt, SortiranjePostojecegIzvestaja.PresortiraniReport(viewer, Leksemi(), Artikli(), "cena DESC"));

            Assert.Equal("Artikli|Artikli|sifra|naziv|cena|1|Cokolada|120|3|Secer|99|2|Brasno|85|Leksemi|naslov|Cenovnik", Pdf(rpt));
        }

        [Fact]
        public void PresortiraniReport_OstaliOblici_IPraznimSortomZadrzavajuRedosled()
        {
            ReportDocument rpt = LoadExternalReport.VratiModelStampe("Artikli", Podaci(Artikli()));
            var viewer = new CrystalReportViewer { ReportSource = rpt };

            // The overload without a second table binds only the data table; naziv orders sifra 2,
            // 1, 3.
            SortiranjePostojecegIzvestaja.PresortiraniReport(viewer, Artikli(), "naziv");
            Assert.EndsWith("cena|2|Brasno|85|1|Cokolada|120|3|Secer|99", Pdf(rpt));

            // Passing the ReportDocument directly is expected to work as with a viewer; sifra DESC
            // gives 3, 2, 1.
            SortiranjePostojecegIzvestaja.PresortiraniReport(rpt, Leksemi(), Artikli(), "sifra DESC");
            Assert.Contains("cena|3|Secer|99|2|Brasno|85|1|Cokolada|120|Leksemi", Pdf(rpt));

            // An empty sort string keeps the original row order 1, 2, 3.
            SortiranjePostojecegIzvestaja.PresortiraniReportMatricni(rpt, Leksemi(), Artikli(), "");
            Assert.Contains("cena|1|Cokolada|120|2|Brasno|85|3|Secer|99|Leksemi", Pdf(rpt));

            // Builds only the DataSet: data table first, then the other table, with rows sorted by
            // cena ascending.
            DataSet ds = SortiranjePostojecegIzvestaja.PresortiraniDataSet(Leksemi(), Artikli(), "cena");
            Assert.Equal(new[] { "Artikli", "Leksemi" }, ds.Tables.Cast<DataTable>().Select(t => t.TableName));
            Assert.Equal(new object[] { 2, 3, 1 }, ds.Tables[0].Rows.Cast<DataRow>().Select(r => r["sifra"]));
        }

        [Fact]
        public void PresortiraniReport_ViewerBezUcitanogIzvestajaDajePorukuINull()
        {
            // ReportSource is a path string, not a ReportDocument, so there is no loaded report to
            // sort; both overloads return null and each shows the error once.
            var viewer = new CrystalReportViewer { ReportSource = Path.Combine(Izvestaji, "Artikli.rpt") };
            using (var d = new Dijalozi(null, "OK"))
            {
                Assert.Null(SortiranjePostojecegIzvestaja.PresortiraniReport(viewer, Leksemi(), Artikli(), "cena"));
                Assert.Null(SortiranjePostojecegIzvestaja.PresortiraniReport(viewer, Artikli(), "cena"));
                Assert.Equal(2, d.Poruke.Count(p => p == "Greška: Ne postoji izveštaj za presortiravanje."));
            }
        }

        [Fact]
        public void Traka_ZastaviceSkrivajuIPrikazujuDugmad()
        {
            using (var f = Prikazi(new FormaIzvestaja(null)))
            {
                // With default flags all export entries are listed, the button reads Eksport and
                // printing is enabled.
                Assert.Equal("Eksport", f.Dugme("wButton4").Text);
                Assert.Equal(new[] { "Sirovi Excel", "Excel po šablonu", "Open Office", "Excel", "Mail", "PDF", "Odustani" }, f.Stavke("listBox1"));
                Assert.Equal("Ekran", f.Dugme("wButton1").Text);
                Assert.True(f.Dugme("wButton2").Enabled);

                // Clearing these three flags removes Excel po šablonu, Excel and Mail, so DaLiC1
                // governs the Excel entry.
                f.Traka.DaLiZaTemplate = f.Traka.DaLiC1 = f.Traka.DaLiMail = false;
                Assert.Equal(new[] { "Sirovi Excel", "Open Office", "PDF", "Odustani" }, f.Stavke("listBox1"));
                // Disabling and re-enabling export must not bring back entries whose flags are
                // off.
                f.Traka.ExportPromeniEnabled(false);
                Assert.False(f.Dugme("wButton4").Enabled);
                f.Traka.ExportPromeniEnabled(true);
                Assert.Equal(new[] { "Sirovi Excel", "Open Office", "PDF", "Odustani" }, f.Stavke("listBox1"));
                // With only PDF left the button shows PDF instead of a list.
                SamoIzvoz(f.Traka, false, true);
                Assert.Equal("PDF", f.Dugme("wButton4").Text);

                // Turning on grid and chart and turning off printing renames the view button to
                // Prikaz, lists Grid and Grafikon and disables wButton2.
                f.Traka.DaLiGrid = f.Traka.DaLiChart = true;
                f.Traka.DaLiStampa = false;
                Assert.Equal("Prikaz", f.Dugme("wButton1").Text);
                Assert.Equal(new[] { "Ekran", "Grid", "Grafikon", "Odustani" }, f.Stavke("listBox2"));
                Assert.False(f.Dugme("wButton2").Enabled);
            }
        }

        [Fact]
        public void Traka_SvakoDugmePodizeSvojDogadjaj_NeRadimDefaultPreskaceIzvoz()
        {
            // A non-null AutomatskiIzvestaj makes ParametriAutomatskogMaila return true, and the
            // listBox1 choice of Automatski mail below depends on that entry being listed. The
            // form is not in a using block because the exit button disposes it.
            var f = Prikazi(new FormaIzvestaja(null, t => { t.DaLiGrid = t.DaLiChart = true; }) { AutomatskiIzvestaj = () => null });
            var t = f.Traka;
            t.WPrintButtonsVerticalPreviewClick += (s, e) => f.Dogadjaji.Add("Ekran");
            t.WPrintButtonsVerticalGridClick += (s, e) => f.Dogadjaji.Add("Grid");
            t.WPrintButtonsVerticalChartClick += (s, e) => f.Dogadjaji.Add("Grafikon");
            t.WPrintButtonsVerticalRawExcelClick += (s, e) => f.Dogadjaji.Add("Sirovi");
            t.WPrintButtonsVerticalTemplateExcelClick += (s, e) => f.Dogadjaji.Add("Sablon");
            t.WPrintButtonsVerticalOpenOfficeClick += (s, e) => f.Dogadjaji.Add("OpenOffice");
            t.WPrintButtonsVerticalC1Click += (s, e) => f.Dogadjaji.Add("C1");
            // Setting NeRadimDefault in these handlers is expected to skip the strip's own mail
            // and PDF work, which is why no message is shown.
            t.WPrintButtonsVerticalMailClick += (s, e) => { f.Dogadjaji.Add("Mail"); t.NeRadimDefault = true; };
            t.WPrintButtonsVerticalPDFClick += (s, e) => { f.Dogadjaji.Add("PDF"); t.NeRadimDefault = true; };
            t.WPrintButtonsVerticalAutomaticMailClick += (s, e) => { f.Dogadjaji.Add("AutomatskiMail"); t.NeRadimDefault = true; };
            t.WPrintButtonsVerticalPrintClick += (s, e) => f.Dogadjaji.Add("Stampa");
            t.WPrintButtonsVerticalExitClick += (s, e) => f.Dogadjaji.Add("Izlaz");
            using (var d = new Dijalozi(null, "OK"))
            {
                foreach (string p in new[] { "Ekran", "Grid", "Grafikon" })
                    f.Izaberi("wButton1", "listBox2", p);
                foreach (string p in new[] { "Sirovi Excel", "Excel po šablonu", "Open Office", "Excel", "Mail", "PDF", "Automatski mail" })
                    f.Izaberi("wButton4", "listBox1", p);
                // wButton2 prints and wButton3 exits; exit comes last because it closes and
                // disposes the form.
                f.Dugme("wButton2").PerformClick();
                f.Dugme("wButton3").PerformClick();
                Assert.Empty(d.Poruke);
            }
            // Each choice raises exactly one event, in click order, with Excel raising the C1
            // event.
            Assert.Equal(new[] { "Ekran", "Grid", "Grafikon", "Sirovi", "Sablon", "OpenOffice", "C1", "Mail", "PDF", "AutomatskiMail", "Stampa", "Izlaz" }, f.Dogadjaji);
            Assert.True(f.IsDisposed);
        }

        [Fact]
        public void Traka_PDF_SnimaIzvestajViewera()
        {
            string fajl = Path.Combine(dir, "cenovnik.pdf");
            // With only PDF on, a single click saves the viewer's report to the file path given to
            // Dijalozi.
            using (var f = Prikazi(new FormaIzvestaja(LoadExternalReport.VratiModelStampe("Artikli", Podaci(Artikli())), t => SamoIzvoz(t, false, true))))
            using (var d = new Dijalozi(fajl, "OK"))
            {
                f.Dugme("wButton4").PerformClick();
                Assert.Equal("Informacija: PDF fajl je uspešno snimljen.", d.Poruke.Last());
            }
            // Read after the form and dialogs are disposed, so the saved file is expected to
            // remain.
            Assert.Equal("Artikli|Artikli|sifra|naziv|cena|1|Cokolada|120|2|Brasno|85|3|Secer|99", TekstPdf(fajl));
        }

        [Fact]
        public void Traka_Stampa_StampaIzvestajViewera()
        {
            using (var f = Prikazi(new FormaIzvestaja(LoadExternalReport.VratiModelStampe("Artikli", Podaci(Artikli())))))
            using (var d = new Dijalozi(null, "OK"))
            {
                f.Traka.WPrintButtonsVerticalPrintClick += (s, e) => f.Dogadjaji.Add("Stampa");
                // Printing is expected to raise the event and finish without any message.
                f.Dugme("wButton2").PerformClick();
                Assert.Equal(new[] { "Stampa" }, f.Dogadjaji);
                Assert.Empty(d.Poruke);
            }
        }

        [Fact]
        public void Traka_Mail_SnimaPdfUEpDownloadIBezOutlookaJaviPoruku6934()
        {
            string fajl = Path.Combine(Download, "Cenovnik.pdf");
            string tekst = null;
            using (var f = Prikazi(new FormaIzvestaja(LoadExternalReport.VratiModelStampe("Artikli", Podaci(Artikli())), t => SamoIzvoz(t, true, false))))
            using (var d = new Dijalozi(null, "OK") { PriPoruci = p => tekst = File.Exists(fajl) ? TekstPdf(fajl) : p })
            {
                Assert.Equal("Mail", f.Dugme("wButton4").Text);
                f.Dugme("wButton4").PerformClick();
                // Exactly one error is expected: the mail cannot be sent.
                Assert.Equal(new[] { "Greška: Microsoft Outlook nije instaliran. Slanje maila nije moguće." }, d.Poruke);
            }
            Assert.Equal("Artikli|Artikli|sifra|naziv|cena|1|Cokolada|120|2|Brasno|85|3|Secer|99", tekst);
            Assert.False(File.Exists(fajl));
        }

        [Fact]
        public void Traka_AutomatskiMail_FormaDajeIzvestajIParametre()
        {
            string fajl = Path.Combine(Download, "CenovnikAuto.pdf");
            string tekst = null;
            // Neither mail nor PDF is on, and the form supplies automatic parameters, so the
            // button reads Automatski mail.
            var f = new FormaIzvestaja(null, t => SamoIzvoz(t, false, false))
            {
                AutomatskiIzvestaj = () => LoadExternalReport.VratiModelStampe("Magacin", "Kartica", Podaci(Artikli()))
            };
            using (Prikazi(f))
            using (var d = new Dijalozi(null, "OK") { PriPoruci = p => tekst = File.Exists(fajl) ? TekstPdf(fajl) : p })
            {
                Assert.Equal("Automatski mail", f.Dugme("wButton4").Text);
                f.Dugme("wButton4").PerformClick();
                Assert.Equal(new[] { "Greška: Microsoft Outlook nije instaliran. Slanje maila nije moguće." }, d.Poruke);
                // The PDF holds the report from AutomatskiIzvestaj, here Kartica, saved as
                // CenovnikAuto.pdf after nazivFajla.
                Assert.StartsWith("Kartica|Artikli|sifra|naziv|cena|1|Cokolada", tekst);

                // A null report from the form gives an error instead of a file.
                f.AutomatskiIzvestaj = () => null;
                f.Dugme("wButton4").PerformClick();
                Assert.Equal("Greška: Izveštaj za automatsko slanje mailom nije kreiran.", d.Poruke.Last());
            }
            // The automatic file is expected to be removed as well.
            Assert.False(File.Exists(fajl));
        }
    }
}
