using System;

namespace Dranenex.AMP.Licensing
{
    /// <summary>
    /// The licensing service as the database's licence managers hold it; LicensingProxy is the
    /// SOAP implementation.
    /// </summary>
    public interface ILicensingProxy
    {
    }
}
