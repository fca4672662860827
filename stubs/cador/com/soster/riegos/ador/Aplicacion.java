// Stands in for the CADOR client com.soster.riegos.ador.Aplicacion (ador.jar), which sends an
// irrigation community's intake requests to the river-basin authority (CHE) and which
// zona_comm\ejecutar.bat, written by CadorManager.initPeticionesTomasCADOR, runs as
// `java -cp ... com.soster.riegos.ador.Aplicacion <dd/mm/yyyy> "<zona_comm>\" 2 1`.
// It reads the request file the server leaves in zona_comm (recursos.rec, copied by
// CadorManager.enviarPeticionesTomasCADOR from recursos<community number>.rec) and writes
// zona_comm/resultados.adr, which the server returns to its client: one line per request
// line, "<date> <request>: ENVIADA", then the count; with no request file, an error line.
// Built with: javac -d zona_comm/ador stubs/cador/com/soster/riegos/ador/Aplicacion.java
package com.soster.riegos.ador;

import java.nio.charset.StandardCharsets;
import java.nio.file.*;
import java.util.*;

public class Aplicacion {
    public static void main(String[] args) throws Exception {
        String fecha = args[0];
        Path zona = Paths.get(args[1].replace('\\', '/'));
        Path recursos = zona.resolve("recursos.rec");
        List<String> salida = new ArrayList<>();
        if (Files.exists(recursos)) {
            int enviadas = 0;
            for (String linea : Files.readAllLines(recursos, StandardCharsets.UTF_8)) {
                if (linea.trim().isEmpty()) continue;
                salida.add(fecha + " " + linea.trim() + ": ENVIADA");
                enviadas++;
            }
            salida.add("Peticiones enviadas: " + enviadas);
        } else {
            salida.add(fecha + " ERROR: no existe " + recursos);
        }
        Files.write(zona.resolve("resultados.adr"), salida, StandardCharsets.UTF_8);
    }
}
