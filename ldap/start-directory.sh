#!/bin/bash
# Starts the LDAP directory server the suite's directory code uses: Debian's slapd on
# 127.0.0.1:389 (and the local ldapi socket), base dc=suite,dc=test, administrator
# cn=admin,dc=suite,dc=test, with the account schema of ldap/schema.ldif and ldap/partitions.ldif
# and the users, groups, computers and the domain's cross-reference of ldap/directory.ldif.
# Installs slapd and ldap-utils (preseeded, no prompts) when missing. No systemd: slapd is
# started directly. Idempotent: run it before any program or test that uses the directory; a
# second run leaves a running server and its data as they are.
# It also registers the directory in the suite's database, as the console's directory list stores it:
# run db/start-database.sh first.
# Settings (environment, optional): SUITE_LDAP_PASSWORD (administrator password); SUITE_DB_NAME,
# SUITE_DB_USER, SUITE_DB_PASSWORD as for db/start-database.sh.
set -euo pipefail
# The servers started here keep none of the caller's descriptors: a lock that flock(1) holds for
# the caller would otherwise stay held for as long as they run.
for fd in /proc/$$/fd/*; do fd="${fd##*/}"; [ "$fd" -gt 2 ] && [ "$fd" -lt 255 ] && eval "exec $fd>&-" || true; done

HERE="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
DOMAIN="suite.test"
BASE="dc=suite,dc=test"
ADMIN="cn=admin,$BASE"
PASSWORD="${SUITE_LDAP_PASSWORD:-DirAdmin1}"
URL="ldap://127.0.0.1:389"

preseed() {
    debconf-set-selections <<EOF
slapd slapd/no_configuration boolean false
slapd slapd/domain string $DOMAIN
slapd shared/organization string Suite
slapd slapd/password1 password $PASSWORD
slapd slapd/password2 password $PASSWORD
slapd slapd/purge_database boolean true
slapd slapd/move_old_database boolean true
EOF
}
answering() { ldapsearch -x -H "$URL" -b "" -s base -LLL namingContexts 2>/dev/null; }
stop_slapd() {
    local pid
    for pid in $(pidof slapd || true); do kill "$pid"; done
    for _ in $(seq 1 20); do pidof slapd >/dev/null || return 0; sleep 0.5; done
}

# 1. slapd and the command-line tools from Debian, configured for our base.
export DEBIAN_FRONTEND=noninteractive
if ! command -v slapd >/dev/null 2>&1 && [ ! -x /usr/sbin/slapd ] || ! command -v ldapadd >/dev/null 2>&1; then
    preseed
    apt-get install -y -q slapd ldap-utils >/dev/null 2>&1 \
        || { apt-get update -q >/dev/null && apt-get install -y -q slapd ldap-utils >/dev/null; }
fi

# 2. A server configured for another base (an earlier install) is set up again for ours.
if ! grep -rqs "olcSuffix: $BASE" /etc/ldap/slapd.d/; then
    stop_slapd
    preseed
    dpkg-reconfigure -f noninteractive slapd >/dev/null 2>&1
fi

# 3. Start slapd on 127.0.0.1 unless it already answers there.
if ! answering | grep -qi "$BASE"; then
    stop_slapd
    mkdir -p /var/run/slapd && chown openldap:openldap /var/run/slapd
    /usr/sbin/slapd -h "$URL/ ldapi:///" -u openldap -g openldap -F /etc/ldap/slapd.d
    for _ in $(seq 1 30); do answering | grep -qi "$BASE" && break; sleep 0.5; done
    answering | grep -qi "$BASE" || { echo "slapd did not start" >&2; exit 1; }
fi

# 4. The account schema (cn=config, through the local socket as root).
if ! ldapsearch -Q -Y EXTERNAL -H ldapi:/// -b cn=schema,cn=config -LLL "(cn={*}accounts)" dn 2>/dev/null | grep -q accounts; then
    ldapadd -Q -Y EXTERNAL -H ldapi:/// -f "$HERE/schema.ldif" >/dev/null
fi

# 4b. The partitions schema of ldap/partitions.ldif, and the root entry's name of the configuration
#     partition (configurationNamingContext, as Active Directory's root entry gives it).
if ! ldapsearch -Q -Y EXTERNAL -H ldapi:/// -b cn=schema,cn=config -LLL "(cn={*}partitions)" dn 2>/dev/null | grep -q partitions; then
    ldapadd -Q -Y EXTERNAL -H ldapi:/// -f "$HERE/partitions.ldif" >/dev/null
fi
printf 'dn:\nconfigurationNamingContext: cn=Configuration,%s\n' "$BASE" > /etc/ldap/suite-rootdse.ldif
if ! ldapsearch -Q -Y EXTERNAL -H ldapi:/// -b cn=config -s base -LLL olcRootDSE 2>/dev/null | grep -q olcRootDSE; then
    ldapmodify -Q -Y EXTERNAL -H ldapi:/// >/dev/null <<EOF
dn: cn=config
changetype: modify
add: olcRootDSE
olcRootDSE: /etc/ldap/suite-rootdse.ldif
EOF
fi

# 5. The administrator password, then the directory's entries (those present are kept).
ldapmodify -Q -Y EXTERNAL -H ldapi:/// >/dev/null <<EOF
dn: olcDatabase={1}mdb,cn=config
changetype: modify
replace: olcRootPW
olcRootPW: $(slappasswd -s "$PASSWORD")
EOF
rc=0
ldapadd -c -x -H "$URL" -D "$ADMIN" -w "$PASSWORD" -f "$HERE/directory.ldif" >/dev/null 2>&1 || rc=$?
[ "$rc" = 0 ] || [ "$rc" = 68 ] || { echo "loading directory.ldif failed (ldapadd rc=$rc)" >&2; exit 1; }

# 6. The directory in the suite's database (APM_LDAP_SERVER), as 061's DirectoryManager.AddLDAPServer stores it:
#    by its domain name, with the administrator and the password encrypted as the directory-manager API
#    (stubs/DRMANAPILib) does. The parts that use the directory (057's catalogues, 095's policies, 088's groups, 061, 016)
#    read it from there.
REGISTERED="LDAP://$DOMAIN"
ENCRYPTED="$(PASSWORD="$PASSWORD" perl -MMIME::Base64 -e 'my @k = unpack("C*", "drman-api/password");
    my @d = unpack("C*", $ENV{PASSWORD}); print encode_base64(pack("C*", map { $d[$_] ^ (($k[$_ % @k] + $_) & 0xff) } 0..$#d), "")')"
DB_PORT="$(pg_lsclusters -h 2>/dev/null | awk '$1=="15" && $2=="main" {print $3}')"
PGPASSWORD="${SUITE_DB_PASSWORD:-cyvivia}" psql -h 127.0.0.1 -p "${DB_PORT:-5432}" -U "${SUITE_DB_USER:-cyvivia}" \
    -d "${SUITE_DB_NAME:-cyvivia}" -v ON_ERROR_STOP=1 -q -v url="$REGISTERED" -v admin="$ADMIN" -v password="$ENCRYPTED" <<'SQL' \
    || { echo "registering the directory failed: run db/start-database.sh first" >&2; exit 1; }
UPDATE apm_ldap_server SET ldap_security = 1, ldap_username = :'admin', ldap_password = :'password' WHERE ldap_server_url = :'url';
INSERT INTO apm_ldap_server (ldap_server_url, ldap_security, ldap_username, ldap_password)
    SELECT :'url', 1, :'admin', :'password' WHERE NOT EXISTS (SELECT 1 FROM apm_ldap_server WHERE ldap_server_url = :'url');
SQL

echo "directory $BASE on $URL ready; administrator $ADMIN; registered as $REGISTERED"
