using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace BazneKlase
{
    /// <summary>
    /// Tekstovi i konfiguracija iz ugradjenog resursa "BazneKlase.Tekstovi.tsv".
    /// Svaki red: vrsta TAB id TAB tekst, vrsta je poruka, caption, konfiguracija ili leksem.
    /// Resurs se cita jednom, pri prvom pozivu.
    /// </summary>
    internal static class Tekstovi
    {
        private static readonly Dictionary<string, string> m_Tekstovi = Ucitaj();

        /// <summary>
        /// Tekst za vrstu i id; null ako takav red ne postoji.
        /// </summary>
        internal static string Daj(string vrsta, object id)
        {
            string tekst;
            if (id == null) return null;
            return m_Tekstovi.TryGetValue(vrsta + "\t" + id.ToString().Trim(), out tekst) ? tekst : null;
        }

        private static Dictionary<string, string> Ucitaj()
        {
            Dictionary<string, string> tekstovi = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            using (Stream tok = typeof(Tekstovi).Assembly.GetManifestResourceStream("BazneKlase.Tekstovi.tsv"))
            {
                if (tok == null) return tekstovi;
                using (StreamReader citac = new StreamReader(tok, Encoding.UTF8))
                {
                    string red;
                    while ((red = citac.ReadLine()) != null)
                    {
                        string[] delovi = red.Split(new char[] { '\t' }, 3);
                        if (delovi.Length < 3) continue;
                        tekstovi[delovi[0].Trim() + "\t" + delovi[1].Trim()] = delovi[2];
                    }
                }
            }
            return tekstovi;
        }
    }
}
