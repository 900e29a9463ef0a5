<%@ Application Inherits="CyviVia.ManagementSuite.SoftwareDistribution.ApmService.Global" Language="C#" %>
