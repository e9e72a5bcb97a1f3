#!/usr/bin/env bash
# Stand-in NCI ECR scale: a pseudo-terminal linked as COM<n> in the working directory, where
# scale.py answers each weight request. It first builds modemshim.so, which the program that
# opens the port must preload (LD_PRELOAD=.../modemshim.so), since a pseudo-terminal has no modem
# lines. Usage: scale.sh <n> <weight in kg>; with no arguments it only builds the shim.
set -e
here=$(cd "$(dirname "$0")" && pwd)
[ "$here/modemshim.so" -nt "$here/modemshim.c" ] || gcc -shared -fPIC -o "$here/modemshim.so" "$here/modemshim.c" -ldl
[ $# -eq 0 ] && exit 0
exec socat PTY,link="COM$1",raw,echo=0 EXEC:"python3 $here/scale.py $2"
