/*
 * Declares an empty internal class and imports OLE DB, directory-services and database namespaces.
 */
using System.Data.OleDb;
using System.DirectoryServices;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.DirectoryService.Business
{
	internal class RBA
	{
	}
}
