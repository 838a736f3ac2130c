/*
 * Drives the program's input controls and dialogs on a shown WinForms form the way a user would:
 * typing into inner boxes, checking grid cells and clicking buttons, then asserting the controls'
 * properties and events. Prikazi stacks the controls on a visible form so that handles exist and
 * focus and validation run. Gradovi and Modeli build small in-memory tables, while WMultiSelect,
 * WStaticItems and WConsult read rows through the procedures named in their properties. Steps that
 * show message boxes or modal forms run inside Dijalozi scopes, whose Poruke list is then asserted
 * and whose Na actions operate on the named form. Tests that write static Setuj fields set or
 * restore them themselves, because that state outlives a single test.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BazneKlase;
using SolreNo.UI;
using SolreNo.UI.Controls;
using SolreNo.UI.Controls.WConsult;
using SolreNo.UI.Controls.WStaticItems;
using SolreNo.UI.Dialogs;
using SolreNo.UI.Stampa.ExcelDokumenta;
using Xunit;

namespace SolreNo.UI.Tests
{
    // Kontrole za unos i dijalozi: kontrola na formi, korisnik kuca, bira i klikce;
    // kontrole iz baze pune se iz zamene za SQL Server (src/Baza/HUBIE.sql, tests/run je pokrece).
    public class KontroleTestovi
    {
        /// <summary>
        /// Scratch folder for the paths handed to the file dialog tests; the shown tests only build
        /// paths inside it.
        /// </summary>
        const string Folder = "/tmp/SolreNo_kontrole";

        /// <summary>
        /// xUnit creates a new instance for every test, so the folder is ensured before each one;
        /// CreateDirectory does nothing when it already exists.
        /// </summary>
        public KontroleTestovi()
        {
            Directory.CreateDirectory(Folder);
        }

        // Forma sa kontrolom (i poljem na koje korisnik prelazi), prikazana.
        static Form Prikazi(params Control[] kontrole)
        {
            var f = new Form { Width = 600, Height = 400, StartPosition = FormStartPosition.Manual };
            // Only Top is set: each control sits 60 pixels below the previous one, so three
            // controls get tops of 0, 60 and 120.
            int y = 0;
            foreach (var k in kontrole)
            {
                k.Top = y;
                y += 60;
                f.Controls.Add(k);
            }
            // Show rather than ShowDialog lets the test keep running; the form must be visible for
            // Focus and ValidateChildren to move focus and raise validation.
            f.Show();
            // Processes pending messages so that handle creation and load-time work inside the
            // controls finish before the test touches them.
            Application.DoEvents();
            return f;
        }

        /// <summary>
        /// Three rows with ids 1 to 3 in the id (int) and podatak (string) column pair, which
        /// WComboBoxAutocomplete accepts, as the rejection case further down shows.
        /// </summary>
        static DataTable Gradovi()
        {
            var dt = new DataTable();
            dt.Columns.Add("id", typeof(int));
            dt.Columns.Add("podatak", typeof(string));
            dt.Rows.Add(1, "Beograd");
            dt.Rows.Add(2, "Novi Sad");
            dt.Rows.Add(3, "Nis");
            return dt;
        }

        #region WComboBoxAutocomplete

        /// <summary>
        /// "sad" matches only Novi Sad, regardless of case, and that single match becomes the
        /// selection with id 2; "i" matches Novi Sad and Nis but not Beograd, so the list has two
        /// entries.
        /// </summary>
        [Fact]
        public void WComboBoxAutocomplete_KucanjeFiltriraListuIBiraStavku()
        {
            var combo = new WComboBoxAutocomplete { DataSource = Gradovi() };
            using (var f = Prikazi(combo))
            {
                int promena = 0;
                combo.WComboBoxAutocompleteIndexChanged += (s, e) => promena++;
                // The inner text box and drop-down list are reached directly; Single fails the
                // test if the control holds more than one of either.
                var tekst = combo.Controls.OfType<TextBox>().Single();
                var lista = combo.Controls.OfType<ListBox>().Single();

                tekst.Text = "sad";
                Assert.True(lista.Visible);
                Assert.Equal(1, lista.Items.Count);
                Assert.Equal("Novi Sad", combo.IzabranPodatak);
                Assert.Equal(2, combo.IdIzabranogPodatka);

                tekst.Text = "i";
                Assert.Equal(2, lista.Items.Count);

                // SelectedIndex 2 gives Nis, the third row of the data source, even though the
                // filtered list has only two entries; it raises WComboBoxAutocompleteIndexChanged
                // once and writes the name back into the text box.
                combo.SelectedIndex = 2;
                Assert.Equal(1, promena);
                Assert.Equal("Nis", tekst.Text);
                Assert.Equal(3, combo.IdIzabranogPodatka);
            }
        }

        [Fact]
        public void WComboBoxAutocomplete_DodavanjeIUklanjanjeStavki()
        {
            var combo = new WComboBoxAutocomplete { DataSource = Gradovi() };
            using (var f = Prikazi(combo))
            {
                // AddItem without an id takes one more than the largest id, so Subotica gets 4. An
                // explicit id already in use (2) is refused with false. After Kragujevac is added
                // as 10, Zrenjanin gets 11.
                Assert.True(combo.AddItem("Subotica"));
                Assert.False(combo.AddItem("Kragujevac", 2));
                Assert.True(combo.AddItem("Kragujevac", 10));
                Assert.True(combo.AddItem("Zrenjanin"));
                Assert.Equal(new[] { 1, 2, 3, 4, 10, 11 }, combo.DataSource.Rows.Cast<DataRow>().Select(r => (int)r[0]));

                // Removal works by name, by id and by row position: Nis (id 3) and Kragujevac (id
                // 10) go, then position 0 drops Beograd, and the three remaining rows keep their
                // order.
                combo.RemoveItem("Nis");
                combo.RemoveItem(10);
                combo.RemoveItemAt(0);
                Assert.Equal("Novi Sad,Subotica,Zrenjanin", string.Join(",", combo.DataSource.Rows.Cast<DataRow>().Select(r => r[1])));

                // Setting IzabranPodatak to part of a name selects the matching row, here Subotica
                // with id 4. "Sad" is then added as 12, and setting exactly "Sad" selects it
                // rather than Novi Sad, which also contains the text.
                combo.IzabranPodatak = "sub";
                Assert.Equal(4, combo.IdIzabranogPodatka);
                Assert.True(combo.AddItem("Sad"));
                combo.IzabranPodatak = "Sad";
                Assert.Equal(12, combo.IdIzabranogPodatka);

                // set koji nema kolone id (int) i podatak (string) se ne prihvata
                var los = new DataTable();
                los.Columns.Add("podatak", typeof(string));
                los.Rows.Add("Beograd");
                combo.DataSource = los;
                // The rejected table leaves the control with an empty table of zero columns and no
                // selected text.
                Assert.Equal(0, combo.DataSource.Columns.Count);
                Assert.Equal("", combo.IzabranPodatak);
            }
        }

        #endregion

        #region WTextBoxBaseAllowNull

        [Fact]
        public void WTextBoxBaseAllowNull_DatumIBrojSaOpsegom()
        {
            var datum = new WTextBoxBaseAllowNull { Mask = WEditBox_Mask.Date };
            var broj = new WTextBoxBaseAllowNull { Mask = WEditBox_Mask.Numeric, DecimalPlaces = 2, DecMinValue = -10m, DecMaxValue = 100m };
            // Plain box that takes the focus, so that leaving the masked boxes triggers their
            // checks.
            var drugo = new TextBox();
            using (var f = Prikazi(datum, broj, drugo))
            {
                datum.DateValue = new DateTime(2024, 3, 15);
                Assert.Equal(new DateTime(2024, 3, 15), datum.DateValue);
                // mesec se kuca cifru po cifru: 1 pa 3 ne daje mesec 13, pa kucanje dana ne puca
                var kucaj = typeof(Control).GetMethod("OnKeyPress", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                datum.DateValue = new DateTime(2024, 1, 15);
                datum.SelectionStart = 0;
                // Starting from January 15, typing 1 then 3 at the start ends on month 10, not 13.
                // Then 2 typed at position 3 replaces the day's first digit, giving October 25, so
                // the asserted result puts the month first and the day at position 3.
                foreach (char c in "13") kucaj.Invoke(datum, new object[] { new KeyPressEventArgs(c) });
                datum.SelectionStart = 3;
                kucaj.Invoke(datum, new object[] { new KeyPressEventArgs('2') });
                Assert.Equal(new DateTime(2024, 10, 25), datum.DateValue);
                datum.Text = "";
                // Empty text means no date, so DateValue becomes null.
                Assert.Null(datum.DateValue);

                broj.DecValue = 12.345m;
                // With two decimal places, 12.345 is rounded to 12.35 both in the text and in
                // DecValue.
                Assert.Equal("12.35", broj.Text);
                Assert.Equal(12.35m, broj.DecValue);

                // pri izlasku iz polja vrednost van opsega se svodi na granicu
                broj.Focus();
                broj.Text = "250";
                drugo.Focus();
                // DoEvents lets the focus change and leave handling finish before DecValue is
                // read; 250 ends at the upper bound 100, and -99 below ends at -10.
                Application.DoEvents();
                Assert.Equal(100m, broj.DecValue);
                broj.Focus();
                broj.Text = "-99";
                drugo.Focus();
                Application.DoEvents();
                Assert.Equal(-10m, broj.DecValue);

                // prazno numericko polje je 0; iz polja sa neispravnim datumom se ne izlazi
                broj.Text = "";
                // Unlike the date box, which reads empty text as null, the numeric box reads it as
                // 0.
                Assert.Equal(0m, broj.DecValue);
                datum.Focus();
                datum.Text = "99.99.9999";
                drugo.Focus();
                Application.DoEvents();
                // Focus stays in datum after trying to leave with 99.99.9999, and that text gives
                // no date.
                Assert.True(datum.Focused);
                Assert.Null(datum.DateValue);

                // poruke prozora idu pretplatniku
                int poruka = 0;
                // The subscriber records the message id and returns true; the assertion below
                // expects OnWndProc to pass that true back.
                broj.ProccessMessage += (object s, ref Message m) => { poruka = m.Msg; return true; };
                // The message targets broj's own handle and carries the character '5'; only its id
                // is checked.
                var msg = Message.Create(broj.Handle, 0x0102, (IntPtr)'5', IntPtr.Zero);
                Assert.True(broj.OnWndProc(ref msg));
                Assert.Equal(0x0102, poruka);
            }
        }

        #endregion

        #region WMultiSelect

        [Fact]
        public void WMultiSelect_StavkeIzProcedureBiraKorisnik()
        {
            var ms = new WMultiSelect { pKojaSp = "sp_VratiMultiSelectStavke", pKojaSpTabela = "m_Artikal", ModelSifra = SifraModel.Sifra };
            using (var f = Prikazi(ms))
            {
                // Unchecking cbMultiSelect shows the grid and loads the glava table of dst from
                // pKojaSp for pKojaSpTabela, two rows here.
                ms.cbMultiSelect.Checked = false;
                var grid = ms.Controls.OfType<DataGrid>().Single();
                Assert.True(grid.Visible);
                var podaci = ms.dst.Tables["glava"];
                Assert.Equal(2, podaci.Rows.Count);
                Assert.Equal("Šećer kristal 1kg", podaci.Rows[0]["Naziv"]);

                // Checking ModelCheck cells builds WIzabranStavka from ids joined by "~^": row 1
                // alone gives "2", and adding row 0 gives "1~^2", so ids come out in ascending
                // order, not in click order.
                grid[1, ms.ModelCheck] = true;
                Assert.Equal("2", ms.WIzabranStavka);
                grid[0, ms.ModelCheck] = true;
                Assert.Equal("1~^2", ms.WIzabranStavka);
                // WDataSet holds only the checked rows, here both.
                Assert.Equal(2, ms.WDataSet.Tables["glava"].Rows.Count);

                using (var d = new Dijalozi())
                    ms.WOsvezi();
                // WOsvezi clears the selection and reloads the same two rows.
                Assert.Equal("", ms.WIzabranStavka);
                Assert.Equal(2, ms.dst.Tables["glava"].Rows.Count);

                // WReset restores the starting state: checkbox checked, nothing selected, WDataSet
                // null.
                ms.WReset();
                Assert.True(ms.cbMultiSelect.Checked);
                Assert.Equal("", ms.WIzabranStavka);
                Assert.Null(ms.WDataSet);

                // pParametar5 is static, so the finally puts "" back even if PrikazGrida throws;
                // with "1" the grid still loads the same two rows.
                Setuj.pParametar5 = "1";
                try { ms.PrikazGrida(); }
                finally { Setuj.pParametar5 = ""; }
                Assert.Equal(2, ms.dst.Tables["glava"].Rows.Count);
            }
        }

        [Fact]
        public void WMultiSelect_IzborIzDataSetaPozivaocaIGreske()
        {
            var ms = new WMultiSelect();
            using (var f = Prikazi(ms))
            {
                var greske = new System.Collections.Generic.List<int>();
                // Problems arrive as WGreska numbers: 1 with no procedure, 2 with a procedure but
                // no table, 3 with a procedure that does not exist. WReset between steps makes
                // each uncheck start from the initial state.
                ms.WGreska += (s, e) => greske.Add(e.BrGreska);

                ms.cbMultiSelect.Checked = false;
                Assert.Equal(1, greske.Last());
                ms.WReset();
                ms.pKojaSp = "sp_VratiMultiSelectStavke";
                ms.cbMultiSelect.Checked = false;
                Assert.Equal(2, greske.Last());
                ms.WReset();
                ms.pKojaSp = "sp_Nepostojeca";
                ms.pKojaSpTabela = "m_Artikal";
                ms.cbMultiSelect.Checked = false;
                Assert.Equal(3, greske.Last());

                // podaci pozivaoca: izabrane stavke
                var ds = new DataSet();
                var t = ds.Tables.Add("glava");
                t.Columns.Add("id", typeof(int));
                t.Columns.Add("Sifra", typeof(int));
                t.Columns.Add("Sifra_Alfa", typeof(string));
                t.Columns.Add("Naziv", typeof(string));
                t.Columns.Add("Izbor", typeof(bool));
                t.Rows.Add(7, 70, "A", "Prvi", false);
                t.Rows.Add(5, 50, "B", "Drugi", true);
                t.Rows.Add(3, 30, "C", "Treci", true);
                // Assigning dst directly builds the selection from rows whose Izbor is true. Ids 5
                // and 3 give "3~^5", sorted although 5 comes first in the table, while WDataSet
                // keeps the selected rows in table order, Drugi then Treci.
                ms.dst = ds;
                Assert.Equal("3~^5", ms.WIzabranStavka);
                Assert.Equal(new[] { "Drugi", "Treci" }, ms.WDataSet.Tables["glava"].Rows.Cast<DataRow>().Select(r => (string)r["Naziv"]));
            }
        }

        #endregion

        #region WStaticItems

        [Fact]
        public void WStaticItems_StavkeIzProcedureIIzbor()
        {
            var st = new WStaticItems { StaticTableID = 645, TextID = "0" };
            using (var f = Prikazi(st))
            {
                // The inner ComboBox and Label are found through Dijalozi.Svi; Single requires
                // exactly one of each.
                var combo = Dijalozi.Svi(st).OfType<ComboBox>().Single();
                Assert.Equal(new[] { "Opšta stopa 20%", "Posebna stopa 10%", "Oslobođeno poreza" }, combo.Items.Cast<string>());
                // After loading, StaticItemID belongs to the first item, since index 1 later gives
                // 64502; Par and Par2 are asserted with it, and the label shows the table's title.
                Assert.Equal(64501, st.StaticItemID);
                Assert.Equal("20", st.Par);
                Assert.Equal("20%", st.Par2);
                Assert.Equal("Poreske stope", Dijalozi.Svi(st).OfType<Label>().Single().Text);

                int izabran = -1;
                st.WSelectionChangeCommitted += (s, e) => izabran = e.SelectedIndex;
                // Setting SelectedIndex from code is enough for WSelectionChangeCommitted to
                // report index 1, and StaticItemID and StaticItem follow it.
                combo.SelectedIndex = 1;
                Assert.Equal(1, izabran);
                Assert.Equal(64502, st.StaticItemID);
                Assert.Equal("Posebna stopa 10%", st.StaticItem);

                st.StaticTableID = 647;
                // Changing StaticTableID and calling zzReload refills the same inner ComboBox with
                // the two items of table 647; dataSet1 holds their rows, including Opis_Stavke.
                st.zzReload();
                Assert.Equal(new[] { "Sa PDV-om", "Bez PDV-a" }, combo.Items.Cast<string>());
                Assert.Equal(64701, st.StaticItemID);
                Assert.Equal("obračunat PDV", st.dataSet1.Tables[0].Rows[0]["Opis_Stavke"]);
            }
        }

        [Fact]
        public void WStaticItems_NepostojecaTabelaDajeGresku()
        {
            var st = new WStaticItems { StaticTableID = 645 };
            using (var f = Prikazi(st))
            using (var d = new Dijalozi(dugme: "OK"))
            {
                st.StaticTableID = 999;
                // For table 999, zzReload throws IndexOutOfRangeException after one message is
                // collected whose text joins "Greška: " with message "2".
                Assert.Throws<IndexOutOfRangeException>(() => st.zzReload());
                Assert.Equal(new[] { "Greška: " + BazneFunkcije.dajTextPoruke("2") }, d.Poruke);

                // kontrola cija tabela nema stavki se ipak ucitava do kraja
                var prazna = new WStaticItems { StaticTableID = 999 };
                using (Prikazi(prazna))
                    Assert.Equal(ComboBoxStyle.DropDownList, Dijalozi.Svi(prazna).OfType<ComboBox>().Single().DropDownStyle);
                // Loading prazna adds the second message, still collected by d.
                Assert.Equal(2, d.Poruke.Count);
            }
        }

        #endregion

        #region WConsult, WConsult_Edit

        static WConsult Konsult(bool obavezan = false)
        {
            // Reads m_Artikal through sp_VratiKonsultPodatak; Required comes from obavezan and is
            // off by default.
            return new WConsult { SPGetData = "sp_VratiKonsultPodatak", Table = "m_Artikal", ParameterID = "4", BwsForm = "BwsPartner", Required = obavezan };
        }

        // Forma za izbor: korisnik dvoklikom bira red sa datom sifrom.
        static void IzaberiRed(Form forma, string sifra)
        {
            var grid = Dijalozi.Svi(forma).OfType<DataGridView>().Single();
            // First throws when no row has that Sifra, which fails the test.
            var red = grid.Rows.Cast<DataGridViewRow>().First(r => r.Cells["Sifra"].Value.ToString() == sifra);
            // CurrentCell is set first so that the current row matches the row index passed to the
            // protected OnCellDoubleClick, which is raised through reflection.
            grid.CurrentCell = red.Cells[0];
            typeof(DataGridView).GetMethod("OnCellDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(grid, new object[] { new DataGridViewCellEventArgs(0, red.Index) });
        }

        [Fact]
        public void WConsult_SifraDonosiNazivIListaBiraPartnera()
        {
            var k = Konsult();
            using (var f = Prikazi(k))
            {
                WConsultEventArgs popunjen = null, posleListe = null;
                int preListe = 0;
                k.PoslePopunjavanjaPodataka += (s, e) => popunjen = e;
                // Unchecked means not "sve", so a code can be typed into wEditBox1.
                k.wCheckBox1.Checked = false;

                // Validating code 1001 fills Naziv, id 1, pKolonaCetiri and ImaPodataka, and
                // PoslePopunjavanjaPodataka carries the same name.
                k.wEditBox1.Text = "1001";
                Assert.True(f.ValidateChildren());
                Assert.Equal("Šećer kristal 1kg", k.Naziv);
                Assert.Equal(1, k.IDIzabranogPodatka);
                Assert.Equal("ŠEĆ-1", k.pKolonaCetiri);
                Assert.True(k.ImaPodataka);
                Assert.Equal("Šećer kristal 1kg", popunjen.NazivPodatka);

                k.Table = "m_Partner";
                k.PreListClicked += (s, e) => preListe++;
                k.PosleListClicked += (s, e) => posleListe = e;
                // After Table switches to m_Partner, the list button raises PreListClicked once,
                // the Na action double-clicks row 502 in FormaZaIzbor, and PosleListClicked
                // reports Valdavan a.d. with id 2.
                using (var d = new Dijalozi().Na("FormaZaIzbor", forma => IzaberiRed(forma, "502")))
                    k.wButton1.PerformClick();
                Assert.Equal(1, preListe);
                Assert.Equal("502", k.Sifra);
                Assert.Equal("Valdavan a.d.", k.Naziv);
                Assert.Equal(2, k.IDIzabranogPodatka);
                Assert.Equal("Valdavan a.d.", posleListe.NazivPodatka);
            }
        }

        [Fact]
        public void WConsult_PraznaNepoznataINeispravnaSifra()
        {
            var k = Konsult(obavezan: true);
            using (var f = Prikazi(k))
            using (var d = new Dijalozi(dugme: "OK"))
            {
                k.wCheckBox1.Checked = false;

                // With Required on, unknown code 9999 fails validation and clears Sifra, Naziv and
                // ImaPodataka, leaving id 0; the non-numeric "abc" fails in the same way.
                k.wEditBox1.Text = "9999";
                Assert.False(f.ValidateChildren());
                Assert.Equal("", k.Sifra);
                Assert.Equal("", k.Naziv);
                Assert.False(k.ImaPodataka);
                Assert.Equal(0, k.IDIzabranogPodatka);

                k.wEditBox1.Text = "abc";
                Assert.False(f.ValidateChildren());
                Assert.Equal("", k.Sifra);

                k.Required = false;
                k.wEditBox1.Text = "";
                // With Required off, an empty code passes and Naziv stays empty.
                Assert.True(f.ValidateChildren());
                Assert.Equal("", k.Naziv);

                // "sve" (cekirano): sifra 0, id -1
                k.wCheckBox1.Checked = true;
                Assert.Equal("0", k.Sifra);
                Assert.Equal(-1, k.IDIzabranogPodatka);

                // odustajanje pre liste: forma za izbor se ne otvara
                k.wCheckBox1.Checked = false;
                k.PreListClicked += (s, e) => e.Cancel = true;
                k.wButton1.PerformClick();

                // By this point exactly two messages were collected, and the second contains
                // message "3954".
                Assert.Equal(2, d.Poruke.Count);
                Assert.Contains(BazneFunkcije.dajTextPoruke("3954"), d.Poruke[1]);

                // procedura koja ne postoji ne ostavlja otvorenu konekciju: sledeca sifra donosi naziv
                k.SPGetData = "sp_Nepostojeca";
                k.wEditBox1.Text = "1001";
                // This validation's result is not asserted; only the following lookup through the
                // real procedure is.
                f.ValidateChildren();
                k.SPGetData = "sp_VratiKonsultPodatak";
                k.wEditBox1.Text = "1001";
                Assert.True(f.ValidateChildren());
                Assert.Equal("Šećer kristal 1kg", k.Naziv);
            }
        }

        [Fact]
        public void WConsult_Edit_SifraDonosiNazivIListaBiraPartnera()
        {
            // The same lookup with Required on: code 501 brings Norreto kuća d.o.o. with id 1.
            var k = new WConsult_Edit { SPGetData = "sp_VratiKonsultPodatak", Table = "m_Partner", ParameterID = "4", BwsForm = "BwsPartnerFkSt8_F", Required = true };
            using (var f = Prikazi(k))
            {
                WConsultEventArgs posleListe = null;
                k.wCheckBox1.Checked = false;

                k.wEditBox1.Text = "501";
                Assert.True(f.ValidateChildren());
                Assert.Equal("Norreto kuća d.o.o.", k.Naziv);
                Assert.Equal(1, k.IDIzabranogPodatka);

                k.PosleListClicked += (s, e) => posleListe = e;
                using (var d = new Dijalozi().Na("FormaZaIzbor", forma => IzaberiRed(forma, "502")))
                    k.wButton1.PerformClick();
                Assert.Equal("Valdavan a.d.", k.Naziv);
                Assert.Equal("502", posleListe.SifraPodatka);

                using (var d = new Dijalozi(dugme: "OK"))
                {
                    k.wEditBox1.Text = "777";
                    // Unknown 777 fails validation, clears Naziv and yields exactly one message in
                    // this scope.
                    Assert.False(f.ValidateChildren());
                    Assert.Equal("", k.Naziv);
                    Assert.Single(d.Poruke);
                }
            }
        }

        #endregion

        #region PitalicaFileDialog, IzborModela

        [Fact]
        public void PitalicaFileDialog_IzborModelaIFajla()
        {
            string fajl = Path.Combine(Folder, "model.xls");
            // Cleared first so the assertions cannot pass on a value left behind by another test.
            Setuj.xPomocnaPromenljiva = null;
            DialogResult rezultat;
            // Two actions are queued for PitalicaFileDialog, clicking "..." and then "Samo
            // artikli"; the path given to Dijalozi ends up in both static fields, and the second
            // button returns No.
            using (var d = new Dijalozi(fajl)
                .Na("PitalicaFileDialog", f => Dijalozi.Klikni(f, "..."))
                .Na("PitalicaFileDialog", f => Dijalozi.Klikni(f, "Samo artikli")))
                rezultat = PitalicaFileDialog.PrikaziDialog("Kategorije", "Samo artikli", "sablon.xls");
            Assert.Equal(DialogResult.No, rezultat);
            Assert.Equal(fajl, Setuj.xPomocnaPromenljiva);
            Assert.Equal(fajl, Setuj.xPomocnaPromenljiva2);
        }

        [Fact]
        public void PitalicaFileDialog_FajlKojiNijeXlsSeOdbija()
        {
            // A .txt path is refused with the format message as the last one collected,
            // "Kategorije" returns Yes, and xPomocnaPromenljiva is left as the template name
            // sablon.xls.
            using (var d = new Dijalozi(Path.Combine(Folder, "model.txt"), "OK")
                .Na("PitalicaFileDialog", f => Dijalozi.Klikni(f, "..."))
                .Na("PitalicaFileDialog", f => Dijalozi.Klikni(f, "Kategorije")))
            {
                Assert.Equal(DialogResult.Yes, PitalicaFileDialog.PrikaziDialog("Kategorije", "Samo artikli", "sablon.xls"));
                Assert.Contains("Naziv nije u korektnom formatu.", d.Poruke.Last());
            }
            Assert.Equal("sablon.xls", Setuj.xPomocnaPromenljiva);
        }

        /// <summary>
        /// Models as NazivModela and Template pairs, the two columns IzborModela reads back as
        /// Naziv and Model.
        /// </summary>
        static DataTable Modeli()
        {
            var dt = new DataTable();
            dt.Columns.Add("NazivModela", typeof(string));
            dt.Columns.Add("Template", typeof(string));
            dt.Rows.Add("Faktura", "Faktura.xlsx");
            dt.Rows.Add("Otpremnica", "Otpremnica.xlsx");
            return dt;
        }

        [Fact]
        public void IzborModela_KorisnikBiraModel()
        {
            var izbor = new IzborModela(Modeli());
            // Generisi, Model and Naziv are read after the using block disposes the form; the
            // assertions rely on them staying readable then.
            using (izbor)
            using (new Dijalozi().Na("IzborModela", f =>
            {
                // Picking index 1 and clicking "Generiši excel" sets Generisi and returns
                // Otpremnica's template and name.
                Dijalozi.Svi(f).OfType<ListBox>().Single().SelectedIndex = 1;
                Dijalozi.Klikni(f, "Generiši excel");
            }))
                izbor.ShowDialog();
            Assert.True(izbor.Generisi);
            Assert.Equal("Otpremnica.xlsx", izbor.Model);
            Assert.Equal("Otpremnica", izbor.Naziv);
        }

        [Fact]
        public void IzborModela_NazadNeGenerise()
        {
            var izbor = new IzborModela(Modeli());
            using (izbor)
            using (new Dijalozi().Na("IzborModela", f => Dijalozi.Klikni(f, "Nazad >>")))
                izbor.ShowDialog();
            Assert.False(izbor.Generisi);
            Assert.Equal("", izbor.Model);
        }

        #endregion
    }
}
