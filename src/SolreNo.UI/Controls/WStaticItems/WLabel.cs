namespace SolreNo.UI.Controls.WStaticItems
{
    /// <summary>
    /// SolreNo.UI.Controls.WLabel pod imenom koje koristi dizajner WStaticItems.
    /// </summary>
    public class WLabel : SolreNo.UI.Controls.WLabel
    {
    }
}
