#!/usr/bin/env python3
# Stand-in for the SIAR climate exporter (exportador2.cgi) that the NecesidadesHidricas library
# (NecesidadesHidricas/Datos.cs, ClassHelloEstacion.leerPaginaWeb) downloads a station's
# daily climate from when its SQLite file has none: GET <url>&P=<province>&E=<station>&I=<from>&F=<to>&json=true
# (dates dd/MM/yyyy, both included) answers a JSON array with one object per day:
# {"fecha": "dd/MM/yyyy", "temp media": "12.5", "precipitacion": "1.2", "etpmon": "3.45"} (texts, '.' decimals).
# What it holds: each station's monthly climate in a data file (datos.json beside this file, or the
# 2nd argument): {"<province>-<station>": [[et0 mm/day, rain mm/month, mean temperature], x12]};
# a day gets its month's et0 and temperature and the month's rain spread evenly over its days.
# An unknown station, or dates it can't read, give [] (the library reads that as "no data").
#   python3 stubs/siar/siar.py PORT [DATAFILE]     (listens on 127.0.0.1)
import calendar
import json
import os
import sys
from datetime import datetime, timedelta
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlparse, parse_qs

archivo = sys.argv[2] if len(sys.argv) > 2 else os.path.join(os.path.dirname(os.path.abspath(__file__)), "datos.json")
with open(archivo, encoding="utf-8") as f:
    estaciones = json.load(f)


def dias(clave, desde, hasta):
    meses = estaciones.get(clave)
    if meses is None:
        return []
    resultado = []
    dia = desde
    while dia <= hasta:
        et0, lluvia, temperatura = meses[dia.month - 1]
        resultado.append({
            "fecha": dia.strftime("%d/%m/%Y"),
            "temp media": "%.1f" % temperatura,
            "precipitacion": "%.2f" % (lluvia / calendar.monthrange(dia.year, dia.month)[1]),
            "etpmon": "%.2f" % et0,
        })
        dia += timedelta(days=1)
    return resultado


class Manejador(BaseHTTPRequestHandler):
    def do_GET(self):
        q = {k: v[0] for k, v in parse_qs(urlparse(self.path).query).items()}
        try:
            desde = datetime.strptime(q["I"], "%d/%m/%Y")
            hasta = datetime.strptime(q["F"], "%d/%m/%Y")
            respuesta = dias(q["P"] + "-" + q["E"], desde, hasta)
        except (KeyError, ValueError):
            respuesta = []
        texto = json.dumps(respuesta).encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "application/json; charset=utf-8")
        self.send_header("Content-Length", str(len(texto)))
        self.end_headers()
        self.wfile.write(texto)

    def log_message(self, formato, *args):
        sys.stderr.write("siar: " + (formato % args) + "\n")


ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Manejador).serve_forever()
