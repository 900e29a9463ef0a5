/*
 * Declares the core database utility object that DBProvider.GetCoreDBUtilInstance creates from
 * the database plug-in; it is a database connection to the core, with nothing added to IDatabase.
 */
namespace CyviVia.DataServices
{
	/// <summary>
	/// A database object of the core, as created by the database plug-in.
	/// </summary>
	public interface ICoreDbUtil : IDatabase
	{
	}
}
