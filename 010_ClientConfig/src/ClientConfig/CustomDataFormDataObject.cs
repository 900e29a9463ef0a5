/*
 * Holds two string choices for custom data forms, how forms are updated and when the form is
 * shown, and stores them as attributes of a CustomDataForm element. OnOk writes the attributes and
 * OnLoad reads them back from the same XmlDocument, so the attribute names in both must match
 * exactly. BuildMsi acts only when Pm.msiApi is set and the CustomDataForms component is active.
 * The update choice picks the PARAMS value in ldcustom.ini, and the display choice adds a Run
 * registry value, adds ldscnhlp.ini entries, or adds nothing.
 */
using System;
using System.Xml;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Tools.Scripts;
using CyviVia.ManagementSuite.SimpleMsi;
using Version=System.Version;

namespace ClientConfig
{
    public class CustomDataFormDataObject : ClientConfigDataObject
    {
	    /// <summary>
	    /// BuildMsi compares only against index 0: "manual" writes a blank PARAMS entry, and any
	    /// other value writes the network form path. The order of these entries therefore matters.
	    /// </summary>
	    public static string[] updateOptions = new string[2] {"manual", "automatic"};
        /// <summary>
        /// BuildMsi tests only indexes 0 and 1, so "cyviviaProgram" (index 2, the constructor
        /// default) adds no launch entry at all.
        /// </summary>
        public static string[] displayFormOptions = new string[3] {"startup", "inventoryScanner", "cyviviaProgram"};

		private string _updateMethod;
        private string _dispalyFormMethod;

        #region public properties
        /////////////////////////////////////////////////////////////////////////////
		// PUBLIC PROPERTIES
		/////////////////////////////////////////////////////////////////////////////
        public string UpdateMethod
		{
			set
			{
				_updateMethod = value;
			} //Set

			get
			{
				return _updateMethod;
			} // Get
		} // UpdateMethod
		
        public string DispalyFormMethod
		{
			set
			{
				_dispalyFormMethod = value;
			} //Set

			get
			{
				return _dispalyFormMethod;
			} // Get
		} // DisplayFormMethod

        #endregion public properties

		
        /////////////////////////////////////////////////////////////////////////////
		// CONSTRUCTORS
		/////////////////////////////////////////////////////////////////////////////
		public CustomDataFormDataObject()
		{
			tagName				= "CustomDataForm"; 
            _updateMethod		= "manual";
			_dispalyFormMethod	= "cyviviaProgram";
		} // CustomDataFormDataObject - constructor	

		/////////////////////////////////////////////////////////////////////////////
		// Save out the settings in the UI to the XmlDoc.
		// returns true if XmlDocument has been defined.
		// returns false if XmlDocument is NULL.
		//
		// Test this if you are lost, to see the ap save format
		/////////////////////////////////////////////////////////////////////////////
		public override bool OnOk(XmlDocument settings)
		{
			bool iRetVal = false;
			//using XML document                       
			if (!InitXmlDoc(settings)) return false;

            try
            {
                //add attribute
                AppendAttribute("updateMethod", this.UpdateMethod);
                // OnLoad looks the attribute up by this same spelling, so renaming it on one side
                // only breaks the round trip.
                AppendAttribute("dispalyFormMethod", this.DispalyFormMethod);

                FinalizeXmlDoc();
                iRetVal = true;
            } // try
            catch (Exception exc)
            {
                iRetVal = false;
            } // catch

			return iRetVal;
		}

		/////////////////////////////////////////////////////////////////////////////
		// Load the settings in the XmlDoc into "this".
		// The Properties page will call this method to repopulate the user interface.
		/////////////////////////////////////////////////////////////////////////////
		public override bool OnLoad(XmlDocument settings)
		{
            bool iRetVal			= false;

			try
			{						
				XmlNodeList nodeList = settings.GetElementsByTagName(tagName);

				foreach (XmlNode node in nodeList)
				{
					XmlAttributeCollection attributes = node.Attributes;
					// GetNamedItem returns null when the attribute is absent, so reading .Value
					// then throws and OnLoad returns false, possibly after UpdateMethod was
					// already overwritten. With several matching elements the last one wins; with
					// none the method returns true and keeps the current values.
					XmlNode currentNode = attributes.GetNamedItem("updateMethod");
					UpdateMethod = currentNode.Value;
					
					attributes = node.Attributes;
					currentNode = attributes.GetNamedItem("dispalyFormMethod");
					DispalyFormMethod = currentNode.Value;
				} // foreach
				
				iRetVal = true;

			} // try
			catch (Exception exc)
			{
				iRetVal = false;			
			} // catch

			return iRetVal;
		} // OnLoad
	
		/////////////////////////////////////////////////////////////////////////////
		/// Method that should be overwritten by each derivation 
		/// to add Msi Elements
		/////////////////////////////////////////////////////////////////////////////
		public override bool BuildMsi()
		{
			bool iRetValue		= false;

			try
			{
                if (Pm.msiApi != null && Pm.IsComponentActive(ComponentType.CustomDataForms))
                {
                    // A null UpdateMethod makes Equals throw, so BuildMsi returns false.
                    if (UpdateMethod.Equals(updateOptions[0]))
                    {
                        Pm.msiApi.AddIniFileEntry("ldcustom.ini", "LDCLIENTDIR", "PARAMS", "i", " ");
                    }
                    else
                    {
                        // Example: with a core server named CORE1 the PARAMS value becomes
                        // \\CORE1\ldlogon\*.frm.
                        string customFormlocation = string.Format(@"\\{0}\ldlogon\*.frm", GetCoreInfo.csGetCoreserverName());
                        Pm.msiApi.AddIniFileEntry("ldcustom.ini", "LDCLIENTDIR", "PARAMS", "i", customFormlocation);
                    }

                    // For "startup", the CustomDataRunKey property holds the quoted ldcstm32.exe
                    // /s command, and the Run value [CustomDataRunKey] resolves to it when
                    // installed, so the form runs at user logon.
                    if (DispalyFormMethod.Equals(displayFormOptions[0]))
                    {
                        Pm.msiApi.AddProperty("CustomDataRunKey", @"""[LDCLIENT]\ldcstm32.exe"" /s", @"[LDCLIENT]\ldcstm32.exe");
                        Pm.msiApi.AddRegistryValue(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", "CyviViaCustomData", "[CustomDataRunKey]");
                    }
                    else if (DispalyFormMethod.Equals(displayFormOptions[1]))
                    {
                        // For "inventoryScanner", the three entries share the suffix 1, so
                        // together they describe one launch in the EXECUTE WIN32 section.
                        Pm.msiApi.AddIniFileEntry("ldscnhlp.ini", "LDCLIENTDIR", "EXECUTE WIN32", "LAUNCH1", @"[LDCLIENT]\ldcstm32.exe /s");
                        Pm.msiApi.AddIniFileEntry("ldscnhlp.ini", "LDCLIENTDIR", "EXECUTE WIN32", "TIMEOUT1", @"600");
                        Pm.msiApi.AddIniFileEntry("ldscnhlp.ini", "LDCLIENTDIR", "EXECUTE WIN32", "RUNASLOGGEDINUSER1", @"TRUE");
                    }
                }

                // Also reached when msiApi is null or the component is inactive, so true does not
                // mean anything was added.
                iRetValue = true;
			} // try
			catch (Exception exc)
			{
				iRetValue = false;			
			} // catch

			return iRetValue;
		} // BuildMsi - method
	} //class CustomDataFormDataObject

} // namespace ClientConfig
