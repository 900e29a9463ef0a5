/*
 * Business access to memberships that link custom groups to console users, through
 * CustomGroupConsoleUserAdapter. The static methods each build a new adapter and forward one call:
 * add, get, list, update, delete, and lists filtered by group or by member. The instance method
 * instead uses the container given to the public constructor, so a caller must first wrap a
 * membership whose CustomGroupIdn and MemberIdn are set, then call GetByGroupAndMember.
 */
using System.Collections.Generic;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;

namespace CyviVia.ManagementSuite.UserManagement.Business
{
        public class CustomGroupConsoleUser
        {
                Common.Containers.CustomGroupConsoleUser _obj;

                /// <summary>
                /// Public, unlike the protected constructors of the other business classes here,
                /// because GetByGroupAndMember needs an instance holding _obj.
                /// </summary>
                public CustomGroupConsoleUser(Common.Containers.CustomGroupConsoleUser obj)
                {
                        _obj = obj;
                }

                /// <summary>
                /// Add
                /// </summary>
                public static Common.Containers.CustomGroupConsoleUser Add(Common.Containers.CustomGroupConsoleUser obj)
                {
                        CyviVia.ManagementSuite.UserManagement.Data.CustomGroupConsoleUserAdapter data = new CyviVia.ManagementSuite.UserManagement.Data.CustomGroupConsoleUserAdapter(obj);

                        return data.Add<Common.Containers.CustomGroupConsoleUser>();
                }

                /// <summary>
                /// Removes one membership by obj.Idn; LDReset calls this for every membership.
                /// </summary>
                public static void Delete(Common.Containers.CustomGroupConsoleUser obj)
                {
                        CyviVia.ManagementSuite.UserManagement.Data.CustomGroupConsoleUserAdapter data = new CyviVia.ManagementSuite.UserManagement.Data.CustomGroupConsoleUserAdapter(obj);

                        data.Delete<Common.Containers.CustomGroupConsoleUser>(obj.Idn);
                }

                public static Common.Containers.CustomGroupConsoleUser Get(Common.Containers.CustomGroupConsoleUser obj)
                {
                        CyviVia.ManagementSuite.UserManagement.Data.CustomGroupConsoleUserAdapter data = new CyviVia.ManagementSuite.UserManagement.Data.CustomGroupConsoleUserAdapter(obj);
                        return data.Get<Common.Containers.CustomGroupConsoleUser>(obj.Idn);
                }

                public static List<Common.Containers.CustomGroupConsoleUser> GetAll()
                {
                        CyviVia.ManagementSuite.UserManagement.Data.CustomGroupConsoleUserAdapter data = new CyviVia.ManagementSuite.UserManagement.Data.CustomGroupConsoleUserAdapter(new Common.Containers.CustomGroupConsoleUser());

                        return data.GetAll<Common.Containers.CustomGroupConsoleUser>();
                }

                /// <summary>
                /// The row updated is chosen by idn, not by obj.Idn.
                /// </summary>
                public static void Update(int idn, Common.Containers.CustomGroupConsoleUser obj)
                {
                        CyviVia.ManagementSuite.UserManagement.Data.CustomGroupConsoleUserAdapter data = new CyviVia.ManagementSuite.UserManagement.Data.CustomGroupConsoleUserAdapter(obj);

                        data.Update<Common.Containers.CustomGroupConsoleUser>(idn);
                }

                /// <summary>
                /// Returns every membership of one custom group, chosen by the group's Idn.
                /// </summary>
                public static List<Common.Containers.CustomGroupConsoleUser> GetByCustomGroupIdn(int grpIdn)
                {
                        return new CyviVia.ManagementSuite.UserManagement.Data.CustomGroupConsoleUserAdapter(new Common.Containers.CustomGroupConsoleUser()).GetByCustomGroupIdn(grpIdn);
                }

                /// <summary>
                /// Returns every group membership of one member, chosen by the member's Idn.
                /// </summary>
                public static List<Common.Containers.CustomGroupConsoleUser> GetByMemberIdn(int memberIdn)
                {
                        return new CyviVia.ManagementSuite.UserManagement.Data.CustomGroupConsoleUserAdapter(new Common.Containers.CustomGroupConsoleUser()).GetByMemberIdn(memberIdn);
                }

                /// <summary>
                /// Reads only _obj.CustomGroupIdn and _obj.MemberIdn, so _obj.Idn plays no part. If
                /// the constructor received null, this call throws NullReferenceException.
                /// </summary>
                public Common.Containers.CustomGroupConsoleUser GetByGroupAndMember()
                {
                        return new CyviVia.ManagementSuite.UserManagement.Data.CustomGroupConsoleUserAdapter(new Common.Containers.CustomGroupConsoleUser()).GetByCustomGroupAndMember(_obj.CustomGroupIdn, _obj.MemberIdn);
                }
        }
}
