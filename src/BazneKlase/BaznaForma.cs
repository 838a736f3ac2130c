using System.Data;
using System.Windows.Forms;

namespace BazneKlase
{
    /// <summary>
    /// Bazna forma ERP-a: skup podataka forme, skup visejezickih natpisa i aktivni grid.
    /// Izvedene forme ih inicijalizuju u svom InitializeComponent (BeginInit/EndInit).
    /// </summary>
    public class BaznaForma : Form
    {
        protected DataSet epDataSet;
        protected DataSet dsMultiLingval;
        protected DataGridView pAktivniGrid;

        public BaznaForma()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.epDataSet = new DataSet("epDataSet");
            this.dsMultiLingval = new DataSet("dsMultiLingval");
            this.pAktivniGrid = new DataGridView();
            this.pAktivniGrid.Name = "pAktivniGrid";
        }
    }
}
