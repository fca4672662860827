using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Xml.Linq;
using QUAVALIO;
using Xunit;
using static Salidas;
using static Remoto;

// The two weather services the jobs download from, started on 127.0.0.1 from stubs/ (the ports of
// Ejecutable/HelloRegante_conf.xml and NecesidadesHidricas_conf.xml) unless they already listen.
public sealed class ServiciosClima : IDisposable
{
    readonly Process[] procesos = { Iniciar("helloregante", 8091), Iniciar("siar", 8092) };

    static Process Iniciar(string nombre, int puerto)
    {
        if (Escucha(puerto)) return null;
        var p = Process.Start(new ProcessStartInfo("python3", Path.Combine(Servidor.Raiz, "stubs", nombre, nombre + ".py") + " " + puerto) { UseShellExecute = false });
        for (int i = 0; i < 50 && !Escucha(puerto); i++) System.Threading.Thread.Sleep(100);
        return p;
    }

    static bool Escucha(int puerto)
    {
        try { using (var c = new TcpClient()) { c.Connect("127.0.0.1", puerto); return true; } }
        catch (SocketException) { return false; }
    }

    public void Dispose()
    {
        foreach (var p in procesos) if (p != null && !p.HasExited) p.Kill();
    }
}

// Jobs 99, 100 and S4: weather stations, crops and their Kc per station and zone; daily weather
// downloaded into clima_diario; a crop's monthly water needs from the NecesidadesHidricas library.
[Collection("servidor")]
public class NecesidadesTests : IClassFixture<ServiciosClima>
{
    static readonly string Run = Guid.NewGuid().ToString("N").Substring(0, 6);

    static int Id(string sql, params object[] a) { return Convert.ToInt32(Db.Scalar(sql, a)); }
    static double Num(string sql, params object[] a) { return Convert.ToDouble(Db.Scalar(sql, a)); }
    static string[] Codigos(XElement r) { return r.Valores("item").ToArray(); }
    static int Cultivo(string nombre) { return int.Parse(Soap.Call("CultivoManager", "SaveCultivo", nombre + " " + Run, "", "").Valor("Id")); }
    static XElement Estacion(string nombre, double? latitud) { return Soap.Call("EstacionManager", "SaveEstacion", nombre, 9000, latitud, -1.25, 318.5); }
    static XElement RelEstacion(int cultivo, int estacion)
    {
        return Soap.Call("RelEstacionCultivoManager", "SaveRelEstacionCultivo", cultivo, estacion, 100, 120, 150, 200, 230, 260, 0.3, 1.15, 0.5, 1.0, 0.95, 1.0);
    }


    // The library's SQLite file, read and changed as the library keeps it.
    static string Sqlite(string sql, params object[] a)
    {
        using (var c = new SQLiteConnection("Data Source=" + Path.Combine(Servidor.Raiz, "Ejecutable", "cultivos_ador.db")))
        {
            c.Open();
            var cmd = new SQLiteCommand(sql, c);
            for (int i = 0; i < a.Length; i++) cmd.Parameters.AddWithValue("@p" + i, a[i]);
            return Convert.ToString(cmd.ExecuteScalar(), CultureInfo.InvariantCulture);
        }
    }

    // A parcel's agricultural or provisional use with a crop sown on it (rows of jobs 23, 26 and 34).
    static int UsoCultivo(bool agricola, string cultivo)
    {
        string t = agricola ? "agricola" : "precario";
        int parcela = Id("insert into parcela (id_catastro, sup_catastral, sup_riego, sup_precario) values (@p0, 3, 2.5, 2.5) returning id", "NH" + Run);
        int uso = Id("insert into uso (tipo, id_parcela) values (@p0, @p1) returning id", agricola ? "Agrícola" : "Precario", parcela);
        Db.Scalar("insert into uso_activo (id_uso) values (@p0)", uso);
        Db.Scalar("insert into uso_" + t + " (id_uso, superficie) values (@p0, 2.5)", uso);
        return Id("insert into " + (agricola ? "uso_cultivo" : "uso_cultivo_precario") + " (id_uso_" + t + ", id_cultivo, fecha_siembra) values (@p0, @p1, '2023-04-01') returning id",
            uso, Cultivo(cultivo));
    }

    // Job 99: a station and the zones; a crop at the station with its six stage dates, whose daily
    // Kc (kc_referencia) is worked out for the year and read back for the community's station; crop
    // and calculation types; a crop's dates per zone, alone and with its FAO Kc; FAO and monthly Kc
    // of a sown crop.
    [Fact]
    public void J99_StationsCropsAndCoefficients()
    {
        string nombre = "Estacion " + Run;
        Assert.Equal("true", Estacion(nombre, 41.712345).Valor("return"));
        int estacion = int.Parse(Soap.Call("EstacionManager", "GetLista", "nombre = '" + nombre + "'").Valor("Id"));
        Assert.Equal(41.712345, Num("select latitud from estacion where id = @p0", estacion));
        Assert.Contains("Valle del Ebro", Soap.Call("ZonaRegadioManager", "GetLista", "").Valores("Nombre"));

        int maiz = Cultivo("Maiz");
        int rel = int.Parse(RelEstacion(maiz, estacion).Valor("Id"));
        Assert.Equal(366, Id("select count(*) from kc_referencia where id_rel_estacion_cultivo = @p0", rel));
        Func<int, double> kc = dia => Num("select kc from kc_referencia where id_rel_estacion_cultivo = @p0 and dia_juliano = @p1", rel, dia);
        Assert.Equal(new[] { 0, 0.3, 0.58, 1.15, 1.09, 0.5, 0 }, new[] { 100, 110, 130, 160, 210, 260, 261 }.Select(kc));
        Assert.Contains(Filas(Soap.Call("RelEstacionCultivoManager", "GetLista")), f => (string)f["id"] == rel.ToString() && (string)f["id_estacion"] == estacion.ToString());
        object propia = Db.Scalar("select id_estacion from comunidad where id = (select min(id) from comunidad)");
        try
        {
            Db.Scalar("update comunidad set id_estacion = @p0 where id = (select min(id) from comunidad)", estacion);
            var kcs = Filas(Soap.Call("CultivoManager", "GetKcsCultivoByEstacionComunidad", maiz));
            Assert.Equal("1.15 260", (string)Assert.Single(kcs)["kc_m"] + " " + kcs[0]["fecha6"]);
        }
        finally { Db.Scalar("update comunidad set id_estacion = @p0 where id = (select min(id) from comunidad)", propia); }

        var tipo = A<TipoCultivoManager>();
        Assert.True(tipo.SetNombre("Cereal " + Run) && tipo.SetDescripcion("de invierno") && tipo.SaveTipoCultivo());
        Assert.Equal("Cereal " + Run, Db.Scalar("select nombre from tipo_cultivo where id = @p0", int.Parse(tipo.GetId())));
        var calculo = A<TipoCalculoManager>();
        Assert.True(calculo.SetNombre("FAO " + Run) && calculo.SetDescripcion("FAO-56") && calculo.SaveTipoCalculo());
        int idCalculo = int.Parse(calculo.GetId());

        int zona = Id("select id from zona_agroclimatica where nombre = 'Valle del Ebro'");
        var fechas = A<RelZonaRegadioCultivoManager>();
        Assert.True(fechas.SetZonaRegadioById(zona) && fechas.SetCultivoById(Cultivo("Alfalfa")) && fechas.SetTipoCalculoById(idCalculo));
        Assert.True(fechas.SetFecha1(60) && fechas.SetFecha2(70) && fechas.SetFecha3(100) && fechas.SetFecha4(250) && fechas.SetFecha5(310));
        Assert.True(fechas.SaveRelZonaRegadioCultivo());
        Assert.Equal(310, Id("select fecha5 from rel_zona_regadio_cultivo where id = @p0 and id_zona_agroclimatica = @p1", int.Parse(fechas.GetId()), zona));
        var fao = A<KcFaoGeneralManager>();
        Assert.True(fao.SetZonaRegadioById(zona) && fao.SetCultivoById(maiz) && fao.SetTipoCalculoById(idCalculo));
        Assert.True(fao.SetFecha1(100) && fao.SetFecha2(120) && fao.SetFecha3(150) && fao.SetFecha4(230) && fao.SetFecha5(260));
        Assert.True(fao.SetKc1(0.3) && fao.SetKc2(0.7) && fao.SetKc3(1.15) && fao.SetKc4(0.8) && fao.SetKc5(0.5));
        Assert.True(fao.SaveKcFaoGeneral());
        Assert.Equal(1.15, Num("select k.kc3 from kc_fao_general k join rel_zona_regadio_cultivo r on r.id = k.id_rel_zona_regadio_cultivo where r.id = @p0 and r.id_cultivo = @p1", int.Parse(fao.GetId()), maiz));

        int sembrado = UsoCultivo(true, "Maiz FAO");
        var kcFao = A<KcFaoManager>();
        Assert.True(kcFao.SetId(sembrado) && kcFao.SetKc1(0.3) && kcFao.SetKc2(0.7) && kcFao.SetKc3(1.15) && kcFao.SetKc4(0.8) && kcFao.SetKc5(0.5));
        Assert.True(kcFao.SaveKcFao());
        Assert.Equal(0.8, Num("select kc4 from kc_fao where id_uso_cultivo = @p0", sembrado));
        var kcMes = A<KcMesManager>();
        Assert.True(kcMes.SetId(sembrado) && kcMes.SetKc4(0.3) && kcMes.SetKc5(0.6) && kcMes.SetKc6(1.1) && kcMes.SetKc7(1.2));
        Assert.True(kcMes.SaveKcMes());
        Assert.Equal(1.1, Num("select kc6 from kc_mes where id_uso_cultivo = @p0", sembrado));
    }

    // Job 99 rules: a station needs its coordinates and a name that fits, not a code; one Kc table
    // per crop and station, and the station must exist; a type's name is new; a Kc fits its size
    // and the FAO Kc need their sown crop.
    [Fact]
    public void J99_Rules()
    {
        Assert.Equal("false", Estacion("Sin latitud " + Run, null).Valor("return"));
        Assert.Equal("false", Estacion(new string('x', 101), 41.5).Valor("return"));
        Assert.Equal("true", Soap.Call("EstacionManager", "SaveEstacion", "Sin codigo " + Run, null, 41.5, -1.25, 318.5).Valor("return"));
        Assert.Equal(0, Id("select count(*) from estacion where nombre like @p0", "Sin latitud " + Run));

        Estacion("Repetida " + Run, 41.5);
        int estacion = Id("select id from estacion where nombre = @p0", "Repetida " + Run), cultivo = Cultivo("Trigo");
        RelEstacion(cultivo, estacion);
        Assert.Contains("RelEstacionCultivo-SaveRelEstacionCultivo-3", Codigos(RelEstacion(cultivo, estacion)));
        Assert.Contains("RelEstacionCultivo-SetIdEstacion-1", Codigos(RelEstacion(cultivo, -1)));

        var tipo = A<TipoCultivoManager>();
        Assert.True(tipo.SetNombre("Frutal " + Run) && tipo.SaveTipoCultivo());
        var otro = A<TipoCultivoManager>();
        Assert.False(otro.SetNombre("Frutal " + Run));
        Assert.Contains("TipoCultivo-SetNombre-2", otro.GetError().GetLista().Cast<string>());
        Assert.False(otro.SaveTipoCultivo());

        var kc = A<KcFaoManager>();
        Assert.False(kc.SetKc1(123.4));
        Assert.True(kc.SetKc1(0.35));
        Assert.False(kc.SaveKcFao());
    }

    // Job 100: the daily weather since the last day in clima_diario up to today, and of a station
    // and period asked, from the HelloRegante service.
    [Fact]
    public void J100_DownloadDailyWeather()
    {
        DateTime hoy = DateTime.Today;
        Db.Scalar("delete from clima_diario where fecha > @p0", hoy.AddDays(-3));
        if (Id("select count(*) from clima_diario where fecha = @p0", hoy.AddDays(-3)) == 0)
            Db.Scalar("insert into clima_diario (fecha, id_estacion) values (@p0, 1)", hoy.AddDays(-3));
        Assert.Equal("true", Soap.Call("DescargaDatosManager", "iniciarDescarga").Valor("return"));
        Assert.Equal(3, Id("select count(*) from clima_diario where fecha > @p0 and id_estacion = 1", hoy.AddDays(-3)));
        // Run again with the data already current, it has nothing to add and still succeeds.
        Assert.Equal("true", Soap.Call("DescargaDatosManager", "iniciarDescarga").Valor("return"));
        double[] mes = { 0.8, 1.5, 2.6, 3.5, 4.6, 5.8, 6.5, 5.7, 4.0, 2.4, 1.2, 0.7 };
        Assert.Equal(mes[hoy.Month - 1], Num("select et0 from clima_diario where fecha = @p0 and dia_juliano = @p1", hoy, hoy.DayOfYear));

        Db.Scalar("delete from clima_diario where id_estacion = 2 and fecha between '2023-02-27' and '2023-03-02'");
        Assert.Equal("true", Soap.Call("DescargaDatosManager", "Download", "2", "2023-02-27", "2023-03-02").Valor("return"));
        Assert.Equal(4, Id("select count(*) from clima_diario where id_estacion = 2 and fecha between '2023-02-27' and '2023-03-02'"));
        Assert.Equal(new[] { 60.0, 2.3, 1.13, 9.5, 2.3 }, new[] { "dia_juliano", "et0", "precipitacion", "temperatura", "velocidad_viento" }
            .Select(c => Num("select " + c + " from clima_diario where id_estacion = 2 and fecha = '2023-03-01'")));
    }

    // Job 100 and S4: the library's stations and crops; a sown crop's water needs from its sowing
    // day: the station's climate is downloaded from SIAR into the SQLite file when it has none for the
    // period ('.' decimals read in the server's es-ES culture), the 12 monthly running totals and the
    // use's totals (needs per area) are written back and read through the uses; a provisional use
    // gets its own rows, read back too, computed again from the days already in the file; a season
    // that runs past the leaf fall.
    [Fact]
    public void J100_S4_WaterNeedsOfACrop()
    {
        Assert.Contains(Filas(Soap.Call("NecesidadesHidricasManager", "GetListaEstaciones")),
            f => (string)f["nombre"] == "Ejea de los Caballeros" && (string)f["id_provincia"] == "50" && (string)f["id_estacion"] == "8");
        Assert.Equal(new[] { "Alfalfa", "Maíz", "Olivo" }, Soap.Call("NecesidadesHidricasManager", "GetListaCultivos").Valores("Nombre"));
        Assert.Equal("Maíz", Soap.Call("NecesidadesHidricasManager", "GetNombreCultivo", 1).Valor("return"));
        Assert.Equal("Huesca", Soap.Call("NecesidadesHidricasManager", "GetNombreEstacion", 3).Valor("return"));

        Sqlite("delete from anyo_disponible where id_estacion = 1");
        int uso = UsoCultivo(true, "Maiz NH");
        Assert.Equal("true", Soap.Call("NecesidadesHidricasManager", "CalculateNecesidadesHidricas", 1, 1, "01/04/2023", "30/06/2023", uso, "Agrícola", 2.5).Valor("return"));
        Assert.Equal("91", Sqlite("select count(*) from anyo_disponible where id_estacion = 1 and fecha between '2023-04-01' and '2023-06-30'"));
        Assert.Equal("3.5 1.2 12.8 105", Sqlite("select et0 || ' ' || precipitacion || ' ' || temperatura_media || ' ' || dia_anyo from anyo_disponible where id_estacion = 1 and fecha = '2023-04-15'"));

        // April, in the initial stage (Kc 0.3): ETc 30 x 3.5 x 0.3; net need the first day's ETc,
        // then each day's ETc less 75 % of its 1.2 mm of rain; gross need at 90 % efficiency.
        Func<string, int, string, double> mesNH = (tabla, id, c) => Num("select " + c + " from " + tabla + " where id_mes_nh = 4 and " + (tabla.Contains("precario") ? "id_uso_cultivo_precario" : "id_uso_cultivo") + " = @p0", id);
        Assert.Equal(new[] { 31.5, 36, 5.4, 6 }, new[] { "etc", "precipitacion", "nhn", "nhb" }.Select(c => Math.Round(mesNH("rel_uso_cultivo_mes_nh", uso, c), 6)));
        Assert.Equal(12, Id("select count(*) from rel_uso_cultivo_mes_nh where id_uso_cultivo = @p0", uso));
        Assert.Equal(0, Id("select count(*) from rel_uso_cultivo_mes_nh where id_uso_cultivo = @p0 and etc <> 0 and id_mes_nh not in (4, 5, 6)", uso));
        double nhnJunio = Num("select nhn from rel_uso_cultivo_mes_nh where id_uso_cultivo = @p0 and id_mes_nh = 6", uso);
        Assert.Equal(Math.Round(nhnJunio * 10 * 2.5, 6), Math.Round(Num("select nhn from uso_cultivo where id = @p0", uso), 6));
        Assert.Equal(Num("select etc from rel_uso_cultivo_mes_nh where id_uso_cultivo = @p0 and id_mes_nh = 6", uso), Num("select etc from uso_cultivo where id = @p0", uso));
        // A crop short of its final Kc is refused, not given all-zero needs.
        int sinKc = UsoCultivo(true, "Maiz sin Kc");
        Sqlite("update kc_referencia set id_variedad = -1 where id_variedad = 1 and orden = 3");
        try { Assert.NotEmpty(Soap.Call("NecesidadesHidricasManager", "CalculateNecesidadesHidricas", 1, 1, "01/04/2023", "30/06/2023", sinKc, "Agrícola", 2.5).Valores("faultstring")); }
        finally { Sqlite("update kc_referencia set id_variedad = 1 where id_variedad = -1"); }
        Assert.Equal(0, Id("select count(*) from rel_uso_cultivo_mes_nh where id_uso_cultivo = @p0", sinKc));

        var meses = Soap.Call("UsoCultivoManager", "GetListaMesNH", uso, "Agrícola");
        Assert.Equal(Enumerable.Range(1, 12).Select(m => m.ToString()), meses.Valores("IdMesNH"));
        Assert.Equal("31.5", meses.Valores("ETC")[3]);
        // A .NET client gets each month back whole: its row, its use's crop and its figures.
        var abril = ((RelUsoCultivoAgricolaMesNH[])W<UsoCultivoManager>().GetListaMesNH(uso, "Agrícola"))[3];
        Assert.Equal(Id("select id from rel_uso_cultivo_mes_nh where id_uso_cultivo = @p0 and id_mes_nh = 4", uso), abril.GetId());
        Assert.Equal(uso, abril.GetUsoCultivoAgricola());
        Assert.Equal(new[] { 4, 31.5, 5.4 }, new[] { abril.GetIdMesNH(), Math.Round(abril.GetEtc(), 6), Math.Round(abril.GetNHn(), 6) });
        var conNH = Soap.Call("UsoAgricolaManager", "GetListaWithNH").Descendants().First(e => e.Name.LocalName == "UsoCultivoAgricola" && e.Element("Id").Value == uso.ToString());
        Assert.Equal(nhnJunio * 25, double.Parse(conNH.Element("NHN").Value, CultureInfo.InvariantCulture), 6);

        // The file now has the days: a changed one (15 April, et0 10) is what the next calculation uses.
        Sqlite("update anyo_disponible set et0 = 10 where id_estacion = 1 and fecha = '2023-04-15'");
        int precario = UsoCultivo(false, "Maiz NHP");
        for (int vez = 0; vez < 2; vez++)
            Assert.Equal("true", Soap.Call("NecesidadesHidricasManager", "CalculateNecesidadesHidricas", 1, 1, "01/04/2023", "30/06/2023", precario, "Precario", 2.5).Valor("return"));
        Assert.Equal(12, Id("select count(*) from rel_uso_cultivo_precario_mes_nh where id_uso_cultivo_precario = @p0", precario));
        Assert.Equal(Enumerable.Range(1, 12).Select(m => m.ToString()), Soap.Call("UsoCultivoManager", "GetListaMesNH", precario, "Precario").Valores("IdMesNH"));
        Assert.Equal(33.45, mesNH("rel_uso_cultivo_precario_mes_nh", precario, "etc"), 6);
        var abrilP = ((RelUsoCultivoPrecarioMesNH[])W<UsoCultivoManager>().GetListaMesNH(precario, "Precario"))[3];
        Assert.Equal(precario + " 4", abrilP.GetUsoCultivoPrecario() + " " + abrilP.GetIdMesNH());
        Assert.Equal(33.45, abrilP.GetEtc(), 6);
        Assert.Equal(Num("select etc from rel_uso_cultivo_precario_mes_nh where id_uso_cultivo_precario = @p0 and id_mes_nh = 6", precario), Num("select etc from uso_cultivo_precario where id = @p0", precario));
        // A day with no et0 in the file (10 May) is read as missing and fetched again from SIAR; the
        // days after it still count, so June's running total is the same.
        double etcJunio = Num("select etc from rel_uso_cultivo_precario_mes_nh where id_uso_cultivo_precario = @p0 and id_mes_nh = 6", precario);
        Sqlite("update anyo_disponible set et0 = null where id_estacion = 1 and fecha = '2023-05-10'");
        Assert.Equal("true", Soap.Call("NecesidadesHidricasManager", "CalculateNecesidadesHidricas", 1, 1, "01/04/2023", "30/06/2023", precario, "Precario", 2.5).Valor("return"));
        Assert.Equal(etcJunio, Num("select etc from rel_uso_cultivo_precario_mes_nh where id_uso_cultivo_precario = @p0 and id_mes_nh = 6", precario), 6);
        Sqlite("delete from anyo_disponible where id_estacion = 1 and et0 is null");
        // A file holding only part of the period (June gone) gets the missing days from SIAR, each day once.
        Sqlite("delete from anyo_disponible where id_estacion = 1 and fecha >= '2023-06-01'");
        Assert.Equal("true", Soap.Call("NecesidadesHidricasManager", "CalculateNecesidadesHidricas", 1, 1, "01/04/2023", "30/06/2023", precario, "Precario", 2.5).Valor("return"));
        Assert.Equal("91", Sqlite("select count(*) from anyo_disponible where id_estacion = 1"));
        Sqlite("delete from anyo_disponible where id_estacion = 1");

        // A season to 30 September goes on past the leaf-fall day (Kc 0 from it): September's running
        // totals take in the rain of every day of the season.
        int temporada = UsoCultivo(true, "Maiz temporada");
        Assert.Equal("true", Soap.Call("NecesidadesHidricasManager", "CalculateNecesidadesHidricas", 1, 1, "15/04/2023", "30/09/2023", temporada, "Agrícola", 2.5).Valor("return"));
        Assert.Equal(double.Parse(Sqlite("select sum(precipitacion) from anyo_disponible where id_estacion = 1 and fecha between '2023-04-15' and '2023-09-30'"), CultureInfo.InvariantCulture),
            Num("select precipitacion from rel_uso_cultivo_mes_nh where id_uso_cultivo = @p0 and id_mes_nh = 9", temporada), 6);
        Sqlite("delete from anyo_disponible where id_estacion = 1");
    }

    // Job 100 rules: a station SIAR has no data for gets all-zero months (nothing is computed); a
    // use type other than "Agrícola" goes to the provisional tables.
    [Fact]
    public void J100_NoClimateDataAndUseType()
    {
        Sqlite("delete from anyo_disponible where id_estacion = 2");
        int uso = UsoCultivo(true, "Maiz Tauste");
        Db.Scalar("update uso_cultivo set nhn = 99 where id = @p0", uso);
        Assert.Equal("true", Soap.Call("NecesidadesHidricasManager", "CalculateNecesidadesHidricas", 2, 1, "01/04/2023", "30/06/2023", uso, "Agrícola", 2.5).Valor("return"));
        Assert.Equal("0", Sqlite("select count(*) from anyo_disponible where id_estacion = 2"));
        Assert.Equal(12, Id("select count(*) from rel_uso_cultivo_mes_nh where id_uso_cultivo = @p0 and etc = 0 and nhn = 0", uso));
        Assert.Equal(0, Num("select nhn from uso_cultivo where id = @p0", uso));

        int precario = UsoCultivo(false, "Maiz agricola");
        Assert.Equal("true", Soap.Call("NecesidadesHidricasManager", "CalculateNecesidadesHidricas", 2, 1, "01/04/2023", "30/06/2023", precario, "agricola", 2.5).Valor("return"));
        Assert.Equal(12, Id("select count(*) from rel_uso_cultivo_precario_mes_nh where id_uso_cultivo_precario = @p0", precario));
    }
}
