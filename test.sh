#!/usr/bin/env bash
# Builds and runs the tests against a SQL Server stand-in on 127.0.0.1:1434 with a fresh database.
set -e
cd "$(dirname "$0")"
dotnet build stubs/SqlServer -nologo -v q
mkdir -p run
rm -f run/test.db
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll 1434 run/test.db src/WebBraranexPacking/App_Data/schema.sql > run/test-standin.log 2>&1 &
standin=$!
trap 'kill $standin' EXIT
for i in $(seq 60); do (echo > /dev/tcp/127.0.0.1/1434) 2>/dev/null && break; sleep 1; done
dotnet test tests/WebBraranexPacking.Tests
