#!/bin/bash
# Starts Adminka as a user meets it, in the Internet Explorer stand-in: builds it, registers both toolbars
# (regasm's part), then opens a browser window on the page given. Where there is no display, run it under
# `xvfb-run -a`. Usage: stubs/start.sh [url]
set -e
cd "$(dirname "$0")/.."
dotnet build stubs/iexplore -nologo -v q
cd stubs/iexplore/bin/Debug/net48
mono iexplore.exe /regasm Adminka.dll
exec ./iexplore iexplore.exe "$@"
