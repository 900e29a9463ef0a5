#!/bin/bash
# Starts the suite's database server on this machine: PostgreSQL 15 from Debian on 127.0.0.1,
# with the suite's role and database, the schema of db/schema.sql, and the connection settings
# in Mono's registry where the suite's DbConnection classes read them.
# Idempotent: run it before any program or test that opens the database.
# Settings (environment, optional): SUITE_DB_NAME, SUITE_DB_USER, SUITE_DB_PASSWORD.
set -euo pipefail
# The servers started here keep none of the caller's descriptors: a lock that flock(1) holds for
# the caller would otherwise stay held for as long as they run.
for fd in /proc/$$/fd/*; do fd="${fd##*/}"; [ "$fd" -gt 2 ] && [ "$fd" -lt 255 ] && eval "exec $fd>&-" || true; done

HERE="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
DB_NAME="${SUITE_DB_NAME:-cyvivia}"
DB_USER="${SUITE_DB_USER:-cyvivia}"
DB_PASSWORD="${SUITE_DB_PASSWORD:-cyvivia}"
PG_VERSION=15

# 1. Install the server when missing (the package lists are refreshed only when needed).
if ! command -v pg_ctlcluster >/dev/null 2>&1 || [ ! -x "/usr/lib/postgresql/$PG_VERSION/bin/postgres" ]; then
    export DEBIAN_FRONTEND=noninteractive
    apt-get install -y -q "postgresql-$PG_VERSION" postgresql-client-common >/dev/null 2>&1 \
        || { apt-get update -q >/dev/null && apt-get install -y -q "postgresql-$PG_VERSION" >/dev/null; }
fi

# 2. Start the cluster (no systemd here); it listens on localhost only.
if ! pg_lsclusters -h | awk -v v="$PG_VERSION" '$1==v && $2=="main"' | grep -q .; then
    pg_createcluster "$PG_VERSION" main >/dev/null
fi
if ! pg_lsclusters -h | awk -v v="$PG_VERSION" '$1==v && $2=="main" {print $4}' | grep -q online; then
    pg_ctlcluster "$PG_VERSION" main start
fi
PORT="$(pg_lsclusters -h | awk -v v="$PG_VERSION" '$1==v && $2=="main" {print $3}')"
for _ in $(seq 1 30); do
    su postgres -c "psql -p $PORT -tAc 'select 1'" >/dev/null 2>&1 && break
    sleep 1
done

# The test run and the web host together hold more pooled connections than the default 100.
if [ "$(su postgres -c "psql -p $PORT -tAc 'show max_connections'")" -lt 500 ]; then
    su postgres -c "psql -p $PORT -qc 'ALTER SYSTEM SET max_connections = 500'"
    pg_ctlcluster "$PG_VERSION" main restart
    for _ in $(seq 1 30); do
        su postgres -c "psql -p $PORT -tAc 'select 1'" >/dev/null 2>&1 && break
        sleep 1
    done
fi

# 3. Role and database (idempotent).
psql_admin() { su postgres -c "psql -p $PORT -v ON_ERROR_STOP=1 -tAq $*"; }
if [ "$(psql_admin "-c \"SELECT 1 FROM pg_roles WHERE rolname='$DB_USER'\"")" != "1" ]; then
    psql_admin "-c \"CREATE ROLE $DB_USER LOGIN PASSWORD '$DB_PASSWORD'\""
else
    psql_admin "-c \"ALTER ROLE $DB_USER LOGIN PASSWORD '$DB_PASSWORD'\""
fi
if [ "$(psql_admin "-c \"SELECT 1 FROM pg_database WHERE datname='$DB_NAME'\"")" != "1" ]; then
    su postgres -c "createdb -p $PORT -O $DB_USER $DB_NAME"
fi

# 4. Schema (the file only holds CREATE ... IF NOT EXISTS / OR REPLACE statements).
PGOPTIONS="-c client_min_messages=warning" PGPASSWORD="$DB_PASSWORD" psql -h 127.0.0.1 -p "$PORT" -U "$DB_USER" -d "$DB_NAME" \
    -v ON_ERROR_STOP=1 -q -f "$HERE/schema.sql"

# 4b. SQL Server's default collation: text compares without case. The character columns become citext
#     (db/schema.sql's ci_text), now and, through an event trigger, in each table made or altered later.
PGPASSWORD="$DB_PASSWORD" psql -h 127.0.0.1 -p "$PORT" -U "$DB_USER" -d "$DB_NAME" -v ON_ERROR_STOP=1 -q \
    -c "SELECT ci_text(ARRAY(SELECT oid FROM pg_class WHERE relnamespace = current_schema()::regnamespace))" >/dev/null
su postgres -c "psql -p $PORT -d $DB_NAME -v ON_ERROR_STOP=1 -q" <<'SQL'
DO $$ BEGIN
    IF NOT EXISTS (SELECT 1 FROM pg_event_trigger WHERE evtname = 'ci_text') THEN
        CREATE EVENT TRIGGER ci_text ON ddl_command_end WHEN TAG IN ('CREATE TABLE', 'ALTER TABLE', 'CREATE TABLE AS', 'SELECT INTO')
            EXECUTE FUNCTION ci_text_on_ddl();
    END IF;
END $$;
SQL

# 5. Connection settings in Mono's registry (HKLM), password stored plain (no "PWD Encrypted").
. "$HERE/set-reg.sh"
CORE="$(hostname)"
SOURCE="127.0.0.1"
[ "$PORT" = "5432" ] || SOURCE="127.0.0.1,$PORT"
set_reg 'SOFTWARE\CyviVia\ManagementSuite' CoreServer string "$CORE"
for which in Local Unicode; do
    key="SOFTWARE\\CyviVia\\ManagementSuite\\Core\\Connections\\$which"
    set_reg "$key" Server string "$SOURCE"
    set_reg "$key" Database string "$DB_NAME"
    set_reg "$key" User string "$DB_USER"
    set_reg "$key" Password string "$DB_PASSWORD"
    set_reg "$key" IsOracle string False
    perl -0pi -e 's{<value name="PWD Encrypted"\s[^>]*>.*?</value>\s*}{}s' \
        "$REG_ROOT/software/cyvivia/managementsuite/core/connections/$(echo "$which" | tr '[:upper:]' '[:lower:]')/values.xml"
done
# 6. Row 0 of METASYSTEMS: this core, with the OLE DB connection string its data layer reads back
#    (on a real core the schema builder writes it).
PGPASSWORD="$DB_PASSWORD" psql -h 127.0.0.1 -p "$PORT" -U "$DB_USER" -d "$DB_NAME" -v ON_ERROR_STOP=1 -q \
    -v core="${CORE^^}" -v connect="Provider=SQLOLEDB;Data Source=$SOURCE;Initial Catalog=$DB_NAME;User ID=$DB_USER;Password=$DB_PASSWORD" <<'SQL'
INSERT INTO metasystems (system_idn, systemname, coreserver, connectinfo) VALUES (0, :'core', :'core', :'connect')
    ON CONFLICT (system_idn) DO UPDATE SET connectinfo = EXCLUDED.connectinfo;
SQL
# 7. The core's ldlogon share, \\<core>\ldlogon, as a folder of this machine: programs run with
#    MONO_IOMAP=all reach it as /<core>/ldlogon, and Mono opens it as a file URI without its host,
#    as /ldlogon; the first is a link to the second.
mkdir -p /ldlogon "/$CORE"
[ -e "/$CORE/ldlogon" ] || ln -s /ldlogon "/$CORE/ldlogon"
#    010 names it \\<core>\LDLOGON (Mono's MONO_IOMAP maps the separators, not the letter case).
[ -e "/$CORE/LDLOGON" ] || ln -s /ldlogon "/$CORE/LDLOGON"
#    The core's trusted certificate (a <name>.0 file naming its key), which agent configurations give their agents.
[ -e "/ldlogon/$CORE.0" ] || printf '[DALSALOR]\nKEY=%s\n' "$CORE" > "/ldlogon/$CORE.0"
# 8. The core's ldmain share, \\<core>\ldmain, as /<core>/ldmain: the default server agent configuration that
#    010's server configuration starts from.
mkdir -p "/$CORE/ldmain"
cp "$HERE/../010_ClientConfig/src/DefaultServer.xml" "/$CORE/ldmain/"
#    Its scripts folder, where 037 writes its INI scripts (named "scripts" and "Scripts" there, one folder on Windows).
mkdir -p "/$CORE/ldmain/scripts"
[ -e "/$CORE/ldmain/Scripts" ] || ln -s scripts "/$CORE/ldmain/Scripts"
echo "database $DB_NAME on $SOURCE (port $PORT) ready; core $CORE"
