using System.Xml.XPath;
using System.Data.SqlClient;

namespace CyviVia.ManagementSuite.PatchBiz
{
	/// <summary>
	/// Possible valid patch commands
	/// </summary>
	public enum ValidPatchCommands
	{
		/// <summary>
		/// COPYFILE
		/// </summary>
		COPYFILE,
		/// <summary>
		/// Copy
		/// </summary>
		Copy,
		/// <summary>
		/// EXECUTEFILE
		/// </summary>
		EXECUTEFILE,	
		/// <summary>
		/// Execute
		/// </summary>
		Execute,
		/// <summary>
		/// PUSHBUTTON
		/// </summary>
		PUSHBUTTON,
		/// <summary>
		/// ButtonClick
		/// </summary>
		ButtonClick,
		/// <summary>
		/// REPLACETEXTINFILE
		/// </summary>
		REPLACETEXTINFILE,
		/// <summary>
		/// ReplaceInFile
		/// </summary>
		ReplaceInFile,
		/// <summary>
		/// RunVbScript
		/// </summary>
		RunVbScript,
		/// <summary>
		/// SERVICECONTROL
		/// </summary>
		SERVICECONTROL,
		/// <summary>
		/// StartService
		/// </summary>
		StartService,
		/// <summary>
		/// StopService
		/// </summary>
		StopService,
		/// <summary>
		/// UNZIPFILE
		/// </summary>
		UNZIPFILE,
		/// <summary>
		/// Unzip
		/// </summary>
		Unzip,
		/// <summary>
		/// WriteRegistryValue
		/// </summary>
		WriteRegistryValue,
		/// <summary>
		/// REBOOT
		/// </summary>
		REBOOT,
		/// <summary>
		/// ConnectToShare
		/// </summary>
		ConnectToShare
	}
}
