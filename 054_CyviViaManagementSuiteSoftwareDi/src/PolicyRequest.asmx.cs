/*
 * Web service that returns remote operations or update details, together with signatures over
 * them. Each call makes a new server nonce and builds a content string from the response. It then
 * signs the client nonce, the server nonce and that content joined together. The server nonce and
 * the signatures go back to the caller as out parameters.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Text;
using System.Web.Services;

namespace CyviVia.ManagementSuite.SoftwareDistribution.ApmService
{
	/// <summary>Policy requests</summary>
	[WebService(Namespace="http://tempuri.org/")]
    [WebServiceBinding(ConformsTo=System.Web.Services.WsiProfiles.BasicProfile1_1)]
	[ToolboxItem(false)]
	public class PolicyRequest : WebService
	{
		/// <summary>
		/// Returns one SignatureInformation per signature made by SignData, pairing Hashes[i] with
		/// Signatures[i]; zero signatures give an empty array. For example, nonce "a", server nonce
		/// "b" and contents "c" sign the UTF-8 bytes of "abc".
		/// </summary>
		private SignatureInformation[] CalculateSignatures(string nonce, string serverNonce, string contents)
		{
			string data = nonce + serverNonce + contents;

			ArrayList certSignatures = new ArrayList();
			byte[] byteData = Encoding.UTF8.GetBytes(data);
			using ( CyviVia.ManagementSuite.Information.Signature signature = new CyviVia.ManagementSuite.Information.Signature() )
			{
				int numberOfSigs = signature.SignData( byteData );
				if (0 != numberOfSigs)
				{
					for (int i=0; i<numberOfSigs; i++)
					{
						SignatureInformation certSignature;
						certSignature.certHash = signature.Hashes[i];
						certSignature.signatureData = signature.Signatures[i];
						certSignatures.Add(certSignature);
					}
				}

				return (SignatureInformation[])certSignatures.ToArray(typeof(SignatureInformation));
			}
		}

		/// <summary>
		/// Joins filename, fileHash and target for each operation, in array order and with no
		/// separators. taskName is not part of the signed content, and an empty array yields an
		/// empty string.
		/// </summary>
		private string GenerateContents(RemoteOperationInformation[] policies)
		{
			string contents = "";
			foreach (RemoteOperationInformation policy in policies)
			{
				contents = contents + policy.filename + policy.fileHash + policy.target;
			}
			return contents;
		}
		private string GenerateContents(UpdateInformation updateInfo)
		{
			// The URL comes before the hash, and a null setting adds nothing to the joined string.
			return updateInfo.updateUrl + updateInfo.updateHash;		
		}

		[WebMethod]
		public RemoteOperationInformation[] RequestRemoteOperations(string nonce, string inventoryId, string ldapUser, string[] ldapUserGroups,
					string ldapMachine, string[] ldapMachineGroups, out string serverNonce, out SignatureInformation[] signatures)
		{
			try
			{
				Context.Trace.Write("Policy request from " + inventoryId);
				using ( PerformanceLogging logging = PerformanceLogging.GetInstance(Context) )
				{
					// The server nonce is made before the policy lookup and becomes part of the
					// signed data.
					serverNonce = GetServerNonce();

					ApmPolicyRequest request = new ApmPolicyRequest(Context.Trace);
					RemoteOperationInformation[] policies = request.GetRemoteOperations(inventoryId, ldapUser, ldapUserGroups,
																				ldapMachine, ldapMachineGroups, logging);

					logging.SetCheckPoint("Calculating signatures");
					// The signatures cover the same array that is returned, in the same order.
					signatures = CalculateSignatures(nonce, serverNonce, GenerateContents(policies));
					return policies;
				}
			}
			catch (Exception e)
			{
				// On failure the exception is written to the request trace and then thrown again
				// to the caller.
				Context.Trace.Write("Exception requesting policies.");
				Context.Trace.Write(e.ToString());
				throw e;
			}
		}

		[WebMethod]
		public RemoteOperationInformation[] RequestRemoteOperationsTest(string inventoryId, string ldapUser, 
						string ldapUserGroup, string ldapMachine, string ldapMachineGroup)
		{
			// The server nonce and signatures are computed but thrown away, and only the
			// operations are returned.
			string nonce = "123";
			string serverNonce;
			// Each single group becomes a one-element array; a null or empty group is later
			// skipped by AddLdapObjectToArray.
			string[] ldapUserGroups = new string[]{ldapUserGroup};
			string[] ldapMachineGroups = new string[]{ldapMachineGroup};
			SignatureInformation[] signatures;
			return RequestRemoteOperations(nonce, inventoryId, ldapUser, ldapUserGroups, ldapMachine, ldapMachineGroups, out serverNonce, out signatures);
		}

		[WebMethod]
		public UpdateInformation RequestUpdate(string nonce, out string serverNonce, out SignatureInformation[] signatures)
		{
			try
			{
				serverNonce = GetServerNonce();

				UpdateInformation updateInfo = ApmUpdateRequest.GetUpdate();

				signatures = CalculateSignatures(nonce, serverNonce, GenerateContents(updateInfo));
				return updateInfo;
			}
			catch (Exception e)
			{
				Context.Trace.Write("Exception requesting updates.");
				Context.Trace.Write(e.ToString());
				throw e;
			}
		}

		private int RandomNonceBytes
		{
			get {return 16;}
		}

		/// <summary>
		/// Makes 16 random bytes from the platform generator and encodes them in Base64. Sixteen
		/// bytes give 24 characters ending in "==".
		/// </summary>
		private string GetServerNonce()
		{
			byte[] nonce = new byte[RandomNonceBytes];

			using ( System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create() )
			{
				// Fill the buffer with the generated data
				rng.GetBytes( nonce );
			}

			return Convert.ToBase64String(nonce);
		}
	}
}
