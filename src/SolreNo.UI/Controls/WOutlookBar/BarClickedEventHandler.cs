/*
 * Delegate for bar clicks, passing the sender and a BarClicked_EventArgs.
 */
namespace SolreNo.UI.Controls.WOutlookBar
{
	public delegate void BarClickedEventHandler(object sender, BarClicked_EventArgs  e);

}
