using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace SolreNo.UI.Controls.WCheckBox
{
    /// <summary>
    /// Check box ERP-a: samo za citanje (ReadOnly: klik ne menja stanje), staticki izgled (UseStaticViewStyle: ravan,
    /// bez isticanja pod misem). Tokom inicijalizacije (BeginInit/EndInit) CheckedChanged se ne javlja.
    /// </summary>
    public class WCheckBox : CheckBox, ISupportInitialize
    {
        private bool m_ReadOnly = false;
        private bool m_UseStaticViewStyle = false;
        private bool m_Initing = false;

        [Browsable(true), Category("Europos Properties")]
        public bool ReadOnly
        {
            get { return m_ReadOnly; }
            set
            {
                m_ReadOnly = value;
                AutoCheck = !value;
            }
        }

        [Browsable(true), Category("Europos Properties")]
        public bool UseStaticViewStyle
        {
            get { return m_UseStaticViewStyle; }
            set
            {
                m_UseStaticViewStyle = value;
                FlatStyle = value ? FlatStyle.Flat : FlatStyle.Standard;
            }
        }

        protected override void OnCheckedChanged(EventArgs e)
        {
            if (!m_Initing)
                base.OnCheckedChanged(e);
        }

        #region ISupportInitialize Members

        public void BeginInit()
        {
            m_Initing = true;
        }

        public void EndInit()
        {
            m_Initing = false;
        }

        #endregion
    }
}
