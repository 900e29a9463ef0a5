#!/bin/bash
# Starts the suite's web host on this machine: one fastcgi-mono-server4 serving every web app of
# the list below (one site folder and one virtual path each), behind nginx on 127.0.0.1:18080
# (web/nginx.conf). Installs both from Debian when missing, builds a web app whose output is
# missing, lays out the site folders afresh from the parts' markup and build output, and
# (re)starts the servers. Idempotent: a second run restarts the host with the current build.
# Run db/start-database.sh first for the web apps that open the database.
set -euo pipefail
# The servers started here keep none of the caller's descriptors: a lock that flock(1) holds for
# the caller would otherwise stay held for as long as they run.
for fd in /proc/$$/fd/*; do fd="${fd##*/}"; [ "$fd" -gt 2 ] && [ "$fd" -lt 255 ] && eval "exec $fd>&-" || true; done

HERE="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
ROOT="$(cd "$HERE/.." && pwd)"
RUN="${SUITE_WEB_RUN:-$HERE/run}"
URL="http://127.0.0.1:18080"
FCGI_PORT=19080

# The web apps: virtual path, part folder(s) holding markup, web.config and the csproj (comma
# separated when one web app spans several parts; the first holds the csproj), site folder, a
# path under the virtual path that answers once the app is up, and, for a web app that needs a
# fastcgi-mono-server4 of its own, its port (web/nginx.conf passes its path there): 042 loads the
# native SQLite of System.Data.SQLite, which fails in a process that holds Mono's (stubs/VistaDB);
# 065's relay waits on its call to 001 on this host, which at times stalled for minutes when both ran
# in one process.
WEB_APPS=(
    "/MasterEditor  045_MasterEditorWeb/src  MasterEditor  Services/MEConfigService.svc"
    "/CyviVia/Mobility  075_MobileWcfService/src  Mobility  MobileWebService.svc/GetBlockType"
    "/cyvivia/Mobile.MDMSecure  033_MobileMDMSecure/src  MDMSecure  MDMSecureWebService.svc/DeviceHasEnrolledIdn?ComputerIdn=0"
    "/BrateLin  005_BrateLin/src  BrateLin  RegisterDevice.aspx?device_id=00probe"
    "/SelraRia  019_SelraRia/src  SelraRia  RegisterDevice.aspx"
    "/LDAndroidWebService  026_AthenaAndroidDataTypes/src/LDAndroidWebService  LDAndroidWebService  AssetInventoryService.asmx"
    "/mplocal  042_SelmelinCommandWS/src,060_SelmelinCommandWS/src  mplocal  iOSCommandWS.asmx  19081"
    "/APNSWS  050_SelmelinAPNSWS/src  APNSWS  APNSWS.asmx"
    "/SyvoNix  046_SyvoNix/src  SyvoNix  LDData.asmx"
    "/MobileCommandService  025_MobileCommandService/src  MobileCommandService  MobileCommandService.svc/GetRightClickMenu?deviceId=none"
    "/LDC2DMRegister  035_LDC2DMRegister/src  LDC2DMRegister  RegisterDevice.aspx"
    "/AndroidConfig  089_AndroidConfig/src  AndroidConfig  androidconfig.aspx?deviceid=probe&update=1"
    "/AthenaMobileConfig  022_AthenaMobileConfig/src  AthenaMobileConfig  ready.html"
    "/CyviVia/Commands  048_CommandsWcfService/src  Commands  ready.html"
    "/cyvivia/managementsuite/core/core.anonymous  stubs/SoftwareDistributionService  CoreAnonymous  softwaredistribution.asmx?wsdl"
    "/cyvivia/LaunchPad.Core  001_LaunchPadServices/src  LaunchPadCore  console.svc/GetAllPlatforms"
    "/LaunchPad  065_LaunchPad/src  LaunchPadCloud  Cloud/Default.aspx  19082"
    "/cyvivia/managementsuite/apmservice  054_CyviViaManagementSuiteSoftwareDi/src  ApmService  PolicyRequest.asmx?wsdl"
    "/cyvivia/ManagementSuite/Core/core.secure  013_core/src/core/secure,stubs/CustJobRemoteService  CoreSecure  CoreRequest.asmx?wsdl"
    "/cyvivia/ManagementSuite/Core/LDRemoteManageAccount  013_core/src/LDRemoteManageAccount  LDRemoteManageAccount  LDRemoteManageAccount.asmx?wsdl"
    "/mbsdkservice  037_CyviViaManagementSuiteMBSDK/src  MBSDK  ready.html"
)

# Files of a part that belong on the site (markup, config and static content).
MARKUP='.*\.\(svc\|asmx\|aspx\|ascx\|asax\|ashx\|master\|config\|html\|htm\|css\|js\|xap\|png\|gif\|jpg\|ico\|xml\)'

# 1. Servers from Debian.
if ! command -v fastcgi-mono-server4 >/dev/null 2>&1 || ! command -v nginx >/dev/null 2>&1; then
    export DEBIAN_FRONTEND=noninteractive
    apt-get install -y -q mono-fastcgi-server4 nginx-light >/dev/null 2>&1 \
        || { apt-get update -q >/dev/null && apt-get install -y -q mono-fastcgi-server4 nginx-light >/dev/null; }
fi

# 2. A running host is stopped first, so the sites can be laid out again.
"$HERE/stop-web.sh"
mkdir -p "$RUN/sites" "$RUN/tmp"

# 3. Site folders: markup beside web.config, assemblies in bin/. The data-service components that
# 063's DBProvider loads by file name (CyviVia.DataServices.*.dll) also go to the site's root,
# which is a web app's setup folder; so does PanelManager.dll (with its dllmap), which 013's AgentConfig loads there,
# with the ServerConfigUI.dll it loads, and createclientconfiguration.exe, which AgentConfig starts there.
# So does directorymanager.Business.dll, which 088 (037's sign-in) loads there to resolve a user's groups,
# with CyviVia.DirectoryService.Browse.dll, which it (061) loads there for a domain's NetBIOS name (095's
# policy lookup in 033 and 089), and apmupgrade.xml, the table schema 038 (037's group repair) reads there.
# The build's ldlogon (010's agent templates, ntstacfg.ini and cba8inst.in_) becomes the site's ldlogon, where
# createclientconfiguration.exe (013's AgentConfig Update) reads them.
declare -A applications
# IIS matches paths in any letter case (005 and 019 call /cyvivia/Mobility/...): nginx hands a web
# app's path, in whatever case it comes, on to the app under its own spelling.
mkdir -p "$HERE/run"
LOCATIONS="$HERE/run/web-apps.locations"
echo "# Made by web/start-web.sh: the web apps' paths in any letter case." > "$LOCATIONS"
for entry in "${WEB_APPS[@]}"; do
    read -r vpath parts site probe port <<< "$entry"
    port="${port:-$FCGI_PORT}"
    dest="$RUN/sites/$site"
    rm -rf "$dest"
    mkdir -p "$dest/bin"
    IFS=',' read -r -a folders <<< "$parts"
    main="$ROOT/${folders[0]}"
    if ! ls "$main"/bin/Debug/*.dll >/dev/null 2>&1; then
        for proj in "$main"/*.csproj; do dotnet build -nologo -v q "$proj" >/dev/null; done
    fi
    for folder in "${folders[@]}"; do
        (cd "$ROOT/$folder" && find . \( -path ./bin -o -path ./obj \) -prune -o -type f -iregex "$MARKUP" -print0 \
            | xargs -0 -r cp --parents -t "$dest")
    done
    cp "$main"/bin/Debug/*.dll "$dest/bin/"
    cp "$main"/bin/Debug/*.dll.config "$dest/bin/" 2>/dev/null || true
    cp "$main"/bin/Debug/*.so "$dest/bin/" 2>/dev/null || true
    cp "$main"/bin/Debug/*.exe "$dest/bin/" 2>/dev/null || true
    for dll in "$dest"/bin/CyviVia.DataServices.*.dll "$dest"/bin/PanelManager.dll* "$dest"/bin/ServerConfigUI.dll "$dest"/bin/CyviVia.DirectoryService.Browse.dll "$main"/bin/Debug/createclientconfiguration.exe* "$main"/bin/Debug/apmupgrade.xml; do
        [ -f "$dll" ] && cp "$dll" "$dest/"
    done
    [ ! -f "$dest/bin/directorymanager.Business.dll" ] || cp "$dest/bin/directorymanager.Business.dll" "$dest/"
    [ ! -d "$main/bin/Debug/ldlogon" ] || cp -r "$main/bin/Debug/ldlogon" "$dest/"
    applications[$port]="${applications[$port]:+${applications[$port]},}$vpath:$dest/"
    pattern="$(printf '%s' "$vpath" | sed 's/[.]/\\./g')"
    cat >> "$LOCATIONS" <<LOCATION
location ~* ^$pattern(/|\$) {
    rewrite (?i)^$pattern(.*)\$ $vpath\$1 break;
    fastcgi_pass 127.0.0.1:$port;
    include /etc/nginx/fastcgi_params;
    fastcgi_param PATH_INFO "";
    fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
}
LOCATION
done

# The core's signing certificate (054's PolicyRequest signs its replies with it): made once, in
# the legacy PKCS#12 form that Mono reads, and named in the registry (SigningCertificates).
mkdir -p "$RUN/keys"
if [ ! -f "$RUN/keys/core.pfx" ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -subj "/CN=core signing" -days 3650 \
        -keyout "$RUN/keys/core.key" -out "$RUN/keys/core.crt" >/dev/null 2>&1
    openssl pkcs12 -export -legacy -passout pass: -inkey "$RUN/keys/core.key" -in "$RUN/keys/core.crt" \
        -out "$RUN/keys/core.pfx"
fi
. "$ROOT/db/set-reg.sh"
set_reg 'SOFTWARE\CyviVia\ManagementSuite\Setup' SigningCertificates string "$RUN/keys"

# 4. fastcgi-mono-server4 (Mono's ASP.NET) and nginx, each recording its process id.
# Mono's WinForms, which 091's DbConnection touches (its wait cursor), needs an X display: a
# private Xvfb when installed.
if command -v Xvfb >/dev/null 2>&1; then
    nohup Xvfb :18 -nolisten tcp > "$RUN/xvfb.log" 2>&1 < /dev/null &
    echo $! > "$RUN/xvfb.pid"
    export DISPLAY=:18
fi
# Native stand-ins (.so) that web apps map DLLs to are found in their sites' bin folders.
export LD_LIBRARY_PATH="$(ls -d "$RUN"/sites/*/bin | paste -sd:)${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
# Windows paths (backslashes) of the web apps map to files (MONO_IOMAP); event log entries go to
# Mono's local event log (/var/lib/mono/eventlog). The servers run in the root folder, as a Windows
# process's paths are whole from its drive: a path read from a "file:///" address without that prefix
# (013's GetAssemblyPath) is then the file's own.
# Mono's WCF host keeps pool threads blocked in each service's listener (about two a .svc): with the pool's
# minimum of one thread per CPU, a request can wait for the pool to grow (likely why a client.svc request
# once failed at the Windows authentication stand-in's 30 s LDAP timeout), where IIS's host blocks none.
export MONO_THREADS_PER_CPU=50
pushd / > /dev/null
for port in "${!applications[@]}"; do
    name=fastcgi; [ "$port" = "$FCGI_PORT" ] || name="fastcgi-$port"
    MONO_IOMAP=all MONO_EVENTLOG_TYPE=local nohup fastcgi-mono-server4 "/applications=${applications[$port]}" "/socket=tcp:127.0.0.1:$port" \
        > "$RUN/$name.log" 2>&1 < /dev/null &
    echo $! > "$RUN/$name.pid"
done
popd > /dev/null
# 037 signs its callers in against this file (web/nginx.conf); kept across restarts.
mkdir -p "$HERE/run" && touch "$HERE/run/mbsdk.htpasswd"
# A preferred server's share (web/nginx.conf), its sign-in file kept across restarts.
mkdir -p "$RUN/share" && touch "$HERE/run/share.htpasswd"
# The core's files folder, http://<core>/cyvivia/files/ (web/nginx.conf): the agent's runner that 038 makes
# a legacy policy's package of (037's group repair), not in the repo, as a placeholder.
mkdir -p "$RUN/files"
[ -f "$RUN/files/ldrunner.exe" ] || echo "Placeholder for the agent's ldrunner.exe (not in the repo)" > "$RUN/files/ldrunner.exe"
nginx -p "$RUN/" -c "$HERE/nginx.conf" -e "$RUN/nginx-error.log"

# 5. Wait until each web app answers (the first request compiles the site).
for entry in "${WEB_APPS[@]}"; do
    read -r vpath parts site probe port <<< "$entry"
    code=000
    for _ in $(seq 1 120); do
        code="$(curl -s -o /dev/null -w '%{http_code}' "$URL$vpath/$probe" || true)"
        [ "$code" = "200" ] && break
        sleep 1
    done
    if [ "$code" != "200" ]; then
        echo "web app $vpath did not answer (HTTP $code); see $RUN/fastcgi*.log" >&2
        exit 1
    fi
    echo "web app $vpath ready at $URL$vpath/"
done
