#!/bin/bash
# Readies this machine for the mobility services (075 MobileWebService, 033 MDMSecureWebService)
# and their clients (004 Caller, 056 Mobile.Discovery, 092 MobileWSProxy):
#  1. certificates made for the run (mobility/run/certs): a test CA, a server certificate for
#     localhost and the core name, and a client certificate;
#  2. Mono's machine stores: the CA as a trusted root, the server certificate in TrustedPeople
#     (the HTTPS client of 004/012 trusts servers found there), the client certificate with its key
#     in My (004's client certificates);
#  3. Mono's registry: Software\CyviVia\Mobility (ServerURL, MDMClientCert, the commands-service
#     retry settings) and SOFTWARE\Intel\CyviVia\LDWM CoreServer, pointing at this machine;
#  4. the web host's fronts on the core's own ports (web/run/mobility-tls.conf, included by
#     web/nginx.conf): HTTPS on port 443 of 127.0.0.1 and of the addresses the core name leads to,
#     for the web apps (client certificate required under /cyvivia/Mobile.MDMSecure/; a body sent
#     without a Content-Type goes on as application/octet-stream, as .NET's web endpoints read it;
#     requests logged with their bodies in web/run/mobility-access.log); HTTP on port 80 of the same addresses for the web apps and the core's
#     inventory collector (the stand-in on 127.0.0.1:9592); HTTPS on 127.0.0.1:18445 for the
#     BlackBerry stand-in;
#  5. the stand-ins of stubs/MobilityServers: Exchange 2010 remote PowerShell on 127.0.0.1:18446
#     and the BlackBerry administration service behind 18445.
# Idempotent; a running web host is reloaded. Run db/start-database.sh first and web/start-web.sh
# before or after. Settings (environment, optional): SUITE_EXCHANGE_USER, SUITE_EXCHANGE_PASSWORD,
# SUITE_BES_USER, SUITE_BES_PASSWORD (the one account each stand-in accepts).
set -euo pipefail
# The servers started here keep none of the caller's descriptors: a lock that flock(1) holds for
# the caller would otherwise stay held for as long as they run.
for fd in /proc/$$/fd/*; do fd="${fd##*/}"; [ "$fd" -gt 2 ] && [ "$fd" -lt 255 ] && eval "exec $fd>&-" || true; done

HERE="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
ROOT="$(cd "$HERE/.." && pwd)"
RUN="$HERE/run"
CERTS="$RUN/certs"
WEB_RUN="${SUITE_WEB_RUN:-$ROOT/web/run}"
EXCHANGE_USER="${SUITE_EXCHANGE_USER:-SUITE\\exadmin}"
EXCHANGE_PASSWORD="${SUITE_EXCHANGE_PASSWORD:-Exchange2010!}"
BES_USER="${SUITE_BES_USER:-SUITE\\besadmin}"
BES_PASSWORD="${SUITE_BES_PASSWORD:-BesAdmin5!}"
CA_NAME="Mobility Test CA"
PFX_PASSWORD="mobility"
CORE="$(hostname)"
mkdir -p "$CERTS" "$ROOT/web/run"

# 1. Certificates (kept across runs); a client key with a short part is made again.
. "$HERE/short-key-part.sh"
if [ ! -f "$CERTS/client.p12" ]; then
    (
        cd "$CERTS"
        openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=$CA_NAME" \
            -addext "basicConstraints=critical,CA:TRUE" -keyout ca.key -out ca.crt 2>/dev/null
        openssl req -newkey rsa:2048 -nodes -subj "/CN=localhost" -keyout server.key -out server.csr 2>/dev/null
        printf 'subjectAltName=DNS:localhost,DNS:%s,IP:127.0.0.1\nextendedKeyUsage=serverAuth\n' "$CORE" > server.ext
        openssl x509 -req -in server.csr -CA ca.crt -CAkey ca.key -CAcreateserial -days 3650 -extfile server.ext -out server.crt 2>/dev/null
        until openssl req -newkey rsa:2048 -nodes -subj "/CN=mdm-client" -keyout client.key -out client.csr 2>/dev/null \
            && ! short_key_part client.key; do :; done
        printf 'extendedKeyUsage=clientAuth\n' > client.ext
        openssl x509 -req -in client.csr -CA ca.crt -CAkey ca.key -CAcreateserial -days 3650 -extfile client.ext -out client.crt 2>/dev/null
        # Mono reads only the older PKCS#12 encryption.
        openssl pkcs12 -export -legacy -in client.crt -inkey client.key -out client.p12 -passout "pass:$PFX_PASSWORD"
    )
fi

# 2. Mono's machine certificate stores (Mono's TLS looks trusted roots up in new-certs/Trust by
# subject hash; certmgr has no TrustedPeople store, whose folder takes the file as it is).
MACHINE_STORE=/usr/share/.mono
# Earlier runs' test CAs bear the same name: drop them before this run's CA is trusted.
for f in "$MACHINE_STORE"/certs/Trust/*.cer; do
    [ -f "$f" ] && openssl x509 -inform der -in "$f" -noout -subject 2>/dev/null | grep -q "CN *= *$CA_NAME\$" && rm -f "$f"
done
certmgr -add -c -m Trust "$CERTS/ca.crt" >/dev/null
mkdir -p "$MACHINE_STORE/new-certs/Trust" "$MACHINE_STORE/certs/TrustedPeople"
cp "$CERTS/ca.crt" "$MACHINE_STORE/new-certs/Trust/$(openssl x509 -in "$CERTS/ca.crt" -noout -subject_hash).0"
openssl x509 -in "$CERTS/server.crt" -outform der -out "$MACHINE_STORE/certs/TrustedPeople/mobility-server.cer"
# Client certificates of earlier runs' CAs bear the same issuer name, which the client picks by:
# drop them, so only this run's certificate is found.
for f in "$MACHINE_STORE"/certs/My/*.cer; do
    [ -f "$f" ] && openssl x509 -inform der -in "$f" -noout -issuer 2>/dev/null | grep -q "CN *= *$CA_NAME\$" && rm -f "$f"
done
certmgr -add -c -m -p "$PFX_PASSWORD" My "$CERTS/client.p12" >/dev/null

# 3. Registry values, in Mono's registry (HKLM); set_reg <key> <name> <string|int> <data>.
. "$ROOT/db/set-reg.sh"
MOBILITY='SOFTWARE\CyviVia\Mobility'
set_reg "$MOBILITY" ServerURL string "https://localhost/CyviVia/Mobility/MobileWebService.svc"
set_reg "$MOBILITY" MDMClientCert string "$CA_NAME"
# The commands service's WCF proxy (020) cannot open under Mono: one quick try per command push.
set_reg "$MOBILITY" NumberRetriesThumpCommandsService int 1
set_reg "$MOBILITY" WaitMSBetweenThumpRetries int 100
set_reg 'SOFTWARE\Intel\CyviVia\LDWM' CoreServer string "$CORE"
# The Exchange 2007 management snap-in (stubs/SystemManagementAutomation) manages the Exchange stand-in.
set_reg 'SOFTWARE\Microsoft\Exchange\v8.0\AdminTools' ServerUri string "http://localhost:18446/powershell"
set_reg 'SOFTWARE\Microsoft\Exchange\v8.0\AdminTools' UserName string "$EXCHANGE_USER"
set_reg 'SOFTWARE\Microsoft\Exchange\v8.0\AdminTools' Password string "$EXCHANGE_PASSWORD"

# 4. The web host's fronts (nginx includes web/run/*.conf); requests go on to its HTTP side
# under the one address the web apps answer to.
# The core name leads to this machine's own addresses: Mono resolves the host's name to its
# network interfaces, the resolver to the address in /etc/hosts.
listen="listen 127.0.0.1:443 ssl;"
listen_http="listen 127.0.0.1:80;"
for address in $( (getent ahostsv4 "$CORE" | awk '{print $1}'; hostname -I 2>/dev/null | tr ' ' '\n' | grep -v ':') | sort -u); do
    case "$address" in 127.0.0.1|"") ;; *)
        listen="$listen listen $address:443 ssl;"
        listen_http="$listen_http listen $address:80;" ;;
    esac
done
cat > "$ROOT/web/run/mobility-tls.conf" <<CONF
# Made by mobility/start-mobility.sh: HTTPS in front of the web host and the mobility stand-ins.
log_format mobility '\$time_iso8601 \$status "\$request" \$request_body';
map "\$content_type:\$http_content_length" \$mobility_content_type { "~^:[1-9]" application/octet-stream; default \$content_type; }
server {
    $listen
    server_name localhost $CORE;
    ssl_certificate $CERTS/server.crt;
    ssl_certificate_key $CERTS/server.key;
    ssl_client_certificate $CERTS/ca.crt;
    ssl_verify_client optional;
    access_log mobility-access.log mobility;
    proxy_set_header Host 127.0.0.1:18080;
    proxy_set_header Content-Type \$mobility_content_type;
    location / {
        proxy_pass http://127.0.0.1:18080;
    }
    location /cyvivia/Mobile.MDMSecure/ {
        if (\$ssl_client_verify != SUCCESS) { return 403; }
        proxy_pass http://127.0.0.1:18080;
    }
}
server {
    $listen_http
    server_name localhost $CORE;
    location / {
        proxy_pass http://127.0.0.1:18080;
        proxy_set_header Host 127.0.0.1:18080;
    }
    location /incomingdata/ {
        proxy_pass http://127.0.0.1:9592;
    }
}
server {
    listen 127.0.0.1:18445 ssl;
    server_name localhost;
    ssl_certificate $CERTS/server.crt;
    ssl_certificate_key $CERTS/server.key;
    location / {
        proxy_pass http://127.0.0.1:18545;
    }
}
CONF
if [ -f "$WEB_RUN/nginx.pid" ] && kill -0 "$(cat "$WEB_RUN/nginx.pid")" 2>/dev/null; then
    nginx -p "$WEB_RUN/" -c "$ROOT/web/nginx.conf" -e "$WEB_RUN/nginx-error.log" -s reload
fi

# 5. The stand-ins (restarted).
EXE="$ROOT/stubs/MobilityServers/bin/Debug/MobilityServers.exe"
[ -f "$EXE" ] || dotnet build -nologo -v q "$ROOT/stubs/MobilityServers/MobilityServers.csproj" >/dev/null
if [ -f "$RUN/servers.pid" ]; then
    pid="$(cat "$RUN/servers.pid")"
    kill "$pid" 2>/dev/null || true
    for _ in $(seq 1 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done
fi
nohup mono "$EXE" 18446 "$EXCHANGE_USER" "$EXCHANGE_PASSWORD" 18545 "$BES_USER" "$BES_PASSWORD" \
    > "$RUN/servers.log" 2>&1 < /dev/null &
echo $! > "$RUN/servers.pid"
for _ in $(seq 1 50); do
    curl -s -o /dev/null http://127.0.0.1:18446/ && break
    sleep 0.2
done
echo "mobility ready: https://localhost/ (web host), stand-ins on 18446 and 18445"
