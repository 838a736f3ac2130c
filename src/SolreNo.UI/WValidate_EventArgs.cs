using System;

namespace SolreNo.UI
{
    /// <summary>
    /// Argumenti dogadjaja WValidate_EventHandler (provera kontejnera).
    /// </summary>
    public class WValidate_EventArgs : EventArgs
    {
    }
}
