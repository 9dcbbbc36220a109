#!/usr/bin/env bash
# Starts WebBraranexPacking: the SQL Server stand-in (127.0.0.1:1433, database run/standin.db),
# fastcgi-mono-server4 (127.0.0.1:9000) and nginx in front of it. Open http://127.0.0.1:8080/
set -e
cd "$(dirname "$0")"
dotnet build stubs/SqlServer -nologo -v q
dotnet build src/WebBraranexPacking -nologo -v q
mkdir -p run/tmp
trap 'kill $(jobs -p) 2>/dev/null' EXIT
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll 1433 run/standin.db src/WebBraranexPacking/App_Data/schema.sql &
fastcgi-mono-server4 /applications=/:"$PWD/src/WebBraranexPacking" /socket=tcp:127.0.0.1:9000 &
nginx -p "$PWD/" -c host/nginx.conf &
echo "WebBraranexPacking: http://127.0.0.1:8080/"
wait
