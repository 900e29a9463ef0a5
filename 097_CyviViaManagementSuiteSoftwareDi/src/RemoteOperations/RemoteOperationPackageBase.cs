/*
 * Shared base for the MSI, executable and virtual package operations. The constructor resolves the
 * package once through SoftwarePackage, using the core server and fixed directory constants. It
 * keeps the file path, command line, start directory, entry point, exit codes and non-UI support,
 * plus the connection string. Identifier and Marshal use only these stored values, and subclasses
 * supply only the type.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.RemoteOperations
{
    using System;
    using CyviVia.Policy.Shared.Business;
    using CyviVia.ManagementSuite.SoftwareDistribution.Data;
    using CyviVia.ManagementSuite.SoftwareDistribution.Business;
    using CyviVia.ManagementSuite.SoftwareDistribution;

    /// <summary>
    /// Abstract base class to encapsulate common behavior for all package type remote operations (exe, msi, etc.)
    /// </summary>
    public abstract class RemoteOperationPackageBase : RemoteOperationBase
    {
        public RemoteOperationPackageBase(Package pkg, String coreServer, String connectionString)
        {
            // All values are read here, so the payload reflects the package as it was when the
            // operation was created.
            SoftwarePackage swPackage = new SoftwarePackage(pkg, coreServer, Constants.SD_PAC_ROOT_CORE, Constants.SD_DATA_DIR, Constants.SD_PAC_DIR);
            _filePath = swPackage.FilePath;

            _commandLineArgs = swPackage.CommandLineArguments();
            _startInDirectory = swPackage.StartInDirectory();
            _entryPoint = swPackage.EntryPoint();
            _successExitCode = swPackage.SuccessExitCode();
            _rebootExitCode = swPackage.RebootExitCode();
            _supportsNonUiMode = swPackage.HasNonInteractiveMode();

            _connectionString = connectionString;
        }

        #region IRemoteOperation interface Methods, Properties, Etc.

        /// <summary>
        /// Returns the type of this remote opertion.
        /// </summary>
        public abstract override string Type
        {
            get;
        }

        /// <summary>
        /// Uniquely identifies this delivery method
        /// </summary>
        public override string Identifier
        {
            get
            {
                // The identifier depends only on the file path, so package operations of different
                // kinds for the same path share it.
                return Constants.RemoteOp_Package + _filePath;
            }
        }

        /// <summary>
        /// Marshall state of this object to string
        /// </summary>
        /// <returns>String representation of this delivery method</returns>
        public override string Marshal()
        {
            // The elements appear in a fixed order between the opening and closing constants, each
            // followed by a newline. The exit codes are strings written as given, the non-UI flag
            // is written as True or False, and the connection string passed to the constructor is
            // sent too.
            return Constants.CreateRemoteOpPackage
                + XmlConversion.ConvertToXml(Constants.XmlField_FilePath, _filePath) + "\n"
                + XmlConversion.ConvertToXml(Constants.XmlField_CommandLineArgs, _commandLineArgs) + "\n"
                + XmlConversion.ConvertToXml(Constants.XmlField_StartInDirectory, _startInDirectory) + "\n"
                + XmlConversion.ConvertToXml(Constants.XmlField_EntryPoint, _entryPoint) + "\n"
                + XmlConversion.ConvertToXml(Constants.XmlField_SuccessExitcode, _successExitCode) + "\n"
                + XmlConversion.ConvertToXml(Constants.XmlField_RebootExitcode, _rebootExitCode) + "\n"
                + XmlConversion.ConvertToXml(Constants.XmlField_ConnectionString, _connectionString) + "\n"
                + XmlConversion.ConvertToXml(Constants.XmlField_NonUiMode, _supportsNonUiMode) + "\n"
                + Constants.CreateRemoteOpClosePackage;
        }

        /// <summary>
        /// Returns whether or not this is an optional remote operation
        /// </summary>
        public override bool Optional
        {
            get { return false; }
        }
        #endregion

        private string _filePath = "";
        private string _commandLineArgs = "";
        private string _startInDirectory = "";
        private string _entryPoint = "";
        private string _successExitCode = "";
        private string _rebootExitCode = "";
        private string _connectionString = "";
        private bool _supportsNonUiMode;


    }


}
