/*
 * The console users the tools name: console user 1 owns the public items (USER_TYPE.ADMIN) and
 * stands for the report share among a task's e-mail recipients (ConsoleUserId.Report). A record's
 * sync state (SITE_TRANSFER_STATE) is its SyncEnabled value; CoreSync and Users are the console's
 * namespaces of those names.
 */
global using SITE_TRANSFER_STATE = CyviVia.ManagementSuite.Data.SyncEnabledEnum;
global using CoreSync = CyviVia.ManagementSuite.WinConsole.Tools.CoreSync;
global using Users = CyviVia.ManagementSuite.WinConsole.Users;

namespace CyviVia.UserManagement
{
	public enum USER_TYPE
	{
		ADMIN = CyviVia.ManagementSuite.WinConsole.Users.User.PublicUserIdn
	}
}

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI
{
	public enum ConsoleUserId
	{
		Report = CyviVia.ManagementSuite.WinConsole.Users.User.PublicUserIdn
	}
}
