using System;
using System.Windows.Forms;

namespace BazneKlase
{
    /// <summary>
    /// Zajednicke funkcije: tekstovi poruka i natpisa po id-u, konfiguracioni podaci po id-u
    /// i otvaranje forme za izbor (browse) podesene za konsult.
    /// Tekstovi i konfiguracija su u resursu BazneKlase.Tekstovi.tsv.
    /// Id koga nema daje prazan string (odnosno 0): pozivaoci prazan natpis preskacu
    /// (npr. Stampa/C_/Exporti/EpH_ExportToAny.cs proverava EpH_IsNullOrWhiteSpace), a prazna/0
    /// konfiguracija znaci "nije podeseno" i oni tada koriste svoju podrazumevanu vrednost (EpDownload, 104, ...).
    /// </summary>
    public static class BazneFunkcije
    {
        #region Tekstovi

        /// <summary>
        /// Tekst poruke po id-u.
        /// </summary>
        public static string dajTextPoruke(string id)
        {
            return Tekstovi.Daj("poruka", id) ?? string.Empty;
        }

        /// <summary>
        /// Natpis (caption) po id-u leksema.
        /// </summary>
        public static string bfMojCaption(string id)
        {
            return Tekstovi.Daj("caption", id) ?? string.Empty;
        }

        #endregion

        #region Konfiguracija

        public static int GetStaticneStavkeKonfiguracijaPodatakInt(int id)
        {
            int vrednost;
            int.TryParse(GetStaticneStavkeKonfiguracijaPodatakString(id).Trim(), out vrednost);
            return vrednost;
        }

        public static string GetStaticneStavkeKonfiguracijaPodatakString(int id)
        {
            return Tekstovi.Daj("konfiguracija", id) ?? string.Empty;
        }

        #endregion

        #region Forma za izbor

        /// <summary>
        /// Da li za browse formu postoji podesena stored procedura (konfiguracija: id = ime forme, tekst = SP).
        /// </summary>
        public static bool meVratiSPzaFormu(string forma)
        {
            return !string.IsNullOrEmpty(forma) && !string.IsNullOrEmpty(Tekstovi.Daj("konfiguracija", forma));
        }

        /// <summary>
        /// Otvara modalno formu za izbor; izabrana sifra se vraca u Setuj.pGlavniVratioSam (null ako se odustane).
        /// Ako u namespace-u formi postoji forma tog imena, otvara se ona, inace opsta forma sa gridom
        /// punjenim iz podesene stored procedure.
        /// </summary>
        public static void bfStartujFormu(string nameSpace, string forma)
        {
            Setuj.pGlavniVratioSam = null;
            try
            {
                Type tip = null;
                foreach (System.Reflection.Assembly sklop in AppDomain.CurrentDomain.GetAssemblies())
                {
                    tip = sklop.GetType(nameSpace + "." + forma, false, true);
                    if (tip != null) break;
                }

                if (tip != null && typeof(Form).IsAssignableFrom(tip))
                {
                    using (Form f = (Form)Activator.CreateInstance(tip))
                        f.ShowDialog();
                    return;
                }

                using (FormaZaIzbor f = new FormaZaIzbor(forma, Tekstovi.Daj("konfiguracija", forma)))
                {
                    if (f.ShowDialog() == DialogResult.OK)
                        Setuj.pGlavniVratioSam = f.IzabranaSifra;
                }
            }
            catch (Exception ex)
            {
                EpUtil.EpMessageBox.Show(forma, ex.Message, true, EpUtil.EpMessageBoxType.OK, EpUtil.EpMessageBoxIcon.Error);
            }
        }

        #endregion
    }
}
