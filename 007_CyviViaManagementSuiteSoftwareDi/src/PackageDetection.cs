/*
 * Creates, validates, describes and serializes a package's detection rules. Each rule is a
 * Hashtable, and the set of Keys it holds decides its kind. The static Get...Check builders trim
 * and check their inputs and build on one another: a version check is a file-exists check plus a
 * version key, and a data-equals check is a value-exists check plus a data key. GetCheckType reads
 * the keys back in a fixed order, and GetString and BuildVAComponent switch on that kind to
 * produce a localized description or an XML fragment. Get, Set and Clear hand one package's stored
 * rules to DetectableItems, and BuildVulnerabilityDefinition wraps all of them into one
 * vulnerability definition.
 */
using System;
using System.Collections;
using CyviVia.ManagementSuite.Database;
using CyviVia.SWD.Package.Data;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	/// <summary>
	/// Represents the package-level detection properties for
	/// all detection methods.
	/// </summary>
	public class PackageDetection
	{
		/// <summary>
		/// Each member matches one builder method below; GetCheckType maps an item back to a member
		/// from the keys it holds.
		/// </summary>
		public enum CheckType
		{
			FileExists,
			FileVersionCheck,
			FileSizeAndCheckSumCheck,
			FileDateCheck,
			RegistryKeyExistsCheck,
			RegistryValueExistsCheck,
			RegistryDataEqualsCheck
		};

		/// <summary>
		/// Hashtable keys of a detection item; which keys are present decides the check type, not
		/// their values.
		/// </summary>
		public class Keys
		{
			public const string FilePath = "FILEPATH";
			public const string MinVersion = "MINVERSION";
			public const string SizeInBytes = "SIZEINBYTES";
			public const string CheckSum = "CHECKSUM";
			public const string MinDate = "MINDATE";
			
			public const string RegistryPath = "REGPATH";
			public const string RegistryValueName = "REGVALUENAME";
			public const string RegistryData = "REGDATA";

			/// <summary>
			/// Holds a string of single-letter flags; the builders here set only the recursive
			/// flag, and an empty string means no flags.
			/// </summary>
			public const string Flags = "FLAGS";
		}

		public class Flags
		{
			public const string Recursive = "r";
		}

		/// <summary>
		/// Upper limit, in UTF-8 bytes, for each string field. The builders count bytes, not
		/// characters, so a 600-character path made of two-byte letters (1200 bytes) is rejected.
		/// </summary>
		public const int MaxFieldLength = 1023;

		/// <summary>
		/// Loaded for one package by the constructor; every instance method reads or writes stored
		/// rules through it.
		/// </summary>
		DetectableItems _detectableItems;

        /// <summary>
        /// Passed to string.Format with the package name as {0}, so any other brace placed in it
        /// must be doubled or formatting throws. It leaves the Patch element open so that
        /// BuildVulnerabilityDefinition can add Files, RegKeys and extra rules inside it.
        /// </summary>
        public string vulnerabilityprefix = "<Vulnerability Lang=\"INTL\" Vul_ID=\"{0}\" ><Status>Enabled</Status><Patches><Patch Reboot=\"RUnknown\" UniqueFilename=\"\" Hash=\"\" ><Name>Rule 1</Name><Advanced><DetectScript /></Advanced><State>Enabled</State>";
	    /// <summary>
	    /// Appended unchanged after the rules; it closes the Patch, Patches and Vulnerability
	    /// elements that the prefix opened and lists the platforms the definition covers.
	    /// </summary>
	    public string vulnerabilitypostfix = "<Products /><Platforms><ID>win2k</ID><ID>win2k3</ID><ID>win2k3-x64</ID><ID>win9x</ID><ID>winnt</ID><ID>winxp</ID><ID>winxp-x64</ID><ID>winvista</ID><ID>winvista-x64</ID><ID>win2008</ID><ID>win2008-x64</ID><ID>win2008r2-x64</ID>\n<ID>win7</ID><ID>win7-x64</ID></Platforms><UninstallInfo><canBeUninstalled>false</canBeUninstalled><requiresOriginalPatch>false</requiresOriginalPatch><Files /><RegKeys /></UninstallInfo></Patch></Patches></Vulnerability>";

		/// <summary>
		/// Initializes a new instance of this class.
		/// </summary>
		/// <param name="connectionString">The connection string used to retrieve package information.</param>
		/// <param name="packageIdn">The package to retrieve information about.</param>
		public PackageDetection(string connectionString, int packageIdn)
		{
			_detectableItems = new DetectableItems(connectionString, packageIdn);		
		}

		/// <summary>
		/// Gets all the detection items for this package.
		/// </summary>
		/// <returns>An array of hashtables containing the details of each detection item.</returns>
		public Hashtable[] Get()
		{
			return _detectableItems.GetHashTables();
		}

		/// <summary>
		/// Sets all the detection items for this package.
		/// </summary>
		/// <param name="detectableItems">An array of hashtables containing the details of each detection item.</param>
		/// <remarks>This will replace any existing detection items.</remarks>
		public void Set(Hashtable[] detectableItems)
		{
			_detectableItems.Set(detectableItems);
		}

		/// <summary>
		/// Clears all detection items for this package.
		/// </summary>
		public void Clear()
		{
			_detectableItems.Clear();
		}

		/// <summary>
		/// Gets a string to describe the detection item.
		/// </summary>
		/// <param name="detectableItem">The item to describe.</param>
		/// <returns>The string.</returns>
		protected static string GetRecursiveString(Hashtable detectableItem)
		{
			// Looks for the recursive letter anywhere in the FLAGS value, so a flag string that
			// contains it counts too. An item without FLAGS would throw here; only file checks
			// call this, and the builders always give them FLAGS.
			return (detectableItem[Keys.Flags].ToString().IndexOf(Flags.Recursive) != -1 ? L10n.GetString("Detection.Recursive") : "");
		}

		/// <summary>
		/// Gets a string to describe the detection item.
		/// </summary>
		/// <param name="detectableItem">The item to describe.</param>
		/// <returns>The string.</returns>
		public static string GetString(Hashtable detectableItem)
		{
			string date;
			CheckType checkType = GetCheckType(detectableItem);

			switch(checkType)
			{
				case CheckType.FileDateCheck:
                    // MINDATE holds DateTime ticks as stored by GetFileDateCheck. They are turned
                    // back into a date and shown with the current thread's short date pattern, so
                    // the text depends on the caller's culture.
                    date = new DateTime(System.Convert.ToInt64(detectableItem[Keys.MinDate])).ToString(System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern);
                    
                    return String.Format(
                        L10n.GetString("Detection.FileDate"),
                        detectableItem[Keys.FilePath],
                        date,
                        GetRecursiveString(detectableItem));
				case CheckType.FileExists:
					return String.Format(
						L10n.GetString("Detection.FileExistAt"),
						detectableItem[Keys.FilePath],
						GetRecursiveString(detectableItem));
				case CheckType.FileSizeAndCheckSumCheck:
					// The builder lets either size or checksum be empty but not both, so these
					// three branches cover size only, checksum only and both. The casts assume the
					// values are strings, as GetFileSizeAndChecksumCheck stores them.
					if(((string)detectableItem[Keys.CheckSum]).Length == 0)
						return String.Format(
							L10n.GetString("Detection.FileSizeOnly"),
							detectableItem[Keys.FilePath],
							detectableItem[Keys.SizeInBytes],
							GetRecursiveString(detectableItem));
					else if(((string)detectableItem[Keys.SizeInBytes]).Length == 0)
						return String.Format(
							L10n.GetString("Detection.ChecksumOnly"),
							detectableItem[Keys.FilePath],
							detectableItem[Keys.CheckSum],
							GetRecursiveString(detectableItem));
					else
						return String.Format(
							L10n.GetString("Detection.FileSizeAndChecksum"),
							detectableItem[Keys.FilePath],
							detectableItem[Keys.SizeInBytes],
							detectableItem[Keys.CheckSum],
							GetRecursiveString(detectableItem));
				case CheckType.FileVersionCheck:
					return String.Format(
						L10n.GetString("Detection.FileVersionCheck"),
						detectableItem[Keys.FilePath],
						detectableItem[Keys.MinVersion],
						GetRecursiveString(detectableItem));
				// Registry descriptions have no recursive part because registry items carry no
				// FLAGS key.
				case CheckType.RegistryDataEqualsCheck:
					return String.Format(
						L10n.GetString("Detection.RegistryDataEquals"),
						detectableItem[Keys.RegistryPath],
						detectableItem[Keys.RegistryValueName],
						detectableItem[Keys.RegistryData]);
				case CheckType.RegistryKeyExistsCheck:
					return String.Format(
						L10n.GetString("Detection.RegistryKeyExists"),
						detectableItem[Keys.RegistryPath]);
				case CheckType.RegistryValueExistsCheck:
					return String.Format(
						L10n.GetString("Detection.RegistryValueExists"),
						detectableItem[Keys.RegistryPath],
						detectableItem[Keys.RegistryValueName]);
				default:
					throw new UnidentifiedPackageDetectionItemException();
			}
		}

		/// <summary>
		/// Gets the detection type of of a detectable item.
		/// </summary>
		/// <param name="detectableItem">The item to be checked.</param>
		/// <returns>The enum representing the type.</returns>
		public static CheckType GetCheckType(Hashtable detectableItem)
		{
			// Order matters because the builders layer keys: a version or size/checksum item also
			// has FILEPATH and FLAGS, so the richer checks are tested before FileExists. Both size
			// and checksum keys are required here, and GetFileSizeAndChecksumCheck always stores
			// both, even when one is empty. Likewise REGDATA is tested before REGVALUENAME and
			// that before REGPATH, so an item holding only REGPATH and REGVALUENAME is a
			// value-exists check.
			if(detectableItem.ContainsKey(Keys.MinVersion))
				return CheckType.FileVersionCheck;
			else if(detectableItem.ContainsKey(Keys.CheckSum) && detectableItem.ContainsKey(Keys.SizeInBytes))
				return CheckType.FileSizeAndCheckSumCheck;
			else if(detectableItem.ContainsKey(Keys.MinDate))
				return CheckType.FileDateCheck;
			else if(detectableItem.ContainsKey(Keys.FilePath) && detectableItem.ContainsKey(Keys.Flags))
				return CheckType.FileExists;				
			else if(detectableItem.ContainsKey(Keys.RegistryData))
				return CheckType.RegistryDataEqualsCheck;
			else if(detectableItem.ContainsKey(Keys.RegistryValueName))
				return CheckType.RegistryValueExistsCheck;
			else if(detectableItem.ContainsKey(Keys.RegistryPath))
				return CheckType.RegistryKeyExistsCheck;
			
			// Reached when no key pattern matches, for example with an empty Hashtable or one that
			// has FILEPATH but no FLAGS.
			throw new UnidentifiedPackageDetectionItemException();
		}

		/// <summary>
		/// Builds an exception to be thrown if a string is too long because of the length of the property in the database.
		/// </summary>
		/// <param name="fieldName">The field name to insert into the exception message.</param>
		/// <returns></returns>
		private static PackageDetectionException GetLengthExceptionForString(string fieldName)
		{
			// The message gets the field name and the 1023-byte limit.
			return new PackageDetectionException(
				String.Format(
					L10n.GetString("Error.StringTooLong"),
					fieldName,
					MaxFieldLength));
		}

		/// <summary>
		/// Builds an exception to be thrown if a number or date is too long because of the length of the property in the database.
		/// </summary>
		/// <param name="fieldName">The field name to insert into the exception message.</param>
		/// <returns></returns>
		private static PackageDetectionException GetLengthExceptionForNumber(string fieldName)
		{
			return new PackageDetectionException(
				String.Format(
					L10n.GetString("Error.NumberTooLong"),
					fieldName,
					MaxFieldLength));
		}

		/// <summary>
		/// Gets a File Exists Check.
		/// </summary>
		/// <param name="filePath">The file to check for..</param>
		/// <param name="recursive">If true, the check will be recursive.</param>
		/// <returns>A hashtable containing the detection item.</returns>
		public static Hashtable GetFileExistsCheck(string filePath, bool recursive)
		{
			// Trimming comes first, so a whitespace-only path fails the empty check and
			// surrounding spaces don't count toward the byte limit; a null path throws
			// NullReferenceException here.
			filePath = filePath.Trim();
			
			int filePathFieldLength = System.Text.Encoding.UTF8.GetByteCount(filePath);
			
			if(filePath.Length == 0)
				throw new PackageDetectionException(L10n.GetString("Validation.EmptyFilePath"));
			if(filePathFieldLength > MaxFieldLength)
				throw GetLengthExceptionForString(L10n.GetString("FieldName.Path"));

			Hashtable result = new Hashtable();
			result[Keys.FilePath] = filePath;					
			// FLAGS is always stored, even when empty, because GetCheckType needs both FILEPATH
			// and FLAGS to recognize a file-exists check; a recursive check stores "r".
			result[Keys.Flags] = "";
			if(recursive)
				result[Keys.Flags] += Flags.Recursive;

			return result;
		}

		/// <summary>
		/// Gets a File Version Check.
		/// </summary>
		/// <param name="filePath">The file to check for.</param>
		/// <param name="minVersion">The minimum version of the file.</param>
		/// <param name="recursive">If true, the check will be recursive.</param>
		/// <returns>A hashtable containing the detection item.</returns>
		public static Hashtable GetFileVersionCheck(string filePath, string minVersion, bool recursive)
		{
			// Starts from the file-exists item, so the path is validated and the flags are set
			// before the version is looked at.
			Hashtable result = GetFileExistsCheck(filePath, recursive);

			minVersion = minVersion.Trim();
			
			int minVersionFieldLength = System.Text.Encoding.UTF8.GetByteCount(minVersion);
			
			if(minVersion.Length == 0)
				throw new PackageDetectionException(L10n.GetString("Validation.EmptyVersion"));
			if(minVersionFieldLength > MaxFieldLength)
				throw GetLengthExceptionForString(L10n.GetString("FieldName.FileVersion"));

			// Stored as the trimmed text; its format is not checked here.
			result[Keys.MinVersion] = minVersion;					
			return result;
		}

		/// <summary>
		/// Gets a File Size and Checksum Check.
		/// </summary>
		/// <param name="filePath">The file to check for..</param>
		/// <param name="sizeInBytes">The minimum file size of the file in bytes.</param>
		/// <param name="checkSum">The minimum checksum value of the file.</param>
		/// <param name="recursive">If true, the check will be recursive.</param>
		/// <returns>A hashtable containing the detection item.</returns>
		public static Hashtable GetFileSizeAndChecksumCheck(string filePath, string sizeInBytes, string checkSum,
            bool recursive)
		{
			Hashtable result = GetFileExistsCheck(filePath, recursive);

			checkSum = checkSum.Trim();
			sizeInBytes = sizeInBytes.Trim();
			
			// At least one of the two must be given; if only one is given, the other is stored as
			// an empty string.
			if(sizeInBytes.Length == 0 && checkSum.Length == 0)
				throw new PackageDetectionException(L10n.GetString("Validation.EmptyChecksumAndSize"));

			try
			{
				// Convert.ToInt64 is called only to validate, and the trimmed strings are what get
				// stored. "12a" raises FormatException and "9223372036854775808" raises
				// OverflowException, and each becomes a localized PackageDetectionException.
				// Negative numbers such as "-5" pass.
				if(sizeInBytes.Length > 0)
					Convert.ToInt64(sizeInBytes);
				if(checkSum.Length > 0)
					Convert.ToInt64(checkSum);
			}
			catch(OverflowException)
			{
				throw new PackageDetectionException(String.Format(L10n.GetString("Validation.ChecksumAndSizeMax"), Int64.MaxValue));
			}
			catch(FormatException)
			{				
				throw new PackageDetectionException(L10n.GetString("Validation.ChecksumAndSizeMustBeInts"));
			}
  
			// Both keys are written even when one is empty, because GetCheckType needs both to
			// classify the item as a size and checksum check.
			result[Keys.SizeInBytes] = sizeInBytes.ToString();
			result[Keys.CheckSum] = checkSum.ToString();

			return result;
		}

		/// <summary>
		/// Gets a File Modify Date Check.
		/// </summary>
		/// <param name="filePath">The file to check for..</param>
		/// <param name="date">The minimum modify date of the file.</param>
		/// <param name="recursive">If true, the check will be recursive.</param>
		/// <returns>A hashtable containing the detection item.</returns>
		public static Hashtable GetFileDateCheck(string filePath, DateTime date, bool recursive)
		{
			Hashtable result = GetFileExistsCheck(filePath, recursive);
			// Stored as a long tick count with no length check; GetString and BuildVAComponent
			// turn it back into a DateTime.
			result[Keys.MinDate] = date.Ticks;
			return result;
		}

		/// <summary>
		/// Gets a File Registry key exists check.
		/// </summary>
		/// <param name="registryPath">The registry path to the desired key.</param>
		/// <returns>A hashtable containing the detection item.</returns>
		public static Hashtable GetRegistryKeyExistsCheck(string registryPath)
		{
			Hashtable result = new Hashtable();

			registryPath = registryPath.Trim();
			
			int registryPathFieldLength = System.Text.Encoding.UTF8.GetByteCount(registryPath);
			
			// The empty check runs on the trimmed path, so a path made only of spaces is rejected.
			if(registryPath.Length == 0)
				throw new PackageDetectionException(L10n.GetString("Validation.EmptyRegistryPath"));
			
			if(registryPathFieldLength > MaxFieldLength)
				throw GetLengthExceptionForString(L10n.GetString("FieldName.Path"));
			
			// Registry items carry no FLAGS key, so they never match a file check in GetCheckType.
			result[Keys.RegistryPath] = registryPath;					
			return result;
		}

		/// <summary>
		/// Gets a File Registry value exists check.
		/// </summary>
		/// <param name="registryPath">The registry path to the desired value.</param>
		/// <param name="valueName">The value name.</param>
		/// <returns>A hashtable containing the detection item.</returns>
		public static Hashtable GetRegistryValueExistsCheck(string registryPath, string valueName)
		{
			// Builds on the key check, so the path is validated first.
			Hashtable result = GetRegistryKeyExistsCheck(registryPath);

			valueName = valueName.Trim();
			
			int valueNameFieldLength = System.Text.Encoding.UTF8.GetByteCount(valueName);
			
			if(valueName.Length == 0)
				throw new PackageDetectionException(L10n.GetString("Validation.EmptyRegistryValue"));
			
			if(valueNameFieldLength > MaxFieldLength)
				throw GetLengthExceptionForString(L10n.GetString("FieldName.RegistryValueName"));
			
			result[Keys.RegistryValueName] = valueName;
			return result;
		}

		/// <summary>
		/// Gets a File Registry key exists check.
		/// </summary>
		/// <param name="registryPath">The registry path to the desired value.</param>
		/// <param name="valueName">The value name.</param>
		/// <param name="data">The minimum data value.</param>
		/// <returns>A hashtable containing the detection item.</returns>
		public static Hashtable GetRegistryDataEqualsCheck(string registryPath, string valueName, string data)
		{
			Hashtable result = GetRegistryValueExistsCheck(registryPath, valueName);

			// Unlike the path and value name, the data may be empty after trimming. The REGDATA
			// key is still stored, so the item is a data-equals check against an empty string.
			data = data.Trim();
			
			int dataFieldLength = System.Text.Encoding.UTF8.GetByteCount(data);
			
			if(dataFieldLength > MaxFieldLength)
				throw GetLengthExceptionForString(L10n.GetString("FieldName.RegistryData"));
								
			result[Keys.RegistryData] = data;
			return result;
		}

		/// <summary>
		/// Returns the value as text that can be placed inside an XML element.
		/// </summary>
		private static string XmlValue(object value)
		{
			return System.Security.SecurityElement.Escape(Convert.ToString(value));
		}

 		/// <summary>
 		/// Turns one rule into a File or Key XML fragment by filling a fixed template; GetCheckType
 		/// picks the template and which slots get filled.
 		/// </summary>
 		public string BuildVAComponent(Hashtable detectableItem)
		{
			string result = "";
            // Slots are key path, value name, value data and command id; the key-exists check
            // leaves the name and value empty.
            string regkeycs = "<Key><Key>{0}</Key><Name>{1}</Name><Value>{2}</Value><CommandID>{3}</CommandID></Key>";
            // Slots are path, date, size, checksum, version, command id and flags; unused text
            // slots are left empty, and an unset size is "0".
            string filecs = "<File><Path>{0}</Path><FileDate>{1}</FileDate><FileSize>{2}</FileSize><Checksum>{3}</Checksum><Version>{4}</Version><CommandID>{5}</CommandID><Flags>{6}</Flags></File>";

			CheckType checkType = GetCheckType(detectableItem);

			switch(checkType)
			{
				case CheckType.FileDateCheck:
				    try {
				        DateTime date = new DateTime(System.Convert.ToInt64(detectableItem[Keys.MinDate]));
                        // Keeps seven fraction digits and appends a UTC offset. The DateTime built
                        // from ticks has unspecified kind, so zzz gives the local machine's
                        // offset.
                        string signed = date.ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz");
					    result = String.Format(filecs,XmlValue(detectableItem[Keys.FilePath].ToString()), signed, "0", "", "", "c", XmlValue(detectableItem[Keys.Flags]));
				    }
				    catch {
				    }
				    // If MINDATE can't be read as ticks, the empty catch leaves the result empty,
				    // and BuildVulnerabilityDefinition then drops the rule because the result
				    // starts with neither tag.
				    break;
                case CheckType.FileExists:
				    result = String.Format(filecs, XmlValue(detectableItem[Keys.FilePath].ToString()), "", "0", "", "", "c", XmlValue(detectableItem[Keys.Flags]));
				    break;
                case CheckType.FileSizeAndCheckSumCheck:
					// Same split as in GetString: an empty checksum writes only the size, and an
					// empty size writes "0" with the checksum.
					if(((string)detectableItem[Keys.CheckSum]).Length == 0)
						result = String.Format(filecs, XmlValue(detectableItem[Keys.FilePath].ToString()), "", XmlValue(detectableItem[Keys.SizeInBytes]), "", "", "c", XmlValue(detectableItem[Keys.Flags]));
					else if(((string)detectableItem[Keys.SizeInBytes]).Length == 0)
						result = String.Format(filecs, XmlValue(detectableItem[Keys.FilePath].ToString()), "", "0", XmlValue(detectableItem[Keys.CheckSum]), "", "c", XmlValue(detectableItem[Keys.Flags]));
					else
						result = String.Format(filecs, XmlValue(detectableItem[Keys.FilePath].ToString()), "", XmlValue(detectableItem[Keys.SizeInBytes]), XmlValue(detectableItem[Keys.CheckSum]), "", "c", XmlValue(detectableItem[Keys.Flags]));
					break;
                case CheckType.FileVersionCheck:
					result = String.Format(filecs, XmlValue(detectableItem[Keys.FilePath].ToString()), "", "0", "", XmlValue(detectableItem[Keys.MinVersion]), "c", XmlValue(detectableItem[Keys.Flags]));
					break;								
                case CheckType.RegistryDataEqualsCheck:                   
                        // Stored registry paths have no hive, so every key is written under HKLM.
                        result = String.Format(regkeycs, XmlValue("HKLM\\" + detectableItem[Keys.RegistryPath].ToString()), XmlValue(detectableItem[Keys.RegistryValueName].ToString()), XmlValue(detectableItem[Keys.RegistryData].ToString()), "c");
                        break;
                case CheckType.RegistryKeyExistsCheck:
                        result = String.Format(regkeycs, XmlValue("HKLM\\" + detectableItem[Keys.RegistryPath].ToString()), "", "", "c");
                        break;
                case CheckType.RegistryValueExistsCheck:                    
                        result = String.Format(regkeycs, XmlValue("HKLM\\" + detectableItem[Keys.RegistryPath].ToString()), XmlValue(detectableItem[Keys.RegistryValueName].ToString()), "", "c");                    
                        break;
                default:
					throw new UnidentifiedPackageDetectionItemException();
			}
            return result;
		}

	    /// <summary>
	    /// Reads the stored rules through Get and builds each one with BuildVAComponent. It groups
	    /// the fragments by their opening tag, so File and Key elements each keep their original
	    /// relative order. An empty fragment is dropped, and an item GetCheckType can't classify
	    /// makes BuildVAComponent throw.
	    /// </summary>
	    public string BuildVulnerabilityDefinition(string packagename, string additionalRules) {
	        string filecs = "";
	        string regkeycs = "";
	        string test = "";
	        foreach (Hashtable detectableItem in this.Get()) {
	            test = this.BuildVAComponent(detectableItem);
	            if (test.StartsWith("<File>")) {
	                filecs = filecs + test;
	            }
                else if (test.StartsWith("<Key>")) {
                    regkeycs = regkeycs + test;
                }
	        }

	        // Fills Vul_ID with packagename; the prefix leaves Patch open, so the two groups
	        // follow inside it.
	        string vul_defn =  string.Format(vulnerabilityprefix, XmlValue(packagename));
	            vul_defn = vul_defn + "<Files>";
	                vul_defn = vul_defn + filecs;
	                // An empty group still produces an empty Files or RegKeys element.
	                vul_defn = vul_defn + "</Files>";

	                vul_defn = vul_defn + "<RegKeys>";
	                vul_defn = vul_defn + regkeycs;
	                vul_defn = vul_defn + "</RegKeys>";

	                // additionalRules is inserted verbatim between RegKeys and the postfix, so it
	                // must already be well-formed XML for that position.
	                vul_defn = vul_defn + additionalRules;
	            vul_defn = vul_defn + vulnerabilitypostfix;
	        return vul_defn;
	    }
	}
}
