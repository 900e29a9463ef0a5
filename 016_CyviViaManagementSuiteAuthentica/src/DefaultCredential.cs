/*
 * Holds credential data for ICredential: user name, password as a SecureString, domain, core name
 * and a free-form Tag, plus an EnforceTimeRestrictions flag outside that interface region. The
 * string fields start empty and the password starts as an empty SecureString, so the Length checks
 * in DefaultAuthPlugin.Authenticate work on a fresh instance. The setters store any value, null
 * included, without validation.
 */
using System;
using System.Security;

using CyviVia.ManagementSuite.UserManagement.Common;

namespace CyviVia.ManagementSuite.Authentication
{
    public class DefaultCredential : ICredential
    {
        private String _username = "";
        private SecureString _password = new SecureString();
        private String _domain = "";
        private String _core = "";
        private Boolean _enforceTimeRestrictions;
        private Object _tag;

        #region ICredential

        public String UserName
        {
            get
            {
                return _username;
            }
            set
            {
                _username = value;
            }
        }

        public SecureString Password
        {
            get
            {
                return _password;
            }
            set
            {
                _password = value;
            }
        }

        public String Domain
        {
            get
            {
                return _domain;
            }
            set
            {
                _domain = value;
            }
        }

        public String CoreName
        {
            get
            {
                return _core;
            }
            set
            {
                _core = value;
            }
        }

        /// <summary>
        /// DefaultUnattendedPlugin unboxes this to Int32 and uses it as the user's Idn when no user
        /// name is given.
        /// </summary>
        public Object Tag
        {
            get
            {
                return _tag;
            }
            set
            {
                _tag = value;
            }
        }

        #endregion

        /// <summary>
        /// Password contributes only the SecureString's type name, not its characters, because
        /// SecureString does not override ToString.
        /// </summary>
        public override String ToString()
        {
            return "Username: " + UserName + " Password: " + Password + " Domain: " + Domain + " Core: " + CoreName;
        }

        public Boolean EnforceTimeRestrictions
        {
            get
            {
                return _enforceTimeRestrictions;
            }
            set
            {
                _enforceTimeRestrictions = value;
            }
        }
    }
}
