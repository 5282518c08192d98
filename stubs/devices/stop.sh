#!/bin/sh
# Stops the device stand-ins that start.sh started for WORKDIR (by the process ids it kept).
# Usage: stop.sh WORKDIR
work=$(cd "${1:?usage: stop.sh WORKDIR}" && pwd)
run="$work/.devices"
[ -f "$run/pids" ] || exit 0
for pid in $(cat "$run/pids"); do kill "$pid" 2>/dev/null; done
rm -f "$run/pids" "$run/ready" "$work/COM1" "$work/COM2" "$work/COM3" "$work/COM7" "$work/COM8"
