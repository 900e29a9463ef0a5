// Both CyviVia.ManagementSuite.Database and .Diagnostics hold a RollingLog that writes the same log.
global using RollingLog = CyviVia.ManagementSuite.Diagnostics.RollingLog;
