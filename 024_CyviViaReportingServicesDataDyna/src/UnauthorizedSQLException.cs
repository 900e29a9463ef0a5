/*
 * An exception type that passes a caller-supplied message to its base Exception.
 */
using System;

namespace CyviVia.ReportingServices.DataDynamicsReports
{
    public class UnauthorizedSqlException : Exception
    {
        public UnauthorizedSqlException(string message) : base(message)
        {
            
        }
    }
}
