/*
 * Flags enum in which Text3D is zero, meaning no bit is set, and Shadow is bit 1.
 */
using System;

namespace SolreNo.UI.Controls
{
    [Flags]
    public enum TextStyle
    {
        Text3D = 0,
        Shadow = 1
    }
}
