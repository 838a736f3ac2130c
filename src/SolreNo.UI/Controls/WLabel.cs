/*
 * A Label for the ERP forms. Setting TextID looks up a caption and shows it. Required turns the
 * text dark red. The background follows the ViewStyle object, whose Promenjen event reapplies
 * ControlBackColor after each color change.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BazneKlase;

namespace SolreNo.UI.Controls
{
    /// <summary>
    /// Labela ERP-a: tekst po id-u natpisa (TextID), oznaka obaveznog polja (Required) i boja pozadine iz ViewStyle.
    /// </summary>
    public class WLabel : Label
    {
        private readonly WViewStyle m_ViewStyle = new WViewStyle();
        private string m_TextID = "";
        private bool m_Required = false;

        public WLabel()
        {
            m_ViewStyle.Promenjen += delegate { BackColor = m_ViewStyle.ControlBackColor; };
        }

        #region Properties

        [Browsable(true), Category("Europos Properties"), Description("Lexem ID.")]
        public string TextID
        {
            get { return m_TextID; }
            set
            {
                m_TextID = value;
                // When the lookup returns an empty string, Text keeps its current value.
                string natpis = BazneFunkcije.bfMojCaption(m_TextID);
                if (natpis != string.Empty)
                    Text = natpis;
            }
        }

        [Browsable(true), Category("Europos Properties"), Description("Is required on/off.")]
        public bool Required
        {
            get { return m_Required; }
            set
            {
                m_Required = value;
                ForeColor = m_Required ? Color.DarkRed : SystemColors.ControlText;
            }
        }

        [Browsable(true), Category("Europos Properties"), Description("Boja pozadine."),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public WViewStyle ViewStyle
        {
            get { return m_ViewStyle; }
        }

        #endregion
    }
}
