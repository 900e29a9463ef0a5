<%@ WebService Language="C#" Class="Selmelin.APNSWS.APNSWS, Selmelin.APNSWS" %>
