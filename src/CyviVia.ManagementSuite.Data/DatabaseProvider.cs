/*
 * Opens databases from one connection string: each read of Database is a new connection that
 * the caller disposes.
 */
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.Data
{
	public partial class DatabaseProvider
	{
		private string _connectionString;

		public DatabaseProvider(string connectionString)
		{
			_connectionString = connectionString;
		}

		public string ConnectionString
		{
			get { return _connectionString; }
			set { _connectionString = value; }
		}

		public CyviViaDatabase Database
		{
			get
			{
				if (string.IsNullOrEmpty(_connectionString))
					throw new ConnectionStringNotProvidedException();
				return CyviViaDatabase.NewOpen(_connectionString);
			}
		}
	}

	public class ConnectionStringNotProvidedException : System.ApplicationException
	{
		public ConnectionStringNotProvidedException() : base("No connection string was provided.")
		{
		}
	}
}
