# Stand-in for SQL Server: speaks the part of TDS that SqlClient uses on 127.0.0.1:1433
# and runs each statement in SQLite, in src/App_Data/VelneVel.db, made from VelneVel.sql when new.
import os, socketserver, sqlite3, struct

DATA = os.path.join(os.path.dirname(os.path.abspath(__file__)), '..', 'src', 'App_Data')
DB = os.path.join(DATA, 'VelneVel.db')


def done(status, count=0):
    return struct.pack('<BHHQ', 0xFD, status, 0, count)


def error(text):
    name = struct.pack('<B', 0)
    body = struct.pack('<iBBH', 50000, 1, 16, len(text)) + text.encode('utf-16le') + name + name + struct.pack('<i', 0)
    return struct.pack('<BH', 0xAA, len(body)) + body


class Handler(socketserver.BaseRequestHandler):
    def read(self, n):
        data = b''
        while len(data) < n:
            part = self.request.recv(n - len(data))
            if not part:
                raise EOFError
            data += part
        return data

    def message(self):
        kind, data, last = None, b'', False
        while not last:
            kind, status, length = struct.unpack('>BBH4x', self.read(8))
            data += self.read(length - 8)
            last = status & 1
        return kind, data

    def send(self, data):
        self.request.sendall(struct.pack('>BBHHBB', 4, 1, len(data) + 8, 0, 1, 0) + data)

    def handle(self):
        db = sqlite3.connect(DB, isolation_level=None)
        try:
            while True:
                kind, data = self.message()
                if kind == 0x12:
                    self.send(bytes([0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 15, 0, 0, 0, 0, 0, 2]))
                elif kind == 0x10:
                    name = 'VelneVel'.encode('utf-16le')
                    ack = bytes([1, 0x74, 0, 0, 4, len(name) // 2]) + name + bytes([1, 0, 0, 0])
                    self.send(bytes([0xE3, 8, 0, 7, 5, 9, 4, 0xD0, 0, 0x34, 0])
                              + struct.pack('<BH', 0xAD, len(ack)) + ack + done(0))
                elif kind in (0x01, 0x03):
                    data = data[struct.unpack('<I', data[:4])[0]:]
                    sql, values = (data.decode('utf-16le'), {}) if kind == 0x01 else self.rpc(data)
                    try:
                        self.send(done(0x10, max(db.execute(sql, values).rowcount, 0)))
                    except sqlite3.Error as e:
                        self.send(error(str(e)) + done(0x02))
        except EOFError:
            pass
        finally:
            db.close()

    def rpc(self, data):
        # sp_executesql: FF FF, proc id, option flags, then @stmt, @params and one NVARCHAR per parameter
        pos, values = 6, []
        while pos < len(data):
            size = data[pos] * 2
            name = data[pos + 1:pos + 1 + size].decode('utf-16le')
            pos += 1 + size + 2
            maxlen = struct.unpack('<H', data[pos:pos + 2])[0]
            pos += 7
            if maxlen == 0xFFFF:
                pos, value = pos + 8, b''
                while True:
                    chunk = struct.unpack('<I', data[pos:pos + 4])[0]
                    value += data[pos + 4:pos + 4 + chunk]
                    pos += 4 + chunk
                    if not chunk:
                        break
            else:
                size = struct.unpack('<H', data[pos:pos + 2])[0]
                value = None if size == 0xFFFF else data[pos + 2:pos + 2 + size]
                pos += 2 + (0 if value is None else size)
            values.append((name, value if value is None else value.decode('utf-16le')))
        return values[0][1], {name[1:]: value for name, value in values[2:]}


if __name__ == '__main__':
    if not os.path.exists(DB):
        with sqlite3.connect(DB) as db, open(os.path.join(DATA, 'VelneVel.sql')) as schema:
            db.executescript(schema.read())
    socketserver.ThreadingTCPServer.allow_reuse_address = True
    socketserver.ThreadingTCPServer.daemon_threads = True
    socketserver.ThreadingTCPServer(('127.0.0.1', 1433), Handler).serve_forever()
