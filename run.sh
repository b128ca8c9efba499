#!/bin/bash
# ./run.sh start: builds, then serves the DALMEVO stand-in and the site on http://127.0.0.1:8080/ until stopped.
# ./run.sh test: builds, starts both on an empty database, runs the tests, and stops what it started.
set -e
cd "$(dirname "$0")"
dotnet build stubs/Dalmevo -v q -nologo
dotnet build src -v q -nologo
if [ "$1" = test ]; then
    dotnet build tests -v q -nologo
    rm -f src/App_Data/SOLRELIN.db
fi
mkdir -p src/App_Data
trap 'kill $(jobs -p) 2>/dev/null' EXIT
dotnet stubs/Dalmevo/bin/Debug/net10.0/Dalmevo.dll stubs/Dalmevo/dalmevo.trig &
for i in $(seq 60); do curl -s -o /dev/null http://127.0.0.1:8097/patient && break; sleep 1; done
fastcgi-mono-server4 /applications=/:"$PWD/src/" /socket=tcp:127.0.0.1:9000 &
nginx -p "$PWD/" -c nginx.conf &
if [ "$1" != test ]; then
    wait
    exit
fi
for i in $(seq 120); do curl -sf -o /dev/null http://127.0.0.1:8080/RiskElements && break; sleep 1; done
mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe tests/bin/SOLRELIN.Tests.dll
