#!/usr/bin/env bash
# Installs what the build and the tests need, builds BackEnd.sln and runs the tests.
set -euo pipefail
cd "$(dirname "$0")"

packages=()
command -v mono >/dev/null || packages+=(mono-complete)
command -v xvfb-run >/dev/null || packages+=(xvfb)
/usr/bin/python3 -c "import aiosmtpd" 2>/dev/null || packages+=(python3-aiosmtpd)
if [ ${#packages[@]} -gt 0 ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${packages[@]}" >/dev/null
fi

./start-mariadb.sh
./start-rabbitmq.sh

dotnet build BackEnd.sln -nologo -v quiet
# The WinForms tests need a display: Xvfb gives one.
xvfb-run -a dotnet test BackEnd.sln --no-build -nologo
