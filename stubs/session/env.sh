# The sample session's environment: what the native stand-in (libhdxhost.so) reads as the session host's
# state, where Mono finds the session's registry and where the icasession stand-in finds its counters
# (both prepared by prepare.sh). Source it: . stubs/session/env.sh
export MONO_REGISTRY_PATH="$HOME/.hdx-session/registry"
export HDX_COUNTERS="$HOME/.hdx-session/counters.txt"
export HDX_SESSION_ID=2
export HDX_SESSION_PROTOCOL=1
export HDX_CHANNELS="CTXCPM ,CTXMM  ,CTXFLSH,CTXTW  ,CTXSCRD,CTXGUSB"
export HDX_WINDOWS="ObrotroToroWindowClass|Toro Flash - product tour;ReportViewerClass|Quarterly report"
export HDX_READERS="Obrotro Smart Card Reader 0|3B074F42524F54524F"
