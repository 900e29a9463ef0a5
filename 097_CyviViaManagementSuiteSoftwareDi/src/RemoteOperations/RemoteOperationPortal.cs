/*
 * Advertises a package in the agent's portal list. The constructor copies every value from the
 * task once, so later changes to the task are not reflected. Marshal writes the values as children
 * of a portal element, and the identifier is keyed by core and delivery method.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.RemoteOperations
{
	using CyviVia.ManagementSuite.SoftwareDistribution.Business;
    using CyviVia.Policy.Shared.Business;
	using System;

    /// <summary>
    /// This remote operation handles installing a package into the Portal list.
    /// </summary>
    public class RemoteOperationPortal : RemoteOperationBase
    {
        /// <summary>
        /// Initializer.
        /// </summary>
        public static RemoteOperation GetInstance(SoftwareDistributionTask task, string coreServer)
        {
            return new RemoteOperationPortal(task, coreServer);
        }

		protected RemoteOperationPortal(SoftwareDistributionTask task, string coreServer)
        {
			_methodId = task.DeliveryMethod.Id;
			_name = task.Package.Name;
			_description = task.Package.Description;
			_core = coreServer;
			// The APM type is lowercased, while the frequency keeps its ToString form.
			_recommendOptional = task.DeliveryMethod.APMType.ToString().ToLower();
			_type = task.DeliveryMethod.APMFrequency.ToString();
			_period = task.DeliveryMethod.APMPeriodicPeriod;
			// The restart time and group tag are read through a cast to Business.Task, so any
			// other task type makes the constructor throw InvalidCastException.
			_taskRestartTime = ((CyviVia.ManagementSuite.SoftwareDistribution.Business.Task) task).LastRestartAllTimeT;
			_totalSize = task.Package.TotalPackageSize;
			_taskGroup = ((CyviVia.ManagementSuite.SoftwareDistribution.Business.Task) task).GroupTag;
			SetLegacyApmGuid(task);
        }

		private void SetLegacyApmGuid(SoftwareDistributionTask task)
		{
			// A task with a pre-task or post-task package sends an empty legacy GUID. Only a task
			// with neither sends the package's APM GUID.
			if (null != task.PreTaskPackage || null != task.PostTaskPackage) 
			{
				_legacyGuid = "";
				return;
			}
			_legacyGuid = task.Package.ApmGuid;
		}

        #region IRemoteOperation interface Methods, Properties, Etc.

        /// <summary>
        /// Uniquely identifies this delivery method
        /// </summary>
        public override string Identifier
        {
            get
            {
                // Core "core1" and method 9 give "SWD.Portal.core1.9".
                return "SWD.Portal." + _core + "." + _methodId;
            }
        }

        /// <summary>
        /// Marshall state of this object to string
        /// </summary>
        /// <returns>String representation of this delivery method</returns>
        public override string Marshal()
        {
            // Numbers go through ToString, so a total size of 1048576 becomes
            // <TotalSize>1048576</TotalSize>. The block begins with a newline and every element
            // ends with one.
            return "\n<portal>\n"
                + XmlConversion.ConvertToXml("Name", _name) + "\n"
                + XmlConversion.ConvertToXml("Description", _description) + "\n"
				+ XmlConversion.ConvertToXml("RecommendedOrOptional", _recommendOptional) + "\n"
				+ XmlConversion.ConvertToXml("PolicyType", _type) + "\n"
				+ XmlConversion.ConvertToXml("PolicyPeriod", _period) + "\n"
				+ XmlConversion.ConvertToXml("TaskRestartTime", _taskRestartTime) + "\n"
				+ XmlConversion.ConvertToXml("LegacyGuid", _legacyGuid) + "\n"
				+ XmlConversion.ConvertToXml("TotalSize", _totalSize) + "\n"
				+ XmlConversion.ConvertToXml("TaskGroup", _taskGroup) + "\n"
				+ "</portal>\n";
        }

        /// <summary>
        /// Returns whether or not this is an optional remote operation
        /// </summary>
        public override bool Optional
        {
            get { return false; }
        }

        /// <summary>
        /// Returns the type of this remote opertion.
        /// </summary>
        public override string Type
        {
            get { return "Policy.PortalAdvertisement"; }
        }

        #endregion

        private string _core = "";
        private string _name = "";
        private string _description = "";
		private string _recommendOptional = "";
		private string _type = "";
		private int _period;
		private int _taskRestartTime;
		private string _legacyGuid = "";
		private long _totalSize;
		private string _taskGroup = "";
        private int _methodId;

    }
}
