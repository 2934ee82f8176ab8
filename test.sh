#!/usr/bin/env bash
# Builds and tests both programs; installs what a new machine lacks first.
set -euo pipefail
cd "$(dirname "$0")"
if ! dpkg -s mono-devel >/dev/null 2>&1; then
  apt-get update -q
  DEBIAN_FRONTEND=noninteractive apt-get install -y -q --no-install-recommends mono-devel
fi
dotnet test 001_Pcc3ToPdf/src/Pcc3ToPdf.Tests
