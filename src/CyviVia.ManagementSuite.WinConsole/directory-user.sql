-- The directory user SUITE\alice (ldap/directory.ldif, password Passw0rd) as a console user in the role
-- "Console administrators" of console-user.sql (run that first), to sign in with through the default
-- sign-in. Safe to run again.
INSERT INTO ConsoleUser (UserName, DisplayName, Rights, ADRights, UserType, UseTimeFilter, Zoned, OnMonday, OnTuesday,
        OnWednesday, OnThursday, OnFriday, OnSaturday, OnSunday, ObjectSid, APM_LDAP_Server_Idn)
    SELECT 'SUITE\alice', 'Alice Anders', 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 'S-1-5-21-1000-2000-3000-1101', 0
    WHERE NOT EXISTS (SELECT 1 FROM ConsoleUser WHERE UserName = 'SUITE\alice');
INSERT INTO CustomGroupConsoleUser (CustomGroup_Idn, Member_Idn)
    SELECT g.CustomGroup_Idn, u.ConsoleUser_Idn FROM CustomGroup g, ConsoleUser u
    WHERE g.Type = 19 AND g.Name = 'Console administrators' AND u.UserName = 'SUITE\alice'
        AND NOT EXISTS (SELECT 1 FROM CustomGroupConsoleUser m WHERE m.CustomGroup_Idn = g.CustomGroup_Idn AND m.Member_Idn = u.ConsoleUser_Idn);
