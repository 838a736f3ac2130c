using System.ComponentModel;
using System.Windows.Forms;

namespace SolreNo.UI.Controls
{
    /// <summary>
    /// Padajuca lista ERP-a: nacin unosa (EditStyle), broj vidljivih stavki i sirina dugmeta.
    /// Tokom inicijalizacije (BeginInit/EndInit) iscrtavanje je zaustavljeno.
    /// </summary>
    public class WComboBox : ComboBox, ISupportInitialize
    {
        private EditStyle m_EditStyle = EditStyle.Editable;
        private int m_ButtonWidth = SystemInformation.VerticalScrollBarWidth;

        /// <summary>
        /// Editable: slobodan unos; Selectable: samo izbor iz liste; ReadOnly: bez izmene.
        /// </summary>
        [Browsable(true), Category("Europos Properties")]
        public EditStyle EditStyle
        {
            get { return m_EditStyle; }
            set
            {
                m_EditStyle = value;
                DropDownStyle = value == EditStyle.Editable ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
                Enabled = value != EditStyle.ReadOnly;
            }
        }

        /// <summary>
        /// Broj stavki vidljivih u otvorenoj listi.
        /// </summary>
        [Browsable(true), Category("Europos Properties")]
        public int VisibleItems
        {
            get { return MaxDropDownItems; }
            set { MaxDropDownItems = value; }
        }

        /// <summary>
        /// Sirina dugmeta liste; standardni ComboBox sam crta dugme sistemske sirine, pa se vrednost samo cuva.
        /// </summary>
        [Browsable(true), Category("Europos Properties")]
        public int ButtonWidth
        {
            get { return m_ButtonWidth; }
            set { m_ButtonWidth = value; }
        }

        #region ISupportInitialize Members

        public void BeginInit()
        {
            BeginUpdate();
        }

        public void EndInit()
        {
            EndUpdate();
        }

        #endregion
    }
}
