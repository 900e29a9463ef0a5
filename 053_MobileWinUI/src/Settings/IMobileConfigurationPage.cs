/*
 * A page in the mobile settings dialog, which may contain child pages shown as a tree. A page gets
 * its services through Initialize and loads its data in SetupData, where it receives a handler for
 * reporting unsaved changes. The dialog then calls OnSave, OnCancel or OnTest. Dirty and DataSetup
 * tell the dialog whether the page has unsaved changes and whether its data has been loaded.
 */
using System;
using System.Windows.Forms;

using CyviVia.ManagementSuite.WinConsole;

using Mobile.WinUI.Framework;

namespace Mobile.WinUI.Settings
{
    public interface IMobileConfigurationPage
    {
        void Initialize(IMobileServices mobileServices);

        void SetupData(Settings.Configure_Dialog.DirtyHandler dirtyHandler);

        IMobileConfigurationPage[] GetChildPages();

        TreeNode Node { get; }

        int GetChildPagesCount();

        String DisplayName { get; }

        Boolean Dirty { get; }

        Boolean DataSetup { get; }

        void OnSave();
        void OnCancel();
        bool OnTest();
    }
}
