#!/usr/bin/env bash
# Starts the app from the built bundle under Mono, with the licence-server stand-in on 127.0.0.1
# reached through http_proxy; the stand-in stops when the app ends. Build first: dotnet build
here=$(cd "$(dirname "$0")" && pwd)
port=${LICENSE_SERVER_PORT:-18089}
mono "$here/stubs/LicenseServer/bin/Debug/net48/LicenseServer.exe" "$port" </dev/null &
server=$!
trap 'kill $server 2>/dev/null' EXIT
http_proxy="http://127.0.0.1:$port" mono "$here/TopScorePro/bin/TopScorePro.app/Contents/MonoBundle/TopScorePro.exe"
