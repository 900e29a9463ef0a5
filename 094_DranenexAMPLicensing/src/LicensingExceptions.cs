using System;

namespace Dranenex.AMP.Licensing
{
    /// <summary>
    /// A refusal or failure reported by the licensing service; ErrorCode, ShortError and LongError
    /// carry the codes of the SOAP fault when there was one.
    /// </summary>
    public class LicensingException : Exception
    {
        public string ErrorCode { get; set; }
        public string ShortError { get; set; }
        public string LongError { get; set; }

        public LicensingException(string message) : base(message) { }

        public LicensingException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>The licensing service cannot be reached.</summary>
    public class ServiceNotAvailableException : LicensingException
    {
        public ServiceNotAvailableException(string message) : base(message) { }

        public ServiceNotAvailableException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>The service has no session for the request; the proxy signs in again.</summary>
    public class SessionExpiredException : LicensingException
    {
        public SessionExpiredException(string message) : base(message) { }
    }

    /// <summary>Activation failed; AdditionalData names the host the service could not reach.</summary>
    public class ActivationException : LicensingException
    {
        public string AdditionalData { get; set; }

        public ActivationException(string message) : base(message) { }
    }

    /// <summary>The service refused the user, password or certificate.</summary>
    public class AuthenticationException : LicensingException
    {
        public AuthenticationException(string message) : base(message) { }
    }
}
