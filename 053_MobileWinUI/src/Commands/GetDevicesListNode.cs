/*
 * Shows one device-discovery command as a leaf row in the command history list. It supplies
 * localized column text and typed sort keys, and adds context-menu actions to view the command's
 * log or delete it. The constructor only stores the command data, and Initialize must provide the
 * services before any member that reads text or rights. ShowLog and the static HandleDelete take
 * the services and a guid selector as arguments, so other node types can reuse them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Mobile.Public;
using Mobile.WinUI.Framework;

using CyviVia.ManagementSuite.WinConsole;

namespace Mobile.WinUI.Commands
{
    public class GetDevicesListNode : IMobileSortedTreeListNode
    {
        /// <summary>
        /// Set once by the constructor. Every column, menu and delete path reads the command's
        /// fields through CommonData.
        /// </summary>
        private GetDevicesUIData _data;
        /// <summary>
        /// Stays null until Initialize runs. Name, GetColumnData, the menu and the delete paths all
        /// dereference it.
        /// </summary>
        private IMobileServices _services;

        public bool SortChildren
        {
            get { return true; }
        }

        public GetDevicesListNode(GetDevicesUIData data)
        {
            _data = data;
        }

        public void Initialize(IMobileServices mobileServices)
        {
            _services = mobileServices;
        }

        public string Name
        {
            get { return _services.GetLocalizedString("TreeNode_CommandHistory"); }
        }

        public int ImageIndex
        {
            // Fixed index 1 into the console's image list, used for both the normal and the
            // selected state.
            get { return 1; }
        }

        public int SelectedImageIndex
        {
            get { return this.ImageIndex; }
        }

        public bool ShowChildrenInTree
        {
            get { return true; }
        }

        public bool CanSearch
        {
            get { return false; }
        }

        public IEnumerable<IMobileTreeListNode> GetChildNodes()
        {
            // A discovery command has no children. A new empty list is returned on each call.
            return new List<IMobileTreeListNode>();
        }

        /// <summary>
        /// The column set is declared once for the list, not per row. Each column is added with
        /// width 100.
        /// </summary>
        public static void AddDefaultColumns(AddColumnDelegate addColumnDelegate)
        {
            String[] columnsToAdd = 
            {
                "Column_DateCreated",
                "Column_DateFinished",
                "Column_Status",
                "Column_ServerType",
                "Column_NumberDevicesDiscovered",
                "Column_CommandOwner",
                "Column_StatusDetails",
                "Column_LogData",
            };
            DefaultColumnSizes.AddColumns(addColumnDelegate, 100, columnsToAdd);
        }

        /// <summary>
        /// Each value is keyed by the same resource id used as the column key in AddDefaultColumns.
        /// Dates, server type and status are formatted by the services so they follow the console's
        /// locale.
        /// </summary>
        public void GetColumnData(AddColumnDataDelegate addColumnDataDelegate)
        {
            addColumnDataDelegate("Column_DateCreated", _services.GetLocalizedDateTime(_data.CommonData.DateCommandCreated));
            addColumnDataDelegate("Column_DateFinished", _services.GetLocalizedDateTime(_data.CommonData.DateCommandFinished));
            addColumnDataDelegate("Column_ServerType", _services.GetLocalizedServerType(_data.CommonData.ServerType));
            addColumnDataDelegate("Column_NumberDevicesDiscovered", _data.NumberDevicesDiscovered.ToString());
            addColumnDataDelegate("Column_CommandOwner", _data.CommonData.CommandOwner);
            // The status text comes from both the command state and the Failed flag together.
            addColumnDataDelegate("Column_Status", _services.GetLocalizedFailedValue(_data.CommonData.CommandState, _data.CommonData.Failed));
            // StringData holds the resource id of a format string and its parameters. For example,
            // a localized format "Found {0}" with parameters { 3 } gives "Found 3". With no
            // StringData, the column still gets an empty string, so the cell is always filled.
            if (_data.CommonData.StringData != null)
            {
                String messageText = _services.GetLocalizedString(_data.CommonData.StringData.ResxIdFormat);
                addColumnDataDelegate("Column_StatusDetails",
                    String.Format(messageText, _data.CommonData.StringData.ResxIdFormatParameters));
            }
            else
            {
                addColumnDataDelegate("Column_StatusDetails", "");
            }
            // Shows Yes or No, using the same check that decides whether the row has log data.
            if (_data.CommonData.HasAnyLogData())
            {
                addColumnDataDelegate("Column_LogData", _services.GetLocalizedString("Value_Yes"));
            }
            else
            {
                addColumnDataDelegate("Column_LogData", _services.GetLocalizedString("Value_No"));
            }
        }

        /// <summary>
        /// Replaces the display strings with raw DateTime and int values for these columns, so
        /// sorting is by time and by number. As text, "10" would sort before "9".
        /// </summary>
        public void EditColumnSortData(Hashtable columnSortData)
        {
            columnSortData["Column_DateCreated"] = _data.CommonData.DateCommandCreated;
            columnSortData["Column_DateFinished"] = _data.CommonData.DateCommandFinished;
            columnSortData["Column_NumberDevicesDiscovered"] = _data.NumberDevicesDiscovered;
        }

        /// <summary>
        /// Left empty because this list's columns come from the static AddDefaultColumns.
        /// </summary>
        public void GetColumns(AddColumnDelegate addColumnDelegate)
        {
        }

        /// <summary>
        /// Writes the exception text, then the server log, into a new temporary file, each under a
        /// localized heading, and opens the file in Notepad. The web service is asked for log data
        /// only when hasLogData is true. With neither, the file is empty. The temp file is left
        /// behind after Notepad opens it.
        /// </summary>
        public static void ShowLog(IMobileServices services, string guid, bool hasLogData, string exceptionData)
        {
            ProcessStartInfo processStartInfo = new ProcessStartInfo();
            String logFileToLaunch = Path.GetTempFileName();

            // Write the logdata to the log file.
            StreamWriter logStream = File.CreateText(logFileToLaunch);
            if (!String.IsNullOrEmpty(exceptionData))
            {
                logStream.WriteLine("{0}", services.GetLocalizedString("LogFile_ExceptionData"));
                logStream.Write(exceptionData);
                logStream.Write(logStream.NewLine);
            }
            if (hasLogData)
            {
                string logData = services.GetMobileWSInstance().GetLogData(guid);
                logStream.WriteLine("{0}", services.GetLocalizedString("LogFile_LogData"));
                logStream.Write(logData);
                logStream.Write(logStream.NewLine);
            }
            // Closing flushes the writer, so the whole log is on disk before Notepad reads the
            // file.
            logStream.Close();
            processStartInfo.FileName = "notepad.exe";
            // The path is quoted so a temp folder with spaces still reaches Notepad as one
            // argument.
            processStartInfo.Arguments = String.Format("\"{0}\"", logFileToLaunch);
            processStartInfo.UseShellExecute = true;

            Process.Start(processStartInfo);
        }

        public void HandleViewLog(Object sender, EventArgs eventArgs)
        {
            GetDevicesListNode.ShowLog(_services, _data.CommonData.CommandGuid, _data.CommonData.HasLogData, _data.CommonData.ExceptionString);
        }

        public void GetContextMenuItems(WinConsoleContextMenu menu)
        {
            // View Log is offered only when at least one of ShowLog's two sections would have
            // content.
            if (!String.IsNullOrEmpty(_data.CommonData.ExceptionString)
                || _data.CommonData.HasLogData)
            {
                menu.Add("@" + _services.GetLocalizedString("ContextMenu_ViewLog"),
                    new EventHandler(HandleViewLog), true, true, false);
            }
            // Delete depends on the same edit-settings right that DeleteSupported reports.
            if (_services.RightCheckEditSettings())
            {
                menu.Add("@" + _services.GetLocalizedString("ContextMenu_Delete"),
                    new EventHandler(this.HandleDelete), true, true, false);
            }
        }

        public bool DeleteSupported()
        {
            return _services.RightCheckEditSettings();
        }

        /// <summary>
        /// Menu entry point. It accepts only valid console event args, asks the services for the
        /// selected nodes, and deletes only if at least one node is selected.
        /// </summary>
        public void HandleDelete(Object sender, EventArgs eventArgs)
        {
            WinconsoleEventArgs winconsoleEventArgs = null;
            if ((winconsoleEventArgs = MobileTreeListNodeWrapper.IsValidWinConsoleEventArgs(eventArgs)) != null)
            {
                IMobileTreeListNode[] nodes = _services.GetTreeNodes(winconsoleEventArgs);
                if (nodes.Length > 0)
                {
                    this.HandleDelete(nodes);
                }
            }
        }

        /// <summary>
        /// Shared delete flow. One node gets the single-command confirmation, and N nodes get the
        /// format string filled with N, for example 3. Only a Yes answer sends every guid in one
        /// DeleteCommands call and then refreshes the window. Any other answer changes nothing.
        /// </summary>
        public static void HandleDelete(IMobileTreeListNode[] nodes, IMobileServices services, 
            Func<IMobileTreeListNode, String> getCommandGuid)
        {
            string confirmationMessage;
            if (nodes.Length == 1)
            {
                confirmationMessage = services.GetLocalizedString("Message_DeleteCommand");
            }
            else
            {
                string formatString = services.GetLocalizedString("Message_DeleteNCommands");
                confirmationMessage = string.Format(formatString, nodes.Length);
            }

            if (DialogResult.Yes == services.MessageBox(
                confirmationMessage,
                MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk))
            {
                // The query is deferred, and ToArray below runs getCommandGuid once per node.
                IEnumerable<string> commandsToDelete = from node in nodes
                                                       select getCommandGuid(node);
                services.GetMobileWSInstance().DeleteCommands(commandsToDelete.ToArray<string>());
                services.RefreshWindow();
            }
        }

        public void HandleDelete(IMobileTreeListNode[] nodes)
        {
            // Every node passed in must be a GetDevicesListNode. Any other type makes the as-cast
            // null, and reading _data then throws NullReferenceException.
            GetDevicesListNode.HandleDelete(nodes, _services, 
                node => (node as GetDevicesListNode)._data.CommonData.CommandGuid);
        }

        /// <summary>
        /// Returns an empty list and false for every call.
        /// </summary>
        public bool OnShowListItems(ArrayList List, out IEnumerable<IMobileTreeListNode> newList)
        {
            newList = new List<IMobileTreeListNode>();
            return false;
        }
    }
}
