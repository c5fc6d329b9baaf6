#!/usr/bin/env bash
# Stand-in for a station on a USB cable: a socat pty pair with the station simulator on one end.
#
#   stubs/run-sim.sh start <name> [StationSimulator options]   prints the library-side pty path
#   stubs/run-sim.sh stop <name>
#
# Files in $SIM_DIR (default /tmp/lannotia-sim): <name>.lib (give it to the library, e.g.
# LANNOTIA_SIM_PORTS=<path>), <name>.sim (the simulator's end), <name>.log (its output), <name>.ctl
# (a FIFO on its stdin: echo "solder 3" > <name>.ctl). Example:
#   export LANNOTIA_SIM_PORTS=$(stubs/run-sim.sh start sold --type SOLD --model DDE_CAP26_7)
# Ethernet stations (--tcp) run inside a network namespace the caller makes (as examples/run.sh eth does).
set -euo pipefail
SIM_DIR=${SIM_DIR:-/tmp/lannotia-sim}
here=$(cd "$(dirname "$0")" && pwd)
cmd=${1:-}; name=${2:-}
[ -n "$cmd" ] && [ -n "$name" ] || { sed -n '2,12p' "$0" >&2; exit 2; }
shift 2
mkdir -p "$SIM_DIR"
case $cmd in
start)
  command -v socat >/dev/null || { echo "run-sim: socat is missing (apt-get install -y socat)" >&2; exit 1; }
  if ! dotnet build "$here/StationSimulator/StationSimulator.csproj" -o "$SIM_DIR/bin" -v q -nologo >"$SIM_DIR/build.log" 2>&1; then
    cat "$SIM_DIR/build.log" >&2; exit 1
  fi
  rm -f "$SIM_DIR/$name.lib" "$SIM_DIR/$name.sim" "$SIM_DIR/$name.ctl"
  socat pty,raw,echo=0,link="$SIM_DIR/$name.lib" pty,raw,echo=0,link="$SIM_DIR/$name.sim" </dev/null >/dev/null 2>&1 &
  echo $! > "$SIM_DIR/$name.socat.pid"
  for _ in $(seq 50); do [ -e "$SIM_DIR/$name.sim" ] && break; sleep 0.1; done
  mkfifo "$SIM_DIR/$name.ctl"
  dotnet "$SIM_DIR/bin/StationSimulator.dll" --serial "$SIM_DIR/$name.sim" "$@" <>"$SIM_DIR/$name.ctl" >"$SIM_DIR/$name.log" 2>&1 &
  echo $! > "$SIM_DIR/$name.sim.pid"
  echo "$SIM_DIR/$name.lib"
  ;;
stop)
  for p in sim socat; do
    if [ -f "$SIM_DIR/$name.$p.pid" ]; then kill "$(cat "$SIM_DIR/$name.$p.pid")" 2>/dev/null || true; rm -f "$SIM_DIR/$name.$p.pid"; fi
  done
  rm -f "$SIM_DIR/$name.ctl"
  ;;
*) echo "run-sim: unknown command $cmd" >&2; exit 2 ;;
esac
