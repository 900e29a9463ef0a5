#!/bin/bash
# Readies this machine for the commands service (011 Commands.Service.exe), its web service
# (048 Commands.WcfService on the web host) and its routers (077 Mobile.Handlers.dll, with 018's
# handler service host beside it):
#  1. the certificate both ends of the commands web service use, made for the run (commands/run/
#     certs, kept across runs): CN=CyviVia_CommandsWS, issued by "L=DALSALOR Core Server", with its
#     key in Mono's machine store My (048 trusts only it, 009 signs with it; earlier runs' ones are
#     dropped first);
#  2. Mono's registry: Software\CyviVia\Commands ServerURL, the web service on the web host;
#  3. the routers, registered through 011's add-router mode into its RoutersXML folder: one file
#     per router class of Mobile.Handlers.dll (add-router writes <dll name>.xml with the one router
#     it is given, which is then kept under the class's name).
# Idempotent. Then start 011 (README) and the web host (web/start-web.sh). Run
# mobility/start-mobility.sh for the stand-ins the routers talk to.
set -euo pipefail

HERE="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
ROOT="$(cd "$HERE/.." && pwd)"
CERTS="$HERE/run/certs"
NAME="CyviVia_CommandsWS"
PFX_PASSWORD="commands"
SERVICE="$ROOT/011_CommandsService/src/bin/Debug"
HANDLERS="$ROOT/077_Mobile/src/bin/Debug"
mkdir -p "$CERTS"

# 1. The certificate (a key with a short part is made again: Mono's store would leave it off).
. "$ROOT/mobility/short-key-part.sh"
if [ ! -f "$CERTS/commands.p12" ]; then
    (
        cd "$CERTS"
        openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/L=DALSALOR Core Server" \
            -addext "basicConstraints=critical,CA:TRUE" -keyout core.key -out core.crt 2>/dev/null
        until openssl req -newkey rsa:2048 -nodes -subj "/CN=$NAME" -keyout commands.key -out commands.csr 2>/dev/null \
            && ! short_key_part commands.key; do :; done
        openssl x509 -req -in commands.csr -CA core.crt -CAkey core.key -CAcreateserial -days 3650 -out commands.crt 2>/dev/null
        # Mono reads only the older PKCS#12 encryption.
        openssl pkcs12 -export -legacy -in commands.crt -inkey commands.key -out commands.p12 -passout "pass:$PFX_PASSWORD"
    )
fi
for f in /usr/share/.mono/certs/My/*.cer; do
    [ -f "$f" ] && openssl x509 -inform der -in "$f" -noout -subject 2>/dev/null | grep -q "CN *= *$NAME\$" && rm -f "$f"
done
certmgr -add -c -m -p "$PFX_PASSWORD" My "$CERTS/commands.p12" >/dev/null

# 2. Registry (HKLM).
. "$ROOT/db/set-reg.sh"
set_reg 'SOFTWARE\CyviVia\Commands' ServerURL string "http://localhost:18080/CyviVia/Commands/Commands.svc"

# 3. Routers.
[ -f "$SERVICE/Commands.Service.exe" ] || dotnet build -nologo -v q "$ROOT/011_CommandsService/src/Commands.Service.csproj" >/dev/null
[ -f "$HANDLERS/Mobile.HandlerService.exe" ] || dotnet build -nologo -v q "$ROOT/src/Mobile.HandlerService/Mobile.HandlerService.csproj" >/dev/null
mkdir -p "$SERVICE/RoutersXML"
rm -f "$SERVICE"/RoutersXML/Mobile.Handlers*.xml
for file in $(grep -l ": ICommandRouter" "$ROOT"/077_Mobile/src/Handlers/*/*.cs); do
    folder="$(basename "$(dirname "$file")")"
    class="Mobile.Handlers.$folder.$(basename "$file" .cs)"
    mono "$SERVICE/Commands.Service.exe" addrouter "$HANDLERS/Mobile.Handlers.dll" "$class"
    mv "$SERVICE/RoutersXML/Mobile.Handlers.xml" "$SERVICE/RoutersXML/$class.xml"
done
echo "commands service ready: $(ls "$SERVICE/RoutersXML" | wc -l) routers in $SERVICE/RoutersXML"
