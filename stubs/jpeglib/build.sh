#!/usr/bin/env bash
# Builds the stand-in of jpeglib.dll (see jpeglib.c) next to this script; needs libjpeg62-turbo-dev.
set -euo pipefail
cd "$(dirname "$0")"
gcc -O2 -Wall -shared -fPIC -o libjpeglib.so jpeglib.c -ljpeg -lpthread
