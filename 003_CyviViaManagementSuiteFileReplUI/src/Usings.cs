// Both the database layer and the diagnostics name a RollingLog: the console tool logs to the diagnostics one.
global using RollingLog = CyviVia.ManagementSuite.Diagnostics.RollingLog;
// The console's agent commands (WinConsole.ShutdownReboot), which the tool names as ShutdownReboot.CommandType
// and, where System.Data is also used, as CommandType.
global using ShutdownReboot = CyviVia.ManagementSuite.WinConsole.ShutdownReboot;
global using CommandType = CyviVia.ManagementSuite.WinConsole.ShutdownReboot.CommandType;
// The tree node kind of custom group (007 has a data class of the same name).
global using CustomGroup = CyviVia.ManagementSuite.WinConsole.Groups.CustomGroup;
