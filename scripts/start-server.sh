#!/bin/bash
# Starts the QUAVALIO server from bin/ (Mono, Windows-style paths mapped, the cmd.exe stand-in
# under stubs/windir) and waits until it listens on the port of Ejecutable/remoting.config.
cd "$(dirname "$0")/.."
ROOT=$PWD
mkdir -p Ejecutable/Tmp upload
PORT=$(grep -o 'port="[0-9]*"' Ejecutable/remoting.config | grep -o "[0-9]*")
cd bin
MONO_IOMAP=all windir="$ROOT/stubs/windir" nohup mono Servidor.exe > ../Ejecutable/Tmp/servidor.out 2>&1 &
echo $! > Servidor.pid
for i in $(seq 60); do
  (echo > /dev/tcp/127.0.0.1/$PORT) 2>/dev/null && { echo "server listening on 127.0.0.1:$PORT"; exit 0; }
  kill -0 $(cat Servidor.pid) 2>/dev/null || break
  sleep 1
done
cat ../Ejecutable/Tmp/servidor.out; exit 1
