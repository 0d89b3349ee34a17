#!/usr/bin/env bash
# Starts a local RabbitMQ broker (Debian's rabbitmq-server) when none answers; the queue settings
# of the service and the tests reach it on 127.0.0.1:5672 as guest/guest.
set -euo pipefail

if ! command -v rabbitmq-server >/dev/null; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq rabbitmq-server >/dev/null
fi

if ! rabbitmqctl -q status >/dev/null 2>&1; then
    (setsid rabbitmq-server >/dev/null 2>&1 &)
    for _ in $(seq 1 120); do
        rabbitmqctl -q await_startup >/dev/null 2>&1 && break
        sleep 1
    done
fi
