using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

namespace BibliotekaKlasa
{
    /// <summary>
    /// Opsta prosirenja sa prefiksom EpH_: provere i ciscenje teksta (nazivi fajlova, zaglavlja), duboka kopija,
    /// FirstOrDefault sa zadatom podrazumevanom vrednoscu, slika iz niza bajtova, kolona grida po DataPropertyName.
    /// </summary>
    public static class EpExtendedMethodes
    {
        /// <summary>
        /// Znakovi koji ne smeju u naziv fajla (Windows skup, da bi nazivi bili isti na svim sistemima).
        /// </summary>
        private static readonly char[] NEDOZVOLJENI_ZNACI_FAJLA = "<>:\"/\\|?*".ToCharArray()
            .Concat(Enumerable.Range(0, 32).Select(i => (char)i))
            .Concat(Path.GetInvalidFileNameChars())
            .Distinct()
            .ToArray();

        #region Tekst

        public static bool EpH_IsNullOrWhiteSpace(this string tekst)
        {
            return string.IsNullOrWhiteSpace(tekst);
        }

        /// <summary>
        /// Isto, za poziv bez primaoca (using static), gde extension metoda nije dostupna.
        /// </summary>
        public static bool EpH_IsNullOrWhiteSpace(object vrednost)
        {
            return vrednost == null || vrednost == DBNull.Value || string.IsNullOrWhiteSpace(vrednost.ToString());
        }

        /// <summary>
        /// Zamenjuje znakove koji ne smeju u naziv fajla zadatim tekstom.
        /// </summary>
        public static string EpH_RemoveInvalidFilePathCharacters(this string tekst, string zamena)
        {
            if (string.IsNullOrEmpty(tekst))
            {
                return tekst;
            }
            System.Text.StringBuilder rezultat = new System.Text.StringBuilder(tekst.Length);
            foreach (char znak in tekst)
            {
                if (Array.IndexOf(NEDOZVOLJENI_ZNACI_FAJLA, znak) >= 0)
                {
                    rezultat.Append(zamena);
                }
                else
                {
                    rezultat.Append(znak);
                }
            }
            return rezultat.ToString();
        }

        /// <summary>
        /// Tekst vrednosti u kome je svako pojavljivanje teksta "staro" zamenjeno tekstom "novo".
        /// </summary>
        public static string EpH_ToStringReplaceChar(this object vrednost, string staro, string novo)
        {
            string tekst = vrednost == null ? "" : vrednost.ToString();
            return tekst.Replace(staro, novo ?? "");
        }

        /// <summary>
        /// Tekst sa velikim prvim slovom.
        /// </summary>
        public static string EpH_ToUpperFirstLetter(this string tekst)
        {
            if (string.IsNullOrEmpty(tekst))
            {
                return tekst;
            }
            return char.ToUpper(tekst[0], CultureInfo.CurrentCulture) + tekst.Substring(1);
        }

        #endregion

        #region Kolekcije i objekti

        /// <summary>
        /// Duboka kopija objekta (binarnom serijalizacijom; tip mora biti [Serializable]).
        /// </summary>
        public static T EpH_DeepClone<T>(this T objekat)
        {
            if (objekat == null)
            {
                return default(T);
            }
            BinaryFormatter formatter = new BinaryFormatter();
            using (MemoryStream stream = new MemoryStream())
            {
                formatter.Serialize(stream, objekat);
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }

        /// <summary>
        /// Prvi element koji zadovoljava uslov, ili zadata podrazumevana vrednost.
        /// </summary>
        public static T EpH_FirstOrDefault<T>(this IEnumerable<T> izvor, Func<T, bool> uslov, T podrazumevano)
        {
            if (izvor != null)
            {
                foreach (T element in izvor)
                {
                    if (uslov(element))
                    {
                        return element;
                    }
                }
            }
            return podrazumevano;
        }

        #endregion

        #region Slike i grid

        /// <summary>
        /// Slika iz niza bajtova (npr. QR kod).
        /// </summary>
        public static Image EpH_ByteArrayToImage(byte[] bajtovi)
        {
            using (MemoryStream stream = new MemoryStream(bajtovi))
            using (Image slika = Image.FromStream(stream))
            {
                return new Bitmap(slika);
            }
        }

        /// <summary>
        /// Kolona grida po DataPropertyName (null ako je nema).
        /// </summary>
        public static DataGridViewColumn EpH_GetColumnByDataPropertyName(this DataGridView grid, string dataPropertyName)
        {
            return grid.Columns.Cast<DataGridViewColumn>()
                .FirstOrDefault(p => string.Equals(p.DataPropertyName, dataPropertyName, StringComparison.OrdinalIgnoreCase));
        }

        #endregion
    }
}
