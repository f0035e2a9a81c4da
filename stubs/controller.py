#!/usr/bin/env python3
"""Stand-in for the building controller whose web pages the recorder reads.

The device itself is not rebuilt; this serves on 127.0.0.1 the three pages the recorder
calls, so the configuration dialog, the live view, the hourly recording and the export can
run here:

  /cgi-bin/php/php/login.php?user=U&passwd=P  a session key when user and password match,
                                              else HTTP 403
  /cgi-bin/php/php/trendlog.php?pwID=KEY      one <option> per trend log for a key login gave,
                                              else a page with no option
  /cgi-bin/php/php/trendlogtext.php?ID=INST&start=S
                                              PAGE records of the log as "time,value<br>" lines
                                              from record S (1 the oldest); S below 1 gives the
                                              newest page, S past the last record the page of
                                              record 1

The trend logs are the files INST_NAME.csv in --data, one "yyyy/MM/dd HH:mm,value" line per
reading, oldest first, read again on every request.
"""
import argparse
import os
import secrets
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlparse

PAGE = 50


def read_logs(folder):
    """{inst: (name, [lines])} of the INST_NAME.csv files in folder."""
    logs = {}
    for fname in sorted(os.listdir(folder)):
        inst, sep, name = fname[:-len(".csv")].partition("_")
        if fname.endswith(".csv") and sep and inst.isdigit():
            with open(os.path.join(folder, fname), encoding="utf-8") as f:
                logs[int(inst)] = (name, [l.strip() for l in f if l.strip()])
    return logs


def page(lines, start):
    if start < 1:
        start = max(len(lines) - PAGE + 1, 1)
    elif start > len(lines):
        start = 1
    return "".join(l + "<br>" for l in lines[start - 1:start - 1 + PAGE])


class Controller(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlparse(self.path)
        q = {k: v[0] for k, v in parse_qs(url.query).items()}
        cfg = self.server.cfg
        if url.path == "/cgi-bin/php/php/login.php":
            if q.get("user") != cfg.user or q.get("passwd") != cfg.password:
                return self.send_error(403)
            key = secrets.token_hex(8)
            self.server.keys.add(key)
            return self.reply(key)
        logs = read_logs(cfg.data)
        if url.path == "/cgi-bin/php/php/trendlog.php":
            if q.get("pwID") not in self.server.keys:
                return self.reply("<select></select>")
            return self.reply("<select>" + "".join(
                "<option value='%d' style='color:black'>%s</option>" % (inst, name)
                for inst, (name, _) in sorted(logs.items())) + "</select>")
        if url.path == "/cgi-bin/php/php/trendlogtext.php":
            try:
                _, lines = logs[int(q.get("ID", ""))]
                start = int(q.get("start", "-1"))
            except (KeyError, ValueError):
                return self.send_error(404)
            return self.reply(page(lines, start))
        self.send_error(404)

    def reply(self, text):
        body = text.encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "text/html; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, fmt, *args):
        pass


def main():
    p = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    p.add_argument("--port", type=int, required=True)
    p.add_argument("--data", required=True)
    p.add_argument("--user", default="Admin")
    p.add_argument("--password", default="pass")
    cfg = p.parse_args()
    server = ThreadingHTTPServer(("127.0.0.1", cfg.port), Controller)
    server.cfg, server.keys = cfg, set()
    print("controller stand-in on 127.0.0.1:%d, logs in %s" % (server.server_port, cfg.data), flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
