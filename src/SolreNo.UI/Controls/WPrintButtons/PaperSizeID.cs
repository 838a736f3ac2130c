using System;
using System.Configuration;
using System.Drawing.Printing;

namespace SolreNo.UI.Controls.WPrintButtons
{
    /// <summary>
    /// Format papira za stampu Crystal izvestaja.
    /// </summary>
    public static class PaperSizeID
    {
        /// <summary>
        /// Da li se forma stampa na Letter formatu: appSettings "LetterForme" konfiguracije aplikacije
        /// je spisak imena takvih formi odvojenih znakom ';'.
        /// </summary>
        public static bool IsLetter(string nazivForme)
        {
            string forme = ConfigurationManager.AppSettings["LetterForme"] ?? string.Empty;
            foreach (string forma in forme.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (string.Equals(forma.Trim(), nazivForme, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Crystal kod formata papira (Windows DMPAPER_ kod, RawKind) za papir datog imena na datom stampacu;
        /// DefaultPaperSize ako ga stampac nema.
        /// </summary>
        public static CrystalDecisions.Shared.PaperSize GetPaperSizeID(string nazivStampaca, string nazivPapira)
        {
            PrinterSettings stampac = new PrinterSettings();
            stampac.PrinterName = nazivStampaca;
            foreach (PaperSize papir in stampac.PaperSizes)
            {
                if (string.Equals(papir.PaperName, nazivPapira, StringComparison.OrdinalIgnoreCase))
                    return (CrystalDecisions.Shared.PaperSize)papir.RawKind;
            }
            return CrystalDecisions.Shared.PaperSize.DefaultPaperSize;
        }
    }
}
