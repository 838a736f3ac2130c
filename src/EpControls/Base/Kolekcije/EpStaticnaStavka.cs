/*
 * Copies one static-table row into read-only properties: the id is converted directly, so that
 * column must exist and be non-null, while the text columns pass through Kolona.
 */
using System.Data;

namespace EpControls.Base.Kolekcije
{
    /// <summary>
    /// Jedna staticna stavka (red sifarnika staticnih tabela).
    /// </summary>
    public class EpStaticnaStavka
    {
        internal EpStaticnaStavka(DataRow red)
        {
            Fk_Stat_Stavke = System.Convert.ToInt32(red["Fk_Stat_Stavke"]);
            Naziv_Stavke = Kolona(red, "Naziv_Stavke");
            Opis_Stavke = Kolona(red, "Opis_Stavke");
            Parametar_Stavke2 = Kolona(red, "Parametar_Stavke2");
        }

        internal int Fk_Stat_Stavke { get; private set; }

        public string Naziv_Stavke { get; private set; }

        public string Opis_Stavke { get; private set; }

        public string Parametar_Stavke2 { get; private set; }

        private static string Kolona(DataRow red, string kolona)
        {
            // A missing column or a DBNull value yields an empty string; any present text is
            // trimmed.
            return red.Table.Columns.Contains(kolona) ? red[kolona].ToString().Trim() : string.Empty;
        }
    }
}
