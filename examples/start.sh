#!/usr/bin/env bash
# Starts the game's time server stand-in (stubs/TimeServer) and the game with the host of
# examples/, which reads typed commands. The game reaches the time server as its HTTP proxy.
# TIME_SERVER=off starts the game without it (the game's "no connection" paths).
set -e
cd "$(dirname "$0")/.."
port=${TIME_SERVER_PORT:-8089}
dotnet build -v q -nologo stubs/TimeServer >/dev/null
dotnet build -v q -nologo examples >/dev/null
if [ "${TIME_SERVER:-on}" != off ]; then
  dotnet stubs/TimeServer/bin/Debug/net10.0/TimeServer.dll "$port" >/dev/null &
  server=$!
  trap 'kill $server 2>/dev/null' EXIT
  sleep 0.5
fi
export http_proxy=http://127.0.0.1:$port
dotnet examples/bin/Debug/net10.0/Host.dll "$@"
