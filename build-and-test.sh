#!/usr/bin/env bash
# Builds both programs and the stand-ins, lays out the stand-in device (as root) and runs all
# tests under Mono and Xvfb.
set -euo pipefail
cd "$(dirname "$0")"

make -C stubs/native
dotnet build stubs/wceload -nologo -v q
dotnet build tests -nologo -v q
stubs/setup-device.sh --reset

MONO_IOMAP=all xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" \
	tests/bin/Debug/net48/Tests.dll -noshadow -parallel none
