/*
 * Exception type carrying no message or data beyond its own type.
 */
using System;

namespace CyviVia.SWD.Package.Data
{
    public class HashtableEmptyException : ApplicationException
    {
        public HashtableEmptyException()
        {
        }
    }
}
