#!/usr/bin/env bash
# Starts the stand-in servers on 127.0.0.1 (match 3001, web 3080), then the example pointed at them.
# Commands are read from standard input (see README).
set -eu
cd "$(dirname "$0")"
dotnet build stubs/Servers -v q --nologo >/dev/null
dotnet build example -v q --nologo >/dev/null
dotnet stubs/Servers/bin/Debug/net10.0/Servers.dll ${SERVERS_ARGS:-} >/tmp/shogi-servers.log 2>&1 &
servers=$!
trap 'kill $servers 2>/dev/null' EXIT
sleep 1
dotnet example/bin/Debug/net10.0/Example.dll --local "$@"
