using System;

namespace SolreNo.UI.Controls
{
    /// <summary>
    /// Argumenti dogadjaja DateSelectionChangedHandler (promena datuma).
    /// </summary>
    public class WDateChanged_EventArgs : EventArgs
    {
    }
}
