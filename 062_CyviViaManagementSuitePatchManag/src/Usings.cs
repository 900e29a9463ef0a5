// The task status ProcessMachines answers is 091's STATUS, which Task.GetTaskStatusBasedOnMachines gives.
global using TaskStatus = CyviVia.ManagementSuite.Database.STATUS;
