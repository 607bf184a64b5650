#!/bin/bash
# Starts the cloud stand-in (server.py): its host names in /etc/hosts as 127.0.0.1, a certificate
# for them signed by a test CA of its own that Mono is told to trust, then the server in the
# background; waits until it answers. CLOUD_DOMAIN must match the HostName in App.config.
set -e
cd "$(dirname "$0")"
DOMAIN=${CLOUD_DOMAIN:-cloud.test}
PORT=${CLOUD_PORT:-8443}
CERTS=${CLOUD_CERTS:-/tmp/cloud-certs}
NAMES="graph.qq.com api.weibo.com"
for prefix in api apiuser apifile apifilefront apiacti apilog; do NAMES="$NAMES $prefix.$DOMAIN"; done

grep -q "# cloud stand-in" /etc/hosts || echo "127.0.0.1 $NAMES # cloud stand-in" >> /etc/hosts

if [ ! -f "$CERTS/server.crt" ]; then
    mkdir -p "$CERTS"
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=Cloud stand-in test CA" \
        -keyout "$CERTS/ca.key" -out "$CERTS/ca.crt" 2>/dev/null
    openssl req -newkey rsa:2048 -nodes -subj "/CN=api.$DOMAIN" \
        -keyout "$CERTS/server.key" -out "$CERTS/server.csr" 2>/dev/null
    printf "subjectAltName=%s\n" "$(printf 'DNS:%s,' $NAMES | sed 's/,$//')" > "$CERTS/san.ext"
    openssl x509 -req -in "$CERTS/server.csr" -CA "$CERTS/ca.crt" -CAkey "$CERTS/ca.key" -CAcreateserial \
        -days 3650 -extfile "$CERTS/san.ext" -out "$CERTS/server.crt" 2>/dev/null
fi
cert-sync --quiet "$CERTS/ca.crt"

mkdir -p /tmp/cloud-store
mcs -nologo -out:/tmp/cloud-store/ValviNoSetup.exe setup.cs
if [ -f /tmp/cloud-stand-in.pid ] && kill "$(cat /tmp/cloud-stand-in.pid)" 2>/dev/null; then sleep 1; fi
nohup /usr/bin/python3 server.py "$CERTS/server.crt" "$CERTS/server.key" "$PORT" > /tmp/cloud-stand-in.log 2>&1 &
echo $! > /tmp/cloud-stand-in.pid
for i in $(seq 50); do
    if (echo > /dev/tcp/127.0.0.1/$PORT) 2>/dev/null; then exit 0; fi
    sleep 0.2
done
echo "the cloud stand-in did not start; see /tmp/cloud-stand-in.log" >&2
exit 1
