/*
 * Exposes static add, get, get-all, update and delete calls and two lookups for
 * permission-definition-right records. Each call builds a new PermissionDefinitionRightAdapter
 * around a container and forwards to it. No state is kept between calls, so they can be made in
 * any order.
 */
using System.Collections.Generic;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;
using CyviVia.ManagementSuite.UserManagement.Data;

namespace CyviVia.ManagementSuite.UserManagement.Business
{
    public class PermissionDefinitionRight
    {
        /// <summary>
        /// The container type is spelled out in full because this class has the same simple name,
        /// and inside it an unqualified PermissionDefinitionRight would resolve to the business
        /// class itself.
        /// </summary>
        private CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinitionRight _obj;

        protected PermissionDefinitionRight(CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinitionRight obj)
        {
            _obj = obj;
        }

        /// <summary>
        /// Returns whatever the adapter's Add hands back, typed as the container. The caller's
        /// object is passed only through the adapter's constructor.
        /// </summary>
        static public CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinitionRight Add(CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinitionRight obj)
        {
            PermissionDefinitionRightAdapter l = new PermissionDefinitionRightAdapter(obj);
            return l.Add<CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinitionRight>();
        }

        static public void Delete(CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinitionRight obj)
        {
            PermissionDefinitionRightAdapter l = new PermissionDefinitionRightAdapter(obj);
            // The adapter's Delete takes an array of ids, so wrapping obj.Idn in a one-element
            // array removes just this record. A null obj fails when Idn is read, if not earlier.
            l.Delete<CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinitionRight>(new int[] {obj.Idn});
        }

        static public CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinitionRight Get(CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinitionRight obj)
        {
            PermissionDefinitionRightAdapter l = new PermissionDefinitionRightAdapter(obj);
            // The lookup is keyed on obj.Idn alone. The rest of obj reaches the adapter only
            // through its constructor.
            return l.Get<CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinitionRight>(obj.Idn);
        }

        static public List<CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinitionRight> GetAll()
        {
            // There is no record to wrap here, so the adapter is built around a newly constructed
            // empty container.
            PermissionDefinitionRightAdapter l = new PermissionDefinitionRightAdapter(new CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinitionRight());
            return l.GetAll<CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinitionRight>();
        }

        static public void Update(int idn, CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinitionRight obj)
        {
            PermissionDefinitionRightAdapter l = new PermissionDefinitionRightAdapter(obj);
            // The record to change is chosen by idn, not by obj.Idn. For example, Update(7, x)
            // with x.Idn equal to 3 targets id 7 using x's contents.
            l.Update<CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinitionRight>(idn);
        }

        /// <summary>
        /// Both lookups pass their filters as method arguments and build the adapter around an
        /// empty container, as GetAll does.
        /// </summary>
        static public List<CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinitionRight> GetByDefinition(CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinition def)
        {
            PermissionDefinitionRightAdapter l = new PermissionDefinitionRightAdapter(new CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinitionRight());
            return l.GetByDefinition(def);
        }

        static public CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinitionRight GetByDefinitionAndRight(CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinition def, CyviVia.ManagementSuite.UserManagement.Common.Containers.LDRight right)
        {
            PermissionDefinitionRightAdapter l = new PermissionDefinitionRightAdapter(new CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinitionRight());
            return l.GetByDefinitionAndRight(def, right);
        }
    }
}
