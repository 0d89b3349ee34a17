#!/usr/bin/env bash
# Runs example/NAME.csx (alert or queue) with Mono's csharp against the service that
# ./start-service.sh started.
set -euo pipefail
cd "$(dirname "$0")/.."
bin=Cylerio.ASE.Service/bin/Debug/net48
csharp -r:System.Xml.dll $(for dll in $bin/Cylerio.*.dll $bin/Newtonsoft.Json.dll $bin/RabbitMQ.Client.dll; do printf -- '-r:%s ' "$dll"; done) "example/$1.csx"
