// Zamena za ComponentOne C1.C1Excel (stand-in): XLStyle i enumeracije stila.
// Stil je deljeni, promenljivi objekat: ista instanca moze biti postavljena na vise celija,
// i izmena stila (npr. sheet[r,c].Style.BorderTop = ...) vazi svuda gde je postavljen.
// U NPOI stil celije se pretvara tek pri C1XLBook.Save.
using System;
using System.Drawing;
using System.Globalization;
using System.Text;

namespace C1.C1Excel
{
    public enum XLAlignHorzEnum
    {
        General,
        Left,
        Center,
        Right
    }

    public enum XLAlignVertEnum
    {
        Bottom,
        Center,
        Top
    }

    public enum XLLineStyleEnum
    {
        None,
        Thin,
        Medium,
        Double
    }

    public class XLStyle
    {
        public XLStyle(C1XLBook book)
        {
        }

        #region svojstva

        /// <summary>Font celije; null = podrazumevani font knjige.</summary>
        public Font Font { get; set; }
        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
        public XLAlignHorzEnum AlignHorz { get; set; }
        public XLAlignVertEnum AlignVert { get; set; }

        private string _format = "";
        /// <summary>Format broja/datuma (Excel format; prihvata i .NET format kolone grida).</summary>
        public string Format
        {
            get { return _format; }
            set { _format = value ?? ""; }
        }

        public bool WordWrap { get; set; }

        public XLLineStyleEnum BorderTop { get; set; }
        public XLLineStyleEnum BorderBottom { get; set; }
        public XLLineStyleEnum BorderLeft { get; set; }
        public XLLineStyleEnum BorderRight { get; set; }

        public Color BorderColorTop { get; set; }
        public Color BorderColorBottom { get; set; }
        public Color BorderColorLeft { get; set; }
        public Color BorderColorRight { get; set; }

        #endregion

        /// <summary>Nova, nezavisna kopija stila (isti tip, iste vrednosti).</summary>
        public XLStyle Clone()
        {
            return (XLStyle)MemberwiseClone();
        }

        /// <summary>Kljuc sadrzaja stila: isti sadrzaj = isti NPOI stil pri snimanju.</summary>
        internal string KljucSadrzaja()
        {
            StringBuilder sb = new StringBuilder();
            if (Font != null)
                sb.Append(ImeFonta(Font)).Append('|').Append(Font.SizeInPoints.ToString(CultureInfo.InvariantCulture)).Append('|').Append((int)Font.Style);
            sb.Append('|').Append(ForeColor.ToArgb()).Append('|').Append(BackColor.ToArgb());
            sb.Append('|').Append((int)AlignHorz).Append('|').Append((int)AlignVert).Append('|').Append(WordWrap);
            sb.Append('|').Append((int)BorderTop).Append((int)BorderBottom).Append((int)BorderLeft).Append((int)BorderRight);
            sb.Append('|').Append(BorderColorTop.ToArgb()).Append('|').Append(BorderColorBottom.ToArgb());
            sb.Append('|').Append(BorderColorLeft.ToArgb()).Append('|').Append(BorderColorRight.ToArgb());
            sb.Append('|').Append(Format);
            return sb.ToString();
        }

        /// <summary>Ime fonta kako ga je kod zadao (Mono na Linuxu zamenjuje nepostojecu familiju).</summary>
        internal static string ImeFonta(Font font)
        {
            return string.IsNullOrEmpty(font.OriginalFontName) ? font.Name : font.OriginalFontName;
        }

        #region konverzija formata

        /// <summary>Excel format (npr. "#,##0.00", "dd.mm.yyyy hh:mm") u .NET format za ToString.</summary>
        public static string FormatXLToDotNet(string xlFormat)
        {
            if (string.IsNullOrEmpty(xlFormat) || xlFormat == "@" || string.Equals(xlFormat, "General", StringComparison.OrdinalIgnoreCase))
                return "";

            StringBuilder sb = new StringBuilder();
            bool ampm = xlFormat.IndexOf("AM/PM", StringComparison.OrdinalIgnoreCase) >= 0;
            char prethodniDatumski = '\0';
            for (int i = 0; i < xlFormat.Length; i++)
            {
                char ch = xlFormat[i];
                switch (ch)
                {
                    case '[':
                        // [$-409], [Red], [$RSD-241A] ... : simbol valute se zadrzava, ostalo se izbacuje
                        int kraj = xlFormat.IndexOf(']', i);
                        if (kraj < 0) kraj = xlFormat.Length - 1;
                        string unutra = xlFormat.Substring(i + 1, kraj - i - 1);
                        if (unutra.StartsWith("$"))
                        {
                            int crta = unutra.IndexOf('-');
                            string simbol = crta < 0 ? unutra.Substring(1) : unutra.Substring(1, crta - 1);
                            if (simbol.Length > 0) sb.Append('"').Append(simbol).Append('"');
                        }
                        i = kraj;
                        break;
                    case '"':
                        int zatvoren = xlFormat.IndexOf('"', i + 1);
                        if (zatvoren < 0) zatvoren = xlFormat.Length - 1;
                        sb.Append(xlFormat, i, zatvoren - i + 1);
                        i = zatvoren;
                        break;
                    case '_':
                    case '*':
                        // razmak sirine znaka / popuna: u tekstu samo jedan razmak
                        sb.Append(' ');
                        i++;
                        break;
                    case 'm':
                    case 'M':
                        {
                            int n = Ponavljanje(xlFormat, i, ch);
                            // m posle sata ili pre sekundi su minuti, inace mesec
                            bool minuti = prethodniDatumski == 'h' || SledeciDatumski(xlFormat, i + n) == 's';
                            sb.Append(minuti ? 'm' : 'M', n);
                            prethodniDatumski = 'm';
                            i += n - 1;
                        }
                        break;
                    case 'h':
                    case 'H':
                        {
                            int n = Ponavljanje(xlFormat, i, ch);
                            sb.Append(ampm ? 'h' : 'H', n);
                            prethodniDatumski = 'h';
                            i += n - 1;
                        }
                        break;
                    case 'd':
                    case 'D':
                    case 'y':
                    case 'Y':
                    case 's':
                    case 'S':
                        {
                            int n = Ponavljanje(xlFormat, i, ch);
                            sb.Append(char.ToLowerInvariant(ch), n);
                            prethodniDatumski = char.ToLowerInvariant(ch);
                            i += n - 1;
                        }
                        break;
                    case 'A':
                    case 'a':
                        if (string.Compare(xlFormat, i, "AM/PM", 0, 5, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            sb.Append("tt");
                            i += 4;
                        }
                        else
                            sb.Append(ch);
                        break;
                    default:
                        sb.Append(ch);
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>.NET format (standardni "N2", "d", ... ili prilagodjeni) u Excel format.</summary>
        internal static string FormatDotNetToXL(string format, bool datum)
        {
            if (string.IsNullOrEmpty(format)) return "";
            if (format.Length > 3 || !char.IsLetter(format[0]) || (format.Length > 1 && !int.TryParse(format.Substring(1), out _)))
                return format;

            NumberFormatInfo nfi = CultureInfo.CurrentCulture.NumberFormat;
            DateTimeFormatInfo dfi = CultureInfo.CurrentCulture.DateTimeFormat;
            int cifre = format.Length > 1 ? int.Parse(format.Substring(1)) : -1;
            string decimale(int podrazumevano) { int k = cifre < 0 ? podrazumevano : cifre; return k > 0 ? "." + new string('0', k) : ""; }

            if (datum)
            {
                switch (format)
                {
                    case "d": return dfi.ShortDatePattern;
                    case "D": return dfi.LongDatePattern;
                    case "t": return dfi.ShortTimePattern;
                    case "T": return dfi.LongTimePattern;
                    case "f": return dfi.LongDatePattern + " " + dfi.ShortTimePattern;
                    case "F": return dfi.FullDateTimePattern;
                    case "g": return dfi.ShortDatePattern + " " + dfi.ShortTimePattern;
                    case "G": return dfi.ShortDatePattern + " " + dfi.LongTimePattern;
                }
            }
            switch (char.ToUpperInvariant(format[0]))
            {
                case 'N': return "#,##0" + decimale(nfi.NumberDecimalDigits);
                case 'F': return "0" + decimale(nfi.NumberDecimalDigits);
                case 'D': return cifre > 0 ? new string('0', cifre) : "0";
                case 'C': return "#,##0" + decimale(nfi.CurrencyDecimalDigits) + " \"" + nfi.CurrencySymbol + "\"";
                case 'P': return "0" + decimale(nfi.PercentDecimalDigits) + "%";
                case 'E': return "0" + decimale(6) + "E+00";
                case 'G': return "";
            }
            return format;
        }

        private static int Ponavljanje(string s, int i, char ch)
        {
            int n = 1;
            while (i + n < s.Length && char.ToLowerInvariant(s[i + n]) == char.ToLowerInvariant(ch)) n++;
            return n;
        }

        private static char SledeciDatumski(string s, int i)
        {
            for (; i < s.Length; i++)
            {
                char c = char.ToLowerInvariant(s[i]);
                if (c == 'd' || c == 'm' || c == 'y' || c == 'h' || c == 's') return c;
            }
            return '\0';
        }

        #endregion
    }
}
