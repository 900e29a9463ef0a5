<%@ WebService Language="C#" Class="CyviVia.ManagementSuite.SoftwareDistribution.ApmService.PolicyRequest, CyviVia.ManagementSuite.SoftwareDistribution.ApmService" %>
