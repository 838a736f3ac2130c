using System;
using System.Configuration;
using System.Globalization;

using BazneKlase;

namespace BibliotekaKlasa
{
    /// <summary>
    /// Opsti podaci biblioteke: namespace formi aplikacije i tekst poruke po id-u.
    /// </summary>
    public static class Class1
    {
        /// <summary>
        /// Namespace formi aplikacije koje se otvaraju po imenu (appSettings "FormaNamespace").
        /// </summary>
        public static string pFormaNamespace
        {
            get { return ConfigurationManager.AppSettings["FormaNamespace"] ?? string.Empty; }
        }

        /// <summary>
        /// Tekst poruke po id-u.
        /// </summary>
        public static string EpH_GetTekstPoruke(int id)
        {
            return BazneFunkcije.dajTextPoruke(id.ToString(CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Podesavanja aplikacije.
    /// </summary>
    public static class EpAplUtilities
    {
        public static class CULTURE
        {
            /// <summary>
            /// Kultura aplikacije (nazivi dana, formati brojeva i datuma).
            /// </summary>
            public static CultureInfo AspCurrentCulture
            {
                get { return CultureInfo.CurrentCulture; }
            }
        }

        /// <summary>
        /// Otvara sacuvani dokument programom koji desktop ima za njegov tip. Otvaranje je posao desktopa:
        /// gde takvog programa nema (Mono na Linuxu bez asocijacije), dokument ostaje sacuvan, a posao uspesan.
        /// </summary>
        public static void EpH_OtvoriDokument(string putanja)
        {
            try { System.Diagnostics.Process.Start(putanja); }
            catch (System.ComponentModel.Win32Exception) { }
        }
    }

    /// <summary>
    /// Naziv tabele za parametar @tabela stored procedure konsulta.
    /// </summary>
    public static class KonfiguracijaSpVratiNazivTabela
    {
        /// <summary>
        /// Naziv tabele za konsult kontrolu forme. Konfiguracija idKonfiguracije (tekst) moze da za pojedine
        /// kontrole zada drugu tabelu, u obliku "PunNazivForme.NazivKontrole=tabela;...".
        /// Ako za kontrolu nista nije podeseno, vraca se zadata tabela.
        /// </summary>
        public static string VratiNazivTabeleStatStavka(string tabela, int idKonfiguracije, string nazivForme, string nazivKontrole)
        {
            string kljuc = nazivForme + "." + nazivKontrole;
            string konfiguracija = BazneFunkcije.GetStaticneStavkeKonfiguracijaPodatakString(idKonfiguracije);

            foreach (string stavka in konfiguracija.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int znak = stavka.IndexOf('=');
                if (znak > 0 && string.Equals(stavka.Substring(0, znak).Trim(), kljuc, StringComparison.OrdinalIgnoreCase))
                {
                    string podesenaTabela = stavka.Substring(znak + 1).Trim();
                    if (podesenaTabela.Length > 0)
                    {
                        return podesenaTabela;
                    }
                }
            }
            return tabela;
        }
    }
}
