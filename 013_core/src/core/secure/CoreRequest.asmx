<%@ WebService Language="C#" Class="core.secure.CoreRequest, core.secure" %>
