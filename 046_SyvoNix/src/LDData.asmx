<%@ WebService Language="C#" Class="SyvoNix.LDData, SyvoNix" %>
