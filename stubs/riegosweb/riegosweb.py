#!/usr/bin/env python3
# Stands in for the irrigation web application (riegos web, Riegosalz) and its telecontrol REST
# service, which WebRiegosalzManager calls at the URLs the client passes. It answers from what
# it holds, and what it holds is what it is sent:
#   POST /cargar/concesiones          JSON list of concessions as the web application keeps them
#                                     (fecha, fecha_inicio_uso, fecha_fin_uso as yyyy-mm-dd, ...)
#   POST /cargar/usuario              {"user": u, "pass": p}: an account of the telecontrol service
#   POST /cargar/lecturas/<variable>  JSON list of {"fecha": "yyyy-mm-ddThh:mm:ss", "valor",
#                                     "fiabilidad"} read by that telecontrol variable
# The web application: a POST of the form fields fechainicio, fechafin (dd/mm/yyyy or
# yyyy-mm-dd) to any other path returns {"lstConcesiones": [the held concessions whose
# fecha_inicio_uso falls in that range]}.
# The telecontrol service: GET <path>/<user>/<md5(pass) in hex>/<method>/<variable>/<end
# dd-mm-yyyy>/<start dd-mm-yyyy> returns the held readings of that variable on those days;
# an unknown account or password gets 401.
# Usage: riegosweb.py PORT (listens on 127.0.0.1).
import datetime, hashlib, json, sys, urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

concesiones, usuarios, lecturas = [], {}, {}

def fecha(texto):
    for formato in ("%d/%m/%Y", "%Y-%m-%d", "%d-%m-%Y"):
        try:
            return datetime.datetime.strptime(texto.strip()[:10], formato).date()
        except ValueError:
            pass
    raise ValueError("fecha no válida: " + texto)

class Manejador(BaseHTTPRequestHandler):
    def responder(self, codigo, datos):
        cuerpo = json.dumps(datos).encode("utf-8")
        self.send_response(codigo)
        self.send_header("Content-Type", "application/json; charset=utf-8")
        self.send_header("Content-Length", str(len(cuerpo)))
        self.end_headers()
        self.wfile.write(cuerpo)

    def do_POST(self):
        cuerpo = self.rfile.read(int(self.headers.get("Content-Length", 0))).decode("utf-8")
        partes = self.path.strip("/").split("/")
        if partes[0] == "cargar":
            datos = json.loads(cuerpo)
            if partes[1] == "concesiones":
                concesiones.extend(datos)
            elif partes[1] == "usuario":
                usuarios[datos["user"]] = datos["pass"]
            elif partes[1] == "lecturas":
                lecturas.setdefault(urllib.parse.unquote(partes[2]), []).extend(datos)
            return self.responder(200, {"ok": True})
        campos = urllib.parse.parse_qs(cuerpo)
        desde, hasta = fecha(campos["fechainicio"][0]), fecha(campos["fechafin"][0])
        elegidas = [c for c in concesiones if desde <= fecha(c["fecha_inicio_uso"]) <= hasta]
        self.responder(200, {"lstConcesiones": elegidas})

    def do_GET(self):
        partes = [urllib.parse.unquote(p) for p in self.path.strip("/").split("/")]
        if len(partes) < 6:
            return self.responder(404, {"error": "ruta desconocida"})
        user, clave, _, variable, fin, inicio = partes[-6:]
        if user not in usuarios or hashlib.md5(usuarios[user].encode("ascii")).hexdigest().upper() != clave.upper():
            return self.responder(401, {"error": "usuario o clave incorrectos"})
        desde, hasta = fecha(inicio), fecha(fin)
        self.responder(200, [l for l in lecturas.get(variable, []) if desde <= fecha(l["fecha"]) <= hasta])

    def log_message(self, *args):
        pass

ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Manejador).serve_forever()
