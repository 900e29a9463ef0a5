/*
 * Defines a remote operation tied to one package id that carries no payload and is never optional;
 * GetInstance wraps the protected constructor.
 */
using System;
using CyviVia.Policy.Shared.Business;


namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.RemoteOperations
{
    class RemoteOperationUndoOnly : RemoteOperationBase
    {
        private int _packageId;

        public static RemoteOperation GetInstance(int packageId)
        {
            return new RemoteOperationUndoOnly(packageId);
        }

        protected RemoteOperationUndoOnly(int packageId)
        {
            _packageId = packageId;
        }

        public override string Identifier
        {
            get
            {
                // Example: package id 42 gives SWD.UndoOnly.Proxy.42, so each package gets its own
                // identifier while Type stays shared.
                return "SWD.UndoOnly.Proxy." + _packageId;
            }
        }

        public override string Marshal()
        {
            return "";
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
            get
            {
                return "SWD.UndoOnly.Proxy";
            }
        }
    }
}
