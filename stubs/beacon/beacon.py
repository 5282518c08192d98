#!/usr/bin/env python3
"""Stand-in for the BEACON service (HTTPS in the field) that RouteReading pairs with and syncs
with: plain HTTP on 127.0.0.1, the setting BEACON.Url pointing at it. Python's standard library.

    beacon.py FOLDER PORT

FOLDER holds its state: keys.json (each access key: shortCode, serialNumber, type, secretKey once
approved), Routes/ (the route files it serves to a paired handheld; moved to Routes/Sent/ once
served) and Received/<access key>/ (the files the handhelds unloaded).

Pairing (BEACONDeviceAPI):
    POST /v1/Authorization {"serialNumber", "type"}  -> {"shortCode", "accessKey"}
    GET  /v1/Authorization?accessKey=K               -> {"secretKey"} once approved, an empty body
                                                        while pending, 404 for a key it never gave
    POST /approve {"shortCode"}                      -> the BEACON user approving the code shown on
                                                        the handheld: {"accessKey"}, 404 if unknown
Sync (BeaconTransferStrategy), each request signed: X-Access-Key, X-Timestamp and X-Signature,
base 64 HMAC-SHA256 with the secret key over "METHOD\\n/path\\ntime"; a key not approved or a
wrong signature gets 401:
    GET  /v1/Status  -> {"loadAvailable": bool}
    POST /v1/Unload {"fileName", "content" (base 64)} -> {}
    GET  /v1/Load    -> {"files": [{"fileName", "content"}]}
"""
import base64, hashlib, hmac, json, os, random, re, secrets, shutil, sys, threading
from http.server import HTTPServer, BaseHTTPRequestHandler
from urllib.parse import urlsplit, parse_qs

folder = sys.argv[1]
routes = os.path.join(folder, "Routes")
lock = threading.Lock()


def load_keys():
    try:
        with open(os.path.join(folder, "keys.json")) as f:
            return json.load(f)
    except (OSError, ValueError):
        return {}


def save_keys(keys):
    with open(os.path.join(folder, "keys.json"), "w") as f:
        json.dump(keys, f, indent=1)


class Handler(BaseHTTPRequestHandler):
    def reply(self, status, body=None):
        data = b"" if body is None else json.dumps(body).encode()
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def body(self):
        length = int(self.headers.get("Content-Length") or 0)
        return json.loads(self.rfile.read(length) or b"{}")

    def signed_key(self, path):
        """The access key of a correctly signed request by an approved handheld, else None."""
        key = self.headers.get("X-Access-Key", "")
        secret = load_keys().get(key, {}).get("secretKey")
        if not secret:
            return None
        text = "%s\n%s\n%s" % (self.command, path, self.headers.get("X-Timestamp", ""))
        expected = base64.b64encode(hmac.new(secret.encode(), text.encode(), hashlib.sha256).digest()).decode()
        return key if hmac.compare_digest(expected, self.headers.get("X-Signature", "")) else None

    def route_files(self):
        return sorted(n for n in os.listdir(routes) if os.path.isfile(os.path.join(routes, n)))

    def handle_request(self):
        url = urlsplit(self.path)
        # BEACONDeviceAPI asks "//v1/..." when BEACON.Url ends in "/" (as the default does): taken as "/v1/...".
        url = url._replace(path=re.sub("/+", "/", url.path))
        with lock:
            if url.path == "/v1/Authorization" and self.command == "POST":
                request = self.body()
                keys = load_keys()
                access = secrets.token_hex(16)
                code = "%06d" % random.randrange(1000000)
                keys[access] = {"shortCode": code, "serialNumber": request.get("serialNumber"),
                                "type": request.get("type"), "secretKey": None}
                save_keys(keys)
                return self.reply(200, {"shortCode": code, "accessKey": access})
            if url.path == "/v1/Authorization" and self.command == "GET":
                key = parse_qs(url.query).get("accessKey", [""])[0]
                entry = load_keys().get(key)
                if entry is None:
                    return self.reply(404, {"error": "unknown access key"})
                return self.reply(200, {"secretKey": entry["secretKey"]} if entry["secretKey"] else None)
            if url.path == "/approve" and self.command == "POST":
                code = self.body().get("shortCode")
                keys = load_keys()
                for access, entry in keys.items():
                    if entry["shortCode"] == code and not entry["secretKey"]:
                        entry["secretKey"] = secrets.token_hex(32)
                        save_keys(keys)
                        return self.reply(200, {"accessKey": access})
                return self.reply(404, {"error": "no pending code " + str(code)})

            key = self.signed_key(url.path)
            if key is None:
                return self.reply(401, {"error": "access key or signature refused"})
            if url.path == "/v1/Status" and self.command == "GET":
                return self.reply(200, {"loadAvailable": bool(self.route_files())})
            if url.path == "/v1/Unload" and self.command == "POST":
                request = self.body()
                received = os.path.join(folder, "Received", key)
                os.makedirs(received, exist_ok=True)
                with open(os.path.join(received, os.path.basename(request["fileName"])), "wb") as f:
                    f.write(base64.b64decode(request["content"]))
                return self.reply(200, {})
            if url.path == "/v1/Load" and self.command == "GET":
                files = []
                os.makedirs(os.path.join(routes, "Sent"), exist_ok=True)
                for name in self.route_files():
                    with open(os.path.join(routes, name), "rb") as f:
                        files.append({"fileName": name, "content": base64.b64encode(f.read()).decode()})
                    shutil.move(os.path.join(routes, name), os.path.join(routes, "Sent", name))
                return self.reply(200, {"files": files})
            return self.reply(404, {"error": "no such call"})

    do_GET = do_POST = handle_request


os.makedirs(routes, exist_ok=True)
server = HTTPServer(("127.0.0.1", int(sys.argv[2])), Handler)
print("BEACON stand-in on http://127.0.0.1:%d/, folder %s" % (server.server_port, folder), flush=True)
server.serve_forever()
