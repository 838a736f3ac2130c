/*
 * Lists report model names from a DataTable in a borderless form and records the user's pick in
 * public fields that the caller reads after the form closes. Export or a double-click calls
 * Odaberi and closes; Nazad closes without a pick, so Generisi stays false. A left mouse press on
 * the header or form body releases mouse capture and sends WM_NCLBUTTONDOWN with HT_CAPTION, so
 * Windows drags the form as if its title bar were grabbed.
 */
using BazneKlase;
using System;
using System.Data;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace SolreNo.UI.Stampa.ExcelDokumenta
{
    public class IzborModela : BaznaForma
    {
        public const int WM_NCLBUTTONDOWN = 0xA1;
        public const int HT_CAPTION = 0x2;
        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
        [DllImportAttribute("user32.dll")]
        public static extern bool ReleaseCapture();

        private System.Windows.Forms.ListBox lbModeli;
        private System.Windows.Forms.Label labZaglavlje;
        private System.Windows.Forms.Button btnExport;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnNazad;

        private void Form1_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                ReleaseCapture();
                SendMessage(this.Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
            }
        }

        /// <summary>
        /// Starts as an empty table, so the parameterless constructor shows an empty list. The
        /// DataTable passed to the other constructor must have "NazivModela" and "Template"
        /// columns.
        /// </summary>
        DataTable Modeli = new DataTable();
        public bool Generisi = false;
        public string Model = "";
        public string Naziv = "";
        public IzborModela()
        {
            InitializeComponent();
        }
        public IzborModela(DataTable dtModeli):this()
        {
            Modeli = dtModeli;
        }

        private void InitializeComponent()
        {
            this.labZaglavlje = new System.Windows.Forms.Label();
            this.btnExport = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.btnNazad = new System.Windows.Forms.Button();
            this.lbModeli = new System.Windows.Forms.ListBox();
            ((System.ComponentModel.ISupportInitialize)(this.epDataSet)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dsMultiLingval)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pAktivniGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // labZaglavlje
            // 
            this.labZaglavlje.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)); this.labZaglavlje.BackColor = System.Drawing.Color.SeaGreen;
            this.labZaglavlje.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labZaglavlje.Font = new System.Drawing.Font("Tahoma", 9.75F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Regular | System.Drawing.FontStyle.Bold))), System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labZaglavlje.ForeColor = System.Drawing.Color.White;
            this.labZaglavlje.Location = new System.Drawing.Point(0, 0);
            this.labZaglavlje.Name = "labZaglavlje";
            this.labZaglavlje.Size = new System.Drawing.Size(290, 24);
            this.labZaglavlje.TabIndex = 14;
            this.labZaglavlje.Text = "EKSPORT U EXCEL";
            this.labZaglavlje.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            this.labZaglavlje.MouseDown += Form1_MouseDown;
            // 
            // btnExport
            // 
            this.btnExport.BackColor = System.Drawing.Color.Gray;
            this.btnExport.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.btnExport.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnExport.ForeColor = System.Drawing.Color.White;
            this.btnExport.Location = new System.Drawing.Point(0, 261);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(144, 26);
            this.btnExport.TabIndex = 15;
            this.btnExport.Text = "Generiši excel";
            this.btnExport.UseVisualStyleBackColor = false;
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            this.label1.BackColor = System.Drawing.SystemColors.Info;
            this.label1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Regular))), System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.label1.ForeColor = System.Drawing.Color.Black;
            this.label1.Location = new System.Drawing.Point(0, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(290, 22);
            this.label1.TabIndex = 16;
            this.label1.Text = "Odaberite model za eksport";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnNazad
            // 
            this.btnNazad.BackColor = System.Drawing.Color.Gray;
            this.btnNazad.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.btnNazad.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnNazad.ForeColor = System.Drawing.Color.White;
            this.btnNazad.Location = new System.Drawing.Point(146, 261);
            this.btnNazad.Name = "btnNazad";
            this.btnNazad.Size = new System.Drawing.Size(144, 26);
            this.btnNazad.TabIndex = 17;
            this.btnNazad.Text = "Nazad >>";
            this.btnNazad.UseVisualStyleBackColor = false;
            this.btnNazad.Click += new System.EventHandler(this.btnNazad_Click);
            // 
            // lbModeli
            // 
            this.lbModeli.Font = new System.Drawing.Font("Tahoma", 9F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Regular | System.Drawing.FontStyle.Bold))), System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lbModeli.FormattingEnabled = true;
            this.lbModeli.ItemHeight = 14;
            this.lbModeli.Location = new System.Drawing.Point(0, 46);
            this.lbModeli.Name = "lbModeli";
            this.lbModeli.Size = new System.Drawing.Size(290, 214);
            this.lbModeli.TabIndex = 18;
            this.lbModeli.DoubleClick += new System.EventHandler(this.lbModeli_DoubleClick);
            // 
            // IzborModela
            // 
            this.ClientSize = new System.Drawing.Size(290, 287);
            this.Controls.Add(this.lbModeli);
            this.Controls.Add(this.btnNazad);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnExport);
            this.Controls.Add(this.labZaglavlje);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Regular))), System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "IzborModela";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Load += new System.EventHandler(this.IzborModela_Load);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form1_MouseDown);
            ((System.ComponentModel.ISupportInitialize)(this.epDataSet)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dsMultiLingval)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pAktivniGrid)).EndInit();
            this.ResumeLayout(false);

        }

        private void IzborModela_Load(object sender, EventArgs e)
        {
            NapuniListu();
        }

        private void NapuniListu()
        {
            // Items are added in row order, so list index i matches row i, and Odaberi relies on
            // that.
            if (Modeli.Rows.Count > 0)
            {
                for (int i = 0; i < Modeli.Rows.Count; i++)
                { 
                    lbModeli.Items.Add(Modeli.Rows[i]["NazivModela"].ToString()); 
                }
                // Preselects the first model, so Export works without a click; with no rows
                // nothing is selected.
                lbModeli.SelectedIndex = 0;
            }
        }

        private void Odaberi()
        {
            // With no selection it returns before setting anything, leaving Generisi false and
            // Model and Naziv empty.
            if (lbModeli.SelectedIndex < 0)
                return;
            Generisi = true;
            // Model takes the row's template value, Naziv its display name.
            Model = Modeli.Rows[lbModeli.SelectedIndex]["Template"].ToString();
            Naziv = Modeli.Rows[lbModeli.SelectedIndex]["NazivModela"].ToString();
        }

        private void btnExport_Click(object sender, EventArgs e)
        {
            Odaberi();
            this.Close();

        }

        private void btnNazad_Click(object sender, EventArgs e)
        {
            // Closes without calling Odaberi, so the caller sees Generisi false.
            this.Close();
        }

        private void lbModeli_DoubleClick(object sender, EventArgs e)
        {
            Odaberi();
            this.Close();
        }
    }
}
