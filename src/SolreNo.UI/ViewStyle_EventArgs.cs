using System;

namespace SolreNo.UI
{
    /// <summary>
    /// Argumenti dogadjaja ViewStyleChangedEventHandler (promena izgleda kontejnera).
    /// </summary>
    public class ViewStyle_EventArgs : EventArgs
    {
    }
}
