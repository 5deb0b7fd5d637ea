#!/usr/bin/env bash
# Builds the solution and runs all tests under Mono (xunit console, Xvfb display, MONO_IOMAP=all).
set -e
cd "$(dirname "$0")/.."
dotnet build QUAVIREXNFSe.slnx -nologo -v q
export MONO_IOMAP=all
xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" \
  tests/bin/Debug/net48/QUAVIREXNFSe.Tests.dll -noshadow -parallel none "$@"
