#!/bin/bash
# Makes the certificates for the APNs stand-in and its clients in the folder given (default: run/
# beside this script): a test CA (trusted in Mono's machine stores), the stand-in's server
# certificate for localhost (server.pfx, password "apns"), and the push client certificate with
# its key in Mono's machine store LocalMachine\My, whose thumbprint goes to client.thumbprint
# (044's APNSAuthCertThumbPrint). PKCS#12 files use the older ciphers that Mono reads. Idempotent:
# existing certificates are kept.
set -euo pipefail
DIR="${1:-$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)/run}"
. "$(dirname "${BASH_SOURCE[0]}")/../../mobility/short-key-part.sh"
mkdir -p "$DIR" && cd "$DIR"
if [ ! -f client.thumbprint ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=APNs stand-in CA" -keyout ca.key -out ca.crt 2>/dev/null
    openssl req -newkey rsa:2048 -nodes -subj "/CN=localhost" -keyout server.key -out server.csr 2>/dev/null
    printf 'subjectAltName=DNS:localhost,IP:127.0.0.1\nextendedKeyUsage=serverAuth\n' > server.ext
    openssl x509 -req -in server.csr -CA ca.crt -CAkey ca.key -CAcreateserial -days 3650 -extfile server.ext -out server.crt 2>/dev/null
    openssl pkcs12 -export -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1 -in server.crt -inkey server.key -passout pass:apns -out server.pfx
    until openssl req -newkey rsa:2048 -nodes -subj "/CN=APNs push client" -keyout client.key -out client.csr 2>/dev/null \
        && ! short_key_part client.key; do :; done
    printf 'extendedKeyUsage=clientAuth\n' > client.ext
    openssl x509 -req -in client.csr -CA ca.crt -CAkey ca.key -CAcreateserial -days 3650 -extfile client.ext -out client.crt 2>/dev/null
    openssl pkcs12 -export -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1 -in client.crt -inkey client.key -passout pass:apns -out client.p12
    openssl x509 -in client.crt -noout -fingerprint -sha1 | sed 's/.*=//; s/://g' > client.thumbprint.new
fi
certmgr -add -c -m Trust ca.crt >/dev/null
# Mono's TLS (btls) reads trusted roots from the hashed store beside it.
cp ca.crt "/usr/share/.mono/new-certs/Trust/$(openssl x509 -hash -noout -in ca.crt).0"
certmgr -add -c -m -p apns My client.p12 >/dev/null
[ -f client.thumbprint.new ] && mv client.thumbprint.new client.thumbprint
cat client.thumbprint
