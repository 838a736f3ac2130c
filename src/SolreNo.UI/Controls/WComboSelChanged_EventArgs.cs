using System;

namespace SolreNo.UI.Controls
{
    /// <summary>
    /// Argumenti dogadjaja SelectionChangedHandler (promena izbora u WComboBox).
    /// </summary>
    public class WComboSelChanged_EventArgs : EventArgs
    {
    }
}
