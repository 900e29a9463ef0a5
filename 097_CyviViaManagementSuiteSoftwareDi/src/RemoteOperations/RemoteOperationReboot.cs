/*
 * Tells the agent to handle a reboot for a package. The constructor keeps the package name for the
 * payload and builds the identifier suffix once from the core and package id, so Identifier is
 * only a concatenation.
 */
using System;
using CyviVia.Policy.Shared.Business;

namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.RemoteOperations
{
    /// <summary>
    /// This remote operation handles the reboot for a package.
    /// </summary>
    internal class RemoteOperationReboot : RemoteOperationBase
    {
        /// <summary>
        /// Initializer.
        /// </summary>
        public static RemoteOperation GetInstance(string packageName, string core, int packageIdn)
        {
            return new RemoteOperationReboot(packageName, core, packageIdn);
        }

        protected RemoteOperationReboot(string packageName, string core,
            int packageIdn)
        {
            _packageName = packageName;
			// Core "core1" and package 15 give ".core1.15", making the identifier
			// "Reboot.RebootHandler.core1.15", one per core and package.
			_uniqueIdSuffix = "." + core + "." + packageIdn;
        }

        #region IRemoteOperation interface Methods, Properties, Etc.

        /// <summary>
        /// Returns the type of this remote opertion.
        /// </summary>
        public override string Type
        {
            get { return "Reboot.RebootHandler"; }
        }

        /// <summary>
        /// Uniquely identifies this delivery method
        /// </summary>
        public override string Identifier
        {
            get
            {
				return Type + _uniqueIdSuffix; // One instance per core and package.
            }
        }

        /// <summary>
        /// Marshall state of this object to string
        /// </summary>
        /// <returns>String representation of this delivery method</returns>
        public override string Marshal()
        {
            // The payload starts and ends with a newline and holds only the escaped package name
            // inside a reboot element.
            return "\n<reboot>\n"
				+ XmlConversion.ConvertToXml("Name", _packageName) + "\n"
				+ "</reboot>\n";
        }

        /// <summary>
        /// Returns whether or not this is an optional remote operation
        /// </summary>
        public override bool Optional
        {
            get { return false; }
        }

        #endregion

		private string _packageName;
		private string _uniqueIdSuffix;
    }
}
