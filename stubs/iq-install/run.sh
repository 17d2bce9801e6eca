#!/usr/bin/env bash
# Runs the IQ program (004) under Mono against the made-up host install beside this script:
# host/ is the install folder (IQ.chk and the files it lists), Windows/ the SystemRoot with its
# assembly cache. Extra arguments go to `dotnet run` (e.g. --artifacts-path DIR).
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
# A checkout gives files the checkout time; IQ.chk records 2020-01-01 00:00 UTC for each.
find "$here/host" -type f -exec touch -d @1577836800 {} +
# The registry values the program reads (install folder, driver version), written in Mono's
# registry folder format for both the 64-bit (Wow6432Node) and the 32-bit view.
reg="${TMPDIR:-/tmp}/iq-install-registry"
rm -rf "$reg"
for view in software/wow6432node software; do
  mkdir -p "$reg/LocalMachine/$view/dionex/chromeleon/7" \
           "$reg/LocalMachine/$view/microsoft/windows/currentversion/uninstall/{5e2cbcc7-302b-436a-89c3-667d71c5a220}"
  printf '<values>\n<value name="InstDir" type="string">%s/host/</value>\n</values>\n' "$here" \
    > "$reg/LocalMachine/$view/dionex/chromeleon/7/values.xml"
  printf '<values>\n<value name="DisplayVersion" type="string">1.0.0</value>\n</values>\n' \
    > "$reg/LocalMachine/$view/microsoft/windows/currentversion/uninstall/{5e2cbcc7-302b-436a-89c3-667d71c5a220}/values.xml"
done
export MONO_IOMAP=all MONO_REGISTRY_PATH="$reg" SystemRoot="$here/Windows"
dotnet run --project "$here/../../CmCymetraIQ/CmCymetraIQ.csproj" "$@"
echo "report: ${XDG_DATA_HOME:-$HOME/.local/share}/Cymetra/Chromeleon/IQ.html"
