#!/usr/bin/env bash
# Runs example/alert.csx against the service that ./start-service.sh started.
set -euo pipefail
cd "$(dirname "$0")/.."
bin=001_CylerioASEService/bin/Debug/net48
csharp -r:System.Xml.dll $(for dll in $bin/Cylerio.*.dll $bin/Newtonsoft.Json.dll; do printf -- '-r:%s ' "$dll"; done) example/alert.csx
