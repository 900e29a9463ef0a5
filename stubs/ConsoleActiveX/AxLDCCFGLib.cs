namespace AxLDCCFGLib
{
    public delegate void _DLDccfgEvents_RefreshTasklogEventHandler(object sender, _DLDccfgEvents_RefreshTasklogEvent e);

    public class _DLDccfgEvents_RefreshTasklogEvent
    {
        public int taskID;

        public _DLDccfgEvents_RefreshTasklogEvent(int taskID)
        {
            this.taskID = taskID;
        }
    }

    /// <summary>Custom data forms control: it holds the rights the host hands in and shows them.</summary>
    public class AxLDccfg : ConsoleActiveX.AxControl
    {
        public event _DLDccfgEvents_RefreshTasklogEventHandler RefreshTasklog;

        public AxLDccfg() : base("Custom data forms") { }

        public int AllowView { get; private set; }
        public int AllowEdit { get; private set; }
        public int AllowDeploy { get; private set; }

        public void GetRBAValues(int allowView, int allowEdit, int allowDeploy)
        {
            AllowView = allowView;
            AllowEdit = allowEdit;
            AllowDeploy = allowDeploy;
            Status = string.Format("Custom data forms (view {0}, edit {1}, deploy {2})", allowView, allowEdit, allowDeploy);
        }

        /// <summary>Raised by the control after it scheduled a form's task.</summary>
        public void RaiseOnRefreshTasklog(object sender, _DLDccfgEvents_RefreshTasklogEvent e)
        {
            if (RefreshTasklog != null)
                RefreshTasklog(sender, e);
        }
    }
}
