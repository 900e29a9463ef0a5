/*
 * Declares one parameterless lookup that returns an LDAPUser.
 */
namespace LaunchPad.Business.Dependencies
{
    public interface IDirMan
    {
        LDAPUser GetUserInformation();
    }
}
