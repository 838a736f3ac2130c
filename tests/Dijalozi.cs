using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace SolreNo.UI.Tests
{
    // Odgovara na modalne dijaloge kao korisnik: u dijalog za fajl upisuje ime fajla i potvrdjuje,
    // na poruku klikne zadato dugme. Pamti naslove i tekstove poruka koje je video.
    sealed class Dijalozi : IDisposable
    {
        readonly Timer tajmer = new Timer { Interval = 150 };
        readonly string imeFajla;
        readonly string dugme;
        public readonly List<string> Poruke = new List<string>();

        public Dijalozi(string imeFajla = null, string dugme = "Yes")
        {
            this.imeFajla = imeFajla;
            this.dugme = dugme;
            tajmer.Tick += (s, e) => Odgovori();
            tajmer.Start();
        }

        void Odgovori()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                var dugmad = f.Controls.OfType<Button>().ToList();
                var ime = f.Controls.OfType<ComboBox>().FirstOrDefault(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
                if (ime != null && f.GetType().FullName.Contains("CommonDialog"))
                {
                    Poruke.Add(f.Text);
                    if (imeFajla == null) { dugmad.First(b => b.Text == "Cancel").PerformClick(); continue; }
                    ime.Text = imeFajla;
                    dugmad.First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
                }
                else if (f.GetType().FullName.Contains("MessageBoxForm"))
                {
                    var tekst = f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    Poruke.Add(f.Text + ": " + tekst?.GetValue(f));
                    (dugmad.FirstOrDefault(b => b.Text.Replace("&", "") == dugme) ?? dugmad.First()).PerformClick();
                }
            }
        }

        public void Dispose()
        {
            tajmer.Stop();
            tajmer.Dispose();
        }
    }
}
