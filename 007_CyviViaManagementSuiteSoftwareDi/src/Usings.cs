// The suite's rolling log is Diagnostics' (091 and 083 hold shims of the same name).
global using RollingLog = CyviVia.ManagementSuite.Diagnostics.RollingLog;
