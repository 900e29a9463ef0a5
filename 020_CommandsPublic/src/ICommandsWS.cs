/*
 * WCF contract, encrypted and signed, for fetching unprocessed commands of given types while
 * marking them in progress, and for recording their progress and results.
 */
using System.Net.Security;
using System.ServiceModel;

namespace Commands.Public
{
    [ServiceContract(ProtectionLevel = ProtectionLevel.EncryptAndSign)]
    public interface ICommandsWS
	{
		[OperationContract]
		void MarkCommandFinished(string guid, bool failed, StatusData statusData);
		[OperationContract]
		void MarkCommandInProgress(string guid);
		[OperationContract]
        Command[] GetUnprocessedCommandsAndMarkInProgress(string[] typesToGet);
	}
}
