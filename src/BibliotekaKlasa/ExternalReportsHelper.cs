using System;
using System.IO;
using System.Windows.Forms;

using CrystalDecisions.CrystalReports.Engine;

namespace BibliotekaKlasa
{
    /// <summary>
    /// Ucitavanje eksternih Crystal izvestaja (.rpt) sa diska.
    /// </summary>
    public static class ExternalReportsHelper
    {
        /// <summary>
        /// Ucitava izvestaj nazivReporta.rpt iz foldera putanja (relativno u odnosu na folder aplikacije).
        /// Kada ucitavanje ne uspe: ako je bacajIzuzetak, baca izuzetak sa grupom greske, inace vraca null.
        /// </summary>
        public static ReportDocument KreirajReportSaPutanje(string putanja, string nazivReporta, bool bacajIzuzetak, ErrorHandling grupaGreske)
        {
            char[] separatori = { '\\', '/' };
            string folder = Path.Combine(Application.StartupPath,
                string.Join(Path.DirectorySeparatorChar.ToString(), (putanja ?? "").Split(separatori, StringSplitOptions.RemoveEmptyEntries)));
            string fajl = Path.Combine(folder, nazivReporta + ".rpt");

            try
            {
                ReportDocument report = new ReportDocument();
                report.Load(fajl);
                return report;
            }
            catch (Exception ex)
            {
                if (bacajIzuzetak)
                {
                    throw new InvalidOperationException("[" + grupaGreske + "] Izveštaj " + fajl + " nije moguće učitati: " + ex.Message, ex);
                }
                return null;
            }
        }
    }
}
