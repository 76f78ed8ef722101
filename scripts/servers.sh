#!/bin/bash
# Starts PostgreSQL, MariaDB and Firebird on 127.0.0.1 when they are not running (no systemd),
# and creates the test logins: monitor/monitor on each, with a database named monitor.
set -euo pipefail

# PostgreSQL (port 5432)
pg_lsclusters -h | grep -q '^15 main' || pg_createcluster 15 main >/dev/null
pg_ctlcluster 15 main status >/dev/null 2>&1 || pg_ctlcluster 15 main start
for i in $(seq 30); do pg_isready -q -h 127.0.0.1 -p 5432 && break; sleep 1; done
su postgres -c "psql -qtAc \"SELECT 1 FROM pg_roles WHERE rolname='monitor'\"" | grep -q 1 \
  || su postgres -c "psql -qc \"CREATE ROLE monitor LOGIN SUPERUSER PASSWORD 'monitor'\""
su postgres -c "psql -qtAc \"SELECT 1 FROM pg_database WHERE datname='monitor'\"" | grep -q 1 \
  || su postgres -c "createdb -O monitor monitor"

# MariaDB (port 3306)
mysqladmin ping --silent >/dev/null 2>&1 || service mariadb start >/dev/null
for i in $(seq 30); do mysqladmin ping --silent >/dev/null 2>&1 && break; sleep 1; done
mysql -u root -e "CREATE USER IF NOT EXISTS 'monitor'@'127.0.0.1' IDENTIFIED BY 'monitor';
  CREATE USER IF NOT EXISTS 'monitor'@'localhost' IDENTIFIED BY 'monitor';
  GRANT ALL PRIVILEGES ON *.* TO 'monitor'@'127.0.0.1'; GRANT ALL PRIVILEGES ON *.* TO 'monitor'@'localhost';
  CREATE DATABASE IF NOT EXISTS monitor;"

# Firebird 3.0 (port 3050)
(exec 3<>/dev/tcp/127.0.0.1/3050) 2>/dev/null || service firebird3.0 start >/dev/null
for i in $(seq 30); do (exec 3<>/dev/tcp/127.0.0.1/3050) 2>/dev/null && break; sleep 1; done
. /etc/firebird/3.0/SYSDBA.password
FDB=/var/lib/firebird/3.0/data/monitor.fdb
[ -f "$FDB" ] || echo "CREATE DATABASE '127.0.0.1:$FDB' USER 'SYSDBA' PASSWORD '$ISC_PASSWORD' DEFAULT CHARACTER SET UTF8;" | isql-fb -q
echo "CREATE OR ALTER USER MONITOR PASSWORD 'monitor'; COMMIT;" | isql-fb -q -u SYSDBA -p "$ISC_PASSWORD" "127.0.0.1:$FDB"
