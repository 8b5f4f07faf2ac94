#!/usr/bin/env bash
# The one start command of the web program: builds the solution (the site's assemblies go to site/bin), starts the data stand-in
# (scripts/db.sh), Mono's ASP.NET 4 server (fastcgi-mono-server4) over site/ and nginx in front of it, both on 127.0.0.1, and
# prints the address.
#   bash scripts/start.sh              build and start
#   bash scripts/start.sh --no-build   start what is built
#   bash scripts/start.sh stop         stop nginx and the ASP.NET server (the data stand-in: bash scripts/db.sh stop)
# Settings: UFIDAT_PORT (8080) the site's port, UFIDAT_FCGI_PORT (9000) the ASP.NET server's, UFIDAT_RUN (/tmp/ufidat-web) the
# folder of their configuration, pid and log files.
set -euo pipefail
cd "$(dirname "$0")/.."
ROOT=$(pwd)
PORT=${UFIDAT_PORT:-8080}
FCGI_PORT=${UFIDAT_FCGI_PORT:-9000}
RUN=${UFIDAT_RUN:-/tmp/ufidat-web}
export MONO_IOMAP=${MONO_IOMAP:-all}

stop() {
  for name in nginx fastcgi; do
    if [ -f "$RUN/$name.pid" ]; then
      pid=$(cat "$RUN/$name.pid")
      # only the process this script started (a stale pid file may name another process by now)
      if grep -qaE "nginx|mono" "/proc/$pid/cmdline" 2>/dev/null; then
        kill "$pid" 2>/dev/null || true
        for _ in $(seq 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done
      fi
      rm -f "$RUN/$name.pid"
    fi
  done
}

case "${1:-}" in
stop) stop; exit 0 ;;
--no-build) ;;
"") dotnet build UfidaT.slnx -nologo -v q ;;
*) echo "usage: $0 [--no-build|stop]" >&2; exit 2 ;;
esac

stop
if [ -f scripts/db.sh ]; then bash scripts/db.sh start; fi
mkdir -p "$RUN/temp" site/UserFiles

# Mono's ASP.NET 4 server for the site root, on a local FastCGI port; native stand-ins (dllmap targets) are found in site/bin
LD_LIBRARY_PATH="$ROOT/site/bin${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}" nohup fastcgi-mono-server4 /applications=/:"$ROOT/site/" /socket=tcp:127.0.0.1:"$FCGI_PORT" >"$RUN/fastcgi.log" 2>&1 &
echo $! >"$RUN/fastcgi.pid"

# nginx with a configuration, pid, logs and temp folders of its own
cat >"$RUN/nginx.conf" <<CONF
$( [ "$(id -u)" = 0 ] && echo "user root;" )
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events { worker_connections 256; }
http {
  access_log $RUN/nginx-access.log;
  client_body_temp_path $RUN/temp/body;
  proxy_temp_path $RUN/temp/proxy;
  fastcgi_temp_path $RUN/temp/fastcgi;
  uwsgi_temp_path $RUN/temp/uwsgi;
  scgi_temp_path $RUN/temp/scgi;
  client_max_body_size 50m;
  server {
    listen 127.0.0.1:$PORT;
    root $ROOT/site;
    location / {
      index default.aspx;
      fastcgi_index default.aspx;
      fastcgi_pass 127.0.0.1:$FCGI_PORT;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_read_timeout 300;
    }
  }
}
CONF
nginx -e "$RUN/nginx-error.log" -c "$RUN/nginx.conf" -p "$RUN/" -g "daemon on;"

# ready when the ASP.NET server answers through nginx (the first request compiles the application)
for _ in $(seq 120); do
  code=$(curl -s -o /dev/null -w '%{http_code}' "http://127.0.0.1:$PORT/checkcode.aspx" || true)
  case "$code" in 200|302|500) echo "http://127.0.0.1:$PORT/"; exit 0 ;; esac
  sleep 1
done
echo "the site did not answer: see $RUN/fastcgi.log and $RUN/nginx-error.log" >&2
exit 1
