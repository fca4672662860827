#!/bin/bash
# Runs the xunit tests of bin/tests.dll under Mono (extra arguments go to the runner, e.g.
# -class StartTests). The server is started by the tests if it isn't listening.
cd "$(dirname "$0")/.."
ROOT=$PWD
RUNNER=$(ls -d "$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')"/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
MONO_IOMAP=all windir="$ROOT/stubs/windir" mono "$RUNNER" bin/tests.dll -parallel none -noshadow "$@"
