namespace Albeno.Init
{
    /// <summary>
    /// Aktivni jezik; AktivanJezik.Jezik.NazivKulture je nasledjen od Europos.Init.AktivanJezik.
    /// </summary>
    public class AktivanJezik : Europos.Init.AktivanJezik
    {
    }
}
