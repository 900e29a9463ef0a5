-- Schema of the suite's database on PostgreSQL (applied by db/start-database.sh; idempotent).
-- Tables and columns are those the suite's parts touch, in the plainest form the code reads.
-- Names are unquoted, so they fold to lower case and match the code's SQL in any case.
-- The tables below come in blocks, each headed by the parts that use it.

-- SQL Server's catalog views that the data layer reads (063 OleDbHelper.SchemaOwner and the
-- existence checks, 090 Schema.GetIdentityColumn): sysobjects (tables U, views V, procedures P),
-- syscolumns (status 0x80 marks an identity or serial column) and sysusers (owner dbo); for 063's
-- foreign-key lookup, sys.foreign_keys, sys.schemas and sys.sysobjects. Names compare without
-- case, as SQL Server's do (citext); views made before that are made anew.
CREATE EXTENSION IF NOT EXISTS citext;
DO $$ BEGIN
    IF (SELECT atttypid FROM pg_attribute WHERE attrelid = to_regclass('sysobjects') AND attname = 'name') <> 'citext'::regtype THEN
        DROP VIEW sysobjects CASCADE;
    END IF;
    -- made before it listed constraints and defaults (parent_obj): made anew with them
    IF to_regclass('sysobjects') IS NOT NULL AND NOT EXISTS (SELECT 1 FROM pg_attribute WHERE attrelid = to_regclass('sysobjects') AND attname = 'parent_obj') THEN
        DROP VIEW sysobjects CASCADE;
    END IF;
END $$;
CREATE OR REPLACE VIEW sysusers AS
    SELECT 1 AS uid, 'dbo'::varchar AS name;
CREATE OR REPLACE VIEW sysobjects AS
    SELECT c.oid::int AS id, upper(c.relname)::citext AS name, 1 AS uid,
           CASE c.relkind WHEN 'v' THEN 'V' ELSE 'U' END::varchar AS xtype,
           CASE c.relkind WHEN 'v' THEN 'V' ELSE 'U' END::varchar AS type, 0 AS parent_obj
    FROM pg_class c JOIN pg_namespace n ON n.oid = c.relnamespace
    WHERE n.nspname = current_schema() AND c.relkind IN ('r', 'v', 'p')
    UNION ALL
    SELECT p.oid::int, upper(p.proname)::citext, 1, 'P', 'P', 0
    FROM pg_proc p JOIN pg_namespace n ON n.oid = p.pronamespace
    WHERE n.nspname = current_schema()
    -- (18) constraints (primary key PK, unique UQ, foreign key F) and column defaults (D) under their table
    UNION ALL
    SELECT c.oid::int, upper(c.conname)::citext, 1, x.t, x.t, c.conrelid::int
    FROM pg_constraint c JOIN (VALUES ('p', 'PK'), ('u', 'UQ'), ('f', 'F')) x(k, t) ON x.k = c.contype
    WHERE c.connamespace = current_schema()::regnamespace
    UNION ALL
    SELECT d.oid::int, upper('DF_' || r.relname || '_' || a.attname)::citext, 1, 'D', 'D', d.adrelid::int
    FROM pg_attrdef d JOIN pg_class r ON r.oid = d.adrelid
         JOIN pg_attribute a ON a.attrelid = d.adrelid AND a.attnum = d.adnum
    WHERE r.relnamespace = current_schema()::regnamespace AND pg_get_expr(d.adbin, d.adrelid) NOT LIKE 'nextval(%';
CREATE OR REPLACE VIEW syscolumns AS
    SELECT a.attrelid::int AS id, upper(a.attname)::citext AS name,
           CASE WHEN a.attidentity <> '' OR pg_get_expr(d.adbin, d.adrelid) LIKE 'nextval(%' THEN 128 ELSE 0 END AS status,
           CASE WHEN pg_get_expr(d.adbin, d.adrelid) NOT LIKE 'nextval(%' THEN d.oid::int ELSE 0 END AS cdefault
    FROM pg_attribute a JOIN sysobjects o ON o.id = a.attrelid AND o.xtype IN ('U', 'V')
         LEFT JOIN pg_attrdef d ON d.adrelid = a.attrelid AND d.adnum = a.attnum
    WHERE a.attnum > 0 AND NOT a.attisdropped;
CREATE SCHEMA IF NOT EXISTS sys;
CREATE OR REPLACE VIEW sys.schemas AS
    SELECT 1 AS schema_id, 'dbo'::citext AS name;
CREATE OR REPLACE VIEW sys.sysobjects AS
    SELECT * FROM sysobjects;
CREATE OR REPLACE VIEW sys.foreign_keys AS
    SELECT upper(conname)::citext AS name, 'F'::varchar AS type, conrelid::int AS parent_object_id,
           confrelid::int AS referenced_object_id,
           -- (18) 040 SchemaGeneration: its id and actions (0 no action, 1 cascade, 2 set null, 3 set default)
           oid::int AS object_id, strpos('acnd', confdeltype) - 1 AS delete_referential_action,
           strpos('acnd', confupdtype) - 1 AS update_referential_action
    FROM pg_constraint WHERE contype = 'f' AND connamespace = current_schema()::regnamespace;

-- SQL Server's + on strings.
DO $$ BEGIN
    IF NOT EXISTS (SELECT 1 FROM pg_operator WHERE oprname = '+'
                   AND oprleft = 'text'::regtype AND oprright = 'text'::regtype) THEN
        CREATE OPERATOR + (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat);
    END IF;
END $$;

-- 006 KeyValue, 083 KeyValue: typed values by application and key.
CREATE TABLE IF NOT EXISTS keyvalue (
    keyvalue_idn     serial PRIMARY KEY,
    applicationname  varchar(255) NOT NULL,
    keyname          varchar(255) NOT NULL,
    keytype          int NOT NULL,
    intvalue         int,
    stringvalue      varchar(4000),
    bytevalue        bytea,
    timestamp        timestamp
);
CREATE TABLE IF NOT EXISTS keyvaluestringarray (
    keyvaluestringarray_idn serial PRIMARY KEY,
    keyvalue_idn     int NOT NULL,
    stringvalue      varchar(4000)
);

-- 063 OleDbHelper.SchemaOwner (the owner of METASYSTEMS is the schema owner); the core's systems.
CREATE TABLE IF NOT EXISTS metasystems (
    system_idn          int PRIMARY KEY,
    systemguid          varchar(64),
    coreserver          varchar(255),
    pfilecachemodified  timestamp
);

-- 045 MEBaseService/MECredentialsService (and 022, 043, 079, 089 read it): the payload editor's
-- payloads, one row per PayloadUUID, the payload itself serialized and encrypted in PayloadBlob.
CREATE TABLE IF NOT EXISTS o_mobileprofileconfigitem (
    payloaduuid          varchar(255) PRIMARY KEY,
    payloadidentifier    varchar(1024),
    payloaddisplayname   varchar(255),
    payloaddescription   varchar(1024),
    payloadorganization  varchar(255),
    payloadtype          varchar(255),
    payloadversion       int,
    payloadblob          text,
    modifieddatetime     timestamp
);

-- 083 Query (saved inventory queries), 040 TranslateQuery, the IDALLib stand-in (GetSQL).
CREATE TABLE IF NOT EXISTS query (
    query_idn        serial PRIMARY KEY,
    consoleuser_idn  int,
    querytype        int,
    name             varchar(255),
    filter           text,
    querysql         text
);
CREATE TABLE IF NOT EXISTS queryfields (
    queryfields_idn  serial PRIMARY KEY,
    query_idn        int,
    bnffields        text,
    dispname         varchar(255),
    qualifier        text
);
CREATE TABLE IF NOT EXISTS querysort (
    querysort_idn    serial PRIMARY KEY,
    query_idn        int,
    bnfsort          text
);

-- 090 CreateMetaData/CreateTranslations/Schema.RemoveMetaData and the IDALLib stand-in: the
-- inventory metadata; each name under DEF (stored form) and one column per language.
ALTER TABLE metasystems ADD COLUMN IF NOT EXISTS systemname varchar(255);
ALTER TABLE metasystems ADD COLUMN IF NOT EXISTS connectinfo varchar(1024);
ALTER TABLE metasystems ADD COLUMN IF NOT EXISTS db varchar(255);
ALTER TABLE metasystems ADD COLUMN IF NOT EXISTS mdversion varchar(64);
ALTER TABLE metasystems ADD COLUMN IF NOT EXISTS mdmodified timestamp;
CREATE TABLE IF NOT EXISTS metaobjects (
    metaobjects_idn  serial PRIMARY KEY,
    objectname       varchar(255),
    objtype          int,
    invdata          int,
    reltbl           int,
    def              varchar(255),
    enu varchar(255), deu varchar(255), fra varchar(255), jpn varchar(255), chs varchar(255),
    ptb varchar(255), esp varchar(255), cht varchar(255), rus varchar(255), kor varchar(255)
);
CREATE TABLE IF NOT EXISTS metaattributes (
    metaattributes_idn serial PRIMARY KEY,
    attrname         varchar(255),
    length           int,
    datatype         varchar(64),
    displaymask      varchar(255),
    def              varchar(255),
    enu varchar(255), deu varchar(255), fra varchar(255), jpn varchar(255), chs varchar(255),
    ptb varchar(255), esp varchar(255), cht varchar(255), rus varchar(255), kor varchar(255)
);
CREATE TABLE IF NOT EXISTS metaobjrelations (
    metaobjrelations_idn serial PRIMARY KEY,
    parentrel_idn    int,
    metaobjects_idn  int,
    bitmap           varchar(255)
);
CREATE TABLE IF NOT EXISTS metaobjattrrelations (
    metaobjattrrelations_idn serial PRIMARY KEY,
    metaattributes_idn   int,
    metaobjrelations_idn int,
    pkey             int,
    tablename        varchar(255),
    parenttable      varchar(255),
    relationshiptype int,
    rollup           int
);
CREATE TABLE IF NOT EXISTS metaschemas (
    xmlfile          varchar(1024)
);

-- 090 CreateMetaData/CreateValues.AddAdminUser, 083 TableValue: console users and their scopes.
CREATE TABLE IF NOT EXISTS consoleuser (
    consoleuser_idn  serial PRIMARY KEY,
    username         varchar(255),
    rights           int
);
CREATE TABLE IF NOT EXISTS consoleuserscope (
    consoleuserscope_idn serial PRIMARY KEY,
    consoleuser_idn  int,
    scope_idn        int
);

-- 083 Computer.DeleteDevices through the IDALLib stand-in (which clears every table keyed by
-- Computer_Idn), the stand-in's GetSQL: inventory devices and one of their components.
CREATE TABLE IF NOT EXISTS computer (
    computer_idn     serial PRIMARY KEY,
    devicename       varchar(255),
    displayname      varchar(255),
    type             varchar(255)
);
CREATE TABLE IF NOT EXISTS memory (
    memory_idn       serial PRIMARY KEY,
    computer_idn     int,
    bytestotal       int
);

-- 014 Synchronizer (GetLinkInfo): each linked scheduling database's OLE DB connection and link.
ALTER TABLE metasystems ADD COLUMN IF NOT EXISTS connectinfo varchar(1024);
ALTER TABLE metasystems ADD COLUMN IF NOT EXISTS linkname varchar(255);
-- 014 delegated tasks of a rollup core, their files, and the machine logs copied back.
CREATE TABLE IF NOT EXISTS delegatedtask (
    delegatedtask_idn   serial PRIMARY KEY,
    delegatingtask_idn  int,
    delegatingcorename  varchar(255),
    taskstatus          int
);
CREATE TABLE IF NOT EXISTS delegatedtaskfiles (
    delegatedtask_idn   int,
    sourceuri           varchar(1024),
    destinationpath     varchar(1024),
    hash                varchar(255)
);
CREATE TABLE IF NOT EXISTS distributiontasklog (
    ld_task_idn         int,
    computer_idn        int,
    logdata             text
);
-- 088 DBScope (CyviVia.ManagementSuite.Data's generic load and save of EColumn records).
CREATE TABLE IF NOT EXISTS scope (
    scope_idn           serial PRIMARY KEY,
    parentscope_idn     int,
    directory_idn       int,
    name                varchar(255),
    description         varchar(1024),
    scopetype           int,
    bnf                 varchar(4000),
    lastresolution      timestamp
);

-- 091 TaskApi, Tasks.*, TaskCompletion: scheduled tasks, their configurations and executables,
-- their target devices and directory objects, and the rows a task's removal clears.
CREATE TABLE IF NOT EXISTS ld_schedule_exe (
    ld_schedule_exe_idn serial PRIMARY KEY,
    exe_name         varchar(255),
    exe_unc          varchar(1024),
    exe_clsid        varchar(64)
);
-- The custom-job snap-in that 043's recurring mobile discovery schedules its task with (by name).
INSERT INTO ld_schedule_exe (exe_name) SELECT 'Execute INI Script'
    WHERE NOT EXISTS (SELECT 1 FROM ld_schedule_exe WHERE exe_name = 'Execute INI Script');
CREATE TABLE IF NOT EXISTS ld_task_config (
    ld_task_config_idn serial PRIMARY KEY,
    ld_schedule_exe_idn int,
    cfg_name         varchar(255),
    cfg_params       bytea
);
CREATE TABLE IF NOT EXISTS ld_task (
    ld_task_idn      serial PRIMARY KEY,
    task_name        varchar(255),
    ld_task_config_idn int,
    task_status      int,
    task_wake_machines int,
    next_start       timestamp,
    last_modified    timestamp,
    last_start       timestamp,
    last_end         timestamp,
    last_status      int,
    day_week_flags   int,
    day_month_flags  int,
    max_retries      int,
    times_tried      int,
    consoleuser_idn  int,
    deliverymethod_idn int,
    package_idn      int,
    reschedule_type  int,
    query_idn        int,
    query_type       int,
    ispublic         int,
    user_customgroup_idn int,
    common_customgroup_idn int,
    remote_object_hash varchar(255),
    remote_object_name varchar(255),
    lastsavedby      varchar(255),
    sourcecore       varchar(255),
    always_run       int,
    grouptag         varchar(255),
    notes            varchar(4000),
    revision         int,
    syncenabled      int,
    autostart        int,
    scopeuser_idn    int,
    last_reschedule_timet int,
    skeleton_complete int
);
-- The columns in this order: TaskMachine.AddComputersToTask fills rows by position (the first five,
-- or all eleven with the source type and id last).
CREATE TABLE IF NOT EXISTS ld_task_machine (
    ld_task_idn      int,
    computer_idn     int,
    mac_status       int,
    mac_retcode      int,
    mac_woke_up      int,
    status_time      timestamp,
    retcode_message  varchar(4000),
    custom_message   varchar(4000),
    apm_policy_users_idn int,
    source_type      int,
    source_idn       int
);
CREATE TABLE IF NOT EXISTS ld_ldap_targets (
    ld_ldap_targets_idn serial PRIMARY KEY,
    ld_task_idn      int,
    apm_policy_users_idn int,
    computer_idn     int,
    ldap_source_type int,
    ldap_source_idn  int
);
CREATE TABLE IF NOT EXISTS apm_policy_users (
    apm_policy_users_idn serial PRIMARY KEY,
    user_name        varchar(1024),
    object_type      int,
    canonical_name   varchar(1024)
);
CREATE TABLE IF NOT EXISTS scheduledqueries (
    scheduledqueries_idn serial PRIMARY KEY,
    ld_task_idn      int,
    query_idn        int,
    query_type       int
);
CREATE TABLE IF NOT EXISTS script (
    script_idn       serial PRIMARY KEY,
    filename         varchar(255),
    scripttype       int,
    consoleuser_idn  int
);
CREATE TABLE IF NOT EXISTS distributiontasklog (ld_task_idn int, computer_idn int);
CREATE TABLE IF NOT EXISTS ld_task_user (ld_task_idn int);
CREATE TABLE IF NOT EXISTS ld_task_smtp (ld_task_idn int);
CREATE TABLE IF NOT EXISTS apmcommandlines (ld_task_idn int);
CREATE TABLE IF NOT EXISTS taskbnfmacros (ld_task_idn int, bnfmacros text);
CREATE TABLE IF NOT EXISTS ld_async_reply (ld_task_idn int, instanceid varchar(255), originator varchar(255));
CREATE TABLE IF NOT EXISTS taskallowedmachines (ld_task_idn int, computer_idn int);
CREATE TABLE IF NOT EXISTS apmtaskobjects (ld_task_idn int);
CREATE TABLE IF NOT EXISTS taskcontent (ld_task_idn int);
CREATE TABLE IF NOT EXISTS taskfiles (ld_task_idn int);
CREATE TABLE IF NOT EXISTS taskpolicy (ld_task_idn int);
-- The devices a task lists: the columns the task machine queries read.
ALTER TABLE computer ADD COLUMN IF NOT EXISTS deviceid varchar(255);
ALTER TABLE computer ADD COLUMN IF NOT EXISTS scantype varchar(255);
ALTER TABLE computer ADD COLUMN IF NOT EXISTS loginname varchar(255);
ALTER TABLE computer ADD COLUMN IF NOT EXISTS netwareaddr varchar(255);
ALTER TABLE computer ADD COLUMN IF NOT EXISTS inventoryserver varchar(255);
ALTER TABLE computer ADD COLUMN IF NOT EXISTS computerlocation varchar(1024);
ALTER TABLE computer ADD COLUMN IF NOT EXISTS ldaplocation varchar(1024);
ALTER TABLE computer ADD COLUMN IF NOT EXISTS primaryowner varchar(255);
CREATE TABLE IF NOT EXISTS networksoftware (
    networksoftware_idn serial PRIMARY KEY,
    computer_idn     int,
    nicaddress       varchar(64)
);
CREATE TABLE IF NOT EXISTS tcp (
    tcp_idn          serial PRIMARY KEY,
    computer_idn     int,
    networksoftware_idn int,
    address          varchar(64),
    subnetmask       varchar(64),
    hostname         varchar(255),
    netbiosres       varchar(255)
);
-- 091 TaskApi.UpdateMachineInDb (a device found by the console's agent discovery): its adapter.
CREATE TABLE IF NOT EXISTS boundadapter (
    boundadapter_idn serial PRIMARY KEY,
    computer_idn     int,
    networksoftware_idn int,
    physaddress      varchar(64),
    adapterno        int,
    subnetmask       varchar(64)
);
ALTER TABLE metasystems ADD COLUMN IF NOT EXISTS linkname varchar(255);

-- 091 ScopeApi, TaskScope and the IDALLib stand-in (UserScopeIDs, ResolveScope): scopes, the
-- devices each one holds, and the console user groups whose scopes a user shares.
CREATE TABLE IF NOT EXISTS scope (
    scope_idn        serial PRIMARY KEY,
    parentscope_idn  int,
    directory_idn    int,
    name             varchar(255),
    description      varchar(1024),
    scopetype        int,
    bnf              text,
    lastresolution   timestamp
);
CREATE TABLE IF NOT EXISTS scopecomputer (scope_idn int, computer_idn int);
CREATE TABLE IF NOT EXISTS consoleusergroup (user_idn int, group_idn int);
-- The core's two scopes of every device (scope type 1): 1, the one a new console user gets (088's LDConsoleUser.Add),
-- and 2, the administrators', which 090's CreateValues.AddAdminUser gives the account the core is set up with (the
-- scope user of the tasks its console schedules). Where ids 1 and 2 are scopes already, they stay as they are.
INSERT INTO scope (scope_idn, parentscope_idn, directory_idn, name, scopetype)
    SELECT v.idn, 0, 0, v.name, 1 FROM (VALUES (1, 'All devices'), (2, 'Administrators')) v(idn, name)
    WHERE NOT EXISTS (SELECT 1 FROM scope WHERE scope_idn = v.idn);
DO $$ BEGIN
    PERFORM setval('scope_scope_idn_seq', GREATEST(last_value, 2)) FROM scope_scope_idn_seq;
END $$;

-- 091 CoreConfiguration: named core settings.
CREATE TABLE IF NOT EXISTS coreconfiguration (
    configurationname  varchar(255),
    configurationvalue varchar(4000)
);
-- 010 EClientManagerConfig (an Exportable of CyviVia.ManagementSuite.Data): the Exportable columns
-- (Guid, Name, Revision, SyncEnabled, owner, who saved it last and where, Notes) and its own.
CREATE TABLE IF NOT EXISTS cm_config (
    cm_config_idn            serial PRIMARY KEY,
    guid                     varchar(255),
    name                     varchar(255),
    revision                 int,
    syncenabled              int,
    consoleuser_idn          int,
    lastsavedby              varchar(255),
    lastsaveddate            timestamp,
    sourcecore               varchar(255),
    notes                    varchar(4000),
    description              varchar(4000),
    clientcfgxml             text,
    addlinktodesktop         int,
    addlinktostartmenu       int,
    addlinktoldprogramgroup  int
);

-- 091 TaskApi.SetMachineAttributeValueStr and InventorySchema through the IDALLib stand-in
-- (CreateUserDefinedAttribute, SetAttributeHistoryOption): values of user-defined attributes.
CREATE TABLE IF NOT EXISTS unmodeleddata (
    unmodeleddata_idn serial PRIMARY KEY,
    computer_idn     int,
    metaobjattrrelations_idn int,
    datastring       varchar(4000)
);
ALTER TABLE metaobjattrrelations ADD COLUMN IF NOT EXISTS historyoption int;

-- 091 LicenseManagerLegacy (IsAuthorized, the authorization record behind every licence answer):
-- the stored, signed authorization files; none is stored here, so every licence check refuses.
CREATE TABLE IF NOT EXISTS authorizationfile (
    authorizationfile_idn serial PRIMARY KEY,
    contents         bytea
);

-- CyviVia.ManagementSuite.Data entities (ETask, ECustomGroup, EAgentBehavior, EReturnCodeTemplate,
-- EQuery, EScript, DBConsoleUser): each Exportable's table carries the common columns (Guid, Name,
-- Revision, SyncEnabled, owner ConsoleUser_Idn, LastSavedBy, LastSavedDate, SourceCore, Notes).
ALTER TABLE ld_task ADD COLUMN IF NOT EXISTS guid varchar(255);
ALTER TABLE ld_task ADD COLUMN IF NOT EXISTS lastsaveddate timestamp;
ALTER TABLE ld_task ADD COLUMN IF NOT EXISTS reschedule_type_gui int DEFAULT -1;
CREATE TABLE IF NOT EXISTS customgroup (
    customgroup_idn  serial PRIMARY KEY
);
ALTER TABLE customgroup ADD COLUMN IF NOT EXISTS parentcustomgroup_idn int;
ALTER TABLE customgroup ADD COLUMN IF NOT EXISTS type int;
ALTER TABLE customgroup ADD COLUMN IF NOT EXISTS name varchar(255);
ALTER TABLE customgroup ADD COLUMN IF NOT EXISTS consoleuser_idn int;
ALTER TABLE customgroup ADD COLUMN IF NOT EXISTS guid varchar(255);
ALTER TABLE customgroup ADD COLUMN IF NOT EXISTS revision int;
ALTER TABLE customgroup ADD COLUMN IF NOT EXISTS syncenabled int;
ALTER TABLE customgroup ADD COLUMN IF NOT EXISTS lastsavedby varchar(255);
ALTER TABLE customgroup ADD COLUMN IF NOT EXISTS lastsaveddate timestamp;
ALTER TABLE customgroup ADD COLUMN IF NOT EXISTS sourcecore varchar(255);
ALTER TABLE customgroup ADD COLUMN IF NOT EXISTS notes varchar(4000);
CREATE TABLE IF NOT EXISTS customgrouppackage (customgroup_idn int, member_idn int);
CREATE TABLE IF NOT EXISTS agentbehavior (
    agentbehavior_idn serial PRIMARY KEY
);
ALTER TABLE agentbehavior ADD COLUMN IF NOT EXISTS behaviortype int;
ALTER TABLE agentbehavior ADD COLUMN IF NOT EXISTS behaviorxml text;
ALTER TABLE agentbehavior ADD COLUMN IF NOT EXISTS name varchar(255);
ALTER TABLE agentbehavior ADD COLUMN IF NOT EXISTS consoleuser_idn int;
ALTER TABLE agentbehavior ADD COLUMN IF NOT EXISTS guid varchar(255);
ALTER TABLE agentbehavior ADD COLUMN IF NOT EXISTS revision int;
ALTER TABLE agentbehavior ADD COLUMN IF NOT EXISTS syncenabled int;
ALTER TABLE agentbehavior ADD COLUMN IF NOT EXISTS lastsavedby varchar(255);
ALTER TABLE agentbehavior ADD COLUMN IF NOT EXISTS lastsaveddate timestamp;
ALTER TABLE agentbehavior ADD COLUMN IF NOT EXISTS sourcecore varchar(255);
ALTER TABLE agentbehavior ADD COLUMN IF NOT EXISTS notes varchar(4000);
CREATE TABLE IF NOT EXISTS returncodetemplate (
    returncodetemplate_idn serial PRIMARY KEY
);
ALTER TABLE returncodetemplate ADD COLUMN IF NOT EXISTS type int;
ALTER TABLE returncodetemplate ADD COLUMN IF NOT EXISTS name varchar(255);
ALTER TABLE returncodetemplate ADD COLUMN IF NOT EXISTS consoleuser_idn int;
ALTER TABLE returncodetemplate ADD COLUMN IF NOT EXISTS guid varchar(255);
ALTER TABLE returncodetemplate ADD COLUMN IF NOT EXISTS revision int;
ALTER TABLE returncodetemplate ADD COLUMN IF NOT EXISTS syncenabled int;
ALTER TABLE returncodetemplate ADD COLUMN IF NOT EXISTS lastsavedby varchar(255);
ALTER TABLE returncodetemplate ADD COLUMN IF NOT EXISTS lastsaveddate timestamp;
ALTER TABLE returncodetemplate ADD COLUMN IF NOT EXISTS sourcecore varchar(255);
ALTER TABLE returncodetemplate ADD COLUMN IF NOT EXISTS notes varchar(4000);
CREATE TABLE IF NOT EXISTS returncodemapping (
    returncodemapping_idn serial PRIMARY KEY
);
ALTER TABLE returncodemapping ADD COLUMN IF NOT EXISTS returncodetemplate_idn int;
ALTER TABLE returncodemapping ADD COLUMN IF NOT EXISTS returncode varchar(255);
ALTER TABLE returncodemapping ADD COLUMN IF NOT EXISTS maptocode int;
ALTER TABLE returncodetemplate ADD COLUMN IF NOT EXISTS enuname varchar(255);
ALTER TABLE returncodetemplate ADD COLUMN IF NOT EXISTS deuname varchar(255);
ALTER TABLE returncodetemplate ADD COLUMN IF NOT EXISTS franame varchar(255);
ALTER TABLE returncodetemplate ADD COLUMN IF NOT EXISTS jpnname varchar(255);
ALTER TABLE returncodetemplate ADD COLUMN IF NOT EXISTS chsname varchar(255);
ALTER TABLE returncodetemplate ADD COLUMN IF NOT EXISTS chtname varchar(255);
ALTER TABLE returncodetemplate ADD COLUMN IF NOT EXISTS ptbname varchar(255);
ALTER TABLE returncodetemplate ADD COLUMN IF NOT EXISTS espname varchar(255);
ALTER TABLE returncodetemplate ADD COLUMN IF NOT EXISTS rusname varchar(255);
ALTER TABLE returncodetemplate ADD COLUMN IF NOT EXISTS korname varchar(255);
ALTER TABLE returncodetemplate ADD COLUMN IF NOT EXISTS enudescription varchar(1024);
ALTER TABLE returncodetemplate ADD COLUMN IF NOT EXISTS deudescription varchar(1024);
ALTER TABLE returncodetemplate ADD COLUMN IF NOT EXISTS fradescription varchar(1024);
ALTER TABLE returncodetemplate ADD COLUMN IF NOT EXISTS jpndescription varchar(1024);
ALTER TABLE returncodetemplate ADD COLUMN IF NOT EXISTS chsdescription varchar(1024);
ALTER TABLE returncodetemplate ADD COLUMN IF NOT EXISTS chtdescription varchar(1024);
ALTER TABLE returncodetemplate ADD COLUMN IF NOT EXISTS ptbdescription varchar(1024);
ALTER TABLE returncodetemplate ADD COLUMN IF NOT EXISTS espdescription varchar(1024);
ALTER TABLE returncodetemplate ADD COLUMN IF NOT EXISTS rusdescription varchar(1024);
ALTER TABLE returncodetemplate ADD COLUMN IF NOT EXISTS kordescription varchar(1024);
ALTER TABLE returncodemapping ADD COLUMN IF NOT EXISTS enudescription varchar(1024);
ALTER TABLE returncodemapping ADD COLUMN IF NOT EXISTS deudescription varchar(1024);
ALTER TABLE returncodemapping ADD COLUMN IF NOT EXISTS fradescription varchar(1024);
ALTER TABLE returncodemapping ADD COLUMN IF NOT EXISTS jpndescription varchar(1024);
ALTER TABLE returncodemapping ADD COLUMN IF NOT EXISTS chsdescription varchar(1024);
ALTER TABLE returncodemapping ADD COLUMN IF NOT EXISTS chtdescription varchar(1024);
ALTER TABLE returncodemapping ADD COLUMN IF NOT EXISTS ptbdescription varchar(1024);
ALTER TABLE returncodemapping ADD COLUMN IF NOT EXISTS espdescription varchar(1024);
ALTER TABLE returncodemapping ADD COLUMN IF NOT EXISTS rusdescription varchar(1024);
ALTER TABLE returncodemapping ADD COLUMN IF NOT EXISTS kordescription varchar(1024);
CREATE TABLE IF NOT EXISTS package (
    package_idn      serial PRIMARY KEY
);
ALTER TABLE package ADD COLUMN IF NOT EXISTS name varchar(255);
ALTER TABLE package ADD COLUMN IF NOT EXISTS returncodetemplate_idn int;
ALTER TABLE query ADD COLUMN IF NOT EXISTS lastresolveddate timestamp;
ALTER TABLE script ADD COLUMN IF NOT EXISTS name varchar(255);
ALTER TABLE query ADD COLUMN IF NOT EXISTS guid varchar(255);
-- a package names its prerequisite query by the query's Guid when it is saved again (074): a query made
-- without one (083's SaveQuery, the console's Create query) gets one
ALTER TABLE query ALTER COLUMN guid SET DEFAULT gen_random_uuid()::text;
UPDATE query SET guid = gen_random_uuid()::text WHERE guid IS NULL;
ALTER TABLE query ADD COLUMN IF NOT EXISTS revision int;
ALTER TABLE query ADD COLUMN IF NOT EXISTS syncenabled int;
ALTER TABLE query ADD COLUMN IF NOT EXISTS lastsavedby varchar(255);
ALTER TABLE query ADD COLUMN IF NOT EXISTS lastsaveddate timestamp;
ALTER TABLE query ADD COLUMN IF NOT EXISTS sourcecore varchar(255);
ALTER TABLE query ADD COLUMN IF NOT EXISTS notes varchar(4000);
ALTER TABLE script ADD COLUMN IF NOT EXISTS guid varchar(255);
ALTER TABLE script ADD COLUMN IF NOT EXISTS revision int;
ALTER TABLE script ADD COLUMN IF NOT EXISTS syncenabled int;
ALTER TABLE script ADD COLUMN IF NOT EXISTS lastsavedby varchar(255);
ALTER TABLE script ADD COLUMN IF NOT EXISTS lastsaveddate timestamp;
ALTER TABLE script ADD COLUMN IF NOT EXISTS sourcecore varchar(255);
ALTER TABLE script ADD COLUMN IF NOT EXISTS notes varchar(4000);
ALTER TABLE consoleuser ADD COLUMN IF NOT EXISTS displayname varchar(255);
ALTER TABLE consoleuser ADD COLUMN IF NOT EXISTS email varchar(255);
ALTER TABLE consoleuser ADD COLUMN IF NOT EXISTS adrights int;
ALTER TABLE consoleuser ADD COLUMN IF NOT EXISTS groups varchar(4000);
ALTER TABLE consoleuser ADD COLUMN IF NOT EXISTS usertype int;
ALTER TABLE consoleuser ADD COLUMN IF NOT EXISTS lastlogin timestamp;
ALTER TABLE consoleuser ADD COLUMN IF NOT EXISTS usetimefilter int;
ALTER TABLE consoleuser ADD COLUMN IF NOT EXISTS starthour timestamp;
ALTER TABLE consoleuser ADD COLUMN IF NOT EXISTS stophour timestamp;
ALTER TABLE consoleuser ADD COLUMN IF NOT EXISTS zoned int;
ALTER TABLE consoleuser ADD COLUMN IF NOT EXISTS onmonday int;
ALTER TABLE consoleuser ADD COLUMN IF NOT EXISTS ontuesday int;
ALTER TABLE consoleuser ADD COLUMN IF NOT EXISTS onwednesday int;
ALTER TABLE consoleuser ADD COLUMN IF NOT EXISTS onthursday int;
ALTER TABLE consoleuser ADD COLUMN IF NOT EXISTS onfriday int;
ALTER TABLE consoleuser ADD COLUMN IF NOT EXISTS onsaturday int;
ALTER TABLE consoleuser ADD COLUMN IF NOT EXISTS onsunday int;

-- 015/061 DirectoryManager, 091 APMAPI: directory servers, saved directory queries (type 2),
-- the policy targets that use a query (looked up before a query is deleted), and the RBA
-- directory rows (ActiveDirectory, its groups and scopes) removed with a server.
CREATE TABLE IF NOT EXISTS apm_ldap_server (
    apm_ldap_server_idn serial PRIMARY KEY,
    ldap_server_url  varchar(1024),
    ldap_security    int,
    ldap_username    varchar(1024),
    ldap_password    varchar(1024)
);
CREATE TABLE IF NOT EXISTS apm_policy_query (
    apm_policy_query_idn serial PRIMARY KEY,
    query_type       int,
    query_name       varchar(255),
    ldap_server_dbid int,
    querycmd         text,
    queryroot        varchar(1024),
    queryflags       int
);
CREATE TABLE IF NOT EXISTS apm_policy_cfg (apm_policy_cfg_idn serial PRIMARY KEY);
ALTER TABLE apm_policy_cfg ADD COLUMN IF NOT EXISTS policy_name varchar(255);
ALTER TABLE apm_policy_cfg ADD COLUMN IF NOT EXISTS policy_info varchar(4000);
ALTER TABLE apm_policy_cfg ADD COLUMN IF NOT EXISTS policy_cmd_line varchar(4000);
CREATE TABLE IF NOT EXISTS apm_tg_policies (apm_tg_policies_idn serial PRIMARY KEY);
ALTER TABLE apm_tg_policies ADD COLUMN IF NOT EXISTS apm_policy_cfg_idn int;
ALTER TABLE apm_tg_policies ADD COLUMN IF NOT EXISTS ldap_query_dbid int;
ALTER TABLE apm_tg_policies ADD COLUMN IF NOT EXISTS policy_tg_type int;
ALTER TABLE apm_tg_policies ADD COLUMN IF NOT EXISTS policy_tg_frequency int;
ALTER TABLE apm_tg_policies ADD COLUMN IF NOT EXISTS policy_tg_interval int;
CREATE TABLE IF NOT EXISTS activedirectory (
    activedirectory_idn serial PRIMARY KEY,
    servicepath      varchar(1024)
);
CREATE TABLE IF NOT EXISTS activedirectorygroup (
    activedirectorygroup_idn serial PRIMARY KEY,
    activedirectory_idn int
);
CREATE TABLE IF NOT EXISTS activedirectoryscope (
    activedirectoryscope_idn serial PRIMARY KEY,
    activedirectorygroup_idn int,
    scope_idn        int
);
-- 096 CustomVulnerabilityGroup: the vulnerabilities linked to each custom vulnerability group.
CREATE TABLE IF NOT EXISTS customgroupvuln (customgroup_idn int, member_idn int);

-- 043 MobileBusinessDatabase, 095 MobileBusiness, 075 MobileWcfService, 033 MobileMDMSecure:
-- mobile devices in inventory, the mobile command queue and supporting data, AD entries with their
-- policies and exceptions, device policies, configurations, iOS settings, connection rules,
-- mailbox exceptions and rule lists, Android OEM PINs and keys, tenants.
ALTER TABLE computer ADD COLUMN IF NOT EXISTS recorddate timestamp;
ALTER TABLE computer ADD COLUMN IF NOT EXISTS lastupdinvsvr timestamp;
ALTER TABLE computer ADD COLUMN IF NOT EXISTS model varchar(255);
ALTER TABLE computer ADD COLUMN IF NOT EXISTS domainname varchar(255);
CREATE TABLE IF NOT EXISTS operating_system (
    operating_system_idn serial PRIMARY KEY,
    computer_idn     int,
    ostype           varchar(255)
);
CREATE TABLE IF NOT EXISTS mobiledeviceattributes (
    mobiledeviceattributes_idn serial PRIMARY KEY,
    computer_idn     int,
    mobileidentity   varchar(255),
    deviceid         varchar(255),
    imei             varchar(255),
    smtpaddress      varchar(255),
    type             varchar(255),
    model            varchar(255),
    modeloriginal    varchar(255),
    operatingsystem  varchar(255),
    operatingsystemversion varchar(255),
    operatingsystemlanguage varchar(255),
    friendlyname     varchar(255),
    phonenumber      varchar(255),
    protocol         varchar(255),
    firstsynctime    timestamp,
    lastsyncattempttime timestamp,
    lastsynctime     timestamp,
    wipesenttime     timestamp,
    wiperequesttime  timestamp,
    wipeacktime      timestamp,
    lastpingheartbeat bigint,
    servertype       varchar(255),
    managmentserver  varchar(255),
    wipestate        varchar(255),
    ownership        varchar(255),
    carrier          varchar(255),
    simid            varchar(255),
    managed          int
);
CREATE TABLE IF NOT EXISTS o_mobileidentity (
    o_mobileidentity_idn serial PRIMARY KEY,
    computer_idn     int,
    deviceid         varchar(255),
    easid            varchar(255),
    phonenumber      varchar(255),
    mdmdevicetoken   varchar(1024),
    managed          int
);
CREATE TABLE IF NOT EXISTS mobilecommand (
    mobilecommand_idn serial PRIMARY KEY,
    type             varchar(255),
    data             text,
    guid             varchar(64),
    owner            varchar(255),
    createdon        timestamp,
    state            int,
    failed           int,
    exceptionstring  text,
    returneddata     text,
    resourcestringdata text,
    logdata          text,
    finishedon       timestamp
);
CREATE TABLE IF NOT EXISTS mobilesupportingdata (
    mobilesupportingdata_idn serial PRIMARY KEY,
    keyname          varchar(255),
    value            text
);
CREATE TABLE IF NOT EXISTS mobilityadentrydata (
    mobilityadentrydata_idn serial PRIMARY KEY,
    name             varchar(255),
    domainserver     varchar(255),
    distinguishedname varchar(1024),
    type             varchar(64),
    emailaddress     varchar(255)
);
CREATE TABLE IF NOT EXISTS mobilityadentrypolicies (
    mobilityadentrypolicies_idn serial PRIMARY KEY,
    mobilityadentrydata_idn int,
    mobiledevicepolicysettings_idn int
);
CREATE TABLE IF NOT EXISTS mobilityadentryexceptions (
    mobilityadentryexceptions_idn serial PRIMARY KEY,
    mobilityadentrydata_idn int,
    mobilemailboxexception_idn int
);
CREATE TABLE IF NOT EXISTS mobiledevicepolicysettings (
    mobiledevicepolicysettings_idn serial PRIMARY KEY,
    policyname       varchar(255),
    policyrank       int,
    policydescription varchar(1024),
    lastmodified     timestamp,
    configidssetxml  text
);
CREATE TABLE IF NOT EXISTS mobilepolicyconfigassoc (
    mobilepolicyconfigassoc_idn serial PRIMARY KEY,
    mobiledevicepolicysettings_idn int,
    mobiledeviceconfigsettings_idn int,
    mobiledevicegeneralpayload_id varchar(255)
);
CREATE TABLE IF NOT EXISTS mobiledeviceconfigsettings (
    mobiledeviceconfigsettings_idn serial PRIMARY KEY,
    deviceconfigname varchar(255),
    deviceconfigtypename varchar(255),
    multipleallowedperpolicy int,
    deviceconfigxml  text,
    deviceconfigtype int
);
CREATE TABLE IF NOT EXISTS o_mobileprofileconfiginfo (
    o_mobileprofileconfiginfo_idn serial PRIMARY KEY,
    payloadtype      varchar(255),
    payloados        varchar(64),
    maxpayloads      int
);
CREATE TABLE IF NOT EXISTS mobileiossettings (
    mobileiossettings_idn serial PRIMARY KEY,
    name             varchar(255),
    signprofile      int,
    encryptprofile   int,
    usercanremoveprofile int,
    requirepassword  int,
    password         varchar(255),
    rootcertuuid     varchar(255),
    signcertuuid     varchar(255),
    encryptcertuuid  varchar(255)
);
CREATE TABLE IF NOT EXISTS mobilepolicyiosassoc (
    mobilepolicyiosassoc_idn serial PRIMARY KEY,
    mobileiossettings_idn int,
    mobiledevicepolicysettings_idn int
);
CREATE TABLE IF NOT EXISTS mobileiosenrollment (
    mobileiosenrollment_idn serial PRIMARY KEY,
    name             varchar(255),
    description      varchar(1024),
    organization     varchar(255),
    pushcertsubject  varchar(1024),
    usedevapns       int,
    cryptocredentialuuid varchar(255)
);
CREATE TABLE IF NOT EXISTS mobileenrollconfigassoc (
    mobileenrollconfigassoc_idn serial PRIMARY KEY,
    mobileiosenrollment_idn int,
    mobiledevicegeneralpayload_id varchar(255)
);
CREATE TABLE IF NOT EXISTS mobileconnectionrule (
    mobileconnectionrule_idn serial PRIMARY KEY,
    connectionruleblocktype varchar(64),
    connectionruleemailaddress varchar(255),
    connectionrulemdmserver varchar(255),
    connectionrulegrandfather varchar(64)
);
CREATE TABLE IF NOT EXISTS mobileconnectiondevice (
    mobileconnectiondevice_idn serial PRIMARY KEY,
    devicename       varchar(255),
    description      varchar(1024),
    enabled          int
);
CREATE TABLE IF NOT EXISTS mobiledevidconnectionrule (
    mobiledevidconnectionrule_idn serial PRIMARY KEY,
    mobiledeviceidentity varchar(255),
    permission       varchar(64),
    mobilityadentrydata_idn int
);
CREATE TABLE IF NOT EXISTS mobilemailboxexception (
    mobilemailboxexception_idn serial PRIMARY KEY,
    exceptionname    varchar(255),
    servertype       varchar(64),
    exceptiontype    int
);
CREATE TABLE IF NOT EXISTS mobilemailboxrulelist (
    mobilemailboxrulelist_idn serial PRIMARY KEY,
    mobilemailboxexception_idn int,
    deviceid         varchar(255),
    permission       varchar(64)
);
CREATE TABLE IF NOT EXISTS mobilepins (
    mobilepins_idn   serial PRIMARY KEY,
    pin              varchar(64),
    creationdate     timestamp,
    username         varchar(255),
    ldapname         varchar(1024)
);
CREATE TABLE IF NOT EXISTS mobilekeys (
    mobilekeys_idn   serial PRIMARY KEY,
    publickeyhash    varchar(255),
    publickeyxml     text,
    ldapname         varchar(1024)
);
CREATE TABLE IF NOT EXISTS mobiletenant (
    mobiletenant_idn serial PRIMARY KEY,
    tenantname       varchar(255),
    mdmidentity      varchar(255)
);

-- 008/047/088 user management: console users with their weekly time window and directory identity
-- (USERTYPE 0 user, 1 team, 2 security group, 3 distribution group), teams, roles (CustomGroup
-- TYPE 19) with their members and permissions, the permission definitions and rights, and the
-- licence links that filter definitions. Int columns default to 0, as the row readers need numbers.
ALTER TABLE consoleuser ADD COLUMN IF NOT EXISTS email varchar(255) DEFAULT '';
ALTER TABLE consoleuser ADD COLUMN IF NOT EXISTS adrights int DEFAULT 0;
ALTER TABLE consoleuser ADD COLUMN IF NOT EXISTS usetimefilter int DEFAULT 0;
ALTER TABLE consoleuser ADD COLUMN IF NOT EXISTS starthour timestamp;
ALTER TABLE consoleuser ADD COLUMN IF NOT EXISTS stophour timestamp;
ALTER TABLE consoleuser ADD COLUMN IF NOT EXISTS onmonday int DEFAULT 0;
ALTER TABLE consoleuser ADD COLUMN IF NOT EXISTS ontuesday int DEFAULT 0;
ALTER TABLE consoleuser ADD COLUMN IF NOT EXISTS onwednesday int DEFAULT 0;
ALTER TABLE consoleuser ADD COLUMN IF NOT EXISTS onthursday int DEFAULT 0;
ALTER TABLE consoleuser ADD COLUMN IF NOT EXISTS onfriday int DEFAULT 0;
ALTER TABLE consoleuser ADD COLUMN IF NOT EXISTS zoned int DEFAULT 0;
ALTER TABLE consoleuser ADD COLUMN IF NOT EXISTS usertype int;
ALTER TABLE consoleuser ADD COLUMN IF NOT EXISTS lastlogin timestamp;
ALTER TABLE consoleuser ADD COLUMN IF NOT EXISTS groups varchar(4000) DEFAULT '';
ALTER TABLE consoleuser ADD COLUMN IF NOT EXISTS objectsid varchar(255) DEFAULT '';
ALTER TABLE consoleuser ADD COLUMN IF NOT EXISTS apm_ldap_server_idn int;
ALTER TABLE consoleuser ADD COLUMN IF NOT EXISTS displayname varchar(255) DEFAULT '';
ALTER TABLE customgroup ADD COLUMN IF NOT EXISTS readonly int;
-- The row readers need numbers in these older columns too (SQL Server's NOT NULL DEFAULT 0).
ALTER TABLE consoleuser ALTER COLUMN rights SET DEFAULT 0;
ALTER TABLE scope ALTER COLUMN parentscope_idn SET DEFAULT 0;
ALTER TABLE scope ALTER COLUMN directory_idn SET DEFAULT 0;
ALTER TABLE scope ALTER COLUMN scopetype SET DEFAULT 0;
CREATE TABLE IF NOT EXISTS teamconsoleuser (
    teamconsoleuser_idn serial PRIMARY KEY,
    consoleuser_idn  int,
    parentconsoleuser_idn int
);
CREATE TABLE IF NOT EXISTS teamusergroups (consoleuser_idn int);
CREATE TABLE IF NOT EXISTS teams (team_idn int);
CREATE TABLE IF NOT EXISTS customgroupconsoleuser (
    customgroupconsoleuser_idn serial PRIMARY KEY,
    customgroup_idn  int,
    member_idn       int
);
CREATE TABLE IF NOT EXISTS customgrouppermission (
    customgrouppermission_idn serial PRIMARY KEY,
    customgroup_idn  int,
    member_idn       int
);
CREATE TABLE IF NOT EXISTS permission (
    permission_idn   serial PRIMARY KEY,
    permissiondefinition_idn int
);
CREATE TABLE IF NOT EXISTS permissionright (
    permissionright_idn serial PRIMARY KEY,
    permission_idn   int,
    ldright_idn      int
);
CREATE TABLE IF NOT EXISTS permissiongroup (
    permissiongroup_idn serial PRIMARY KEY,
    name             varchar(255),
    id               int
);
CREATE TABLE IF NOT EXISTS permissiondefinition (
    permissiondefinition_idn serial PRIMARY KEY,
    permissiongroup_idn int,
    name             varchar(255),
    id               int
);
CREATE TABLE IF NOT EXISTS ldright (
    ldright_idn      serial PRIMARY KEY,
    name             varchar(255),
    id               int
);
CREATE TABLE IF NOT EXISTS permissiondefinitionright (
    permissiondefinitionright_idn serial PRIMARY KEY,
    permissiondefinition_idn int,
    ldright_idn      int
);
CREATE TABLE IF NOT EXISTS licensedfeature (
    licensedfeature_idn serial PRIMARY KEY,
    name             varchar(255)
);
CREATE TABLE IF NOT EXISTS licenserestriction (
    licenserestriction_idn serial PRIMARY KEY,
    name             varchar(255)
);
CREATE TABLE IF NOT EXISTS requiredlicensedfeature (
    requiredlicensedfeature_idn serial PRIMARY KEY,
    customgroup_idn  int,
    permissiondefinition_idn int,
    licensedfeature_idn int
);
CREATE TABLE IF NOT EXISTS requiredlicrestriction (
    requiredlicrestriction_idn serial PRIMARY KEY,
    customgroup_idn  int,
    permissiondefinition_idn int,
    licenserestriction_idn int
);

-- 088 Users (reassign a console user's objects to another user, or delete them with the user): the
-- further tables that hold a user's objects (by ConsoleUser_Idn or OWNING_USER_IDN), the members of
-- the user's custom groups, and the rows that hang off the user's tasks, queries and scripts.
ALTER TABLE apm_tg_policies ADD COLUMN IF NOT EXISTS consoleuser_idn int;
ALTER TABLE ld_task_user ADD COLUMN IF NOT EXISTS consoleuser_idn int;
ALTER TABLE package ADD COLUMN IF NOT EXISTS consoleuser_idn int;
ALTER TABLE package ADD COLUMN IF NOT EXISTS pre_req_query_idn int;
CREATE TABLE IF NOT EXISTS alerthandlerconfigs (consoleuser_idn int);
CREATE TABLE IF NOT EXISTS alertactionfilters (consoleuser_idn int);
CREATE TABLE IF NOT EXISTS alertrulesets (consoleuser_idn int);
CREATE TABLE IF NOT EXISTS clientconfig (consoleuser_idn int);
CREATE TABLE IF NOT EXISTS dashboardwidget (consoleuser_idn int);
CREATE TABLE IF NOT EXISTS dashboardcfg (consoleuser_idn int);
CREATE TABLE IF NOT EXISTS deliverymethod (consoleuser_idn int);
CREATE TABLE IF NOT EXISTS exportable (consoleuser_idn int);
CREATE TABLE IF NOT EXISTS layout (consoleuser_idn int);
CREATE TABLE IF NOT EXISTS lp_guilink (consoleuser_idn int);
CREATE TABLE IF NOT EXISTS monitorlogfilerules (consoleuser_idn int);
CREATE TABLE IF NOT EXISTS monitorrules (consoleuser_idn int);
CREATE TABLE IF NOT EXISTS preferredserver (consoleuser_idn int);
CREATE TABLE IF NOT EXISTS report (consoleuser_idn int, query_idn int);
CREATE TABLE IF NOT EXISTS webdefcolumn (consoleuser_idn int, query_idn int);
CREATE TABLE IF NOT EXISTS vulnerability (consoleuser_idn int);
CREATE TABLE IF NOT EXISTS customgroupcolumnset (customgroup_idn int, member_idn int);
CREATE TABLE IF NOT EXISTS customgroupcomputer (customgroup_idn int, member_idn int);
CREATE TABLE IF NOT EXISTS customgroupquery (customgroup_idn int, member_idn int);
CREATE TABLE IF NOT EXISTS customgroupreport (customgroup_idn int, member_idn int);
CREATE TABLE IF NOT EXISTS customgroupscript (customgroup_idn int, member_idn int);
CREATE TABLE IF NOT EXISTS customgroupdynamic (customgroup_idn int, member_idn int);
CREATE TABLE IF NOT EXISTS osdsettings (script_idn int);
CREATE TABLE IF NOT EXISTS proxytask (ld_task_idn int);
CREATE TABLE IF NOT EXISTS upgradedpolicies (ld_task_idn int);
CREATE TABLE IF NOT EXISTS scheduledqueriestemp (query_idn int);
CREATE TABLE IF NOT EXISTS slm_computergroup (queryid int);
CREATE TABLE IF NOT EXISTS prov_template_def (
    prov_template_def_idn serial PRIMARY KEY,
    name             varchar(255),
    owning_user_idn  int
);
CREATE TABLE IF NOT EXISTS prov_template_rel (prov_template_def_idn int);
CREATE TABLE IF NOT EXISTS prov_action_order (prov_template_def_idn int);
CREATE TABLE IF NOT EXISTS prov_presentation_node (entry_type int, entry_idn int);
CREATE TABLE IF NOT EXISTS pwm_policy_def (
    pwm_policy_def_idn serial PRIMARY KEY,
    name             varchar(255),
    owning_user_idn  int
);
CREATE TABLE IF NOT EXISTS pwm_policy_scheme_rel (pwm_policy_def_idn int);
CREATE TABLE IF NOT EXISTS pwm_scheme_def (owning_user_idn int);
CREATE TABLE IF NOT EXISTS pwm_end_process (owning_user_idn int);
CREATE TABLE IF NOT EXISTS pwm_user_record (consoleuser_idn int);

-- 025 MobileCommandService, 046 SyvoNix: the device identity columns their lookups read.
ALTER TABLE o_mobileidentity ADD COLUMN IF NOT EXISTS platformtype int;
ALTER TABLE o_mobileidentity ADD COLUMN IF NOT EXISTS udid varchar(255);
ALTER TABLE o_mobileidentity ADD COLUMN IF NOT EXISTS userid varchar(255);
ALTER TABLE o_mobileidentity ADD COLUMN IF NOT EXISTS mdmmagic varchar(255);
ALTER TABLE o_mobileidentity ADD COLUMN IF NOT EXISTS mdmlockoutcode varchar(1024);
ALTER TABLE o_mobileidentity ADD COLUMN IF NOT EXISTS registered int;
ALTER TABLE o_mobileidentity ADD COLUMN IF NOT EXISTS managmentserver varchar(255);
CREATE TABLE IF NOT EXISTS o_mobileiosprofile (
    o_mobileiosprofile_idn serial PRIMARY KEY,
    computer_idn     int,
    profileuuid      varchar(255),
    payloadidentifier varchar(255),
    payloaduuid      varchar(255)
);

-- ===== 096 patchbiz: patch settings, vulnerability definitions, patches and their products, scan
-- results and their counts, install history, definition filters, antivirus files, HIPS,
-- device-control and firewall events.
CREATE TABLE IF NOT EXISTS patchsettings (
    patchsettings_idn serial PRIMARY KEY,
    name              varchar(255),
    value             text
);
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS vulnerability_idn serial;
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS vul_id varchar(255);
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS lang varchar(16);
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS type int DEFAULT 0;
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS status int DEFAULT 0;
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS severity int DEFAULT 0;
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS title varchar(1024);
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS description text;
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS summary text;
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS publishdate timestamp;
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS cve_id varchar(255);
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS cvss varchar(64);
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS moreinfourl varchar(1024);
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS faqurl varchar(1024);
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS vendor varchar(255);
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS guid varchar(255);
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS syncenabled int DEFAULT 0;
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS fixable int DEFAULT 0;
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS canrunsilent int DEFAULT 0;
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS compliance int DEFAULT 0;
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS category varchar(255);
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS supercededstate int DEFAULT 0;
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS alert int DEFAULT 0;
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS autofix int DEFAULT 0;
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS hascustomvars int DEFAULT 0;
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS hash varchar(255);
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS approvedhash varchar(255);
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS revision int DEFAULT 0;
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS cyviviarevision int DEFAULT 0;
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS lastsavedby varchar(255);
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS sourcecore varchar(255);
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS notes text;
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS lastserialized timestamp;
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS vulnerabilityleanxml bytea;
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS scanned int DEFAULT 0;
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS detected int DEFAULT 0;
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS repaired int DEFAULT 0;
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS repairfailures int DEFAULT 0;
ALTER TABLE vulnerability ADD COLUMN IF NOT EXISTS notscannedcount int DEFAULT 0;
CREATE TABLE IF NOT EXISTS patch (
    patch_idn         serial PRIMARY KEY,
    vulnerability_idn int,
    uniquefilename    varchar(255),
    name              varchar(255),
    url               varchar(1024),
    ignore            int DEFAULT 0,
    hash              varchar(255),
    filesize          bigint,
    comments          text,
    commands          bytea,
    canrunsilent      int DEFAULT 0,
    uninstallable     boolean,
    download          int,
    reboot            int,
    supercededbyvulid varchar(255)
);
-- the file and registry rows of a patch before 8.2 SP1, moved into its commands by the upgrade
CREATE TABLE IF NOT EXISTS va_file (
    va_file_idn serial PRIMARY KEY,
    patch_idn   int,
    path        varchar(1024),
    checksum    varchar(255),
    version     varchar(255),
    commandid   varchar(64),
    flags       varchar(64),
    filedate    timestamp,
    filesize    int
);
CREATE TABLE IF NOT EXISTS va_registry (
    va_registry_idn serial PRIMARY KEY,
    patch_idn       int,
    regkey          varchar(1024),
    name            varchar(255),
    value           text,
    commandid       varchar(64)
);
CREATE TABLE IF NOT EXISTS platform (
    platform_idn serial PRIMARY KEY,
    name         varchar(255),
    fileprefix   varchar(64),
    prefix       varchar(64)
);
CREATE TABLE IF NOT EXISTS patchtoplatform (patch_idn int, platform_idn int);
-- the products a patch applies to, with their detection rules in the XML blob
CREATE TABLE IF NOT EXISTS patchproduct (
    patchproduct_idn serial PRIMARY KEY,
    prod_id          varchar(255),
    name             varchar(255),
    vendor           varchar(255),
    version          varchar(255),
    revision         int,
    lastserialized   timestamp,
    patchproductxml  bytea,
    hash             varchar(255),
    approvedhash     varchar(255)
);
CREATE TABLE IF NOT EXISTS patchtopatchproduct (
    patchtopatchproduct_idn serial PRIMARY KEY,
    patch_idn        int,
    patchproduct_idn int
);
-- install results and antivirus events reported for a computer (type 80: antivirus)
CREATE TABLE IF NOT EXISTS patchhistory (
    patchhistory_idn serial PRIMARY KEY,
    computer_idn     int,
    patch            varchar(255),
    actioncode       int,
    actiondate       timestamp,
    message          text,
    type             int,
    currentuser      varchar(255)
);
-- denied file names (FileSize -1)
CREATE TABLE IF NOT EXISTS fileinfo (
    fileinfo_idn serial PRIMARY KEY,
    filename     varchar(255),
    filesize     int,
    title        varchar(255),
    patchaction  int
);
CREATE TABLE IF NOT EXISTS infectedfiles (
    infectedfiles_idn serial PRIMARY KEY,
    computer_idn      int,
    path              varchar(256),
    virus             varchar(256),
    failure           varchar(256)
);
CREATE TABLE IF NOT EXISTS quarantinedfiles (
    quarantinedfiles_idn serial PRIMARY KEY,
    computer_idn         int,
    filename             varchar(256),
    status               int,
    virus                varchar(256),
    originallocation     varchar(256),
    guidfilename         varchar(256),
    quarantinedate       timestamp
);
CREATE TABLE IF NOT EXISTS cvdetected (
    cvdetected_idn        serial PRIMARY KEY,
    computer_idn          int,
    vulnerability_idn     int,
    patch                 varchar(255),
    datedetected          timestamp,
    reason                text,
    expected              text,
    found                 text,
    patchdetected         int,
    patchinstallsucceeded int
);
CREATE TABLE IF NOT EXISTS computervulnerability (
    computervulnerability_idn serial PRIMARY KEY,
    computer_idn          int,
    vul_id                varchar(255),
    lang                  varchar(16),
    detected              int,
    reason                text,
    expected              text,
    found                 text,
    patch                 varchar(255),
    datedetected          timestamp,
    patchinstallsucceeded int,
    patchdetected         int,
    lastscandate          timestamp,
    patchinstallstatus    text,
    patchinstalldate      timestamp
);
CREATE TABLE IF NOT EXISTS vulcountsscoped (
    vulnerability_idn int,
    scope_idn         int,
    scanned           int,
    detected          int,
    repaired          int,
    repairfailures    int,
    notscannedcount   int
);
CREATE TABLE IF NOT EXISTS definitionfilter (
    definitionfilter_idn serial PRIMARY KEY,
    type      int,
    severity  int,
    status    int,
    autofix   int,
    groupname varchar(255)
);
CREATE TABLE IF NOT EXISTS hipsaction (
    hipsaction_idn serial PRIMARY KEY,
    computer_idn   int,
    actiontaken    varchar(255),
    actioncode     int,
    actiondate     timestamp,
    application    varchar(1024),
    hash           varchar(255),
    type           int,
    filesize       bigint,
    filedate       timestamp,
    fileversion    varchar(255),
    configguid     varchar(255)
);
-- The user named in a HIPS event: HipsAction.Save stores it and the reports read it.
ALTER TABLE hipsaction ADD COLUMN IF NOT EXISTS username varchar(255);
CREATE TABLE IF NOT EXISTS devicecontrolaction (
    devicecontrolaction_idn serial PRIMARY KEY,
    computer_idn   int,
    description    varchar(1024),
    hardwareid     varchar(1024),
    service        varchar(255),
    deviceclass    varchar(255),
    enumerator     varchar(255),
    vendorid       varchar(255),
    deviceid       varchar(255),
    volumeserial   varchar(255),
    actioncode     int,
    actiondate     timestamp,
    actiontype     int,
    username       varchar(255),
    configguid     varchar(255)
);
CREATE TABLE IF NOT EXISTS cyviviafirewallaction (
    cyviviafirewallaction_idn serial PRIMARY KEY,
    computer_idn   int,
    actiontaken    varchar(255),
    actioncode     int,
    actiondate     timestamp,
    application    varchar(1024),
    hash           varchar(255),
    type           int,
    filesize       bigint,
    filedate       timestamp,
    fileversion    varchar(255),
    username       varchar(255),
    configguid     varchar(255)
);
CREATE TABLE IF NOT EXISTS cvresults (
    cvresults_idn serial PRIMARY KEY,
    computer_idn  int,
    lastscandate  timestamp,
    platform_idn  int,
    results       bytea
);
CREATE TABLE IF NOT EXISTS patchtask (
    patchtask_idn serial PRIMARY KEY,
    tasktype      int,
    message       text,
    requestdate   timestamp,
    param1        varchar(255),
    param2        varchar(255),
    param3        varchar(255)
);
ALTER TABLE patchtask ADD COLUMN IF NOT EXISTS param1 varchar(255);
ALTER TABLE patchtask ADD COLUMN IF NOT EXISTS param2 varchar(255);
ALTER TABLE patchtask ADD COLUMN IF NOT EXISTS param3 varchar(255);
ALTER TABLE computer ADD COLUMN IF NOT EXISTS valastscandate timestamp;
ALTER TABLE computer ADD COLUMN IF NOT EXISTS spywarelastscandate timestamp;
ALTER TABLE computer ADD COLUMN IF NOT EXISTS securitylastscandate timestamp;
ALTER TABLE computer ADD COLUMN IF NOT EXISTS updatelastscandate timestamp;
ALTER TABLE computer ADD COLUMN IF NOT EXISTS userdefinedlastscandate timestamp;
ALTER TABLE computer ADD COLUMN IF NOT EXISTS blockedlastscandate timestamp;
ALTER TABLE computer ADD COLUMN IF NOT EXISTS patchswlastscandate timestamp;
ALTER TABLE computer ADD COLUMN IF NOT EXISTS patchdriverslastscandate timestamp;
ALTER TABLE computer ADD COLUMN IF NOT EXISTS patchavlastscandate timestamp;
ALTER TABLE computer ADD COLUMN IF NOT EXISTS compliancelastscandate timestamp;
CREATE TABLE IF NOT EXISTS patchaudittrail (
    patchaudittrail_idn serial PRIMARY KEY,
    eventtype  int,
    succeeded  boolean,
    eventdata1 int,
    eventdata2 int,
    eventdate  timestamp,
    message    text,
    workflow   text
);
ALTER TABLE apm_policy_cfg ADD COLUMN IF NOT EXISTS policy_guid varchar(255);
ALTER TABLE apm_policy_cfg ADD COLUMN IF NOT EXISTS policy_pkg_type varchar(255);
ALTER TABLE apm_policy_cfg ADD COLUMN IF NOT EXISTS policy_cat varchar(255);
CREATE TABLE IF NOT EXISTS vulseverity (
    severity_id int PRIMARY KEY,
    displayname varchar(255)
);
INSERT INTO vulseverity (severity_id, displayname) VALUES (0, 'Service Pack'), (1, 'Critical'), (2, 'High'),
    (3, 'Medium'), (4, 'Low'), (5, 'Not Applicable'), (6, 'Unknown') ON CONFLICT DO NOTHING;
CREATE TABLE IF NOT EXISTS dashboardvulstrending (dashboardvulstrending_idn serial PRIMARY KEY, severity varchar(255), percentage varchar(16));
CREATE TABLE IF NOT EXISTS dashboardspywaretrending (dashboardspywaretrending_idn serial PRIMARY KEY, severity varchar(255), percentage varchar(16));
CREATE TABLE IF NOT EXISTS dashboardthreatstrending (dashboardthreatstrending_idn serial PRIMARY KEY, severity varchar(255), percentage varchar(16));
-- ===== end of 096
-- ===== 076 VAMiner: the trend history written by the trend and upgrade jobs
CREATE TABLE IF NOT EXISTS patchtrend (patchtrend_idn serial PRIMARY KEY, vulnerability_idn int, detected int, scanned int,
    notscannedcount int, repaired int, repairfailures int, logdate timestamp);
CREATE TABLE IF NOT EXISTS patchtrendcompcounts (patchtrendcompcounts_idn serial PRIMARY KEY, logdate timestamp, severity int,
    type int, detectedcount int, scannedcount int, notscannedcount int);
-- ===== end of 076
-- ===== 059 console: the alert history its AlertHistoryForm lists (stubs/ConsoleActiveX), one row per raised alert:
-- the alert's name (as 049 and 096 raise them, e.g. internal.dalsalor.UDD.UnmanagedDeviceFound), its severity, the
-- core and device it came from and its name=value pairs.
CREATE TABLE IF NOT EXISTS alertlog (
    alertlog_idn serial PRIMARY KEY,
    alerttime    timestamp NOT NULL DEFAULT now(),
    alertname    varchar(255) NOT NULL,
    severity     int NOT NULL DEFAULT 0,
    corename     varchar(255),
    devicename   varchar(255),
    pairs        text
);
-- ===== end of 059
-- ===== 046 SyvoNix GetInventoryProvisionProfiles: the provisioning profiles each device's inventory
-- lists, and the editor's payloads under the name the service reads them (the payloads 045 stores).
CREATE TABLE IF NOT EXISTS o_mobileiosprovisioningprofile (
    o_mobileiosprovisioningprofile_idn serial PRIMARY KEY,
    computer_idn     int,
    profileuuid      varchar(255)
);
CREATE OR REPLACE VIEW o_profileconfigitem AS
    SELECT payloaduuid, payloadtype, payloaddisplayname FROM o_mobileprofileconfigitem;
-- ===== end of 046
-- ===== 091 data layer and 047/088 users
-- 091 UnManagedApi (InsertUnmanagedDevice, ConvertToUnManagedDevice, TranslateUnManagedIds): devices
-- found on the network but not managed, in device groups; group 000000 holds computers.
CREATE TABLE IF NOT EXISTS devicegroupinfo (
    devicegroupinfo_idn serial PRIMARY KEY,
    groupname        varchar(255),
    groupid          varchar(255),
    devicegroupcomment varchar(1024),
    devicegroupinfo_mask int
);
INSERT INTO devicegroupinfo (groupname, groupid) SELECT 'Computers', '000000'
    WHERE NOT EXISTS (SELECT 1 FROM devicegroupinfo WHERE groupid = '000000');
CREATE TABLE IF NOT EXISTS unmanagednodes (
    unmanagednodes_idn serial PRIMARY KEY,
    nodename         varchar(255),
    devicegroupinfo_idn int,
    ipaddress        varchar(64),
    subnetmask       varchar(64),
    physaddress      varchar(90),
    osname           varchar(255),
    cbapresent       varchar(10),
    currentuser      varchar(255),
    workgroup        varchar(255),
    firstscantime    timestamp,
    lastscantime     timestamp,
    numberofscan     int
);
-- 091 DbApi (SetCurrentPxeReps, FindFirstCurrentPxeRep) and TaskApi: the PXE representatives
-- of the holding queue; the CyviVia inventory component (client path, PXE status).
CREATE TABLE IF NOT EXISTS pxeholdingqueue (
    pxeholdingqueue_idn serial PRIMARY KEY,
    computer_idn     int
);
CREATE TABLE IF NOT EXISTS cyvivia (
    cyvivia_idn      serial PRIMARY KEY,
    computer_idn     int,
    clientpath       varchar(1024),
    pxestatus        varchar(255),
    proxyid          int
);
ALTER TABLE cyvivia ADD COLUMN IF NOT EXISTS proxyid int;
CREATE TABLE IF NOT EXISTS pxemenu (
    pxemenu_idn      serial PRIMARY KEY,
    pxemenuparent_idn int DEFAULT 0,
    pxemenuname      varchar(255),
    pxemenumascript_guid varchar(255)
);
-- 091 APMAPI: policy targets (name, creation date, target type and the queries or device group
-- they use), the users and machines of each target, policy status per object, machine names.
ALTER TABLE apm_tg_policies ADD COLUMN IF NOT EXISTS policy_tg_name varchar(255);
ALTER TABLE apm_tg_policies ADD COLUMN IF NOT EXISTS policy_tg_date_created timestamp;
ALTER TABLE apm_tg_policies ADD COLUMN IF NOT EXISTS target_type int DEFAULT 0;
ALTER TABLE apm_tg_policies ADD COLUMN IF NOT EXISTS mach_query_dbid int DEFAULT 0;
ALTER TABLE apm_tg_policies ADD COLUMN IF NOT EXISTS device_group_dbid int DEFAULT 0;
CREATE TABLE IF NOT EXISTS apm_pol_tg_users (
    apm_tg_policies_idn  int,
    apm_policy_users_idn int
);
CREATE TABLE IF NOT EXISTS apm_pol_tg_machs (
    apm_tg_policies_idn  int,
    object_root_idn      int
);
CREATE TABLE IF NOT EXISTS apm_policy_status (
    apm_policy_status_idn serial PRIMARY KEY,
    apm_policy_cfg_idn   int,
    object_root_idn      int,
    apm_policy_users_idn int,
    status_date          timestamp,
    policy_status        int
);
-- Filled by INSERT ... SELECT of four columns, which SQL Server gives the columns after the identity.
CREATE TABLE IF NOT EXISTS apm_policy_mach_names (
    computer_idn     int,
    computerlocation varchar(1024),
    devicename       varchar(255),
    canonical_name   varchar(1024),
    apm_policy_mach_names_idn serial
);
ALTER TABLE apm_policy_query ADD COLUMN IF NOT EXISTS queryattr varchar(255);
-- 091 Tasks: delegated tasks' machine status and BNF macros, task checkpoints, scripts' own
-- columns, custom scripts, software-healing packages and events.
ALTER TABLE delegatedtask ADD COLUMN IF NOT EXISTS skeletoncomplete int DEFAULT 0;
ALTER TABLE delegatedtask ADD COLUMN IF NOT EXISTS processingcheckpoint timestamp;
ALTER TABLE ld_task ADD COLUMN IF NOT EXISTS processing_checkpoint timestamp;
-- ===== 085 Apm, 071 SoftwareDistribution.Data, 074/080 SWD.Package, 038 ApmUpgrade
-- 074 EPackage and its related rows: the package's columns, the file-hash rows its files point at,
-- its additional files, detection items, dependency and conflict links, and the RPM libraries.
ALTER TABLE package ADD COLUMN IF NOT EXISTS type int;
ALTER TABLE package ADD COLUMN IF NOT EXISTS description varchar(1024);
ALTER TABLE package ADD COLUMN IF NOT EXISTS package_files_hash_idn int;
ALTER TABLE package ADD COLUMN IF NOT EXISTS install int;
ALTER TABLE package ADD COLUMN IF NOT EXISTS command_line varchar(1024);
ALTER TABLE package ADD COLUMN IF NOT EXISTS heal_options int;
ALTER TABLE package ADD COLUMN IF NOT EXISTS background int;
ALTER TABLE package ADD COLUMN IF NOT EXISTS pre_req_query_idn int;
ALTER TABLE package ADD COLUMN IF NOT EXISTS package_guid varchar(255);
ALTER TABLE package ADD COLUMN IF NOT EXISTS legacyapmguid varchar(255);
ALTER TABLE package ADD COLUMN IF NOT EXISTS legacyapmname varchar(255);
ALTER TABLE package ADD COLUMN IF NOT EXISTS runas int;
ALTER TABLE package ADD COLUMN IF NOT EXISTS uacelevation int;
ALTER TABLE package ADD COLUMN IF NOT EXISTS disableclientqueue int;
ALTER TABLE package ADD COLUMN IF NOT EXISTS desktopshortcut int;
ALTER TABLE package ADD COLUMN IF NOT EXISTS shortcutname varchar(255);
ALTER TABLE package ADD COLUMN IF NOT EXISTS shortcutpath varchar(255);
ALTER TABLE package ADD COLUMN IF NOT EXISTS enablevirtualappshortcuts int;
ALTER TABLE package ADD COLUMN IF NOT EXISTS iscyviviavirtualapp2 int;
ALTER TABLE package ADD COLUMN IF NOT EXISTS disablewow64redirect int;
ALTER TABLE package ADD COLUMN IF NOT EXISTS runmsiexecdirectly int;
ALTER TABLE package ADD COLUMN IF NOT EXISTS uninstall_idn int;
ALTER TABLE package ADD COLUMN IF NOT EXISTS consoleuser_idn int;
ALTER TABLE package ADD COLUMN IF NOT EXISTS guid varchar(255);
ALTER TABLE package ADD COLUMN IF NOT EXISTS revision int;
ALTER TABLE package ADD COLUMN IF NOT EXISTS syncenabled int;
ALTER TABLE package ADD COLUMN IF NOT EXISTS lastsavedby varchar(255);
ALTER TABLE package ADD COLUMN IF NOT EXISTS lastsaveddate timestamp;
ALTER TABLE package ADD COLUMN IF NOT EXISTS sourcecore varchar(255);
ALTER TABLE package ADD COLUMN IF NOT EXISTS notes varchar(4000);
CREATE TABLE IF NOT EXISTS package_files_hash (
    package_files_hash_idn serial PRIMARY KEY,
    full_path        varchar(1024),
    hash             varchar(255),
    file_size        bigint
);
CREATE TABLE IF NOT EXISTS package_files (
    package_files_idn serial PRIMARY KEY,
    package_idn      int,
    package_files_hash_idn int,
    flags            int,
    command_line     varchar(1024)
);
CREATE TABLE IF NOT EXISTS package_detection (
    package_idn      int,
    name             varchar(255),
    value            varchar(1024),
    item_order       int
);
CREATE TABLE IF NOT EXISTS package_relationships (
    package_relationships_idn serial PRIMARY KEY,
    package_idn      int,
    relationship_idn int,
    type             int
);
CREATE TABLE IF NOT EXISTS package_rpm_info (
    package_rpm_info_idn serial PRIMARY KEY,
    rpmname          varchar(1024),
    hashcode         varchar(255)
);
CREATE TABLE IF NOT EXISTS package_rpm_dependencies (
    package_rpm_dependencies_idn serial PRIMARY KEY,
    package_rpm_info_idn int,
    libraryname      varchar(1024),
    librarytype      int,
    librarytoken     int,
    libraryversion   varchar(255)
);
CREATE TABLE IF NOT EXISTS package_rpm_lib_ex (
    package_rpm_lib_ex_idn serial PRIMARY KEY,
    libraryname      varchar(1024)
);
ALTER TABLE customgroup ADD COLUMN IF NOT EXISTS publish int;
CREATE TABLE IF NOT EXISTS customgroupzone (customgroup_idn int);
ALTER TABLE taskcontent ADD COLUMN IF NOT EXISTS contenttype varchar(255);
ALTER TABLE taskcontent ADD COLUMN IF NOT EXISTS contentidn int;
-- 085 TargetedApmTasks, TaskPolicy, SWDVersion: delegated tasks' package, machines, directory targets and
-- per-machine status; a task's APM policy; the agent version of a device.
ALTER TABLE delegatedtask ADD COLUMN IF NOT EXISTS packagename varchar(255);
ALTER TABLE delegatedtask ADD COLUMN IF NOT EXISTS packageapmguid varchar(255);
CREATE TABLE IF NOT EXISTS delegatedtaskmachines (
    delegatedtaskmachines_idn serial PRIMARY KEY,
    delegatedtask_idn int,
    computer_idn     int
);
CREATE TABLE IF NOT EXISTS delegatedldaptargets (
    delegatedldaptargets_idn serial PRIMARY KEY,
    delegatedtask_idn int,
    apm_policy_users_idn int
);
CREATE TABLE IF NOT EXISTS delegatedstatus (
    delegatedstatus_idn serial PRIMARY KEY,
    delegatedtask_idn int,
    computer_idn     int,
    machinestatus    int,
    machineretcode   int,
    statustime       timestamp,
    custommessage    varchar(4000),
    apm_policy_users_idn int
);
CREATE TABLE IF NOT EXISTS delegatedbnfmacros (
    delegatedtask_idn int,
    bnfmacros        text
);
ALTER TABLE script ADD COLUMN IF NOT EXISTS description varchar(1024);
ALTER TABLE script ADD COLUMN IF NOT EXISTS private int DEFAULT 0;
CREATE TABLE IF NOT EXISTS custom_script (
    custom_script_idn serial PRIMARY KEY,
    script_filename  varchar(255),
    script_contents  text
);
CREATE TABLE IF NOT EXISTS eswd_packages (
    eswd_packages_idn serial PRIMARY KEY,
    name             varchar(255),
    source           varchar(1024)
);
CREATE TABLE IF NOT EXISTS eswd_heal_events (
    eswd_heal_events_idn serial PRIMARY KEY,
    object_idn       int,
    eswd_package_id  int,
    event_code       int,
    event_time       timestamp,
    command_line     varchar(4000),
    system_error     int
);
ALTER TABLE distributiontasklog ADD COLUMN IF NOT EXISTS distributiontasklog_idn serial;
ALTER TABLE scheduledqueriestemp ADD COLUMN IF NOT EXISTS query_type int;
ALTER TABLE scheduledqueriestemp ADD COLUMN IF NOT EXISTS target_idn int;
ALTER TABLE boundadapter ADD COLUMN IF NOT EXISTS ipaddress varchar(64);
ALTER TABLE operating_system ADD COLUMN IF NOT EXISTS version varchar(255);
-- 091 ClientDirectoryMacros, 096 TaskHelper/AgentBehavior/Patch: scanner files, antivirus
-- products, agent behaviour state, certificate issuers, computers not yet scanned.
CREATE TABLE IF NOT EXISTS scanner_files (
    scanner_files_idn serial PRIMARY KEY,
    computer_idn     int,
    filename         varchar(255),
    filepath         varchar(1024)
);
CREATE TABLE IF NOT EXISTS antivirus (
    antivirus_idn    serial PRIMARY KEY,
    computer_idn     int,
    productname      varchar(255),
    pubdate          timestamp
);
CREATE TABLE IF NOT EXISTS behaviorinfo (
    behaviorinfo_idn serial PRIMARY KEY,
    computer_idn     int,
    lastcontactdate  timestamp,
    agentbehavior    varchar(255),
    agentbehaviorid  int,
    agentbehaviorrevision int,
    avsettings       varchar(255),
    avsettingsid     int,
    avsettingsrevision int,
    custvarsettings  varchar(255),
    custvarsettingsid int,
    custvarsettingsrevision int,
    compliancesettingsid int DEFAULT 0
);
CREATE TABLE IF NOT EXISTS caissuer (
    caissuer_idn     serial PRIMARY KEY,
    subjectname      varchar(1024),
    active           int DEFAULT 0,
    application      varchar(255)
);
CREATE TABLE IF NOT EXISTS vulnerability2 (
    vulnerability_idn int,
    notscannedcomputeridns text
);
-- 040 TranslateData's follow-up steps and 090 CreateTranslations: the rows they rewrite.
CREATE TABLE IF NOT EXISTS lpm_data (lpm_data_idn serial PRIMARY KEY, url varchar(1024));
CREATE TABLE IF NOT EXISTS product (product_idn serial PRIMARY KEY, action int);
CREATE TABLE IF NOT EXISTS productfile (productfile_idn serial PRIMARY KEY, fileinfo_idn int);
CREATE TABLE IF NOT EXISTS fileinfoinstance (fileinfoinstance_idn serial PRIMARY KEY, fileinfo_idn int);
CREATE TABLE IF NOT EXISTS rcaction (rcaction_idn serial PRIMARY KEY, name varchar(255), localized varchar(255));
ALTER TABLE slm_computergroup ADD COLUMN IF NOT EXISTS groupname varchar(255);
ALTER TABLE package ADD COLUMN IF NOT EXISTS uninstall_idn int;
ALTER TABLE memory ADD COLUMN IF NOT EXISTS bytesavail int;
ALTER TABLE memory ADD COLUMN IF NOT EXISTS pagetotal int;
ALTER TABLE memory ADD COLUMN IF NOT EXISTS pageavail int;
ALTER TABLE memory ADD COLUMN IF NOT EXISTS sysheapsize int;
ALTER TABLE memory ADD COLUMN IF NOT EXISTS pagemaxsize int;
ALTER TABLE memory ADD COLUMN IF NOT EXISTS pageavail2 int;
ALTER TABLE memory ADD COLUMN IF NOT EXISTS virttotal int;
ALTER TABLE memory ADD COLUMN IF NOT EXISTS virtavail int;
ALTER TABLE memory ADD COLUMN IF NOT EXISTS convtotal int;
ALTER TABLE memory ADD COLUMN IF NOT EXISTS convavail int;
ALTER TABLE memory ADD COLUMN IF NOT EXISTS exttotal int;
ALTER TABLE memory ADD COLUMN IF NOT EXISTS extavail int;
ALTER TABLE memory ADD COLUMN IF NOT EXISTS xmstotal int;
ALTER TABLE memory ADD COLUMN IF NOT EXISTS xmsavail int;
ALTER TABLE memory ADD COLUMN IF NOT EXISTS emstotal int;
ALTER TABLE memory ADD COLUMN IF NOT EXISTS emsavail int;
ALTER TABLE memory ADD COLUMN IF NOT EXISTS storagetotal int;
ALTER TABLE memory ADD COLUMN IF NOT EXISTS storageavail int;
ALTER TABLE memory ADD COLUMN IF NOT EXISTS ramtotal int;
ALTER TABLE memory ADD COLUMN IF NOT EXISTS ramavail int;
ALTER TABLE memory ADD COLUMN IF NOT EXISTS memdynamic int;
-- 047/088 console users: the number columns the row reader parses read 0 when a row is added with a
-- name only (the later DEFAULT clauses above never applied to columns added before them), as SQL
-- Server's NOT NULL DEFAULT 0 gives them.
DO $$
DECLARE c text;
BEGIN
    FOREACH c IN ARRAY ARRAY['rights', 'adrights', 'usetimefilter', 'onsunday', 'onmonday', 'ontuesday', 'onwednesday',
                             'onthursday', 'onfriday', 'onsaturday', 'zoned'] LOOP
        EXECUTE format('ALTER TABLE consoleuser ALTER COLUMN %I SET DEFAULT 0', c);
        EXECUTE format('UPDATE consoleuser SET %I = 0 WHERE %I IS NULL', c, c);
    END LOOP;
END $$;
-- 040 SchemaGeneration.GetCreateTableSQL, 063 OleDbHelper (constraint, index and foreign-key
-- lookups): SQL Server's catalog views of tables, columns (types under SQL Server's names, lengths
-- in bytes, nvarchar 2 a character, -1 for max), defaults, indexes and their columns, foreign-key
-- columns and views, and the functions SCHEMA_NAME, COL_NAME, OBJECT_ID; tinyint for its casts; sqlbit,
-- the smallint the OLE DB stand-in makes a BIT column, which sys.types names bit.
DO $$ BEGIN
    IF to_regtype('tinyint') IS NULL THEN CREATE DOMAIN tinyint AS smallint; END IF;
    IF to_regtype('sqlbit') IS NULL THEN CREATE DOMAIN sqlbit AS smallint; END IF;
END $$;
CREATE OR REPLACE FUNCTION schema_name(int) RETURNS citext AS $$ SELECT 'dbo'::citext $$ LANGUAGE sql STABLE;
CREATE OR REPLACE FUNCTION col_name(int, int) RETURNS citext AS $$
    SELECT upper(attname)::citext FROM pg_attribute WHERE attrelid = $1::oid AND attnum = $2 AND NOT attisdropped
$$ LANGUAGE sql STABLE;
CREATE OR REPLACE FUNCTION object_id(text) RETURNS int AS $$
    SELECT c.oid::int FROM pg_class c WHERE c.relnamespace = current_schema()::regnamespace
        AND c.relname = lower(regexp_replace(replace(replace($1, '[', ''), ']', ''), '^.*\.', ''))
$$ LANGUAGE sql STABLE;
CREATE OR REPLACE VIEW sys.tables AS
    SELECT c.oid::int AS object_id, upper(c.relname)::citext AS name, 1 AS schema_id, 'U'::varchar AS type
    FROM pg_class c WHERE c.relnamespace = current_schema()::regnamespace AND c.relkind IN ('r', 'p');
CREATE OR REPLACE VIEW sys.all_views AS
    SELECT c.oid::int AS object_id, upper(c.relname)::citext AS name, 1 AS schema_id, 'V'::varchar AS type
    FROM pg_class c WHERE c.relnamespace = current_schema()::regnamespace AND c.relkind = 'v';
CREATE OR REPLACE VIEW sys.sql_modules AS
    SELECT c.oid::int AS object_id, 'CREATE VIEW ' || upper(c.relname) || ' AS ' || pg_get_viewdef(c.oid) AS definition
    FROM pg_class c WHERE c.relnamespace = current_schema()::regnamespace AND c.relkind = 'v';
CREATE OR REPLACE VIEW sys.system_sql_modules AS
    SELECT object_id, definition FROM sys.sql_modules WHERE false;
CREATE OR REPLACE VIEW sys.objects AS
    SELECT id AS object_id, name, xtype AS type, 1 AS schema_id, parent_obj AS parent_object_id FROM sysobjects;
CREATE OR REPLACE VIEW sys.types AS
    SELECT t.oid::int AS user_type_id, t.oid::int AS system_type_id,
           (CASE WHEN t.typname = 'sqlbit' THEN 'bit' ELSE CASE b.typname WHEN 'int4' THEN 'int' WHEN 'int8' THEN 'bigint' WHEN 'int2' THEN 'smallint' WHEN 'bool' THEN 'bit'
                WHEN 'timestamp' THEN 'datetime' WHEN 'timestamptz' THEN 'datetime' WHEN 'date' THEN 'datetime'
                WHEN 'bytea' THEN 'image' WHEN 'float8' THEN 'float' WHEN 'float4' THEN 'real' WHEN 'numeric' THEN 'numeric'
                WHEN 'uuid' THEN 'uniqueidentifier' WHEN 'bpchar' THEN 'nchar' ELSE 'nvarchar' END END)::citext AS name
    FROM pg_type t JOIN pg_type b ON b.oid = CASE t.typtype WHEN 'd' THEN t.typbasetype ELSE t.oid END;
CREATE OR REPLACE VIEW sys.all_columns AS
    SELECT a.attrelid::int AS object_id, a.attnum::int AS column_id, upper(a.attname)::citext AS name,
           a.atttypid::int AS user_type_id, a.atttypid::int AS system_type_id,
           (CASE WHEN b.typname IN ('varchar', 'bpchar') AND a.atttypmod > 4 THEN 2 * (a.atttypmod - 4)
                 WHEN b.typlen < 0 AND b.typname <> 'bytea' THEN -1 ELSE abs(b.typlen) END)::smallint AS max_length,
           (a.attidentity <> '' OR coalesce(pg_get_expr(d.adbin, d.adrelid) LIKE 'nextval(%', false)) AS is_identity,
           NOT a.attnotnull AS is_nullable,
           CASE WHEN pg_get_expr(d.adbin, d.adrelid) NOT LIKE 'nextval(%' THEN d.oid::int ELSE 0 END AS default_object_id
    FROM pg_attribute a JOIN pg_class r ON r.oid = a.attrelid
         JOIN pg_type t ON t.oid = a.atttypid JOIN pg_type b ON b.oid = CASE t.typtype WHEN 'd' THEN t.typbasetype ELSE t.oid END
         LEFT JOIN pg_attrdef d ON d.adrelid = a.attrelid AND d.adnum = a.attnum
    WHERE r.relnamespace = current_schema()::regnamespace AND r.relkind IN ('r', 'p', 'v') AND a.attnum > 0 AND NOT a.attisdropped;
CREATE OR REPLACE VIEW sys.columns AS
    SELECT * FROM sys.all_columns;
CREATE OR REPLACE VIEW sys.default_constraints AS
    SELECT d.oid::int AS object_id, upper('DF_' || r.relname || '_' || a.attname)::citext AS name, d.adrelid::int AS parent_object_id,
           d.adnum::int AS parent_column_id, '(' || pg_get_expr(d.adbin, d.adrelid) || ')' AS definition
    FROM pg_attrdef d JOIN pg_class r ON r.oid = d.adrelid JOIN pg_attribute a ON a.attrelid = d.adrelid AND a.attnum = d.adnum
    WHERE r.relnamespace = current_schema()::regnamespace AND pg_get_expr(d.adbin, d.adrelid) NOT LIKE 'nextval(%';
CREATE OR REPLACE VIEW sys.indexes AS
    SELECT x.indrelid::int AS object_id, x.indexrelid::int AS index_id, upper(i.relname)::citext AS name,
           (CASE WHEN x.indisprimary THEN 1 ELSE 2 END)::smallint AS type, x.indisunique AS is_unique,
           x.indisprimary AS is_primary_key, false AS is_hypothetical,
           EXISTS (SELECT 1 FROM pg_constraint c WHERE c.conindid = x.indexrelid AND c.contype = 'u') AS is_unique_constraint
    FROM pg_index x JOIN pg_class i ON i.oid = x.indexrelid WHERE i.relnamespace = current_schema()::regnamespace;
CREATE OR REPLACE VIEW sys.index_columns AS
    SELECT x.indrelid::int AS object_id, x.indexrelid::int AS index_id, k.attnum::int AS column_id,
           (CASE WHEN k.n <= x.indnkeyatts THEN k.n ELSE 0 END)::smallint AS key_ordinal, 0::smallint AS partition_ordinal,
           k.n > x.indnkeyatts AS is_included_column
    FROM pg_index x JOIN pg_class i ON i.oid = x.indexrelid CROSS JOIN LATERAL unnest(x.indkey) WITH ORDINALITY AS k(attnum, n)
    WHERE i.relnamespace = current_schema()::regnamespace;
CREATE OR REPLACE VIEW sys.foreign_key_columns AS
    SELECT c.oid::int AS constraint_object_id, k.n::int AS constraint_column_id, c.conrelid::int AS parent_object_id,
           k.a::int AS parent_column_id, c.confrelid::int AS referenced_object_id, k.b::int AS referenced_column_id
    FROM pg_constraint c CROSS JOIN LATERAL unnest(c.conkey, c.confkey) WITH ORDINALITY AS k(a, b, n)
    WHERE c.contype = 'f' AND c.connamespace = current_schema()::regnamespace;
CREATE OR REPLACE VIEW sys.sysconstraints AS
    SELECT id AS constid, parent_obj AS id, 0 AS colid FROM sysobjects WHERE xtype IN ('PK', 'UQ', 'F', 'D');
-- 063 OleDbHelper's administrator check and 096 PatchSourceIO's blob-size check: the server's logins
-- (sysadmin for a superuser) and settings (no replication size limit on text here).
CREATE OR REPLACE VIEW sys.syslogins AS
    SELECT oid::int AS sid, rolname::citext AS name, CASE WHEN rolsuper THEN 1 ELSE 0 END AS sysadmin FROM pg_roles;
CREATE OR REPLACE VIEW sys.configurations AS
    SELECT 'max text repl size (B)'::citext AS name, 2147483647 AS value;
CREATE OR REPLACE VIEW sysforeignkeys AS
    SELECT constraint_object_id AS constid, parent_object_id AS fkeyid, referenced_object_id AS rkeyid,
           parent_column_id::smallint AS fkey, referenced_column_id::smallint AS rkey, constraint_column_id::smallint AS keyno
    FROM sys.foreign_key_columns;
-- SQL Server's default collation compares text without case (047 ConsoleUserAdapter finds a user by
-- name whatever its case): every character column is citext. ci_text converts those of the tables
-- given; db/start-database.sh runs it on all tables and adds the event trigger that runs it on each
-- table made or altered later (by this file or by the suite's own DDL).
CREATE OR REPLACE FUNCTION ci_text(tables oid[]) RETURNS void AS $$
DECLARE r record; v oid; views text[]; definition text;
BEGIN
    FOR r IN SELECT c.oid, string_agg(format('ALTER COLUMN %I TYPE citext', a.attname), ', ') AS alters
             FROM pg_class c JOIN pg_attribute a ON a.attrelid = c.oid
             WHERE c.oid = ANY (tables) AND c.relnamespace = current_schema()::regnamespace AND c.relkind IN ('r', 'p')
               AND a.attnum > 0 AND NOT a.attisdropped AND a.atttypid IN ('varchar'::regtype, 'text'::regtype)
             GROUP BY c.oid LOOP
        BEGIN
            -- The views on the table (PostgreSQL keeps the type of a column they show) are made anew around the change.
            views := ARRAY(SELECT format('CREATE VIEW %s AS %s', w.ev_class::regclass, pg_get_viewdef(w.ev_class))
                           FROM pg_depend d JOIN pg_rewrite w ON w.oid = d.objid
                           WHERE d.refobjid = r.oid AND w.ev_class <> r.oid GROUP BY w.ev_class);
            FOR v IN SELECT DISTINCT w.ev_class FROM pg_depend d JOIN pg_rewrite w ON w.oid = d.objid
                     WHERE d.refobjid = r.oid AND w.ev_class <> r.oid LOOP
                EXECUTE format('DROP VIEW %s', v::regclass);
            END LOOP;
            EXECUTE format('ALTER TABLE %s %s', r.oid::regclass, r.alters);
            FOREACH definition IN ARRAY views LOOP
                EXECUTE definition;
            END LOOP;
        EXCEPTION WHEN others THEN
            RAISE NOTICE 'the text of % keeps its case: %', r.oid::regclass, SQLERRM;
        END;
    END LOOP;
END $$ LANGUAGE plpgsql;
CREATE OR REPLACE FUNCTION ci_text_on_ddl() RETURNS event_trigger AS $$
BEGIN
    PERFORM ci_text(ARRAY(SELECT objid FROM pg_event_trigger_ddl_commands() WHERE object_type = 'table'));
END $$ LANGUAGE plpgsql;
-- ===== end of 091 and 047/088
-- ===== 027 SLM.DAO, 031 SLM console, 069 compliance (stubs/SLMComplianceLib): software licence monitoring.
-- Products (Action, FileMatching, DataSourceType, DALSALORProduct as numbers) with their files, hashes and
-- manufacturers; the computers they are found on and their usage; licences, their groups and the computer
-- groups they count in; the compliance engine's results (a unit per licence and computer group, the
-- installations it covers, those left unlicensed, the seats left unused); stamps of the last runs.
ALTER TABLE product ADD COLUMN IF NOT EXISTS title varchar(255);
ALTER TABLE product ADD COLUMN IF NOT EXISTS version varchar(255);
ALTER TABLE product ADD COLUMN IF NOT EXISTS publisher varchar(255);
ALTER TABLE product ADD COLUMN IF NOT EXISTS filematching int DEFAULT 0;
ALTER TABLE product ADD COLUMN IF NOT EXISTS discovered timestamp;
ALTER TABLE product ADD COLUMN IF NOT EXISTS productguid varchar(255);
ALTER TABLE product ADD COLUMN IF NOT EXISTS dalsalorproduct int DEFAULT 0;
ALTER TABLE product ADD COLUMN IF NOT EXISTS manufacturer_idn int DEFAULT 0;
ALTER TABLE product ADD COLUMN IF NOT EXISTS esidsuitename varchar(255);
ALTER TABLE product ADD COLUMN IF NOT EXISTS licensesuite_idn int;
ALTER TABLE product ADD COLUMN IF NOT EXISTS versionmajor int DEFAULT 0;
ALTER TABLE product ADD COLUMN IF NOT EXISTS versionminor int DEFAULT 0;
ALTER TABLE product ADD COLUMN IF NOT EXISTS versionmaint int DEFAULT 0;
ALTER TABLE product ADD COLUMN IF NOT EXISTS versionbuild int DEFAULT 0;
ALTER TABLE product ADD COLUMN IF NOT EXISTS mainexe varchar(255);
ALTER TABLE product ADD COLUMN IF NOT EXISTS os varchar(255);
ALTER TABLE product ADD COLUMN IF NOT EXISTS datasourcetype int DEFAULT 0;
ALTER TABLE product ADD COLUMN IF NOT EXISTS originalid int;
ALTER TABLE product ADD COLUMN IF NOT EXISTS orig_manufacturer_idn int;
ALTER TABLE fileinfo ADD COLUMN IF NOT EXISTS vendor varchar(255);
ALTER TABLE fileinfo ADD COLUMN IF NOT EXISTS version varchar(255);
ALTER TABLE fileinfo ADD COLUMN IF NOT EXISTS discovered timestamp;
ALTER TABLE fileinfo ADD COLUMN IF NOT EXISTS action int DEFAULT 0;
ALTER TABLE fileinfo ADD COLUMN IF NOT EXISTS scanmethod int DEFAULT 0;
ALTER TABLE fileinfo ADD COLUMN IF NOT EXISTS useredit int DEFAULT 0;
ALTER TABLE fileinfo ADD COLUMN IF NOT EXISTS virtual int DEFAULT 0;
ALTER TABLE fileinfo ADD COLUMN IF NOT EXISTS quickcrc int DEFAULT 0;
ALTER TABLE fileinfo ADD COLUMN IF NOT EXISTS timestamp timestamp;
ALTER TABLE fileinfo ADD COLUMN IF NOT EXISTS versionmajor int DEFAULT 0;
ALTER TABLE fileinfo ADD COLUMN IF NOT EXISTS versionminor int DEFAULT 0;
ALTER TABLE fileinfo ADD COLUMN IF NOT EXISTS versionmaint int DEFAULT 0;
ALTER TABLE fileinfo ADD COLUMN IF NOT EXISTS versionbuild int DEFAULT 0;
ALTER TABLE fileinfo ADD COLUMN IF NOT EXISTS originalid int;
ALTER TABLE fileinfoinstance ADD COLUMN IF NOT EXISTS computer_idn int;
ALTER TABLE fileinfoinstance ADD COLUMN IF NOT EXISTS exename varchar(255);
ALTER TABLE fileinfoinstance ADD COLUMN IF NOT EXISTS path varchar(1024);
ALTER TABLE fileinfoinstance ADD COLUMN IF NOT EXISTS filedate timestamp;
ALTER TABLE fileinfoinstance ADD COLUMN IF NOT EXISTS scm_totalsessiontime int DEFAULT 0;
ALTER TABLE fileinfoinstance ADD COLUMN IF NOT EXISTS scm_sessioncount int DEFAULT 0;
ALTER TABLE fileinfoinstance ADD COLUMN IF NOT EXISTS scm_sessionsdenied int DEFAULT 0;
ALTER TABLE fileinfoinstance ADD COLUMN IF NOT EXISTS scm_lastuser varchar(255);
ALTER TABLE fileinfoinstance ADD COLUMN IF NOT EXISTS scm_lastsessionstart timestamp;
ALTER TABLE fileinfoinstance ADD COLUMN IF NOT EXISTS scm_lastsessiontime int DEFAULT 0;
ALTER TABLE fileinfoinstance ADD COLUMN IF NOT EXISTS scm_datediscovered timestamp;
ALTER TABLE productfile ADD COLUMN IF NOT EXISTS product_idn int;
ALTER TABLE productfile ADD COLUMN IF NOT EXISTS include int DEFAULT 0;
ALTER TABLE productfile ADD COLUMN IF NOT EXISTS ismainexe int DEFAULT 0;
CREATE TABLE IF NOT EXISTS producthash (
    producthash_idn  serial PRIMARY KEY,
    product_idn      int,
    producthash      varchar(255),
    orig_product_idn int
);
CREATE TABLE IF NOT EXISTS productcomputer (
    productcomputer_idn serial PRIMARY KEY,
    computer_idn     int,
    product_idn      int,
    producthash_idn  int
);
CREATE TABLE IF NOT EXISTS slm_productneedsync (
    slm_productneedsync_idn serial PRIMARY KEY,
    product_idn      int,
    createorupdatetime timestamp
);
CREATE TABLE IF NOT EXISTS slm_productsuiteref (
    slm_productsuiteref_idn serial PRIMARY KEY,
    productsuite_idn int,
    product_idn      int
);
CREATE TABLE IF NOT EXISTS slm_productusagefile (
    slm_productusagefile_idn serial PRIMARY KEY,
    product_idn      int,
    fileinfo_idn     int
);
CREATE TABLE IF NOT EXISTS slm_productusageresult (
    slm_productusageresult_idn serial PRIMARY KEY,
    product_idn      int,
    computer_idn     int,
    launchcount      int DEFAULT 0,
    minutesused      int DEFAULT 0,
    lastused         timestamp,
    timestamp        timestamp,
    usageresulttype  int DEFAULT 0
);
CREATE TABLE IF NOT EXISTS slm_productusagetree (
    slm_productusagetree_idn serial PRIMARY KEY,
    result_idn       int,
    parentresult_idn int
);
CREATE TABLE IF NOT EXISTS slm_manufacturer (
    slm_manufacturer_idn serial PRIMARY KEY,
    name             varchar(255),
    address1         varchar(255),
    address2         varchar(255),
    city             varchar(255),
    state            varchar(255),
    zip              varchar(255),
    country          varchar(255),
    businessphone    varchar(255),
    techsupport      varchar(255),
    customerservice  varchar(255),
    url              varchar(1024),
    comments         varchar(1024),
    originalid       int
);
-- 027 tells a custom manufacturer by an OriginalID of '' or NULL (SQL Server reads '' as 0 for a number): text here.
ALTER TABLE slm_manufacturer ALTER COLUMN originalid TYPE varchar(255);
CREATE TABLE IF NOT EXISTS slm_manufacturermap (
    slm_manufacturermap_idn serial PRIMARY KEY,
    originalmanufactureridn int,
    standardmanufactureridn int,
    originalname     varchar(255),
    standardname     varchar(255)
);
CREATE TABLE IF NOT EXISTS slm_productgroupingref (
    slm_productgroupingref_idn serial PRIMARY KEY,
    customgroup_idn  int,
    product_idn      int,
    complianceorder  int DEFAULT 0
);
CREATE TABLE IF NOT EXISTS slm_licensegroupingref (
    slm_licensegroupingref_idn serial PRIMARY KEY,
    customgroup_idn  int,
    softwarelicense_idn int
);
CREATE TABLE IF NOT EXISTS slm_softwarelicense (
    slm_softwarelicense_idn serial PRIMARY KEY,
    name             varchar(255),
    licensenumber    varchar(255),
    softwarelicensetype int DEFAULT 0,
    quantity         int DEFAULT 0,
    serialnumber     varchar(255),
    purchasedate     timestamp,
    expirationdate   timestamp,
    unitprice        float,
    unit             varchar(255),
    ordernumber      varchar(255),
    reseller         varchar(255),
    owner            varchar(255),
    location         varchar(255),
    note             varchar(1024),
    liceconsumpmode  int DEFAULT 0,
    suppdoculocation varchar(1024),
    manuinvoicenumber varchar(255),
    priprodassociation int,
    priprodassoname  varchar(255),
    secprodassociation int,
    secprodassoname  varchar(255),
    quandistributed  int DEFAULT 0,
    ownerid          int,
    suiteattributemode int DEFAULT 0,
    computergroup_idn int,
    productgroup_idn int
);
ALTER TABLE slm_computergroup ADD COLUMN IF NOT EXISTS slm_computergroup_idn serial;
ALTER TABLE slm_computergroup ADD COLUMN IF NOT EXISTS grouptype int DEFAULT 0;
ALTER TABLE slm_computergroup ADD COLUMN IF NOT EXISTS devicegroupid int;
CREATE TABLE IF NOT EXISTS slm_licenseunit (
    slm_licenseunit_idn serial PRIMARY KEY,
    computergroup_idn int,
    license_idn      int
);
CREATE TABLE IF NOT EXISTS slm_complianceassignment (
    slm_licenseunit_idn int,
    computergroup_idn int,
    license_idn      int,
    product_idn      int,
    assignments      int
);
CREATE TABLE IF NOT EXISTS slm_unlicensedproduct (
    slm_licenseunit_idn int,
    computergroup_idn int,
    product_idn      int,
    unlicensedinstallations int
);
CREATE TABLE IF NOT EXISTS slm_unusedlicense (
    slm_licenseunit_idn int,
    computergroup_idn int,
    license_idn      int,
    unusedlicenses   int
);
CREATE TABLE IF NOT EXISTS slm_timestamps (
    slm_timestamps_idn serial PRIMARY KEY,
    timestamps       timestamp,
    stamptype        int
);
CREATE TABLE IF NOT EXISTS slm_esidversioninfo (
    component        varchar(255),
    versionmajor     int,
    versionminor     int,
    versionmaint     int,
    versionbuild     int,
    description      varchar(255),
    recver           int
);
CREATE TABLE IF NOT EXISTS customgrouptypeenum (type int, name varchar(255));
ALTER TABLE customgroupcomputer ADD COLUMN IF NOT EXISTS customgroupcomputer_idn serial;
ALTER TABLE customgroup ADD COLUMN IF NOT EXISTS aliasgroupname varchar(255);
ALTER TABLE operating_system ADD COLUMN IF NOT EXISTS laststartuptime timestamp;
-- ===== end of 027/031/069
ALTER TABLE taskpolicy ADD COLUMN IF NOT EXISTS taskpolicy_idn serial;
ALTER TABLE taskpolicy ADD COLUMN IF NOT EXISTS name varchar(255);
ALTER TABLE taskpolicy ADD COLUMN IF NOT EXISTS description varchar(1024);
ALTER TABLE taskpolicy ADD COLUMN IF NOT EXISTS guid varchar(255);
ALTER TABLE taskpolicy ADD COLUMN IF NOT EXISTS legacyapmcmdline varchar(4000);
ALTER TABLE taskpolicy ADD COLUMN IF NOT EXISTS full_path varchar(1024);
ALTER TABLE taskpolicy ADD COLUMN IF NOT EXISTS hash varchar(255);
ALTER TABLE taskpolicy ADD COLUMN IF NOT EXISTS apmtype int;
ALTER TABLE taskpolicy ADD COLUMN IF NOT EXISTS apmfrequency int;
ALTER TABLE taskpolicy ADD COLUMN IF NOT EXISTS apmperiodicperiod int;
CREATE TABLE IF NOT EXISTS scanner (computer_idn int, version varchar(64), type varchar(255));
-- An ld_task_machine made before its source type and id moved last is made again in the order above.
DO $$ BEGIN
    IF (SELECT attnum FROM pg_attribute WHERE attrelid = 'ld_task_machine'::regclass AND attname = 'source_type')
        < (SELECT attnum FROM pg_attribute WHERE attrelid = 'ld_task_machine'::regclass AND attname = 'status_time') THEN
        ALTER TABLE ld_task_machine RENAME TO ld_task_machine_reordered;
        CREATE TABLE ld_task_machine (ld_task_idn int, computer_idn int, mac_status int, mac_retcode int, mac_woke_up int,
            status_time timestamp, retcode_message varchar(4000), custom_message varchar(4000), apm_policy_users_idn int,
            source_type int, source_idn int);
        INSERT INTO ld_task_machine SELECT ld_task_idn, computer_idn, mac_status, mac_retcode, mac_woke_up, status_time,
            retcode_message, custom_message, apm_policy_users_idn, source_type, source_idn FROM ld_task_machine_reordered;
        DROP TABLE ld_task_machine_reordered;
    END IF;
END $$;
-- 071 TaskTable, ApmCommandLines, DelegatedTask/DelegatedMachine, TaskLog, TaskFilesTable, PreferredServerTable,
-- ClearHashData: install command lines per agent version, delegated tasks with their package, machines' status
-- and logs, task files, preferred servers with their address ranges (padded text), the core's hash-clear time.
ALTER TABLE apmcommandlines ADD COLUMN IF NOT EXISTS apmcommandlines_idn serial;
ALTER TABLE apmcommandlines ADD COLUMN IF NOT EXISTS version int;
ALTER TABLE apmcommandlines ADD COLUMN IF NOT EXISTS cmdline varchar(4000);
CREATE TABLE IF NOT EXISTS delegatedapmcmds (
    delegatedapmcmds_idn serial PRIMARY KEY,
    delegatedtask_idn int,
    version          int,
    cmdline          varchar(4000)
);
ALTER TABLE delegatedtask ADD COLUMN IF NOT EXISTS skeletoncomplete int DEFAULT 0;
ALTER TABLE delegatedtask ADD COLUMN IF NOT EXISTS delegatingusername varchar(255);
ALTER TABLE delegatedtask ADD COLUMN IF NOT EXISTS delegatingtaskname varchar(255);
ALTER TABLE delegatedtask ADD COLUMN IF NOT EXISTS description varchar(1024);
ALTER TABLE delegatedtask ADD COLUMN IF NOT EXISTS limitbyallowedmachines int;
ALTER TABLE delegatedtask ADD COLUMN IF NOT EXISTS apmfrequency int;
ALTER TABLE delegatedtask ADD COLUMN IF NOT EXISTS apmperiodicperiod int;
ALTER TABLE delegatedtask ADD COLUMN IF NOT EXISTS apmtype int;
ALTER TABLE delegatedtask ADD COLUMN IF NOT EXISTS packagedescription varchar(1024);
ALTER TABLE delegatedtask ADD COLUMN IF NOT EXISTS packageprimaryfile varchar(1024);
ALTER TABLE delegatedtask ADD COLUMN IF NOT EXISTS packageprimaryfilehash varchar(255);
ALTER TABLE delegatedtask ADD COLUMN IF NOT EXISTS packagetype int;
ALTER TABLE delegatedtask ADD COLUMN IF NOT EXISTS remote_object_name varchar(255);
ALTER TABLE delegatedtask ADD COLUMN IF NOT EXISTS remote_object_hash varchar(255);
ALTER TABLE delegatedstatus ADD COLUMN IF NOT EXISTS statustime timestamp;
ALTER TABLE delegatedstatus ADD COLUMN IF NOT EXISTS apm_policy_users_idn int;
ALTER TABLE distributiontasklog ADD COLUMN IF NOT EXISTS distributiontasklog_idn serial;
ALTER TABLE distributiontasklog ADD COLUMN IF NOT EXISTS logdata text;
CREATE TABLE IF NOT EXISTS delegatedtaskmachinelog (
    delegatedtaskmachinelog_idn serial PRIMARY KEY,
    delegatedtask_idn int,
    computer_idn     int,
    logdata          text
);
ALTER TABLE taskfiles ADD COLUMN IF NOT EXISTS sourceuri varchar(1024);
ALTER TABLE taskfiles ADD COLUMN IF NOT EXISTS destinationpath varchar(1024);
ALTER TABLE taskfiles ADD COLUMN IF NOT EXISTS hash varchar(255);
ALTER TABLE preferredserver ADD COLUMN IF NOT EXISTS preferredserver_idn serial;
ALTER TABLE preferredserver ADD COLUMN IF NOT EXISTS servername varchar(255);
ALTER TABLE preferredserver ADD COLUMN IF NOT EXISTS description varchar(1024);
ALTER TABLE preferredserver ADD COLUMN IF NOT EXISTS testingoptions int;
ALTER TABLE preferredserver ADD COLUMN IF NOT EXISTS httptesturi varchar(1024);
ALTER TABLE preferredserver ADD COLUMN IF NOT EXISTS credentials varchar(4000);
CREATE TABLE IF NOT EXISTS preferredserveriplimit (
    preferredserveriplimit_idn serial PRIMARY KEY,
    preferredserver_idn int,
    startingipaddress varchar(64),
    endingipaddress  varchar(64)
);
CREATE TABLE IF NOT EXISTS ldtaskcorestate (lasthashcleartime int);
INSERT INTO ldtaskcorestate (lasthashcleartime) SELECT 0 WHERE NOT EXISTS (SELECT 1 FROM ldtaskcorestate);
-- 038 UpgradeApm: legacy APM policy targets, their machines, users and statuses, the record of upgraded targets,
-- and the legacy policy a package came from.
ALTER TABLE apm_tg_policies ADD COLUMN IF NOT EXISTS apm_policy_cfg_idn int;
ALTER TABLE apm_tg_policies ADD COLUMN IF NOT EXISTS policy_tg_name varchar(255);
ALTER TABLE apm_tg_policies ADD COLUMN IF NOT EXISTS policy_tg_date_created timestamp;
ALTER TABLE apm_tg_policies ADD COLUMN IF NOT EXISTS policy_tg_type int;
ALTER TABLE apm_tg_policies ADD COLUMN IF NOT EXISTS policy_tg_frequency int;
ALTER TABLE apm_tg_policies ADD COLUMN IF NOT EXISTS policy_tg_interval int;
ALTER TABLE apm_tg_policies ADD COLUMN IF NOT EXISTS target_type int DEFAULT 0;
ALTER TABLE apm_tg_policies ADD COLUMN IF NOT EXISTS ldap_query_dbid int DEFAULT 0;
ALTER TABLE apm_tg_policies ADD COLUMN IF NOT EXISTS mach_query_dbid int DEFAULT 0;
ALTER TABLE apm_tg_policies ADD COLUMN IF NOT EXISTS device_group_dbid int DEFAULT 0;
ALTER TABLE apm_tg_policies ADD COLUMN IF NOT EXISTS consoleuser_idn int;
CREATE TABLE IF NOT EXISTS apm_pol_tg_machs (apm_tg_policies_idn int, object_root_idn int);
CREATE TABLE IF NOT EXISTS apm_pol_tg_users (apm_tg_policies_idn int, apm_policy_users_idn int);
CREATE TABLE IF NOT EXISTS apm_policy_status (
    apm_policy_status_idn serial PRIMARY KEY,
    apm_policy_cfg_idn int,
    object_root_idn  int,
    apm_policy_users_idn int,
    status_date      timestamp,
    policy_status    int
);
ALTER TABLE upgradedpolicies ADD COLUMN IF NOT EXISTS upgradedpolicies_idn serial;
ALTER TABLE upgradedpolicies ADD COLUMN IF NOT EXISTS apm_tg_policies_idn int;
ALTER TABLE package ADD COLUMN IF NOT EXISTS legacyapmcmdline varchar(4000);
-- The legacy delivery method table, whose names 038 keeps new methods from reusing.
ALTER TABLE deliverymethod ADD COLUMN IF NOT EXISTS deliverymethod_idn serial;
ALTER TABLE deliverymethod ADD COLUMN IF NOT EXISTS name varchar(255);
ALTER TABLE deliverymethod ADD COLUMN IF NOT EXISTS multicastoptions_idn int;
ALTER TABLE taskcontent ADD COLUMN IF NOT EXISTS taskcontent_idn serial;
ALTER TABLE taskcontent ADD COLUMN IF NOT EXISTS contentorder int;
-- ===== end of 085/071/074/080/038
-- ===== 007 SoftwareDistribution.Business (and its folder-watch queue, softwaredistribution.asmx)
-- 007 SchedulerDirectoryQueue (through 071's SchedulerDirectoryQueueTable): the handler programs the
-- scheduler starts when files arrive in a folder under its own.
CREATE TABLE IF NOT EXISTS schedulerdirqueue (
    schedulerdirqueue_idn serial PRIMARY KEY,
    name             varchar(255),
    executable       varchar(1024),
    parameters       varchar(1024),
    relativedir      varchar(1024),
    searchfilter     varchar(255),
    processingdelay  int DEFAULT 0,
    silent           int DEFAULT 0
);
-- 007 ScheduledQueryResolution (through 071's ScheduledQueriesTempTable): each resolved query's targets.
ALTER TABLE scheduledqueriestemp ADD COLUMN IF NOT EXISTS query_type int;
ALTER TABLE scheduledqueriestemp ADD COLUMN IF NOT EXISTS target_idn int;
-- ===== end of 007
-- ===== 049 unmanaged-device discovery (_DiscDll): the device groups (GROUPID: three digits a level under the
-- root '000'; the type groups 000000 computers ... 000009 wireless access points are added when first used), the
-- unmanaged nodes a scan stores (091's block above makes UnManagedNodes too: the columns 049 reads and writes are added here
-- where missing), and the two tables its node removal clears.
CREATE TABLE IF NOT EXISTS devicegroupinfo (
    devicegroupinfo_idn  serial PRIMARY KEY,
    groupname            varchar(255),
    groupid              varchar(255),
    devicegroupcomment   varchar(255),
    devicegroupinfo_mask int DEFAULT 0
);
-- the mask is read as a number: a group added without one has 0
ALTER TABLE devicegroupinfo ALTER COLUMN devicegroupinfo_mask SET DEFAULT 0;
UPDATE devicegroupinfo SET devicegroupinfo_mask = 0 WHERE devicegroupinfo_mask IS NULL;
INSERT INTO devicegroupinfo (groupname, groupid, devicegroupcomment, devicegroupinfo_mask)
    SELECT 'Unmanaged devices', '000', '', 0 WHERE NOT EXISTS (SELECT 1 FROM devicegroupinfo WHERE groupid = '000');
CREATE TABLE IF NOT EXISTS unmanagednodes (unmanagednodes_idn serial PRIMARY KEY);
ALTER TABLE unmanagednodes
    ADD COLUMN IF NOT EXISTS nodename varchar(255), ADD COLUMN IF NOT EXISTS ipaddress varchar(64),
    ADD COLUMN IF NOT EXISTS subnetmask varchar(64), ADD COLUMN IF NOT EXISTS physaddress varchar(90),
    ADD COLUMN IF NOT EXISTS osname varchar(255), ADD COLUMN IF NOT EXISTS cbapresent varchar(10),
    ADD COLUMN IF NOT EXISTS currentuser varchar(255), ADD COLUMN IF NOT EXISTS workgroup varchar(255),
    ADD COLUMN IF NOT EXISTS devicegroupinfo_idn int, ADD COLUMN IF NOT EXISTS firstscantime timestamp,
    ADD COLUMN IF NOT EXISTS lastscantime timestamp, ADD COLUMN IF NOT EXISTS numberofscan int,
    ADD COLUMN IF NOT EXISTS ipmiguid varchar(64), ADD COLUMN IF NOT EXISTS cmmguid varchar(64),
    ADD COLUMN IF NOT EXISTS cmmsnmpport int, ADD COLUMN IF NOT EXISTS cmmslimport int,
    ADD COLUMN IF NOT EXISTS amt varchar(8), ADD COLUMN IF NOT EXISTS arpdiscovered int DEFAULT 0,
    ADD COLUMN IF NOT EXISTS xddexception int DEFAULT 0, ADD COLUMN IF NOT EXISTS wapdiscovered int DEFAULT 0,
    ADD COLUMN IF NOT EXISTS wapexception int DEFAULT 0, ADD COLUMN IF NOT EXISTS signalstrength int,
    ADD COLUMN IF NOT EXISTS encryptionlevel varchar(255), ADD COLUMN IF NOT EXISTS manufacturer varchar(255);
CREATE TABLE IF NOT EXISTS devicemonitorunmanaged (unmanagednodes_idn int);
CREATE TABLE IF NOT EXISTS wapdiscoverynodes (unmanagednodes_idn int);
-- The scheduled-task snap-in its configurations and tasks belong to (an install registers it; 091's
-- RegisterTaskSnapin adds nothing): the scheduler runs its tasks with CReconciliation.exe /TASKID=n.
INSERT INTO ld_schedule_exe (exe_name, exe_unc, exe_clsid)
    SELECT 'Unmanaged Device Discovery', 'CReconciliation.exe', 'NO TARGETS'
    WHERE NOT EXISTS (SELECT 1 FROM ld_schedule_exe WHERE exe_name = 'Unmanaged Device Discovery');
-- ===== end of 049
-- ===== 072 LaunchPad.Business (001, 057, 068): catalogs, the directory users and groups they are published to
-- (DistinguishedName compares without case, as on SQL Server), library contents with their icons, categories and
-- device platforms. Platform (OS, Version, Target) 1, 1, 1 is every device; OS 2 iOS, 3 Android; Target 2 phone and
-- 3 tablet of iOS, 4 phone and 5 tablet of Android; Version 1 all. The library's categories, whose icons 068's RUNSCRIPT
-- stores by their English name.
CREATE TABLE IF NOT EXISTS launchpad_catalog (lp_catalog_idn serial PRIMARY KEY, name varchar(255), description varchar(1024));
CREATE TABLE IF NOT EXISTS launchpad_catalogcontents (lp_catalogcontents_idn serial PRIMARY KEY, catalog_idn int, content_idn int);
CREATE TABLE IF NOT EXISTS launchpad_usercatalogs (lp_usercatalogs_idn serial PRIMARY KEY, catalog_idn int,
    distinguishedname citext, usertype int);
CREATE TABLE IF NOT EXISTS launchpad_image (lp_image_idn serial PRIMARY KEY, image bytea);
CREATE TABLE IF NOT EXISTS launchpad_content (lp_content_idn serial PRIMARY KEY, name varchar(255), description varchar(1024),
    grouptype int, resourcetype int, url varchar(2048), identifier varchar(1024), icon int, version timestamp, publisher varchar(255));
CREATE TABLE IF NOT EXISTS launchpad_category (lp_category_idn serial PRIMARY KEY, name varchar(255), enname varchar(255),
    icon int, selectedicon int);
CREATE TABLE IF NOT EXISTS launchpad_categorycontents (lp_categorycontents_idn serial PRIMARY KEY, category_idn int, content_idn int);
CREATE TABLE IF NOT EXISTS launchpad_platform (lp_platform_idn int PRIMARY KEY, os int, version int, target int);
CREATE TABLE IF NOT EXISTS launchpad_platformcontents (lp_platformcontents_idn serial PRIMARY KEY, platform_idn int, content_idn int);
INSERT INTO launchpad_platform VALUES (1, 1, 1, 1), (2, 2, 1, 1), (3, 2, 1, 2), (4, 2, 1, 3), (5, 3, 1, 1), (6, 3, 1, 4),
    (7, 3, 1, 5) ON CONFLICT DO NOTHING;
INSERT INTO launchpad_category (name, enname) SELECT n, n FROM (VALUES ('Business'), ('Productivity'), ('Communication'),
    ('Reference')) AS c(n) WHERE NOT EXISTS (SELECT 1 FROM launchpad_category WHERE enname = c.n);
-- ===== end of 072
-- ===== 054 APM policy web services
-- Tasks limited to their allowed machines, and a delegated task's allowed machines.
ALTER TABLE ld_task ADD COLUMN IF NOT EXISTS limitbyallowedmachines int DEFAULT 0;
CREATE TABLE IF NOT EXISTS delegatedallowedmachines (delegatedtask_idn int, computer_idn int);
-- ===== end of 054
-- ===== 097 software distribution task handler
-- A policy task's package and delivery method (071's SWDTaskPolicyInfo) are read from DeliveryMethod by the
-- task's method id: each delivery method saved (an agent behavior of a delivery method type, 100-103) is kept
-- there with its id, name and policy settings.
ALTER TABLE deliverymethod ADD COLUMN IF NOT EXISTS apmtype int;
ALTER TABLE deliverymethod ADD COLUMN IF NOT EXISTS apmfrequency int;
ALTER TABLE deliverymethod ADD COLUMN IF NOT EXISTS apmperiodicperiod int;
CREATE OR REPLACE FUNCTION deliverymethod_from_behavior() RETURNS trigger AS $$
BEGIN
    DELETE FROM deliverymethod WHERE deliverymethod_idn = NEW.agentbehavior_idn;
    IF NEW.behaviortype BETWEEN 100 AND 103 THEN
        INSERT INTO deliverymethod (deliverymethod_idn, name, consoleuser_idn, apmtype, apmfrequency, apmperiodicperiod)
        VALUES (NEW.agentbehavior_idn, NEW.name, NEW.consoleuser_idn,
            CAST(substring(NEW.behaviorxml FROM 'Name="APMType" Val="(-?[0-9]+)"') AS int),
            CAST(substring(NEW.behaviorxml FROM 'Name="APMFrequency" Val="(-?[0-9]+)"') AS int),
            CAST(substring(NEW.behaviorxml FROM 'Name="APMPeriodicPeriod" Val="(-?[0-9]+)"') AS int));
    END IF;
    RETURN NEW;
END $$ LANGUAGE plpgsql;
DROP TRIGGER IF EXISTS deliverymethod_from_behavior ON agentbehavior;
CREATE TRIGGER deliverymethod_from_behavior AFTER INSERT OR UPDATE ON agentbehavior
    FOR EACH ROW EXECUTE FUNCTION deliverymethod_from_behavior();
-- The patch scan handler (062) as a core's setup registers it with the task host (096 only looks it up).
INSERT INTO ld_schedule_exe (exe_name, exe_unc, exe_clsid) SELECT 'Patch Management', 'ScheduledTaskHandler.exe',
    '{1DB1F5C8-D49A-46A0-8F08-A7E4D54E1CEF}' WHERE NOT EXISTS (SELECT 1 FROM ld_schedule_exe WHERE exe_name = 'Patch Management');
-- ===== end of 097
-- ===== 010/082 agent configuration (PanelManager): configurations (ClientConfig, an Exportable with its settings
-- XML and OS type), 802.1x remediation servers, alert rulesets and power management policies with their schemes.
DO $$ BEGIN
    ALTER TABLE clientconfig ADD COLUMN IF NOT EXISTS clientconfig_idn serial PRIMARY KEY;
EXCEPTION WHEN invalid_table_definition THEN NULL; END $$;
ALTER TABLE clientconfig ADD COLUMN IF NOT EXISTS name citext;
ALTER TABLE clientconfig ADD COLUMN IF NOT EXISTS settings text;
ALTER TABLE clientconfig ADD COLUMN IF NOT EXISTS ostype int;
ALTER TABLE clientconfig ADD COLUMN IF NOT EXISTS producttype int;
ALTER TABLE clientconfig ADD COLUMN IF NOT EXISTS defaultconfig int DEFAULT 0;
ALTER TABLE clientconfig ADD COLUMN IF NOT EXISTS linuxprerequisiteslocation varchar(255);
ALTER TABLE clientconfig ADD COLUMN IF NOT EXISTS guid varchar(255);
ALTER TABLE clientconfig ADD COLUMN IF NOT EXISTS revision int DEFAULT 0;
ALTER TABLE clientconfig ADD COLUMN IF NOT EXISTS syncenabled int;
ALTER TABLE clientconfig ADD COLUMN IF NOT EXISTS lastsavedby varchar(255);
ALTER TABLE clientconfig ADD COLUMN IF NOT EXISTS lastsaveddate timestamp;
ALTER TABLE clientconfig ADD COLUMN IF NOT EXISTS sourcecore varchar(255);
ALTER TABLE clientconfig ADD COLUMN IF NOT EXISTS notes varchar(4000);
CREATE TABLE IF NOT EXISTS remediationserver (
    remediationserver_idn serial PRIMARY KEY,
    servername citext,
    backupserver varchar(255)
);
DO $$ BEGIN
    ALTER TABLE alertrulesets ADD COLUMN IF NOT EXISTS alertrulesets_idn serial PRIMARY KEY;
EXCEPTION WHEN invalid_table_definition THEN NULL; END $$;
ALTER TABLE alertrulesets ADD COLUMN IF NOT EXISTS name citext;
ALTER TABLE alertrulesets ADD COLUMN IF NOT EXISTS rulesetname citext;
ALTER TABLE alertrulesets ADD COLUMN IF NOT EXISTS rulesetinternalname citext;
ALTER TABLE alertrulesets ADD COLUMN IF NOT EXISTS rulesetdate varchar(64);
ALTER TABLE alertrulesets ADD COLUMN IF NOT EXISTS rulesetxml text;
ALTER TABLE alertrulesets ADD COLUMN IF NOT EXISTS guid varchar(255);
ALTER TABLE alertrulesets ADD COLUMN IF NOT EXISTS revision int DEFAULT 0;
ALTER TABLE alertrulesets ADD COLUMN IF NOT EXISTS syncenabled int;
ALTER TABLE alertrulesets ADD COLUMN IF NOT EXISTS lastsavedby varchar(255);
ALTER TABLE alertrulesets ADD COLUMN IF NOT EXISTS lastsaveddate timestamp;
ALTER TABLE alertrulesets ADD COLUMN IF NOT EXISTS sourcecore varchar(255);
ALTER TABLE alertrulesets ADD COLUMN IF NOT EXISTS notes varchar(4000);
-- The core's default alert ruleset, as its setup makes it (public: console user 1): a new agent configuration names it by
-- its internal name, dalsalor.default (010's EventingDataObject), and keeps it when reopened only while a row has it.
INSERT INTO alertrulesets (name, rulesetname, rulesetinternalname, rulesetdate, guid, revision, syncenabled, consoleuser_idn)
SELECT 'DALSALOR Default Rule Set', 'DALSALOR Default Rule Set', 'dalsalor.default', to_char(now(), 'MM/DD/YYYY HH24:MI:SS'),
    gen_random_uuid()::text, 0, 0, 1 WHERE NOT EXISTS (SELECT 1 FROM alertrulesets WHERE rulesetinternalname = 'dalsalor.default');
CREATE TABLE IF NOT EXISTS pwmpolicy (
    pwmpolicy_idn serial PRIMARY KEY,
    name citext, processtrigger int DEFAULT 0, usagetrigger int DEFAULT 0, processlist varchar(4000),
    guid varchar(255), revision int DEFAULT 0, syncenabled int, consoleuser_idn int, lastsavedby varchar(255),
    lastsaveddate timestamp, sourcecore varchar(255), notes varchar(4000)
);
CREATE TABLE IF NOT EXISTS pwmscheme (
    pwmscheme_idn serial PRIMARY KEY,
    pwmpolicy_idn int, name varchar(255), action int DEFAULT 0, time varchar(16), days varchar(32), idleminutes int
);
-- ===== end of 010/082
-- ===== 003/051 content replication: the preferred servers' replicator and account, the source paths and the
-- replication jobs (a source path on a preferred server), with the inventory parts the replicator list reads
-- (OS name, TCP/IP address).
ALTER TABLE preferredserver ADD COLUMN IF NOT EXISTS username varchar(255);
ALTER TABLE preferredserver ADD COLUMN IF NOT EXISTS replicator_idn int;
ALTER TABLE preferredserver ADD COLUMN IF NOT EXISTS guid varchar(255);
ALTER TABLE preferredserver ADD COLUMN IF NOT EXISTS revision int DEFAULT 0;
ALTER TABLE preferredserver ADD COLUMN IF NOT EXISTS syncenabled int DEFAULT 0;
ALTER TABLE preferredserver ADD COLUMN IF NOT EXISTS lastsavedby varchar(255);
ALTER TABLE preferredserver ADD COLUMN IF NOT EXISTS lastsaveddate timestamp;
ALTER TABLE preferredserver ADD COLUMN IF NOT EXISTS sourcecore varchar(255);
ALTER TABLE preferredserver ADD COLUMN IF NOT EXISTS notes varchar(4000);
CREATE TABLE IF NOT EXISTS filereplsourcepath (
    filereplsourcepath_idn serial PRIMARY KEY,
    name varchar(255), sourcepath varchar(1024), username varchar(255), credentials varchar(4000),
    description varchar(1024), mirroring int, sourcepathagentid int, guid varchar(255), revision int DEFAULT 0,
    syncenabled int DEFAULT 0, consoleuser_idn int, lastsavedby varchar(255), lastsaveddate timestamp,
    sourcecore varchar(255), notes varchar(4000)
);
CREATE TABLE IF NOT EXISTS filerepljob (
    filerepljob_idn serial PRIMARY KEY,
    filereplsourcepath_idn int, preferredserver_idn int, lastresultdate timestamp, currentstarttime timestamp,
    laststarttime timestamp, lastresultcode int DEFAULT 0, lastresultreplicatoridn int, lastresultmessage varchar(4000),
    lastprogresspercent int DEFAULT 0, paused int DEFAULT 0, lastcontactdate timestamp, currentcode int DEFAULT 0,
    currentreplicatoridn int, currentmessage varchar(4000), currentprogresspercent int DEFAULT 0, joblog text
);
CREATE TABLE IF NOT EXISTS os (os_idn serial PRIMARY KEY, computer_idn int);
ALTER TABLE os ADD COLUMN IF NOT EXISTS name varchar(255);
CREATE TABLE IF NOT EXISTS tcpip (tcpip_idn serial PRIMARY KEY, computer_idn int);
ALTER TABLE tcpip ADD COLUMN IF NOT EXISTS address varchar(64);
ALTER TABLE tcpip ADD COLUMN IF NOT EXISTS hostname varchar(255);
ALTER TABLE behaviorinfo ADD COLUMN IF NOT EXISTS replicationbehaviorid varchar(255);
ALTER TABLE behaviorinfo ADD COLUMN IF NOT EXISTS replicationbehaviorrevision int;
-- ===== end of 003/051

-- 037 MBSDK GetProvisioningTemplates / CreateProvisioningTask: the provisioning templates (owner 1:
-- public) and the task made from each.
CREATE TABLE IF NOT EXISTS provisioningtemplate (
    provisioningtemplate_idn serial PRIMARY KEY,
    name             varchar(255),
    consoleuser_idn  int,
    ld_task_idn      int
);
-- The snap-in of its tasks (PSchedulerTask gives each a configuration named after the template).
INSERT INTO ld_schedule_exe (exe_name) SELECT 'Server Provisioning'
    WHERE NOT EXISTS (SELECT 1 FROM ld_schedule_exe WHERE exe_name = 'Server Provisioning');
-- 037 ListMachines and GetRemoteLog (inventory paths through IDALLib's GetSQL): "Computer"."Network" is the
-- NetworkSoftware table (AddComputerEx's NIC address), TCPIP's subnet mask, the agent's client path.
INSERT INTO metaobjects (objectname, def, enu) SELECT 'NetworkSoftware', 'Network', 'Network'
    WHERE NOT EXISTS (SELECT 1 FROM metaobjects WHERE objectname = 'NetworkSoftware');
ALTER TABLE tcpip ADD COLUMN IF NOT EXISTS subnetmask varchar(64);
-- AddComputerEx's asset tag.
CREATE TABLE IF NOT EXISTS compsystem (
    compsystem_idn   serial PRIMARY KEY,
    computer_idn     int,
    assettag         varchar(255)
);
CREATE TABLE IF NOT EXISTS cyviviamanagement (
    cyviviamanagement_idn serial PRIMARY KEY,
    computer_idn     int,
    clientpath       varchar(1024)
);
-- 091 DbApi.FindFirstAvailablePxeRep ("Computer"."OS"."Drivers and Services"."Service.Name" through
-- IDALLib's GetSQL): the services found on each device.
CREATE TABLE IF NOT EXISTS services (
    services_idn     serial PRIMARY KEY,
    computer_idn     int,
    name             varchar(255)
);
INSERT INTO metaobjects (objectname, def, enu) SELECT 'Services', 'Drivers and Services', 'Drivers and Services'
    WHERE NOT EXISTS (SELECT 1 FROM metaobjects WHERE objectname = 'Services');
INSERT INTO metaattributes (attrname, def, enu) SELECT 'Name', 'Service.Name', 'Service.Name'
    WHERE NOT EXISTS (SELECT 1 FROM metaattributes WHERE def = 'Service.Name');

-- ===== 013 core.secure
-- 013 CoreRequest: a program run on a client, its state while it runs; rows a day old are dropped
-- (LastUpdated < GETDATE() - 1: SQL Server takes a number from a date as days).
CREATE TABLE IF NOT EXISTS runstatus (
    runstatus_idn    serial PRIMARY KEY,
    created          timestamp,
    lastupdated      timestamp,
    state            int
);
CREATE OR REPLACE FUNCTION timestamp_minus_days(timestamp, int) RETURNS timestamp AS $$
    SELECT $1 - make_interval(days => $2) $$ LANGUAGE sql IMMUTABLE;
DO $$ BEGIN
    IF NOT EXISTS (SELECT 1 FROM pg_operator WHERE oprname = '-'
                   AND oprleft = 'timestamp'::regtype AND oprright = 'int4'::regtype) THEN
        CREATE OPERATOR - (LEFTARG = timestamp, RIGHTARG = int, FUNCTION = timestamp_minus_days);
    END IF;
END $$;
-- ===== end of 013

-- ===== A core's default delivery methods (public: console user 1), which tasks made without a chosen method take
-- (037's ScheduleProvisioning looks for a push or policy method and fails where there is none).
INSERT INTO agentbehavior (behaviortype, name, consoleuser_idn, guid, revision, syncenabled, behaviorxml)
SELECT m.t, m.n, 1, m.g, 0, 0, '<?xml version="1.0" encoding="utf-16"?>
<EDeliveryMethod xmlns:xsd="http://www.w3.org/2001/XMLSchema" xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance">
  <Guid>' || m.g || '</Guid>
  <Revision>0</Revision>
  <SyncEnabled>No</SyncEnabled>
  <OwnerID>1</OwnerID>
  <Name>' || m.n || '</Name>
  <BehaviorType>' || m.b || '</BehaviorType>
  <values>
    <NameValuePair Name="Type" Val="' || m.k || '" />
    <NameValuePair Name="Description" Val="" />
    <NameValuePair Name="APMType" Val="1" />
    <NameValuePair Name="APMFrequency" Val="1" />
    <NameValuePair Name="APMPeriodicPeriod" Val="0" />
    <NameValuePair Name="ConsoleUserIdn" Val="1" />
    <NameValuePair Name="MulticastOptions_Idn" Val="-1" />
    <NameValuePair Name="UseMulticast" Val="False" />
  </values>
</EDeliveryMethod>'
FROM (VALUES (100, 'Default push distribution', '9873c1d8-1865-49e3-bbb7-ad578fa9418c', 'DM_Push', 3),
             (101, 'Default policy distribution', '5e89f2a3-ef80-486f-892a-f38386d8f5b8', 'DM_Pull', 4)) AS m(t, n, g, b, k)
WHERE NOT EXISTS (SELECT 1 FROM agentbehavior WHERE guid = m.g);
-- ===== end of the default delivery methods
-- ===== A core's default custom variables and Windows firewall agent behaviors (public: console user 1), which the agent
-- configuration's Custom variables and Firewall pages pick through the console's PatchForm tool; the patch console that
-- makes and edits behaviors is not here. Their settings are those 096 gives a new one of the kind (GetBehaviorDefaults):
-- none for custom variables, the Vista template for the firewall (the settings XML holds them; the columns the rest).
INSERT INTO agentbehavior (behaviortype, name, consoleuser_idn, guid, revision, syncenabled, behaviorxml)
SELECT m.t, m.n, 1, m.g, 0, 0, m.x
FROM (VALUES (10, 'Default custom variables', '02a6bb4d-56b9-407b-aafa-934039c5238f', NULL),
             (12, 'Default Windows firewall', '1db40ba4-72d1-466a-8924-171616e231f1', '<?xml version="1.0" encoding="utf-16"?>
<FirewallBehavior xmlns:xsd="http://www.w3.org/2001/XMLSchema" xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance">
  <values>
    <NameValuePair Name="FirewallConfigurationXML" Val="&lt;?xml version=&quot;1.0&quot; encoding=&quot;utf-8&quot;?&gt;&lt;FirewallVistaConfigurationXML xmlns:xsi=&quot;http://www.w3.org/2001/XMLSchema-instance&quot; xmlns:xsd=&quot;http://www.w3.org/2001/XMLSchema&quot;&gt;&lt;/FirewallVistaConfigurationXML&gt;" />
    <NameValuePair Name="OSType" Val="Vista" />
    <NameValuePair Name="Enable" Val="True" />
    <NameValuePair Name="BlockAll" Val="False" />
  </values>
</FirewallBehavior>')) AS m(t, n, g, x)
WHERE NOT EXISTS (SELECT 1 FROM agentbehavior WHERE guid = m.g);
-- ===== end of the default agent behaviors
-- ===== The public owner: console user 1, 'Public User' (071's GetPublicUserId and 096 find it by that name), a row of
-- its own, and its package root (Public packages), as a core's setup makes them (007's AddDefaultCustomPackageGroups
-- gives a console user without a root a My packages one, this one too). The first console user made then gets the next
-- id. Where id 1 is a console user already (a database seeded before), it stays as it is.
INSERT INTO consoleuser (consoleuser_idn, username, displayname, rights, adrights, usertype)
    SELECT 1, 'Public User', 'Public User', 0, 0, 0 WHERE NOT EXISTS (SELECT 1 FROM consoleuser WHERE consoleuser_idn = 1);
DO $$ BEGIN
    PERFORM setval('consoleuser_consoleuser_idn_seq', last_value) FROM consoleuser_consoleuser_idn_seq;
END $$;
INSERT INTO customgroup (parentcustomgroup_idn, type, name, consoleuser_idn, guid, revision, syncenabled, lastsaveddate)
    SELECT 0, 10, 'Public packages', 1, gen_random_uuid()::text, 0, 0, now()
    WHERE EXISTS (SELECT 1 FROM consoleuser WHERE consoleuser_idn = 1 AND username = 'Public User')
        AND NOT EXISTS (SELECT 1 FROM customgroup WHERE type = 10 AND COALESCE(parentcustomgroup_idn, 0) = 0 AND consoleuser_idn = 1);
-- ===== end of the public owner
