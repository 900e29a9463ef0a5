/*
 * Declares a dual COM interface, so COM clients can call SaveUserQueryCom early- or late-bound,
 * identified by its fixed Guid.
 */
namespace CyviVia.DataServices.Database
{
    using IDALLib;
    using CyviVia.DataServices;
    using CyviVia.ManagementSuite.Diagnostics;
    using System;

    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    [System.Runtime.InteropServices.Guid("93A673FE-564E-4446-A401-82687CE51666")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IQueryCom
    {
        /// <summary>
        /// Field, sort and display name arguments are typed object so COM callers can pass them as
        /// variants.
        /// </summary>
        int SaveUserQueryCom(string conStr, Int64 query_id, string queryName, string strFilter, object FieldNames, object SortList, object DispNames, Int64 lUserID, Int64 lQueryType);
    }
}
