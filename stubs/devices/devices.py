#!/usr/bin/env python3
"""Stand-in for the devices on the handheld's serial ports (see README, "Stand-ins"):
the IR head with what sits in front of it (an E-Series valve, an ORION ME endpoint with that valve
behind it, or an ORION CE endpoint), and the ORION ME / CE radio transceiver with the ME endpoint in
range (its valve answers force-update, get-status and set-position over the air).

State lives in a JSON data file (devices.json): it is read again whenever it changes on disk, and
written back whenever the program changes something (valve position, operating mode...).
The framing is the project's plain framing, written here from its description, not from its code:
  IR request  0x5A type len payload cs     IR reply  0xA5 type len payload cs
  IR wake-up  a run of 0x55, which an ME endpoint or valve answers with one 0x55
  radio       0x7E len body cs (both ways)
  checksums make the sum of the frame's bytes (radio: from len on) 0 mod 256.
"""
import argparse
import json
import os
import struct
import sys
import threading
import time

EPOCH_2000 = 946684800  # 2000-01-01 UTC, the ORION ME time origin
SLEEP_AFTER = 3.0        # an ME endpoint or valve falls asleep after this many idle seconds


class State:
    """The data file, shared by both ports."""

    def __init__(self, path):
        self.path = path
        self.lock = threading.RLock()
        self.data = {}
        self.mtime = None
        self.load()

    def load(self):
        with self.lock:
            mtime = os.stat(self.path).st_mtime_ns
            if mtime != self.mtime:
                with open(self.path) as f:
                    self.data = json.load(f)
                self.mtime = mtime
            self.advance_valve()
            return self.data

    def save(self):
        with self.lock:
            tmp = self.path + '.tmp'
            with open(tmp, 'w') as f:
                json.dump(self.data, f, indent=2)
            os.replace(tmp, self.path)
            self.mtime = os.stat(self.path).st_mtime_ns

    def advance_valve(self):
        """Moves the valve toward its target at its speed (units a second)."""
        valve = self.data.get('valve', {})
        if 'target' not in valve:
            return
        elapsed = time.time() - valve['move_started']
        step = int(elapsed * valve.get('speed', 40))
        start, target = valve['move_from'], valve['target']
        if step >= abs(target - start):
            valve['position'] = target
            valve['stroke_count'] = valve.get('stroke_count', 0) + 1
            valve['movement_time'] = int(time.time()) - EPOCH_2000
            for key in ('target', 'move_started', 'move_from'):
                del valve[key]
            self.save()
        else:
            position = start + step if target > start else start - step
            if position != valve['position']:
                valve['position'] = position
                self.save()

    def move_valve(self, target):
        with self.lock:
            valve = self.load()['valve']
            valve['move_from'] = valve['position']
            valve['target'] = target
            valve['move_started'] = time.time()
            self.save()


def log(text):
    """What the program sent, for whoever reads WORKDIR/.devices/devices.log."""
    print('%.3f %s' % (time.time(), text), file=sys.stderr, flush=True)


def u16(value):
    return struct.pack('<H', value & 0xFFFF)


def u32(value):
    return struct.pack('<I', value & 0xFFFFFFFF)


def checksum(data):
    return (-sum(data)) & 0xFF


class Port:
    def __init__(self, path):
        self.fd = os.open(path, os.O_RDWR | os.O_NOCTTY)

    def read(self):
        try:
            return os.read(self.fd, 256)
        except OSError:
            time.sleep(0.05)
            return b''

    def write(self, data):
        os.write(self.fd, bytes(data))


class IRHead:
    """The IR head and the device held in front of it (ir_head.device)."""

    def __init__(self, port, state):
        self.port = port
        self.state = state
        self.awake_until = 0.0

    def run(self):
        buffer = bytearray()
        waking = False
        while True:
            data = self.port.read()
            if not data:
                continue
            buffer += data
            while buffer:
                if buffer[0] != 0x5A:
                    if buffer[0] == 0x55:
                        self.awake_until = time.time() + SLEEP_AFTER
                        if not waking and self.state.load().get('ir_head', {}).get('device') in ('valve', 'me_endpoint'):
                            self.port.write([0x55])  # the sign that it woke, once a run
                        waking = True
                    del buffer[0]
                    continue
                waking = False
                if len(buffer) < 3 or len(buffer) < buffer[2] + 4:
                    break
                frame = bytes(buffer[:buffer[2] + 4])
                del buffer[:len(frame)]
                if sum(frame) & 0xFF:
                    continue  # a damaged request gets no answer
                self.request(frame[1], frame[3:-1])

    def request(self, message_type, payload):
        with self.state.lock:
            data = self.state.load()
            head = data.get('ir_head', {})
            device = head.get('device', 'none')
            if device in ('valve', 'me_endpoint'):
                if time.time() > self.awake_until:
                    return  # asleep: only the wake-up run reaches it
                self.awake_until = time.time() + SLEEP_AFTER
            log('IR %s 0x%02X %s' % (device, message_type, bytes(payload).hex()))
            handler = {'valve': self.valve, 'me_endpoint': self.me_endpoint, 'ce_endpoint': self.ce_endpoint}.get(device)
            reply = handler(data, message_type, payload) if handler else None
        if reply is None:
            return
        frame = bytearray([0xA5, message_type, len(reply)]) + reply
        frame.append(checksum(frame))
        if head.get('corrupt_checksum'):
            frame[-1] ^= 0xFF
        time.sleep(0.02)
        self.port.write(frame)

    def valve(self, data, message_type, payload):
        valve = data['valve']
        if message_type == 0x01:
            return bytes([1, 0, valve.get('firmware_type', 4), 0])
        if message_type == 0x05:
            return u32(valve['serial'])
        if message_type == 0x13:
            return u16(valve['status'])
        if message_type == 0x32:
            return u16(valve['stroke_count'])
        if message_type == 0x1B:
            return bytes([valve['operating_mode']])
        if message_type == 0x1C and len(payload) >= 1:
            valve['operating_mode'] = payload[0]
            self.state.save()
            return bytes([payload[0]])
        return self.valve_motion(valve, message_type, payload)

    def valve_motion(self, valve, message_type, payload):
        if message_type == 0x1F:
            return bytes([valve['position']])
        if message_type == 0x20 and len(payload) >= 2:
            self.state.move_valve(payload[1])
            return bytes([0])
        return None

    def me_endpoint(self, data, message_type, payload):
        endpoint, valve = data['me_endpoint'], data['valve']
        if message_type == 0x01:
            return bytes([1, 0, 0x00, 0])
        if message_type == 0x05:
            return u32(endpoint['serial'] + 1)
        if message_type == 0x61:
            return bytes([0 if endpoint.get('valve_attached', True) else 1])
        if message_type == 0x38:
            return u32(valve['serial'])
        if message_type == 0x39:
            return valve_record(valve)
        return self.valve_motion(valve, message_type, payload)

    def ce_endpoint(self, data, message_type, payload):
        endpoint = data['ce_endpoint']
        if message_type == 0x10:
            return bytes([endpoint['endpoint_type']] + list(endpoint.get('status', [0, 0, 0, 0])))
        if message_type == 0x11 and len(payload) >= 1 and payload[0] == endpoint['endpoint_type']:
            return u32(endpoint['serial'])
        return None


def valve_record(valve):
    """The valve record an ME endpoint keeps: serial, -, position, strokes, status,
    endpoint valve status, -, last movement time."""
    return (u32(valve['serial']) + bytes([0, valve['position']]) + u16(valve['stroke_count'])
            + u16(valve['status']) + bytes([valve.get('endpoint_status', 0), 0, 0, 0, 0])
            + u32(valve.get('movement_time', 0)))


class Transceiver:
    """The ORION ME / CE radio transceiver and the ME endpoint in range."""

    def __init__(self, port, state):
        self.port = port
        self.state = state
        self.write_lock = threading.Lock()

    def send(self, body):
        frame = bytearray([0x7E, len(body)]) + body
        frame.append(checksum(frame[1:]))
        if self.state.data.get('transceiver', {}).get('corrupt_checksum'):
            frame[-1] ^= 0xFF
        with self.write_lock:
            self.port.write(frame)

    def model(self):
        return self.state.load().get('transceiver', {}).get('model', 'none')

    def run(self):
        threading.Thread(target=self.endpoint_messages, daemon=True).start()
        buffer = bytearray()
        while True:
            data = self.port.read()
            if not data:
                continue
            buffer += data
            while buffer:
                if buffer[0] != 0x7E:
                    del buffer[0]
                    continue
                if len(buffer) < 2 or len(buffer) < buffer[1] + 3:
                    break
                frame = bytes(buffer[:buffer[1] + 3])
                del buffer[:len(frame)]
                if sum(frame[1:]) & 0xFF == 0:
                    self.command(frame[2:-1])

    def command(self, body):
        with self.state.lock:
            model = self.model()
            transceiver = self.state.data.get('transceiver', {})
        log('radio %s %s' % (model, bytes(body).hex()))
        if model not in ('ME', 'CE') or not body:
            return
        if body[0] == ord('V'):
            major = transceiver.get('major', 'H' if model == 'ME' else 'C')
            self.send(bytearray([ord('V'), ord(major), transceiver.get('minor', 0)]))
        elif body[0] == ord('R'):
            self.send(bytearray([ord('R'), ord(transceiver.get('rf_major', 'R')), transceiver.get('rf_minor', 0)]))
        elif body[0] == ord('T') and len(body) >= 7 and body[5] == ord('V'):
            destination = struct.unpack('<I', body[1:5])[0]
            threading.Timer(0.2, self.valve_request, (destination, body[6], body[7:])).start()

    def valve_request(self, destination, message_type, data):
        with self.state.lock:
            state = self.state.load()
            endpoint, valve = state['me_endpoint'], state['valve']
            if self.model() != 'ME' or destination != endpoint['serial'] or not endpoint.get('in_range', True):
                return
            if message_type == 0x03:
                if len(data) < 5 or struct.unpack('<I', data[:4])[0] != valve['serial']:
                    return
                self.state.move_valve(data[4])
            elif message_type not in (0x01, 0x02):
                return
            record = (u32(valve['serial']) + bytes([valve['position']]) + u16(valve['stroke_count'])
                      + u16(valve['status']) + bytes([valve.get('endpoint_status', 0)])
                      + u32(valve.get('movement_time', 0)))
        self.send(bytearray(b'E') + u32(destination) + bytes([ord('V'), message_type]) + record)

    def endpoint_messages(self):
        while True:
            with self.state.lock:
                state = self.state.load()
                endpoint = state.get('me_endpoint', {})
                heard = self.model() == 'ME' and endpoint.get('in_range', True)
            time.sleep(endpoint.get('mobile_interval', 2.0))
            if heard:
                self.send(bytearray(b'M') + u32(endpoint['serial']))


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument('--state', required=True, help='the JSON data file')
    parser.add_argument('--ir', help='device side of the IR head port')
    parser.add_argument('--radio', help='device side of the transceiver port')
    parser.add_argument('--hold', action='append', default=[],
                        help='program side of a port, kept open so the pty lives on when the program closes it')
    parser.add_argument('--ready', help='file written once the stand-ins listen')
    args = parser.parse_args()

    state = State(args.state)
    held = [os.open(path, os.O_RDWR | os.O_NOCTTY | os.O_NONBLOCK) for path in args.hold]
    threads = []
    if args.ir:
        threads.append(threading.Thread(target=IRHead(Port(args.ir), state).run, daemon=True))
    if args.radio:
        threads.append(threading.Thread(target=Transceiver(Port(args.radio), state).run, daemon=True))
    for thread in threads:
        thread.start()
    if args.ready:
        with open(args.ready, 'w') as f:
            f.write(str(os.getpid()))
    for thread in threads:
        thread.join()


if __name__ == '__main__':
    main()
