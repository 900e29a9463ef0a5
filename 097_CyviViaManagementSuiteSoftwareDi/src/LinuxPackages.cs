/*
 * Describes Linux packages in a shape the XML serializer can write and read. LinuxPackage holds
 * one entry: a URL-encoded primary file, an install flag string and the options. LinuxPackages
 * collects these under a version string and can convert business Package objects into entries.
 * SaveXML overwrites a file with the serialized list and reports any failure as false; Load reads
 * it back and returns null on any failure.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml.Serialization;
using System.Web;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;

namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler
{
	public class LinuxPackage
	{
		private string _packagePath;
		/// <summary>
		/// 0 for install, 1 for uninstall
		/// </summary>
		private string _installUninstall;
		private string _commandLine;

		public string Url
		{
			get
			{
				return _packagePath;
			}
			set
			{
				_packagePath = value;
			}
		}

		public string Options
		{
			get
			{
				return _commandLine;
			}
			set
			{
				_commandLine = value;
			}
		}

		public string Uninstall
		{
			get
			{
				return _installUninstall;
			}
			set
			{
				_installUninstall = value;
			}
		}

		/// <summary>
		/// XmlSerializer needs this public parameterless constructor to create entries during Load.
		/// </summary>
		public LinuxPackage()
		{}

		public LinuxPackage( string path, string installUninstall, string commandLine )
		{
			_packagePath = path;
			_installUninstall = installUninstall;
			_commandLine = commandLine;
		}
	}
    
    public class LinuxPackages
	{
		/// <summary>
		/// The attribute tells XmlSerializer what the untyped ArrayList holds; without it,
		/// serializing LinuxPackage items would throw because the element type is unknown.
		/// </summary>
		[XmlArrayItem(typeof(LinuxPackage))]
		public ArrayList Packages
		{
			get
			{
				return _packages;
			}
			set
			{
				_packages = value;
			}
		}

		ArrayList _packages = new ArrayList();

		private string _version;
		public string Version
		{
			get
			{
				return _version;
			}
			set
			{
				_version = value;
			}
		}
		
		public LinuxPackages()
		{}

		public LinuxPackages( string version, ArrayList packages )
		{
			_version = version;
			// Every element must be a Package, or the foreach cast throws InvalidCastException.
			// Install true maps to "0" and false to "1". The primary file is URL-encoded, so a
			// space becomes "+".
			foreach(Package pkg in packages)
			{
				Packages.Add( new LinuxPackage( HttpUtility.UrlEncode(pkg.PrimaryFile), pkg.Install ? "0": "1", pkg.CommandLine ) );
			}
		}

        public static bool SaveXML(LinuxPackages packages, string fullPath)
        {
            FileStream myXMLStream = null;
            try
            {
                // creates the XML file.
                // (Re)creates the file.
                myXMLStream = new FileStream( fullPath, FileMode.Create );

                // Write the XML file.
                XmlSerializer serializer = new XmlSerializer(typeof(LinuxPackages));
                serializer.Serialize(myXMLStream, packages);
            }
            catch
            {
                // Any exception, from opening the file or from serializing, becomes false; the
                // finally block still closes the stream.
                return false;
            }
            finally
            {
                if ( myXMLStream != null )
                {
                    myXMLStream.Close();
                }
            }
            
            return true;

        }

        public static LinuxPackages Load(string fullPath)
        {
            LinuxPackages packages = null;
            FileStream myMetadataStream = null;
            try
            {
                // Opens the XML file, creating it if it doesn't exist.
                myMetadataStream = new FileStream( fullPath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.Read );

                // Read the XML file.
                XmlSerializer serializer = new XmlSerializer(typeof(LinuxPackages));
                packages = (LinuxPackages)serializer.Deserialize(myMetadataStream);
            }
            catch
            {
            }
            finally
            {
                if ( myMetadataStream != null )
                {
                    myMetadataStream.Close();
                }
            }
            
            // Null whenever the read or deserialize failed, so callers must check for it.
            return packages;
        }
    }
}
