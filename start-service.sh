#!/usr/bin/env bash
# Builds the service, starts MariaDB (with the database and user of its config.xml), RabbitMQ and the stand-ins
# of the outside services on 127.0.0.1 (see README), and runs ASEService.exe under mono-service in the
# foreground; SIGTERM stops it through OnStop.
set -euo pipefail
cd "$(dirname "$0")"

packages=()
command -v mono-service >/dev/null || packages+=(mono-complete)
/usr/bin/python3 -c "import aiosmtpd" 2>/dev/null || packages+=(python3-aiosmtpd)
if [ ${#packages[@]} -gt 0 ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${packages[@]}" >/dev/null
fi
ASE_DB_NAME=ase ASE_DB_USER=ase ASE_DB_PASSWORD=ase ./start-mariadb.sh
./start-rabbitmq.sh
dotnet build Cylerio.ASE.Service/ASEService.csproj -nologo -v quiet

service_dir="$PWD/Cylerio.ASE.Service/bin/Debug/net48"
received="$service_dir/received"
mkdir -p "$received"
/usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 -c aiosmtpd.handlers.Mailbox "$received/mail" &
python3 stubs/sms-gateway/sms_gateway.py 8091 "$received/sms.jsonl" &
python3 stubs/fcm/fcm_server.py 8092 "$received/fcm.jsonl" &
python3 stubs/social/social_server.py 8093 "$received/social.jsonl" &
trap 'kill $(jobs -p) 2>/dev/null' EXIT
export FCM_BASE_URL=http://127.0.0.1:8092 TWITTER_API_URL=http://127.0.0.1:8093 FACEBOOK_GRAPH_URL=http://127.0.0.1:8093
export APNS_STANDIN_LOG="$received/apns.jsonl"

cd "$service_dir"
mono-service --no-daemon -l:"$service_dir/ASEService.lock" "$service_dir/ASEService.exe" &
wait $!
