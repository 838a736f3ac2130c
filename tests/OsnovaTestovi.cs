/*
 * Checks the base helpers: text and configuration lookup by id, lenient conversions, deep cloning
 * of grid column data and the Yes/No question.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BazneKlase;
using BibliotekaKlasa;
using Europos.Windows.Controls.HubieDialogs;
using Xunit;

namespace SolreNo.UI.Tests
{
    // Osnova na kojoj stoje poslovi: tekstovi i konfiguracija po id-u, konverzije, kopije i dijalog Da/Ne.
    public class OsnovaTestovi
    {
        [Fact]
        public void TekstoviIKonfiguracijaPoIdu()
        {
            Assert.Equal("Da li želite da otvorite exportovani dokument?", BazneFunkcije.dajTextPoruke("6915"));
            Assert.Equal(104, BazneFunkcije.GetStaticneStavkeKonfiguracijaPodatakInt(1642));
            // Unknown ids are expected to give an empty string and 0 rather than throw.
            Assert.Equal("", BazneFunkcije.dajTextPoruke("999999"));
            Assert.Equal(0, BazneFunkcije.GetStaticneStavkeKonfiguracijaPodatakInt(999999));
        }

        [Fact]
        public void KonverzijeDajuPodrazumevanoZaDbNullIPrazno()
        {
            // DBNull, null and unparsable text all convert to 0, so database values need no check
            // before conversion.
            Assert.Equal(0, DBNull.Value.AspToInt32());
            Assert.Equal(0m, ((object)null).AspToDecimal());
            Assert.Equal(12, "12".AspToInt32());
            Assert.Equal(3.5m, AspExt.AspToDecimal("3.5"));
            Assert.Equal(0, "abc".AspToInt32());
            // ToString keeps the text in the current culture's decimal format; a lone "-" is
            // expected to give 0.
            Assert.Equal(1.5m, SolreNo.UI.Controls.Core.ConvertToDeciaml(1.5m.ToString()));
            Assert.Equal(0m, SolreNo.UI.Controls.Core.ConvertToDeciaml("-"));
        }

        [Fact]
        public void DeepCloneJeNezavisnaKopija()
        {
            var grid = new DataGridView();
            grid.Columns.Add("Naziv", "Naziv");
            var original = new List<EpH_DGV_Columns_Data> { new EpH_DGV_Columns_Data(grid.Columns[0]) };
            var kopija = original.EpH_DeepClone();
            // Changing the copy must leave the original header unchanged, which shows the items
            // were copied and not shared.
            kopija[0].COLUMN_HEADER_TEXT = "Promenjeno";
            Assert.Equal("Naziv", original[0].COLUMN_HEADER_TEXT);
        }

        [Fact]
        public void OdgovorDaNeStizeDoPozivaoca()
        {
            // Each block sets a different answer through Dijalozi's second argument, and the
            // returned DialogResult must match it.
            using (var d = new Dijalozi(null, "No"))
                Assert.Equal(DialogResult.No, PorukaDlg.PrikaziDialogPitanjeDaNe("Nastaviti?"));
            using (var d = new Dijalozi(null, "Yes"))
                Assert.Equal(DialogResult.Yes, PorukaDlg.PrikaziDialogPitanjeDaNe("Nastaviti?"));
        }
    }
}
