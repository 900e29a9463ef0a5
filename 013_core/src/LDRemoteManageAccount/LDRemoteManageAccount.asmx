<%@ WebService Language="C#" Class="LDRemoteManageAccount.LDRemoteManageAccount, LDRemoteManageAccount" %>
