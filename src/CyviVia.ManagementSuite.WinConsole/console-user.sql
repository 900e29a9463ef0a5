-- A console administrator to sign in with: console user SUITE\admin in the role "Console administrators",
-- which holds the suite administrator permission (permission 1 with right 4, ManageRights): the rows the
-- user management library writes for such a user and role. Safe to run again.
DO $$
DECLARE
    v_right int; v_definition int; v_user int; v_role int; v_permission int;
BEGIN
    SELECT LDRight_Idn INTO v_right FROM LDRight WHERE Id = 4;
    IF v_right IS NULL THEN
        INSERT INTO LDRight (Name, Id) VALUES ('ManageRights', 4) RETURNING LDRight_Idn INTO v_right;
    END IF;
    SELECT PermissionDefinition_Idn INTO v_definition FROM PermissionDefinition WHERE Id = 1;
    IF v_definition IS NULL THEN
        INSERT INTO PermissionDefinition (Name, Id) VALUES ('Administrator', 1) RETURNING PermissionDefinition_Idn INTO v_definition;
        INSERT INTO PermissionDefinitionRight (PermissionDefinition_Idn, LDRight_Idn) VALUES (v_definition, v_right);
    END IF;
    SELECT ConsoleUser_Idn INTO v_user FROM ConsoleUser WHERE UserName = 'SUITE\admin';
    IF v_user IS NULL THEN
        INSERT INTO ConsoleUser (UserName, DisplayName, Rights, ADRights, UserType, UseTimeFilter, Zoned, OnMonday, OnTuesday,
                OnWednesday, OnThursday, OnFriday, OnSaturday, OnSunday, ObjectSid, APM_LDAP_Server_Idn)
            VALUES ('SUITE\admin', 'Console administrator', 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 'S-1-5-21-1000-1000-1000-500', 0)
            RETURNING ConsoleUser_Idn INTO v_user;
    END IF;
    SELECT CustomGroup_Idn INTO v_role FROM CustomGroup WHERE Type = 19 AND Name = 'Console administrators';
    IF v_role IS NULL THEN
        INSERT INTO CustomGroup (Type, Name, Guid, Revision, SyncEnabled, LastSavedDate, ReadOnly)
            VALUES (19, 'Console administrators', 'console-administrators', 0, 0, now(), 0) RETURNING CustomGroup_Idn INTO v_role;
        INSERT INTO Permission (PermissionDefinition_Idn) VALUES (v_definition) RETURNING Permission_Idn INTO v_permission;
        INSERT INTO PermissionRight (Permission_Idn, LDRight_Idn) VALUES (v_permission, v_right);
        INSERT INTO CustomGroupPermission (CustomGroup_Idn, Member_Idn) VALUES (v_role, v_permission);
    END IF;
    IF NOT EXISTS (SELECT 1 FROM CustomGroupConsoleUser WHERE CustomGroup_Idn = v_role AND Member_Idn = v_user) THEN
        INSERT INTO CustomGroupConsoleUser (CustomGroup_Idn, Member_Idn) VALUES (v_role, v_user);
    END IF;
END $$;
