using System;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.Services;
using CyviVia.ManagementSuite.SoftwareDistribution.APMClientRequest;

namespace CyviVia.ManagementSuite.SoftwareDistribution.ApmService
{
	/// <summary>
	/// This provides the old APM data style for interface clients, still needed for software seeding.
	/// </summary>
	public class ApmService : System.Web.Services.WebService
	{
		public ApmService()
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

		/// <summary>
		/// This will retrieve the APM policy data for the device ID provided.
		/// </summary>
		/// <param name="id">Inventory Id for device</param>
		/// <returns>Array of APM data, at least one element in the event of an error.</returns>
		[WebMethod]
        public ClientResponse[] GetPolicies(string id, string[] ldapInfo)
		{
			ClientResponse[] data = null;

			ApmClientRequest apmRequest = new ApmClientRequest();
			using ( PerformanceLogging logging = PerformanceLogging.GetInstance(this.Context) )
			{
			    using ( DatabaseAccessor accessor = DatabaseAccessor.GetInstance() )
			    {
				    int objectId;
				    logging.SetCheckPoint("Getting policies");

				    if (apmRequest._taskapi.GetComputerObjid(CyviVia.ManagementSuite.Data.DB.db, id, out objectId))
				    {
					    apmRequest.GetResponse(CyviVia.ManagementSuite.Data.DB.db, id, objectId, ldapInfo, out data);
				    }
			    }

			    logging.SetCheckPoint("Building response");
			    if (null == data || 0 == data.Length)
			    {
				    ArrayList errorData = new ArrayList();
				    ClientResponse noData = new ClientResponse();
				    noData.category = ApmCategory.ERROR;
				    errorData.Add(noData);

				    data = (ClientResponse[])errorData.ToArray(typeof(ClientResponse));
			    }

			    return data;
            }
		}

	}
}
