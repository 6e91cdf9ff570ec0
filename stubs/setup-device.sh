#!/usr/bin/env bash
# Lays out the stand-in device on this machine, where the device's "\" is "/" (the programs run
# under Mono with MONO_IOMAP=all). Run as root after the build.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)

# \Windows\wceload.exe: the stand-in CAB installer
mkdir -p /Windows
cp "$here/wceload/bin/Debug/net48/wceload.exe" /Windows/wceload.exe
