using System.Configuration;
using System.Data.SqlClient;

namespace BazneKlase
{
    /// <summary>
    /// Stanje sesije ERP-a: aktivno preduzece, jezik, korisnik, poslovna godina i konekcija na bazu.
    /// Pocetne vrednosti se citaju iz appSettings, a konekcija iz connectionStrings ("HUBIE") konfiguracije aplikacije.
    /// </summary>
    public static class Setuj
    {
        #region Aktivno preduzece

        public static int pAktivnoPreduzece = CitajInt("AktivnoPreduzece");
        public static string pNazivAktivnogPreduzeca = CitajString("NazivAktivnogPreduzeca");
        public static string pAdresaAktivnogPreduzeca = CitajString("AdresaAktivnogPreduzeca");
        public static string pMestoAktivnogPreduzeca = CitajString("MestoAktivnogPreduzeca");

        #endregion

        #region Jezik, korisnik, poslovna godina

        public static int pGlavniJezik = CitajInt("GlavniJezik");
        public static int pSifraUsera = CitajInt("SifraUsera");
        public static int pFkPoslovnaGodina = CitajInt("PoslovnaGodina");

        #endregion

        #region Parametri izmedju formi

        public static string pParametar1 = string.Empty;
        public static string pParametar2 = string.Empty;
        public static string pParametar3 = string.Empty;
        public static string pParametar4 = string.Empty;
        public static string pParametar5 = string.Empty;

        /// <summary>
        /// Vrednost koju vraca forma za izbor (sifra izabranog sloga); null kada korisnik odustane.
        /// </summary>
        public static string pGlavniVratioSam;

        public static string xPomocnaPromenljiva;
        public static string xPomocnaPromenljiva2;

        #endregion

        #region Konekcija

        private static SqlConnection m_epConn;

        /// <summary>
        /// Zajednicka konekcija na bazu (connectionStrings "HUBIE"); pozivaoci je sami otvaraju i zatvaraju.
        /// </summary>
        public static SqlConnection epConn
        {
            get
            {
                if (m_epConn == null)
                {
                    ConnectionStringSettings podesavanje = ConfigurationManager.ConnectionStrings["HUBIE"];
                    if (podesavanje == null)
                        throw new ConfigurationErrorsException("U konfiguraciji aplikacije nedostaje connectionStrings \"HUBIE\".");
                    m_epConn = new SqlConnection(podesavanje.ConnectionString);
                }
                return m_epConn;
            }
        }

        #endregion

        private static string CitajString(string kljuc)
        {
            return ConfigurationManager.AppSettings[kljuc] ?? string.Empty;
        }

        private static int CitajInt(string kljuc)
        {
            int vrednost;
            int.TryParse(CitajString(kljuc).Trim(), out vrednost);
            return vrednost;
        }
    }
}
