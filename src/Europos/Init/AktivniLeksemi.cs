using Europos.DomenskiModel;

namespace Europos.Init
{
    /// <summary>
    /// Leksemi (tekstovi po id-u) aktivnog jezika, iz resursa BazneKlase.Tekstovi.tsv (vrsta "leksem").
    /// </summary>
    public class AktivniLeksemi
    {
        /// <summary>
        /// Leksem po id-u kao DomenskiObjekatNaziv; za nepostojeci id Originalni je prazan string.
        /// </summary>
        public static object GetLeksemu(long id)
        {
            return new DomenskiObjekatNaziv(new Naziv(global::BazneKlase.Tekstovi.Daj("leksem", id) ?? string.Empty));
        }
    }
}
