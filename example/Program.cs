using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using SolreNo.UI;

namespace SolreNo.UI.Example
{
    // Kratak program koji pokrece biblioteku: prozor sa gridom primera i kontrolama biblioteke.
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new GlavnaForma());
        }
    }

    class GlavnaForma : Form
    {
        DataGridView dgv = new DataGridView { Dock = DockStyle.Fill };
        WComboBoxAutocomplete combo = new WComboBoxAutocomplete { Dock = DockStyle.Top };

        public GlavnaForma()
        {
            Text = "SolreNo.UI - primer";
            Size = new Size(900, 600);

            DataTable artikli = new DataTable("Artikli");
            artikli.Columns.Add("Sifra", typeof(int));
            artikli.Columns.Add("Naziv", typeof(string));
            artikli.Columns.Add("Kolicina", typeof(decimal));
            artikli.Columns.Add("Cena", typeof(decimal));
            artikli.Columns.Add("Datum", typeof(DateTime));
            artikli.Rows.Add(1, "Brasno T-500", 120m, 65.50m, new DateTime(2026, 12, 1));
            artikli.Rows.Add(2, "Secer kristal", 80m, 99.90m, new DateTime(2026, 12, 2));
            artikli.Rows.Add(3, "Ulje suncokretovo", 45m, 189.00m, new DateTime(2026, 12, 3));
            artikli.Rows.Add(4, "So morska", 200m, 39.99m, new DateTime(2026, 12, 4));
            dgv.DataSource = artikli;

            DataTable mesta = new DataTable();
            mesta.Columns.Add("id", typeof(int));
            mesta.Columns.Add("podatak", typeof(string));
            mesta.Rows.Add(1, "Beograd");
            mesta.Rows.Add(2, "Novi Sad");
            mesta.Rows.Add(3, "Nis");
            combo.DataSource = mesta;

            Controls.Add(dgv);
            Controls.Add(combo);
        }
    }
}
