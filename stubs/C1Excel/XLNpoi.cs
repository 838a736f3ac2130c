// Zamena za ComponentOne C1.C1Excel (stand-in): pisanje i citanje fajla preko NPOI 2.7.2.
// Pisanje: svaki list sa vrednostima, stilovima (svaki razlicit sadrzaj XLStyle = jedan NPOI stil,
// zbog granice od ~4000 stilova u .xls), spojenim opsezima, sirinama/visinama, grupama (outline),
// zamrznutim redovima/kolonama, komentarima i podesavanjima stampe.
// Citanje: listovi, vrednosti, stilovi, spojeni opsezi, sirine/visine, grupe, zamrzavanje,
// komentari i osnovna podesavanja stampe.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace C1.C1Excel
{
    internal static class XLNpoi
    {
        // sirina kolone: NPOI meri u 1/256 sirine cifre (7 piksela za Arial 10 / Calibri 11)
        private const double PikselaPoZnaku = 7.0;
        // podrazumevane mere u twipsima: kolona 64 piksela, red 12.75 pt
        private const int PodrazumevanaSirinaKolone = 960;
        private const int PodrazumevanaVisinaReda = 255;

        #region snimanje

        internal static void Snimi(C1XLBook book, string fileName, bool xlsx)
        {
            IWorkbook wb = xlsx ? (IWorkbook)new XSSFWorkbook() : new HSSFWorkbook();
            Pisac pisac = new Pisac(book, wb, xlsx);

            // podrazumevani font knjige = font celija bez svog fonta
            IFont osnovni = wb.GetFontAt(0);
            osnovni.FontName = XLStyle.ImeFonta(book.DefaultFont);
            osnovni.FontHeightInPoints = book.DefaultFont.SizeInPoints;

            for (int i = 0; i < book.Sheets.Count; i++)
                pisac.List(book.Sheets[i]);
            if (wb.NumberOfSheets == 0)
                wb.CreateSheet("Sheet1");

            // aktivan i izabran mora biti vidljiv list
            for (int i = 0; i < wb.NumberOfSheets; i++)
            {
                if (!wb.IsSheetHidden(i))
                {
                    wb.SetActiveSheet(i);
                    wb.SetSelectedTab(i);
                    break;
                }
            }

            FileStream fs;
            try
            {
                fs = new FileStream(fileName, FileMode.Create, FileAccess.Write);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                // C1 javlja ovu poruku kada fajl ne moze da se napravi (zakljucan, bez prava, nema foldera)
                throw new Exception("Failed to create storage file.", ex);
            }
            using (fs)
                wb.Write(fs);
            wb.Close();
        }

        private class Pisac
        {
            private readonly C1XLBook _book;
            private readonly IWorkbook _wb;
            private readonly bool _xlsx;
            private readonly IDataFormat _formati;
            private readonly Dictionary<string, ICellStyle> _stiloviPoSadrzaju = new Dictionary<string, ICellStyle>();
            private readonly Dictionary<XLStyle, ICellStyle> _stilovi = new Dictionary<XLStyle, ICellStyle>();
            private readonly Dictionary<XLStyle, ICellStyle> _stiloviDatuma = new Dictionary<XLStyle, ICellStyle>();
            private readonly Dictionary<string, IFont> _fontovi = new Dictionary<string, IFont>();
            private readonly Dictionary<int, short> _paleta = new Dictionary<int, short>();
            private short _sledecaBoja = 8;     // .xls paleta: indeksi 8..63 se mogu prepisati
            private ICellStyle _stilDatuma;

            internal Pisac(C1XLBook book, IWorkbook wb, bool xlsx)
            {
                _book = book;
                _wb = wb;
                _xlsx = xlsx;
                _formati = wb.CreateDataFormat();
            }

            internal void List(XLSheet sheet)
            {
                ISheet sh = _wb.CreateSheet(ImeLista(sheet.Name));
                int indeks = _wb.GetSheetIndex(sh);

                #region kolone
                if (sheet.DefaultColumnWidth > 0)
                    sh.DefaultColumnWidth = Math.Max(1, Math.Round(C1XLBook.TwipsToPixels(sheet.DefaultColumnWidth) / PikselaPoZnaku));
                for (int c = 0; c < sheet.Columns.Count; c++)
                {
                    XLColumn kol = sheet.Columns[c];
                    if (kol.Width >= 0)
                        sh.SetColumnWidth(c, SirinaNpoi(kol.Width));
                    if (kol.Style != null)
                        sh.SetDefaultColumnStyle(c, Stil(kol.Style, false));
                }
                #endregion

                #region redovi i celije
                for (int r = 0; r < sheet.Rows.Count; r++)
                {
                    XLRow red = sheet.Rows[r];
                    IRow nRed = null;
                    if (red.Height >= 0)
                    {
                        nRed = sh.CreateRow(r);
                        nRed.Height = (short)Math.Min(red.Height, 8180);   // Excel: najvise 409 pt
                    }
                    for (int c = 0; c < red.BrojCelija; c++)
                    {
                        XLCell celija = red.PostojecaCelija(c);
                        if (celija == null) continue;
                        XLStyle stil = celija.Style ?? (c < sheet.Columns.Count ? sheet.Columns[c].Style : null);
                        object v = celija.Value is DBNull ? null : celija.Value;
                        if (v == null && stil == null && string.IsNullOrEmpty(celija.Formula)) continue;

                        if (nRed == null) nRed = sh.CreateRow(r);
                        ICell nc = nRed.CreateCell(c);
                        bool datum = Vrednost(nc, v);
                        if (!string.IsNullOrEmpty(celija.Formula))
                            nc.SetCellFormula(celija.Formula.TrimStart('='));
                        ICellStyle ns = Stil(stil, datum);
                        if (ns != null) nc.CellStyle = ns;
                    }
                }
                #endregion

                #region spojene celije
                List<CellRangeAddress> spojeni = new List<CellRangeAddress>();
                for (int i = 0; i < sheet.MergedCells.Count; i++)
                {
                    XLCellRange r = sheet.MergedCells[i];
                    CellRangeAddress a = new CellRangeAddress(Math.Min(r.RowFrom, r.RowTo), Math.Max(r.RowFrom, r.RowTo),
                                                              Math.Min(r.ColumnFrom, r.ColumnTo), Math.Max(r.ColumnFrom, r.ColumnTo));
                    if (a.NumberOfCells < 2) continue;               // Excel ne spaja jednu celiju
                    if (spojeni.Exists(b => b.Intersects(a))) continue;  // preklapanje bi ostetilo fajl
                    spojeni.Add(a);
                    sh.AddMergedRegionUnsafe(a);
                }
                #endregion

                #region grupe (outline)
                Grupisi(sheet.Rows.Count, i => sheet.Rows[i].OutlineLevel, (od, @do) => sh.GroupRow(od, @do));
                Grupisi(sheet.Columns.Count, i => sheet.Columns[i].OutlineLevel, (od, @do) => sh.GroupColumn(od, @do));
                sh.RowSumsBelow = sheet.OutlinesBelow;
                sh.RowSumsRight = sheet.OutlinesRight;
                #endregion

                #region prikaz
                if (sheet.Rows.Frozen > 0 || sheet.Columns.Frozen > 0)
                    sh.CreateFreezePane(sheet.Columns.Frozen, sheet.Rows.Frozen);
                if (sheet.Scale > 0 && sheet.Scale != 100)
                    sh.SetZoom(Math.Max(10, Math.Min(400, sheet.Scale)));
                sh.DisplayZeros = sheet.ShowZeros;
                if (!sheet.Visible)
                    _wb.SetSheetHidden(indeks, SheetState.Hidden);
                #endregion

                Komentari(sheet, sh);
                Stampa(sheet, sh);
            }

            /// <summary>Ime lista dozvoljeno u Excelu (31 znak, bez []:*?/\) i jedinstveno u knjizi.</summary>
            private string ImeLista(string ime)
            {
                string osnova = WorkbookUtil.CreateSafeSheetName(string.IsNullOrWhiteSpace(ime) ? "Sheet" + (_wb.NumberOfSheets + 1) : ime);
                string kandidat = osnova;
                for (int n = 2; _wb.GetSheetIndex(kandidat) >= 0; n++)
                {
                    string sufiks = " (" + n + ")";
                    kandidat = (osnova.Length + sufiks.Length > 31 ? osnova.Substring(0, 31 - sufiks.Length) : osnova) + sufiks;
                }
                return kandidat;
            }

            /// <summary>Upisuje vrednost; vraca true ako je datum (trazi format datuma).</summary>
            private static bool Vrednost(ICell nc, object v)
            {
                switch (v)
                {
                    case null:
                        return false;
                    case string s:
                        nc.SetCellValue(s);
                        return false;
                    case DateTime d:
                        nc.SetCellValue(d);
                        return true;
                    case bool b:
                        nc.SetCellValue(b);
                        return false;
                    case byte _: case sbyte _: case short _: case ushort _: case int _: case uint _:
                    case long _: case ulong _: case float _: case double _: case decimal _:
                        nc.SetCellValue(Convert.ToDouble(v, CultureInfo.InvariantCulture));
                        return false;
                    default:
                        nc.SetCellValue(v.ToString());
                        return false;
                }
            }

            private static void Grupisi(int broj, Func<int, int> nivo, Action<int, int> grupa)
            {
                int max = 0;
                for (int i = 0; i < broj; i++) max = Math.Max(max, nivo(i));
                // svaki poziv GroupRow/GroupColumn podize nivo za 1, pa se nivoi slazu od 1 navise
                for (int n = 1; n <= Math.Min(max, 7); n++)
                {
                    int od = -1;
                    for (int i = 0; i <= broj; i++)
                    {
                        bool u = i < broj && nivo(i) >= n;
                        if (u && od < 0) od = i;
                        else if (!u && od >= 0) { grupa(od, i - 1); od = -1; }
                    }
                }
            }

            #region stilovi

            private ICellStyle Stil(XLStyle stil, bool datum)
            {
                if (stil == null)
                {
                    if (!datum) return null;
                    if (_stilDatuma == null)
                    {
                        _stilDatuma = _wb.CreateCellStyle();
                        _stilDatuma.DataFormat = _formati.GetFormat(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
                    }
                    return _stilDatuma;
                }

                Dictionary<XLStyle, ICellStyle> poReferenci = datum ? _stiloviDatuma : _stilovi;
                ICellStyle ns;
                if (poReferenci.TryGetValue(stil, out ns)) return ns;

                string format = XLStyle.FormatDotNetToXL(stil.Format, datum);
                if (datum && format.Length == 0) format = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
                string kljuc = stil.KljucSadrzaja() + "|" + format;
                if (!_stiloviPoSadrzaju.TryGetValue(kljuc, out ns))
                {
                    ns = NoviStil(stil, format);
                    _stiloviPoSadrzaju.Add(kljuc, ns);
                }
                poReferenci.Add(stil, ns);
                return ns;
            }

            private ICellStyle NoviStil(XLStyle stil, string format)
            {
                ICellStyle ns = _wb.CreateCellStyle();
                if (format.Length > 0 && !string.Equals(format, "General", StringComparison.OrdinalIgnoreCase))
                    ns.DataFormat = _formati.GetFormat(format);

                if (stil.Font != null || !stil.ForeColor.IsEmpty)
                    ns.SetFont(Font(stil.Font ?? _book.DefaultFont, stil.ForeColor));

                switch (stil.AlignHorz)
                {
                    case XLAlignHorzEnum.Left: ns.Alignment = HorizontalAlignment.Left; break;
                    case XLAlignHorzEnum.Center: ns.Alignment = HorizontalAlignment.Center; break;
                    case XLAlignHorzEnum.Right: ns.Alignment = HorizontalAlignment.Right; break;
                    // Any other horizontal value, such as Justify or Fill, is written as General
                    // in this stub, while C1Excel keeps that alignment in the file.
                    default: ns.Alignment = HorizontalAlignment.General; break;
                }
                switch (stil.AlignVert)
                {
                    case XLAlignVertEnum.Top: ns.VerticalAlignment = VerticalAlignment.Top; break;
                    case XLAlignVertEnum.Center: ns.VerticalAlignment = VerticalAlignment.Center; break;
                    // Bottom and every other vertical value, Justify included, are written as
                    // Bottom in this stub, while C1Excel writes Justify as such.
                    default: ns.VerticalAlignment = VerticalAlignment.Bottom; break;
                }
                ns.WrapText = stil.WordWrap;

                if (Vidljiva(stil.BackColor))
                {
                    ns.FillPattern = FillPattern.SolidForeground;
                    if (_xlsx) ((XSSFCellStyle)ns).SetFillForegroundColor(BojaXssf(stil.BackColor));
                    else ns.FillForegroundColor = BojaHssf(stil.BackColor);
                }

                ns.BorderTop = Linija(stil.BorderTop);
                ns.BorderBottom = Linija(stil.BorderBottom);
                ns.BorderLeft = Linija(stil.BorderLeft);
                ns.BorderRight = Linija(stil.BorderRight);
                if (_xlsx)
                {
                    XSSFCellStyle xs = (XSSFCellStyle)ns;
                    if (Vidljiva(stil.BorderColorTop)) xs.SetTopBorderColor(BojaXssf(stil.BorderColorTop));
                    if (Vidljiva(stil.BorderColorBottom)) xs.SetBottomBorderColor(BojaXssf(stil.BorderColorBottom));
                    if (Vidljiva(stil.BorderColorLeft)) xs.SetLeftBorderColor(BojaXssf(stil.BorderColorLeft));
                    if (Vidljiva(stil.BorderColorRight)) xs.SetRightBorderColor(BojaXssf(stil.BorderColorRight));
                }
                else
                {
                    if (Vidljiva(stil.BorderColorTop)) ns.TopBorderColor = BojaHssf(stil.BorderColorTop);
                    if (Vidljiva(stil.BorderColorBottom)) ns.BottomBorderColor = BojaHssf(stil.BorderColorBottom);
                    if (Vidljiva(stil.BorderColorLeft)) ns.LeftBorderColor = BojaHssf(stil.BorderColorLeft);
                    if (Vidljiva(stil.BorderColorRight)) ns.RightBorderColor = BojaHssf(stil.BorderColorRight);
                }
                return ns;
            }

            private IFont Font(Font font, Color boja)
            {
                string ime = XLStyle.ImeFonta(font);
                string kljuc = ime + "|" + font.SizeInPoints.ToString(CultureInfo.InvariantCulture) + "|" + (int)font.Style + "|" + boja.ToArgb();
                IFont nf;
                if (_fontovi.TryGetValue(kljuc, out nf)) return nf;

                nf = _wb.CreateFont();
                nf.FontName = ime;
                nf.FontHeightInPoints = font.SizeInPoints;
                nf.IsBold = font.Bold;
                nf.IsItalic = font.Italic;
                nf.IsStrikeout = font.Strikeout;
                if (font.Underline) nf.Underline = FontUnderlineType.Single;
                if (Vidljiva(boja))
                {
                    if (_xlsx) ((XSSFFont)nf).SetColor(BojaXssf(boja));
                    else nf.Color = BojaHssf(boja);
                }
                _fontovi.Add(kljuc, nf);
                return nf;
            }

            private static bool Vidljiva(Color boja)
            {
                return !boja.IsEmpty && boja.A > 0;
            }

            private static BorderStyle Linija(XLLineStyleEnum linija)
            {
                switch (linija)
                {
                    case XLLineStyleEnum.Thin: return BorderStyle.Thin;
                    case XLLineStyleEnum.Medium: return BorderStyle.Medium;
                    case XLLineStyleEnum.Double: return BorderStyle.Double;
                    // Only Thin, Medium and Double reach the file. Other C1Excel line styles such
                    // as Dashed, Dotted, Thick or Hair give no border in this stub, while C1Excel
                    // writes the matching Excel border.
                    default: return BorderStyle.None;
                }
            }

            private static XSSFColor BojaXssf(Color boja)
            {
                return new XSSFColor(new byte[] { boja.R, boja.G, boja.B });
            }

            /// <summary>.xls ima paletu od 56 boja: svaka nova boja prepisuje sledece mesto palete, posle toga najbliza.</summary>
            private short BojaHssf(Color boja)
            {
                int rgb = boja.ToArgb() & 0xFFFFFF;
                short indeks;
                if (_paleta.TryGetValue(rgb, out indeks)) return indeks;

                HSSFPalette paleta = ((HSSFWorkbook)_wb).GetCustomPalette();
                if (_sledecaBoja <= 63)
                {
                    indeks = _sledecaBoja++;
                    paleta.SetColorAtIndex(indeks, boja.R, boja.G, boja.B);
                }
                else
                    indeks = paleta.FindSimilarColor(boja.R, boja.G, boja.B).Indexed;
                _paleta.Add(rgb, indeks);
                return indeks;
            }

            #endregion

            #region komentari i stampa

            private void Komentari(XLSheet sheet, ISheet sh)
            {
                if (sheet.Comments.Count == 0) return;
                IDrawing crtez = sh.CreateDrawingPatriarch();
                ICreationHelper pomoc = _wb.GetCreationHelper();
                int sirinaKolone = sheet.DefaultColumnWidth > 0 ? sheet.DefaultColumnWidth : PodrazumevanaSirinaKolone;

                foreach (XLComment kom in sheet.Comments)
                {
                    // okvir desno od celije; velicina (twips) se preracunava u kolone i redove
                    Rectangle okvir = kom.TextBox.Rectangle;
                    IClientAnchor sidro = pomoc.CreateClientAnchor();
                    sidro.Col1 = kom.Kolona + 1;
                    sidro.Row1 = kom.Red;
                    int k = sidro.Col1, ukupno = 0;
                    do
                    {
                        int w = k < sheet.Columns.Count && sheet.Columns[k].Width >= 0 ? sheet.Columns[k].Width : sirinaKolone;
                        ukupno += Math.Max(w, 1);
                        k++;
                    } while (ukupno < okvir.Width);
                    sidro.Col2 = k;
                    int r = sidro.Row1;
                    ukupno = 0;
                    do
                    {
                        int h = r < sheet.Rows.Count && sheet.Rows[r].Height >= 0 ? sheet.Rows[r].Height : PodrazumevanaVisinaReda;
                        ukupno += Math.Max(h, 1);
                        r++;
                    } while (ukupno < okvir.Height);
                    sidro.Row2 = r;

                    IComment nk = crtez.CreateCellComment(sidro);
                    nk.String = pomoc.CreateRichTextString(kom.Tekst ?? "");
                    nk.Author = kom.Autor ?? "";
                    nk.Visible = kom.Vidljiv;

                    IRow red = sh.GetRow(kom.Red) ?? sh.CreateRow(kom.Red);
                    ICell celija = red.GetCell(kom.Kolona) ?? red.CreateCell(kom.Kolona);
                    celija.CellComment = nk;
                }
            }

            private static void Stampa(XLSheet sheet, ISheet sh)
            {
                XLPrintSettings ps = sheet.PrintSettings;
                IPrintSetup np = sh.PrintSetup;
                np.Landscape = ps.Landscape;
                np.NoColor = ps.BlackAndWhite;
                np.Copies = (short)Math.Max(1, ps.Copies);
                sh.HorizontallyCenter = ps.CenterHorizontal;
                sh.VerticallyCenter = ps.CenterVertical;
                if (ps.FitPagesAcross > 0 || ps.FitPagesDown > 0)
                {
                    sh.FitToPage = true;
                    np.FitWidth = (short)ps.FitPagesAcross;
                    np.FitHeight = (short)ps.FitPagesDown;
                }
                else if (ps.ScalingFactor > 0)
                    np.Scale = (short)Math.Max(10, Math.Min(400, ps.ScalingFactor));
                if (ps.StartPage > 0)
                {
                    np.UsePage = true;
                    np.PageStart = (short)ps.StartPage;
                }
                sh.SetMargin(MarginType.TopMargin, ps.MarginTop);
                sh.SetMargin(MarginType.BottomMargin, ps.MarginBottom);
                sh.SetMargin(MarginType.LeftMargin, ps.MarginLeft);
                sh.SetMargin(MarginType.RightMargin, ps.MarginRight);
                ZaglavljePodnozje(sh.Header, ps.Header);
                ZaglavljePodnozje(sh.Footer, ps.Footer);
                if (sheet.PonoviRedOd >= 0 && sheet.PonoviRedDo >= sheet.PonoviRedOd)
                    sh.RepeatingRows = CellRangeAddress.ValueOf((sheet.PonoviRedOd + 1) + ":" + (sheet.PonoviRedDo + 1));
            }

            /// <summary>Excel zapis "&amp;Llevo&amp;Csredina&amp;Rdesno" u tri dela; tekst bez oznake ide u sredinu.</summary>
            private static void ZaglavljePodnozje(IHeaderFooter hf, string tekst)
            {
                if (string.IsNullOrEmpty(tekst)) return;
                string[] delovi = { "", "", "" };
                int deo = 1, pocetak = 0;
                for (int i = 0; i <= tekst.Length; i++)
                {
                    int novi = -1;
                    if (i < tekst.Length - 1 && tekst[i] == '&')
                        novi = tekst[i + 1] == 'L' ? 0 : tekst[i + 1] == 'C' ? 1 : tekst[i + 1] == 'R' ? 2 : -1;
                    if (novi >= 0 || i == tekst.Length)
                    {
                        delovi[deo] += tekst.Substring(pocetak, i - pocetak);
                        if (novi < 0) break;
                        deo = novi;
                        pocetak = i + 2;
                        i++;
                    }
                }
                hf.Left = delovi[0];
                hf.Center = delovi[1];
                hf.Right = delovi[2];
            }

            #endregion
        }

        /// <summary>Twips u NPOI jedinice sirine kolone (1/256 znaka).</summary>
        private static int SirinaNpoi(int twips)
        {
            return (int)Math.Min(255 * 256, Math.Round(C1XLBook.TwipsToPixels(twips) * 256 / PikselaPoZnaku));
        }

        #endregion

        #region ucitavanje

        internal static void Ucitaj(C1XLBook book, string fileName, bool fillSheets)
        {
            IWorkbook wb;
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                wb = WorkbookFactory.Create(fs);

            book.Sheets.Clear();
            Citac citac = new Citac(book, wb);
            for (int i = 0; i < wb.NumberOfSheets; i++)
            {
                ISheet sh = wb.GetSheetAt(i);
                XLSheet sheet = book.Sheets.Add(sh.SheetName);
                sheet.Visible = !wb.IsSheetHidden(i) && !wb.IsSheetVeryHidden(i);
                if (fillSheets)
                    citac.List(sh, sheet);
            }
            wb.Close();
        }

        private class Citac
        {
            private readonly C1XLBook _book;
            private readonly IWorkbook _wb;
            private readonly Dictionary<int, XLStyle> _stilovi = new Dictionary<int, XLStyle>();

            internal Citac(C1XLBook book, IWorkbook wb)
            {
                _book = book;
                _wb = wb;
            }

            internal void List(ISheet sh, XLSheet sheet)
            {
                int brojKolona = 0;
                for (int r = sh.FirstRowNum; r <= sh.LastRowNum; r++)
                {
                    IRow red = sh.GetRow(r);
                    if (red == null) continue;
                    XLRow xr = sheet.Rows[r];
                    if (red.Height != sh.DefaultRowHeight) xr.Height = red.Height;
                    xr.OutlineLevel = red.OutlineLevel;
                    foreach (ICell nc in red.Cells)
                    {
                        XLCell celija = sheet[r, nc.ColumnIndex];
                        celija.Value = Vrednost(nc);
                        if (nc.CellType == CellType.Formula) celija.Formula = nc.CellFormula;
                        if (nc.CellStyle != null && nc.CellStyle.Index != 0) celija.Style = Stil(nc.CellStyle);
                        brojKolona = Math.Max(brojKolona, nc.ColumnIndex + 1);
                    }
                }

                for (int c = 0; c < brojKolona; c++)
                {
                    XLColumn kol = sheet.Columns[c];
                    kol.Width = C1XLBook.PixelsToTwips(sh.GetColumnWidth(c) * PikselaPoZnaku / 256);
                    kol.OutlineLevel = sh.GetColumnOutlineLevel(c);
                    ICellStyle ks = sh.GetColumnStyle(c);
                    if (ks != null && ks.Index != 0) kol.Style = Stil(ks);
                }

                for (int i = 0; i < sh.NumMergedRegions; i++)
                {
                    CellRangeAddress a = sh.GetMergedRegion(i);
                    sheet.MergedCells.Add(new XLCellRange(a.FirstRow, a.LastRow, a.FirstColumn, a.LastColumn));
                }

                PaneInformation pane = sh.PaneInformation;
                if (pane != null && pane.IsFreezePane())
                {
                    sheet.Rows.Frozen = pane.HorizontalSplitPosition;
                    sheet.Columns.Frozen = pane.VerticalSplitPosition;
                }
                sheet.OutlinesBelow = sh.RowSumsBelow;
                sheet.OutlinesRight = sh.RowSumsRight;
                sheet.ShowZeros = sh.DisplayZeros;

                foreach (KeyValuePair<CellAddress, IComment> kom in sh.GetCellComments())
                    sheet.Comments.Add(kom.Key.Row, kom.Key.Column, kom.Value.Author, kom.Value.String?.String, kom.Value.Visible);

                XLPrintSettings ps = sheet.PrintSettings;
                IPrintSetup np = sh.PrintSetup;
                ps.Landscape = np.Landscape;
                ps.BlackAndWhite = np.NoColor;
                ps.Copies = np.Copies;
                ps.CenterHorizontal = sh.HorizontallyCenter;
                ps.CenterVertical = sh.VerticallyCenter;
                if (sh.FitToPage)
                {
                    ps.FitPagesAcross = np.FitWidth;
                    ps.FitPagesDown = np.FitHeight;
                }
                ps.ScalingFactor = np.Scale;
                ps.MarginTop = sh.GetMargin(MarginType.TopMargin);
                ps.MarginBottom = sh.GetMargin(MarginType.BottomMargin);
                ps.MarginLeft = sh.GetMargin(MarginType.LeftMargin);
                ps.MarginRight = sh.GetMargin(MarginType.RightMargin);
            }

            private static object Vrednost(ICell nc)
            {
                CellType tip = nc.CellType == CellType.Formula ? nc.CachedFormulaResultType : nc.CellType;
                switch (tip)
                {
                    case CellType.Numeric:
                        if (DateUtil.IsCellDateFormatted(nc)) return nc.DateCellValue;
                        return nc.NumericCellValue;
                    case CellType.String:
                        return nc.StringCellValue;
                    case CellType.Boolean:
                        return nc.BooleanCellValue;
                    default:
                        return null;
                }
            }

            /// <summary>Jedan XLStyle po NPOI stilu: celije istog stila dele isti objekat, kao pri pisanju.</summary>
            private XLStyle Stil(ICellStyle cs)
            {
                XLStyle stil;
                if (_stilovi.TryGetValue(cs.Index, out stil)) return stil;

                stil = new XLStyle(_book);
                IFont f = cs.GetFont(_wb);
                FontStyle fs = FontStyle.Regular;
                if (f.IsBold) fs |= FontStyle.Bold;
                if (f.IsItalic) fs |= FontStyle.Italic;
                if (f.Underline != FontUnderlineType.None) fs |= FontStyle.Underline;
                if (f.IsStrikeout) fs |= FontStyle.Strikeout;
                stil.Font = new Font(f.FontName, (float)f.FontHeightInPoints, fs);
                stil.ForeColor = f is XSSFFont xf ? Boja(xf.GetXSSFColor()) : Boja(((HSSFFont)f).GetHSSFColor((HSSFWorkbook)_wb));

                if (Ispuna(cs) == FillPattern.SolidForeground)
                    stil.BackColor = Boja(cs.FillForegroundColorColor);

                switch (cs.Alignment)
                {
                    case HorizontalAlignment.Left: stil.AlignHorz = XLAlignHorzEnum.Left; break;
                    case HorizontalAlignment.Center:
                    case HorizontalAlignment.CenterSelection: stil.AlignHorz = XLAlignHorzEnum.Center; break;
                    case HorizontalAlignment.Right: stil.AlignHorz = XLAlignHorzEnum.Right; break;
                }
                switch (cs.VerticalAlignment)
                {
                    case VerticalAlignment.Top: stil.AlignVert = XLAlignVertEnum.Top; break;
                    case VerticalAlignment.Center: stil.AlignVert = XLAlignVertEnum.Center; break;
                }
                stil.WordWrap = cs.WrapText;
                string format = cs.GetDataFormatString();
                stil.Format = string.Equals(format, "General", StringComparison.OrdinalIgnoreCase) ? "" : format;

                stil.BorderTop = Linija(cs.BorderTop);
                stil.BorderBottom = Linija(cs.BorderBottom);
                stil.BorderLeft = Linija(cs.BorderLeft);
                stil.BorderRight = Linija(cs.BorderRight);
                if (cs is XSSFCellStyle xs)
                {
                    stil.BorderColorTop = Boja(xs.TopBorderXSSFColor);
                    stil.BorderColorBottom = Boja(xs.BottomBorderXSSFColor);
                    stil.BorderColorLeft = Boja(xs.LeftBorderXSSFColor);
                    stil.BorderColorRight = Boja(xs.RightBorderXSSFColor);
                }
                else
                {
                    HSSFPalette paleta = ((HSSFWorkbook)_wb).GetCustomPalette();
                    stil.BorderColorTop = Boja(paleta.GetColor(cs.TopBorderColor));
                    stil.BorderColorBottom = Boja(paleta.GetColor(cs.BottomBorderColor));
                    stil.BorderColorLeft = Boja(paleta.GetColor(cs.LeftBorderColor));
                    stil.BorderColorRight = Boja(paleta.GetColor(cs.RightBorderColor));
                }

                _stilovi.Add(cs.Index, stil);
                return stil;
            }

            /// <summary>Uzorak ispune; &lt;patternFill/&gt; bez tipa (pisu ga openpyxl i drugi) je "bez ispune", na njemu NPOI baca izuzetak.</summary>
            private FillPattern Ispuna(ICellStyle cs)
            {
                XSSFCellStyle xs = cs as XSSFCellStyle;
                if (xs != null && ((XSSFWorkbook)_wb).GetStylesSource().GetFillAt((int)xs.GetCoreXf().fillId).GetCTFill().GetPatternFill()?.IsSetPatternType() == false)
                    return FillPattern.NoFill;
                return cs.FillPattern;
            }

            private static Color Boja(IColor boja)
            {
                byte[] rgb = null;
                if (boja is XSSFColor x && !x.IsAuto) rgb = x.RGB;
                else if (boja is HSSFColor h && h.Indexed != HSSFColor.Automatic.Index) rgb = h.RGB;
                return rgb != null && rgb.Length >= 3 ? Color.FromArgb(rgb[0], rgb[1], rgb[2]) : Color.Empty;
            }

            private static XLLineStyleEnum Linija(BorderStyle linija)
            {
                switch (linija)
                {
                    case BorderStyle.None: return XLLineStyleEnum.None;
                    case BorderStyle.Double: return XLLineStyleEnum.Double;
                    case BorderStyle.Medium:
                    case BorderStyle.MediumDashed:
                    case BorderStyle.MediumDashDot:
                    case BorderStyle.MediumDashDotDot:
                    case BorderStyle.Thick: return XLLineStyleEnum.Medium;
                    // On reading, Thick and the medium dash styles become Medium and every other
                    // drawn style becomes Thin. A dotted or dashed border therefore loads as a
                    // plain line in this stub, unlike C1Excel, which keeps the style.
                    default: return XLLineStyleEnum.Thin;
                }
            }
        }

        #endregion
    }
}
