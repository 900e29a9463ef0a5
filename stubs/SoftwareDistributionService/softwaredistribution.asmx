<%@ WebService Language="C#" Class="SoftwareDistributionService.SoftwareDistribution, SoftwareDistributionService" %>
