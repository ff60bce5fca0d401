#!/bin/bash
# Starts the Console in the sample session (prepare it first with prepare.sh), in the process of the
# icasession stand-in that serves the session's performance counters.
here="$(cd "$(dirname "$0")" && pwd)"
. "$here/env.sh"
cd "$here/../../004_ObrotroHDXControlPanelConsole/bin/Debug" && exec mono ../../../stubs/icasession/bin/Debug/icasession.exe Obrotro.HDX.ControlPanel.Console.exe "$@"
