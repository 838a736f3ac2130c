using System;

namespace SolreNo.UI.Stampa
{
    /// <summary>
    /// Argumenti EpOnFormatDataHeader: opseg spojenih celija zaglavlja podataka; pretplatnik moze da promeni opseg
    /// i postavi XSetStyle = true da bi CreateExcelC1 primenio stil zaglavlja.
    /// </summary>
    public class EpOnFormatDataHeaderEventArgs : EventArgs
    {
        public EpOnFormatDataHeaderEventArgs(int rowFrom, int rowTo, int columnFrom, int columnTo, bool xSetStyle)
        {
            RowFrom = rowFrom;
            RowTo = rowTo;
            ColumnFrom = columnFrom;
            ColumnTo = columnTo;
            XSetStyle = xSetStyle;
        }

        public int RowFrom { get; set; }

        public int RowTo { get; set; }

        public int ColumnFrom { get; set; }

        public int ColumnTo { get; set; }

        public bool XSetStyle { get; set; }
    }
}
