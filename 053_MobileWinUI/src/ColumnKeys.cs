/*
 * These are resource keys for list-view column headers, and a lookup uses each string rather than
 * its constant name. AssignmentsNode passes UserName and PolicyName to
 * DefaultColumnSizes.AddColumns for its default columns.
 */
namespace Mobile.WinUI
{
    public class ColumnKeys
    {
        public const string DateCreated = "Column_DateCreated";
        public const string CommandOwner = "Column_CommandOwner";
        public const string CommandType = "Column_CommandType";
        public const string DateFinished = "Column_DateFinished";
        public const string ElapsedTime = "Column_ElapsedTime";
        public const string ServerName = "Column_ServerName";
        public const string ServerType = "Column_ServerType";
        public const string NumberDevicesDiscovered = "Column_NumberDevicesDiscovered";
        public const string DeviceOwner = "Column_DeviceOwner";
        public const string DeviceID = "Column_DeviceID";
        public const string DeviceOS = "Column_DeviceOS";
        public const string LastScannedDate = "Column_LastScannedDate";
        public const string LastSyncTime = "Column_LastSyncTime";
        public const string PhoneNumber = "Column_PhoneNumber";
        public const string Name = "Column_Name";
        public const string Model = "Column_Model";
        public const string Status = "Column_Status";
        /// <summary>
        /// Result maps to the StatusDetails entry, not to a Result entry.
        /// </summary>
        public const string Result = "Column_StatusDetails";
        /// <summary>
        /// The Carrier string carries a Mobile prefix that the constant name lacks, and SimID's
        /// string is all capitals.
        /// </summary>
        public const string Carrier = "Column_MobileCarrier";
        public const string SimID = "Column_SIMID";
        public const string LogData = "Column_LogData";
        public const string State = "Column_State";
        public const string PolicyName = "Column_PolicyName";
        public const string PolicyRank = "Column_PolicyRank";
        public const string NumberConfigurations = "Column_NumberConfigurations";
        public const string ConfigurationName = "Column_ConfigurationName";
        public const string ConfigurationType = "Column_ConfigurationType";
        public const string ConfigurationSource = "Column_ConfigurationSource";
        public const string UserName = "Column_UserName";
        public const string UserEmail = "Column_UserEmail";
    }
}
