/*
 * Delegate for view-style changes, passing the sender and a ViewStyle_EventArgs.
 */
namespace SolreNo.UI
{
    public delegate void ViewStyleChangedEventHandler(object sender, ViewStyle_EventArgs e);
}
