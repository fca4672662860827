using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Xml.Linq;
using OfficeOpenXml;
using Xunit;

// Jobs 44-55: hydrant and intake meters, readings, consumption and its reports.
[Collection("servidor")]
public class ContadoresTests
{
    static int Id(string sql, params object[] a) { return Convert.ToInt32(Db.Scalar(sql, a)); }
    static string Nuevo(string prefijo) { return prefijo + Guid.NewGuid().ToString("N").Substring(0, 8); }
    static string[] Errores(XElement r) { return r.Valores("item").ToArray(); }

    // Calls as a .NET remoting client with the binary formatter does: the call carries its
    // signature and typed arguments, which the int? parameters and the overloaded AddLectura need
    // (Mono's SOAP server binds neither: it converts each argument with Convert.ChangeType).
    static readonly Assembly Quavalio = Assembly.LoadFrom(Path.Combine(Servidor.Raiz, "bin", "QUAVALIO.dll"));
    // (Mono's client channel leaves each binary reply's connection open: the limit is raised.)
    static readonly HttpClientChannel Canal = new HttpClientChannel(new Hashtable { { "name", "contadores" }, { "clientConnectionLimit", 1000 } }, new BinaryClientFormatterSinkProvider());
    class Cliente : RealProxy
    {
        readonly IMessageSink sumidero; readonly string url;
        public Cliente(Type t, string manager) : base(t)
        {
            string uri;
            url = "http://127.0.0.1:" + Servidor.Puerto + "/" + manager + ".soap";
            sumidero = (IMessageSink)Canal.CreateMessageSink(url, null, out uri);
        }
        public override IMessage Invoke(IMessage llamada) { llamada.Properties["__Uri"] = url; return sumidero.SyncProcessMessage(llamada); }
    }
    static object Remoto(string manager, string metodo, Type[] firma, params object[] args)
    {
        Type t = Quavalio.GetType("QUAVALIO." + manager);
        try { return t.GetMethod(metodo, firma).Invoke(new Cliente(t, manager).GetTransparentProxy(), args); }
        catch (TargetInvocationException e) { throw e.InnerException; }
    }

    // The network a hydrant hangs from: management unit, line and an intake (secondary element
    // of the line); each call makes a new intake on the same line.
    static int linea, material, unidad;
    static int Toma()
    {
        if (linea == 0)
        {
            if (Id("select count(*) from zona_che") == 0) Db.Scalar("insert into zona_che (nombre) values ('Zona contadores')");
            if (Id("select count(*) from elemento_secundario where tipo = 'hidrante'") == 0)
                Soap.Call("ElementoSecundarioManager", "SaveElementoSecundario", "Hidrante", "hidrante");
            string n = Nuevo("C");
            Soap.Call("TipoAguaManager", "SaveTipoAgua", n);
            Soap.Call("UnidadGestionManager", "SaveUnidadGestion", n, "Presion", 100.0, "08:00", 12, 1,
                Id("select max(id) from tipo_agua where nombre = @p0", n), Id("select min(id) from zona_che"), "08:00");
            int ug = unidad = Id("select id from unidad_gestion where nombre = @p0", n);
            int elemento = int.Parse(Soap.Call("ElementoRedManager", "SaveElementoRed", n, n).Valor("Id"));
            material = int.Parse(Soap.Call("MaterialElementoRedManager", "SaveMaterialElementoRed", n, n).Valor("Id"));
            Soap.Call("LineaHidraulicaManager", "SaveLineaCanal", n, elemento, material, ug, 100.0, n, 0, 0, "canal", 1.0, 1.0, 1.0, 1.0, 1.0);
            linea = Id("select id from linea_hidraulica where nombre = @p0", n);
        }
        string nombre = Nuevo("T");
        Soap.Call("SecundarioTomaManager", "SaveSecundarioToma", linea, material, nombre, nombre, "toma", "Superficie", 5.0, 3.0, 10.0, false, false, true);
        return Id("select id from secundario_linea where nombre = @p0", nombre);
    }

    static int Hidrante(int toma, bool contador, string nombre = null)
    {
        nombre = nombre ?? Nuevo("H");
        Soap.Call("PuntoHidranteManager", "SavePuntoHidrante", 5.0, contador, "hidrante", toma, false, nombre, "tc" + nombre, 5.0, 3.0, false, "normal", "manual", "08:00", "20:00");
        return Id("select id from punto_hidrante where nombre = @p0", nombre);
    }

    // Job 44 as the client does it: the meter installed today with its first reading.
    static int Contador(int hidrante, int primera)
    {
        Assert.Equal("true", Soap.Call("PuntoHidranteManager", "AddContador", hidrante, primera).Valor("return"));
        return Id("select id from contador_punto_hidrante where id_punto_hidrante = @p0 and activo", hidrante);
    }

    // A meter installed on a past date (SaveContadorPuntoHidrante), its readings entered after it.
    static int Contador(int hidrante, string desde)
    {
        return int.Parse(Soap.Call("ContadorPuntoHidranteManager", "SaveContadorPuntoHidrante", desde, hidrante, true).Valor("Id"));
    }

    static string Pdf(string nombre)
    {
        var p = Process.Start(new ProcessStartInfo("pdftotext", "-layout \"" + Path.Combine(Servidor.Raiz, "Ejecutable", "Tmp", nombre) + "\" -") { UseShellExecute = false, RedirectStandardOutput = true });
        string texto = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return texto;
    }

    // A use of a new parcel served by the hydrant (uso.id_punto_hidrante holds the hydrant–parcel
    // relation, as the consumption queries join it, or the hydrant itself, as the intake's virtual
    // readings read it), active, with its area; set up in the tables.
    static int Uso(int hidrante, string tabla, double superficie, string tipo = "Agrícola", bool relacion = true)
    {
        int parcela = Id("insert into parcela (id_catastro, sup_riego) values (@p0, @p1) returning id", Nuevo("P"), superficie);
        int usuario = Id("insert into usuario (nombre, codigo_usuario) values (@p0, 1) returning id", Nuevo("U"));
        Assert.Equal("true", Soap.Call("PuntoHidranteManager", "SaveRelHidranteParcela", parcela, hidrante).Valor("return"));
        int rel = Id("select idhidranteparcela from rel_hidrante_parcela where idparcela = @p0", parcela);
        int uso = Id("insert into uso (fecha_alta, id_parcela, id_punto_hidrante, id_usuario_agua, id_usuario_gastos, tipo) values ('2000-01-01', @p0, @p1, @p2, @p2, @p3) returning id", parcela, relacion ? rel : hidrante, usuario, tipo);
        Db.Scalar("insert into uso_activo (id_uso) values (@p0)", uso);
        Db.Scalar("insert into " + tabla + (tabla == "uso_agricola" ? " (id_uso, superficie)" : " (id_uso, hect_equiparadas)") + " values (@p0, @p1)", uso, superficie);
        return uso;
    }

    static double[] Consumos(int uso)
    {
        return (Db.Scalar("select string_agg(volumen_consumo::text, ' ' order by id) from consumo_uso_contador where id_uso = @p0", uso) as string ?? "")
            .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(v => double.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
    }

    // The rows of a generated workbook in Ejecutable/Tmp, as text.
    static string[][] Filas(string nombre)
    {
        using (var libro = new ExcelPackage(new FileInfo(Path.Combine(Servidor.Raiz, "Ejecutable", "Tmp", nombre))))
        {
            var hoja = libro.Workbook.Worksheets[1];
            return Enumerable.Range(1, hoja.Dimension.End.Row).Select(f => Enumerable.Range(1, hoja.Dimension.End.Column)
                .Select(c => Convert.ToString(hoja.Cells[f, c].Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray()).ToArray();
        }
    }

    static XElement Lectura(int contador, string fecha, long lectura)
    {
        return Soap.Call("LecturaPuntoHidranteManager", "SaveLecturaPuntoHidrante", contador, fecha, lectura.ToString());
    }

    static long[] Lecturas(int contador)
    {
        return (Db.Scalar("select string_agg(lectura_contador::text, ' ' order by numero_lectura) from lectura_punto_hidrante where id_contador_punto_hidrante = @p0", contador) as string ?? "")
            .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(long.Parse).ToArray();
    }

    // Job 44: a meter installed on a hydrant, with its first reading; SaveContadorPuntoHidrante
    // installs one on a date, active or not.
    [Fact]
    public void J44_InstallMeter()
    {
        int toma = Toma();
        int h = Hidrante(toma, true);
        int c = Contador(h, 120);
        Assert.Equal(new long[] { 120 }, Lecturas(c));
        Assert.Equal(DateTime.Today, (DateTime)Db.Scalar("select fecha_instalacion from contador_punto_hidrante where id = @p0", c));

        int h2 = Hidrante(toma, true);
        var r = Soap.Call("ContadorPuntoHidranteManager", "SaveContadorPuntoHidrante", "01/03/2025", h2, true);
        Assert.Equal("true", r.Valor("Activo"));
        Assert.Equal(new DateTime(2025, 3, 1), (DateTime)Db.Scalar("select fecha_instalacion from contador_punto_hidrante where id = @p0 and activo", int.Parse(r.Valor("Id"))));
        Assert.Equal(h2.ToString(), Soap.Call("ContadorPuntoHidranteManager", "GetContadorActivoByPuntoHidrante", h2).Valor("PuntoHidrante"));
    }

    // Job 45: replacing a meter closes the old one on the given date and installs the new one
    // with its first reading; the hydrant is listed for the change while it has an active meter.
    [Fact]
    public void J45_ReplaceMeter()
    {
        int h = Hidrante(Toma(), true);
        int viejo = Contador(h, 100);
        Assert.Equal(0, Errores(Lectura(viejo, DateTime.Today.AddDays(1).ToString("dd/MM/yyyy"), 400)).Length);
        Assert.Contains(h.ToString(), Soap.Call("PuntoHidranteManager", "GetHidrantesByCambioContador").Valores("id"));

        string baja = DateTime.Today.AddDays(2).ToString("dd/MM/yyyy");
        Assert.Equal("true", Soap.Call("ContadorPuntoHidranteManager", "CambiarContadorPuntoHidrante", viejo, h, baja, 7).Valor("return"));
        Assert.Equal(DateTime.Today.AddDays(2), (DateTime)Db.Scalar("select fecha_baja from contador_punto_hidrante where id = @p0 and not activo", viejo));
        int nuevo = Id("select id from contador_punto_hidrante where id_punto_hidrante = @p0 and activo", h);
        Assert.Equal(new long[] { 100, 400 }, Lecturas(viejo));
        Assert.Equal(new long[] { 7 }, Lecturas(nuevo));
        Assert.Equal(DateTime.Today.AddDays(2), (DateTime)Db.Scalar("select fecha_instalacion from contador_punto_hidrante where id = @p0", nuevo));
        // An unknown meter changes nothing.
        Assert.Equal("false", Soap.Call("ContadorPuntoHidranteManager", "CambiarContadorPuntoHidrante", -1, h, baja, 7).Valor("return"));
    }

    // Job 46: readings entered by date, by the meter's own AddLectura (today), and the last one;
    // a reading must go up in value and date and belong to an active meter.
    [Fact]
    public void J46_EnterReadings()
    {
        int h = Hidrante(Toma(), true);
        int c = Id("select id from contador_punto_hidrante where id = @p0", int.Parse(
            Soap.Call("ContadorPuntoHidranteManager", "SaveContadorPuntoHidrante", "01/01/2025", h, true).Valor("Id")));
        var r = Lectura(c, "10/01/2025", 100);
        Assert.Equal("1", r.Valor("NumeroLectura"));
        Assert.Equal("2", Lectura(c, "20/01/2025", 150).Valor("NumeroLectura"));
        Remoto("ContadorPuntoHidranteManager", "AddLectura", new[] { typeof(string), typeof(string) }, c.ToString(), "180");
        Assert.Equal(new long[] { 100, 150, 180 }, Lecturas(c));
        Assert.Equal(DateTime.Today, (DateTime)Db.Scalar("select fecha_lectura from lectura_punto_hidrante where id_contador_punto_hidrante = @p0 and numero_lectura = 3", c));
        Assert.Contains("180", Soap.Call("LecturaPuntoHidranteManager", "GetUltimaLecturaContadorPH", c).Valores("item"));

        Assert.Contains("LecturaPuntoHidrante-SaveLecturaPuntoHidrante-3", Errores(Lectura(c, DateTime.Today.AddDays(1).ToString("dd/MM/yyyy"), 170)));
        Assert.Contains("LecturaPuntoHidrante-SaveLecturaPuntoHidrante-3", Errores(Lectura(c, "15/01/2025", 500)));
        Assert.Contains("LecturaPuntoHidrante-SaveLecturaPuntoHidrante-1", Errores(Lectura(c, "15/02/2026", -5)));
        Db.Scalar("update contador_punto_hidrante set activo = false where id = @p0", c);
        Assert.Contains("LecturaPuntoHidrante-SaveLecturaPuntoHidrante-2", Errores(Lectura(c, DateTime.Today.AddDays(3).ToString("dd/MM/yyyy"), 900)));
        Assert.Equal(3, Lecturas(c).Length);
    }

    // Job 48: correcting readings: value, the date of the day's last unassigned readings, deleting
    // one (through the reading or its meter) and the last reading of every meter but its first.
    [Fact]
    public void J48_CorrectReadings()
    {
        int h = Hidrante(Toma(), true);
        int c = int.Parse(Soap.Call("ContadorPuntoHidranteManager", "SaveContadorPuntoHidrante", "01/01/2024", h, true).Valor("Id"));
        int l1 = int.Parse(Lectura(c, "10/01/2024", 10).Valor("Id"));
        int l2 = int.Parse(Lectura(c, "20/01/2024", 20).Valor("Id"));
        int l3 = int.Parse(Lectura(c, "30/01/2024", 30).Valor("Id"));
        Assert.Equal("25", Soap.Call("LecturaPuntoHidranteManager", "UpdateLecturaPuntoHidrante", l2, c, "", "25").Valor("LecturaContador"));
        Assert.Contains("LecturaPuntoHidrante-SaveLecturaPuntoHidrante-3", Errores(Soap.Call("LecturaPuntoHidranteManager", "UpdateLecturaPuntoHidrante", l3, c, "", "5")));
        Assert.Equal("true", Soap.Call("LecturaPuntoHidranteManager", "CambiarFecha", "30/01/2024", "31/01/2024").Valor("return"));
        Assert.Equal(new DateTime(2024, 1, 31), (DateTime)Db.Scalar("select fecha_lectura from lectura_punto_hidrante where id = @p0", l3));
        Assert.Equal(new long[] { 10, 25, 30 }, Lecturas(c));

        Assert.Equal("true", Soap.Call("LecturaPuntoHidranteManager", "BorrarUltimaLectura").Valor("return"));
        Assert.Equal(new long[] { 10, 25 }, Lecturas(c));
        Assert.True((bool)Remoto("ContadorPuntoHidranteManager", "DeleteLectura", new[] { typeof(int?), typeof(int?) }, c, l2));
        Assert.Equal("true", Soap.Call("LecturaPuntoHidranteManager", "DeleteLecturaPuntoHidrante", l1).Valor("return"));
        Assert.Empty(Lecturas(c));
        Assert.Equal("false", Soap.Call("LecturaPuntoHidranteManager", "DeleteLecturaPuntoHidrante", l1).Valor("return"));
    }

    // Job 47: readings imported from a spreadsheet in upload/ (hydrant name in column 1, reading in
    // column 3, a header row): each row's outcome in the returned PDF; a hydrant without an active
    // meter is skipped; a file outside upload/ is refused.
    [Fact]
    public void J47_ImportReadingsFromSpreadsheet()
    {
        int toma = Toma();
        string bien = Nuevo("H"), baja = Nuevo("H"), sinContador = Nuevo("H");
        int c1 = Contador(Hidrante(toma, true, bien), "01/01/2025");
        int c2 = Contador(Hidrante(toma, true, baja), "01/01/2025");
        Hidrante(toma, true, sinContador);
        Lectura(c1, "01/02/2025", 100);
        Lectura(c2, "01/02/2025", 500);
        string fichero = Nuevo("lecturas") + ".xlsx";
        using (var libro = new ExcelPackage(new FileInfo(Path.Combine(Servidor.Raiz, "upload", fichero))))
        {
            var hoja = libro.Workbook.Worksheets.Add("Lecturas");
            object[,] filas = { { "Hidrante", "Fecha", "Lectura" }, { bien, "", 150 }, { baja, "", 400 }, { "NoHay" + bien, "", 10 },
                { sinContador, "", 20 }, { bien, "", null }, { null, "", 30 } };
            for (int f = 0; f < filas.GetLength(0); f++)
                for (int col = 0; col < 3; col++) hoja.Cells[f + 1, col + 1].Value = filas[f, col];
            libro.Save();
        }
        string informe = Pdf(Soap.Call("LecturaPuntoHidranteManager", "ImportarLecturasPuntoHidranteXLS", fichero).Valor("return"));
        Assert.Equal(new long[] { 100, 150 }, Lecturas(c1));
        Assert.Equal(new long[] { 500 }, Lecturas(c2));
        Assert.Matches(bien + @"\s+Bien grabada Lectura", informe);
        Assert.Matches(baja + @"\s+Fallo al grabar Lectura", informe);
        Assert.Matches("NoHay" + bien + @"\s+No Existe Hidrante", informe);
        Assert.Matches(bien + @"\s+No tiene Lectura", informe);
        Assert.Matches(@"Celda Sin Hidrante\s+No Existe Hidrante", informe);
        Assert.DoesNotContain(sinContador, informe);

        File.Copy(Path.Combine(Servidor.Raiz, "upload", fichero), Path.Combine(Servidor.Raiz, "Ejecutable", "Tmp", fichero));
        System.Threading.Thread.Sleep(1000); // the report's name has the second of its start
        informe = Pdf(Soap.Call("LecturaPuntoHidranteManager", "ImportarLecturasPuntoHidranteXLS", "..\\Ejecutable\\Tmp\\" + fichero).Valor("return"));
        Assert.Contains("No existe el fichero XLS en el directorio de carga", informe);
        Assert.Equal(new long[] { 100, 150 }, Lecturas(c1));
        File.Delete(Path.Combine(Servidor.Raiz, "upload", fichero));
    }

    // Job 49: a meter's consumption since its last assigned reading shared among the hydrant's
    // uses: by area, manually per use (a new total, then more uses on it), automatically to a
    // hydrant's one use; by crop assigns nothing (it only returns true); read back per use.
    [Fact]
    public void J49_ShareConsumptionAmongUses()
    {
        int toma = Toma();
        int h = Hidrante(toma, true);
        int c = Contador(h, "01/01/2003");
        int a = Uso(h, "uso_agricola", 2), b = Uso(h, "uso_agricola", 1);
        Lectura(c, "01/02/2003", 100);
        Lectura(c, "01/03/2003", 400);
        var datos = Soap.Call("PuntoHidranteManager", "GetDatosAsignacionManualHidrante", h).Valores("item");
        Assert.Contains("400", datos);
        Assert.Contains("300", datos);

        Assert.Equal("true", Soap.Call("PuntoHidranteManager", "SetConsumosBySuperficie", h.ToString(), "01/03/2003").Valor("return"));
        Assert.Equal(new[] { 200.0 }, Consumos(a));
        Assert.Equal(new[] { 100.0 }, Consumos(b));
        int total = Id("select id_consumo_total_lecturas_contador from consumo_uso_contador where id_uso = @p0", a);
        Assert.Equal(300L, Convert.ToInt64(Db.Scalar("select consumo_total from consumo_total_lecturas_contador where id = @p0", total)));
        Assert.Equal(2, Id("select count(*) from lecturas_punto_hidrante_consumo_total_lecturas where id_consumo_total_lectura = @p0", total));

        Lectura(c, "01/04/2003", 550);
        int total2 = int.Parse(Soap.Call("PuntoHidranteManager", "SetConsumoByUso", h, a, "01/04/2003", 100.0, 0).Valor("return"));
        Assert.Equal(total2.ToString(), Soap.Call("PuntoHidranteManager", "SetConsumoByUso", h, b, "01/04/2003", 50.0, total2).Valor("return"));
        Assert.Equal(new[] { 200.0, 100 }, Consumos(a));
        Assert.Equal(new[] { 100.0, 50 }, Consumos(b));
        Assert.Equal(150L, Convert.ToInt64(Db.Scalar("select consumo_total from consumo_total_lecturas_contador where id = @p0", total2)));
        Assert.Equal(new DateTime(2003, 3, 1), (DateTime)Db.Scalar("select fecha_inicio from consumo_uso_contador where id_uso = @p0 and id_consumo_total_lecturas_contador = @p1", a, total2));

        int h2 = Hidrante(toma, true);
        int c2 = Contador(h2, "01/01/2003");
        int unico = Uso(h2, "uso_agricola", 3);
        Lectura(c2, "01/02/2003", 10);
        Lectura(c2, "01/03/2003", 70);
        Assert.Equal("true", Soap.Call("PuntoHidranteManager", "SetConsumosAutomatico", h2.ToString(), "01/03/2003").Valor("return"));
        Assert.Equal(new[] { 60.0 }, Consumos(unico));
        Assert.Equal("true", Soap.Call("PuntoHidranteManager", "SetConsumosByCultivo", h2.ToString(), "01/03/2003").Valor("return"));
        Assert.Equal(new[] { 60.0 }, Consumos(unico));

        var porUso = Soap.Call("ConsumoUsoContadorManager", "GetConsumosUsosContador", "01/04/2003");
        Assert.Contains(unico.ToString(), porUso.Valores("IdUso"));
        Assert.Contains(b.ToString(), porUso.Valores("IdUso"));
        // Without an active meter, or without readings to share, nothing is assigned.
        Assert.Equal("false", Soap.Call("PuntoHidranteManager", "SetConsumosBySuperficie", Hidrante(toma, true).ToString(), "01/03/2003").Valor("return"));
        Assert.Equal("false", Soap.Call("PuntoHidranteManager", "SetConsumosAutomatico", h2.ToString(), "01/01/2003").Valor("return"));
    }

    // Job 50: incidents of a hydrant meter and of an intake meter: saved, listed through the
    // meter, updated, loaded and deleted; the meter's AddIncidencia hands back a blank incident.
    [Fact]
    public void J50_MeterIncidents()
    {
        int c = Contador(Hidrante(Toma(), true), "01/01/2025");
        var r = Soap.Call("IncidenciaContadorPuntoHidranteManager", "SaveIncidenciaContadorPuntoHidrante", c, "05/01/2025", "Fuga", "Junta rota");
        int i = int.Parse(r.Valor("Id"));
        Assert.Equal(new DateTime(2025, 1, 5), (DateTime)Db.Scalar("select fecha from incidencia_contador_punto_hidrante where id = @p0 and nombre = 'Fuga'", i));
        Assert.Equal("Cristal", Soap.Call("IncidenciaContadorPuntoHidranteManager", "UpdateIncidenciaContadorPuntoHidrante", i, c, "", "Cristal", "Roto").Valor("Nombre"));
        Soap.Call("IncidenciaContadorPuntoHidranteManager", "SaveIncidenciaContadorPuntoHidrante", c, "06/01/2025", "Parado", "No gira");
        Assert.Contains("ContadorPuntoHidrante-SaveContadorPuntoHidrante-1", Errores(Soap.Call("IncidenciaContadorPuntoHidranteManager", "SaveIncidenciaContadorPuntoHidrante", c, "", "Sin fecha", "x")));
        var doble = new[] { typeof(int?) };
        Assert.Equal(2, ((Array)Remoto("ContadorPuntoHidranteManager", "GetIncidencias", doble, (int?)c)).Length);
        Assert.Equal(2, ((Array)Remoto("ContadorPuntoHidranteManager", "GetIncidenciasContadorPuntoHidrante", doble, (int?)c)).Length);
        Assert.NotNull(Remoto("ContadorPuntoHidranteManager", "AddIncidencia", doble, (int?)c));
        Assert.Equal(2, Id("select count(*) from incidencia_contador_punto_hidrante where id_contador_punto_hidrante = @p0", c));
        Assert.Equal("Roto", Db.Scalar("select descripcion from incidencia_contador_punto_hidrante where id = @p0", i));
        Assert.True((bool)Remoto("ContadorPuntoHidranteManager", "DeleteIncidencia", new[] { typeof(int?), typeof(int?) }, (int?)c, (int?)i));
        int otra = Id("select id from incidencia_contador_punto_hidrante where id_contador_punto_hidrante = @p0", c);
        Assert.Equal("true", Soap.Call("IncidenciaContadorPuntoHidranteManager", "DeleteIncidenciaContadorPuntoHidrante", otra).Valor("return"));
        Assert.Equal(0, Id("select count(*) from incidencia_contador_punto_hidrante where id_contador_punto_hidrante = @p0", c));
        Assert.Equal("Error", Remoto("IncidenciaContadorPuntoHidranteManager", "LoadIncidenciaContadorPuntoHidrante", doble, (int?)otra).GetType().Name);

        int toma = Toma();
        Soap.Call("ContadorTomaManager", "SaveContadorToma", true, "", "01/01/2025", toma, false);
        int ct = Id("select id from contador_toma where id_toma = @p0", toma);
        int it = int.Parse(Soap.Call("IncidenciaContadorTomaManager", "SaveIncidenciaContadorToma", ct, "02/01/2025", "Aviso", "Lectura dudosa").Valor("Id"));
        Assert.Equal("Revisado", Soap.Call("IncidenciaContadorTomaManager", "UpdateIncidenciaContadorToma", it, ct, "03/01/2025", "Aviso", "Revisado").Valor("Descripcion"));
        Assert.Equal(new DateTime(2025, 1, 3), (DateTime)Db.Scalar("select fecha from incidencia_contador_toma where id = @p0", it));
        Assert.Equal("true", Soap.Call("IncidenciaContadorTomaManager", "DeleteIncidenciaContadorToma", it).Valor("return"));
        Assert.Equal("false", Soap.Call("IncidenciaContadorTomaManager", "DeleteIncidenciaContadorToma", it).Valor("return"));
    }

    // Job 51: an intake meter with its readings (by date and today's), an incident, listed by
    // intake; an intake reading must not go below the meter's highest.
    [Fact]
    public void J51_IntakeMetersAndReadings()
    {
        int toma = Toma();
        var r = Soap.Call("ContadorTomaManager", "SaveContadorToma", true, "", "01/01/2025", toma, false);
        int ct = int.Parse(r.Valor("Id"));
        Assert.Equal(toma.ToString(), r.Valor("Toma"));
        Assert.Equal("1", Soap.Call("LecturaTomaManager", "SaveLecturaToma", ct, "01/02/2025", "1000").Valor("NumeroLectura"));
        Assert.Equal("1500", Soap.Call("ContadorTomaManager", "AddLectura", ct, "1500").Valor("LecturaContador"));
        Assert.Equal(DateTime.Today, (DateTime)Db.Scalar("select fecha_lectura from lectura_toma where id_contador_toma = @p0 and numero_lectura = 2", ct));
        Assert.Contains("LecturaToma-SaveLecturaToma-2", Errores(Soap.Call("LecturaTomaManager", "SaveLecturaToma", ct, "01/03/2025", "900")));
        Assert.Equal("Rotura", Soap.Call("ContadorTomaManager", "AddIncidencia", ct, "Rotura de la tapa", "05/02/2025", "Rotura").Valor("Nombre"));
        Assert.Equal("Rotura de la tapa", Db.Scalar("select descripcion from incidencia_contador_toma where id_contador_toma = @p0", ct));
        r = Soap.Call("ContadorTomaManager", "GetListaByToma", toma);
        Assert.Contains(ct.ToString(), r.Valores("Id"));
        Assert.Equal(new[] { toma.ToString() }, r.Valores("Toma"));
        // A second active meter leaves the first inactive.
        int ct2 = int.Parse(Soap.Call("ContadorTomaManager", "SaveContadorToma", true, "", "01/06/2025", toma, true).Valor("Id"));
        Assert.Equal(ct2, Id("select id from contador_toma where id_toma = @p0 and activo", toma));

        File.WriteAllBytes(Path.Combine(Servidor.Raiz, "upload", "cartapago.pdf"), new byte[] { 37, 80, 68, 70, 45, 49 });
        Assert.Equal("6", Soap.Call("ContadorTomaManager", "GetLengthFile").Valor("return"));
        Assert.Equal(Convert.ToBase64String(new byte[] { 80, 68, 70 }), Soap.Call("ContadorTomaManager", "GimmeMyFile", "1", "4").Valor("Array"));
        File.Delete(Path.Combine(Servidor.Raiz, "upload", "cartapago.pdf"));
    }

    // Job 52: at an intake whose meter gave 600 m3, a real hydrant meter gave 200; the other 400
    // become a virtual reading of the hydrant without a real meter (shared by its agricultural
    // area); then each hydrant's consumption is generated. By crop no reading is made.
    [Fact]
    public void J52_IntakeConsumptionAndVirtualReadings()
    {
        int toma = Toma();
        int ct = int.Parse(Soap.Call("ContadorTomaManager", "SaveContadorToma", true, "", "01/12/2003", toma, false).Valor("Id"));
        Soap.Call("LecturaTomaManager", "SaveLecturaToma", ct, "01/01/2004", "1000");
        Soap.Call("LecturaTomaManager", "SaveLecturaToma", ct, "01/02/2004", "1600");
        int real = Contador(Hidrante(toma, true), "01/12/2003");
        Lectura(real, "01/01/2004", 100);
        Lectura(real, "01/02/2004", 300);
        int h = Hidrante(toma, false);
        int virtual_ = Contador(h, "01/12/2003");
        Lectura(virtual_, "01/01/2004", 50);
        Uso(h, "uso_agricola", 2, "Agrícola", false);
        Uso(h, "uso_urbano", 1, "Urbano", false);

        Assert.Equal("false", Soap.Call("SecundarioTomaManager", "GenerarLecturasVitualesByCultivo", toma.ToString(), "01/01/2004", "01/02/2004").Valor("return"));
        Assert.Equal(new long[] { 50 }, Lecturas(virtual_));
        Assert.Equal("true", Soap.Call("SecundarioTomaManager", "GenerarLecturasVitualesBySuperficie", toma.ToString(), "01/01/2004", "01/02/2004").Valor("return"));
        Assert.Equal(new long[] { 50, 450 }, Lecturas(virtual_));
        Assert.Equal("true", Soap.Call("SecundarioTomaManager", "GenerarConsumos", toma.ToString(), "01/01/2004", "01/02/2004").Valor("return"));
        foreach (var contador in new[] { new[] { real, 200 }, new[] { virtual_, 400 } })
            Assert.Equal(contador[1], Id("select t.consumo_total from consumo_total_lecturas_contador t join lecturas_punto_hidrante_consumo_total_lecturas e on e.id_consumo_total_lectura = t.id "
                + "join lectura_punto_hidrante l on l.id = e.id_lectura where l.id_contador_punto_hidrante = @p0 and l.numero_lectura = 2", contador[0]));
        // A real meter without a reading on the first day: no virtual reading, no consumption.
        Assert.Equal("false", Soap.Call("SecundarioTomaManager", "GenerarLecturasVitualesBySuperficie", toma.ToString(), "01/12/2003", "01/02/2004").Valor("return"));
        Assert.Equal("false", Soap.Call("SecundarioTomaManager", "GenerarConsumos", toma.ToString(), "01/12/2003", "01/02/2004").Valor("return"));
    }

    // Job 53: a consumption total saved, corrected, loaded and deleted; a total needs an amount.
    [Fact]
    public void J53_EditConsumptionTotal()
    {
        int t = int.Parse(Soap.Call("ConsumoTotalManager", "SaveConsumoTotal", "250").Valor("Id"));
        Assert.Equal("300", Soap.Call("ConsumoTotalManager", "UpdateConsumoTotal", t, "300").Valores("ConsumoTotal").Last());
        Assert.Equal(300L, Convert.ToInt64(Db.Scalar("select consumo_total from consumo_total_lecturas_contador where id = @p0", t)));
        Assert.Equal("ConsumoTotal", Remoto("ConsumoTotalManager", "LoadConsumoTotal", new[] { typeof(int?) }, (int?)t).GetType().Name);
        Assert.Contains("ConsumoTotal-SaveConsumoTotal-1", Errores(Soap.Call("ConsumoTotalManager", "SaveConsumoTotal", "")));
        Assert.Equal("true", Soap.Call("ConsumoTotalManager", "DeleteConsumoTotal", t).Valor("return"));
        Assert.Contains("ConsumoTotal-LoadConsumoTotal-1", Errores(Soap.Call("ConsumoTotalManager", "UpdateConsumoTotal", t, "5")));
        Assert.Equal("false", Soap.Call("ConsumoTotalManager", "DeleteConsumoTotal", t).Valor("return"));
    }

    // Job 54: counter and flow of each metered hydrant read live from Hidroconta (the stand-in in
    // stubs/hidroconta, told every metered hydrant's values); wrong credentials give no list.
    [Fact]
    public void J54_LiveCountersFromHidroconta()
    {
        int toma = Toma();
        string nombre = Nuevo("H");
        int h = Hidrante(toma, true, nombre);
        string sinContador = Nuevo("H");
        Hidrante(toma, false, sinContador);
        int puerto;
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start(); puerto = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop();
        var servicio = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(Servidor.Raiz, "stubs", "hidroconta", "hidroconta.py") + "\" " + puerto) { UseShellExecute = false });
        try
        {
            string url = "http://127.0.0.1:" + puerto + "/";
            var web = new WebClient();
            for (int i = 0; i < 50 && !Escucha(puerto); i++) System.Threading.Thread.Sleep(100);
            foreach (string t in ((string)Db.Scalar("select string_agg(coalesce(nombre_telecontrol, ''), chr(1)) from punto_hidrante where contador")).Split('\u0001'))
                web.UploadString(url + "hydrants/" + Uri.EscapeDataString(t), "{\"globalCounter\": 10, \"flow\": 0}");
            web.UploadString(url + "hydrants/tc" + nombre, "{\"globalCounter\": 1234.5, \"flow\": 3.25}");

            var r = Soap.Call("HidrocontaManager", "getDatosHidrantes", url, "hidroconta", "hidroconta");
            var valores = r.Descendants().Where(e => e.Name.LocalName == "Hashtable").Select(e => r.Descendants().First(a => (string)a.Attribute("id") == ((string)e.Element("Values").Attribute("href")).Substring(1)).Elements().Select(v => v.Value).ToArray()).ToList();
            Assert.Equal(Id("select count(*) from punto_hidrante where contador"), valores.Count);
            Assert.Contains(valores, v => v.Contains(h.ToString()) && v.Contains(nombre) && v.Contains("tc" + nombre) && v.Contains("1234.5") && v.Contains("3.25"));
            Assert.DoesNotContain(valores, v => v.Contains(sinContador));
            Assert.NotNull(Soap.Call("HidrocontaManager", "getDatosHidrantes", url, "hidroconta", "otra").Valor("faultstring"));
        }
        finally { servicio.Kill(); }
    }

    static bool Escucha(int puerto)
    {
        try { using (var c = new TcpClient()) { c.Connect("127.0.0.1", puerto); return true; } }
        catch (SocketException) { return false; }
    }

    // Job 55: the readings workbook (every reading, or the last one with the uses' areas), the
    // min/max readings PDF of a hydrant and of its line, and the meter consumption per use and
    // per crop workbooks of a management unit.
    [Fact]
    public void J55_ReadingsAndConsumptionReports()
    {
        int toma = Toma();
        string nombre = Nuevo("H");
        int h = Hidrante(toma, true, nombre);
        int c = Contador(h, "01/01/2005");
        Uso(h, "uso_agricola", 2);
        Uso(h, "uso_agricola", 1);
        Lectura(c, "01/02/2005", 100);
        Lectura(c, "01/03/2005", 400);
        Soap.Call("PuntoHidranteManager", "SetConsumosBySuperficie", h.ToString(), "01/03/2005");

        var todas = Filas(Soap.Call("InformeLecturasManager", "ExportarLecturasXLS", "todas", false, false, false, false).Valor("return"));
        Assert.Equal(new[] { "Hidrante", "Fecha", "Lectura" }, todas[0].Take(3));
        Assert.Contains(todas, f => f.Take(5).SequenceEqual(new[] { nombre, "01/02/2005", "100", "01/03/2005", "400" }));
        var ultima = Filas(Soap.Call("InformeLecturasManager", "ExportarLecturasXLS", "ultima", false, true, false, false).Valor("return"));
        Assert.Contains(ultima, f => f[0] == nombre && f[1] == "400");

        string pdf = Soap.Call("InformeGestorConsumoUsoManager", "GenerarPdf", h, 1).Valor("return");
        Assert.Matches(nombre + @"\s+\S+\s+01/02/2005.*100\s+01/03/2005.*400\s+300", Pdf(Path.GetFileName(pdf.Replace('\\', '/'))));
        pdf = Soap.Call("InformeGestorConsumoUsoManager", "GenerarPdf", linea, 2).Valor("return");
        Assert.Contains(nombre, Pdf(Path.GetFileName(pdf.Replace('\\', '/'))));

        var usos = Filas(Soap.Call("InformeConsumoContadorManager", "InformeExcelHidranteConsumoCultivos", "01/01/2005", "31/12/2005", unidad, "hidrante", false, "01/01/2005").Valor("return"));
        Assert.Equal(3, usos.Length);
        Assert.Equal(new[] { nombre, "Agrícola", "", "2", "100", "01/02/2005", "400", "01/03/2005", "200", "100" }, usos[1]);
        Assert.Equal(new[] { nombre, "Agrícola", "", "1", "100", "01/02/2005", "400", "01/03/2005", "100", "100" }, usos[2]);
        var cultivos = Filas(Soap.Call("InformeConsumoContadorManager", "InformeExcelConsumoCultivosTotales", "01/01/2005", "31/12/2005", unidad, "hidrante", "01/01/2005").Valor("return"));
        Assert.Equal(new[] { "no cultivo", "3", "300", "100" }, cultivos[1]);
    }
}
