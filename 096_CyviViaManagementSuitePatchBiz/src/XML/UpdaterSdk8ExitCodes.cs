using System;

namespace CyviVia.ManagementSuite.PatchBiz.XML
{
	/// <summary>
	/// Known settings for s=?
	/// </summary>
	public enum PilotDownloadType
	{
		/// <summary>
		/// s=0
		/// </summary>
		Restart = 0,
		/// <summary>
		/// s=1
		/// </summary>
		ApproveNow = 1,
		/// <summary>
		/// s=2
		/// </summary>
		None = 2
	}//enum PilotDownloadType

	/// <summary>
	/// Known hash types
	/// </summary>
	public enum HashType
	{
		/// <summary>
		/// unknown hash type - catch issues
		/// </summary>
		Unknown,
		/// <summary>
		/// hash is for a vulnerability
		/// </summary>
		Vulnerability,
		/// <summary>
		/// hash is for Symantec product
		/// </summary>
		Product
	}

	/// <summary>
	/// Exit code as described in the Symantec SDK documentation
	/// </summary>
	public enum UpdaterSDK8ExitCode
	{
		///<summary>0 No error
		///</summary>
		NoError	=	0,
		///<summary>1 Failed to create UpdateSDK folder or files
		///</summary>
		FailedToCreateFolder      	=	1,
		///<summary>2 Not enough permissions to perform this operation
		///</summary>
		NotEnoughPermissions      	=	2,
		///<summary>3 There is no such file or directory
		///</summary>
		NoSuchFileOrDirectory   	=	3,
		///<summary>6 File does not exist in the update source folder
		///</summary>
		FileDoesNotExistOnUpdateSource   	=	6,
		///<summary>9 All your update sources are exhausted
		///</summary>
		URLsExhausted   	=	9,
		///<summary>10 Want only to check that your virus definitions are up-to-date
		///</summary>
		FilesUpToDate   	=	10,
		///<summary>11 Not all components are up-to-date
		///</summary>
		NotAllComponentsAreUpdated	=	11,
		///<summary>14 Blacklist check failed. There is no updates in the source directory 
		///when running in curbkgapp.exe. The application stops.
		///</summary>
		BlackListCheckFailed   	=	14,
		///<summary>15 Incorrect product configuration
		///</summary>
		IncorrectProductConfig    	=	15,
		///<summary>17 The certificate used to sign the file is invalid.
		///</summary>
		InvalidSignature   	=	17,
		///<summary>18 Generic file operation failure.
		///</summary>
		GenericFileOperationFailure    	=	18,
		///<summary>19 Operation is cancelled by the user.
		///</summary>
		OperationCancelled   	=	19,
		///<summary>20 Quick Fix number in the sharesdkincr.flg is more then a value 
		///of the DEFINE_PRODUCT_CURRENT element
		///</summary>
		BasesLocalVersionIsNewer   	=	20,
		///<summary>21 Rollback operation failed.
		///</summary>
		RollbackOperationFailed   	=	21,
		///<summary>22 Index file (packages.upi) is damaged.
		///</summary>
		IndexFileDamaged	=	22,
		///<summary>27 Internal error.
		///</summary>
		InternalError	=	27,
		///<summary>28 Download error.
		///</summary>
		DownloadError	=	28,
		///<summary>29 Connection closed.
		///</summary>
		ConnectionClosed	=	29,
		///<summary>30 Download timeout.
		///</summary>
		DownloadTimeout	=	30,
		///<summary>31 FTP authorization error.
		///</summary>
		FTPAuthorizationError   	=	31,
		///<summary>32 Proxy authorization error
		///</summary>
		ProxyAuthorizationError   	=	32,
		///<summary>33 Failed to resolve DNS name.
		///</summary>
		FailedToResolveDNSName	=	33,
		///<summary>34 Failed to connect to server
		///</summary>
		FailedToConnectToADMServer   	=	34,
		///<summary>35 Retranslation operation is succeeded
		///</summary>
		RetranslationSuccessful   	=	35,
		///<summary>36 No retranslate operation requested
		///</summary>
		NoOperationRequested   	=	36,
		///<summary>37 Retranslation operation is failed, update operation is succeeded
		///</summary>
		UpdateSuccessfulRetranslationFailed   	=	37,
		///<summary>38 Failed to connect to single source.
		///</summary>
		FailedToConnectToSource   	=	38,
		///<summary>39 Integrity check failed.
		///</summary>
		BaseCheckFailed   	=	39,
		///<summary>41 Failed to connect to proxy
		///</summary>
		FailedToConnectToProxy   	=	41,
		///<summary>42 Failed to resolve proxy
		///</summary>
		FailedToResolveProxy   	=	42,
		///<summary>43 Invalid server ID
		///</summary>
		InvalidAdminKitId   	=	43,
		///<summary>44 Server is busy
		///</summary>
		AdminServerBusy	=	44,
		///<summary>45 Connection error
		///</summary>
		AdminServerConnectionError   	=	45,
		///<summary>46 Server network agent error
		///</summary>
		AdminKitNetworkAgentError   	=	46,
		///<summary>47 Master server connection error
		///</summary>
		MasterAdminServerConnectionError   	=	47,
		///<summary>48 Server SDK unknown error
		///</summary>
		AdminServerUnknownError   	=	48,
		///<summary>49 Server SDK invalid arguments
		///</summary>
		AdminServerInvalidArgs   	=	49,
		///<summary>50 Administration Kit network transport error
		///</summary>
		AdminKitTransportError   	=	50,
		///<summary>51 Administration Kit Unknown Error
		///</summary>
		AdminKitUnknownError   	=	51
	}//enum UpdaterSDK8ExitCode
}
