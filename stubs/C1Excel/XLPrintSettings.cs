// Zamena za ComponentOne C1.C1Excel (stand-in): podesavanja stampe lista.
namespace C1.C1Excel
{
    public class XLPrintSettings
    {
        internal XLPrintSettings()
        {
        }

        /// <summary>Margine u incima (Excel-ove podrazumevane "Normal" margine).</summary>
        public double MarginTop { get; set; } = 0.75;
        public double MarginBottom { get; set; } = 0.75;
        public double MarginLeft { get; set; } = 0.7;
        public double MarginRight { get; set; } = 0.7;

        public bool Landscape { get; set; }
        public bool BlackAndWhite { get; set; }
        public int Copies { get; set; } = 1;
        public bool CenterHorizontal { get; set; }
        public bool CenterVertical { get; set; }
        /// <summary>Uvecanje stampe u procentima.</summary>
        public int ScalingFactor { get; set; } = 100;
        /// <summary>Broj strana po sirini/visini za "Fit to"; 0 = ne uklapa se.</summary>
        public int FitPagesAcross { get; set; }
        public int FitPagesDown { get; set; }
        /// <summary>Broj prve strane; 0 = automatski.</summary>
        public int StartPage { get; set; }
        /// <summary>Zaglavlje/podnozje u Excel kodovima (&amp;L, &amp;C, &amp;R ...).</summary>
        public string Header { get; set; }
        public string Footer { get; set; }
    }
}
