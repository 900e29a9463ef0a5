/*
 * WCF contract that lets a client ask a host to check commands now.
 */
using System.ServiceModel;

namespace Commands.Public
{
    [ServiceContract]
	public interface ICommandCheckStarter
	{
        [OperationContract]
		void CheckCommandsNow();
	}

}
