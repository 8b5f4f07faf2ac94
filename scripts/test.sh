#!/usr/bin/env bash
# Builds every part in the solution and runs all the tests.
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
dotnet build UfidaT.slnx -nologo -v q
# the data stand-in (PostgreSQL with the schema) where the tests need it
[ -f scripts/db.sh ] && bash scripts/db.sh start
dotnet test UfidaT.slnx --no-build -nologo
