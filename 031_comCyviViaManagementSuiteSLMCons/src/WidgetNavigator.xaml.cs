/*
 * User control that exposes an ICommand through the SelectModelCommand dependency property, so a
 * parent can set or bind the command in markup. The CLR property only forwards to GetValue and
 * SetValue on the registered property, and WPF stores the value there.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Resources;
using System.Windows.Forms;
using System.Windows.Threading;

using com.CyviVia.ManagementSuite.SLM.Console.Slices;
using com.CyviVia.ManagementSuite.SLM.Console.Model;
using com.CyviVia.ManagementSuite.SLM.Console.View.WidgetNavigators;
namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
	public partial class WidgetNavigator : System.Windows.Controls.UserControl
	{
		#region Command

		// Declare command.
		public static readonly DependencyProperty SelectModelCommandProperty = DependencyProperty.Register("SelectModelCommand", typeof(System.Windows.Input.ICommand), typeof(WidgetNavigator));

		// .NET Property wrapper property. This is what the programmer sees.
		public System.Windows.Input.ICommand SelectModelCommand
		{
			// Bindings and markup call GetValue and SetValue on the registered property directly
			// and bypass this wrapper, so any logic added to the getter or setter would not run
			// for bound values. The name passed to Register must also keep matching this
			// property's name.
			get { return (System.Windows.Input.ICommand)GetValue(SelectModelCommandProperty); }
			set { SetValue(SelectModelCommandProperty, value); }
		}

		#endregion
	}
}
