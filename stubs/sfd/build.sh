#!/usr/bin/env bash
# Builds the stand-in of sfd64.dll (see sfd.c) next to this script.
set -euo pipefail
cd "$(dirname "$0")"
gcc -O2 -Wall -shared -fPIC -o libsfd64.so sfd.c
