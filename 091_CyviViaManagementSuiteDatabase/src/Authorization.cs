/*
 * A plain record of authorization data: usage and update timestamps, a restrictions string,
 * credentials, and an Authorized flag held in a private field behind a simple property.
 */
using System;

namespace CyviVia.ManagementSuite.Database
{
    public class Authorization
    {
        public DateTime DelinquencyDateTime;

        public DateTime FirstReported;

        public DateTime ReportUsageDateTime;

        public string Restrictions;

        public DateTime UpdateDateTime;

        public string Username;
        public string Password;

        private bool _authorized;

        public bool Authorized
        {
            get { return _authorized; }
            set { _authorized = value; }
        }
    }  
}
