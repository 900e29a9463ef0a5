<%@ Application Inherits="core.secure.Global" Language="C#" %>
