/*
 * Shows a borderless modal form with two choice buttons and a close button, and returns Yes, No or
 * Cancel depending on which one the user pressed. The static PrikaziDialog creates a fresh
 * instance, sets the two button texts and blocks in ShowDialog. The three-argument overload first
 * stores a file name in a static field. That name is the default in the save dialog opened by the
 * "..." button. The path the user picks, or a Templates fallback, is written to Setuj's static
 * fields and shown in the label.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using BazneKlase;
using System.IO;

namespace SolreNo.UI.Dialogs
{
    public class PitalicaFileDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Panel panelStampa;
        private System.Windows.Forms.Button btnOdustani;
        private System.Windows.Forms.Button btnModelStampa2;
        private System.Windows.Forms.Button btnModelStampa1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel panelDialog;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button btnDialog;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.Label textBox1;
        private System.ComponentModel.Container components = null;


        public PitalicaFileDialog()
        {
            InitializeComponent();
        
            // The header text assigned in InitializeComponent is replaced here by the caption
            // lookup result.
            label2.Text = BazneFunkcije.bfMojCaption("5945");
            // Giving each button a DialogResult makes a click close the modal form, with
            // ShowDialog returning that value: Yes for the first model, No for the second.
            btnModelStampa1.DialogResult = DialogResult.Yes;
            btnModelStampa2.DialogResult = DialogResult.No;
            // The X button therefore also returns Cancel, so a caller can't tell it apart from any
            // other cancel close.
            btnOdustani.DialogResult = DialogResult.Cancel;
            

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

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {

            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PitalicaFileDialog));
            this.panelStampa = new System.Windows.Forms.Panel();
            this.panelDialog = new System.Windows.Forms.Panel();
            this.btnDialog = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.textBox1 = new System.Windows.Forms.Label();
            this.btnOdustani = new System.Windows.Forms.Button();
            this.btnModelStampa2 = new System.Windows.Forms.Button();
            this.btnModelStampa1 = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.panelStampa.SuspendLayout();
            this.panelDialog.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelStampa
            // 
            this.panelStampa.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panelStampa.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.panelDialog,
            this.btnOdustani,
            this.btnModelStampa2,
            this.btnModelStampa1,
            this.label2});
            this.panelStampa.Location = new System.Drawing.Point(1, 1);
            this.panelStampa.Name = "panelStampa";
            this.panelStampa.Size = new System.Drawing.Size(497, 213);
            this.panelStampa.TabIndex = 102;
            // 
            // panelDialog
            // 
            this.panelDialog.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.btnDialog,
            this.pictureBox1,
            this.textBox1});
            this.panelDialog.Location = new System.Drawing.Point(2, 77);
            this.panelDialog.Name = "panelDialog";
            this.panelDialog.Size = new System.Drawing.Size(493, 40);
            this.panelDialog.TabIndex = 4;

            this.btnDialog.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnDialog.Font = new System.Drawing.Font("Arial Narrow", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
            this.btnDialog.Location = new System.Drawing.Point(464, 10);
            this.btnDialog.Name = "btnDialog";
            this.btnDialog.Size = new System.Drawing.Size(20, 20);
            this.btnDialog.TabIndex = 59;
            this.btnDialog.Text = "...";

            this.btnDialog.Click += new System.EventHandler(this.btnDialog_Click);

            this.pictureBox1.Image = (System.Drawing.Bitmap)resources.GetObject("pictureBox1.Image");
            this.pictureBox1.Location = new System.Drawing.Point(10, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(17, 18);
            this.pictureBox1.TabIndex = 57;
            this.pictureBox1.TabStop = false;

            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBox1.Location = new System.Drawing.Point(34, 1);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(422, 38);
            this.textBox1.TabIndex = 5;
            this.textBox1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            // 
            // btnOdustani
            // 
            this.btnOdustani.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnOdustani.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
            this.btnOdustani.ForeColor = System.Drawing.Color.Black;
            this.btnOdustani.Location = new System.Drawing.Point(473, 9);
            this.btnOdustani.Name = "btnOdustani";
            this.btnOdustani.Size = new System.Drawing.Size(17, 16);
            this.btnOdustani.TabIndex = 3;
            this.btnOdustani.Text = "X";
            this.btnOdustani.Click += new System.EventHandler(this.btnOdustani_Click);
            // 
            // btnModelStampa2
            // 
            this.btnModelStampa2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnModelStampa2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
            this.btnModelStampa2.ForeColor = System.Drawing.Color.Black;
            this.btnModelStampa2.Location = new System.Drawing.Point(262, 149);
            this.btnModelStampa2.Name = "btnModelStampa2";
            this.btnModelStampa2.Size = new System.Drawing.Size(224, 53);
            this.btnModelStampa2.TabIndex = 2;
            this.btnModelStampa2.Text = "Dodeljene kategorije i artikli za dati objekat";
            // 
            // btnModelStampa1
            // 
            this.btnModelStampa1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnModelStampa1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
            this.btnModelStampa1.ForeColor = System.Drawing.Color.Black;
            this.btnModelStampa1.Location = new System.Drawing.Point(12, 149);
            this.btnModelStampa1.Name = "btnModelStampa1";
            this.btnModelStampa1.Size = new System.Drawing.Size(224, 53);
            this.btnModelStampa1.TabIndex = 1;
            this.btnModelStampa1.Text = "Dodeljene i nedodeljene kategorije i asortimanski nivoi za dati objekat";
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.IndianRed;
            this.label2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
            this.label2.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.label2.Location = new System.Drawing.Point(2, 2);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(493, 30);
            this.label2.TabIndex = 0;
            this.label2.Text = "Izaberite model štampe";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.FileName = "doc1";
            // 
            // PitalicaFileDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(499, 215);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.panelStampa});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "PitalicaFileDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Hubie";
            this.panelStampa.ResumeLayout(false);
            this.panelDialog.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private void btnOdustani_Click(object sender, System.EventArgs e)
        {
            // Resets the owning form's cursor before closing, so a wait cursor set by the caller
            // does not outlive the dialog.
            this.FindForm().Cursor = Cursors.Default;
            this.Close();
        }

        /// <summary>
        /// Holds the most recently created dialog, and each PrikaziDialog call replaces it with a
        /// new instance.
        /// </summary>
        private static PitalicaFileDialog _instanca = null;
        public static DialogResult PrikaziDialog(string TextModel1, string TextModel2)
        {
            _instanca = new PitalicaFileDialog();
            _instanca.btnModelStampa1.Text = TextModel1;
            _instanca.btnModelStampa2.Text = TextModel2;
            // Lets pending window messages run before the modal loop starts.
            System.Windows.Forms.Application.DoEvents();
            return _instanca.ShowDialog();
        }

        /// <summary>
        /// Static, so the name survives between calls: the two-argument overload leaves whatever
        /// the last three-argument call stored.
        /// </summary>
        private static string xNazivFilea = "";
        public static DialogResult PrikaziDialog(string TextModel1, string TextModel2, string xFileName)
        {
            xNazivFilea = xFileName;
            return PrikaziDialog(TextModel1, TextModel2);
        }

        private void btnDialog_Click(object sender, EventArgs e)
        {
            saveFileDialog1.RestoreDirectory = true;
            saveFileDialog1.FileName = xNazivFilea;
            saveFileDialog1.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // Accepts only a name longer than four characters with an .xls extension in any
                // case. "Izvestaj.XLS" passes, ".xls" alone fails the length test, and "a.xlsx"
                // fails the extension test.
                if (saveFileDialog1.FileName.Length > 4 && System.IO.Path.GetExtension(saveFileDialog1.FileName).ToLower() == ".xls")
                {
                    // Stores the path as the dialog returned it in one field and its full path in
                    // the other; the label shows the full path.
                    Setuj.xPomocnaPromenljiva = saveFileDialog1.FileName;
                    textBox1.Text = Setuj.xPomocnaPromenljiva2 = System.IO.Path.GetFullPath(saveFileDialog1.FileName);
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Naziv nije u korektnom formatu.");
                    // On a bad name, falls back to the preset file name under the application's
                    // Templates folder, e.g. "x.xls" becomes StartupPath + "\Templates\x.xls".
                    Setuj.xPomocnaPromenljiva = xNazivFilea;
                    textBox1.Text = Setuj.xPomocnaPromenljiva2 = System.Windows.Forms.Application.StartupPath + "\\Templates\\" + xNazivFilea;
                }

            }
        }
    }
}
