/*
 * Provides a modal browse form. The constructor fills the grid synchronously from a stored
 * procedure on the shared session connection. The user picks a row by double-click or Enter, which
 * stores that row's key in IzabranaSifra and closes with OK. Escape closes with Cancel. The caller
 * reads IzabranaSifra only after OK.
 */
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace BazneKlase
{
    /// <summary>
    /// Opsta modalna forma za izbor (browse): grid punjen iz stored procedure preko Setuj.epConn.
    /// Dupli klik ili Enter bira red (DialogResult.OK), Esc odustaje.
    /// </summary>
    internal class FormaZaIzbor : Form
    {
        /// <summary>
        /// Read-only, single full-row selection, so the current row is the chosen row.
        /// </summary>
        private DataGridView dgvPodaci;

        /// <summary>
        /// Sifra izabranog reda: kolona "Sifra", a ako je nema prva kolona.
        /// </summary>
        internal string IzabranaSifra { get; private set; }

        /// <summary>
        /// The query runs here, before the form is shown, so a database error is thrown from the
        /// constructor.
        /// </summary>
        internal FormaZaIzbor(string forma, string storedProcedura)
        {
            InitializeComponent();
            this.Name = forma;
            this.Text = forma;
            this.dgvPodaci.DataSource = NapuniPodatke(storedProcedura);
        }

        private void InitializeComponent()
        {
            this.dgvPodaci = new DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dgvPodaci)).BeginInit();
            this.SuspendLayout();
            // 
            // dgvPodaci
            // 
            this.dgvPodaci.AllowUserToAddRows = false;
            this.dgvPodaci.AllowUserToDeleteRows = false;
            this.dgvPodaci.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            this.dgvPodaci.Dock = DockStyle.Fill;
            this.dgvPodaci.MultiSelect = false;
            this.dgvPodaci.Name = "dgvPodaci";
            this.dgvPodaci.ReadOnly = true;
            this.dgvPodaci.RowHeadersVisible = false;
            this.dgvPodaci.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dgvPodaci.CellDoubleClick += new DataGridViewCellEventHandler(this.dgvPodaci_CellDoubleClick);
            this.dgvPodaci.KeyDown += new KeyEventHandler(this.dgvPodaci_KeyDown);
            // 
            // FormaZaIzbor
            // 
            this.ClientSize = new System.Drawing.Size(600, 400);
            this.Controls.Add(this.dgvPodaci);
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)(this.dgvPodaci)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The connection is opened only to derive the procedure's parameters, then closed in
        /// finally. Fill opens and closes the closed connection on its own. Parameters not matched
        /// below keep their derived values.
        /// </summary>
        private static DataTable NapuniPodatke(string storedProcedura)
        {
            DataTable podaci = new DataTable(storedProcedura);
            using (SqlCommand cmd = new SqlCommand(storedProcedura, Setuj.epConn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                Setuj.epConn.Open();
                try
                {
                    SqlCommandBuilder.DeriveParameters(cmd);
                }
                finally
                {
                    Setuj.epConn.Close();
                }
                foreach (SqlParameter parametar in cmd.Parameters)
                {
                    // Names are lower-cased, so @Jezik_ID and @jezik_id both receive the session
                    // language.
                    switch (parametar.ParameterName.ToLower())
                    {
                        case "@sifra_preduzeca": parametar.Value = Setuj.pAktivnoPreduzece; break;
                        case "@jezik_id": parametar.Value = Setuj.pGlavniJezik; break;
                        case "@kor_id": parametar.Value = Setuj.pSifraUsera; break;
                        case "@fk_poslovnagodina": parametar.Value = Setuj.pFkPoslovnaGodina; break;
                    }
                }
                using (SqlDataAdapter adapter = new SqlDataAdapter(cmd))
                    adapter.Fill(podaci);
            }
            return podaci;
        }

        private void Izaberi()
        {
            // Each guard returns without closing the form. If the table has columns Naziv, Sifra,
            // it takes Sifra. If it has only Id, Naziv, it takes Id, the first column.
            if (dgvPodaci.CurrentRow == null) return;
            DataRowView red = dgvPodaci.CurrentRow.DataBoundItem as DataRowView;
            if (red == null) return;
            DataTable tabela = red.Row.Table;
            if (tabela.Columns.Count == 0) return;
            int kolona = tabela.Columns.Contains("Sifra") ? tabela.Columns["Sifra"].Ordinal : 0;
            IzabranaSifra = red.Row[kolona].ToString();
            // Setting DialogResult closes the modal form, and ShowDialog returns OK.
            this.DialogResult = DialogResult.OK;
        }

        private void dgvPodaci_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex is -1 for the header row, so double-clicking a header selects nothing.
            if (e.RowIndex >= 0) Izaberi();
        }

        private void dgvPodaci_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter selects the current row, and Escape cancels. Both keys are marked handled.
            if (e.KeyCode == Keys.Enter)
            {
                e.Handled = true;
                Izaberi();
            }
            else if (e.KeyCode == Keys.Escape)
            {
                e.Handled = true;
                this.DialogResult = DialogResult.Cancel;
            }
        }
    }
}
