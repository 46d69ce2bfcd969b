#!/usr/bin/env bash
# Builds the program and its tests, then runs the tests under Mono on a virtual display.
set -e
cd "$(dirname "$0")/.."
dotnet build -nologo -v q tests/PrineTra.Tests/PrineTra.Tests.csproj
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/PrineTra.Tests/bin/Debug/net48/PrineTra.Tests.dll "$@"
