// Zamena za Windows fontove koje PDFsharp 6 trazi (stand-in): na Linuxu/Mono nema Arial, Consolas...
// pa se za svako ime familije koje kod trazi daju TrueType fontovi masine (DejaVu, paket fonts-dejavu-core).
using System.IO;
using PdfSharp.Fonts;

namespace SolreNo.UI.Stubs
{
    public class FontResolver : IFontResolver
    {
        private const string FolderFontova = "/usr/share/fonts/truetype/dejavu/";
        private static readonly object zakljucavanje = new object();

        /// <summary>
        /// Postavlja GlobalFontSettings.FontResolver jednom (ako vec nije postavljen).
        /// </summary>
        public static void Postavi()
        {
            lock (zakljucavanje)
            {
                if (GlobalFontSettings.FontResolver == null)
                    GlobalFontSettings.FontResolver = new FontResolver();
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            // Familije sa fiksnom sirinom slova (Consolas, Courier New...) -> DejaVuSansMono, sve ostalo -> DejaVuSans
            string ime = (familyName ?? string.Empty).ToLowerInvariant();
            bool fiksnaSirina = ime.Contains("consolas") || ime.Contains("courier") || ime.Contains("mono");
            string face = fiksnaSirina ? "DejaVuSansMono" : "DejaVuSans";
            if (isBold && isItalic)
                face += "-BoldOblique";
            else if (isBold)
                face += "-Bold";
            else if (isItalic)
                face += "-Oblique";
            return new FontResolverInfo(face);
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(Path.Combine(FolderFontova, faceName + ".ttf"));
        }
    }
}
