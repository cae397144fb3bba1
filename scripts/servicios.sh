#!/usr/bin/env bash
# Arranca y detiene la pila completa en 127.0.0.1 (se incluye con "source" desde start.sh y test.sh):
# PostgreSQL con la base cargada, el sustituto de SQL Server (1433), el de notificaciones (8081),
# fastcgi-mono-server4 con la raíz del sitio (9000) y nginx delante (8080).
RAIZ="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
SITIO="$RAIZ/src/Gartano.GeneracionPin.Servicio"
EJECUCION="${GPIN_EJECUCION:-/tmp/generacionpin}"
SALIDA_NOTIFICACIONES="$EJECUCION/outbox.jsonl"
URL_SERVICIO="http://127.0.0.1:8080/GeneracionPinWS.svc"

# Espera a que un puerto local acepte conexiones
esperar_puerto() {
    for _ in $(seq 1 60); do
        (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0
        sleep 1
    done
    echo "El puerto $1 no respondió" >&2
    return 1
}

# Argumentos: archivos SQL que se cargan después de la base (scripts/basedatos.sh)
iniciar_servicios() {
    mkdir -p "$EJECUCION"
    : > "$SALIDA_NOTIFICACIONES"
    bash "$RAIZ/scripts/basedatos.sh" "$@"

    dotnet "$RAIZ/stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll" --port 1433 \
        > "$EJECUCION/sqlserver.log" 2>&1 &
    echo $! > "$EJECUCION/sqlserver.pid"
    dotnet "$RAIZ/stubs/Notificaciones/bin/Debug/net10.0/Notificaciones.dll" --port 8081 \
        --outbox "$SALIDA_NOTIFICACIONES" > "$EJECUCION/notificaciones.log" 2>&1 &
    echo $! > "$EJECUCION/notificaciones.pid"
    fastcgi-mono-server4 /applications=/:"$SITIO" /socket=tcp:127.0.0.1:9000 \
        > "$EJECUCION/fastcgi.log" 2>&1 &
    echo $! > "$EJECUCION/fastcgi.pid"

    mkdir -p "$EJECUCION/nginx"
    cat > "$EJECUCION/nginx.conf" <<CONF
worker_processes 1;
pid $EJECUCION/nginx.pid;
error_log $EJECUCION/nginx-error.log;
events {}
http {
    access_log off;
    client_body_temp_path $EJECUCION/nginx/body;
    fastcgi_temp_path $EJECUCION/nginx/fastcgi;
    proxy_temp_path $EJECUCION/nginx/proxy;
    uwsgi_temp_path $EJECUCION/nginx/uwsgi;
    scgi_temp_path $EJECUCION/nginx/scgi;
    server {
        listen 127.0.0.1:8080;
        root $SITIO;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:9000;
        }
    }
}
CONF
    nginx -c "$EJECUCION/nginx.conf"

    esperar_puerto 1433 && esperar_puerto 8081 && esperar_puerto 9000 && esperar_puerto 8080
    # La primera petición compila el sitio: se espera a que el WSDL responda
    for _ in $(seq 1 120); do
        curl -sf -o /dev/null "$URL_SERVICIO?wsdl" && return 0
        sleep 1
    done
    echo "El servicio no respondió en $URL_SERVICIO" >&2
    return 1
}

detener_servicios() {
    [ -f "$EJECUCION/nginx.pid" ] && nginx -c "$EJECUCION/nginx.conf" -s stop 2>/dev/null
    for nombre in fastcgi notificaciones sqlserver; do
        [ -f "$EJECUCION/$nombre.pid" ] && kill "$(cat "$EJECUCION/$nombre.pid")" 2>/dev/null
        rm -f "$EJECUCION/$nombre.pid"
    done
    return 0
}
