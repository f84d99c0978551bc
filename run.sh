#!/usr/bin/env bash
# Installs what the site needs (Debian packages, npm packages, NuGet), builds it, creates and fills
# the database and starts PostgreSQL, the site (fastcgi-mono-server4) and nginx on 127.0.0.1.
#   ./run.sh test    then runs the tests and stops what it started
#   ./run.sh serve   then serves the site until Ctrl-C
set -euo pipefail
cd "$(dirname "$0")"
ROOT=$(pwd)
MODE=${1:-serve}
PORT=${ERP_PORT:-8080}
FCGI_PORT=${ERP_FCGI_PORT:-9000}
RUN=$ROOT/.run
URL=http://127.0.0.1:$PORT/erp/

PACKAGES="mono-devel mono-fastcgi-server4 nginx-light unixodbc odbc-postgresql postgresql curl"
if ! dpkg -s $PACKAGES >/dev/null 2>&1; then
    apt-get update -q
    DEBIAN_FRONTEND=noninteractive apt-get install -y -q $PACKAGES
fi
(cd site && npm ci --no-audit --no-fund --ignore-scripts)
dotnet build Erp.csproj -nologo -v q

read -r PG_VERSION PG_CLUSTER PG_PORT PG_STATUS _ < <(pg_lsclusters -h | head -1)
STARTED_PG=no
if [ "$PG_STATUS" != online ]; then
    pg_ctlcluster "$PG_VERSION" "$PG_CLUSTER" start
    STARTED_PG=yes
fi
runuser -u postgres -- psql -p "$PG_PORT" -q -v ON_ERROR_STOP=1 <<'SQL'
DROP DATABASE IF EXISTS erp WITH (FORCE);
DROP ROLE IF EXISTS erp;
CREATE ROLE erp LOGIN PASSWORD 'erp';
CREATE DATABASE erp OWNER erp ENCODING 'UTF8' TEMPLATE template0;
SQL
PGPASSWORD=erp psql -h 127.0.0.1 -p "$PG_PORT" -U erp -d erp -q -v ON_ERROR_STOP=1 -f db/schema.sql -f db/data.sql

rm -rf "$RUN" && mkdir -p "$RUN"
cat > "$RUN/nginx.conf" <<CONF
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events {}
http {
    access_log off;
    server {
        listen 127.0.0.1:$PORT;
        root $ROOT/site;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
        }
    }
}
CONF
stop() {
    kill $(jobs -p) 2>/dev/null || true
    wait 2>/dev/null || true
    if [ "$STARTED_PG" = yes ]; then pg_ctlcluster "$PG_VERSION" "$PG_CLUSTER" stop; fi
}
trap stop EXIT
trap "exit 1" INT TERM
fastcgi-mono-server4 /applications=/erp:"$ROOT/site" /socket=tcp:127.0.0.1:$FCGI_PORT > "$RUN/fastcgi.log" 2>&1 &
nginx -c "$RUN/nginx.conf" -g 'daemon off;' &
for _ in $(seq 120); do
    curl -fs -o /dev/null "${URL}Login.aspx" && break
    sleep 1
done
curl -fs -o /dev/null "${URL}Login.aspx" || { cat "$RUN/fastcgi.log"; exit 1; }

if [ "$MODE" = test ]; then
    ERP_URL=$URL dotnet test tests/Erp.Tests.csproj -nologo
else
    echo "The site is served at ${URL}Login.aspx (Ctrl-C stops it)"
    wait
fi
