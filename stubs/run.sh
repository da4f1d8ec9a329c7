#!/usr/bin/env bash
# Starts a virtual serial cable (socat), the stand-in radio on one end and the program on the other,
# both with the pty modem-line shim preloaded. Stops the cable and the stand-in when the window closes.
# Usage: stubs/run.sh [MYT-390|MYT-369|Q75] [band] [echo]
set -e
cd "$(dirname "$0")/.."
gcc -shared -fPIC -O2 -o stubs/ptymodem.so stubs/ptymodem.c -ldl
dotnet build -v q -nologo src/CPS_NoneDisplay.csproj
dotnet build -v q -nologo stubs/RadioStub/RadioStub.csproj
cable=$(mktemp -d)
socat pty,raw,echo=0,link="$cable/A" pty,raw,echo=0,link="$cable/B" &
socat_pid=$!
trap 'kill $stub_pid $socat_pid 2>/dev/null; rm -rf "$cable"' EXIT
while [ ! -e "$cable/A" ] || [ ! -e "$cable/B" ]; do sleep 0.1; done
export LD_PRELOAD="$PWD/stubs/ptymodem.so"
mono stubs/RadioStub/bin/Debug/net48/RadioStub.exe "$cable/A" "$@" &
stub_pid=$!
echo "Serial port to type in the window: $cable/B"
mono src/bin/Debug/net48/CPS_NoneDisplay.exe
