#!/usr/bin/env bash
# The install step: the Debian packages that the build, the tests and the start need (run as root).
set -euo pipefail
pkgs="mono-complete mono-fastcgi-server4 nginx-light postgresql gcc libgdiplus iproute2 fonts-dejavu-core"
missing=$(for p in $pkgs; do dpkg -s "$p" >/dev/null 2>&1 || echo "$p"; done)
if [ -n "$missing" ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing >/dev/null
fi
