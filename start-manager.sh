#!/usr/bin/env bash
# Builds the manager, starts MariaDB as start-service.sh does (the database of the service's
# config.xml) and runs ASEManager.exe under mono, under xvfb-run when no display is set.
set -euo pipefail
cd "$(dirname "$0")"

packages=()
command -v mono >/dev/null || packages+=(mono-complete)
command -v xvfb-run >/dev/null || packages+=(xvfb)
if [ ${#packages[@]} -gt 0 ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${packages[@]}" >/dev/null
fi
ASE_DB_NAME=ase ASE_DB_USER=ase ASE_DB_PASSWORD=ase ./start-mariadb.sh
dotnet build Cylerio.ASE.Manager/ASEManager.csproj -nologo -v quiet

cd Cylerio.ASE.Manager/bin/Debug/net48
if [ -n "${DISPLAY:-}" ]; then
    exec mono ASEManager.exe "$@"
fi
exec xvfb-run -a mono ASEManager.exe "$@"
