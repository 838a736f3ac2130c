/*
 * Delegate for selection changes, passing the sender and a WComboSelChanged_EventArgs.
 */
namespace SolreNo.UI.Controls
{
    public delegate void SelectionChangedHandler(object sender, WComboSelChanged_EventArgs e);
}
