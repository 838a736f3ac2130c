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
        /// <summary>
        /// A WinForms timer ticks on the UI thread. The modal loop of ShowDialog keeps pumping
        /// messages, so ticks still arrive while a dialog blocks the test.
        /// </summary>
        readonly Timer tajmer = new Timer { Interval = 150 };
        readonly string imeFajla;
        readonly string dugme;
        public readonly List<string> Poruke = new List<string>();
        // Tip fajla koji korisnik bira u dijalogu za fajl (tekst stavke filtera, npr. "Excel"); null = ostaje ponudjeni.
        // TipoviFajla: stavke filtera koje je dijalog ponudio.
        public string TipFajla;
        public readonly List<string> TipoviFajla = new List<string>();
        // Poziva se sa tekstom poruke dok je poruka jos otvorena (pre klika), npr. da test pogleda fajl koji kod posle brise.
        public Action<string> PriPoruci;
        // Koraci na prilagodjenim modalnim formama iz koda (ne MessageBox/FileDialog): po tipu forme, redom,
        // svaki kad je forma otvorena, nijedan standardni dijalog nije otvoren i prethodni korak je zavrsen.
        readonly Queue<KeyValuePair<string, Action<Form>>> koraci = new Queue<KeyValuePair<string, Action<Form>>>();
        bool uKoraku;

        public Dijalozi(string imeFajla = null, string dugme = "Yes")
        {
            this.imeFajla = imeFajla;
            this.dugme = dugme;
            tajmer.Tick += (s, e) => Odgovori();
            tajmer.Start();
        }

        public Dijalozi Na(string tipForme, Action<Form> korak)
        {
            koraci.Enqueue(new KeyValuePair<string, Action<Form>>(tipForme, korak));
            return this;
        }

        // Klik na dugme forme (i u panelima) po tekstu.
        public static void Klikni(Form f, string tekst)
        {
            // Throws when no button has this exact text.
            Svi(f).OfType<Button>().First(b => b.Text == tekst).PerformClick();
        }

        public static IEnumerable<Control> Svi(Control c)
        {
            foreach (Control d in c.Controls)
            {
                yield return d;
                foreach (Control u in Svi(d)) yield return u;
            }
        }

        void Odgovori()
        {
            bool standardni = false;
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                var dugmad = f.Controls.OfType<Button>().ToList();
                // The exact type check leaves out ComboBox subclasses. A DropDown-style box is
                // taken as the file name field.
                var ime = f.Controls.OfType<ComboBox>().FirstOrDefault(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
                if (ime != null && f.GetType().FullName.Contains("CommonDialog"))
                {
                    standardni = true;
                    Poruke.Add(f.Text);
                    // Cancel is pressed, and the loop moves on to any other open form.
                    if (imeFajla == null) { dugmad.First(b => b.Text == "Cancel").PerformClick(); continue; }
                    var tip = f.Controls.OfType<ComboBox>().FirstOrDefault(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDownList);
                    if (tip != null)
                    {
                        var stavke = tip.Items.Cast<object>().Select(o => o.ToString()).ToList();
                        TipoviFajla.AddRange(stavke);
                        // With TipFajla null, IndexOf returns -1 and the offered type is kept.
                        int i = stavke.IndexOf(TipFajla);
                        if (i >= 0) tip.SelectedIndex = i;
                    }
                    ime.Text = imeFajla;
                    dugmad.First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
                }
                else if (f.GetType().FullName.Contains("MessageBoxForm"))
                {
                    standardni = true;
                    // Read by reflection from a non-public field. If the field is absent, only the
                    // title and ": " are recorded.
                    var tekst = f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    Poruke.Add(f.Text + ": " + tekst?.GetValue(f));
                    // The callback runs before the click, while the box is still open. Button text
                    // is compared without the & mnemonic, and with no match the first button is
                    // clicked.
                    PriPoruci?.Invoke(Poruke.Last());
                    (dugmad.FirstOrDefault(b => b.Text.Replace("&", "") == dugme) ?? dugmad.First()).PerformClick();
                }
            }
            // Custom steps wait until no standard dialog was handled in this tick, the previous
            // step has ended, and a step is queued.
            if (standardni || uKoraku || koraci.Count == 0) return;
            var forma = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == koraci.Peek().Key && f.Visible);
            if (forma == null) return;
            var korak = koraci.Dequeue().Value;
            uKoraku = true;
            // BeginInvoke runs the step after this tick returns. A step that opens a modal form
            // then lets later ticks answer its dialogs, while uKoraku holds back the next step.
            // The finally clears the flag even if the step throws.
            forma.BeginInvoke((Action)(() => { try { korak(forma); } finally { uKoraku = false; } }));
        }

        public void Dispose()
        {
            // Stopping first means no tick runs after disposal.
            tajmer.Stop();
            tajmer.Dispose();
        }
    }
}
