/*
 * Describes a custom group whose members are EClientConfig records, stored in the ClientConfig
 * table and keyed by ClientConfig_Idn, with group type ClientSettingGroup. The member filter it
 * builds limits those records by console user.
 */
using System;
using System.Collections;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.Data;

namespace ClientConfig
{
	/// <summary>
	/// Summary description for EClientConfigGroup.
	/// </summary>
	public class EClientConfigGroup: EDummyCustomGroup
	{
		public EClientConfigGroup() {}

        private Exportable _memberSampleInstance;
        protected override Type MemberType { get { return typeof(EClientConfig); } }

        public override Exportable MemberSampleInstance
        {
            get
            {
                // Created on first use and then reused on every later call.
                if (_memberSampleInstance == null)
                _memberSampleInstance = Exportable.New(this.MemberType);

                return _memberSampleInstance;
            }
        }

        public override string GetDummyMemberFilter(ArrayList parameters)
        {
            string qualifier = "";
            // When the owner id is above zero, the id is added to parameters to fill the "?"
            // placeholder. Otherwise no parameter is added, and every row that has any console
            // user matches.
            if (OwnerIDAsInt > 0)
            {
                parameters.Add(OwnerIDAsInt);
                qualifier += " e.ConsoleUser_Idn = ?";
            }
            else
            {
                qualifier += " e.ConsoleUser_Idn is not null";
            }
            return qualifier;            
        }

        public override string MemberDBTableName { get { return "ClientConfig";}
        }
        public override string MemberDBIDColumnName { get { return "ClientConfig_Idn"; }
        }
        public override GroupMemberType GroupType { get { return GroupMemberType.ClientSettingGroup; } }
	}
}
