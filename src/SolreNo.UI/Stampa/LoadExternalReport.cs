/*
 * Loads a Crystal Reports document from an ExternalReports path, optionally in a subfolder given
 * by NameSpace, and binds a DataSet to it. The two-argument overload uses no subfolder, and on any
 * failure the caller gets null after an error dialog.
 */
using CrystalDecisions.CrystalReports.Engine;
using System.Windows.Forms;
using BazneKlase;
using BibliotekaKlasa;
using Europos.Systems.ErrorHandling;
using System.Data;

namespace SolreNo.UI.Stampa
{
    public class LoadExternalReport
    {
        public LoadExternalReport()
        {
        }
        public static ReportDocument VratiModelStampe(string NameSpace, string ReportFileNameNoExt, DataSet DS_DataSource)
        {
            if (NameSpace.Length > 0)
                NameSpace = "\\" + NameSpace;
            ReportDocument m_ReportDocument = new ReportDocument();
            string strPath = Application.StartupPath.ToString() + "\\ExternalReports\\" + NameSpace + ReportFileNameNoExt + ".rpt";
            string newPath = "ExternalReports\\" + NameSpace;
            try
            {
                // The third argument comes from a configuration value compared with 1; an
                // exception from loading or from SetDataSource is swallowed and leaves the result
                // null.
                m_ReportDocument = ExternalReportsHelper.KreirajReportSaPutanje(
                    newPath,
                    ReportFileNameNoExt, 
                    BazneFunkcije.GetStaticneStavkeKonfiguracijaPodatakInt(7508) != 1,
                    BibliotekaKlasa.ErrorHandling.Group5);
               
                m_ReportDocument.SetDataSource(DS_DataSource);
            }
            catch
            {
                m_ReportDocument = null;
            }
            // A null result is returned only after an error dialog naming the report file.
            if (m_ReportDocument == null)
            {
                Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku("Neuspelo učitavanje externog izveštaja: \n" + ReportFileNameNoExt);
            }
            return m_ReportDocument;
        }

        public static ReportDocument VratiModelStampe(string ReportFileNameNoExt, DataSet DS_DataSource)
        {
            return VratiModelStampe(string.Empty, ReportFileNameNoExt, DS_DataSource);
        }
    }
}
