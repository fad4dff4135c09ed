#!/usr/bin/env bash
# Builds the stand-in of Bricks.Invokators64.dll (see bricks.c) next to this script.
set -euo pipefail
cd "$(dirname "$0")"
gcc -O2 -Wall -shared -fPIC -o libBricksInvokators64.so bricks.c -lm
