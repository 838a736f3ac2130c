namespace Europos.DomenskiModel
{
    /// <summary>
    /// Domenski objekat sa nazivom (npr. leksem).
    /// </summary>
    public class DomenskiObjekatNaziv
    {
        public DomenskiObjekatNaziv(Naziv naziv)
        {
            Naziv = naziv;
        }

        public Naziv Naziv { get; private set; }
    }

    /// <summary>
    /// Naziv domenskog objekta.
    /// </summary>
    public class Naziv
    {
        public Naziv(string originalni)
        {
            Originalni = originalni;
        }

        /// <summary>
        /// Izvorni tekst naziva.
        /// </summary>
        public string Originalni { get; private set; }
    }
}
