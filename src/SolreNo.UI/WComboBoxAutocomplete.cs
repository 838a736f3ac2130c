/*
 * Implements an autocomplete combo box built from a borderless text box, a flat drop-down button
 * and a list box that is revealed below them by growing the control's own height. The full item
 * set lives in a two-column table (integer id, string text). Each text edit filters it into a
 * second table whose rows line up with the list box indices, unless NE_DIRAM_LISTU is set. All
 * selection reads and writes go through that filtered table. Enter, a left click or the button
 * copy the selected row's text into the editor and collapse the control back to 21 pixels; the
 * Enter and click paths also raise the index-changed event.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.ComponentModel;

namespace SolreNo.UI
{
    public partial class WComboBoxAutocomplete : UserControl
    {
        /// <summary>
        /// Next id handed out by AddItem(string). It is raised past the largest id seen in
        /// DataSource and AddItem(string, int), and reset to 1 only when KreirajDataSource rebuilds
        /// the table.
        /// </summary>
        int nextID = 1;
        /// <summary>
        /// Filtered subset of xDataSource with the same schema. Row i here is the row shown at list
        /// box index i, which is why selected-item getters index it with
        /// DropDownList.SelectedIndex.
        /// </summary>
        DataTable TrenutneStavke = new DataTable();
        int xMaxVisibleItems = 9;
        /// <summary>
        /// When true, both Isfiltriraj overloads return without touching TrenutneStavke or the list
        /// binding.
        /// </summary>
        bool neDiramlistu = false;
        int xItemHeight = 16;
        /// <summary>
        /// Full, unfiltered item table. It is expected to hold an Int32 id column first and a
        /// String text column second.
        /// </summary>
        DataTable xDataSource = new DataTable();


        public WComboBoxAutocomplete()
        {
            InitializeComponent();
        }

        [Browsable(true)]
        [Category("Izgled")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("Maksimalno vidljivih stavki dropdown liste")]
        public int MaxVisibleItems
        {
            // Only read by VelicinaLB, so a new value takes effect the next time the list is
            // resized.
            get { return xMaxVisibleItems; }
            set { xMaxVisibleItems = value; }
        }

        [Category("Podaci")]
        [Description("ne filtrira se drop down lista kada se setuje")]
        public bool NE_DIRAM_LISTU
        {
            get { return neDiramlistu; }
            set { neDiramlistu = value; }
        }

        [Browsable(true)]
        [Category("Izgled")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("Visina stavke dropdown liste")]
        public int ItemHeight
        {
            get { return xItemHeight; }
            set
            {
                xItemHeight = value;
                // Applied to the list box at once. WComboBoxAutocomplete_Load applies it again at
                // run time.
                DropDownList.ItemHeight = xItemHeight;
            }
        }

        [Category("Podaci")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("Set podataka koji cini stavke. Mora sadrzati prvo polje id i drugo polje podatak")]
        public DataTable DataSource
        {
            get { return xDataSource; }
            set
            {
                // The value is stored before validation. A null value makes the Columns access
                // below throw, the exception is swallowed, and xDataSource stays null; AddItem
                // later replaces it.
                xDataSource = value;
                try
                {
                    // Unbinding first is needed because Items.Clear and Items.Add cannot be used
                    // while the list box has a DataSource.
                    DropDownList.DataSource = null;
                    DropDownList.Items.Clear();
                }
                catch { }

                try
                {
                    // Only a table of exactly two columns, Int32 then String, is accepted. Any
                    // other shape is replaced by empty tables, so the list stays empty.
                    if (xDataSource.Columns.Count == 2 && xDataSource.Columns[0].DataType == typeof(System.Int32) && xDataSource.Columns[1].DataType == typeof(System.String))
                    {
                        for (int i = 0; i < xDataSource.Rows.Count; i++)
                        {
                            // Keeps nextID above every existing id. For example, ids 3 and 7 leave
                            // nextID at 8 if it was lower.
                            if (Convert.ToInt32(xDataSource.Rows[i][0]) >= nextID) nextID = Convert.ToInt32(xDataSource.Rows[i][0]) + 1;
                            DropDownList.Items.Add(xDataSource.Rows[i][1].ToString());
                        }
                        // The list box is filled through Items here, not bound. TrenutneStavke is
                        // a full copy, so its row indices match the list indices until the first
                        // filter rebinds the list.
                        TrenutneStavke = xDataSource.Copy();
                        VelicinaLB(TrenutneStavke.Rows.Count);
                    }
                    else
                    {
                        xDataSource = new DataTable();
                        TrenutneStavke = new DataTable();
                    }
                }
                catch { }
            }
        }

        [Category("Podaci")]
        [Description("Tekst izabranog podatka")]
        public string IzabranPodatak
        {
            get
            {
                try
                {
                    // Any failure, such as no selection (index -1) or an empty filtered table,
                    // yields an empty string.
                    return TrenutneStavke.Rows[DropDownList.SelectedIndex][1].ToString();
                }
                catch { return ""; }
            }
            set
            {
                try
                {
                    // Filters to rows containing value, then prefers the first exact match; with
                    // no exact match, row 0 of the filtered result is used. Assigning
                    // TextEditor.Text raises TextEditor_TextChanged, which filters again by the
                    // same text and shows the list.
                    Isfiltriraj(value);
                    int k = 0;
                    for (int i = 0; i < TrenutneStavke.Rows.Count; i++)
                    {
                        if (TrenutneStavke.Rows[i][1].ToString() == value) { k = i; break; }
                    }
                    if (TrenutneStavke.Rows.Count > 0)
                    {
                        TextEditor.Text = TrenutneStavke.Rows[k][1].ToString();
                        DropDownList.SelectedIndex = k;
                    }
                }
                catch { }
            }
        }

        [Category("Podaci")]
        [Description("Id izabranog podatka")]
        public int IdIzabranogPodatka
        {
            get
            {
                try
                {
                    // Returns 0 when nothing is selected or the filtered table is empty.
                    return Convert.ToInt32(TrenutneStavke.Rows[DropDownList.SelectedIndex][0]);
                }
                catch { return 0; }
            }
            set
            {
                try
                {
                    // Narrows TrenutneStavke to the row with this id; an unknown id leaves it
                    // empty and the text unchanged. Writing the text then refilters by that text
                    // in TextEditor_TextChanged. Isfiltriraj(string) reselects the row whose id
                    // the list held before, e.g. items {1:"Bela", 2:"Be"}, id 2 → text "Be"
                    // matches both rows, and index 1 is selected.
                    Isfiltriraj(value);
                    if (TrenutneStavke.Rows.Count > 0) TextEditor.Text = TrenutneStavke.Rows[0][1].ToString();
                }
                catch { }
            }
        }

        [Category("Podaci")]
        [Description("Indeks izabranog podatka")]
        public int SelectedIndex
        {
            get
            {
                try
                {
                    // Translates the selection in the filtered list back to a position in the
                    // unfiltered xDataSource by matching ids. It returns -1 when the id is absent
                    // or anything throws.
                    int id = Convert.ToInt32(TrenutneStavke.Rows[DropDownList.SelectedIndex][0]);
                    for (int i = 0; i < xDataSource.Rows.Count; i++)
                    {
                        if (Convert.ToInt32(xDataSource.Rows[i][0]) == id)
                        {
                            return i;
                        }
                    }
                    return -1;
                }
                catch { return -1; }
            }
            set
            {
                try
                {
                    // value indexes the unfiltered table; an out-of-range value throws and is
                    // swallowed, leaving everything unchanged.
                    int id = Convert.ToInt32(xDataSource.Rows[value][0]);
                    Isfiltriraj(id);
                    if (TrenutneStavke.Rows.Count > 0) TextEditor.Text = TrenutneStavke.Rows[0][1].ToString();
                    // Invokes the event delegate directly, with null sender and arguments, rather
                    // than through OnWComboBoxAutocompleteIndexChanged.
                    WComboBoxAutocompleteIndexChanged(null, null);
                }
                catch { }
            }
        }

        /// <summary>
        /// Replaces the item table with an empty id/podatak schema and restarts id numbering at 1.
        /// </summary>
        private void KreirajDataSource()
        {
            xDataSource = new DataTable();
            xDataSource.Columns.Add("id", typeof(System.Int32));
            xDataSource.Columns.Add("podatak", typeof(System.String));
            nextID = 1;
        }

        public bool AddItem(string Podatak, int id)
        {
            // An empty table is also rebuilt, so a schema supplied through DataSource without rows
            // is discarded and nextID resets to 1.
            if (xDataSource == null || xDataSource.Rows.Count <= 0)
            {
                KreirajDataSource();
            }
            for (int i = 0; i < xDataSource.Rows.Count; i++)
            {
                // Duplicate ids are rejected with false and no row is added.
                if (id == Convert.ToInt32(xDataSource.Rows[i][0])) return false;
            }

            try
            {
                DataRow dr = xDataSource.NewRow();
                dr[0] = id;
                dr[1] = Podatak;
                // Only xDataSource changes; the list box and TrenutneStavke show the new item
                // after the next filter, such as the next text edit.
                xDataSource.Rows.Add(dr);
                if (id >= nextID) nextID = id + 1;
            }
            catch { return false; }
            return true;
        }

        public bool AddItem(string Podatak)
        {
            if (xDataSource == null || xDataSource.Rows.Count <= 0)
            {
                KreirajDataSource();
            }
            try
            {
                DataRow dr = xDataSource.NewRow();
                // Uses and then advances nextID. For example, after ids 1 and 5 the new row gets 6
                // and nextID becomes 7.
                dr[0] = nextID;
                dr[1] = Podatak;
                xDataSource.Rows.Add(dr);
                nextID++;
            }
            catch { return false; }
            return true;
        }

        public void RemoveItem(string Podatak)
        {
            if (xDataSource == null || xDataSource.Rows.Count <= 0) return;
            int id = 0;
            try
            {
                for (int i = 0; i < xDataSource.Rows.Count; i++)
                {
                    // Only the first row whose text matches exactly is removed. Its id is then
                    // used to drop the same item from the filtered table.
                    if (xDataSource.Rows[i][1].ToString() == Podatak)
                    {
                        id = Convert.ToInt32(xDataSource.Rows[i][0]);
                        xDataSource.Rows.RemoveAt(i);
                        break;
                    }
                }
                for (int i = 0; i < TrenutneStavke.Rows.Count; i++)
                {
                    if (Convert.ToInt32(TrenutneStavke.Rows[i][0]) == id)
                    {
                        TrenutneStavke.Rows.RemoveAt(i);
                        break;
                    }
                }
            }
            catch { }
        }

        public void RemoveItem(int Id)
        {
            if (xDataSource == null || xDataSource.Rows.Count <= 0) return;
            try
            {
                for (int i = 0; i < xDataSource.Rows.Count; i++)
                {
                    if (Convert.ToInt32(xDataSource.Rows[i][0]) == Id)
                    {
                        xDataSource.Rows.RemoveAt(i);
                        break;
                    }
                }
                // The filtered table is pruned too, so indices read through the list box keep
                // pointing at live rows.
                for (int i = 0; i < TrenutneStavke.Rows.Count; i++)
                {
                    if (Convert.ToInt32(TrenutneStavke.Rows[i][0]) == Id)
                    {
                        TrenutneStavke.Rows.RemoveAt(i);
                        break;
                    }
                }
            }
            catch { }
        }

        public void RemoveItemAt(int index)
        {
            if (xDataSource == null || xDataSource.Rows.Count <= 0) return;
            try
            {
                // index refers to the unfiltered table, not to the visible list. An out-of-range
                // index throws and is swallowed.
                int id = Convert.ToInt32(xDataSource.Rows[index][0]);
                xDataSource.Rows.RemoveAt(index);
                for (int i = 0; i < TrenutneStavke.Rows.Count; i++)
                {
                    if (Convert.ToInt32(TrenutneStavke.Rows[i][0]) == id)
                    {
                        TrenutneStavke.Rows.RemoveAt(i);
                        break;
                    }
                }

            }
            catch { }
        }

        /// <summary>
        /// Sets the list height from the row count. It uses 2 pixels for none, 34 for up to two
        /// rows, and 34 plus xItemHeight per row beyond two, capped at xMaxVisibleItems rows. With
        /// the defaults (9 visible, 16 high), 5 rows give 34 + 3·16 = 82, and 20 rows give 34 +
        /// 7·16 = 146.
        /// </summary>
        private void VelicinaLB(int brojStavki)
        {
            if (xMaxVisibleItems < 3)
            {
                if (brojStavki == 0)
                    DropDownList.Size = new System.Drawing.Size(Width, 2);
                else
                    DropDownList.Size = new System.Drawing.Size(Width, 34);
            }
            else if (xMaxVisibleItems == 3)
            {
                // A limit of exactly 3 grows by one item height once three or more rows are
                // present, e.g. 34 + 16 = 50.
                if (brojStavki == 0)
                    DropDownList.Size = new System.Drawing.Size(Width, 2);
                else if (brojStavki > 0 && brojStavki < 3)
                    DropDownList.Size = new System.Drawing.Size(Width, 34);
                else
                    DropDownList.Size = new System.Drawing.Size(Width, 34 + xItemHeight);
            }
            else
            {
                if (brojStavki == 0)
                    DropDownList.Size = new System.Drawing.Size(Width, 2);
                else if (brojStavki > 0 && brojStavki < 3)
                    DropDownList.Size = new System.Drawing.Size(Width, 34);
                else if (brojStavki >= 3 && brojStavki < xMaxVisibleItems)
                    DropDownList.Size = new System.Drawing.Size(Width, 34 + ((brojStavki - 2) * xItemHeight));
                else
                    DropDownList.Size = new System.Drawing.Size(Width, 34 + ((xMaxVisibleItems - 2) * xItemHeight));
            }
        }

        private void SrediLB(int brojStavki)
        {
            // The list is shown only when there are rows and the control is enabled. The control's
            // height is what actually reveals it, since the list sits at y = 20.
            DropDownList.Visible = (brojStavki > 0 && this.Enabled);
            VelicinaLB(brojStavki);

            // Collapsed height is 21. Otherwise the control is 20 pixels of editor plus the list,
            // e.g. 20 + 82 = 102.
            if (brojStavki == 0 || !this.Enabled)
                this.Height = 21;
            else
                this.Height = 20 + DropDownList.Height;
        }

        private void Isfiltriraj(string Kljuc)
        {
            if (!neDiramlistu)
            {
                try
                {
                    // Clone copies only the schema, so TrenutneStavke starts empty. Matching is a
                    // case-insensitive substring test via ToUpper, so an empty key keeps every
                    // row.
                    TrenutneStavke = xDataSource.Clone();
                    for (int i = 0; i < xDataSource.Rows.Count; i++)
                    {
                        if (xDataSource.Rows[i][1].ToString().ToUpper().Contains(Kljuc.ToUpper()))
                        {
                            DataRow dr = TrenutneStavke.NewRow();
                            dr[0] = xDataSource.Rows[i][0];
                            dr[1] = xDataSource.Rows[i][1];
                            TrenutneStavke.Rows.Add(dr);
                        }
                    }

                    // The id selected before rebinding is captured now because setting DataSource
                    // below resets the selection.
                    int selID = 0;
                    try { selID = Convert.ToInt32(DropDownList.SelectedValue); }
                    catch { }

                    DropDownList.DataSource = TrenutneStavke.DefaultView;
                    // Column names are read from xDataSource. A table without two columns throws
                    // here, and the outer catch resets the filtered table.
                    DropDownList.DisplayMember = xDataSource.Columns[1].ColumnName;
                    DropDownList.ValueMember = xDataSource.Columns[0].ColumnName;

                    try
                    {
                        DataTable dt = (DropDownList.DataSource as DataView).ToTable();
                        // With more than one row, the earlier selection is restored by id; if it
                        // is gone, the selection stays wherever binding left it. With one row,
                        // index 0 is selected. With none, the throw from index 0 is swallowed.
                        if (dt.Rows.Count > 1)
                        {
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                if (Convert.ToInt32(dt.Rows[i][0]) == selID)
                                {
                                    DropDownList.SelectedIndex = i;
                                    break;
                                }
                            }
                        }
                        else
                            DropDownList.SelectedIndex = 0;
                    }
                    catch { }
                }
                catch
                {
                    TrenutneStavke = new DataTable();
                    DropDownList.Items.Clear();
                }
            }
        }

        private void Isfiltriraj(int id)
        {
            if (!neDiramlistu)
            {
                try
                {
                    // Keeps only rows whose id equals the argument. Unlike the text overload, it
                    // does not try to restore the prior selection.
                    TrenutneStavke = xDataSource.Clone();
                    for (int i = 0; i < xDataSource.Rows.Count; i++)
                    {
                        if (Convert.ToInt32(xDataSource.Rows[i][0]) == id)
                        {
                            DataRow dr = TrenutneStavke.NewRow();
                            dr[0] = xDataSource.Rows[i][0];
                            dr[1] = xDataSource.Rows[i][1];
                            TrenutneStavke.Rows.Add(dr);
                        }
                    }
                    DropDownList.DataSource = TrenutneStavke.DefaultView;
                    DropDownList.DisplayMember = xDataSource.Columns[1].ColumnName;
                    DropDownList.ValueMember = xDataSource.Columns[0].ColumnName;
                }
                catch
                {
                    TrenutneStavke = new DataTable();
                    DropDownList.Items.Clear();
                }
            }
        }

        private void srediListBox()
        {
            try
            {
                // Commits the selected row's text to the editor. That assignment fires
                // TextEditor_TextChanged, which can show the list again through SrediLB. Hiding
                // and collapsing therefore come after it, so the list ends closed.
                if (TrenutneStavke.Rows.Count > 0) TextEditor.Text = TrenutneStavke.Rows[DropDownList.SelectedIndex][1].ToString();
            }
            catch { }
            DropDownList.Visible = false;
            this.Height = 21;
            // Listeners receive this event after the editor text is already updated.
            OnWComboBoxAutocompleteIndexChanged(new EventArgs());
        }

        private void WComboBoxAutocomplete_Load(object sender, EventArgs e)
        {
            // Skipped in design mode so the designer does not apply run-time item heights.
            if (this.DesignMode) return;
            DropDownList.ItemHeight = xItemHeight;
        }

        private void TextEditor_TextChanged(object sender, EventArgs e)
        {
            if (this.DesignMode) return;
            if (!DropDownList.Visible)
            {
                // When the list is about to open, the selection is first moved to the top. The
                // exception for an empty list is swallowed.
                try { DropDownList.SelectedIndex = 0; }
                catch { }
                DropDownList.Visible = this.Enabled;
            }

            try
            {
                // Each keystroke refilters the full table by the whole current text and resizes
                // the control to fit the matches.
                Isfiltriraj(TextEditor.Text);
                SrediLB(TrenutneStavke.DefaultView.Count);
            }
            catch { }
        }

        private void TextEditor_KeyDown(object sender, KeyEventArgs e)
        {
            if (this.DesignMode) return;
            if (e.KeyData == Keys.Down)
            {
                try
                {
                    // Down opens the list only if it has items, using the list's current height
                    // without resizing it.
                    if (!DropDownList.Visible && DropDownList.Items.Count > 0)
                    {
                        DropDownList.Visible = this.Enabled;
                        this.Height = 20 + DropDownList.Height;
                    }
                    if (DropDownList.Items.Count > 0)
                    {
                        this.ActiveControl = DropDownList;
                        // Focus moves into the list with its second row selected when there is
                        // one.
                        if (DropDownList.Items.Count > 1)
                            DropDownList.SelectedIndex = 1;
                    }
                }
                catch { }
            }
        }

        private void TextEditor_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (this.DesignMode) return;
            // This handler also serves the list box's KeyPress. Enter tabs to the next control
            // only when the list is closed and the text already equals the selected row. Otherwise
            // it commits the selection through srediListBox.
            if (e.KeyChar == '\r')
            {
                try
                {
                    if (TrenutneStavke.Rows.Count > 0 && TextEditor.Text == TrenutneStavke.Rows[DropDownList.SelectedIndex][1].ToString() && !DropDownList.Visible)
                    {
                        SendKeys.Send("{TAB}");
                    }
                    else
                        srediListBox();
                }
                catch { }
            }
            else if (e.KeyChar == 8 && DropDownList.Focused)
            {
                // Backspace pressed while the list has focus edits the text box instead. Removing
                // the last character refilters through TextChanged, and focus returns with the
                // caret at the end.
                if (TextEditor.Text.Length > 0)
                {
                    TextEditor.Text = TextEditor.Text.Substring(0, TextEditor.Text.Length - 1);
                }
                this.ActiveControl = TextEditor;
                TextEditor.Focus();
                TextEditor.SelectionStart = TextEditor.Text.Length;
            }
        }

        private void DropDownList_KeyDown(object sender, KeyEventArgs e)
        {
            if (this.DesignMode) return;
            // Up on the first row leaves the list and returns to the editor, caret at the end, so
            // the keyboard can move between the two.
            if (e.KeyData == Keys.Up && DropDownList.SelectedIndex == 0)
            {
                this.ActiveControl = TextEditor;
                TextEditor.Focus();
                TextEditor.SelectionStart = TextEditor.Text.Length;
            }
        }

        private void DropDownList_MouseDown(object sender, MouseEventArgs e)
        {
            if (this.DesignMode) return;
            if (e.Button == MouseButtons.Left)
            {
                srediListBox();
            }
        }

        private void DropDownButton_Click(object sender, EventArgs e)
        {
            if (this.DesignMode) return;
            // Toggles the list. Opening collapses back to 21 pixels when the filtered table is
            // empty and moves focus into the list.
            if (!DropDownList.Visible)
            {
                DropDownList.Visible = this.Enabled;
                if (TrenutneStavke.Rows.Count == 0)
                    this.Height = 21;
                else
                    this.Height = 20 + DropDownList.Height;

                ActiveControl = DropDownList;
            }
            else
            {
                try
                {
                    // Closing first copies the selected row's text into the editor when it
                    // differs. As in srediListBox, hiding afterwards overrides the reopening done
                    // by TextChanged. No index-changed event is raised on this path.
                    if (TrenutneStavke.Rows.Count > 0 && TextEditor.Text != TrenutneStavke.Rows[DropDownList.SelectedIndex][1].ToString())
                        TextEditor.Text = TrenutneStavke.Rows[DropDownList.SelectedIndex][1].ToString();
                }
                catch { }
                DropDownList.Visible = false;
                this.Height = 21;
            }
        }

        private void WComboBoxAutocomplete_Leave(object sender, EventArgs e)
        {
            if (this.DesignMode) { return; }
            {
                try
                {
                    // On losing focus the editor is snapped to the selected row's text and the
                    // list is closed, without raising the index-changed event.
                    if (TrenutneStavke.Rows.Count > 0 && TextEditor.Text != TrenutneStavke.Rows[DropDownList.SelectedIndex][1].ToString())
                        TextEditor.Text = TrenutneStavke.Rows[DropDownList.SelectedIndex][1].ToString();
                }
                catch { }
                DropDownList.Visible = false;
                this.Height = 21;
            }
        }

        public event WComboBoxAutocompleteIndexChangedEventHandler WComboBoxAutocompleteIndexChanged;
        protected virtual void OnWComboBoxAutocompleteIndexChanged(EventArgs e)
        {
            // Raised with this control as sender; nothing happens when no handler is attached.
            if (WComboBoxAutocompleteIndexChanged != null) WComboBoxAutocompleteIndexChanged(this, e);
        }

        private void WComboBoxAutocomplete_SizeChanged(object sender, EventArgs e)
        {
            // Lays out children from the control width: for the designer width of 213, the editor
            // becomes 185 wide and the button sits at x = 189.
            this.DropDownList.Width = this.Width;

            this.TextEditor.Width = this.Width - 28;
            this.DropDownButton.Left = this.TextEditor.Width + 4;
        }

        private void DropDownButton_EnabledChanged(object sender, EventArgs e)
        {
            // Any change to the button's enabled state closes the list and collapses the control.
            DropDownList.Visible = false;
            this.Height = 21;
        }
    }
}
