#!/usr/bin/env bash
# Builds the whole solution and runs every test project under tests/ with the xunit console runner,
# under mono inside a virtual X display. Closes with the line "N passed, N failed".
set -o pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build Restoration.sln -nologo -v:q || exit 1
runner=$(ls "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
log=$(mktemp)
xvfb-run -a mono "$runner" tests/*/bin/Debug/*.Tests.dll -noshadow 2>&1 | tee "$log"
status=$?
awk '/ Total: +[0-9]+, Errors:/ { for (i = 1; i <= NF; i++) { v = $(i + 1); sub(",", "", v)
       if ($i == "Total:") t += v; if ($i == "Errors:") e += v; if ($i == "Failed:") f += v; if ($i == "Skipped:") s += v } }
     END { printf "%d passed, %d failed, %d skipped\n", t - e - f - s, e + f, s }' "$log"
rm -f "$log"
exit $status
