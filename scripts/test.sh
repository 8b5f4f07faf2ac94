#!/usr/bin/env bash
# Builds every part in the solution and runs all the tests.
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
dotnet build UfidaT.slnx -nologo -v q
dotnet test UfidaT.slnx --no-build -nologo
