using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Remoting.Messaging;
using System.Xml.Linq;
using Npgsql;
using Xunit;

// Jobs 1-10 (JOBS.md A, set-up and administration), called as the clients call them.
[Collection("servidor")]
public class AdminTests
{
    static string Unico(string prefijo) { return prefijo + Guid.NewGuid().ToString("N").Substring(0, 8); }

    // A query on another database of the server ("bases", the historic one, a copy).
    static object En(string bd, string sql, params object[] valores)
    {
        using (var c = new NpgsqlConnection("Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Database=" + bd))
        {
            c.Open();
            var cmd = new NpgsqlCommand(sql, c);
            for (int i = 0; i < valores.Length; i++) cmd.Parameters.AddWithValue("p" + i, valores[i]);
            return cmd.ExecuteScalar();
        }
    }

    // A row inserted in the database of conf.xml; its id.
    static int Fila(string sql, params object[] valores) { return Convert.ToInt32(Db.Scalar(sql + " returning id", valores)); }

    static string[] Codigos(XElement r) { return r.Valores("item"); }

    // A .NET remoting client, as the program's clients are: each call carries the client's
    // "ClientID" in the logical call context.
    static Assembly quavalio;
    static object Remoto(string cliente, string manager, string metodo, params object[] args)
    {
        if (quavalio == null)
        {
            if (ChannelServices.GetChannel("http client") == null) ChannelServices.RegisterChannel(new HttpClientChannel(), false);
            quavalio = Assembly.LoadFrom(Path.Combine(Servidor.Raiz, "bin", "QUAVALIO.dll"));
        }
        Type t = quavalio.GetType("QUAVALIO." + manager);
        object proxy = Activator.GetObject(t, "http://127.0.0.1:" + Servidor.Puerto + "/" + manager + ".soap");
        CallContext.LogicalSetData("ClientID", cliente);
        try { return t.GetMethods().First(m => m.Name == metodo && m.GetParameters().Length == args.Length).Invoke(proxy, args); }
        finally { CallContext.FreeNamedDataSlot("ClientID"); }
    }

    // A community in "bases" with one database registered for it (jobs 1, 3).
    static int ComunidadEnBases(string nombre, string nombreBd)
    {
        int id = Convert.ToInt32(En("bases", "insert into comunidad(nombre) values (@p0) returning id", nombre));
        Assert.Equal("true", Soap.Call("BaseManager", "InsertarNombreBDHistorica", nombreBd, id, "Ejercicio de prueba", 2024).Valor("return"));
        return id;
    }

    // A municipality of a new province, as the community's record and parcels need (job 4).
    static string Municipio()
    {
        string provincia = Unico("Prov ");
        Soap.Call("ProvinciaManager", "SaveProvincia", provincia, "50");
        string id = Convert.ToString(Db.Scalar("select id from provincia where nombre = @p0", provincia));
        return Soap.Call("MunicipioManager", "SaveMunicipio", Unico("Mun "), "095", id).Valor("Id");
    }

    // Job 1: each client chooses its community's database; its calls then run there, other
    // clients stay on theirs; the lists of databases and communities come from "bases".
    [Fact]
    public void J1_CadaClienteTrabajaEnLaBaseQueElige()
    {
        string comunidad = Unico("CR Uno "), bd = Unico("tmp_admin_");
        int idComunidad = ComunidadEnBases(comunidad, bd);
        Assert.Contains(bd, Soap.Call("BaseManager", "GetLista").Valores("Nombrebd"));
        Assert.Contains(bd, Soap.Call("BaseManager", "GetListaByIdComunidad", idComunidad.ToString()).Valores("Nombrebd"));
        Assert.Contains(comunidad, Soap.Call("BaseComunidadManager", "GetComunidadesDesplegables").Valores("nombre"));

        // The community's database: only a paraje table with a row of its own.
        Db.Scalar("create database " + bd);
        try
        {
            En(bd, "create table paraje(id serial primary key, nombre text); insert into paraje(nombre) values ('Solo en " + bd + "')");
            string a = Unico("cliente-a-"), b = Unico("cliente-b-"), c = Unico("cliente-c-");
            Remoto(a, "BasesManager", "SetBaseDeDatos", bd);
            Remoto(c, "BaseManager", "SetBaseDeDatos", bd);
            Assert.Equal(bd, Remoto(a, "BaseManager", "GetBaseDeDatosActiva"));
            Assert.Equal(bd, Remoto(c, "BaseManager", "GetBaseDeDatosActiva"));
            Assert.Equal(Servidor.BaseDatos, Remoto(b, "BaseManager", "GetBaseDeDatosActiva"));
            Assert.Equal("Paraje", Remoto(a, "ParajeManager", "LoadParajeByNombre", "Solo en " + bd).GetType().Name);
            Assert.Equal("Error", Remoto(b, "ParajeManager", "LoadParajeByNombre", "Solo en " + bd).GetType().Name);
            Remoto(a, "BasesManager", "SetBaseDeDatos", Servidor.BaseDatos);
            Remoto(c, "BasesManager", "SetBaseDeDatos", Servidor.BaseDatos);
        }
        finally { Db.Scalar("drop database if exists " + bd + " with (force)"); }
    }

    // Job 2: the community's record is saved, updated, loaded, and its weather station read;
    // a community without a CADOR key (as the seeded one) is updated without one.
    [Fact]
    public void J2_FichaDeLaComunidad()
    {
        string estacion = Fila("insert into estacion(codigo, nombre) values ('9001', 'Estacion')").ToString();
        string municipio = Municipio();
        string nombre = Unico("CR Bardenas ");
        // The database keeps one community, its own: the one saved here goes again at the end.
        try
        {
            var r = Soap.Call("ComunidadManager", "SaveComunidad", "", "50600", "Calle Mayor 1", municipio, "G50000009", nombre, "976000000", estacion,
                "cr@example.org", "127.0.0.1", "clave", "cr", 2525);
            int id = int.Parse(r.Valor("Id"));
            Assert.Equal(nombre, Db.Scalar("select nombre from comunidad where id = @p0", id));
            Assert.Equal(estacion, r.Valor("Ref_Estacion"));

            r = Soap.Call("ComunidadManager", "UpdateComunidad", id, "", "50610", "Plaza 2", municipio, "G50000009", nombre, "976111111", estacion,
                "otra@example.org", "127.0.0.1", "clave", "cr", 587);
            Assert.Equal("Plaza 2", r.Valor("Domicilio"));
            // An update with a phone number the record refuses is not written, not even in part.
            r = Soap.Call("ComunidadManager", "UpdateComunidad", id, "", "50610", "Plaza 3", municipio, "G50000009", nombre, "12", estacion,
                "otra@example.org", "127.0.0.1", "clave", "cr", 587);
            Assert.Equal(new[] { "Comunidad-SetTelefono-1" }, Codigos(r));
            Assert.Equal("Plaza 2 976111111", Db.Scalar("select domicilio || ' ' || telefono from comunidad where id = @p0", id));
            // A .NET client gets the record back with its fields.
            var c = (QUAVALIO.Comunidad)global::Remoto.W<QUAVALIO.ComunidadManager>().LoadComunidadById(id);
            Assert.Equal(id + " " + nombre + " Plaza 2 976111111 G50000009 otra@example.org 587", c.GetId() + " " + c.GetNombre() + " " + c.GetDomicilio() + " " + c.GetTelefono() + " " + c.GetNif() + " " + c.GetEmail() + " " + c.GetPuertoSmtp());
            var cargada = Soap.Call("ComunidadManager", "LoadComunidadById", id);
            Assert.Equal(new[] { "50610", "otra@example.org", "587" }, new[] { cargada.Valor("CodigoPostal"), cargada.Valor("Email"), cargada.Valor("PuertoSmtp") });
            Assert.Equal(id.ToString(), Soap.Call("ComunidadManager", "LoadComunidadByNombre", nombre).Valor("Id"));
            // LoadComunidad and GetEstacionByComunidad read the table's first row (no station: 0).
            Assert.Equal(Convert.ToString(Db.Scalar("select id from comunidad limit 1")), Soap.Call("ComunidadManager", "LoadComunidad").Valor("Id"));
            Assert.Equal(Convert.ToString(Db.Scalar("select coalesce(id_estacion, 0) from comunidad limit 1")), Soap.Call("ComunidadManager", "GetEstacionByComunidad").Valor("return"));
        }
        finally { Db.Scalar("delete from comunidad where nombre = @p0", nombre); }
    }

    // The community's record checks the NIF and refuses a second community with the same name.
    [Fact]
    public void J2_NifNoValidoYNombreRepetido()
    {
        string estacion = Fila("insert into estacion(codigo, nombre) values ('9002', 'Estacion')").ToString();
        string municipio = Municipio();
        string nombre = Unico("CR Repetida ");
        Func<string, XElement> guardar = nif => Soap.Call("ComunidadManager", "SaveComunidad", "", "50600", "Calle", municipio, nif, nombre, "", estacion, "", "", "", "", 587);
        try
        {
            Assert.Equal(new[] { "Comunidad-SetNif-1" }, Codigos(guardar("G50000000")));
            Assert.NotNull(guardar("G50000009").Valor("Id"));
            Assert.Contains("Comunidad-SaveComunidad-1", Codigos(guardar("G50000009")));
        }
        finally { Db.Scalar("delete from comunidad where nombre = @p0", nombre); }
    }

    // Job 3: a fiscal year goes to the historic database, and its database is registered in
    // "bases" once.
    [Fact]
    public void J3_EjercicioYBaseHistorica()
    {
        string ejercicio = Unico("Ejercicio ");
        var r = Soap.Call("EjercicioManager", "SaveEjercicio", ejercicio);
        Assert.Equal(ejercicio, En("ador2historico", "select nombre from ejercicios where id = @p0", int.Parse(r.Valor("Id"))));
        Assert.Contains(ejercicio, Soap.Call("EjercicioManager", "GetLista", "").Valores("Nombre"));
        Assert.Equal(new[] { ejercicio }, Soap.Call("EjercicioManager", "GetLista", "nombre = '" + ejercicio + "'").Valores("Nombre"));
        Assert.Contains("Facturacion-SetNombre-1", Codigos(Soap.Call("EjercicioManager", "SaveEjercicio", new string('x', 101))));

        string bd = Unico("ador2_hist_");
        Assert.Equal("false", Soap.Call("BaseManager", "ExisteBase", bd).Valor("return"));
        int idComunidad = ComunidadEnBases(Unico("CR Tres "), bd);
        Assert.Equal("true", Soap.Call("BaseManager", "ExisteBase", bd).Valor("return"));
        Assert.Equal("2024", Convert.ToString(En("bases", "select ejercicio from bases_comunidad where nombrebd = @p0", bd)));
        Assert.Equal("false", Soap.Call("BaseManager", "InsertarNombreBDHistorica", bd, idComunidad, "Otra vez", 2025).Valor("return"));
    }

    // Job 4: provinces, municipalities, places, cadastral sectors and soils: save, update, load, list.
    [Fact]
    public void J4_ProvinciasMunicipiosParajesSectoresSuelos()
    {
        string provincia = Unico("Prov "), municipio = Unico("Mun "), paraje = Unico("Paraje "), sector = Unico("Sector "), suelo = Unico("Suelo ");
        Soap.Call("ProvinciaManager", "SaveProvincia", provincia, "50");
        int idProvincia = Convert.ToInt32(Db.Scalar("select id from provincia where nombre = @p0", provincia));
        Assert.Equal("22", Soap.Call("ProvinciaManager", "UpdateProvincia", idProvincia, provincia, "22").Valor("CodigoCatastral"));
        Assert.Equal("22", Soap.Call("ProvinciaManager", "LoadProvinciaByNombre", provincia).Valor("CodigoCatastral"));
        Assert.Contains(provincia, Soap.Call("ProvinciaManager", "GetLista").Valores("Nombre"));

        string idMunicipio = Soap.Call("MunicipioManager", "SaveMunicipio", municipio, "095", idProvincia.ToString()).Valor("Id");
        Assert.Equal("096", Soap.Call("MunicipioManager", "UpdateMunicipio", int.Parse(idMunicipio), municipio, "096", idProvincia.ToString()).Valor("CodigoCatrastal"));
        Assert.Equal(idProvincia.ToString(), Soap.Call("MunicipioManager", "LoadMunicipioById", int.Parse(idMunicipio)).Valor("Provincia"));
        Assert.Contains(municipio, Soap.Call("MunicipioManager", "GetMunicipios").Valores("Nombre"));

        int idParaje = int.Parse(Soap.Call("ParajeManager", "SaveParaje", paraje).Valor("Id"));
        Soap.Call("ParajeManager", "UpdateParaje", idParaje, paraje + " Alto");
        Assert.Equal(paraje + " Alto", Soap.Call("ParajeManager", "LoadParajeById", idParaje).Valor("Nombre"));

        int idSector = int.Parse(Soap.Call("SectorManager", "SaveSector", sector).Valor("Id"));
        Soap.Call("SectorManager", "UpdateSector", idSector, sector + " Norte");
        Assert.Equal(sector + " Norte", Soap.Call("SectorManager", "LoadSectorById", idSector).Valor("Nombre"));
        Assert.Equal(idSector.ToString(), Soap.Call("SectorManager", "LoadSectorByNombre", sector + " Norte").Valor("Id"));
        Assert.Contains(sector + " Norte", Soap.Call("SectorManager", "GetSectores").Valores("Nombre"));

        int idSuelo = int.Parse(Soap.Call("SueloManager", "SaveSuelo", "1", "20", suelo, "10", "100", "1", "2", "5", 0.5).Valor("Id"));
        Soap.Call("SueloManager", "UpdateSuelo", idSuelo, "1", "25", suelo, "10", "100", "1", "2", "5", 0.75);
        Assert.Equal(new object[] { "25", 0.75m }, new[] { Db.Scalar("select capacidad from suelo where id = @p0", idSuelo), Db.Scalar("select crad from suelo where id = @p0", idSuelo) });
        Assert.Equal(suelo, Soap.Call("SueloManager", "LoadSueloById", idSuelo).Valor("Nombre"));
        Assert.Equal(idSuelo.ToString(), Soap.Call("SueloManager", "LoadSueloByNombre", suelo).Valor("Id"));
        Assert.Contains(suelo, Soap.Call("SueloManager", "GetLista", "").Valores("Nombre"));
    }

    // A province needs a name and a cadastral code within the sizes of Provincia_conf.xml.
    [Fact]
    public void J4_ProvinciaSinNombreOCodigoLargo()
    {
        Assert.Contains("Provincia-SaveProvincia-4", Codigos(Soap.Call("ProvinciaManager", "SaveProvincia", "", "50")));
        var r = Codigos(Soap.Call("ProvinciaManager", "SaveProvincia", Unico("Prov "), new string('9', 50)));
        Assert.Equal(new[] { "Provincia-SetCodCatastral-1", "Provincia-SaveProvincia-4" }, r);
    }

    // Job 5: water types and their prices; a second price for the same type and use replaces the first.
    [Fact]
    public void J5_TiposYPreciosDeAgua()
    {
        string tipo = Unico("Agua ");
        Assert.Equal(tipo, Soap.Call("TipoAguaManager", "SaveTipoAgua", tipo).Valor("Nombre"));
        int idTipo = Convert.ToInt32(Db.Scalar("select id from tipo_agua where nombre = @p0", tipo));
        Assert.Contains(tipo, Soap.Call("TipoAguaManager", "GetLista", "").Valores("Nombre"));
        // Prices through a .NET client, whose SOAP arguments carry xsd:double.
        Remoto("admin", "PrecioAguaManager", "SavePrecioAgua", idTipo, 0.12, "Riego");
        Remoto("admin", "PrecioAguaManager", "SavePrecioAgua", idTipo, 0.15, "Riego");
        Remoto("admin", "PrecioAguaManager", "SavePrecioAgua", idTipo, 0.3, "Urbano");
        Assert.Equal(2L, Db.Scalar("select count(*) from precio_agua where id_tipo_agua = @p0", idTipo));
        int idPrecio = Convert.ToInt32(Db.Scalar("select id from precio_agua where id_tipo_agua = @p0 and tipo_uso = 'Riego'", idTipo));
        Assert.Equal(0.15m, Db.Scalar("select precio from precio_agua where id = @p0", idPrecio));
        Remoto("admin", "PrecioAguaManager", "UpdatePrecioAgua", idPrecio, 0.2, idTipo);
        Assert.Equal(new[] { "Riego", "Urbano" }, Soap.Call("TipoAguaManager", "GetPreciosAgua", idTipo).Valores("tipoUso"));
        Assert.Contains(0.2, Soap.Call("PrecioAguaManager", "GetLista", "id_tipo_agua = " + idTipo).Valores("precio").Select(p => double.Parse(p, System.Globalization.CultureInfo.InvariantCulture)));
        // A use given by its letter code is stored by name; saved again it stays one row.
        Remoto("admin", "PrecioAguaManager", "SavePrecioAgua", idTipo, 0.1, "A");
        Remoto("admin", "PrecioAguaManager", "SavePrecioAgua", idTipo, 0.11, "A");
        Assert.Equal(1L, Db.Scalar("select count(*) from precio_agua where id_tipo_agua = @p0 and tipo_uso = 'Agrícola'", idTipo));
        Assert.Equal(0.11m, Db.Scalar("select precio from precio_agua where id_tipo_agua = @p0 and tipo_uso = 'Agrícola'", idTipo));
        Assert.Contains("PrecioAgua-SetTipoAgua-1", Codigos(Soap.Call("PrecioAguaManager", "SavePrecioAgua", -1, 1, "Riego")));
    }

    // Job 6: settings and labels from Ejecutable/*.xml; a missing one reads "-" or "null".
    [Fact]
    public void J6_AjustesYEtiquetas()
    {
        Assert.Equal("Factura de la Comunidad de Regantes", Soap.Call("UtilidadesManager", "GetCadenaXml", "TextoEmailFacturas.xml", "es", "Asunto").Valor("return"));
        Assert.Equal("255", Soap.Call("UtilidadesManager", "GetVariableXml", "Comunidad_conf.xml", "Nombre", "tamanyo").Valor("return"));
        Assert.Equal("-", Soap.Call("UtilidadesManager", "GetCadenaXml", "TextoEmailFacturas.xml", "es", "NoHay").Valor("return"));
        Assert.Equal("null", Soap.Call("UtilidadesManager", "GetVariableXml", "NoHay_conf.xml", "Nombre", "tamanyo").Valor("return"));
    }

    // Job 7: backup of the whole server through copiasegbd.bat (pg_dumpall), zipped.
    [Fact]
    public void J7_CopiaDeSeguridad()
    {
        string marca = Unico("Paraje copia ");
        Soap.Call("ParajeManager", "SaveParaje", marca);
        string carpeta = Path.Combine(Servidor.Raiz, "copias_seguridad");
        DateTime antes = DateTime.Now.AddSeconds(-1);
        Assert.Equal("true", Soap.Call("UtilidadesManager", "CopiaSeguridad").Valor("return"));
        string zip = Directory.GetFiles(carpeta, "dumpBaseDeDatos_*.zip").Single(f => File.GetLastWriteTime(f) >= antes);
        string sql = Path.ChangeExtension(zip, ".sql");
        Assert.Contains(Path.GetFileName(sql), System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(zip)));
        Assert.Contains("\\connect " + Servidor.BaseDatos, File.ReadAllText(sql));
        Assert.Contains(marca, File.ReadAllText(sql));
        Assert.StartsWith("set PGPASSWORD=", File.ReadAllText(Path.Combine(Servidor.Raiz, "copiasegbd.bat")));
    }

    // Job 8: year-end close: the active database is copied into a new one (pg_dump, createdb,
    // psql) and registered; then billed data is cleaned from the active one.
    [Fact]
    public void J8_CierreDeEjercicio()
    {
        string destino = Unico("tmp_admin_cierre_"), marca = Unico("Paraje cierre ");
        Soap.Call("ParajeManager", "SaveParaje", marca);
        Db.Scalar("insert into facturacion(nombre) values ('Facturacion cerrada')");
        // The copy must hold users, parcels and uses before the active database is cleaned.
        int usuario = Fila("insert into usuario(nombre) values ('Usuario cierre')");
        Fila("insert into uso(id_parcela) values (@p0)", Fila("insert into parcela(id_usuario_propietario) values (@p0)", usuario));
        int retirado = Fila("insert into contador_punto_hidrante(activo) values (false)");
        Db.Scalar("insert into lectura_punto_hidrante(id_contador_punto_hidrante, numero_lectura, lectura_contador) values (@p0, 1, 100)", retirado);
        try
        {
            Assert.Equal("E1", Soap.Call("UtilidadesManager", "ExportarBaseDatosActiva", destino).Valor("return"));
            Assert.Equal(1L, En(destino, "select count(*) from paraje where nombre = @p0", marca));
            Assert.NotEqual(0L, En(destino, "select count(*) from facturacion"));
            Assert.Equal(0L, Db.Scalar("select count(*) from facturacion"));
            Assert.Equal(1L, Db.Scalar("select count(*) from paraje where nombre = @p0", marca));
            // A retired meter that still has readings stays.
            Assert.NotNull(Db.Scalar("select id from contador_punto_hidrante where id = @p0", retirado));
            Assert.Null(Db.Scalar("select 1 from information_schema.tables where table_name in ('tmpconcesiones', 'tmp_lecturas_punto_hidrante')"));
            Assert.True(File.Exists(Path.Combine(Servidor.Raiz, "copias_seguridad", "dumpexportarbdactiva.sql")));
        }
        finally
        {
            Db.Scalar("drop database if exists " + destino + " with (force)");
            Db.Scalar("delete from uso where id_parcela in (select id from parcela where id_usuario_propietario = @p0)", usuario);
            Db.Scalar("delete from parcela where id_usuario_propietario = @p0", usuario);
            Db.Scalar("delete from usuario where id = @p0", usuario);
        }
    }

    // A destination name that is not a plain database name writes no .bat and runs nothing.
    [Fact]
    public void J8_NombreDeDestinoNoValido()
    {
        Assert.Equal("A0", Soap.Call("UtilidadesManager", "ExportarBaseDatosActiva", "x; drop").Valor("return"));
        Assert.Equal("false", Soap.Call("UtilidadesManager", "CrearFicheroDumpBDActiva", "").Valor("return"));
    }

    // Job 9: bulk purges of billing runs, special charges, billed requests and historic uses.
    [Fact]
    public void J9_Purgas()
    {
        Db.Scalar("insert into facturacion(nombre) values ('Facturacion a borrar')");
        Db.Scalar("insert into gasto_especial(nombre) values ('Gasto a borrar')");
        Assert.Equal("true", Soap.Call("UtilidadesManager", "EliminarFacturacion").Valor("return"));
        Assert.Equal("true", Soap.Call("UtilidadesManager", "EliminarGastosEspeciales").Valor("return"));
        Assert.Equal(0L, Db.Scalar("select count(*) from facturacion") );
        Assert.Equal(0L, Db.Scalar("select count(*) from gasto_especial"));

        // A billed concession is picked into tmpconcesiones, then deleted; an unbilled one stays.
        int facturada = Fila("insert into concesion(numero_vale) values ('900001')");
        int pendiente = Fila("insert into concesion(numero_vale) values ('900002')");
        int uso = Fila("insert into uso(tipo) values ('A')");
        Db.Scalar("insert into rel_concesion_uso(id_concesion, id_uso, id_factura) values (@p0, @p2, @p3), (@p1, @p2, null)", facturada, pendiente, uso,
            Fila("insert into rel_concesion_factura(consumo) values (1)")); // stamped with an invoice line's id
        Assert.Equal("true", Soap.Call("UtilidadesManager", "SetConsumoPeticiones").Valor("return"));
        Assert.Equal(1L, Db.Scalar("select count(*) from tmpconcesiones where id = @p0", facturada));
        Assert.Equal("true", Soap.Call("UtilidadesManager", "DeleteConsumoPeticiones").Valor("return"));
        Assert.Null(Db.Scalar("select id from concesion where id = @p0", facturada));
        Assert.NotNull(Db.Scalar("select id from concesion where id = @p0", pendiente));
        Assert.Null(Db.Scalar("select 1 from information_schema.tables where table_name = 'tmpconcesiones'"));

        // Meter consumption: the temp table of last billed readings is built, then used and
        // dropped; the consumption read on a retired meter goes.
        int lectura = Fila("insert into lectura_punto_hidrante(id_contador_punto_hidrante, numero_lectura, lectura_contador) values (@p0, 1, 100)",
            Fila("insert into contador_punto_hidrante(activo) values (false)"));
        int consumo = Fila("insert into consumo_total_lecturas_contador(consumo_total) values (100)");
        Db.Scalar("insert into lecturas_punto_hidrante_consumo_total_lecturas(id_lectura, id_consumo_total_lectura) values (@p0, @p1)", lectura, consumo);
        Assert.Equal("true", Soap.Call("UtilidadesManager", "SetConsumoContadores").Valor("return"));
        Assert.Equal("true", Soap.Call("UtilidadesManager", "DeleteConsumoContadores").Valor("return"));
        Assert.Null(Db.Scalar("select id from consumo_total_lecturas_contador where id = @p0", consumo));
        Assert.Null(Db.Scalar("select 1 from information_schema.tables where table_name = 'tmp_lecturas_punto_hidrante'"));

        // Historic uses: a use that is neither active nor in a concession or a consumption goes.
        int historico = Fila("insert into uso(tipo) values ('A')");
        Assert.Equal("true", Soap.Call("UtilidadesManager", "DeleteUsosHistoricos").Valor("return"));
        Assert.Null(Db.Scalar("select id from uso where id = @p0", historico));
        Assert.NotNull(Db.Scalar("select id from uso where id = @p0", uso));
    }

    // Job 10: a generated file is fetched by size and byte range; a missing one is a fault.
    [Fact]
    public void J10_DescargaDeFichero()
    {
        string nombre = Unico("descarga_") + ".txt";
        File.WriteAllText(Path.Combine(Servidor.Raiz, "Ejecutable", "Tmp", nombre), "hola mundo 123");
        string ruta = @"..\Ejecutable\Tmp\" + nombre;
        Assert.Equal("14", Soap.Call("DescargaManager", "GetTamanyoFichero", ruta).Valor("return"));
        var trozo = Soap.Call("DescargaManager", "GetFichero", ruta, "5", "10").Descendants().First(e => e.Name.LocalName == "Array");
        Assert.Equal("mundo", System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(trozo.Value)));
        Assert.Contains("FileNotFoundException", Soap.Call("DescargaManager", "GetTamanyoFichero", @"..\Ejecutable\Tmp\no_hay.txt").Valor("faultstring"));
    }
}
