/*
 * Web service methods that change device inventory, list agent configurations and push the agent
 * to an unmanaged device, plus helpers for scheduled tasks, ini scripts, packages, delivery
 * methods and queries. Each web method first calls AuthenticateUser and does nothing when it
 * returns null. Exceptions are caught and logged, and the method returns an error code or null
 * instead. Inventory changes are either written as a scan file in the ldscan folder or inserted as
 * rows in one database transaction. The script helpers share the lazily created TaskApi, and
 * FixScriptsInDb runs them in a set order to bring the database in line with the .ini files on
 * disk.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Services;
using System.Collections.Specialized;
using System.Xml;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.UserManagement.Business;
using CyviVia.ManagementSuite.UserManagement.Common;

namespace CyviVia.ManagementSuite.MBSDK
{
	public partial class MBSDK : System.Web.Services.WebService
	{
		#region Methods
	
		
		/// <summary>
		/// Writes the value as a one-record scan file rather than updating the database directly.
		/// On success the caller gets AttrValue back. If the device is unknown it gets the
		/// not-found message, and on any exception it gets the exception message.
		/// </summary>
		[WebMethod (EnableSession=true, Description="SetMachineData sets the BNF value on the machine specified by the GUID. "+ 
            "If successful it will return the value otherwise it will return an exception string")]
		public string SetMachineData (string GUID, String FullBnf,String AttrValue)
		{	
			// Starts as the caller's value, so the method echoes AttrValue when nothing replaces
			// it.
			String	  retVal=AttrValue;
			try
			{
				CyviViaDatabase _database = this.AuthenticateUser ();
				if (_database != null)
				{
					// ExecuteScalarP returns the given default 0 when no row matches, so only a
					// positive id counts as found.
					int computerIdn = _database.ExecuteScalarP ("select Computer_Idn from Computer where DeviceId = ? ", 0, new object [] {GUID.Trim ()});
					if (computerIdn > 0)
					{
						// Each entry in the scan file is one line, so a CR or LF in any input
						// would split it into extra records. The input is rejected with an
						// exception, which the catch turns into the returned message.
						if (HasLineBreak (GUID) || HasLineBreak (FullBnf) || HasLineBreak (AttrValue))
						{
							throw new ArgumentException ("Line breaks are not allowed in inventory data");
						}

						string ldPath = GetLdPath ();
						ldPath += "ldscan\\";

						// The content is first built in a temp file and only placed into the
						// ldscan folder once it is complete.
						string tempFile = System.IO.Path.GetTempFileName ();

						// The name is "SDK" plus a random number from 0 to 999, for example
						// "SDK417". Copy overwrites, so two calls that draw the same number
						// replace each other's file.
						String fileName = "SDK";
						// Seeded from the clock ticks truncated to int, so each call gets a fresh
						// seed.
						System.Random rand = new Random((int)System.DateTime.Now.Ticks);
						fileName += rand.Next(1000).ToString();
						using (StreamWriter sw = new StreamWriter(tempFile, false, System.Text.Encoding.Default))
						{
							sw.WriteLine ("Device ID = "+GUID);

							// The first dot-separated segment is dropped, and the rest lose their
							// surrounding quotes and are joined with " - ". For example,
							// Computer."Custom Data"."Owner" becomes Custom Data - Owner.
							String[] stringArray = FullBnf.Split('.');
							String stringItems="";
							for (int index=1;index<stringArray.Length;index++)
							{
								if (stringItems.Length>0)
									stringItems += " - ";
								stringItems+= stringArray[index].Trim(new Char[]{'"'});
							}

							// Produces a line such as Custom Data - Owner = blue, after the Device
							// ID line.
							sw.WriteLine (stringItems+" = "+AttrValue);
							// Closed before the copy so that all buffered text is on disk.
							sw.Close();
					
							// The file first lands in ldscan without an extension and only gains
							// the .ims extension through the move. A name ending in .ims therefore
							// exists only once the full content has been copied.
							File.Copy(tempFile, ldPath+fileName, true);
							File.Move(ldPath+fileName, ldPath+fileName+".ims");
							File.Delete (tempFile);
						}
					}
					else
					{
						retVal = "Machine specified by GUID not found in the database";
					}
				}
			}
			catch (Exception exc)
			{
			
				DateTime	curDate = DateTime.Now;
				// The three inputs fill the {0}, {1} and {2} placeholders. The exception message
				// is concatenated into the format text itself.
				this.Log (curDate.ToString()+" - Exception in  SetMachineData, GUID = {0}, FullBNF = {1}, AttrValue = {2}, Message = "+exc.Message, GUID, FullBnf, AttrValue);
				retVal = exc.Message;
			}
			GC.Collect();
			return retVal;
		}

		/// <summary>
		/// True when the string holds a carriage return or line feed. Null counts as having none.
		/// </summary>
		private static bool HasLineBreak(string value)
		{
			return value != null && value.IndexOfAny (new char[] {'\r', '\n'}) >= 0;
		}

		/// <summary>
		/// Case-insensitive and ignores surrounding spaces, so " server " passes. Null input
		/// throws.
		/// </summary>
		private bool IsValidType(string type)
		{
			bool valid = false;
			string typeU = type.Trim().ToUpper();
			if ((typeU.Equals("COMPUTER")) || (typeU.Equals("WORKSTATION")) || (typeU.Equals("SERVER")) || (typeU.Equals("MAC")) || (typeU.Equals("POCKET PC")) || (typeU.Equals("PALM")) || (typeU.Equals("RIM")))
				valid = true;
			return valid;
		}
		private bool IsValidAddress(string ip)
		{
			ip = ip.Trim ();
			bool valid	= true;

			try 
			{
				char[] splitChars	= {'.'};
				string[] parts		= ip.Split (splitChars);

				if (parts.Length	!= 4)
				{
					return false;
				}

				for (int i=0; i<4; i++)
				{
					// Convert.ToByte throws for text that is not a number from 0 to 255. The catch
					// below turns that into false, so the comparisons themselves never reject
					// anything.
					if (Convert.ToByte (parts[i], 10) <0 || Convert.ToByte (parts[i], 10) >255)
					{
						throw new Exception ();
					}
				}
			}
			catch 
			{ 
				valid	= false; 
			}
			return valid;
		}
		/// <summary>
		/// Inserts the Computer, NetworkSoftware, Tcp and optional CompSystem rows in one
		/// transaction and returns the new Computer_Idn. It returns -1 when validation,
		/// authentication or any insert fails.
		/// </summary>
		[WebMethod (EnableSession=true, Description="Add computer adds the computer specified by the parameters."+
            "Type can be COMPUTER ,WORKSTATION, SERVER, MAC, POCKET PC, PALM, RIM "+
            "If successful it will return  the computer_Idn "+
            "General error is -1")]
		public int AddComputerEx (string deviceName, string type, string ipAddress, string IPName, string macAddress, string assetTag)
		{
			int computer_Idn = -1;
			int networkSoftware_Idn = -1;
			try
			{
				// Device name, type, IP address and IP name must be non-empty, the address must be
				// dotted IPv4 and the type must be in the allowed list. A null argument here
				// throws, and the outer catch logs it and returns -1.
				if (deviceName.Length>0 && type.Length>0 && ipAddress.Length>0 && IPName.Length>0 && IsValidAddress (ipAddress) && IsValidType (type))
				{
					CyviViaDatabase _database = this.AuthenticateUser ();
					if (_database != null)
					{
                        _database.BeginTransaction ();
			
						try
						{
							// The id returned by this insert is used as the foreign key for every
							// later row. DeviceId is set to "UNASSIGNED" instead of a GUID.
							computer_Idn = _database.ExecuteInsert ("Computer",new string [] {"DeviceName","DisplayName","Type", "DeviceId", "ScanType"}, new object[] {deviceName, deviceName, type.ToUpper (), "UNASSIGNED", "User Added"});

							//add the networksoftware
							if (macAddress != null && macAddress.Length > 0)
							{
								// The Tcp row below refers to this NetworkSoftware id, so this row
								// is always inserted, with or without a MAC address.
								networkSoftware_Idn = _database.ExecuteInsert ("NetworkSoftware",new string [] {"Computer_Idn", "NicAddress"}, new string []{ computer_Idn.ToString (), macAddress});
							}
							else
							{
								networkSoftware_Idn = _database.ExecuteInsert ("NetworkSoftware",new string [] {"Computer_Idn"}, new string []{computer_Idn.ToString ()});
							}
							
							//add the tcp entry
							_database.ExecuteInsert ("Tcp",new string [] {"Computer_Idn", "NetworkSoftware_Idn", "Address", "HostName"}, new object[] {computer_Idn.ToString (), networkSoftware_Idn, IpAddressString.Pad (ipAddress), IPName});

							//add asset tag
							if (assetTag != null && assetTag.Length > 0)
							{
								_database.ExecuteInsert ("CompSystem",new string [] {"Computer_Idn", "AssetTag"}, new string []{computer_Idn.ToString (), assetTag});
							}
							
							_database.CommitTransaction ();
						}
						catch(Exception ex)
						{
							// Any failed insert undoes all rows added so far. The method then
							// reports -1, not a partly created id.
							_database.RollbackTransaction ();
							computer_Idn = -1;
                            this.Log(DateTime.Now.ToString() + " - Exception in  Add computer, Message = "+ex.Message);
						}
					}
				}

			}
			catch (Exception exc)
			{
			
				this.Log (DateTime.Now.ToString()+" - Exception in  Add computer, Message = "+exc.Message);
			}
            GC.Collect();
			return computer_Idn;
		}


		[WebMethod (EnableSession=true, Description="Add computer adds the computer specified by the parameters."+
            "Type can be COMPUTER ,WORKSTATION, SERVER, MAC, POCKET PC, PALM, RIM "+
            "If successful it will return  the computer_Idn "+
            "General error is -1")]
		public int AddComputer (string deviceName, string type, string ipAddress, string IPName)
		{	
			// Same as AddComputerEx, with no MAC address and no asset tag, so only the Computer,
			// NetworkSoftware and Tcp rows are written.
			return AddComputerEx(deviceName, type, ipAddress, IPName, null, null);
		}

		[WebMethod (EnableSession=true, Description="Delete computer deletes the computer specified by the fully qualified IP Name. "+
            "If successful it will return 1 "+
            "If the computer does not exist 2 "+
            "General error is -1")]
		public int DeleteComputerByIPName (string ipName)
		{	
			int returnVal = -1;
			try
			{
				CyviViaDatabase _database = this.AuthenticateUser ();
				if (_database != null)
				{
					// Looks up the device through its Tcp host name. The default 0 means no row
					// matched, which gives return code 2.
					int computer_Idn = _database.ExecuteScalarP ("select Computer_Idn from Tcp where HostName = ? ", 0, new object [] {ipName.Trim ()});
					if (computer_Idn == 0) 
					{
						returnVal = 2;
					}
					else
					{
						// If the delete throws, the catch logs it and the result stays -1.
						InternalDeleteComputer(computer_Idn, _database);
						returnVal = 1;
					}
				}
			}
			catch (Exception exc)
			{
			
				this.Log (DateTime.Now.ToString()+" - Exception in  Delete computer, Message = "+exc.Message);
			}
            GC.Collect();
			return returnVal;
		}

		[WebMethod (EnableSession=true, Description="Delete computer deletes the computer specified by the GUID. "+
            "If successful it will return 1 "+
            "If the computer does not exist 2 "+
            "General error is -1")]
		public int DeleteComputerByGUID (string GUID)
		{	
			int returnVal = -1;
			try
			{
				CyviViaDatabase _database = this.AuthenticateUser ();
				if (_database != null)
				{
					// Same flow as the host-name variant, but matched on the device GUID in the
					// Computer table.
					int computer_Idn = _database.ExecuteScalarP("select Computer_Idn from Computer where DeviceId = ? ", 0, new object [] {GUID.Trim()});
					if (computer_Idn == 0) 
					{
						returnVal = 2;
					}
					else
					{
						InternalDeleteComputer(computer_Idn, _database);
						returnVal = 1;
					}
				}
			}
			catch (Exception exc)
			{
			
				this.Log (DateTime.Now.ToString()+" - Exception in  Delete computer, Message = "+exc.Message);
			}
            GC.Collect();
			return returnVal;
		}

		/// <summary>
		/// Passes one id, boxed in an object array, to the data layer's bulk DeleteDevices call.
		/// </summary>
		private void InternalDeleteComputer (int computer_Idn, CyviViaDatabase _database)
		{
			ArrayList computerIds = new ArrayList();
			computerIds.Add (computer_Idn);
			object dds = computerIds.ToArray ();

			_database.IDal.DeleteDevices (_database.ConnectionString, ref dds);

		}

		[WebMethod (EnableSession=true, Description="Returns a list of Client configurations. "+
            "If successful it will return a list of client configuration names "+
            "If it is not successful it will return null")]
		public string[] GetClientConfigurations ()
		{	
			// Stays null when authentication fails or the query throws. With no rows the result is
			// an empty array.
			string [] returnVal = null;
			try
			{
				CyviViaDatabase _database = this.AuthenticateUser ();
				if (_database != null)
				{
					DataTable dt = _database.ExecuteDataTable (string.Format ("select Name from ClientConfig"));

					returnVal	= new string[dt.Rows.Count];
					int index	= 0;
					foreach (DataRow dr in dt.Rows) 
					{
						returnVal[index] = dr["Name"].ToString();
						index++;
					}
				}
			}
			catch (Exception exc)
			{
			
				this.Log (DateTime.Now.ToString()+" - Exception in  Get client configuration, Message = "+exc.Message);
			}
            GC.Collect();
			return returnVal;
		}
       
		/// <summary>
		/// Creates a task bound to an agent task configuration, adds the one unmanaged device and
		/// starts it at once. It returns the new task id on success. It returns 2 if the
		/// configuration name is unknown, 1 if the task could not be added, and -1 when
		/// authentication, the scheduled-task write permission or any step fails.
		/// </summary>
		[WebMethod (EnableSession=true, Description="PushClientToUnmanaged will push the DALSALOR "+
            "client to an unmanaged device. "+
            "If successful it will return the taskid "+
            "If it unable to create the task then it will return a 1 "+
            "If it unable to find the client configuration then it will return a 2 "+
            "General error is -1")]
		public int PushClientToUnmanaged (int unmanagedDeviceId, string clientConfigName, string taskName, string reserved)
		{	
			int taskId = -1;
			try
			{
				CyviViaDatabase _database = this.AuthenticateUser();
				if (_database != null && this.CheckPermission (Permissions.Type.SCHEDULEDTASKS, Permissions.PermissionChoice.WRITE))
				{

					// Create new task
					TASK_DATA task_data	= new TASK_DATA ();
					// The value returned is the id of a newly added task configuration built from
					// the client configuration, not the ClientConfig_Idn itself.
					int clientConfigId	= GetClientConfigurationID (_database, clientConfigName);

					if (clientConfigId != -1)
					{
						task_data.cfgid = clientConfigId;
						task_data.consoleuserid = _database.IDal.UserID;
						task_data.taskName = taskName;

						taskId	= CyviVia.ManagementSuite.Database.Tasks.Task.Add (_database, task_data);
						if (taskId > 0)
						{
							int[] unmanagedids	= new int[1];
							int[] computerids	= null;

							// Add all computers to task
							unmanagedids[0]	=  unmanagedDeviceId;

							// Translate ids
							UnManagedApi.TranslateUnManagedIds(_database, unmanagedids, out computerids);

							// Add to task
							CyviVia.ManagementSuite.Database.Tasks.TaskMachine.AddComputersToTask (_database, taskId, computerids,(int)CyviVia.ManagementSuite.Database.Tasks.TaskMachine.DetailTypes.Unmanaged, 0);
					
							// start the task
			
							CyviVia.ManagementSuite.SoftwareDistribution.Business.Task taskNow = new CyviVia.ManagementSuite.SoftwareDistribution.Business.Task (taskId, _database.ConnectionString, _database.IDal.UserID);
							// Starting the task does not depend on reserved. A non-empty reserved
							// value only registers the task with AddTaskToAsync after the start.
							taskNow.StartNow (_database.CoreName);


							if (reserved.Length > 0)
							{
								//collect the reserved code
								this.AddTaskToAsync(reserved, taskId, _database);
							}
						}
						else
						{
							taskId	= 1;						
						}
					}
					else
					{
						taskId = 2;
					}
				}
			}
			catch (Exception exc)
			{
			
				this.Log (DateTime.Now.ToString()+" - Exception in  push client to unmanaged, Message = "+exc.Message);
			}
            GC.Collect();
			return taskId;
		}

		private int GetClientConfigurationID (CyviViaDatabase database, string clientConfigName)
		{
			// When several rows share the name, the first one is used. When there is none, the
			// result is -1.
			DataTable dt = database.ExecuteDataTableP ("select ClientConfig_Idn from ClientConfig where Name= ? ", new object [] {clientConfigName});
			if (dt != null && dt.Rows.Count > 0) 
			{
				// Product type 1 with update false creates parameters of the form "7\tFalse" for
				// configuration 7.
				return this.AddTaskConfiguration (database, Convert.ToInt32 (dt.Rows[0]["ClientConfig_Idn"]), 1, false);
			}

			return -1; 
		}

		#region Task configuration
		/// <summary>
		/// Builds the task configuration name "AgentConfig {id}" and tab-separated parameters.
		/// Product type 2 adds a third field with the BMC flag, for example "7\tFalse\tTrue". Any
		/// other product type sends the id and the update flag.
		/// </summary>
		private int AddTaskConfiguration (CyviViaDatabase database, int clientConfigIdn, int productType, bool update)
		{
			string name = string.Format ("AgentConfig {0}", clientConfigIdn);
			string parameters;
			if (productType == 2)
			{
				bool bmcEnabled = this.IsBMCEnabled (database, clientConfigIdn);
				parameters = string.Format ("{0}\t{1}\t{2}", clientConfigIdn.ToString (), false.ToString (), bmcEnabled.ToString ());
			}
			else
			{
				parameters = string.Format ("{0}\t{1}", clientConfigIdn, update.ToString ());
			}

			return this.AddTaskConfiguration ("Agent Configuration", name, "{1993BFA8-538E-47df-9791-6DF74241EEE8}", parameters);
		} 
		
		/// <summary>
		/// Registers a task configuration under the snapin named by taskType, with the parameters
		/// encoded as UTF-8 bytes. It returns -1 if the snapin is not found, otherwise whatever
		/// TaskApi.AddTaskConfiguration returns. The guid argument is not used in the body.
		/// </summary>
		private int AddTaskConfiguration (string taskType, string name, string guid, string parameters)
		{
			int retVal = -1;
			
			/* initialize data variables */
			SNAPIN_DATA		snapinData = new SNAPIN_DATA();
			// A new TaskApi instance is used here, not the shared one from the TaskApi property.
			TaskApi			taskApi = new TaskApi ();
			TASK_CFG_DATA	taskCfg = new TASK_CFG_DATA ();

			/* Check if the snapin exists */
			if (!taskApi.FindSnapin(taskType, out snapinData))
				taskApi.FindSnapin(taskType, out snapinData);

			/* If we found a snapin, add the task configuration to the database */
			if (snapinData.exeid != -1)
			{
				taskCfg.exeid = snapinData.exeid;
				taskCfg.szCfgName = name;
				taskCfg.sParams = System.Text.Encoding.UTF8.GetBytes (parameters);
				retVal = taskApi.AddTaskConfiguration (taskCfg);
			}

			return retVal;
		}

		/// <summary>
		/// Reads the configuration's Settings XML and OsType. The result is true if commonsettings
		/// has specialoptions set to "bmc only", or if the monitoring component is selected and the
		/// OS type is Windows. Missing values or any parsing error give false.
		/// </summary>
		private bool IsBMCEnabled (CyviViaDatabase dataBase, int ClientConfig_Idn)
		{
			bool isBMCEnabled = false;
			try
			{
				DataRow dataRow = dataBase.ExecuteRowP ("Select Settings, OsType from ClientConfig where ClientConfig_Idn = ?", new object[] { ClientConfig_Idn });
				if (dataRow != null && !Convert.IsDBNull (dataRow["Settings"]) && !Convert.IsDBNull (dataRow["OsType"]))
				{
					// A direct cast, so the column must already hold a value that unboxes to
					// OSType.
					OSType osType = (OSType) dataRow["OsType"];
					// Settings is stored as UTF-8 bytes. Surrounding whitespace is trimmed before
					// LoadXml.
					string configData = System.Text.Encoding.UTF8.GetString ((byte[])dataRow["Settings"]).Trim ();

					XmlDocument xmlDocument = new XmlDocument ();
					xmlDocument.LoadXml (configData);

					XmlNode node;

					//1. check if common settings is bmc only
					bool isBMCOnly = false;
					XmlNodeList list = xmlDocument.GetElementsByTagName ("commonsettings");
					if (list != null && list.Count > 0)
					{
						// Only the first commonsettings element is examined.
						XmlAttributeCollection attributes = list.Item(0).Attributes;
						node = attributes.GetNamedItem ("specialoptions");
						if (node != null)
						{
							isBMCOnly = node.Value == "bmc only";
						}
					}

					//2. check if mon block monitoring is selected for windown clients
					bool monitoringEnabled = false;
					list = xmlDocument.GetElementsByTagName ("component");
					// Only the first component named "monitoring" decides the result. The loop
					// stops there whether it is selected or not.
					foreach (XmlNode component in list)
					{
						node = component.Attributes.GetNamedItem ("name");
						if (node != null && node.Value == "monitoring")
						{
							node = component.Attributes.GetNamedItem ("selected");
							if (node.Value != "yes") break;

							monitoringEnabled = true;
							break;
						}
					}
					
					isBMCEnabled = isBMCOnly || (monitoringEnabled && OSType.Windows == osType);
				}
			}
			catch (System.Exception e)
			{
				System.Diagnostics.Trace.WriteLine ("IsBMCEnabled: " + e.Message);
			}
			
			return isBMCEnabled;
		}

		#endregion

		
	
		// Ini script methods
		/// <summary>
		/// Registers the custjob.exe snapin 
		/// </summary>
		/// <returns>Reg id of the custjob.exe snapin</returns>
		protected int RegisterCustjobScheduleExe()
		{
			// Looks up the snapin. If it is missing, it is registered with SNAPIN_EXE_NAME and
			// looked up again. Failure at either step throws, so the caller never gets an id for
			// an unregistered snapin.
			SNAPIN_DATA snapinData = new SNAPIN_DATA (); 
			if(!TaskApi.FindSnapin (SNAPIN_NAME, out snapinData))
			{
				if (!TaskApi.RegisterTaskSnapin(SNAPIN_NAME, SNAPIN_EXE_NAME, ""))
					throw new Exception();

				if (!TaskApi.FindSnapin (SNAPIN_NAME, out snapinData))
					throw new Exception();
			}

			return snapinData.exeid;
		}

		/// <summary>
		/// Gets an array of all the scripts in the task configuration table
		/// </summary>
		/// <returns>An array of TCScript items</returns>
		protected TCScript[] GetDbScripts()
		{
			int			lastScriptIdn = -1;
			ArrayList	scriptList = new ArrayList();
			while (true)
			{  
				// Entries are walked in order by passing the last seen Script_Idn. An entry with
				// Script_Idn -1 ends the list and is not added.
				TCScript script = TaskApi.GetNextScriptTableEntry (lastScriptIdn);
				lastScriptIdn = script.Script_Idn;

				if (-1 == lastScriptIdn)
					break;

				scriptList.Add(script); 
			}

			return (TCScript[]) scriptList.ToArray (typeof (TCScript));
		}

		/// <summary>
		/// Gets the task api object
		/// </summary>
		public TaskApi TaskApi
		{
			get 
			{
				// Created on first use and then reused, so every helper that goes through this
				// property shares one TaskApi and any state set on it, such as the current console
				// user.
				if (_taskApi == null)
				{
					_taskApi = new TaskApi ();
				}
				return _taskApi;
			}
		}

		/// <summary>
		/// Gets the string the TaskApi wants for various types
		/// </summary>
		/// <param name="tp">package type</param>
		/// <returns>Type of the package in the format that the Task code wants</returns>
		protected string GetPkgTypeString (TYPES tp)
		{
			// GetPkgType maps these strings back, so the two methods round-trip for the six known
			// types. Any other type becomes "UNKNOWN".
			string retVal = "";
			switch (tp)
			{
				case TYPES.MSI:
					retVal = "MSI";
					break;
				case TYPES.UPDATE:
					retVal = "SWD";
					break;
				case TYPES.EXEC:
					retVal = "EXEC";
					break;
				case TYPES.BATCH:
					retVal = "BATCH";
					break;
				case TYPES.MACPKG:
					retVal = "MAC";
					break;
				case TYPES.LINUXPKG:
					retVal = "LINUX";
					break;
				default:
					retVal = "UNKNOWN";
					break;
			}

			return retVal;
		}
		
		/// <summary>
		/// Gets an actual type from a string url
		/// </summary>
		/// <param name="type">The string type from the parameter</param>
		/// <returns>Returns a TYPE</returns>
		protected TYPES GetPkgType (string type)
		{
			TYPES retVal = TYPES.NONE;
			// The match is case-sensitive, so "msi" gives TYPES.NONE.
			switch (type)
			{
				case "MSI":
					retVal = TYPES.MSI;
					break;
				case "SWD":
					retVal = TYPES.UPDATE;
					break;
				case "EXEC":
					retVal = TYPES.EXEC;
					break;
				case "BATCH":
					retVal = TYPES.BATCH;
					break;
				case "MAC":
					retVal = TYPES.MACPKG;
					break;
				case "LINUX":
					retVal = TYPES.LINUXPKG;
					break;
				default:
					retVal = TYPES.NONE;
					break;
			}

			return retVal;
		}

		/// <summary>
		/// Gets the string for the delivery type
		/// </summary>
		/// <param name="dmType">Type that the function wants converted to a string</param>
		/// <returns>A string with the delivery type</returns>
		protected string GetDeliveryType(DELIVERY_METHODS dmType)
		{
			string retVal = "";
			switch (dmType)
			{
				case DELIVERY_METHODS.Push:
					retVal = "PUSH";
					break;
				case DELIVERY_METHODS.Pull:
					retVal = "PULL";
					break;
				case DELIVERY_METHODS.PushAndPull:
					retVal = "PUSHANDPULL";
					break;
				case DELIVERY_METHODS.Multicast:
					retVal = "MULTICAST";
					break;
				default:
					retVal = "UNKNOWN";
					break;
			}


			return retVal;
		}

		/// <summary>
		/// Gets the actuall delivery type from a string passed in
		/// </summary>
		/// <param name="deliverytype">The string passed in</param>
		/// <returns>The delivery type</returns>
		protected DELIVERY_METHODS GetDeliveryTypeFromString(string deliverytype)
		{
			// Input is uppercased first, so "push" matches. Unknown text gives NONE, and null
			// throws.
			switch (deliverytype.ToUpper ())
			{
				case "PULL":
					return DELIVERY_METHODS.Pull;

				case "PUSH":
					return DELIVERY_METHODS.Push;

				case "MULTICAST":
					return DELIVERY_METHODS.Multicast;

				case "PUSHANDPULL":
					return DELIVERY_METHODS.PushAndPull;

				default:
					return DELIVERY_METHODS.NONE;
			}

		}


		/// <summary>
		/// Gets the current recurring type
		/// </summary>
		/// <param name="t">the task being gotten</param>
		/// <returns>a string that has the recurring type</returns>
		protected string GetRecurring (Task t)
		{
			// The flags are tested in order, and the last true one wins. A task marked both Daily
			// and Hourly reports "Hour".
			string retVal = "";

			if (t.Recurring)
			{
				if (t.Monthly)
					retVal = "Month";
				if (t.Daily)
					retVal = "Day";
				if (t.Weekly)
					retVal = "Week";
				if (t.Hourly)
					retVal = "Hour";
			}
			else
			{
				retVal = "No";
			}


			return retVal;
		}

		/// <summary>
		/// Gets all the task configs from the database for a snapin
		/// </summary>
		/// <param name="snapinName">snapin name we are searching for</param>
		/// <returns>Task_Cfg_Data array with the snapins from the database</returns>
		protected TASK_CFG_DATA[] GetDbTaskConfigs(string snapinName)
		{
			// Gathers configurations with a find-first then find-next walk until a call returns
			// false. If none exist, the result is an empty array.
			TASK_CFG_DATA currentTaskConfig = new TASK_CFG_DATA();
			bool found = TaskApi.FindFirstTaskConfiguration (snapinName, out currentTaskConfig);
			ArrayList configs = new ArrayList();

			while (found)
			{
				configs.Add(currentTaskConfig);
				found = TaskApi.FindNextTaskConfiguration (out currentTaskConfig);
			}
			return (TASK_CFG_DATA[]) configs.ToArray (typeof (TASK_CFG_DATA));
		}	

		/// <summary>
		/// Gets a hashtable with all the .ini files in the scripts folder
		/// </summary>
		/// <returns></returns>
		protected HybridDictionary GetFileScripts()
		{
			// Maps each .ini file name without its extension, for example "backup" for
			// scripts\backup.ini, to a ScriptStatus. FixScriptsInDb matches database entries
			// against these keys.
			HybridDictionary scriptList = new HybridDictionary();
			string ldPath = GetLdPath();
			ldPath += "scripts\\";
			string[] files = Directory.GetFiles (ldPath, "*.ini");
			foreach (string file in files)
			{
				scriptList[Path.GetFileNameWithoutExtension(file)] = new ScriptStatus(file); 
			}
			return scriptList;
		}
		
		/// <summary>
		/// Adds a script to the inidb table and the ini script tasks
		/// </summary>
		/// <param name="custjobExeId">The exeid that custjob.exe was registed with</param>
		/// <param name="fullScriptPath">the path that the scripts are located in</param>
		protected void AddScript(int custjobExeId, string fullScriptPath)
		{
			TASK_CFG_DATA taskCfg = new TASK_CFG_DATA ();
			taskCfg.cfgid = -1;
			taskCfg.exeid = custjobExeId;
			taskCfg.szCfgName = Path.GetFileNameWithoutExtension (fullScriptPath);
			// The parameter is the file name followed by "=", and the last byte is then
			// overwritten with 0. For example, "backup.ini=" is stored as "backup.ini" followed by
			// a zero byte.
			taskCfg.sParams = System.Text.Encoding.UTF8.GetBytes (Path.GetFileName (fullScriptPath) + "=");
			taskCfg.sParams[taskCfg.sParams.Length - 1] = 0;

			// A -1 result means the configuration was not added. That throws before any script
			// table entry is written.
			taskCfg.cfgid = TaskApi.AddTaskConfiguration (taskCfg);

			if (-1 == taskCfg.cfgid)
				throw new Exception();

		
			TCScript script = new TCScript ();
			script.ConsoleUser_Idn = 1;
			script.FileName = taskCfg.szCfgName;
			script.Private = 0;

			// A database error here is only logged. The task configuration added above stays in
			// place.
			try
			{
				TaskApi.AddScriptTableEntry (script, true);
			}
			catch (System.Data.OleDb.OleDbException e)
			{
				this.Log ("couldn't add {0}: {1}", script, e.Message);
			}
		}
		

		/// <summary>
		/// Cleans up the inidb and the script tasks table
		/// </summary>
		/// <param name="fileScripts">A list of .ini files in the scripts folder</param>
		protected void FixScriptsInDb(HybridDictionary fileScripts)
		{
			// The snapin is registered first because AddScript needs its exe id when it adds
			// missing scripts.
			int custjobExeId = RegisterCustjobScheduleExe();
		
			// remove scripts/configs that have no .ini file in the scripts folder
			TCScript[] dbScripts = GetDbScripts();
			// Script entries whose FileName has no matching .ini key are deleted.
			foreach (TCScript script in dbScripts)
			{
				if (!fileScripts.Contains(script.FileName))
				{
					TaskApi.DeleteScriptTableEntry (script, true);
				}
			}
			// Configurations without a file are deleted. Those with one flag their ScriptStatus as
			// present, and the final loop reads that flag to decide which files still need
			// AddScript.
			TASK_CFG_DATA[] dbTaskConfigs = GetDbTaskConfigs(SNAPIN_NAME);
			foreach (TASK_CFG_DATA taskCfg in dbTaskConfigs)
			{	
				if (!fileScripts.Contains(taskCfg.szCfgName))
				{
					TaskApi.DeleteTaskConfiguration (taskCfg.cfgid);
				}
				else
				{
					((ScriptStatus) fileScripts[taskCfg.szCfgName])._inDb = true;
				}
			}

			// add scripts/configs for .ini files that aren't in the database
			foreach (string key in fileScripts.Keys)
			{
				if (!(((ScriptStatus)fileScripts[key])._inDb))
					AddScript(custjobExeId, ((ScriptStatus)fileScripts[key])._fullPath);
			}
		}
		
		/// <summary>
		/// Determines if a script should be visible to the user passed in
		/// </summary>
		/// <param name="baseScriptName">the base script name without path</param>
		/// <param name="consoleUserIdn">the console user idn</param>
		/// <returns>bool representing if the use should see the script</returns>
		protected bool UserShouldSeeScript(string baseScriptName, int consoleUserIdn)
		{
			string ldPath = GetLdPath();
			ldPath += "scripts\\";

			// Builds the full path from the ld folder, for example ...\scripts\backup.ini for
			// "backup".
			string filen = ldPath + baseScriptName + ".ini";

			// The user is set on the shared TaskApi before the access check.
			TaskApi.SetCurrentConsoleUserIdn (consoleUserIdn);
			
			// Any access value greater than -2 counts as visible.
			bool retVal = TaskApi.CheckScriptAccess (filen, consoleUserIdn, TaskApi.IsAdministrator ()) > -2;
			return retVal;
		}

		/// <summary>
		/// This will go through the packages and get the matching package id from the database
		/// </summary>
		/// <param name="PkgName">The name of the package to look for</param>
		/// <returns>The Pkg id or 0 if it was not found</returns>
		protected int GetPackageId(string PkgName, CyviViaDatabase _database)
		{
		
			int retId = 0;

			PackageTypes packageTypes = new PackageTypes (_database.ConnectionString);
			// The name comparison ignores case, and the first match wins. If nothing matches, the
			// result is 0.
			foreach (Package package in packageTypes.LoadAllPackagesTurbo())
			{
				if (string.Compare (package.Name, PkgName, true) == 0)
				{
					retId = package.Id;
					break;
				}
			}
			return retId;
		}

		/// <summary>
		/// This will get the provisioing delivery method if the user wants it
		/// </summary>
		/// <param name="_database">Database to use</param>
		/// <returns>The provisioning id or the first in the list</returns>
		protected int GetProvisioningDeliveryMethod(CyviViaDatabase _database)
		{
			int retId = 0;
			
			// Only delivery method types 3 and 4 are searched. A method with id 11 is preferred,
			// otherwise the last id seen is kept. If neither type has any method, the call throws.
			for (int i = 3; i < 5; i++)
			{
				DELIVERY_METHODS theType = (DELIVERY_METHODS) i;
				DeliveryMethodTypes methodTypes = new DeliveryMethodTypes (_database.ConnectionString, theType);

				ArrayList types = methodTypes.GetMethods();
				foreach (DeliveryMethod method in types)
				{
					if (method.Id == 11)
					{
						retId = method.Id;
						break;
					}

					retId = method.Id;
				}

				if (retId == 11)
					break;
			}
			
			if (retId == 0)
			{
				throw new Exception ("Failed to find a valid delivery method");
			}

			return retId;
		}

		protected DeliveryMethod GetDeliveryMethodByID (int id, CyviViaDatabase _database)
		{
			// Scans delivery method types 0 to 4 and returns the first method with the id, or null
			// if none has it.
			for (int i = 0; i < 5; i++)
			{
				DELIVERY_METHODS theType = (DELIVERY_METHODS) i;
				DeliveryMethodTypes methodTypes = new DeliveryMethodTypes (_database.ConnectionString, theType);

				ArrayList types = methodTypes.GetMethods();
				foreach (DeliveryMethod method in types)
				{
					if (method.Id == id)
					{
						return method;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Gets a delivery method ID from the name passed in
		/// </summary>
		/// <param name="DeliveryName">string with the delivery name</param>
		/// <param name="_database">Optional database to query against if we need to</param>
		/// <returns>deliver id ot 0 if ilt fails</returns>
		protected int GetDeliveryMethodId(string DeliveryName, CyviViaDatabase _database)
		{
			
			int retId = 0;
			DeliveryMethodTypes methodTypes;
			ArrayList types;
			
			// Stops at the first method, across types 0 to 4, whose name matches ignoring case.
			// The outer loop relies on a found id being greater than 0, and 0 is returned when
			// nothing matches.
			for (int i = 0; i < 5; i++)
			{
				DELIVERY_METHODS theType = (DELIVERY_METHODS) i;
				methodTypes = new DeliveryMethodTypes (_database.ConnectionString, theType);

				types = methodTypes.GetMethods();
				foreach (DeliveryMethod method in types)
				{
					if (method.Name.ToUpper() == DeliveryName.ToUpper())
					{
						retId = method.Id;
						break;
					}
				}

				if (retId > 0)
					break;
			}


			//make sure we clean these up
			methodTypes = null;
			types = null;
			GC.Collect();

			return retId;
		}
		
		/// <summary>
		/// Gets a query ID based on the string passed in
		/// </summary>
		/// <param name="targets">string passed in that identifies the query</param>
		/// <returns>integer with the query item or 0 if it failed </returns>
		protected int GetQueryIdn(string targets, CyviViaDatabase _database)
		{
			int retVal = 0;

			try
			{
				if (string.IsNullOrEmpty(targets))
				{
					return retVal;
				}

				// Matches queries of type 0 by exact name, owned by the current user or by user 1.
				// When several rows match, the first row's Query_Idn is used.
				DataTable dt = _database.ExecuteDataTableP ("select Query_Idn, Name from Query where QueryType = ? AND ConsoleUser_Idn in (?,?) AND Name = ?", new object [] {0, _database.IDal.UserID, 1, targets});
				if (dt != null && dt.Rows.Count > 0) 
				{
					retVal = Convert.ToInt32(dt.Rows[0][0].ToString().Trim());
				}
			}
			catch (Exception e)
			{
				// An error is logged and the result stays 0, the same value as for an empty or
				// unknown name.
				Log ("Exception on GetQueryIdn " + e.Message);
			}

			
			return retVal;
		}
		#endregion
     
	}

}
