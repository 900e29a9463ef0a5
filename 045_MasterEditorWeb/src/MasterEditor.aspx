<%@ Page Language="C#" %>
<!DOCTYPE html>
<%-- Hosts the payload editor (a Silverlight application, ClientBin/MasterEditor.xap); its services are under Services/. --%>
<html>
<head>
    <title>Master Editor</title>
    <style type="text/css">html, body, #silverlightControlHost { height: 100%; margin: 0; overflow: hidden; }</style>
</head>
<body>
    <div id="silverlightControlHost">
        <object data="data:application/x-silverlight-2," type="application/x-silverlight-2" width="100%" height="100%">
            <param name="source" value="ClientBin/MasterEditor.xap" />
            <param name="minRuntimeVersion" value="4.0.50826.0" />
            <param name="autoUpgrade" value="true" />
            <a href="http://go.microsoft.com/fwlink/?LinkID=149156" style="text-decoration: none">Get Microsoft Silverlight</a>
        </object>
    </div>
</body>
</html>
