/*
 * Defines the distribution layer's error types, all derived from ApplicationException. Some take a
 * localized message from L10n when they are built, so catchers can show Message directly. The
 * others carry no message of their own and are told apart only by their type.
 */
using System;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	public class SnapinNotFoundException : ApplicationException
	{
		public SnapinNotFoundException()
		{
		}
	}

	public class InvalidConsoleUserIdn : ApplicationException
	{
		public InvalidConsoleUserIdn()
		{
		}
	}

    public class InvalidCustomScriptName : ApplicationException
    {
        /// <summary>
        /// The message is looked up by key when the exception is created, using the extra true
        /// argument to L10n.GetString.
        /// </summary>
        public InvalidCustomScriptName() : 
            base(L10n.GetString(true, "Error.CustomScriptNameMissing"))
        {
        }
    }

    public class ClientDowngradeNotSupported : ApplicationException
    {
        public ClientDowngradeNotSupported()
        {
        }
    }

    public class ClientVersionDoesNotSupportOption : ApplicationException
    {
        public ClientVersionDoesNotSupportOption()
        {
        }
    }

    public class PackageNotSupportRunFromSource : ApplicationException
    {
        public PackageNotSupportRunFromSource()
        {
        }
    }

    public class ClientNotSupportRunFromSource : ApplicationException
    {
        public ClientNotSupportRunFromSource()
        {
        }
    }

    public class OSDowngradeNotSupported : ApplicationException
    {
        public OSDowngradeNotSupported()
        {
        }
    }

    public class SoftwareDistributionSnapinNotFound : ApplicationException
    {
        public SoftwareDistributionSnapinNotFound()
        {
        }
    }

    public class InvalidSoftwareDistributionTask : ApplicationException
    {
        /// <summary>
        /// The localized message is fetched each time this exception is created.
        /// </summary>
        public InvalidSoftwareDistributionTask() : 
            base(L10n.GetString("Error.InvalidSoftwareDistributionTask"))
        {
        }
    }

    public class InvalidPrePostPackageOS : ApplicationException
    {
        public InvalidPrePostPackageOS() :
            base(L10n.GetString("Error.PackageOSDoNotMatch"))
        {
        }
    }

    /// <summary>
    /// Raised with a localized message about packages that cannot be delayed.
    /// </summary>
    public class InvalidDelayOptionForMultiplePackages : ApplicationException
    {
        public InvalidDelayOptionForMultiplePackages() :
            base(L10n.GetString("Error.PackagesCannotBeDelayed"))
        {
        }
    }

    public class InvalidLinuxDeliveryMethod : ApplicationException
    {
        public InvalidLinuxDeliveryMethod() :
            base(L10n.GetString("Error.InvalidLinuxDeliveryMethod"))
        {
        }
    }
}
