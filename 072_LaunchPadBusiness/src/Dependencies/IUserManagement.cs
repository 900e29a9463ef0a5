/*
 * Declares reads of the console user's integer key, admin flag and team keys.
 */
using System.Collections.Generic;

namespace LaunchPad.Business.Dependencies
{
    public interface IUserManagement
    {
        int GetConsoleUserIdn();
        bool IsAdmin();
        IList<int> GetUserTeams();
    }
}
