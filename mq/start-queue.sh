#!/bin/bash
# Starts the message queue server that stands in for MSMQ on this machine: Debian's rabbitmq-server
# on 127.0.0.1 (AMQP port 5672), which Mono's System.Messaging reaches through its RabbitMQ
# provider (run programs with MONO_MESSAGING_PROVIDER=rabbitmq). Installs the server when missing
# and starts it in the background (no systemd). Idempotent: a running server is left as it is.
# Stop it with: rabbitmqctl stop
set -euo pipefail
# The servers started here keep none of the caller's descriptors: a lock that flock(1) holds for
# the caller would otherwise stay held for as long as they run.
for fd in /proc/$$/fd/*; do fd="${fd##*/}"; [ "$fd" -gt 2 ] && [ "$fd" -lt 255 ] && eval "exec $fd>&-" || true; done

HERE="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
RUN="${SUITE_MQ_RUN:-$HERE/run}"

# 1. The server from Debian (the package lists are refreshed only when needed).
if ! command -v rabbitmq-server >/dev/null 2>&1; then
    export DEBIAN_FRONTEND=noninteractive
    apt-get install -y -q rabbitmq-server >/dev/null 2>&1 \
        || { apt-get update -q >/dev/null && apt-get install -y -q rabbitmq-server >/dev/null; }
fi

# 2. Start it unless it already answers.
export HOME=/var/lib/rabbitmq
if rabbitmqctl -q status >/dev/null 2>&1; then
    echo "message queue server already running"
    exit 0
fi
mkdir -p "$RUN"
RABBITMQ_NODE_IP_ADDRESS=127.0.0.1 nohup /usr/sbin/rabbitmq-server > "$RUN/rabbitmq.log" 2>&1 < /dev/null &
for _ in $(seq 1 60); do
    rabbitmqctl -q status >/dev/null 2>&1 && break
    sleep 1
done
rabbitmqctl -q await_startup >/dev/null 2>&1 || { echo "message queue server did not start; see $RUN/rabbitmq.log" >&2; exit 1; }
echo "message queue server ready on 127.0.0.1:5672"
