#!/usr/bin/env bash
# Starts the program on Linux with the stand-ins: builds the user32 stand-in and the program, starts
# an X display (Xvfb) where DISPLAY is not set and a system tray (trayer) for the tray icon, then runs
# the program under Mono with the stand-in on LD_LIBRARY_PATH.
set -e
here=$(cd "$(dirname "$0")" && pwd)
make -s -C "$here/user32"
dotnet build "$here/../src" -nologo -v q
if [ -z "${DISPLAY:-}" ]; then
    export DISPLAY=:7
    Xvfb "$DISPLAY" -screen 0 1280x800x24 &
    sleep 1
fi
trayer --edge top --align right --widthtype pixel --width 100 --height 24 &
sleep 1
LD_LIBRARY_PATH="$here/user32" exec mono "$here/../src/bin/Debug/net48/DesktopManager.exe"
