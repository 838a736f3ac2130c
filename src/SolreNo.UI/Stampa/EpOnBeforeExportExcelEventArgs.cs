using System;

namespace SolreNo.UI.Stampa
{
    /// <summary>
    /// Argumenti EpOnBeforeExportExcel: podesavanje stampe lista pre snimanja; pretplatnik menja vrednosti
    /// i postavlja Handled = true da bi ih CreateExcelC1 primenio.
    /// </summary>
    public class EpOnBeforeExportExcelEventArgs : EventArgs
    {
        public EpOnBeforeExportExcelEventArgs(int sheet, double marginTop, double marginBottom, double marginLeft, double marginRight, bool landscape, bool handled)
        {
            Sheet = sheet;
            MarginTop = marginTop;
            MarginBottom = marginBottom;
            MarginLeft = marginLeft;
            MarginRight = marginRight;
            Landscape = landscape;
            Handled = handled;
        }

        /// <summary>
        /// Redni broj lista.
        /// </summary>
        public int Sheet { get; private set; }

        public double MarginTop { get; set; }

        public double MarginBottom { get; set; }

        public double MarginLeft { get; set; }

        public double MarginRight { get; set; }

        public bool Landscape { get; set; }

        public bool Handled { get; set; }
    }
}
