#!/usr/bin/env bash
# Builds and tests both programs; installs what a new machine lacks first.
set -euo pipefail
cd "$(dirname "$0")"
if [ "$(dpkg-query -W -f='${db:Status-Status} ' mono-devel cups 2>/dev/null)" != "installed installed " ]; then
  apt-get update -q
  DEBIAN_FRONTEND=noninteractive apt-get install -y -q --no-install-recommends mono-devel cups
fi
# PrintPdf prints through CUPS to the raw queue Office; its printer is whatever listens on 127.0.0.1:9100.
# A cupsd that is still stopping (from an earlier run) is waited out, then started anew.
for i in $(seq 60); do lpstat -r | grep -q "is running" && break; pgrep -x cupsd >/dev/null || cupsd; sleep 1; done
lpstat -r | grep -q "is running"
lpadmin -p Office -E -v socket://127.0.0.1:9100
cancel -a Office 2>/dev/null || true
dotnet test 001_Pcc3ToPdf/src/Pcc3ToPdf.Tests
dotnet test 002_PrintPdf/src/PrintTest/PrintPdf.Tests
