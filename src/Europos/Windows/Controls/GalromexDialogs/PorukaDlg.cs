namespace Europos.Windows.Controls.GalromexDialogs
{
    /// <summary>
    /// Iste poruke kao Europos.Windows.Controls.HubieDialogs.PorukaDlg (staticki clanovi se nasledjuju).
    /// </summary>
    public class PorukaDlg : Europos.Windows.Controls.HubieDialogs.PorukaDlg
    {
    }
}
