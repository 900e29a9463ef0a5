/*
 * Represents a delivery method as an agent behaviour whose BehaviorType is one of the push, pull,
 * push-and-pull or multicast kinds. FromDictionary and ToDictionary convert between a
 * HybridDictionary and the object's fixed properties together with its name/value pairs.
 * MapMethodTypeToBehaviorType turns a DELIVERY_METHODS value into a behaviour type.
 * EnumerateFilter and OnSaveToDB tailor the base class's listing and saving to that type.
 */
using System;
using System.Collections.Specialized;
using CyviVia.ManagementSuite;
using CyviVia.ManagementSuite.Data;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	public class EDeliveryMethod : EAgentBehavior
	{
		public EDeliveryMethod(DELIVERY_METHODS methodType) : this()
		{
			this.BehaviorType = MapMethodTypeToBehaviorType(methodType);
		}
		/// <summary>
		/// Invalid means no particular kind: EnumerateFilter then matches all four delivery kinds,
		/// and OnSaveToDB refuses to save until a kind is set.
		/// </summary>
		public EDeliveryMethod() : base()
		{
			this.BehaviorType = BehaviorTypeEnum.Invalid;
		}

	    /// <summary>
	    /// Keys are matched case-insensitively. Known keys set typed properties, and every other
	    /// key is stored through SetPair as a string, so a null value there throws on ToString.
	    /// LastSavedDate must already hold a boxed DateTime, or the cast throws.
	    /// </summary>
	    public void FromDictionary(HybridDictionary data)
		{
			foreach(string key in data.Keys)
			{
				if (string.Compare(key, "Guid", true) == 0)
				{
					this.Guid = data[key] as string;
				}
				else if (string.Compare(key, "ID", true) == 0)
				{
					this.ID = Convert.ToInt32(data[key]);
				}
				else if (string.Compare(key, "Name", true) == 0)
				{
					this.Name = data[key].ToString();
				}
				else if (string.Compare(key, "OwnerID", true) == 0)
				{
					this.OwnerID = Convert.ToInt32(data[key]);
				}
				else if (string.Compare(key, "Notes", true) == 0)
				{
					this.Notes = data[key] as string;
				}
				else if (string.Compare(key, "LastSavedBy", true) == 0)
				{
					this.LastSavedBy = data[key] as string;
				}
				else if (string.Compare(key, "LastSavedDate", true) == 0)
				{
					this.LastSavedDate = (DateTime)data[key];
				}
				else if (string.Compare(key, "SourceCore", true) == 0)
				{
					this.SourceCore = data[key] as string;
				}
				else if (string.Compare(key, "Revision", true) == 0)
				{
					this.Revision = Convert.ToInt32(data[key]);
				}
				else if (string.Compare(key, "SyncEnabled", true) == 0)
				{
					this.SyncEnabled = (SyncEnabledEnum)data[key];
				}
				else
				{
					// treat it like a 'other' value
					base.SetPair(key, data[key].ToString());
				}
				// Checked after the chain on purpose: "Type" has already been stored as a pair by
				// the else branch, and here it also sets BehaviorType.
				if (string.Compare(key, "Type", true) == 0)
				{
					this.BehaviorType = EDeliveryMethod.MapMethodTypeToBehaviorType((DELIVERY_METHODS)(Convert.ToInt32(data[key])));
				}
			}
		}
		/// <summary>
		/// UNKNOWN, and any value without a case, falls through to DM_Push.
		/// </summary>
		public static BehaviorTypeEnum MapMethodTypeToBehaviorType(DELIVERY_METHODS methodType)
		{
			BehaviorTypeEnum t = BehaviorTypeEnum.DM_Push;
			switch(methodType)
			{
				case DELIVERY_METHODS.MULTICAST:	t = BehaviorTypeEnum.DM_Multicast; break;
				case DELIVERY_METHODS.PULL:			t = BehaviorTypeEnum.DM_Pull;	break;
				case DELIVERY_METHODS.UNKNOWN:
				case DELIVERY_METHODS.PUSH:			t = BehaviorTypeEnum.DM_Push;	break;
				case DELIVERY_METHODS.PUSH_AND_PULL: t = BehaviorTypeEnum.DM_PushPull; break;
			}
			return t;
		}

		/// <summary>
		/// Pairs named after the fixed properties are skipped, and the property values are written
		/// last, so they win over any stale pair with the same name; a stored "Type" pair is copied
		/// out as is.
		/// </summary>
		public HybridDictionary ToDictionary()
		{
			HybridDictionary dictionary = new HybridDictionary();
			foreach(NameValuePair val in this.values)
			{
				switch(val.Name)
				{
					case "Guid":
					case "ID":
					case "Name":
					case "OwnerID":
					case "Notes":
					case "Revision":
					case "LastSavedBy":
					case "LastSavedDate":
					case "SourceCore":
					case "SyncEnabled":
					continue;
				}
				dictionary[val.Name] = val.Val;
			}
			dictionary["Guid"] = this.Guid;
			dictionary["ID"] = this.ID;
			dictionary["Name"] = this.Name;
			dictionary["OwnerID"] = this.OwnerID;
			dictionary["Notes"] = this.Notes;
			dictionary["Revision"] = this.Revision;
			dictionary["LastSavedBy"] = this.LastSavedBy;
			dictionary["LastSavedDate"] = this.LastSavedDate;
			dictionary["SourceCore"] = this.SourceCore;
			dictionary["SyncEnabled"] = this.SyncEnabled;
			return dictionary;
		}

		public override string EnumerateFilter 
		{ 
			get 
			{ 
				// Example of the result: "e.BehaviorType in (m,pp,p,l)", listing the integer
				// values of the four delivery kinds; a set kind gives "e.BehaviorType = n".
				if (this.BehaviorType == BehaviorTypeEnum.Invalid)
				{
					return "e.BehaviorType in (" +
						(int)BehaviorTypeEnum.DM_Multicast + "," +
						(int)BehaviorTypeEnum.DM_PushPull + "," +
						(int)BehaviorTypeEnum.DM_Push + "," +
						(int)BehaviorTypeEnum.DM_Pull + ")";
				}
				else
				{
					return String.Format("e.BehaviorType = {0}", (int)this.BehaviorType);
				} 
			} 
		}
		protected override void OnSaveToDB(bool failIfCoresDontMatch, DBLoadSaveLevel whatToSave)
		{
			// The check runs before the base save, so nothing is written for an object without a
			// kind.
			if (this.BehaviorType == BehaviorTypeEnum.Invalid)
				throw new Exception("Forgot to specify a delivery method behavior type");
			base.OnSaveToDB (failIfCoresDontMatch, whatToSave);

			if (whatToSave >= DBLoadSaveLevel.FullDownload)
			{
				// not checking for core match because if the behavior and value are same we should be able to just copy the file
				ExportToFile(this.FilePath, false);
			}
		}

		/// <summary>
		/// Convert.ToBoolean accepts "True" or "false" in any case and returns false for null.
		/// Other text throws, and the catch then returns true only for "1"; a failure in GetValue
		/// also ends in false.
		/// </summary>
		public bool GetBool(string name)
		{
			string strVal = null;
			try 
			{
				strVal = GetValue(name);
				return Convert.ToBoolean(strVal);
			}
			catch 
			{
				if (strVal != null && strVal == "1")
					return true;
				return false;
			}
		}
	}
}
