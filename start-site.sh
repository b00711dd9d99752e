#!/usr/bin/env bash
# Serves the admin site: fastcgi-mono-server4 behind nginx on http://127.0.0.1:PORT/ (default 8080).
# Usage: ./start-site.sh [site folder] [port]   -- start the database stand-in first; build with dotnet build.
# Stop: ./start-site.sh stop [port]
set -e
here=$(cd "$(dirname "$0")" && pwd)
if [ "$1" = stop ]; then
  for f in fastcgi nginx-master; do kill "$(cat "/tmp/backend-site-${2:-8080}/$f.pid" 2>/dev/null)" 2>/dev/null || true; done
  exit 0
fi
site=$(cd "${1:-$here/web}" && pwd)
port=${2:-8080}
fcgi=$((port + 1000))
run=/tmp/backend-site-$port
mkdir -p "$run"
cat > "$run/nginx.conf" <<CONF
user root;
daemon off;
pid $run/nginx.pid;
error_log $run/error.log;
events {}
http {
  access_log off;
  client_body_temp_path $run/body;
  fastcgi_temp_path $run/fastcgi;
  server {
    listen 127.0.0.1:$port;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME $site\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_pass 127.0.0.1:$fcgi;
    }
  }
}
CONF
export MONO_IOMAP=all
fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:$fcgi > "$run/fastcgi.log" 2>&1 &
echo $! > "$run/fastcgi.pid"
nginx -c "$run/nginx.conf" > "$run/nginx.log" 2>&1 &
echo $! > "$run/nginx-master.pid"
for i in $(seq 100); do (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.2; done
echo "site on http://127.0.0.1:$port/logon.aspx (pids $(cat "$run/fastcgi.pid") $(cat "$run/nginx-master.pid"))"
