/*
 * Handler takes a Windows Forms Message by ref, so it may alter it, and returns a bool.
 */
using System.Windows.Forms;

namespace SolreNo.UI.Controls
{
    public delegate bool WMessage_EventHandler(object sender, ref Message m);
}
