#!/bin/bash
# Stops the server started from this checkout's bin/ (by start-server.sh or by the tests).
cd "$(dirname "$0")/../bin" || exit 0
for p in $(pgrep -f "mono Servidor.exe"); do
  [ "$(readlink /proc/$p/cwd)" = "$PWD" ] && kill $p
done
rm -f Servidor.pid
sleep 1
