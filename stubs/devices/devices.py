#!/usr/bin/env python3
"""Stand-in for the devices on the handheld's serial ports (see README, "Stand-ins"):
the IR head with what sits in front of it (an E-Series valve, an ORION ME endpoint with that valve
behind it, an ORION CE endpoint, or an ORION Cellular / Cellular V5 (LTE) endpoint: the ME and CE answer
each request written at the top of FieldSoftware/Orion/OrionMeIRCommunications.cs and
OrionCeIRCommunications.cs, the cellular ones those of OrionCellularIRCommunications.cs (a firmware
upgrade's too), the ME and cellular ones also the OrionEndpointUtility's auto-sensing wake-up), the
ORION ME / CE radio transceiver with the endpoints in range (their mobile messages; the ME ones answer
the radio requests of OrionMeRFCommunications.cs, discovery mode and the gateway ping, and the ME's
valve force-update, get-status and set-position over the air; the ME transceiver also works through its
static queue), the GPS, and the VersaProbe.

State lives in a JSON data file (devices.json): it is read again whenever it changes on disk, and
written back whenever the program changes something (valve position, operating mode...).
The framing is the project's plain framing, written here from its description, not from its code:
  IR request  0x5A type len payload cs     IR reply  0xA5 type len payload cs
              (len 0xFF: the payload's length follows as uint16)
  IR wake-up  a run of 0x55, which an ME endpoint or valve answers with one 0x55
  radio       0x7E len body cs (both ways)
  checksums make the sum of the frame's bytes (radio: from len on) 0 mod 256.
"""
import argparse
import collections
import json
import os
import struct
import sys
import threading
import time

EPOCH_2000 = 946684800  # 2000-01-01 UTC, the ORION ME time origin
SLEEP_AFTER = 3.0        # an ME endpoint or valve falls asleep after this many idle seconds
GAS_TYPES = (3, 6, 10, 18, 22, 33, 34, 39, 41, 44)  # the EndpointType values of gas meters
GAS_KEYS = ('drive_circle', 'rollover', 'numerator', 'denominator', 'direction')  # their status's extra fields
UNKNOWN = 0x7FFFFFFF     # an ORION ME coordinate that is not known
PAGE = 16                # profile reads in one answer
HISTORY_PAGE = 15        # ORION ME interval history records (16 bytes each) in one answer
ME_WRITES = (0x45, 0x47, 0x48, 0x4A, 0x4C, 0x4D, 0x4E, 0x50, 0x56, 0x58, 0x5C, 0x5D)
CE_MODES = {0x16: 1, 0x17: 0, 0x18: 2}  # start / stop / pause radio: Normal / Inactive / Standby
CELLULAR_WRITES = (0x45, 0x47, 0x48, 0x4C, 0x4D, 0x65, 0x67, 0x68, 0x6A, 0x6B, 0x6C, 0x6F, 0x70, 0x71, 0x72, 0x73,
                   0x75, 0x76, 0x7A, 0x7D)
REGISTER_TYPES = {0: 69, 1: 60}  # V5 meter mode Encoded / PulseInput: its status's ENCODER_REGISTER / BASIC type
QUEUED_REQUESTS = {21: (0x5B, None), 22: (0x81, b''), 23: (0x49, b''), 24: (0x51, b'\x00'), 25: (0x50, b''),
                   26: (0x40, b''), 27: (0x82, None), 28: (0x46, b'\x00')}  # work item id: ORION ME radio request
CELLULAR_HISTORY_PAGE = 20  # cellular interval history reads in one answer (12 bytes each)


class State:
    """The data file, shared by both ports."""

    def __init__(self, path):
        self.path = path
        self.lock = threading.RLock()
        self.data = {}
        self.text = None
        self.load()

    def load(self):
        """The file as it is now, by its text (a change within the file system's clock tick keeps its time)."""
        with self.lock:
            with open(self.path) as f:
                text = f.read()
            if text != self.text:
                try:
                    self.data = json.loads(text)
                    self.text = text
                except ValueError:
                    pass  # caught while being written: read again next time
            self.advance_valve()
            return self.data

    def save(self):
        with self.lock:
            tmp = self.path + '.tmp'
            self.text = json.dumps(self.data, indent=2)
            with open(tmp, 'w') as f:
                f.write(self.text)
            os.replace(tmp, self.path)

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


def frame_bounds(buffer):
    """Where the payload of the IR frame at the buffer's start begins and where the frame ends (a
    length byte of 0xFF is followed by the payload's length as uint16); None while it is incomplete."""
    if len(buffer) < 3 or (buffer[2] == 0xFF and len(buffer) < 5):
        return None
    start, length = (5, struct.unpack('<H', bytes(buffer[3:5]))[0]) if buffer[2] == 0xFF else (3, buffer[2])
    return (start, start + length + 1) if len(buffer) >= start + length + 1 else None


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
                    elif buffer[0] == 0x95:
                        self.auto_sense()
                    del buffer[0]
                    continue
                waking = False
                found = frame_bounds(buffer)
                if not found:
                    break
                start, end = found
                frame = bytes(buffer[:end])
                del buffer[:end]
                if sum(frame) & 0xFF:
                    continue  # a damaged request gets no answer
                self.request(frame[1], frame[start:-1])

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
            handler = {'valve': self.valve, 'me_endpoint': self.me_endpoint, 'ce_endpoint': self.ce_endpoint,
                       'cellular_endpoint': self.cellular_endpoint, 'cellular_v5_endpoint': self.cellular_endpoint}.get(device)
            try:
                reply = handler(data, message_type, payload) if handler else None
            except (IndexError, KeyError, struct.error) as error:
                log('IR no answer: %r' % error)  # a short request or a key missing from the data file
                reply = None
        if reply is None:
            return
        frame = bytearray([0xA5, message_type, len(reply)] if len(reply) < 0xFF else [0xA5, message_type, 0xFF]
                          + list(u16(len(reply)))) + reply
        frame.append(checksum(frame))
        self.send(head, frame)

    def send(self, head, frame):
        if head.get('corrupt_checksum'):
            frame[-1] ^= 0xFF
        time.sleep(0.02)
        self.port.write(frame)

    def auto_sense(self):
        """The auto-sensing wake-up (zeros, then 0x95): an ORION ME wakes and answers
        0x4B len [0x01 (ME), 0x00, cs], cs the sum of the bytes before it; an ORION cellular endpoint's
        bootloader answers [0x02, 0x04] (Cellular) or [0x02, 0x05] (Cellular V5 / LTE); nothing else answers."""
        with self.state.lock:
            head = self.state.load().get('ir_head', {})
        answer = {'me_endpoint': [0x01, 0x00], 'cellular_endpoint': [0x02, 0x04], 'cellular_v5_endpoint': [0x02, 0x05]}
        if head.get('device') not in answer:
            return
        log('IR %s auto-sensing wake-up' % head['device'])
        self.awake_until = time.time() + SLEEP_AFTER
        frame = bytearray([0x4B, 3] + answer[head['device']])
        frame.append(sum(frame) & 0xFF)
        self.send(head, frame)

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
        if 0x40 <= message_type <= 0x5D:
            return self.orion_me(data['me_endpoint'], message_type, payload)
        endpoint, valve = data['me_endpoint'], data['valve']
        if message_type == 0x01:
            return bytes([1, 0, 0x00, 0])
        if message_type == 0x05:
            return u32(endpoint['serial'] + 1)
        if message_type == 0x61:
            return bytes([0 if endpoint.get('valve_attached', True) else 1])
        if message_type in (0x1F, 0x20, 0x38, 0x39) and not endpoint.get('valve_attached', True):
            return None  # no valve behind it to answer
        if message_type == 0x38:
            return u32(valve['serial'])
        if message_type == 0x39:
            return valve_record(valve)
        if message_type == 0x74:
            return self.me_memory(endpoint, payload)
        return self.valve_motion(valve, message_type, payload)

    def orion_me(self, endpoint, message_type, payload):
        """ORION ME requests 0x40-0x5D; a [unit] of 1 is the second unit: unit_b, whose keys fall back
        to the first unit's (a single endpoint without unit_b answers with its one unit)."""
        second = payload[:1] == b'\x01' and 'unit_b' in endpoint
        unit = collections.ChainMap(endpoint['unit_b'], endpoint) if second else endpoint
        if message_type in ME_WRITES:
            if message_type in refused(endpoint):
                return bytes([1])
            self.me_write(endpoint, unit, message_type, payload)
            self.state.save()
            return bytes([0])
        if message_type == 0x40:
            firmware = endpoint['firmware']
            return bytes([firmware['type'], firmware['major'], firmware['minor']])
        values = {0x41: 'serial', 0x42: 'reading', 0x43: 'midnight_reading'}
        if message_type in values:
            return u32(unit[values[message_type]])
        if message_type == 0x44:
            return bytes([endpoint['operating_mode']])
        if message_type == 0x46:
            return me_status(unit['status'])
        if message_type == 0x49:
            location = endpoint.get('location') or {}
            return struct.pack('<ii', coordinate(location.get('latitude')), coordinate(location.get('longitude')))
        if message_type == 0x4B:
            return u32(int(time.time()) + endpoint.get('time_offset', 0) - EPOCH_2000)
        if message_type == 0x4F:
            return bytes([endpoint['battery']])
        if message_type == 0x51:
            study = endpoint.get('flow_rate_study', {})
            rates = study.get('rates', []) if study.get('started') else []
            return bytes([len(rates)]) + b''.join(u16(rate) for rate in rates)
        if message_type == 0x57:
            return bytes([endpoint['profile_interval']])
        if message_type == 0x59:
            return bytes([1 if endpoint.get('data_profile_mode') else 0])
        if message_type == 0x5B:
            return history(unit.get('interval_history', []), endpoint['profile_interval'], endpoint, payload)
        return None

    def me_write(self, endpoint, unit, message_type, payload):
        """Force meter read (0x4D) changes nothing here; in discovery mode (0x4E) the endpoint sends 'D'
        over the air instead of its mobile message until it is pinged; a new profile interval clears the
        interval history."""
        if message_type == 0x45:
            endpoint['operating_mode'] = payload[0]
        elif message_type == 0x47:
            unit['status'] = read_me_status(payload[1], payload[2:])
        elif message_type == 0x48:
            unit['reading'] = struct.unpack('<I', payload[1:5])[0]
        elif message_type == 0x4A:
            latitude, longitude = [None if value == UNKNOWN else value / 1000000.0
                                   for value in struct.unpack('<ii', payload[:8])]
            endpoint['location'] = (None if latitude is None and longitude is None
                                    else {'latitude': latitude, 'longitude': longitude})
        elif message_type == 0x4C:
            endpoint['time_offset'] = struct.unpack('<I', payload[:4])[0] + EPOCH_2000 - int(time.time())
        elif message_type == 0x4E:
            endpoint['discovery_mode'] = True
        elif message_type == 0x50:
            endpoint.setdefault('flow_rate_study', {})['started'] = True
        elif message_type == 0x56:
            if endpoint['profile_interval'] != payload[0]:
                for each in [endpoint] + ([endpoint['unit_b']] if 'unit_b' in endpoint else []):
                    each['interval_history'] = []
            endpoint['profile_interval'] = payload[0]
        elif message_type == 0x58:
            unit['interval_history'] = []
        elif message_type in (0x5C, 0x5D):
            self.me_bootload(endpoint, message_type, payload)

    def me_bootload(self, endpoint, message_type, payload):
        """The ME bootloader: 0x5C [uint16 byte count][uint32 password][uint16 version][uint32 checksum]
        starts it, 0x5D blocks follow; once the count is in, an image whose byte sum is the checksum
        makes the version (major << 8 | minor) the endpoint's firmware."""
        if message_type == 0x5C:
            count, _, version, check = struct.unpack('<HIHI', payload[:12])
            endpoint['bootloader'] = {'count': count, 'version': version, 'checksum': check, 'received': 0, 'sum': 0}
            return
        boot = endpoint.get('bootloader')
        if not boot:
            return
        block = payload[:max(0, boot['count'] - boot['received'])]
        boot['received'] += len(block)
        boot['sum'] += sum(block)
        if boot['received'] >= boot['count']:
            del endpoint['bootloader']
            loaded = boot['sum'] & 0xFFFFFFFF == boot['checksum']
            if loaded:
                endpoint['firmware'].update(major=boot['version'] >> 8, minor=boot['version'] & 0xFF)
            log('IR me_endpoint bootload %s' % ('done' if loaded else 'checksum mismatch'))

    def me_memory(self, endpoint, payload):
        """0x74 write endpoint memory [uint16 address][2 bytes]: the leak counter is at 0x19A2."""
        if 0x74 in refused(endpoint):
            return bytes([1])
        if struct.unpack('<H', payload[:2])[0] == 0x19A2:
            endpoint['leak_counter'] = struct.unpack('<H', payload[2:4])[0]
            self.state.save()
        return bytes([0])

    def ce_endpoint(self, data, message_type, payload):
        """ORION CE requests 0x10-0x21; reads that name the endpoint type (and serial) answer only its own."""
        endpoint = data['ce_endpoint']
        kind = endpoint['endpoint_type']
        if message_type == 0x10:
            return ce_status(endpoint)
        if message_type in (0x11, 0x12) and payload[:1] == bytes([kind]):
            return u32(endpoint['serial' if message_type == 0x11 else 'reading'])
        if message_type == 0x13 and payload[:5] == bytes([kind]) + u32(endpoint['serial']):
            return bytes([endpoint.get('operating_mode', 1)])
        if 0x14 <= message_type <= 0x1D:
            if message_type in refused(endpoint):
                return bytes([1])
            self.ce_write(endpoint, message_type, payload)
            self.state.save()
            return bytes([0])
        if message_type == 0x1E:
            return u16(endpoint.get('profile_interval', 60))
        if message_type == 0x21:
            return bytes([1 if endpoint.get('profiling') else 0])
        if message_type == 0x20:
            reads = interval_reads(endpoint.get('profile_reads', []), endpoint.get('profile_interval', 60),
                                   struct.unpack('<H', payload[:2])[0])
            return bytes([len(reads)]) + b''.join(u32(at) + u32(read) for at, read in reads)
        return None

    def ce_write(self, endpoint, message_type, payload):
        if message_type == 0x14:
            endpoint['status'] = [payload[0]] + list(endpoint.get('status', [0, 0, 0, 0]))[1:]
        elif message_type == 0x15:
            endpoint['reading'] = struct.unpack('<I', payload[:4])[0]
        elif message_type in CE_MODES:
            endpoint['operating_mode'] = CE_MODES[message_type]
        elif message_type == 0x19:
            endpoint['high_power_minutes'] = payload[0]
        else:
            if message_type == 0x1D and struct.unpack('<H', payload[:2])[0] != endpoint.get('profile_interval', 60):
                endpoint['profile_reads'] = []  # a new interval clears the profile
            key, layout = {0x1A: ('numerator', '<H'), 0x1B: ('denominator', '<H'), 0x1C: ('rollover', '<I'),
                           0x1D: ('profile_interval', '<H')}[message_type]
            endpoint[key] = struct.unpack(layout, payload[:struct.calcsize(layout)])[0]

    def cellular_endpoint(self, data, message_type, payload):
        """ORION Cellular (v4) and V5 requests (0x41-0x7D); a cellular endpoint does not fall asleep. Its
        status is laid out as the ME's; interval_history, newest first, is [reading, status bits]. 0x7A
        blocks [uint16 index][data] and 0x7D [uint32 length][uint32 byte sum][version text] load a new
        firmware; a soft reset (0x6F) keeps the modem initializing for reset_seconds."""
        endpoint = data[data['ir_head']['device']]
        if message_type in CELLULAR_WRITES:
            if message_type in refused(endpoint) or not self.cellular_write(endpoint, message_type, payload):
                return bytes([1])
            self.state.save()
            return bytes([0])
        offset = endpoint.get('time_offset', 0)
        values = {0x41: endpoint['serial'], 0x42: endpoint['reading'], 0x4B: int(time.time()) + offset - EPOCH_2000,
                  0x62: endpoint.get('last_reading', 0), 0x66: endpoint.get('product_code', 0),
                  0x77: endpoint.get('last_call_in') or 0, 0x7B: len(endpoint.get('interval_history', []))}
        if message_type in values:
            return u32(values[message_type])
        texts = {0x60: 'firmware', 0x61: 'hardware'}
        if message_type in texts:
            return endpoint[texts[message_type]].encode('ascii')
        if message_type == 0x64:
            return '\n'.join('%s=%s' % item for item in endpoint['modem'].items()).encode('ascii')
        if message_type == 0x69:
            return self.network_line(endpoint).encode('ascii')
        if message_type == 0x44:
            return bytes([endpoint['operating_mode']])
        if message_type == 0x46:
            return me_status(endpoint['status'])
        if message_type == 0x63:
            return bytes([endpoint.get('network_type', 0)])
        if message_type == 0x6D:
            return bytes([2 if time.time() < endpoint.get('reset_until', 0) else endpoint.get('modem_power', 0)])
        if message_type == 0x6E:
            return bytes.fromhex(endpoint['unique_id'])
        if message_type == 0x7C:
            reads = interval_reads(endpoint.get('interval_history', []), endpoint.get('profile_interval', 60),
                                   struct.unpack('<H', payload[1:3])[0], offset, min(payload[3], CELLULAR_HISTORY_PAGE))
            return bytes([len(reads)]) + b''.join(u32(at) + u32(read[0]) + u32(read[1]) for at, read in reads)
        return None

    def cellular_write(self, endpoint, message_type, payload):
        """Force read (0x4D) takes the meter's reading now (last_reading); reset (0x65) restarts the endpoint
        (counted in resets); the V5 meter mode (0x6B) sets its status's register type; a firmware block out of
        turn, or an image whose length or byte sum is not what came, is refused (False)."""
        if message_type == 0x45:
            endpoint['operating_mode'] = payload[0]
        elif message_type == 0x47:
            endpoint['status'] = read_me_status(payload[1], payload[2:])
        elif message_type == 0x48:
            endpoint['reading'] = struct.unpack('<I', payload[1:5])[0]
        elif message_type == 0x4C:
            endpoint['time_offset'] = struct.unpack('<I', payload[:4])[0] + EPOCH_2000 - int(time.time())
        elif message_type == 0x4D:
            endpoint['last_reading'] = int(time.time()) + endpoint.get('time_offset', 0) - EPOCH_2000
        elif message_type == 0x65:
            endpoint['resets'] = endpoint.get('resets', 0) + 1
        elif message_type in (0x67, 0x68):
            self.start_network_test(endpoint)
        elif message_type == 0x6A:
            endpoint['registration_timeout'] = struct.unpack('<H', payload[:2])[0]
        elif message_type == 0x6B:
            endpoint['meter_mode'] = payload[0]
            endpoint['status']['endpoint_type'] = REGISTER_TYPES[payload[0]]
        elif message_type == 0x6C:
            endpoint['modem_power'] = payload[0]
        elif message_type == 0x6F:
            endpoint['reset_until'] = time.time() + endpoint.get('reset_seconds', 0)
        elif message_type == 0x70:
            endpoint['serial'] = struct.unpack('<I', payload[:4])[0]
        elif message_type in (0x71, 0x72, 0x73, 0x75):
            key = {0x71: 'primary_battery', 0x72: 'secondary_battery', 0x73: 'temperature', 0x75: 'frequency'}
            endpoint.setdefault('calibration', {})[key[message_type]] = struct.unpack(
                '<b' if message_type == 0x75 else '<h', payload[:1 if message_type == 0x75 else 2])[0]
        elif message_type == 0x76:
            endpoint['hardware'] = bytes(payload).decode('ascii')
        elif message_type == 0x7A:
            index = struct.unpack('<H', payload[:2])[0]
            boot = endpoint.setdefault('bootloader', {'received': 0, 'sum': 0, 'next': 0})
            if index == 0:
                boot.update(received=0, sum=0, next=0)
            if index != boot['next']:
                return False
            boot.update(received=boot['received'] + len(payload) - 2, sum=boot['sum'] + sum(payload[2:]), next=index + 1)
        else:
            length, check = struct.unpack('<II', payload[:8])
            boot = endpoint.pop('bootloader', {'received': -1})
            if boot['received'] != length or boot['sum'] & 0xFFFFFFFF != check:
                return False
            endpoint['firmware'] = bytes(payload[8:]).decode('ascii')
        return True

    def start_network_test(self, endpoint):
        """Force network transmit (0x67) or the network test listener (0x68): the modem powers on and its
        status lines (network_test.lines) come one every line_seconds; with network_test.error
        {"after": n, "line": text} the n-th line is followed by that error line, which ends the test."""
        test = endpoint['network_test']
        error = test.get('error')
        lines = test['lines'][:error['after']] + [error['line']] if error else list(test['lines'])
        endpoint['modem_power'] = 1
        self.network = {'lines': lines, 'next': time.time() + test.get('line_seconds', 1.0), 'failed': bool(error)}

    def network_line(self, endpoint):
        """The next status line once its time has come, else nothing; a test that ends without an error is
        the endpoint's last call-in (last_call_in, and a v4's modem "Date/Time", UTC) and powers the modem off."""
        network = getattr(self, 'network', None)
        if not network or not network['lines'] or time.time() < network['next']:
            return ''
        network['next'] = time.time() + endpoint['network_test'].get('line_seconds', 1.0)
        line = network['lines'].pop(0)
        if not network['lines'] and not network['failed']:
            if 'modem' in endpoint:
                endpoint['modem']['Date/Time'] = time.strftime('%y/%m/%d %H:%M:%S-00', time.gmtime())
            endpoint['last_call_in'] = int(time.time()) - EPOCH_2000
            endpoint['modem_power'] = 0
            self.state.save()
        return line


def ce_status(endpoint):
    """[endpoint type][status bits], for gas types then [rollover uint32][numerator uint16][denominator uint16]."""
    status = list(endpoint.get('status', [0, 0, 0, 0]))
    if endpoint['endpoint_type'] in GAS_TYPES:
        status = status[:1] + list(u32(endpoint.get('rollover', 0)) + u16(endpoint.get('numerator', 0))
                                   + u16(endpoint.get('denominator', 0)))
    return bytes([endpoint['endpoint_type']] + status)


def refused(endpoint):
    """The message types of the writes the endpoint refuses (data-file key refuse: numbers or "0x45")."""
    return [int(str(value), 0) for value in endpoint.get('refuse', [])]


def coordinate(degrees):
    return UNKNOWN if degrees is None else int(round(degrees * 1000000))


def me_status(status):
    """[endpoint type][indicator bits uint64][dials][flags: bit 0 dual], for gas types then [drive circle
    index][rollover uint32][numerator uint16][denominator uint16][direction]."""
    data = bytes([status['endpoint_type']]) + struct.pack('<QBB', status.get('indicators', 0), status.get('dials', 0),
                                                          1 if status.get('dual') else 0)
    if status['endpoint_type'] in GAS_TYPES:
        data += struct.pack('<BIHHB', *[status.get(key, 0) for key in GAS_KEYS])
    return data


def read_me_status(endpoint_type, data):
    """The status the program writes, as me_status reads it."""
    data = bytes(data).ljust(20, b'\0')
    indicators, dials, flags = struct.unpack_from('<QBB', data)
    status = {'endpoint_type': endpoint_type, 'indicators': indicators, 'dials': dials, 'dual': bool(flags & 1)}
    if endpoint_type in GAS_TYPES:
        status.update(zip(GAS_KEYS, struct.unpack_from('<BIHHB', data, 10)))
    return status


def interval_reads(reads, minutes, first, offset=0, page=PAGE):
    """Up to page reads from first on (newest first), each with its OrionMeTime: one every minutes back
    from the endpoint clock's (now + offset) last whole interval."""
    step = max(1, minutes) * 60
    newest = (int(time.time()) + offset) // step * step
    return [(newest - index * step - EPOCH_2000, reads[index])
            for index in range(first, min(first + page, len(reads)))]


def history(reads, minutes, endpoint, payload):
    """A page of an ME endpoint's history ([unit][page uint16]): [n] n x (OrionMeTime, reading uint32,
    status bits uint64), newest first."""
    first = struct.unpack('<H', payload[1:3])[0] * HISTORY_PAGE
    reads = interval_reads(reads, minutes, first, endpoint.get('time_offset', 0), HISTORY_PAGE)
    return bytes([len(reads)]) + b''.join(u32(at) + u32(read[0]) + struct.pack('<Q', read[1]) for at, read in reads)


def valve_record(valve):
    """The valve record an ME endpoint keeps: serial, -, position, strokes, status,
    endpoint valve status, -, last movement time."""
    return (u32(valve['serial']) + bytes([0, valve['position']]) + u16(valve['stroke_count'])
            + u16(valve['status']) + bytes([valve.get('endpoint_status', 0), 0, 0, 0, 0])
            + u32(valve.get('movement_time', 0)))


class Transceiver:
    """The ORION ME / CE radio transceiver and the endpoints in range: me_endpoint, ce_endpoint and those
    of radio_endpoints ("kind" ME or CE, keys as me_endpoint's or ce_endpoint's), each heard by the
    transceiver of its kind while in_range. The ME transceiver keeps the static queue the program sends
    ('Q') and, after a queued endpoint's mobile message, sends its answers to the queued requests once."""

    def __init__(self, port, state):
        self.port = port
        self.state = state
        self.write_lock = threading.Lock()
        self.queue = []  # the static queue's entries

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
        elif body[0] == ord('C'):
            self.send(bytearray([ord('C'), 0]))  # channels set up
        elif body[0] == ord('Q') and len(body) >= 4:
            self.static_queue(body)
        elif body[0] == ord('T') and len(body) >= 7 and body[5] == ord('V'):
            destination = struct.unpack('<I', body[1:5])[0]
            threading.Timer(0.2, self.valve_request, (destination, body[6], body[7:])).start()
        elif body[0] == ord('T') and len(body) >= 13 and body[5:7] == b'O\x80':
            threading.Timer(0.2, self.ping, (struct.unpack('<I', body[1:5])[0], body[7:])).start()
        elif body[0] == ord('T') and len(body) >= 7 and body[5] == ord('O'):
            destination = struct.unpack('<I', body[1:5])[0]
            threading.Timer(0.2, self.orion_request, (destination, body[6], body[7:])).start()

    def ping(self, destination, payload):
        """An ME endpoint's gateway ping ('O' 0x80 [gateway uint32, 0xFFFFFFFF all][count][broadcast]):
        each of its gateways (gateways in its data) that is asked answers each of the count pings; the
        endpoint answers [n] n x uint32 gateway and leaves discovery mode."""
        with self.state.lock:
            endpoint = next((each for kind, each in heard(self.state.load(), self.model()) if each['serial'] == destination), None)
            if endpoint is None:
                return
            wanted = struct.unpack('<I', payload[:4])[0]
            answers = [gateway for gateway in endpoint.get('gateways', []) if wanted in (0xFFFFFFFF, gateway)] * payload[4]
            endpoint['discovery_mode'] = False
            self.state.save()
        self.send(bytearray(b'E') + u32(destination) + bytes([ord('O'), 0x80, len(answers[:60])])
                  + b''.join(u32(gateway) for gateway in answers[:60]))

    def orion_request(self, destination, request, payload):
        with self.state.lock:
            state = self.state.load()
            endpoint = next((each for kind, each in heard(state, self.model()) if each['serial'] == destination), None)
            if self.model() != 'ME' or endpoint is None:
                return
            reply = self.answer(endpoint, request, payload)
        if reply is not None:
            self.send(reply)

    def answer(self, endpoint, request, payload):
        """An ORION ME endpoint's answer over the air ('E' serial 'O' request reply): 0x81 mobile
        configuration [uint32 OrionMeTime of its clock][profile interval], 0x82 daily history (its
        daily_history, a read a day) as the interval history, else as over IR (0x40-0x5D); a history
        page's answer starts with its page number."""
        if request == 0x81:
            reply = u32(int(time.time()) + endpoint.get('time_offset', 0) - EPOCH_2000) + bytes([endpoint['profile_interval']])
        elif request == 0x82:
            reply = history(endpoint.get('daily_history', []), 1440, endpoint, payload)
        elif 0x40 <= request <= 0x5D:
            reply = IRHead(None, self.state).orion_me(endpoint, request, payload)
        else:
            return None
        if request in (0x5B, 0x82) and reply is not None:
            reply = payload[1:3] + reply
        return None if reply is None else bytearray(b'E') + u32(endpoint['serial']) + bytes([ord('O'), request]) + reply

    def static_queue(self, body):
        """'Q' start(uint16) count, then per endpoint serial(uint32), request count, requests (work
        item ids), history start (OrionMeTime uint32, 0 none): the entries from start on replaced."""
        start, count = struct.unpack_from('<HB', body, 1)
        entries, at = [], 4
        for _ in range(count):
            serial, requests = struct.unpack_from('<IB', body, at)
            entries.append({'serial': serial, 'requests': list(body[at + 5:at + 5 + requests]),
                            'history_start': struct.unpack_from('<I', body, at + 5 + requests)[0]})
            at += 9 + requests
        with self.state.lock:
            self.queue[start:] = entries

    def queued_answers(self, endpoint):
        """The answers to the queued requests of the endpoint not yet answered, each asked of it as the
        program asks it (QUEUED_REQUESTS); a history is asked block by block back to the history start,
        the interval one after the mobile configuration, whose profile interval sizes it."""
        replies = []
        for entry in [each for each in self.queue if each['serial'] == endpoint['serial']]:
            for work_item in [each for each in entry['requests'] if each in QUEUED_REQUESTS]:
                request, payload = QUEUED_REQUESTS[work_item]
                try:
                    if request == 0x5B:
                        replies.append(self.answer(endpoint, 0x81, b''))
                    if request in (0x5B, 0x82):
                        replies += self.history_answers(endpoint, request, entry['history_start'], replies[-1][-1] if request == 0x5B else 1440)
                    else:
                        replies.append(self.answer(endpoint, request, payload))
                except (IndexError, KeyError, struct.error) as error:
                    log('radio no answer to queued %d: %r' % (work_item, error))
                    continue
                entry['requests'].remove(work_item)
        return [reply for reply in replies if reply is not None]

    def history_answers(self, endpoint, request, history_start, minutes):
        now = int(time.time()) + endpoint.get('time_offset', 0) - EPOCH_2000
        blocks = (now - history_start) // (max(1, minutes) * 60) // HISTORY_PAGE + 1 if history_start else 0x10000
        replies = []
        for index in range(min(blocks, 0x10000)):
            replies.append(self.answer(endpoint, request, bytes([0]) + u16(index)))
            if replies[-1][9] < HISTORY_PAGE:
                break
        return replies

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
        """Each endpoint in range sends its mobile message every me_endpoint.mobile_interval seconds
        ('D' serial instead while in discovery mode): 'M' serial, reading, midnight reading (0xFFFFFFFF none), RSSI (dBm, signed), endpoint type,
        kind (0 ME, 1 CE), status bytes."""
        while True:
            time.sleep(self.state.data.get('me_endpoint', {}).get('mobile_interval', 2.0))
            with self.state.lock:
                endpoints = heard(self.state.load(), self.model())
            for kind, endpoint in endpoints:
                if endpoint.get('discovery_mode'):
                    self.send(bytearray(b'D') + u32(endpoint['serial']))
                    continue
                status = me_status(endpoint['status']) if kind == 'ME' else ce_status(endpoint)
                self.send(bytearray(b'M') + u32(endpoint['serial']) + u32(endpoint['reading'])
                          + u32(endpoint.get('midnight_reading', 0xFFFFFFFF)) + struct.pack('<b', endpoint.get('rssi', -70))
                          + status[:1] + bytes([0 if kind == 'ME' else 1]) + status[1:])
                if kind == 'ME':
                    with self.state.lock:
                        replies = self.queued_answers(endpoint)
                    for reply in replies:
                        self.send(reply)


def heard(state, model):
    """The endpoints the transceiver of this model (ME or CE) hears: (kind, endpoint)."""
    endpoints = [('ME', state.get('me_endpoint')), ('CE', state.get('ce_endpoint'))]
    endpoints += [(each.get('kind', 'ME'), each) for each in state.get('radio_endpoints', [])]
    return [(kind, each) for kind, each in endpoints if each and kind == model and each.get('in_range', True)]


class Gps:
    """The GPS receiver: NMEA 0183 $GPGGA and $GPRMC sentences once a second with the position of
    the data file's "gps" {"latitude", "longitude"} (degrees, north and east positive); without
    it, sentences that have no fix."""

    def __init__(self, port, state):
        self.port = port
        self.state = state

    def run(self):
        while True:
            with self.state.lock:
                gps = self.state.load().get('gps')
            now = time.gmtime()
            clock = time.strftime('%H%M%S.00', now)
            if gps:
                lat = nmea_degrees(gps['latitude'], 2, 'NS')
                lon = nmea_degrees(gps['longitude'], 3, 'EW')
                gga = 'GPGGA,%s,%s,%s,1,08,0.9,100.0,M,0.0,M,,' % (clock, lat, lon)
                rmc = 'GPRMC,%s,A,%s,%s,0.0,0.0,%s,,,A' % (clock, lat, lon, time.strftime('%d%m%y', now))
            else:
                gga = 'GPGGA,%s,,,,,0,00,,,M,,M,,' % clock
                rmc = 'GPRMC,%s,V,,,,,,,%s,,,N' % (clock, time.strftime('%d%m%y', now))
            for sentence in (gga, rmc):
                body = sentence.encode('ascii')
                sum_ = 0
                for byte in body:
                    sum_ ^= byte
                self.port.write(b'$' + body + b'*%02X\r\n' % sum_)
            time.sleep(1.0)


class Probe:
    """The VersaProbe touch probe (COM3, 9600 8N1): every "interval" seconds (default 2) it sends the
    next of the data file's "probe" {"readings": [{"serial", "reading", "tamper", "encoder_error"}]}
    as one ASCII line "serial,reading,flags" CR LF (flags "T" tamper, "E" encoder error, "-" neither),
    the way the framework's VersaProbeCommunications reads it."""

    def __init__(self, port, state):
        self.port = port
        self.state = state

    def run(self):
        sent = 0
        while True:
            with self.state.lock:
                probe = self.state.load().get('probe') or {}
            readings = probe.get('readings') or []
            if readings:
                each = readings[sent % len(readings)]
                flags = ('T' if each.get('tamper') else '') + ('E' if each.get('encoder_error') else '')
                self.port.write(('%s,%s,%s\r\n' % (each['serial'], each['reading'], flags or '-')).encode('ascii'))
                sent += 1
            time.sleep(probe.get('interval', 2.0))


def nmea_degrees(value, digits, hemispheres):
    """Degrees as NMEA's degrees and minutes with its hemisphere: 48.1173 -> '4807.0380,N'."""
    whole = int(abs(value))
    minutes = (abs(value) - whole) * 60
    return '%0*d%07.4f,%s' % (digits, whole, minutes, hemispheres[0] if value >= 0 else hemispheres[1])


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument('--state', required=True, help='the JSON data file')
    parser.add_argument('--ir', help='device side of the IR head port')
    parser.add_argument('--radio', help='device side of the transceiver port')
    parser.add_argument('--gps', help='device side of the GPS port')
    parser.add_argument('--probe', help='device side of the VersaProbe port')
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
    if args.gps:
        threads.append(threading.Thread(target=Gps(Port(args.gps), state).run, daemon=True))
    if args.probe:
        threads.append(threading.Thread(target=Probe(Port(args.probe), state).run, daemon=True))
    for thread in threads:
        thread.start()
    if args.ready:
        with open(args.ready, 'w') as f:
            f.write(str(os.getpid()))
    for thread in threads:
        thread.join()


if __name__ == '__main__':
    main()
