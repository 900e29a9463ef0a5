<%@ Page Language="C#" Inherits="LaunchPad.Cloud.Default" AutoEventWireup="true" %>
<!DOCTYPE html>
<html>
<head><title>LaunchPad</title></head>
<body>
<% if (IsIOS) { %>
    <p id="platform">LaunchPad for iOS</p>
<% } else if (IsAndroid) { %>
    <p id="platform">LaunchPad for Android</p>
<% } else { %>
    <p id="platform">Open this page on an iOS or Android device.</p>
<% } %>
    <p id="server"><%= MDMServer %></p>
</body>
</html>
