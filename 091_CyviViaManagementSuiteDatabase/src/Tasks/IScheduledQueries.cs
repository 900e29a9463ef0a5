/*
 * Declares a dual COM interface with one call, VerifyDatabaseConnected, which returns a bool; the
 * fixed Guid identifies the interface to COM clients.
 */
using System;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using CyviVia.ManagementSuite.Database;
using System.Data.Common;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Diagnostics;
using System.Xml.XPath;

namespace CyviVia.ManagementSuite.Database.Tasks
{
	[Guid("31A8C29E-AFBA-4702-BCF0-239246C99893")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IScheduledQueries
	{

		[MTAThread]
		bool VerifyDatabaseConnected();
	}


}
