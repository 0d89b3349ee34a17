#!/usr/bin/env python3
# Stand-in for the Twitter and Facebook APIs, for the LinqToTwitter and Facebook stand-in libraries
# (TWITTER_API_URL, FACEBOOK_GRAPH_URL). POST /statuses/retweet/<id>.json needs an OAuth 1.0a header and
# keeps the retweet; POST /<page>/feed needs an access_token and keeps the post; GET /me/accounts and
# /oauth/access_token answer from the token given. Each retweet and post is a JSON line in the log.
#   social_server.py PORT LOGFILE
import json, re, sys, urllib.parse, uuid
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

    def keep(self, entry):
        with open(self.server.log, "a") as out:
            out.write(json.dumps(entry) + "\n")

    def do_GET(self):
        url = urllib.parse.urlsplit(self.path)
        query = {k: v[0] for k, v in urllib.parse.parse_qs(url.query).items()}
        if not query.get("access_token") and not query.get("fb_exchange_token"):
            return self.reply(400, {"error": {"message": "An access token is required to request this resource."}})
        if url.path.endswith("/oauth/access_token"):
            return self.reply(200, {"access_token": "long-" + query["fb_exchange_token"]})
        if url.path.endswith("/me/accounts"):
            return self.reply(200, {"data": [{"access_token": "page-" + query["access_token"]}]})
        self.reply(404, {"error": {"message": "Unknown path"}})

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0))).decode("utf-8")
        path = urllib.parse.urlsplit(self.path).path
        retweet = re.search(r"/statuses/retweet/([^/]+)\.json$", path)
        if retweet:
            header = self.headers.get("Authorization", "")
            oauth = dict(re.findall(r'(\w+)="([^"]*)"', header))
            if not header.startswith("OAuth ") or not oauth.get("oauth_signature") or not oauth.get("oauth_token"):
                return self.reply(401, {"errors": [{"code": 32, "message": "Could not authenticate you."}]})
            status_id = urllib.parse.unquote(retweet.group(1))
            self.keep({"kind": "retweet", "id": status_id, "consumer_key": urllib.parse.unquote(oauth.get("oauth_consumer_key", "")),
                       "token": urllib.parse.unquote(oauth["oauth_token"])})
            return self.reply(200, {"id_str": uuid.uuid4().hex, "text": "RT " + status_id, "retweeted_status": {"id_str": status_id}})
        feed = re.search(r"/([^/]+)/feed$", path)
        if feed:
            form = {k: v[0] for k, v in urllib.parse.parse_qs(body).items()}
            if not form.get("access_token"):
                return self.reply(400, {"error": {"message": "An active access token must be used."}})
            post_id = feed.group(1) + "_" + uuid.uuid4().hex
            self.keep({"kind": "post", "page": feed.group(1), "id": post_id, "fields": {k: v for k, v in form.items() if k != "access_token"}})
            return self.reply(200, {"id": post_id})
        self.reply(404, {"error": {"message": "Unknown path"}})


server = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler)
server.log = sys.argv[2]
server.serve_forever()
