#!/usr/bin/env bash
# Installs what the build and the tests need when it is missing (Debian), then builds the example
# and runs every test. Exits non-zero when the build or a test fails.
set -euo pipefail
cd "$(dirname "$0")"

missing=()
for pkg in mono-complete xvfb xauth fonts-wqy-zenhei socat gcc; do
    # A removed package keeps its config files and still answers dpkg -s, so ask for its status.
    dpkg-query -W -f='${Status}' "$pkg" 2>/dev/null | grep -q ' installed$' || missing+=("$pkg")
done
if [ ${#missing[@]} -gt 0 ]; then
    sudo=
    [ "$(id -u)" -eq 0 ] || sudo=sudo
    $sudo apt-get update
    $sudo env DEBIAN_FRONTEND=noninteractive apt-get install -y "${missing[@]}"
fi

dotnet build examples/SendFrame
xvfb-run -a dotnet test tests/DORDETEC.Common.Tests
