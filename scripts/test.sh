#!/usr/bin/env bash
# Instala lo que falte, compila, arranca la pila como start.sh, corre las pruebas y la detiene.
# Uso: bash scripts/test.sh
set -euo pipefail
DIR="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
bash "$DIR/instalar.sh"
source "$DIR/servicios.sh"

trap detener_servicios EXIT
# Con los sistemas, operaciones, propiedades y aspecto del QR que usan las pruebas
iniciar_servicios "$RAIZ/tests/Gartano.GeneracionPin.Tests/DatosPrueba.sql"
GPIN_OUTBOX="$SALIDA_NOTIFICACIONES" dotnet test "$RAIZ/tests/Gartano.GeneracionPin.Tests" -nologo --no-build
