/*
 * Tells the agent to reschedule a required policy task after a number of seconds. GetInstance
 * stores the delay and the method id. The id goes only into the identifier and the delay only into
 * the payload.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.RemoteOperations
{
    using CyviVia.Policy.Shared.Business;

    /// <summary>
    /// This remote operation reschedules a required policy task.
    /// </summary>
    internal class RemoteOperationRescheduleRequiredPolicy : RemoteOperationBase
    {
        /// <summary>
        /// Initializer.
        /// </summary>
        public static RemoteOperation GetInstance(int rescheduleTime, int methodId)
        {
            return new RemoteOperationRescheduleRequiredPolicy(rescheduleTime, methodId);
        }

        protected RemoteOperationRescheduleRequiredPolicy(int rescheduleTime, int methodId)
        {
            _rescheduleTime = rescheduleTime;
            _methodId = methodId;
        }

        #region IRemoteOperation interface Methods, Properties, Etc.

        /// <summary>
        /// Uniquely identifies this delivery method
        /// </summary>
        public override string Identifier
        {
            get
            {
                // Method 7 gives "Policy.RescheduleTask.7", so there is one reschedule for each
                // delivery method.
                return Type + "." + _methodId;
            }
        }

        /// <summary>
        /// Marshall state of this object to string
        /// </summary>
        /// <returns>String representation of this delivery method</returns>
        public override string Marshal()
        {
            // The delay is written through ToString inside a seconds element, so 300 gives
            // <seconds>300</seconds> with newlines around it.
            return "<reschedule>\n"
                + XmlConversion.ConvertToXml("seconds", _rescheduleTime) + "\n"
                + "</reschedule>\n";
        }

        /// <summary>
        /// Returns whether or not this is an optional remote operation
        /// </summary>
        public override bool Optional
        {
            get { return false; }
        }

        public override string Type
        {
            get
            {
                return "Policy.RescheduleTask";
            }
        }

        #endregion

        private int _rescheduleTime;
        private int _methodId;
    }


}
