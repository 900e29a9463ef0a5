<%@ WebService Language="C#" Class="CyviVia.ManagementSuite.SoftwareDistribution.ApmService.ApmService, CyviVia.ManagementSuite.SoftwareDistribution.ApmService" %>
