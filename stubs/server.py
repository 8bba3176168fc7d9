#!/usr/bin/env python3
"""Stand-in for the report server and the interval server, on 127.0.0.1.

    stubs/server.py PORT MINUTES...

GET /api/freq.php answers the interval choices it was started with as a JSON array.
POST /api/index.php takes a report (JSON keyed by drive), appends it as one line to
stubs/received.json and answers how many drives it held and how many of them are not OK.
"""
import json
import os
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

RECEIVED = os.path.join(os.path.dirname(os.path.abspath(__file__)), 'received.json')
INTERVALS = [int(minutes) for minutes in sys.argv[2:]]


class Handler(BaseHTTPRequestHandler):
    def answer(self, status, body, content_type='text/plain'):
        data = body.encode()
        self.send_response(status)
        self.send_header('Content-Type', content_type)
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        if self.path.split('?')[0] != '/api/freq.php':
            return self.answer(404, 'not found\n')
        self.answer(200, json.dumps(INTERVALS), 'application/json')

    def do_POST(self):
        if self.path.split('?')[0] != '/api/index.php':
            return self.answer(404, 'not found\n')
        body = self.rfile.read(int(self.headers.get('Content-Length', 0)))
        try:
            report = json.loads(body)
        except ValueError:
            return self.answer(400, 'the report is not JSON\n')
        with open(RECEIVED, 'a') as received:
            received.write(json.dumps(report) + '\n')
        failing = sum(1 for drive in report.values() if drive.get('IsOK') is False)
        self.answer(200, 'received %d drives, %d not OK\n' % (len(report), failing))


if __name__ == '__main__':
    ThreadingHTTPServer(('127.0.0.1', int(sys.argv[1])), Handler).serve_forever()
