namespace Albeno.Systems.ErrorHandling
{
    /// <summary>
    /// Upis greske u event log; clanovi su nasledjeni od Europos.Systems.ErrorHandling.LastError.
    /// </summary>
    public class LastError : Europos.Systems.ErrorHandling.LastError
    {
    }
}
