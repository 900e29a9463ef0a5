/*
 * Exception type defined here with an empty parameterless constructor.
 */
using System;

namespace CyviVia.SWD.Package.Data
{
    public class PackageNotFoundException : ApplicationException
    {
        public PackageNotFoundException()
        {
        }
    }
}
