using System;

namespace SolreNo.UI.Controls.WPrintButtons
{
    /// <summary>
    /// Podaci o operativnom sistemu.
    /// </summary>
    public static class DisplayInfoOS
    {
        public static bool Is64BitOperatingSystem
        {
            get { return Environment.Is64BitOperatingSystem; }
        }
    }
}
