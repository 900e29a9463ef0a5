<%@ Application Language="C#" %>
<script runat="server">
    // The data layer's assembly finder, from the setup folder (registry LdmainPath), once at start.
    void Application_Start(object sender, EventArgs e)
    {
        LaunchPad.Services.AssemblyFinder.ActivateAssemblyFinder();
    }
</script>
