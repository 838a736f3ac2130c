using System.Configuration;

namespace Europos.Systems.Configurations
{
    /// <summary>
    /// Podesavanja aplikacije (App.config).
    /// </summary>
    public class AppSettingsHelper
    {
        /// <summary>
        /// Konekcioni string baze po imenu iz connectionStrings (npr. "HUBIE").
        /// </summary>
        public static string FormirajKonekcioniStringZaBazu(string baza)
        {
            ConnectionStringSettings podesavanje = ConfigurationManager.ConnectionStrings[baza];
            if (podesavanje == null)
                throw new ConfigurationErrorsException("U konfiguraciji aplikacije nedostaje connectionStrings \"" + baza + "\".");
            return podesavanje.ConnectionString;
        }
    }
}
