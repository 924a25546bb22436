#!/bin/sh
# Builds the viewer and its tests, then runs the tests under Mono inside Xvfb.
set -e
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build tests/Viewer.Tests/Viewer.Tests.csproj -nologo -v q
xvfb-run -a mono "$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/Viewer.Tests/bin/Debug/net48/Viewer.Tests.dll
