#!/usr/bin/env python3
# Stand-in for the weather-station SOAP service "HelloRegante" that DescargaDatosManager downloads
# daily weather from (client proxy QUAVALIO/HelloRegante.cs, address in
# Ejecutable/HelloRegante_conf.xml). SOAP 1.1 document/literal: POST, SOAPAction
# "http://tempuri.org/hello", body <hello xmlns="http://tempuri.org/"> with <idEstacion>,
# <fechaIni>, <fechaFin> (yyyy-MM-dd, both included); the answer
# <helloResponse><helloResult> holds, as text, the XML <Datos> with one <Registro> per day:
# IdEstacion, Fecha (yyyy-MM-dd), Precipitacion, Temperatura, VelViento, Etpmon, Etharg.
# What it holds: each station's monthly climate in a data file (datos.json beside this file, or the
# 2nd argument): {"<idEstacion>": [[Etpmon mm/day, Etharg mm/day, rain mm/month, temperature,
# wind m/s], x12]}; a day gets its month's values and the month's rain spread evenly over its days.
# An unknown station or a period with no days gives <Datos/>; a request it can't read, a SOAP fault.
#   python3 stubs/helloregante/helloregante.py PORT [DATAFILE]     (listens on 127.0.0.1)
import calendar
import json
import os
import sys
import xml.etree.ElementTree as ET
from datetime import date, timedelta
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from xml.sax.saxutils import escape

TEMPURI = "{http://tempuri.org/}"
archivo = sys.argv[2] if len(sys.argv) > 2 else os.path.join(os.path.dirname(os.path.abspath(__file__)), "datos.json")
with open(archivo, encoding="utf-8") as f:
    estaciones = json.load(f)


def registros(estacion, desde, hasta):
    meses = estaciones.get(estacion)
    filas = []
    dia = desde
    while meses is not None and dia <= hasta:
        etpmon, etharg, lluvia, temperatura, viento = meses[dia.month - 1]
        filas.append("<Registro><IdEstacion>%s</IdEstacion><Fecha>%s</Fecha><Precipitacion>%.2f</Precipitacion>"
                     "<Temperatura>%.1f</Temperatura><VelViento>%.1f</VelViento><Etpmon>%.2f</Etpmon><Etharg>%.2f</Etharg></Registro>"
                     % (estacion, dia.isoformat(), lluvia / calendar.monthrange(dia.year, dia.month)[1],
                        temperatura, viento, etpmon, etharg))
        dia += timedelta(days=1)
    return "<Datos>" + "".join(filas) + "</Datos>"


def sobre(cuerpo):
    return ('<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="http://schemas.xmlsoap.org/soap/envelope/">'
            "<soap:Body>" + cuerpo + "</soap:Body></soap:Envelope>").encode("utf-8")


class Manejador(BaseHTTPRequestHandler):
    def do_POST(self):
        peticion = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        try:
            hello = ET.fromstring(peticion).find(".//" + TEMPURI + "hello")
            campo = lambda n: hello.find(TEMPURI + n).text.strip()
            datos = registros(campo("idEstacion"), date.fromisoformat(campo("fechaIni")), date.fromisoformat(campo("fechaFin")))
            codigo, texto = 200, sobre('<helloResponse xmlns="http://tempuri.org/"><helloResult>' + escape(datos)
                                       + "</helloResult></helloResponse>")
        except (ET.ParseError, AttributeError, ValueError) as e:
            codigo, texto = 500, sobre("<soap:Fault><faultcode>soap:Client</faultcode><faultstring>"
                                       + escape(str(e)) + "</faultstring></soap:Fault>")
        self.send_response(codigo)
        self.send_header("Content-Type", "text/xml; charset=utf-8")
        self.send_header("Content-Length", str(len(texto)))
        self.end_headers()
        self.wfile.write(texto)

    def log_message(self, formato, *args):
        sys.stderr.write("helloregante: " + (formato % args) + "\n")


ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Manejador).serve_forever()
