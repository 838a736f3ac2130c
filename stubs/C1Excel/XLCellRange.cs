// Zamena za ComponentOne C1.C1Excel (stand-in): opseg celija i kolekcija spojenih opsega (MergedCells).
using System.Collections.Generic;

namespace C1.C1Excel
{
    public class XLCellRange
    {
        private XLSheet _sheet;
        private XLStyle _style;

        public XLCellRange(int rowFrom, int rowTo, int colFrom, int colTo)
        {
            RowFrom = rowFrom;
            RowTo = rowTo;
            ColumnFrom = colFrom;
            ColumnTo = colTo;
        }

        public int RowFrom { get; }
        public int RowTo { get; }
        public int ColumnFrom { get; }
        public int ColumnTo { get; }

        /// <summary>Stil svih celija opsega (postavlja se na celije kad je opseg na listu).</summary>
        public XLStyle Style
        {
            set
            {
                _style = value;
                PostaviStil();
            }
        }

        internal void NaListu(XLSheet sheet)
        {
            _sheet = sheet;
            PostaviStil();
        }

        private void PostaviStil()
        {
            if (_sheet == null || _style == null) return;
            for (int r = RowFrom; r <= RowTo; r++)
                for (int c = ColumnFrom; c <= ColumnTo; c++)
                    _sheet[r, c].Style = _style;
        }
    }

    public class XLCellRangeCollection
    {
        private readonly XLSheet _sheet;
        private readonly List<XLCellRange> _opsezi = new List<XLCellRange>();

        internal XLCellRangeCollection(XLSheet sheet)
        {
            _sheet = sheet;
        }

        public XLCellRange this[int index] { get { return _opsezi[index]; } }

        public int Count { get { return _opsezi.Count; } }

        public void Add(XLCellRange range)
        {
            _opsezi.Add(range);
            range.NaListu(_sheet);
        }
    }
}
