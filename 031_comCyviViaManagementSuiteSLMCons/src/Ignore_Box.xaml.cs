/*
 * Shows a borderless window that the user moves by dragging anywhere on its border and shuts with
 * a Close button bound to the Close command.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
  /// <summary>
  /// Interaction logic for Ignore_Box.xaml
  /// </summary>
  public partial class Ignore_Box : Window
  {
		/// <summary>
		/// public Ignore_Box constructor 
		/// </summary>
    public Ignore_Box()
    {
      // ApplicationCommands.Close has no built-in handler, so without this binding the Close
      // button would stay disabled.
      InitializeComponent();

	 
	  //Workaround to the behavior of the close button (WOB, window will not close on the parent window)
	  this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Close,
		(sender, args) => this.Close()));
	}

	/// <summary>
	/// Wired to the border's left-button-down event; DragMove needs the left button held and throws
	/// otherwise.
	/// </summary>
	public void DragWindow(object sender, MouseButtonEventArgs args)
	{
		this.DragMove();
	}
  }
}
