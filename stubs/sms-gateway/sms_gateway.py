#!/usr/bin/env python3
# Stand-in for the SMS gateways that Cylerio.ASE.DataModel Sms/Gateways call: CM (POST text/xml MESSAGES, reached through
# the account's <url> parameter), Mollie (GET with username, originator, recipients, message; also by
# <url>), and MessageBird and CSoft (form POSTs to their fixed URLs, reached when this server is the
# HTTP proxy). Each SMS it accepts is appended as a JSON line to the log file; the reply follows the
# gateway's format and is worked out from the request: a number that is not + and 9 to 15 digits, or a
# missing account, message or sender, gets that gateway's error.
#   sms_gateway.py PORT LOGFILE
import json, re, sys, urllib.parse
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

NUMBER = re.compile(r"^\+?\d{9,15}$")


class Handler(BaseHTTPRequestHandler):
    def log_message(self, *args):
        pass

    def keep(self, gateway, sender, numbers, body):
        with open(self.server.log, "a") as out:
            for number in numbers:
                out.write(json.dumps({"gateway": gateway, "from": sender, "to": number, "body": body}) + "\n")

    def reply(self, text, content_type="text/plain"):
        data = text.encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        query = urllib.parse.parse_qs(urllib.parse.urlsplit(self.path).query)
        value = lambda name: query.get(name, [""])[0]
        numbers = [n for n in value("recipients").split(",") if n]
        code = 10
        if not value("username"):
            code = 20
        elif not value("password") and not value("md5_password"):
            code = 21
        elif not value("originator"):
            code = 22
        elif not numbers:
            code = 23
        elif not value("message"):
            code = 24
        elif not all(NUMBER.match(n) for n in numbers):
            code = 25
        if code == 10:
            self.keep("mollie", value("originator"), numbers, value("message"))
        self.reply('<?xml version="1.0"?><response><item type="sms"><recipients>%d</recipients>'
                   '<success>%s</success><resultcode>%d</resultcode></item></response>'
                   % (len(numbers) if code == 10 else 0, "true" if code == 10 else "false", code), "text/xml")

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0))).decode("utf-8")
        if body.lstrip().startswith("<"):
            return self.cm(body)
        form = {k: v[0] for k, v in urllib.parse.parse_qs(body, keep_blank_values=True).items()}
        if "destination" in form:
            return self.messagebird(form)
        if "SendTo" in form:
            return self.csoft(form)
        self.reply("unknown request")

    def cm(self, body):
        root = ET.fromstring(body)
        customer = root.find("CUSTOMER").get("ID")
        user = root.find("USER")
        message = root.find("MSG")
        numbers = [to.text or "" for to in message.findall("TO")]
        text = message.findtext("BODY") or ""
        if customer in (None, "", "0"):
            return self.reply("ERROR: No account found for customer %s" % customer)
        if not user.get("LOGIN") or not user.get("PASSWORD"):
            return self.reply("ERROR: Invalid login")
        if not text:
            return self.reply("ERROR: No message body")
        invalid = [n for n in numbers if not NUMBER.match(n)]
        if invalid or not numbers:
            return self.reply("ERROR: Invalid recipient %s" % ",".join(invalid))
        self.keep("cm", message.findtext("FROM"), numbers, text)
        self.reply("")

    def messagebird(self, form):
        numbers = [n for n in form["destination"].split(",") if n]
        if not form.get("username") or not form.get("password"):
            return self.reply("97")
        if not form.get("body"):
            return self.reply("95")
        if not numbers or not all(NUMBER.match(n) for n in numbers):
            return self.reply("93")
        self.keep("messagebird", form.get("sender"), numbers, form["body"])
        self.reply("1")

    def csoft(self, form):
        numbers = [n for n in form["SendTo"].split(",") if n]
        if not form.get("Username") or not form.get("PIN"):
            return self.reply("2 Invalid Username or PIN")
        if not form.get("Message"):
            return self.reply("4 No message")
        invalid = [n for n in numbers if not NUMBER.match(n)]
        if invalid or not numbers:
            return self.reply("3 Invalid SendTo number(s): %s" % ",".join(invalid))
        self.keep("csoft", None, numbers, form["Message"])
        self.reply("0 Message accepted for %d recipient(s)" % len(numbers))


server = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler)
server.log = sys.argv[2]
server.serve_forever()
