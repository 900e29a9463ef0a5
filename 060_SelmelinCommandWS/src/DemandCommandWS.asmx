<%@ WebService Language="C#" Class="Selmelin.CommandWS.DemandCommandWS, Selmelin.CommandWS" %>
