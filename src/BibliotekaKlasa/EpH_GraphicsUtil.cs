using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace BibliotekaKlasa
{
    /// <summary>
    /// Pomocne funkcije za slike (slike u celijama exporta).
    /// </summary>
    public static class EpH_GraphicsUtil
    {
        /// <summary>
        /// Smanjuje sliku (uz ocuvanje odnosa stranica) tako da stane u zadatu najvecu sirinu i visinu;
        /// manja slika ostaje iste velicine. Kroz sirina/visina vraca velicinu dobijene slike.
        /// </summary>
        public static Image EpH_LoadAndResizeImage(Image slika, int maxSirina, int maxVisina, ref int sirina, ref int visina)
        {
            double odnos = Math.Min(1.0, Math.Min((double)maxSirina / slika.Width, (double)maxVisina / slika.Height));

            sirina = Math.Max(1, (int)Math.Round(slika.Width * odnos));
            visina = Math.Max(1, (int)Math.Round(slika.Height * odnos));

            Bitmap rezultat = new Bitmap(sirina, visina);
            using (Graphics g = Graphics.FromImage(rezultat))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                g.DrawImage(slika, 0, 0, sirina, visina);
            }
            return rezultat;
        }
    }
}
