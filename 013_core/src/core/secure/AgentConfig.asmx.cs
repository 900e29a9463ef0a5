using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Web;
using System.Web.Services;

using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.Database;

using CyviVia.ManagementSuite;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Authentication;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.UserManagement.Business;


namespace core.secure
{
	public class AgentConfig : System.Web.Services.WebService
	{
		#region Web Service code

		public AgentConfig()
		{
			//CODEGEN: This call is required by the ASP.NET Web Services Designer
			InitializeComponent();
		}

		#region Component Designer generated code
		
		//Required by the Web Services Designer 
		private IContainer components = null;
				
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);		
		}
		
		#endregion
		#endregion


		/// <summary>
		/// configuration support methods
		/// </summary>
		#region Configuration Support Methods

		/// <summary>
		/// This routine is an interface to the configuration manager
		/// </summary>
		/// <param name="configurationName">Name of the configuration to delete</param>
		/// <returns>true if the configuration was deleted, false otherwise</returns>
		[WebMethod]
		public bool Delete(string configurationName) 
		{
			try 
			{
				string panelManagerPath = System.IO.Path.Combine(Utility.SetupPath, "PanelManager.dll");
				Assembly panelManager = System.Reflection.Assembly.LoadFrom(panelManagerPath);
				Type panelMangerClass = panelManager.GetType("ClientConfig.ClientCfgPanelManager");
				MethodInfo panelDeleteConfiguration = panelMangerClass.GetMethod("DeleteConfiguration");

				return (bool)panelDeleteConfiguration.Invoke(null, new object[] {configurationName});
			} 
			catch(Exception ex) 
			{
				RollingLog.Log(ex.Message);				
			}

			return false;
		}

		/// <summary>
		/// This routine is an interface to the configuration manager
		/// </summary>
		/// <param name="newConfigurationName">The new name of the configuration</param>
		/// <param name="oldConfigurationName">Name of the configuration to rename</param>
		/// <returns>true if the configuration was renamed, false otherwise</returns>
		[WebMethod]
		public bool Rename(string newConfigurationName, string oldConfigurationName) 
		{
			try 
			{
				string panelManagerPath = System.IO.Path.Combine(Utility.SetupPath, "PanelManager.dll");
				Assembly panelManager = System.Reflection.Assembly.LoadFrom(panelManagerPath);
				Type panelMangerClass = panelManager.GetType("ClientConfig.ClientCfgPanelManager");
				MethodInfo panelRenameConfiguration = panelMangerClass.GetMethod("RenameConfiguration");

				return (bool)panelRenameConfiguration.Invoke(null, new object[] {newConfigurationName, oldConfigurationName, false});
			} 
			catch(Exception ex) 
			{
				RollingLog.Log(ex.Message);				
			}

			return false;
		}
	
		/// <summary>
		/// This routine is an interface to the configuration manager
		/// </summary>
		/// <param name="configurationName">The name of the configuration to update</param>
		/// <returns>true if the process started and returned with in 5 minutes, false otherwise</returns>
		[WebMethod]
		public bool Update(string configurationName) 
		{
			try 
			{
				string safeName = (configurationName ?? String.Empty).Replace("\"", String.Empty).TrimEnd('\\');
				string args = String.Format("/rebuild /name=\"{0}\"", safeName);

				ProcessStartInfo psi = new ProcessStartInfo(System.IO.Path.Combine(Utility.SetupPath, "createclientconfiguration.exe"), args);
				// 5 minutes
				using (Process proc = Process.Start(psi))
				{
					return proc.WaitForExit(300000);
				}
			} 
			catch(Exception ex) 
			{
				RollingLog.Log(ex.Message);
			}
			return false;
		}

		#endregion
	}

}
