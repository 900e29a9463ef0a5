using System;
using System.Collections;
using System.Data;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.WinConsole.Groups;
using CyviVia.ManagementSuite.WinConsole.Queries;
using CyviVia.ManagementSuite.WinConsole.Users;

namespace CyviVia.ManagementSuite.WinConsole
{
    /// <summary>
    /// The console's network view: the devices, device groups and device queries of the core
    /// database. Its nodes are dragged, or copied, to the tools (a task takes them as targets).
    /// A user sees its own and the public groups and queries.
    /// </summary>
    public class NetworkView : TreeListControl
    {
        public void Fill(int consoleUserIdn)
        {
            SetRootTreeNodes(new DevicesNode(), new DeviceGroupsNode(consoleUserIdn), new QueriesNode(consoleUserIdn));
        }

        /// <summary>The devices of rows of Computer_Idn, DeviceName, DisplayName, Type, DeviceID.</summary>
        internal static ArrayList Computers(string sql, params object[] values)
        {
            ArrayList computers = new ArrayList();
            foreach (DataRow row in DB.db.ExecuteDataTableP(sql, values).Rows)
            {
                string name = Convert.ToString(row[2]).Length > 0 ? Convert.ToString(row[2]) : Convert.ToString(row[1]);
                computers.Add(new Computer(Convert.ToInt32(row[0]), name, Convert.ToString(row[3]), Convert.ToString(row[4])));
            }
            return computers;
        }

        /// <summary>The device groups (CustomGroup rows of type 0) of rows of CustomGroup_Idn, Name.</summary>
        internal static ArrayList DeviceGroups(string sql, params object[] values)
        {
            ArrayList groups = new ArrayList();
            foreach (DataRow row in DB.db.ExecuteDataTableP(sql, values).Rows)
                groups.Add(new DeviceGroup(Convert.ToString(row[1]), Convert.ToInt32(row[0]), 0));
            return groups;
        }

        internal static void DeviceColumns(WinConsoleListView listView)
        {
            listView.Columns.Add("Text", Resources.GetString("ColumnHeader.DeviceName"), 150);
            listView.Columns.Add("Type", Resources.GetString("ColumnHeader.Type"), 90);
        }
    }

    /// <summary>Every device of the core database.</summary>
    public class DevicesNode : Group
    {
        public DevicesNode() : base("Devices", 0, 0) { }

        protected override void OnInitializeColumns(WinConsoleListView listView)
        {
            NetworkView.DeviceColumns(listView);
        }

        protected override void OnShowListItems(ArrayList items)
        {
            items.AddRange(NetworkView.Computers("SELECT Computer_Idn, DeviceName, DisplayName, Type, DeviceID FROM Computer ORDER BY DisplayName"));
        }
    }

    /// <summary>The user's and the public device groups at the top of their trees.</summary>
    public class DeviceGroupsNode : Group
    {
        private readonly int _owner;

        public DeviceGroupsNode(int consoleUserIdn) : base("Device groups", 0, 0)
        {
            _owner = consoleUserIdn;
        }

        protected override void OnShowTreeNodes()
        {
            foreach (DeviceGroup group in NetworkView.DeviceGroups("SELECT CustomGroup_Idn, Name FROM CustomGroup WHERE Type = 0 AND ISNULL(ParentCustomGroup_Idn, 0) = 0 AND ConsoleUser_Idn IN (?, ?) ORDER BY Name",
                _owner, User.PublicUserIdn))
                Nodes.Add(group);
        }
    }

    /// <summary>The user's and the public device queries.</summary>
    public class QueriesNode : Group
    {
        private readonly int _owner;

        public QueriesNode(int consoleUserIdn) : base("Queries", 0, 0)
        {
            _owner = consoleUserIdn;
        }

        protected override void OnInitializeColumns(WinConsoleListView listView)
        {
            listView.Columns.Add("Text", "Name", 150);
            listView.Columns.Add("Filter", "Filter", 250);
        }

        protected override void OnShowListItems(ArrayList items)
        {
            foreach (DataRow row in DB.db.ExecuteDataTableP("SELECT Query_Idn, Name, ConsoleUser_Idn, Filter FROM Query WHERE ISNULL(QueryType, 0) = 0 AND ConsoleUser_Idn IN (?, ?) ORDER BY Name",
                _owner, User.PublicUserIdn).Rows)
            {
                Query query = new Query(Convert.ToString(row[1]), Convert.ToInt32(row[2]), Convert.ToString(row[3]), null, null, null, null, true);
                query.ID = Convert.ToInt32(row[0]);
                items.Add(query);
            }
        }
    }
}
