#!/usr/bin/env bash
# Starts the stand-in hub (stubs/AshHub) on one end of a pty pair made by socat, and prints
# the other end (the port for the tool or the tests), the two process ids (to stop them) and
# the hub's log file.
#   stubs/start-hub.sh [hub.ini] [key=value ...]
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
[ -f "$here/ptyshim.so" ] || gcc -shared -fPIC -o "$here/ptyshim.so" "$here/ptyshim.c" -ldl
exe=$here/AshHub/bin/Debug/net48/AshHub.exe
[ -f "$exe" ] || dotnet build "$here/AshHub/AshHub.csproj" >/dev/null
dir=$(mktemp -d /tmp/ashhub.XXXXXX)
socat pty,raw,echo=0,link="$dir/hub" pty,raw,echo=0,link="$dir/app" >"$dir/socat.log" 2>&1 &
socat_pid=$!
for _ in $(seq 50); do [ -e "$dir/hub" ] && [ -e "$dir/app" ] && break; sleep 0.1; done
LD_PRELOAD="$here/ptyshim.so" mono "$exe" "$(readlink -f "$dir/hub")" "$@" >"$dir/hub.log" 2>&1 &
hub_pid=$!
for _ in $(seq 100); do grep -q listening "$dir/hub.log" 2>/dev/null && break; kill -0 $hub_pid 2>/dev/null || break; sleep 0.1; done
grep -q listening "$dir/hub.log" || { cat "$dir/hub.log" >&2; kill $socat_pid; exit 1; }
readlink -f "$dir/app"
echo "$socat_pid $hub_pid"
echo "$dir/hub.log"
