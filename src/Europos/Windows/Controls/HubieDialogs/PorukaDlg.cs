using System.Drawing;
using System.Windows.Forms;

namespace Europos.Windows.Controls.HubieDialogs
{
    /// <summary>
    /// Standardne poruke: greska, informacija, pitanje Da/Ne (modalno) i nemodalna poruka "sacekajte".
    /// Pozivaoci tekst po id-u dobijaju preko BazneKlase.BazneFunkcije.dajTextPoruke.
    /// Ista klasa sluzi i Galromex/Albeno imenskim prostorima (izvedene klase bez clanova).
    /// </summary>
    public class PorukaDlg
    {
        #region Modalne poruke

        /// <summary>
        /// Poruka o gresci (dugme U redu).
        /// </summary>
        public static void PrikaziGresku(string poruka)
        {
            MessageBox.Show(poruka, "Greška", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Informacija (dugme U redu).
        /// </summary>
        public static void PrikaziInfoPoruku(string poruka)
        {
            MessageBox.Show(poruka, "Informacija", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Pitanje Da/Ne; vraca DialogResult.Yes ili DialogResult.No.
        /// podrazumevanoDa = true: Enter bira Da, inace Ne.
        /// </summary>
        public static DialogResult PrikaziDialogPitanjeDaNe(string poruka, bool podrazumevanoDa = false)
        {
            return MessageBox.Show(poruka, "Pitanje", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                podrazumevanoDa ? MessageBoxDefaultButton.Button1 : MessageBoxDefaultButton.Button2);
        }

        #endregion

        #region Nemodalna poruka

        private static Form m_Dialog;

        /// <summary>
        /// Prikazuje nemodalnu poruku (npr. "sacekajte") dok je SakriDialog ne zatvori.
        /// </summary>
        public static void PrikaziDialog(string poruka)
        {
            SakriDialog();

            Label tekst = new Label();
            tekst.Dock = DockStyle.Fill;
            tekst.TextAlign = ContentAlignment.MiddleCenter;
            tekst.Font = new Font("Verdana", 9F, FontStyle.Bold);
            tekst.Text = poruka;

            m_Dialog = new Form();
            m_Dialog.FormBorderStyle = FormBorderStyle.FixedSingle;
            m_Dialog.ControlBox = false;
            m_Dialog.ShowInTaskbar = false;
            m_Dialog.TopMost = true;
            m_Dialog.StartPosition = FormStartPosition.CenterScreen;
            m_Dialog.Size = new Size(360, 110);
            m_Dialog.Controls.Add(tekst);
            m_Dialog.Show();
            m_Dialog.Refresh();
        }

        /// <summary>
        /// Zatvara poruku otvorenu sa PrikaziDialog.
        /// </summary>
        public static void SakriDialog()
        {
            if (m_Dialog != null)
            {
                m_Dialog.Close();
                m_Dialog.Dispose();
                m_Dialog = null;
            }
        }

        #endregion
    }
}
