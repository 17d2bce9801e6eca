#!/usr/bin/env bash
# Runs a LAN scan where it can reach nothing but the LAN device stand-in: two network namespaces
# made for this run, joined by a veth pair (scan side 10.77.0.1/24, device side 10.77.0.2/24).
# The stand-in runs in one, the given command in the other; both are torn down afterwards.
# Needs root (ip netns).
#   usage: netns-run.sh <stand-in command...> -- <command...>
#   e.g.   netns-run.sh mono LanDevice.exe serial=10004711 -- mono LanBrowse.exe
set -euo pipefail
if [ "$(id -u)" != 0 ]; then echo "netns-run.sh: needs root (ip netns)" >&2; exit 77; fi
device=()
while [ $# -gt 0 ] && [ "$1" != "--" ]; do device+=("$1"); shift; done
if [ $# -lt 2 ] || [ ${#device[@]} -eq 0 ]; then echo "usage: $0 <stand-in command...> -- <command...>" >&2; exit 2; fi
shift

ns_dev="landev$$"
ns_scan="lanscan$$"
log="$(mktemp)"
pid=""
cleanup() {
  if [ -n "$pid" ]; then kill "$pid" 2>/dev/null || true; wait "$pid" 2>/dev/null || true; fi
  ip netns del "$ns_dev" 2>/dev/null || true
  ip netns del "$ns_scan" 2>/dev/null || true
  sed 's/^/[LanDevice] /' "$log" >&2 || true
  rm -f "$log"
}
trap cleanup EXIT

ip netns add "$ns_dev"
ip netns add "$ns_scan"
# the pair is made inside the namespaces: it never exists in the machine's own namespace
ip -n "$ns_dev" link add vdev type veth peer name vscan netns "$ns_scan"
ip -n "$ns_dev" addr add 10.77.0.2/24 brd + dev vdev
ip -n "$ns_scan" addr add 10.77.0.1/24 brd + dev vscan
ip -n "$ns_dev" link set vdev up
ip -n "$ns_scan" link set vscan up
# loopback up too: the Windows Forms of Mono make a loopback socket pair at start
ip -n "$ns_dev" link set lo up
ip -n "$ns_scan" link set lo up

ip netns exec "$ns_dev" "${device[@]}" >"$log" 2>&1 &
pid=$!
for _ in $(seq 100); do
  grep -q listening "$log" && break
  kill -0 "$pid" 2>/dev/null || { echo "netns-run.sh: stand-in ended" >&2; exit 1; }
  sleep 0.1
done
# the veth link needs a moment before it carries packets
for _ in $(seq 50); do
  ip -n "$ns_scan" link show vscan | grep -q 'state UP' && break
  sleep 0.1
done

rc=0
ip netns exec "$ns_scan" "$@" || rc=$?
exit $rc
