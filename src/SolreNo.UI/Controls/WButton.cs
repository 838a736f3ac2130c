/*
 * A button whose caption is looked up by TextID through bfMojCaption, and which raises
 * ButtonPressed after the normal Click handling. Between BeginInit and EndInit, setting TextID
 * only stores the id; EndInit then applies the caption once.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using BazneKlase;

namespace SolreNo.UI.Controls
{
    /// <summary>
    /// Dugme ERP-a: natpis po id-u (TextID) i dogadjaj ButtonPressed pri kliku.
    /// Tokom inicijalizacije (BeginInit/EndInit) natpis se postavlja tek na kraju.
    /// </summary>
    public class WButton : Button, ISupportInitialize
    {
        private string m_TextID = "";
        private bool m_Initing = false;

        public event ButtonPressedEventHandler ButtonPressed;

        [Browsable(true), Category("Europos Properties"), Description("Lexem ID.")]
        public string TextID
        {
            get { return m_TextID; }
            set
            {
                m_TextID = value;
                if (!m_Initing)
                    PostaviNatpis();
            }
        }

        private void PostaviNatpis()
        {
            string natpis = BazneFunkcije.bfMojCaption(m_TextID);
            // An empty lookup result leaves the current Text unchanged, so an id with no caption
            // keeps the designer text.
            if (natpis != string.Empty)
                Text = natpis;
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (ButtonPressed != null)
                ButtonPressed(this, e);
        }

        #region ISupportInitialize Members

        public void BeginInit()
        {
            m_Initing = true;
        }

        public void EndInit()
        {
            m_Initing = false;
            // Runs even if TextID was never set, in which case the lookup gets the default empty
            // id.
            PostaviNatpis();
        }

        #endregion
    }
}
