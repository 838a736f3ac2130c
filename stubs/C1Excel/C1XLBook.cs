// Zamena za ComponentOne C1.C1Excel (stand-in): radna knjiga.
// Sadrzaj se drzi u memoriji (XLSheet/XLCell/XLStyle); fajl cita i pise NPOI:
// .xlsx = Office Open XML (XSSF), sve ostalo = BIFF8 .xls (HSSF), kao C1 po ekstenziji.
using System;
using System.Drawing;
using System.IO;

namespace C1.C1Excel
{
    public enum CompatibilityMode
    {
        /// <summary>Excel 97-2003: 65.536 redova.</summary>
        Excel2003,
        Excel8,
        /// <summary>Excel 2007+: 1.048.576 redova.</summary>
        Excel2007,
        XLSX,
        OfficeXLSX,
        Office2007,
        /// <summary>Bez ogranicenja broja redova.</summary>
        NoLimits
    }

    public enum FileFormat
    {
        /// <summary>Office Open XML (.xlsx); Load prepoznaje i .xls po sadrzaju.</summary>
        OpenXml,
        /// <summary>Excel 97-2003 (.xls).</summary>
        Biff8
    }

    public class C1XLBook : IDisposable
    {
        private Font _defaultFont;

        public C1XLBook()
        {
            Sheets = new XLSheetCollection(this);
            Sheets.Add("Sheet1");
        }

        public XLSheetCollection Sheets { get; }

        public CompatibilityMode CompatibilityMode { get; set; } = CompatibilityMode.Excel2003;

        /// <summary>Font celija bez svog fonta (Excel-ov Arial 10).</summary>
        public Font DefaultFont
        {
            get { return _defaultFont ?? (_defaultFont = new Font("Arial", 10f)); }
        }

        /// <summary>Najveci broj redova po listu za izabrani CompatibilityMode (cita se refleksijom).</summary>
        private int MaxRows
        {
            get
            {
                switch (CompatibilityMode)
                {
                    case CompatibilityMode.Excel2003:
                    case CompatibilityMode.Excel8:
                        return 65536;
                    case CompatibilityMode.NoLimits:
                        return int.MaxValue;
                    default:
                        return 1048576;
                }
            }
        }

        #region snimanje i ucitavanje

        /// <summary>Snima knjigu; format po ekstenziji (.xlsx = Open XML, ostalo = .xls).</summary>
        public void Save(string fileName)
        {
            bool xlsx = string.Equals(Path.GetExtension(fileName), ".xlsx", StringComparison.OrdinalIgnoreCase);
            XLNpoi.Snimi(this, fileName, xlsx);
        }

        public void Load(string fileName)
        {
            Load(fileName, true);
        }

        /// <summary>Ucitava knjigu (.xlsx ili .xls, prepoznaje se po sadrzaju); fillSheets = false ucitava samo imena listova.</summary>
        public void Load(string fileName, bool fillSheets)
        {
            XLNpoi.Ucitaj(this, fileName, fillSheets);
        }

        /// <summary>
        /// This stub ignores the format argument and detects the file type from its content.
        /// ComponentOne C1Excel reads the file in the given format instead.
        /// </summary>
        public void Load(string fileName, FileFormat format, bool fillSheets)
        {
            Load(fileName, fillSheets);
        }

        #endregion

        #region twips <-> pikseli (96 dpi: 1 piksel = 15 twipsa)

        public static int TwipsToPixels(double twips)
        {
            return (int)Math.Round(twips / 15.0);
        }

        public static int PixelsToTwips(double pixels)
        {
            return (int)Math.Round(pixels * 15.0);
        }

        #endregion

        public void Dispose()
        {
            Sheets.Clear();
            if (_defaultFont != null)
            {
                _defaultFont.Dispose();
                _defaultFont = null;
            }
        }
    }
}
