#!/usr/bin/env bash
# Builds the stand-in of Testff.dll, the gateway's FFmpeg wrapper (see testff.c), next to this script.
set -euo pipefail
cd "$(dirname "$0")"
gcc -O2 -Wall -shared -fPIC -o libtestff.so testff.c
