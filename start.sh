#!/usr/bin/env bash
# The start: the game server stand-in (stubs/GameServer) on http://127.0.0.1:PORT/ (12000, or the
# first argument; a second gives its PvP season's length in seconds), then the game (src) with
# GAME_SERVER_URL pointing at it, reading shell commands from standard input. A stand-in this script
# started ends with the game; one already running on the port is used as it is (it keeps its users
# while it runs).
set -e
DIR="$(cd "$(dirname "$0")" && pwd)"
PORT="${1:-12000}"
build() { local out; out=$(dotnet build "$1" -nologo -v q 2>&1) || { echo "$out" >&2; exit 1; }; }
build "$DIR/stubs/GameServer/GameServer.csproj"
build "$DIR/src/Game.csproj"
if ! (echo > "/dev/tcp/127.0.0.1/$PORT") 2>/dev/null; then
    dotnet "$DIR/stubs/GameServer/bin/Debug/net10.0/GameServer.dll" "$PORT" ${2:+"$2"} >&2 &
    SERVER=$!
    trap 'kill $SERVER 2>/dev/null' EXIT
    until (echo > "/dev/tcp/127.0.0.1/$PORT") 2>/dev/null; do kill -0 $SERVER; sleep 0.1; done
fi
GAME_SERVER_URL="http://127.0.0.1:$PORT" dotnet "$DIR/src/bin/Debug/net10.0/Game.dll"
