/*
 * Gives out LaunchPadShortcutForm dialogs through the ILaunchPadShortcutForm interface. Factories
 * are obtained only through GetInstance, and every call returns a new factory object with nothing
 * cached. Create(object) also sets the form's four text fields to empty strings.
 */
using System;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.PackagePages
{
	/// <summary>
	/// Provides with a ILaunchPadShortcutForm object.
	/// </summary>
	public class LaunchPadShortcutFormFactory : ILaunchPadShortcutFormFactory
	{
		public static ILaunchPadShortcutFormFactory GetInstance()
		{
			return new LaunchPadShortcutFormFactory();		
		}

		/// <summary>
		/// Private, so GetInstance is the only way to get a factory.
		/// </summary>
		private LaunchPadShortcutFormFactory()
		{
		}
		#region ILaunchPadShortcutFormFactory Members

        /// <summary>
        /// Create a LaunchPadShortcutForm Object.
        /// </summary>
        /// <returns>ILaunchPadShortcutForm object</returns>
		public ILaunchPadShortcutForm Create()
		{		
			return new LaunchPadShortcutForm();
		}

        /// <summary>
        /// Create a LaunchPadShortcutForm object with all its fields emptied.
        /// </summary>
        /// <param name="o">Not used.</param>
        /// <returns></returns>
		public ILaunchPadShortcutForm Create(object o)
		{
			// The argument is ignored. DisplayName, ApplicationPath, Description and CommandLine
			// are set to String.Empty whatever the form's constructor left in them.
			LaunchPadShortcutForm factory = new LaunchPadShortcutForm();
			factory.DisplayName = String.Empty;
			factory.ApplicationPath = String.Empty;
			factory.Description = String.Empty;
			factory.CommandLine = String.Empty;
			return factory;
		}
		#endregion
	}
}
