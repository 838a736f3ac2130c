/*
 * One method yields a Crystal Reports ReportDocument for a print model and title, and the other
 * returns a bool and fills subject, body, recipient, model, file name and title.
 */
using CrystalDecisions.CrystalReports.Engine;

namespace SolreNo.UI.Stampa
{
    public interface IAutomatskiMail
    {
        ReportDocument DajReportDokument(string automatskiModelStampe, string naslovStampe);
        bool ParametriAutomatskogMaila(out string subject, out string body, out string primalac, 
            out string automatskiModelStampe, out string nazivFajla, out string naslovStampe);

    }
}
