<%@ WebService Language="C#" Class="core.secure.AgentConfig, core.secure" %>
