namespace SolreNo.UI.Controls.WOutlookBar
{
    /// <summary>
    /// Grupa (traka) Outlook trake; nosi je BarClicked_EventArgs.
    /// </summary>
    public class Bar
    {
    }
}
