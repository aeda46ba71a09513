#!/usr/bin/env python3
"""Bus stand-in, part 2 of 2: a plain stand-in for the BRIBELIA bus and its IR receivers, not part of ElreTra.

Opens a pseudo-terminal and links it at the path given on the command line: that path is the serial port
to give the client, which runs with LD_PRELOAD=libbusshim.so (see busshim.c). The modem lines go through
the state file ($ELRETRA_BUS_STATE, default /tmp/elretra-bus.state): "CTS DSR", CTS low while a frame
is on the bus. It plays three receivers (two on no sub-branch, one on sub-branch 1), each with its
parameters and 32 slots, and answers the requests of the IR receiver protocol from that state. Every few
seconds a supervisor, a thermostat or a 53AB-ECO puts a frame on the bus. Each frame is printed.
A line "key ADDR REMOTE KEY [TOGGLE]" (hex) on standard input is a key press at receiver ADDR; a line
"raw BYTE..." (hex) puts just those bytes on the bus, inverted, in one window (line noise, a cut frame).

    python3 stubs/busstandin.py /tmp/ttyBUS
"""
import os
import queue
import select
import sys
import threading
import time
import tty

CENTRAL_UNIT, PERIPHERALS, SHARED_RESOURCES, REGULATION_APPARATUS = 0, 8, 10, 12
TYPE_NAMES = {0: "CENTRAL_UNIT", 4: "BINARY_OUTPUT", 7: "ANALOG_OUTPUT", 8: "PERIPHERALS",
              10: "SHARED_RESOURCES", 12: "REGULATION_APPARATUS"}
STATE = os.environ.get("ELRETRA_BUS_STATE", "/tmp/elretra-bus.state")


def wire(body):
    """Header and data with the CRC added, every byte inverted for the wire."""
    body = list(body)
    crc = (~sum(0xFF ^ b for b in body)) & 0xFFFF
    return bytes(0xFF ^ b for b in body + [crc >> 8, crc & 0xFF])


def frame(msg_type, sub, dst_addr, src_addr, dst_type, src_type, data):
    """A frame as MessageBuilder builds it."""
    return wire([(msg_type << 3) | (sub - 1 if sub else 0), (len(data) + 6) | (0x20 if sub else 0),
                 dst_addr, src_addr, (dst_type << 4) | src_type] + list(data))


def describe(plain):
    sub = (plain[0] & 7) + 1 if plain[1] & 0x20 else 0
    return "type %02X %s %02X -> %s %02X sub %d data %s" % (
        plain[0] >> 3, TYPE_NAMES.get(plain[4] & 15, plain[4] & 15), plain[3],
        TYPE_NAMES.get(plain[4] >> 4, plain[4] >> 4), plain[2], sub, " ".join("%02X" % b for b in plain[5:-2]))


class Receiver:
    def __init__(self, address, sub, remote, carrier, toggle, tolerance):
        self.address, self.sub, self.remote = address, sub, remote
        self.carrier, self.toggle, self.tolerance = carrier, toggle, tolerance
        self.slots = [(0, 0, b"")] * 32  # (binding, key, header + data)

    def reply(self, msg_type, data):
        return frame(msg_type, self.sub, 1, self.address, CENTRAL_UNIT, SHARED_RESOURCES, data)

    def assigned(self):
        out = [0x01] + [0] * 8
        for slot, (binding, _, _) in enumerate(self.slots):
            out[1 + slot // 4] |= binding << (2 * (slot % 4))
        return self.reply(0x0A, out)

    def parameters(self):
        return self.reply(0x0D, [0x89, 0x00, 0x1D, 0x01, 0x01, 0x04, self.address, 0x01,
                                 self.remote, self.carrier, self.toggle, self.tolerance])

    def stored(self, slot):
        binding, key, stored = self.slots[slot]
        return self.reply(0x0F, [0x1C, (binding << 6) | slot, key] + list(stored.ljust(5, b"\0")))


class Bus:
    def __init__(self, link):
        self.master, self.slave = os.openpty()
        tty.setraw(self.slave)
        self.link = link
        if os.path.lexists(link):
            os.remove(link)
        os.symlink(os.ttyname(self.slave), link)
        self.out = queue.Queue()
        self.lock = threading.Lock()
        self.set_cts(1)
        light = bytes([0x40, 0x07, 0x12, 0x21, 0x4A, 0x02])
        dimmer = bytes([0x48, 0x09, 0x13, 0x23, 0x7A, 0x51, 0x50, 0x00])
        self.receivers = [Receiver(0x21, 0, 0x1C, 38, 1, 2), Receiver(0x22, 0, 0x1D, 36, 0, 1),
                          Receiver(0x23, 1, 0x1C, 40, 1, 3)]
        self.receivers[0].slots[0] = (1, 0x0C, light)
        self.receivers[2].slots[3] = (2, 0x05, dimmer)

    def set_cts(self, cts):
        with open(STATE + ".tmp", "w") as f:
            f.write("%d 1\n" % cts)
        os.replace(STATE + ".tmp", STATE)

    def send(self, wire):
        self.out.put(wire)

    def sender(self):
        """One frame per CTS-low window, as a real bus shows it to the client."""
        while True:
            wire = self.out.get()
            self.set_cts(0)
            time.sleep(0.01)
            os.write(self.master, wire)
            plain = bytes(0xFF ^ b for b in wire)
            print("sent   " + (describe(plain) if len(plain) > 6 and len(plain) == (plain[1] & 0x1F) + 1 else "raw " + plain.hex(" ").upper()), flush=True)
            time.sleep(0.04)
            self.set_cts(1)
            time.sleep(0.06)

    def reader(self):
        pending = b""
        while True:
            select.select([self.master], [], [])
            pending += os.read(self.master, 256)
            while len(pending) >= 2:
                size = ((0xFF ^ pending[1]) & 0x1F) + 1
                if len(pending) < size:
                    break
                plain, pending = bytes(0xFF ^ b for b in pending[:size]), pending[size:]
                print("got    " + describe(plain), flush=True)
                with self.lock:
                    self.answer(plain)

    def answer(self, plain):
        msg_type, data = plain[0] >> 3, plain[5:-2]
        sub = (plain[0] & 7) + 1 if plain[1] & 0x20 else 0
        if plain[4] >> 4 != SHARED_RESOURCES or not data:
            return
        for rec in self.receivers:
            if rec.sub != sub or plain[2] not in (rec.address, 0xFF):
                continue
            if msg_type == 0x04 and data[0] == 0x01:
                self.send(rec.assigned())
            elif msg_type == 0x0D and data[0] == 0x89:
                self.send(rec.parameters())
            elif msg_type == 0x0D and data[0] == 0x99 and len(data) == 12:
                rec.address, rec.remote, rec.carrier, rec.toggle, rec.tolerance = data[6], data[8], data[9], data[10], data[11]
            elif msg_type == 0x0F and data[0] == 0x1C:
                self.send(rec.stored(data[1] & 0x1F))
            elif msg_type == 0x0F and data[0] == 0x1D and len(data) >= 8:
                binding = data[1] >> 6
                rec.slots[data[1] & 0x1F] = (binding, data[2], bytes(data[3:])) if binding else (0, 0, b"")
                self.send(rec.reply(0x0F, [0x3D, data[1] & 0x1F, 0, 0, 0]))
            if plain[2] != 0xFF:
                return

    def key(self, address, remote, key, toggle):
        with self.lock:
            for rec in self.receivers:
                if rec.address != address:
                    continue
                self.send(rec.reply(0x08, [0x00, toggle, remote, key]))
                for binding, slot_key, stored in rec.slots:
                    if binding and slot_key == key and rec.remote == remote:
                        self.send(wire(stored))

    def other_devices(self):
        frames = [frame(0x08, 0, 0x12, 1, 4, CENTRAL_UNIT, [0x02]),
                  frame(0x04, 0, 1, 0x30, CENTRAL_UNIT, REGULATION_APPARATUS, [0x00, 0xC8]),
                  frame(0x09, 0, 0x13, 1, 7, CENTRAL_UNIT, [0x51, 0x50, 0x00]),
                  frame(0x17, 0, 1, 0x05, CENTRAL_UNIT, PERIPHERALS, [0x01, 0x20]),
                  frame(0x08, 0, 0x30, 1, REGULATION_APPARATUS, CENTRAL_UNIT, [0x01])]
        n = 0
        while True:
            time.sleep(3)
            self.send(frames[n % len(frames)])
            n += 1

    def commands(self):
        for line in sys.stdin:
            words = line.split()
            if len(words) in (4, 5) and words[0] == "key":
                values = [int(w, 16) for w in words[1:]]
                self.key(values[0], values[1], values[2], values[3] if len(values) == 4 else 0)
            elif len(words) > 1 and words[0] == "raw":
                self.send(bytes(0xFF ^ int(w, 16) for w in words[1:]))
            elif words:
                print("? key ADDR REMOTE KEY [TOGGLE] | raw BYTE...", flush=True)

    def close(self):
        for path in (self.link, STATE):
            if os.path.lexists(path):
                os.remove(path)


def main():
    if len(sys.argv) != 2:
        sys.exit("usage: busstandin.py PORT-LINK")
    bus = Bus(sys.argv[1])
    for work in (bus.sender, bus.reader, bus.other_devices, bus.commands):
        threading.Thread(target=work, daemon=True).start()
    print("bus stand-in on %s (%s)" % (bus.link, os.ttyname(bus.slave)), flush=True)
    try:
        while True:
            time.sleep(1)
    except KeyboardInterrupt:
        pass
    finally:
        bus.close()


if __name__ == "__main__":
    import signal
    signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))
    main()
