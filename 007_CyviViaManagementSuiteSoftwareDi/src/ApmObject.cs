/*
 * Wraps one directory item dropped onto a policy target (a user, machine, group or query) and can
 * add it to the APM table. RetrieveApmDropData parses a memory stream of records, each made of a
 * type marker, a database id, a name length and a UTF-8 name. Parsing stops at a marker that
 * Translate does not recognise. Each object owns its own ApmTable, built from the connection
 * string with the console user id set. Commit uses that table to insert the item only when it has
 * no id yet and is not a query.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Text;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.SoftwareDistribution.Data;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
    public class ApmObject
    {
        protected ApmTable _apmTable;
        protected int _id;
        protected string _name;
        protected Types _type;
        /// <summary>
        /// Marker values read from the drop stream. Translate maps exactly these four to Types and
        /// rejects anything else.
        /// </summary>
        public const int DirManGroup = 0x59514247;
        public const int DirManMachine = 0x59514245;
        public const int DirManQuery = 0x59514246;
        public const int DirManUser = 0x59514244;

        public int Id
        {
            get
            {
                return this._id;
            }
        }

        public bool IsLdapQuery
        {
            get
            {
                return (Types.Query == this._type);
            }
        }

        /// <summary>
        /// Shared by the public constructors, so every object gets an ApmTable bound to the
        /// caller's console user.
        /// </summary>
        private ApmObject(string connectionString, int consoleUserIdn)
        {
            this._apmTable = new ApmTable(connectionString);
            this._apmTable.ConsoleUserIdn = consoleUserIdn;
        }

        /// <summary>
        /// Translate throws ArgumentOutOfRangeException for an unknown marker, so this overload
        /// fails on any id that IsValidDragDropId rejects.
        /// </summary>
        public ApmObject(string connectionString, int consoleUserIdn, int dbId, string name, int dragDropId) : this(connectionString, consoleUserIdn, dbId, name, Translate(dragDropId))
        {
        }

        public ApmObject(string connectionString, int consoleUserIdn, int dbId, string name, Types type) : this(connectionString, consoleUserIdn)
        {
            this._id = dbId;
            this._name = name;
            this._type = type;
        }

        private USER_APM_DATA Convert()
        {
            // Only the name and object type are set on the record passed to AddObjectsToDb.
            USER_APM_DATA user_apm_data = new USER_APM_DATA();
            user_apm_data.szUserName = this._name;
            switch (this._type)
            {
                case Types.User:
                    user_apm_data.objectType = LDAP_OBJECT_TYPE.LDAP_OBJECT_TYPE_USER;
                    return user_apm_data;

                case Types.Machine:
                    user_apm_data.objectType = LDAP_OBJECT_TYPE.LDAP_OBJECT_TYPE_MACHINE;
                    return user_apm_data;

                case Types.Group:
                    user_apm_data.objectType = LDAP_OBJECT_TYPE.LDAP_OBJECT_TYPE_GROUP;
                    break;
            }
            return user_apm_data;
        }

        public void Commit()
        {
            // Queries are never inserted, and items with a positive id already exist, so only new
            // users, machines and groups reach AddObjectsToDb.
            if (!(this.IsLdapQuery || (this._id > 0)))
            {
                ApmTable objectManager = this._apmTable;
                USER_APM_DATA[] userApmArray = new USER_APM_DATA[] { this.Convert() };
                // One record is sent, so the first returned id is the one stored. Later Commit
                // calls then skip the insert.
                int newId = objectManager.AddObjectsToDb(userApmArray)[0];
                this._id = newId;
            }
        }

        public static string GetQueryName(string connectionString, int apmPolicyQueryIdn)
        {
            return new ApmTable(connectionString).GetQueryName(apmPolicyQueryIdn);
        }

        /// <summary>
        /// Uses the exception from Translate as the test, so the accepted set is exactly the four
        /// cases listed there.
        /// </summary>
        public static bool IsValidDragDropId(int dragDropId)
        {
            try
            {
                Translate(dragDropId);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static ApmObject[] RetrieveApmDropData(string connectionString, int consoleUserIdn, MemoryStream stream)
        {
            MemoryStreamHelper helper = new MemoryStreamHelper(stream);
            ArrayList list = new ArrayList();
            // A marker outside the four known values ends the loop. At the end of the stream the
            // zero-filled buffer yields 0, which also stops it.
            int dragDropId = helper.GetInt();
            while (IsValidDragDropId(dragDropId))
            {
                int dbId = helper.GetInt();
                int nameLength = helper.GetInt();
                // The length is a byte count read just before, and the bytes are decoded as UTF-8.
                string name = helper.GetString(nameLength, true);
                list.Add(new ApmObject(connectionString, consoleUserIdn, dbId, name, dragDropId));
                dragDropId = helper.GetInt();
            }
            return (ApmObject[])list.ToArray(typeof(ApmObject));
        }

        private static Types Translate(int dragDropId)
        {
            switch (dragDropId)
            {
                case 0x59514244:
                    return Types.User;

                case 0x59514245:
                    return Types.Machine;

                case 0x59514246:
                    return Types.Query;

                case 0x59514247:
                    return Types.Group;
            }
            throw new ArgumentOutOfRangeException();
        }

        public static Types TypesFromString(string type)
        {
            // COMPUTER and DEVICE are aliases for Machine. Any other name must match an enum
            // member ignoring case, or Enum.Parse throws.
            if ((type.ToUpper() == "COMPUTER") || (type.ToUpper() == "DEVICE"))
            {
                type = "Machine";
            }
            return (Types)Enum.Parse(typeof(Types), type, true);
        }

        public enum Types
        {
            User,
            Machine,
            Query,
            Group
        }
    }
}
