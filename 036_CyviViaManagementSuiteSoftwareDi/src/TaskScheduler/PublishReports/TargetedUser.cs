/*
 * Represents one report recipient as a tree-list node, keeping the user's name as the node text
 * and the e-mail address alongside it.
 */
using System.Windows.Forms;
using CyviVia.ManagementSuite.SharedLibrary;
using CyviVia.ManagementSuite.WinConsole;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler.PublishReports
{
	/// <summary>
	/// Class for data storage
	/// </summary>
	public class TargetedUser : TreeListNode
	{
		private string _email = string.Empty;
		
		#region Properties
		
		/// <summary>
		/// Reads and writes the inherited node Text, so renaming the user changes what the tree
		/// shows.
		/// </summary>
		public string UserName
		{
			get
			{
				return Text;
			}
			set
			{
				Text = value;
			}
		}
		
		/// <summary>
		/// Read-only: only the constructor sets it, storing the given value as passed.
		/// </summary>
		public string Email
		{
			get
			{
				return _email;
			}
		}

		#endregion
		
		#region methods
		
		/// <summary>
		/// Ctor - Used when loading related users
		/// </summary>
		public TargetedUser(int id, string name, string email, int imageIndex)
		{
			ID = id;
			Text = name;
			_email = email;
			ImageIndex = imageIndex;
		}

		#endregion
	}
}
