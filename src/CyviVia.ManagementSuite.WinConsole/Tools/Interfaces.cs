namespace CyviVia.ManagementSuite.WinConsole.Tools
{
    /// <summary>The scheduled tasks tool, as other tools reach it.</summary>
    public interface IScheduler
    {
        void SelectTask(int taskID);

        void SelectAndScheduleTask(int taskID);
    }

    /// <summary>The distribution packages tool, as other tools reach it.</summary>
    public interface IPackageManager
    {
        void RefreshPackages();
    }
}

namespace CyviVia.ManagementSuite.WinConsole.Plugins
{
    /// <summary>The OS deployment wizard a plug-in offers the console.</summary>
    public interface IOSDWizard
    {
        bool CreateNewScript(out string scriptName);

        bool ModifyScript(ref string scriptName);

        bool LaunchCollectionManager();
    }
}

namespace CyviVia.ManagementSuite.WinConsole
{
    /// <summary>The software distribution script wizard a plug-in offers the console.</summary>
    public interface ISDMakIni
    {
        bool CreateWin32CustomScript(ref string scriptName, ref int taskId, string username, string password);

        bool CreateMacintoshPackage(ref string scriptName, ref int taskId, string username, string password);

        bool CreateFileDeployment(ref string scriptName, string username, string password);

        bool CreateCustomScript(ref string scriptName);
    }

    /// <summary>The alert filter settings dialog a plug-in offers the console.</summary>
    public interface IAlertFilterSettings
    {
        int DisplaySettingsDialog(string appName, string caption);
    }
}
