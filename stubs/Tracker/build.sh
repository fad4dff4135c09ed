#!/usr/bin/env bash
# Builds the stand-in of the native tracking engine Tracker64.dll (see tracker.c) next to this script.
set -euo pipefail
cd "$(dirname "$0")"
gcc -O2 -Wall -shared -fPIC -o libTracker64.so tracker.c -lm
