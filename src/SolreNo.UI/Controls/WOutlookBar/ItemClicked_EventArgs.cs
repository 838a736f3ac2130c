using System;

namespace SolreNo.UI.Controls.WOutlookBar
{
    /// <summary>
    /// Argumenti dogadjaja ItemClickedEventHandler (klik na stavku Outlook trake).
    /// </summary>
    public class ItemClicked_EventArgs : EventArgs
    {
    }
}
