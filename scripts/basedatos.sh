#!/usr/bin/env bash
# Prepara la base de datos de Generación de PIN en el PostgreSQL local:
#  - arranca el clúster 15/main si está detenido (como root);
#  - crea el rol generacionpin (LOGIN, contraseña generacionpin) y la base
#    generacionpin de su propiedad si faltan;
#  - ejecuta src/Gartano.GeneracionPin.Datos/BaseDatos/GeneracionPin.sql
#    como generacionpin (ON_ERROR_STOP). Ejecutarlo varias veces no hace daño.
# Después, los archivos SQL que se le pasen (p. ej. los datos de prueba).
# Lo usan los scripts de arranque y de pruebas. Uso: scripts/basedatos.sh [archivo.sql ...]
set -euo pipefail

RAIZ="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
SCRIPT_SQL="$RAIZ/src/Gartano.GeneracionPin.Datos/BaseDatos/GeneracionPin.sql"
BD=generacionpin
ROL=generacionpin
CLAVE=generacionpin

# psql como superusuario postgres (runuser cuando somos root)
psql_postgres() {
    if [ "$(id -u)" -eq 0 ]; then
        runuser -u postgres -- psql -X -q -v ON_ERROR_STOP=1 "$@"
    else
        psql -X -q -v ON_ERROR_STOP=1 -U postgres "$@"
    fi
}

# Arrancar el clúster si está detenido
if [ "$(id -u)" -eq 0 ] && command -v pg_lsclusters >/dev/null; then
    if pg_lsclusters -h | awk '$1 == "15" && $2 == "main" && $4 !~ /^online/  { found = 1 } END { exit !found }'; then
        pg_ctlcluster 15 main start
    fi
fi

# Esperar a que acepte conexiones
for _ in $(seq 1 30); do
    if psql_postgres -d postgres -tAc 'SELECT 1' >/dev/null 2>&1; then break; fi
    sleep 1
done

# Rol y base de datos
if [ "$(psql_postgres -d postgres -tAc "SELECT 1 FROM pg_roles WHERE rolname = '$ROL'")" != "1" ]; then
    psql_postgres -d postgres -c "CREATE ROLE $ROL LOGIN PASSWORD '$CLAVE'"
fi
if [ "$(psql_postgres -d postgres -tAc "SELECT 1 FROM pg_database WHERE datname = '$BD'")" != "1" ]; then
    psql_postgres -d postgres -c "CREATE DATABASE $BD OWNER $ROL ENCODING 'UTF8' TEMPLATE template0"
fi

# Tablas, funciones y catálogos, como el dueño de la base
# (se conecta por 127.0.0.1 con contraseña, igual que el sustituto de SQL Server)
PGPASSWORD="$CLAVE" psql -X -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U "$ROL" -d "$BD" \
    -c 'SET client_min_messages = warning' -f "$SCRIPT_SQL" "${@/#/-f}"

echo "Base de datos $BD lista."
