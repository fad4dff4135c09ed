#!/usr/bin/env bash
# Builds the stand-in of McLibav.dll (see mclibav.c) next to this script; needs libavcodec-dev and libswscale-dev.
set -euo pipefail
cd "$(dirname "$0")"
gcc -O2 -Wall -shared -fPIC -o libMcLibav.so mclibav.c -lavcodec -lavutil -lswscale
