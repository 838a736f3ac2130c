using System;
using BazneKlase;
using Europos.Windows.Controls.HubieDialogs;

namespace SolreNo.UI.Stampa
{
    /// <summary>
    /// Nova Outlook poruka sa datotekom u prilogu (kasno povezivanje, ProgID "Outlook.Application").
    /// Bez instaliranog Outlook-a (i pod Mono-om, koji nema COM aktivaciju) prikazuje poruku 6934 i ne salje nista.
    /// </summary>
    public static class CreateAttachedMail
    {
        private const int olMailItem = 0;

        public static void RaiseOutlook(string putanja)
        {
            RaiseOutlook(putanja, null, null, null);
        }

        public static void RaiseOutlook(string putanja, string subject, string body, string primalac)
        {
            Type officeType = DajOutlookTip();
            if (officeType == null)
            {
                PorukaDlg.PrikaziGresku(BazneFunkcije.dajTextPoruke("6934"));//OUTLOOK
                return;
            }

            dynamic outlook = Activator.CreateInstance(officeType);
            dynamic mail = outlook.CreateItem(olMailItem);
            mail.Attachments.Add(putanja);
            if (subject != null) mail.Subject = subject;
            if (body != null) mail.Body = body;
            if (primalac != null) mail.To = primalac;
            mail.Display(false);
        }

        private static Type DajOutlookTip()
        {
            try
            {
                return Type.GetTypeFromProgID("Outlook.Application");
            }
            catch (NotImplementedException)
            {
                // Mono: "Unmanaged activation is not supported"
                return null;
            }
        }
    }
}
