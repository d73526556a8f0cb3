#!/usr/bin/env bash
# Builds both sites and serves them on 127.0.0.1 until stopped:
#   AWS      (AWS.WebAPI)      at AWS_PORT      (default 8080)
#   QUARITIX (QUARITIX.WebAPI) at QUARITIX_PORT (default 8081)
# Each site runs in fastcgi-mono-server4 (at its port + 1000) behind one nginx.
# A site's database, App_Data/AutoScale.db, is created from AutoScale/Schema.sql when missing.
set -eu
cd "$(dirname "$0")"
root=$(pwd)
AWS_PORT=${AWS_PORT:-8080}
QUARITIX_PORT=${QUARITIX_PORT:-8081}
sites="AWS.WebAPI/AWS.WebAPI.csproj:$AWS_PORT QUARITIX.WebAPI/QUARITIX.WebAPI.csproj:$QUARITIX_PORT"

run=$(mktemp -d)
chmod 755 "$run"
pids=""
trap 'kill $pids 2>/dev/null; wait; rm -rf "$run"' EXIT
trap 'exit 0' INT TERM

servers=""
for site in $sites; do
    project=${site%%:*}
    port=${site##*:}
    dir="$root/$(dirname "$project")"
    dotnet build "$project" -nologo -v quiet
    mkdir -p "$dir/App_Data"
    [ -f "$dir/App_Data/AutoScale.db" ] || sqlite3 "$dir/App_Data/AutoScale.db" < AutoScale/Schema.sql
    fastcgi-mono-server4 /applications=/:"$dir" /socket=tcp:127.0.0.1:$((port + 1000)) &
    pids="$pids $!"
    servers="$servers
    server {
        listen 127.0.0.1:$port;
        location / {
            root $dir;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO \"\";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$((port + 1000));
        }
    }"
done

cat > "$run/nginx.conf" <<CONF
pid $run/nginx.pid;
error_log $run/error.log;
events {}
http {
    access_log off;
    client_body_temp_path $run/body;
    fastcgi_temp_path $run/fastcgi;
    proxy_temp_path $run/proxy;
    scgi_temp_path $run/scgi;
    uwsgi_temp_path $run/uwsgi;
$servers
}
CONF
nginx -c "$run/nginx.conf" -g 'daemon off;' &
pids="$pids $!"
wait
