#!/usr/bin/env bash
# Builds the stand-ins of ippSpeechDecoder.dll, ippMP3Decoder.dll and ippAACDecoder.dll (see ippaudio.c) next to this script; needs libavcodec-dev.
set -euo pipefail
cd "$(dirname "$0")"
gcc -O2 -Wall -shared -fPIC -DSPEECH -o libippSpeechDecoder.so ippaudio.c -lavcodec -lavutil
gcc -O2 -Wall -shared -fPIC -DMP3 -o libippMP3Decoder.so ippaudio.c -lavcodec -lavutil
gcc -O2 -Wall -shared -fPIC -DAAC -o libippAACDecoder.so ippaudio.c -lavcodec -lavutil
