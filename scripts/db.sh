#!/usr/bin/env bash
# The data stand-in: a PostgreSQL 15 cluster of the project's own, on 127.0.0.1, with the SQL Server functions
# (stubs/db/sqlserver_functions.sql), the schema (db/schema.sql), the page texts (db/resources.sql) and the other data files of db/ loaded.
#   bash scripts/db.sh start   create (first time) and start it, load both scripts (idempotent)
#   bash scripts/db.sh stop    stop it
# Settings: UFIDAT_DB_DIR (cluster folder, default /tmp/ufidat-pg), UFIDAT_DB_PORT (default 5433),
# UFIDAT_DB_NAME (default ufidat). The programs connect with the same settings (or UFIDAT_DB, a whole
# Npgsql connection string).
set -euo pipefail
cd "$(dirname "$0")/.."
DIR=${UFIDAT_DB_DIR:-/tmp/ufidat-pg}
PORT=${UFIDAT_DB_PORT:-5433}
NAME=${UFIDAT_DB_NAME:-ufidat}
BIN=${UFIDAT_PG_BIN:-$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -1)}
# postgres won't run as root: the cluster belongs to the user postgres (made by Debian's postgresql package)
as_pg() { if [ "$(id -u)" = 0 ]; then (cd / && runuser -u postgres -- "$@"); else "$@"; fi; }
export PGOPTIONS="-c client_min_messages=warning"
PSQL=(psql -h 127.0.0.1 -p "$PORT" -U postgres -X -q -v ON_ERROR_STOP=1)

case "${1:-}" in
start)
  if [ ! -f "$DIR/PG_VERSION" ]; then
    mkdir -p "$DIR"
    [ "$(id -u)" = 0 ] && chown postgres "$DIR"
    as_pg "$BIN/initdb" -D "$DIR" -U postgres -A trust -E UTF8 --locale=C.UTF-8 >/dev/null
  fi
  if ! as_pg "$BIN/pg_ctl" -D "$DIR" status >/dev/null 2>&1; then
    # what a server killed before could leave (its pid may live on as a zombie and block the start)
    rm -f "$DIR/postmaster.pid" "$DIR"/.s.PGSQL.*
    as_pg "$BIN/pg_ctl" -D "$DIR" -w -l "$DIR/server.log" \
      -o "-c listen_addresses=127.0.0.1 -p $PORT -c unix_socket_directories=$DIR" start >/dev/null
  fi
  if [ -z "$("${PSQL[@]}" -d postgres -tAc "select 1 from pg_database where datname='$NAME'")" ]; then
    "${PSQL[@]}" -d postgres -c "create database \"$NAME\""
  fi
  "${PSQL[@]}" -d "$NAME" -f stubs/db/sqlserver_functions.sql -f db/schema.sql -f db/resources.sql -f db/ide.sql -f db/retail.sql -f db/formula.sql -f db/pages.sql -f db/lists.sql \
    $(for f in db/reports-*.sql; do [ -f "$f" ] && echo "-f $f"; done)
  echo "PostgreSQL on 127.0.0.1:$PORT, database $NAME"
  ;;
stop)
  if [ -f "$DIR/PG_VERSION" ] && as_pg "$BIN/pg_ctl" -D "$DIR" status >/dev/null 2>&1; then
    as_pg "$BIN/pg_ctl" -D "$DIR" -w stop -m fast >/dev/null
  fi
  ;;
*)
  echo "usage: $0 start|stop" >&2; exit 2 ;;
esac
