/*
 * Serves a mobile app's content package for one of four device types: iPhone, iPad, Android phone
 * or Android tablet. Each public method builds a Platform through CreatePlatform from an OS and
 * Target pair, then passes it to the injected package creator. Any exception is caught in that
 * method, logged at debug level, and answered with HTTP 500 and a null body. The creator and
 * logger are held for the instance's lifetime and shared by all four methods.
 */
using System;
using System.Net;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using LaunchPad.Business.Client;
using LaunchPad.Business.Dependencies;
using LaunchPad.Common.DataContracts;

namespace LaunchPad.Services
{
    /// <summary>
    /// Required mode means WCF only activates this service when ASP.NET compatibility is enabled in
    /// the host.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    public class ClientService : IClientService
    {
        private readonly IPackageCreator _packageCreator;
        private readonly ILogging _logging;

        /// <summary>
        /// The dependencies are stored without null checks, so a missing one only fails later
        /// inside a call's try block and surfaces as a 500.
        /// </summary>
        public ClientService(IPackageCreator packageCreator, ILogging logging)
        {
            _packageCreator = packageCreator;
            _logging = logging;
        }


        public Package GetContentForiOSiPhone(string version)
        {
            try
            {
                var platform = CreatePlatform(version, OS.IPhone, Target.IPhone);
                return _packageCreator.GetPackageForPlatform(platform);
            }
            catch (Exception ex)
            {
                _logging.Debug("ClientService - Last chance exception:", ex);
                // WebOperationContext.Current refers to the current web request, so this status is
                // applied only to the failing call.
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                return null;
            }
        }

        public Package GetContentForiOSiPad(string version)
        {
            try
            {
                // iPad shares OS.IPhone with the iPhone call; only Target.IPad tells them apart.
                var platform = CreatePlatform(version, OS.IPhone, Target.IPad);
                return _packageCreator.GetPackageForPlatform(platform);
            }
            catch (Exception ex)
            {
                _logging.Debug("ClientService - Last chance exception:", ex);
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                return null;
            }
        }

        public Package GetContentForAndroidPhone(string version)
        {
            try
            {
                var platform = CreatePlatform(version, OS.Android, Target.Android);
                return _packageCreator.GetPackageForPlatform(platform);
            }
            catch (Exception ex)
            {
                _logging.Debug("ClientService - Last chance exception:", ex);
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                return null;
            }
        }

        public Package GetContentForAndroidTablet(string version)
        {
            try
            {
                var platform = CreatePlatform(version, OS.Android, Target.AndroidTablet);
                return _packageCreator.GetPackageForPlatform(platform);
            }
            catch (Exception ex)
            {
                _logging.Debug("ClientService - Last chance exception:", ex);
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                return null;
            }
        }

        public Platform CreatePlatform(string version, OS os, Target target)
        {
            try
            {
                return new Platform(os, Common.DataContracts.Version.Alpha, target);
            }
            catch (ArgumentException)
            {
                // This rethrow replaces the constructor's ArgumentException without keeping it as
                // the inner exception; other exception types pass through unchanged.
                throw new ArgumentException(string.Format("Could not convert {0} to a valid version", version));
            }
        }
    }
}
