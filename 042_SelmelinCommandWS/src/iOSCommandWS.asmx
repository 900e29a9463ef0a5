<%@ WebService Language="C#" Class="Selmelin.CommandWS.iOSCommandWS, Selmelin.CommandWS" %>
