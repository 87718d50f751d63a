#!/bin/bash
# Starts the example site: builds the plug-in, loads the scripts and the sample data, installs the module into the
# site as DNN does (assemblies into bin/, the control and its resources into DesktopModules/), and serves the site
# with Debian's mono-fastcgi-server4 behind nginx on this machine. PORT (default 8080) and FASTCGI_PORT (default 9000)
# are its settings; Ctrl-C stops it.
set -euo pipefail
cd "$(dirname "$0")/.."
port="${PORT:-8080}"
fastcgi_port="${FASTCGI_PORT:-9000}"

bash scripts/setup.sh <(sed "s/{siteAlias}/localhost:$port/g" example/SampleData.sql)
dotnet build src/ZalneLix.PropertyAgent.SEOUP.Plugin.csproj -o example/bin
module=example/DesktopModules/ZalneLix.PropertyAgent.SEOUP.Plugin
mkdir -p "$module/App_LocalResources"
cp src/PropertyAgentEdit.ascx "$module/"
cp src/App_LocalResources/PropertyAgentEdit.ascx.resx "$module/App_LocalResources/"

run=$(mktemp -d)
cat > "$run/nginx.conf" <<CONF
daemon off;
pid $run/nginx.pid;
error_log $run/error.log;
events {}
http {
    access_log off;
    server {
        listen 127.0.0.1:$port;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$fastcgi_port;
        }
    }
}
CONF
trap 'kill 0' EXIT
fastcgi-mono-server4 /applications=/:"$PWD/example/" /socket=tcp:127.0.0.1:$fastcgi_port &
nginx -p "$run" -c "$run/nginx.conf" &
echo "Example site: http://localhost:$port/Default.aspx?TabId=55&agentType=View&PropertyID=12&mid=370"
wait
