#!/usr/bin/env python3
"""Stand-in for the Galdedor alert server, which can't be had here.

Serves HTTPS on localhost, port 8443 or the first argument, with a self-signed certificate that it
makes with openssl when cert.pem is missing (mono trusts it after `cert-sync --user cert.pem`; its
subject names the time it was made, as mono's store files certificates by subject).
POST /api/react activates a preset alert; GET /api/presetalerts lists the preset alerts. Requests
are checked with HTTP basic authentication against the users of data.json: a wrong username or
hash gets 401, and an alert whose name data.json does not hold gets 403. Every request it accepts
is printed with all its fields and appended as one JSON line to received.jsonl.
"""
import base64
import json
import os
import ssl
import subprocess
import sys
import time
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

HERE = os.path.dirname(os.path.abspath(__file__))
CERT, KEY = os.path.join(HERE, "cert.pem"), os.path.join(HERE, "key.pem")
RECEIVED = os.path.join(HERE, "received.jsonl")
with open(os.path.join(HERE, "data.json")) as data_file:
    DATA = json.load(data_file)


class AlertHandler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def authenticated_user(self):
        auth = self.headers.get("Authorization", "")
        if auth.startswith("Basic "):
            user, _, secret = base64.b64decode(auth[6:]).decode("utf-8", "replace").partition(":")
            if DATA["users"].get(user) == secret:
                return user
        return None

    def answer(self, status, body):
        content = json.dumps(body).encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(content)))
        self.end_headers()
        self.wfile.write(content)

    def record(self, entry):
        print(json.dumps(entry, indent=2), flush=True)
        with open(RECEIVED, "a") as received:
            received.write(json.dumps(entry) + "\n")

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        if self.path != "/api/react":
            return self.answer(404, {"error": "not found"})
        user = self.authenticated_user()
        if user is None:
            return self.answer(401, {"error": "unauthorized"})
        alert = json.loads(body)
        preset = next((p for p in DATA["presetAlerts"] if p["name"] == alert.get("alertName")), None)
        if preset is None:
            return self.answer(403, {"error": "preset alert not allowed"})
        self.record(dict(kind="alert", user=user, **alert))
        self.answer(200, {"result": "OK", "presetAlertId": preset["id"]})

    def do_GET(self):
        if self.path != "/api/presetalerts":
            return self.answer(404, {"error": "not found"})
        user = self.authenticated_user()
        if user is None:
            return self.answer(401, {"error": "unauthorized"})
        self.record({"kind": "presets", "user": user, "presetAlerts": DATA["presetAlerts"]})
        self.answer(200, DATA["presetAlerts"])


def main():
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8443
    if not os.path.exists(CERT):
        subprocess.run(["openssl", "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-keyout", KEY,
                        "-out", CERT, "-days", "365",
                        "-subj", "/CN=localhost/O=alert server stand-in %d" % time.time(),
                        "-addext", "subjectAltName=DNS:localhost"], check=True, capture_output=True)
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    context.load_cert_chain(CERT, KEY)
    server = ThreadingHTTPServer(("localhost", port), AlertHandler)
    server.socket = context.wrap_socket(server.socket, server_side=True)
    print("alert server stand-in on https://localhost:%d" % port, flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
