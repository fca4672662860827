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
using static Salidas;

// Jobs 71-89 (JOBS.md G, charges and billing) with the Facturae and SEPA files,
// through SOAP on the running server. Each test makes its own users, parcels and charges.
[Collection("servidor")]
public class FacturacionTests
{
    static readonly Random Azar = new Random();
    static string Suf() { return Guid.NewGuid().ToString("N").Substring(0, 6); }
    static int Id(string sql, params object[] a) { return Convert.ToInt32(Db.Scalar(sql, a)); }
    static double Num(string sql, params object[] a) { return Math.Round(Convert.ToDouble(Db.Scalar(sql, a)), 6); }
    static XElement C(string manager, string metodo, params object[] a) { return Soap.Call(manager, metodo, a); }
    // The reply's value (or a failure naming its error codes / fault), its Id, "true".
    static string V(XElement r, string n = "return")
    {
        return r.Valor(n) ?? throw new Exception("no " + n + ": " + string.Join(" ", r.Valores("item")) + r.Valor("faultstring"));
    }
    static string R(string m, string metodo, params object[] a) { return V(C(m, metodo, a)); }
    static int IdDe(XElement r) { return int.Parse(V(r, "Id")); }
    static int N(string m, string metodo, params object[] a) { return IdDe(C(m, metodo, a)); }
    static void Ok(string m, string metodo, params object[] a) { Assert.Equal("true", R(m, metodo, a)); }
    static string[] Errores(XElement r) { return r.Valores("item"); }
    static int Transaccion() { return int.Parse(R("FacturacionManager", "ComenzarTransaccion")); }

    static string Campo(XElement r, string clave) { return Filas(r)[0][clave]; }

    static string municipio, sector, suelo;
    static string Municipio()
    {
        if (municipio != null) return municipio;
        string prov = C("ProvinciaManager", "SaveProvincia", "Teruel " + Suf(), "44").Valor("Nombre");
        return municipio = N("MunicipioManager", "SaveMunicipio", "Alcañiz " + Suf(), Azar.Next(100, 999).ToString(),
            Db.Scalar("select max(id) from provincia where nombre = @p0", prov).ToString()).ToString();
    }

    // The community's own (first) row, which invoices, remittances and e-mails read: address, NIF,
    // station and SMTP server (this machine, at the port given).
    static int Comunidad(int puertoSmtp = 2525)
    {
        int id = Id("select min(id) from comunidad");
        int estacion = Id("select coalesce(max(id_estacion), 0) from comunidad where id = @p0", id);
        if (estacion == 0) estacion = Id("insert into estacion (codigo, nombre) values ('9015', 'Estacion') returning id");
        N("ComunidadManager", "UpdateComunidad", id, "7", "44600", "Plaza Mayor 1", Municipio(), "G44000008", Db.Scalar("select nombre from comunidad where id = @p0", id),
            "978000000", estacion.ToString(), "cr@example.org", "127.0.0.1", "", "", puertoSmtp);
        return id;
    }

    // The community's main account, the one the remittances charge or pay from.
    static int BancoPrincipal()
    {
        C("BancoManager", "SaveBanco", "2100", "CaixaBank", "CAIXESBBXXX");
        C("BancoComunidadManager", "SaveBancoComunidad", "2100", Comunidad().ToString(), "572000001", "0200051332", "45", true, "0418", true, "ES91", "001");
        return N("BancoComunidadManager", "GetBancoPrincipal");
    }

    // A user (unique surname and NIF), optionally with an active account of his own.
    static int Usuario(string apellido, bool banco = false, string email = "", bool administracion = false)
    {
        int n = Azar.Next(10000000, 99999999);
        int id = N("UsuarioManager", "SaveUsuario", "", "430" + Azar.Next(100, 999), "Ana", apellido, "Gil", "Mayor 3", Municipio(),
            n + "TRWAGMYFPDXBNJZSQVHLCKE"[n % 23].ToString(), "44600", "978123456", "", 0.0, 0.0, 0.0, email, "", administracion, false);
        if (banco)
        {
            C("BancoManager", "SaveBanco", "2100", "CaixaBank", "CAIXESBBXXX");
            string[] c = Cuenta(id);
            // The iban field holds the IBAN's first four characters: the code appends the rest.
            C("BancoUsuarioManager", "SaveBancoUsuario", "2100", (9000 + id % 1000).ToString(), c[0], c[1], "0418", id.ToString(), true, c[2].Substring(0, 4), "M-" + id, "01/03/2024");
        }
        return id;
    }

    // The user's account at 2100-0418 (or another bank's branch 0418): {number, control digits, IBAN}.
    static string[] Cuenta(int id, string entidad = "2100")
    {
        Func<string, int> dc = d => { int[] w = { 1, 2, 4, 8, 5, 10, 9, 7, 3, 6 }; int r = 11 - d.Select((ch, i) => (ch - '0') * w[i]).Sum() % 11; return r == 11 ? 0 : r == 10 ? 1 : r; };
        string numero = id.ToString().PadLeft(10, '0'), control = "" + dc("00" + entidad + "0418") + dc(numero), ccc = entidad + "0418" + control + numero;
        return new[] { numero, control, "ES" + (98 - (int)(System.Numerics.BigInteger.Parse(ccc + "142800") % 97)).ToString("00") + ccc };
    }

    // A parcel of the user whose irrigated hectares SaveParcela makes an active agricultural use
    // (and its provisional hectares an active provisional use).
    static int Parcela(int usuario, double riego, double precario = 0.0)
    {
        sector = sector ?? N("SectorManager", "SaveSector", "Sector " + Suf()).ToString();
        suelo = suelo ?? Db.Scalar("insert into suelo (nombre) values (@p0) returning id", "Franco " + Suf()).ToString();
        return N("ParcelaManager", "SaveParcela", usuario.ToString(), sector, suelo, Municipio(), N("ParajeManager", "SaveParaje", "Paraje " + Suf()).ToString(),
            Azar.Next(1, 99999).ToString(), Azar.Next(1, 999).ToString(), "a", riego, riego + precario + 1, "", "", precario, "");
    }
    static int UsoDe(int parcela) { return Id("select u.id from uso u join uso_activo a on a.id_uso = u.id where u.id_parcela = @p0", parcela); }

    // A management unit with its water price for agricultural uses, line, intake (rows made
    // directly) and a hydrant; returns {unit, hydrant}.
    static int[] Red(double precioAgua)
    {
        int agua = Id("insert into tipo_agua (nombre) values (@p0) returning id", "Agua " + Suf());
        Db.Scalar("insert into precio_agua (id_tipo_agua, precio, tipo_uso) values (@p0, @p1, 'Agrícola')", agua, precioAgua);
        int ug = Id("insert into unidad_gestion (nombre, id_tipo_agua) values (@p0, @p1) returning id", "UG " + Suf(), agua);
        int linea = Id("insert into linea_hidraulica (nombre, tipo_linea, id_elemento_red, id_material, id_unidad_gestion, pos_x_nodo, pos_y_nodo) select 'L', 'toma', "
            + "(select min(id) from elemento_red_hidraulica), (select min(id) from material_elemento_red), @p0, 0, 0 returning id", ug);
        int sec = Id("insert into secundario_linea (nombre, id_linea_hidraulica) values ('S', @p0) returning id", linea);
        Db.Scalar("insert into secundario_toma (id_secundario_linea) values (@p0)", sec);
        return new[] { ug, N("PuntoHidranteManager", "SavePuntoHidrante", 30.0, false, "", sec, false, "H" + Suf(), "", 6.0, 4.0, false, "", "manual", "", "") };
    }

    // The parcel's use served by the hydrant, linked through the hydrant-parcel row (the join of
    // the consumption charges and SetFactura*) or to the hydrant itself (AddUsoHidrante, the
    // join of GenerarFacturacion and the preview); a tenant, when given, goes on the related use.
    static int UsoEnHidrante(int usuario, int parcela, int hidrante, bool porRelacion, int? arrendatario = null)
    {
        int uso = UsoDe(parcela);
        if (!porRelacion) Ok("PuntoHidranteManager", "AddUsoHidrante", uso, hidrante);
        else
        {
            C("PuntoHidranteManager", "SaveRelHidranteParcela", parcela, hidrante);
            int rel = Id("select idhidranteparcela from rel_hidrante_parcela where idparcela = @p0 and idpuntohidrante = @p1", parcela, hidrante);
            N("UsoAgricolaManager", "UpdateUsoAgricola", uso, 0.0, "", parcela.ToString(), rel.ToString(), Num("select superficie from uso_agricola where id_uso = @p0", uso),
                usuario.ToString(), (arrendatario ?? usuario).ToString(), usuario.ToString());
        }
        return uso;
    }

    // A concession of m3 for the use on 1-2 March of the year (in the transaction SaveConcesion opens).
    static int Concesion(int uso, double m3, int anyo = 2024)
    {
        var r = C("ConcesionManager", "SaveConcesion", 20.0, (int)m3, "08:00", "20:00", "01/03/" + anyo, "02/03/" + anyo, "", "28/02/" + anyo, "V" + Suf(), true);
        int c = IdDe(r), tr = int.Parse(V(r, "Transaccion"));
        C("ConcesionManager", "SaveUltimoUsoPorConcesion", 1, 12.0, m3, uso, c, tr);
        Ok("ConcesionManager", "EjecutaTransaccion", c, tr);
        return c;
    }

    // Metered consumption of the use in March 2024 (the readings' total, then the use's share).
    static void Contador(int uso, int m3)
    {
        int total = N("ConsumoTotalManager", "SaveConsumoTotal", m3.ToString());
        // The reading period, which the readings of job 46 set (this manager doesn't).
        Db.Scalar("update consumo_total_lecturas_contador set fecha_inicio = '2024-03-01', fecha_fin = '2024-03-31' where id = @p0", total);
        C("ConsumoUsoContadorManager", "SaveConsumoUsoContador", total.ToString(), "", "01/03/2024", "31/03/2024", uso.ToString(), m3 + ",0");
    }

    // A billing run of 2024 saved and committed as the client does (SaveFacturacion opens a transaction).
    static int Facturacion(string nombre, bool iva = false)
    {
        var r = C("FacturacionManager", "SaveFacturacion", false, true, true, nombre, "15/01/2025", "15/02/2025", "01/01/2024", "31/12/2024", iva, false, "");
        Ok("FacturacionManager", "EjecutaTransaccion", IdDe(r), int.Parse(V(r, "Transaccion")));
        return IdDe(r);
    }

    // A run with a per-user charge of importe, 2 x importe... on the users, billed to each (numbers
    // from primero on), the rows stamped with their invoice.
    static int Facturacion(double importe, int primero, params int[] usuarios)
    {
        int f = Facturacion("Run " + Suf());
        int gasto = N("GastoEspecialUsuarioManager", "SaveGastoEspecialUsuario", "7050", "Cuota", "Cuota " + Suf());
        N("GastoEspecialUsuarioManager", "SetFacturacionGastoEspecial", gasto, f);
        for (int i = 0; i < usuarios.Length; i++)
        {
            C("GastoEspecialUsuarioManager", "SaveGastoAplicacion", gasto, 1.0, importe * (i + 1), importe * (i + 1), usuarios[i], "Cuota anual", true);
            C("FacturacionGastoUsuarioManager", "SetFacturaGastoEspecialUsuario", usuarios[i],
                Id("select id from gasto_aplicacion_usuario where id_gasto_especial_usuario = @p0 and id_usuario = @p1", gasto, usuarios[i]), f, primero + i);
        }
        return f;
    }
    static int FacturaDe(int usuario, int f) { return Id("select id from factura where id_usuario = @p0 and id_facturacion = @p1", usuario, f); }

    // Job 71: a charge per hectare on one use, a parcel's uses and (in a transaction) all uses; a
    // new price recomputes them; a payer type outside GastoEspecial_conf.xml's list is refused, on save
    // and on update.
    [Fact]
    public void J71_GastoEspecialSobreUsos()
    {
        int ana = Usuario("Usos" + Suf()), p1 = Parcela(ana, 2), p2 = Parcela(ana, 3);
        int gasto = N("GastoEspecialManager", "SaveGastoEspecial", "6000", "hectarea", "Limpieza " + Suf(), "acequias", 10.0, "agua");
        Ok("GastoEspecialManager", "SaveGastoAplicacion", false, UsoDe(p1), gasto);
        Ok("GastoEspecialManager", "SaveGastoAplicacionByParcela", p2.ToString(), gasto);
        Assert.Equal(new[] { "20", "30" }, C("GastoEspecialManager", "GetGastosAplicacionPorEspecial", gasto).Valores("TotalGasto").OrderBy(v => v));
        Ok("GastoEspecialManager", "RefreshGasto", gasto, 12.5);
        Assert.Equal(62.5, Num("select sum(total_gasto) from gasto_aplicacion where id_gasto_especial = @p0", gasto));

        int todos = N("GastoEspecialManager", "SaveGastoEspecial", "6000", "hectarea", "Todos " + Suf(), "", 1.0, "agua");
        Ok("GastoEspecialManager", "SaveAllUsos", false, todos, Transaccion());
        Assert.Equal(1, Id("select count(*) from gasto_aplicacion where id_gasto_especial = @p0 and id_uso = @p1", todos, UsoDe(p2)));
        Assert.Contains("GastoEspecial-SetTipoPagador-1", Errores(C("GastoEspecialManager", "SaveGastoEspecial", "6000", "h", "Mal", "", 1.0, "otro")));
        XElement mal = C("GastoEspecialManager", "UpdateGastoEspecial", todos, "6000", "hectarea", "Todos", "", 1.0, "otro");
        Assert.Null(mal.Valor("Id"));
        Assert.Contains("GastoEspecial-SetTipoPagador-1", Errores(mal));

        // A billed row, updated, keeps its invoice.
        int f = Facturacion("Usos " + Suf()), fila = Id("select id from gasto_aplicacion where id_gasto_especial = @p0 and id_uso = @p1", gasto, UsoDe(p1));
        N("GastoEspecialManager", "SetFacturacionGastoEspecial", gasto, f);
        C("FacturacionGastoUsoManager", "SetFacturaGastoEspecialUsuario", ana, gasto, f, "agua", 9001);
        Ok("GastoEspecialManager", "UpdateGastoAplicacionPorEspecial", fila, true, UsoDe(p1), gasto, null);
        Assert.Equal(FacturaDe(ana, f), Id("select coalesce(id_factura, 0) from gasto_aplicacion where id = @p0", fila));
    }

    // Job 72: a charge per user: one user, all users, a credit note copied from it (negative
    // totals); applied rows saved, updated and deleted through GastoAplicacionUsuarioManager.
    [Fact]
    public void J72_GastoEspecialPorUsuario()
    {
        int ana = Usuario("Cuota" + Suf());
        int gasto = N("GastoEspecialUsuarioManager", "SaveGastoEspecialUsuario", "7000", "cuota anual", "Cuota " + Suf());
        Ok("GastoEspecialUsuarioManager", "SaveGastoAplicacion", gasto, 2.0, 15.0, 30.0, ana, "Cuota", true);
        // Updated while not yet invoiced (invoice 0), without transaction.
        Ok("GastoEspecialUsuarioManager", "UpdateGastoAplicacionUsuarioPorEspecial", Id("select id from gasto_aplicacion_usuario where id_gasto_especial_usuario = @p0", gasto),
            gasto, 2.0, 15.0, 30.0, ana, "Cuota anual", true, 0, null);
        Assert.Equal("Cuota anual", Db.Scalar("select concepto from gasto_aplicacion_usuario where id_gasto_especial_usuario = @p0 and id_factura is null", gasto));
        int todos = N("GastoEspecialUsuarioManager", "SaveGastoEspecialUsuario", "7000", "", "Todos " + Suf());
        Ok("GastoEspecialUsuarioManager", "SaveAllUsuarios", todos, 1.0, 5.0, 5.0, "Socio", true, -1);
        Assert.Equal(Id("select count(*) from usuario where apellido1 <> '<no asignado>'"), Id("select count(*) from gasto_aplicacion_usuario where id_gasto_especial_usuario = @p0", todos));
        string abono = "Abono " + Suf();
        Ok("GastoEspecialUsuarioManager", "CopyGastoUsuario", gasto, abono, "abono");
        Assert.Equal(-30.0, Num("select a.total from gasto_aplicacion_usuario a join gasto_especial_usuario g on g.id = a.id_gasto_especial_usuario where g.nombre = @p0", abono));

        N("GastoAplicacionUsuarioManager", "SaveGastoAplicacionUsuario", 3.0, 4.0, 12.0, "Extra", ana, gasto);
        int extra = Id("select id from gasto_aplicacion_usuario where concepto = 'Extra' and id_usuario = @p0", ana);
        Ok("GastoAplicacionUsuarioManager", "UpdatePartialGastoAplicacionUsuario", extra.ToString(), 1.0, 4.0, 4.0);
        Assert.Equal(4.0, Num("select total from gasto_aplicacion_usuario where id = @p0", extra));
        Ok("GastoAplicacionUsuarioManager", "DeleteGastoAplicacionUsuario", extra);
        Assert.Equal(0, Id("select count(*) from gasto_aplicacion_usuario where id = @p0", extra));
    }

    // Job 73: a charge per parcel, by irrigated hectares (one parcel) or fixed (all parcels).
    [Fact]
    public void J73_GastoEspecialPorParcela()
    {
        int p = Parcela(Usuario("Parc" + Suf()), 4);
        int gasto = N("GastoEspecialParcelaManager", "SaveGastoEspecialParcela", "6100", "hectarea", "Camino " + Suf(), "", 2.5, 0.0);
        Ok("GastoEspecialParcelaManager", "SaveGastoAplicacionParcela", p, gasto);
        Assert.Equal(new[] { "10" }, C("GastoEspecialParcelaManager", "GetGastosAplicacionParcela", gasto).Valores("TotalGasto"));
        int fijo = N("GastoEspecialParcelaManager", "SaveGastoEspecialParcela", "6100", "fijo", "Fijo " + Suf(), "", 0.0, 7.0);
        Ok("GastoEspecialParcelaManager", "SaveAllParcelas", fijo, Transaccion());
        Assert.Equal(7.0, Num("select total_gasto from gasto_aplicacion_parcela where id_gasto_especial_parcela = @p0 and id_parcela = @p1", fijo, p));
        Assert.Equal(Id("select count(*) from parcela"), Id("select count(*) from gasto_aplicacion_parcela where id_gasto_especial_parcela = @p0", fijo));
    }

    // Job 73: updating a billed parcel charge, and one of its billed rows, keeps the run and the
    // invoice, so the charge is not listed as unbilled again.
    [Fact]
    public void J73_ActualizarGastoParcelaFacturado()
    {
        int ana = Usuario("ParcFact" + Suf()), p = Parcela(ana, 4), f = Facturacion("Parcelas " + Suf()), tr = Transaccion();
        string nombre = "Camino " + Suf();
        int gasto = N("GastoEspecialParcelaManager", "SaveGastoEspecialParcela", "6100", "hectarea", nombre, "", 2.5, 0.0);
        Ok("GastoEspecialParcelaManager", "SaveGastoAplicacionParcela", p, gasto);
        N("GastoEspecialParcelaManager", "UpdateGastoEspecialParcelaTransaccion", gasto, "6100", "hectarea", nombre, "", 2.5, 0.0, f, tr);
        Ok("GastoEspecialParcelaManager", "EjecutaTransaccion", gasto, tr);
        C("FacturacionGastoParcelaManager", "SetFacturaGastoEspecialParcelaUsuario", ana, gasto, f, 9001);
        int fila = Id("select id from gasto_aplicacion_parcela where id_gasto_especial_parcela = @p0", gasto);

        N("GastoEspecialParcelaManager", "UpdateGastoEspecialParcela", gasto, "6100", "hectarea", nombre, "Revisado", 3.0, 0.0);
        tr = Transaccion();
        Ok("GastoEspecialParcelaManager", "UpdateGastoAplicacionParcela", fila, p, gasto, tr);
        Ok("GastoEspecialParcelaManager", "EjecutaTransaccion", gasto, tr);
        Assert.Equal(12.0, Num("select total_gasto from gasto_aplicacion_parcela where id = @p0", fila));
        Assert.Equal(new[] { f, FacturaDe(ana, f) }, new[] { Id("select coalesce(id_facturacion, 0) from gasto_especial_parcela where id = @p0", gasto),
            Id("select coalesce(id_factura, 0) from gasto_aplicacion_parcela where id = @p0", fila) });
        Assert.DoesNotContain(Filas(C("FacturacionGastoParcelaManager", "GetGastosEspecialesParcelasSinFacturar")), r => r["id"] == gasto.ToString());
    }

    // Job 74: charges on consumption (metered total, concessions total, tiers of m3 per hectare),
    // queued in a transaction until EjecutaTransaccion.
    [Fact]
    public void J74_GastoEspecialPorConsumoConTramos()
    {
        int ana = Usuario("Consumo" + Suf());
        int[] red = Red(0.1);
        int uso = UsoEnHidrante(ana, Parcela(ana, 2), red[1], true);
        Contador(uso, 12346);
        Concesion(uso, 10000);
        string ug = red[0].ToString();
        int gasto = N("GastoEspecialConsumoManager", "SaveGastoEspecialConsumo", "6200", "Derrama " + Suf(), "", "01/01/2024", "31/12/2024", "contadores", ug);
        int tramo = N("GastoEspecialConsumoManager", "SaveTramoConsumoDerramaSinTransaccion", "euros/1000m3", "total", 25.0, 0, 0, gasto);
        int tr = int.Parse(R("GastoEspecialConsumoManager", "AddTransaccion"));
        Ok("GastoEspecialConsumoManager", "SetGastoAplicacionConsumoContadorTotal", "Contador", "", 25.0, "01/01/2024", "31/12/2024", tramo, gasto, tr, "Todos", ug);
        Ok("GastoEspecialConsumoManager", "SetGastoAplicacionConsumoConcesionesTotal", "Vales", "", 30.0, "01/01/2024", "31/12/2024", tramo, gasto, tr, "Todos", ug);
        Assert.Equal(0, Id("select count(*) from gasto_aplicacion_consumo where id_usuario = @p0", ana));
        Ok("GastoEspecialConsumoManager", "EjecutaTransaccion", gasto, tr);
        Assert.Equal(308.65, Num("select total from gasto_aplicacion_consumo where id_usuario = @p0 and concepto = 'Contador'", ana));
        Assert.Equal(300.0, Num("select total from gasto_aplicacion_consumo where id_usuario = @p0 and concepto = 'Vales'", ana));
        // A row loaded by its id: billed to a run (the invoice takes its total, the row its invoice,
        // listed by invoice) and deleted.
        int f = Facturacion("Derrama " + Suf()), contador = Id("select id from gasto_aplicacion_consumo where id_usuario = @p0 and concepto = 'Contador'", ana);
        int vales = Id("select id from gasto_aplicacion_consumo where id_usuario = @p0 and concepto = 'Vales'", ana);
        C("FacturacionGastoUsuarioManager", "SetFacturaGastoEspecialConsumoUsuario", ana, contador, f, 9001);
        Assert.Equal(308.65, Num("select total_factura from factura where id = @p0", FacturaDe(ana, f)));
        Assert.Equal(FacturaDe(ana, f), Id("select coalesce(id_factura, 0) from gasto_aplicacion_consumo where id = @p0", contador));
        Assert.Equal(new[] { 308.65 }, C("GastoEspecialConsumoManager", "GetGastosAplicacionByFactura", FacturaDe(ana, f)).Valores("Total")
            .Select(v => Math.Round(double.Parse(v, System.Globalization.CultureInfo.InvariantCulture), 2)));
        Ok("GastoEspecialConsumoManager", "DeleteGastoAplicacionConsumo", vales);
        Assert.Equal(0, Id("select count(*) from gasto_aplicacion_consumo where id = @p0", vales));

        // Over 2 ha, 5000 m3/ha of concessions and 6173 m3/ha metered: 0-1000 at 10, 1000-4000 at 20,
        // 4000-9000 at 40 per 1000 m3, the part within each tier; a tier nobody reaches (9000-12000) is no failure.
        Func<string, string, double[]> tramos = (tipo, metodo) =>
        {
            int g = N("GastoEspecialConsumoManager", "SaveGastoEspecialConsumo", "6200", "Tramos " + Suf(), "", "01/01/2024", "31/12/2024", tipo, ug);
            foreach (var t in new[] { new[] { 0, 1000, 10 }, new[] { 1000, 4000, 20 }, new[] { 4000, 9000, 40 }, new[] { 9000, 12000, 80 } })
                N("GastoEspecialConsumoManager", "SaveTramoConsumoDerramaSinTransaccion", "euros/1000m3", "tramos", (double)t[2], t[0], t[1], g);
            Ok("GastoEspecialConsumoManager", metodo, g, "Todos", ug, "pagadoragua", false);
            return Enumerable.Range(0, 3).Select(i => Num("select a.total from gasto_aplicacion_consumo a join tramo_consumo_derrama t on "
                + "t.id = a.id_tramo_consumo_derrama where t.id_gasto_especial_consumo = @p0 and a.id_usuario = @p1 order by t.limite_inferior offset @p2 limit 1", g, ana, i)).ToArray();
        };
        Assert.Equal(new[] { 20.0, 120.0, 80.0 }, tramos("concesiones", "SetGastoAplicacionConsumoConcesionesTramos"));
        Assert.Equal(new[] { 20.0, 120.0, 173.84 }, tramos("contadores", "SetGastoAplicacionConsumoContadoresTramos"));

        // A tier in euros/m3, for which no rows are built, fails, and the call says so though a later tier is billed.
        foreach (string metodo in new[] { "SetGastoAplicacionConsumoConcesionesTramos", "SetGastoAplicacionConsumoContadoresTramos" })
        {
            int g = N("GastoEspecialConsumoManager", "SaveGastoEspecialConsumo", "6200", "Mixto " + Suf(), "", "01/01/2024", "31/12/2024", "concesiones", ug);
            N("GastoEspecialConsumoManager", "SaveTramoConsumoDerramaSinTransaccion", "euros/m3", "tramos", 0.01, 0, 1000, g);
            N("GastoEspecialConsumoManager", "SaveTramoConsumoDerramaSinTransaccion", "euros/1000m3", "tramos", 20.0, 1000, 4000, g);
            Assert.Equal("false", R("GastoEspecialConsumoManager", metodo, g, "Todos", ug, "pagadoragua", false));
        }

        // Under 6000 m3/ha of concessions at 30 (cobro false), by water payer with transfers: a payer
        // of 2 + 2 ha let to two tenants, one exporting 1000 m3, with 2000 m3 gets one row on his own
        // area and water, (2000 / 4 - 6000) * 4 / 1000 * 30 = -660; a payer of 0 ha with no
        // concession (another unit) gets no row, with or without transfers, and fails nothing.
        Func<int, int, int, int> usoDe = (titular, arrendatario, hidrante) => UsoEnHidrante(titular, Parcela(titular, 2), hidrante, true, arrendatario);
        int pagador = Usuario("Pagador" + Suf()), cero = Usuario("Cero" + Suf()), arrienda = Usuario("Arrienda" + Suf());
        int[] red2 = Red(0.1), red3 = Red(0.1);
        Ok("UsuarioManager", "SetAguaExportar", arrienda.ToString(), 1000);
        Concesion(usoDe(pagador, arrienda, red2[1]), 2000);
        usoDe(pagador, Usuario("Arrienda" + Suf()), red2[1]);
        Ok("UsoAgricolaManager", "UpdateSuperficie", usoDe(cero, cero, red3[1]), 0.0);
        tr = int.Parse(R("GastoEspecialConsumoManager", "AddTransaccion"));
        Ok("GastoEspecialConsumoManager", "SetGastoAplicacionConsumoConcesionesAPartirDe", "Cupo", "", 30.0, "01/01/2024", "31/12/2024", tramo, gasto, tr, "Todos", red2[0].ToString(), 6000, "pagadoragua", true, false);
        foreach (bool traspasos in new[] { true, false })
            Ok("GastoEspecialConsumoManager", "SetGastoAplicacionConsumoConcesionesAPartirDe", "Cupo", "", 30.0, "01/01/2024", "31/12/2024", tramo, gasto, tr, "Todos", red3[0].ToString(), 6000, "pagadoragua", traspasos, false);
        Ok("GastoEspecialConsumoManager", "EjecutaTransaccion", gasto, tr);
        Assert.Equal(new[] { 1.0, -660.0 }, new[] { "count(*)", "sum(total)" }.Select(c => Num("select " + c + " from gasto_aplicacion_consumo where id_usuario = @p0 and concepto = 'Cupo'", pagador)));
        Assert.Equal(0, Id("select count(*) from gasto_aplicacion_consumo where id_usuario = @p0", cero));
    }

    // Job 74: a consumption charge put in a run, directly or within a transaction, keeps its
    // period, type and units, which the invoices read.
    [Fact]
    public void J74_GastoConsumoEnFacturacion()
    {
        int f = Facturacion("Derrama " + Suf()), tr = int.Parse(R("GastoEspecialConsumoManager", "AddTransaccion"));
        Func<string, int> gasto = n => N("GastoEspecialConsumoManager", "SaveGastoEspecialConsumo", "6200", n, "", "01/01/2024", "31/12/2024", "contadores", "12");
        Func<int, string> fila = g => Db.Scalar("select concat_ws(' ', to_char(fecha_inicio, 'DD/MM/YYYY'), to_char(fecha_fin, 'DD/MM/YYYY'), tipo_consumo, filtrounidades, id_facturacion) "
            + "from gasto_especial_consumo where id = @p0", g).ToString();
        string nombre = "Derrama " + Suf();
        int directo = gasto("Directo " + Suf()), enTransaccion = gasto(nombre);
        N("GastoEspecialConsumoManager", "SetFacturacionGastoEspecial", directo, f);
        N("GastoEspecialConsumoManager", "UpdateGastoEspecialConsumoTransaccion", enTransaccion, "6200", nombre, "", f, tr);
        Ok("GastoEspecialConsumoManager", "EjecutaTransaccion", enTransaccion, tr);
        string esperado = "01/01/2024 31/12/2024 contadores 12 " + f;
        Assert.Equal(new[] { esperado, esperado }, new[] { fila(directo), fila(enTransaccion) });
    }

    // Job 74: updating a consumption charge already in a run keeps the run, so the charge is not
    // listed as unbilled again.
    [Fact]
    public void J74_ActualizarGastoConsumoFacturado()
    {
        int f = Facturacion("Derrama " + Suf());
        string nombre = "Derrama " + Suf();
        int gasto = N("GastoEspecialConsumoManager", "SaveGastoEspecialConsumo", "6200", nombre, "", "01/01/2024", "31/12/2024", "contadores", "");
        N("GastoEspecialConsumoManager", "SetFacturacionGastoEspecial", gasto, f);
        N("GastoEspecialConsumoManager", "UpdateGastoEspecialConsumo", gasto, "6200", nombre, "Revisada", "01/01/2024", "31/12/2024", "contadores", "");
        Assert.Equal(f, Id("select coalesce(id_facturacion, 0) from gasto_especial_consumo where id = @p0", gasto));
        Assert.DoesNotContain(Filas(C("FacturacionGastoDerramaManager", "GetGastosDerramasSinFacturar")), r => r["id"] == gasto.ToString());
    }

    // Job 75: per irrigated hectare: the area of concessions with irrigation service rounded up to
    // the half hectare (2.3 -> 2.5) at the price; the concessions are stamped with the row.
    [Fact]
    public void J75_GastoPorHectareaRegada()
    {
        int ana = Usuario("HaRiego" + Suf()), eva = Usuario("Precario" + Suf());
        int concesion = Concesion(UsoEnHidrante(ana, Parcela(ana, 2.3), Red(0.1)[1], true), 500), precaria = Concesion(UsoDe(Parcela(eva, 0, 1.2)), 500);
        int gasto = N("GastoHaRiegoManager", "SaveGastoHaRiego", "6300", "Riego " + Suf(), "", 40.0, "01/01/2024", "31/12/2024", "media"), tr = Transaccion();
        Ok("GastoHaRiegoManager", "SetGastoAplicacionHaRiegoMediaHectareaSuperior", gasto, "01/01/2024", "31/12/2024", 40.0, tr);
        Ok("GastoHaRiegoManager", "EjecutaTransaccion", gasto, tr);
        int fila = Id("select id from gasto_aplicacion_ha_riego where id_gasto = @p0 and id_usuario = @p1", gasto, ana);
        Assert.Equal(new[] { 2.5, 100.0 }, new[] { "superficie", "total" }.Select(c => Num("select " + c + " from gasto_aplicacion_ha_riego where id = @p0", fila)));
        Assert.Equal(fila, Id("select id_gasto_ha_riego from concesion where id = @p0", concesion));
        // A user with only a provisional use (1.2 ha) is charged and stamped too.
        int filaEva = Id("select id from gasto_aplicacion_ha_riego where id_gasto = @p0 and id_usuario = @p1", gasto, eva);
        Assert.Equal(new[] { 1.5, 60.0 }, new[] { "superficie", "total" }.Select(c => Num("select " + c + " from gasto_aplicacion_ha_riego where id = @p0", filaEva)));
        Assert.Equal(filaEva, Id("select id_gasto_ha_riego from concesion where id = @p0", precaria));
        // An edit of the charge keeps its billing run.
        int f = Facturacion("HaRiego " + Suf());
        N("GastoHaRiegoManager", "SetFacturacionGastoHaRiego", gasto, f);
        N("GastoHaRiegoManager", "UpdateGastoHaRiego", gasto, "6300", "Riego " + Suf(), "", 45.0, "01/01/2024", "31/12/2024", "", "media");
        Assert.Equal(f, Id("select id_facturacion from gasto_especial_ha_riego where id = @p0 and precio = 45", gasto));

        // Compensation hours at 3 EUR/h, 100 m3 an hour: a user with 10 hours who used 500 m3 (5 hours) is credited 15.
        int luis = Usuario("Compensa" + Suf());
        Db.Scalar("update usuario set horascompensacion = 10 where id = @p0", luis);
        Contador(UsoDe(Parcela(luis, 1)), 500);
        int horas = N("GastoHaRiegoManager", "SaveGastoHaRiego", "6300", "Horas " + Suf(), "", 3.0, "01/01/2024", "31/12/2024", "horas");
        tr = Transaccion();
        Ok("GastoHaRiegoManager", "SetGastoAplicacionHorasCompensacion", horas, "01/01/2024", "31/12/2024", 3.0, 100, tr);
        Ok("GastoHaRiegoManager", "EjecutaTransaccion", horas, tr);
        Assert.Equal(-15.0, Num("select total from gasto_aplicacion_ha_riego where id_gasto = @p0 and id_usuario = @p1", horas, luis));
    }

    // Job 77: a run is created, loaded and updated in a transaction (IVA, second due date); a name
    // longer than Facturacion_conf.xml allows returns its Error.
    [Fact]
    public void J77_CrearFacturacion()
    {
        string nombre = "Semestre " + Suf();
        int id = Facturacion(nombre);
        Assert.Equal(nombre, C("FacturacionManager", "LoadFacturacion", id).Valor("Nombre"));
        int tr = Transaccion();
        N("FacturacionManager", "UpdateFacturacion", id, false, true, true, nombre, "15/07/2024", "15/08/2024", "01/01/2024", "30/06/2024", true, true, "15/09/2024", tr);
        Ok("FacturacionManager", "EjecutaTransaccion", id, tr);
        Assert.Equal(new DateTime(2024, 9, 15), Db.Scalar("select fecha_segundo_vencimiento from facturacion where id = @p0 and coniva", id));
        Assert.Contains("Facturacion-SetNombre-1", Errores(C("FacturacionManager", "SaveFacturacion", false, true, true, new string('x', 101),
            "15/07/2024", "15/08/2024", "01/01/2024", "30/06/2024", false, false, "")));
    }

    // Job 78: what a run would bill: each kind of charge still without run, the unbilled metered
    // consumption priced per user, a run's charges per user and their accounts.
    [Fact]
    public void J78_VistaPreviaFacturacion()
    {
        int ana = Usuario("Prev" + Suf());
        Contador(UsoEnHidrante(ana, Parcela(ana, 1), Red(0.05)[1], false), 3000);
        var importe = C("FacturacionConsumoManager", "GetImporteConsumosUsosContador", "01/01/2024", "31/12/2024", ana);
        Assert.Equal(new[] { "150", "3000" }, new[] { "sum_importe", "sum_consumo" }.Select(k => decimal.Parse(Campo(importe, k)).ToString("0.##")));

        string s = Suf();
        int uso = N("GastoEspecialManager", "SaveGastoEspecial", "6001", "hectarea", "PrevUso " + s, "", 10.0, "agua");
        int usuario = N("GastoEspecialUsuarioManager", "SaveGastoEspecialUsuario", "7001", "", "PrevUsu " + s);
        N("GastoEspecialParcelaManager", "SaveGastoEspecialParcela", "6101", "fijo", "PrevPar " + s, "", 0.0, 5.0);
        N("GastoEspecialConsumoManager", "SaveGastoEspecialConsumo", "6201", "PrevCon " + s, "", "01/01/2024", "31/12/2024", "contadores", "");
        N("GastoHaRiegoManager", "SaveGastoHaRiego", "6301", "PrevHa " + s, "", 40.0, "01/01/2024", "31/12/2024", "media");
        foreach (string m in new[] { "GastoUso|GetGastosEspecialesUsos", "GastoUsuario|GetGastosEspecialesUsuario", "GastoParcela|GetGastosEspecialesParcelas",
            "GastoDerrama|GetGastosDerramas", "GastoHaRiego|GetGastosHaRiego" })
            Assert.Contains(Filas(C("Facturacion" + m.Split('|')[0] + "Manager", m.Split('|')[1] + "SinFacturar")), fila => fila["nombre"].EndsWith(s));

        C("GastoEspecialManager", "SaveGastoAplicacion", false, UsoDe(Parcela(ana, 3)), uso);
        C("GastoEspecialUsuarioManager", "SaveGastoAplicacion", usuario, 1.0, 20.0, 20.0, ana, "Cuota", true);
        int f = Facturacion("Prev " + s);
        N("GastoEspecialManager", "SetFacturacionGastoEspecial", uso, f);
        N("GastoEspecialUsuarioManager", "SetFacturacionGastoEspecial", usuario, f);
        Assert.Equal("30", Campo(C("FacturacionGastoUsoManager", "GetGastosEspecialesUsos", f, ana), "sum_importe"));
        Assert.Equal("20", Campo(C("FacturacionGastoUsuarioManager", "GetGastosEspecialesUsuario", f, ana), "sum_importe"));
        Assert.Contains(Filas(C("FacturacionManager", "GetUsuariosConGastos")), fila => fila["usuario_id"] == ana.ToString());
        Assert.Equal(new[] { "6001", "7001" }, Filas(C("FacturacionManager", "GetGastosFacturacion", f)).Select(fila => fila["cuenta_contabilidad"]).OrderBy(v => v));
    }

    // Job 79: GenerarFacturacion bills each user's charges of the run and the concessions of the
    // period (at his unit's water price), numbered on from the first number; a user with neither
    // gets no invoice nor number; CheckIva adds 21 %; GetLista totals the run.
    [Fact]
    public void J79_GenerarFacturas()
    {
        int ana = Usuario("Fac" + Suf()), luis = Usuario("Fac" + Suf()), sin = Usuario("Fac" + Suf());
        int anyo = Azar.Next(2100, 2900); // the run bills every concession of its period: one of its own
        Concesion(UsoEnHidrante(luis, Parcela(luis, 1), Red(0.05)[1], false), 4000, anyo);
        int f = Facturacion("Anual " + Suf(), true), gasto = N("GastoEspecialUsuarioManager", "SaveGastoEspecialUsuario", "7050", "Cuota", "Cuota " + Suf());
        C("GastoEspecialUsuarioManager", "SaveGastoAplicacion", gasto, 1.0, 100.0, 100.0, ana, "Cuota anual", true);
        N("GastoEspecialUsuarioManager", "SetFacturacionGastoEspecial", gasto, f);
        C("FacturacionManager", "GenerarFacturacion", "01/01/" + anyo, "31/12/" + anyo, f, true, true, 7001);
        Assert.Equal("7001,7002", Db.Scalar("select string_agg(numero::text, ',' order by numero) from factura where id_facturacion = @p0", f));
        Assert.Equal(0, Id("select count(*) from factura where id_usuario = @p0", sin));
        Assert.Equal(new[] { 4000.0, 200.0 }, new[] { "consumo_total", "importe_consumo" }.Select(c => Num("select " + c + " from factura where id = @p0", FacturaDe(luis, f))));
        Ok("FacturacionManager", "CheckIva", f);
        Assert.Equal(new[] { 121.0, 42.0 }, new[] { "total_factura", "iva" }.Select((c, i) => Num("select " + c + " from factura where id = @p0", FacturaDe(i == 0 ? ana : luis, f))));
        Assert.Equal("363", decimal.Parse(C("FacturacionManager", "GetLista", "facturacion.id = factura.id_facturacion and facturacion.id = " + f).Valor("ImporteTotal"),
            System.Globalization.CultureInfo.InvariantCulture).ToString("0.##"));
    }

    // Job 79 by parts: the user's unbilled concessions, a charge on him and one on his use go to his
    // invoice of the run, each row stamped with it (a second pass bills nothing again); the invoice's
    // concession detail and (job 82) the listing of the run's charges on uses.
    [Fact]
    public void J79_FacturarPorPartes()
    {
        int ana = Usuario("Partes" + Suf()), anyo = Azar.Next(2100, 2900);
        int uso = UsoEnHidrante(ana, Parcela(ana, 2), Red(0.1)[1], true);
        Concesion(uso, 1000, anyo);
        Concesion(uso, 500, anyo);
        int f = Facturacion("Partes " + Suf());
        string ini = "01/01/" + anyo, fin = "31/12/" + anyo;
        C("FacturacionConsumoManager", "SetFacturaConcesionesUsuario", ana, f, ini, fin, 9001);
        int factura = FacturaDe(ana, f);
        Assert.Equal(new[] { 1500.0, 150.0 }, new[] { "consumo_total", "importe_consumo" }.Select(c => Num("select " + c + " from factura where id = @p0", factura)));
        int gasto = N("GastoEspecialUsuarioManager", "SaveGastoEspecialUsuario", "7050", "", "Cuota " + Suf());
        C("GastoEspecialUsuarioManager", "SaveGastoAplicacion", gasto, 1.0, 30.0, 30.0, ana, "Cuota", true);
        int aplicado = Id("select id from gasto_aplicacion_usuario where id_gasto_especial_usuario = @p0", gasto);
        C("FacturacionGastoUsuarioManager", "SetFacturaGastoEspecialUsuario", ana, aplicado, f, 9001);
        string acequia = "Acequia " + Suf();
        int gastoUso = N("GastoEspecialManager", "SaveGastoEspecial", "6000", "hectarea", acequia, "", 10.0, "agua");
        Ok("GastoEspecialManager", "SaveGastoAplicacion", false, uso, gastoUso);
        N("GastoEspecialManager", "SetFacturacionGastoEspecial", gastoUso, f);
        C("FacturacionGastoUsoManager", "SetFacturaGastoEspecialUsuario", ana, gastoUso, f, "agua", 9001);
        C("FacturacionConsumoManager", "SetFacturaConcesionesUsuario", ana, f, ini, fin, 9001);
        Assert.Equal(200.0, Num("select total_factura from factura where id = @p0", factura));
        Assert.Equal(factura, Id("select id_factura from gasto_aplicacion_usuario where id = @p0", aplicado));
        Assert.Equal(factura, Id("select id_factura from gasto_aplicacion where id_gasto_especial = @p0", gastoUso));
        Assert.Contains(acequia, TextoPdf(R("InformeFacturacionManager", "GenerarPdfGastosEspecialesUsosConUsuarios", f)));
        Assert.Equal(new[] { "1000", "500" }, Filas(C("FacturacionConsumoManager", "GetConsumoConcesiones", ini, fin, ana, factura)).Select(r => r["consumo_total"]).OrderBy(v => v));

        // By hydrant: a pass on one hydrant leaves the user's use on another hydrant of the same
        // unit to that hydrant's pass (concessions, then meters).
        int luis = Usuario("Partes" + Suf());
        int[] red = Red(0.1);
        int h2 = N("PuntoHidranteManager", "SavePuntoHidrante", 30.0, false, "", Id("select id_secundario_toma from punto_hidrante where id = @p0", red[1]),
            false, "H" + Suf(), "", 6.0, 4.0, false, "", "manual", "", "");
        int u1 = UsoEnHidrante(luis, Parcela(luis, 1), red[1], true), u2 = UsoEnHidrante(luis, Parcela(luis, 1), h2, true);
        Concesion(u1, 300, anyo);
        Concesion(u2, 200, anyo);
        foreach (int h in new[] { red[1], h2 }) C("FacturacionConsumoManager", "SetFacturaConcesionesHidrante", h, f, ini, fin, 9101);
        Assert.Equal(500.0, Num("select consumo_total from factura where id = @p0", FacturaDe(luis, f)));
        Contador(u1, 3000);
        Contador(u2, 2000);
        foreach (int h in new[] { red[1], h2 }) C("FacturacionConsumoManager", "SetFacturaContadoresHidrante", h, f, "01/01/2024", "31/12/2024", 9101);
        Assert.Equal(5500.0, Num("select consumo_total from factura where id = @p0", FacturaDe(luis, f)));
    }

    // Job 80: the invoices of a run as PDF with the logo and the chart of the user's metered m3/ha
    // against the run's average (Tmp/chartFact<id>.jpg, drawn by the DataVisualization stand-in).
    [Fact]
    public void J80_FacturasPdfConGrafico()
    {
        Comunidad();
        int ana = Usuario("Pdf" + Suf());
        Contador(UsoEnHidrante(ana, Parcela(ana, 2), Red(0.1)[1], true), 6000);
        int f = Facturacion("Contadores " + Suf());
        C("FacturacionConsumoManager", "SetFacturaContadoresUsuario", ana, f, "01/01/2024", "31/12/2024", 3001);
        string texto = TextoPdf(R("InformeFacturacionManager", "GenerarPdfFacturas", "Contadores", "01/01/2024", "31/12/2024", "15/01/2025", f, true, false, true,
            false, false, false, true, true, true, true, true, true, "normal", false, false, false, 0, ana.ToString(), "", false, false));
        foreach (string t in new[] { "C.I.F. G44000008", "Nº factura 3001", "3.000,00", "Total factura 600,00" }) Assert.Contains(t, texto);
        Assert.True(new FileInfo(Tmp("chartFact" + FacturaDe(ana, f) + ".jpg")).Length > 1000);
    }

    // Job 81: receipts for the run's invoices of users paying without a bank account (with the
    // receipt logo); a user paying by bank gets none.
    [Fact]
    public void J81_Recibos()
    {
        Comunidad();
        string caja = "Caja" + Suf(), banco = "Banco" + Suf();
        int f = Facturacion(100, 4101, Usuario(caja), Usuario(banco, true));
        string texto = TextoPdf(R("InformeFacturacionManager", "GenerarRecibo", "nopreimpreso", f.ToString(), "", 1, "15/01/2025", "15/02/2025", "referencia"));
        Assert.Contains(caja, texto);
        Assert.Contains("100,00", texto);
        Assert.DoesNotContain(banco, texto);
    }

    static List<string> Celdas(string fichero)
    {
        using (var x = new OfficeOpenXml.ExcelPackage(new FileInfo(Tmp(fichero))))
            return x.Workbook.Worksheets[1].Cells.Select(c => Convert.ToString(c.Value)).ToList();
    }

    // Jobs 82-83: the run's invoice list, totals and charge listings (PDF) and spreadsheet; the
    // annual summary of every run per user (XLSX) and the year's invoices (PDF).
    [Fact]
    public void J82_J83_ListadosTotalesYResumenAnual()
    {
        Comunidad();
        string ana = "Lista" + Suf();
        int idAna = Usuario(ana, true), f = Facturacion(100, 4201, idAna, Usuario("Lista" + Suf()));
        Assert.Contains(ana, TextoPdf(R("InformeFacturacionManager", "GenerarPdfListadoFacturas", f)));
        Assert.Contains("300,00", TextoPdf(R("InformeFacturacionManager", "GenerarPdfTotalesFacturacion", f)));
        Assert.Contains("Cuota", TextoPdf(R("InformeFacturacionManager", "GenerarPdfGastosEspecialesUsuarios", f)));
        foreach (string m in new[] { "GenerarPdfGastosEspecialesUsosConUsuarios", "GenerarPdfGastosEspecialesConsumo" })
            Assert.EndsWith(".pdf", R("InformeFacturacionManager", m, f));
        Assert.Contains(Celdas(R("InformeFacturacionManager", "GenerarExcel", "conccc", f.ToString())), c => c.Contains(ana));
        // Two charges on her uses (one on 2 ha, one on 2 + 3 ha): 7 ha, and her per-user charge counted once.
        int p1 = Parcela(idAna, 2), p2 = Parcela(idAna, 3), x = N("GastoEspecialManager", "SaveGastoEspecial", "6000", "hectarea", "X " + Suf(), "", 1.0, "agua"),
            y = N("GastoEspecialManager", "SaveGastoEspecial", "6000", "hectarea", "Y " + Suf(), "", 1.0, "agua");
        foreach (int[] g in new[] { new[] { p1, x }, new[] { p1, y }, new[] { p2, y } }) Ok("GastoEspecialManager", "SaveGastoAplicacion", false, UsoDe(g[0]), g[1]);
        Db.Scalar("update gasto_aplicacion set id_factura = @p0 where id_gasto_especial in (@p1, @p2)", FacturaDe(idAna, f), x, y);
        using (var libro = new OfficeOpenXml.ExcelPackage(new FileInfo(Tmp(R("InformeFacturacionManager", "GenerarExcel", "conccc", f.ToString())))))
        {
            var hoja = libro.Workbook.Worksheets[1];
            int fila = Enumerable.Range(1, hoja.Dimension.End.Row).Single(n => hoja.Cells[n, 3].Text.StartsWith(ana));
            Assert.Equal(new[] { "7,0000", "1,0000" }, new[] { 12, 13 }.Select(c => hoja.Cells[fila, c].Text));
        }

        Assert.Contains(Celdas(R("InformeFacturacionManager", "GenerarExcelAnual")), c => c.StartsWith(ana));
        Assert.Contains(ana, TextoPdf(R("InformeFacturacionManager", "GenerarPDFFacturasAnual", false, false, false, false, false, false, false, true, true, true, true, true,
            "normal", false, 0, idAna.ToString(), "", false)));
    }

    // Job 84: a run's direct debits: Norma 19 fixed width (a record per debtor with his
    // account and amount, and the control total), SEPA fixed width and SEPA pain.008 XML (NbOfTxs,
    // CtrlSum, each debtor's IBAN and amount); a user without account goes to listado_sin_banco.pdf.
    [Fact]
    public void J84_RemesaNorma19()
    {
        int banco = BancoPrincipal();
        string sin = "SinBanco" + Suf();
        int ana = Usuario("N19" + Suf(), true), luis = Usuario("N19" + Suf(), true), f = Facturacion(100, 4401, ana, luis, Usuario(sin));
        Func<string, string, string> remesa = (tipo, formato) => R("FacturacionManager", "GenerarNorma19UnoTodos", f, tipo, "Cuota anual", 0.0, "20/02/2025",
            true, "CORE", "0", "ES", "", banco, false, formato, false, false);
        Assert.Equal("listado_norma_19.pdf,recn19.dat,listado_sin_banco.pdf", remesa("NOSEPA", "txt"));
        string[] lineas = File.ReadAllLines(Tmp("recn19.dat"));
        Assert.Equal(new[] { ana, luis }.Select((u, i) => "21000418" + Cuenta(u)[1] + Cuenta(u)[0] + (10000 * (i + 1)).ToString("D10")).OrderBy(l => l),
            lineas.Where(l => l.StartsWith("5680")).Select(l => l.Substring(68, 30)).OrderBy(l => l));
        Assert.Equal("0000030000", lineas.Single(l => l.StartsWith("5880")).Substring(88, 10));
        Assert.Contains(sin, TextoPdf("listado_sin_banco.pdf"));

        remesa("SEPA", "txt");
        Assert.Equal(2, File.ReadAllLines(Tmp("recn19.dat")).Count(l => l.StartsWith("03") && (l.Contains(Cuenta(ana)[2]) || l.Contains(Cuenta(luis)[2]))));
        Assert.Contains("recn19.xml", remesa("SEPA", "xml"));
        XNamespace ns = "urn:iso:std:iso:20022:tech:xsd:pain.008.001.02";
        var xml = XDocument.Load(Tmp("recn19.xml"));
        Assert.Equal(new[] { "2", "300" }, new[] { "NbOfTxs", "CtrlSum" }.Select(n => xml.Descendants(ns + "GrpHdr").Elements(ns + n).Single().Value));
        Assert.Equal(new[] { Cuenta(ana)[2] + " 100", Cuenta(luis)[2] + " 200" }.OrderBy(v => v), xml.Descendants(ns + "DrctDbtTxInf")
            .Select(t => t.Element(ns + "DbtrAcct").Descendants(ns + "IBAN").Single().Value + " " + t.Element(ns + "InstdAmt").Value).OrderBy(v => v));
    }

    // Job 85: transfers of a run's credit notes (negative invoices): fixed width (a 010
    // record per beneficiary: amount, bank, branch, account) and pain.001 XML, with the listing.
    [Fact]
    public void J85_RemesaNorma34()
    {
        int banco = BancoPrincipal();
        int ana = Usuario("N34" + Suf(), true), luis = Usuario("N34" + Suf(), true), f = Facturacion(-50, 4501, ana, luis);
        Func<string, string, string> remesa = (tipo, formato) => R("FacturacionManager", "GenerarNorma34Uno", f, tipo, "20/02/2025", "15/02/2025", "ES", "", banco, formato);
        Assert.Equal("listado_norma_34.pdf,recn34.dat", remesa("NOSEPA", "txt"));
        Assert.Equal(new[] { "000000005000" + "21000418" + Cuenta(ana)[0], "000000010000" + "21000418" + Cuenta(luis)[0] },
            File.ReadAllLines(Tmp("recn34.dat")).Where(l => l.StartsWith("0656") && l.Substring(26, 3) == "010").Select(l => l.Substring(29, 30)).OrderBy(v => v));
        Assert.Contains("N34", TextoPdf("listado_norma_34.pdf"));
        // One file per community account: the principal's takes its bank's users and those of a bank
        // where the community has no account.
        C("BancoManager", "SaveBanco", "3058", "Cajamar", "CCRIES2AXXX");
        int eva = Usuario("N34" + Suf());
        string[] cuentaEva = Cuenta(eva, "3058");
        C("BancoUsuarioManager", "SaveBancoUsuario", "3058", (9000 + eva % 1000).ToString(), cuentaEva[0], cuentaEva[1], "0418", eva.ToString(), true, cuentaEva[2].Substring(0, 4), "M-" + eva, "01/03/2024");
        int varios = Facturacion(-50, 4511, ana, eva);
        Assert.Contains("2100.dat", R("FacturacionManager", "GenerarNorma34Varios", varios, "NOSEPA", "20/02/2025", "15/02/2025", "ES", "", "txt").Split(','));
        Assert.Equal(new[] { "000000005000" + "21000418" + Cuenta(ana)[0], "000000010000" + "30580418" + cuentaEva[0] },
            File.ReadAllLines(Tmp("2100.dat")).Where(l => l.StartsWith("0656") && l.Substring(26, 3) == "010").Select(l => l.Substring(29, 30)).OrderBy(v => v));
        // SEPA fixed width: the 04 record counts its block's records (02, the 03s, 04), the 99 record the file's lines.
        Assert.Contains("recn34.dat", remesa("SEPA", "txt"));
        var sepa = File.ReadAllLines(Tmp("recn34.dat"));
        Assert.Equal(new[] { "0000000004", "0000000006" }, new[] { "04", "99" }.Select(r => sepa.Single(l => l.StartsWith(r)).Substring(30, 10)));
        Assert.Contains("recn34.xml", remesa("SEPA", "xml"));
        XNamespace ns = "urn:iso:std:iso:20022:tech:xsd:pain.001.001.03";
        var xml = XDocument.Load(Tmp("recn34.xml"));
        Assert.Equal(new[] { "2", "150" }, new[] { "NbOfTxs", "CtrlSum" }.Select(n => xml.Descendants(ns + "GrpHdr").Elements(ns + n).Single().Value));
        Assert.Equal(new[] { Cuenta(ana)[2] + " 50", Cuenta(luis)[2] + " 100" }.OrderBy(v => v), xml.Descendants(ns + "CdtTrfTxInf")
            .Select(t => t.Element(ns + "CdtrAcct").Descendants(ns + "IBAN").Single().Value + " " + t.Descendants(ns + "InstdAmt").Single().Value).OrderBy(v => v));
    }

    // A self-signed certificate with its key in Mono's LocalMachine/My store (X509Store.Add keeps
    // only the certificate there: the key goes to the container Mono's store looks up, the hex of
    // Mono.Security's certificate hash); returns it and the container. Mono's store gives the key to
    // BoringSSL as PKCS#8 with its numbers padded by zero bytes to full length, and BoringSSL refuses
    // a number whose leading zero byte precedes one below 0x80 (not minimally encoded; about 1 key in
    // 25): the server's certificate then comes without its key ("Signing key is not loaded"), so such
    // a key is made again.
    static X509Certificate2 Certificado(out CspParameters contenedor)
    {
        string dir = Tmp("cert" + Suf());
        Directory.CreateDirectory(dir);
        X509Certificate2 c;
        RSAParameters k;
        do
        {
            foreach (string args in new[] { "req -x509 -newkey rsa:2048 -nodes -keyout k.pem -out c.pem -days 30 -subj /CN=Regantes-jobs15",
                "pkcs12 -export -inkey k.pem -in c.pem -out c.pfx -passout pass:clave -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1" })
                Process.Start(new ProcessStartInfo("openssl", args) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardError = true }).WaitForExit();
            c = new X509Certificate2(Path.Combine(dir, "c.pfx"), "clave", X509KeyStorageFlags.Exportable);
            k = ((RSA)c.PrivateKey).ExportParameters(true);
        } while (new[] { k.D, k.P, k.Q, k.DP, k.DQ, k.InverseQ }.Any(n => n[0] == 0 && n[1] < 0x80));
        Type mono = Type.GetType("Mono.Security.X509.X509Certificate, Mono.Security, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756");
        byte[] hash = (byte[])mono.GetProperty("Hash").GetValue(Activator.CreateInstance(mono, c.RawData));
        contenedor = new CspParameters { KeyContainerName = string.Concat(hash.Select(b => b.ToString("X2"))), Flags = CspProviderFlags.UseMachineKeyStore };
        using (var clave = new RSACryptoServiceProvider(contenedor))
        {
            clave.ImportParameters(k);
            clave.PersistKeyInCsp = true; // saves the imported key (set before, it saves a new one)
        }
        Almacen(a => a.Add(c));
        return c;
    }
    static void Almacen(Action<X509Store> accion)
    {
        var almacen = new X509Store(StoreName.My, StoreLocation.LocalMachine);
        almacen.Open(OpenFlags.ReadWrite);
        accion(almacen);
        almacen.Close();
    }

    // Job 86: a public-body user with FACe centres: his invoice (over Electronica's lower
    // bound) is marked electronic, another user's isn't; the Facturae XML carries the number, the
    // buyer's NIF and the total; signed with a certificate of the store, the signature checks.
    [Fact]
    public void J86_FacturaElectronicaFirmada()
    {
        Comunidad();
        int ana = Usuario("Ayto" + Suf(), administracion: true), luis = Usuario("Face" + Suf());
        Ok("UsuarioManager", "SaveFACe", ana, "L01440001", "Plaza 1", "44600", "Alcañiz", "Teruel", "L01440002", "Plaza 1", "44600", "Alcañiz", "Teruel",
            "L01440003", "Plaza 1", "44600", "Alcañiz", "Teruel");
        int f = Facturacion(6000, 8601, ana, luis);
        Ok("FacturacionManager", "SetFacturasElectronicas", f);
        Assert.Equal(new[] { true, false }, new[] { ana, luis }.Select(u => (bool)Db.Scalar("select electronica from factura where id = @p0", FacturaDe(u, f))));

        var doc = XDocument.Load(Tmp(R("FacturacionManager", "GenerarFacturasElectronicas", f, "")));
        string nif = (string)Db.Scalar("select nif from usuario where id = @p0", ana);
        Assert.Equal(new[] { "8601", nif, "6000.00" }, new[] { doc.Descendants("InvoiceNumber").Single().Value,
            doc.Descendants("BuyerParty").Descendants("TaxIdentificationNumber").Single().Value, doc.Descendants("InvoiceTotal").Single().Value });

        CspParameters contenedor;
        X509Certificate2 cert = Certificado(out contenedor);
        try
        {
            Assert.Contains(cert.GetSerialNumberString(), C("FacturacionManager", "GetListaCertificados").Valores("id"));
            string firmado = R("FacturacionManager", "GenerarFacturasElectronicas", f, cert.GetSerialNumberString());
            Assert.EndsWith(".xsig", firmado);
            var firmada = new XmlDocument { PreserveWhitespace = true };
            firmada.Load(Tmp(firmado));
            var firma = new SignedXml(firmada);
            firma.LoadXml((XmlElement)firmada.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);
            Assert.True(firma.CheckSignature(cert, true));
            Assert.Contains(nif, firmada.OuterXml);
        }
        finally
        {
            Almacen(a => a.Remove(cert));
            using (var clave = new RSACryptoServiceProvider(contenedor)) { clave.PersistKeyInCsp = false; clave.Clear(); }
        }
    }

    // Job 87: a run's invoices by e-mail: the text is set, the invoices of users with an e-mail
    // marked, the 'Facturas Email' task queued and its Quartz job started under the database's name
    // (TaskEmail switches to it); its first run, right away, sends one invoice PDF through the
    // community's SMTP server (stubs/smtpsink) and marks it sent. Later runs come every 180 s
    // (fixed in TaskAdor: the client names only the job and the trigger), so the completion, one
    // run after the last invoice, isn't waited for.
    [Fact]
    public void J87_EnvioFacturasPorEmail()
    {
        int puerto = Azar.Next(26000, 27000), f = 0;
        string buzon = Tmp("smtp" + Suf()), textos = Path.Combine(Servidor.Raiz, "Ejecutable", "TextoEmailFacturas.xml"), original = File.ReadAllText(textos);
        var sumidero = Process.Start(new ProcessStartInfo("python3", Path.Combine(Servidor.Raiz, "stubs", "smtpsink", "smtpsink.py") + " " + puerto + " " + buzon) { UseShellExecute = false });
        try
        {
            Comunidad(puerto);
            int ana = Usuario("Mail" + Suf(), email: "ana@example.org");
            f = Facturacion(100, 8701, ana, Usuario("Mail" + Suf()));
            Ok("FacturacionManager", "SetTextoEmailFacturas", "Su factura", "Le adjuntamos su factura.");
            Assert.Equal(new[] { "Su factura", "Le adjuntamos su factura." }, C("FacturacionManager", "GetTextoEmailFacturas").Valores("item").Where(v => v.Length > 0));
            Ok("FacturacionManager", "SetEnviarPorEmail", f);
            Assert.Equal(new[] { FacturaDe(ana, f).ToString() }, C("FacturacionManager", "GetFacturasUsuariosConEmailByFacturacion", f, "").Valores("Id"));
            Ok("TaskAdorManager", "CreateTaskSendMailFacturacion", f, "{facturacion:'Run',fechaInicio:'01/01/2024',fechaFin:'31/12/2024',fechaEmision:'15/01/2025',"
                + "idFacturacion:" + f + ",logotipo:true,impreso:false,grafico:false,sinSaltoDetalles:false,peticionesParcela:false,peticionesHidrante:false,"
                + "contadores:false,gastosUsos:true,gastosUsuarios:true,gastosConsumo:true,gastosHaRiego:true,gastosParcela:true,opContentDetalle:'normal',"
                + "incRteFacturas:false,opCodDIR3:false,opCodUser:false,orden:0,listaGastosUsos:'',dobleCara:false}");
            Ok("TaskAdorManager", "StartTaskSendMail", Servidor.BaseDatos, "envio" + f);

            string eml = Path.Combine(buzon, "1.eml");
            // Right away; if the server already runs the job (a start before, within 180 s), its next run.
            for (int i = 0; i < 400 && !File.Exists(eml); i++) System.Threading.Thread.Sleep(500);
            string mensaje = File.ReadAllText(eml);
            Assert.Contains("X-Envelope-To: <ana@example.org>", mensaje);
            Assert.Contains("Subject: Su factura", mensaje);
            int adjunto = mensaje.IndexOf("\r\n\r\n", mensaje.IndexOf("disposition: attachment", StringComparison.OrdinalIgnoreCase)) + 4;
            Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(Convert.FromBase64String(mensaje.Substring(adjunto, mensaje.IndexOf("--", adjunto) - adjunto))));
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

    // Job 88: the invoices' free text goes to InformeFacturacionPersonalizado.xml, which they read.
    [Fact]
    public void J88_TextoLibreFacturas()
    {
        string personalizado = Path.Combine(Servidor.Raiz, "Ejecutable", "InformeFacturacionPersonalizado.xml");
        try
        {
            Comunidad();
            int ana = Usuario("Texto" + Suf()), f = Facturacion(100, 8801, ana);
            Ok("FacturacionManager", "ConfigurarTextoLibreFacturas", "Pague en la oficina del canal");
            Assert.Equal("Pague en la oficina del canal", XDocument.Load(personalizado).Descendants("TxtLibre").Single().Value);
            Assert.Contains("Pague en la oficina del canal", TextoPdf(R("InformeFacturacionManager", "GenerarPdfFacturas", "Run", "01/01/2024", "31/12/2024",
                "15/01/2025", f, false, false, false, false, false, false, false, true, true, true, true, true, "normal", false, false, false, 0, ana.ToString(), "", false, false)));
        }
        finally { File.Delete(personalizado); }
    }

    // Job 89: invoices looked up (by id, list, last number, the user's last total, accounting
    // detail, the run's invoices, runs not exported) and deleted; a missing or null id, its Error;
    // a run deleted with its other invoices, their charges unbilled again.
    [Fact]
    public void J89_ConsultarFacturas()
    {
        int ana = Usuario("Consulta" + Suf(), email: "ana@example.org"), luis = Usuario("Consulta" + Suf()), f = Facturacion(150, 8901, ana, luis), factura = FacturaDe(ana, f);
        Assert.Equal("8901", C("FacturaManager", "LoadFactura", factura).Valor("Numero"));
        Assert.Contains(factura.ToString(), C("FacturaManager", "GetLista", "id_facturacion = " + f).Valores("Id"));
        Assert.True(int.Parse(R("FacturaManager", "GetUltimoNumeroFactura")) >= 8901);
        Assert.Equal("150", R("FacturaManager", "GetTotalUltimaFacturaByUsuario", ana));
        Assert.Equal("7050", Campo(C("FacturaManager", "GetDetalleGastosFacturaContabilidad", factura, ana), "cuenta_contabilidad"));
        Assert.Equal(ana.ToString(), Campo(C("FacturacionManager", "GetFacturasByFacturacion", f, "factura.numero"), "id_usuario"));
        Assert.Contains(Filas(C("FacturacionManager", "GetListaNoExportadas", "id = " + f)), r => r["id"] == f.ToString());
        // An update keeps the invoice marked for e-mail (its user has one).
        N("FacturaManager", "UpdateFactura", factura, 0.0, 0.0, 160.0, 160.0, 8901, ana, f);
        Assert.True((bool)Db.Scalar("select usuario_con_email from factura where id = @p0 and total_factura = 160", factura));
        Ok("FacturaManager", "DeleteFactura", factura);
        Assert.Contains("Factura-LoadFactura-int?-2", Errores(C("FacturaManager", "LoadFactura", factura)));
        Assert.Contains("Factura-LoadFactura-int?-3", Errores(C("FacturaManager", "LoadFactura", new object[] { null })));
        Ok("FacturacionManager", "DeleteFacturacion", f);
        Assert.Equal(0L, Db.Scalar("select count(*) from facturacion where id = @p0", f));
        Assert.Equal(0L, Db.Scalar("select count(*) from factura where id_facturacion = @p0", f));
        Assert.Equal(2L, Db.Scalar("select count(*) from gasto_aplicacion_usuario where id_usuario in (@p0, @p1) and id_factura is null", ana, luis));
        Assert.Contains(Filas(C("FacturacionGastoUsuarioManager", "GetGastosEspecialesUsuarioSinFacturar")),
            r => r["id"] == Db.Scalar("select id_gasto_especial_usuario from gasto_aplicacion_usuario where id_usuario = @p0", luis).ToString());
    }
}
