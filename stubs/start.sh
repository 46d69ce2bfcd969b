#!/usr/bin/env bash
# Builds PrineTra and the stand-in gateway board, joins them with a pty pair (socat), and starts
# both: PrineTra in the background with its log in stubs/prinetra.log, the stand-in in the
# foreground, where its commands are typed. Usage: stubs/start.sh [node file]
set -e
here=$(cd "$(dirname "$0")" && pwd)
nodes=$(realpath "${1:-$here/GatewayStandIn/nodes.txt}")
dotnet build -nologo -v q "$here/../src/PrineTra/PrineTra.csproj" >/dev/null
dotnet build -nologo -v q "$here/GatewayStandIn/GatewayStandIn.csproj" >/dev/null
dir=$(mktemp -d)
socat pty,raw,echo=0,link="$dir/board" pty,raw,echo=0,link="$dir/program" &
socat_pid=$!
trap 'kill $socat_pid $app_pid 2>/dev/null; rm -rf "$dir"' EXIT
while [ ! -e "$dir/board" ] || [ ! -e "$dir/program" ]; do sleep 0.1; done
# PrineTra runs where the uploader finds firmware-nornetra/, and asks the board once it listens.
(cd "$here" && sleep 1 && exec mono ../src/PrineTra/bin/Debug/net48/PrineTra.exe "$dir/program" > "$here/prinetra.log" 2>&1) &
app_pid=$!
echo "PrineTra's log: $here/prinetra.log"
mono "$here/GatewayStandIn/bin/Debug/net48/GatewayStandIn.exe" "$dir/board" "$nodes"
