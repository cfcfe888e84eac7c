#!/usr/bin/env bash
# Builds everything, then runs the tests under Xvfb inside a private network namespace (as root),
# where the host name resolves to 10.200.0.1 so that the connection dialog has an address to list.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build RenroVik.slnx -c Release
work=$(mktemp -d)
printf '127.0.0.1 localhost\n10.200.0.1 %s\n' "$(hostname)" > "$work/hosts"
export XDG_CONFIG_HOME="$work/config" XDG_DATA_HOME="$work/data"
unshare -n -m bash -c "ip link set lo up && ip addr add 10.200.0.1/24 dev lo && mount --bind '$work/hosts' /etc/hosts &&
    timeout 1200 xvfb-run -a dotnet test RenroVik.slnx -c Release --no-build"
