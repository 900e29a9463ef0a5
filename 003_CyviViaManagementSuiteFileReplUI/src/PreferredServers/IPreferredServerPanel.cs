/*
 * Declares the editing flag and error message that preferred server panels expose; both are
 * read-write for implementers and callers.
 */
namespace CyviVia.ManagementSuite.FileReplUI.PreferredServers
{
    /// <summary>
    /// Provides an interface for notifying consumers about specific
    /// details about the underlying object and the status of certain
    /// properties as an implementation of ISelectedPanelChange.
    /// </summary>
    public interface IPreferredServerPanel
    {
        bool IsEditing { get; set; }

        string ErrorMessage { get; set; }
    }
}
