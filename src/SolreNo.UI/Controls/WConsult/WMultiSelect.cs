/*
 * Presents a collapsible picker. While the checkbox is checked the control is a single header row.
 * Unchecking it grows the control by Visina and shows a DataGrid; on the first opening the grid is
 * filled from the stored procedure named by pKojaSp into the table "glava", with an added boolean
 * Izbor column. The user ticks rows by clicking or pressing Space in the Izbor column, or sets
 * every row at once by double-clicking a column header. Callers read the ticked rows back through
 * WIzabranStavka, as sorted ids joined by "~^", or through WDataSet, as a copy of the ticked rows.
 * Configuration problems and load failures are reported through the WGreska event; WOsvezi
 * reloads, WReset collapses and drops the data, and PrikazGrida forces a collapsed or opened state
 * depending on Setuj.pParametar5.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

using BazneKlase;
using Albeno.Systems.ErrorHandling;

namespace SolreNo.UI.Controls.WConsult
{
    public class WMultiSelect:UserControl
    {
        #region Konstante

        /// <summary>
        /// Name under which the procedure result is stored in dst; the table style's MappingName
        /// and every row lookup use it, so the grid style applies to this table.
        /// </summary>
        private const string TABELA = "glava";
        /// <summary>
        /// Separator placed between ids in WIzabranStavka; IzabranCheck strips the trailing one by
        /// removing two characters, which relies on this being two characters long.
        /// </summary>
        private const string IZBORODVOJ = "~^";
        /// <summary>
        /// Design width of the control; the three-column layout narrows Naziv by SIRINA - Width.
        /// </summary>
        private const int SIRINA = 400;
        /// <summary>
        /// Left edge of cbSifraIzbor at design width: 400 - 318 = 82, the same right-edge offset
        /// the Resize handler keeps.
        /// </summary>
        private const int POZICIJACOMBO = 318;

        #endregion
        #region Private Variables

        /// <summary>
        /// Backing delegate for WGreska; onWGreska invokes it when it is not null.
        /// </summary>
        private WMultiSelectGreskaEventHandler hs = null;
        /// <summary>
        /// True until the grid has been filled once: opening the grid fills it only while this is
        /// set, WOsvezi reloads only once it is cleared, and WReset sets it again.
        /// </summary>
        private bool prviPut = true;
        /// <summary>
        /// Grid column index of the Izbor checkbox column, used by the click and Space handlers.
        /// The three-column layout puts Izbor at index 2, the five-column layout at index 5, so
        /// ModelCheck must be 5 there.
        /// </summary>
        private int KOLONAIZBOR = 2;
        /// <summary>
        /// Pixels the control and frame grow when the grid opens; visinaGrid is what the grid
        /// itself grows by. Both are added on open and subtracted on close, so they must not change
        /// while the grid is open.
        /// </summary>
        private int visina = 171;
        private int visinaGrid = 169;
        /// <summary>
        /// Label captions for the collapsed (checked) and open (unchecked) states, loaded in
        /// Formatiraj.
        /// </summary>
        private string OpisCb = string.Empty;
        private string OpisUcb = string.Empty;
        /// <summary>
        /// Target state for the next header double-click; it flips on each double-click and does
        /// not follow rows ticked one by one, so after manual ticks the first double-click still
        /// sets every row to true.
        /// </summary>
        private bool oznaciSve = false;

        /// <summary>
        /// Holds the loaded table; replaced by a new DataSet on Load, on every fill and in WReset,
        /// so references taken earlier keep pointing at old data.
        /// </summary>
        public DataSet dst = new DataSet();

        /// <summary>
        /// Column styles shared by both layouts; each layout call puts these same instances into a
        /// fresh table style.
        /// </summary>
        DataGridTextBoxColumn kSifra = new DataGridTextBoxColumn();
        DataGridTextBoxColumn kNaziv = new DataGridTextBoxColumn();
        DataGridTextBoxColumn kDatumOd = new DataGridTextBoxColumn();
        DataGridTextBoxColumn kDatumDo = new DataGridTextBoxColumn();
        DataGridTextBoxColumn kPopust = new DataGridTextBoxColumn();
        DataGridBoolColumn kIzbor = new DataGridBoolColumn();
        private DataGridTableStyle dsMultiSelect;
        private MultiSelectModel multiSelectModel = MultiSelectModel.Sql;
        private SifraModel sifraModel = SifraModel.Sifra_Alfa;
        private Label labOpis;
        private GroupBox gbOkvir;
        public CheckBox cbMultiSelect;
        private DataGrid dgMultiSelect;

        private string kojaSp = string.Empty;
        private string kojaSpTabela = string.Empty;
        /// <summary>
        /// Index last committed in cbModel, exposed as WModelPodgrupa; it stays 0 until the user
        /// changes the selection, matching the index Formatiraj sets.
        /// </summary>
        private int model = 0;
        private ComboBox cbModel;
        private ComboBox cbSifraIzbor;
        /// <summary>
        /// Rebuilt by IzabranCheck each time WIzabranStavka is read outside design mode.
        /// </summary>
        private System.Text.StringBuilder izabranStavka = new System.Text.StringBuilder();
        private string izabraneStavkeParametar = "";

        #endregion
        #region Events

        /// <summary>
        /// Raised with a message and a code: 1 when no procedure name is set, 2 when no table
        /// parameter is set, 3 when the fill throws. Add and remove run under a lock on the control
        /// instance.
        /// </summary>
        public event WMultiSelectGreskaEventHandler WGreska
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { hs += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { hs -= value; }
        }
        #endregion
        #region Properties


        [Browsable(true)]
        [Category("AlbeNo Properties")]
        [Description("Koja kolona po redu je checker")]
        public int ModelCheck
        {
            get
            {
                return KOLONAIZBOR;
            }
            set
            {
                KOLONAIZBOR = value;
            }
        }

        [Browsable(true)]
        [Category("AlbeNo Properties"),
        Description("Da li kontrola koristi dataset ili u sebi poziva sql proceduru")]
        public MultiSelectModel ModelKontrole
        {
            get { return multiSelectModel; }
            set { multiSelectModel = value; }
        }

        [Browsable(true)]
        [Category("AlbeNo Properties"),
        Description("Da li kontrola koristi sifru ili alfa sifru")]
        public SifraModel ModelSifra
        {
            get { return sifraModel; }
            set
            {
                sifraModel = value;
                FormatirajPromenaGrid(value);
            }
        }

        [Browsable(true)]
        [Category("AlbeNo Properties"),
        Description("Da li kontrola koristi podgrupe")]
        public bool ModelPodgrupa
        {
            // The setting is stored as cbModel's visibility, so hiding the combo and turning the
            // option off are the same thing.
            get { return cbModel.Visible; }
            set { cbModel.Visible = value; }
        }

        [Browsable(true)]
        [Category("AlbeNo Properties"),
        Description("Naziv procedure za popunjavanje datagrid kontrole podacima")]
        public string pKojaSp
        {
            get { return kojaSp; }
            set { kojaSp = value; }
        }

        [Browsable(true)]
        [Category("AlbeNo Properties"),
        Description("Naziv tabele u proceduri za popunjavanje podacima")]
        public string pKojaSpTabela
        {
            get { return kojaSpTabela; }
            set { kojaSpTabela = value; }
        }

        [Browsable(true)]
        [Category("AlbeNo Properties"),
        Description("visina otvorene kontrole")]
        public int Visina
        {
            get { return visina; }
            set
            {
                visina = value;
                // The grid grows two pixels less than the control; e.g. Visina = 200 gives a grid
                // growth of 198.
                visinaGrid = visina - 2;
            }
        }

        [Browsable(false)]
        [Category("AlbeNo Properties"),
        Description("DataSet za izabranim podacima (null ako ne postoji)")]
        public DataSet WDataSet
        {
            // Builds a DataSet with dst's schema and copies each ticked row into it field by field
            // for id, Sifra, Sifra_Alfa, Naziv and Izbor, so the procedure result must hold those
            // columns; other columns such as DatumOd stay at their defaults. Null until a fill has
            // created the table; an empty result gives an empty copy.
            get
            {
                if (dst != null && dst.Tables.Contains(TABELA))
                {
                    DataSet kopijaDst = dst.Clone();
                    DataRow kopijas;

                    foreach (DataRow rs in dst.Tables[TABELA].Rows)
                    {
                        if (Convert.ToBoolean(rs["Izbor"]))
                        {
                            kopijas = kopijaDst.Tables[TABELA].NewRow();
                            kopijas["id"] = rs["id"];
                            kopijas["Sifra"] = rs["Sifra"];
                            kopijas["Sifra_Alfa"] = rs["Sifra_Alfa"];
                            kopijas["Naziv"] = rs["Naziv"];
                            kopijas["Izbor"] = rs["Izbor"];
                            kopijaDst.Tables[TABELA].Rows.Add(kopijas);
                        }
                    }
                    return kopijaDst.Copy();
                }
                return null;
            }
        }

        [Browsable(false)]
        [Category("AlbeNo Properties"),
        Description("Da li kontrola koristi samo izabrane ili podgrupe")]
        public int WModelPodgrupa
        {
            get
            {
                return model;
            }
        }

        [Browsable(false)]
        [Category("AlbeNo Properties"),
        Description("Vraca pk_id od izabranih stavki")]
        public string WIzabranStavka
        {
            // Recomputes the id string on each read outside design mode; the flag IzabranCheck
            // returns is not used, only the builder it refills.
            get
            {
                if (!this.DesignMode)
                {
                    IzabranCheck();
                }

                return izabranStavka.ToString();
            }
            set { }
        }

        public string WIzabranestavkeParametar
        {
            get
            {
                return izabraneStavkeParametar;
            }
            set
            {
                izabraneStavkeParametar = value;
            }
        }
        #endregion
        #region Constructors and Destructors
        public WMultiSelect()
        {
            InitializeComponent();
        }
        #endregion
        #region Private Method
        /// <summary>
        /// Disposes the current dst together with the designer components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (dst != null)
                {
                    dst.Dispose();
                }

                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Designer layout: collapsed height 28, grid hidden at height 0 and checkbox checked.
        /// Checked is set before CheckedChanged is subscribed, so construction does not run the
        /// shrink branch.
        /// </summary>
        private void InitializeComponent()
        {
            cbMultiSelect = new CheckBox();
            this.labOpis = new System.Windows.Forms.Label();
            this.gbOkvir = new System.Windows.Forms.GroupBox();
            this.dgMultiSelect = new System.Windows.Forms.DataGrid();
            this.cbModel = new System.Windows.Forms.ComboBox();
            this.cbSifraIzbor = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.dgMultiSelect)).BeginInit();
            this.SuspendLayout();
            // 
            // cbMultiSelect
            // 
            cbMultiSelect.BackColor = System.Drawing.Color.Transparent;
            cbMultiSelect.Checked = true;
            cbMultiSelect.CheckState = System.Windows.Forms.CheckState.Checked;
            cbMultiSelect.Location = new System.Drawing.Point(4, 6);
            cbMultiSelect.Name = "cbMultiSelect";
            cbMultiSelect.Size = new System.Drawing.Size(16, 16);
            cbMultiSelect.TabIndex = 0;
            cbMultiSelect.UseVisualStyleBackColor = false;
            cbMultiSelect.CheckedChanged += new System.EventHandler(this.cbMultiSelect_CheckedChanged);
            // 
            // labOpis
            // 
            this.labOpis.BackColor = System.Drawing.Color.Transparent;
            this.labOpis.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labOpis.Location = new System.Drawing.Point(24, 6);
            this.labOpis.Name = "labOpis";
            this.labOpis.Size = new System.Drawing.Size(56, 16);
            this.labOpis.TabIndex = 1;
            this.labOpis.Text = "Svi";
            this.labOpis.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // gbOkvir
            // 
            this.gbOkvir.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbOkvir.Location = new System.Drawing.Point(0, -6);
            this.gbOkvir.Name = "gbOkvir";
            this.gbOkvir.Size = new System.Drawing.Size(SIRINA, 32);
            this.gbOkvir.TabIndex = 2;
            this.gbOkvir.TabStop = false;
            // 
            // dgMultiSelect
            // 
            this.dgMultiSelect.AccessibleDescription = "DataGrid";
            this.dgMultiSelect.AccessibleName = "Table";
            this.dgMultiSelect.AllowNavigation = false;
            this.dgMultiSelect.AllowSorting = false;
            this.dgMultiSelect.BackgroundColor = System.Drawing.Color.White;
            this.dgMultiSelect.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.dgMultiSelect.CaptionBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(68)))), ((int)(((byte)(110)))), ((int)(((byte)(158)))));
            this.dgMultiSelect.CaptionFont = new System.Drawing.Font("Tahoma", 8.25F);
            this.dgMultiSelect.CaptionForeColor = System.Drawing.Color.White;
            this.dgMultiSelect.CaptionVisible = false;
            this.dgMultiSelect.DataMember = "";
            this.dgMultiSelect.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.dgMultiSelect.ForeColor = System.Drawing.Color.Black;
            this.dgMultiSelect.GridLineColor = System.Drawing.Color.LightSlateGray;
            this.dgMultiSelect.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dgMultiSelect.Location = new System.Drawing.Point(0, 25);
            this.dgMultiSelect.Name = "dgMultiSelect";
            this.dgMultiSelect.RowHeadersVisible = false;
            this.dgMultiSelect.SelectionBackColor = System.Drawing.Color.Ivory;
            this.dgMultiSelect.SelectionForeColor = System.Drawing.Color.IndianRed;
            this.dgMultiSelect.Size = new System.Drawing.Size(399, 0);
            this.dgMultiSelect.TabIndex = 3;
            this.dgMultiSelect.Visible = false;
            this.dgMultiSelect.DoubleClick += new System.EventHandler(this.dgMultiSelect_DoubleClick);
            this.dgMultiSelect.MouseUp += new System.Windows.Forms.MouseEventHandler(this.dgMultiSelect_MouseUp);
            this.dgMultiSelect.KeyUp += new System.Windows.Forms.KeyEventHandler(this.dgMultiSelect_KeyUp);
            // 
            // cbModel
            // 
            this.cbModel.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cbModel.BackColor = System.Drawing.Color.LightGray;
            this.cbModel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbModel.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.cbModel.Location = new System.Drawing.Point(148, 2);
            this.cbModel.Name = "cbModel";
            this.cbModel.Size = new System.Drawing.Size(105, 21);
            this.cbModel.TabIndex = 6;
            this.cbModel.SelectionChangeCommitted += new System.EventHandler(this.cbModel_SelectionChangeCommitted);
            // 
            // cbSifraIzbor
            // 
            this.cbSifraIzbor.BackColor = System.Drawing.Color.LightGray;
            this.cbSifraIzbor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSifraIzbor.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.cbSifraIzbor.Location = new System.Drawing.Point(POZICIJACOMBO, 2);
            this.cbSifraIzbor.Name = "cbSifraIzbor";
            this.cbSifraIzbor.Size = new System.Drawing.Size(80, 21);
            this.cbSifraIzbor.TabIndex = 7;
            this.cbSifraIzbor.SelectionChangeCommitted += new System.EventHandler(this.cbSifraIzbor_SelectionChangeCommitted);
            // 
            // WMultiSelect
            // 
            this.Controls.Add(this.cbSifraIzbor);
            this.Controls.Add(this.cbModel);
            this.Controls.Add(cbMultiSelect);
            this.Controls.Add(this.dgMultiSelect);
            this.Controls.Add(this.labOpis);
            this.Controls.Add(this.gbOkvir);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.Name = "WMultiSelect";
            this.Size = new System.Drawing.Size(SIRINA, 28);
            this.Load += new System.EventHandler(this.WMultiSelect_Load);
            this.Resize += new System.EventHandler(this.WMultiSelect_Resize);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.WMultiSelect_MouseUp);
            ((System.ComponentModel.ISupportInitialize)(this.dgMultiSelect)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion


        /// <summary>
        /// Skipped in design mode. Starts from an empty DataSet, reports a missing procedure or
        /// table through WGreska without stopping, loads captions and combo lists, and brings the
        /// control to the front so the grown grid draws over neighbouring controls.
        /// </summary>
        private void WMultiSelect_Load(object sender, EventArgs e)
        {
            if (!this.DesignMode)
            {
                dst = new DataSet();
                ProveraTabela();
                Formatiraj();
                this.BringToFront();
                // Clears the shared Setuj.pParametar5 before the check below; PrikazGrida reads
                // the same value to pick its layout.
                BazneKlase.Setuj.pParametar5 = "";

                if (BazneKlase.Setuj.pParametar5 != "")
                {
                    cbMultiSelect.Checked = true;
                    dgMultiSelect.Visible = true;
                    cbMultiSelect.Enabled = false;
                    labOpis.Text = OpisUcb;
                    this.Height += visina;
                    PopuniTabela();
                    FormatirajGridPetKolona(SIRINA - this.Width);
                    prviPut = false;
                    labOpis.Text = "";
                }
            }
        }

        /// <summary>
        /// Rebuilds the table style for the new width, keeping the five-column layout if the
        /// current style holds kDatumOd and otherwise using the three-column one. At width 400
        /// Naziv is 260 wide; at width 350 it is 260 - (400 - 350) = 210.
        /// </summary>
        private void WMultiSelect_Resize(object sender, EventArgs e)
        {
            if (!this.DesignMode)
            {
                if (dsMultiSelect != null && dsMultiSelect.GridColumnStyles.Contains(kDatumOd)) FormatirajGridPetKolona(SIRINA - this.Width); else FormatirajGrid(SIRINA - this.Width);
            }

            // Centers cbModel and pins cbSifraIzbor 82 pixels from the right edge, its 80-pixel
            // width plus a 2-pixel margin.
            cbModel.Left = (this.Width - cbModel.Width) / 2;
            cbSifraIzbor.Left = -82 + this.Width;

            gbOkvir.Width = this.Width;
            dgMultiSelect.Width = this.Width - 1;
            this.Invalidate();
        }

        private void WMultiSelect_MouseUp(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// Checked means collapsed: the grid is hidden and heights shrink back. Unchecked opens the
        /// grid and grows control, frame and grid by visina and visinaGrid; from the default 28 the
        /// control becomes 199 high and the grid 169.
        /// </summary>
        private void cbMultiSelect_CheckedChanged(object sender, System.EventArgs e)
        {
            dgMultiSelect.Visible = !cbMultiSelect.Checked;

            if (cbMultiSelect.Checked)
            {
                labOpis.Text = OpisCb;
                gbOkvir.Height -= visina;
                dgMultiSelect.Height -= visinaGrid;
                this.Height -= visina;
                // Needs a non-null Parent; the parent and its children are repainted over the area
                // the taller control used to cover.
                this.Parent.Invalidate(true);
            }
            else
            {
                labOpis.Text = OpisUcb;
                this.Height += visina;
                dgMultiSelect.Height += visinaGrid;
                gbOkvir.Height += visina;

                // The first opening loads the data and applies the three-column layout; later
                // openings reuse what is loaded.
                if (prviPut)
                {
                    PopuniTabela();
                    FormatirajGrid(SIRINA - this.Width);
                    prviPut = false;
                }
            }
        }

        private void cbModel_SelectionChangeCommitted(object sender, System.EventArgs e)
        {
            model = cbModel.SelectedIndex;
        }

        /// <summary>
        /// Indexes follow the order Formatiraj adds the items: 0 Sifra, 1 Sifra_Alfa, 2
        /// Stara_Sifra.
        /// </summary>
        private void cbSifraIzbor_SelectionChangeCommitted(object sender, System.EventArgs e)
        {
            switch (cbSifraIzbor.SelectedIndex)
            {
                case 0: ModelSifra = SifraModel.Sifra; break;
                case 1: ModelSifra = SifraModel.Sifra_Alfa; break;
                case 2: ModelSifra = SifraModel.Stara_Sifra; break;
            }
        }

        /// <summary>
        /// Returns until a fill has put a table into dst. Toggles Izbor only when the release point
        /// is an Izbor cell in the grid's current row; any exception is logged through LastError
        /// rather than raised.
        /// </summary>
        private void dgMultiSelect_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (dst.Tables.Count < 1) return;
            try
            {
                dgMultiSelect.Select(dgMultiSelect.CurrentRowIndex);

                //Provera da li se u checkbox column nalazi
                Point pt = dgMultiSelect.PointToClient(Cursor.Position);
                DataGrid.HitTestInfo hti = dgMultiSelect.HitTest(pt);

                if (hti.Type == DataGrid.HitTestType.Cell && hti.Column == KOLONAIZBOR)
                {
                    if (hti.Row == dgMultiSelect.CurrentRowIndex)
                    {
                        // Izbor disallows nulls after a fill, so the cell holds a bool for the
                        // cast.
                        if ((bool)dgMultiSelect[hti.Row, hti.Column])
                        {
                            dgMultiSelect[hti.Row, hti.Column] = false;
                        }
                        else
                        {
                            dgMultiSelect[hti.Row, hti.Column] = true;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                LastError.LogErrorUEventLog(ex);
            }
        }

        /// <summary>
        /// A double-click on a column header sets every row's Izbor to the next oznaciSve value and
        /// repaints; double-clicks elsewhere change nothing.
        /// </summary>
        private void dgMultiSelect_DoubleClick(object sender, EventArgs e)
        {
            if (dst.Tables.Count < 1) return;
            try
            {
                Point pt = dgMultiSelect.PointToClient(Cursor.Position);
                DataGrid.HitTestInfo hti = dgMultiSelect.HitTest(pt);

                if (hti.Type == DataGrid.HitTestType.ColumnHeader)
                {
                    oznaciSve = !oznaciSve;

                    foreach (DataRow rs in dst.Tables[TABELA].Rows)
                    {
                        rs["Izbor"] = oznaciSve;
                    }

                    dgMultiSelect.Refresh();
                }
            }
            catch (System.Exception ex)
            {
                LastError.LogErrorUEventLog(ex);
            }
        }

        /// <summary>
        /// Space on the Izbor column toggles the current row, using the same KOLONAIZBOR index as
        /// the mouse handler.
        /// </summary>
        private void dgMultiSelect_KeyUp(object sender, KeyEventArgs e)
        {
            if (dst.Tables.Count < 1) return;

            if (dgMultiSelect.CurrentCell.ColumnNumber == KOLONAIZBOR && e.KeyCode == Keys.Space)
            {
                if ((bool)dgMultiSelect[dgMultiSelect.CurrentRowIndex, KOLONAIZBOR])
                {
                    dgMultiSelect[dgMultiSelect.CurrentRowIndex, KOLONAIZBOR] = false;
                }
                else
                {
                    dgMultiSelect[dgMultiSelect.CurrentRowIndex, KOLONAIZBOR] = true;
                }
            }
        }

        /// <summary>
        /// Invokes subscribers synchronously with this control as sender; does nothing when none
        /// are attached.
        /// </summary>
        private void onWGreska(WMultiSelectGreskaEventArgs e)
        {
            if (hs != null)
                hs(this, e);
        }


        /// <summary>
        /// Metoda formatira prikaz DataGrida
        /// </summary>
        private int FormatirajGrid(
            int xSirina)
        {

            //Kreiranje formata grida
            dsMultiSelect = new DataGridTableStyle();

            //Kolona Sifra
            kSifra.HeaderText = BazneFunkcije.bfMojCaption("25");
            // Stara_Sifra has no case here, so kSifra keeps the mapping FormatirajPromenaGrid last
            // gave it.
            switch (sifraModel)
            {
                case SifraModel.Sifra:
                    kSifra.MappingName = "Sifra";
                    break;
                case SifraModel.Sifra_Alfa:
                    kSifra.MappingName = "Sifra_Alfa";
                    break;
            }
            kSifra.ReadOnly = true;
            kSifra.NullText = "";
            kSifra.Alignment = HorizontalAlignment.Left;
            kSifra.Width = 75;
            dsMultiSelect.GridColumnStyles.Add(kSifra);

            //Kolona Naziv
            kNaziv.HeaderText = BazneFunkcije.bfMojCaption("26");
            kNaziv.MappingName = "Naziv";
            kNaziv.ReadOnly = true;
            kNaziv.NullText = "";
            kNaziv.Alignment = HorizontalAlignment.Left;
            // Naziv absorbs the width difference: with Sifra 75 and Izbor 40 the three columns
            // total Width - 25, e.g. 375 at width 400.
            kNaziv.Width = 260 - xSirina;
            dsMultiSelect.GridColumnStyles.Add(kNaziv);

            //Kolona Izbor
            kIzbor.HeaderText = BazneFunkcije.bfMojCaption("2845");
            kIzbor.MappingName = "Izbor";
            kIzbor.AllowNull = false;
            kIzbor.NullValue = false;
            kIzbor.NullText = "";
            kIzbor.Alignment = HorizontalAlignment.Left;
            kIzbor.Width = 40;
            dsMultiSelect.GridColumnStyles.Add(kIzbor);

            //Postavljanje parametara gridview-a
            dgMultiSelect.CaptionVisible = true;
            dgMultiSelect.CaptionBackColor = Color.FromArgb(58, 110, 165);
            dgMultiSelect.CaptionForeColor = Color.White;
            dgMultiSelect.Font = new Font("Tahoma", 8.25f, FontStyle.Regular);
            dgMultiSelect.ColumnHeadersVisible = true;
            dsMultiSelect.HeaderFont = new Font("Tahoma", 8.25f, FontStyle.Regular);
            dsMultiSelect.SelectionBackColor = Color.Ivory;
            dsMultiSelect.SelectionForeColor = Color.IndianRed;
            dsMultiSelect.ColumnHeadersVisible = true;
            dsMultiSelect.AllowSorting = false;
            dsMultiSelect.RowHeadersVisible = false;
            // The style applies to a bound table named glava, which is why the fill stores its
            // result under TABELA.
            dsMultiSelect.MappingName = TABELA;

            // Clearing first leaves exactly one style for glava in the grid.
            dgMultiSelect.TableStyles.Clear();
            dgMultiSelect.TableStyles.Add(dsMultiSelect);

            return 0;
        }

        /// <summary>
        /// Five-column layout for results that also carry DatumOd, DatumDo and ProcenatPopusta.
        /// Widths are fixed and total 515, wider than the default 400, so the grid scrolls
        /// horizontally. Izbor ends at column index 5, which ModelCheck must match for ticking to
        /// work.
        /// </summary>
        private int FormatirajGridPetKolona(
            int xSirina)
        {

            //Kreiranje formata grida
            dsMultiSelect = new DataGridTableStyle();

            //Kolona Sifra
            kSifra.HeaderText = BazneFunkcije.bfMojCaption("25");
            switch (sifraModel)
            {
                case SifraModel.Sifra:
                    kSifra.MappingName = "Sifra";
                    break;
                case SifraModel.Sifra_Alfa:
                    kSifra.MappingName = "Sifra_Alfa";
                    break;
            }
            kSifra.ReadOnly = true;
            kSifra.NullText = "";
            kSifra.Alignment = HorizontalAlignment.Left;
            kSifra.Width = 75;
            dsMultiSelect.GridColumnStyles.Add(kSifra);

            //Kolona Naziv
            kNaziv.HeaderText = BazneFunkcije.bfMojCaption("26");
            kNaziv.MappingName = "Naziv";
            kNaziv.ReadOnly = true;
            kNaziv.NullText = "";
            kNaziv.Alignment = HorizontalAlignment.Left;
            kNaziv.Width = 220;
            dsMultiSelect.GridColumnStyles.Add(kNaziv);

            //Kolona DatumOd
            kDatumOd.HeaderText = BazneFunkcije.bfMojCaption("30");
            kDatumOd.MappingName = "DatumOd";
            kDatumOd.ReadOnly = true;
            kDatumOd.NullText = "";
            kDatumOd.Alignment = HorizontalAlignment.Center;
            kDatumOd.Width = 70;
            dsMultiSelect.GridColumnStyles.Add(kDatumOd);

            //Kolona DatumDo
            kDatumDo.HeaderText = BazneFunkcije.bfMojCaption("31");
            kDatumDo.MappingName = "DatumDo";
            kDatumDo.ReadOnly = true;
            kDatumDo.NullText = "";
            kDatumDo.Alignment = HorizontalAlignment.Center;
            kDatumDo.Width = 70;
            dsMultiSelect.GridColumnStyles.Add(kDatumDo);

            //Kolona Popust
            kPopust.HeaderText = BazneFunkcije.bfMojCaption("318");
            kPopust.MappingName = "ProcenatPopusta";
            kPopust.ReadOnly = true;
            kPopust.NullText = "";
            // Percent shown with two decimals, e.g. 12.5 displays as 12.50.
            kPopust.Format = "0.00";
            kPopust.Alignment = HorizontalAlignment.Right;
            kPopust.Width = 40;
            dsMultiSelect.GridColumnStyles.Add(kPopust);

            //Kolona Izbor
            kIzbor.HeaderText = BazneFunkcije.bfMojCaption("2845");
            kIzbor.MappingName = "Izbor";
            kIzbor.AllowNull = false;
            kIzbor.NullValue = false;
            kIzbor.NullText = "";
            kIzbor.Alignment = HorizontalAlignment.Left;
            kIzbor.Width = 40;
            dsMultiSelect.GridColumnStyles.Add(kIzbor);

            //Postavljanje parametara gridview-a
            dgMultiSelect.CaptionVisible = true;
            dgMultiSelect.CaptionBackColor = Color.FromArgb(58, 110, 165);
            dgMultiSelect.CaptionForeColor = Color.White;
            dgMultiSelect.Font = new Font("Tahoma", 8.25f, FontStyle.Regular);
            dgMultiSelect.ColumnHeadersVisible = true;
            dsMultiSelect.HeaderFont = new Font("Tahoma", 8.25f, FontStyle.Regular);
            dsMultiSelect.SelectionBackColor = Color.Ivory;
            dsMultiSelect.SelectionForeColor = Color.IndianRed;
            dsMultiSelect.ColumnHeadersVisible = true;
            dsMultiSelect.AllowSorting = false;
            dsMultiSelect.RowHeadersVisible = false;
            dsMultiSelect.MappingName = TABELA;

            dgMultiSelect.TableStyles.Clear();
            dgMultiSelect.TableStyles.Add(dsMultiSelect);

            return 0;
        }

        /// <summary>
        /// Metoda formatira prikaz WMultiSelect kontrole
        /// </summary>
        private int Formatiraj()
        {
            // Captions come from BazneFunkcije.bfMojCaption by key; OpisCb is shown while the
            // checkbox is checked, OpisUcb while the grid is open.
            OpisCb = BazneFunkcije.bfMojCaption("228");
            OpisUcb = BazneFunkcije.bfMojCaption("2726");
            labOpis.Text = OpisCb;

            //Kreiranje liste aktivam
            cbModel.Items.Add(BazneFunkcije.bfMojCaption("2862"));
            cbModel.Items.Add(BazneFunkcije.bfMojCaption("2863"));
            // Setting SelectedIndex from code does not raise SelectionChangeCommitted, so model
            // keeps its initial 0, matching this index.
            cbModel.SelectedIndex = 0;

            //Kreiranje liste sifre
            cbSifraIzbor.Items.Add(BazneFunkcije.bfMojCaption("806"));
            cbSifraIzbor.Items.Add(BazneFunkcije.bfMojCaption("33"));
            cbSifraIzbor.Items.Add(BazneFunkcije.bfMojCaption("61"));

            // Shows the current ModelSifra in the combo without going through its setter.
            switch (sifraModel)
            {
                case SifraModel.Sifra:
                    cbSifraIzbor.SelectedIndex = 0; break;
                case SifraModel.Sifra_Alfa:
                    cbSifraIzbor.SelectedIndex = 1; break;
                case SifraModel.Stara_Sifra:
                    cbSifraIzbor.SelectedIndex = 2; break;
            }

            return 0;
        }


        /// <summary>
        /// Metoda formatira prikaz DataGrida
        /// </summary>
        private int FormatirajPromenaGrid(SifraModel xSifraIzbor)
        {
            // Returns 1 in design mode and 0 otherwise. It changes only kSifra's MappingName and
            // does not rebuild the table style; Stara_Sifra needs that column in the procedure
            // result.
            if (this.DesignMode) return 1;

            switch (xSifraIzbor)
            {
                case SifraModel.Sifra:
                    kSifra.MappingName = "Sifra";
                    break;
                case SifraModel.Sifra_Alfa:
                    kSifra.MappingName = "Sifra_Alfa";
                    break;
                case SifraModel.Stara_Sifra:
                    kSifra.MappingName = "Stara_Sifra";
                    break;
            }

            // Lets pending window messages, including repaints, run before returning.
            Application.DoEvents();

            return 0;
        }

        /// <summary>
        /// Metoda poziva SP i runi select, posle praznimo TABELraza i punimo je sa novim sadrzajima
        /// </summary>
        private int PopuniTabela()
        {
            // 0 on success and in design mode, 1 when the configuration check fails or the fill
            // throws.
            int maxID = 0;

            if (this.DesignMode) return 0;
            // A missing procedure or table has already been reported through WGreska by
            // ProveraTabela.
            if (ProveraTabela() != 0) return 1;

            // A new DataSet on each call, so a reload discards earlier ticks.
            dst = new DataSet();

            // The procedure gets session values from Setuj, kojaSpTabela as @tabela, and
            // pParametar1 to pParametar4 as @Para1 to @Para4.
            SqlDataAdapter da = new SqlDataAdapter(
                    kojaSp,
                    Setuj.epConn);
            da.SelectCommand.CommandType = CommandType.StoredProcedure;
            da.SelectCommand.Parameters.Add("@sifra_preduzeca", SqlDbType.Int, 4).Value = Setuj.pAktivnoPreduzece;
            da.SelectCommand.Parameters.Add("@kor_id", SqlDbType.Int, 4).Value = Setuj.pSifraUsera;
            da.SelectCommand.Parameters.Add("@Fk_PoslovnaGodina", SqlDbType.Int, 4).Value = Setuj.pFkPoslovnaGodina;
            da.SelectCommand.Parameters.Add("@jezik_id", SqlDbType.Int, 4).Value = Setuj.pGlavniJezik;
            da.SelectCommand.Parameters.Add("@tabela", SqlDbType.NVarChar, 100).Value = kojaSpTabela;
            da.SelectCommand.Parameters.Add("@Para1", SqlDbType.NVarChar, 100).Value = Setuj.pParametar1;
            da.SelectCommand.Parameters.Add("@Para2", SqlDbType.NVarChar, 100).Value = Setuj.pParametar2;
            da.SelectCommand.Parameters.Add("@Para3", SqlDbType.NVarChar, 100).Value = Setuj.pParametar3;
            da.SelectCommand.Parameters.Add("@Para4", SqlDbType.NVarChar, 100).Value = Setuj.pParametar4;

            try
            {
                // Fill opens and closes the connection itself when it starts out closed.
                da.Fill(dst, TABELA);

                if (dst.Tables[TABELA].Rows.Count > 0)
                {
                    oznaciSve = false;

                    // Izbor is added after the fill and every row is set to false before
                    // AllowDBNull is turned off, since turning it off while rows hold nulls would
                    // throw.
                    dst.Tables[TABELA].Columns.Add("Izbor", typeof(bool));

                    dst.Tables[TABELA].Columns["Izbor"].DefaultValue = false;
                    foreach (DataRow rs in dst.Tables[TABELA].Rows)
                    {
                        rs["Izbor"] = false;
                    }

                    dst.Tables[TABELA].Columns["Izbor"].AllowDBNull = false;
                    // The view blocks adding and deleting rows through the grid.
                    dst.Tables[TABELA].DefaultView.AllowNew = false;
                    dst.Tables[TABELA].DefaultView.AllowDelete = false;
                    dgMultiSelect.DataSource = dst.Tables[TABELA].DefaultView;
                    // Selects the first row so the grid has a current row for the click and Space
                    // handlers.
                    dgMultiSelect.Select(0);
                }
                else
                {
                    // With no rows the Izbor column is not added; the loops in WDataSet and
                    // IzabranCheck then have nothing to read.
                    dst.Tables[TABELA].Clear();
                    dgMultiSelect.DataSource = dst.Tables[TABELA].DefaultView;
                    dgMultiSelect.Select(0);
                }
            }
            catch (SystemException ex)
            {
                // SqlException derives from SystemException, so database errors land here and are
                // reported with code 3 and the exception message.
                onWGreska(new WMultiSelectGreskaEventArgs(ex.Message, 3));
                maxID = 1;
            }
            finally
            {
                // The adapter is disposed whether or not the fill succeeded.
                da.Dispose();
            }

            return maxID;
        }

        /// <summary>
        /// Returns 0 when both names are non-blank, otherwise -1 after raising WGreska; the
        /// procedure name is checked first, so when both are missing only its error is reported.
        /// </summary>
        private int ProveraTabela()
        {
            if (kojaSp.Trim().Length == 0)
            {
                onWGreska(new WMultiSelectGreskaEventArgs("Nije def. stored procedura", 1));
                return -1;
            }

            if (kojaSpTabela.Trim().Length == 0)
            {
                onWGreska(new WMultiSelectGreskaEventArgs("Nije def. tabela", 2));
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Vraca string sa siframa (integer) svih izabranih stavki
        /// </summary>
        private string IzabranCheck()
        {
            // Set to 1 once any row is ticked; the method returns this flag as the string "1" or
            // "0".
            int flag = 0;

            //Lista stavki u ArrayList-i radi lakseg ureivanja (sort).
            ArrayList sifre = new ArrayList();
            // Replaced at the start so a read with nothing ticked yields an empty string.
            izabranStavka = new System.Text.StringBuilder();

            if (dst.Tables.Count < 1)
                return string.Empty;

            foreach (DataRow rs in dst.Tables[TABELA].Rows)
            {
                if (Convert.ToBoolean(rs["Izbor"]))
                {
                    // Ids are read as integers so the sort below is numeric.
                    sifre.Add(Convert.ToInt32(rs["id"]));

                    flag = 1;
                }
            }

            // Example: ticked ids 12, 3 and 7 sort to 3, 7, 12 and produce "3~^7~^12" once the
            // trailing separator is removed.
            sifre.Sort();

            for (int i = 0; i < sifre.Count; i++)
            {
                //Komponujemo string sifri (ukljuujui i delimiter.)
                izabranStavka.Append(sifre[i].ToString());
                izabranStavka.Append(IZBORODVOJ);
            }

            // Removes the final separator; with nothing ticked the builder is empty and left
            // alone.
            if (flag == 1)
                izabranStavka.Remove(izabranStavka.Length - 2, 2);

            return flag.ToString();
        }

        #endregion

        #region Public Method

        /// <summary>
        /// Reloads only if the grid was already filled, which discards current ticks, then shows a
        /// message dialog for about 800 ms. DoEvents lets the dialog paint before Sleep blocks the
        /// UI thread. Always returns 0; a failed fill shows up only through WGreska.
        /// </summary>
        public int WOsvezi()
        {
            if (!prviPut)
            {
                PopuniTabela();

                Albeno.Windows.Controls.GalromexDialogs.PorukaDlg.PrikaziDialog(
                    BazneKlase.BazneFunkcije.dajTextPoruke("597"));

                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(800);
                Albeno.Windows.Controls.GalromexDialogs.PorukaDlg.SakriDialog();
            }

            return 0;
        }

        /// <summary>
        /// Collapses the control by checking the box, which runs the shrink in CheckedChanged when
        /// the grid was open, then drops the data and unbinds the grid. prviPut is set again so the
        /// next opening fetches fresh data.
        /// </summary>
        public int WReset()
        {
            if (!cbMultiSelect.Checked)
            {
                cbMultiSelect.Checked = true;
            }

            dst = new DataSet();
            oznaciSve = false;
            dgMultiSelect.DataSource = null;
            prviPut = true;

            return 0;
        }

        /// <summary>
        /// Ova metoda uvlaci grid pri otvaranju furme. Desava se ako se prati None i Izabrani model
        /// </summary>
        public int PrikazGrida()
        {
            // Checking the box collapses an open grid through CheckedChanged before either branch
            // runs.
            cbMultiSelect.Checked = true;
            dgMultiSelect.Visible = cbMultiSelect.Checked;

            // With pParametar5 empty the control stays collapsed with the three-column layout; the
            // height guard prevents a second shrink when CheckedChanged has already brought the
            // grid back to 0.
            if (BazneKlase.Setuj.pParametar5 == "")
            {
                labOpis.Text = OpisCb;
                dgMultiSelect.Visible = false;
                if (dgMultiSelect.Height >= visinaGrid)
                {
                    gbOkvir.Height -= visina;
                    dgMultiSelect.Height -= visinaGrid;
                    this.Height -= visina;
                }
                FormatirajGrid(SIRINA - this.Width);
                this.Parent.Invalidate(true);
            }
            else
            {
                // Otherwise the grid is opened and the checkbox disabled so it cannot be
                // collapsed. Heights are reset to the closed values, grid 0 and frame 32, before
                // growing, so the grid ends at visinaGrid and the frame at 32 + visina, 203 by
                // default.
                cbMultiSelect.Enabled = false;
                labOpis.Text = OpisUcb;
                this.Height += visina;

                if (BazneKlase.Setuj.pParametar5 != "")
                {
                    dgMultiSelect.Height = 0;
                    gbOkvir.Height = 32;
                }

                dgMultiSelect.Height += visinaGrid;
                gbOkvir.Height += visina;

                // The first call fills the data and applies the five-column layout, so ModelCheck
                // should be 5 for ticking here.
                if (prviPut)
                {
                    PopuniTabela();
                    if (BazneKlase.Setuj.pParametar5 == "") FormatirajGrid(SIRINA - this.Width); else FormatirajGridPetKolona(SIRINA - this.Width);
                    prviPut = false;
                    labOpis.Text = "";
                }
            }
            return 0;
        }

        #endregion
    }
}
