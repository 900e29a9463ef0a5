/*
 * Resource keys for the default name, description and organization texts of an iOS enrollment, and
 * for the push certificate prompt.
 */
namespace Mobile.WinUI
{
    public class iOSEnrollmentDefaults
    {
        public const string IOS_ENROLLMENT_DEFAULT_NAME = "IOS_Enrollment_Default_Name";
        public const string IOS_ENROLLMENT_DEFAULT_DESC = "IOS_Enrollment_Default_Description";
        public const string IOS_ENROLLMENT_DEFAULT_ORG = "IOS_Enrollment_Default_Organization";
        public const string IOS_ENROLLMENT_DEFAULT_PUSHCERTPROMPT = "IOS_Enrollment_Default_PushCertPrompt";
    }
}
