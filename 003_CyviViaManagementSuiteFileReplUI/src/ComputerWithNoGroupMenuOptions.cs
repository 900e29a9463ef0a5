/*
 * A replicator device row in the console's device list, built from a database row, that shows
 * whether its replication settings are current. DoQuery and Load build rows from SQL produced by
 * GetSql, which takes its columns from machineColumns through GetColumnBnfs. The constructor adds
 * a computed SettingsApplied value to the row's inventory under the same key that GetColumnHeaders
 * shows. Behavior is loaded lazily and cached. HandleReplicatorStatus drops that cache and
 * rebuilds the value after its dialog returns OK. Context-menu commands send replicate or
 * change-settings commands through ShutdownRebootForm.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;

using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.UserManagement.Business;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Groups;
using CyviVia.ManagementSuite.WinConsole.ShutdownReboot;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.WinConsole.Tools.CoreSync;
using CyviVia.ManagementSuite.WinConsole.Users;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using Biz = CyviVia.ManagementSuite.FileReplBiz;

namespace CyviVia.ManagementSuite.FileReplUI
{
    public class ComputerWithNoGroupMenuOptions : Computer
    {
        public ArrayList associatedVulsInSet;

        /// <summary>
        /// Null until Behavior is first read, and reset to null to force a reload.
        /// </summary>
        private ReplicationBehavior _behavior;

        public ComputerWithNoGroupMenuOptions(DataRow row, ArrayList columns) : base(row, columns)
        {
            // Reading SettingsApplied loads or creates the behavior, so each row built costs a
            // behavior lookup.
            AddToInventory("SettingsApplied", this.SettingsApplied);
        }

        /// <summary>
        /// Returns null when no row matches, which includes a device filtered out by the user's
        /// scopes in GetSql.
        /// </summary>
        public static new ComputerWithNoGroupMenuOptions Load(int computerIdn)
        {
            string sql = GetSql(computerIdn.ToString());
            List<ComputerWithNoGroupMenuOptions> items = DoQuery(sql);
            if (items == null || items.Count == 0)
                return null;
            return items[0];
        }

        public override bool CanDelete
        {
            get { return true; }
        }

        public override bool OnDelete()
        {
            // A device without a saved behavior is skipped rather than treated as an error, and
            // deletion always reports success.
            ReplicationBehavior behavior = ReplicationBehavior.Load(this.ID);
            if (behavior != null)
                behavior.Delete();

            PreferredServer.ReplaceReplicator(this.ID, null);
            return true;
        }

        public override bool OnAskDeleteSingle()
        {
            // Only Yes proceeds; any other answer cancels the delete.
            if (MessageBox.Show(string.Format(Biz.Strings.Message_PromptRemoveReplicator, this.DisplayName), Biz.Strings.Title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                return false;
            return true;
        }

        internal static List<ComputerWithNoGroupMenuOptions> DoQuery(string sql)
        {
            List<ComputerWithNoGroupMenuOptions> items = new List<ComputerWithNoGroupMenuOptions>();
            // A null table gives an empty list, never null.
            DataTable table = ((Database.Database)DB.db).ExecuteDataTable(sql);
            if (table != null)
            {
                // Fetched once and shared by every row built from this table.
                ArrayList columns = GetColumnBnfs();
                foreach (DataRow row in table.Rows)
                {
                    ComputerWithNoGroupMenuOptions item = new ComputerWithNoGroupMenuOptions(row, columns);
                    items.Add(item);
                }
            }
            return items;
        }

        internal static string GetSql(string inClause)
        {
            ArrayList bnfs = GetColumnBnfs();
            // A 2 by N array. Row 0 holds each column's bnf and row 1 an empty string, and it is
            // passed to GetSQL as the joins argument. With the seven machineColumns entries it is
            // 2 by 7.
            Array names = new string[2, bnfs.Count];

            // The placeholder keeps the ID list out of the query builder and the scope filter. It
            // is swapped in afterwards, so Load(42) yields "in (42)".
            string bnf = Bnf.Computer.ID + " in (REPLACE_ME)";
            for (int i = 0; i < bnfs.Count; i++)
            {
                names.SetValue(bnfs[i], 0, i);
                names.SetValue("", 1, i);
            }

            object cols = bnfs.ToArray();
            object joins = (object)names;
            object where = null;

            // The scope filter is applied only when a user is set and that user lacks full scope.
            if (WinConsole.Global.MainForm.User != null && !((TreeListNodeEx)WinConsole.Global.MainForm.User).Scopes.HasAll)
                bnf = ((TreeListNodeEx)WinConsole.Global.MainForm.User).Scopes.Filter(bnf);

            string sql = DB.db.IDal.GetSQL(CyviViaDatabase.Get().ConnectionString, bnf, ref cols, ref where, ref joins, 0);
            // The ID text is inserted exactly as given. Callers pass one ID or a comma-separated
            // list.
            sql = sql.Replace("REPLACE_ME", inClause);
            return sql;
        }

        public ReplicationBehavior Behavior
        {
            get
            {
                if (_behavior == null)
                {
                    // When nothing is saved, New creates a behavior for this device.
                    _behavior = ReplicationBehavior.Load(this.ID);
                    if (_behavior == null)
                        _behavior = ReplicationBehavior.New(this.ID);
                }
                return _behavior;
            }
            set { _behavior = value; }
        }

        public string SettingsApplied
        {
            get
            {
                // Three outcomes. No revision reported gives NoNotReported. A reported revision
                // equal to Revision gives Yes. Anything else is out of date, so a reported 3
                // against a Revision of 5 gives NoOutOfDate.
                if (!Behavior.ReplicatorCurrentBehaviorRevision.HasValue)
                    return Biz.Strings.SettingsApplied_NoNotReported;
                if (Behavior.ReplicatorCurrentBehaviorRevision == Behavior.Revision)
                    return Biz.Strings.SettingsApplied_Yes;
                return Biz.Strings.SettingsApplied_NoOutOfDate;
            }
        }

        /// <summary>
        /// The order sets both the query columns and the list headers. The final entry has null
        /// text, so the ID is queried but gets no header.
        /// </summary>
        internal static readonly CyviVia.ManagementSuite.WinConsole.Groups.CustomColumn[] machineColumns = new CustomColumn[]{
            new CustomColumn(CyviVia.ManagementSuite.WinConsole.Resources.GetString("ColumnHeader.DeviceName"), Bnf.Computer.DisplayName),
            new CustomColumn(CyviVia.ManagementSuite.WinConsole.Resources.GetString("ColumnHeader.Type"), Bnf.Computer.Type),
            new CustomColumn(CyviVia.ManagementSuite.WinConsole.Resources.GetString("ColumnHeader.OsName"), Bnf.Computer.OperatingSystem.Name),
            new CustomColumn(CyviVia.ManagementSuite.WinConsole.Resources.GetString("ColumnHeader.IPAddress"), Bnf.Computer.Network.TcpIp.Address),
            new CustomColumn(Biz.Strings.ColumnHeader_PrimaryOwner, Bnf.Computer.PrimaryOwner),
            new CustomColumn(Biz.Strings.ColumnHeader_LDAPLocation, Bnf.Computer.LDAPLocation),
            new CustomColumn(null, Bnf.Computer.ID),
        };

        public static WinConsoleColumnHeaderCollection GetColumnHeaders()
        {
            WinConsoleColumnHeaderCollection colls = new WinConsoleColumnHeaderCollection();
            foreach (CustomColumn column in machineColumns)
            {
                if (!string.IsNullOrEmpty(column._text))
                    colls.Add(new string[] { column.Bnf }, column.Text, 150);
            }
            // The key matches the inventory entry added in the constructor, so this column shows
            // the computed status.
            colls.Add("SettingsApplied", Biz.Strings.ColumnHeader_UpToDate, 130);
            return colls;
        }

        internal static ArrayList GetColumnBnfs()
        {
            ArrayList bnfs = new ArrayList();
            foreach (CustomColumn column in machineColumns)
            {
                bnfs.Add(column._bnf);
            }
            return bnfs;
        }

        public override bool HasRight
        {
            get
            {
                return ResolutionFactory.CheckRights(new DALSALORRights[] { DALSALORRights.DefinitionsConsoleMachineSettings });
            }
        }

        protected override void OnShowContextMenu(WinConsoleContextMenu menu)
        {
            // Status always passes true where the commands pass HasRight, so the status dialog
            // opens even without the right.
            menu.Add("@" + Biz.Strings.MenuItem_ReplicatorStatus, HandleReplicatorStatus, false, true);
            menu.Add("@" + Biz.Strings.MenuItem_ReplicateNow, HandleReplicateNow, true, HasRight);
            menu.Add("@" + Biz.Strings.MenuItem_ApplySettingsNow, HandleApplySettingsNow, true, HasRight);
            // These two items reuse handlers of FileReplForm.CurrentInstance, which must be set
            // when the menu opens.
            menu.Add("@" + FileReplForm.CurrentInstance.menuItemScheduleReplicate.Text, new EventHandler(FileReplForm.CurrentInstance.menuItemScheduleReplicate_Click), true, HasRight);
            menu.Add("@" + FileReplForm.CurrentInstance.menuItemChangeSettings.Text, new EventHandler(FileReplForm.CurrentInstance.menuItemChangeSettings_Click), true, HasRight);
            menu.Add("-");
            base.OnShowContextMenu(menu);
        }

        protected void DoNow(WinconsoleEventArgs e, CommandType commandType, string commandline)
        {
            // Arguments of another type arrive as null and do nothing.
            if (e == null)
                return;
            // Runs only for the first handler. That one handler sends the command to every
            // selected node, so a multi-selection is not handled once per row.
            if (!e.bFirstHandler)
                return;
            //Don't prompt for each computer like shutdownreboot has to do. We know it is a replication node.
            foreach (Computer computer in e.Nodes)
            {
                // A null is passed as the third argument, and the command line is fixed by the
                // caller.
                ShutdownRebootForm.Go(computer, commandType, null, commandline);
            }
        }

        protected void HandleApplySettingsNow(object sender, EventArgs e)
        {
            // Both commands name the default replication behavior on the command line.
            DoNow(e as WinconsoleEventArgs, CommandType.ChangeSettings, "/changesettings /replicationbehavior=default");
        }

        protected void HandleReplicateNow(object sender, EventArgs e)
        {
            DoNow(e as WinconsoleEventArgs, CommandType.Replicate, "/replicate /replicationbehavior=default");
        }

        protected void HandleReplicatorStatus(object sender, EventArgs e)
        {
            ReplicatorForm replicatorForm = new ReplicatorForm(this);
            // The permission check comes from FileReplForm, not from this row's HasRight.
            if (!FileReplForm.HasRight)
                MakeReadOnly.ApplyReadOnlyMode(replicatorForm, null, true);

            DialogResult result = replicatorForm.ShowDialog();
            if (result == DialogResult.OK)
            {
                //Refresh relevent info
                Behavior = null;
                // Removed from both _inventory and _inventoryRaw before re-adding, so the
                // recomputed status from the freshly loaded behavior replaces the stale one.
                _inventory.Remove("SettingsApplied");
                this._inventoryRaw.Remove("SettingsApplied");
                AddToInventory("SettingsApplied", this.SettingsApplied);
                this.ListView.UpdateItem(this);
            }
            replicatorForm.Dispose();
        }

        public override void ShowContextMenu(WinConsoleContextMenu menu)
        {
            base.ShowContextMenu(menu);
            //No group management from here
            menu.Remove("MenuItem.AddToNewGroup");
            menu.Remove("MenuItem.AddToExistingGroup");
            // A default item (status, on double-click) is set only when the row sits in a tree
            // view.
            if (this.TreeView != null)
            {
                menu.DefaultItem = "@" + Biz.Strings.MenuItem_ReplicatorStatus;
            }
            else
            {
                menu.DefaultItem = null;
            }
        }
    }
}
