/*
 * Delegate for WMultiSelectGreskaEventArgs events, carrying the sender with the arguments.
 */
namespace SolreNo.UI.Controls.WConsult
{
	public delegate void WMultiSelectGreskaEventHandler(object sender, WMultiSelectGreskaEventArgs e);
}
