#!/usr/bin/env bash
# Builds the stand-in of the native face engine ThreeDiVi.Invoke.dll (see threedivi.c) next to this script.
set -euo pipefail
cd "$(dirname "$0")"
gcc -O2 -Wall -shared -fPIC -o libThreeDiViInvoke.so threedivi.c -lm
