/*
 * Integration tests that drive the irrigation network's remote managers, mostly by SOAP calls and
 * partly through client objects, then check the reply XML and the database rows left behind. Each
 * test builds its own fixtures, with an eight-character random suffix on every name, so tests
 * sharing one database don't meet and a fixture can be found again by name with IdDe. The builders
 * chain: Unidad gives the unit for Canal, Canal the line for Toma, Toma the intake for Hidrante,
 * and Parcela the parcel for Uso. The class sits in the "servidor" xUnit collection, so its tests
 * don't run in parallel with that collection's other tests.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using OfficeOpenXml;
using QUAVALIO;
using Xunit;
using static Salidas;
using static Remoto;

// Jobs 35-43: management units, the network of lines and its tree, secondary elements, hydrants,
// their parcels and uses, meter-reading routes, hydrant formulas and the network reports.
[Collection("servidor")]
public class RedTests
{

    /// <summary>
    /// Calls a public method by its name through reflection, for manager types that are only found
    /// at run time. GetMethod throws if the name has several overloads, and an exception inside the
    /// method reaches the test wrapped in a TargetInvocationException; a void method gives back
    /// null.
    /// </summary>
    static object C(object o, string metodo, params object[] args) { return o.GetType().GetMethod(metodo).Invoke(o, args); }
    /// <summary>
    /// The cast fails with an InvalidCastException on anything but an Error; each listed entry
    /// becomes its text, so codes such as "LineaToma-SaveLineaToma-2" can be checked with
    /// Assert.Contains.
    /// </summary>
    static string[] Codigos(object error) { return ((Error)error).GetLista().Cast<object>().Select(x => x.ToString()).ToArray(); }

    /// <summary>
    /// Each of these four binds Soap.Call to one manager, so a test passes only the method name and
    /// its arguments in the order that method takes them.
    /// </summary>
    static XElement Red(string metodo, params object[] a) { return Soap.Call("LineaHidraulicaManager", metodo, a); }
    static XElement Hid(string metodo, params object[] a) { return Soap.Call("PuntoHidranteManager", metodo, a); }
    static XElement Rec(string metodo, params object[] a) { return Soap.Call("RecorridoManager", metodo, a); }
    static XElement For(string metodo, params object[] a) { return Soap.Call("FormulaManager", metodo, a); }
    /// <summary>
    /// The "return" value is compared as text, so a reply without it, or with "True" instead of
    /// "true", fails the assert.
    /// </summary>
    static void Si(XElement respuesta) { Assert.Equal("true", respuesta.Valor("return")); }
    static void No(XElement respuesta) { Assert.Equal("false", respuesta.Valor("return")); }

    /// <summary>
    /// The first eight hex digits of a GUID formatted without hyphens, for example "3f2a9c01";
    /// added to every fixture name so that names from different runs and tests differ.
    /// </summary>
    static string Sufijo() { return Guid.NewGuid().ToString("N").Substring(0, 8); }
    /// <summary>
    /// Convert.ToInt32 accepts the long or int the database hands back for counts, ids and max(id).
    /// </summary>
    static int Id(string sql, params object[] args) { return Convert.ToInt32(Db.Scalar(sql, args)); }
    static long Cuenta(string tablaYFiltro, params object[] args) { return (long)Db.Scalar("select count(*) from " + tablaYFiltro, args); }
    /// <summary>
    /// max(id) picks the newest row when several share the name, for example when a test saves the
    /// same name twice.
    /// </summary>
    static int IdDe(string tabla, string nombre) { return Id("select max(id) from " + tabla + " where nombre = @p0", nombre); }
    /// <summary>
    /// Element and secondary-element types are looked up by their type text in the seeded reference
    /// tables, so each type is expected there once.
    /// </summary>
    static int Elemento(string tipo) { return Id("select id from elemento_red_hidraulica where tipo = @p0", tipo); }
    static int Secundario(string tipo) { return Id("select id from elemento_secundario where tipo = @p0", tipo); }
    /// <summary>
    /// Saves a new material under the given name with an empty second argument and returns the "Id"
    /// of the reply.
    /// </summary>
    static int Material(string nombre) { return int.Parse(Soap.Call("MaterialElementoRedManager", "SaveMaterialElementoRed", nombre, "").Valor("Id")); }

    // The objects of a reply whose element name starts so (each line, each route meter...), and their fields.
    static XElement[] Objetos(XElement cuerpo, string prefijo) { return cuerpo.Elements().Where(e => e.Name.LocalName.StartsWith(prefijo)).ToArray(); }
    /// <summary>
    /// Matches on the local name only, so namespaces in the reply don't matter; First throws if the
    /// field is missing.
    /// </summary>
    static string Campo(XElement o, string nombre) { return o.Elements().First(e => e.Name.LocalName == nombre).Value; }
    /// <summary>
    /// Keeps the order of the reply, so tests comparing these arrays directly rely on the server's
    /// order, and tests that don't sort both sides first.
    /// </summary>
    static string[] IdsLineas(XElement cuerpo) { return Objetos(cuerpo, "Linea").Select(o => Campo(o, "Id")).ToArray(); }

    /// <summary>
    /// Makes a water type of its own and reads its id back by name, since the reply of SaveTipoAgua
    /// is not read; then saves the unit with 120, start 08:00, 12 hours, 1 counter level and the
    /// lowest CHE zone. J35 checks that the end hour comes out as 20:00.
    /// </summary>
    static int Unidad(string nombre)
    {
        Soap.Call("TipoAguaManager", "SaveTipoAgua", "Agua " + nombre);
        int agua = IdDe("tipo_agua", "Agua " + nombre);
        var r = Soap.Call("UnidadGestionManager", "SaveUnidadGestion", nombre, "riego", 120.0, "08:00", 12, 1, agua, Id("select min(id) from zona_che"), "09:00");
        Assert.Equal(nombre, r.Valor("Nombre"));
        return int.Parse(r.Valor("Id"));
    }

    static int Canal(string nombre, int unidad)
    {
        // A canal in the given unit, with material 1 and length 100; Single throws unless the
        // reply holds exactly one element whose name starts with "Linea".
        var r = Red("SaveLineaCanal", "canal", Elemento("canal"), 1, unidad, 100.0, nombre, 1, 2, "canal", 3.0, 500.0, 2.0, 1.0, 1.0);
        return int.Parse(IdsLineas(r).Single());
    }

    static int Toma(string nombre, int linea)
    {
        // The telecontrol name is "T" plus the name (J38 reads it back as NombreTelecontrol) and
        // the calculation form is "Superficie"; J38 shows "A ojo" is refused there. The id comes
        // from IdSecundarioToma, not Id.
        var r = Soap.Call("SecundarioTomaManager", "SaveSecundarioToma", linea, 1, nombre, "T" + nombre, "toma", "Superficie", 10.0, 5.0, 20.0, false, false, true);
        return int.Parse(r.Valor("IdSecundarioToma"));
    }

    static XElement Hidrante(string nombre, int toma, string tipoLectura = "manual")
    {
        // Hands back the whole reply, so a test can read "Id" when the save succeeds or "item"
        // when it is refused; an intake of 0 gives a hydrant on no intake (J39), and "a ojo" as
        // reading type is refused.
        return Hid("SavePuntoHidrante", 20.0, true, "hidrante", toma, false, nombre, "H" + nombre, 10.0, 5.0, false, "riego", tipoLectura, "08:00", "20:00");
    }

    // A parcel of an owner of its own, in a province of its own (as jobs 4, 11 and 23 make them).
    static int Parcela(string s, string numero)
    {
        // Province code "50", then a municipality "001" under it, found again by name through
        // IdDe.
        Soap.Call("ProvinciaManager", "SaveProvincia", "Prov " + s, "50");
        string muni = Soap.Call("MunicipioManager", "SaveMunicipio", "Muni " + s, "001", IdDe("provincia", "Prov " + s).ToString()).Valor("Id");
        // The identity number is eight random digits plus one letter picked from the table by the
        // number mod 23; for n = 12345678, 12345678 mod 23 = 14, which picks 'Z', giving
        // "12345678Z".
        int n = new Random().Next(10000000, 99999999);
        string nif = n + "TRWAGMYFPDXBNJZSQVHLCKE"[n % 23].ToString();
        // The owner's name parts are those J43 looks for in the reports as "Gil<suffix> Sanz Ana".
        string usuario = Soap.Call("UsuarioManager", "SaveUsuario", "", "430001", "Ana", "Gil" + s, "Sanz", "Mayor 3", muni, nif, "50001", "", "", 0.0, 0.0, 0.0, "", "", false, false).Valor("Id");
        string paraje = Soap.Call("ParajeManager", "SaveParaje", "Paraje " + s).Valor("Id");
        // The parcel row goes straight into the table, polygon '7', subparcel 'a', 2.5 cadastral
        // and 2 irrigated, with the cadastre id "R" plus its number; "returning id" hands the new
        // id to Id.
        return Id("insert into parcela (id_municipio, id_paraje, id_usuario_propietario, poligono, parcela, subparcela, sup_catastral, sup_riego, sup_precario, precario, id_catastro) "
            + "values (@p0, @p1, @p2, '7', @p3, 'a', 2.5, 2, 0, false, 'R' || @p3) returning id", int.Parse(muni), int.Parse(paraje), int.Parse(usuario), numero);
    }

    // An active agricultural use of the parcel's owner, on no hydrant yet.
    static int Uso(int parcela)
    {
        // One statement with data-modifying CTEs: the use of type 'Agrícola' with the owner as
        // water, expenses and tenant user, its active row and its agricultural row of area 2 are
        // written together, and the use's id comes back.
        return Id("with u as (insert into uso (tipo, id_parcela, id_usuario_agua, id_usuario_gastos, id_usuario_arrendatario, fecha_alta) "
            + "select 'Agrícola', id, id_usuario_propietario, id_usuario_propietario, id_usuario_propietario, current_date from parcela where id = @p0 returning id), "
            + "a as (insert into uso_activo (id_uso) select id from u) insert into uso_agricola (id_uso, superficie) select id, 2 from u returning id_uso", parcela);
    }

    // Job 35: a management unit is saved, updated (its end hour follows start + hours) and listed,
    // with the canal/pipe lines it holds and the CHE zones it can belong to.
    [Fact]
    public void J35_UnidadesDeGestion()
    {
        string s = Sufijo();
        int ug = Unidad("Sector " + s);
        // 08:00 plus 12 hours gives the stored end hour 20:00:00, read as text from the time
        // column.
        Assert.Equal("20:00:00", Db.Scalar("select hora_fin::text from unidad_gestion where id = @p0", ug));
        int agua = Id("select id_tipo_agua from unidad_gestion where id = @p0", ug);
        // Start 07:30 with 10 hours must give 17:30:00, and the level count becomes 2.
        var r = Soap.Call("UnidadGestionManager", "UpdateUnidadGestion", ug, "Sector " + s + "b", "riego", 100.0, "07:30", 10, 2, agua, Id("select min(id) from zona_che"), "09:00");
        Assert.Equal("17:30:00", r.Valor("hora_fin"));
        Assert.Equal("2", r.Valor("NivelesContadores"));
        Assert.Contains("Sector " + s + "b", Soap.Call("UnidadGestionManager", "GetLista", "").Valores("Nombre"));
        Assert.NotEmpty(Soap.Call("ZonaCHEManager", "GetLista").Valores("Nombre"));

        // The intake line saved next sits in the same unit, but only the canal must come back from
        // GetLineasHidraulicas.
        int canal = Canal("Canal " + s, ug);
        Red("SaveLineaToma", "toma", Elemento("toma"), 1, ug, 0.0, "Toma " + s, 1, 1, "toma", "A" + s, "I" + s, "Toma del río");
        Assert.Equal(new[] { canal.ToString() }, IdsLineas(Soap.Call("UnidadGestionManager", "GetLineasHidraulicas", ug)));
    }

    [Fact]
    public void J35_UnaUnidadMalDadaDevuelveSuError()
    {
        // Valid water type and CHE zone, so each call below differs from an accepted one in a
        // single argument.
        int agua = Id("select min(id) from tipo_agua");
        int zona = Id("select min(id) from zona_che");
        // Only name, levels, water type and zone vary; the reply's "item" is the code of the first
        // refused setter.
        Func<string, int, int, int, string> error = (nombre, niveles, tipoAgua, zonaChe) =>
            Soap.Call("UnidadGestionManager", "SaveUnidadGestion", nombre, "riego", 10.0, "08:00", 8, niveles, tipoAgua, zonaChe, "09:00").Valor("item");
        // A 101-character name is refused.
        Assert.Equal("UnidadGestion-SetNombre-1", error(new string('x', 101), 1, agua, zona));
        // Three counter levels are refused, while 1 and 2 (J35) are taken.
        Assert.Equal("UnidadGestion-SetNivelesContadores-1", error("Sector", 3, agua, zona));
        // An id of -1 is refused for the water type here and for the zone on the next line.
        Assert.Equal("UnidadGestion-SetTipoAgua-1", error("Sector", 1, -1, zona));
        Assert.Equal("UnidadGestion-SetZonaCHE-1", error("Sector", 1, agua, -1));
    }

    // Job 36: a line of every kind through LineaHidraulicaManager, each with its own row and loaded
    // back as its kind; parents and children; updates reach the kind's own row.
    [Fact]
    public void J36_LineasDeCadaTipoYSusEnlaces()
    {
        string s = Sufijo();
        int ug = Unidad("Unidad " + s);
        int pvc = Material("PVC " + s);
        // A material deleted twice: the second time is refused and the unassigned material stays.
        int borrado = Material("Borrado " + s);
        Si(Soap.Call("MaterialElementoRedManager", "DeleteMaterialElementoRed", borrado));
        No(Soap.Call("MaterialElementoRedManager", "DeleteMaterialElementoRed", borrado));
        Assert.Equal(1L, Cuenta("material_elemento_red where nombre = '<Sin asignar>'"));
        int canal = Canal("Canal " + s, ug);
        // Each Save* reply must hold exactly one line, whose id is parsed.
        Func<XElement, int> id = r => int.Parse(IdsLineas(r).Single());
        // Every kind gets its own Save method and its own node x position (2 to 8), so GetPosXNodo
        // below tells which line was loaded.
        int alta = id(Red("SaveLineaAltaPresion", "a", Elemento("tuberiaalta"), pvc, ug, 50.0, "Alta " + s, 2, 2, "tuberia", 100.0, 400.0, 10.0));
        int baja = id(Red("SaveLineaBajaPresion", "b", Elemento("tuberiabaja"), pvc, ug, 50.0, "Baja " + s, 3, 2, "tuberia", 100.0, 200.0, 1.0));
        int toma = id(Red("SaveLineaToma", "t", Elemento("toma"), pvc, ug, 0.0, "Toma " + s, 4, 2, "toma", "A" + s, "I" + s, "Toma del río"));
        int bombeo = id(Red("SaveLineaBombeo", "b", Elemento("bombeo"), pvc, ug, 0.0, "Bombeo " + s, 5, 2, "bombeo", 50.0, true, 2, 300, 6.0));
        int embalse = id(Red("SaveLineaEmbalse", "e", Elemento("embalse"), pvc, ug, 0.0, "Embalse " + s, 6, 2, "embalse", 90000.0));
        int aforador = id(Red("SaveLineaAforador", "f", Elemento("aforador"), pvc, ug, 0.0, "Aforador " + s, 7, 2, "aforador", 10.0, "parshall"));
        int contador = id(Red("SaveLineaContador", "c", Elemento("contador"), pvc, ug, 0.0, "Contador " + s, 8, 2, "contador"));

        var lineas = new[] { canal + " canal Canal", alta + " alta AltaPresion", baja + " baja BajaPresion", toma + " toma Toma", bombeo + " bombeo Bombeo",
            embalse + " embalse Embalse", aforador + " aforador Aforador", contador + " contador Contador" };
        foreach (var l in lineas.Select(x => x.Split(' ')))
        {
            Assert.Equal(1L, Cuenta("linea_" + l[1] + " where id_linea = @p0", int.Parse(l[0])));
            Assert.Equal("Linea" + l[2], Objetos(Red("LoadLinea", int.Parse(l[0])), "Linea").Single().Name.LocalName);
        }
        Assert.Equal(pvc, Id("select id_material from linea_hidraulica where id = @p0", alta));

        // SetPadre takes the child first and the parent second, SetHijo the parent first; a
        // repeated link and a link of a line to itself are refused, leaving two rows under the
        // canal.
        Si(Red("SetPadre", alta, canal));
        Si(Red("SetHijo", canal, baja));
        No(Red("SetPadre", alta, canal));
        No(Red("SetPadre", alta, alta));
        Assert.Equal(2L, Cuenta("grafo_red where superior = @p0", canal));

        // The three updates change the gauge type, the pump group count and the reservoir
        // capacity.
        Red("UpdateLineaAforador", aforador, "f", Elemento("aforador"), pvc, ug, 0.0, "Aforador " + s, 7, 2, "aforador", 12.0, "venturi");
        Red("UpdateLineaBombeo", bombeo, "b", Elemento("bombeo"), pvc, ug, 0.0, "Bombeo " + s, 5, 2, "bombeo", 40.0, false, 3, 200, 5.0);
        Red("UpdateLineaEmbalse", embalse, "e", Elemento("embalse"), pvc, ug, 0.0, "Embalse " + s, 6, 2, "embalse", 80000.0);
        // string_agg joins every matching row, so a second row would show as "venturi,venturi" and
        // fail: the update replaced the kind's row instead of adding one.
        Assert.Equal("venturi", Db.Scalar("select string_agg(tipo, ',') from linea_aforador where id_linea = @p0", aforador));
        Assert.Equal("3", Db.Scalar("select string_agg(numero_grupos::text, ',') from linea_bombeo where id_linea = @p0", bombeo));
        Assert.Equal("80000", Db.Scalar("select string_agg(capacidad::text, ',') from linea_embalse where id_linea = @p0", embalse));
        // A .NET client gets the reservoir back with its id, capacity and line data.
        var e = (LineaEmbalse)W<LineaHidraulicaManager>().LoadLinea(embalse);
        // The fields are joined into one string so a single assert checks id, capacity, name,
        // description and node x together.
        Assert.Equal(embalse + " 80000 Embalse " + s + " e 6", e.GetId() + " " + e.GetCapacidad() + " " + e.GetNombre() + " " + e.GetDescripcion() + " " + e.GetPosXNodo());
        // And the intake line with its keys, denomination and line data.
        var t = (LineaToma)W<LineaHidraulicaManager>().LoadLinea(toma);
        Assert.Equal(toma + " A" + s + " I" + s + " Toma del río Toma " + s + " t 4", t.GetId() + " " + t.GetClaveTomaAgricola() + " " + t.GetClaveTomaIndustrial() + " " + t.GetDenominacion() + " " + t.GetNombre() + " " + t.GetDescripcion() + " " + t.GetPosXNodo());
        // A line updated as a plain hydraulic line keeps the network element it is given.
        Red("UpdateLineaHidraulica", contador, "c", Elemento("canal"), pvc, ug, 5, "Contador " + s, 8, 2, "contador");
        // Here the length goes as an int 5, where the typed updates below pass 5.0.
        Assert.Equal(Elemento("canal"), Id("select id_elemento_red from linea_hidraulica where id = @p0", contador));
        // A line with no intake row updated as an intake is refused and keeps its line row.
        Assert.Contains("LineaToma-SaveLineaToma-1", Red("UpdateLineaToma", contador, "c", Elemento("canal"), pvc, ug, 5.0, "Contador " + s, 8, 2, "contador", "A2" + s, "I2" + s, "Toma").Valores("item"));
        Assert.Equal(1L, Cuenta("linea_hidraulica where id = @p0", contador));
        // A stored intake line saved without its name is refused and keeps its line row.
        Assert.Contains("LineaToma-SaveLineaToma-2", Red("UpdateLineaToma", toma, "t", Elemento("toma"), pvc, ug, 0.0, "Toma " + s, 4, 2, "toma", "A" + s, "I" + s, "").Valores("item"));
        Assert.Equal(1L, Cuenta("linea_hidraulica where id = @p0", toma));
        // So are updates as a canal or a reservoir of a line with no row of that kind.
        Assert.Contains("LineaCanal-SaveLineaCanal-1", Red("UpdateLineaCanal", contador, "c", Elemento("canal"), pvc, ug, 5.0, "Contador " + s, 8, 2, "contador", 3.0, 500.0, 2.0, 1.0, 1.0).Valores("item"));
        Assert.Contains("LineaEmbalse-SaveLineaEmbalse-1", Red("UpdateLineaEmbalse", contador, "c", Elemento("canal"), pvc, ug, 5.0, "Contador " + s, 8, 2, "contador", 80000.0).Valores("item"));
        Assert.Equal(1L, Cuenta("linea_hidraulica where id = @p0", contador));
        // And a stored reservoir line saved without its name.
        Assert.Contains("LineaEmbalse-SaveLineaEmbalse-2", Red("UpdateLineaEmbalse", embalse, "e", Elemento("embalse"), pvc, ug, 0.0, "", 6, 2, "embalse", 80000.0).Valores("item"));
        Assert.Equal(1L, Cuenta("linea_hidraulica where id = @p0", embalse));
    }

    // Job 36 through the line element managers, client-activated: each keeps its line between
    // calls, Set* then Save*, then Load* in another one and a parent link.
    [Fact]
    public void J36_GestoresDeCadaElementoDeLinea()
    {
        string s = Sufijo();
        int ug = Unidad("Unidad " + s);
        int padre = Canal("Padre " + s, ug);
        // Each pair gives the manager class suffix, looked up as QUAVALIO.Linea<suffix>Manager,
        // and the line type that is also the linea_ table suffix.
        var tablas = new[] { "Aforador:aforador", "AltaPresion:alta", "BajaPresion:baja", "Bombeo:bombeo", "Canal:canal", "Contador:contador", "Embalse:embalse", "Toma:toma" };
        foreach (var t in tablas.Select(x => x.Split(':')))
        {
            // Assembly.GetType returns null for a name it doesn't find, which would make the next
            // line fail.
            Type tipo = typeof(LineaCanalManager).Assembly.GetType("QUAVALIO.Linea" + t[0] + "Manager");
            object m = A(tipo);
            string nombre = t[0] + " " + s;
            // The array is built before Assert.All runs, so all eight setters run in order even
            // when one returns false; each must return true.
            Assert.All(new[] { C(m, "SetNombre", nombre), C(m, "SetDescripcion", "d"), C(m, "SetTipoLinea", t[1]), C(m, "SetLongitud", 5), C(m, "SetPosXNodo", 1),
                C(m, "SetPosYNodo", 2), C(m, "SetMaterialElementoRed", 1), C(m, "SetUnidadGestion", ug) }, x => Assert.True((bool)x));
            // An intake needs both keys and a denomination before it is saved; the manager at the
            // end of the test shows the save refused without them.
            if (t[0] == "Toma") { C(m, "SetClaveTomaAgricola", "A" + s); C(m, "SetClaveTomaIndustrial", "I" + s); C(m, "SetDenominacion", "Toma"); }
            // The canal's base is set to 2.0, read back as "2" further down.
            if (t[0] == "Canal") Assert.True((bool)C(m, "SetBase", 2.0));
            Assert.True((bool)C(m, "SaveLinea" + t[0]), t[0]);
            // GetId hands back the id as a string.
            int id = int.Parse((string)C(m, "GetId"));
            Assert.Equal(1L, Cuenta("linea_" + t[1] + " where id_linea = @p0", id));
            Assert.True((bool)C(m, "SetPadre", padre));
            Assert.Single((Array)C(m, "GetPadres"));
            // A linked line can't be deleted, and keeps its own row.
            Assert.False((bool)C(m, "DeleteLinea" + t[0]), t[0]);
            Assert.Equal(1L, Cuenta("linea_" + t[1] + " where id_linea = @p0", id));

            // A second, fresh manager loads the line by id, so the name must come from the
            // database, not from the first instance.
            object otro = A(tipo);
            Assert.True((bool)C(otro, "LoadLinea" + t[0], id));
            Assert.Equal(nombre, C(otro, "GetNombre"));
        }
        // No keys, denomination, description or line type set; the save is refused with code 2 and
        // writes no line row under that name.
        var sinClaves = A<LineaTomaManager>();
        sinClaves.SetNombre("Sin claves " + s); sinClaves.SetPosXNodo(1); sinClaves.SetPosYNodo(1); sinClaves.SetMaterialElementoRed(1); sinClaves.SetUnidadGestion(ug);
        Assert.False(sinClaves.SaveLineaToma());
        Assert.Contains("LineaToma-SaveLineaToma-2", Codigos(sinClaves.GetError()));
        Assert.Equal(0L, Cuenta("linea_hidraulica where nombre = @p0", "Sin claves " + s));

        var canal = A<LineaCanalManager>();
        // The canal saved in the loop above, found by its name.
        Assert.True(canal.LoadLineaCanal(IdDe("linea_hidraulica", "Canal " + s)));
        Assert.Equal("2", canal.GetBase());
        // A base of 1000 is refused with code 2 and the error is read from the manager.
        Assert.False(canal.SetBase(1000));
        Assert.Contains("LineaCanal-SetBase-2", Codigos(canal.GetError()));
    }

    // Job 37: a root with two children, one with a child, and a line on its own: roots, children,
    // path to the root, unrelated lines, the network and its nodes (their ids and lines, a node's
    // children and parent); a linked line can't be deleted.
    [Fact]
    public void J37_ArbolDeLaRed()
    {
        string s = Sufijo();
        int ug = Unidad("Unidad " + s);
        // Five canals in one unit; the links below make raiz the parent of hijo1 and hijo2, and
        // hijo2 the parent of nieto, while suelta stays unlinked.
        int raiz = Canal("Raiz " + s, ug), hijo1 = Canal("Hijo1 " + s, ug), hijo2 = Canal("Hijo2 " + s, ug), nieto = Canal("Nieto " + s, ug), suelta = Canal("Suelta " + s, ug);
        Red("SetHijo", raiz, hijo1);
        Red("SetHijo", raiz, hijo2);
        Red("SetPadre", nieto, hijo2);

        var raices = IdsLineas(Red("GetRaices"));
        Assert.Contains(raiz.ToString(), raices);
        Assert.DoesNotContain(nieto.ToString(), raices);
        // Both sides are sorted, since the order of the children in the reply is not checked.
        Assert.Equal(new[] { hijo1, hijo2 }.Select(x => x.ToString()).OrderBy(x => x), IdsLineas(Red("GetHijos", raiz)).OrderBy(x => x));
        Assert.Equal(new[] { hijo2.ToString() }, IdsLineas(Red("GetPadres", nieto)));
        // The path runs upward from the line's parent to the root and leaves out the line itself.
        Assert.Equal(new[] { hijo2.ToString(), raiz.ToString() }, IdsLineas(Red("GetCaminoRaiz", nieto)));
        // Only lines with no link at all are listed; raiz has children, so it is left out.
        var sueltas = IdsLineas(Red("GetSinRelacionar"));
        Assert.Contains(suelta.ToString(), sueltas);
        Assert.DoesNotContain(raiz.ToString(), sueltas);

        var red = A<RedHidraulicaManager>();
        Assert.True(red.LoadRed());
        // LoadRed must give as many nodes as there are lines that are no one's child, counted with
        // the same rule in SQL right after.
        Assert.Equal(Id("select count(*) from linea_hidraulica where id not in (select inferior from grafo_red)"), red.GetNodos().Length);
        // A node's id is its line's id.
        Assert.Equal(raiz, red.GetNodos().Single(n => n.GetId() == raiz).GetLinea().GetId());

        var nodo = A<NodoLineaManager>();
        Assert.True(nodo.SetLinea(raiz));
        // The test calls LoadHijos after each SetLinea before reading GetHijos.
        nodo.LoadHijos();
        // GetId here is text, while the children's ids compare as nullable ints.
        Assert.Equal(raiz.ToString(), nodo.GetId());
        Assert.Equal(new int?[] { hijo1, hijo2 }, nodo.GetHijos().Select(n => n.GetId()).OrderBy(x => x));
        Assert.True(nodo.SetLinea(nieto));
        nodo.LoadHijos();
        Assert.Empty(nodo.GetHijos());
        Assert.Equal(hijo2, nodo.GetPadres().Single().GetLinea().GetId());
        // An unknown line id is refused.
        Assert.False(nodo.SetLinea(-1));

        // hijo2 has a parent and a child, so deleting it is refused; suelta has neither and its
        // row goes.
        No(Red("DeleteLinea", hijo2));
        Si(Red("DeleteLinea", suelta));
        Assert.Equal(0L, Cuenta("linea_hidraulica where id = @p0", suelta));
    }

    // Job 38: every kind of secondary element placed along a line takes the next position; moving
    // one shifts the others; edited, it keeps its place; each is loaded back as its kind; an
    // intake is deleted.
    [Fact]
    public void J38_SecundariosALoLargoDeUnaLinea()
    {
        string s = Sufijo();
        int linea = Canal("Canal " + s, Unidad("Unidad " + s));
        var tipos = new[] { "Arqueta", "Sifon", "Regulador", "Valvula", "Ventosa" };
        // Saves a secondary of the given kind on the line, with its type found by the lowercased
        // kind, 1 and description "d".
        Func<string, int, string, XElement> guardar = (t, l, nombre) => Soap.Call("SecundarioLineaManager", "SaveSecundario" + t, Secundario(t.ToLower()), l, 1, nombre, "d");
        foreach (var t in tipos) guardar(t, linea, t + " " + s);
        int toma = Toma("Toma " + s, linea);
        // The first word of each name, in orden_linea order; "Arqueta <suffix>" gives "Arqueta".
        Func<string> orden = () => (string)Db.Scalar("select string_agg(split_part(nombre, ' ', 1), ',' order by orden_linea) from secundario_linea where id_linea_hidraulica = @p0", linea);
        // Each save took the next position, the intake made last taking the sixth.
        Assert.Equal("Arqueta,Sifon,Regulador,Valvula,Ventosa,Toma", orden());

        int ventosa = IdDe("secundario_linea", "Ventosa " + s);
        // Positions count from 1: moving the fifth to 1 shifts the four before it down one, and
        // moving it to 6 puts it after the intake.
        Si(Soap.Call("SecundarioLineaManager", "CambiarPosiciones", ventosa, 1));
        Assert.Equal("Ventosa,Arqueta,Sifon,Regulador,Valvula,Toma", orden());
        Si(Soap.Call("SecundarioLineaManager", "CambiarPosiciones", ventosa, 6));
        Assert.Equal("Arqueta,Sifon,Regulador,Valvula,Toma,Ventosa", orden());
        // Editing one on the same line keeps its place.
        int sifon = IdDe("secundario_linea", "Sifon " + s);
        Assert.Equal("Otra", Soap.Call("SecundarioLineaManager", "UpdateSecundarioSifon", sifon, Secundario("sifon"), linea, 1, "Sifon " + s, "Otra").Valor("Descripcion"));
        Assert.Equal("Arqueta,Sifon,Regulador,Valvula,Toma,Ventosa", orden());
        Assert.Equal("Otra", Soap.Call("SecundarioTomaManager", "UpdateSecundarioToma", toma, linea, 1, "Toma " + s, "TToma " + s, "Otra", "Superficie", 10.0, 5.0, 20.0, false, false, true).Valor("Descripcion"));
        Assert.Equal("Arqueta,Sifon,Regulador,Valvula,Toma,Ventosa", orden());

        foreach (var t in tipos)
        {
            int id = IdDe("secundario_linea", t + " " + s);
            // Each kind also has one row in its own secundario_<kind> table, and LoadElemento
            // replies with a Secundario<Kind> element.
            Assert.Equal(1L, Cuenta("secundario_" + t.ToLower() + " where id_secundario_linea = @p0", id));
            Assert.Equal("Secundario" + t, Objetos(Soap.Call("SecundarioLineaManager", "LoadElemento", id), "Secundario").Single().Name.LocalName);
        }
        // The filter is raw SQL text with the intake id pasted in.
        var tomas = Soap.Call("SecundarioTomaManager", "GetLista", "id_secundario_linea = " + toma);
        Assert.Equal(new[] { toma.ToString() }, tomas.Valores("IdSecundarioToma"));
        Assert.Equal("TToma " + s, tomas.Valor("NombreTelecontrol"));
        Assert.Equal("SecundarioToma", Objetos(Soap.Call("SecundarioLineaManager", "LoadElemento", toma), "Secundario").Single().Name.LocalName);
        // Except leaves whichever of the seven types is missing from the list, so an empty result
        // means all are there.
        Assert.Empty(new[] { "arqueta", "sifon", "regulador", "valvula", "ventosa", "toma", "hidrante" }.Except(Soap.Call("ElementoSecundarioManager", "GetLista", "").Valores("Tipo")));

        // A second arqueta with the same name on the same line is refused with code 5.
        Assert.Contains("SecundarioLinea-SaveSecundarioLinea-5", guardar("Arqueta", linea, "Arqueta " + s).Valores("item"));
        // Line -1 is refused by SetLineaHidraulica.
        Assert.Contains("SecundarioLinea-SetLineaHidraulica-1", guardar("Sifon", -1, "Sifon").Valores("item"));
        // "A ojo" as calculation form is refused.
        Assert.Equal("SecundarioToma-SetFormaCalculo-1", Soap.Call("SecundarioTomaManager", "SaveSecundarioToma", linea, 1, "T2 " + s, "T", "d", "A ojo", 10.0, 5.0, 20.0, false, false, true).Valor("item"));

        // An intake without hydrants is deleted like the other kinds, its own row with it.
        Si(Soap.Call("SecundarioLineaManager", "DeleteElemento", toma));
        Assert.Equal(0L, Cuenta("secundario_linea where id = @p0", toma));
        Assert.Equal(0L, Cuenta("secundario_toma where id_secundario_linea = @p0", toma));
        // The remaining elements close the gap: Ventosa goes from sixth to fifth.
        Assert.Equal("Arqueta,Sifon,Regulador,Valvula,Ventosa", orden());
        // An intake can also be deleted through the intake manager, and is gone from its list.
        int otraToma = Toma("Otra " + s, linea);
        Si(Soap.Call("SecundarioTomaManager", "DeleteSecundarioToma", otraToma));
        Assert.Empty(Soap.Call("SecundarioTomaManager", "GetLista", "id_secundario_linea = " + otraToma).Valores("IdSecundarioToma"));
    }

    // Job 39: a hydrant on an intake serves two parcels, is updated (its intake too), moved to
    // another line and given another material; one parcel is detached. Hydrants placed on a route
    // take their order in it, are reordered and keep it when updated.
    [Fact]
    public void J39_HidrantesYSusParcelas()
    {
        string s = Sufijo();
        int ug = Unidad("Unidad " + s);
        int linea = Canal("Canal " + s, ug), otra = Canal("Otra " + s, ug);
        int toma = Toma("H " + s, linea);
        int h = int.Parse(Hidrante("H " + s, toma).Valor("Id"));
        // Different suffixes give each parcel its own province, municipality and owner.
        int p1 = Parcela(s, "1"), p2 = Parcela(s + "b", "2");
        // The link takes the parcel first, then the hydrant.
        Si(Hid("SaveRelHidranteParcela", p1, h));
        Si(Hid("SaveRelHidranteParcela", p2, h));
        Assert.Equal(2L, Cuenta("rel_hidrante_parcela where idpuntohidrante = @p0", h));
        // The hydrant reports the name of the line its intake is on.
        Assert.Equal("Canal " + s, Hid("LoadPuntoHidrante", h).Valor("NombreLineaHidraulica"));

        // The update also reaches the intake row: its name follows the hydrant's new name and its
        // flow limiter becomes true.
        var r = Hid("UpdatePuntoHidrante", h, 25.0, true, "d", true, "H2 " + s, "H" + s, 10.0, 5.0, false, "riego", "calculada", "07:00", "19:00");
        Assert.Equal("H2 " + s, r.Valor("Nombre"));
        Assert.Equal("H2 " + s, Db.Scalar("select nombre from secundario_linea where id = @p0", toma));
        Assert.Equal(true, Db.Scalar("select limitador_caudal from secundario_toma where id_secundario_linea = @p0", toma));
        // A hydrant with no intake (none chosen) is updated and handed back.
        int sinToma = int.Parse(Hidrante("Sin toma " + s, 0).Valor("Id"));
        Assert.Equal("S2 " + s, Hid("UpdatePuntoHidrante", sinToma, 25.0, true, "d", true, "S2 " + s, "S" + s, 10.0, 5.0, false, "riego", "manual", "07:00", "19:00").Valor("Nombre"));

        // After the move the hydrant's line is the other canal; GetIdLineaHidraulica takes the id
        // as text.
        Si(Hid("CambiarLineaHidrante", h, otra));
        Assert.Equal(otra.ToString(), Hid("GetIdLineaHidraulica", h.ToString()).Valor("return"));
        int pvc = Material("PVC " + s);
        Si(Hid("CambiarMaterialSecundarioHidrante", h, pvc));
        Assert.Equal(pvc.ToString(), Hid("GetIdMaterialSecundarioHidrante", h).Valor("return"));

        // With p2 detached, the only link left is to p1, so the single-row query returns it.
        Si(Hid("DeleteRelHidranteParcela", p2, h));
        Assert.Equal(p1, Id("select idparcela from rel_hidrante_parcela where idpuntohidrante = @p0", h));

        // A new hydrant named like the updated one, "H2 <suffix>", on the same intake is refused
        // with code 7.
        Assert.Equal("PuntoHidrante-SavePuntoHidrante-7", Hidrante("H2 " + s, toma).Valor("item"));
        // "a ojo" as reading type is refused with code 2.
        Assert.Equal("PuntoHidrante-SetTipoLectura-2", Hidrante("H3 " + s, toma, "a ojo").Valor("item"));

        string ruta = Rec("SaveRecorrido", "Ruta " + s).Valor("Id");
        // Three hydrants added through the intake manager on the new route, named R1 to R3.
        int[] ruteados = Enumerable.Range(1, 3).Select(i => int.Parse(Soap.Call("SecundarioTomaManager", "AddPuntoHidrante", toma, "", false, "d", false,
            "R" + i + " " + s, "", "", "", ruta, false, "hidrante", "manual").Valor("Id"))).ToArray();
        // Hydrant names' first words in route order, for example "R1,R2,R3".
        Func<string> orden = () => (string)Db.Scalar("select string_agg(split_part(nombre, ' ', 1), ',' order by orden_hidrante) from punto_hidrante where id_recorrido = @p0", int.Parse(ruta));
        Assert.Equal("R1,R2,R3", orden());
        // Moving R3 to position 1 shifts R1 and R2 down one; the update after it leaves the order
        // as it is.
        Si(Hid("CambiarPosiciones", ruteados[2], 1));
        Assert.Equal("R3,R1,R2", orden());
        Hid("UpdatePuntoHidrante", ruteados[0], 25.0, true, "d", true, "R1 " + s, "", 10.0, 5.0, false, "riego", "manual", "07:00", "19:00");
        Assert.Equal("R3,R1,R2", orden());
    }

    // Job 40: a use of a served parcel is attached to the hydrant (through the hydrant-parcel
    // link), leaves the list of uses without hydrant, and is taken off again.
    [Fact]
    public void J40_UsosDeLosHidrantes()
    {
        // Called first, as in the next test, where its reason is given.
        Db.EnlacesAparte();
        string s = Sufijo();
        int toma = Toma("H " + s, Canal("Canal " + s, Unidad("Unidad " + s)));
        int h = int.Parse(Hidrante("H " + s, toma).Valor("Id"));
        int parcela = Parcela(s, "1");
        // The parcel is linked to the hydrant before the use exists, so the new use is listed as
        // having no hydrant.
        Hid("SaveRelHidranteParcela", parcela, h);
        int uso = Uso(parcela);
        var m = W<PuntoHidranteManager>();
        // Rereads the list on every call; each row holds the use's id under "id".
        Func<bool> sinAsignar = () => m.GetUsosWithParcelasSinAsignar().Any(u => u["id"].ToString() == uso.ToString());
        Assert.True(sinAsignar());

        Si(Hid("AddUsoHidrante", uso, h));
        // The use stores the id of the hydrant-parcel link, not the hydrant's own id.
        Assert.Equal(Id("select idhidranteparcela from rel_hidrante_parcela where idpuntohidrante = @p0", h), Id("select id_punto_hidrante from uso where id = @p0", uso));
        Assert.Contains(uso.ToString(), Hid("GetUsosAgricolas", h).Valores("Id"));
        // Filas gives the reply's rows keyed by column, here "uso_id".
        Assert.Equal(new[] { uso.ToString() }, Filas(Hid("GetUsosByHidrante", h)).Select(f => f["uso_id"]));
        Assert.Single(Filas(Hid("GetLecturasUsosByPuntoHidrante", h)));
        Assert.False(sinAsignar());

        // Removing the use's hydrant leaves NULL in the column and lists the use as unassigned
        // again.
        Si(Hid("DeleteUsoHidrante", uso));
        Assert.Equal(DBNull.Value, Db.Scalar("select id_punto_hidrante from uso where id = @p0", uso));
        Assert.True(sinAsignar());
        // A hydrant id of -1 is refused.
        No(Hid("AddUsoHidrante", uso, -1));
    }

    // Job 40: a use attached straight to its hydrant (its parcel not linked to it): the users of a
    // unit's uses are those on that unit's lines only, and an estate's uses give their lines.
    [Fact]
    public void J40_UsuariosYLineasDeLosUsos()
    {
        // Hydrant-parcel link ids kept apart from hydrant ids (as ContadoresTests does): these uses hold
        // a hydrant id, and a link of another test with the same id would count them as its uses.
        Db.EnlacesAparte();
        string s = Sufijo();
        int ug = Unidad("Unidad " + s), otra = Unidad("Otra " + s);
        int linea = Canal("Canal " + s, ug);
        // h is on a line of the first unit, h2 on a line of the other.
        int h = int.Parse(Hidrante("H " + s, Toma("H " + s, linea)).Valor("Id"));
        int h2 = int.Parse(Hidrante("H2 " + s, Toma("H2 " + s, Canal("Canal2 " + s, otra))).Valor("Id"));
        int p = Parcela(s, "1"), p2 = Parcela(s + "b", "2");
        int uso = Uso(p);
        Si(Hid("AddUsoHidrante", uso, h));
        Si(Hid("AddUsoHidrante", Uso(p2), h2));
        // The "id" column of the users from the unit's lines, with 0 and "usuario_agua" as the
        // other arguments.
        Func<int, string[]> usuarios = unidad => Filas(Red("GetUsuariosByUGestionLineaHTipoUsuario", unidad, 0, "usuario_agua")).Select(f => f["id"]).ToArray();
        // Uso makes the parcel's owner its water user, so the owner is the user to look for.
        string propietario = Id("select id_usuario_propietario from parcela where id = @p0", p).ToString();
        string propietario2 = Id("select id_usuario_propietario from parcela where id = @p0", p2).ToString();
        Assert.Contains(propietario, usuarios(ug));
        Assert.DoesNotContain(propietario2, usuarios(ug));
        Assert.Contains(propietario2, usuarios(otra));

        // An estate holding the first use gives back the one line of that use's hydrant.
        int finca = int.Parse(Soap.Call("FincaManager", "SaveFinca", "Finca " + s).Valor("Id"));
        Si(Soap.Call("FincaManager", "AddUsoFinca", uso, finca));
        Assert.Equal(new[] { linea.ToString() }, IdsLineas(Red("GetListaByFinca", finca)));
    }

    // Job 41: a route orders its meters (hydrants); inserting at a position shifts the later ones,
    // removing closes the gap.
    [Fact]
    public void J41_RecorridosDeLectura()
    {
        string s = Sufijo();
        int toma = Toma("T " + s, Canal("Canal " + s, Unidad("Unidad " + s)));
        int[] h = Enumerable.Range(1, 3).Select(i => int.Parse(Hidrante("H" + i + " " + s, toma).Valor("Id"))).ToArray();
        int ruta = int.Parse(Rec("SaveRecorrido", "Ruta " + s).Valor("Id"));
        Assert.Contains("Ruta " + s, Rec("GetLista").Valores("Nombre"));
        // Inserted at positions 1, 2 and 1: the third goes first and pushes the other two down,
        // giving H3, H1, H2 with orders 1 to 3.
        foreach (var x in new[] { Tuple.Create(h[0], 1), Tuple.Create(h[1], 2), Tuple.Create(h[2], 1) })
            Si(Rec("AddContadorRecorrido", ruta, x.Item1, x.Item2));
        Func<XElement[]> lista = () => Objetos(Rec("GetListaContadoresRecorrido", ruta), "RecorridoContador");
        Assert.Equal(new[] { "H3", "H1", "H2" }, lista().Select(o => Campo(o, "NombreContador").Split(' ')[0]));
        Assert.Equal(new[] { "1", "2", "3" }, lista().Select(o => Campo(o, "Orden")));

        var primero = lista()[0];
        // Removal takes the route-meter row's own id, the route and the position; the later ones
        // move up one.
        Si(Rec("RemoveContadorRecorrido", int.Parse(Campo(primero, "Id")), ruta, 1));
        Assert.Equal(new[] { "H1:1", "H2:2" }, lista().Select(o => Campo(o, "NombreContador").Split(' ')[0] + ":" + Campo(o, "Orden")));

        // Position 0 is refused.
        No(Rec("AddContadorRecorrido", ruta, h[2], 0));
        // A route with an empty name is refused with code 4.
        Assert.Equal("Recorrido-SaveRecorrido-4", Rec("SaveRecorrido", "").Valor("item"));
    }

    // Job 42: a hydrant's formula (signal * constant) from the client's JSON, read back as text;
    // saving another replaces it (its link and terms too).
    [Fact]
    public void J42_FormulaDeUnHidrante()
    {
        string s = Sufijo();
        int h = int.Parse(Hidrante("H " + s, Toma("T " + s, Canal("Canal " + s, Unidad("Unidad " + s)))).Valor("Id"));
        // Maps each term type's name to its id, as the JSON below needs.
        var tipos = Objetos(Soap.Call("TipoDatoFormulaManager", "GetLista", ""), "TipoDatoFormula").ToDictionary(o => Campo(o, "Tipo"), o => Campo(o, "Id"));
        Assert.Equal(new[] { "CONSTANTE", "OPERACIÓN", "SEÑAL", "VARIABLE" }, tipos.Keys.OrderBy(k => k));
        // Three terms: a signal with variable 7, the operation whose symbol is '*', and the given
        // constant; the JSON is built by hand, so a description with a quote would break it.
        Func<string, int, string> json = (descripcion, constante) => "{\"descripcion\":\"" + descripcion + "\",\"definicionFormula\":["
            + "{\"tipo\":\"SEÑAL\",\"idtipo\":" + tipos["SEÑAL"] + ",\"constante\":\"0\",\"variable\":7,\"idoperacion\":0},"
            + "{\"tipo\":\"OPERACIÓN\",\"idtipo\":" + tipos["OPERACIÓN"] + ",\"constante\":\"0\",\"variable\":0,\"idoperacion\":" + Id("select id from operacion where operacion = '*'") + "},"
            + "{\"tipo\":\"CONSTANTE\",\"idtipo\":" + tipos["CONSTANTE"] + ",\"constante\":\"" + constante + "\",\"variable\":0,\"idoperacion\":0}]}";

        Si(For("SaveFormulaHidrante", h, json("Nivel " + s, 2)));
        var f = For("LoadFormulaByHidrante", h);
        // The signal term reads back as NIVEL, so the stored formula is "NIVEL*2", and the
        // hydrant's name is given with it.
        Assert.Equal("NIVEL*2", f.Valor("FormulaDescripcion"));
        Assert.Equal("H " + s, f.Valor("Hidrante"));
        var conFormula = Objetos(For("GetHidrantesWithFormula"), "Formula").Single(o => Campo(o, "IdHidrante") == h.ToString());
        Assert.Equal("Nivel " + s, Campo(conFormula, "Descripcion"));

        // The new formula replaces the old one: the old description is gone, the hydrant is listed
        // once, and no definition row is left without its formula.
        Si(For("SaveFormulaHidrante", h, json("Otra " + s, 3)));
        Assert.Equal("NIVEL*3", For("LoadFormulaByHidrante", h).Valor("FormulaDescripcion"));
        Assert.Equal(0L, Cuenta("formula where descripcion = @p0", "Nivel " + s));
        Assert.Single(Objetos(For("GetHidrantesWithFormula"), "Formula"), o => Campo(o, "IdHidrante") == h.ToString());
        Assert.Equal(0L, Cuenta("definicion_formula where id_formula not in (select id from formula)"));
        // A formula with an empty description is refused.
        No(For("SaveFormulaHidrante", h, json("", 4)));
    }

    // Job 43: the three network reports show the unit, line, hydrant, owner and parcel served, the
    // parcel no hydrant serves, and a hydrant serving a parcel with no use of it.
    [Fact]
    public void J43_InformesDeLaRed()
    {
        string s = Sufijo();
        int toma = Toma("T " + s, Canal("Canal " + s, Unidad("Unidad " + s)));
        int h = int.Parse(Hidrante("H " + s, toma).Valor("Id"));
        int servida = Parcela(s, "1");
        // A second parcel, with its own province "Prov <suffix>h", linked to no hydrant.
        Parcela(s + "h", "2");
        Hid("SaveRelHidranteParcela", servida, h);
        Hid("AddUsoHidrante", Uso(servida), h);
        // A second hydrant linked to the served parcel but with no use attached.
        int sinUso = int.Parse(Hidrante("S " + s, toma).Valor("Id"));
        Hid("SaveRelHidranteParcela", servida, sinUso);

        string pdf = Soap.Call("InformesRedHidraulicaManager", "UnidadLineaPropietarioParcelasPdf", false, "").Valor("return");
        string texto = TextoPdf(pdf);
        Assert.Contains("Unidad: Unidad " + s, texto);
        Assert.Contains("Línea Hidraulica: Canal " + s, texto);
        Assert.Contains("Propietario: Gil" + s + " Sanz Ana", texto);

        // The reply's "return" value goes through Tmp to give the file EPPlus opens.
        string xls = Soap.Call("InformesRedHidraulicaManager", "UnidadLineaHidranteXls", false, "usuario_agua", "uso").Valor("return");
        using (var libro = new ExcelPackage(new FileInfo(Tmp(xls))))
        {
            var hoja = libro.Workbook.Worksheets[1];
            // The rows from 2 on are searched for the hydrant's name in column 3; with End.Row at
            // 10, Range yields rows 2 to 11, and First throws if no row matches.
            int fila = Enumerable.Range(2, hoja.Dimension.End.Row).First(f => hoja.Cells[f, 3].Text == "H " + s);
            // Columns 1, 2, 5 and 15 hold the unit, the line, the owner and the use type.
            Assert.Equal(new[] { "Unidad " + s, "Canal " + s, "Gil" + s + " Sanz Ana", "Agrícola" }, new[] { 1, 2, 5, 15 }.Select(c => hoja.Cells[fila, c].Text));
            // Column 4 holds the number 20000 as a double, not as text.
            Assert.Equal(20000.0, hoja.Cells[fila, 4].Value);
        }
        string huerfanos = Soap.Call("InformesRedHidraulicaManager", "ExcelHidrantesUsosParcelasHuerfanosXls").Valor("return");
        using (var libro = new ExcelPackage(new FileInfo(Tmp(huerfanos))))
        {
            // Every cell's text of the named sheet, so a value can be found wherever it is.
            Func<string, string[]> hoja = nombre => libro.Workbook.Worksheets[nombre].Cells.Select(c => c.Text).ToArray();
            var textos = hoja("Parcelas Sin Hidrante");
            // Only the unlinked parcel's province is listed; the served one's is not.
            Assert.Contains("Prov " + s + "h", textos);
            Assert.DoesNotContain("Prov " + s, textos);
            // S, which serves a parcel with no use, is listed as a hydrant without use, and H,
            // which has one, is not.
            Assert.Contains("S " + s, hoja("Hidrantes Sin Uso"));
            Assert.DoesNotContain("H " + s, hoja("Hidrantes Sin Uso"));
            // S has a parcel, so it is not among the hydrants without parcel.
            Assert.DoesNotContain("S " + s, hoja("Hidrantes Sin Parcela"));
        }
    }
}
