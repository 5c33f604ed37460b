# Stands in for the game server: keeps the player records and points sent to it in a folder. Usage: game_server.py PORT FOLDER
import base64, os, re, sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

folder = sys.argv[2]


class Handler(BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'

    def answer(self, status, body=b''):
        self.send_response(status)
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    # /users/USER/players: the user's player records, one base64 line each.
    def do_GET(self):
        m = re.fullmatch(r'/users/(-?\d+)/players', self.path)
        if not m:
            return self.answer(404)
        d = os.path.join(folder, m[1], 'players')
        names = sorted(os.listdir(d)) if os.path.isdir(d) else []
        self.answer(200, b''.join(base64.b64encode(open(os.path.join(d, n), 'rb').read()) + b'\n' for n in names))

    # /users/USER/players/PLAYER (the record) or /users/USER/points/PLAYER (the points): kept as sent.
    def do_POST(self):
        m = re.fullmatch(r'/users/(-?\d+)/(players|points)/(-?\d+)', self.path)
        body = self.rfile.read(int(self.headers.get('Content-Length', 0)))
        if not m:
            return self.answer(404)
        d = os.path.join(folder, m[1], m[2])
        os.makedirs(d, exist_ok=True)
        with open(os.path.join(d, m[3]), 'wb') as f:
            f.write(body)
        self.answer(200)


ThreadingHTTPServer(('127.0.0.1', int(sys.argv[1])), Handler).serve_forever()
