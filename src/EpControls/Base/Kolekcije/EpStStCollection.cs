using System.Collections.Generic;

namespace EpControls.Base.Kolekcije
{
    /// <summary>
    /// Stavke jedne staticne tabele, sa nazivom tabele.
    /// </summary>
    public class EpStStCollection : List<EpStaticnaStavka>
    {
        private readonly string m_NazivStaticneTabele;

        internal EpStStCollection(string nazivStaticneTabele)
        {
            m_NazivStaticneTabele = nazivStaticneTabele;
        }

        public string GetNazivStaticneTabele()
        {
            return m_NazivStaticneTabele;
        }

        /// <summary>
        /// Stavka sa datim id-om (Fk_Stat_Stavke); null ako je nema.
        /// </summary>
        public EpStaticnaStavka GetStavkaByID(int id)
        {
            return Find(s => s.Fk_Stat_Stavke == id);
        }
    }
}
