/*
 * LdapObjectNotFoundException reports a named object that the database lacks.
 */
using System;
using System.Runtime.InteropServices;

namespace CyviVia.ManagementSuite.Database
{
    [ComVisible(true)]
	public class LdapObjectNotFoundException : System.ApplicationException
	{
		/// <summary>
		/// The message is the object name followed by "not found in db", so "Workstations" gives
		/// "Workstations not found in db"; ComVisible lets COM clients receive the exception too.
		/// </summary>
		public LdapObjectNotFoundException(string ldapObjectName) : base(string.Format("{0} not found in db", ldapObjectName)) {
		}
	}
}
