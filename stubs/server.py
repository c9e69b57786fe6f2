#!/usr/bin/env python3
"""Replacement for the USDA Market News web server and the internet that MarketUpdate reaches
(ProgramOptions.Urls and Referer, Troubleshooting Test 1). It listens on 127.0.0.1 at the port
given on its command line and answers as an HTTP proxy: a request for http://HOST/PATH gets the
file data/HOST/PATH beside this script (index.html for a path ending in "/"), or 404.
Point the program at it with http_proxy=http://127.0.0.1:PORT."""
import os, sys
from http.server import HTTPServer, BaseHTTPRequestHandler
from urllib.parse import urlsplit

DATA = os.path.join(os.path.dirname(os.path.abspath(__file__)), "data")

class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        host = url.hostname or self.headers.get("Host", "").split(":")[0]
        path = url.path or "/"
        if path.endswith("/"):
            path += "index.html"
        name = os.path.join(DATA, host, path.lstrip("/"))
        if not os.path.isfile(name):
            self.send_error(404)
            return
        with open(name, "rb") as f:
            body = f.read()
        self.send_response(200)
        self.send_header("Content-Type", "text/html" if name.endswith(".htm") or name.endswith(".html") else "text/plain")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

if __name__ == "__main__":
    HTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
