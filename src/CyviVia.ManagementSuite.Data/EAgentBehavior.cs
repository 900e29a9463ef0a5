/*
 * An agent behavior (agent settings, security settings, delivery method...): one AgentBehavior
 * row of a BehaviorType whose settings are name/value pairs. The row's BehaviorXML column holds
 * the behavior as XML; loading reads the pairs back from it (OnDeserializeBehaviorXML), and each
 * save writes it and then the behavior file the agents read (FilePath, under
 * ldlogon\AgentBehaviors). New makes the class that handles a behavior type; the classes of
 * other assemblies are found by name, as exported containers find theirs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using CyviVia.ManagementSuite.Diagnostics;

namespace CyviVia.ManagementSuite.Data
{
	public class EAgentBehavior : Exportable
	{
		public class NameValuePair
		{
			[XmlAttribute] public string Name;
			[XmlAttribute] public string Val;

			public NameValuePair()
			{
			}

			public NameValuePair(string name, string val)
			{
				Name = name;
				Val = val;
			}
		}

		private const string BusinessAssembly = "CyviVia.ManagementSuite.SoftwareDistribution.Business";
		private const string PatchAssembly = "patchbiz";
		private const string PatchBehaviors = "CyviVia.ManagementSuite.PatchBiz.AgentBehaviors.";

		[EColumn] public BehaviorTypeEnum BehaviorType;
		[EColumn, XmlIgnore] public string BehaviorXML;
		public List<NameValuePair> values = new List<NameValuePair>();

		/// <summary>
		/// Whether the behavior is the default one of its type.
		/// </summary>
		[XmlIgnore] public bool Default;

		protected string _lastErrorMessage;

		public EAgentBehavior()
		{
		}

		public override string TableName
		{
			get { return "AgentBehavior"; }
		}

		public override string EnumerateFilter
		{
			get { return BehaviorType == BehaviorTypeEnum.Unknown || BehaviorType == BehaviorTypeEnum.Invalid ? "" : "e.BehaviorType = " + (int)BehaviorType; }
		}

		#region Pairs

		private NameValuePair Find(string name)
		{
			return values.Find(delegate(NameValuePair pair) { return String.Compare(pair.Name, name, true) == 0; });
		}

		private static string ToText(object val)
		{
			if (val is Enum)
				val = Convert.ToInt64(val);
			return Convert.ToString(val, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Adds a pair (even when one of that name exists).
		/// </summary>
		public void AddPair(string name, object val)
		{
			values.Add(new NameValuePair(name, ToText(val)));
		}

		/// <summary>
		/// Sets the value of the pair of that name, adding it when missing.
		/// </summary>
		public void SetPair(string name, object val)
		{
			NameValuePair pair = Find(name);
			if (pair == null)
				AddPair(name, val);
			else
				pair.Val = ToText(val);
		}

		/// <summary>
		/// The value of the pair of that name; null when there is none.
		/// </summary>
		public string GetValue(string name)
		{
			NameValuePair pair = Find(name);
			return pair == null ? null : pair.Val;
		}

		public int GetIntValue(string name)
		{
			return GetIntValue(name, 0);
		}

		/// <summary>
		/// The value as a number; defaultValue when the pair is missing or not a number.
		/// </summary>
		public int GetIntValue(string name, int defaultValue)
		{
			int value;
			return Int32.TryParse(GetValue(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}

		/// <summary>
		/// True for "true" (any case) and "1".
		/// </summary>
		public bool GetBool(string name)
		{
			string value = GetValue(name);
			return value != null && (value.Trim() == "1" || String.Compare(value.Trim(), "true", true) == 0);
		}

		/// <summary>
		/// Takes a copy of the other behavior's pairs.
		/// </summary>
		public void CopyValues(EAgentBehavior source)
		{
			values = new List<NameValuePair>();
			foreach (NameValuePair pair in source.values)
				values.Add(new NameValuePair(pair.Name, pair.Val));
		}

		/// <summary>
		/// The number of pair names whose value differs between the two behaviors (a pair missing
		/// on one side counts); 0 when they hold the same settings.
		/// </summary>
		public int CompareNameValuePairs(EAgentBehavior other)
		{
			int differences = 0;
			foreach (NameValuePair pair in values)
			{
				NameValuePair match = other.Find(pair.Name);
				if (match == null || match.Val != pair.Val)
					differences++;
			}
			foreach (NameValuePair pair in other.values)
			{
				if (Find(pair.Name) == null)
					differences++;
			}
			return differences;
		}

		#endregion

		#region Load and save

		public override void OnLoadFromDB(RowHelper rh, DBLoadSaveLevel whatToLoad)
		{
			base.OnLoadFromDB(rh, whatToLoad);
			if (!String.IsNullOrEmpty(BehaviorXML))
				OnDeserializeBehaviorXML();
		}

		/// <summary>
		/// Takes the pairs from BehaviorXML.
		/// </summary>
		protected virtual void OnDeserializeBehaviorXML()
		{
			try
			{
				using (StringReader reader = new StringReader(BehaviorXML))
					CopyValues((EAgentBehavior)new XmlSerializer(GetType()).Deserialize(reader));
			}
			catch (Exception e)
			{
				RollingLog.Log("EAgentBehavior: unreadable settings of {0}: {1}", Guid, e.Message);
			}
		}

		protected override void OnSaveToDB(bool failIfCoresDontMatch, DBLoadSaveLevel whatToSave)
		{
			using (StringWriter writer = new StringWriter())
			{
				new XmlSerializer(GetType()).Serialize(writer, this);
				BehaviorXML = writer.ToString();
			}
			base.OnSaveToDB(failIfCoresDontMatch, whatToSave);
			try
			{
				SaveToFile(FilePath);
			}
			catch (Exception e)
			{
				_lastErrorMessage = e.Message;
				RollingLog.Log("EAgentBehavior: cannot write {0}: {1}", FilePath, e.Message);
			}
		}

		#endregion

		#region Files

		[XmlIgnore]
		public string FilePath
		{
			get { return Path.Combine(Path.Combine(DB.LDLogonPath, "AgentBehaviors"), Guid + ".xml"); }
		}

		/// <summary>
		/// The file name of earlier releases, by row ID.
		/// </summary>
		[XmlIgnore]
		public string FilePathOld
		{
			get { return Path.Combine(Path.Combine(DB.LDLogonPath, "AgentBehaviors"), ID + ".xml"); }
		}

		/// <summary>
		/// Writes the file the agents read.
		/// </summary>
		public virtual void SaveToFile(string path)
		{
			ExportToFile(path, true);
		}

		/// <summary>
		/// Writes the behavior's XML to path; false on failure, or the failure thrown with
		/// throwOnError.
		/// </summary>
		public bool ExportToFile(string path, bool throwOnError)
		{
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllBytes(path, ExportToByteArray());
				return true;
			}
			catch (Exception e)
			{
				_lastErrorMessage = e.Message;
				RollingLog.Log("EAgentBehavior.ExportToFile {0}: {1}", path, e.Message);
				if (throwOnError)
					throw;
				return false;
			}
		}

		#endregion

		#region Static

		/// <summary>
		/// A new behavior of that type, of the class that handles it.
		/// </summary>
		public static EAgentBehavior New(BehaviorTypeEnum behaviorType)
		{
			Type type = null;
			switch (behaviorType)
			{
				case BehaviorTypeEnum.DM_Push:
				case BehaviorTypeEnum.DM_Pull:
				case BehaviorTypeEnum.DM_PushPull:
				case BehaviorTypeEnum.DM_Multicast:
				case BehaviorTypeEnum.Invalid:
					type = ExportableContainer.GetType(BusinessAssembly, BusinessAssembly + ".EDeliveryMethod");
					break;
				case BehaviorTypeEnum.ReplicationBehavior:
					type = ExportableContainer.GetType(BusinessAssembly, BusinessAssembly + ".ReplicationBehavior");
					break;
				case BehaviorTypeEnum.AntiVirus:
					type = ExportableContainer.GetType(PatchAssembly, PatchBehaviors + "AVBehavior");
					break;
				case BehaviorTypeEnum.Firewall:
				case BehaviorTypeEnum.WindowsFirewall:
					type = ExportableContainer.GetType(PatchAssembly, PatchBehaviors + "FirewallBehavior");
					break;
				case BehaviorTypeEnum.EndpointSecurity:
					type = ExportableContainer.GetType(PatchAssembly, PatchBehaviors + "EndpointSecurity");
					break;
				case BehaviorTypeEnum.HIPS:
					type = ExportableContainer.GetType(PatchAssembly, PatchBehaviors + "HipsState");
					break;
				case BehaviorTypeEnum.DeviceControl:
					type = ExportableContainer.GetType(PatchAssembly, PatchBehaviors + "DeviceControl");
					break;
				case BehaviorTypeEnum.LdFirewall:
					type = ExportableContainer.GetType(PatchAssembly, PatchBehaviors + "CyviViaFirewall");
					break;
				case BehaviorTypeEnum.TrustedFileList:
					type = ExportableContainer.GetType(PatchAssembly, PatchBehaviors + "TrustedFileList");
					break;
			}
			if (type == null)
				type = ExportableContainer.GetType(PatchAssembly, PatchBehaviors + "AgentBehavior") ?? typeof(EAgentBehavior);
			EAgentBehavior behavior = (EAgentBehavior)Exportable.New(type);
			behavior.BehaviorType = behaviorType;
			return behavior;
		}

		/// <summary>
		/// The name of the behavior given by row ID or Guid; the text itself when none matches.
		/// </summary>
		public static string GetNameFromIDOrGuid(string idOrGuid)
		{
			int id;
			DataRow row = Int32.TryParse(idOrGuid, out id)
				? DB.db.ExecuteRowP("SELECT Name FROM AgentBehavior WHERE AgentBehavior_Idn = ?", id)
				: DB.db.ExecuteRowP("SELECT Name FROM AgentBehavior WHERE Guid = ?", idOrGuid);
			return RowHelper.GetString(row, "Name", idOrGuid);
		}

		#endregion
	}
}
