<%@ WebService Language="C#" Class="CustJobRemoteService.CustJobRemote, CustJobRemoteService" %>
