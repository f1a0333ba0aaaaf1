#!/usr/bin/env bash
# Runs the README's example: MariaDB and the SQL Server stand-in on 127.0.0.1, the database "clinica" loaded
# with db/ and examples/sample-data.sql, then the example host calling the risk plug-in's jobs by name.
# Run from the project's root after `dotnet build StratificazioneRischioCV.slnx`.
set -euo pipefail
export TDS_PORT=${TDS_PORT:-14330} MARIADB_PORT=${MARIADB_PORT:-33061}
work=$(mktemp -d)
trap 'kill $(jobs -p) 2>/dev/null; wait 2>/dev/null; rm -rf "$work"' EXIT
mariadb-install-db --no-defaults --datadir="$work/data" --user=root --auth-root-authentication-method=normal --skip-test-db >/dev/null
/usr/sbin/mariadbd --no-defaults --datadir="$work/data" --user=root --port="$MARIADB_PORT" --bind-address=127.0.0.1 \
  --socket="$work/sock" --lower-case-table-names=1 --skip-grant-tables \
  --character-set-server=utf8mb4 --collation-server=utf8mb4_general_ci >"$work/mariadb.log" 2>&1 &
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServerStandIn.dll "$TDS_PORT" "$MARIADB_PORT" >"$work/standin.log" 2>&1 &
for i in $(seq 100); do (exec 3<>/dev/tcp/127.0.0.1/"$TDS_PORT") 2>/dev/null && break; sleep 0.2; done
csharp -r:System.Data.dll examples/load-database.csx
host="mono examples/PluginHost/bin/Debug/net48/PluginHost.exe"
set -x
$host AggiornaDatabase '"NULLA"'
$host GetImpostazioniAnagrafica '"NULLA"'
$host GetListaAnagrafica '{"IdCentro":1,"Cognome":"Ros"}'
$host GetTipoDiabete '1'
$host GetListaRischiPaziente '{"anagrafica":{"IdAna":1,"Sesso":"M","DDN":"1955-04-12T00:00:00"},"login":{"IdLogin":10,"IdCentro":1},"nuovoRischio":true}'
$host GetListaAnagrafica '{"IdCentro":1,"IdRischioPaziente":-1}'
