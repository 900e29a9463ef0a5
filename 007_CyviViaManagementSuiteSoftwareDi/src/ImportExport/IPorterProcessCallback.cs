/*
 * Exports multicast domain representative machines to XML and imports such XML back into the
 * database. Export wraps each MACHINE_DATA in an MDRMachine and writes a Machine element holding
 * an Attributes element under a MulticastDomainRepresentative root. Import checks that layout,
 * rebuilds each MDRMachine, looks up its computer id by DeviceID and marks that computer as a
 * representative. All progress and every per-machine problem goes through IPorterProcessCallback.
 * One bad machine is skipped rather than ending the run.
 */
using System;
using System.Data.SqlClient;
using System.Xml;

using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;


namespace CyviVia.ManagementSuite.SoftwareDistribution.Business.ImportExport
{
public interface IPorterProcessCallback
	{
		void ReportProgress(string message);
	}

	public class MDRMachine
	{
        public string DeviceID { get { return deviceID; } set { deviceID = value; } }
        public string DisplayName { get { return displayName; } set { displayName = value; } }

        private string deviceID = string.Empty;
        private string displayName = string.Empty;


        //This constructor converts the "standard" MACHINE_DATA struct into the XML Schema compatible element
        public MDRMachine(MACHINE_DATA data)
        {
            DeviceID = data.szDeviceID;
            DisplayName = data.szDisplayName;
        }

        //Used during deserialization
        public MDRMachine() 
        { 
        }
    }


    public class MDRPorter
	{
		internal class MDRSchemaNames
		{
			internal static readonly string Root = "MulticastDomainRepresentative";
			internal static readonly string MachineEnvelope = "Machine";
			internal static readonly string MachineAttributes = "Attributes";
        }

		/// <summary>
		/// A new array is returned on every read, so no caller can change the list others see. The
		/// names match MDRMachine's properties and are given to XmlPorterHelper together with the
		/// machine's type.
		/// </summary>
		protected static string[] MDRAttributes
		{
			get
			{
                return new string[] {
									        "DeviceID",
									        "DisplayName",
                                        };
			}
		}

		/// <summary>
		/// Passed as the required list on import, so DeviceID is the only attribute a Machine
		/// element must carry.
		/// </summary>
		protected static string[] RequiredMDRAttributes
		{
			get
			{
                return new string[] {
									        "DeviceID",
									        };
			}
		}
    
		private CyviVia.ManagementSuite.Database.ITaskApi taskApi = new CyviVia.ManagementSuite.Database.TaskApi();


		protected static XmlNode BuildMDRMachineNode(string connectionString, XmlDocument document, MDRMachine machine, IPorterProcessCallback callback)
		{
			callback.ReportProgress(string.Format(L10n.GetString("ImportExport.ExportingMDRMachine"), machine.DisplayName));

			//Create the MDRMachine element
			XmlNode machineNode = document.CreateElement(MDRSchemaNames.MachineEnvelope);

			//Create the machine attributes
			XmlNode machineAttributesNode = document.CreateElement(MDRSchemaNames.MachineAttributes); ;
			XmlPorterHelper.FillXmlNode(document, ref machineAttributesNode, machine, machine.GetType(), MDRAttributes);
			machineNode.AppendChild(machineAttributesNode);

			return machineNode;
		}

		/// <summary>
		/// Returns the machine's computer id, or -1 on any failure. Callers test only the sign, so
		/// the reason reaches the user solely through callback.
		/// </summary>
		protected static int ExtractMDRMachine(string connectionString, XmlNode child, IPorterProcessCallback callback)
		{
			try
			{
				//Get the _MDRMachine node
				XmlNode attributesNode = child.FirstChild;
				// The Machine element's first child must be an Attributes element with at least
				// one child; anything else, including an empty Machine element, is rejected.
				if (attributesNode == null || attributesNode.ChildNodes == null || attributesNode.ChildNodes.Count == 0 ||
					MDRSchemaNames.MachineAttributes != attributesNode.Name)
				{
					callback.ReportProgress(L10n.GetString("ImportExport.MDRMachine.NoAttributesNode"));
					return -1; // -1 is error condition
				}

				//Assign to the _MDRMachine properties to the attributesNode attributes
				MDRMachine machine = new MDRMachine();
				if (!XmlPorterHelper.InitializeObjectFromXml(attributesNode, machine, machine.GetType(), MDRAttributes, RequiredMDRAttributes, callback))
				{
					return -1; // -1 is error condition
				}

				callback.ReportProgress(string.Format(L10n.GetString("ImportExport.ImportingMDRMachine"), (machine.DisplayName == null || machine.DisplayName.Length == 0) ? machine.DeviceID : machine.DisplayName));

				//Find the primary key for the target
				int machineID;
				try
				{
					ITaskApi api = new TaskApi();
					// The lookup uses DeviceID alone. A device unknown to the database is
					// reported, and the method falls through to -1.
					if (api.GetComputerObjid(machine.DeviceID, out machineID))
					{
						return machineID;
					}
					else
					{
						callback.ReportProgress(string.Format(L10n.GetString("ImportExport.MDRMachine.MachineNotFound"), (machine.DisplayName == null || machine.DisplayName.Length == 0) ? machine.DeviceID : machine.DisplayName));
					}
				}
				catch (PackageNotFoundException)
				{
				}
			}
			catch (Exception exception)
			{
				//Treat anything not specifically designed to be consumed by the ImportExport callback as an error
				callback.ReportProgress(string.Format(L10n.GetString("ImportExport.Package.ExceptionOccured"), exception.ToString()));
			}

			// Reached after a device that was not found, after a PackageNotFoundException, which
			// is swallowed without a report, or after any other exception, which is reported with
			// its full text.
			return -1;
		}


        /// <summary>
        /// Returns true only if at least one Machine element was added. An empty machines array
        /// yields false and a document holding just the root, and exported is always assigned.
        /// </summary>
        public static bool MDRMachinesToXml(string connectionString, MACHINE_DATA[] machines, out XmlDocument exported, IPorterProcessCallback callback)
		{
			exported = new XmlDocument();

			//Create XML Document Root element
			XmlNode root = exported.CreateElement(MDRSchemaNames.Root);
			exported.AppendChild(root);

			//Iterate through the machine array
            foreach (MACHINE_DATA data in machines)
			{
                MDRMachine machine = new MDRMachine(data);
				XmlNode xml = BuildMDRMachineNode(connectionString, exported, machine, callback);
				if (xml != null)
				{
					root.AppendChild(xml);
				}
			}
			
			return !(root.ChildNodes == null || 0 == root.ChildNodes.Count);
		}

		public static bool XmlToMDRMachines(string connectionString, XmlDocument document, IPorterProcessCallback callback)
		{
			//Validate top-level document elements
			if (document.ChildNodes == null || document.ChildNodes.Count == 0)
			{
				callback.ReportProgress(L10n.GetString("ImportExport.MDRMachine.EmptyXmlDocument"));
				return false;
			}

			XmlNode root = document.ChildNodes[0];
			// The representative root must be the first node or the one right after the
			// declaration; a comment or doctype before it is reported as an incorrect root.
			if ("xml" == root.Name) //Skip this if this is the xml version/encoding header line
			{
				root = root.NextSibling;
			}

			if (MDRSchemaNames.Root != root.Name)
			{	
				callback.ReportProgress(L10n.GetString("ImportExport.MDRMachine.IncorrectXmlRoot"));
				return false;
			}

			if (root.ChildNodes == null || root.ChildNodes.Count == 0)
			{
				callback.ReportProgress(L10n.GetString("ImportExport.MDRMachine.NoMachines"));
				return false;
			}

			foreach (XmlNode child in root.ChildNodes)
			{
                int machineID = ExtractMDRMachine(connectionString, child, callback);
				// Any id of zero or more counts as found; -1 marks a machine that was already
				// reported and skipped.
				if (-1 < machineID)
				{
                    CyviViaDatabase db = CyviViaDatabase.Get();

                    // check to see if the cyvivia record already exists
                    System.Data.DataRow row = db.ExecuteRowP("select * from cyvivia where Computer_Idn = ?", machineID);
                    
                    // if it doesn't, then insert it with SubnetDomainRep == 1
                    if (row == null)
                        db.ExecuteInsertP("CyviVia", new string[] { "Computer_Idn", "SubnetDomainRep" }, machineID , 1);
                    else
                    // if it does, then update it with SubnetDomainRep == 1
                    db.ExecuteNonQueryP("update Cyvivia set SubnetDomainRep = 1 where Computer_Idn = ?", machineID);
                }
			}

			// Returns true once the root has children, even if every machine was skipped. Import
			// only sets SubnetDomainRep to 1, so computers missing from the file keep whatever
			// flag they had.
			return true;
		}
		
		public static bool ImportMDRMachines(string connectionString, string path, IPorterProcessCallback callback)
		{
			//Read in the file and handoff to helper to create XmlDoc
			System.IO.StreamReader reader = new System.IO.StreamReader(path);
			XmlTextReader xmlReader = new XmlTextReader(reader);
			bool result;
			try
			{
				// With no resolver, the reader does not fetch external resources that the document
				// refers to.
				xmlReader.XmlResolver = null;
				XmlDocument document = new XmlDocument();
				// A missing file or malformed XML throws to the caller instead of being reported
				// through callback.
				document.Load(xmlReader);

				result = XmlToMDRMachines(connectionString, document, callback);
			}
			finally
			{
				//Cleanup
				xmlReader.Close();
				reader.Close();
			}
			return result;
		}
	}
}
