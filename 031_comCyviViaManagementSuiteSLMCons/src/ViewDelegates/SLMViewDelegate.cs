/*
 * Holds what a view delegate needs to reach the UI: the main form, the form's SLMBase object, a
 * settable controller and a resource manager, with string lookups passed through to the form.
 * listItemObject pairs a display name with a value so list controls show the name.
 */
using System.Windows;
using System.Windows.Controls;
using com.CyviVia.ManagementSuite.SLM.Console.Model;
using System.Resources;

namespace com.CyviVia.ManagementSuite.SLM.Console.View.ViewDelegates
{
    public class SLMViewDelegate
    {
        private SLM_Base _UIbase;
        private SLM_form _UIContainer;
        private ResourceManager SlmResources;

        public SlmController SLMController // enables the delegate to command the Controller
        {
            get;
            set;
        }

		public SLMViewDelegate(SLM_form SLMForm)
		{
			_UIContainer = SLMForm;
			_UIbase = SLMForm.SLMBase;
            // The ResourceManager uses the SLM_form type's full name as its base name and looks in
            // that type's assembly.
            SlmResources = new ResourceManager(typeof(SLM_form));
		}

		public SLM_Base UIbase
		{
			get { return _UIbase; }
			set { _UIbase = value; }
		}
		
		public SLM_form UIContainer
		{
			get { return _UIContainer; }
			set { _UIContainer = value; }
		}
        public string getString(string key)
        {
            return this._UIContainer.getString(key);
        }
		protected void ResetScroll(ListBox listBox) { }

        public class listItemObject
        {
            public listItemObject(string name, string value)
            {
                this.Name = name;
                this.Value = value;
            }
            public string Name { get; set; }
            public string Value { get; set; }
            public object itemType { get; set; }

            /// <summary>
            /// Returning Name makes controls that display an item's string form show the name
            /// rather than the class name.
            /// </summary>
            public override string ToString()
            {
                return this.Name;
            }
        }
    }
}
