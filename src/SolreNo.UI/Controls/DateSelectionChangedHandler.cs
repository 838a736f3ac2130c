/*
 * Delegate for date-selection changes, passing the sender and a WDateChanged_EventArgs.
 */
namespace SolreNo.UI.Controls
{
    public delegate void DateSelectionChangedHandler(object sender, WDateChanged_EventArgs e);
}
