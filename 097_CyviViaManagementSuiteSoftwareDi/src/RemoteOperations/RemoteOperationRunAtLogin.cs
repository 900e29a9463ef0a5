/*
 * Tells the agent to defer the task until the next login, and optionally to check the user login.
 * The payload depends only on the flag stored by GetInstance. Because the identifier equals the
 * type, any two instances for a task share it whatever their flag.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.RemoteOperations
{
    using CyviVia.Policy.Shared.Business;

    /// <summary>
    /// This remote operation handles the behavior of a task running at the next login.
    /// </summary>
    internal class RemoteOperationRunAtLogin : RemoteOperationBase
    {
        /// <summary>
        /// Initializer.
        /// </summary>
        public static RemoteOperation GetInstance(bool bCheckUserLogin)
        {
            return new RemoteOperationRunAtLogin(bCheckUserLogin);
        }

        protected RemoteOperationRunAtLogin(bool bCheckUserLogin)
        {
            _bCheckUserLogin = bCheckUserLogin;
        }

        #region IRemoteOperation interface Methods, Properties, Etc.

        /// <summary>
        /// Returns the type of this remote opertion.
        /// </summary>
        public override string Type
        {
            get { return "Task.Timing.Deferral.RunAtNextLogin"; }
        }

        /// <summary>
        /// Uniquely identifies this delivery method
        /// </summary>
        public override string Identifier
        {
            get
            {
                return Type; // One instance per task.
            }
        }

        /// <summary>
        /// Marshall state of this object to string
        /// </summary>
        /// <returns>String representation of this delivery method</returns>
        public override string Marshal()
        {
            // True gives a single CheckUserLogin element with no trailing newline, while false
            // gives an empty element followed by a newline.
            if (_bCheckUserLogin)
            {
                return "<CheckUserLogin>True</CheckUserLogin>";
            }
            else
            {
                return "<empty/>\n";
            }
        }

        /// <summary>
        /// Returns whether or not this is an optional remote operation
        /// </summary>
        public override bool Optional
        {
            get { return false; }
        }

        #endregion

        private bool _bCheckUserLogin;
    }
}
