#!/usr/bin/env bash
# Builds the two WPF stand-ins into the folder given ($1) with Mono's compiler. They carry the public
# key of the framework's own assemblies (delay-signed, which Mono accepts), so that references to the
# real assemblies bind to them.
set -e
here=$(cd "$(dirname "$0")" && pwd)
out=$1
refs=~/.nuget/packages/microsoft.netframework.referenceassemblies.net48/1.0.3/build/.NETFramework/v4.8
key=$(mktemp)
sn -q -e "$refs/PresentationCore.dll" "$key"
for name in PresentationCore PresentationFramework; do
  mcs -nologo -target:library -keyfile:"$key" -delaysign+ -out:"$out/$name.dll" "$here/$name.cs"
done
rm -f "$key"
