/*
 * Maps tenant names to rows in MobileTenant and caches one TenantDb per name for the life of the
 * process. getTenant returns the cached wrapper or creates a new one. Creating it looks the tenant
 * up by name and inserts a row only when none exists. The wrapper's id then holds that row's key.
 */
using System;
using System.Collections.Generic;
using CyviVia.ManagementSuite.Database;
using CyviVia.DataServices;
using System.Data;

namespace Mobile.Business.Database
{
    /// <summary>
    /// Keep track of all TenantDb instances so they stay 1-1 with tenants
    /// </summary>
    static public class TenantsDb
    {
        /// <summary>
        /// A static, process-wide cache keyed by exact, case-sensitive name, with no locking around
        /// reads or adds.
        /// </summary>
        static Dictionary<String, TenantDb> m_Tenants = new Dictionary<String, TenantDb>();

        /// <summary>
        /// mdmIdentity is used only when a new wrapper is built. A cached tenant is returned as it
        /// is, whatever identity is passed.
        /// </summary>
        public static TenantDb getTenant(String name, String mdmIdentity)
        {
            TenantDb t = null;
            try
            {
                t = m_Tenants[name];
            }
            catch (KeyNotFoundException)
            {
                t = null;
            }
            if (t == null)
            {
                t = new TenantDb(name, mdmIdentity);
                m_Tenants.Add(name, t);
            }
            return t;
        }
    }

    /// <summary>
    /// Tenant Database wrapper class.  Only know how to interact with the mobile tenant tables.
    /// Use only while database access has been established.
    /// </summary>
    public class TenantDb
    {

        private String m_name;
        /// <summary>
        /// -1 until the constructor sets it, either from the existing row or from the insert.
        /// </summary>
        private int m_Id = -1;

        /// <summary>
        /// An existing row keeps its stored MDMIdentity; the value passed in is written only when a
        /// new row is inserted.
        /// </summary>
        public TenantDb(String tenantName, String mdmIdentity)
        {
            m_name = tenantName;
            using (IDatabase database = DBProvider.GetDatabaseInstance())
            {
                DataRow row = database.ExecuteRow("SELECT MobileTenant_Idn FROM MobileTenant WHERE TenantName = ?", m_name);
                if (row != null)
                {
                    DataRowHelper rowHelper = new DataRowHelper(row);
                    m_Id = rowHelper.GetInt("MobileTenant_Idn", 0);
                }
                else
                {
                    m_Id = database.ExecuteInsert
                        ("MobileTenant", 
                        new string[] { "TenantName", "MDMIdentity" }, 
                        (Object[])new string[] { tenantName, mdmIdentity }
                        );
                }
            }
        }

        /// <summary>
        /// Primary Key for this tenant - used to indentify an asset AD Entry to a single tenant
        /// </summary>
        public int id { get { return m_Id; } }
        
    }
}
