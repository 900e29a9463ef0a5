// The task and machine states are 091's; HealOptions is 007's HEAL_OPTIONS.
global using STATUS = CyviVia.ManagementSuite.Database.STATUS;
global using MACSTATUS = CyviVia.ManagementSuite.Database.MACSTATUS;
global using HealOptions = CyviVia.ManagementSuite.SoftwareDistribution.Business.HEAL_OPTIONS;
global using RollingLog = CyviVia.ManagementSuite.Diagnostics.RollingLog;
