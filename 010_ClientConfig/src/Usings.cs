global using RollingLog = CyviVia.ManagementSuite.Diagnostics.RollingLog;
