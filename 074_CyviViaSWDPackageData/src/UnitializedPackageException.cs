/*
 * Exception type with only a parameterless constructor and no extra data.
 */
using System;

namespace CyviVia.SWD.Package.Data
{
    public class UnitializedPackageException : ApplicationException
    {
        public UnitializedPackageException()
        {
        }
    }
}
