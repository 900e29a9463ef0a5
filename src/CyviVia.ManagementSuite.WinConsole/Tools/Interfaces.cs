namespace CyviVia.ManagementSuite.WinConsole.Tools
{
    /// <summary>The scheduled tasks tool, as other tools reach it.</summary>
    public interface IScheduler
    {
        void SelectTask(int taskID);

        void SelectAndScheduleTask(int taskID);
    }

    /// <summary>
    /// A node of another tool that stands for a task configuration (dropped on the scheduled
    /// tasks tool, it becomes a task of that configuration under that name).
    /// </summary>
    public interface ITaskConfigNode
    {
        int TaskConfigId { get; }

        string TaskName { get; }
    }

    /// <summary>The distribution packages tool, as other tools reach it.</summary>
    public interface IPackageManager
    {
        void RefreshPackages();
    }

    /// <summary>
    /// The patch tool's agent behaviors, as the agent configuration pages reach them: each Get
    /// lists one kind (name by Guid), each Manage opens the tool on that kind and answers the
    /// behavior chosen (empty when none).
    /// </summary>
    public interface IAgentBehavior
    {
        System.Collections.Specialized.ListDictionary GetAVBehaviors();
        string ManageAVBehaviors();
        System.Collections.Specialized.ListDictionary GetCCMBehaviors();
        string ManageCCMBehaviors();
        System.Collections.Specialized.ListDictionary GetCVBehaviors();
        string ManageCVBehaviors();
        System.Collections.Specialized.ListDictionary GetFirewallBehaviors();
        string ManageFirewallBehaviors();
        string ManageFirewallBehaviors(string name, string value);
        System.Collections.Specialized.ListDictionary GetAgentBehaviorsWithGroup();
        string ManageAgentBehaviors(bool withGroup);
        string FormatAgentBehaviorForCommandline(string behavior, bool leaveOffAgentBehavior);
    }

    /// <summary>The alerting tool's rulesets (AlertBiz.EventConfigItem), as the agent configuration reaches them.</summary>
    public interface IEventConfig
    {
        System.Collections.ArrayList GetEventConfigs();
    }

    /// <summary>One agent behavior in a page's list: its name shown, its Guid the value; the pages sort them by name.</summary>
    public class AgentBehaviorItem : System.IComparable
    {
        private readonly string _name;
        private readonly string _value;

        public AgentBehaviorItem(string name, string value)
        {
            _name = name;
            _value = value;
        }

        public string BehaviorName { get { return _name; } }

        public string BehaviorValue { get { return _value; } }

        public override string ToString()
        {
            return _name;
        }

        public int CompareTo(object obj)
        {
            return string.Compare(_name, ((AgentBehaviorItem)obj)._name, System.StringComparison.CurrentCulture);
        }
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
