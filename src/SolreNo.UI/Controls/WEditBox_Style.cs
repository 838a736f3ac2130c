/*
 * Edit box border look, Fixed3D or Flat, with Fixed3D as the default zero.
 */
namespace SolreNo.UI.Controls
{
    public enum WEditBox_Style
    {
        Fixed3D,
        Flat
    }
}
