#!/usr/bin/env bash
# Starts a gateway program from its own output folder under Mono, with stubs/ (cmd.exe) on PATH:
#   ./start-gateway.sh sgip     (APPSGIP.exe, 007)
#   ./start-gateway.sh cmpp2    (APPCMPP2.exe, 006)
# It needs an X display: DISPLAY, or :99 from "Xvfb :99 &". Build first with dotnet build Backend.sln.
set -e
here=$(cd "$(dirname "$0")" && pwd)
case "$1" in
  sgip) cd "$here/007_TalveLiaSMSAPPSGIP/bin/Debug/net48"; exe=APPSGIP.exe ;;
  cmpp2) cd "$here/006_TalveLiaSMSAPPCMPP2/bin/Debug/net48"; exe=APPCMPP2.exe ;;
  *) echo "usage: $0 sgip|cmpp2" >&2; exit 2 ;;
esac
export MONO_IOMAP=all PATH="$here/stubs:$PATH" DISPLAY="${DISPLAY:-:99}"
exec mono "$exe"
