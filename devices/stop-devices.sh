#!/bin/bash
# Stops the stand-ins that devices/start-devices.sh started, by the process ids it recorded.
set -u
HERE="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
RUN="${SUITE_DEVICES_RUN:-$HERE/run}"
for name in InventoryCollector SmtpServer; do
    pidfile="$RUN/$name.pid"
    [ -f "$pidfile" ] || continue
    pid="$(cat "$pidfile" 2>/dev/null || true)"
    [ -n "$pid" ] && kill "$pid" 2>/dev/null
    rm -f "$pidfile"
done
exit 0
