/*
 * An input field that recolors itself from its WViewStyle whenever its enabled, read-only or focus
 * state changes, or when the style raises Promenjen. PrimeniBoje picks one color by priority:
 * disabled, then read-only, then focused, then normal. On gaining focus it also selects all text
 * when DaLiFocus is set.
 */
using System;
using System.ComponentModel;

namespace SolreNo.UI.Controls
{
    /// <summary>
    /// Polje za unos ERP-a: WTextBoxBaseAllowNull (maska, decimale, opseg, ISupportInitialize)
    /// sa bojama po stanju (ViewStyle) i izborom celog teksta pri ulasku (DaLiFocus).
    /// </summary>
    public class WEditBox : WTextBoxBaseAllowNull
    {
        private readonly WViewStyle m_ViewStyle = new WViewStyle();
        private bool m_DaLiFocus = false;

        public WEditBox()
        {
            // Repaints whenever the style raises Promenjen, so changes to its colors show without
            // waiting for a state change.
            m_ViewStyle.Promenjen += delegate { PrimeniBoje(); };
            PrimeniBoje();
        }

        #region Properties

        /// <summary>
        /// Content serialization makes the designer save the nested color settings, since this
        /// property has no setter.
        /// </summary>
        [Browsable(true), Category("Europos Properties"), Description("Boje polja po stanju."),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public WViewStyle ViewStyle
        {
            get { return m_ViewStyle; }
        }

        [Browsable(true), Category("Europos Properties"), Description("Da li se pri ulasku u polje selektuje ceo tekst.")]
        public bool DaLiFocus
        {
            get { return m_DaLiFocus; }
            set { m_DaLiFocus = value; }
        }

        #endregion

        #region Boje

        private void PrimeniBoje()
        {
            // A field that is both disabled and read-only gets EditDisabledColor, because the
            // disabled check comes first.
            if (!Enabled)
                BackColor = m_ViewStyle.EditDisabledColor;
            else if (ReadOnly)
                BackColor = m_ViewStyle.EditReadOnlyColor;
            else if (Focused)
                BackColor = m_ViewStyle.EditFocusedColor;
            else
                BackColor = m_ViewStyle.EditColor;
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            PrimeniBoje();
        }

        protected override void OnReadOnlyChanged(EventArgs e)
        {
            base.OnReadOnlyChanged(e);
            PrimeniBoje();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            PrimeniBoje();
            if (m_DaLiFocus)
                SelectAll();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            PrimeniBoje();
        }

        #endregion
    }
}
