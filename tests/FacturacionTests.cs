using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Xml.Linq;
using Xunit;

// Jobs 71-89 (JOBS.md G: charges and billing) and the tests of issues 5 (Facturae) and 6 (SEPA),
// called through SOAP on the running server as a client does. Each test makes its own users,
// parcels and charges (unique names), so tests don't depend on each other or on earlier runs.
[Collection("servidor")]
public class FacturacionTests
{
    static string Sufijo() { return Guid.NewGuid().ToString("N").Substring(0, 6); }
    static readonly Random Azar = new Random();
    static int Id(string sql, params object[] a) { return Convert.ToInt32(Db.Scalar(sql, a)); }
    static double Num(string sql, params object[] a) { return Math.Round(Convert.ToDouble(Db.Scalar(sql, a)), 6); }
    static XElement C(string manager, string metodo, params object[] args) { return Soap.Call(manager, metodo, args); }
    // The Id of a saved record, or the failure with the reply's error codes.
    static int IdDe(XElement r) { return int.Parse(Valor(r, "Id")); }
    static string Valor(XElement r, string nombre = "return")
    {
        string v = r.Valor(nombre);
        if (v == null) throw new Exception("no " + nombre + ": " + string.Join(" ", r.Valores("item")) + r.Valor("faultstring") + r.Valor("StackTraceString"));
        return v;
    }
    static string Tmp(string nombre) { return Path.Combine(Servidor.Raiz, "Ejecutable", "Tmp", nombre); }

    static string municipio;
    static string Municipio()
    {
        if (municipio == null)
        {
            string prov = C("ProvinciaManager", "SaveProvincia", "Teruel " + Sufijo(), "44").Valor("Nombre");
            string idProv = Db.Scalar("select max(id) from provincia where nombre = @p0", prov).ToString();
            municipio = C("MunicipioManager", "SaveMunicipio", "Alcañiz " + Sufijo(), Azar.Next(100, 999).ToString(), idProv).Valor("Id");
        }
        return municipio;
    }

    // The community's own record (the first row, which the invoices, remittances and e-mails
    // read) with its address, NIF and SMTP server (this machine, at the port given).
    static int Comunidad(int puertoSmtp = 2525)
    {
        int id = Id("select min(id) from comunidad");
        string nombre = (string)Db.Scalar("select nombre from comunidad where id = @p0", id);
        string estacion = Convert.ToString(Db.Scalar("select coalesce(max(id_estacion), 0) from comunidad where id = @p0", id));
        if (estacion == "0") estacion = Db.Scalar("insert into estacion (codigo, nombre) values ('9015', 'Estacion') returning id").ToString();
        IdDe(C("ComunidadManager", "UpdateComunidad", id, "7", "44600", "Plaza Mayor 1", Municipio(), "G44000008", nombre, "978000000", estacion,
            "cr@example.org", "127.0.0.1", "", "", puertoSmtp));
        return id;
    }

    // The community's main account (BancoComunidadManager), as the remittances take it.
    static int BancoPrincipal()
    {
        C("BancoManager", "SaveBanco", "2100", "CaixaBank", "CAIXESBBXXX");
        C("BancoComunidadManager", "SaveBancoComunidad", "2100", Comunidad().ToString(), "572000001", "0200051332", "45", true, "0418", true, "ES91", "001");
        return IdDe(C("BancoComunidadManager", "GetBancoPrincipal"));
    }

    // A user (unique surname and NIF), optionally with an active bank account.
    static int Usuario(string apellido, bool banco = false, string email = "", bool administracion = false)
    {
        int n = Azar.Next(10000000, 99999999);
        string nif = n + "TRWAGMYFPDXBNJZSQVHLCKE"[n % 23].ToString();
        int id = IdDe(C("UsuarioManager", "SaveUsuario", "", "430" + Azar.Next(100, 999), "Ana", apellido, "Gil", "Mayor 3", Municipio(),
            nif, "44600", "978123456", "", 0.0, 0.0, 0.0, email, "", administracion, false));
        if (banco)
        {
            C("BancoManager", "SaveBanco", "2100", "CaixaBank", "CAIXESBBXXX");
            string[] c = Cuenta(id);
            // The account's iban field holds the IBAN's first four characters: the code appends
            // the bank, branch, control digits and number to it.
            C("BancoUsuarioManager", "SaveBancoUsuario", "2100", (9000 + id % 1000).ToString(), c[0], c[1], "0418", id.ToString(), true, c[2].Substring(0, 4), "M-" + id, "01/03/2024");
        }
        return id;
    }

    // The user's own account at 2100-0418: {number, control digits, IBAN}.
    static string[] Cuenta(int id)
    {
        Func<string, int> dc = d => { int[] w = { 1, 2, 4, 8, 5, 10, 9, 7, 3, 6 }; int r = 11 - d.Select((ch, i) => (ch - '0') * w[i]).Sum() % 11; return r == 11 ? 0 : r == 10 ? 1 : r; };
        string numero = id.ToString().PadLeft(10, '0'), control = "" + dc("0021000418") + dc(numero), ccc = "21000418" + control + numero;
        return new[] { numero, control, "ES" + (98 - (int)(System.Numerics.BigInteger.Parse(ccc + "142800") % 97)).ToString("00") + ccc };
    }

    // A parcel of the user with an active agricultural use of riego ha (made by SaveParcela).
    static string sector, suelo;
    static int Parcela(int usuario, double riego)
    {
        string paraje = IdDe(C("ParajeManager", "SaveParaje", "Paraje " + Sufijo())).ToString();
        sector = sector ?? IdDe(C("SectorManager", "SaveSector", "Sector " + Sufijo())).ToString();
        suelo = suelo ?? Db.Scalar("insert into suelo (nombre) values (@p0) returning id", "Franco " + Sufijo()).ToString();
        return IdDe(C("ParcelaManager", "SaveParcela", usuario.ToString(), sector, suelo, Municipio(), paraje, Azar.Next(1, 99999).ToString(),
            Azar.Next(1, 999).ToString(), "a", riego, riego + 1, "", "", 0.0, ""));
    }
    // A management unit with its water price for agricultural uses, a line, a secondary element,
    // an intake and a hydrant (network rows, made directly); returns {unit, hydrant}.
    static int[] Red(double precioAgua)
    {
        int agua = Id("insert into tipo_agua (nombre) values (@p0) returning id", "Agua " + Sufijo());
        Db.Scalar("insert into precio_agua (id_tipo_agua, precio, tipo_uso) values (@p0, @p1, 'Agrícola')", agua, precioAgua);
        int ug = Id("insert into unidad_gestion (nombre, id_tipo_agua) values (@p0, @p1) returning id", "UG " + Sufijo(), agua);
        int linea = Id("insert into linea_hidraulica (nombre, id_unidad_gestion) values (@p0, @p1) returning id", "L " + Sufijo(), ug);
        int sec = Id("insert into secundario_linea (nombre, id_linea_hidraulica) values ('S', @p0) returning id", linea);
        Db.Scalar("insert into secundario_toma (id_secundario_linea) values (@p0)", sec);
        return new[] { ug, IdDe(C("PuntoHidranteManager", "SavePuntoHidrante", 30.0, false, "", sec, false, "H" + Sufijo(), "", 6.0, 4.0, false, "", "manual", "", "")) };
    }

    // The use of the parcel served by the hydrant: through the hydrant-parcel link (the consumption
    // charges' join) or the hydrant itself (the billing's join), as the managers set them.
    static int UsoEnHidrante(int usuario, int parcela, int hidrante, bool porRelacion)
    {
        int uso = UsoDe(parcela);
        if (porRelacion)
        {
            C("PuntoHidranteManager", "SaveRelHidranteParcela", parcela, hidrante);
            int rel = Id("select idhidranteparcela from rel_hidrante_parcela where idparcela = @p0 and idpuntohidrante = @p1", parcela, hidrante);
            IdDe(C("UsoAgricolaManager", "UpdateUsoAgricola", uso, 0.0, "", parcela.ToString(), rel.ToString(),
                Num("select superficie from uso_agricola where id_uso = @p0", uso), usuario.ToString(), usuario.ToString(), usuario.ToString()));
        }
        else Assert.Equal("true", C("PuntoHidranteManager", "AddUsoHidrante", uso, hidrante).Valor("return"));
        return uso;
    }

    // A concession of m3 for the use in March of the year (ConcesionManager, in one transaction).
    static int Concesion(int uso, double m3, int anyo = 2024)
    {
        var r = C("ConcesionManager", "SaveConcesion", 20.0, (int)m3, "08:00", "20:00", "01/03/" + anyo, "02/03/" + anyo, "", "28/02/" + anyo, "V" + Sufijo(), true);
        int c = IdDe(r), tr = int.Parse(r.Valor("Transaccion"));
        C("ConcesionManager", "SaveUltimoUsoPorConcesion", 1, 12.0, m3, uso, c, tr);
        Assert.Equal("true", C("ConcesionManager", "EjecutaTransaccion", c, tr).Valor("return"));
        return c;
    }

    // A billing run saved and committed as the client does (SaveFacturacion opens a transaction).
    static int Facturacion(string nombre, bool iva)
    {
        var r = C("FacturacionManager", "SaveFacturacion", false, true, true, nombre, "15/01/2025", "15/02/2025", "01/01/2024", "31/12/2024", iva, false, "");
        int f = IdDe(r);
        Assert.Equal("true", C("FacturacionManager", "EjecutaTransaccion", f, int.Parse(r.Valor("Transaccion"))).Valor("return"));
        return f;
    }

    // A billing run for 2024 with a per-user charge of importe, 2 x importe... on each of the
    // users, billed to each (numbers from primero on) with the row stamped; returns the run's id.
    static int Facturacion(double importe, int primero, params int[] usuarios)
    {
        int f = Facturacion("Run " + Sufijo(), false);
        int gasto = IdDe(C("GastoEspecialUsuarioManager", "SaveGastoEspecialUsuario", "7050", "Cuota", "Cuota " + Sufijo()));
        IdDe(C("GastoEspecialUsuarioManager", "SetFacturacionGastoEspecial", gasto, f));
        for (int i = 0; i < usuarios.Length; i++)
        {
            C("GastoEspecialUsuarioManager", "SaveGastoAplicacion", gasto, 1.0, importe * (i + 1), importe * (i + 1), usuarios[i], "Cuota anual", true);
            int aplicado = Id("select id from gasto_aplicacion_usuario where id_gasto_especial_usuario = @p0 and id_usuario = @p1", gasto, usuarios[i]);
            C("FacturacionGastoUsuarioManager", "SetFacturaGastoEspecialUsuario", usuarios[i], aplicado, f, primero + i);
        }
        return f;
    }
    static int FacturaDe(int usuario, int facturacion) { return Id("select id from factura where id_usuario = @p0 and id_facturacion = @p1", usuario, facturacion); }

    // The rows of an ArrayList of Hashtables in a reply (keys and values are referenced by id).
    static List<Dictionary<string, string>> Filas(XElement r)
    {
        var porId = r.Descendants().Where(e => e.Attribute("id") != null).ToDictionary(e => e.Attribute("id").Value);
        Func<XElement, XElement> d = e => e.Attribute("href") == null ? e : porId[e.Attribute("href").Value.Substring(1)];
        return r.Descendants().Where(e => e.Name.LocalName == "Hashtable").Select(h =>
            d(h.Element("Keys")).Elements().Select(k => d(k).Value).Zip(d(h.Element("Values")).Elements().Select(v => d(v).Value), (k, v) => new { k, v })
            .ToDictionary(x => x.k, x => x.v)).ToList();
    }
    static string Campo(XElement r, string clave) { return Filas(r)[0][clave]; }
    static int UsoDe(int parcela) { return Id("select u.id from uso u join uso_activo a on a.id_uso = u.id where u.id_parcela = @p0", parcela); }

    // Job 71: a charge per hectare on uses: one use, the uses of a parcel, all uses in a
    // transaction; a new price recomputes the applied rows.
    [Fact]
    public void J71_GastoEspecialSobreUsos()
    {
        int ana = Usuario("Usos" + Sufijo());
        int p1 = Parcela(ana, 2), p2 = Parcela(ana, 3);
        var g = C("GastoEspecialManager", "SaveGastoEspecial", "6000", "hectarea", "Limpieza " + Sufijo(), "acequias", 10.0, "agua");
        int gasto = int.Parse(g.Valor("Id"));
        Assert.Equal("true", C("GastoEspecialManager", "SaveGastoAplicacion", false, UsoDe(p1), gasto).Valor("return"));
        Assert.Equal("true", C("GastoEspecialManager", "SaveGastoAplicacionByParcela", p2.ToString(), gasto).Valor("return"));
        Assert.Equal(50.0, Num("select sum(total_gasto) from gasto_aplicacion where id_gasto_especial = @p0", gasto));
        Assert.Equal(2, C("GastoEspecialManager", "GetGastosAplicacionPorEspecial", gasto).Valores("TotalGasto").Length);

        Assert.Equal("true", C("GastoEspecialManager", "RefreshGasto", gasto, 12.5).Valor("return"));
        Assert.Equal(62.5, Num("select sum(total_gasto) from gasto_aplicacion where id_gasto_especial = @p0", gasto));

        int todos = int.Parse(C("GastoEspecialManager", "SaveGastoEspecial", "6000", "hectarea", "Todos " + Sufijo(), "", 1.0, "agua").Valor("Id"));
        int tr = int.Parse(C("FacturacionManager", "ComenzarTransaccion").Valor("return"));
        Assert.Equal("true", C("GastoEspecialManager", "SaveAllUsos", false, todos, tr).Valor("return"));
        Assert.Equal(1, Id("select count(*) from gasto_aplicacion where id_gasto_especial = @p0 and id_uso = @p1", todos, UsoDe(p2)));
        Assert.Contains("GastoEspecial-SetTipoPagador-1", C("GastoEspecialManager", "SaveGastoEspecial", "6000", "h", "Mal", "", 1.0, "otro").Valores("item"));
    
    }

    // Job 72: a charge per user: one user, all users in a transaction, a credit note copied from
    // it (negative totals), and its applied rows kept through GastoAplicacionUsuarioManager.
    [Fact]
    public void J72_GastoEspecialPorUsuario()
    {
        int ana = Usuario("Cuota" + Sufijo());
        int gasto = IdDe(C("GastoEspecialUsuarioManager", "SaveGastoEspecialUsuario", "7000", "cuota anual", "Cuota " + Sufijo()));
        Assert.Equal("true", C("GastoEspecialUsuarioManager", "SaveGastoAplicacion", gasto, 2.0, 15.0, 30.0, ana, "Cuota", true).Valor("return"));
        Assert.Equal(30.0, Num("select total from gasto_aplicacion_usuario where id_gasto_especial_usuario = @p0 and id_usuario = @p1", gasto, ana));

        int todos = IdDe(C("GastoEspecialUsuarioManager", "SaveGastoEspecialUsuario", "7000", "", "Todos " + Sufijo()));
        Assert.Equal("true", C("GastoEspecialUsuarioManager", "SaveAllUsuarios", todos, 1.0, 5.0, 5.0, "Socio", true, -1).Valor("return"));
        Assert.Equal(Id("select count(*) from usuario"), Id("select count(*) from gasto_aplicacion_usuario where id_gasto_especial_usuario = @p0", todos));

        Assert.Equal("true", C("GastoEspecialUsuarioManager", "CopyGastoUsuario", gasto, "Abono " + Sufijo(), "abono").Valor("return"));
        Assert.Equal(-30.0, Num("select a.total from gasto_aplicacion_usuario a join gasto_especial_usuario g on g.id = a.id_gasto_especial_usuario where g.nombre like 'Abono%' and a.id_usuario = @p0", ana));

        IdDe(C("GastoAplicacionUsuarioManager", "SaveGastoAplicacionUsuario", 3.0, 4.0, 12.0, "Extra", ana, gasto));
        int extra = Id("select id from gasto_aplicacion_usuario where concepto = 'Extra' and id_usuario = @p0", ana);
        Assert.Equal("true", C("GastoAplicacionUsuarioManager", "UpdatePartialGastoAplicacionUsuario", extra.ToString(), 1.0, 4.0, 4.0).Valor("return"));
        Assert.Equal(4.0, Num("select total from gasto_aplicacion_usuario where id = @p0", extra));
        Assert.Equal("true", C("GastoAplicacionUsuarioManager", "DeleteGastoAplicacionUsuario", extra).Valor("return"));
        Assert.Equal(0, Id("select count(*) from gasto_aplicacion_usuario where id = @p0", extra));
    }

    // Job 73: a charge per parcel, by irrigated hectares or a fixed amount, one parcel or all.
    [Fact]
    public void J73_GastoEspecialPorParcela()
    {
        int p = Parcela(Usuario("Parc" + Sufijo()), 4);
        int gasto = IdDe(C("GastoEspecialParcelaManager", "SaveGastoEspecialParcela", "6100", "hectarea", "Camino " + Sufijo(), "", 2.5, 0.0));
        Assert.Equal("true", C("GastoEspecialParcelaManager", "SaveGastoAplicacionParcela", p, gasto).Valor("return"));
        Assert.Equal(10.0, Num("select total_gasto from gasto_aplicacion_parcela where id_gasto_especial_parcela = @p0 and id_parcela = @p1", gasto, p));

        int fijo = IdDe(C("GastoEspecialParcelaManager", "SaveGastoEspecialParcela", "6100", "fijo", "Fijo " + Sufijo(), "", 0.0, 7.0));
        int tr = int.Parse(C("FacturacionManager", "ComenzarTransaccion").Valor("return"));
        Assert.Equal("true", C("GastoEspecialParcelaManager", "SaveAllParcelas", fijo, tr).Valor("return"));
        Assert.Equal(7.0, Num("select total_gasto from gasto_aplicacion_parcela where id_gasto_especial_parcela = @p0 and id_parcela = @p1", fijo, p));
        Assert.Equal(Id("select count(*) from parcela"), Id("select count(*) from gasto_aplicacion_parcela where id_gasto_especial_parcela = @p0", fijo));
        Assert.Equal(new[] { "10" }, C("GastoEspecialParcelaManager", "GetGastosAplicacionParcela", gasto).Valores("TotalGasto"));
    }

    // Job 74: charges on consumption: metered total, concessions total and tiers of m3 per hectare,
    // each queued in a transaction and written by EjecutaTransaccion.
    [Fact]
    public void J74_GastoEspecialPorConsumoConTramos()
    {
        int ana = Usuario("Consumo" + Sufijo());
        int[] red = Red(0.1);
        int uso = UsoEnHidrante(ana, Parcela(ana, 2), red[1], true);
        string total = IdDe(C("ConsumoTotalManager", "SaveConsumoTotal", "12346")).ToString();
        IdDe(C("ConsumoUsoContadorManager", "SaveConsumoUsoContador", total, "", "01/03/2024", "31/03/2024", uso.ToString(), "12345,6"));
        Concesion(uso, 10000);
        string ug = red[0].ToString();

        int gasto = IdDe(C("GastoEspecialConsumoManager", "SaveGastoEspecialConsumo", "6200", "Derrama " + Sufijo(), "", "01/01/2024", "31/12/2024", "contadores", ug));
        int tramo = IdDe(C("GastoEspecialConsumoManager", "SaveTramoConsumoDerramaSinTransaccion", "euros/1000m3", "total", 25.0, 0, 0, gasto));
        int tr = int.Parse(C("GastoEspecialConsumoManager", "AddTransaccion").Valor("return"));
        Assert.Equal("true", C("GastoEspecialConsumoManager", "SetGastoAplicacionConsumoContadorTotal", "Contador", "", 25.0, "01/01/2024", "31/12/2024", tramo, gasto, tr, "Todos", ug).Valor("return"));
        Assert.Equal("true", C("GastoEspecialConsumoManager", "SetGastoAplicacionConsumoConcesionesTotal", "Vales", "", 30.0, "01/01/2024", "31/12/2024", tramo, gasto, tr, "Todos", ug).Valor("return"));
        Assert.Equal(0, Id("select count(*) from gasto_aplicacion_consumo where id_usuario = @p0", ana));
        Assert.Equal("true", C("GastoEspecialConsumoManager", "EjecutaTransaccion", gasto, tr).Valor("return"));
        Assert.Equal(308.65, Num("select total from gasto_aplicacion_consumo where id_usuario = @p0 and concepto = 'Contador'", ana));
        Assert.Equal(300.0, Num("select total from gasto_aplicacion_consumo where id_usuario = @p0 and concepto = 'Vales'", ana));

        // Tiers on 5000 m3/ha over 2 ha: 0-1000 at 10, 1000-4000 at 20, 4000-9000 at 40 per 1000 m3.
        int tramos = IdDe(C("GastoEspecialConsumoManager", "SaveGastoEspecialConsumo", "6200", "Tramos " + Sufijo(), "", "01/01/2024", "31/12/2024", "concesiones", ug));
        foreach (var t in new[] { new[] { 0, 1000, 10 }, new[] { 1000, 4000, 20 }, new[] { 4000, 9000, 40 } })
            IdDe(C("GastoEspecialConsumoManager", "SaveTramoConsumoDerramaSinTransaccion", "euros/1000m3", "tramos", (double)t[2], t[0], t[1], tramos));
        Assert.Equal("true", C("GastoEspecialConsumoManager", "SetGastoAplicacionConsumoConcesionesTramos", tramos, "Todos", ug, "pagadoragua", false).Valor("return"));
        Assert.Equal(new[] { 20.0, 120.0, 80.0 }, Enumerable.Range(0, 3).Select(i => Num("select a.total from gasto_aplicacion_consumo a join tramo_consumo_derrama t on t.id = a.id_tramo_consumo_derrama "
            + "where t.id_gasto_especial_consumo = @p0 and a.id_usuario = @p1 order by t.limite_inferior offset @p2 limit 1", tramos, ana, i)));
    }

    // Job 75: per irrigated hectare: the area of the concessions with irrigation service, rounded
    // up to the next half hectare, at the charge's price; the concessions are stamped with it.
    [Fact]
    public void J75_GastoPorHectareaRegada()
    {
        int ana = Usuario("HaRiego" + Sufijo());
        int uso = UsoEnHidrante(ana, Parcela(ana, 2.3), Red(0.1)[1], true);
        int concesion = Concesion(uso, 500);
        int gasto = IdDe(C("GastoHaRiegoManager", "SaveGastoHaRiego", "6300", "Riego " + Sufijo(), "", 40.0, "01/01/2024", "31/12/2024", "media"));
        int tr = int.Parse(C("FacturacionManager", "ComenzarTransaccion").Valor("return"));
        Assert.Equal("true", C("GastoHaRiegoManager", "SetGastoAplicacionHaRiegoMediaHectareaSuperior", gasto, "01/01/2024", "31/12/2024", 40.0, tr).Valor("return"));
        Assert.Equal("true", C("GastoHaRiegoManager", "EjecutaTransaccion", gasto, tr).Valor("return"));
        Assert.Equal(2.5, Num("select superficie from gasto_aplicacion_ha_riego where id_gasto = @p0 and id_usuario = @p1", gasto, ana));
        Assert.Equal(100.0, Num("select total from gasto_aplicacion_ha_riego where id_gasto = @p0 and id_usuario = @p1", gasto, ana));
        Assert.Equal(Id("select id from gasto_aplicacion_ha_riego where id_gasto = @p0 and id_usuario = @p1", gasto, ana), Id("select id_gasto_ha_riego from concesion where id = @p0", concesion));
    }

    // Job 77: a billing run is created, listed and updated (IVA, second due date); a name longer
    // than Facturacion_conf.xml allows returns its Error.
    [Fact]
    public void J77_CrearFacturacion()
    {
        string nombre = "Primer semestre " + Sufijo();
        int id = Facturacion(nombre, false);
        Assert.Equal(new DateTime(2025, 2, 15), Db.Scalar("select fecha_vencimiento from facturacion where id = @p0", id));
        Assert.Equal(nombre, C("FacturacionManager", "LoadFacturacion", id).Valor("Nombre"));
        int tr = int.Parse(C("FacturacionManager", "ComenzarTransaccion").Valor("return"));
        IdDe(C("FacturacionManager", "UpdateFacturacion", id, false, true, true, nombre, "15/07/2024", "15/08/2024", "01/01/2024", "30/06/2024", true, true, "15/09/2024", tr));
        Assert.Equal("true", C("FacturacionManager", "EjecutaTransaccion", id, tr).Valor("return"));
        Assert.Equal(new DateTime(2024, 9, 15), Db.Scalar("select fecha_segundo_vencimiento from facturacion where id = @p0 and coniva", id));
        Assert.Contains("Facturacion-SetNombre-1", C("FacturacionManager", "SaveFacturacion", false, true, true, new string('x', 101),
            "15/07/2024", "15/08/2024", "01/01/2024", "30/06/2024", false, false, "").Valores("item"));
    }

    // Job 79: the run bills each user's charges and the concessions of the period at the water
    // price of the use's management unit, one invoice a user numbered on from the first number
    // given; a user without either gets none (and takes no number); CheckIva adds 21 %; the run
    // is then listed with its totals.
    [Fact]
    public void J79_GenerarFacturas()
    {
        int ana = Usuario("Fac" + Sufijo()), luis = Usuario("Fac" + Sufijo()), sin = Usuario("Fac" + Sufijo());
        int anyo = Azar.Next(2100, 2900); // the run bills every concession of its period: one of its own
        Concesion(UsoEnHidrante(luis, Parcela(luis, 1), Red(0.05)[1], false), 4000, anyo);
        int f = Facturacion("Anual " + Sufijo(), true);
        int gasto = IdDe(C("GastoEspecialUsuarioManager", "SaveGastoEspecialUsuario", "7050", "Cuota", "Cuota " + Sufijo()));
        C("GastoEspecialUsuarioManager", "SaveGastoAplicacion", gasto, 1.0, 100.0, 100.0, ana, "Cuota anual", true);
        IdDe(C("GastoEspecialUsuarioManager", "SetFacturacionGastoEspecial", gasto, f));
        C("FacturacionManager", "GenerarFacturacion", "01/01/" + anyo, "31/12/" + anyo, f, true, true, 7001);
        Assert.Equal(2, Id("select count(*) from factura where id_facturacion = @p0", f));
        Assert.Equal(0, Id("select count(*) from factura where id_usuario = @p0", sin));
        Assert.Equal(new[] { 7001, 7002 }, Enumerable.Range(0, 2).Select(i => Id("select numero from factura where id_facturacion = @p0 order by numero offset @p1 limit 1", f, i)));
        Assert.Equal(new[] { 4000.0, 200.0 }, new[] { "consumo_total", "importe_consumo" }.Select(c => Num("select " + c + " from factura where id = @p0", FacturaDe(luis, f))));

        Assert.Equal("true", C("FacturacionManager", "CheckIva", f).Valor("return"));
        Assert.Equal(121.0, Num("select total_factura from factura where id = @p0", FacturaDe(ana, f)));
        Assert.Equal(42.0, Num("select iva from factura where id = @p0", FacturaDe(luis, f)));
        var lista = C("FacturacionManager", "GetLista", "facturacion.id = factura.id_facturacion and facturacion.id = " + f);
        Assert.Equal(363m, decimal.Parse(lista.Valor("ImporteTotal"), System.Globalization.CultureInfo.InvariantCulture));
    }

    // Job 78: what a run would bill: each kind of charge still without run, the unbilled metered
    // consumption priced per user, the charges of a run per user and their accounting accounts.
    [Fact]
    public void J78_VistaPreviaFacturacion()
    {
        int ana = Usuario("Prev" + Sufijo());
        // The preview joins uso.id_punto_hidrante to the hydrant itself (AddUsoHidrante's link);
        // the saved consumption's reply looks the hydrant up through the hydrant-parcel link, so
        // only its row is read here.
        int contado = UsoEnHidrante(ana, Parcela(ana, 1), Red(0.05)[1], false);
        C("ConsumoUsoContadorManager", "SaveConsumoUsoContador", IdDe(C("ConsumoTotalManager", "SaveConsumoTotal", "3000")).ToString(), "",
            "01/03/2024", "31/03/2024", contado.ToString(), "3000");
        var importe = C("FacturacionConsumoManager", "GetImporteConsumosUsosContador", "01/01/2024", "31/12/2024", ana);
        Assert.Equal(new[] { "150", "3000" }, new[] { "sum_importe", "sum_consumo" }.Select(k => decimal.Parse(Campo(importe, k)).ToString("0.##")));

        string sufijo = Sufijo();
        int uso = IdDe(C("GastoEspecialManager", "SaveGastoEspecial", "6001", "hectarea", "PrevUso " + sufijo, "", 10.0, "agua"));
        int usuario = IdDe(C("GastoEspecialUsuarioManager", "SaveGastoEspecialUsuario", "7001", "", "PrevUsu " + sufijo));
        IdDe(C("GastoEspecialParcelaManager", "SaveGastoEspecialParcela", "6101", "fijo", "PrevPar " + sufijo, "", 0.0, 5.0));
        IdDe(C("GastoEspecialConsumoManager", "SaveGastoEspecialConsumo", "6201", "PrevCon " + sufijo, "", "01/01/2024", "31/12/2024", "contadores", ""));
        IdDe(C("GastoHaRiegoManager", "SaveGastoHaRiego", "6301", "PrevHa " + sufijo, "", 40.0, "01/01/2024", "31/12/2024", "media"));
        foreach (var m in new[] { "FacturacionGastoUsoManager|GetGastosEspecialesUsosSinFacturar", "FacturacionGastoUsuarioManager|GetGastosEspecialesUsuarioSinFacturar",
            "FacturacionGastoParcelaManager|GetGastosEspecialesParcelasSinFacturar", "FacturacionGastoDerramaManager|GetGastosDerramasSinFacturar",
            "FacturacionGastoHaRiegoManager|GetGastosHaRiegoSinFacturar" })
            Assert.Contains(Filas(C(m.Split('|')[0], m.Split('|')[1])), fila => fila["nombre"].EndsWith(sufijo));

        C("GastoEspecialManager", "SaveGastoAplicacion", false, UsoDe(Parcela(ana, 3)), uso);
        C("GastoEspecialUsuarioManager", "SaveGastoAplicacion", usuario, 1.0, 20.0, 20.0, ana, "Cuota", true);
        int f = Facturacion("Prev " + sufijo, false);
        IdDe(C("GastoEspecialManager", "SetFacturacionGastoEspecial", uso, f));
        IdDe(C("GastoEspecialUsuarioManager", "SetFacturacionGastoEspecial", usuario, f));
        Assert.Equal("30", Campo(C("FacturacionGastoUsoManager", "GetGastosEspecialesUsos", f, ana), "sum_importe"));
        Assert.Equal("20", Campo(C("FacturacionGastoUsuarioManager", "GetGastosEspecialesUsuario", f, ana), "sum_importe"));
        Assert.Contains(Filas(C("FacturacionManager", "GetUsuariosConGastos")), fila => fila["usuario_id"] == ana.ToString());
        Assert.Equal(new[] { "6001", "7001" }, Filas(C("FacturacionManager", "GetGastosFacturacion", f)).Select(fila => fila["cuenta_contabilidad"]).OrderBy(v => v));
    }

    // Job 79, billing by parts: the concessions of a user (not yet billed) and a charge applied
    // to him go to his invoice of the run, each row stamped with it; a second pass bills nothing
    // again; the invoice's concession detail lists them.
    [Fact]
    public void J79_FacturarPorPartes()
    {
        int ana = Usuario("Partes" + Sufijo());
        int anyo = Azar.Next(2100, 2900);
        int uso = UsoEnHidrante(ana, Parcela(ana, 2), Red(0.1)[1], true);
        Concesion(uso, 1000, anyo);
        Concesion(uso, 500, anyo);
        int f = Facturacion("Partes " + Sufijo(), false);
        string ini = "01/01/" + anyo, fin = "31/12/" + anyo;
        C("FacturacionConsumoManager", "SetFacturaConcesionesUsuario", ana, f, ini, fin, 9001);
        int factura = FacturaDe(ana, f);
        Assert.Equal(new[] { 1500.0, 150.0, 150.0 }, new[] { "consumo_total", "importe_consumo", "total_factura" }.Select(c => Num("select " + c + " from factura where id = @p0", factura)));
        Assert.Equal(0, Id("select count(*) from rel_concesion_uso where id_uso = @p0 and id_factura is null", uso));

        int gasto = IdDe(C("GastoEspecialUsuarioManager", "SaveGastoEspecialUsuario", "7050", "", "Cuota " + Sufijo()));
        C("GastoEspecialUsuarioManager", "SaveGastoAplicacion", gasto, 1.0, 30.0, 30.0, ana, "Cuota", true);
        int aplicado = Id("select id from gasto_aplicacion_usuario where id_gasto_especial_usuario = @p0", gasto);
        C("FacturacionGastoUsuarioManager", "SetFacturaGastoEspecialUsuario", ana, aplicado, f, 9001);
        C("FacturacionConsumoManager", "SetFacturaConcesionesUsuario", ana, f, ini, fin, 9001);
        Assert.Equal(180.0, Num("select total_factura from factura where id = @p0", factura));
        Assert.Equal(factura, Id("select id_factura from gasto_aplicacion_usuario where id = @p0", aplicado));
        Assert.Equal(new[] { "1000", "500" }, Filas(C("FacturacionConsumoManager", "GetConsumoConcesiones", ini, fin, ana, factura)).Select(fila => fila["consumo_total"]).OrderByDescending(v => v.Length));
    }

    static string TextoPdf(string fichero)
    {
        var p = Process.Start(new ProcessStartInfo("pdftotext", "-layout \"" + fichero + "\" -") { UseShellExecute = false, RedirectStandardOutput = true });
        string texto = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return texto;
    }

    // A run whose invoice bills the user's metered consumption (SetFacturaContadoresUsuario), as
    // the chart of job 80 compares it per hectare; returns {run, invoice}.
    static int[] FacturaContadores(int usuario, double m3)
    {
        int uso = UsoEnHidrante(usuario, Parcela(usuario, 2), Red(0.1)[1], true);
        int total = IdDe(C("ConsumoTotalManager", "SaveConsumoTotal", ((int)m3).ToString()));
        // The period between the two readings (set by the readings of job 46, not by this manager).
        Db.Scalar("update consumo_total_lecturas_contador set fecha_inicio = '2024-03-01', fecha_fin = '2024-03-31' where id = @p0", total);
        IdDe(C("ConsumoUsoContadorManager", "SaveConsumoUsoContador", total.ToString(), "", "01/03/2024", "31/03/2024", uso.ToString(), ((int)m3).ToString()));
        int f = Facturacion("Contadores " + Sufijo(), false);
        C("FacturacionConsumoManager", "SetFacturaContadoresUsuario", usuario, f, "01/01/2024", "31/12/2024", 3001);
        return new[] { f, FacturaDe(usuario, f) };
    }

    // Job 80: the invoices of a run as PDF, with the logo and the chart of the user's consumption
    // per hectare against the run's average (Tmp/chartFact<id>.jpg).
    [Fact]
    public void J80_FacturasPdfConGrafico()
    {
        Comunidad();
        int ana = Usuario("Pdf" + Sufijo());
        int[] fac = FacturaContadores(ana, 6000);
        string pdf = Valor(C("InformeFacturacionManager", "GenerarPdfFacturas", "Contadores", "01/01/2024", "31/12/2024", "15/01/2025", fac[0], true, false, true,
            false, false, false, true, true, true, true, true, true, "normal", false, false, false, 0, ana.ToString(), "", false, false));
        string texto = TextoPdf(Tmp(pdf));
        foreach (string t in new[] { "C.I.F. G44000008", "Nº factura 3001", "3.000,00", "Total factura 600,00" }) Assert.Contains(t, texto);
        Assert.True(new FileInfo(Tmp("chartFact" + fac[1] + ".jpg")).Length > 1000);
    }

    // The cells' texts of the first sheet of an .xlsx in Tmp.
    static List<string> Celdas(string fichero)
    {
        using (var x = new OfficeOpenXml.ExcelPackage(new FileInfo(Tmp(fichero))))
            return x.Workbook.Worksheets[1].Cells.Select(c => Convert.ToString(c.Value)).ToList();
    }

    // Job 81: bank receipts for the run's invoices of users who pay without a bank account, with
    // the receipt logo; a user paying by bank gets none.
    [Fact]
    public void J81_Recibos()
    {
        Comunidad();
        string caja = "Caja" + Sufijo(), banco = "Banco" + Sufijo();
        int f = Facturacion(100, 4101, Usuario(caja), Usuario(banco, true));
        string texto = TextoPdf(Tmp(Valor(C("InformeFacturacionManager", "GenerarRecibo", "nopreimpreso", f.ToString(), "", 1, "15/01/2025", "15/02/2025", "referencia"))));
        Assert.Contains(caja, texto);
        Assert.Contains("100,00", texto);
        Assert.DoesNotContain(banco, texto);
    }

    // Job 82: the run's invoice list, totals and charge listings (PDF), and its spreadsheet.
    [Fact]
    public void J82_ListadosYTotales()
    {
        Comunidad();
        string ana = "Lista" + Sufijo();
        int f = Facturacion(100, 4201, Usuario(ana, true), Usuario("Lista" + Sufijo()));
        Assert.Contains(ana, TextoPdf(Tmp(Valor(C("InformeFacturacionManager", "GenerarPdfListadoFacturas", f)))));
        Assert.Contains("300,00", TextoPdf(Tmp(Valor(C("InformeFacturacionManager", "GenerarPdfTotalesFacturacion", f)))));
        Assert.Contains("Cuota", TextoPdf(Tmp(Valor(C("InformeFacturacionManager", "GenerarPdfGastosEspecialesUsuarios", f)))));
        foreach (string m in new[] { "GenerarPdfGastosEspecialesUsosConUsuarios", "GenerarPdfGastosEspecialesConsumo" })
            Assert.EndsWith(".pdf", Valor(C("InformeFacturacionManager", m, f)));
        Assert.Contains(Celdas(Valor(C("InformeFacturacionManager", "GenerarExcel", "conccc", f.ToString()))), c => c.Contains(ana));
    }

    // Job 83: the annual summary: every run's invoices per user (XLSX) and the year's invoices (PDF).
    [Fact]
    public void J83_ResumenAnual()
    {
        Comunidad();
        int ana = Usuario("Anual" + Sufijo());
        Facturacion(100, 4301, ana);
        Assert.Contains(Celdas(Valor(C("InformeFacturacionManager", "GenerarExcelAnual"))), c => c.StartsWith("Anual") && c.Contains("Gil"));
        string pdf = Valor(C("InformeFacturacionManager", "GenerarPDFFacturasAnual", false, false, false, false, false, false, false, true, true, true, true, true,
            "normal", false, 0, ana.ToString(), "", false));
        Assert.Contains("Anual", TextoPdf(Tmp(pdf)));
    }

    // Job 84 (issue 6): the direct-debit remittance of a run, in Norma 19 fixed width (a record
    // per debtor with his account and amount, and the control total), SEPA fixed width and SEPA
    // pain.008 XML (NbOfTxs, CtrlSum, each debtor's IBAN and amount); a user without a bank
    // account isn't in the file but in listado_sin_banco.pdf.
    [Fact]
    public void J84_RemesaNorma19()
    {
        int banco = BancoPrincipal();
        string sin = "SinBanco" + Sufijo();
        int ana = Usuario("N19" + Sufijo(), true), luis = Usuario("N19" + Sufijo(), true);
        int f = Facturacion(100, 4401, ana, luis, Usuario(sin));
        Func<string, string, string> remesa = (tipo, formato) => Valor(C("FacturacionManager", "GenerarNorma19UnoTodos", f, tipo, "Cuota anual", 0.0, "20/02/2025",
            true, "CORE", "0", "ES", "", banco, false, formato, false, false));

        Assert.Equal("listado_norma_19.pdf,recn19.dat,listado_sin_banco.pdf", remesa("NOSEPA", "txt"));
        string[] lineas = File.ReadAllLines(Tmp("recn19.dat"));
        Assert.Equal(new[] { "21000418" + Cuenta(ana)[1] + Cuenta(ana)[0] + "0000010000", "21000418" + Cuenta(luis)[1] + Cuenta(luis)[0] + "0000020000" }.OrderBy(l => l),
            lineas.Where(l => l.StartsWith("5680")).Select(l => l.Substring(68, 30)).OrderBy(l => l));
        Assert.Equal("0000030000", lineas.Single(l => l.StartsWith("5880")).Substring(88, 10));
        Assert.Contains(sin, TextoPdf(Tmp("listado_sin_banco.pdf")));

        remesa("SEPA", "txt");
        Assert.Equal(2, File.ReadAllLines(Tmp("recn19.dat")).Count(l => l.StartsWith("03") && (l.Contains(Cuenta(ana)[2]) || l.Contains(Cuenta(luis)[2]))));

        Assert.Contains("recn19.xml", remesa("SEPA", "xml"));
        XNamespace ns = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.02";
        var xml = XDocument.Load(Tmp("recn19.xml"));
        Assert.Equal(new[] { "2", "300" }, new[] { "NbOfTxs", "CtrlSum" }.Select(n => xml.Descendants(ns + "GrpHdr").Elements(ns + n).Single().Value));
        Assert.Equal(new[] { Cuenta(ana)[2] + " 100", Cuenta(luis)[2] + " 200" }.OrderBy(v => v), xml.Descendants(ns + "DrctDbtTxInf")
            .Select(t => t.Element(ns + "DbtrAcct").Descendants(ns + "IBAN").Single().Value + " " + t.Element(ns + "InstdAmt").Value).OrderBy(v => v));
    }

    // Job 85 (issue 6): the transfer remittance of a run's credit notes (negative invoices):
    // fixed width and SEPA pain.001 XML with each creditor's IBAN and amount, and its listing.
    [Fact]
    public void J85_RemesaNorma34()
    {
        int banco = BancoPrincipal();
        int ana = Usuario("N34" + Sufijo(), true), luis = Usuario("N34" + Sufijo(), true);
        int f = Facturacion(-50, 4501, ana, luis);
        Func<string, string, string> remesa = (tipo, formato) => Valor(C("FacturacionManager", "GenerarNorma34Uno", f, tipo, "20/02/2025", "15/02/2025", "ES", "", banco, formato));
        Assert.Equal("listado_norma_34.pdf,recn34.dat", remesa("NOSEPA", "txt"));
        // A record 010 per beneficiary: amount (12 digits, cents), bank, branch and account number.
        var registros = File.ReadAllLines(Tmp("recn34.dat")).Where(l => l.StartsWith("0656") && l.Substring(26, 3) == "010").Select(l => l.Substring(29, 30)).ToList();
        Assert.Equal(new[] { "000000005000" + "21000418" + Cuenta(ana)[0], "000000010000" + "21000418" + Cuenta(luis)[0] }, registros.OrderBy(v => v));
        Assert.Contains("N34", TextoPdf(Tmp("listado_norma_34.pdf")));

        Assert.Contains("recn34.xml", remesa("SEPA", "xml"));
        XNamespace ns = "urn:iso:std:iso:20022:tech:xsd:pain.001.001.03";
        var xml = XDocument.Load(Tmp("recn34.xml"));
        Assert.Equal(new[] { "2", "150" }, new[] { "NbOfTxs", "CtrlSum" }.Select(n => xml.Descendants(ns + "GrpHdr").Elements(ns + n).Single().Value));
        Assert.Equal(new[] { Cuenta(ana)[2] + " 50", Cuenta(luis)[2] + " 100" }.OrderBy(v => v), xml.Descendants(ns + "CdtTrfTxInf")
            .Select(t => t.Element(ns + "CdtrAcct").Descendants(ns + "IBAN").Single().Value + " " + t.Descendants(ns + "InstdAmt").Single().Value).OrderBy(v => v));
    }

    // A self-signed certificate with its private key in Mono's LocalMachine/My store, where
    // GetListaCertificados looks: the key pair is kept under the container Mono's store looks for
    // (the hex of Mono.Security's certificate hash), since X509Store.Add keeps only the certificate.
    static X509Certificate2 Certificado()
    {
        string dir = Tmp("cert" + Sufijo());
        Directory.CreateDirectory(dir);
        foreach (string args in new[] { "req -x509 -newkey rsa:2048 -nodes -keyout k.pem -out c.pem -days 30 -subj /CN=Regantes-jobs15",
            "pkcs12 -export -inkey k.pem -in c.pem -out c.pfx -passout pass:clave -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1" })
            Process.Start(new ProcessStartInfo("openssl", args) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardError = true }).WaitForExit();
        var c = new X509Certificate2(Path.Combine(dir, "c.pfx"), "clave", X509KeyStorageFlags.Exportable);
        Type mono = Type.GetType("Mono.Security.X509.X509Certificate, Mono.Security, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756");
        byte[] hash = (byte[])mono.GetProperty("Hash").GetValue(Activator.CreateInstance(mono, c.RawData));
        using (var clave = new RSACryptoServiceProvider(new CspParameters { KeyContainerName = string.Concat(hash.Select(b => b.ToString("X2"))), Flags = CspProviderFlags.UseMachineKeyStore }))
        {
            clave.ImportParameters(((RSA)c.PrivateKey).ExportParameters(true));
            clave.PersistKeyInCsp = true; // saves the imported key (set before, it saves a new one)
        }
        var almacen = new X509Store(StoreName.My, StoreLocation.LocalMachine);
        almacen.Open(OpenFlags.ReadWrite);
        almacen.Add(c);
        almacen.Close();
        return c;
    }

    // Job 86 (issue 5): a public-body user with FACe centres; his invoice (over Electronica's
    // lower bound) is marked electronic, another user's isn't; the Facturae XML carries the
    // invoice number, the buyer's NIF and the total; signed with a certificate of the store, the
    // signature checks.
    [Fact]
    public void J86_FacturaElectronicaFirmada()
    {
        Comunidad();
        int ana = Usuario("Ayto" + Sufijo(), administracion: true), luis = Usuario("Face" + Sufijo());
        Assert.Equal("true", C("UsuarioManager", "SaveFACe", ana, "L01440001", "Plaza 1", "44600", "Alcañiz", "Teruel", "L01440002", "Plaza 1", "44600",
            "Alcañiz", "Teruel", "L01440003", "Plaza 1", "44600", "Alcañiz", "Teruel").Valor("return"));
        int f = Facturacion(6000, 8601, ana, luis);
        Assert.Equal("true", C("FacturacionManager", "SetFacturasElectronicas", f).Valor("return"));
        Assert.Equal(new[] { true, false }, new[] { ana, luis }.Select(u => (bool)Db.Scalar("select electronica from factura where id = @p0", FacturaDe(u, f))));

        string xml = Valor(C("FacturacionManager", "GenerarFacturasElectronicas", f, ""));
        XNamespace fe = "http://www.facturae.es/Facturae/2009/v3.2/Facturae";
        var doc = XDocument.Load(Tmp(xml));
        string nif = (string)Db.Scalar("select nif from usuario where id = @p0", ana);
        Assert.Equal("8601", doc.Descendants("InvoiceNumber").Single().Value);
        Assert.Equal(nif, doc.Descendants("BuyerParty").Descendants("TaxIdentificationNumber").Single().Value);
        Assert.Equal("6000.00", doc.Descendants("InvoiceTotal").Single().Value);

        X509Certificate2 cert = Certificado();
        Assert.Contains(cert.GetSerialNumberString(), C("FacturacionManager", "GetListaCertificados").Valores("id"));
        string firmado = Valor(C("FacturacionManager", "GenerarFacturasElectronicas", f, cert.GetSerialNumberString()));
        var almacen = new X509Store(StoreName.My, StoreLocation.LocalMachine);
        almacen.Open(OpenFlags.ReadWrite);
        almacen.Remove(cert);
        almacen.Close();
        Assert.EndsWith(".xsig", firmado);
        var firmada = new XmlDocument { PreserveWhitespace = true };
        firmada.Load(Tmp(firmado));
        var firma = new SignedXml(firmada);
        firma.LoadXml((XmlElement)firmada.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);
        Assert.True(firma.CheckSignature(cert, true));
        Assert.Contains(nif, firmada.OuterXml);
    }

    // Job 87: e-mailing a run's invoices: the mail text is set, the invoices of users with an
    // e-mail are marked, the 'Facturas Email' task is queued and its Quartz job started (under the
    // database's name, as TaskEmail switches to it); its first run, right away, sends one invoice
    // PDF through the community's SMTP server (the stand-in stubs/smtpsink) and marks it sent.
    // The next runs come every 180 s (fixed in TaskAdor; the client names only the job and the
    // trigger), so the run's completion, at the run after the last invoice, isn't waited for.
    [Fact]
    public void J87_EnvioFacturasPorEmail()
    {
        int puerto = new Random().Next(26000, 27000);
        string buzon = Tmp("smtp" + Sufijo()), textos = Path.Combine(Servidor.Raiz, "Ejecutable", "TextoEmailFacturas.xml"), original = File.ReadAllText(textos);
        var sumidero = Process.Start(new ProcessStartInfo("python3", Path.Combine(Servidor.Raiz, "stubs", "smtpsink", "smtpsink.py") + " " + puerto + " " + buzon) { UseShellExecute = false });
        int f = 0;
        try
        {
            Comunidad(puerto);
            int ana = Usuario("Mail" + Sufijo(), email: "ana@example.org"), luis = Usuario("Mail" + Sufijo());
            f = Facturacion(100, 8701, ana, luis);
            Assert.Equal("true", C("FacturacionManager", "SetTextoEmailFacturas", "Su factura", "Le adjuntamos su factura.").Valor("return"));
            Assert.Equal(new[] { "Su factura", "Le adjuntamos su factura." }, C("FacturacionManager", "GetTextoEmailFacturas").Valores("item").Where(v => v.Length > 0));
            Assert.Equal("true", C("FacturacionManager", "SetEnviarPorEmail", f).Valor("return"));
            Assert.Equal(new[] { FacturaDe(ana, f).ToString() }, C("FacturacionManager", "GetFacturasUsuariosConEmailByFacturacion", f, "").Valores("Id"));

            string opciones = "{facturacion:'Run',fechaInicio:'01/01/2024',fechaFin:'31/12/2024',fechaEmision:'15/01/2025',idFacturacion:" + f + ",logotipo:true,"
                + "impreso:false,grafico:false,sinSaltoDetalles:false,peticionesParcela:false,peticionesHidrante:false,contadores:false,gastosUsos:true,gastosUsuarios:true,"
                + "gastosConsumo:true,gastosHaRiego:true,gastosParcela:true,opContentDetalle:'normal',incRteFacturas:false,opCodDIR3:false,opCodUser:false,orden:0,"
                + "listaGastosUsos:'',dobleCara:false}";
            Assert.Equal("true", C("TaskAdorManager", "CreateTaskSendMailFacturacion", f, opciones).Valor("return"));
            Assert.Equal("true", C("TaskAdorManager", "StartTaskSendMail", Servidor.BaseDatos, "envio" + f).Valor("return"));

            string eml = Path.Combine(buzon, "1.eml");
            for (int i = 0; i < 120 && !File.Exists(eml); i++) System.Threading.Thread.Sleep(500);
            string mensaje = File.ReadAllText(eml);
            Assert.Contains("X-Envelope-To: <ana@example.org>", mensaje);
            Assert.Contains("Subject: Su factura", mensaje);
            int adjunto = mensaje.IndexOf("\r\n\r\n", mensaje.IndexOf("disposition: attachment", StringComparison.OrdinalIgnoreCase)) + 4;
            string base64 = mensaje.Substring(adjunto, mensaje.IndexOf("--", adjunto) - adjunto);
            Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(Convert.FromBase64String(base64)));
            for (int i = 0; i < 20 && !(bool)Db.Scalar("select enviada_email from factura where id = @p0", FacturaDe(ana, f)); i++) System.Threading.Thread.Sleep(250);
            Assert.True((bool)Db.Scalar("select enviada_email from factura where id = @p0", FacturaDe(ana, f)));
            Assert.False(File.Exists(Path.Combine(buzon, "2.eml")));
        }
        finally
        {
            sumidero.Kill();
            File.WriteAllText(textos, original);
            // The job would close the task at its next run, 180 s on; the server ends with the tests.
            Db.Scalar("update task_ador set completada = true where id_externo = @p0", f);
        }
    }

    // Job 88: the free text printed on the invoices goes to InformeFacturacionPersonalizado.xml,
    // which the invoices then read.
    [Fact]
    public void J88_TextoLibreFacturas()
    {
        string personalizado = Path.Combine(Servidor.Raiz, "Ejecutable", "InformeFacturacionPersonalizado.xml");
        try
        {
            Comunidad();
            int ana = Usuario("Texto" + Sufijo());
            int f = Facturacion(100, 8801, ana);
            Assert.Equal("true", C("FacturacionManager", "ConfigurarTextoLibreFacturas", "Pague en la oficina del canal").Valor("return"));
            Assert.Equal("Pague en la oficina del canal", XDocument.Load(personalizado).Descendants("TxtLibre").Single().Value);
            string pdf = Valor(C("InformeFacturacionManager", "GenerarPdfFacturas", "Run", "01/01/2024", "31/12/2024", "15/01/2025", f, false, false, false,
                false, false, false, false, true, true, true, true, true, "normal", false, false, false, 0, ana.ToString(), "", false, false));
            Assert.Contains("Pague en la oficina del canal", TextoPdf(Tmp(pdf)));
        }
        finally { File.Delete(personalizado); }
    }

    // Job 89: invoices looked up (by id, list, last number, the user's last total, the accounting
    // detail, the run's invoices and the runs not exported) and deleted; a missing one returns
    // its Error.
    [Fact]
    public void J89_ConsultarFacturas()
    {
        int ana = Usuario("Consulta" + Sufijo());
        int f = Facturacion(150, 8901, ana), factura = FacturaDe(ana, f);
        Assert.Equal("8901", C("FacturaManager", "LoadFactura", factura).Valor("Numero"));
        Assert.Contains(factura.ToString(), C("FacturaManager", "GetLista", "id_facturacion = " + f).Valores("Id"));
        Assert.True(int.Parse(C("FacturaManager", "GetUltimoNumeroFactura").Valor("return")) >= 8901);
        Assert.Equal("150", C("FacturaManager", "GetTotalUltimaFacturaByUsuario", ana).Valor("return"));
        Assert.Equal("7050", Campo(C("FacturaManager", "GetDetalleGastosFacturaContabilidad", factura, ana), "cuenta_contabilidad"));
        Assert.Equal(ana.ToString(), Campo(C("FacturacionManager", "GetFacturasByFacturacion", f, "factura.numero"), "id_usuario"));
        Assert.Contains(Filas(C("FacturacionManager", "GetListaNoExportadas", "id = " + f)), fila => fila["id"] == f.ToString());
        Assert.Equal("true", C("FacturaManager", "DeleteFactura", factura).Valor("return"));
        Assert.Contains("Factura-LoadFactura-int?-2", C("FacturaManager", "LoadFactura", factura).Valores("item"));
        Assert.Contains("Factura-LoadFactura-int?-3", C("FacturaManager", "LoadFactura", new object[] { null }).Valores("item"));
        Assert.Equal("true", C("FacturacionManager", "DeleteFacturacion", f).Valor("return"));
        Assert.Equal(0L, Db.Scalar("select count(*) from facturacion where id = @p0", f));
    }
}
