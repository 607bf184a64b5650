#!/bin/bash
# Starts the program as a user would: builds it, starts the cloud stand-in, and runs it under
# Mono (on a virtual display when no display is set).
set -e
cd "$(dirname "$0")"
export MSBUILDDISABLENODEREUSE=1 MONO_IOMAP=all
dotnet build 004_app/app.csproj -v q -nologo
bash stubs/cloud/start.sh
cd 004_app/bin/Debug/net48
if [ -z "$DISPLAY" ]; then exec xvfb-run -a mono ValviNo.exe; else exec mono ValviNo.exe; fi
