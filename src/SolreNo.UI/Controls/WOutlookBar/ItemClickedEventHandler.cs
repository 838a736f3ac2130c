/*
 * Delegate for item clicks, passing the sender and an ItemClicked_EventArgs.
 */
namespace SolreNo.UI.Controls.WOutlookBar
{
	public delegate void ItemClickedEventHandler (object sender, ItemClicked_EventArgs  e);

}
