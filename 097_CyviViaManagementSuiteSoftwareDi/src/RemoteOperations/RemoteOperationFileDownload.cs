/*
 * Describes downloading all files of one package to a client as a remote operation. The
 * constructor reads the package's id, name and file list once, and Marshal later writes them as
 * XML along with a fixed callback section that names the client module and its factory and release
 * entry points. The virtual application subclass reuses all of that and reports only a different
 * Type.
 */
using System;
using CyviVia.Policy.Shared.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;

namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.RemoteOperations
{
	class RemoteOperationFileDownload : RemoteOperationBase
	{
		public static RemoteOperation GetInstance(
			Package		package,
			string		coreServer )
		{
			return new RemoteOperationFileDownload(package, coreServer);
		}

		private string coreName="";
		private int    packageId;
		private string _packageName;
		private PackageFileInformation[] files;

		protected				RemoteOperationFileDownload(
			Package		package,
			string		coreServer )
		{
			// The file list is fetched here once; Marshal works from that array and does not query
			// the package again.
			this.Core = coreServer;
			this.PackageId = package.Id;
			this.Files = package.GetAllPackageFiles();
			this.PackageName = package.Name;
		}

		protected string Core
		{
			get
			{
				return coreName;
			}
			set
			{
				coreName = value;
			}
		}

		protected int PackageId
		{
			get
			{
				return packageId;
			}
			set
			{
				packageId = value;
			}
		}

		protected string PackageName
		{
			get
			{
				return _packageName;
			}
			set
			{
				_packageName = value;
			}
		}

		protected PackageFileInformation[] Files
		{
			get
			{
				return files;
			}
			set
			{
				files = value;
			}
		}

		public override string Type
		{
			get { return "FileTransfer.Download"; }
		}

		public override string Identifier
		{
			// The Files segment keeps this distinct from the package operation's
			// SWD.Package.<core>.<id> identifier for the same core and package.
			get { return "SWD.Package.Files."+Core+"."+PackageId; }
		}

		public override string Marshal()
		{
			string xmlString;
		
			xmlString = "\n<PackageFiles>\n";
			xmlString += XmlConversion.ConvertToXml("PackageName", this.PackageName)+"\n";

			// Writes one File element, with path and hash, for each package file in the array's
			// order.
			foreach(PackageFileInformation file in Files)
			{
				xmlString += "<File>\n";
				xmlString += XmlConversion.ConvertToXml("Path", file.filepath)+"\n";
				xmlString += XmlConversion.ConvertToXml("Hash", file.hash)+"\n";
				xmlString += "</File>\n";
			}
			
			xmlString += "<DownloadCallback>\n";
			xmlString += XmlConversion.ConvertToXml("ModuleName", "policy.client.business.dll") + "\n";
			xmlString += XmlConversion.ConvertToXml("ObjectFactory", "PolicyFileTransferCallbackFactory") + "\n";
			xmlString += XmlConversion.ConvertToXml("ObjectRelease", "PolicyFileTransferCallbackRelease") + "\n";
			xmlString += "</DownloadCallback>\n";

			xmlString += "</PackageFiles>\n";
					
			return xmlString;
		}

		public override bool Optional
		{
			get
			{
				return false;
			}
		}

	}

	class RemoteOperationVirtualAppFileDownload : RemoteOperationFileDownload
	{
		/// <summary>
		/// Declared new so that calls through this class build the virtual application variant
		/// rather than the base download.
		/// </summary>
		public new static RemoteOperation GetInstance(
			Package		package,
			string		coreServer )
		{
			return new RemoteOperationVirtualAppFileDownload(package, coreServer);
		}

		protected	RemoteOperationVirtualAppFileDownload(
			Package		package,
			string		coreServer ) : base(package, coreServer)
		{ }

		public override string Type
		{
			get { return "VirtualApplication.FileTransfer.Download"; }
		}
	}
}
