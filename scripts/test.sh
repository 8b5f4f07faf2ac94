#!/usr/bin/env bash
# Builds every part in the solution and runs all the tests.
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
# the tests that go over HTTP ask UFIDAT_SITE_URL: the site that scripts/start.sh starts on UFIDAT_PORT unless it is set
export UFIDAT_SITE_URL=${UFIDAT_SITE_URL:-http://127.0.0.1:${UFIDAT_PORT:-8080}/}
dotnet build UfidaT.slnx -nologo -v q
# the web program (and with it the data stand-in, PostgreSQL with the schema) for the tests that go over HTTP
bash scripts/start.sh --no-build
trap 'bash scripts/start.sh stop' EXIT
# one test project at a time: they share one database and one site
dotnet test UfidaT.slnx --no-build -nologo -m:1
