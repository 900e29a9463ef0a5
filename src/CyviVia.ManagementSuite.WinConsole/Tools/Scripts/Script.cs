namespace CyviVia.ManagementSuite.WinConsole.Tools.Scripts
{
    /// <summary>A custom script of the core, as a node that can be dropped to schedule it by name.</summary>
    public class Script : TreeListNode
    {
        public Script(string name) : base(name)
        {
        }

        public string Name
        {
            get { return Text; }
        }

        public override bool CanItemCopy { get { return true; } }
        protected override bool CanItemDrag { get { return true; } }
    }
}
