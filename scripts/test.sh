#!/bin/bash
# Builds everything, starts the servers on 127.0.0.1 when they are not running (PostgreSQL,
# MariaDB, Firebird and the MongoDB stand-in), runs the tests under Xvfb and prints
# "N passed, N failed". Exits non-zero when a test fails.
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all

dotnet build tests/Monitoring.Tests/Monitoring.Tests.csproj -v q -nologo
dotnet build stubs/MongoServer/MongoServer.csproj -v q -nologo
bash scripts/servers.sh
trap 'kill ${xvfb:-} ${mongo:-} 2>/dev/null || true' EXIT
if ! (exec 3<>/dev/tcp/127.0.0.1/27017) 2>/dev/null; then
  mono stubs/MongoServer/bin/Debug/net48/MongoServer.exe 27017 >/tmp/mongo-standin.log 2>&1 &
  mongo=$!
  for i in $(seq 30); do (exec 3<>/dev/tcp/127.0.0.1/27017) 2>/dev/null && break; sleep 1; done
fi

packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: *//')
results=$(mktemp -d)/results.xml
status=0
display=$(for n in $(seq 90 120); do [ -e /tmp/.X$n-lock ] || { echo $n; break; }; done)
Xvfb ":$display" -screen 0 1280x800x24 -nolisten tcp >/tmp/xvfb-tests.log 2>&1 &
xvfb=$!
for i in $(seq 50); do [ -S "/tmp/.X11-unix/X$display" ] && break; sleep 0.2; done
DISPLAY=":$display" mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  tests/Monitoring.Tests/bin/Debug/net48/Monitoring.Tests.dll -xml "$results" || status=$?
python3 - "$results" <<'PY'
import sys, xml.etree.ElementTree as ET
tests = ET.parse(sys.argv[1]).getroot().iter("test")
results = [t.get("result") for t in tests]
print(f"{results.count('Pass')} passed, {results.count('Fail')} failed")
PY
exit $status
