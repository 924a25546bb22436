#!/bin/sh
# Builds the viewer and starts it under Mono: ./run.sh [file...]
# It needs an X display; on a machine without one: xvfb-run -a ./run.sh
set -e
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build src/Viewer.csproj -nologo -v q
exec mono src/bin/Debug/net48/Viewer.exe "$@"
