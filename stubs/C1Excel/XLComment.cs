// Zamena za ComponentOne C1.C1Excel (stand-in): komentari celija.
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace C1.C1Excel
{
    public class XLShape
    {
        /// <summary>Polozaj i velicina okvira u twipsima (X, Y relativno na celiju komentara).</summary>
        public Rectangle Rectangle { get; set; }
    }

    public class XLComment
    {
        internal XLComment(int row, int col, string author, string text, bool visible)
        {
            Red = row;
            Kolona = col;
            Autor = author;
            Tekst = text;
            Vidljiv = visible;
            // Excel-ov podrazumevani okvir komentara: desno od celije, oko 3 kolone x 4 reda
            TextBox = new XLShape { Rectangle = new Rectangle(0, 0, 2880, 1200) };
        }

        internal int Red { get; }
        internal int Kolona { get; }
        internal string Autor { get; }
        internal string Tekst { get; }
        internal bool Vidljiv { get; }

        public XLShape TextBox { get; }
    }

    public class XLCommentCollection : IEnumerable<XLComment>
    {
        private readonly List<XLComment> _komentari = new List<XLComment>();

        public XLComment this[int index] { get { return _komentari[index]; } }

        public int Count { get { return _komentari.Count; } }

        public void Add(int row, int col, string author, string text, bool visible)
        {
            _komentari.Add(new XLComment(row, col, author, text, visible));
        }

        public IEnumerator<XLComment> GetEnumerator() { return _komentari.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
