#!/usr/bin/env bash
# 095 upgrade publishing service (Ufida.T.SM.PublishService.exe) under mono-service: it serves the platform's remote
# service calls (ServiceFactory with CallParas) on 127.0.0.1 at ServerConstants.UpgradePort (UFIDAT_UPGRADE_PORT, default 20600).
#   bash scripts/publish-service.sh start   build it and start it
#   bash scripts/publish-service.sh stop    stop it (the pid in the lock file)
# Setting: PUBLISH_SERVICE_RUN (folder of the lock file, default /tmp/publish-service).
set -euo pipefail
cd "$(dirname "$0")/.."
RUN=${PUBLISH_SERVICE_RUN:-/tmp/publish-service}
BIN=$PWD/095_UfidaTSMPublishService/bin/Debug/net48
case "${1:-}" in
start)
  dotnet build 095_UfidaTSMPublishService/095_UfidaTSMPublishService.csproj -nologo -v q >/dev/null
  mkdir -p "$RUN"
  mono-service -l:"$RUN/lock" -d:"$BIN" "$BIN/Ufida.T.SM.PublishService.exe"
  # mono-service returns at once: wait until the service listens
  for _ in $(seq 150); do ss -ltnH "sport = :"${UFIDAT_UPGRADE_PORT:-20600}"" | grep -q . && break; sleep 0.2; done
  echo "publish service: 127.0.0.1:${UFIDAT_UPGRADE_PORT:-20600}" ;;
stop)
  pid=$(cat "$RUN/lock")
  kill "$pid"
  while kill -0 "$pid" 2>/dev/null; do sleep 0.2; done
  # its Dispose ends the process with Environment.Exit, before mono-service can remove the lock file
  rm -f "$RUN/lock" ;;
*)
  echo "usage: $0 start|stop" >&2; exit 2 ;;
esac
