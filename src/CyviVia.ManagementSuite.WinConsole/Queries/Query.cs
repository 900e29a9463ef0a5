using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.WinConsole.Groups;
using CyviVia.ManagementSuite.WinConsole.Users;

namespace CyviVia.ManagementSuite.WinConsole.Queries
{
    /// <summary>What a query finds (the Query table's QueryType): devices are 0.</summary>
    public enum QueryType
    {
        Machine = 0
    }

    /// <summary>
    /// A saved query as a console node (a Query row: its owner, name and filter). A task takes a
    /// device query dropped on it as a target; EditQuery lets the user name it and write its filter.
    /// </summary>
    public class Query : Member
    {
        private readonly int _ownerId;

        public Query(string name, int ownerId, string filter, ArrayList sortFields, ArrayList displayFields,
            ArrayList scopes, ArrayList groups, bool readOnly)
            : base(name, 0, 0)
        {
            _ownerId = ownerId;
            Filter = filter;
        }

        public QueryType Type { get; set; }

        public override bool CanItemCopy { get { return true; } }
        protected override bool CanItemDrag { get { return true; } }

        public string Filter { get; set; }

        public int OwnerId
        {
            get { return _ownerId; }
        }

        /// <summary>"New query", or "New query (n)" with the first n no query is named yet.</summary>
        public static string GetNewQueryName()
        {
            string name = "New query";
            for (int n = 2; Exists(name, -1); n++)
                name = string.Format("New query ({0})", n);
            return name;
        }

        internal static bool Exists(string name, int ownerId)
        {
            return DB.db.ExecuteScalarP("SELECT COUNT(*) FROM Query WHERE Name = ? AND (? = -1 OR ConsoleUser_Idn = ?)",
                name, ownerId, ownerId) > 0;
        }

        /// <summary>Shows the query's name and filter for editing; true when the user confirms.</summary>
        public bool EditQuery()
        {
            using (Form form = new Form { Text = Global.ApplicationTitle, Width = 480, Height = 200, StartPosition = FormStartPosition.CenterParent })
            {
                TextBox name = new TextBox { Text = Text, Left = 90, Top = 12, Width = 360 };
                TextBox filter = new TextBox { Text = Filter, Left = 90, Top = 44, Width = 360 };
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 290, Top = 120 };
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 375, Top = 120 };
                form.Controls.AddRange(new Control[] {
                    new Label { Text = "Name:", Left = 12, Top = 15, Width = 75 }, name,
                    new Label { Text = "Filter:", Left = 12, Top = 47, Width = 75 }, filter, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                if (form.ShowDialog() != DialogResult.OK || name.Text.Trim().Length == 0)
                    return false;
                Text = name.Text.Trim();
                Filter = filter.Text;
                return true;
            }
        }
    }

    /// <summary>A user's queries (the public user's: the public queries).</summary>
    public class QueryGroup : Group
    {
        private readonly User _owner;

        public QueryGroup(User owner)
            : base(owner.Text, 0, 0)
        {
            _owner = owner;
        }

        /// <summary>Saves the query as the owner's; a name the owner already has is refused.</summary>
        public void NewMember(Query query)
        {
            if (Query.Exists(query.Text, _owner.ID))
                throw new DuplicateNameException(query.Text);
            DB.db.ExecuteNonQueryP("INSERT INTO Query (ConsoleUser_Idn, QueryType, Name, Filter) VALUES (?, ?, ?, ?)",
                _owner.ID, (int)query.Type, query.Text, query.Filter ?? "");
            query.ID = DB.db.ExecuteScalarP("SELECT MAX(Query_Idn) FROM Query WHERE Name = ? AND ConsoleUser_Idn = ?",
                query.Text, _owner.ID);
            Nodes.Add(query);
        }
    }
}
