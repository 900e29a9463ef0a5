/*
 * Sends delete, rename and update requests for a named agent configuration to the core's
 * AgentConfig web service. All three share one cached service proxy. Each one turns any exception
 * into a logged message and a false result.
 */
using System;

using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.WinConsole;

using PanelManager.AgentConfig;



namespace PanelManager
{
	/// <summary>
	/// Summary description for RemoteAdmin.
	/// This class handles the comunications with the agentconfig service.
	/// </summary>
	internal class RemoteAdmin
	{
		#region Privates
		private static AgentConfig.AgentConfig _coreRequest = null;
		#endregion


        #region Private Functions
        private static AgentConfig.AgentConfig GetCoreRequest()
		{
			// Created once and reused; the URL and credentials are fixed at the first call, so
			// later changes to the core or the user are not picked up.
			if (_coreRequest == null)
			{
				AgentConfig.AgentConfig coreRequest = new AgentConfig.AgentConfig();
				// Timeout is in milliseconds, so 300000 is five minutes.
				coreRequest.Timeout = 300000;

				// pass the credentials to the service
				coreRequest.Url = string.Format(@"http://{0}/cyvivia/managementsuite/core/core.secure/AgentConfig.asmx", Global.Core);
				coreRequest.Credentials = Global.MainForm.NTUser.Credential;
				
				_coreRequest = coreRequest;
			}
			return _coreRequest;
		}

        
        #endregion

        #region Public Functions
        public static bool Delete(string configurationName)
		{
			try 
			{
				AgentConfig.AgentConfig coreRequest = GetCoreRequest();
				return coreRequest.Delete(configurationName);
			}
			catch (Exception e )
			{
				RollingLog.Log(e.Message);
			}
			return false;
		}

		public static bool Rename(string newConfigurationName, string oldConfigurationName)
		{
			try 
			{
				AgentConfig.AgentConfig coreRequest = GetCoreRequest();
				// The new name comes first and the old name second.
				return coreRequest.Rename(newConfigurationName, oldConfigurationName);
			}
			catch (Exception e)
			{
				RollingLog.Log(e.Message);
			}
		
			return false;
		}

		public static bool Update(string configurationName)
		{
			try 
			{
				AgentConfig.AgentConfig coreRequest = GetCoreRequest();
				return coreRequest.Update(configurationName);
			}
			catch (Exception e)
			{
				RollingLog.Log(e.Message);
			}
			return false;
		}
	
        #endregion
		
	}
}
