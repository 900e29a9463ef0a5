/*
 * Doubles every ampersand so Windows Forms labels show it literally instead of as a mnemonic
 * prefix.
 */
using System;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI
{
    /// <summary>
    /// Summary description for WindowsText.
    /// </summary>
    public class WindowsText
    {
        internal static string EscapeWindowsText(string text)
        {
            return text.Replace("&","&&");
        }
    }
}
