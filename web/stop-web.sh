#!/bin/bash
# Stops the web host that web/start-web.sh started (nginx, fastcgi-mono-server4, Xvfb), by the
# process ids it recorded in its run folder. Does nothing when they are not running.
set -u
HERE="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
RUN="${SUITE_WEB_RUN:-$HERE/run}"

for pidfile in "$RUN"/nginx.pid "$RUN"/fastcgi*.pid "$RUN"/xvfb.pid; do
    [ -f "$pidfile" ] || continue
    pid="$(cat "$pidfile" 2>/dev/null || true)"
    if [ -n "$pid" ] && kill -0 "$pid" 2>/dev/null; then
        kill "$pid" 2>/dev/null || true
        for _ in $(seq 1 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.2; done
        kill -0 "$pid" 2>/dev/null && kill -9 "$pid" 2>/dev/null
    fi
    rm -f "$pidfile"
done
# The host listens on fixed ports, so one laid out from another copy of the repository is stopped too.
pkill -f 'fastcgi-mono-server4.exe /applications=' 2>/dev/null
pkill -f 'nginx: master process nginx -p .*/web/run/' 2>/dev/null
for _ in $(seq 1 50); do pgrep -f 'fastcgi-mono-server4.exe /applications=|nginx: master process nginx -p .*/web/run/' >/dev/null || break; sleep 0.2; done
exit 0
