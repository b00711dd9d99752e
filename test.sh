#!/usr/bin/env bash
# Builds every part and runs the tests under Mono; ends with "N passed, N failed".
set -e
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build Backend.sln -nologo -v q
# The database stand-in for the tests: a fresh database on port 14330 (tests/Base.config).
db=$(mktemp -d)/test.db
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll 14330 "$db" db/schema.sql > /tmp/sqlserver-test.log 2>&1 &
sql_pid=$!
trap 'kill $sql_pid 2>/dev/null; ./start-site.sh stop 18080' EXIT
for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/14330) 2>/dev/null && break; sleep 0.2; done
# The site for the tests: a copy on port 18080 whose Base.config points at that database.
site=$(mktemp -d)/web
cp -r web "$site"
sed -i 's/127.0.0.1,1433"/127.0.0.1,14330"/' "$site/Base.config"
./start-site.sh "$site" 18080
# The SMG stand-in for the SGIP gateway tests; they type MO lines into its standard input ($SMG_INPUT).
export SMG_INPUT=$(mktemp -u)
mkfifo "$SMG_INPUT"
exec 7<>"$SMG_INPUT"
mono stubs/SMG/bin/Debug/net48/SMG.exe 18801 sgipsp sgippw 127.0.0.1:18802 smg smgpw <&7 > /tmp/smg-test.log 2>&1 &
smg_pid=$!
# The ISMG stand-in for the CMPP2 gateway tests ($ISMG_INPUT).
export ISMG_INPUT=$(mktemp -u)
mkfifo "$ISMG_INPUT"
exec 8<>"$ISMG_INPUT"
mono stubs/ISMG/bin/Debug/net48/ISMG.exe 17890 901234 cmppsecret <&8 > /tmp/ismg-test.log 2>&1 &
ismg_pid=$!
trap 'kill $sql_pid $smg_pid $ismg_pid 2>/dev/null; ./start-site.sh stop 18080' EXIT
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
set +e
(cd tests/bin/Debug/net48 && mono "$runner" Tests.dll -noshadow) | tee /tmp/xunit.out
rc=${PIPESTATUS[0]}
set -e
line=$(grep -E "Total: [0-9]+" /tmp/xunit.out | tail -1)
total=$(echo "$line" | sed -E 's/.*Total: ([0-9]+).*/\1/')
errors=$(echo "$line" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
failed=$(echo "$line" | sed -E 's/.*Failed: ([0-9]+).*/\1/')
skipped=$(echo "$line" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
echo "$((total - failed - skipped - errors)) passed, $((failed + errors)) failed"
exit $rc
