#!/usr/bin/env bash
# Starts a gateway program from its own output folder under Mono, with stubs/ (cmd.exe) on PATH:
#   ./start-gateway.sh sgip     (APPSGIP.exe)
#   ./start-gateway.sh cmpp2    (APPCMPP2.exe)
# It needs an X display: DISPLAY, or :99 from "Xvfb :99 &". Build first with dotnet build Backend.sln.
set -e
here=$(cd "$(dirname "$0")" && pwd)
case "$1" in
  sgip) cd "$here/TalveLia.SMS.APPSGIP/bin/Debug/net48"; exe=APPSGIP.exe ;;
  cmpp2) cd "$here/TalveLia.SMS.APPCMPP2/bin/Debug/net48"; exe=APPCMPP2.exe ;;
  *) echo "usage: $0 sgip|cmpp2" >&2; exit 2 ;;
esac
export MONO_IOMAP=all PATH="$here/stubs:$PATH" DISPLAY="${DISPLAY:-:99}"
exec mono "$exe"
