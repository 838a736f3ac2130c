namespace Albeno.Systems
{
    /// <summary>
    /// Id-jevi leksema (isti kao Europos.Systems.LeksemeIDs).
    /// </summary>
    public enum LeksemeIDs : long
    {
        NemaPodataka = Europos.Systems.LeksemeIDs.NemaPodataka
    }
}
