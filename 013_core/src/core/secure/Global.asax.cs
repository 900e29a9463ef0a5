using System;
using System.ComponentModel;
using System.Security.Principal;
using System.Web;
using System.Web.SessionState;
using System.Web.Services;
using System.Web.Security;

using CyviVia.ManagementSuite.Diagnostics;

namespace core.secure
{
	public class Global : System.Web.HttpApplication
	{
		private IContainer components;

		public Global()
		{
			InitializeComponent();
		}	

		protected void Application_Start(Object sender, EventArgs e)
		{
		}
 
		protected void Session_Start(Object sender, EventArgs e)
		{
		}

		protected void Application_BeginRequest(Object sender, EventArgs e)
		{
		}

		protected void Application_EndRequest(Object sender, EventArgs e)
		{
		}

		protected void Application_AuthenticateRequest(object sender, EventArgs e) 
		{
		}

		protected void Application_Error(Object sender, EventArgs e)
		{
		}

		protected void Session_End(Object sender, EventArgs e)
		{
		}

		protected void Application_End(Object sender, EventArgs e)
		{
		}
        
		#region Web Form Designer generated code
		private void InitializeComponent()
		{    
			components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
