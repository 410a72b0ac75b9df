#!/usr/bin/env python3
# Stand-in for SQL Server: speaks the TDS that SqlClient uses here and hands each statement to PostgreSQL through psql.
import re, socketserver, struct, subprocess, sys

def done(count):
    return struct.pack('<BHHQ', 0xFD, 0x10, 0, count)

def answer(kind, payload):
    if kind == 0x12:
        return struct.pack('>BHHBHHB', 0, 11, 6, 1, 17, 1, 0xFF) + bytes(6) + b'\x02'
    if kind == 0x10:
        ack = b'\x01\x74\x00\x00\x04\x00' + bytes(4)
        return struct.pack('<BH', 0xAD, len(ack)) + ack + done(0)
    sql = payload[struct.unpack('<I', payload[:4])[0]:].decode('utf-16-le')
    sql = re.sub(r'^\s*Exec\s+(\w+)\s*(.*)$', r'SELECT * FROM \1(\2)', sql, flags=re.I | re.S)
    rows = subprocess.run(['psql', '-qtAX', '-d', sys.argv[1], '-c', sql],
                          capture_output=True, text=True, check=True).stdout.splitlines()
    reply = struct.pack('<BHIHBH', 0x81, 1, 0, 0, 0xE7, 8000) + bytes.fromhex('0904D00034') + b'\x00'
    for row in rows:
        value = row.encode('utf-16-le')
        reply += struct.pack('<BH', 0xD1, len(value)) + value
    return reply + done(len(rows))

class Handler(socketserver.StreamRequestHandler):
    def handle(self):
        while True:
            payload, status = b'', 0
            while not status & 1:
                head = self.rfile.read(8)
                if len(head) < 8:
                    return
                kind, status, length = struct.unpack('>BBH', head[:4])
                payload += self.rfile.read(length - 8)
            reply = answer(kind, payload)
            self.wfile.write(struct.pack('>BBHHBB', 4, 1, len(reply) + 8, 0, 1, 0) + reply)

socketserver.ThreadingTCPServer.allow_reuse_address = True
socketserver.ThreadingTCPServer(('127.0.0.1', 1433), Handler).serve_forever()
