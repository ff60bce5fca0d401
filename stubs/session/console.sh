#!/bin/bash
# Starts the Console in the sample session (prepare it first with prepare.sh).
here="$(cd "$(dirname "$0")" && pwd)"
. "$here/env.sh"
cd "$here/../../004_ObrotroHDXControlPanelConsole/bin/Debug" && exec mono Obrotro.HDX.ControlPanel.Console.exe "$@"
