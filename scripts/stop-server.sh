#!/bin/bash
# Stops the server started by start-server.sh.
cd "$(dirname "$0")/../bin"
[ -f Servidor.pid ] && kill $(cat Servidor.pid) 2>/dev/null; rm -f Servidor.pid
