#!/bin/bash
# Starts the local PostgreSQL 15 cluster (127.0.0.1:5432, user postgres, password postgres) and
# creates the databases that conf.xml and the code name from the SQL files in Ejecutable/.
set -euo pipefail
cd "$(dirname "$0")/.."
pg_lsclusters -h | grep -q . || pg_createcluster 15 main
pg_ctlcluster 15 main start 2>/dev/null || true
for i in $(seq 30); do su postgres -c "psql -qAtc 'select 1'" >/dev/null 2>&1 && break; sleep 1; done
su postgres -c "psql -qc \"alter user postgres password 'postgres'\""
# Also at role level, so that a database copied with pg_dump (year-end close) keeps them.
su postgres -c "psql -qc \"alter role postgres set search_path = public, pg_catalog\""
su postgres -c "psql -qc \"alter role postgres set datestyle = 'ISO, DMY'\""
export PGPASSWORD=postgres
DB=$(grep -o "<nombre>[^<]*" Ejecutable/conf.xml | head -1 | cut -c9-)
for pair in $DB:schema.sql bases:schema_bases.sql ador2historico:schema_historico.sql; do
  db=${pair%%:*}; file=Ejecutable/${pair#*:}
  dropdb -h 127.0.0.1 -U postgres --if-exists --force "$db"
  createdb -h 127.0.0.1 -U postgres "$db"
  [ -f "$file" ] && psql -q -h 127.0.0.1 -U postgres -v ON_ERROR_STOP=1 -d "$db" -f "$file" >/dev/null
done
echo "databases ready"
