#!/usr/bin/env bash
# Serves a built web root through fastcgi-mono-server4 behind nginx until stopped.
# Usage: host/serve.sh [web root, default src] [port, default 8080]
set -eu
here=$(cd "$(dirname "$0")" && pwd)
root=$(cd "${1:-$here/../src}" && pwd)
port=${2:-8080}
fcgi=$(python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
prefix=$(mktemp -d)
chmod 755 "$prefix"
sed -e "s|@PREFIX@|$prefix|g" -e "s|@ROOT@|$root|g" -e "s|@PORT@|$port|g" -e "s|@FCGI@|$fcgi|g" "$here/nginx.conf.in" > "$prefix/nginx.conf"
export MONO_IOMAP=all
fastcgi-mono-server4 /applications=/:"$root" /socket=tcp:127.0.0.1:"$fcgi" &
mono_pid=$!
trap 'kill $mono_pid 2>/dev/null; rm -rf "$prefix"' EXIT
trap 'exit 0' INT TERM
echo "serving $root on http://127.0.0.1:$port/"
nginx -p "$prefix" -c "$prefix/nginx.conf" &
wait $!
