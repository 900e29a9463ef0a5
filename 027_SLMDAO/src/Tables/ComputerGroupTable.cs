/*
 * Names the SLM_ComputerGroup table and its columns; GroupType selects whether DeviceGroupId or
 * QueryId is the id that matters for a row, and DALSALORDeviceFilterName holds the device group name.
 */
using System;

namespace SLM.DAO.Tables
{
    /// <summary>
    /// Group of computers
    /// </summary>
    public class ComputerGroupTable
    {

        /// <summary>
        /// The constructor is empty; the class is used through its static fields.
        /// </summary>
        public ComputerGroupTable() { }
        /// <summary>
        /// the table name of group of computer's group.
        /// </summary>
        public static readonly string TableName = "SLM_ComputerGroup";
        
        /// <summary>
        /// The primary key of the table.
        /// </summary>
        public static readonly string SLM_ComputerGroup_Idn="SLM_ComputerGroup_Idn";

        /// <summary>
        /// the name of the group.
        /// </summary>
        public static readonly String GroupName="GroupName";

        /// <summary>
        /// the type of the group.
        /// 1 represents Device Group
        /// 2 represents Advanced Query
        /// </summary>
        public static readonly String GroupType="GroupType";

        /// <summary>
        /// the the id of the device group.
        /// </summary>
        public static readonly string DeviceGroupId = "DeviceGroupId";

        /// <summary>
        /// the the id of the Advance query.
        /// </summary>
        public static readonly string QueryId = "QueryId";

        /// <summary>
        /// Real device group name query by DeviceGroupId in DeviceGroup
        /// </summary>
        public static readonly string DALSALORDeviceFilterName = "DALSALORDeviceFilterName";
    }
}
