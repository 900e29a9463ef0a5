#!/bin/bash
# Starts what the device enrolment and inventory parts (005, 019, 026 on the web host; 030 under
# mono-service) need on this machine: the message queue server (mq/start-queue.sh), the device
# database (a SQLite file made from devices/athena.sql, opened through stubs/VistaDB), the core
# name in Mono's registry, and the stand-ins for the core's inventory collector (127.0.0.1:9592)
# and for the mail server (127.0.0.1:25). Idempotent: what already runs or exists is kept.
# Settings (environment, optional): ATHENA_DB (database file), SUITE_CORE_NAME (core name, when unset).
set -euo pipefail
# The servers started here keep none of the caller's descriptors: a lock that flock(1) holds for
# the caller would otherwise stay held for as long as they run.
for fd in /proc/$$/fd/*; do fd="${fd##*/}"; [ "$fd" -gt 2 ] && [ "$fd" -lt 255 ] && eval "exec $fd>&-" || true; done

HERE="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
ROOT="$(cd "$HERE/.." && pwd)"
RUN="${SUITE_DEVICES_RUN:-$HERE/run}"
ATHENA_DB="${ATHENA_DB:-/var/lib/cyvivia/Athena.vdb4}"
CORE="${SUITE_CORE_NAME:-$(hostname)}"
mkdir -p "$RUN"

# 1. The queue server.
bash "$ROOT/mq/start-queue.sh"

# 2. The device database (the file holds only CREATE TABLE IF NOT EXISTS statements).
if ! command -v sqlite3 >/dev/null 2>&1; then
    export DEBIAN_FRONTEND=noninteractive
    apt-get install -y -q sqlite3 >/dev/null 2>&1 || { apt-get update -q >/dev/null && apt-get install -y -q sqlite3 >/dev/null; }
fi
mkdir -p "$(dirname "$ATHENA_DB")"
sqlite3 "$ATHENA_DB" < "$HERE/athena.sql"

# 3. The core server's name, where the pages and the service read it (HKLM\Software\Intel\CyviVia\LDWM
# CoreServer), unless it is set already (mobility/start-mobility.sh also sets it); the key's other
# values stay.
KEY="${MONO_REGISTRY_PATH:-/etc/mono/registry}/LocalMachine/software/intel/cyvivia/ldwm"
mkdir -p "$KEY"
[ -f "$KEY/values.xml" ] || printf '<values>\n</values>\n' > "$KEY/values.xml"
if ! grep -q '<value name="CoreServer"' "$KEY/values.xml"; then
    DATA="$CORE" perl -0pi -e '
        my $d = $ENV{DATA}; for ($d) { s/&/&amp;/g; s/</&lt;/g; s/>/&gt;/g; }
        s{</values>}{<value name="CoreServer"\ntype="string">$d</value>\n</values>};' "$KEY/values.xml"
fi
CORE="$(perl -0ne 'print $1 if /<value name="CoreServer"\s[^>]*>(.*?)<\/value>/s' "$KEY/values.xml")"

# 4. The stand-ins, each started unless its port answers.
start_stand_in() { # <name> <port>
    local exe="$ROOT/stubs/$1/bin/Debug/$1.exe"
    if (exec 3<>"/dev/tcp/127.0.0.1/$2") 2>/dev/null; then return; fi
    [ -f "$exe" ] || dotnet build -nologo -v q "$ROOT/stubs/$1/$1.csproj" >/dev/null
    nohup mono "$exe" "$2" > "$RUN/$1.log" 2>&1 < /dev/null &
    echo $! > "$RUN/$1.pid"
    for _ in $(seq 1 30); do (exec 3<>"/dev/tcp/127.0.0.1/$2") 2>/dev/null && return; sleep 0.5; done
    echo "$1 did not start; see $RUN/$1.log" >&2
    exit 1
}
start_stand_in InventoryCollector 9592
start_stand_in SmtpServer 25
echo "device services ready: database $ATHENA_DB, core $CORE, collector 127.0.0.1:9592, mail 127.0.0.1:25"
