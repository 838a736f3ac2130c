namespace SolreNo.UI.Controls.WStaticItems
{
    partial class WStaticItems
    {
        /// <summary> 
        /// Variable nodo la progetta necessaria.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary> 
        /// Pulire le risorse in uso.
        /// </summary>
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

        #region Codice generato da Progettazione componenti

        /// <summary> 
        /// Metodo necessario per il supporto della finestra di progettazione. Non modificare 
        /// il contenuto del metodo utilizzando l'editor di codice.
        /// </summary>
        private void InitializeComponent()
        {
            this.wLabel1 = new SolreNo.UI.Controls.WStaticItems.WLabel();
            this.wComboBox1 = new SolreNo.UI.Controls.WStaticItems.WComboBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.wComboBox1)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // wLabel1
            // 
            this.wLabel1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.wLabel1.Location = new System.Drawing.Point(1, 6);
            this.wLabel1.Name = "wLabel1";
            this.wLabel1.Required = false;
            this.wLabel1.Size = new System.Drawing.Size(101, 18);
            this.wLabel1.TabIndex = 0;
            this.wLabel1.TabStop = false;
            // 
            // wComboBox1
            // 
            this.wComboBox1.ButtonWidth = 19;
            this.wComboBox1.DropDownWidth = 248;
            this.wComboBox1.Font = new System.Drawing.Font("Verdana", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.wComboBox1.Location = new System.Drawing.Point(103, 5);
            this.wComboBox1.Name = "wComboBox1";
            this.wComboBox1.SelectedIndex = -1;
            this.wComboBox1.Size = new System.Drawing.Size(248, 20);
            this.wComboBox1.TabIndex = 1;
            this.wComboBox1.VisibleItems = 10;
            this.wComboBox1.SelectedIndexChanged += new System.EventHandler(this.wComboBox1_SelectedIndexChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.wComboBox1);
            this.groupBox1.Controls.Add(this.wLabel1);
            this.groupBox1.Location = new System.Drawing.Point(0, -5);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(352, 26);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            // 
            // WStaticItems
            // 
            this.BackColor = System.Drawing.Color.FromArgb(219, 216, 209);
            this.Controls.Add(this.groupBox1);
            this.Name = "WStaticItems";
            this.Size = new System.Drawing.Size(351, 20);
            this.Load += new System.EventHandler(this.WStaticItems_Load);
            ((System.ComponentModel.ISupportInitialize)(this.wComboBox1)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        public WLabel wLabel1;
        public WComboBox wComboBox1;
        public System.Windows.Forms.GroupBox groupBox1;
    }
}
