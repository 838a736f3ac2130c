/*
 * Side choice with Left set to 1 and Right to 2, so zero matches neither member.
 */
namespace SolreNo.UI.Controls
{
    public enum LeftRight
    {
        Left = 1,
        Right = 2
    }
}
