using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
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
    static double Num(string sql, params object[] a) { return Convert.ToDouble(Db.Scalar(sql, a)); }
    static XElement C(string manager, string metodo, params object[] args) { return Soap.Call(manager, metodo, args); }
    // The Id of a saved record, or the failure with the reply's error codes.
    static int IdDe(XElement r)
    {
        string id = r.Valor("Id");
        if (id == null) throw new Exception("no Id: " + string.Join(" ", r.Valores("item")) + r.Valor("faultstring") + r.Valor("StackTraceString"));
        return int.Parse(id);
    }
    // Methods with nullable parameters are called through a .NET remoting client with the binary
    // formatter: Mono's SOAP sink converts each argument with Convert.ChangeType, which can't
    // produce a Nullable<T>, so over SOAP only null reaches them.
    static object B(string manager, string metodo, params object[] args)
    {
        if (ChannelServices.GetChannel("binario15") == null)
            ChannelServices.RegisterChannel(new HttpClientChannel(new Hashtable { { "name", "binario15" }, { "priority", 10 }, { "clientConnectionLimit", 50 } },
                new BinaryClientFormatterSinkProvider()), false);
        Type t = Assembly.LoadFrom(Path.Combine(Servidor.Raiz, "bin", "QUAVALIO.dll")).GetType("QUAVALIO." + manager);
        object proxy = Activator.GetObject(t, "http://127.0.0.1:" + Servidor.Puerto + "/" + manager + ".soap");
        return t.GetMethods().First(m => m.Name == metodo && m.GetParameters().Length == args.Length).Invoke(proxy, args);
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
            C("BancoUsuarioManager", "SaveBancoUsuario", "2100", (9000 + id % 1000).ToString(), "0200051332", "45", "0418", id.ToString(), true,
                "ES9121000418450200051332", "M-" + id, "01/03/2024");
        }
        return id;
    }

    // A parcel of the user with an active agricultural use of riego ha (made by SaveParcela).
    static string sector, suelo;
    static int Parcela(int usuario, double riego)
    {
        string paraje = C("ParajeManager", "SaveParaje", "Paraje " + Sufijo()).Valor("Id");
        sector = sector ?? C("SectorManager", "SaveSector", "Sector " + Sufijo()).Valor("Id");
        suelo = suelo ?? Db.Scalar("insert into suelo (nombre) values (@p0) returning id", "Franco " + Sufijo()).ToString();
        return IdDe(C("ParcelaManager", "SaveParcela", usuario.ToString(), sector, suelo, Municipio(), paraje, Azar.Next(1, 99999).ToString(),
            Azar.Next(1, 999).ToString(), "a", riego, riego + 1, "", "", 0.0, ""));
    }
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

        B("GastoAplicacionUsuarioManager", "SaveGastoAplicacionUsuario", (double?)3.0, (double?)4.0, (double?)12.0, "Extra", (int?)ana, (int?)gasto);
        int extra = Id("select id from gasto_aplicacion_usuario where concepto = 'Extra' and id_usuario = @p0", ana);
        Assert.Equal("true", C("GastoAplicacionUsuarioManager", "UpdatePartialGastoAplicacionUsuario", extra.ToString(), 1.0, 4.0, 4.0).Valor("return"));
        Assert.Equal(4.0, Num("select total from gasto_aplicacion_usuario where id = @p0", extra));
        Assert.True((bool)B("GastoAplicacionUsuarioManager", "DeleteGastoAplicacionUsuario", (int?)extra));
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
}
