#!/usr/bin/env bash
# bash run.sh start: installs what is missing, builds the stand-ins into src/Bin, starts MariaDB with the
# schema, fastcgi-mono-server4 and nginx, and serves the site at http://127.0.0.1:8080/.
# bash run.sh test: the same, then the tests against the started site.
set -euo pipefail
cd "$(dirname "$0")"
root=$PWD
export DEBIAN_FRONTEND=noninteractive
need="mono-devel mono-fastcgi-server4 nginx-light mariadb-server libjs-jquery"
apt-get install -y -qq $need >/dev/null || { apt-get update -qq && apt-get install -y -qq $need >/dev/null; }

dotnet build stubs/SqlHelper -o src/Bin -v q -nologo
dotnet build stubs/ReportViewer -o src/Bin -v q -nologo
cp stubs/SYVINORLogin.aspx src/

service mariadb start
mariadb < db/WelbeNia.sql

mkdir -p .run
cat > .run/nginx.conf <<CONF
pid $root/.run/nginx.pid;
error_log $root/.run/nginx.log;
events {}
http {
    include /etc/nginx/mime.types;
    access_log off;
    server {
        listen 127.0.0.1:8080;
        root $root/src;
        rewrite ^/$ /Default.aspx;
        location /javascript/ {
            alias /usr/share/javascript/;
        }
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:9000;
        }
    }
}
CONF
# A site started before, from this checkout or another, gives up its ports.
pkill -f "nginx -c .*/.run/nginx.conf" || true
pkill -f "fastcgi-mono-server4.exe --applications" || true
sleep 1
nohup fastcgi-mono-server4 --applications=/:$root/src --socket=tcp:127.0.0.1:9000 >.run/fastcgi.log 2>&1 &
nginx -c "$root/.run/nginx.conf"

# The first requests compile the pages.
for i in $(seq 60); do
    curl -sfL -o /dev/null http://127.0.0.1:8080/ && break
    sleep 2
done
echo "The site is at http://127.0.0.1:8080/"

if [ "${1:-}" = test ]; then
    dotnet test tests
fi
