#!/usr/bin/env bash
# Builds the Pelco-D keyboard stand-in (see pelcod_keyboard.c) next to this script.
set -euo pipefail
cd "$(dirname "$0")"
gcc -O2 -Wall -o pelcod-keyboard pelcod_keyboard.c
