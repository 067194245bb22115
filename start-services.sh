#!/usr/bin/env bash
# Serves both SOAP web services on http://127.0.0.1:${PORT:-8080}/parser/ and /echanges/ with
# ASP.NET on Mono (fastcgi-mono-server4) behind nginx; stopping this script stops both servers.
# Stand-in for ArtInt's Windows deployment: the server's working folder is run/, holding a copy of
# the built DLL under the literal file name C:\Dev_Hdr\Hdr_Sweb\Bin\IxveVio_WS_Echanges.dll and the
# folder C:\Dev_Hdr\Hdr_Sweb\Txt\, so ArtInt finds its path and writes its files into run/.
set -e
cd "$(dirname "$0")"
root=$(pwd)
dotnet build IxveVio_Echanges && dotnet build IxveVio_WS_Parser
mkdir -p run/nginx 'run/C:\Dev_Hdr\Hdr_Sweb\Txt\'
cp IxveVio_Echanges/bin/IxveVio_WS_Echanges.dll 'run/C:\Dev_Hdr\Hdr_Sweb\Bin\IxveVio_WS_Echanges.dll'
cat > run/nginx/nginx.conf <<CONF
daemon off;
pid nginx/nginx.pid;
error_log stderr;
events {}
http {
    access_log off;
    client_body_temp_path nginx/body;
    fastcgi_temp_path nginx/fastcgi;
    server {
        listen 127.0.0.1:${PORT:-8080};
        location / {
            fastcgi_pass 127.0.0.1:9000;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF
cd run
trap 'kill $(jobs -p) 2>/dev/null' EXIT
fastcgi-mono-server4 /applications=/parser:"$root/IxveVio_WS_Parser",/echanges:"$root/IxveVio_Echanges" /socket=tcp:127.0.0.1:9000 &
nginx -p "$root/run/" -c nginx/nginx.conf &
wait -n
