/*
 * Holds the five colors a control paints with, starting from system colors. Each setter stores the
 * value and then raises Promenjen, even when the color did not change, so a subscriber such as
 * WLabel reapplies it at once. ExpandableObjectConverter lets the property grid expand the object
 * into its five colors.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace SolreNo.UI.Controls
{
    /// <summary>
    /// Boje kontrole: unos, zabranjen unos, samo citanje, fokus i pozadina.
    /// Svaka promena boje javlja se dogadjajem Promenjen, pa je kontrola odmah primenjuje.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class WViewStyle
    {
        private Color m_EditColor = SystemColors.Window;
        private Color m_EditDisabledColor = SystemColors.Control;
        private Color m_EditReadOnlyColor = SystemColors.Control;
        private Color m_EditFocusedColor = SystemColors.Window;
        private Color m_ControlBackColor = SystemColors.Control;

        public event EventHandler Promenjen;

        public Color EditColor
        {
            get { return m_EditColor; }
            set { m_EditColor = value; OnPromenjen(); }
        }

        public Color EditDisabledColor
        {
            get { return m_EditDisabledColor; }
            set { m_EditDisabledColor = value; OnPromenjen(); }
        }

        public Color EditReadOnlyColor
        {
            get { return m_EditReadOnlyColor; }
            set { m_EditReadOnlyColor = value; OnPromenjen(); }
        }

        public Color EditFocusedColor
        {
            get { return m_EditFocusedColor; }
            set { m_EditFocusedColor = value; OnPromenjen(); }
        }

        public Color ControlBackColor
        {
            get { return m_ControlBackColor; }
            set { m_ControlBackColor = value; OnPromenjen(); }
        }

        /// <summary>
        /// Raised synchronously from the setter. With no subscriber nothing happens, and setting
        /// several colors fires the event once per color.
        /// </summary>
        private void OnPromenjen()
        {
            if (Promenjen != null)
                Promenjen(this, EventArgs.Empty);
        }
    }
}
