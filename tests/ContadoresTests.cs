using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using OfficeOpenXml;
using Xunit;
using static Salidas;

// Jobs 44-55: hydrant and intake meters, readings, consumption and its reports.
[Collection("servidor")]
public class ContadoresTests
{
    const string PH = "PuntoHidranteManager", CPH = "ContadorPuntoHidranteManager", LPH = "LecturaPuntoHidranteManager",
        ICPH = "IncidenciaContadorPuntoHidranteManager", CT = "ContadorTomaManager", ST = "SecundarioTomaManager",
        ICT = "IncidenciaContadorTomaManager", LT = "LecturaTomaManager", ICC = "InformeConsumoContadorManager";
    static int Id(string sql, params object[] a) { return Convert.ToInt32(Db.Scalar(sql, a)); }
    static DateTime Dia(string sql, params object[] a) { return (DateTime)Db.Scalar(sql, a); }
    static string Nuevo(string prefijo) { return prefijo + Guid.NewGuid().ToString("N").Substring(0, 8); }
    static string[] Errores(XElement r) { return r.Valores("item").ToArray(); }
    const string Lph = "LecturaPuntoHidrante-SaveLecturaPuntoHidrante-";
    static string Ret(string m, string metodo, params object[] a) { return Soap.Call(m, metodo, a).Valor("return"); }
    static string Upload(string nombre) { return Path.Combine(Servidor.Raiz, "upload", nombre); }

    // The network a hydrant hangs from: management unit, line and an intake on it (a new intake
    // each call, on the same line).
    static int linea, material, unidad;
    static int Toma()
    {
        if (linea == 0)
        {
            if (Id("select count(*) from zona_che") == 0) Db.Scalar("insert into zona_che (nombre) values ('Zona contadores')");
            // Hydrant–parcel relation ids kept apart from hydrant ids: uso.id_punto_hidrante holds
            // either (see Uso), and a use of another hydrant must not join these relations.
            Db.EnlacesAparte();
            if (Id("select count(*) from elemento_secundario where tipo = 'hidrante'") == 0)
                Soap.Call("ElementoSecundarioManager", "SaveElementoSecundario", "Hidrante", "hidrante");
            string n = Nuevo("C");
            Soap.Call("TipoAguaManager", "SaveTipoAgua", n);
            Soap.Call("UnidadGestionManager", "SaveUnidadGestion", n, "Presion", 100.0, "08:00", 12, 1,
                Id("select max(id) from tipo_agua where nombre = @p0", n), Id("select min(id) from zona_che"), "08:00");
            unidad = Id("select id from unidad_gestion where nombre = @p0", n);
            int elemento = int.Parse(Soap.Call("ElementoRedManager", "SaveElementoRed", n, n).Valor("Id"));
            material = int.Parse(Soap.Call("MaterialElementoRedManager", "SaveMaterialElementoRed", n, n).Valor("Id"));
            Soap.Call("LineaHidraulicaManager", "SaveLineaCanal", n, elemento, material, unidad, 100.0, n, 0, 0, "canal", 1.0, 1.0, 1.0, 1.0, 1.0);
            linea = Id("select id from linea_hidraulica where nombre = @p0", n);
        }
        string nombre = Nuevo("T");
        Soap.Call(ST, "SaveSecundarioToma", linea, material, nombre, nombre, "toma", "Superficie", 5.0, 3.0, 10.0, false, false, true);
        return Id("select id from secundario_linea where nombre = @p0", nombre);
    }

    static int Hidrante(int toma, bool contador, string nombre = null)
    {
        nombre = nombre ?? Nuevo("H");
        Soap.Call(PH, "SavePuntoHidrante", 5.0, contador, "hidrante", toma, false, nombre, "tc" + nombre, 5.0, 3.0, false, "normal", "manual", "08:00", "20:00");
        return Id("select id from punto_hidrante where nombre = @p0", nombre);
    }

    // Job 44 as the client does it: the meter installed today with its first reading.
    static int Contador(int hidrante, int primera)
    {
        Assert.Equal("true", Ret(PH, "AddContador", hidrante, primera));
        return Id("select id from contador_punto_hidrante where id_punto_hidrante = @p0 and activo", hidrante);
    }

    // A meter installed on a past date, for readings after it.
    static int Contador(int hidrante, string desde)
    {
        return int.Parse(Soap.Call(CPH, "SaveContadorPuntoHidrante", desde, hidrante, true).Valor("Id"));
    }

    // A use of a new parcel served by the hydrant, active, with its area; set up in the tables.
    // uso.id_punto_hidrante holds the hydrant–parcel relation (the consumption queries join it) or
    // the hydrant itself (as the intake's virtual readings read it).
    static int Uso(int hidrante, string tabla, double superficie, string tipo = "Agrícola", bool relacion = true)
    {
        int parcela = Id("insert into parcela (id_catastro, sup_catastral, sup_riego) values (@p0, @p1, @p1) returning id", Nuevo("P"), superficie);
        int usuario = Id("insert into usuario (nombre, codigo_usuario) values (@p0, 1) returning id", Nuevo("U"));
        Assert.Equal("true", Ret(PH, "SaveRelHidranteParcela", parcela, hidrante));
        int rel = Id("select idhidranteparcela from rel_hidrante_parcela where idparcela = @p0", parcela);
        int uso = Id("insert into uso (fecha_alta, id_parcela, id_punto_hidrante, id_usuario_agua, id_usuario_gastos, tipo) values ('2000-01-01', @p0, @p1, @p2, @p2, @p3) returning id",
            parcela, relacion ? rel : hidrante, usuario, tipo);
        Db.Scalar("insert into uso_activo (id_uso) values (@p0)", uso);
        Db.Scalar("insert into " + tabla + (tabla == "uso_agricola" ? " (id_uso, superficie)" : " (id_uso, hect_equiparadas)") + " values (@p0, @p1)", uso, superficie);
        return uso;
    }

    // A crop sown on an agricultural use, with its net water needs (the nhn job 100 computes).
    static void Cultivo(int uso, int nhn, string siembra)
    {
        int cultivo = Id("insert into cultivo (nombre) values (@p0) returning id", Nuevo("Cultivo"));
        Db.Scalar("insert into uso_cultivo (id_uso_agricola, id_cultivo, nhn, fecha_siembra) values (@p0, @p1, @p2, @p3)", uso, cultivo, nhn, DateTime.Parse(siembra));
    }

    static XElement Lectura(int contador, string fecha, long lectura) { return Soap.Call(LPH, "SaveLecturaPuntoHidrante", contador, fecha, lectura.ToString()); }
    static string Manana(int dias) { return DateTime.Today.AddDays(dias).ToString("dd/MM/yyyy"); }

    static double[] Lista(string columna, string tabla, string clave, int id)
    {
        return (Db.Scalar("select string_agg(" + columna + "::text, ' ' order by id) from " + tabla + " where " + clave + " = @p0", id) as string ?? "")
            .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
    }
    static double[] Lecturas(int contador) { return Lista("lectura_contador", "lectura_punto_hidrante", "id_contador_punto_hidrante", contador); }
    static double[] Consumos(int uso) { return Lista("volumen_consumo", "consumo_uso_contador", "id_uso", uso); }

    // The rows of a generated workbook's first sheet, as text.
    static string[][] Filas(string nombre)
    {
        using (var libro = new ExcelPackage(new FileInfo(Tmp(nombre))))
        {
            var hoja = libro.Workbook.Worksheets[1];
            return Enumerable.Range(1, hoja.Dimension.End.Row).Select(f => Enumerable.Range(1, hoja.Dimension.End.Column)
                .Select(c => Convert.ToString(hoja.Cells[f, c].Value, CultureInfo.InvariantCulture)).ToArray()).ToArray();
        }
    }

    // Job 44: a meter installed on a hydrant with its first reading; or on a date, active.
    [Fact]
    public void J44_InstallMeter()
    {
        int toma = Toma();
        int c = Contador(Hidrante(toma, true), 120);
        Assert.Equal(new double[] { 120 }, Lecturas(c));
        Assert.Equal(DateTime.Today, Dia("select fecha_instalacion from contador_punto_hidrante where id = @p0", c));

        int h = Hidrante(toma, true);
        var r = Soap.Call(CPH, "SaveContadorPuntoHidrante", "01/03/2025", h, true);
        Assert.Equal("true", r.Valor("Activo"));
        Assert.Equal(new DateTime(2025, 3, 1), Dia("select fecha_instalacion from contador_punto_hidrante where id = @p0 and activo", int.Parse(r.Valor("Id"))));
        // An active meter corrected: it has no removal date to send.
        Assert.Equal("true", Soap.Call(CPH, "UpdateContadorPuntoHidrante", int.Parse(r.Valor("Id")), "", "15/02/2025", h, true).Valor("Activo"));
        Assert.Contains(r.Valor("Id"), Soap.Call(PH, "GetContadores", h).Valores("Id"));
        Assert.Equal(new DateTime(2025, 2, 15), Dia("select fecha_instalacion from contador_punto_hidrante where id = @p0 and activo and fecha_baja is null", int.Parse(r.Valor("Id"))));
        // A meter saved inactive stays so, and comes back without a removal date.
        var inactivo = Soap.Call(CPH, "SaveContadorPuntoHidrante", "01/01/2024", Hidrante(toma, true), false);
        Assert.Equal("false", inactivo.Valor("Activo"));
        Assert.Equal(false, Db.Scalar("select activo from contador_punto_hidrante where id = @p0", int.Parse(inactivo.Valor("Id"))));
        // A meter whose hydrant has been deleted still loads, without the hydrant's name.
        int huerfano = Hidrante(toma, true), suelto = Contador(huerfano, "01/01/2025");
        Assert.Equal("true", Ret(PH, "DeletePuntoHidrante", huerfano));
        Assert.Equal(suelto.ToString(), Soap.Call(CPH, "LoadContadorPuntoHidrante", suelto).Valor("Id"));
    }

    // Job 44 undone: a meter deleted by its id, or as its hydrant's active one, with its readings;
    // the other hydrant's meter stays.
    [Fact]
    public void J44_DeleteMeter()
    {
        int toma = Toma();
        int h1 = Hidrante(toma, true), h2 = Hidrante(toma, true);
        int c1 = Contador(h1, "01/01/2025"), c2 = Contador(h2, "01/01/2025");
        Lectura(c1, "01/02/2025", 100);
        Assert.Equal("true", Ret(CPH, "DeleteContadorPuntoHidrante", c1));
        Assert.Equal(0, Id("select count(*) from contador_punto_hidrante where id_punto_hidrante = @p0", h1));
        Assert.Empty(Lecturas(c1));
        Assert.Equal(1, Id("select count(*) from contador_punto_hidrante where id = @p0", c2));
        Assert.Equal("true", Ret(CPH, "DeleteContadorByPuntoHidrante", h2));
        Assert.Equal(0, Id("select count(*) from contador_punto_hidrante where id_punto_hidrante = @p0", h2));
    }

    // Job 45: replacing a meter closes the old one (its readings kept) and installs the new one on
    // that date with its first reading; hydrants with an active meter are listed for the change.
    [Fact]
    public void J45_ReplaceMeter()
    {
        int h = Hidrante(Toma(), true);
        int viejo = Contador(h, 100);
        Assert.Empty(Errores(Lectura(viejo, Manana(1), 400)));
        Assert.Contains(h.ToString(), Soap.Call(PH, "GetHidrantesByCambioContador").Valores("id"));

        Assert.Equal("true", Ret(CPH, "CambiarContadorPuntoHidrante", viejo, h, Manana(2), 7));
        Assert.Equal(DateTime.Today.AddDays(2), Dia("select fecha_baja from contador_punto_hidrante where id = @p0 and not activo", viejo));
        int nuevo = Id("select id from contador_punto_hidrante where id_punto_hidrante = @p0 and activo", h);
        Assert.Equal(DateTime.Today.AddDays(2), Dia("select fecha_instalacion from contador_punto_hidrante where id = @p0", nuevo));
        Assert.Equal(new double[] { 100, 400 }, Lecturas(viejo));
        Assert.Equal(new double[] { 7 }, Lecturas(nuevo));
        Assert.Equal("false", Ret(CPH, "CambiarContadorPuntoHidrante", -1, h, Manana(2), 7));
        // The hydrant's own change finds no active meter on the hydrant it has (not loaded): refused.
        Assert.Equal("false", Ret(PH, "CambioContador", 500, 7));
    }

    // Job 45 by installing a new active meter on a date: the old one is retired that day, and both
    // are listed for the hydrant.
    [Fact]
    public void J45_NewActiveMeterRetiresOld()
    {
        int h = Hidrante(Toma(), true);
        int viejo = Contador(h, "01/01/2025"), nuevo = Contador(h, "01/06/2025");
        Assert.Equal(new DateTime(2025, 6, 1), Dia("select fecha_baja from contador_punto_hidrante where id = @p0 and not activo", viejo));
        Assert.Equal(new[] { nuevo.ToString(), viejo.ToString() }, Soap.Call(CPH, "GetContadoresByPuntoHidrante", h).Valores("Id"));
        Assert.Equal("01/01/2025 - 01/06/2025", Soap.Call(CPH, "LoadContadorPuntoHidrante", viejo).Valor("Desplegable"));
    }

    // Job 46: readings entered by date, today's by the meter's AddLectura, the last one read back;
    // a reading must go up in value and date, not be negative, and belong to an active meter.
    [Fact]
    public void J46_EnterReadings()
    {
        int c = Contador(Hidrante(Toma(), true), "01/01/2025");
        Assert.Equal("1", Lectura(c, "10/01/2025", 100).Valor("NumeroLectura"));
        Assert.Equal("2", Lectura(c, "20/01/2025", 150).Valor("NumeroLectura"));
        Assert.Equal("150", Soap.Call(CPH, "GetLectura", "20/01/2025", c).Valor("LecturaContador"));
        Assert.Equal("100", Soap.Call(CPH, "GetLecturaAnterior", "20/01/2025", c).Valor("LecturaContador"));
        Assert.Equal("180", Soap.Call(CPH, "AddLectura", c.ToString(), "180").Valor("LecturaContador"));
        Assert.Equal(new double[] { 100, 150, 180 }, Lecturas(c));
        Assert.Equal(DateTime.Today, Dia("select fecha_lectura from lectura_punto_hidrante where id_contador_punto_hidrante = @p0 and numero_lectura = 3", c));
        Assert.Contains("180", Soap.Call(LPH, "GetUltimaLecturaContadorPH", c).Valores("item"));
        // The meter's AddLectura with a date: a reading of that date, each date its own.
        int c2 = Contador(Hidrante(Toma(), true), "01/01/2025");
        var contadores = Remoto.W<QUAVALIO.ContadorPuntoHidranteManager>();
        contadores.AddLectura(c2.ToString(), "40", "10/01/2025");
        contadores.AddLectura(c2.ToString(), "60", "20/01/2025");
        Assert.Equal(new double[] { 40, 60 }, Lecturas(c2));
        Assert.Equal(new DateTime(2025, 1, 20), Dia("select max(fecha_lectura) from lectura_punto_hidrante where id_contador_punto_hidrante = @p0", c2));

        Assert.Contains(Lph + 3, Errores(Lectura(c, Manana(1), 170)));
        Assert.Contains(Lph + 3, Errores(Lectura(c, "15/01/2025", 500)));
        Assert.Contains(Lph + 1, Errores(Lectura(c, Manana(2), -5)));
        Db.Scalar("update contador_punto_hidrante set activo = false where id = @p0", c);
        Assert.Contains(Lph + 2, Errores(Lectura(c, Manana(3), 900)));
        Assert.Equal(3, Lecturas(c).Length);
    }

    // Job 47: readings imported from a spreadsheet in upload/ (hydrant in column 1, reading in
    // column 3, a header row), each row's outcome in the returned PDF; a hydrant without an active
    // meter is skipped; a file outside upload/ is refused.
    [Fact]
    public void J47_ImportReadingsFromSpreadsheet()
    {
        int toma = Toma();
        string bien = Nuevo("H"), baja = Nuevo("H"), sinContador = Nuevo("H"), fichero = Nuevo("lecturas") + ".xlsx";
        int c1 = Contador(Hidrante(toma, true, bien), "01/01/2025"), c2 = Contador(Hidrante(toma, true, baja), "01/01/2025");
        Hidrante(toma, true, sinContador);
        Lectura(c1, "01/02/2025", 100);
        Lectura(c2, "01/02/2025", 500);
        using (var libro = new ExcelPackage(new FileInfo(Upload(fichero))))
        {
            var hoja = libro.Workbook.Worksheets.Add("Lecturas");
            object[,] filas = { { "Hidrante", "", "Lectura" }, { bien, "", 120.5 }, { bien, "", 150 }, { baja, "", 400 }, { "No" + bien, "", 10 }, { sinContador, "", 20 }, { bien, "", null }, { null, "", 30 } };
            for (int f = 0; f < filas.GetLength(0); f++)
                for (int col = 0; col < 3; col++) hoja.Cells[f + 1, col + 1].Value = filas[f, col];
            libro.Save();
        }
        string informe = TextoPdf(Ret(LPH, "ImportarLecturasPuntoHidranteXLS", fichero));
        Assert.Equal(new double[] { 100, 150 }, Lecturas(c1));
        Assert.Equal(new double[] { 500 }, Lecturas(c2));
        foreach (string fila in new[] { bien + " +Bien grabada", baja + " +Fallo al grabar", "No" + bien + " +No Existe", bien + " +No tiene", "Celda Sin Hidrante +No Existe" })
            Assert.Matches(fila, informe);
        Assert.DoesNotContain(sinContador, informe);
        Assert.Matches(bien + " +Fallo al grabar", informe); // the reading with decimals, the rows after it still read

        File.Copy(Upload(fichero), Tmp(fichero));
        System.Threading.Thread.Sleep(1000); // the report's name has the second of its start
        Assert.Contains("No existe el fichero XLS en el directorio de carga", TextoPdf(Ret(LPH, "ImportarLecturasPuntoHidranteXLS", "..\\Ejecutable\\Tmp\\" + fichero)));
        Assert.Equal(2, Lecturas(c1).Length);
        File.Delete(Upload(fichero));
    }

    // Job 48: correcting readings: a value, the date of the day's last unassigned readings, deleting
    // one (through the reading or its meter) and the last reading of every meter but its first.
    [Fact]
    public void J48_CorrectReadings()
    {
        int c = Contador(Hidrante(Toma(), true), "01/01/2024");
        int l1 = int.Parse(Lectura(c, "10/01/2024", 10).Valor("Id")), l2 = int.Parse(Lectura(c, "20/01/2024", 20).Valor("Id")), l3 = int.Parse(Lectura(c, "30/01/2024", 30).Valor("Id"));
        Assert.Equal("25", Soap.Call(LPH, "UpdateLecturaPuntoHidrante", l2, c, "", "25").Valor("LecturaContador"));
        Assert.Contains(Lph + 3, Errores(Soap.Call(LPH, "UpdateLecturaPuntoHidrante", l3, c, "", "5")));
        Assert.Equal("true", Ret(LPH, "CambiarFecha", "30/01/2024", "31/01/2024"));
        Assert.Equal(new DateTime(2024, 1, 31), Dia("select fecha_lectura from lectura_punto_hidrante where id = @p0", l3));
        Assert.Equal(new double[] { 10, 25, 30 }, Lecturas(c));

        Assert.Equal("true", Ret(LPH, "BorrarUltimaLectura"));
        Assert.Equal(new double[] { 10, 25 }, Lecturas(c));
        Assert.Equal("true", Ret(CPH, "DeleteLectura", c, l2));
        Assert.Equal("true", Ret(LPH, "DeleteLecturaPuntoHidrante", l1));
        Assert.Empty(Lecturas(c));
        Assert.Equal("false", Ret(LPH, "DeleteLecturaPuntoHidrante", l1));
    }

    // Job 49: a meter's consumption since its last assigned reading shared among the hydrant's
    // uses: by area, manually per use (a new total, then another use on it), by crop (the net water
    // needs of each use's crops sown in the reading's year), automatically to a hydrant's one use;
    // read back per use.
    [Fact]
    public void J49_ShareConsumptionAmongUses()
    {
        int toma = Toma();
        int h = Hidrante(toma, true);
        int c = Contador(h, "01/01/2003");
        int a = Uso(h, "uso_agricola", 2), b = Uso(h, "uso_agricola", 1);
        Lectura(c, "01/02/2003", 100);
        Lectura(c, "01/03/2003", 400);
        Assert.Contains("300", Soap.Call(PH, "GetDatosAsignacionManualHidrante", h).Valores("item"));

        Assert.Equal("true", Ret(PH, "SetConsumosBySuperficie", h.ToString(), "01/03/2003"));
        Assert.Equal(new[] { 200.0 }, Consumos(a));
        Assert.Equal(new[] { 100.0 }, Consumos(b));
        int total = Id("select id_consumo_total_lecturas_contador from consumo_uso_contador where id_uso = @p0", a);
        Assert.Equal(300, Id("select consumo_total from consumo_total_lecturas_contador where id = @p0", total));

        Lectura(c, "01/04/2003", 550);
        string total2 = Ret(PH, "SetConsumoByUso", h, a, "01/04/2003", 100.0, 0);
        Assert.Equal(total2, Ret(PH, "SetConsumoByUso", h, b, "01/04/2003", 50.0, int.Parse(total2)));
        Assert.Equal(new[] { 200.0, 100 }, Consumos(a));
        Assert.Equal(new[] { 100.0, 50 }, Consumos(b));
        Assert.Equal(150, Id("select consumo_total from consumo_total_lecturas_contador where id = @p0", int.Parse(total2)));
        Assert.Equal(new DateTime(2003, 3, 1), Dia("select max(fecha_inicio) from consumo_uso_contador where id_uso = @p0", a));

        Cultivo(a, 100, "2003-04-01"); Cultivo(b, 150, "2003-04-01"); Cultivo(b, 50, "2003-05-01"); Cultivo(b, 900, "2002-04-01");
        Lectura(c, "01/05/2003", 610);
        Assert.Equal("true", Ret(PH, "SetConsumosByCultivo", h.ToString(), "01/05/2003"));
        Assert.Equal(new[] { 200.0, 100, 20 }, Consumos(a));
        Assert.Equal(new[] { 100.0, 50, 40 }, Consumos(b));

        int h2 = Hidrante(toma, true);
        int c2 = Contador(h2, "01/01/2003");
        int unico = Uso(h2, "uso_agricola", 3);
        Lectura(c2, "01/02/2003", 10);
        Lectura(c2, "01/03/2003", 70);
        Assert.Equal("true", Ret(PH, "SetConsumosAutomatico", h2.ToString(), "01/03/2003"));
        Assert.Equal(new[] { 60.0 }, Consumos(unico));
        Assert.Contains(unico.ToString(), Soap.Call("ConsumoUsoContadorManager", "GetConsumosUsosContador", "01/04/2003").Valores("IdUso"));
        // Without an active meter, or without readings to share, nothing is assigned; by crop, neither
        // when the uses have no crops with water needs.
        Lectura(c2, "01/04/2003", 90);
        Assert.Equal("false", Ret(PH, "SetConsumosByCultivo", h2.ToString(), "01/04/2003"));
        Assert.Equal(new[] { 60.0 }, Consumos(unico));
        Assert.Equal("false", Ret(PH, "SetConsumosBySuperficie", Hidrante(toma, true).ToString(), "01/03/2003"));
        Assert.Equal("false", Ret(PH, "SetConsumosAutomatico", h2.ToString(), "01/01/2003"));
        // A use's share deleted: its own row goes, the meter's total stays.
        int suyo = Id("select id from consumo_uso_contador where id_uso = @p0", unico);
        int totalUnico = Id("select id_consumo_total_lecturas_contador from consumo_uso_contador where id = @p0", suyo);
        Assert.Equal("true", Ret("ConsumoUsoContadorManager", "DeleteConsumoUsoContador", suyo));
        Assert.Empty(Consumos(unico));
        Assert.Equal(1, Id("select count(*) from consumo_total_lecturas_contador where id = @p0", totalUnico));
    }

    // Job 50: incidents of a hydrant meter and of an intake meter: saved (name, description and
    // date needed), listed through the meter, updated, loaded and deleted; the hydrant meter's
    // AddIncidencia hands back a blank incident.
    [Fact]
    public void J50_MeterIncidents()
    {
        int c = Contador(Hidrante(Toma(), true), "01/01/2025");
        int i = int.Parse(Soap.Call(ICPH, "SaveIncidenciaContadorPuntoHidrante", c, "05/01/2025", "Fuga", "Junta rota").Valor("Id"));
        Assert.Equal(new DateTime(2025, 1, 5), Dia("select fecha from incidencia_contador_punto_hidrante where id = @p0", i));
        Assert.Equal("Cristal", Soap.Call(ICPH, "UpdateIncidenciaContadorPuntoHidrante", i, c, "", "Cristal", "Roto").Valor("Nombre"));
        Assert.Equal("Roto", Db.Scalar("select descripcion from incidencia_contador_punto_hidrante where id = @p0", i));
        Soap.Call(ICPH, "SaveIncidenciaContadorPuntoHidrante", c, "06/01/2025", "Parado", "No gira");
        Assert.Contains("ContadorPuntoHidrante-SaveContadorPuntoHidrante-1", Errores(Soap.Call(ICPH, "SaveIncidenciaContadorPuntoHidrante", c, "", "Sin fecha", "x")));
        Assert.Equal(new[] { "Cristal", "Parado" }, Soap.Call(CPH, "GetIncidencias", c).Valores("Nombre").OrderBy(n => n));
        Assert.Equal("", Soap.Call(CPH, "AddIncidencia", c).Valor("Nombre"));
        Assert.Equal("true", Ret(CPH, "DeleteIncidencia", c, i));
        int otra = Id("select id from incidencia_contador_punto_hidrante where id_contador_punto_hidrante = @p0", c);
        Assert.Equal("true", Ret(ICPH, "DeleteIncidenciaContadorPuntoHidrante", otra));
        Assert.Contains("IncidenciaContadorPuntoHidrante-LoadIncidenciaContadorPuntoHidrante-1", Errores(Soap.Call(ICPH, "LoadIncidenciaContadorPuntoHidrante", otra)));

        int ct = int.Parse(Soap.Call(CT, "SaveContadorToma", true, "", "01/01/2025", Toma(), false).Valor("Id"));
        int it = int.Parse(Soap.Call(ICT, "SaveIncidenciaContadorToma", ct, "02/01/2025", "Aviso", "Lectura dudosa").Valor("Id"));
        Assert.Equal("Revisado", Soap.Call(ICT, "UpdateIncidenciaContadorToma", it, ct, "03/01/2025", "Aviso", "Revisado").Valor("Descripcion"));
        Assert.Equal("true", Ret(ICT, "DeleteIncidenciaContadorToma", it));
        Assert.Equal("false", Ret(ICT, "DeleteIncidenciaContadorToma", it));
    }

    // Job 51: an intake meter with its readings (by date and today's), an incident, listed by its
    // intake; a reading must not go below the meter's highest; a new active meter retires the old.
    [Fact]
    public void J51_IntakeMetersAndReadings()
    {
        int toma = Toma();
        int ct = int.Parse(Soap.Call(CT, "SaveContadorToma", true, "", "01/01/2025", toma, false).Valor("Id"));
        Assert.Equal("1", Soap.Call(LT, "SaveLecturaToma", ct, "01/02/2025", "1000").Valor("NumeroLectura"));
        Assert.Equal("1500", Soap.Call(CT, "AddLectura", ct, "1500").Valor("LecturaContador"));
        Assert.Equal(DateTime.Today, Dia("select fecha_lectura from lectura_toma where id_contador_toma = @p0 and numero_lectura = 2", ct));
        Assert.Contains("LecturaToma-SaveLecturaToma-2", Errores(Soap.Call(LT, "SaveLecturaToma", ct, "01/03/2025", "900")));
        Assert.Equal("Rotura", Soap.Call(CT, "AddIncidencia", ct, "Rotura de la tapa", "05/02/2025", "Rotura").Valor("Nombre"));
        Assert.Equal(1, Id("select count(*) from incidencia_contador_toma where id_contador_toma = @p0", ct));
        var r = Soap.Call(CT, "GetListaByToma", toma);
        Assert.Contains(ct.ToString(), r.Valores("Id"));
        Assert.Equal(new[] { toma.ToString() }, r.Valores("Toma"));
        int ct2 = int.Parse(Soap.Call(CT, "SaveContadorToma", true, "", "01/06/2025", toma, true).Valor("Id"));
        Assert.Equal(ct2, Id("select id from contador_toma where id_toma = @p0 and activo", toma));

        File.WriteAllBytes(Upload("cartapago.pdf"), new byte[] { 37, 80, 68, 70, 45, 49 });
        Assert.Equal("6", Ret(CT, "GetLengthFile"));
        Assert.Equal(Convert.ToBase64String(new byte[] { 80, 68, 70 }), Soap.Call(CT, "GimmeMyFile", "1", "4").Valor("Array"));
        File.Delete(Upload("cartapago.pdf"));
    }

    // Job 52: the intake meter gave 600 m3 and the real hydrant meter 200; the other 400 become
    // virtual readings of the hydrants without a real meter (by their agricultural areas, 2 and 6 ha),
    // then each hydrant's consumption is generated and shared among its uses by area (1 and 4 ha).
    // The next month's 400 go by crop (net water needs 300 and 100).
    [Fact]
    public void J52_IntakeConsumptionAndVirtualReadings()
    {
        int toma = Toma();
        int ct = int.Parse(Soap.Call(CT, "SaveContadorToma", true, "", "01/12/2003", toma, false).Valor("Id"));
        Soap.Call(LT, "SaveLecturaToma", ct, "01/01/2004", "1000");
        Soap.Call(LT, "SaveLecturaToma", ct, "01/02/2004", "1600");
        Soap.Call(LT, "SaveLecturaToma", ct, "01/03/2004", "2050");
        int hr = Hidrante(toma, true);
        int real = Contador(hr, "01/12/2003");
        int u1 = Uso(hr, "uso_agricola", 1), u4 = Uso(hr, "uso_agricola", 4);
        Lectura(real, "01/01/2004", 100);
        Lectura(real, "01/02/2004", 300);
        Lectura(real, "01/03/2004", 350);
        int h = Hidrante(toma, false), h6 = Hidrante(toma, false);
        int virtual_ = Contador(h, "01/12/2003"), virtual6 = Contador(h6, "01/12/2003");
        Lectura(virtual_, "01/01/2004", 50);
        Lectura(virtual6, "01/01/2004", 10);
        int a2 = Uso(h, "uso_agricola", 2, "Agrícola", false), a6 = Uso(h6, "uso_agricola", 6, "Agrícola", false);
        Uso(h, "uso_urbano", 1, "Urbano", false);
        Uso(h6, "uso_urbano", 1, "Urbano", false);
        Cultivo(a2, 300, "2004-01-15"); Cultivo(a6, 100, "2004-01-15");

        Assert.Equal("true", Ret(ST, "GenerarLecturasVitualesBySuperficie", toma.ToString(), "01/01/2004", "01/02/2004"));
        Assert.Equal(new double[] { 50, 150 }, Lecturas(virtual_));
        Assert.Equal(new double[] { 10, 310 }, Lecturas(virtual6));
        Assert.Equal("true", Ret(ST, "GenerarConsumos", toma.ToString(), "01/01/2004", "01/02/2004"));
        Assert.Equal(600, Id("select sum(consumo_total) from consumo_total_lecturas_contador t join lecturas_punto_hidrante_consumo_total_lecturas e on e.id_consumo_total_lectura = t.id "
            + "join lectura_punto_hidrante l on l.id = e.id_lectura where l.id_contador_punto_hidrante in (@p0, @p1, @p2) and numero_lectura = 2", real, virtual_, virtual6));
        Assert.Equal(new[] { 40.0 }, Consumos(u1));
        Assert.Equal(new[] { 160.0 }, Consumos(u4));
        Assert.Equal("true", Ret(ST, "GenerarLecturasVitualesByCultivo", toma.ToString(), "01/02/2004", "01/03/2004"));
        Assert.Equal(new double[] { 50, 150, 450 }, Lecturas(virtual_));
        Assert.Equal(new double[] { 10, 310, 410 }, Lecturas(virtual6));
        // A real meter without a reading on the first day: no virtual reading, no consumption.
        Assert.Equal("false", Ret(ST, "GenerarLecturasVitualesBySuperficie", toma.ToString(), "01/12/2003", "01/02/2004"));
        Assert.Equal("false", Ret(ST, "GenerarConsumos", toma.ToString(), "01/12/2003", "01/02/2004"));
    }

    // Job 52 with a hydrant whose uses are all agricultural beside one with an urban use too: the
    // first keeps its reading, the other takes the intake's whole volume, by area and by crop.
    [Fact]
    public void J52_HidranteSoloAgricola()
    {
        int toma = Toma();
        int ct = int.Parse(Soap.Call(CT, "SaveContadorToma", true, "", "01/12/2005", toma, false).Valor("Id"));
        Soap.Call(LT, "SaveLecturaToma", ct, "01/01/2006", "1000");
        Soap.Call(LT, "SaveLecturaToma", ct, "01/02/2006", "1600");
        Soap.Call(LT, "SaveLecturaToma", ct, "01/03/2006", "2050");
        int h = Hidrante(toma, false), a = Hidrante(toma, false);
        int ch = Contador(h, "01/12/2005"), ca = Contador(a, "01/12/2005");
        Lectura(ch, "01/01/2006", 50);
        Lectura(ca, "01/01/2006", 10);
        Cultivo(Uso(h, "uso_agricola", 2, "Agrícola", false), 300, "2006-01-15");
        Uso(h, "uso_urbano", 1, "Urbano", false);
        Uso(a, "uso_agricola", 3, "Agrícola", false);

        Assert.Equal("true", Ret(ST, "GenerarLecturasVitualesBySuperficie", toma.ToString(), "01/01/2006", "01/02/2006"));
        Assert.Equal("true", Ret(ST, "GenerarLecturasVitualesByCultivo", toma.ToString(), "01/02/2006", "01/03/2006"));
        Assert.Equal(new double[] { 50, 650, 1100 }, Lecturas(ch));
        Assert.Equal(new double[] { 10, 10, 10 }, Lecturas(ca));
    }

    // Job 53: a consumption total saved, corrected, loaded and deleted; a total needs an amount.
    [Fact]
    public void J53_EditConsumptionTotal()
    {
        const string M = "ConsumoTotalManager";
        int t = int.Parse(Soap.Call(M, "SaveConsumoTotal", "250").Valor("Id"));
        Assert.Equal("300", Soap.Call(M, "UpdateConsumoTotal", t, "300").Valores("ConsumoTotal").Last());
        Assert.Equal(300, Id("select consumo_total from consumo_total_lecturas_contador where id = @p0", t));
        Assert.Equal("300", Soap.Call(M, "LoadConsumoTotal", t).Valores("ConsumoTotal").Last());
        Assert.Contains("ConsumoTotal-SaveConsumoTotal-1", Errores(Soap.Call(M, "SaveConsumoTotal", "")));
        Assert.Equal("true", Ret(M, "DeleteConsumoTotal", t));
        Assert.Contains("ConsumoTotal-LoadConsumoTotal-1", Errores(Soap.Call(M, "UpdateConsumoTotal", t, "5")));
        Assert.Equal("false", Ret(M, "DeleteConsumoTotal", t));
    }

    // Job 54: counter and flow of each metered hydrant read live from Hidroconta (the stand-in in
    // stubs/hidroconta, told every metered hydrant's values); wrong credentials give no list.
    [Fact]
    public void J54_LiveCountersFromHidroconta()
    {
        int toma = Toma();
        string nombre = Nuevo("H"), sinContador = Nuevo("H");
        int h = Hidrante(toma, true, nombre);
        Hidrante(toma, false, sinContador);
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port + "/";
        l.Stop();
        var servicio = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(Servidor.Raiz, "stubs", "hidroconta", "hidroconta.py") + "\" " + new Uri(url).Port) { UseShellExecute = false });
        try
        {
            var web = new WebClient();
            for (int i = 0; i < 50; i++)
                try { web.DownloadString(url); } catch (WebException e) { if (e.Response != null) break; System.Threading.Thread.Sleep(100); }
            foreach (string t in ((string)Db.Scalar("select string_agg(coalesce(nombre_telecontrol, ''), chr(1)) from punto_hidrante where contador")).Split('\u0001'))
                web.UploadString(url + "hydrants/" + Uri.EscapeDataString(t), "{\"globalCounter\": 10, \"flow\": 0}");
            web.UploadString(url + "hydrants/tc" + nombre, "{\"globalCounter\": 1234.5, \"flow\": 3.25}");

            var r = Soap.Call("HidrocontaManager", "getDatosHidrantes", url, "hidroconta", "hidroconta");
            var valores = r.Descendants().Where(e => e.Name.LocalName == "Hashtable").Select(e => r.Descendants()
                .First(a => (string)a.Attribute("id") == ((string)e.Element("Values").Attribute("href")).Substring(1)).Elements().Select(v => v.Value).ToArray()).ToList();
            Assert.Equal(Id("select count(*) from punto_hidrante where contador"), valores.Count);
            Assert.Contains(valores, v => v.Contains(h.ToString()) && v.Contains(nombre) && v.Contains("tc" + nombre) && v.Contains("1234.5") && v.Contains("3.25"));
            Assert.DoesNotContain(valores, v => v.Contains(sinContador));
            Assert.NotNull(Soap.Call("HidrocontaManager", "getDatosHidrantes", url, "hidroconta", "otra").Valor("faultstring"));
        }
        finally { servicio.Kill(); }
    }

    // Job 55: the readings workbook (every reading, or the last one with the uses' areas), the
    // min/max readings PDF of a hydrant and of its line, and a unit's meter consumption per use
    // and per crop workbooks.
    [Fact]
    public void J55_ReadingsAndConsumptionReports()
    {
        string nombre = Nuevo("H");
        int h = Hidrante(Toma(), true, nombre);
        int c = Contador(h, "01/01/2005");
        Uso(h, "uso_agricola", 2);
        Uso(h, "uso_agricola", 1);
        Lectura(c, "01/02/2005", 100);
        Lectura(c, "01/03/2005", 400);
        Ret(PH, "SetConsumosBySuperficie", h.ToString(), "01/03/2005");

        var todas = Filas(Ret("InformeLecturasManager", "ExportarLecturasXLS", "todas", false, false, false, false));
        Assert.Contains(todas, f => f.Take(5).SequenceEqual(new[] { nombre, "01/02/2005", "100", "01/03/2005", "400" }));
        Assert.Contains(Filas(Ret("InformeLecturasManager", "ExportarLecturasXLS", "ultima", false, true, false, false)), f => f[0] == nombre && f[1] == "400");
        // Every reading with the crops option: the history has no crop columns to fill.
        Assert.Contains(Filas(Ret("InformeLecturasManager", "ExportarLecturasXLS", "todas", true, false, false, false)), f => f.Take(3).SequenceEqual(new[] { nombre, "01/02/2005", "100" }));

        Assert.Matches(nombre + @"\s+\S+\s+01/02/2005.*100\s+01/03/2005.*400\s+300", TextoPdf(Ret("InformeGestorConsumoUsoManager", "GenerarPdf", h, 1)));
        Assert.Contains(nombre, TextoPdf(Ret("InformeGestorConsumoUsoManager", "GenerarPdf", linea, 2)));

        var usos = Filas(Ret(ICC, "InformeExcelHidranteConsumoCultivos", "01/01/2005", "31/12/2005", unidad, "hidrante", false, "01/01/2005"));
        Assert.Equal(3, usos.Length);
        Assert.Equal(new[] { nombre, "Agrícola", "", "2", "100", "01/02/2005", "400", "01/03/2005", "200", "100" }, usos[1]);
        Assert.Equal(new[] { nombre, "Agrícola", "", "1", "100", "01/02/2005", "400", "01/03/2005", "100", "100" }, usos[2]);
        var cultivos = Filas(Ret(ICC, "InformeExcelConsumoCultivosTotales", "01/01/2005", "31/12/2005", unidad, "hidrante", "01/01/2005"));
        Assert.Equal(new[] { "no cultivo", "3", "300", "100" }, cultivos[1]);
        // A second period sharing the same volumes adds to each use's consumption.
        Lectura(c, "01/04/2005", 700);
        Ret(PH, "SetConsumosBySuperficie", h.ToString(), "01/04/2005");
        var dos = Filas(Ret(ICC, "InformeExcelHidranteConsumoCultivos", "01/01/2005", "31/12/2005", unidad, "hidrante", false, "01/01/2005"));
        Assert.Equal(new[] { "1 200", "2 400" }, dos.Skip(1).Select(f => f[3] + " " + f[8]).OrderBy(v => v));
    }
}
