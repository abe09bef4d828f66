#!/usr/bin/env bash
# Starts the server on 127.0.0.1: the SQL Server stand-in, fastcgi-mono-server4 and nginx serving
# Services; prints the service's address. "run-server.sh stop" stops them.
# The ports are set here (or through the environment), in this one place.
set -euo pipefail
ROOT="$(cd "$(dirname "$0")" && pwd)"
SQL_PORT=${SQL_PORT:-14330}
WEB_PORT=${WEB_PORT:-8090}
FCGI_PORT=${FCGI_PORT:-9090}
RUN=${RUN_DIR:-/tmp/smartbudget}
WEBROOT="$ROOT/Services"

stop()
{
    # each one is waited for, so that a start right after finds its port free
    for p in nginx fastcgi sql; do
        [ -f "$RUN/$p.pid" ] || continue
        pid=$(cat "$RUN/$p.pid")
        kill "$pid" 2>/dev/null || true
        for i in $(seq 1 100); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done
    done
    rm -f "$RUN"/*.pid
}

wait_port()
{
    for i in $(seq 1 100); do (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0; sleep 0.2; done
    echo "port $1 did not open" >&2; return 1
}

stop
[ "${1:-}" = "stop" ] && exit 0
mkdir -p "$RUN" "$WEBROOT/TEMP/OUT" "$WEBROOT/NEW_REP/MODULES" "$WEBROOT/uploads" "$WEBROOT/temp"

if [ -f "$ROOT/stubs/SqlServer/bin/Release/net10.0/SqlServer.dll" ]; then
    dotnet "$ROOT/stubs/SqlServer/bin/Release/net10.0/SqlServer.dll" "$SQL_PORT" > "$RUN/sql.log" 2>&1 &
    echo $! > "$RUN/sql.pid"
    wait_port "$SQL_PORT"
fi

# The working folder is / so that the paths the code builds from Server.MapPath stay absolute.
(cd / && MONO_IOMAP=all TMP="$RUN" exec fastcgi-mono-server4 --applications=/:"$WEBROOT" \
    --socket=tcp:127.0.0.1:"$FCGI_PORT" > "$RUN/fastcgi.log" 2>&1) &
echo $! > "$RUN/fastcgi.pid"

cat > "$RUN/nginx.conf" <<CONF
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events { worker_connections 64; }
http {
    access_log off;
    client_max_body_size 200m;
    client_body_temp_path $RUN/body;
    fastcgi_temp_path $RUN/fastcgi;
    proxy_temp_path $RUN/proxy;
    uwsgi_temp_path $RUN/uwsgi;
    scgi_temp_path $RUN/scgi;
    server {
        listen 127.0.0.1:$WEB_PORT;
        root $WEBROOT;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_read_timeout 600;
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
        }
    }
}
CONF
nginx -c "$RUN/nginx.conf"
wait_port "$FCGI_PORT"
echo "http://127.0.0.1:$WEB_PORT/KSSmartService.asmx"
