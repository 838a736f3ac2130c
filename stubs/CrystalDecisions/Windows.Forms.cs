// Zamena za Crystal Reports (CrystalDecisions.Windows.Forms) — stand-in koji ne renderuje nista:
// kontrola samo drzi izvestaj (ReportSource) koji joj forma dodeli.
using System.Windows.Forms;

namespace CrystalDecisions.Windows.Forms
{
    public class CrystalReportViewer : Control
    {
        public object ReportSource { get; set; }

        /// <summary>
        /// Stand-in: nema Crystal engine-a ni stampaca, pa se ne stampa nista.
        /// </summary>
        public void PrintReport()
        {
        }
    }
}
