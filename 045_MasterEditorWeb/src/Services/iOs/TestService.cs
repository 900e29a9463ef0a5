/*
 * A service contract offering one operation, DoWork, whose body does nothing.
 */
using System.ServiceModel;

namespace MasterEditor.Web.Services.iOs
{
    [ServiceContract(Namespace = "")]
    public class TestService
    {

        [OperationContract]
        public void DoWork()
        {
        }
    }
}
