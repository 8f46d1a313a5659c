#!/usr/bin/env bash
# Starts the stand-in servers on this machine only, in the background:
#   servers/ (ASP.NET Core): licence (always refuses), product info, feedback and promo services,
#   HTTPS on 127.0.0.1/::1 port 443.
#   sio-servers/ (node, socket.io): the unattended-access relay on 127.0.0.1:3000 (RELAY_PORT) and the
#   managed-system backend (MBS) on 127.0.0.1:3001 (MBS_PORT).
# The host names that the code names in its source are pointed at 127.0.0.1 in /etc/hosts, and the
# certificate made here is added to the system's trusted certificates. Needs root.
#   bash stubs/start-servers.sh        start (and install what is missing)
#   bash stubs/start-servers.sh stop   stop what it started
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
run=/tmp/galrolio-stubs
hosts="www.vendor.example licensing.vendor.example"

stop() {
    for pidfile in "$run/servers.pid" "$run/relay.pid" "$run/mbs.pid"; do
        if [ -f "$pidfile" ]; then
            kill "$(cat "$pidfile")" 2>/dev/null || true
            rm -f "$pidfile"
        fi
    done
}

if [ "${1:-}" = "stop" ]; then stop; exit 0; fi
stop
mkdir -p "$run"

missing=""
command -v openssl >/dev/null || missing="$missing openssl"
command -v update-ca-certificates >/dev/null || missing="$missing ca-certificates"
command -v npm >/dev/null || missing="$missing nodejs npm"
if [ -n "$missing" ]; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing >/dev/null
fi

# Test certificate for the host names, trusted system-wide.
if [ ! -f "$run/cert.pem" ]; then
    san="DNS:localhost,$(printf 'DNS:%s,' $hosts)IP:127.0.0.1"
    openssl req -x509 -newkey rsa:2048 -nodes -days 30 -subj "/CN=galrolio stand-ins" \
        -addext "subjectAltName=${san}" -keyout "$run/key.pem" -out "$run/cert.pem" 2>/dev/null
fi
if ! cmp -s "$run/cert.pem" /usr/local/share/ca-certificates/galrolio-stubs.crt; then
    cp "$run/cert.pem" /usr/local/share/ca-certificates/galrolio-stubs.crt
    update-ca-certificates >/dev/null 2>&1
fi

for h in $hosts; do
    grep -qE "^127\.0\.0\.1[[:space:]].*\b$h\b" /etc/hosts || echo "127.0.0.1 $h" >> /etc/hosts
done

dotnet build "$here/servers/StubServers.csproj" -nologo -v quiet -o "$run/servers" >/dev/null
rm -rf "$run/received" && mkdir -p "$run/received"
STUB_CERT="$run/cert.pem" STUB_KEY="$run/key.pem" RECEIVED_DIR="$run/received" \
    nohup dotnet "$run/servers/StubServers.dll" >"$run/servers.log" 2>&1 &
echo $! > "$run/servers.pid"

# The relay and MBS stand-ins (socket.io 4, which still speaks the service's engine.io v3).
[ -d "$here/sio-servers/node_modules" ] || npm ci --prefix "$here/sio-servers" --no-audit --no-fund >/dev/null
nohup node "$here/sio-servers/relay.js" "${RELAY_PORT:-3000}" >"$run/relay.log" 2>&1 &
echo $! > "$run/relay.pid"
MBS_ACCOUNTS="$here/sio-servers/data/accounts.json" MBS_SETTINGS="$here/sio-servers/data/settings.json" \
    nohup node "$here/sio-servers/mbs.js" "${MBS_PORT:-3001}" >"$run/mbs.log" 2>&1 &
echo $! > "$run/mbs.pid"

up() { (exec 3<>/dev/tcp/127.0.0.1/"$1") 2>/dev/null; }
for _ in $(seq 1 60); do
    if up 443 && up "${RELAY_PORT:-3000}" && up "${MBS_PORT:-3001}"; then
        echo "stand-in servers up (https://www.vendor.example, https://licensing.vendor.example; reports in $run/received;" \
             "relay on 127.0.0.1:${RELAY_PORT:-3000}, MBS on 127.0.0.1:${MBS_PORT:-3001})"
        exit 0
    fi
    sleep 0.5
done
echo "stand-in servers did not start; see $run/servers.log, relay.log, mbs.log" >&2
exit 1
