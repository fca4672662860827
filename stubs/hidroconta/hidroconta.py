#!/usr/bin/env python3
# Stand-in for the Hidroconta telemetry REST service that HidrocontaManager.getDatosHidrantes
# (QUAVALIO/HidrocontaManager.cs) reads: GET <url>hydrants/<name>/status?username=U&password=P
# answers {"globalCounter": "<m3>", "flow": "<l/s>"} (strings, '.' decimals) for each hydrant it holds.
# What it holds: the hydrants of a JSON data file {"user": U, "password": P, "hydrants": {name: {...}}}
# (optional 3rd argument), plus what a client posts: POST /hydrants/<name> with {"globalCounter": n,
# "flow": n} sets a hydrant's counter and flow.
# Unknown hydrant: 404; wrong user or password: 401.
#   python3 stubs/hidroconta/hidroconta.py PORT [DATAFILE]     (listens on 127.0.0.1)
import json
import sys
import threading
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlparse, parse_qs, unquote

datos = {"user": "hidroconta", "password": "hidroconta", "hydrants": {}}
if len(sys.argv) > 2:
    with open(sys.argv[2], encoding="utf-8") as f:
        datos.update(json.load(f))
cerrojo = threading.Lock()


class Manejador(BaseHTTPRequestHandler):
    def responder(self, codigo, cuerpo):
        texto = json.dumps(cuerpo).encode("utf-8")
        self.send_response(codigo)
        self.send_header("Content-Type", "application/json; charset=utf-8")
        self.send_header("Content-Length", str(len(texto)))
        self.end_headers()
        self.wfile.write(texto)

    def partes(self):
        url = urlparse(self.path)
        return [unquote(p) for p in url.path.split("/")], parse_qs(url.query)

    def do_GET(self):
        partes, consulta = self.partes()
        if len(partes) < 3 or partes[-3] != "hydrants" or partes[-1] != "status":
            return self.responder(404, {"error": "not found"})
        if consulta.get("username", [""])[0] != datos["user"] or consulta.get("password", [""])[0] != datos["password"]:
            return self.responder(401, {"error": "bad credentials"})
        with cerrojo:
            hidrante = datos["hydrants"].get(partes[-2])
            if hidrante is None:
                return self.responder(404, {"error": "unknown hydrant " + partes[-2]})
            self.responder(200, {"globalCounter": repr(float(hidrante["globalCounter"])),
                                 "flow": repr(float(hidrante["flow"]))})

    def do_POST(self):
        partes, _ = self.partes()
        if len(partes) < 2 or partes[-2] != "hydrants":
            return self.responder(404, {"error": "not found"})
        enviado = json.loads(self.rfile.read(int(self.headers.get("Content-Length", 0))) or b"{}")
        with cerrojo:
            hidrante = datos["hydrants"].setdefault(partes[-1], {"globalCounter": 0.0, "flow": 0.0})
            for campo in ("globalCounter", "flow"):
                if campo in enviado:
                    hidrante[campo] = float(enviado[campo])
            self.responder(200, hidrante)

    def log_message(self, *args):
        pass


ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Manejador).serve_forever()
