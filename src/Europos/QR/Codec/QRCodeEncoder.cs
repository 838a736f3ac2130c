using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using QRCoder;

namespace Europos.QR.Codec
{
    /// <summary>
    /// QR kod teksta kao slika (QRCoder).
    /// </summary>
    public class QRCodeEncoder
    {
        /// <summary>
        /// QR kod teksta kao bajtovi slike u trazenom formatu.
        /// </summary>
        public byte[] Encode(string tekst, ImageFormat format)
        {
            using (QRCodeGenerator generator = new QRCodeGenerator())
            using (QRCodeData podaci = generator.CreateQrCode(tekst, QRCodeGenerator.ECCLevel.M))
            using (QRCode kod = new QRCode(podaci))
            using (Bitmap slika = kod.GetGraphic(4))
            using (MemoryStream tok = new MemoryStream())
            {
                slika.Save(tok, format);
                return tok.ToArray();
            }
        }
    }
}
