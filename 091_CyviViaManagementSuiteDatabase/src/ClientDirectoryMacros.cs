/*
 * Finds the agent install folder for a computer and substitutes it for the DALSALOR_CLIENT_DIR and
 * DALSALOR_CACHE_DIR macros in a command line. GetClientPath tries the ClientPath column first,
 * then the folder of the scanner executable recorded in SCANNER_files. If neither gives a path, it
 * uses a registry default, writing the hard-coded path back when that value is missing.
 * ReplaceMacros receives the resulting path and appends each macro's suffix.
 */
using System;
using System.Data.OleDb;
using System.Data;
using Microsoft.Win32;
using System.IO;
using System.Collections;

namespace CyviVia.ManagementSuite.Database
{
	/// <summary>
	/// This handles the DALSALOR_CLIENT_DIR and DALSALOR_CACHE_DIR macros for 7.6
	/// clients
	/// </summary>
	public class ClientDirectoryMacros
	{
		protected struct ClientDirMacro
		{
			public string	macro;
			public string	suffix;
			
			public ClientDirMacro(string m, string s)
			{
				macro = m;
				suffix = s;
			}
		}
		
		/// <summary>
		/// Names must stay upper case because ReplaceMacros compares them against the upper-cased
		/// text; the cache macro maps to the client path plus "\sdmcache".
		/// </summary>
		protected static ClientDirMacro [] _macros = 
		{
			new ClientDirMacro("DALSALOR_CLIENT_DIR", ""),
			new ClientDirMacro("DALSALOR_CACHE_DIR", "\\sdmcache")
		};
		
		public static string GetClientPath(CyviViaDatabase database, int computerId)
		{
			// Try the 7.6 option first
			string sql = "select ClientPath from CyviVia where computer_idn = ?";
			
			ArrayList parameters = new ArrayList(new string [] {computerId.ToString()});
			DataRow	row = database.ExecuteRowParameters(sql, parameters);
			
			if (row != null)
			{
				Object val = row["ClientPath"];
				if (DBNull.Value != val)
				{
					// TrimEnd with an empty array removes trailing white space only.
					return Convert.ToString(val).TrimEnd(new Char[0]);
				}
			}

			// Now try the scanner file
			sql = "select FilePath from SCANNER_files where computer_idn = ? AND UPPER(FileName) = ?";
			parameters = new ArrayList(new string [] {computerId.ToString(), "LDISCN32.EXE"});
			row = database.ExecuteRowParameters(sql, parameters);

			if (row != null)
			{
				Object val = row["FilePath"];
				if (DBNull.Value != val)
				{
					// Keeps only the folder, so "C:\X\LDISCN32.EXE" becomes "C:\X".
					return Path.GetDirectoryName(Convert.ToString(val).TrimEnd(new Char[0]));
				}
			}

			// Finally, go to the registry
			string	retVal = @"C:\Program Files\CyviVia\LDClient";

			try
			{
				// CreateSubKey opens or creates the key, which lets the default be saved; any
				// registry error leaves the hard-coded path as the result.
				RegistryKey	dalsalorReg	= Registry.LocalMachine.CreateSubKey("Software\\CyviVia\\ManagementSuite");
				if (dalsalorReg != null)
				{
					Object val = dalsalorReg.GetValue("DefaultLDClientDirectory");
					if (val != null)
					{
						retVal = val.ToString();
					}
					else
					{
						dalsalorReg.SetValue("DefaultLDClientDirectory", retVal);
					}

					dalsalorReg.Close();
				}
			}
			catch (System.Exception)
			{
				// Fail silently
			}

			return retVal;
		}
		
		public static void ReplaceMacros(ref string cmdline, string clientPath)
		{
			// Splitting on '%' exposes the text between percent signs: "run
			// %dalsalor_cache_dir%\a" gives "dalsalor_cache_dir", which matches after
			// upper-casing. Then "%dalsalor_cache_dir%", in its original casing, is replaced by
			// the client path plus "\sdmcache".
			string [] parts = cmdline.Split('%');
			foreach (string part in parts)
			{
				string	partUpper = part.ToUpper();
				
				foreach (ClientDirMacro macro in _macros)
				{
					if (macro.macro == partUpper)
					{
						string	replace			= "%"+part+"%";
						string	replaceWith		= clientPath + macro.suffix;
						
						cmdline = cmdline.Replace(replace, replaceWith);
					}		
				}
			}
		}
	}
}
