using System;
using System.Collections.Generic;
using CyviVia.ManagementSuite.UserManagement.Business;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;
using CyviVia.ManagementSuite.UserManagement.Data.Containers;
using Xunit;
using PermissionDefinition = CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinition;

namespace Tests.UserManagementBusiness
{
    /// <summary>Needs the database of db/start-database.sh (its clock decides the time of day).</summary>
    [Collection("SuiteDatabase")]
    public class TimeRestrictionTests
    {
        /// <summary>A user with the time filter on, allowed on the given days from start to stop.</summary>
        private static ConsoleUser Window(int startHour, int startMinute, int stopHour, int stopMinute, params DayOfWeek[] days)
        {
            ConsoleUser user = new ConsoleUser { Usetimefilter = 1, Starthour = new DateTime(2000, 1, 1, startHour, startMinute, 0), Stophour = new DateTime(2000, 1, 1, stopHour, stopMinute, 0) };
            foreach (DayOfWeek day in days)
                user.SetPropertyValue<int>("On" + day.ToString().ToLower(), 1);
            return user;
        }

        private static DayOfWeek[] EveryDay { get { return (DayOfWeek[])Enum.GetValues(typeof(DayOfWeek)); } }

        [Fact]
        public void OutsideItsWindowAUserKeepsItsRolesButLosesRemoteControlWhenRestrictionsAreEnforced()
        {
            DateTime now = ContainerDataAdapter.GetDBDate();
            int closed = (now.Hour + 12) % 24;
            ConsoleUser user = Window(closed, 0, closed, 59, EveryDay);
            user.Username = UmData.Unique(@"CORE\nightshift");
            user.Objectsid = UmData.NewSid();
            user.Usertype = (int)ConsoleUserType.LocalUser;
            user = LDConsoleUser.Add(user);
            LDRole.AddMember(UmData.NewRole("Night desk", UmData.Definition(CannedPermissions.RemoteControl, CannedRights.View), UmData.Definition(CannedPermissions.Reports, CannedRights.View)), user.Idn);

            List<PermissionDefinition> enforced = LDConsoleUser.GetRights(user.Idn, true);
            List<PermissionDefinition> relaxed = LDConsoleUser.GetRights(user.Idn, false);

            Assert.True(LDConsoleUser.IsTimeRestrictedNow(LDConsoleUser.Get(user)));
            Assert.False(LDConsoleUser.CheckRights(enforced, new DALSALORPermission(DALSALORRights.RemoteControlView)));
            Assert.True(LDConsoleUser.CheckRights(enforced, new DALSALORPermission(DALSALORRights.ReportingReportRead)));
            Assert.True(LDConsoleUser.CheckRights(relaxed, new DALSALORPermission(DALSALORRights.RemoteControlView)));
        }

        [Fact]
        public void TheWindowIsOpenOnAnAllowedDayBetweenItsHoursAndClosedOtherwise()
        {
            DateTime now = ContainerDataAdapter.GetDBDate();
            DayOfWeek today = now.DayOfWeek, tomorrow = now.AddDays(1).DayOfWeek;

            Assert.False(LDConsoleUser.IsTimeRestrictedNow(new ConsoleUser()));
            Assert.False(LDConsoleUser.IsTimeRestrictedNow(Window(now.Hour, 0, now.Hour, 59, today)));
            Assert.True(LDConsoleUser.IsTimeRestrictedNow(Window(now.Hour, 0, now.Hour, 59, tomorrow)));
            Assert.False(LDConsoleUser.IsTimeRestrictedNow(new ConsoleUser { Usetimefilter = 1, Onmonday = 1, Ontuesday = 1, Onwednesday = 1, Onthursday = 1, Onfriday = 1, Onsaturday = 1, Onsunday = 1 }));
            int other = (now.Hour + 12) % 24;
            Assert.True(LDConsoleUser.IsTimeRestrictedNow(Window(other, 0, other, 59, EveryDay)));
        }

        [Fact]
        public void AWindowPastMidnightStaysOpenIntoADisallowedDayWhenItOpenedTheDayBefore()
        {
            DateTime now = ContainerDataAdapter.GetDBDate();
            DayOfWeek today = now.DayOfWeek, yesterday = now.AddDays(-1).DayOfWeek;
            // Start after stop wraps past midnight; the current hour is inside it.
            int start = now.Hour == 23 ? 23 : now.Hour + 1, stop = now.Hour == 23 ? 22 : now.Hour;

            Assert.False(LDConsoleUser.IsTimeRestrictedNow(Window(start, 0, stop, 59, yesterday)));
            Assert.True(LDConsoleUser.IsTimeRestrictedNow(Window(start, 0, stop, 59, now.AddDays(1).DayOfWeek)));
            Assert.False(LDConsoleUser.IsTimeRestrictedNow(Window(start, 0, stop, 59, today)));
        }
    }
}
