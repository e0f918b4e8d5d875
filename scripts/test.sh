#!/bin/sh
# The README's first command: sets up the machine (scripts/setup.sh), builds and runs the tests.
set -e
ROOT=$(cd "$(dirname "$0")/.." && pwd)
cd "$ROOT"
scripts/setup.sh
dotnet build Brivaria_certificate.sln
. scripts/env.sh

# The stand-in services the tests talk to (stubs/, addresses in src/app.config), stopped on exit
PIDS=
trap 'kill $PIDS 2>/dev/null || true' EXIT
# central office
mono stubs/central-office/bin/Debug/net48/CentralOffice.exe src/app.config stubs/central-office & PIDS="$PIDS $!"
# SIM
mono stubs/sim/bin/Debug/net48/Sim.exe src/app.config stubs/sim & PIDS="$PIDS $!"

xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/bin/Debug/net48/Brivaria_certificate.Tests.dll -xml tests/bin/results.xml
# The plain closing line: N passed, N failed
python3 -c "import sys, xml.etree.ElementTree as E; a = E.parse(sys.argv[1]).find('assembly'); print(a.get('passed') + ' passed, ' + a.get('failed') + ' failed')" tests/bin/results.xml
