#!/usr/bin/env bash
# Arranca el servicio GeneracionPinWS con toda su pila en 127.0.0.1; Ctrl-C lo detiene todo.
# Uso: bash scripts/start.sh
set -euo pipefail
DIR="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
bash "$DIR/instalar.sh"
source "$DIR/servicios.sh"

trap detener_servicios EXIT
iniciar_servicios
echo "Servicio:       $URL_SERVICIO  (WSDL: $URL_SERVICIO?wsdl)"
echo "Notificaciones: $SALIDA_NOTIFICACIONES"
echo "Ctrl-C para detener."
while true; do sleep 3600; done
