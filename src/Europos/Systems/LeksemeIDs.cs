namespace Europos.Systems
{
    /// <summary>
    /// Id-jevi leksema (vrsta "leksem" u BazneKlase/Tekstovi.tsv).
    /// </summary>
    public enum LeksemeIDs : long
    {
        NemaPodataka = 1
    }
}
