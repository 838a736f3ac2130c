using System.Data;
using SolreNo.UI;
using Xunit;

namespace SolreNo.UI.Tests
{
    public class KontroleTestovi
    {
        [Fact]
        public void WComboBoxAutocomplete_BiraStavkuIzDataSourcea()
        {
            var dt = new DataTable();
            dt.Columns.Add("id", typeof(int));
            dt.Columns.Add("podatak", typeof(string));
            dt.Rows.Add(1, "Beograd");
            dt.Rows.Add(2, "Novi Sad");
            dt.Rows.Add(3, "Nis");

            using (var combo = new WComboBoxAutocomplete())
            {
                combo.DataSource = dt;
                combo.IdIzabranogPodatka = 2;
                Assert.Equal("Novi Sad", combo.IzabranPodatak);
                Assert.Equal(1, combo.SelectedIndex);
                Assert.True(combo.AddItem("Subotica"));
                Assert.Equal(4, combo.DataSource.Rows.Count);
            }
        }
    }
}
