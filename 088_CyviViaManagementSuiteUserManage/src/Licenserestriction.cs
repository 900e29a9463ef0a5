/*
 * Exposes static create, read, update and delete calls for license restriction records. Each call
 * builds a new LicenserestrictionAdapter around the container it is given, or around an empty
 * container when it has none.
 */
using System.Collections.Generic;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;
using CyviVia.ManagementSuite.UserManagement.Data;

namespace CyviVia.ManagementSuite.UserManagement.Business
{
    public class Licenserestriction
    {
        private Common.Containers.Licenserestriction _obj;

        /// <summary>
        /// Stores the container; the static methods never create instances and work on their own
        /// arguments.
        /// </summary>
        protected Licenserestriction(Common.Containers.Licenserestriction obj)
        {
            _obj = obj;
        }

        public static Common.Containers.Licenserestriction Add(Common.Containers.Licenserestriction obj)
        {
            LicenserestrictionAdapter client = new LicenserestrictionAdapter(obj);
            return client.Add<Common.Containers.Licenserestriction>();
        }

        public static void Delete(Common.Containers.Licenserestriction obj)
        {
            LicenserestrictionAdapter client = new LicenserestrictionAdapter(obj);
            // The record to delete is named by the container's Idn and passed as a one-element
            // array.
            client.Delete<Common.Containers.Licenserestriction>(new int[] { obj.Idn });
        }

        public static Common.Containers.Licenserestriction Get(Common.Containers.Licenserestriction obj)
        {
            LicenserestrictionAdapter client = new LicenserestrictionAdapter(obj);
            // Only the Idn of the given container is used to pick the record.
            return client.Get<Common.Containers.Licenserestriction>(obj.Idn);
        }

        public static List<Common.Containers.Licenserestriction> GetAll()
        {
            // An empty container is enough here, since reading every record needs no values.
            LicenserestrictionAdapter client = new LicenserestrictionAdapter(new Common.Containers.Licenserestriction());
            return client.GetAll<Common.Containers.Licenserestriction>();
        }

        public static void Update(int idn, Common.Containers.Licenserestriction obj)
        {
            LicenserestrictionAdapter client = new LicenserestrictionAdapter(obj);
            // The record to change is named by idn, which is passed apart from the container, and
            // the container's values are written to it.
            client.Update<Common.Containers.Licenserestriction>(idn);
        }

        public static Common.Containers.Licenserestriction GetByName(string name)
        {
            LicenserestrictionAdapter client = new LicenserestrictionAdapter(new Common.Containers.Licenserestriction());
            // The lookup uses only the name, so the adapter is built around an empty container.
            return client.GetByName(name);
        }
    }
}
