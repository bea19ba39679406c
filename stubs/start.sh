#!/usr/bin/env bash
# Starts the backend stand-in and the device screen with the app in it (no phone exists here);
# key=value arguments launch the app from a tapped notification with that data.
set -euo pipefail
cd "$(dirname "$0")/.."
[ -d stubs/backend/node_modules ] || npm ci --prefix stubs/backend --no-audit --no-fund >&2
node stubs/backend/server.js > stubs/backend/server.log 2>&1 &
trap 'kill $! 2>/dev/null' EXIT
dotnet run --project stubs/DeviceScreen -- "$@" 2>> stubs/DeviceScreen/app.log
