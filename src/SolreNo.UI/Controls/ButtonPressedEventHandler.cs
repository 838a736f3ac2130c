/*
 * Delegate signature for button-press handlers, taking a sender and plain EventArgs.
 */
using System;

namespace SolreNo.UI.Controls
{
    public delegate void ButtonPressedEventHandler(object sender, System.EventArgs e);
}
