/*
 * Shows a vertical strip of four buttons for display, export, print and exit. Each button raises
 * events for the hosting form, and for mail, PDF and printing it also runs built-in Crystal
 * Reports handling afterwards. The boolean properties choose which display and export options
 * exist. Each setter rebuilds its group through Inicijalizacija, which fills mapiranjePrikaz or
 * mapiranjeExport, copies the names into listBox2 or listBox1, and enables and labels the matching
 * button. A button whose table holds one real option plus the closing row runs that option at
 * once; otherwise it opens its list over the buttons below, and the chosen row's id, not its
 * position, selects the event in PerformEventPrikaz or PerformEventExport. A subscriber can set
 * NeRadimDefault inside its handler to skip the built-in work for that one event.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Data;
using CrystalDecisions.Windows.Forms;
using CrystalDecisions.Shared;
using CrystalDecisions.CrystalReports.Engine;
using Europos.Windows.Controls.HubieDialogs;
using PdfSharp;



namespace SolreNo.UI.Controls.WPrintButtonsVertical
{
    public class WPrintButtonsVertical : UserControl
    {

        #region Velike propertije

        /// <summary>
        /// Each export-group setter stores its flag and calls Inicijalizacija(2), which rebuilds
        /// only mapiranjeExport, listBox1 and wButton4 and then hides both lists. Setters also run
        /// when the designer or other code assigns them before OnLoad. Until OnLoad has asked the
        /// parent form for automatic-mail parameters, xDaLiAutomatskiMail is false and the
        /// automatic-mail row is absent from any table built that early.
        /// </summary>
        [Browsable(true), Category("Export Properties"), Description("Da li sirovi excel."),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Boolean DaLiSiroviExcel
        {
            set
            {
                xDaLiSiroviExcel = value; 
                Inicijalizacija(2);
            }
            get { return xDaLiSiroviExcel; }
        }


	[Browsable(true), Category("Export Properties"), Description("Da li export iz template-a"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Boolean DaLiZaTemplate
        {
            set
            {
                xDaLiZaTemplate = value;
                Inicijalizacija(2);
            }
            get { return xDaLiZaTemplate; }
        }

        [Browsable(true), Category("Export Properties"), Description("Da li OpenOffice."),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Boolean DaLiOpenOffice
        {
            set
            {
                xDaLiOpenOffice = value;
                Inicijalizacija(2);
            }
            get { return xDaLiOpenOffice; }
        }


        [Browsable(true), Category("Export Properties"), Description("Da li ComponentONE."),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Boolean DaLiC1
        {
            set
            {
                xDaLiC1 = value;
                Inicijalizacija(2);
            }
            get { return xDaLiC1; }
        }

        [Browsable(true), Category("Export Properties"), Description("Da li export u mail."),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Boolean DaLiMail
        {
            set
            {
                xDaLiMail = value;
                Inicijalizacija(2);
            }
            get { return xDaLiMail; }
        }

        [Browsable(true), Category("Export Properties"), Description("Da li export u PDF."),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Boolean DaLiPDF
        {
            set
            {
                xDaLiPDF = value;
                Inicijalizacija(2);
            }
            get { return xDaLiPDF; }
        }

        /// <summary>
        /// Setting 0 stores the default 14204 instead, so the property never holds 0. Mapiraj turns
        /// the number into text and uses it as a caption key for the raw Excel row. ToolTipZaIndexE
        /// compares it with 14204 to choose between a fixed message and the caption of the custom
        /// key.
        /// </summary>
        [Browsable(true), Category("Export Properties"), Description("Lexema za sirovi excel."),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public UInt32 LexSiroviExcel
        {
            set
            {
                if (value == 0) lexSiroviExcel = 14204;
                else lexSiroviExcel = value;
                Inicijalizacija(2);
            }
            get { return lexSiroviExcel; }
        }

        /// <summary>
        /// As with LexSiroviExcel, 0 restores the default 15261; the value keys the caption and the
        /// tooltip of the template row (id 1).
        /// </summary>
        [Browsable(true), Category("Export Properties"), Description("Lexema za template."),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public UInt32 LexTemplate
        {
            set
            {
                if (value == 0) lexTemplate = 15261;
                else lexTemplate = value;
                Inicijalizacija(2);
            }
            get { return lexTemplate; }
        }

        /// <summary>
        /// 0 restores the default 2913; the value keys the caption and the tooltip of the export
        /// row with id 3.
        /// </summary>
        [Browsable(true), Category("Export Properties"), Description("Lexema za C1 excel."),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public UInt32 LexC1Excel
        {
            set
            {
                if (value == 0) lexC1Excel = 2913;
                else lexC1Excel = value;
                Inicijalizacija(2);
            }
            get { return lexC1Excel; }
        }
        /// <summary>
        /// Calls Inicijalizacija(3): Mapiraj and NapuniListu have no branch for group 3, so only
        /// wButton2.Enabled follows the flag, and both lists are closed.
        /// </summary>
        [Browsable(true), Category("Stampa Properties"), Description("Da li stampanje."),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Boolean DaLiStampa
        {
            set
            {
                xDaLiStampa = value;
                Inicijalizacija(3);
            }
            get { return xDaLiStampa; }
        }

        /// <summary>
        /// Display-group setters call Inicijalizacija(1), rebuilding mapiranjePrikaz, listBox2 and
        /// wButton1. With only DaLiEkran true, the table has two rows, so wButton1 runs the preview
        /// directly. Turning DaLiGrid on as well gives three rows, and the button opens the list
        /// instead.
        /// </summary>
        [Browsable(true), Category("Prikaz Properties"), Description("Da li prikaz na ekranu."),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Boolean DaLiEkran
        {
            set
            {
                xDaLiEkran = value;
                Inicijalizacija(1);
            }
            get { return xDaLiEkran; }
        }

        [Browsable(true), Category("Prikaz Properties"), Description("Da li prikaz u gridu"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool DaLiGrid
        {
            set
            {
                xDaLiGrid = value;
                Inicijalizacija(1);
            }
            get { return xDaLiGrid; }
        }

        [Browsable(true), Category("Prikaz Properties"), Description("Da li prikaz u chartu"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool DaLiChart
        {
            set
            {
                xDaLiChart = value;
                Inicijalizacija(1);
            }
            get { return xDaLiChart; }
        }

        /// <summary>
        /// Unlike the other properties this setter rebuilds nothing. It acts as a one-shot switch:
        /// the Mail, AutomaticMail, PDF and Print raisers read it after their subscribers return,
        /// skip their built-in work when it is true, and reset it to false. If it is set during any
        /// other event, it stays true until one of those four raisers consumes it.
        /// </summary>
        public bool NeRadimDefault
        {
            set { xNeRadimDefault = value; }
            get { return xNeRadimDefault; }
        }
        #endregion

        /// <summary>
        /// The constructor assigns this object to printDialog1, so dialog and control share one
        /// PrinterSettings. The default print path reads its PrinterName when it looks up a Letter
        /// paper size.
        /// </summary>
        public PrinterSettings PrinterSettings = new PrinterSettings();

        public Panel wPanel;
        private ListBox listBox1;
        private ListBox listBox2;
        private C1.Win.C1Input.C1Button wButton3;
        private C1.Win.C1Input.C1Button wButton2;
        private C1.Win.C1Input.C1Button wButton4;
        private C1.Win.C1Input.C1Button wButton1;
        public PrintDialog printDialog1;
        public DialogResult PrintDialogResult;

        /// <summary>
        /// Filled through out parameters by the parent form's ParametriAutomatskogMaila in OnLoad.
        /// The automatic-mail path uses them for the report model and title, the attachment file
        /// name, and the mail's subject, body and recipient.
        /// </summary>
        private string subject = null;
        private string body = null;
        private string recipient = null;
        private string modelstampe = null;
        private string nazivfajla = null;
        private string naslovStampe = null;


        private System.ComponentModel.Container components = null;

        #region Deklaracije promenljivih
        /// <summary>
        /// Backing flags for the public properties. Screen display and all six export options start
        /// enabled, while grid and chart start disabled, so a new control lists six export options
        /// plus the closing row.
        /// </summary>
        private bool xDaLiSiroviExcel = true;
        private bool xDaLiZaTemplate = true;
        private bool xDaLiOpenOffice = true;
        private bool xDaLiC1 = true;
        private bool xDaLiMail = true;
        private bool xDaLiPDF = true;
        private bool xDaLiStampa = true;
        private bool xDaLiEkran = true;
        
        private bool xDaLiGrid = false;
        private bool xDaLiChart = false;

        /// <summary>
        /// Snapshot of the six export flags, taken by ExportPromeniEnabled(false) in the order C1,
        /// Mail, OpenOffice, PDF, raw Excel, template. ExportDisabled records that a snapshot is
        /// pending, so repeated calls neither overwrite it nor restore it twice.
        /// </summary>
        private bool[] memoExport = new bool[6];
        private bool ExportDisabled = false;

        /// <summary>
        /// Caption keys for the raw Excel, template and C1 rows; the properties map an assigned 0
        /// back to these same defaults.
        /// </summary>
        private uint lexSiroviExcel = 14204;
        private uint lexTemplate = 15261;
        private uint lexC1Excel = 2913;
        #endregion

        /// <summary>
        /// Option tables with an id and a naziv column. Row order matches the list box items one to
        /// one, so a list index can be used as a row index. The id identifies the option whatever
        /// other options are present.
        /// </summary>
        private DataTable mapiranjeExport;
        private DataTable mapiranjePrikaz;

        /// <summary>
        /// Set in OnLoad only when the parent form implements Stampa.IAutomatskiMail and its
        /// ParametriAutomatskogMaila returns true; it adds the export row with id 6.
        /// </summary>
        private Boolean xDaLiAutomatskiMail = false;

        private Boolean xNeRadimDefault = false;


        /// <summary>
        /// Held as fields so that the list mouse handlers replace the text on one tooltip per list
        /// instead of creating new ones.
        /// </summary>
        ToolTip listbox1ToolTip = new ToolTip();
        ToolTip listbox2ToolTip = new ToolTip();

        /// <summary>
        /// The parent form viewed through the automatic-mail interface; it stays null when the form
        /// does not implement it.
        /// </summary>
        private Stampa.IAutomatskiMail iAutomatskiMail;
        public WPrintButtonsVertical()
        {

            InitializeComponent();
            // Shares the public PrinterSettings with the dialog, so printer choices made through
            // the dialog land in the same object the print path reads.
            printDialog1.PrinterSettings = PrinterSettings;



        }

        /// <summary>
        /// Attaches a localized tooltip, taken from its own caption key through bfMojCaption, to
        /// each of the four buttons. OnLoad calls this only outside design mode.
        /// </summary>
        private void InicijalizujToolTip()
        {
            ToolTip toolTip = new ToolTip();
            toolTip.SetToolTip(this.wButton3, BazneKlase.BazneFunkcije.bfMojCaption("1767"));
            toolTip.InitialDelay = 50;
            toolTip.AutoPopDelay = 2000;
            toolTip.Active = true;
            toolTip.AutomaticDelay = 500;

            ToolTip toolTip1 = new ToolTip();
            toolTip1.SetToolTip(this.wButton2, BazneKlase.BazneFunkcije.bfMojCaption("8746"));
            toolTip1.InitialDelay = 50;
            toolTip1.AutoPopDelay = 2000;
            toolTip1.Active = true;
            toolTip1.AutomaticDelay = 500;

            ToolTip toolTip2 = new ToolTip();
            toolTip2.SetToolTip(this.wButton1, BazneKlase.BazneFunkcije.bfMojCaption("8747"));
            toolTip2.InitialDelay = 50;
            toolTip2.AutoPopDelay = 2000;
            toolTip2.Active = true;
            toolTip2.AutomaticDelay = 500;

            ToolTip toolTip3 = new ToolTip();
            toolTip3.SetToolTip(this.wButton4, BazneKlase.BazneFunkcije.bfMojCaption("14235"));
            toolTip3.InitialDelay = 50;
            toolTip3.AutoPopDelay = 2000;
            toolTip3.Active = true;
            toolTip3.AutomaticDelay = 500;
        }

        /// <summary>
        /// Podesava dugmad prema sadrzaju listi.
        /// </summary>
        /// <param name="PromenaZahvata">0= sve   1=grupa Prikaz   2=grupa export  3= grupa stampa</param>
        private void SrediKontrole(int PromenaZahvata)
        {
            // Each group is updated only when PromenaZahvata is 0 or that group's number, so a
            // change in one group leaves the other buttons as they were.
            if (PromenaZahvata == 0 || PromenaZahvata == 3) this.wButton2.Enabled = xDaLiStampa;
            if (PromenaZahvata == 0 || PromenaZahvata == 1)
            {
                // The table ends with the closing row, so at least two rows means at least one
                // real option. With exactly two rows, a click runs the single option directly, so
                // the button takes that option's name. Otherwise it keeps the generic caption and
                // opens the list.
                this.wButton1.Enabled = mapiranjePrikaz.Rows.Count >= 2;
                if (mapiranjePrikaz.Rows.Count == 2)
                {
                    this.wButton1.Text = mapiranjePrikaz.Rows[0]["naziv"].ToString();
                }
                else this.wButton1.Text = BazneKlase.BazneFunkcije.bfMojCaption("2498");
            }
            if (PromenaZahvata == 0 || PromenaZahvata == 2)
            {
                // Same rule for export. For example, with only DaLiPDF true the table holds ids 5
                // and 7, so wButton4 is enabled and labelled PDF.
                this.wButton4.Enabled = mapiranjeExport.Rows.Count >= 2;
                if (mapiranjeExport.Rows.Count == 2)
                {
                    this.wButton4.Text = mapiranjeExport.Rows[0]["naziv"].ToString();
                }
                else this.wButton4.Text = BazneKlase.BazneFunkcije.bfMojCaption("2066");
            }
        }

        /// <summary>
        /// Sets the generic captions. OnLoad calls this before Inicijalizacija(0), so SrediKontrole
        /// can still replace the display and export captions with a single option's name.
        /// </summary>
        private void Formatiraj()
        {
            this.wButton1.Text = BazneKlase.BazneFunkcije.bfMojCaption("2498");
            this.wButton4.Text = BazneKlase.BazneFunkcije.bfMojCaption("2066");
            this.wButton2.Text = BazneKlase.BazneFunkcije.bfMojCaption("16");
            this.wButton3.Text = BazneKlase.BazneFunkcije.bfMojCaption("405");
        }
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The designer also raises OnLoad. The lookups below need a running parent form, so
            // they are skipped in design mode.
            if (!DesignMode)
            {
                InicijalizujToolTip();
                int dimX = this.Parent.Width;
                Formatiraj();
                // A hosting form opts into automatic mail by implementing Stampa.IAutomatskiMail
                // and returning true from ParametriAutomatskogMaila. The out values are kept for
                // OnWPrintButtonsVerticalAutomaticMailClick.
                if (this.ParentForm is Stampa.IAutomatskiMail)
                {
                    iAutomatskiMail = (Stampa.IAutomatskiMail)this.ParentForm;
                }
                if (iAutomatskiMail != null)
                {
                    if (iAutomatskiMail.ParametriAutomatskogMaila(out subject, out body, out recipient, out modelstampe, out nazivfajla, out naslovStampe))
                    {
                        xDaLiAutomatskiMail = true;
                    }
                }
                // Builds all three groups only after xDaLiAutomatskiMail is known, so the
                // automatic-mail row is included when enabled.
                Inicijalizacija(0);

            }
        }
        private void Inicijalizacija(int PromenaZahvata)
        {

            // Order matters: Mapiraj creates the tables that NapuniListu and SrediKontrole then
            // read.
            Mapiraj(PromenaZahvata);

            NapuniListu(PromenaZahvata);
            SrediKontrole(PromenaZahvata);
            // Both lists are hidden after every rebuild, so a list that was open closes when its
            // options change.
            listBox1.Visible = false;
            listBox2.Visible = false;
        }

        private void Mapiraj(int PromenaZahvata)
        {

            // Each group's table is recreated from scratch rather than edited, so options appear
            // in fixed id order. The closing row (id 3 for display, id 7 for export) is appended
            // unconditionally. PerformEventPrikaz and PerformEventExport have no case for these
            // ids, so choosing it only hides the list.
            if (PromenaZahvata == 0 || PromenaZahvata == 1)
            {
                mapiranjePrikaz = new DataTable();
                mapiranjePrikaz.Columns.Add("id", typeof(int));
                mapiranjePrikaz.Columns.Add("naziv", typeof(string));
                DataRow dataRow;

                if (this.xDaLiEkran)
                {
                    dataRow = mapiranjePrikaz.NewRow();
                    dataRow["id"] = 0;
                    dataRow["naziv"] = BazneKlase.BazneFunkcije.bfMojCaption("242");
                    mapiranjePrikaz.Rows.Add(dataRow);
                }
                if (this.xDaLiGrid)
                {
                    dataRow = mapiranjePrikaz.NewRow();
                    dataRow["id"] = 1;
                    dataRow["naziv"] = BazneKlase.BazneFunkcije.bfMojCaption("14234"); ;
                    mapiranjePrikaz.Rows.Add(dataRow);
                }
                if (this.xDaLiChart)
                {
                    dataRow = mapiranjePrikaz.NewRow();
                    dataRow["id"] = 2;
                    dataRow["naziv"] = BazneKlase.BazneFunkcije.bfMojCaption("14878"); ;
                    mapiranjePrikaz.Rows.Add(dataRow);
                }
                // Closing row, always last. With no display flag set, the table holds only this
                // row and wButton1 is disabled.
                dataRow = mapiranjePrikaz.NewRow();
                dataRow["id"] = 3;
                dataRow["naziv"] = BazneKlase.BazneFunkcije.bfMojCaption("1806");
                mapiranjePrikaz.Rows.Add(dataRow);
            }
            if (PromenaZahvata == 0 || PromenaZahvata == 2)
            {
                mapiranjeExport = new DataTable();
                mapiranjeExport.Columns.Add("id", typeof(int));
                mapiranjeExport.Columns.Add("naziv", typeof(string));
                DataRow dataRow;

                // Ids are fixed per option whatever precedes them. With only Mail and PDF enabled
                // the rows are ids 4, 5 and 7, so list index 1 maps to id 5, the PDF export.
                if (this.xDaLiSiroviExcel)
                {
                    dataRow = mapiranjeExport.NewRow();
                    dataRow["id"] = 0;
                    dataRow["naziv"] = BazneKlase.BazneFunkcije.bfMojCaption(this.lexSiroviExcel.ToString());
                    mapiranjeExport.Rows.Add(dataRow);
                }
                if (this.xDaLiZaTemplate)
                {
                    dataRow = mapiranjeExport.NewRow();
                    dataRow["id"] = 1;
                    dataRow["naziv"] = BazneKlase.BazneFunkcije.bfMojCaption(this.lexTemplate.ToString());
                    mapiranjeExport.Rows.Add(dataRow);
                }
                if (this.xDaLiOpenOffice)
                {
                    dataRow = mapiranjeExport.NewRow();
                    dataRow["id"] = 2;
                    dataRow["naziv"] = "Open Office";
                    mapiranjeExport.Rows.Add(dataRow);
                }
                if (this.xDaLiC1)
                {
                    dataRow = mapiranjeExport.NewRow();
                    dataRow["id"] = 3;
                    dataRow["naziv"] = BazneKlase.BazneFunkcije.bfMojCaption(this.lexC1Excel.ToString());
                    mapiranjeExport.Rows.Add(dataRow);
                }
                if (this.xDaLiMail)
                {
                    dataRow = mapiranjeExport.NewRow();
                    dataRow["id"] = 4;
                    dataRow["naziv"] = "Mail";
                    mapiranjeExport.Rows.Add(dataRow);
                }
                if (this.xDaLiPDF)
                {
                    dataRow = mapiranjeExport.NewRow();
                    dataRow["id"] = 5;
                    dataRow["naziv"] = "PDF";
                    mapiranjeExport.Rows.Add(dataRow);
                }
                // Present only when OnLoad received automatic-mail parameters from the parent
                // form.
                if (this.xDaLiAutomatskiMail)
                {
                    dataRow = mapiranjeExport.NewRow();
                    dataRow["id"] = 6;
                    dataRow["naziv"] = BazneKlase.BazneFunkcije.bfMojCaption("15562");
                    mapiranjeExport.Rows.Add(dataRow);
                }
                // Closing row of the export group. After ExportPromeniEnabled(false) this may be
                // the only row left.
                dataRow = mapiranjeExport.NewRow();
                dataRow["id"] = 7;
                dataRow["naziv"] = BazneKlase.BazneFunkcije.bfMojCaption("1806");
                mapiranjeExport.Rows.Add(dataRow);
            }
        }
        private void NapuniListu(int PromenaZahvata)
        {
            if (PromenaZahvata == 0 || PromenaZahvata == 1)
            {
                try
                {
                    // A failure while clearing is swallowed so that the list is still refilled
                    // from the table.
                    this.listBox2.Items.Clear();
                }
                catch { }


                for (Int32 i = 0; i < mapiranjePrikaz.Rows.Count; i++)
                {
                    this.listBox2.Items.Add(mapiranjePrikaz.Rows[i]["naziv"].ToString());
                }
                // The height is one 13-pixel step per item plus 4. For example, screen, grid and
                // the closing row give 3 * 13 + 4 = 43 pixels.
                this.listBox2.Height = (mapiranjePrikaz.Rows.Count == 0) ? 0 : mapiranjePrikaz.Rows.Count * 13 + 4;
            }
            if (PromenaZahvata == 0 || PromenaZahvata == 2)
            {
                try
                {
                    this.listBox1.Items.Clear();
                }
                catch { }

                for (Int32 i = 0; i < mapiranjeExport.Rows.Count; i++)
                {
                    this.listBox1.Items.Add(mapiranjeExport.Rows[i]["naziv"].ToString());
                }
                // With the six default export options plus the closing row: 7 * 13 + 4 = 95
                // pixels; adding the automatic-mail row gives 108.
                this.listBox1.Height = (mapiranjeExport.Rows.Count == 0) ? 0 : mapiranjeExport.Rows.Count * 13 + 4;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region INICIJALIZACIJA DISENER KOMPONENTI

        /// <summary>
        /// Designer layout. wPanel is anchored on all sides, and wPanel_Resize recomputes the
        /// button sizes and positions whenever the panel resizes, overriding the sizes and
        /// locations set here.
        /// </summary>
        private void InitializeComponent()
        {
            this.wPanel = new System.Windows.Forms.Panel();
            this.listBox2 = new System.Windows.Forms.ListBox();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.wButton3 = new C1.Win.C1Input.C1Button();
            this.wButton2 = new C1.Win.C1Input.C1Button();
            this.wButton4 = new C1.Win.C1Input.C1Button();
            this.wButton1 = new C1.Win.C1Input.C1Button();
            this.printDialog1 = new System.Windows.Forms.PrintDialog();
            this.wPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // wPanel
            // 
            this.wPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.wPanel.BackColor = System.Drawing.Color.Ivory;
            this.wPanel.Controls.Add(this.listBox2);
            this.wPanel.Controls.Add(this.listBox1);
            this.wPanel.Controls.Add(this.wButton3);
            this.wPanel.Controls.Add(this.wButton2);
            this.wPanel.Controls.Add(this.wButton4);
            this.wPanel.Controls.Add(this.wButton1);
            this.wPanel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.wPanel.Location = new System.Drawing.Point(0, 0);
            this.wPanel.Name = "wPanel";
            this.wPanel.Size = new System.Drawing.Size(120, 125);
            this.wPanel.TabIndex = 1;
            this.wPanel.Resize += new System.EventHandler(this.wPanel_Resize);
            // 
            // listBox2
            // 
            this.listBox2.BackColor = System.Drawing.Color.White;
            this.listBox2.ForeColor = System.Drawing.Color.Black;
            this.listBox2.FormattingEnabled = true;
            this.listBox2.Location = new System.Drawing.Point(10, 5);
            this.listBox2.Name = "listBox2";
            this.listBox2.Size = new System.Drawing.Size(100, 4);
            this.listBox2.TabIndex = 1;
            this.listBox2.MouseHover += new System.EventHandler(this.listBox2_MouseHover);
            this.listBox2.MouseMove += new System.Windows.Forms.MouseEventHandler(this.listBox2_MouseMove);
            this.listBox2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listBox2_MouseDown);
            this.listBox2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.listBox2_KeyPress);
            // 
            // listBox1
            // 
            this.listBox1.BackColor = System.Drawing.Color.White;
            this.listBox1.ForeColor = System.Drawing.Color.Black;
            this.listBox1.FormattingEnabled = true;
            this.listBox1.Location = new System.Drawing.Point(10, 35);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(100, 4);
            this.listBox1.TabIndex = 3;
            this.listBox1.MouseHover += new System.EventHandler(this.listBox1_MouseHover);
            this.listBox1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.listBox1_MouseMove);
            this.listBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listBox1_MouseDown);
            this.listBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.listBox1_KeyPress);
            // 
            // wButton3
            // 
            this.wButton3.BackColor = System.Drawing.Color.Gray;
            this.wButton3.FlatAppearance.BorderColor = System.Drawing.Color.DimGray;
            this.wButton3.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.wButton3.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.wButton3.ForeColor = System.Drawing.Color.White;
            this.wButton3.Location = new System.Drawing.Point(10, 95);
            this.wButton3.Name = "wButton3";
            this.wButton3.Size = new System.Drawing.Size(100, 25);
            this.wButton3.TabIndex = 5;
            this.wButton3.Text = "Izlaz";
            this.wButton3.UseVisualStyleBackColor = false;
            this.wButton3.Click += new System.EventHandler(this.wButton3_ButtonPressed);
            // 
            // wButton2
            // 
            this.wButton2.BackColor = System.Drawing.Color.Gray;
            this.wButton2.FlatAppearance.BorderColor = System.Drawing.Color.DimGray;
            this.wButton2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.wButton2.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.wButton2.ForeColor = System.Drawing.Color.White;
            this.wButton2.Location = new System.Drawing.Point(10, 65);
            this.wButton2.Name = "wButton2";
            this.wButton2.Size = new System.Drawing.Size(100, 25);
            this.wButton2.TabIndex = 4;
            this.wButton2.Text = "Štampa";
            this.wButton2.UseVisualStyleBackColor = false;
            this.wButton2.Click += new System.EventHandler(this.wButton2_ButtonPressed);
            // 
            // wButton4
            // 
            this.wButton4.BackColor = System.Drawing.Color.Gray;
            this.wButton4.FlatAppearance.BorderColor = System.Drawing.Color.DimGray;
            this.wButton4.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.wButton4.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.wButton4.ForeColor = System.Drawing.Color.White;
            this.wButton4.Location = new System.Drawing.Point(10, 35);
            this.wButton4.Name = "wButton4";
            this.wButton4.Size = new System.Drawing.Size(100, 25);
            this.wButton4.TabIndex = 2;
            this.wButton4.Text = "Export";
            this.wButton4.UseVisualStyleBackColor = false;
            this.wButton4.Click += new System.EventHandler(this.wButton4_ButtonPressed);
            // 
            // wButton1
            // 
            this.wButton1.BackColor = System.Drawing.Color.Gray;
            this.wButton1.FlatAppearance.BorderColor = System.Drawing.Color.DimGray;
            this.wButton1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.wButton1.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.wButton1.ForeColor = System.Drawing.Color.White;
            this.wButton1.Location = new System.Drawing.Point(10, 5);
            this.wButton1.Name = "wButton1";
            this.wButton1.Size = new System.Drawing.Size(100, 25);
            this.wButton1.TabIndex = 0;
            this.wButton1.Text = "Ekran";
            this.wButton1.UseVisualStyleBackColor = false;
            this.wButton1.Click += new System.EventHandler(this.wButton1_ButtonPressed);
            // 
            // printDialog1
            // 
            this.printDialog1.AllowSelection = true;
            this.printDialog1.AllowSomePages = true;
            // 
            // WPrintButtonsVertical
            // 
            this.BackColor = System.Drawing.Color.Gray;
            this.Controls.Add(this.wPanel);
            this.Font = new System.Drawing.Font("Verdana", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "WPrintButtonsVertical";
            this.Size = new System.Drawing.Size(120, 125);
            this.wPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        #region EVENTI LEVE KONTROLE


        /// <summary>
        /// Display button. The export list is hidden first so that only one list is open at a time.
        /// With exactly one real option, the button runs it at once; otherwise it preselects the
        /// first item and opens listBox2 over the buttons.
        /// </summary>
        private void wButton1_ButtonPressed(object sender, EventArgs e)
        {

            listBox1.Visible = false;
            if (mapiranjePrikaz.Rows.Count == 2)
            {
                PerformEventPrikaz(0);
            }
            else
            {
                listBox2.SetSelected(0, true);
                // The queued Tab is handled after this method returns, when listBox2 is already
                // visible. listBox2's tab index follows wButton1's, so focus can move into the
                // list, where Enter and Escape reach listBox2_KeyPress.
                System.Windows.Forms.SendKeys.Send("{TAB}");
                listBox2.Visible = true;
            }
        }
        /// <summary>
        /// Public and virtual, so a derived control can replace the print button's behaviour. The
        /// base version closes both lists and raises the print event, whose raiser then runs the
        /// default printing.
        /// </summary>
        public virtual void wButton2_ButtonPressed(object sender, EventArgs e)
        {
            listBox1.Visible = false;
            listBox2.Visible = false;
            OnWPrintButtonsVerticalPrintClick(new WPrintButtonsVerticalPrintEventArgs());
        }
        /// <summary>
        /// Close is called on the containing form first, and only after that are exit subscribers
        /// notified, so their handlers run against a form already asked to close.
        /// </summary>
        private void wButton3_ButtonPressed(object sender, EventArgs e)
        {
            Form f = this.FindForm();
            f.Close();
            f = null;
            GC.Collect();
            OnWPrintButtonsVerticalExitClick(new WPrintButtonsVerticalExitEventArgs());
        }
        /// <summary>
        /// Export button, mirroring wButton1: it closes the display list, then either runs the
        /// single export option or preselects the first item and opens listBox1.
        /// </summary>
        private void wButton4_ButtonPressed(object sender, EventArgs e)
        {
            listBox2.Visible = false;
            if (mapiranjeExport.Rows.Count == 2)
            {
                PerformEventExport(0);
            }
            else
            {
                listBox1.SetSelected(0, true);
                System.Windows.Forms.SendKeys.Send("{TAB}");
                listBox1.Visible = true;
            }
        }

        #endregion

        #region EVENTI

        #region Kozerence


        /// <summary>
        /// Every raiser below checks its event for subscribers and invokes them with this control
        /// as sender. Preview, Grid, Chart, RawExcel, TemplateExcel, OpenOffice, C1 and Exit stop
        /// there. Mail, AutomaticMail, PDF and Print continue with built-in work.
        /// </summary>
        public delegate void WPrintButtonsVerticalPreviewEventHandler(object sender, WPrintButtonsVerticalPreviewEventArgs e);
        public event WPrintButtonsVerticalPreviewEventHandler WPrintButtonsVerticalPreviewClick;
        protected virtual void OnWPrintButtonsVerticalPreviewClick(WPrintButtonsVerticalPreviewEventArgs e)
        {
            if (WPrintButtonsVerticalPreviewClick != null)
                WPrintButtonsVerticalPreviewClick(this, e);
        }


        public event WPrintButtonsVerticalGridEventHandler WPrintButtonsVerticalGridClick;
        public delegate void WPrintButtonsVerticalGridEventHandler(object sender, WPrintButtonsVerticalGridEventArgs e);
        protected virtual void OnWPrintButtonsVerticalGridClick(WPrintButtonsVerticalGridEventArgs e)
        {
            if (WPrintButtonsVerticalGridClick != null)
                WPrintButtonsVerticalGridClick(this, e);
        }



        public event WPrintButtonsVerticalChartEventHandler WPrintButtonsVerticalChartClick;
        public delegate void WPrintButtonsVerticalChartEventHandler(object sender, WPrintButtonsVerticalChartEventArgs e);
        protected virtual void OnWPrintButtonsVerticalChartClick(WPrintButtonsVerticalChartEventArgs e)
        {
            if (WPrintButtonsVerticalChartClick != null)
                WPrintButtonsVerticalChartClick(this, e);
        }




        public event WPrintButtonsVerticalRawExcelEventHandler WPrintButtonsVerticalRawExcelClick;
        public delegate void WPrintButtonsVerticalRawExcelEventHandler(object sender, WPrintButtonsVerticalRawExcelEventArgs e);
        protected virtual void OnWPrintButtonsVerticalRawExcelClick(WPrintButtonsVerticalRawExcelEventArgs e)
        {
            if (WPrintButtonsVerticalRawExcelClick != null)
                WPrintButtonsVerticalRawExcelClick(this, e);
        }



        public event WPrintButtonsVerticalTemplateExcelEventHandler WPrintButtonsVerticalTemplateExcelClick;
        public delegate void WPrintButtonsVerticalTemplateExcelEventHandler(object sender, WPrintButtonsVerticalTemplateExcelEventArgs e);
        protected virtual void OnWPrintButtonsVerticalTemplateExcelClick(WPrintButtonsVerticalTemplateExcelEventArgs e)
        {
            if (WPrintButtonsVerticalTemplateExcelClick != null)
                WPrintButtonsVerticalTemplateExcelClick(this, e);
        }


        public event WPrintButtonsVerticalOpenOfficeEventHandler WPrintButtonsVerticalOpenOfficeClick;
        public delegate void WPrintButtonsVerticalOpenOfficeEventHandler(object sender, WPrintButtonsVerticalOpenOfficeEventArgs e);
        protected virtual void OnWPrintButtonsVerticalOpenOfficeClick(WPrintButtonsVerticalOpenOfficeEventArgs e)
        {
            if (WPrintButtonsVerticalOpenOfficeClick != null)
                WPrintButtonsVerticalOpenOfficeClick(this, e);
        }


        public event WPrintButtonsVerticalC1EventHandler WPrintButtonsVerticalC1Click;
        public delegate void WPrintButtonsVerticalC1EventHandler(object sender, WPrintButtonsVerticalC1EventArgs e);
        protected virtual void OnWPrintButtonsVerticalC1Click(WPrintButtonsVerticalC1EventArgs e)
        {
            if (WPrintButtonsVerticalC1Click != null)
                WPrintButtonsVerticalC1Click(this, e);
        }



        public event WPrintButtonsVerticalMailEventHandler WPrintButtonsVerticalMailClick;
        public delegate void WPrintButtonsVerticalMailEventHandler(object sender, WPrintButtonsVerticalMailEventArgs e);
        /// <param name="e">Mail, ukoliko je sve u redu, kao att. se salje PDF fajl</param>
        protected virtual void OnWPrintButtonsVerticalMailClick(WPrintButtonsVerticalMailEventArgs e)
        {
            // Subscribers run first, so they can prepare the viewer's report or take over
            // completely by setting NeRadimDefault.
            if (WPrintButtonsVerticalMailClick != null)
                WPrintButtonsVerticalMailClick(this, e);
            if (xNeRadimDefault)
            {
                xNeRadimDefault = false;
                return;
            }

            // Default mail path: export the report shown in a CrystalReportViewer to a PDF file,
            // hand it to CreateAttachedMail.RaiseOutlook as an attachment, then delete the file.
            this.Cursor = Cursors.WaitCursor;
            try
            {
                Control baza = null;
                // Searches only the parent form's direct children and, for each TabControl, the
                // direct children of its pages. The first viewer found wins; containers nested
                // deeper are not searched.
                foreach (Control k in this.ParentForm.Controls)
                {
                    if (k is TabControl)
                    {
                        Boolean nasao = false;
                        TabControl tabc = (TabControl)k;
                        for (int i = 0; i < tabc.TabCount; i++)
                        {
                            foreach (Control l in tabc.TabPages[i].Controls)
                            {
                                if (l is CrystalReportViewer)
                                {
                                    baza = l;
                                    nasao = true;
                                    break;
                                }
                            }
                            if (nasao)
                            {
                                break;
                            }
                        }
                        if (nasao)
                        {
                            break;
                        }
                    }
                    if (k is CrystalReportViewer)
                    {
                        baza = k;
                        break;
                    }
                }
                bool pdf = false;
                string[] odDirektorijuma = null;
                ReportDocument rep = null;
                try
                {
                    // If no viewer was found, baza is null and reading ReportSource throws. A
                    // viewer without a ReportDocument leaves rep null, so ExportToDisk throws. In
                    // both cases pdf is still false and the catch shows message 6917.
                    rep = (ReportDocument)((CrystalReportViewer)baza).ReportSource;
                    // The output folder is configuration item 4061 when it is non-empty, otherwise
                    // EpDownload under the startup folder. A failing configuration read falls back
                    // to that same default.
                    String iDir = System.Windows.Forms.Application.StartupPath.ToString() + "\\EpDownload\\";
                    try
                    {
                        if (BazneKlase.BazneFunkcije.GetStaticneStavkeKonfiguracijaPodatakString(4061).Trim() != string.Empty)
                        {
                            iDir = BazneKlase.BazneFunkcije.GetStaticneStavkeKonfiguracijaPodatakString(4061).Trim() + "\\";
                        }
                    }
                    catch
                    {
                        iDir = System.Windows.Forms.Application.StartupPath.ToString() + "\\EpDownload\\";
                    }
                    // The file is named after the parent form, so each send from the same form
                    // writes to and deletes the same path.
                    string fName = iDir + this.ParentForm.Name + ".pdf";
                    rep.ExportToDisk(ExportFormatType.PortableDocFormat, fName);
                    pdf = true;
                    // The exported file is looked up again by name, and that match is deleted once
                    // RaiseOutlook returns.
                    odDirektorijuma = System.IO.Directory.GetFiles(@iDir, this.ParentForm.Name + ".pdf");
                    SolreNo.UI.Stampa.CreateAttachedMail.RaiseOutlook(fName);
                    System.IO.File.Delete(odDirektorijuma[0]);
                }
                catch (Exception e1)
                {
                    // pdf separates a failed export from a failure after the file exists. In the
                    // latter case, a missing Outlook.Application ProgID gets its own message and
                    // the file is deleted if it was already looked up; any other error shows the
                    // exception text.
                    if (!pdf)
                    {
                        PorukaDlg.PrikaziGresku(BazneKlase.BazneFunkcije.dajTextPoruke("6917"));
                    }
                    else
                    {
                        Type officeType;
                        officeType = Type.GetTypeFromProgID("Outlook.Application");
                        if (officeType == null)
                        {
                            if (odDirektorijuma != null)
                            {
                                System.IO.File.Delete(odDirektorijuma[0]);
                            }
                            PorukaDlg.PrikaziGresku(BazneKlase.BazneFunkcije.dajTextPoruke("6934"));//OUTLOOK
                        }
                        else
                        {
                            PorukaDlg.PrikaziGresku(e1.Message);
                        }
                    }
                    rep = null;
                }
            }
            catch (Exception e2)
            {
                // Catches failures outside the export block, such as the viewer search, and shows
                // the exception text.
                Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(e2.Message);

            }
            // Reached on every path, because both levels of failure are caught above.
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Automatski mail
        /// </summary>
        public event WPrintButtonsVerticalAutomaticMailEventHandler WPrintButtonsVerticalAutomaticMailClick;
        public delegate void WPrintButtonsVerticalAutomaticMailEventHandler(object sender, WPrintButtonsVerticalAutomaticMailEventArgs e);
        /// <summary>
        /// Like the mail path, but the report comes from the parent form through
        /// iAutomatskiMail.DajReportDokument, using the model and title from OnLoad. The file is
        /// named from nazivfajla, and RaiseOutlook also receives the subject, body and recipient.
        /// The export row that raises this exists only when iAutomatskiMail was set.
        /// </summary>
        protected virtual void OnWPrintButtonsVerticalAutomaticMailClick(WPrintButtonsVerticalAutomaticMailEventArgs e)
        {
            if (WPrintButtonsVerticalAutomaticMailClick != null)
                WPrintButtonsVerticalAutomaticMailClick(this, e);
            if (xNeRadimDefault)
            {
                xNeRadimDefault = false;
                return;
            }

            this.Cursor = Cursors.WaitCursor;
            try
            {
                bool pdf = false;
                string[] odDirektorijuma = null;
                ReportDocument rep = null;
                try
                {
                    rep = iAutomatskiMail.DajReportDokument(modelstampe, naslovStampe);
                    // A null report shows message 3320 instead of exporting; the same message is
                    // shown when anything fails before the PDF exists.
                    if (rep != null)
                    {
                        String iDir = System.Windows.Forms.Application.StartupPath.ToString() + "\\EpDownload\\";
                        try
                        {
                            if (BazneKlase.BazneFunkcije.GetStaticneStavkeKonfiguracijaPodatakString(4061).Trim() != string.Empty)
                            {
                                iDir = BazneKlase.BazneFunkcije.GetStaticneStavkeKonfiguracijaPodatakString(4061).Trim() + "\\";
                            }
                        }
                        catch
                        {
                            iDir = System.Windows.Forms.Application.StartupPath.ToString() + "\\EpDownload\\";
                        }
                        // The file name comes from the parent form's parameters, not from the form
                        // name as in the manual mail path.
                        string fName = iDir + nazivfajla + ".pdf";
                        rep.ExportToDisk(ExportFormatType.PortableDocFormat, fName);
                        pdf = true;
                        odDirektorijuma = System.IO.Directory.GetFiles(@iDir, nazivfajla + ".pdf");
                        SolreNo.UI.Stampa.CreateAttachedMail.RaiseOutlook(fName, subject, body, recipient);
                        System.IO.File.Delete(odDirektorijuma[0]);
                    }
                    else
                    {
                        Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(BazneKlase.BazneFunkcije.dajTextPoruke("3320"));
                    }
                }
                catch (Exception e1)
                {
                    if (!pdf)
                    {
                        Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(BazneKlase.BazneFunkcije.dajTextPoruke("3320"));
                    }
                    else
                    {
                        Type officeType;
                        officeType = Type.GetTypeFromProgID("Outlook.Application");
                        if (officeType == null)
                        {
                            if (odDirektorijuma != null)
                            {
                                System.IO.File.Delete(odDirektorijuma[0]);
                            }
                            PorukaDlg.PrikaziGresku(BazneKlase.BazneFunkcije.dajTextPoruke("6934"));//OUTLOOK
                        }
                        else
                        {
                            PorukaDlg.PrikaziGresku(e1.Message);
                        }
                    }
                    rep = null;
                }
            }
            catch (Exception e2)
            {
                Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(e2.Message);

            }
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// PDF
        /// </summary>
        public event WPrintButtonsVerticalPDFEventHandler WPrintButtonsVerticalPDFClick;
        public delegate void WPrintButtonsVerticalPDFEventHandler(object sender, WPrintButtonsVerticalPDFEventArgs e);
        /// <param name="e">PDF</param>
        protected virtual void OnWPrintButtonsVerticalPDFClick(WPrintButtonsVerticalPDFEventArgs e)
        {
            // Runs subscribers first, then lets the user save the viewer's report as a PDF at a
            // path of their choice; nothing is mailed or deleted.
            if (WPrintButtonsVerticalPDFClick != null)
                WPrintButtonsVerticalPDFClick(this, e);
            if (xNeRadimDefault)
            {
                xNeRadimDefault = false;
                return;
            }

            this.Cursor = Cursors.WaitCursor;
            try
            {
                Control baza = null;
                // Same viewer search as the mail path: the form's direct children, then the
                // children of each TabControl page, stopping at the first viewer.
                foreach (Control k in this.ParentForm.Controls)
                {
                    if (k is TabControl)
                    {
                        Boolean nasao = false;
                        TabControl tabc = (TabControl)k;
                        for (int i = 0; i < tabc.TabCount; i++)
                        {
                            foreach (Control l in tabc.TabPages[i].Controls)
                            {
                                if (l is CrystalReportViewer)
                                {
                                    baza = l;
                                    nasao = true;
                                    break;
                                }
                            }
                            if (nasao)
                            {
                                break;
                            }
                        }
                        if (nasao)
                        {
                            break;
                        }
                    }
                    if (k is CrystalReportViewer)
                    {
                        baza = k;
                        break;
                    }
                }
                ReportDocument rep = null;
                SaveFileDialog dijalog;

                try
                {
                    rep = (ReportDocument)((CrystalReportViewer)baza).ReportSource;
                    // An empty viewer raises the preview event so subscribers can load the report,
                    // and the source is then read again. If it is still empty, the method gives up
                    // quietly and resets the cursor itself, because this return skips the reset at
                    // the end.
                    if (rep == null)
                    {
                        OnWPrintButtonsVerticalPreviewClick(new WPrintButtonsVerticalPreviewEventArgs());
                        rep = (ReportDocument)((CrystalReportViewer)baza).ReportSource;
                        if (rep == null)
                        {
                            this.Cursor = Cursors.Default;
                            return;
                        }
                    }
                    dijalog = new SaveFileDialog();
                    try
                    {
                        // Opens in the user's documents folder with a single PDF filter;
                        // cancelling the dialog exports nothing and shows no message.
                        dijalog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        dijalog.Filter = "PDF|*.pdf";
                        dijalog.FilterIndex = 0;
                        if (dijalog.ShowDialog() == DialogResult.OK)
                        {
                            rep.ExportToDisk(ExportFormatType.PortableDocFormat, dijalog.FileName);
                            PorukaDlg.PrikaziInfoPoruku(BazneKlase.BazneFunkcije.dajTextPoruke("6927"));
                        }
                    }
                    finally
                    {
                        // The dialog is disposed in finally, so it is released even when
                        // ExportToDisk throws.
                        if (dijalog != null) ((IDisposable)dijalog).Dispose();
                    }
                }
                catch (Exception e2)
                {
                    PorukaDlg.PrikaziGresku(e2.Message);
                    rep = null;
                }
            }
            catch (Exception e2)
            {
                Europos.Windows.Controls.HubieDialogs.PorukaDlg.PrikaziGresku(e2.Message);
            }

            this.Cursor = Cursors.Default;
        }





        public event WPrintButtonsVerticalPrintEventHandler WPrintButtonsVerticalPrintClick;
        public delegate void WPrintButtonsVerticalPrintEventHandler(object sender, WPrintButtonsVerticalPrintEventArgs e);
        /// <param name="e">Stampa</param>
        protected virtual void OnWPrintButtonsVerticalPrintClick(WPrintButtonsVerticalPrintEventArgs e)
        {
            // Subscribers run before the default print and can suppress it by setting
            // NeRadimDefault.
            if (WPrintButtonsVerticalPrintClick != null)
                WPrintButtonsVerticalPrintClick(this, e);

            if (xNeRadimDefault)
            {
                xNeRadimDefault = false;
                return;
            }

            try
            {
                // The built-in printing runs only when DisplayInfoOS.Is64BitOperatingSystem is
                // true; otherwise the print button only raises the event. Unlike the mail and PDF
                // paths, only the form's direct children are searched, every viewer with a report
                // source is printed, and any exception is swallowed.
                if (SolreNo.UI.Controls.WPrintButtons.DisplayInfoOS.Is64BitOperatingSystem)
                {
                    Form f = this.FindForm(); ;
                    if (f != null)
                    {
                        foreach (Control c in f.Controls)
                        {
                            if (c is CrystalReportViewer)
                            {
                                if (((CrystalReportViewer)c).ReportSource != null)
                                {
                                    ReportDocument rep = null;
                                    try
                                    {
                                        // A source that is not a ReportDocument fails the cast and
                                        // leaves rep null; the viewer still prints, just without
                                        // the paper-size adjustment.
                                        rep = (ReportDocument)((CrystalReportViewer)c).ReportSource;
                                    }
                                    catch
                                    {
                                        rep = null;
                                    }
                                    if (rep != null)
                                    {
                                        // Forms recognised by PaperSizeID.IsLetter get the Letter
                                        // paper size looked up for the printer named in the shared
                                        // PrinterSettings.
                                        if (SolreNo.UI.Controls.WPrintButtons.PaperSizeID.IsLetter(f.Name)) rep.PrintOptions.PaperSize =
                                            SolreNo.UI.Controls.WPrintButtons.PaperSizeID.GetPaperSizeID(PrinterSettings.PrinterName, "Letter");
                                    }
                                    ((CrystalReportViewer)c).PrintReport();
                                }
                            }
                        }
                    }
                }
            }
            catch { }
        }



        public event WPrintButtonsVerticalExitEventHandler WPrintButtonsVerticalExitClick;
        public delegate void WPrintButtonsVerticalExitEventHandler(object sender, WPrintButtonsVerticalExitEventArgs e);
        /// <summary>
        /// Raised by wButton3 after the form's Close call.
        /// </summary>
        protected virtual void OnWPrintButtonsVerticalExitClick(WPrintButtonsVerticalExitEventArgs e)
        {
            if (WPrintButtonsVerticalExitClick != null)
                WPrintButtonsVerticalExitClick(this, e);
        }


        #endregion
        #endregion

        #region CLASSE -  EventArgs
        /// <summary>
        /// Argument types that carry no data; each event has its own type.
        /// </summary>
        public class WPrintButtonsVerticalPreviewEventArgs : System.EventArgs
        {
            public WPrintButtonsVerticalPreviewEventArgs()
            {
            }
        }

        public class WPrintButtonsVerticalPrintEventArgs : System.EventArgs
        {
            public WPrintButtonsVerticalPrintEventArgs()
            {
            }
        }

        public class WPrintButtonsVerticalExitEventArgs : System.EventArgs
        {
            public WPrintButtonsVerticalExitEventArgs()
            {
            }
        }

        public class WPrintButtonsVerticalRawExcelEventArgs : System.EventArgs
        {
            public WPrintButtonsVerticalRawExcelEventArgs()
            {
            }
        }

        public class WPrintButtonsVerticalTemplateExcelEventArgs : System.EventArgs
        {
            public WPrintButtonsVerticalTemplateExcelEventArgs()
            {
            }
        }
        public class WPrintButtonsVerticalOpenOfficeEventArgs : System.EventArgs
        {
            public WPrintButtonsVerticalOpenOfficeEventArgs()
            {
            }
        }
        public class WPrintButtonsVerticalC1EventArgs : System.EventArgs
        {
            public WPrintButtonsVerticalC1EventArgs()
            {
            }
        }

        public class WPrintButtonsVerticalMailEventArgs : System.EventArgs
        {
            public WPrintButtonsVerticalMailEventArgs()
            {
            }
        }
        public class WPrintButtonsVerticalPDFEventArgs : System.EventArgs
        {
            public WPrintButtonsVerticalPDFEventArgs()
            {
            }
        }

        public class WPrintButtonsVerticalGridEventArgs : System.EventArgs
        {
            public WPrintButtonsVerticalGridEventArgs()
            {
            }
        }
        public class WPrintButtonsVerticalChartEventArgs : System.EventArgs
        {
            public WPrintButtonsVerticalChartEventArgs()
            {
            }
        }

        public class WPrintButtonsVerticalAutomaticMailEventArgs : System.EventArgs
        {
            public WPrintButtonsVerticalAutomaticMailEventArgs()
            {
            }
        }
        #endregion
        /// <summary>
        /// Enter runs the highlighted export option and closes the list. Escape only closes it and
        /// moves focus to the print button.
        /// </summary>
        private void listBox1_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)13)
            {
                PerformEventExport(listBox1.SelectedIndex);
                listBox1.Visible = false;
            }
            if (e.KeyChar == (char)27)
            {
                listBox1.Visible = false;
                this.wButton2.Focus();
            }
        }

        /// <summary>
        /// listBox1_MouseMove selects the item under the pointer, so SelectedIndex at a left press
        /// is the clicked item. The list closes after that option runs.
        /// </summary>
        private void listBox1_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                PerformEventExport(listBox1.SelectedIndex);
                listBox1.Visible = false;
            }
        }
        /// <summary>
        /// Reads the id of row red. If that fails, for instance when red is -1 because nothing is
        /// selected, j keeps 0 and the preview event is raised. Ids without a case, such as the
        /// closing row's 3, raise nothing.
        /// </summary>
        private void PerformEventPrikaz(int red)
        {
            int j = 0;
            try { j = Convert.ToInt32(this.mapiranjePrikaz.Rows[red]["id"]); }
            catch { }

            switch (j)
            {
                case 0:
                    OnWPrintButtonsVerticalPreviewClick(new WPrintButtonsVerticalPreviewEventArgs());
                    break;
                case 1:
                    OnWPrintButtonsVerticalGridClick(new WPrintButtonsVerticalGridEventArgs());
                    break;
                case 2:
                    OnWPrintButtonsVerticalChartClick(new WPrintButtonsVerticalChartEventArgs());
                    break;
            };

        }
        /// <summary>
        /// Same lookup for export: a failed lookup leaves j at 0 and raises the raw Excel event,
        /// and the closing row's id 7 raises nothing.
        /// </summary>
        private void PerformEventExport(int red)
        {
            int j = 0;
            try { j = Convert.ToInt32(this.mapiranjeExport.Rows[red]["id"]); }
            catch { }

            switch (j)
            {
                case 0:
                    OnWPrintButtonsVerticalRawExcelClick(new WPrintButtonsVerticalRawExcelEventArgs());
                    break;
                case 1:
                    OnWPrintButtonsVerticalTemplateExcelClick(new WPrintButtonsVerticalTemplateExcelEventArgs());
                    break;
                case 2:
                    OnWPrintButtonsVerticalOpenOfficeClick(new WPrintButtonsVerticalOpenOfficeEventArgs());
                    break;
                case 3:
                    OnWPrintButtonsVerticalC1Click(new WPrintButtonsVerticalC1EventArgs());
                    break;
                case 4:
                    OnWPrintButtonsVerticalMailClick(new WPrintButtonsVerticalMailEventArgs());
                    break;
                case 5:
                    OnWPrintButtonsVerticalPDFClick(new WPrintButtonsVerticalPDFEventArgs());
                    break;
                case 6:
                    OnWPrintButtonsVerticalAutomaticMailClick(new WPrintButtonsVerticalAutomaticMailEventArgs());
                    break;
            };

        }

        /// <summary>
        /// While the list is open, the selection follows the pointer, and the tooltip is replaced
        /// only when the selection actually changes. Points below the last item give -1 and are
        /// ignored.
        /// </summary>
        private void listBox1_MouseMove(object sender, MouseEventArgs e)
        {
            if (listBox1.Visible)
            {
                Point localPoint = listBox1.PointToClient(System.Windows.Forms.Cursor.Position);
                int index = listBox1.IndexFromPoint(localPoint);
                if (index < 0) return;
                if (listBox1.SelectedIndex != index)
                {
                    listBox1.SetSelected(index, true);
                    string p = ToolTipZaIndexE(index);
                    listbox1ToolTip.SetToolTip(this.listBox1, p);
                }
            }
        }

        /// <summary>
        /// Tooltip text for an export row, chosen by id. For the three options with a configurable
        /// caption key, the default key gives a fixed message, while a custom key shows that key's
        /// caption. With LexTemplate set to 500, the template tooltip is caption 500. Ids 6 and 7
        /// give an empty string, and a failed lookup falls to id 0.
        /// </summary>
        private string ToolTipZaIndexE(int index)
        {
            string p = "";
            int tomeni = 0;
            try { tomeni = Convert.ToInt32(mapiranjeExport.Rows[index]["id"].ToString()); }
            catch { }
            switch (tomeni)
            {

                case 0:
                    if (lexSiroviExcel == 14204 /*default*/)
                    {
                        p = BazneKlase.BazneFunkcije.dajTextPoruke("6921");
                    }
                    else
                    {
                        p = BazneKlase.BazneFunkcije.bfMojCaption(lexSiroviExcel.ToString());
                    }
                    break;
                case 1:
                    if (lexTemplate == 15261 /*default*/)
                    {
                        p = BazneKlase.BazneFunkcije.dajTextPoruke("6922");
                    }
                    else
                    {
                        p = BazneKlase.BazneFunkcije.bfMojCaption(lexTemplate.ToString());
                    }
                    break;
                case 2:
                    p = BazneKlase.BazneFunkcije.dajTextPoruke("6923");
                    break;
                case 3:
                    if (lexC1Excel == 2913 /*default*/)
                    {
                        p = BazneKlase.BazneFunkcije.dajTextPoruke("6924");
                    }
                    else
                    {
                        p = BazneKlase.BazneFunkcije.bfMojCaption(lexC1Excel.ToString());
                    }
                    break;
                case 4:
                    p = BazneKlase.BazneFunkcije.dajTextPoruke("6925");
                    break;
                case 5:
                    p = BazneKlase.BazneFunkcije.dajTextPoruke("6926");
                    break;

            }
            return p;
        }

        /// <summary>
        /// Tooltip text for a display row by id. The closing row's id 3 gives an empty string, and
        /// a failed lookup falls to id 0.
        /// </summary>
        private string ToolTipZaIndexP(int index)
        {
            string p = "";
            int tomeni = 0;
            try { tomeni = Convert.ToInt32(mapiranjePrikaz.Rows[index]["id"].ToString()); }
            catch { }
            switch (tomeni)
            {

                case 0:
                    p = BazneKlase.BazneFunkcije.dajTextPoruke("6928");
                    break;
                case 1:
                    p = BazneKlase.BazneFunkcije.dajTextPoruke("6929");
                    break;
                case 2:
                    p = BazneKlase.BazneFunkcije.dajTextPoruke("7106");
                    break;
            }
            return p;
        }

        /// <summary>
        /// Disables or restores the whole export group through the public properties. Each
        /// assignment triggers Inicijalizacija(2), so the group is rebuilt six times per call.
        /// After disabling, the table holds the closing row plus, when present, the automatic-mail
        /// row. With automatic mail that makes two rows, so wButton4 stays enabled and is labelled
        /// with the automatic-mail caption.
        /// </summary>
        public void ExportPromeniEnabled(Boolean DaLiEnabled)
        {
            if (DaLiEnabled)
            {
                // Restores only when a snapshot exists. Enabling an already enabled group changes
                // nothing. Flags assigned through the properties while the group was disabled are
                // overwritten by the snapshot.
                if (ExportDisabled)
                {
                    DaLiC1 = memoExport[0];
                    DaLiMail = memoExport[1];
                    DaLiOpenOffice = memoExport[2];
                    DaLiPDF = memoExport[3];
                    DaLiSiroviExcel = memoExport[4];
                    DaLiZaTemplate = memoExport[5];
                    ExportDisabled = false;
                }
            }
            else
            {
                // The snapshot is taken only on the first disable, so calling false twice does not
                // overwrite the saved flags with all-false values.
                if (!ExportDisabled)
                {
                    memoExport[0] = DaLiC1;
                    memoExport[1] = DaLiMail;
                    memoExport[2] = DaLiOpenOffice;
                    memoExport[3] = DaLiPDF;
                    memoExport[4] = DaLiSiroviExcel;
                    memoExport[5] = DaLiZaTemplate;

                    DaLiC1 = false;
                    DaLiMail = false;
                    DaLiOpenOffice = false;
                    DaLiPDF = false;
                    DaLiSiroviExcel = false;
                    DaLiZaTemplate = false;
                    ExportDisabled = true;
                }
            }
        }
        /// <summary>
        /// Hovering sets the tooltip for the item under the pointer without changing the selection.
        /// </summary>
        private void listBox1_MouseHover(object sender, EventArgs e)
        {
            if (listBox1.Visible)
            {
                Point localPoint = listBox1.PointToClient(System.Windows.Forms.Cursor.Position);
                int index = listBox1.IndexFromPoint(localPoint);
                if (index < 0) return;
                string p = ToolTipZaIndexE(index);
                listbox1ToolTip.SetToolTip(this.listBox1, p);
            }
        }


        /// <summary>
        /// Enter runs the highlighted display option and closes the list. Escape only closes it and
        /// moves focus to the export button.
        /// </summary>
        private void listBox2_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)13)
            {
                PerformEventPrikaz(listBox2.SelectedIndex);
                listBox2.Visible = false;
            }
            if (e.KeyChar == (char)27)
            {
                listBox2.Visible = false;
                this.wButton4.Focus();
            }
        }

        /// <summary>
        /// As in listBox1_MouseDown, the selection already follows the pointer, so the clicked
        /// display option runs.
        /// </summary>
        private void listBox2_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                PerformEventPrikaz(listBox2.SelectedIndex);
                listBox2.Visible = false;
            }
        }

        /// <summary>
        /// Sets the display tooltip for the hovered item, ignoring points outside any item.
        /// </summary>
        private void listBox2_MouseHover(object sender, EventArgs e)
        {
            if (listBox2.Visible)
            {
                Point localPoint = listBox2.PointToClient(System.Windows.Forms.Cursor.Position);
                int index = listBox2.IndexFromPoint(localPoint);
                if (index < 0) return;
                string p = ToolTipZaIndexP(index);
                listbox2ToolTip.SetToolTip(this.listBox2, p);
            }
        }

        /// <summary>
        /// Display-list counterpart of listBox1_MouseMove, with tooltips from ToolTipZaIndexP.
        /// </summary>
        private void listBox2_MouseMove(object sender, MouseEventArgs e)
        {
            if (listBox2.Visible)
            {
                Point localPoint = listBox2.PointToClient(System.Windows.Forms.Cursor.Position);
                int index = listBox2.IndexFromPoint(localPoint);
                if (index < 0) return;
                if (listBox2.SelectedIndex != index)
                {
                    listBox2.SetSelected(index, true);
                    string p = ToolTipZaIndexP(index);
                    listbox2ToolTip.SetToolTip(this.listBox2, p);
                }
            }
        }

        /// <summary>
        /// Lays out the four buttons in equal rows with 5-pixel gaps and 10-pixel side margins.
        /// With the default 120 by 125 panel, height is (125 - 25) / 4 = 25 and width is 120 - 20 =
        /// 100, giving tops 5, 35, 65 and 95. Integer division drops any remainder, which is left
        /// below the exit button.
        /// </summary>
        private void wPanel_Resize(object sender, EventArgs e)
        {
            int odstup = 5;
            int odstupLevo = 10;
            int wbutH = (wPanel.Height - 5 * odstup) / 4;
            int wbutW = wPanel.Width - 2 * odstupLevo;

            int top = odstup;
            wButton1.Height = wButton4.Height = wButton2.Height = wButton3.Height = wbutH;
            wButton1.Width = wButton4.Width = wButton2.Width = wButton3.Width = listBox1.Width = listBox2.Width = wbutW;

            // Each list shares the top of the button that opens it. Because the lists were added
            // to wPanel before the buttons, they are drawn in front of them and cover the buttons
            // below while open.
            wButton1.Top = listBox2.Top = top;
            top += wbutH + odstup; 
            wButton4.Top = listBox1.Top = top;
            top += wbutH + odstup;
            wButton2.Top = top;
            top += wbutH + odstup;
            wButton3.Top = top;
        }
    }
}
