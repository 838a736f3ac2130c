/*
 * Edit box masks with explicit values 0, 1 and 3, leaving value 2 unnamed.
 */
namespace SolreNo.UI.Controls
{
    public enum WEditBox_Mask
    {
        Text = 0,
        Numeric = 1,
        Date = 3
    }
}
