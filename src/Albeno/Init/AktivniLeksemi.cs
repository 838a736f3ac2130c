using Albeno.DomenskiModel;

namespace Albeno.Init
{
    /// <summary>
    /// Leksemi aktivnog jezika (isti izvor kao Europos.Init.AktivniLeksemi), kao Albeno domenski objekti.
    /// </summary>
    public class AktivniLeksemi
    {
        public static object GetLeksemu(long id)
        {
            return new DomenskiObjekatNaziv(((Europos.DomenskiModel.DomenskiObjekatNaziv)Europos.Init.AktivniLeksemi.GetLeksemu(id)).Naziv);
        }
    }
}
