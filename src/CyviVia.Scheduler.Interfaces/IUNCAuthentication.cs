/*
 * Signing in to a UNC share with a user and password: Initialize before Authenticate, Cleanup when
 * done.
 */
namespace CyviVia.Scheduler.Interfaces
{
	public interface IUNCAuthentication
	{
		void Initialize();

		bool Authenticate(string uncpath, string username, string password);

		void Cleanup();
	}
}
