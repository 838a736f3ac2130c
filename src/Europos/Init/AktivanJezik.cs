using System.Configuration;

namespace Europos.Init
{
    /// <summary>
    /// Aktivni jezik korisnickog interfejsa.
    /// </summary>
    public class AktivanJezik
    {
        /// <summary>
        /// Podaci aktivnog jezika.
        /// </summary>
        public static class Jezik
        {
            /// <summary>
            /// Naziv kulture aktivnog jezika (npr. "sr-Latn-CS") iz appSettings "NazivKulture" konfiguracije aplikacije;
            /// null ako nije podesen (pozivaoci tada koriste svoju podrazumevanu kulturu).
            /// </summary>
            public static string NazivKulture
            {
                get { return ConfigurationManager.AppSettings["NazivKulture"]; }
            }
        }
    }
}
