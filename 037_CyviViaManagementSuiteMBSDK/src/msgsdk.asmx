<%@ WebService Language="C#" Class="CyviVia.ManagementSuite.MBSDK.MBSDK, CyviVia.ManagementSuite.MBSDK" %>
