namespace SolreNo.UI.Stampa
{
    public partial class CreateExcelC1
    {
        /// <summary>
        /// horizontalno poravnanje celije (stilCelijeDetalja, XLC1Styler)
        /// </summary>
        public enum Poravnanje
        {
            Levo,
            Desno,
            Sredina
        }

        /// <summary>
        /// true = export uvek u .xlsx, bez obzira na broj redova
        /// </summary>
        public static bool ForsiramXLSX;

        /// <summary>
        /// putanja poslednjeg uspesno exportovanog fajla ("" ako export nije uspeo)
        /// </summary>
        public static string PutanjaExporta;
    }
}
