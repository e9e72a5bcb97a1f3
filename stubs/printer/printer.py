#!/usr/bin/env python3
"""Stand-in network printer: listens on 127.0.0.1 at the port given, appends what it receives to
the file given and answers each status request DLE EOT n (0x10 0x04 n) with the status byte 0x12,
a printer that is online with no error.
Usage: printer.py <port> <file>"""
import socketserver
import sys


class Printer(socketserver.BaseRequestHandler):
    def handle(self):
        seen = 0  # how much of DLE EOT came last
        with open(sys.argv[2], "ab") as out:
            while True:
                data = self.request.recv(4096)
                if not data:
                    return
                out.write(data)
                out.flush()
                for byte in data:
                    if seen == 2:
                        self.request.sendall(b"\x12")
                        seen = 0
                    elif byte == 0x10:
                        seen = 1
                    else:
                        seen = 2 if seen == 1 and byte == 0x04 else 0


socketserver.ThreadingTCPServer.allow_reuse_address = True
socketserver.ThreadingTCPServer(("127.0.0.1", int(sys.argv[1])), Printer).serve_forever()
