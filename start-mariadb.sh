#!/usr/bin/env bash
# Starts a local MariaDB server when none answers, then creates the database and its user when
# missing: ASE_DB_NAME, ASE_DB_USER and ASE_DB_PASSWORD (defaults ase_test, ase, ase).
set -euo pipefail

if ! command -v mariadbd >/dev/null; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server >/dev/null
fi

if ! mariadb-admin ping --silent >/dev/null 2>&1; then
    mkdir -p /run/mysqld
    chown mysql:mysql /run/mysqld
    (setsid mysqld_safe >/dev/null 2>&1 &)
    for _ in $(seq 1 60); do
        mariadb-admin ping --silent >/dev/null 2>&1 && break
        sleep 1
    done
fi

name="${ASE_DB_NAME:-ase_test}"
user="${ASE_DB_USER:-ase}"
password="${ASE_DB_PASSWORD:-ase}"
mariadb <<SQL
CREATE DATABASE IF NOT EXISTS \`$name\` CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS '$user'@'localhost' IDENTIFIED BY '$password';
CREATE USER IF NOT EXISTS '$user'@'127.0.0.1' IDENTIFIED BY '$password';
GRANT ALL ON \`$name\`.* TO '$user'@'localhost';
GRANT ALL ON \`$name\`.* TO '$user'@'127.0.0.1';
SQL
