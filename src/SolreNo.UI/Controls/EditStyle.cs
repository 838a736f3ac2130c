/*
 * Three edit modes a control can take: read-only, selectable or editable.
 */
namespace SolreNo.UI.Controls
{
    public enum EditStyle
    {
        ReadOnly,
        Selectable,
        Editable
    }
}
