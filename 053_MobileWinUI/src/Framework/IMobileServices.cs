/*
 * The set of console functions that mobile tree nodes, converters and settings pages call. It
 * covers access to the mobile web service, message boxes and device action dialogs, locale-aware
 * formatting, rights checks, window refresh, inventory display, licensing queries, and mapping a
 * console menu event to the selected nodes.
 */
using System;
using System.Windows.Forms;

using CyviVia.ManagementSuite.WinConsole;

using Mobile.Public;
using Commands.Public;

namespace Mobile.WinUI.Framework
{
    public interface IMobileServices
    {
        IMobileWebService GetMobileWSInstance();

        /// <summary>
        /// Returns the button the user pressed. Delete flows act only on DialogResult.Yes.
        /// </summary>
        DialogResult MessageBox(string text, MessageBoxButtons buttons, MessageBoxIcon icon);

        DialogResult ShowCancelWipeDialog(Mobile.Public.DeviceUIData[] devices);
        DialogResult ShowWipeDialog(Mobile.Public.DeviceUIData[] devices);
        DialogResult ShowActionDialog(Mobile.Public.DeviceUIData[] devices);

        /// <summary>
        /// Turns a resource id into display text. Nodes use it for names, column values, menu
        /// labels and format strings.
        /// </summary>
        string GetLocalizedString(string resourceId);
        string GetLocalizedDateTime(DateTime dateTime);
        string GetLocalizedTimeSpan(TimeSpan timeSpan);
        string GetLocalizedOS(Mobile.Public.Device.OperatingSystems os);
        string GetLocalizedType(Mobile.Public.Device.Types type);
        string GetLocalizedServerType(Mobile.Public.ServerTypes serverType);
        string GetLocalizedFailedValue(CommandState state, bool failed);
        string GetLocalizedWipeState(Mobile.Public.DeviceWipeState wipeState);

        bool RightCheckWipeDevice();
        bool RightCheckViewPlugin();
        /// <summary>
        /// Nodes call this both to show the Delete menu item and to answer DeleteSupported.
        /// </summary>
        bool RightCheckEditSettings();
        bool RightCheckDeleteDevice();
        bool RightCheckDeletePolicyAssociation();

        void DisplayInventoryForComputer(int computerIdn);
        void RefreshWindow();
        void RefreshMobilePoliciesWindow();
        string GetCoreName();

        bool IsEvritraLicensed();
        bool IsMDMLicensed();

        /// <summary>
        /// Resolves the nodes selected when a console menu event fired. Menu handlers delete only
        /// when the array is not empty.
        /// </summary>
        IMobileTreeListNode[] GetTreeNodes(WinconsoleEventArgs wcEventArgs);
    }
}
