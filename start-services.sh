#!/usr/bin/env bash
# Serves both SOAP web services on http://127.0.0.1:${PORT:-8080}/parser/ and /echanges/ with
# ASP.NET on Mono (fastcgi-mono-server4) behind nginx; stopping this script stops both servers.
# Stand-in for ArtInt's Windows deployment: the server's working folder is run/, holding a copy of
# the built DLL under the literal file name C:\Dev_Hdr\Hdr_Sweb\Bin\IxveVio_WS_Echanges.dll and the
# folder C:\Dev_Hdr\Hdr_Sweb\Txt\, so ArtInt finds its path and writes its files into run/.
set -e
cd "$(dirname "$0")"
root=$(pwd)
dotnet build 002_IxveVioEchanges && dotnet build 003_IxveVioWSParser
mkdir -p run/nginx 'run/C:\Dev_Hdr\Hdr_Sweb\Txt\'
cp 002_IxveVioEchanges/bin/IxveVio_WS_Echanges.dll 'run/C:\Dev_Hdr\Hdr_Sweb\Bin\IxveVio_WS_Echanges.dll'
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
fastcgi-mono-server4 /applications=/parser:"$root/003_IxveVioWSParser",/echanges:"$root/002_IxveVioEchanges" /socket=tcp:127.0.0.1:9000 &
nginx -p "$root/run/" -c nginx/nginx.conf &
wait -n
