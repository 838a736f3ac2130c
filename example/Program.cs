/*
 * Starts a demo window for the library. It shows a grid of four sample items, a report over the
 * same data and a vertical print bar on the right. A top panel holds input controls and buttons.
 * Each button or bar click builds a fresh exporter, importer or dialog and runs one library call.
 * The grid is the only shared state. Grid exports read whatever the grid currently shows. The
 * template export and the report keep the original item table.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using BibliotekaKlasa;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Windows.Forms;
using SolreNo.UI;
using SolreNo.UI.Controls;
using SolreNo.UI.Controls.WConsult;
using SolreNo.UI.Controls.WPrintButtonsVertical;
using SolreNo.UI.Controls.WStaticItems;
using SolreNo.UI.Dialogs;
using SolreNo.UI.Stampa;
using SolreNo.UI.Stampa.ExcelDokumenta;

namespace SolreNo.UI.Example
{
    // Kratak program koji pokrece biblioteku: prozor sa gridom primera, trakom za stampu/export
    // nad izvestajem tih podataka i kontrolama biblioteke. Svaka akcija je poziv same biblioteke.
    static class Program
    {
        [STAThread]
        static void Main()
        {
            // Called first, before visual styles are enabled or any control is constructed.
            SolreNo.UI.Stubs.FontResolver.Postavi();
            // Must run before the first control is created, or that control keeps the classic
            // look.
            Application.EnableVisualStyles();
            Application.Run(new GlavnaForma());
        }
    }

    class GlavnaForma : Form
    {
        /// <summary>
        /// Shared by the constructor, the CSV buttons and IzveziGrid. Exports read from this grid,
        /// not from the table directly.
        /// </summary>
        DataGridView dgv = new DataGridView { Dock = DockStyle.Fill };

        public GlavnaForma()
        {
            Text = "SolreNo.UI - primer";
            Size = new Size(1100, 700);

            // The grid binds to this table. The report receives the DataSet that contains it.
            DataTable artikli = new DataTable("Artikli");
            artikli.Columns.Add("Sifra", typeof(int));
            artikli.Columns.Add("Naziv", typeof(string));
            artikli.Columns.Add("Kolicina", typeof(decimal));
            artikli.Columns.Add("Cena", typeof(decimal));
            artikli.Columns.Add("Datum", typeof(DateTime));
            artikli.Rows.Add(1, "Brasno T-500", 120m, 65.50m, new DateTime(2026, 12, 1));
            artikli.Rows.Add(2, "Secer kristal", 80m, 99.90m, new DateTime(2026, 12, 2));
            artikli.Rows.Add(3, "Ulje suncokretovo", 45m, 189.00m, new DateTime(2026, 12, 3));
            artikli.Rows.Add(4, "So morska", 200m, 39.99m, new DateTime(2026, 12, 4));
            DataSet uzorak = new DataSet("Uzorak");
            uzorak.Tables.Add(artikli);
            dgv.DataSource = artikli;

            // izvestaj nad podacima primera i traka za stampu/export
            ReportDocument izvestaj = new ReportDocument();
            // The report gets the whole DataSet, so it sees the same rows that the grid shows at
            // startup.
            izvestaj.SetDataSource(uzorak);
            // viewer stoji na samoj formi: tu ga traze sve akcije trake (stampa, PDF, mail)
            CrystalReportViewer viewer = new CrystalReportViewer { Dock = DockStyle.Bottom, Height = 200, ReportSource = izvestaj };

            WPrintButtonsVertical traka = new WPrintButtonsVertical { Dock = DockStyle.Right };
            // Both grid-export buttons go through IzveziGrid and differ only in which export
            // method runs. The template button bypasses the grid and always exports the captured
            // item table.
            traka.WPrintButtonsVerticalC1Click += (s, e) => IzveziGrid(x => x.EpH_ExportExcel_UNI_DGV());
            traka.WPrintButtonsVerticalRawExcelClick += (s, e) => IzveziGrid(x => x.EpH_ExportExcel_UNI_DGV_RAW());
            traka.WPrintButtonsVerticalTemplateExcelClick += (s, e) => CreateExcelC1.ExportExcelPlainDetailGrid(artikli, "Artikli", "artikli", null);

            // kontrole za unos (baza: stand-in SQL Servera, vidi README)
            FlowLayoutPanel kontrole = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 150 };
            // A two-column id/text table of places that feeds the autocomplete combo box.
            DataTable mesta = new DataTable();
            mesta.Columns.Add("id", typeof(int));
            mesta.Columns.Add("podatak", typeof(string));
            mesta.Rows.Add(1, "Beograd");
            mesta.Rows.Add(2, "Novi Sad");
            mesta.Rows.Add(3, "Nis");
            kontrole.Controls.Add(new WComboBoxAutocomplete { DataSource = mesta, Width = 200 });
            // Numeric mask limited to values from 0 to 1000.
            kontrole.Controls.Add(new WTextBoxBaseAllowNull { Mask = WEditBox_Mask.Numeric, DecMinValue = 0, DecMaxValue = 1000, Width = 100 });
            // These three controls are configured only by names of tables, procedures and forms.
            // The form runs no query of its own.
            kontrole.Controls.Add(new WStaticItems { StaticTableID = 645, TextID = "0" });
            kontrole.Controls.Add(new WConsult { SPGetData = "sp_VratiKonsultPodatak", Table = "m_Partner", ParameterID = "4", BwsForm = "BwsPartner" });
            kontrole.Controls.Add(new WMultiSelect { pKojaSp = "sp_VratiMultiSelectStavke", pKojaSpTabela = "m_Artikal", ModelSifra = SifraModel.Sifra });
            // The handler is subscribed before the export call so that it is in place when the
            // export raises StartExport. It sets the file name and a semicolon separator.
            Dugme(kontrole, "CSV", () =>
            {
                EpH_ExportToAny.EpH_CSVExports csv = new EpH_ExportToAny.EpH_CSVExports();
                csv.SetCurentExport(EpH_ExportType.GridExport, "CSV", dgv, "");
                csv.EpH_StartExport += (s, e) => { e.EpH_FILE_NAME = "Artikli"; e.EpH_CSV_Separator = ";"; };
                csv.EpH_ExportCSV_UNI_DGV();
            });
            // If the import is not cancelled, the grid is rebound to the imported table. The
            // report and the template export still use the original item table.
            Dugme(kontrole, "Uvoz CSV", () =>
            {
                EpH_ImportFromAny.EpH_CSVImports uvoz = new EpH_ImportFromAny.EpH_CSVImports();
                uvoz.SetCurentImport(EpH_ImportType.NONE, "Uvoz", dgv, "");
                uvoz.EpH_StopImport += (s, e) => { if (!e.EpH_Cancel) dgv.DataSource = e.EpH_DT; };
                uvoz.EpH_ImportFromCSV_UNI();
            });
            Dugme(kontrole, "Pitalica", () => PitalicaFileDialog.PrikaziDialog("Model 1", "Model 2"));
            Dugme(kontrole, "Izbor modela", () =>
            {
                DataTable modeli = new DataTable();
                modeli.Columns.Add("NazivModela", typeof(string));
                modeli.Columns.Add("Template", typeof(string));
                modeli.Rows.Add("Cenovnik", "cenovnik.xls");
                new IzborModela(modeli).ShowDialog();
            });

            // Docking is laid out in reverse order of adding. So the right bar docks first at full
            // height, then the top panel, then the bottom viewer. The Fill grid, added first, gets
            // whatever space is left.
            Controls.Add(dgv);
            Controls.Add(viewer);
            Controls.Add(kontrole);
            Controls.Add(traka);
        }

        /// <summary>
        /// A new exporter is built on every click. The StartExport handler names both the file and
        /// the sheet. The bool returned by the chosen method is ignored.
        /// </summary>
        void IzveziGrid(Func<EpH_ExportToAny.EpH_ExcelExports, bool> metoda)
        {
            EpH_ExportToAny.EpH_ExcelExports x = new EpH_ExportToAny.EpH_ExcelExports();
            x.SetCurentExport(EpH_ExportType.GridExport, "Artikli", dgv, "");
            x.EpH_StartExport += (s, e) => { e.EpH_FILE_NAME = "Artikli"; e.EpH_SHEET_NAME = "Artikli"; };
            metoda(x);
        }

        /// <summary>
        /// Adds an auto-sized button that runs the given action on click.
        /// </summary>
        static void Dugme(Control panel, string tekst, Action akcija)
        {
            Button dugme = new Button { Text = tekst, AutoSize = true };
            dugme.Click += (s, e) => akcija();
            panel.Controls.Add(dugme);
        }
    }
}
