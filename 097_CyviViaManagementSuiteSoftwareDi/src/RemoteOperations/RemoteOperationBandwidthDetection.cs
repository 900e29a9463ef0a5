/*
 * Describes a client-side bandwidth check for one package as a remote operation. The constructor
 * captures the required bandwidth level, the package file path and the package id, and Identifier
 * and Marshal build their strings only from those captured values.
 */
using System;
using CyviVia.Policy.Shared.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;

namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.RemoteOperations
{
	class RemoteOperationBandwidthDetection : RemoteOperationBase
	{
		private int _packageId;
		private string _bandwidth, _packagePath;

		public static RemoteOperation GetInstance(
			BANDWIDTH	neededBandwidth,
			string		sourcePackageFile,
			int			packageIdn )
		{
			return new RemoteOperationBandwidthDetection(neededBandwidth, sourcePackageFile, packageIdn);
		}

		protected RemoteOperationBandwidthDetection(
			BANDWIDTH	neededBandwidth,
			string		sourcePackageFile,
			int			packageIdn )
		{
			_bandwidth		= neededBandwidth.ToString();
			_packagePath	= sourcePackageFile;
			_packageId		= packageIdn;
		}

		public override string Identifier
		{
			// Joins the type, the bandwidth enum name and the package id, e.g. HIGH and 42 give
			// Bandwidth.Detection.Operation.HIGH42.
			get { return Type+"."+_bandwidth+_packageId; }
		}

		public override string Marshal()
		{
			return	"\n<bandwidth>\n" + 
						XmlConversion.ConvertToXml("needed", _bandwidth) + "\n" +
						XmlConversion.ConvertToXml("path", _packagePath) +
					"\n</bandwidth>\n";
		}

		public override bool Optional
		{
			get
			{
				return false;
			}
		}

		public override string Type
		{
			get { return "Bandwidth.Detection.Operation"; }
		}

	}
}
