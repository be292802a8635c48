#!/usr/bin/env bash
# Prepares this machine to build, test and run the ticket box service: installs Mono and MariaDB
# where they are missing, starts MariaDB, creates the databases ticketbox (the program's) and
# ticketbox_test (the tests') with the user ticketbox/ticketbox, and loads src/schema.sql into both.
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || [ ! -x /usr/sbin/mariadbd ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete mariadb-server
fi
if ! mysqladmin ping >/dev/null 2>&1; then
  service mariadb start
fi
for db in ticketbox ticketbox_test; do
  mysql -e "CREATE DATABASE IF NOT EXISTS $db CHARACTER SET utf8mb4;
    CREATE USER IF NOT EXISTS 'ticketbox'@'localhost' IDENTIFIED BY 'ticketbox';
    CREATE USER IF NOT EXISTS 'ticketbox'@'127.0.0.1' IDENTIFIED BY 'ticketbox';
    GRANT ALL ON $db.* TO 'ticketbox'@'localhost';
    GRANT ALL ON $db.* TO 'ticketbox'@'127.0.0.1';"
  mysql "$db" < src/schema.sql
done
