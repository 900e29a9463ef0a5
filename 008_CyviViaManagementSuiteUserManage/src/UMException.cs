/*
 * Exception types for user management: UMException is the base, and its nested subclasses add an
 * insert failure that names the table and keeps the cause as inner exception, and a security group
 * failure that carries only a message.
 */
using System;

namespace CyviVia.ManagementSuite.UserManagement.Common
{
    /// <summary>
    /// Our root exception class
    /// </summary>
    public class UMException : ApplicationException
    {
        public UMException(string message) : base(message) { }
        public UMException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Exception thrown when a data insert fails
        /// </summary>
        public class DataInsertException : UMException
        {
            /// <summary>
            /// Example: tblname "SCOPE" gives the message "Failed to add database record for table
            /// SCOPE".
            /// </summary>
            public DataInsertException(string tblname, System.Exception e)
                : base(string.Format("Failed to add database record for table {0}", tblname), e)
            {
            }
        }

		/// <summary>
		/// Exception thrown when a security group operation fails
		/// </summary>
		public class SecurityGroupException : UMException
		{
			public SecurityGroupException(string msg)
				: base(msg)
			{
			}
		}
    }
}
