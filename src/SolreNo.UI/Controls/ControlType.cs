/*
 * Internal enum naming four control kinds: edit, button, label and picture box.
 */
namespace SolreNo.UI.Controls
{
    internal enum ControlType
    {
        Edit,
        Button,
        Label,
        PictureBox
    }
}
