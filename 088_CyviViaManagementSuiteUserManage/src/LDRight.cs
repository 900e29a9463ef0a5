/*
 * Static business wrapper for rights, where Right names the container type and this class supplies
 * only static calls. Each method creates a new LDRightAdapter and returns the adapter's result.
 * The adapter wraps the given right for add, delete, get and update, or an empty Right for listing
 * and lookups. Delete and Get use the object's Idn, while Update takes the target idn separately.
 */
using System.Collections.Generic;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;
using CyviVia.ManagementSuite.UserManagement.Data;
using Right = CyviVia.ManagementSuite.UserManagement.Common.Containers.LDRight;
namespace CyviVia.ManagementSuite.UserManagement.Business
{
    public class LDRight
    {
        private Right _obj;
        protected LDRight(Right obj)
        {
            _obj = obj;
        }

        public static Right Add(Right obj)
        {
            LDRightAdapter da = new LDRightAdapter(obj);
            return da.Add<Right>();
        }

        public static void Delete(Right obj)
        {
            LDRightAdapter a = new LDRightAdapter(obj);
            a.Delete<Right>(new int[] { obj.Idn });
        }

        public static Right Get(Right obj)
        {
            LDRightAdapter a = new LDRightAdapter(obj);
            return a.Get<Right>(obj.Idn);
        }

        public static List<Right> GetAll()
        {
            LDRightAdapter a = new LDRightAdapter(new Right());
            return a.GetAll<Right>();
        }

        public static void Update(int idn, Right obj)
        {
            LDRightAdapter a = new LDRightAdapter(obj);
            a.Update<Right>(idn);
        }

        public static Right GetByName(string name)
        {
            LDRightAdapter a = new LDRightAdapter(new Right());
            return a.GetByName(name);
        }

        //LDL DOC
        //This method returns the LDRight with the internal id of the argument from the LDRight collection.
        //For information on LDRight, see LDRight. 
        //LDL DOC

        public static Right GetByRightID(CannedRights right)
        {
            // The enum member is cast to its underlying integer, so both overloads run the same
            // adapter lookup.
            return GetByRightID((int)right);
        }

        public static Right GetByRightID(int rightId)
        {
            LDRightAdapter a = new LDRightAdapter(new Right());
            return a.GetByRightID(rightId);
        }

        /// <summary>
        /// Looks up by record Idn, unlike GetByRightID, which takes the built-in right id.
        /// </summary>
        public static Right GetByIdn(int rightIdn)
        {
            LDRightAdapter a = new LDRightAdapter(new Right());
            return a.GetByIdn(rightIdn);
        }
    }
}
