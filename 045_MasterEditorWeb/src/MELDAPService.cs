/*
 * LDAP payload service; every IMELDAPService operation comes from MEBaseService<LDAPPayload>.
 */
namespace MasterEditor.Web
{
    public class MELDAPService : MEBaseService<LDAPPayload>, IMELDAPService
    {
    }
}
