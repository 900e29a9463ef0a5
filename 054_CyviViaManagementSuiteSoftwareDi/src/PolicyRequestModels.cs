namespace CyviVia.ManagementSuite.SoftwareDistribution.ApmService
{
	/// <summary>
	/// Policy Request data information.
	/// </summary>
	public struct RemoteOperationInformation
	{
		public string filename;
		public string fileHash;
		public string target;
		public string taskName;
	}

	/// <summary>
	/// Structure to give back a signature and its matching certificate.
	/// </summary>
	public struct SignatureInformation
	{
		/// <summary> Hash of the certificate involved in the signature.</summary>
		public string certHash;
		/// <summary> Signature data.</summary>
		public string signatureData;
	}

	public struct UpdateInformation
	{
		public string updateHash;
		public string updateUrl;
	}
}
