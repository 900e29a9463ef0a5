/*
 * Exposes the software distribution wizard through ISDMakIni by passing each call unchanged to a
 * single COM wizard object, which is created on first use and then reused.
 */
using SDMAKINILib;

namespace CyviVia.ManagementSuite.WinConsole.Tools
{
	public class SDWizard : ISDMakIni
	{

		SDWizardCOMClass _sdWizard;

		/// <summary>
		/// Creates the COM object on first access, so every method acts on the same wizard
		/// instance.
		/// </summary>
		SDWizardCOMClass Wizard
		{
			get
			{
				if ( _sdWizard == null )
				{
					_sdWizard = new SDWizardCOMClass();
				}
				return _sdWizard;
			}
		}

		public bool CreateWin32CustomScript( ref string scriptName, ref int taskId, string username, string password )
		{
			return Wizard.CreateWin32CustomScript( ref scriptName, ref taskId, username, password );
		}

		public bool CreateMacintoshPackage(ref string scriptName, ref int taskId, string username, string password)
		{
			return Wizard.CreateMacintoshPackage( ref scriptName, ref taskId, username, password );
		}

		public bool CreateFileDeployment( ref string scriptName, string username, string password )
		{
			return Wizard.CreateFileDeployment( ref scriptName, username, password );
		}

		public bool CreateCustomScript( ref string scriptName )
		{
			return Wizard.CreateCustomScript( ref scriptName );
		}
	}
}
