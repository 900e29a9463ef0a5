namespace CyviVia.DataServices.Database
{
    using System.Data.OleDb;
    using CyviVia.DataServices;
    using CyviVia.ManagementSuite.Diagnostics;
    using CyviVia.DataServices.OleDb;

	/// <summary>
	/// Instantiable implementation of ICoreDBUtil.  
	/// </summary>
    internal class CoreDbUtil : Database, ICoreDbUtil
	{
		
	}
}
