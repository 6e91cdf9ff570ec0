#!/usr/bin/env bash
# Builds both programs and the stand-ins, lays out the stand-in device (as root) and runs all
# tests under Mono and Xvfb.
set -euo pipefail
cd "$(dirname "$0")"

make -C stubs/native
dotnet build stubs/wceload -nologo -v q
dotnet build tests -nologo -v q
stubs/setup-device.sh --reset

run_tests() {
	MONO_IOMAP=all xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" \
		tests/bin/Debug/net48/Tests.dll -noshadow -parallel none
}
# Mono's Windows Forms now and then crashes natively (signal, exit code over 128) with windows on
# several threads; such a run, not a failed test, is run once more on a fresh device.
rc=0
run_tests || rc=$?
if [ "$rc" -gt 128 ]; then
	echo "The test run crashed (exit code $rc); running it again."
	stubs/setup-device.sh --reset
	rc=0
	run_tests || rc=$?
fi
exit "$rc"
