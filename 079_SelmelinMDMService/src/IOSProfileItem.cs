/*
 * One stored payload of an iOS profile as the enrolment profile page (022) hands it to its
 * conversion: the payload's identity and its decrypted blob. The same fields as the stored
 * payloads the profile evaluation converts.
 */
namespace Selmelin.MDM.Service
{
    public class IOSProfileItem : PlatformDataAccess.ProfilePayload
    {
    }
}
