/*
 * Three SifraModel choices, Sifra, Sifra_Alfa and Stara_Sifra, numbered from zero.
 */
namespace SolreNo.UI.Controls
{
    public enum SifraModel
    {
        Sifra,
        Sifra_Alfa,
        Stara_Sifra
    }
}
