namespace SolreNo.UI.Stampa
{
    /// <summary>
    /// Spojene celije u redu Y od kolone OdX do kolone DoX, sa tekstom; CreateExcelC1 ih pretvara u XLCellRange.
    /// </summary>
    public class MergeovanaCelija
    {
        public MergeovanaCelija(int odX, int doX, int y, string tekst)
        {
            OdX = odX;
            DoX = doX;
            Y = y;
            Tekst = tekst;
        }

        public int OdX { get; set; }

        public int DoX { get; set; }

        public int Y { get; private set; }

        public string Tekst { get; private set; }
    }
}
