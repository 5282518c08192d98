#!/usr/bin/env python3
"""Stand-in for the ORION CE serial repeater (the box RepeaterProgrammer programs over a 57600 8E1
serial cable). It sits on the far end of a pty; the program opens the near end as its COM port
(baud rate and parity mean nothing on a pty and are not checked).

State comes from a JSON data file and is written back to it when the program changes it:
  {
    "serial": 41000123,            repeater serial number
    "firmware": "1.0.3",           major.minor.build, one ASCII digit each
    "mode": "C",                   "C" frequency hopping, "N" narrow band
    "slots": [{"serial": 70001234, "hours": 3}, null, ...],   the 12 repeated endpoints, null = unused
    "in_range": [{"serial": 70001234, "every": 2, "message": "0000A1B2"}],
                                   endpoints the repeater hears while listening, every N seconds
    "last_transmit": {...}         written by the transmit test
  }

Wire protocol (as RepeaterProgrammer's OrionRepeater writes and reads it). Every command starts with a
wake-up: the command letter, CR, LF; the answer is 10 bytes: letter, major, minor, build (ASCII),
serial number (4 bytes little-endian), CR, LF. Then:
  G  host sends 'G'; answer 123 bytes: 'G', mode, 12, then 12 slots of 10 bytes (serial LE or
     FF FF FF FF, hours not heard LE 2 bytes, 0, 0, CR, LF).
  P  host sends 'P', mode, slot count, CR, LF; answer: mode, the count it takes (the count sent, 12 at
     most), CR, LF. Then that many serial numbers of 4 bytes LE (FF FF FF FF = unused); after each but
     the last the answer is 'P' and the next slot number in 2 hex digits. Then a summary (the numbers
     as stored, 4 bytes each), and the host confirms with '+', CR, LF; only then is the list kept.
  L  host sends 'L', channel, CR, LF; the repeater listens 113 s (frequency hopping) or 12 s (narrow
     band): every second 0x01 + seconds left (2 bytes LE), for each endpoint heard 0x02 + 16 ASCII hex
     digits (8 of serial number, 8 of message), at the end 0x04. A 0x18 from the host stops it early;
     a new wake-up ends it without 0x04 and is answered.
  T  host sends 'T', slot, channel, time (2 bytes LE), delay (2 bytes LE), CR, LF; answer 8 bytes: the
     7 parameter bytes, then 0x06 (started) or 0x15 (no endpoint in that slot). The repeater then
     waits out the delay and transmits for the time, counting down.

Usage: repeater.py DATA.json --link DIR/COM8   (makes a pty and links the name to it)
"""
import argparse
import json
import os
import select
import sys
import termios
import threading
import time

CR, LF = 0x0D, 0x0A
SLOTS = 12
EMPTY = 0xFFFFFFFF


class Timeout(Exception):
    pass


def le32(value):
    return bytes([value & 0xFF, (value >> 8) & 0xFF, (value >> 16) & 0xFF, (value >> 24) & 0xFF])


def le16(value):
    return bytes([value & 0xFF, (value >> 8) & 0xFF])


class Repeater:
    def __init__(self, data_path, fd, name):
        self.data_path = data_path
        self.fd = fd
        self.name = name
        self.buffer = bytearray()
        self.write_lock = threading.Lock()
        with open(data_path) as f:
            self.data = json.load(f)
        slots = (self.data.get("slots") or [])[:SLOTS]
        self.data["slots"] = slots + [None] * (SLOTS - len(slots))
        self.data.setdefault("mode", "C")
        self.data.setdefault("in_range", [])
        self.transmit_id = 0
        self.port_closed = False

    def log(self, text):
        sys.stderr.write("repeater: %s\n" % text)
        sys.stderr.flush()

    def save(self):
        temp = self.data_path + ".tmp"
        with open(temp, "w") as f:
            json.dump(self.data, f, indent=2)
        os.replace(temp, self.data_path)

    def send(self, data):
        # While no one has the port open what the repeater sends is lost, as on a cable with no
        # one at the other end; a program opening the port later must not find it queued.
        if self.port_closed:
            return
        with self.write_lock:
            os.write(self.fd, bytes(data))

    def reset_port(self):
        """Sets the port to 9600 baud (a pty passes bytes at any speed). A pty drops parity, and when
        nothing else changes, the program's setting of 57600 8E1 on its next open fails (glibc's
        tcsetattr then reports EINVAL), so the port must not keep the program's settings."""
        try:
            fd = os.open(self.name, os.O_RDWR | os.O_NOCTTY | os.O_NONBLOCK)
        except OSError:
            return
        try:
            attributes = termios.tcgetattr(fd)
            attributes[4] = attributes[5] = termios.B9600
            termios.tcsetattr(fd, termios.TCSANOW, attributes)
        finally:
            os.close(fd)

    def getb(self, timeout=None):
        """Next byte from the host; Timeout when none comes within timeout seconds."""
        if not self.buffer:
            ready, _, _ = select.select([self.fd], [], [], timeout)
            if not ready:
                raise Timeout()
            try:
                chunk = os.read(self.fd, 256)
            except OSError:
                # No one has the port open (the program closed it, or was killed mid-command): reset
                # it for the next open, wait and try again.
                self.port_closed = True
                self.reset_port()
                time.sleep(0.2)
                raise Timeout()
            self.port_closed = False
            self.buffer.extend(chunk)
        return self.buffer.pop(0)

    def read(self, count, timeout=3):
        return bytes(self.getb(timeout) for _ in range(count))

    def run(self):
        while True:
            try:
                c = self.getb()
                if chr(c) not in "GPLT":
                    continue
                if self.getb(1) != CR or self.getb(1) != LF:
                    continue
                self.command(chr(c))
            except Timeout:
                continue

    def command(self, letter):
        major, minor, build = (self.data.get("firmware", "1.0.0").split(".") + ["0", "0"])[:3]
        self.send(bytes([ord(letter), ord(major[0]), ord(minor[0]), ord(build[0])]) + le32(self.data["serial"]) + bytes([CR, LF]))
        self.reset_port()
        try:
            wake_up = {"G": self.get, "P": self.put, "L": self.listen, "T": self.transmit}[letter]()
        except Timeout:
            self.log("%s: the host stopped answering" % letter)
            return
        if wake_up:
            self.command(wake_up)

    def slot_bytes(self, slot):
        if slot is None:
            return le32(EMPTY) + bytes([0xFF, 0xFF, 0, 0, CR, LF])
        return le32(slot["serial"]) + le16(min(slot.get("hours", 0), 0xFFFF)) + bytes([0, 0, CR, LF])

    def get(self):
        if self.getb(3) != ord("G"):
            return
        reply = bytes([ord("G"), ord(self.data["mode"]), SLOTS])
        for slot in self.data["slots"]:
            reply += self.slot_bytes(slot)
        self.send(reply)
        self.log("read: mode %s, %s" % (self.data["mode"], [s and s["serial"] for s in self.data["slots"]]))

    def put(self):
        command = self.read(5)
        if command[0] != ord("P") or chr(command[1]) not in "CN" or command[3:] != bytes([CR, LF]):
            self.log("program: bad command %s" % command.hex())
            return
        mode = chr(command[1])
        count = min(command[2], SLOTS)
        self.send(bytes([command[1], count, CR, LF]))
        numbers = []
        for i in range(count):
            raw = self.read(4)
            numbers.append(raw[0] | raw[1] << 8 | raw[2] << 16 | raw[3] << 24)
            if i < count - 1:
                self.send(b"P%02X" % (i + 1))
        self.send(b"".join(le32(n) for n in numbers))
        if self.read(3) != b"+\r\n":
            self.log("program: not confirmed, list kept as it was")
            return
        hours = dict((s["serial"], s.get("hours", 0)) for s in self.data["slots"] if s)
        self.data["mode"] = mode
        self.data["slots"] = [None if n == EMPTY else {"serial": n, "hours": hours.get(n, 0)} for n in numbers] + [None] * (SLOTS - count)
        self.save()
        self.log("programmed: mode %s, %s" % (mode, [n for n in numbers if n != EMPTY]))

    def listen(self):
        command = self.read(4)
        if command[0] != ord("L") or command[2:] != bytes([CR, LF]):
            return
        seconds = 113 if self.data["mode"] == "C" else 12
        self.log("listening %d s on channel %d" % (seconds, command[1]))
        start = time.time()
        next_heard = dict((e["serial"], start + e.get("every", 2)) for e in self.data["in_range"])
        last_second = None
        heard = set()
        wake_up = None
        while True:
            now = time.time()
            left = seconds - int(now - start)
            if left <= 0:
                break
            if left != last_second:
                self.send(bytes([0x01]) + le16(left))
                last_second = left
            for endpoint in self.data["in_range"]:
                if now >= next_heard[endpoint["serial"]]:
                    next_heard[endpoint["serial"]] = now + endpoint.get("every", 2)
                    text = "%08X%s" % (endpoint["serial"], endpoint.get("message", "00000000")[:8].upper().rjust(8, "0"))
                    self.send(bytes([0x02]) + text.encode("ascii"))
                    heard.add(endpoint["serial"])
            try:
                c = self.getb(0.1)
                if c == 0x18:
                    self.log("listen stopped by the host")
                    break
                # A new wake-up (say from a program started again) ends the listen and is answered.
                if chr(c) in "GPLT" and self.getb(0.1) == CR and self.getb(0.1) == LF:
                    wake_up = chr(c)
                    self.log("listen ended by a new %s wake-up" % wake_up)
                    break
            except Timeout:
                pass
        if not wake_up:
            self.send(bytes([0x04]))
        changed = False
        for slot in self.data["slots"]:
            if slot and slot["serial"] in heard and slot.get("hours", 0) != 0:
                slot["hours"] = 0
                changed = True
        if changed:
            self.save()
        self.log("listen complete, heard %s" % sorted(heard))
        return wake_up

    def transmit(self):
        command = self.read(9)
        if command[0] != ord("T") or command[7:] != bytes([CR, LF]):
            return
        slot, channel = command[1], command[2]
        length = command[3] | command[4] << 8
        delay = command[5] | command[6] << 8
        endpoint = self.data["slots"][slot] if slot < SLOTS else None
        self.send(command[:7] + bytes([0x06 if endpoint else 0x15]))
        if not endpoint:
            self.log("transmit: slot %d is unused" % slot)
            return
        self.transmit_id += 1
        self.data["last_transmit"] = {"serial": endpoint["serial"], "channel": channel, "delay": delay, "time": length}
        self.save()
        threading.Thread(target=self.count_down, args=(self.transmit_id, endpoint["serial"], channel, delay, length), daemon=True).start()

    def count_down(self, transmit_id, serial, channel, delay, length):
        for left in range(delay, 0, -1):
            if transmit_id != self.transmit_id:
                return
            self.log("transmit %d on channel %d starts in %d s" % (serial, channel, left))
            time.sleep(1)
        for left in range(length, 0, -1):
            if transmit_id != self.transmit_id:
                return
            self.log("transmitting as %d on channel %d, %d s left" % (serial, channel, left))
            time.sleep(1)
        self.log("transmit done")


def main():
    parser = argparse.ArgumentParser(description="ORION CE serial repeater stand-in")
    parser.add_argument("data", help="JSON data file (state, changed by programming)")
    parser.add_argument("--link", required=True, help="name to link to the pty, e.g. ./COM8")
    args = parser.parse_args()
    master, slave = os.openpty()
    name = os.ttyname(slave)
    os.close(slave)
    if os.path.lexists(args.link):
        os.remove(args.link)
    os.symlink(name, args.link)
    repeater = Repeater(args.data, master, name)
    repeater.log("serial %d on %s -> %s" % (repeater.data["serial"], args.link, name))
    try:
        repeater.run()
    except KeyboardInterrupt:
        pass
    finally:
        if os.path.islink(args.link):
            os.remove(args.link)


if __name__ == "__main__":
    main()
