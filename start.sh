#!/usr/bin/env bash
# Starts the app here: builds, starts the server stand-in (stubs/AlbumServer) on loopback, and runs the
# player with http_proxy pointing at it. Standard input goes to the player, one command a line.
# Usage: ./start.sh [STATE_DIR]   (a new folder each run unless one is given; give the same folder
# again to start where the last run left off: the server's data in STATE_DIR/server, the app's in
# STATE_DIR/app)
set -e
cd "$(dirname "$0")"
state=${1:-$(mktemp -d)}
mkdir -p "$state/server" "$state/app"
dotnet build AlbumApp.slnx -nologo -v q >"$state/build.log" 2>&1 || { cat "$state/build.log"; exit 1; }
port=$(python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1",0)); print(s.getsockname()[1])')
env -u http_proxy -u HTTP_PROXY dotnet stubs/AlbumServer/bin/Debug/net10.0/AlbumServer.dll --port "$port" --data "$state/server" >"$state/server.log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null; wait $server 2>/dev/null' EXIT
for i in $(seq 100); do grep -q listening "$state/server.log" 2>/dev/null && break; sleep 0.1; done
echo "state: $state (server on 127.0.0.1:$port)"
http_proxy=http://127.0.0.1:$port HTTP_PROXY=http://127.0.0.1:$port no_proxy= NO_PROXY= \
  dotnet player/bin/Debug/net10.0/Player.dll --data "$state/app"
