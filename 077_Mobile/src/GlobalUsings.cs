// Names that two imported namespaces both hold, taken as the handlers use them: BES5API.BAA and
// Mobile.Public both hold a Device (the BlackBerry one is always written BES5API.BAA.Device), and
// Commands.Public and System.Management.Automation.Runspaces a Command (the handlers build
// PowerShell commands; the queued command reaches them only as IProcessCommandServices).
global using Device = Mobile.Public.Device;
global using Command = System.Management.Automation.Runspaces.Command;
// Mobile.Public, Mobile.Business.Database and Commands.Public each hold a Settings: the handlers
// read the mobility ones (FirstSyncTimeSameSeconds, DumpActiveSyncDiscoveryData).
global using Settings = Mobile.Public.Settings;
