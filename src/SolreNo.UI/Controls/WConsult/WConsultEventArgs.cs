/*
 * Carries the id, name and code of the record a WConsult lookup settled on; the constructor fixes
 * the values and they are only read afterwards. The constructor takes them in the order id, name,
 * code.
 */
using System;

namespace SolreNo.UI.Controls.WConsult
{
    public class WConsultEventArgs : EventArgs
    {
        private string idVracenogPodatka;
        private string sifraPodatka;
        private string nazivPodatka;

        public string NazivPodatka
        {
            get { return nazivPodatka; }
        }

        public string IdVracenogPodatka
        {
            get { return idVracenogPodatka; }
        }
        public string SifraPodatka
        {
            get { return sifraPodatka; }
        }

        public WConsultEventArgs(string idPodatka,string nazivVracenogPodatka,string sifraVracenogPodatka)
        {
            idVracenogPodatka = idPodatka;
            nazivPodatka= nazivVracenogPodatka;
            sifraPodatka = sifraVracenogPodatka;
        }
    }
}
