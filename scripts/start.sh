#!/bin/sh
# The README's second command: brings Firebird up, builds when needed and starts the program.
set -e
ROOT=$(cd "$(dirname "$0")/.." && pwd)
cd "$ROOT"
scripts/setup.sh
EXE=src/bin/Debug/net48/Brivaria_certificate.exe
[ -f "$EXE" ] || dotnet build Brivaria_certificate.sln
. scripts/env.sh
if [ -z "$DISPLAY" ]; then exec xvfb-run -a mono "$EXE"; fi
exec mono "$EXE"
