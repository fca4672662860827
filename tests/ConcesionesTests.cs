/*
 * Integration tests that drive the irrigation server through SOAP calls and direct database
 * queries. They cover water requests, concessions, voucher reports and imports, web and
 * telecontrol exchanges, and requests sent to CADOR. RedRiego is an xUnit class fixture: its
 * constructor builds one network of records and starts a local Python web server, and every test
 * reads the ids it exposes. Requests and concessions are built in a fixed order: a Save call
 * returns an id and a transaction number, the use lines are added against both, and then
 * EjecutaTransaccion commits or CancelaTransaccion discards. Results are checked in the database,
 * in returned XML, or in text pulled from generated PDF and Excel files.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml.Linq;
using OfficeOpenXml;
using Xunit;
using static Salidas;

// Jobs 56-70: water requests, concessions, vouchers, web portal and telecontrol, CADOR. The
// network they hang from (unit, intake line, hydrant, a user with two uses: 2 ha of maize, 1 ha of alfalfa) is made
// once through the managers; each test uses its own year so that their dates never overlap.
public sealed class RedRiego : IDisposable
{
    /// <summary>
    /// Six hex characters of a fresh Guid, appended to every name this fixture creates. Later
    /// lookups by name then find only this run's rows, and repeated runs against the same database
    /// do not clash.
    /// </summary>
    public readonly string N = Guid.NewGuid().ToString("N").Substring(0, 6);
    /// <summary>
    /// Ids filled once by the constructor and read by every test. Uso1 and Uso2 are the two
    /// agricultural uses whose 2:1 area ratio drives every shared-by-area figure below.
    /// </summary>
    public readonly int Ug, Linea, Hidrante, Usuario, Codigo, Uso1, Uso2;
    public readonly string Web;
    /// <summary>
    /// The Python web server process. It lives for the whole fixture and is killed in Dispose.
    /// </summary>
    readonly Process web;

    /// <summary>
    /// Runs a scalar query and converts the first value to int. It is used for "returning id"
    /// inserts and for lookups by this run's names.
    /// </summary>
    static int Id(string sql, params object[] a) { return Convert.ToInt32(Db.Scalar(sql, a)); }
    // Calls "X.Method" of XManager as a SOAP client does.
    public static XElement S(string m, params object[] a) { return Soap.Call(m.Split('.')[0] + "Manager", m.Split('.')[1], a); }
    /// <summary>
    /// For Save methods that answer with an object rather than a boolean: parses its Id element.
    /// This throws if the answer has no Id.
    /// </summary>
    static int SId(string m, params object[] a) { return int.Parse(S(m, a).Valor("Id")); }

    /// <summary>
    /// Records are created in dependency order. Zone, province, municipality and sites come first
    /// because later Save calls take their ids, and the line, secondary and hydrant must exist
    /// before parcels can be linked to the hydrant.
    /// </summary>
    public RedRiego()
    {
        // Two delivery days and a request deadline of 10:45 are what J69 expects from
        // Cador.GetLimitePeticionToma for this zone's intake.
        int zona = Id("insert into zona_che (nombre, dias_entrega, dias_renuncia, hora_limite_peticion_cador, hora_limite_renuncia_cador) values (@p0, 2, 1, '10:45', '12:00') returning id", N);
        int prov = Id("insert into provincia (nombre, codigo_catastral) values (@p0, '50') returning id", "P" + N);
        // Random.Next excludes its upper bound, so the cadastral code is a three-digit number from
        // 100 to 998.
        int mun = Id("insert into municipio (nombre, codigo_catastral, id_provincia) values (@p0, @p1, @p2) returning id", "M" + N, new Random().Next(100, 999).ToString(), prov);
        // One insert each into sector, suelo and paraje, all named N. The ids are kept as strings
        // in that order because SaveParcela takes them as sitio[0], sitio[1] and sitio[2].
        string[] sitio = new[] { "sector", "suelo", "paraje" }.Select(t => Id("insert into " + t + " (nombre) values (@p0) returning id", N).ToString()).ToArray();
        // The hydrant element type is created only if the database has none yet, so later runs
        // reuse it.
        if (Id("select count(*) from elemento_secundario where tipo = 'hidrante'") == 0) S("ElementoSecundario.SaveElementoSecundario", "Hidrante", "hidrante");
        // The vouchers print the community's address: give it a municipality if it has none.
        int com = int.Parse(S("Comunidad.LoadComunidad").Valor("Id"));
        // The comparison with DBNull detects a null municipality column; an existing community
        // address is left untouched.
        if (Db.Scalar("select id_municipio from comunidad where id = @p0", com) is DBNull)
            S("Comunidad.UpdateComunidad", com, "7", "50630", "Plaza 1", mun.ToString(), "12345678Z", "Comunidad de Regantes", "976000000",
                Id("insert into estacion (codigo, nombre) values (1, @p0) returning id", N).ToString(), "", "", "", "", 25);
        S("TipoAgua.SaveTipoAgua", "A" + N);
        // SaveUnidadGestion's answer carries no id here, so the unit is found by its unique name
        // on the next line. J64 expects imported vouchers to take this unit's 08:00 to 20:00
        // hours.
        S("UnidadGestion.SaveUnidadGestion", "UG" + N, "Horas", 5.0, "08:00", 12, 1, Id("select id from tipo_agua where nombre = @p0", "A" + N), zona, "07:00");
        Ug = Id("select id from unidad_gestion where nombre = @p0", "UG" + N);
        int mat = SId("MaterialElementoRed.SaveMaterialElementoRed", N, N);
        // The intake is saved with the name TA+N, which J69 and J70 use as the CADOR intake key.
        S("LineaHidraulica.SaveLineaToma", "toma", SId("ElementoRed.SaveElementoRed", N, N), mat, Ug, 100.0, "L" + N, 0, 0, "toma", "TA" + N, "TI" + N, "Toma " + N);
        Linea = Id("select id from linea_hidraulica where nombre = @p0", "L" + N);
        // The secondary element T+N hangs from the line. Hydrants in this fixture and in J64 and
        // J68 are placed on it by looking it up by that name.
        S("SecundarioToma.SaveSecundarioToma", Linea, mat, "T" + N, "T" + N, "toma", "Superficie", 1.0, 1.0, 1.0, false, false, false);
        // The hydrant H+N is given V+N as its second name. The telecontrol server serves readings
        // under lecturas/V+N in J66 and J67, so that name links readings to the hydrant.
        Hidrante = SId("PuntoHidrante.SavePuntoHidrante", 1.0, false, "h", Id("select id from secundario_linea where nombre = @p0", "T" + N), false, "H" + N, "V" + N, 1.0, 1.0, false, "normal", "manual", "08:00", "20:00");
        // A random six-digit user code. Voucher import files and the exported users XML refer to
        // the user by this code, not by id.
        Codigo = new Random().Next(100000, 999999);
        Usuario = SId("Usuario.SaveUsuario", Codigo.ToString(), "1", "Ana", "Riego" + N, "Gil", "c", mun.ToString(), "12345678Z", "50001", "", "", 0.0, 0.0, 0.0, "", "", false, false);
        // Each parcel (SaveParcela makes its agricultural use) served by the hydrant: the use stores the hydrant-parcel link.
        Func<string, double, string, int> uso = (parcela, ha, cultivo) =>
        {
            int p = SId("Parcela.SaveParcela", Usuario.ToString(), sitio[0], sitio[1], mun.ToString(), sitio[2], parcela, "1", "a", ha, ha, "", "", 0.0, "");
            S("PuntoHidrante.SaveRelHidranteParcela", p, Hidrante);
            int u = Id("select id from uso where id_parcela = @p0", p), rel = Id("select idhidranteparcela from rel_hidrante_parcela where idparcela = @p0", p);
            S("UsoAgricola.UpdateUsoAgricola", u, 0.0, "", p.ToString(), rel.ToString(), ha, Usuario.ToString(), Usuario.ToString(), Usuario.ToString());
            S("UsoCultivo.UpdateUsoCultivoAgricola", u.ToString(), cultivo, ""); // a crop of the water-needs library (cultivos_ador.db)
            return u;
        };
        // Two hectares for the first use and one for the second give the 2:1 split. For example,
        // 8000 m3 shared by area becomes 5333.33 and 2666.67.
        Uso1 = uso("1", 2.0, "1");
        Uso2 = uso("2", 1.0, "2");

        // Binding to port 0 lets the operating system choose a free port, which is read and
        // released so the Python server can bind it.
        var l = new TcpListener(IPAddress.Loopback, 0); l.Start(); int puerto = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop();
        web = Process.Start(new ProcessStartInfo("python3", Path.Combine(Servidor.Raiz, "stubs", "riegosweb", "riegosweb.py") + " " + puerto) { UseShellExecute = false });
        Web = "http://127.0.0.1:" + puerto + "/";
        // Polls up to 50 times at 100 ms intervals (about five seconds) until the server accepts a
        // connection. If it never does, the loop simply ends and the first Cargar or web call
        // fails instead.
        for (int i = 0; i < 50; i++) { try { new TcpClient("127.0.0.1", puerto).Close(); break; } catch (SocketException) { System.Threading.Thread.Sleep(100); } }
    }

    // Loads the stand-in (the JSON is written with ' for ").
    public void Cargar(string que, string json) { new WebClient().UploadString(Web + "cargar/" + que, json.Replace('\'', '"')); }

    /// <summary>
    /// Kills the Python server only if it is still running.
    /// </summary>
    public void Dispose() { if (!web.HasExited) web.Kill(); }
}

/// <summary>
/// xUnit runs test classes that share a collection name one after another, so these tests never run
/// in parallel with others using the same server.
/// </summary>
[Collection("servidor")]
public class ConcesionesTests : IClassFixture<RedRiego>
{
    readonly RedRiego r;
    /// <summary>
    /// xUnit builds RedRiego once and passes the same instance to every test in this class.
    /// </summary>
    public ConcesionesTests(RedRiego red) { r = red; }

    static int Id(string sql, params object[] a) { return Convert.ToInt32(Db.Scalar(sql, a)); }
    static decimal D(string sql, params object[] a) { return Convert.ToDecimal(Db.Scalar(sql, a)); }
    static XElement S(string m, params object[] a) { return RedRiego.S(m, a); }
    /// <summary>
    /// Reads the "return" element of a SOAP answer, as a string such as "true", "false" or a file
    /// name.
    /// </summary>
    static string R(string m, params object[] a) { return S(m, a).Valor("return"); }
    /// <summary>
    /// Asserts the SOAP method answered the text "true"; a fault or "false" fails the test.
    /// </summary>
    static void T(string m, params object[] a) { Assert.Equal("true", R(m, a)); }
    /// <summary>
    /// Methods that export XML return a file name, which Tmp resolves to the server's temporary
    /// folder.
    /// </summary>
    static string Xml(string f) { return File.ReadAllText(Tmp(f)); }
    // The PDF's text laid out, a table row a line, without blanks.
    static string Pdf(string f)
    {
        // Strips every whitespace character inside each line but keeps the line breaks. Table
        // cells then read as joined text such as "00001AgrícolaMaíz60", and asserts can span two
        // rows with "\n".
        return string.Join("\n", TextoPdf(f).Split('\n').Select(l => string.Concat(l.Where(c => !char.IsWhiteSpace(c)))));
    }
    /// <summary>
    /// The volume one use holds within one concession.
    /// </summary>
    static decimal Rel(int c, int uso) { return D("select consumo_total from rel_concesion_uso where id_concesion = @p0 and id_uso = @p1", c, uso); }
    /// <summary>
    /// Save and Update methods answer with an id and an open transaction number; both are needed by
    /// the later use and commit calls.
    /// </summary>
    static int[] IdT(XElement e) { return new[] { int.Parse(e.Valor("Id")), int.Parse(e.Valor("Transaccion")) }; }

    // A request of 100 m3 shared 60/40 between the two uses.
    int Peticion(string ini, string fin)
    {
        // The request date passed is the start date, so asserts filtering by request date and by
        // start date match the same row.
        int[] p = IdT(S("Peticion.SavePeticion", 1.0, 100, "08:00", "20:00", ini, fin, "nota", ini, r.Ug));
        // The first use goes through SaveUsoPorPeticion; the closing use goes through
        // SaveUltimoUsoPorPeticion, which assigns the remainder (see J56). Nothing is stored until
        // EjecutaTransaccion.
        T("Peticion.SaveUsoPorPeticion", 1, 6.0, 60.0, r.Uso1, p[0], p[1]);
        T("Peticion.SaveUltimoUsoPorPeticion", 0, 4.0, 40.0, r.Uso2, p[0], p[1]);
        T("Peticion.EjecutaTransaccion", p[0], p[1]);
        return p[0];
    }

    // A concession of 300 m3 (08:00-20:00 unless given) shared 200/100 between the two uses.
    int Concesion(string ini, string fin, string vale = "", string hIni = "08:00", string hFin = "20:00")
    {
        // The final false and the empty default voucher number are the plain case; J59 shows the
        // variant that sets the extra flags.
        int[] c = IdT(S("Concesion.SaveConcesion", 1.0, 300, hIni, hFin, ini, fin, "obs", ini, vale, false));
        // As with requests, the second use is sent as the last one, and its 100 is checked against
        // the remaining total.
        T("Concesion.SaveUsoPorConcesion", 0, 8.0, 200.0, r.Uso1, c[0], c[1]);
        T("Concesion.SaveUltimoUsoPorConcesion", 0, 4.0, 100.0, r.Uso2, c[0], c[1]);
        T("Concesion.EjecutaTransaccion", c[0], c[1]);
        return c[0];
    }

    [Fact]
    public void J56_PeticionConSusUsos()
    {
        int id = Peticion("10/03/2041", "11/03/2041");
        // The date is sent as dd/MM/yyyy and checked in the database in ISO form, so a wrong
        // day/month swap would fail here.
        Assert.Equal(100m, D("select consumo_total from peticion where id = @p0 and fecha_inicio_uso = '2041-03-10'", id));
        Assert.Equal(2L, Db.Scalar("select count(*) from rel_peticion_uso where id_peticion = @p0", id));
        // The uses a request can take at the hydrant, by its name and with no user code: each once, whoever else is a user.
        Db.Scalar("insert into usuario (nombre, apellido1, apellido2, administracion, emitir_factura_electronica, esmoroso, servicio_riego, agua_cupo_mas, agua_cupo_menos, deuda, votos, votos_equiparados, votos_riego) "
            + "values ('Otro', @p0, 'Gil', false, false, false, true, 0, 0, 0, 0, 0, 0)", "Otro" + r.N);
        // Ordering the ids makes the assert independent of the order the server lists the uses in.
        Assert.Equal(new[] { r.Uso1, r.Uso2 }, Filas(S("Uso.GetUsosPeticionByNombrePuntoHidranteAndCodigoUsuario", "H" + r.N, "usuario_agua", 0)).Select(f => int.Parse(f["id"])).OrderBy(u => u));
        // The last use takes what is left of the request's total (40), not the 45 it was given.
        int[] p = IdT(S("Peticion.SavePeticion", 1.0, 100, "08:00", "20:00", "12/03/2041", "12/03/2041", "", "12/03/2041", r.Ug));
        T("Peticion.SaveUsoPorPeticion", 0, 6.0, 60.0, r.Uso1, p[0], p[1]);
        T("Peticion.SaveUltimoUsoPorPeticion", 0, 4.0, 45.0, r.Uso2, p[0], p[1]);
        T("Peticion.EjecutaTransaccion", p[0], p[1]);
        Assert.Equal(40m, D("select consumo_total from rel_peticion_uso where id_peticion = @p0 and id_uso = @p1", p[0], r.Uso2));
        // The same when the request is updated and its last use given 45 again.
        int[] t = IdT(S("Peticion.UpdatePeticion", p[0], 1.0, 100, "08:00", "20:00", "12/03/2041", "12/03/2041", "", "12/03/2041", r.Ug));
        // An update edits the existing use row by its rel_peticion_uso id and must use the
        // transaction from UpdatePeticion (t[1]), not the original one.
        T("Peticion.UpdateUltimoUsoPorPeticion", Id("select id from rel_peticion_uso where id_peticion = @p0 and id_uso = @p1", p[0], r.Uso2), 0, 4.0, 45.0, r.Uso2, p[0], t[1]);
        T("Peticion.EjecutaTransaccion", p[0], t[1]);
        Assert.Equal(40m, D("select consumo_total from rel_peticion_uso where id_peticion = @p0 and id_uso = @p1", p[0], r.Uso2));
        // A use that does not exist is refused; the client cancels and the request is gone.
        p = IdT(S("Peticion.SavePeticion", 1.0, 100, "08:00", "20:00", "13/03/2041", "13/03/2041", "", "13/03/2041", r.Ug));
        // Use id 0 matches no use, so the call answers "false" while the request stays open until
        // cancelled.
        Assert.Equal("false", R("Peticion.SaveUsoPorPeticion", 0, 6.0, 60.0, 0, p[0], p[1]));
        T("Peticion.CancelaTransaccion", p[0], p[1]);
        Assert.Equal(0L, Db.Scalar("select count(*) from peticion where id = @p0", p[0]));
        // Unit id 0 fails validation, and the answer lists the error code as an item instead of an
        // id.
        Assert.Contains("Peticion-SetUnidadGestion-1", S("Peticion.SavePeticion", 1.0, 100, "08:00", "20:00", "13/03/2041", "13/03/2041", "", "13/03/2041", 0).Valores("item"));
    }

    [Fact]
    public void J57_RepetirPeticionYCalcularFechas()
    {
        // Every second day from start to end, both included, with a trailing comma after each
        // date: days 1, 3 and 5 of a five-day span.
        Assert.Equal("01/03/2041,03/03/2041,05/03/2041,", R("Peticion.CalcularFechas", "01/03/2041", "05/03/2041", 2.0));
        // A step of zero days gives no dates (and returns).
        Assert.Equal("", R("Peticion.CalcularFechas", "01/03/2041", "05/03/2041", 0.0));
        // The four dates fit the new start plus the old span: the old start and end are two days
        // apart, so the result falls two days after the new start.
        Assert.Equal("22/03/2041", R("Peticion.CalcularFechaFin", "20/03/2041", "25/03/2041", "10/03/2041", "12/03/2041"));
        // Mondays and Wednesdays from Friday 1 to Sunday 10 March 2041 (a string[] argument).
        var web = new WebClient { Encoding = Encoding.UTF8 };
        web.Headers["SOAPAction"] = "\"uri:PeticionManager/CalcularFechasDiasSemana\"";
        string sobre = "<E:Envelope xmlns:E='http://schemas.xmlsoap.org/soap/envelope/' xmlns:C='http://schemas.xmlsoap.org/soap/encoding/' xmlns:xsd='http://www.w3.org/2001/XMLSchema'><E:Body>"
            + "<i:CalcularFechasDiasSemana xmlns:i='http://schemas.microsoft.com/clr/nsassem/QUAVALIO.PeticionManager/QUAVALIO'><dias href='#ref-3'/><fechaInicioDes>01/03/2041</fechaInicioDes>"
            + "<fechaFinDes>10/03/2041</fechaFinDes></i:CalcularFechasDiasSemana><C:Array id='ref-3' C:arrayType='xsd:string[2]'><item>L</item><item>X</item></C:Array></E:Body></E:Envelope>";
        // L and X select Mondays and Wednesdays, so the range yields exactly two dates. Each date
        // is followed by a comma, as in CalcularFechas.
        Assert.Equal("04/03/2041,06/03/2041,", XDocument.Parse(web.UploadString("http://127.0.0.1:" + Servidor.Puerto + "/PeticionManager.soap", sobre)).Descendants("return").Single().Value);

        int id = Peticion("14/03/2041", "15/03/2041");
        // RepetirPeticion opens a new request with the new dates. RepetirUsosPeticion takes the
        // original id, then the new transaction, then the new id, and copies the uses into the
        // open transaction.
        int[] p = IdT(S("Peticion.RepetirPeticion", id, "20/03/2041", "21/03/2041", 0));
        T("Peticion.RepetirUsosPeticion", id, p[1], p[0]);
        T("Peticion.EjecutaTransaccion", p[0], p[1]);
        // The copied request keeps its dates but not the original's "nota" observations.
        Assert.Equal("", Db.Scalar("select observaciones from peticion where id = @p0 and fecha_inicio_uso = '2041-03-20' and fecha_fin_uso = '2041-03-21'", p[0]));
        // The copied uses still add up to the original total of 100.
        Assert.Equal(100m, D("select sum(consumo_total) from rel_peticion_uso where id_peticion = @p0", p[0]));
    }

    [Fact]
    public void J58_ConcesionDesdePeticion()
    {
        // SavePeticionToConcesion works on a committed request and needs no transaction.
        T("Concesion.SavePeticionToConcesion", Peticion("10/03/2042", "11/03/2042"), "V58" + r.N);
        // The granted volume equals the request's total, and the concession keeps the request's
        // start date.
        int c = Id("select id from concesion where numero_vale = @p0 and fecha_inicio_uso = '2042-03-10' and consumo_concedido = 100", "V58" + r.N);
        Assert.Equal(60m, Rel(c, r.Uso1));
        Assert.Equal(40m, Rel(c, r.Uso2));
    }

    [Fact]
    public void J59_ConcesionDirectaRepartida()
    {
        // SaveConcesionWithExtraParameters takes two flags more than SaveConcesion; the assert
        // below reads nofestivo and servicio_riego from them.
        int[] c = IdT(S("Concesion.SaveConcesionWithExtraParameters", 2.0, 300, "08:00", "14:00", "01/04/2043", "02/04/2043", "x", "25/03/2043", "V59" + r.N, true, true, false));
        T("Concesion.SaveUsoPorConcesion", 0, 4.0, 200.0, r.Uso1, c[0], c[1]);
        T("Concesion.SaveUltimoUsoPorConcesion", 0, 2.0, 100.0, r.Uso2, c[0], c[1]);
        T("Concesion.EjecutaTransaccion", c[0], c[1]);
        // Postgres returns the "and" of both columns as a bool, so true means both flags were
        // stored.
        Assert.Equal(true, Db.Scalar("select nofestivo and servicio_riego from concesion where id = @p0 and caudal_concedido = 2", c[0]));
        Assert.Equal(300m, D("select sum(consumo_total) from rel_concesion_uso where id_concesion = @p0", c[0]));
        // Edited (UpdateConcesion has no flags), it keeps the no-holiday flag it was made with.
        T("Concesion.EjecutaTransaccion", c[0], IdT(S("Concesion.UpdateConcesion", c[0], 2.0, 300, "08:00", "14:00", "01/04/2043", "02/04/2043", "y", "25/03/2043", "V59" + r.N, true))[1]);
        Assert.Equal(true, Db.Scalar("select nofestivo from concesion where id = @p0 and observaciones = 'y'", c[0]));
        // Uses that do not add up to the concession (within 1 m3): false, and the client cancels.
        c = IdT(S("Concesion.SaveConcesion", 1.0, 300, "08:00", "14:00", "03/04/2043", "03/04/2043", "", "25/03/2043", "", false));
        // A single last use of 250 against a 300 total differs by more than 1 m3, so it is
        // refused.
        Assert.Equal("false", R("Concesion.SaveUltimoUsoPorConcesion", 0, 2.0, 250.0, r.Uso1, c[0], c[1]));
        T("Concesion.CancelaTransaccion", c[0], c[1]);
        Assert.Equal(0L, Db.Scalar("select count(*) from concesion where id = @p0", c[0]));
        // A voucher number longer than Concesion_conf.xml allows (20).
        Assert.Contains("Concesion-SetNumeroVale-1", S("Concesion.SaveConcesion", 1.0, 300, "08:00", "14:00", "03/04/2043", "03/04/2043", "", "25/03/2043", new string('9', 21), false).Valores("item"));
        // Two concessions open at once: committing the first leaves the second's number good.
        int[] a = IdT(S("Concesion.SaveConcesion", 1.0, 300, "08:00", "14:00", "05/04/2043", "05/04/2043", "", "25/03/2043", "", false));
        int[] b = IdT(S("Concesion.SaveConcesion", 1.0, 300, "08:00", "14:00", "06/04/2043", "06/04/2043", "", "25/03/2043", "", false));
        T("Concesion.EjecutaTransaccion", a[0], a[1]);
        T("Concesion.EjecutaTransaccion", b[0], b[1]);
        Assert.Equal(2L, Db.Scalar("select count(*) from concesion where id in (@p0, @p1)", a[0], b[0]));
    }

    [Fact]
    public void J60_RepetirYAgruparConcesiones()
    {
        int id = Concesion("01/04/2044", "02/04/2044", "V60" + r.N);
        // Copies the concession seven days later with its uses, committed directly with no
        // transaction.
        T("Concesion.RepetirConcesionxDias", id, 7);
        Assert.Equal(300m, D("select sum(u.consumo_total) from rel_concesion_uso u join concesion c on c.id = u.id_concesion where numero_vale = @p0 and fecha_inicio_uso = '2044-04-08' and fecha_fin_uso = '2044-04-09'", "V60" + r.N));
        // The same argument order as RepetirPeticion: original id, then the new dates, answering
        // with the new id and transaction.
        int[] c = IdT(S("Concesion.RepetirConcesion", id, 0, "20/04/2044", "21/04/2044", 0));
        T("Concesion.RepetirUsosConcesion", id, c[1], c[0]);
        T("Concesion.EjecutaTransaccion", c[0], c[1]);
        Assert.Equal(2L, Db.Scalar("select count(*) from rel_concesion_uso where id_concesion = @p0", c[0]));

        // Reads the next free group id. It only advances once a concession is stored with it, as
        // the last assert shows with grupo + 1.
        int grupo = int.Parse(R("Concesion.GetIdAgrupado"));
        T("Concesion.UpdateAgrupada", grupo, id);
        T("Concesion.UpdateAgrupada", grupo, c[0]);
        Assert.Equal(new[] { id, c[0] }, S("Concesion.GetListaByIdGroup", grupo).Valores("Id").Select(int.Parse).OrderBy(x => x));
        Assert.Equal((grupo + 1).ToString(), R("Concesion.GetIdAgrupado"));
    }

    [Fact]
    public void J61_SolapesAntesDeConceder()
    {
        int id = Concesion("01/05/2045", "02/05/2045", "", "08:00", "14:00");
        // The concession runs 08:00 to 14:00, so 09:00 to 10:00 on its first day overlaps.
        T("Concesion.ExisteConcesionHidrante", r.Hidrante, "09:00", "10:00", "01/05/2045", "01/05/2045");
        // The date is inside the concession but 15:00 to 16:00 is past its hours, so there is no
        // overlap.
        Assert.Equal("false", R("Concesion.ExisteConcesionHidrante", r.Hidrante, "15:00", "16:00", "02/05/2045", "02/05/2045"));
        // Uses go as a comma-separated list in any order. Either use belongs to the concession, so
        // there is an overlap.
        T("Concesion.ExisteConcesionUsuario", r.Uso2 + "," + r.Uso1, "09:00", "10:00", "02/05/2045", "02/05/2045");
        // The day after the concession ends has no overlap.
        Assert.Equal("false", R("Concesion.ExisteConcesionUsuario", r.Uso1.ToString(), "09:00", "10:00", "03/05/2045", "03/05/2045"));
        Assert.Equal("UG" + r.N, S("UnidadGestion.GetUnidadByConcesion", id).Valor("Nombre"));
    }

    [Fact]
    public void J62_VerificarBloque()
    {
        // Two concessions fall in the verified range and the third starts a month later.
        int[] c = { Concesion("01/06/2046", "01/06/2046"), Concesion("10/06/2046", "10/06/2046"), Concesion("01/07/2046", "01/07/2046") };
        for (int vez = 0; vez < 2; vez++) // the second time there is nothing left to verify
            T("ConcesionVerificada.VerificarBloqueConcesiones", "usuario_agua", r.Usuario.ToString(), "fecha_inicio_uso", "01/06/2046", "30/06/2046");
        // Each concession in range has exactly one verified copy after two runs, and the one
        // outside the range has none.
        Assert.Equal(new[] { 1L, 1L, 0L }, c.Select(x => (long)Db.Scalar("select count(*) from concesion_verificada where id_concesion = @p0", x)));
        // The verified copy carries the concession's uses, 200 plus 100.
        Assert.Equal(300m, D("select sum(u.consumo_total) from rel_concesion_verificada_uso u join concesion_verificada v on v.id = u.id_concesion_verificada where v.id_concesion = @p0", c[0]));
        // Listed by user and start date.
        Assert.Equal(new[] { c[0].ToString() }, S("ConcesionVerificada.GetListaByParameters", "usuario_agua", r.Usuario.ToString(), "", "", "", "", "", "fecha_inicio_uso", "01/06/2046", "").Valores("Concesion"));
        // By management unit: the one its uses' hydrant hangs from.
        Assert.Equal(new[] { c[0].ToString() }, S("ConcesionVerificada.GetListaByParameters", "", "", r.Ug.ToString(), "", "", "", "", "fecha_inicio_uso", "01/06/2046", "").Valores("Concesion"));
        // A concession of the second use alone, verified, listed by line and by hydrant.
        int[] d = IdT(S("Concesion.SaveConcesion", 1.0, 100, "08:00", "20:00", "20/07/2046", "20/07/2046", "", "20/07/2046", "", false));
        T("Concesion.SaveUltimoUsoPorConcesion", 0, 4.0, 100.0, r.Uso2, d[0], d[1]);
        T("Concesion.EjecutaTransaccion", d[0], d[1]);
        // Empty owner fields verify by date alone, picking up the second-use concession.
        T("ConcesionVerificada.VerificarBloqueConcesiones", "", "", "fecha_inicio_uso", "20/07/2046", "20/07/2046");
        Assert.Equal(new[] { d[0].ToString() }, S("ConcesionVerificada.GetListaByParameters", "", "", "", r.Linea.ToString(), "", "", "", "fecha_inicio_uso", "20/07/2046", "").Valores("Concesion"));
        Assert.Equal(new[] { d[0].ToString() }, S("ConcesionVerificada.GetListaByParameters", "", "", "", "", "", "", "", "fecha_inicio_uso", "20/07/2046", r.Hidrante.ToString()).Valores("Concesion"));
    }

    [Fact]
    public void J63_ImprimirVales()
    {
        // Two requests of 100 m3 asked on 10 March, each shared 60/40 between the maize and the alfalfa use.
        Peticion("10/03/2047", "11/03/2047");
        // Both requests start on the same day, so the date list below adds their volumes: 100 +
        // 100 gives 200.
        Peticion("10/03/2047", "12/03/2047");
        Concesion("12/03/2047", "12/03/2047", "V63" + r.N);
        object[] filtro = { "usuario_agua", r.Usuario.ToString(), "", "", "", "", "", "fecha_peticion", "10/03/2047" };
        // The filter selects the user's requests by request date; the returned PDF name is read
        // back as text.
        string vale = Pdf(R("InformeVale.GenerarPdf", filtro));
        Assert.Contains("AnaRiego" + r.N + "Gil", vale);
        Assert.Contains("fin11/03/2047", vale);
        // Each use appears as its own row with its share of one request: 60 for the first use,
        // then 40.
        Assert.Contains("00001AgrícolaMaíz60\n00002AgrícolaAlfalfa40", vale);
        string fechas = Pdf(R("InformeVale.GenerarPdfFechaPeticion", filtro));
        Assert.Contains("L" + r.N + "H" + r.N + "dom10/03/2047lun11/03/2047", fechas);
        Assert.Contains("Consumo200\nTotal(m3)", fechas);
        // By the hydrant's line.
        object[] linea = { "usuario_agua", r.Usuario.ToString(), "", r.Linea.ToString(), "", "", "", "fecha_peticion", "10/03/2047" };
        Assert.Contains("00001AgrícolaMaíz60\n00002AgrícolaAlfalfa40", Pdf(R("InformeVale.GenerarPdf", linea)));
        fechas = Pdf(R("InformeVale.GenerarPdfFechaPeticion", linea));
        Assert.Contains("L" + r.N + "H" + r.N + "dom10/03/2047lun11/03/2047", fechas);
        Assert.Contains("Consumo200\nTotal(m3)", fechas);
        // With no user, the date list gives each request's user.
        Assert.Equal(2, Filas(S("Peticion.GetListaByParameters2", "usuario_agua", "", "", "", "", "", "", "fecha_peticion", "10/03/2047")).Count(f => f["id_usuario_agua"] == r.Usuario.ToString()));
        string listado = Pdf(R("InformeVale.GenerarPdfHorizontal", filtro));
        Assert.Contains("UG" + r.N + "10/03/2047", listado);
        Assert.Contains("11/03/204720:00:00864001000100", listado);
        Assert.Contains("V63" + r.N + "300", Pdf(R("InformeValeConcesion.GenerarPdf", "usuario_agua", r.Usuario.ToString(), "", "", "", "", "", "", "", "", "", "", "", "", "", 2, 2, "ninguno")));
        // The grouped report is asked for the range from one voucher number to the same number, so
        // only V63 appears with its 300.
        Assert.Contains("V63" + r.N + "Riego" + r.N + "GilAna12/03/2047300", Pdf(R("InformeValeConcesion.InformeValesAgrupadosPDF", "V63" + r.N, "V63" + r.N, "usuario_agua")));
    }

    [Fact]
    public void J64_ImportarValesWeb()
    {
        // The file goes into the server's upload folder, and ImportarValesWeb receives only its
        // name.
        string f = Path.Combine(Servidor.Raiz, "upload", "vales" + r.N + ".xml"), n = r.N;
        Func<string, string, string, string> vale = (numero, hidrante, pagado) => "<vale><fecha>05/05/2025</fecha><tipo>8000</tipo><numero>" + numero + "</numero><nombre>" + hidrante
            + "</nombre><codigousuario>" + r.Codigo + "</codigousuario><pagado>" + pagado + "</pagado></vale>";
        // Three vouchers: paid for the known hydrant, unpaid for the same hydrant, and paid for an
        // unknown hydrant X. The import should store one, list one as unpaid and count one error.
        File.WriteAllText(f, "<vales>" + vale("W1" + n, "H" + n, "1") + vale("W2" + n, "H" + n, "0") + vale("W3" + n, "X" + n, "1") + "</vales>");
        try
        {
            string texto = R("Concesion.ImportarValesWeb", Path.GetFileName(f));
            Assert.Contains("Se han grabado bien 1", texto);
            Assert.Contains("Hay 1 vales sin pagar que son W2" + n + "//", texto);
            Assert.Contains("Han dado error 1 vales", texto);
            // Re-importing the same file finds the one voucher stored by the first import.
            Assert.Contains("Ya existen 1 vales", R("Concesion.ImportarValesWeb", Path.GetFileName(f)));
        }
        finally { File.Delete(f); }
        // A full-service voucher (8000): the unit's hours, its volume shared by area (2:1).
        int c = Id("select id from concesion where numero_vale = @p0 and consumo_concedido = 8000 and hora_inicio_uso = '08:00' and hora_fin_uso = '20:00'", "W1" + n);
        // 8000 split 2:1 by area: 8000 × 2/3 = 5333.33 and 8000 × 1/3 = 2666.67, both rounded to
        // two decimals.
        Assert.Equal(5333.33m, Rel(c, r.Uso1));
        Assert.Equal(2666.67m, Rel(c, r.Uso2));
    }

    // A voucher for a hydrant with no flow is counted as an error, and the import goes on.
    [Fact]
    public void J64_ValeDeHidranteSinCaudal()
    {
        string n = r.N, f = Path.Combine(Servidor.Raiz, "upload", "vales0" + n + ".xml");
        // The same arguments as the fixture's hydrant but with a first argument of 0.0, giving the
        // hydrant Q+N no flow.
        S("PuntoHidrante.SavePuntoHidrante", 0.0, false, "h", Id("select id from secundario_linea where nombre = @p0", "T" + n), false, "Q" + n, "Q" + n, 1.0, 1.0, false, "normal", "manual", "08:00", "20:00");
        File.WriteAllText(f, "<vales><vale><fecha>05/05/2053</fecha><tipo>100</tipo><numero>Q" + n + "</numero><nombre>Q" + n + "</nombre><codigousuario>" + r.Codigo
            + "</codigousuario><pagado>1</pagado></vale></vales>");
        try { Assert.Contains("Han dado error 1 vales", R("Concesion.ImportarValesWeb", Path.GetFileName(f))); }
        finally { File.Delete(f); }
    }

    [Fact]
    public void J65_ConcesionesDeLaWebDeRiegos()
    {
        // Builds one JSON concession for a given day with two uses totalling 120 (80 + 40), both
        // under the voucher number R+N.
        Func<string, string> con = dia => "{'fecha':'2048-06-01','fecha_inicio_uso':'" + dia + "','fecha_fin_uso':'" + dia + "','hora_inicio_uso':'08:00','hora_fin_uso':'12:00','numero_vale':'R" + r.N
            + "','caudal_concedido':1.0,'consumo_concedido':120,'usos':[{'id_uso':" + r.Uso1 + ",'dias_uso':0,'horas_uso':2.5,'consumo_total':80},{'id_uso':" + r.Uso2 + ",'dias_uso':0,'horas_uso':1.5,'consumo_total':40}]}";
        // One concession falls inside the requested range and one a month later, so only the first
        // should be downloaded.
        r.Cargar("concesiones", "[" + con("2048-06-10") + "," + con("2048-07-10") + "]");
        object[] a = { "01/06/2048", "30/06/2048", r.Web + "riegos/", "concesiones", "u", "p" };
        Assert.Contains("descargando de la web 1 ", R("WebRiegosalz.getConcesionesWeb", a));
        int c = Id("select id from concesion where numero_vale = @p0 and fecha_inicio_uso = '2048-06-10' and consumo_concedido = 120 and hora_fin_uso = '12:00'", "R" + r.N);
        // Hours per use come from the JSON rather than being recomputed: 1.5 for the second use.
        Assert.Equal(1.5m, D("select horas_uso from rel_concesion_uso where id_concesion = @p0 and id_uso = @p1", c, r.Uso2));
        // A second download finds the same concession already stored and counts it as existing
        // instead of duplicating it.
        Assert.Contains("existia una igual 1", R("WebRiegosalz.getConcesionesWeb", a));
    }

    [Fact]
    public void J66_CaudalYConsumoDeTelecontrol()
    {
        // Flow = NIVEL*2 (job 42's formula); level 151.25 every two hours over a 4-hour concession.
        T("Formula.SaveFormulaHidrante", r.Hidrante, "{'descripcion':'caudal','definicionFormula':[{'tipo':'VARIABLE','idtipo':3,'constante':0,'variable':0,'idoperacion':0},"
            + "{'tipo':'OPERACIÓN','idtipo':1,'constante':0,'variable':0,'idoperacion':3},{'tipo':'CONSTANTE','idtipo':2,'constante':2,'variable':0,'idoperacion':0}]}");
        r.Cargar("usuario", "{'user':'tele','pass':'clave'}");
        // Four identical readings two hours apart, from before the concession starts to its end.
        r.Cargar("lecturas/V" + r.N, "[" + string.Join(",", new[] { "06", "08", "10", "12" }.Select(h => "{'fecha':'2049-06-10T" + h + ":00:00','valor':151.25,'fiabilidad':1}")) + "]");
        int c = Concesion("10/06/2049", "10/06/2049", "", "08:00", "12:00");
        Assert.Equal(r.Hidrante.ToString(), R("WebRiegosalz.GetHidranteConcesion", c));
        // The stored formula doubles the level: 151.25 × 2 = 302.5.
        Assert.Equal("302.5", R("WebRiegosalz.getCaudal", r.Web + "tele/", "datos", "tele", "clave", r.Hidrante, "10/06/2049", "08:00", "10/06/2049", "12:00"));
        // A wrong password: the telecontrol service refuses it and the concession stays as it was.
        Assert.NotNull(S("WebRiegosalz.getConcesionCaudal", c, r.Web + "tele/", "datos", "tele", "otra").Valor("faultstring"));
        Assert.Equal(300m, D("select consumo_concedido from concesion where id = @p0", c));
        T("WebRiegosalz.getConcesionCaudal", c, r.Web + "tele/", "datos", "tele", "clave");
        // 0.3025 m3/s for 4 hours (PeticionGeneral_conf.xml takes the flow's decimals): 4356 m3, shared by area (2:1) with the hours.
        Assert.Equal(0.3025m, D("select caudal_concedido from concesion where id = @p0 and consumo_concedido = 4356", c));
        // The first use's two thirds: 4356 × 2/3 = 2904 m3 and 4 × 2/3 = 2.67 hours.
        Assert.Equal(2904m, D("select consumo_total from rel_concesion_uso where id_concesion = @p0 and id_uso = @p1 and horas_uso = 2.67", c, r.Uso1));
    }

    [Fact]
    public void J67_HuecosDeNivel()
    {
        Concesion("10/06/2050", "10/06/2050", "", "08:00", "12:00");
        r.Cargar("usuario", "{'user':'tele','pass':'clave'}");
        // Each short entry expands by the Replace call: "10T07:00',300" becomes
        // "'fecha':'2050-06-10T07:00:00','valor':300". The levels are 300, 300, 40 and 80.
        r.Cargar("lecturas/V" + r.N, "[" + string.Join(",", new[] { "10T07:00',300", "10T09:00',300", "10T13:00',40", "11T09:00',80" }.Select(x => "{'fecha':'2050-06-" + x.Replace("',", ":00','valor':") + ",'fiabilidad':1}")) + "]");
        var huecos = S("WebRiegosalz.CheckGaps", "01/06/2050", "30/06/2050", r.Web + "tele/", "datos", "tele", "clave");
        // Level above 50 with no concession on the line: before it starts, and the next day.
        Assert.Equal(new[] { "2050-06-10T07:00", "2050-06-11T09:00" }, huecos.Valores("FechaYHora").Select(v => v.Substring(0, 16)));
        Assert.All(huecos.Valores("Linea"), l => Assert.Equal("L" + r.N, l));
    }

    [Fact]
    public void J68_ExportarAlPortalWeb()
    {
        int c = Concesion("10/02/2052", "10/02/2052");
        object[] mes = { "agua", "01/02/2052", "28/02/2052" };
        Assert.Contains("<codigo>" + r.Codigo + "</codigo>", Xml(R("Usuario.ExportarUsuariosWebXML", "agua")));
        var hidrante = XDocument.Parse(Xml(R("PuntoHidrante.ExportarHidrantesWebVales"))).Descendants("hidrante").Single(h => h.Element("nombre").Value == "H" + r.N);
        // The user's area at the hydrant is the sum of both parcels: 2 + 1 = 3 hectares.
        Assert.Equal("3", hidrante.Descendants("usuario").Single(u => u.Element("codigousuario").Value == r.Codigo.ToString()).Element("superficie").Value);
        // A hydrant placed on the intake without a maximum flow, serving a use, goes out too (flow 0).
        int sinCaudal = int.Parse(S("SecundarioToma.AddPuntoHidrante", Id("select id from secundario_linea where nombre = @p0", "T" + r.N), "", false, "h", false, "HS" + r.N, "", "", "", "", false, "normal", "manual").Valor("Id"));
        // Inserts a hydrant-parcel link with no parcel, then a use pointing at that link's id, in
        // one statement.
        Db.Scalar("with r as (insert into rel_hidrante_parcela (idpuntohidrante) values (@p0) returning idhidranteparcela) insert into uso (tipo, id_punto_hidrante) select 'Agrícola', idhidranteparcela from r", sinCaudal);
        Assert.Equal("0", XDocument.Parse(Xml(R("PuntoHidrante.ExportarHidrantesWebVales"))).Descendants("hidrante").Single(h => h.Element("nombre").Value == "HS" + r.N).Element("caudal_max").Value);
        // A meter on the hydrant read 1000 and 1450, its 450 m3 shared by area between the two uses.
        int m = int.Parse(S("ContadorPuntoHidrante.SaveContadorPuntoHidrante", "01/01/2052", r.Hidrante, true).Valor("Id"));
        S("LecturaPuntoHidrante.SaveLecturaPuntoHidrante", m, "01/02/2052", "1000");
        S("LecturaPuntoHidrante.SaveLecturaPuntoHidrante", m, "20/02/2052", "1450");
        // Spreads the meter's consumption up to the given reading date over the hydrant's uses by
        // area.
        T("PuntoHidrante.SetConsumosBySuperficie", r.Hidrante.ToString(), "20/02/2052");
        var lectura = XDocument.Parse(Xml(R("ConcesionWeb.ExportarLecturasWebXML", mes))).Descendants("lectura").Single(l => l.Element("nombrehidrante").Value == "H" + r.N);
        // The exported reading covers the month's first and last readings, and the consumption is
        // 1450 − 1000 = 450.
        Assert.Equal(new[] { "1000", "1450", "450" }, new[] { "lecturainicial", "lecturafinal", "consumo" }.Select(e => lectura.Element(e).Value));
        var peticiones = XDocument.Parse(Xml(R("ConcesionWeb.ExportarPeticionesWebXML", mes))).Descendants("peticion").Where(p => p.Element("nombrehidrante").Value == "H" + r.N);
        // Only this test's concession falls in the month at the hydrant, with its 300 m3.
        Assert.Equal(new[] { "300" }, peticiones.Select(p => p.Element("consumo").Value));
        Assert.Contains("<IdUsuario>" + r.Usuario + "</IdUsuario>", Xml(R("ConcesionWeb.ExportarCuposWebXML", "agua", "01/02/2052", "28/02/2052", 6000)));
        // The last argument is written out as the quota, as the next assert shows: 6000 there, 0
        // here.
        Assert.Contains("<Idconcesion>" + c + "</Idconcesion>", Xml(R("Concesion.ExportarExtractoRiegoWebXML", "agua", "01/02/2052", "28/02/2052", 0)));
        Assert.Contains("<cupo>6000</cupo>", Xml(R("Concesion.ExportarExtractoRiegoWebXML", "agua", "01/02/2052", "28/02/2052", 6000)));
    }

    [Fact]
    public void J69_PeticionesDeTomaACador()
    {
        string toma = "TA" + r.N, hoy = DateTime.Today.ToString("dd/MM/yyyy");
        // The third argument becomes puerto_cador, as the assert below reads back.
        T("Cador.ActualizarPropiedades", 7, "127.0.0.1", 9000, "pw", 2, "10:45", 3, 1, 2, 3, 4, 5, false, "01/06/2025", "k", "u", "t", "c");
        Assert.Equal("9000", S("Cador.RecuperarPropiedades").Valor("puerto_cador"));
        // A deadline hour that is no time saves nothing, and says so.
        Assert.Equal("false", R("Cador.ActualizarPropiedades", 7, "127.0.0.1", 9001, "pw", 2, "25:00", 3, 1, 2, 3, 4, 5, false, "01/06/2025", "k", "u", "t", "c"));
        Assert.Equal("9000", S("Cador.RecuperarPropiedades").Valor("puerto_cador"));
        // The zone's deadline: two days ahead at 10:45 (three once 10:45 has passed today).
        Assert.Equal(DateTime.Today.AddDays(DateTime.Now.TimeOfDay >= new TimeSpan(10, 45, 0) ? 3 : 2).AddHours(10.75).ToString("yyyy-MM-ddTHH:mm"), R("Cador.GetLimitePeticionToma", toma).Substring(0, 16));

        int id = int.Parse(S("Cador.InsertPeticionToma", 500L, "20/01/2051", toma, "Agrícola", "Toma").Valor("Id"));
        // A second request for the same intake and date is refused with an "Existe" error item.
        Assert.Contains("Cador-InsertPeticionToma-Existe", S("Cador.InsertPeticionToma", 500L, "20/01/2051", toma, "Agrícola", "Toma").Valores("item"));
        // The third argument marks the request as renounced, and the answer reports it while the
        // amount becomes 650.
        Assert.Equal("true", S("Cador.UpdatePeticionToma", id, 650L, 1).Valor("Renunciada"));
        Assert.Contains(toma, S("Cador.GetPeticionesToma", "20/01/2051", "Agrícola").Valores("Toma"));
        Assert.Contains("650", S("Cador.GetListaPeticion", "19/01/2051", "21/01/2051", "", "").Valores("CantidadPedida"));
        Assert.Empty(S("Cador.GetListaPeticion", "19/01/2051", "19/01/2051", "", "").Valores("CantidadPedida")); // one day, with none
        // The events the CADOR client records in sucesos, listed by type and date, and by request.
        Db.Scalar("insert into sucesos (descripcion, fecha, hora, peticion_a_cador, tipo) values (@p0, '2051-01-19', '10:00', @p1, 3)", "Enviada " + r.N, id);
        Assert.Contains("Enviada " + r.N, S("Cador.GetListaSuceso", "3", "", "18/01/2051", "20/01/2051").Valores("Descripcion"));
        Assert.Contains("Enviada " + r.N, S("Cador.GetListaSuceso", "", id.ToString(), "", "").Valores("Descripcion"));

        // A concession's water (300 m3 from 08:00 to 14:00) is added to its intake's request for that day, and taken off again.
        int c = Concesion("10/02/2051", "10/02/2051", "", "08:00", "14:00");
        string pedida = "select cantidad_pedida from peticiones_a_cador where clave_pk = @p0 and fecha_se_quiere = '2051-02-10'";
        // Adds the concession's 300 m3 to the intake request for its day, which starts from zero
        // here.
        T("Cador.addPeticionTomaCador", c);
        Assert.Equal(300m, D(pedida, toma));
        T("Cador.substractPeticionTomaCador", c);
        Assert.Equal(0m, D(pedida, toma));
        // A concession for today is past the two-day deadline, so adding it fails.
        Assert.Equal("false", R("Cador.addPeticionTomaCador", Concesion(hoy, hoy))); // past the deadline

        // The send: ejecutar.bat runs the CADOR client (stand-in) on the request file of community 7.
        string zona = Path.Combine(Servidor.Raiz, "zona_comm");
        // Compiles the Java client into zona_comm/ador, where the generated batch file expects the
        // classes, and waits for javac to finish.
        Process.Start(new ProcessStartInfo("javac", "-d \"" + Path.Combine(zona, "ador") + "\" \"" + Path.Combine(Servidor.Raiz, "stubs/cador/com/soster/riegos/ador/Aplicacion.java") + "\"") { UseShellExecute = false }).WaitForExit();
        // The request file for community 7 holds one line: the intake, a date and 650.
        File.WriteAllText(Path.Combine(zona, "recursos7.rec"), toma + ";20/01/2051;650\n");
        T("Cador.initPeticionesTomasCADOR");
        // The batch file launches the client class with today's date.
        Assert.Contains("com.soster.riegos.ador.Aplicacion " + hoy, File.ReadAllText(Path.Combine(zona, "ejecutar.bat")));
        // The send reports each request line marked ENVIADA and then the count of sent requests.
        Assert.Equal(hoy + " " + toma + ";20/01/2051;650: ENVIADA\nPeticiones enviadas: 1\n", R("Cador.enviarPeticionesTomasCADOR"));
    }

    [Fact]
    public void J70_InformesDePeticiones()
    {
        string toma = "TA" + r.N;
        S("Cador.InsertPeticionToma", 700L, "15/03/2052", toma, "Agrícola", "Toma");
        // The report lists the intake request of 700 with the intake, its name and the use type.
        Assert.Contains(toma + "TomaAgrícola700", Pdf(R("InformePeticionLANVELIN.GenerarPdf", "15/03/2052")));
        Concesion("20/03/2052", "20/03/2052");
        System.Threading.Thread.Sleep(1100); // the file name is stamped to the second
        Assert.Contains("20/03/2052" + toma + "Toma" + r.N + "L" + r.N + "Agrícola300", Pdf(R("InformePeticionLANVELIN.GenerarPdfConLinea", "20/03/2052")));
        using (var xls = new ExcelPackage(new FileInfo(Tmp(R("InformePeticionLANVELIN.GenerarExcelGestorPeticiones", "01/03/2052", "31/03/2052", "", "")))))
        {
            var hoja = xls.Workbook.Worksheets[1];
            // Rows from 2 to the last used row, with the header row skipped. Column 2 holds the
            // intake and column 5 the quantity.
            Assert.Contains(Enumerable.Range(2, hoja.Dimension.End.Row - 1), f => hoja.Cells[f, 2].Text == toma && hoja.Cells[f, 5].Text == "700");
        }
        string maiz = Pdf(R("InformePeticionByLineaCultivo.GenerarPdfHorizontal", "L" + r.N, "Maíz"));
        Assert.Contains("L" + r.N + "CultivoMaíz", maiz);
        // The concession's row: user, request date, flows, dates, hours, the unit's hours and maximum flow, then the use's area.
        string fila = "AnaRiego" + r.N + "20/03/205286400100020/03/205220/03/20528:0020:00125";
        // The use's area closes the row: 2 hectares for the maize use, so the 1-hectare row must
        // not appear under maize.
        Assert.Contains(fila + "2", maiz);
        Assert.DoesNotContain(fila + "1", maiz);
        // The alfalfa report shows the same concession with the second use's 1 hectare.
        Assert.Contains(fila + "1", Pdf(R("InformePeticionByLineaCultivo.GenerarPdfHorizontal", "L" + r.N, "Alfalfa")));
    }
}
