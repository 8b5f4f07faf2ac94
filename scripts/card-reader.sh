#!/usr/bin/env bash
# 070 member-card reader service (SimpleHttpServer.exe) under mono-service, on http://127.0.0.1:5332/.
#   bash scripts/card-reader.sh start   build it and start it
#   bash scripts/card-reader.sh stop    stop it (the pid in the lock file)
# Settings: CARD_READER_RUN (folder of the lock file and the card, default /tmp/card-reader), MWRF32_CARD (the file the
# RF reader stand-in keeps its Mifare 1K card in, default $CARD_READER_RUN/card.bin).
set -euo pipefail
cd "$(dirname "$0")/.."
RUN=${CARD_READER_RUN:-/tmp/card-reader}
BIN=$PWD/070_SimpleHttpServer/bin/Debug/net48
case "${1:-}" in
start)
  dotnet build 070_SimpleHttpServer/070_SimpleHttpServer.csproj -nologo -v q >/dev/null
  mkdir -p "$RUN"
  MWRF32_CARD=${MWRF32_CARD:-$RUN/card.bin} mono-service -l:"$RUN/lock" -d:"$BIN" "$BIN/SimpleHttpServer.exe"
  # mono-service returns at once: wait until the service listens
  for _ in $(seq 150); do ss -ltnH "sport = :5332" | grep -q . && break; sleep 0.2; done
  echo "card reader service: http://127.0.0.1:5332/" ;;
stop)
  pid=$(cat "$RUN/lock")
  kill "$pid"
  while kill -0 "$pid" 2>/dev/null; do sleep 0.2; done ;;
*)
  echo "usage: $0 start|stop" >&2; exit 2 ;;
esac
