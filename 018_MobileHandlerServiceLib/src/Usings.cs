// Commands.Public and System.Management.Automation.Runspaces both hold a Command: the handler
// builds PowerShell commands (Commands.Public gives it ResourceStringData).
global using Command = System.Management.Automation.Runspaces.Command;
// Mobile.Public and Commands.Public both hold a Settings: the handler reads the mobility ones.
global using Settings = Mobile.Public.Settings;
