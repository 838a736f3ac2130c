namespace SolreNo.UI
{
    partial class WComboBoxAutocomplete
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            DropDownList = new System.Windows.Forms.ListBox();
            DropDownButton = new System.Windows.Forms.Button();
            TextEditor = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // DropDownList
            // 
            DropDownList.FormattingEnabled = true;
            DropDownList.Location = new System.Drawing.Point(0, 20);
            DropDownList.Name = "DropDownList";
            DropDownList.Size = new System.Drawing.Size(211, 4);
            DropDownList.TabIndex = 1;
            DropDownList.Visible = false;
            DropDownList.MouseDown += new System.Windows.Forms.MouseEventHandler(DropDownList_MouseDown);
            DropDownList.KeyPress += new System.Windows.Forms.KeyPressEventHandler(TextEditor_KeyPress);
            DropDownList.KeyDown += new System.Windows.Forms.KeyEventHandler(DropDownList_KeyDown);
            // 
            // DropDownButton
            // 
            DropDownButton.FlatAppearance.BorderSize = 0;
            DropDownButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            DropDownButton.Font = new System.Drawing.Font("Wingdings 3", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            DropDownButton.Location = new System.Drawing.Point(189, 0);
            DropDownButton.Name = "DropDownButton";
            DropDownButton.Size = new System.Drawing.Size(22, 20);
            DropDownButton.TabIndex = 200;
            DropDownButton.TabStop = false;
            DropDownButton.Text = "q";
            DropDownButton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            DropDownButton.UseVisualStyleBackColor = true;
            DropDownButton.Click += new System.EventHandler(DropDownButton_Click);
            DropDownButton.EnabledChanged += new System.EventHandler(DropDownButton_EnabledChanged);
            // 
            // TextEditor
            // 
            TextEditor.BorderStyle = System.Windows.Forms.BorderStyle.None;
            TextEditor.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            TextEditor.Location = new System.Drawing.Point(3, 1);
            TextEditor.Name = "TextEditor";
            TextEditor.Size = new System.Drawing.Size(185, 16);
            TextEditor.TabIndex = 0;
            TextEditor.TextChanged += new System.EventHandler(TextEditor_TextChanged);
            TextEditor.KeyDown += new System.Windows.Forms.KeyEventHandler(TextEditor_KeyDown);
            TextEditor.KeyPress += new System.Windows.Forms.KeyPressEventHandler(TextEditor_KeyPress);
            // 
            // WComboBoxAutocomplete
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(DropDownList);
            this.Controls.Add(DropDownButton);
            this.Controls.Add(TextEditor);
            this.Name = "WComboBoxAutocomplete";
            this.Size = new System.Drawing.Size(213, 21);
            this.Load += new System.EventHandler(WComboBoxAutocomplete_Load);
            this.Leave += new System.EventHandler(WComboBoxAutocomplete_Leave);
            this.SizeChanged += new System.EventHandler(WComboBoxAutocomplete_SizeChanged);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ListBox DropDownList;
        private System.Windows.Forms.Button DropDownButton;
        private System.Windows.Forms.TextBox TextEditor;


        public delegate void WComboBoxAutocompleteIndexChangedEventHandler(object sender, System.EventArgs e);
        
    }
}
