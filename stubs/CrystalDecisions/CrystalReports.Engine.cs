// Zamena za Crystal Reports (CrystalDecisions.CrystalReports.Engine) — stand-in koji ne renderuje izvestaje:
// .rpt dizajn se ne cita (samo se pamti putanja), a ExportToDisk pravi PDF koji samo nabraja redove povezanih podataka
// (za svaku tabelu: naslov, nazivi kolona, redovi), preko PDFsharp-a.
using System;
using System.Data;
using System.Globalization;
using System.IO;
using CrystalDecisions.Shared;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace CrystalDecisions.CrystalReports.Engine
{
    public class PrintOptions
    {
        public PaperSize PaperSize { get; set; }
    }

    public class ReportDocument
    {
        /// <summary>
        /// Only the path is kept. Crystal Reports reads the layout and fields from the .rpt, but
        /// this Load reads nothing from the file beyond checking that it exists, and the file name
        /// is later printed as a title.
        /// </summary>
        private string putanjaIzvestaja;
        private DataSet podaci;
        private readonly PrintOptions printOptions = new PrintOptions();

        public PrintOptions PrintOptions
        {
            get { return printOptions; }
        }

        /// <summary>
        /// Pamti putanju .rpt fajla; kao pravi Crystal, baca izuzetak ako fajl ne postoji.
        /// </summary>
        public void Load(string filename)
        {
            if (!File.Exists(filename))
                throw new FileNotFoundException("Invalid report file path.", filename);
            putanjaIzvestaja = filename;
        }

        public void SetDataSource(DataSet dataSet)
        {
            podaci = dataSet;
        }

        /// <summary>
        /// Stand-in: podaci su vec u memoriji (SetDataSource), nema baze iz koje bi se ponovo citali.
        /// </summary>
        public void Refresh()
        {
        }

        public void ExportToDisk(ExportFormatType formatType, string fileName)
        {
            // Any format other than PDF throws NotSupportedException. The Crystal Reports engine
            // also exports to formats such as Word and Excel.
            if (formatType != ExportFormatType.PortableDocFormat)
                throw new NotSupportedException("Crystal Reports stand-in: izvoz samo u PDF.");

            SolreNo.UI.Stubs.FontResolver.Postavi();

            using (PdfDocument dokument = new PdfDocument())
            {
                // Only PaperLetter gives Letter. Every other value, including DefaultPaperSize or
                // any undeclared RawKind cast to PaperSize, gives A4.
                PisacStrana pisac = new PisacStrana(dokument,
                    printOptions.PaperSize == PaperSize.PaperLetter ? PdfSharp.PageSize.Letter : PdfSharp.PageSize.A4);

                if (putanjaIzvestaja != null)
                    pisac.Red(new[] { Path.GetFileNameWithoutExtension(putanjaIzvestaja) }, pisac.FontNaslov);

                if (podaci != null)
                {
                    foreach (DataTable tabela in podaci.Tables)
                    {
                        string[] kolone = new string[tabela.Columns.Count];
                        for (int i = 0; i < kolone.Length; i++)
                            kolone[i] = tabela.Columns[i].ColumnName;

                        pisac.Razmak();
                        pisac.Red(new[] { tabela.TableName }, pisac.FontNaslov);
                        pisac.Zaglavlje = kolone;
                        pisac.Red(kolone, pisac.FontZaglavlje);

                        foreach (DataRow red in tabela.Rows)
                        {
                            if (red.RowState == DataRowState.Deleted)
                                continue;
                            string[] vrednosti = new string[kolone.Length];
                            for (int i = 0; i < kolone.Length; i++)
                                vrednosti[i] = Convert.ToString(red[i], CultureInfo.CurrentCulture);
                            pisac.Red(vrednosti, pisac.FontTekst);
                        }
                        pisac.Zaglavlje = null;
                    }
                }

                pisac.Zatvori();
                dokument.Save(fileName);
            }
        }

        /// <summary>
        /// Pise redove teksta u kolonama jednake sirine, sa prelomom strane (i ponovljenim nazivima kolona na novoj strani).
        /// </summary>
        private class PisacStrana
        {
            private const double Margina = 36;
            private readonly PdfDocument dokument;
            private readonly PdfSharp.PageSize velicina;
            private PdfPage strana;
            private XGraphics gfx;
            private double y;

            public readonly XFont FontNaslov = new XFont("Arial", 12, XFontStyleEx.Bold);
            public readonly XFont FontZaglavlje = new XFont("Arial", 8, XFontStyleEx.Bold);
            public readonly XFont FontTekst = new XFont("Arial", 8, XFontStyleEx.Regular);
            public string[] Zaglavlje;

            public PisacStrana(PdfDocument dokument, PdfSharp.PageSize velicina)
            {
                this.dokument = dokument;
                this.velicina = velicina;
                NovaStrana();
            }

            private void NovaStrana()
            {
                if (gfx != null)
                    gfx.Dispose();
                strana = dokument.AddPage();
                strana.Size = velicina;
                gfx = XGraphics.FromPdfPage(strana);
                y = Margina;
            }

            public void Razmak()
            {
                y += FontTekst.GetHeight();
            }

            public void Red(string[] celije, XFont font)
            {
                double visina = font.GetHeight() * 1.2;
                if (y + visina > strana.Height.Point - Margina)
                {
                    NovaStrana();
                    if (Zaglavlje != null && celije != Zaglavlje)
                        Red(Zaglavlje, FontZaglavlje);
                }

                double sirina = strana.Width.Point - 2 * Margina;
                double sirinaKolone = celije.Length == 1 ? sirina : sirina / celije.Length;
                for (int i = 0; i < celije.Length; i++)
                {
                    string tekst = Skrati(celije[i] ?? string.Empty, font, sirinaKolone - 4);
                    gfx.DrawString(tekst, font, XBrushes.Black, Margina + i * sirinaKolone, y, XStringFormats.TopLeft);
                }
                y += visina;
                if (font == FontZaglavlje)
                    gfx.DrawLine(XPens.Black, Margina, y - 1, Margina + sirina, y - 1);
            }

            private string Skrati(string tekst, XFont font, double sirina)
            {
                tekst = tekst.Replace('\r', ' ').Replace('\n', ' ');
                while (tekst.Length > 0 && gfx.MeasureString(tekst, font).Width > sirina)
                    tekst = tekst.Substring(0, tekst.Length - 1);
                return tekst;
            }

            public void Zatvori()
            {
                gfx.Dispose();
            }
        }
    }
}
