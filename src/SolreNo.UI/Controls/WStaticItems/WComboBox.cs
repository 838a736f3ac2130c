namespace SolreNo.UI.Controls.WStaticItems
{
    /// <summary>
    /// SolreNo.UI.Controls.WComboBox pod imenom koje koristi dizajner WStaticItems.
    /// </summary>
    public class WComboBox : SolreNo.UI.Controls.WComboBox
    {
    }
}
