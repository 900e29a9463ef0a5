/*
 * Constant key names for the Exchange 2007 run-as account and the Exchange 2010 server and login
 * settings. Callers must use these exact literal strings.
 */
namespace Mobile.Business {
    public class MobileSupportingData {
        public const string EX2007_RUN_AS_USER_NAME = "Ex2007_RunAsUserName";
        public const string EX2007_RUN_AS_PASSWORD = "Ex2007_RunAsPassword";
        public const string EX2007_RUN_AS_DOMAIN = "Ex2007_RunAsDomain";

        public const string EX2010_SERVER_NAME = "Ex2010_ServerName";
        public const string EX2010_USER_DOMAIN = "Ex2010_UserDomain";
        public const string EX2010_USER_NAME = "Ex2010_UserName";
        public const string EX2010_PASSWORD = "Ex2010_Password";
    }
}
