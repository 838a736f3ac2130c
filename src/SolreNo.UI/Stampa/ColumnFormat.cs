using System.Drawing;

namespace SolreNo.UI.Stampa
{
    /// <summary>
    /// Format kolone za CreateExcelC1: naslov, broj decimala, velicina fonta, prelom teksta, formula, boja i poravnanje.
    /// </summary>
    public class ColumnFormat
    {
        public string naziv { get; set; }

        public int brojDecimala { get; set; }

        public int velicina { get; set; }

        public bool wrap { get; set; }

        public bool imaFormulu { get; set; }

        public Color bojakolone { get; set; }

        public CreateExcelC1.Poravnanje poravnanje { get; set; }
    }
}
