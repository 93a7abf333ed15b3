#!/usr/bin/env bash
# Runs the service-layer tests under Mono with xunit's console runner (after a Release build).
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
out=tests/VellaLix.Tests/bin/Release/net48
bash stubs/WpfOnMono/build.sh "$out" || exit 1
mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe \
  "$out/VellaLix.Tests.dll" -noshadow
