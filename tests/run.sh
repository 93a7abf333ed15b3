#!/usr/bin/env bash
# Runs the service-layer tests under Mono with xunit's console runner (after a Release build).
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe \
  tests/VellaLix.Tests/bin/Release/net48/VellaLix.Tests.dll -noshadow
