#!/usr/bin/env python3
"""Stand-in NCI ECR scale: reads requests from standard input and answers each W CR on standard
output with a 16-byte reply for the weight in kilograms given on the command line: LF, the weight
as six characters with the point at the third ("01.250"), "KG", then CR LF, "S00", CR and ETX."""
import os
import sys

reply = b"\n" + ("%06.3f" % float(sys.argv[1])).encode("ascii") + b"KG\r\nS00\r\x03"
pending = b""
while True:
    data = os.read(0, 64)
    if not data:
        break
    pending += data
    while b"W\r" in pending:
        pending = pending.split(b"W\r", 1)[1]
        os.write(1, reply)
