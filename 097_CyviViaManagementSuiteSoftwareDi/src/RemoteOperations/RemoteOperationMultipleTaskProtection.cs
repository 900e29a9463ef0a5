/*
 * Builds a protection entry that goes to the agent as XML and is keyed per core and task.
 * GetInstance is the only way to create one; it stores the values unchanged. Marshal writes the
 * package GUID, restart time and always-run flag inside a portal element.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.RemoteOperations
{
    using CyviVia.Policy.Shared.Business;

    /// <summary>
    /// This remote operation handles preventing a machine from running the same exact task without new content
    /// </summary>
    public class RemoteOperationMultipleTaskProtection : RemoteOperationBase
    {
        /// <summary>
        /// Initializer.
        /// </summary>
        public static RemoteOperation GetInstance(int taskID, string core, string packageGUID, int restartTime, bool alwaysRun)
        {
            return new RemoteOperationMultipleTaskProtection(taskID, core, packageGUID, restartTime, alwaysRun);
        }

        protected RemoteOperationMultipleTaskProtection(int taskID, string core, string packageGUID, int restartTime, bool alwaysRun)
        {
            _taskID = taskID;
            _core = core;
            _packageGUID = packageGUID;
            _restartTime = restartTime;
            _alwaysRun = alwaysRun;
        }

        #region IRemoteOperation interface Methods, Properties, Etc.

        /// <summary>
        /// Returns the type of this remote opertion.
        /// </summary>
        public override string Type
        {
            get { return "Policy.MultipleTaskProtection"; }
        }

        /// <summary>
        /// Uniquely identifies this delivery method
        /// </summary>
        public override string Identifier
        {
            get
            {
                // Core "core1" and task 42 give "SWD.MultipleTaskProtection.core1.42", so there is
                // one entry for each core and task pair.
                return "SWD.MultipleTaskProtection." + _core + "." + _taskID;
            }
        }

        /// <summary>
        /// Marshall state of this object to string
        /// </summary>
        /// <returns>String representation of this delivery method</returns>
        public override string Marshal()
        {
            // XmlConversion escapes each value. The int and bool go through ToString, so the flag
            // is written as True or False. Every element, including the closing tag, ends with a
            // newline.
            return "<portal>\n"
                + XmlConversion.ConvertToXml("PackageGUID", _packageGUID) + "\n"
                + XmlConversion.ConvertToXml("RestartTime", _restartTime) + "\n"
                + XmlConversion.ConvertToXml("AlwaysRun", _alwaysRun) + "\n"
                + "</portal>\n";
        }

        /// <summary>
        /// Returns whether or not this is an optional remote operation
        /// </summary>
        public override bool Optional
        {
            get { return false; }
        }

        #endregion

        private int _taskID;
        private string _core = "";
        private string _packageGUID = "";
        private int _restartTime;
        private bool _alwaysRun;
    }
}
