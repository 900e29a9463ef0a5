namespace CyviVia.DataServices.Database
{
    using CyviVia.DataServices;
    using CyviVia.ManagementSuite.Diagnostics;

	/// <summary>
	/// Instantiable implementation of ICoreDBUtil.  
	/// </summary>
    internal class CoreDbUtil : Database, ICoreDbUtil
	{
		
	}
}
