/*
 * Declares one navigation method that takes three strings: XAP file, UI class and parameters.
 */
namespace CyviVia.ManagementSuite.Controls.Interfaces
{
    /// <summary>
    /// Interface for Navigation.
    /// </summary>
    public interface INavigationControl
    {
        void NavigateToTab(string sXapFile, string sUIClass, string sParams);
    }
}
