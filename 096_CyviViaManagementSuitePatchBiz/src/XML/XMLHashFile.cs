/*
 * Moves approved definition hashes between vulnerability rows and an XML file. ExportHashes copies
 * each vulnerability's ID, language, hash and approved hash into a HashList and serializes it.
 * ImportHashes reads such a file back and writes each entry's ApprovedHash onto the vulnerability
 * row with the same Vul_ID and Lang.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using CyviVia.ManagementSuite;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
namespace CyviVia.ManagementSuite.PatchBiz.XML
{
	public class DefinitionHash
	{
		public string ID;
		public HashType Type;
		public string Lang;
		public string Hash;
		public string ApprovedHash;
		public DefinitionHash( HashType type, string id, string lang )
		{
			this.Type = type;
			this.ID = id;
			this.Lang = lang;
		}

		public DefinitionHash( Vulnerability v )
		{
			this.Type = HashType.Vulnerability;
			this.ID = v.Vul_ID;
			this.Lang = v.Lang;
			this.Hash = v.Hash;
			this.ApprovedHash = v.ApprovedHash;
		}

		/// <summary>
		/// XML deserialization needs this parameterless constructor, as it does the one on
		/// HashList.
		/// </summary>
		public DefinitionHash()
		{
		}

		public static int ImportHashes( string filePath )
		{
			HashList list = (HashList)GlobalBiz.DeserializeObjectFromFile( filePath, typeof( HashList ) );
			// When deserialization gives null, nothing is imported and 0 is returned.
			if ( list == null )
			{
				return 0;
			}
			if ( !DefinitionHash.ImportHashes( list.Hashes ) )
			{
				return 0;
			}
			return list.Hashes.Count;
		}

		public static bool ImportHashes( List<DefinitionHash> list )
		{
			// Each entry becomes one update. Only ApprovedHash is written, so Hash and Type from
			// the file are not used, and an entry that matches no row changes nothing.
			foreach ( DefinitionHash h in list )
			{
				// --------------------------------------------------
				// approve any imported vulnerability hashes
				// --------------------------------------------------
				DB.db.ExecuteNonQueryP( "update vulnerability set ApprovedHash = ? Where Vul_ID = ? AND Lang = ?",
									   new object[] { h.ApprovedHash, h.ID, h.Lang } );
			}
			return true;
		}

		public static bool ExportHashes( string filePath, List<Vulnerability> vulnerabilities )
		{
			HashList list = new HashList();

			foreach ( Vulnerability v in vulnerabilities )
			{
				DefinitionHash h = new DefinitionHash( v );
				list.Hashes.Add( h );
			}

			return GlobalBiz.SerializeObjectToFile( list, filePath );
		}
	}


	[XmlRoot( "HashList" )]
	public class HashList
	{
		public List<DefinitionHash> Hashes = new List<DefinitionHash>();

		public HashList()
		{

		}
	}
}
