<%@ Application Language="C#" Inherits="Mobile.MDMSecure.Global" %>
