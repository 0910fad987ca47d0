#!/usr/bin/env bash
# Builds the solution and runs the xunit tests under Mono, in a virtual X display.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build Ed3Suite.sln -nologo -v q
gcc -shared -fPIC -O2 -o bin/libptymodem.so stubs/PtyModem/ptymodem.c -ldl
export MONO_IOMAP=all
# A home of the run's own: Mono keeps the file dialogs' last folder and files under ~/.mono.
testhome="$(mktemp -d)"
runner="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
xvfb-run -a -s "-screen 0 1280x1024x24" env HOME="$testhome" LD_PRELOAD="$PWD/bin/libptymodem.so" mono "$runner" tests/bin/Ed3Tests.exe -noshadow "$@"
