/*
 * Plain holder, not a data contract, for a PIN with its creation time, user and LDAPName.
 */
using System.DirectoryServices;
using System;
using Mobile.Public;

namespace Mobile.Public.AndroidOem
{
    public class Pin {
		public string PIN;
		public DateTime CreationDate;
        public string User;
        public string LDAPName;

        public Pin() {
        }
    }
}
