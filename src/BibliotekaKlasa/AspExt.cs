/*
 * Provides forgiving conversions. Integer, decimal and boolean conversions funnel through UDecimal
 * and then apply their own range or non-zero check. Dates use their own parse path. Each generic
 * extension boxes its argument and forwards to the object overload. Nothing here throws for bad
 * input: failure yields false, 0 or DateTime.MinValue.
 */
using System;
using System.Globalization;

namespace BibliotekaKlasa
{
    /// <summary>
    /// Konverzije "u ASP stilu": null i DBNull daju podrazumevanu vrednost, tekst se cita po tekucoj kulturi
    /// (pa po invariantnoj), a neuspela konverzija daje podrazumevanu vrednost umesto izuzetka.
    /// Svaka konverzija postoji kao obican poziv (AspExt.AspToInt32(x), i bez imena klase kroz
    /// "using static BibliotekaKlasa.AspExt") i kao prosirenje (x.AspToInt32()).
    /// </summary>
    public static class AspExt
    {
        #region Obicni pozivi

        /// <summary>
        /// Checks are tried in order. "True" gives true, "1" and "2.5" give true, "0" gives false,
        /// and "yes" gives false because it is neither a boolean nor a number.
        /// </summary>
        public static bool AspToBoolean(object vrednost)
        {
            if (JePrazno(vrednost))
            {
                return false;
            }
            if (vrednost is bool)
            {
                return (bool)vrednost;
            }
            string tekst = vrednost as string;
            if (tekst != null)
            {
                bool rezultat;
                if (bool.TryParse(tekst.Trim(), out rezultat))
                {
                    return rezultat;
                }
            }
            decimal broj;
            return UDecimal(vrednost, out broj) && broj != 0;
        }

        /// <summary>
        /// A DateTimeOffset keeps its clock time and drops the offset. Text is tried in the current
        /// culture first, then the invariant one.
        /// </summary>
        public static DateTime AspToDateTime(object vrednost)
        {
            if (JePrazno(vrednost))
            {
                return DateTime.MinValue;
            }
            if (vrednost is DateTime)
            {
                return (DateTime)vrednost;
            }
            if (vrednost is DateTimeOffset)
            {
                return ((DateTimeOffset)vrednost).DateTime;
            }
            string tekst = vrednost.ToString().Trim();
            DateTime datum;
            if (DateTime.TryParse(tekst, CultureInfo.CurrentCulture, DateTimeStyles.None, out datum)
                || DateTime.TryParse(tekst, CultureInfo.InvariantCulture, DateTimeStyles.None, out datum))
            {
                return datum;
            }
            return DateTime.MinValue;
        }

        public static decimal AspToDecimal(object vrednost)
        {
            decimal broj;
            return UDecimal(vrednost, out broj) ? broj : 0m;
        }

        /// <summary>
        /// The range check happens before Convert, so 40000 gives 0 instead of an overflow. Convert
        /// rounds halves to even: 2.5 gives 2 and 3.5 gives 4.
        /// </summary>
        public static short AspToInt16(object vrednost)
        {
            decimal broj;
            if (UDecimal(vrednost, out broj) && broj >= short.MinValue && broj <= short.MaxValue)
            {
                return Convert.ToInt16(broj);
            }
            return 0;
        }

        public static int AspToInt32(object vrednost)
        {
            decimal broj;
            if (UDecimal(vrednost, out broj) && broj >= int.MinValue && broj <= int.MaxValue)
            {
                return Convert.ToInt32(broj);
            }
            return 0;
        }

        public static long AspToInt64(object vrednost)
        {
            decimal broj;
            if (UDecimal(vrednost, out broj) && broj >= long.MinValue && broj <= long.MaxValue)
            {
                return Convert.ToInt64(broj);
            }
            return 0;
        }

        #endregion

        #region Prosirenja

        /// <summary>
        /// The object cast is needed here. Without it, overload resolution picks this generic
        /// method again and recurses forever. With it, the non-generic overload wins the tie.
        /// </summary>
        public static bool AspToBoolean<T>(this T vrednost)
        {
            return AspToBoolean((object)vrednost);
        }

        public static DateTime AspToDateTime<T>(this T vrednost)
        {
            return AspToDateTime((object)vrednost);
        }

        public static decimal AspToDecimal<T>(this T vrednost)
        {
            return AspToDecimal((object)vrednost);
        }

        public static short AspToInt16<T>(this T vrednost)
        {
            return AspToInt16((object)vrednost);
        }

        public static int AspToInt32<T>(this T vrednost)
        {
            return AspToInt32((object)vrednost);
        }

        public static long AspToInt64<T>(this T vrednost)
        {
            return AspToInt64((object)vrednost);
        }

        /// <summary>
        /// Decimalni broj kao tekst sa zadatim brojem decimala (tekuca kultura, sa separatorom hiljada).
        /// </summary>
        public static string AspDecimalString(this decimal vrednost, int brojDecimala)
        {
            // With 2 decimals, 1234.5m becomes 1234.50 with the current culture's group and
            // decimal separators.
            return vrednost.ToString("N" + brojDecimala.ToString(CultureInfo.InvariantCulture), CultureInfo.CurrentCulture);
        }

        #endregion

        #region Pomocne

        private static bool JePrazno(object vrednost)
        {
            return vrednost == null || vrednost is DBNull;
        }

        /// <summary>
        /// Broj iz vrednosti: brojevi, logicke vrednosti i enumi se konvertuju, tekst se cita po tekucoj pa po invariantnoj kulturi.
        /// </summary>
        private static bool UDecimal(object vrednost, out decimal broj)
        {
            broj = 0m;
            if (JePrazno(vrednost))
            {
                return false;
            }
            // A char is read as its one-character text, so '7' gives 7. The current culture wins
            // when both could parse: in an en-US culture "1,5" reads as 15, not 1.5.
            if (vrednost is string || vrednost is char)
            {
                string tekst = vrednost.ToString().Trim();
                return decimal.TryParse(tekst, NumberStyles.Any, CultureInfo.CurrentCulture, out broj)
                    || decimal.TryParse(tekst, NumberStyles.Any, CultureInfo.InvariantCulture, out broj);
            }
            // Dates never become numbers, so AspToBoolean of a DateTime is false and AspToInt32 is
            // 0.
            if (vrednost is DateTime || vrednost is DateTimeOffset)
            {
                return false;
            }
            // Covers numbers, bool (true gives 1) and enums (their underlying value). Conversion
            // failures are caught and reported as false.
            if (vrednost is IConvertible)
            {
                try
                {
                    broj = Convert.ToDecimal(vrednost, CultureInfo.CurrentCulture);
                    return true;
                }
                catch (Exception ex) when (ex is InvalidCastException || ex is OverflowException || ex is FormatException)
                {
                    return false;
                }
            }
            // Values of any other type fall back to parsing their ToString text.
            string ostalo = vrednost.ToString().Trim();
            return decimal.TryParse(ostalo, NumberStyles.Any, CultureInfo.CurrentCulture, out broj)
                || decimal.TryParse(ostalo, NumberStyles.Any, CultureInfo.InvariantCulture, out broj);
        }

        #endregion
    }
}
