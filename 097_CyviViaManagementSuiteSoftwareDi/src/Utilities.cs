/*
 * Looks up a child element's text in an XML node and declares plain settings structs and a
 * command-builder interface; the parts share no state.
 */
using System;
using System.Data.SqlClient;
using CyviVia.ManagementSuite.Diagnostics;
using System.Xml;

namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler
{
	/// <summary>
	/// Little functions to add value
	/// </summary>
	public class Utilities
	{  
		/// <summary>
		/// Checks direct children only, not deeper descendants, and returns an empty string when
		/// nothing matches.
		/// </summary>
		public static string GetValueFromXML(XmlNode baseNode, string xmlName)
		{
			string resultString = "";
			XmlNodeList xmlNodes = baseNode.ChildNodes;
			// The loop stops at the first match with non-empty text; a match with empty text lets
			// the scan go on to later children.
			for(int i = 0; i < xmlNodes.Count && resultString == ""; i++)
			{
				if(xmlNodes[i].Name.ToUpper() == xmlName.ToUpper())
				{
                    resultString = xmlNodes[i].InnerText;
				}
			}

			return resultString;
		}
    }

    #region TaskInfo
    /// <summary>
    /// A class (a snippet may hold none); a new one, which a handler holds until its task information
    /// is read, holds null strings, zero numbers and false.
    /// </summary>
    public class TaskInfo
    {
      public string packageName; 
      public string packageDescription; 
      public string packageApmGuid;
      public string packagePrimaryFile; 
      public string packagePrimaryFileHash; 
      public int packageType; 
      public int apmType; 
      public bool apmStartNow; 
      public int apmFrequency; 
      public int apmPeriodicPeriod; 
      public int deliveryMethodType; 
      public bool bHasDependencies;
    }
    #endregion

    #region ThreadInfo
    public struct ThreadInfo
    {
      public int maxDistThreads;
    }
    #endregion

    /// <summary>
    /// Command line interface required by all command line wrappers
    /// </summary>
    public interface ICmdLine
    {
      [MTAThread]
      string BuildCmdLine();
      [MTAThread]
      string BuildFileDownloadCommand();
    }

  
}
