#!/usr/bin/env bash
# Starts a simulated station and runs the example against it.
#
#   examples/run.sh usb [TYPE] [simulator options]   station on a pty pair (socat)
#   examples/run.sh eth [TYPE] [simulator options]   station on TCP, found by the UDP search; both
#                                                    run in network namespaces made here (root)
#   examples/run.sh detect <samples.csv>             soldering detection over a CSV file
# TYPE: SOLD (default), HA, PH, FE, SF, CL.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
root=$(cd "$here/.." && pwd)
mode=${1:-usb}; shift || true
dotnet build "$root/examples/LannoTia.Example/LannoTia.Example.csproj" -o /tmp/lannotia-example -v q -nologo >&2
example=(dotnet /tmp/lannotia-example/LannoTia.Example.dll)

if [ "$mode" = detect ]; then
  exec "${example[@]}" detect "$@"
fi

type=${1:-SOLD}; shift || true
case $mode in
usb)
  ports=$("$root/stubs/run-sim.sh" start example --type "$type" "$@")
  trap '"$root/stubs/run-sim.sh" stop example' EXIT
  LANNOTIA_SIM_PORTS=$ports "${example[@]}" usb 20
  ;;
eth)
  # Two namespaces joined by a veth pair on a private /24; the search broadcasts only there.
  lib=lannotia-lib sim=lannotia-sim net=10.213.77
  cleanup() { [ -z "${simpid:-}" ] || kill "$simpid" 2>/dev/null || true; ip netns del $lib 2>/dev/null || true; ip netns del $sim 2>/dev/null || true; }
  cleanup; trap cleanup EXIT
  ip netns add $lib; ip netns add $sim
  ip link add lt-lib netns $lib type veth peer name lt-sim netns $sim
  ip -n $lib addr add $net.1/24 dev lt-lib; ip -n $sim addr add $net.2/24 dev lt-sim
  for n in $lib $sim; do ip -n $n link set lo up; done
  ip -n $lib link set lt-lib up; ip -n $sim link set lt-sim up
  dotnet build "$root/stubs/StationSimulator/StationSimulator.csproj" -o /tmp/lannotia-sim/bin -v q -nologo >&2
  ip netns exec $sim dotnet /tmp/lannotia-sim/bin/StationSimulator.dll --tcp 64667 --type "$type" "$@" >/tmp/lannotia-sim/eth.log 2>&1 &
  simpid=$!
  ip netns exec $lib "${example[@]}" eth 25
  ;;
*) sed -n '2,9p' "$0" >&2; exit 2 ;;
esac
