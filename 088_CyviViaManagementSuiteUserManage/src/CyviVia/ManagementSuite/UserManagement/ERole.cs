/*
 * Wraps a Role as an exportable record so roles can move between servers. The constructor copies
 * the name, GUID, revision and sync flag from the role into the exportable's own fields. On save
 * those values flow back into the role, which is matched to a local role by GUID and then either
 * modified in place or added under a name that does not clash. Loading resolves the role through
 * the Guid column that SelectPrefix returns, while duplicate detection goes by name instead.
 */
using System;
using System.Text;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.UserManagement.Business;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;
using CyviVia.ManagementSuite.Diagnostics;

namespace CyviVia.ManagementSuite.UserManagement
{
    public class ERole : Exportable
    {
        /// <summary>
        /// The wrapped role; save and delete do nothing while it is null.
        /// </summary>
        public Role _role;
        
        public override string TableName
        {
            get { return "CustomGroup"; }
        }

        public override void OnLoadFromDB(RowHelper rh, DBLoadSaveLevel whatToLoad)
        {
            try
            {
                _role = new Role();
                _role.Idn = rh.GetInt("CUSTOMGROUP_IDN");
                String roleGuid = rh.GetString("GUID");
                // The role is resolved by the GUID column of the row, so the result is null when
                // no local role carries that GUID.
                _role = LDRole.GetRoleByGuid(roleGuid);

                // Permissions and export fields are filled only for a stored role, one with a
                // positive Idn.
                if (_role != null  && _role.Idn > 0)
                {
                    _role.Permissions = LDRole.GetPermissions(_role);
                    // Syncenabled is stored as an int and parsed through its string form, so a
                    // value of 1 becomes the enum member whose value is 1.
                    SyncEnabled = (SyncEnabledEnum)Enum.Parse(typeof(SyncEnabledEnum), _role.Syncenabled.ToString());
                    Revision = _role.Revision;
                    Guid = _role.Guid;
                }
            }
            catch (Exception ex)
            {
                // Logs the message and stack trace, then rethrows so the caller still sees the
                // failure.
                RollingLog.Log("Exception in ERole.OnLoadFromDB: " + ex.Message + Environment.NewLine + ex.StackTrace);
                throw ex;
            }
        }

        protected override void OnSaveToDB(Boolean failIfCoresDontMatch, DBLoadSaveLevel whatToSave)
        {
            try
            {
                if (_role == null) return;

                // Copies the exportable's revision and sync flag back into the role before it is
                // written.
                _role.Revision = Revision;
                _role.Syncenabled = (int)SyncEnabled;

                // A role that came from a different core keeps no console user id, because that id
                // belongs to the other core's user table.
                if (_role.Sourcecore != ((Database.Database)DB.db).CoreName)
                {
                    _role.ConsoleuserIdn = null;
                }

                // The match is made by GUID, so an imported role updates the same role on every
                // server it reaches.
                Role currentRole = LDRole.GetRoleByGuid(Guid);

                if (currentRole != null)
                {
                    // An existing role keeps its local Idn and name, so an import never renames a
                    // role that is already here.
                    _role.Idn = currentRole.Idn;
                    _role.Name = currentRole.Name;
                    _role = LDRole.Modify(_role);
                }
                else
                {
                    // A new role gets a name that does not clash, because a different role may
                    // already use the same name.
                    _role.Name = GetUniqueRoleName(_role);
                    _role = LDRole.Add(_role);
                }
            }
            catch (Exception ex)
            {
                // The role is logged as XML so the failing values can be seen alongside the
                // exception.
                RollingLog.Log("Role: " + Container.ToXml<Role>(_role));
                RollingLog.Log("Exception in ERole.OnSaveToDB: " + ex.Message + Environment.NewLine + ex.StackTrace);
                if (ex.InnerException != null)
                {
                    RollingLog.Log("InnerException: " + ex.InnerException.Message + Environment.NewLine + ex.InnerException.StackTrace);
                }
                throw ex;


            }
        }

        public override void OnDeleteFromDB()
        {
            if (_role != null && _role.Idn > 0) LDRole.DeleteRole(_role.Idn);
        }

        public ERole()
        {
        }

        public ERole(Role role)
            : this()
        {
            this._role = role;
            // A role without a GUID gets one built from the core name and its Idn, for example
            // core "CORE1" and Idn 42 give "CORE1_42".
            if (string.IsNullOrEmpty(this._role.Guid))
            {
                this._role.Guid = string.Format("{0}_{1}", ((Database.Database)DB.db).CoreName, this._role.Idn.ToString());
            }

            Name = this._role.Name;
            Guid = this._role.Guid;
            Revision = this._role.Revision;
            SyncEnabled = (SyncEnabledEnum)Enum.Parse(typeof(SyncEnabledEnum), this._role.Syncenabled.ToString());            
        }

        public override void BeforeExport()
        {
            base.BeforeExport();
        }

        public override Exportable FindDuplicate()
        {
            // Duplicates are found by name, so a role with the same name but another GUID still
            // counts as a duplicate.
            return LoadRoleFromDB(Name, DBLoadSaveLevel.HeaderRecord);
        }
        public static ERole LoadRoleFromDB(string Name, DBLoadSaveLevel loadLevel)
        {
            Role r = LDRole.GetRoleByName(Name);

            // Returns null when no role has that name or when the role found has no positive Idn.
            if (r != null && r.Idn > 0)
            {
                return new ERole(r);
            }

            return null;
        }        

        public override string SelectPrefix
        {
            get
            {
                String Owner = GetEColumnNameForProperty("OwnerID");
                // The joins add the owner's user name and the CUSTOMGROUP_IDN of the local
                // customgroup with the same Guid, which OnLoadFromDB reads from the row.
                return String.Format("SELECT {0}, cu.UserName as Owner, cg.CUSTOMGROUP_IDN FROM {1} e LEFT OUTER JOIN ConsoleUser cu on e.{2} = cu.ConsoleUser_Idn LEFT OUTER JOIN customgroup cg on e.Guid = cg.Guid ", 
                                    EColumnNamesFormatted, TableName, Owner);
            }
        }

        private string GetUniqueRoleName(Role role)
        {
            string originalName = role.Name;
            int i = 1;
            string newName = originalName+"({0})";

            // If the name is free, it is returned unchanged.
            Role existingRole = LDRole.GetRoleByName(_role.Name);
            if (existingRole == null)
            {
                return _role.Name;
            }
            // The loop starts with i at 2 and counts up until the name is free, so with "Admin"
            // and "Admin(2)" both taken the result is "Admin(3)".
            while (role != null)
            {
                i++;
                role = LDRole.GetRoleByName(string.Format(newName, i.ToString()));
            }

            return string.Format(newName, i.ToString());
        }
    }
}
