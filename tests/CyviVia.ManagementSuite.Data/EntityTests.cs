using System;
using System.Collections.Generic;
using System.IO;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using Xunit;

namespace Tests.ManagementSuiteData
{
    // A record filed in package groups, kept in the client manager configuration table.
    public class FiledRecord : Exportable
    {
        public override string TableName { get { return "CM_CONFIG"; } }
        public override GroupMemberType GroupMemberType { get { return GroupMemberType.Package; } }
    }

    [Collection("SuiteDatabase")]
    public class EntityTests
    {
        static string Unique(string prefix) { return prefix + "-" + Guid.NewGuid().ToString("N").Substring(0, 8); }

        [Fact]
        public void BehaviorPairsRoundTripThroughItsSettingsXml()
        {
            EAgentBehavior behavior = EAgentBehavior.New(BehaviorTypeEnum.Compliance);
            behavior.Name = Unique("behavior");
            behavior.AddPair("showui", "false");
            behavior.SetPair("AutoCloseTimeout", 60);
            behavior.SetPair("AutoCloseTimeout", 90);
            behavior.SetPair("RebootIfNoOneLoggedIn", true);
            behavior.SaveToDB();
            Assert.True(File.Exists(behavior.FilePath));

            EAgentBehavior loaded = (EAgentBehavior)Exportable.LoadFromDB(behavior.GetType(), behavior.Guid);
            Assert.Equal(BehaviorTypeEnum.Compliance, loaded.BehaviorType);
            Assert.Equal(0, loaded.CompareNameValuePairs(behavior));
            Assert.Equal(90, loaded.GetIntValue("autoclosetimeout"));
            Assert.Equal(7, loaded.GetIntValue("showui", 7));
            Assert.True(loaded.GetBool("RebootIfNoOneLoggedIn"));
            Assert.False(loaded.GetBool("showui"));
            Assert.Null(loaded.GetValue("missing"));
            Assert.Equal(behavior.Name, EAgentBehavior.GetNameFromIDOrGuid(behavior.ID.ToString()));

            loaded.SetPair("showui", "true");
            loaded.AddPair("extra", 1);
            Assert.Equal(2, loaded.CompareNameValuePairs(behavior));
            Assert.Contains(EAgentBehavior.New(BehaviorTypeEnum.Compliance).EnumerateInDB(), e => e.Guid == behavior.Guid);
            Assert.DoesNotContain(EAgentBehavior.New(BehaviorTypeEnum.Agent).EnumerateInDB(), e => e.Guid == behavior.Guid);
            behavior.DeleteFromDB();
        }

        [Fact]
        public void GroupsFormTreesWithUniqueSiblingNamesAndHoldTheirMembers()
        {
            int owner = 900000 + new Random().Next(99999);
            Assert.Null(ECustomGroup.GetRoot(GroupMemberType.Package, owner));

            FiledRecord record = new FiledRecord { Name = Unique("filed"), OwnerID = owner };
            record.SaveToDB();
            record.Groups = new List<string> { "Root\u0005Tools\u0005Net" };
            record.SaveGroupMembership(true);

            ECustomGroup root = ECustomGroup.GetRoot(GroupMemberType.Package, owner);
            Assert.IsType<EPackageGroup>(root);
            Assert.Equal("Root", new EPackageGroup { OwnerID = owner }.GetRootName());
            ECustomGroup tools = Assert.Single(root.FindSubGroups());
            ECustomGroup net = Assert.Single(tools.FindSubGroups());
            Assert.Equal("Net", net.Name);
            Assert.Equal(tools.ID, net.GetParent().ID);
            Assert.Equal(1, DB.db.ExecuteScalarP("SELECT COUNT(*) FROM CustomGroupPackage WHERE CustomGroup_Idn = ? AND Member_Idn = ?", net.ID, record.ID));
            record.SaveGroupMembership(false);
            Assert.Equal(1, DB.db.ExecuteScalarP("SELECT COUNT(*) FROM CustomGroupPackage WHERE Member_Idn = ?", record.ID));

            ECustomGroup twin = tools.NewGroup("Other");
            twin.Name = "NET";
            Assert.Equal(net.ID, twin.FindDuplicate().ID);
            Assert.True(twin.MakeNameUnique());
            Assert.Equal("NET (2)", twin.Name);
            Assert.Equal(net.ID, ECustomGroup.Find(ECustomGroup.GetGroupIdnFromPossibleGuid(net.Guid)).ID);

            Assert.True(root.Delete());
            Assert.Null(ECustomGroup.Find(net.ID));
            Assert.Equal(0, DB.db.ExecuteScalarP("SELECT COUNT(*) FROM CustomGroupPackage WHERE Member_Idn = ?", record.ID));
            record.DeleteFromDB();
        }

        [Fact]
        public void TaskKeepsItsColumnsFolderAndSummaryJoins()
        {
            int owner = 900000 + new Random().Next(99999);
            string config = Unique("script");
            int exe = DB.db.ExecuteInsertP("LD_SCHEDULE_EXE", new[] { "EXE_NAME" }, "Custom Job");
            int cfg = DB.db.ExecuteInsertP("LD_TASK_CONFIG", new[] { "LD_SCHEDULE_EXE_IDN", "CFG_NAME" }, exe, config);
            DB.db.ExecuteNonQueryP("INSERT INTO Script (FileName, ScriptType, ConsoleUser_Idn) VALUES (?, ?, ?)", config, 3, owner);
            ERootTasksGroup root = (ERootTasksGroup)ECustomGroup.GetRoot(GroupMemberType.TaskUser, owner);
            ETaskUserGroup folder = (ETaskUserGroup)root.NewGroup(Unique("folder"));

            ETask task = new ETask { taskName = "nightly", cfgid = cfg, consoleuserid = owner, taskStatus = STATUS.WAITING,
                timeNextStart = new DateTime(2030, 5, 6, 7, 8, 9), weekFlags = 0xFF, queryIdn = 4, queryType = ETask.QueryType.devicegroup,
                userGroupId = folder.ID };
            task.Modify();
            Assert.True(task.taskid > 0);

            ETask loaded = ETask.Find(task.taskid);
            Assert.Equal("nightly", loaded.taskName);
            Assert.Equal(owner, loaded.consoleuserid);
            Assert.Equal(-1, loaded.rescheduleTypeGui);
            Assert.Equal(new DateTime(2030, 5, 6, 7, 8, 9), loaded.timeNextStart);
            Assert.True(loaded.HasDeviceGroupTarget && !loaded.HasDbQueryTarget);
            Assert.Equal("Custom Job", loaded.taskConfig.ScheduleExe.EXE_NAME);
            Assert.Equal(config, loaded.script.FileName);
            Assert.Contains(folder.Members, m => m.ID == task.ID);
            Assert.Contains(root.FindSubGroups(), g => g.ID == folder.ID);

            List<Exportable> summary = Exportable.LoadFromDBWithSQL(typeof(ETask), DBLoadSaveLevel.Summary,
                ETask.SelectBase + " AND e.LD_TASK_IDN = ? and x.EXE_NAME = ?", task.ID, "Custom Job");
            Assert.Equal(3, ((ETask)Assert.Single(summary)).taskType);

            ExportableContainer export = new ExportableContainer("tasks", owner, new[] { "ETask" });
            loaded.groupTag = "tagged";
            export.Items.Add(loaded);
            export.SaveToDB();
            Assert.Equal("tagged", ETask.Find(task.ID).groupTag);

            ETask copy = loaded.Copy(owner, 0, false);
            Assert.NotEqual(task.ID, copy.ID);
            Assert.Equal("nightly (2)", copy.taskName);
            Assert.Contains(ETask.GetUngroupedTasks(owner, DBLoadSaveLevel.Summary), t => t.ID == copy.ID);
            Assert.DoesNotContain(ETask.GetUngroupedTasks(owner, DBLoadSaveLevel.Summary), t => t.ID == task.ID);
            copy.DeleteFromDB();
            task.DeleteFromDB();
            folder.Delete();
        }

        [Fact]
        public void ConsoleUserOwnsWhatItOrItsTeamsOwn()
        {
            DBConsoleUser me = DBConsoleUser.GetOrCreate(Exportable.CurrentUserName);
            Assert.Equal(me.ID, DBConsoleUser.GetOrCreate(Exportable.CurrentUserName).ID);
            Assert.Equal(me.ID, DBConsoleUser.CurrentUser.ID);
            DBConsoleUser team = DBConsoleUser.GetOrCreate(Unique("team"));
            DBConsoleUser stranger = DBConsoleUser.GetOrCreate(Unique("stranger"));
            DB.db.ExecuteNonQueryP("INSERT INTO ConsoleUserGroup (User_Idn, Group_Idn) VALUES (?, ?)", me.ID, team.ID);

            Assert.Contains(DBConsoleUser.LoadTeams(me.ID), t => t.ID == team.ID);
            Assert.True(DBConsoleUser.IsMine(team.ID));
            Assert.False(DBConsoleUser.IsMine(stranger.ID));
            Assert.Equal(stranger.UserName, DBConsoleUser.Load(stranger.ID).UserName);

            List<Exportable> records = new List<Exportable> {
                new FiledRecord { OwnerID = stranger.ID }, new FiledRecord { OwnerID = team.ID },
                new FiledRecord { OwnerID = 1 }, new ETask { consoleuserid = stranger.ID, isPublic = 1 } };
            List<Exportable> visible = DBConsoleUser.GetMineAndPublic(records);
            Assert.Equal(new[] { records[1], records[2], records[3] }, visible);
            Assert.Equal(stranger.UserName, new FiledRecord { OwnerID = stranger.ID }.Owner);
        }

        [Fact]
        public void ReturnCodeTemplateKeepsItsMappingsAndDefaultRow()
        {
            EReturnCodeTemplate template = new EReturnCodeTemplate { Name = Unique("template"), Type = 1, EnuName = "MSI" };
            template.Mappings.Add(new DBReturnCodeMapping { ReturnCode = "0", MapToCode = (int)MACSTATUS.DONE, EnuDescription = "ok" });
            template.Mappings.Add(new DBReturnCodeMapping { ReturnCode = "1:5", MapToCode = (int)MACSTATUS.FAILED });
            template.SaveToDB();
            DBReturnCodeMapping.SetDefaultActionByTemplateId(template.ID, MACSTATUS.DONE, "fine", "DeuDescription");
            Assert.True(DBReturnCodeMapping.GetDefaultActionByTemplateId(template.ID));

            template.Mappings.RemoveAt(1);
            template.SaveToDB();
            int package = DB.db.ExecuteInsertP("Package", new[] { "Name", "ReturnCodeTemplate_Idn" }, "pkg", template.ID);
            int task = DB.db.ExecuteInsertP("LD_TASK", new[] { "TASK_NAME", "PACKAGE_IDN" }, "t", package);
            EReturnCodeTemplate loaded = EReturnCodeTemplate.LoadByTaskId(task);
            Assert.Equal(new[] { "Default", "0" }, loaded.Mappings.ConvertAll(m => m.ReturnCode).ToArray());
            Assert.Equal("fine", loaded.Mappings[0].DeuDescription);
            Assert.Equal(new[] { "0" }, DBReturnCodeMapping.LoadSuccessMappingsByTemplateId(template.ID));
            Assert.Empty(DBReturnCodeMapping.LoadFailedMappingsByTemplateId(template.ID));

            EReturnCodeTemplate.DeleteByGUID(template.Guid);
            Assert.Null(EReturnCodeTemplate.LoadByTaskId(task));
            Assert.Equal(0, DB.db.ExecuteScalarP("SELECT COUNT(*) FROM ReturnCodeMapping WHERE ReturnCodeTemplate_Idn = ?", template.ID));
        }
    }
}
