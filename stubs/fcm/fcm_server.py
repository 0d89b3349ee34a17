#!/usr/bin/env python3
# Stand-in for Firebase Cloud Messaging, for the FirebaseAdmin stand-in library (FCM_BASE_URL) and the
# service account's token_uri. POST /token gives an access token for the JWT assertion;
# POST /v1/projects/<project>/messages:send takes one message for one token: a registered token is
# kept (a JSON line in the log file) and answered with its message name, any other token gets FCM's
# UNREGISTERED error. POST /register {"token": ...} registers a device token; so do the TOKEN
# arguments.
#   fcm_server.py PORT LOGFILE [TOKEN ...]
import json, sys, uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer


class Handler(BaseHTTPRequestHandler):
    def log_message(self, *args):
        pass

    def reply(self, status, value):
        data = json.dumps(value).encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0))).decode("utf-8")
        if self.path == "/token":
            if "assertion=" not in body:
                return self.reply(400, {"error": "invalid_grant"})
            token = "standin-" + uuid.uuid4().hex
            self.server.access_tokens.add(token)
            return self.reply(200, {"access_token": token, "expires_in": 3600, "token_type": "Bearer"})
        if self.path == "/register":
            self.server.devices.add(json.loads(body)["token"])
            return self.reply(200, {})
        if self.path.startswith("/v1/projects/") and self.path.endswith("/messages:send"):
            if self.headers.get("Authorization", "").replace("Bearer ", "") not in self.server.access_tokens:
                return self.reply(401, {"error": {"code": 401, "message": "Request had invalid authentication credentials.", "status": "UNAUTHENTICATED"}})
            message = json.loads(body)["message"]
            if message.get("token") not in self.server.devices:
                return self.reply(404, {"error": {"code": 404, "message": "Requested entity was not found.", "status": "NOT_FOUND",
                                                  "details": [{"@type": "type.googleapis.com/google.firebase.fcm.v1.FcmError", "errorCode": "UNREGISTERED"}]}})
            name = self.path[len("/v1/"):-len("/messages:send")] + "/messages/" + uuid.uuid4().hex
            with open(self.server.log, "a") as out:
                out.write(json.dumps({"name": name, "message": message}) + "\n")
            return self.reply(200, {"name": name})
        self.reply(404, {"error": {"code": 404, "message": "Not found", "status": "NOT_FOUND"}})


server = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler)
server.log = sys.argv[2]
server.devices = set(sys.argv[3:])
server.access_tokens = set()
server.serve_forever()
