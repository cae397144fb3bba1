#!/usr/bin/env bash
# Instala lo que le falta a una máquina nueva (Mono, su host ASP.NET, nginx, PostgreSQL)
# y compila la solución. Lo usan start.sh y test.sh. Uso: scripts/instalar.sh
set -euo pipefail
RAIZ="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"

PAQUETES=(mono-complete mono-fastcgi-server4 nginx-light postgresql curl)
FALTAN=()
for paquete in "${PAQUETES[@]}"; do
    dpkg -s "$paquete" >/dev/null 2>&1 || FALTAN+=("$paquete")
done
if [ ${#FALTAN[@]} -gt 0 ]; then
    apt-get update -q
    DEBIAN_FRONTEND=noninteractive apt-get install -y -q "${FALTAN[@]}"
fi

dotnet build "$RAIZ/GeneracionPin.sln" -nologo -v q
