#!/usr/bin/env bash
# Builds the service, starts MariaDB (with the database and user of its config.xml) and runs
# ASEService.exe under mono-service in the foreground; SIGTERM stops it through OnStop.
set -euo pipefail
cd "$(dirname "$0")"

command -v mono-service >/dev/null || { apt-get update -qq; DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete >/dev/null; }
ASE_DB_NAME=ase ASE_DB_USER=ase ASE_DB_PASSWORD=ase ./start-mariadb.sh
dotnet build 001_CylerioASEService/ASEService.csproj -nologo -v quiet

service_dir="$PWD/001_CylerioASEService/bin/Debug/net48"
cd "$service_dir"
exec mono-service --no-daemon -l:"$service_dir/ASEService.lock" "$service_dir/ASEService.exe"
