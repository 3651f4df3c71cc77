#!/usr/bin/env bash
# Starts the server stand-in on 127.0.0.1, then the app under the stand-in host (type `show`, `tap`, `type`, `back`, `quit`).
set -euo pipefail
cd "$(dirname "$0")"
url="${SERVER_URL:-http://127.0.0.1:5080}"
dotnet build stubs/Server/Server.csproj -v q -nologo -clp:ErrorsOnly
dotnet build stubs/Host/Host.csproj -v q -nologo -clp:ErrorsOnly
dotnet stubs/Server/bin/Debug/net10.0/Server.dll --urls "$url" --Logging:LogLevel:Default=Warning "$@" &
server=$!
trap 'kill $server' EXIT
# Waits until the server answers its config URL.
for _ in $(seq 100); do
    curl -sf -o /dev/null "$url/api/config.json" && break
    sleep 0.2
done
# libvlc reports on stderr that it has no display or sound here, many times a second while a clip plays.
dotnet stubs/Host/bin/Debug/net10.0/Host.dll --server "$url" 2>> "${TMPDIR:-/tmp}/expand-host.log"
