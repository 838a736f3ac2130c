// Zamena za ComponentOne C1.C1Excel (stand-in): list, celije, redovi, kolone i njihove kolekcije.
// Sve se drzi u memoriji; u fajl (NPOI) ide tek pri C1XLBook.Save.
using System;
using System.Collections;
using System.Collections.Generic;

namespace C1.C1Excel
{
    public class XLSheet
    {
        internal XLSheet(C1XLBook book, string name)
        {
            Book = book;
            Name = name;
            Rows = new XLRowCollection();
            Columns = new XLColumnCollection();
            MergedCells = new XLCellRangeCollection(this);
            Comments = new XLCommentCollection();
            PrintSettings = new XLPrintSettings();
        }

        public C1XLBook Book { get; }
        public string Name { get; set; }

        public XLRowCollection Rows { get; }
        public XLColumnCollection Columns { get; }
        public XLCellRangeCollection MergedCells { get; }
        public XLCommentCollection Comments { get; }
        public XLPrintSettings PrintSettings { get; }

        /// <summary>Podrazumevana sirina kolone u twipsima (0 = Excel-ova podrazumevana).</summary>
        public int DefaultColumnWidth { get; set; }
        /// <summary>Zbirni red grupe je ispod grupe.</summary>
        public bool OutlinesBelow { get; set; } = true;
        /// <summary>Zbirna kolona grupe je desno od grupe.</summary>
        public bool OutlinesRight { get; set; } = true;
        /// <summary>Uvecanje prikaza u procentima.</summary>
        public int Scale { get; set; } = 100;
        public bool ShowZeros { get; set; } = true;
        public bool Visible { get; set; } = true;

        /// <summary>Redovi od-do koji se ponavljaju na svakoj odstampanoj strani (-1 = nema).</summary>
        internal int PonoviRedOd = -1, PonoviRedDo = -1;

        /// <summary>Celija; red i kolona (i celija) nastaju pri prvom pristupu.</summary>
        public XLCell this[int row, int col]
        {
            get
            {
                XLRow red = Rows[row];
                _ = Columns[col];
                return red.Celija(col);
            }
        }

        /// <summary>Redovi (od-do) koji se ponavljaju na vrhu svake odstampane strane (naslov tabele koji se proteze preko kolona colFrom-colTo).</summary>
        public void SetRangeToRepeat(int rowFrom, int rowTo, int colFrom, int colTo)
        {
            PonoviRedOd = rowFrom;
            PonoviRedDo = rowTo;
        }
    }

    public class XLCell
    {
        public object Value { get; set; }
        public XLStyle Style { get; set; }
        /// <summary>Formula bez ili sa vodecim '=' (npr. "SUM(A1:A5)").</summary>
        public string Formula { get; set; }
    }

    public class XLRow
    {
        private readonly List<XLCell> _celije = new List<XLCell>();

        /// <summary>Visina u twipsima; negativno = podrazumevana.</summary>
        public int Height { get; set; } = -1;
        public int OutlineLevel { get; set; }

        internal int BrojCelija { get { return _celije.Count; } }

        internal XLCell Celija(int col)
        {
            while (_celije.Count <= col) _celije.Add(null);
            return _celije[col] ?? (_celije[col] = new XLCell());
        }

        internal XLCell PostojecaCelija(int col)
        {
            return col < _celije.Count ? _celije[col] : null;
        }
    }

    public class XLColumn
    {
        /// <summary>Sirina u twipsima; negativno = podrazumevana.</summary>
        public int Width { get; set; } = -1;
        public int OutlineLevel { get; set; }
        /// <summary>Stil kolone: vazi za celije kolone koje nemaju svoj stil.</summary>
        public XLStyle Style { get; set; }
    }

    public class XLRowCollection : IEnumerable<XLRow>
    {
        private readonly List<XLRow> _redovi = new List<XLRow>();

        /// <summary>Red; kolekcija raste do trazenog indeksa.</summary>
        public XLRow this[int index]
        {
            get
            {
                while (_redovi.Count <= index) _redovi.Add(new XLRow());
                return _redovi[index];
            }
        }

        public int Count { get { return _redovi.Count; } }

        /// <summary>Broj zamrznutih redova na vrhu lista.</summary>
        public int Frozen { get; set; }

        public IEnumerator<XLRow> GetEnumerator() { return _redovi.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class XLColumnCollection : IEnumerable<XLColumn>
    {
        private readonly List<XLColumn> _kolone = new List<XLColumn>();

        /// <summary>Kolona; kolekcija raste do trazenog indeksa.</summary>
        public XLColumn this[int index]
        {
            get
            {
                while (_kolone.Count <= index) _kolone.Add(new XLColumn());
                return _kolone[index];
            }
        }

        public int Count { get { return _kolone.Count; } }

        /// <summary>Broj zamrznutih kolona s leva.</summary>
        public int Frozen { get; set; }

        public IEnumerator<XLColumn> GetEnumerator() { return _kolone.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class XLSheetCollection
    {
        private readonly C1XLBook _book;
        private readonly List<XLSheet> _listovi = new List<XLSheet>();

        internal XLSheetCollection(C1XLBook book)
        {
            _book = book;
        }

        public XLSheet this[int index] { get { return _listovi[index]; } }

        /// <summary>List po imenu (bez obzira na velika/mala slova); null ako ne postoji.</summary>
        public XLSheet this[string name]
        {
            get { return _listovi.Find(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        public int Count { get { return _listovi.Count; } }

        /// <summary>Novi list sa prvim slobodnim imenom "SheetN".</summary>
        public XLSheet Add()
        {
            int n = _listovi.Count + 1;
            while (this["Sheet" + n] != null) n++;
            return Add("Sheet" + n);
        }

        public XLSheet Add(string name)
        {
            XLSheet sheet = new XLSheet(_book, name);
            _listovi.Add(sheet);
            return sheet;
        }

        public void Clear()
        {
            _listovi.Clear();
        }
    }
}
