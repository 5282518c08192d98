#!/bin/sh
# Starts the device stand-ins (see README, "Stand-ins") for a program run in WORKDIR:
# creates a pty pair per port with socat, links WORKDIR/COM1 (IR head), WORKDIR/COM2 (GPS) and
# WORKDIR/COM7 (ORION ME/CE transceiver) and WORKDIR/COM3 (VersaProbe) to the program's ends, and runs devices.py on the other
# ends with the data file WORKDIR/devices.json (copied from DATAFILE, or from
# stubs/devices/devices.json, when missing).
# Prints the LD_PRELOAD line that lets Mono's SerialPort open a pty. Stop with stop.sh WORKDIR.
# Usage: start.sh WORKDIR [DATAFILE]
set -e
here=$(cd "$(dirname "$0")" && pwd)
work=$(cd "${1:?usage: start.sh WORKDIR [DATAFILE]}" && pwd)
run="$work/.devices"
mkdir -p "$run"
if [ -f "$run/pids" ]; then "$here/stop.sh" "$work"; fi
mkdir -p "$run"
if [ ! -f "$work/devices.json" ]; then cp "${2:-$here/devices.json}" "$work/devices.json"; fi

shim="$here/../ptyserial/libptyserial.so"
if [ ! -f "$shim" ] || [ "$here/../ptyserial/ptyserial.c" -nt "$shim" ]; then
    gcc -shared -fPIC -O2 -o "$shim" "$here/../ptyserial/ptyserial.c" -ldl
fi

: > "$run/pids"
for port in COM1 COM2 COM3 COM7; do
    rm -f "$work/$port" "$run/$port"
    socat pty,raw,echo=0,link="$work/$port" pty,raw,echo=0,link="$run/$port" >/dev/null 2>"$run/socat-$port.log" &
    echo $! >> "$run/pids"
done
for i in $(seq 50); do
    [ -e "$work/COM1" ] && [ -e "$run/COM1" ] && [ -e "$work/COM2" ] && [ -e "$run/COM2" ] \
        && [ -e "$work/COM3" ] && [ -e "$run/COM3" ] && [ -e "$work/COM7" ] && [ -e "$run/COM7" ] && break
    sleep 0.1
done

rm -f "$run/ready"
python3 "$here/devices.py" --state "$work/devices.json" --ir "$run/COM1" --radio "$run/COM7" --gps "$run/COM2" --probe "$run/COM3" \
    --ready "$run/ready" >/dev/null 2>"$run/devices.log" &
echo $! >> "$run/pids"
for i in $(seq 50); do [ -f "$run/ready" ] && break; sleep 0.1; done
[ -f "$run/ready" ] || { echo "device stand-ins did not start, see $run/devices.log" >&2; exit 1; }

# The ORION CE serial repeater makes its own pty, linked as WORKDIR/COM8 (data WORKDIR/repeater.json).
if [ ! -f "$work/repeater.json" ]; then cp "$here/repeater.json" "$work/repeater.json"; fi
python3 "$here/repeater.py" "$work/repeater.json" --link "$work/COM8" >/dev/null 2>"$run/repeater.log" &
echo $! >> "$run/pids"
for i in $(seq 50); do [ -e "$work/COM8" ] && break; sleep 0.1; done
echo "export LD_PRELOAD=$(cd "$(dirname "$shim")" && pwd)/libptyserial.so"
