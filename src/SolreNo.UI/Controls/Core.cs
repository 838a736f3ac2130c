using System.Globalization;

namespace SolreNo.UI.Controls
{
    /// <summary>
    /// Pomocne funkcije kontrola.
    /// </summary>
    public static class Core
    {
        /// <summary>
        /// Tekst (i nedovrsen unos, npr. "-" ili "") u decimal po tekucoj kulturi; sta se ne moze procitati daje 0.
        /// </summary>
        public static decimal ConvertToDeciaml(string tekst)
        {
            decimal vrednost;
            decimal.TryParse(tekst, NumberStyles.Number, CultureInfo.CurrentCulture, out vrednost);
            return vrednost;
        }
    }
}
