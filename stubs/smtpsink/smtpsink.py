#!/usr/bin/env python3
"""Stand-in for the community's SMTP server (the one EmailClient sends the invoices through,
comunidad.servidor_smtp / puerto_smtp): a plain SMTP receiver on 127.0.0.1 that keeps every
message it accepts, as received, in FOLDER/<n>.eml (envelope sender and recipients in the first
lines, X-Envelope-From / X-Envelope-To). It relays nothing.

    python3 smtpsink.py PORT FOLDER
"""
import os
import socketserver
import sys


class Sesion(socketserver.StreamRequestHandler):
    def responder(self, texto):
        self.wfile.write((texto + "\r\n").encode())

    def handle(self):
        self.responder("220 smtpsink ready")
        remitente, destinos = "", []
        while True:
            linea = self.rfile.readline()
            if not linea:
                return
            orden = linea.decode("latin-1").strip()
            verbo = orden[:4].upper()
            if verbo in ("HELO", "EHLO"):
                self.responder("250 smtpsink")
            elif verbo == "MAIL":
                remitente, destinos = orden.split(":", 1)[1].strip(), []
                self.responder("250 OK")
            elif verbo == "RCPT":
                destinos.append(orden.split(":", 1)[1].strip())
                self.responder("250 OK")
            elif verbo == "DATA":
                self.responder("354 End data with <CR><LF>.<CR><LF>")
                datos = []
                while True:
                    l = self.rfile.readline()
                    if not l or l in (b".\r\n", b".\n"):
                        break
                    datos.append(l[1:] if l.startswith(b"..") else l)
                self.guardar(remitente, destinos, b"".join(datos))
                self.responder("250 OK: kept")
            elif verbo == "QUIT":
                self.responder("221 Bye")
                return
            elif verbo in ("RSET", "NOOP"):
                self.responder("250 OK")
            else:
                self.responder("502 Command not implemented")

    def guardar(self, remitente, destinos, mensaje):
        carpeta = self.server.carpeta
        n = len([f for f in os.listdir(carpeta) if f.endswith(".eml")]) + 1
        cabecera = "X-Envelope-From: %s\r\nX-Envelope-To: %s\r\n" % (remitente, ", ".join(destinos))
        temporal = os.path.join(carpeta, "%d.tmp" % n)
        with open(temporal, "wb") as f:
            f.write(cabecera.encode() + mensaje)
        os.rename(temporal, os.path.join(carpeta, "%d.eml" % n))


class Servidor(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


if __name__ == "__main__":
    puerto, carpeta = int(sys.argv[1]), sys.argv[2]
    os.makedirs(carpeta, exist_ok=True)
    servidor = Servidor(("127.0.0.1", puerto), Sesion)
    servidor.carpeta = carpeta
    servidor.serve_forever()
