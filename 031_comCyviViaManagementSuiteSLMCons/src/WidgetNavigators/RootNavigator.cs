/*
 * Holds a name and a count as plain read-write properties behind IRootNavigator. The constructor
 * assigns both through the setters, and nothing here validates or derives either value.
 */
using com.CyviVia.ManagementSuite.SLM.Console.Model;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;

namespace com.CyviVia.ManagementSuite.SLM.Console.View.WidgetNavigators
{
    public class RootNavigator : IRootNavigator
    {
        private string _name;
        private int _count;

        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
            }
        }

        public int Count
        {
            get
            {
                return _count;
            }

            set
            {
                _count = value;
            }
        }

        /// <summary>
        /// Accepts any name, including null, and any count, including zero or negative.
        /// </summary>
        public RootNavigator ( string inName, int inCount )
        {
            Name = inName;
            Count = inCount;
        }
    }
}
