/*
 * Exception thrown when neither the engine-specific nor the generic query set holds a statement.
 */
using System;

namespace CyviVia.SWD.Package.Data
{
    public class SqlNotFoundException : ApplicationException
    {
        public SqlNotFoundException()
        {
        }
    }
}
