using Europos.DomenskiModel;

namespace Albeno.DomenskiModel
{
    /// <summary>
    /// Domenski objekat sa nazivom (Albeno); isti sadrzaj kao Europos.DomenskiModel.DomenskiObjekatNaziv.
    /// </summary>
    public class DomenskiObjekatNaziv : Europos.DomenskiModel.DomenskiObjekatNaziv
    {
        public DomenskiObjekatNaziv(Naziv naziv) : base(naziv)
        {
        }
    }
}
