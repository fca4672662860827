/*
 * Exercises the user, bank, debtor, vote and report managers of a running server through
 * Soap.Call, and checks each answer against the database with Db.Scalar or against the files the
 * reports leave in Ejecutable/Tmp. The helpers build the fixtures the tests need: Guardar saves a
 * user through SaveUsuario, Parcela inserts a parcel and its active agricultural use straight into
 * the tables, and Municipio creates one province and town that it keeps in a static field for
 * every later call. Suffixes from Sufijo and random NIFs keep names apart between runs, and
 * several tests put back shared rows they change (debtor charges, network rows, debtor flags).
 * Replies are read by element name with Valor, Valores and Errores, and positional arguments must
 * follow each server method's parameter order, since Soap.Call pairs them with its parameter
 * names.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using OfficeOpenXml;
using Xunit;
using static Salidas;

// Jobs 11-22 (irrigators, banks, debtors, votes) and the tests of ExcelUsuarios and
// Nif, called as a remoting client calls the managers. Every test makes its own users
// (unique surnames and NIFs), so the tests don't depend on each other or on earlier runs.
[Collection("servidor")]
public class UsuariosTests
{
    /// <summary>
    /// One generator shared by all tests of the class, so consecutive NifNuevo calls draw from a
    /// single sequence instead of reseeding.
    /// </summary>
    static readonly Random Azar = new Random();
    /// <summary>
    /// Six hex digits of a fresh Guid, appended to names so the rows of this run don't collide with
    /// rows left by earlier ones.
    /// </summary>
    static string Sufijo() { return Guid.NewGuid().ToString("N").Substring(0, 6); }

    // A NIF nobody has yet: eight digits and their check letter.
    static string NifNuevo()
    {
        // Next's upper bound is exclusive, so n runs from 10000000 to 99999998 and always has
        // eight digits.
        int n = Azar.Next(10000000, 99999999);
        // The letter is the character at n mod 23 in the 23-letter table: for n = 12345678,
        // 12345678 mod 23 = 14, which picks Z and gives 12345678Z.
        return n + "TRWAGMYFPDXBNJZSQVHLCKE"[n % 23].ToString();
    }

    /// <summary>
    /// The test municipality's id, kept as the string the Save reply returns; null until the first
    /// Municipio call.
    /// </summary>
    static string idMunicipio;
    static string Municipio()
    {
        // Created once per test process; later calls reuse the same province and municipality
        // instead of adding a pair per user.
        if (idMunicipio == null)
        {
            // The province reply is read for its Nombre, the suffixed name, which then finds the
            // row.
            string prov = Soap.Call("ProvinciaManager", "SaveProvincia", "Huesca " + Sufijo(), "22").Valor("Nombre");
            // max(id) picks the newest row with that exact name, and the suffix makes it the one
            // just saved.
            string idProv = Db.Scalar("select max(id) from provincia where nombre = @p0", prov).ToString();
            // The municipality hangs from the new province, and the Id of its reply is what
            // SaveUsuario and the parcel insert take.
            idMunicipio = Soap.Call("MunicipioManager", "SaveMunicipio", "Fraga " + Sufijo(), "119", idProv).Valor("Id");
        }
        return idMunicipio;
    }

    /// <summary>
    /// Every user gets the same name, second surname, address, postcode, phone and email, so lists
    /// and reports are searched by the unique first surname; the 19 arguments are matched to
    /// SaveUsuario's parameters by position, and the bools go as true or false.
    /// </summary>
    static XElement Guardar(string apellido1, string nif, string codigo = "", bool administracion = false, string nombre = "Ana")
    {
        return U("SaveUsuario", codigo, "430001", nombre, apellido1, "Lopez", "Mayor 3", Municipio(),
            nif, "22520", "974123456", "", 0, 0, 0, "ana@example.com", "", administracion, false);
    }

    /// <summary>
    /// Saves a user with a fresh NIF and returns its numeric id.
    /// </summary>
    static int Usuario(string apellido1) { return int.Parse(Guardar(apellido1, NifNuevo()).Valor("Id")); }

    // A parcel owned by the user, with an active agricultural use of 2 ha whose water the user pays.
    static int Parcela(int idUsuario, double superficie = 2)
    {
        // A new paraje for each parcel, with a suffixed name.
        string idParaje = Soap.Call("ParajeManager", "SaveParaje", "Valle " + Sufijo()).Valor("Id");
        // Inserted straight into the table with polygon 003, parcel 00012 and subparcel a, 2.5 of
        // catastral and 2 of irrigated area; only the cadastral id takes the suffix, so parcels of
        // different tests share the other numbers.
        object idParcela = Db.Scalar("insert into parcela (id_catastro, id_municipio, id_paraje, id_usuario_propietario, poligono, parcela, subparcela, sup_catastral, sup_riego, sup_precario, precario) "
            + "values (@p0, @p1, @p2, @p3, '003', '00012', 'a', 2.5, 2, 0, false) returning id", "119-003-00012-" + Sufijo(), int.Parse(Municipio()), int.Parse(idParaje), idUsuario);
        // The owner is also the use's water payer, which is what GetListaUsuarioByTipo with
        // usuario_agua finds in J12.
        object idUso = Db.Scalar("insert into uso (id_parcela, id_usuario_agua, tipo, fecha_alta) values (@p0, @p1, 'Agrícola', current_date) returning id", idParcela, idUsuario);
        // Being active is a separate row keyed by the use's id.
        Db.Scalar("insert into uso_activo (id_uso) values (@p0)", idUso);
        // The agricultural row carries the area passed in: Parcela(id, 3) gives a 3 ha use and
        // Parcela(id, 0) one with no agricultural area, whatever the parcel's own irrigated 2.
        Db.Scalar("insert into uso_agricola (id_uso, superficie) values (@p0, @p1)", idUso, superficie);
        // Returns the use's id, not the parcel's; J12 reaches the parcel again through
        // uso.id_parcela.
        return (int)idUso;
    }

    /// <summary>
    /// Convert.ToInt32 takes whatever numeric type the scalar comes back as, so returned ids and
    /// counts both fit.
    /// </summary>
    static int Fila(string sql, params object[] valores) { return Convert.ToInt32(Db.Scalar(sql, valores)); }
    /// <summary>
    /// Shorthands for the two managers most tests call.
    /// </summary>
    static XElement U(string metodo, params object[] args) { return Soap.Call("UsuarioManager", metodo, args); }
    static XElement E(string metodo, params object[] args) { return Soap.Call("ExpedienteUsuarioManager", metodo, args); }
    /// <summary>
    /// All item elements of the reply joined by spaces, so Assert.Contains can find one error code
    /// among several.
    /// </summary>
    static string Errores(XElement r) { return string.Join(" ", r.Valores("item")); }


    // Job 11: the next code, save, load by id, code and NIF, update, delete.
    [Fact]
    public void J11_RegistrarEditarCargarYBorrarRegante()
    {
        // One above the current highest code, so the saved user becomes the new highest.
        int codigo = int.Parse(U("GetUltimoCodUsuario").Valor("return")) + 1;
        string apellido = "Perez" + Sufijo(), nif = NifNuevo();
        string id = Guardar(apellido, nif, codigo.ToString()).Valor("Id");
        Assert.Equal(nif, Db.Scalar("select nif from usuario where id = @p0", int.Parse(id)));
        // After the save the highest code is the one just used.
        Assert.Equal(codigo.ToString(), U("GetUltimoCodUsuario").Valor("return"));
        Assert.Equal(apellido, U("LoadUsuarioById", int.Parse(id)).Valor("Apellido1"));
        Assert.Equal(id, U("LoadUsuarioByCodigo", codigo).Valor("Id"));
        // The NIF is looked up lowercased, so the lookup has to match it regardless of case.
        Assert.Equal(id, U("LoadUsuarioByNombre", nif.ToLowerInvariant()).Valor("Id"));

        // Same user with a second surname, second phone and the numbers 3, 1 and 2; the id comes
        // first and the rest follow SaveUsuario's order.
        var editado = U("UpdateUsuario", int.Parse(id), codigo.ToString(), "430002", "Ana", apellido, "Gil",
            "Mayor 5", Municipio(), nif, "22520", "974123456", "974654321", 3, 1, 2, "ana@example.com", "nota", false, false);
        Assert.Equal("Gil", editado.Valor("Apellido2"));
        var cargado = U("LoadUsuarioById", int.Parse(id));
        // Votos 3 and VotosRiego 2 on reading back show those numbers reached their fields.
        Assert.Equal(new[] { "Gil", "974654321", "3", "2" }, new[] { cargado.Valor("Apellido2"), cargado.Valor("SegundoTelefono"), cargado.Valor("Votos"), cargado.Valor("VotosRiego") });

        // Deleting an existing user answers true.
        Assert.Equal("true", U("DeleteUsuario", id).Valor("return"));
        // Loading a deleted id gives the not-found error code rather than an empty user.
        Assert.Contains("Usuario-LoadUsuario-int?-2", Errores(U("LoadUsuarioById", int.Parse(id))));
        // A second delete of the same id answers false.
        Assert.Equal("false", U("DeleteUsuario", id).Valor("return"));
    }

    // Nif: a valid NIF or NIE is stored; a wrong check letter gives its Error and no NIF.
    [Fact]
    public void Nif_ValidoSeGuardaYLetraErroneaDaError()
    {
        string nif = NifNuevo();
        var bien = Guardar("Nif" + Sufijo(), nif);
        Assert.Equal(nif, bien.Valor("Nif"));
        // An NIE with a leading letter is stored as given.
        Assert.Equal("X1234567L", Guardar("Nie" + Sufijo(), "X1234567L").Valor("Nif"));

        // Replaces the check letter with A, or with B when it already is A, so the letter is
        // always wrong.
        string erroneo = nif.Substring(0, 8) + (nif[8] == 'A' ? "B" : "A");
        var mal = Guardar("Nif" + Sufijo(), erroneo);
        // The error is reported, yet the row is still saved, with an empty string in nif that the
        // reply's Id finds below.
        Assert.Contains("Usuario-SetNif-1", Errores(mal));
        Assert.Equal("", Db.Scalar("select nif from usuario where id = @p0", int.Parse(mal.Valor("Id"))));
    }

    // What SaveUsuario/UpdateUsuario check: surname required, name size, an unknown user.
    [Fact]
    public void Usuario_ReglasDeGuardado()
    {
        // An empty first surname makes the save fail with code 4.
        Assert.Contains("Usuario-SaveUsuario-4", Errores(Guardar("", NifNuevo())));
        // A 101-character name is refused by the name setter.
        Assert.Contains("Usuario-SetNombre-1", Errores(Guardar("Largo" + Sufijo(), NifNuevo(), nombre: new string('x', 101))));
        // Id -1 matches no user, so the update reports the same not-found code a load gives.
        var desconocido = U("UpdateUsuario", -1, "", "1", "Ana", "X", "", "", Municipio(), "", "", "", "", 0, 0, 0, "", "", false, false);
        Assert.Contains("Usuario-LoadUsuario-int?-2", Errores(desconocido));
    }

    // Job 12: find users by name, in the drop-downs, as owners and as water payers; the tenant of a
    // use on parcel 003-00012-a by the unit and the line of its hydrant, with the parcel filter.
    [Fact]
    public void J12_BuscarUsuarios()
    {
        string apellido = "Busca" + Sufijo();
        // The owner gets a parcel with a use; the tenant is a second user attached to that use
        // below.
        int id = Usuario(apellido), inquilino = Usuario("Inquilino" + Sufijo()), uso = Parcela(id);
        // The search text is first name then first surname.
        Assert.Contains(id.ToString(), U("GetListaByNombre", "Ana " + apellido).Valores("Id"));
        // Same surname with another first name finds nothing, so both parts must match.
        Assert.Empty(U("GetListaByNombre", "Zoe " + apellido).Valores("Id"));
        // Drop-down entries end with " - " and then surname, second surname and name, whatever
        // precedes the dash.
        Assert.Contains(U("GetListaDesplegable", apellido).Valores("nom_ape"), s => s.EndsWith(" - " + apellido + " Lopez Ana"));
        Assert.Contains(U("GetListaDesplegableAll").Valores("nom_ape"), s => s.EndsWith(" - " + apellido + " Lopez Ana"));
        Assert.Contains(apellido + " Lopez Ana", U("GetListaUsuarioByPropietario").Valores("nom_ape"));
        Assert.Contains(apellido + " Lopez Ana", U("GetListaUsuarioByTipo", "usuario_agua").Valores("nom_ape"));
        // The user pays water but no charges, so the usuario_gastos list leaves them out.
        Assert.DoesNotContain(apellido + " Lopez Ana", U("GetListaUsuarioByTipo", "usuario_gastos").Valores("nom_ape"));

        // The network is built from the top down so each row can point at its parent: unit,
        // hydraulic line, line secondary, its toma row, then the hydrant.
        int ug = Fila("insert into unidad_gestion (nombre) values (@p0) returning id", apellido);
        int linea = Fila("insert into linea_hidraulica (nombre, id_unidad_gestion) values ('L', @p0) returning id", ug);
        int toma = Fila("insert into secundario_linea (nombre, id_linea_hidraulica) values ('T', @p0) returning id", linea);
        Db.Scalar("insert into secundario_toma (id_secundario_linea) values (@p0)", toma);
        int hidrante = Fila("insert into punto_hidrante (nombre, id_secundario_toma) values ('H', @p0) returning id", toma);
        // Links the use's parcel with the hydrant and returns the link's own id, not the
        // hydrant's.
        int rel = Fila("insert into rel_hidrante_parcela (idparcela, idpuntohidrante) select id_parcela, @p0 from uso where id = @p1 returning idhidranteparcela", hidrante, uso);
        // The use takes the link id in id_punto_hidrante, and the tenant is set on the same use.
        Db.Scalar("update uso set id_punto_hidrante = @p0, id_usuario_arrendatario = @p1 where id = @p2", rel, inquilino, uso);
        try
        {
            // The unit method takes the unit id and both line methods the line id; with the tenant
            // filter and parcel 003-00012-a each must return only the tenant.
            foreach (string metodo in new[] { "GetListaUsuarioByUnidadGestion", "GetListaUsuarioByLinea", "GetListaUsuarioByLinea4Gantt" })
                Assert.Equal(new[] { inquilino.ToString() }, U(metodo, metodo.EndsWith("Gestion") ? ug : linea, "arrendatario", "003", "00012", "a").Valores("Id"));
            // Subparcel b doesn't match the inserted a, so the filter leaves nothing.
            Assert.Empty(U("GetListaUsuarioByLinea", linea, "arrendatario", "003", "00012", "b").Valores("Id"));
        }
        // These bare network rows would disturb the network's own lists and reports: they go again.
        finally
        {
            // Children go before parents: the use first since it holds the link id, then link,
            // hydrant, toma, line secondary (both by @p3), line and unit; the owner's parcel
            // stays.
            Db.Scalar("delete from uso where id = @p0; delete from rel_hidrante_parcela where idhidranteparcela = @p1; delete from punto_hidrante where id = @p2; "
                + "delete from secundario_toma where id_secundario_linea = @p3; delete from secundario_linea where id = @p3; delete from linea_hidraulica where id = @p4; delete from unidad_gestion where id = @p5",
                uso, rel, hidrante, toma, linea, ug);
        }
    }

    // Job 13: the FACe centres of a public-body user, saved again without duplicates.
    [Fact]
    public void J13_DatosFACe()
    {
        // administracion true saves the user as a public body.
        int id = int.Parse(Guardar("Ayto" + Sufijo(), NifNuevo(), administracion: true).Valor("Id"));
        // The same three centres saved twice, so the second save must replace rather than add.
        for (int i = 0; i < 2; i++)
            Assert.Equal("true", U("SaveFACe", id, "OG1", "C/ A", "22520", "Fraga", "Huesca",
                "OC1", "C/ B", "22520", "Fraga", "Huesca", "UT1", "C/ C", "22520", "Fraga", "Huesca").Valor("return"));
        // Three rows, one per centre, after both saves.
        Assert.Equal(3L, Db.Scalar("select count(*) from datos_face where id_usuario = @p0", id));
        var u = U("LoadUsuarioByIdWithFACe", id);
        // Types come back sorted by name, with the codes in the same order.
        Assert.Equal(new[] { "OficinaContable", "OrganoGestor", "UnidadTramitadora" }, u.Valores("Tipo"));
        Assert.Equal(new[] { "OC1", "OG1", "UT1" }, u.Valores("Codigo"));
    }

    // Job 14: a bank, a user's account with its SEPA mandate, the active account and the Norma 19 code.
    [Fact]
    public void J14_CuentaYMandatoDelUsuario()
    {
        // The bank must exist before accounts refer to it; other tests save it again with the same
        // call.
        Soap.Call("BancoManager", "SaveBanco", "2100", "CaixaBank", "CAIXESBBXXX");
        Assert.Contains("2100", Soap.Call("BancoManager", "GetLista").Valores("Entidad"));
        int id = Usuario("Banco" + Sufijo());
        int norma19;
        // One above the last Norma 19 code, or 9001 when the reply doesn't parse as an int.
        norma19 = (int.TryParse(Soap.Call("BancoUsuarioManager", "UltimoCodigoNorma19").Valor("return"), out norma19) ? norma19 : 9000) + 1;
        // By position: bank, Norma 19 code, account, control digits, branch, user id as text,
        // active, IBAN, mandate and signature date.
        var primera = Soap.Call("BancoUsuarioManager", "SaveBancoUsuario", "2100", norma19.ToString(), "0200051332", "45", "0418",
            id.ToString(), true, "ES9121000418450200051332", "M-" + id, "01/03/2024");
        Assert.Equal("true", primera.Valor("Activa"));
        Assert.Equal(norma19.ToString(), Soap.Call("BancoUsuarioManager", "UltimoCodigoNorma19").Valor("return"));
        // The date string is read day first, as the DateTime built here checks.
        Assert.Equal(new DateTime(2024, 3, 1), Db.Scalar("select fecha_firma_mandato from banco_usuario where id = @p0", int.Parse(primera.Valor("Id"))));
        Assert.Contains(id.ToString(), U("GetUsuariosWithBanco").Valores("id"));

        // A second active account leaves the first one inactive; the update can deactivate it too.
        var segunda = Soap.Call("BancoUsuarioManager", "SaveBancoUsuario", "2100", norma19.ToString(), "0123456789", "61", "0813",
            id.ToString(), true, "ES7921000813610123456789", "M-" + id, "02/03/2024");
        var cuentas = Soap.Call("BancoUsuarioManager", "GetLista", "id_usuario = " + id);
        // Sorted, the flags must be one false and one true: the second active account turned the
        // first off.
        Assert.Equal(new[] { "false", "true" }, cuentas.Valores("Activa").OrderBy(a => a));
        // Same data with active false; the reply shows the account inactive.
        var sinActivar = Soap.Call("BancoUsuarioManager", "UpdateBancoUsuario", segunda.Valor("Id"), "2100", norma19.ToString(), "0123456789", "61", "0813",
            id.ToString(), false, "ES7921000813610123456789", "M-" + id, "02/03/2024");
        Assert.Equal("false", sinActivar.Valor("Activa"));
        // No active-account row is left for the user.
        Assert.Equal(0L, Db.Scalar("select count(*) from banco_usuario_activo a join banco_usuario b on b.id = a.id_banco_usuario where b.id_usuario = @p0", id));
        // A new account number whose control digits don't match is refused; the stored account stays.
        var malDc = Soap.Call("BancoUsuarioManager", "UpdateBancoUsuario", segunda.Valor("Id"), "2100", norma19.ToString(), "0200051332", "61", "0813",
            id.ToString(), false, "ES7921000813610123456789", "M-" + id, "02/03/2024");
        Assert.Contains("Cuenta-SetDigitoControl-1", Errores(malDc));
        // The refused update leaves the stored account number as it was.
        Assert.Equal("0123456789", Db.Scalar("select cuenta_corriente from banco_usuario where id = @p0", int.Parse(segunda.Valor("Id"))));
    }

    // A wrong control digit or a mandate of 36 characters is refused.
    [Fact]
    public void CuentaUsuario_DigitoControlYMandato()
    {
        int id = Usuario("Dc" + Sufijo());
        Soap.Call("BancoManager", "SaveBanco", "2100", "CaixaBank", "CAIXESBBXXX");
        // Control digits 54 where 45 fits make both the setter and the save report errors.
        var mal = Soap.Call("BancoUsuarioManager", "SaveBancoUsuario", "2100", "9001", "0200051332", "54", "0418", id.ToString(), true, "", "M-1", "01/03/2024");
        Assert.Contains("Cuenta-SetDigitoControl-1", Errores(mal));
        Assert.Contains("BancoUsuario-SaveBancoUsuario-4", Errores(mal));
        // The same valid account with a 36-character mandate.
        var largo = Soap.Call("BancoUsuarioManager", "SaveBancoUsuario", "2100", "9001", "0200051332", "45", "0418", id.ToString(), true, "", new string('M', 36), "01/03/2024");
        Assert.Contains("BancoUsuario-SetMandatoSEPA-1", Errores(largo));
        // Neither attempt left a row for the user.
        Assert.Equal(0L, Db.Scalar("select count(*) from banco_usuario where id_usuario = @p0", id));
    }

    // Job 15: the community's account, principal and active; saved again it stays one row.
    [Fact]
    public void J15_CuentasDeLaComunidad()
    {
        Soap.Call("BancoManager", "SaveBanco", "2100", "CaixaBank", "CAIXESBBXXX");
        // The lowest community id, the one the accounts are attached to.
        string comunidad = Db.Scalar("select min(id) from comunidad").ToString();
        // An object[] given as the params argument becomes the argument array itself, so the ten
        // values go as ten parameters.
        object[] datos = { "2100", comunidad, "572000001", "0200051332", "45", true, "0418", true, "ES9121000418450200051332", "001" };
        var cuenta = Soap.Call("BancoComunidadManager", "SaveBancoComunidad", datos);
        string id = cuenta.Valor("Id");
        Assert.Equal(new[] { "true", "true" }, new[] { cuenta.Valor("Principal"), cuenta.Valor("Activa") });
        // Identical data saved again returns the existing account's Id.
        Assert.Equal(id, Soap.Call("BancoComunidadManager", "SaveBancoComunidad", datos).Valor("Id"));
        // By bank, branch and account there is exactly one row.
        Assert.Equal(1L, Db.Scalar("select count(*) from banco_comunidad where id_banco = '2100' and sucursal = '0418' and cuenta_corriente = '0200051332'"));
        Assert.Equal(id, Soap.Call("BancoComunidadManager", "GetBancoPrincipal").Valor("Id"));
        Assert.Contains(id, Soap.Call("ComunidadManager", "GetBancosComunidad", int.Parse(comunidad)).Valores("Id"));
        // The lookup takes bank, branch, control digits and account, an order unlike the save's.
        Assert.Equal(id, Soap.Call("BancoComunidadManager", "LoadBancoComunidadBy4Parameters", "2100", "0418", "45", "0200051332").Valor("Id"));
        // Another account of the principal's bank made active takes the principal flag over.
        string otra = Soap.Call("BancoComunidadManager", "SaveBancoComunidad", "2100", comunidad, "572000002", "0000000002", "41", false, "0418", true, "ES0021000418410000000002", "001").Valor("Id");
        Assert.Equal(otra, Soap.Call("BancoComunidadManager", "GetBancoPrincipal").Valor("Id"));
    }

    // Job 15: deleting the principal account, the only one of its bank, makes another active account principal.
    [Fact]
    public void J15_BorrarLaCuentaPrincipal()
    {
        Soap.Call("BancoManager", "SaveBanco", "2100", "CaixaBank", "CAIXESBBXXX");
        Soap.Call("BancoManager", "SaveBanco", "0049", "Santander", "BSCHESMMXXX");
        string comunidad = Db.Scalar("select min(id) from comunidad").ToString();
        // An active, non-principal account of the first bank, so a candidate remains after the
        // delete.
        Soap.Call("BancoComunidadManager", "SaveBancoComunidad", "2100", comunidad, "572000002", "0000000002", "41", false, "0418", true, "ES0021000418410000000002", "001");
        // The second bank's only account, saved as principal.
        string id = Soap.Call("BancoComunidadManager", "SaveBancoComunidad", "0049", comunidad, "572000003", "0000000001", "05", true, "1500", true, "ES0000491500050000000001", "001").Valor("Id");
        Assert.Equal(id, Soap.Call("BancoComunidadManager", "GetBancoPrincipal").Valor("Id"));
        Assert.Equal("true", Soap.Call("BancoComunidadManager", "DeleteBancoComunidad", int.Parse(id)).Valor("return"));
        // Only asserts that some other account became principal, since accounts saved by other
        // tests may qualify as well.
        string nueva = Soap.Call("BancoComunidadManager", "GetBancoPrincipal").Valor("Id");
        Assert.NotNull(nueva);
        Assert.NotEqual(id, nueva);
    }

    // Job 16: flag a debtor (state, debt, history), raise the state, reduce the debt, pay.
    [Fact]
    public void J16_MorososReducirYPagar()
    {
        int id = Usuario("Moroso" + Sufijo()), otro = Usuario("Moroso" + Sufijo());
        // Several users go as one string of ids joined by ';', each with a debt of 100.
        Assert.Equal("true", U("SetMoroso", id + ";" + otro, 100).Valor("return"));
        var u = U("LoadUsuarioById", id);
        // Flagging sets state 2 and the debt.
        Assert.Equal(new[] { "true", "2", "100" }, new[] { u.Valor("EsMoroso"), u.Valor("IdEstadoMoroso"), u.Valor("Deuda") });
        Assert.Equal(Db.Scalar("select nombre from estado_moroso where id = 2"), u.Valor("EstadoMoroso"));
        Assert.Equal(DateTime.Today, Db.Scalar("select fecha_moroso from usuario where id = @p0", id));
        // Flagging the same user again moves it from state 2 to 3.
        U("SetMoroso", id.ToString(), 100);
        Assert.Equal(3, Db.Scalar("select id_estado_moroso from usuario where id = @p0", id));
        Assert.Equal("true", U("SetReducirDeuda", id, 30).Valor("return"));
        // 100 reduced by 30; the numeric column comes back as a decimal, hence 70m.
        Assert.Equal(70m, Db.Scalar("select deuda from usuario where id = @p0", id));

        // The other user's history holds a single state-2 entry, whose Id is paid next.
        var historia = Soap.Call("HistoriaMorosoManager", "LoadEstadoMorosoById", otro);
        Assert.Equal(new[] { "2" }, historia.Valores("IdEstadoMoroso"));
        Assert.Equal("true", Soap.Call("HistoriaMorosoManager", "Set2PaidHistoriaMoroso", int.Parse(historia.Valor("Id"))).Valor("return"));
        Assert.Equal(true, Db.Scalar("select pagado from historia_moroso where id = @p0", int.Parse(historia.Valor("Id"))));

        // Paying one user marks that user's history paid and no one else's.
        Assert.Equal("true", U("SetNoMoroso", id.ToString()).Valor("return"));
        // Clearing leaves the flag false, state 1 and debt 0, read column by column.
        Assert.Equal(new object[] { false, 1, 0m }, new[] { "esmoroso", "id_estado_moroso", "deuda" }.Select(c => Db.Scalar("select " + c + " from usuario where id = @p0", id)));
        // No unpaid entry above state 1 remains, and one state-1 entry records the clearing.
        Assert.Equal(0L, Db.Scalar("select count(*) from historia_moroso where id_usuario = @p0 and id_estado_moroso > 1 and not pagado", id));
        Assert.Equal(1L, Db.Scalar("select count(*) from historia_moroso where id_usuario = @p0 and id_estado_moroso = 1", id));
        // Clears the second user too, so no debtor is left behind.
        U("SetNoMoroso", otro.ToString());
    }

    // Job 16: the debtor states: a new one, its charges (with decimals), the lists; a repeated name is refused.
    [Fact]
    public void J16_EstadosMoroso()
    {
        string nombre = "aviso " + Sufijo();
        string id = Soap.Call("EstadoMorosoManager", "SaveEstadoMoroso", nombre).Valor("Id");
        // Looked up with the name uppercased, so the search must ignore case.
        Assert.Equal(id, Soap.Call("EstadoMorosoManager", "LoadEstadoMorosoByNombre", nombre.ToUpperInvariant()).Valor("Id"));
        // 12.5 and 10 become the state's return charges and surcharge, read back below as 12.5 and
        // 10.
        Assert.Equal("true", Soap.Call("EstadoMorosoManager", "UpdateGastosEstadoMoroso", int.Parse(id), 12.5, 10).Valor("return"));
        var estados = Soap.Call("EstadoMorosoManager", "GetEstadosMoroso");
        // The new state's position in the Id list indexes the Nombre, GastosDevolucion and Recargo
        // lists too, which holds while each state carries all three fields.
        int i = Array.IndexOf(estados.Valores("Id"), id);
        Assert.Equal(new[] { nombre, "12.5", "10" }, new[] { estados.Valores("Nombre")[i], estados.Valores("GastosDevolucion")[i], estados.Valores("Recargo")[i] });
        // No moroso is left out of GetEstadosMoroso and is the only state GetEstadosNoMoroso
        // returns.
        Assert.DoesNotContain("No moroso", estados.Valores("Nombre"));
        Assert.Equal(new[] { "No moroso" }, Soap.Call("EstadoMorosoManager", "GetEstadosNoMoroso").Valores("Nombre"));
        // A repeated name gives code 2, an empty one code 1.
        Assert.Contains("EstadoMoroso-SaveEstadoMoroso-2", Errores(Soap.Call("EstadoMorosoManager", "SaveEstadoMoroso", nombre)));
        Assert.Contains("EstadoMoroso-SaveEstadoMoroso-1", Errores(Soap.Call("EstadoMorosoManager", "SaveEstadoMoroso", "")));
    }

    // Job 17: the letters to debtors, from the shipped template of their state in upload/: two
    // debtors (first and second notice), one letter each with name, address, town and total.
    [Fact]
    public void J17_CartasAMorosos()
    {
        string a = "Carta" + Sufijo(), b = "Carta" + Sufijo();
        int idA = Usuario(a), idB = Usuario(b);
        // The letter prints the community's address, recorded by job 2 (which needs a weather station).
        Db.Scalar("update comunidad set codigo_postal = coalesce(codigo_postal, '22520'), id_municipio = coalesce(id_municipio, @p0) where id = (select min(id) from comunidad)", int.Parse(Municipio()));
        // Both users go to state 2, then the second alone again to state 3.
        U("SetMoroso", idA + ";" + idB, 100);
        U("SetMoroso", idB.ToString(), 100);
        // State 2 gets charges of 3.5 and a surcharge of 5; the finally puts back 3.0 and 5 even
        // if generation fails.
        Soap.Call("EstadoMorosoManager", "UpdateGastosEstadoMoroso", 2, 3.5, 5);
        string fichero, texto;
        // The reply is the file's name, which Tmp places in Ejecutable/Tmp.
        try { fichero = Soap.Call("EstadoMorosoManager", "CreateDocMoroso").Valor("return"); }
        finally { Soap.Call("EstadoMorosoManager", "UpdateGastosEstadoMoroso", 2, 3.0, 5); }
        Assert.Equal("DocNotificaciones.docx", fichero);
        // Opened read-only; each paragraph's text becomes one line, which the pattern below relies
        // on.
        using (var carta = WordprocessingDocument.Open(Tmp(fichero), false))
            texto = string.Join("\n", carta.MainDocumentPart.Document.Body.Elements<Paragraph>().Select(p => p.InnerText));
        // No brace is left anywhere in the text.
        Assert.DoesNotContain("{", texto);
        // The municipality's stored name, suffix included, as the letter prints it.
        string municipio = Db.Scalar("select nombre from municipio where id = @p0", int.Parse(Municipio())).ToString();
        // 100 with a 5 % surcharge and 3,5 of charges (first notice); with 10 % and 6 (second notice).
        foreach (var c in new[] { new[] { a, "PRIMER", "108,5" }, new[] { b, "SEGUNDO", "116" } })
        {
            // Each surname appears once, so each user got one letter.
            Assert.Single(Regex.Matches(texto, c[0]));
            // Matches the address block line by line, then (?s) lets .*? cross lines to the word
            // before AVISO DE DEUDA (group 1) and the amount before euros (group 2).
            var carta = Regex.Match(texto, "Ana " + c[0] + " Lopez\nMayor 3\n22520 " + municipio + " \\(Huesca .+\\)\n(?s).*?\n(\\w+) AVISO DE DEUDA.*?TOTAL A PAGAR (\\S+) euros");
            // PRIMER and 108,5 for the first user, SEGUNDO and 116 for the second.
            Assert.Equal(c.Skip(1), new[] { carta.Groups[1].Value, carta.Groups[2].Value });
        }
        // Generating the letters marks the first user's history entry.
        Assert.Equal(true, Db.Scalar("select docgenerado from historia_moroso where id_usuario = @p0", idA));
        U("SetNoMoroso", idA + ";" + idB);
    }

    // Job 18: irrigation service on and off, by user and by use; water import and export.
    [Fact]
    public void J18_ServicioRiegoYAgua()
    {
        int a = Usuario("Riego" + Sufijo()), b = Usuario("Riego" + Sufijo());
        int uso = Parcela(a);
        // A new user starts without irrigation service.
        Assert.Equal("false", U("GetServicioRiego", a).Valor("return"));
        // Toggling turns it on, and the use reports the service of its water user.
        U("ToggleServicioRiego", a);
        Assert.Equal("true", U("GetServicioRiego", a).Valor("return"));
        Assert.Equal("true", U("GetServicioRiegoByUso", uso).Valor("return"));
        // Set off for both users at once through ';'-joined ids, and the use follows.
        Assert.Equal("true", U("SetServicioRiego", a + ";" + b, false).Valor("return"));
        Assert.Equal("false", U("GetServicioRiegoByUso", uso).Valor("return"));
        // Import of 5 for both and export of 3 for the second only, read back as AguaCupoMas and
        // AguaCupoMenos.
        Assert.Equal("true", U("SetAguaImportar", a + ";" + b, 5).Valor("return"));
        Assert.Equal("true", U("SetAguaExportar", b.ToString(), 3).Valor("return"));
        var ub = U("LoadUsuarioById", b);
        Assert.Equal(new[] { "5", "3" }, new[] { ub.Valor("AguaCupoMas"), ub.Valor("AguaCupoMenos") });
        // The first user's export stays 0.
        Assert.Equal("0", U("LoadUsuarioById", a).Valor("AguaCupoMenos"));
    }

    // Job 19: a user's SMS numbers kept as written, listed and deleted.
    [Fact]
    public void J19_NumerosSms()
    {
        int id = Usuario("Sms" + Sufijo());
        // Numbers in different formats; the third goes through UsuarioManager's AddSms.
        Assert.Equal("true", Soap.Call("SmsUsuarioManager", "AddSms", id, "0034600123456").Valor("return"));
        Assert.Equal("true", Soap.Call("SmsUsuarioManager", "AddSms", id, "+34 600 123 457").Valor("return"));
        Assert.Equal("true", U("AddSms", id, "600123458").Valor("return"));
        var lista = Soap.Call("SmsUsuarioManager", "GetListaByIdUsuario", id);
        // Ordinal order puts '+' before '0' and '0' before '6', fixing the expected order whatever
        // order the list uses.
        Assert.Equal(new[] { "+34 600 123 457", "0034600123456", "600123458" }, lista.Valores("NumeroTelefono").OrderBy(n => n, StringComparer.Ordinal));
        // Whichever number is listed first; the checks below only count what remains.
        int primero = int.Parse(lista.Valores("Id")[0]);
        Assert.Equal(id.ToString(), Soap.Call("SmsUsuarioManager", "LoadSmsUsuario", primero).Valor("IdUsuario"));
        Assert.Equal("true", Soap.Call("SmsUsuarioManager", "DelSms", primero).Valor("return"));
        Assert.Equal(2, Soap.Call("SmsUsuarioManager", "GetListaByIdUsuario", id).Valores("NumeroTelefono").Length);
    }

    // Job 20: vote rules (1 vote per irrigated ha, plus 5 fixed from 0 to 10 ha) and the user's votes;
    // a bracket rule on irrigated ha gives nothing for equiparated (livestock) ha.
    [Fact]
    public void J20_ReglasYVotos()
    {
        // All rules are deleted first, so only the two saved next count.
        Assert.Equal("true", Soap.Call("VotosManager", "DeleteAllVotos").Valor("return"));
        Assert.Empty(Soap.Call("VotosManager", "GetLista").Valores("Id"));
        // A proportional rule on irrigated area, then a fixed bracket rule of 5 votes from 0 to 10
        // ha.
        Assert.Equal("true", Soap.Call("VotosManager", "SaveVotos", 1, 1, 0, 0, "", "riego", "proporcional").Valor("return"));
        Assert.Equal("true", Soap.Call("VotosManager", "SaveVotos", 5, 0, 0, 10, "Fijo", "riego", "tramo").Valor("return"));
        var reglas = Soap.Call("VotosManager", "GetLista");
        Assert.Equal(new[] { "proporcional", "tramo" }, reglas.Valores("TipoRegla"));

        int id = Usuario("Votos" + Sufijo());
        // A 3 ha agricultural use.
        Parcela(id, 3);
        // CalcularVotos takes each rule field as a ';'-separated list, one entry per rule in the
        // same order; Filas turns the reply's Hashtables into dictionaries.
        var filas = Filas(U("CalcularVotos", "1;5", "1;0", "0;10", ";Fijo", "riego;riego", "proporcional;tramo"));
        var fila = filas.Single(f => f["idusuario"] == id.ToString());
        // 3 ha give 3 proportional votes plus the 5 fixed of the 0 to 10 ha bracket, 8 in all, all
        // from irrigation.
        Assert.Equal(new[] { "8", "8", "0" }, new[] { fila["votos"], fila["votos_riego"], fila["votos_equiparados"] });
        Assert.Equal("true", U("GuardarVotosUsuario", id, 8, 0, 8).Valor("return"));
        Assert.Equal(8m, Db.Scalar("select votos from usuario where id = @p0", id));

        int ganadero = Usuario("Votos" + Sufijo());
        // A use with no agricultural area, plus 6 equiparated ha.
        Db.Scalar("insert into uso_ganadero (id_uso, hect_equiparadas) values (@p0, 6)", Parcela(ganadero, 0));
        // First a bracket rule on irrigated area whose value is written with a decimal comma, then
        // a proportional rule on equiparated ha.
        filas = Filas(U("CalcularVotos", "0,5;1", "5;2", "100;0", "Variable;", "riego;equiparada", "tramo;proporcional"));
        fila = filas.Single(f => f["idusuario"] == ganadero.ToString());
        // With 0 irrigated ha the bracket rule gives nothing, so all 3 votes are equiparated.
        Assert.Equal(new[] { "3", "0", "3" }, new[] { fila["votos"], fila["votos_riego"], fila["votos_equiparados"] });
        // Deletes the first saved rule, leaving one.
        Assert.Equal("true", Soap.Call("VotosManager", "DeleteVotos", reglas.Valores("Id")[0]).Valor("return"));
        Assert.Single(Soap.Call("VotosManager", "GetLista").Valores("Id"));
    }

    // Job 21: ballot papers and the vote census, PDF and XLSX; votes of 5,8 print as 5,8.
    [Fact]
    public void J21_PapeletasYCensoDeVotos()
    {
        string apellido = "Censo" + Sufijo();
        int id = Usuario(apellido);
        Parcela(id);
        // Votes 2.8, 3.0 and 5.8 go as doubles; the reports print them with a decimal comma.
        U("GuardarVotosUsuario", id, 2.8, 3.0, 5.8);

        string papeletas = TextoPdf(E("GenerarPapeletasVotosPdf").Valor("return"));
        // Surname, then 2,5 hectares and 5,8 votes, and later Papeleta 3.
        Assert.Matches(apellido + @" Lopez Ana(.|\n)*Hectáreas\s+2,5\s+Votos\s+5,8\s(.|\n)*Papeleta 3", papeletas);
        string censo = TextoPdf(E("GenerarUsuariosVotosPdf").Valor("return"));
        // The row shows the 2.5, 2 and 0 areas Parcela inserts to four decimals, then 2,80, 3,00
        // and 5,80.
        Assert.Matches(apellido + @" Lopez Ana.*2,5000\s+2,0000\s+0,0000\s+2,80\s+3,00\s+5,80", censo);

        string xls = E("GenerarUsuariosVotosXls").Valor("return");
        using (var libro = new ExcelPackage(new FileInfo(Tmp(xls))))
        {
            // The sheet at index 1 of the workbook.
            var hoja = libro.Workbook.Worksheets[1];
            // Row 1 holds headers, so the search runs from row 2 to the last used row, and Single
            // needs the name in column 2 exactly once.
            int fila = Enumerable.Range(2, hoja.Dimension.End.Row - 1).Single(r => hoja.Cells[r, 2].Text == apellido + " Lopez Ana");
            // Columns 4, 7, 8 and 9, read as displayed text.
            Assert.Equal(new[] { "2,5000", "2,80", "3,00", "5,80" }, new[] { 4, 7, 8, 9 }.Select(c => hoja.Cells[fila, c].Text));
        }
    }

    // Job 22: the user file and the address labels (PDF) of one owner.
    [Fact]
    public void J22_ExpedienteYEtiquetas()
    {
        string apellido = "Expediente" + Sufijo(), nif = NifNuevo();
        int id = int.Parse(Guardar(apellido, nif).Valor("Id"));
        Parcela(id);
        // The file for the one user whose id is given.
        string expediente = TextoPdf(E("GenerarPdf", "propietario", false, true, false, id.ToString(), 0).Valor("return"));
        // Surname and name, then 1, 2,5000 and 2,0000 on the same stretch of text.
        Assert.Matches(apellido + @" Lopez\s+Ana\s+1\s+2,5000\s+2,0000", expediente);
        Assert.Contains(nif, expediente);
        // The start of the cadastral id Parcela inserts, before its suffix.
        Assert.Contains("119-003-00012-a", expediente);
        // A member without plots gets a file with only its heading.
        Assert.Contains("Expediente de Usuario Propietario", TextoPdf(E("GenerarPdf", "propietario", false, true, false, Usuario("Sin" + Sufijo()).ToString(), 0).Valor("return")));

        // Labels for the same user only.
        string etiquetas = TextoPdf(E("GenerarEtiquetasPdf", "propietario", "70", false, "todos", 0, id.ToString()).Valor("return"));
        // The town name carries a suffix, so the pattern matches only its start.
        Assert.Matches(apellido + @" Lopez Ana\s+Mayor 3\s+22520 Fraga", etiquetas);
    }

    // Job 22: the user list as XLSX, read back with EPPlus.
    [Fact]
    public void J22_ListaDeUsuariosXls()
    {
        string a = "Lista" + Sufijo(), b = "Lista" + Sufijo(), nifA = NifNuevo();
        int idA = int.Parse(Guardar(a, nifA).Valor("Id"));
        Usuario(b);
        string nombre = E("GenerarXlsUsuarios", "", "todos").Valor("return");
        using (var libro = new ExcelPackage(new FileInfo(Tmp(nombre))))
        {
            var hoja = libro.Workbook.Worksheets[1];
            // Header row, columns 1, 3, 4 and 5.
            Assert.Equal(new[] { "Id. usuario", "Apellidos", "Nombre", "NIF" }, new[] { 1, 3, 4, 5 }.Select(c => hoja.Cells[1, c].Text));
            var filas = Enumerable.Range(2, hoja.Dimension.End.Row - 1).ToList();
            // Column 3 holds both surnames, so the row is found by surname plus " Lopez".
            int fila = filas.Single(r => hoja.Cells[r, 3].Text == a + " Lopez");
            // The id cell holds a number, which EPPlus gives as a double.
            Assert.Equal((double)idA, hoja.Cells[fila, 1].Value);
            Assert.Equal(new[] { "Ana", nifA, "Mayor 3", "22520", "974123456", "ana@example.com" }, new[] { 4, 5, 6, 7, 10, 12 }.Select(c => hoja.Cells[fila, c].Text));
            // The second user appears exactly once too.
            Assert.Single(filas, r => hoja.Cells[r, 3].Text == b + " Lopez");
        }
    }
}
