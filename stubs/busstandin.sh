#!/bin/bash
# Bus stand-in launcher, not part of ElreTra: builds the shim (busshim.c) when needed, prints the port
# and the environment the client needs, and starts the bus stand-in (busstandin.py) in the foreground,
# where "key ADDR REMOTE KEY [TOGGLE]" lines press a key on a remote.
#   bash stubs/busstandin.sh [PORT [CLIENT COMMAND...]]   a client command is started beside it, with that environment
#   bash stubs/busstandin.sh --build                      only builds the shim
set -e
here="$(cd "$(dirname "$0")" && pwd)"
if [ ! -f "$here/libbusshim.so" ] || [ "$here/busshim.c" -nt "$here/libbusshim.so" ]; then
    gcc -shared -fPIC -O2 -o "$here/libbusshim.so" "$here/busshim.c" -ldl
fi
[ "${1:-}" = "--build" ] && exit 0
port="${1:-/tmp/ttyBUS}"
export ELRETRA_BUS_STATE="${ELRETRA_BUS_STATE:-/tmp/elretra-bus.state}"
echo "port for the client: $port"
echo "client environment:  LD_PRELOAD=$here/libbusshim.so ELRETRA_BUS_STATE=$ELRETRA_BUS_STATE"
if [ $# -gt 1 ]; then
    shift
    (sleep 1; LD_PRELOAD="$here/libbusshim.so" "$@" </dev/null) &
fi
exec python3 "$here/busstandin.py" "$port"
