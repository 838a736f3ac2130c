using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BibliotekaKlasa
{
    #region Kolone grida

    /// <summary>
    /// Snimak jedne kolone grida za export: indeks, pozicija u exportu, tekst i redovi zaglavlja, sirina (twips),
    /// vidljivost i opseg kolona koje se skupljaju (collapse) ispod zajednickog zaglavlja.
    /// Zaglavlje u vise redova (HeaderText sa prelomima reda) daje HEADER_LINES; uzastopne vidljive kolone
    /// sa istim prvim redom zaglavlja cine grupu, a prva kolona grupe nosi listu ostalih kolona grupe.
    /// </summary>
    [Serializable]
    public class EpH_DGV_Columns_Data
    {
        private const int TWIPS_PO_PIKSELU = 15;

        public EpH_DGV_Columns_Data(DataGridViewColumn column)
        {
            COLUMN_INDEX = column.Index;
            COLUMN_HEADER_TEXT = column.HeaderText;
            DataPropertyName = column.DataPropertyName;
            VISIBLE = column.Visible;
            COLUMN_WIDTH = column.Width * TWIPS_PO_PIKSELU;

            IEpDGV_ColumnHeaderCell headerCell = column.HeaderCell as IEpDGV_ColumnHeaderCell;
            COLUMN_ALTERNATE_HEADER_TEXT = headerCell != null ? headerCell.EpAlternateHeaderText : "";

            HEADER_LINES = RedoviZaglavlja(column);

            // pozicija kolone medju vidljivim kolonama grida (redosled prikaza)
            List<DataGridViewColumn> vidljive = VidljiveKolone(column);
            Column_ID = vidljive.IndexOf(column);
            if (Column_ID < 0)
            {
                Column_ID = COLUMN_INDEX;
            }

            // grupa: uzastopne kolone sa istim prvim redom zaglavlja (zaglavlje u vise redova)
            COLLAPSE_FROM_TO_LIST = new List<int>();
            if (HEADER_LINES.Length > 1 && Column_ID >= 0 && Column_ID < vidljive.Count)
            {
                bool prvaUGrupi = Column_ID == 0 || RedoviZaglavlja(vidljive[Column_ID - 1])[0] != HEADER_LINES[0];
                if (prvaUGrupi)
                {
                    for (int i = Column_ID + 1; i < vidljive.Count; i++)
                    {
                        string[] linije = RedoviZaglavlja(vidljive[i]);
                        if (linije.Length < 2 || linije[0] != HEADER_LINES[0])
                        {
                            break;
                        }
                        COLLAPSE_FROM_TO_LIST.Add(i);
                    }
                }
            }

            CollapseExpandBox = COLLAPSE_FROM_TO_LIST.Count > 0;
            SINGLE_HEADER_ROW_COUNT = HEADER_LINES.Length - 1;
            advanceFilter = HEADER_LINES.Length - 1;
        }

        /// <summary>Indeks kolone u gridu.</summary>
        public int COLUMN_INDEX { get; set; }
        /// <summary>Pozicija kolone u exportu (medju vidljivim kolonama).</summary>
        public int Column_ID { get; set; }
        public string COLUMN_HEADER_TEXT { get; set; }
        public string COLUMN_ALTERNATE_HEADER_TEXT { get; set; }
        public string DataPropertyName { get; set; }
        /// <summary>Sirina kolone u twips-ima.</summary>
        public int COLUMN_WIDTH { get; set; }
        public bool VISIBLE { get; set; }
        /// <summary>Redovi zaglavlja kolone.</summary>
        public string[] HEADER_LINES { get; set; }
        /// <summary>Broj redova zajednickog zaglavlja iznad naziva kolone (0 za kolonu sa jednim redom zaglavlja);
        /// export broji kolone sa ovim redovima da bi naziv kolone stavio ispod njih.</summary>
        public int SINGLE_HEADER_ROW_COUNT { get; set; }
        /// <summary>Broj redova zaglavlja iznad naziva kolone.</summary>
        public int advanceFilter { get; set; }
        /// <summary>Pozicije kolona koje se skupljaju ispod zajednickog zaglavlja ove kolone.</summary>
        public List<int> COLLAPSE_FROM_TO_LIST { get; set; }
        /// <summary>Kolone iz COLLAPSE_FROM_TO_LIST dobijaju nivo grupisanja (+/-) u Excel-u.</summary>
        public bool CollapseExpandBox { get; set; }

        private static string[] RedoviZaglavlja(DataGridViewColumn column)
        {
            return (column.HeaderText ?? "").Replace("\r\n", "\n").Split('\n');
        }

        private static List<DataGridViewColumn> VidljiveKolone(DataGridViewColumn column)
        {
            if (column.DataGridView == null)
            {
                return new List<DataGridViewColumn>();
            }
            return column.DataGridView.Columns.Cast<DataGridViewColumn>()
                .Where(p => p.Visible)
                .OrderBy(p => p.DisplayIndex)
                .ToList();
        }
    }

    #endregion

    #region Grupisanje redova

    /// <summary>
    /// Jedan nivo grupisanja grida: indeks grupe (vrednost kolone grupisanja u redu), kolona i tekst grupe.
    /// </summary>
    [Serializable]
    public class EpH_DGV_GroupedRowItem
    {
        public int GROUP_INDEX { get; set; }
        public string GROUPED_COLUMN_NAME { get; set; }
        public int GROUPING_COLUMN_VALUE { get; set; }
        public string HEADER_TEXT { get; set; }
    }

    /// <summary>
    /// Jedna agregirana kolona u redu totala grupe.
    /// </summary>
    [Serializable]
    public class EpH_DGV_AggregationItem
    {
        public int INDEX { get; set; }
        public EpAggregationDataType DATA_TYPE { get; set; }
    }

    /// <summary>
    /// Nivoi grupisanja, kolona grupisanja, agregirane kolone i nivo (outline) reda po grupi.
    /// </summary>
    [Serializable]
    public class EpH_DGV_GroupedRowsItemList : List<EpH_DGV_GroupedRowItem>
    {
        public EpH_DGV_GroupedRowsItemList()
        {
            AGGREGATE_ITEMS_LIST = new List<EpH_DGV_AggregationItem>();
        }

        /// <summary>Naziv kolone grida koja nosi indeks grupe reda.</summary>
        public string GROUPING_COLUMN_NAME { get; set; }
        public List<EpH_DGV_AggregationItem> AGGREGATE_ITEMS_LIST { get; set; }

        /// <summary>
        /// Excel nivo (outline) reda za indeks grupe: grupe redom dobijaju nivoe 1, 2, ..., redovi detalja (0) poslednji nivo.
        /// </summary>
        public int GetOutlineLevelByGroup(int group)
        {
            return new SolreNo.UI.Stampa.EpH_C1_Helper.EpH_OutlineLevels(this.Select(p => p.GROUP_INDEX).ToList()).GetOutlineLevelByGroup(group);
        }
    }

    #endregion

    #region Vise sheet-ova

    /// <summary>
    /// Jedan sheet exporta u vise sheet-ova: naziv, filter redova, redovi.
    /// </summary>
    public class EpH_MultiSheetObject
    {
        public string SHEET_NAME { get; set; }
        public string ROW_FILTER { get; set; }
        public List<DataGridViewRow> SHEET_ROWS { get; set; }
    }

    /// <summary>
    /// Definicija exporta u vise sheet-ova (EpH_DODATNI_PODACI[0]): sheet-ovi i zajednicke kolone.
    /// </summary>
    public class EpH_MultiSheetList : List<EpH_MultiSheetObject>
    {
        public List<DataGridViewColumn> SHEET_COLUMNS { get; set; }
    }

    /// <summary>
    /// Dodatni podatak po grupi (naziv sheet-a) za export u vise sheet-ova.
    /// </summary>
    public class EpH_CustomPodatak
    {
        public string DodatniPodatak1 { get; set; }
    }

    #endregion

    #region Master-detail

    /// <summary>
    /// Veza kolone master grida sa kolonom detalja (boja, agregacija).
    /// </summary>
    public class EpMasterDetailDGVColumnData
    {
        /// <summary>Kolona master grida.</summary>
        public DataGridViewColumn XTableColumn { get; set; }
        /// <summary>Kolona master grida (isto sto i XTableColumn).</summary>
        public DataGridViewColumn MasterColumn
        {
            get { return XTableColumn; }
            set { XTableColumn = value; }
        }
        public DataGridViewColumn XDetailColumn { get; set; }
        public Color XDetailColumnColor { get; set; }
        public bool XIsAggregateColumn { get; set; }
    }

    /// <summary>
    /// Lista veza master-detail kolona (EpH_DODATNI_PODACI[0]).
    /// </summary>
    public class EpMasterDetailDGVColumnDataList : List<EpMasterDetailDGVColumnData>
    {
    }

    #endregion

    #region Opsezi i format Excel dokumenta

    /// <summary>
    /// Tekst u redu totala preko kolona ROW_FROM..ROW_TO (nazivi su istorijski: to su indeksi kolona).
    /// </summary>
    [Serializable]
    public class EpH_ExcelRange_Data
    {
        public int ROW_FROM { get; set; }
        public int ROW_TO { get; set; }
        public string RANGE_TEXT { get; set; }
    }

    /// <summary>
    /// Tekst posle podnozja: redovi (pomeraj od reda podnozja) i kolone opsega.
    /// </summary>
    [Serializable]
    public class EpH_ExcelRangeCustom_Data
    {
        public int ROW_FROM { get; set; }
        public int ROW_TO { get; set; }
        public int COLUMN_FROM { get; set; }
        public int COLUMN_TO { get; set; }
        public string RANGE_TEXT { get; set; }
    }

    /// <summary>
    /// Posebno formatiranje Excel dokumenta: podesavanja stampe, redovi zaglavlja izvestaja, opsezi posle podnozja,
    /// podnozje stampe, ponavljanje zaglavlja i prikaz nula.
    /// </summary>
    [Serializable]
    public class EpH_CustomFormatExcelDocument
    {
        public EpH_CustomFormatExcelDocument()
        {
            XPRINTER_SETTINGS = new EpH_PrinterSettings();
            XCustomReportHeader = new List<string>();
            XCustomReportFooterRange = new List<EpH_ExcelRangeCustom_Data>();
        }

        public EpH_PrinterSettings XPRINTER_SETTINGS { get; set; }
        public List<string> XCustomReportHeader { get; set; }
        public List<EpH_ExcelRangeCustom_Data> XCustomReportFooterRange { get; set; }
        public bool XPrintFooter { get; set; }
        public bool XRepeatReportHeader { get; set; }
        public bool XShowZeros { get; set; }

        /// <summary>
        /// Podesavanja stampe sheet-a (prepisuju se u PrintSettings sheet-a); margine u incima.
        /// </summary>
        [Serializable]
        public class EpH_PrinterSettings
        {
            public double MarginTop { get; set; } = 0.75;
            public double MarginBottom { get; set; } = 0.75;
            public double MarginLeft { get; set; } = 0.7;
            public double MarginRight { get; set; } = 0.7;
            public bool Landscape { get; set; }
            public bool BlackAndWhite { get; set; }
            public bool CenterHorizontal { get; set; }
            public int Copies { get; set; } = 1;
            /// <summary>Uvecanje stampe u procentima.</summary>
            public int ScalingFactor { get; set; } = 100;
            /// <summary>Broj prve strane; 0 = automatski.</summary>
            public int StartPage { get; set; }
        }
    }

    #endregion

    #region Boje statusa

    /// <summary>
    /// Boja, tekst i nacin prikaza teksta (kao komentar) za jednu vrednost statusne kolone.
    /// </summary>
    public class EpH_ColorItem
    {
        public EpH_ColorItem()
        {
            ItemColor = Color.Black;
            ItemColorText = "";
        }

        public Color ItemColor { get; set; }
        public string ItemColorText { get; set; }
        public bool ItemColorTextAsToolTip { get; set; }
    }

    /// <summary>
    /// Mapa boja statusne kolone (u DefaultCellStyle.Tag kolone); stavka za vrednost celije je stavka na tom indeksu.
    /// </summary>
    public class EpH_ColorItemList : List<EpH_ColorItem>
    {
        public EpH_ColorItem EpH_GetItem(int value)
        {
            if (value >= 0 && value < Count)
            {
                return this[value];
            }
            return new EpH_ColorItem();
        }
    }

    #endregion
}
