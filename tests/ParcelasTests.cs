/*
 * Runs the parcel, use, farm, irrigation, plantation and crop services end to end, the way a
 * client does. Each test makes rows through SOAP calls on the running server. It checks the
 * answers with Valor/Valores and the stored rows with direct SQL through Db.Scalar. The static
 * fields create one fresh province, municipality, place, sector, soil and two users per run, so
 * cadastral ids start with a new municipality code and the owners' surnames carry the run suffix.
 * The counter parcelas gives parcel codes from 101 upward, and some tests rebuild the latest code
 * from it. That only holds while no other Parcela call comes in between.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Xunit;

// Jobs 23-34 (JOBS.md C): parcels, searches, change of owner, uses, farms, irrigation equipment,
// plantation data and crops, called through SOAP on the running server as a client does.
[Collection("servidor")]
public class ParcelasTests
{
    // Rows of other areas the parcels need (owner, place, soil, sector, a municipality with its own
    // cadastral code, so the cadastral ids of each run are new).
    static readonly string Run = Guid.NewGuid().ToString("N").Substring(0, 6);
    /// <summary>
    /// Random.Next excludes its upper bound, so the code always has five digits, 10000 to 99998; it
    /// is the first part of every cadastral id built in this run.
    /// </summary>
    static readonly string CodMunicipio = new Random().Next(10000, 99999).ToString();
    /// <summary>
    /// The province's cadastral code 'QZ' comes back in J31 as the prefix of the parcel code the
    /// farm listing shows.
    /// </summary>
    static readonly int Provincia = Id("insert into provincia (nombre, codigo_catastral) values (@p0, 'QZ') returning id", "Prov " + Run);
    /// <summary>
    /// Static initializers run in textual order, so Provincia already holds its id here; declaring
    /// Municipio above Provincia would insert 0 as the province.
    /// </summary>
    static readonly int Municipio = Id("insert into municipio (nombre, codigo_catastral, id_provincia) values (@p0, @p1, @p2) returning id", "Mun " + Run, CodMunicipio, Provincia);
    static readonly int Paraje = Id("insert into paraje (nombre) values (@p0) returning id", "Paraje " + Run);
    static readonly int Sector = Id("insert into sector (nombre) values (@p0) returning id", "Sector " + Run);
    static readonly int Suelo = Id("insert into suelo (nombre) values (@p0) returning id", "Suelo " + Run);
    /// <summary>
    /// The run suffix on the first surname makes name searches such as GetListaByPropietario and
    /// GetListaByRegante match only this run's users.
    /// </summary>
    static readonly int Ana = Usuario("Ana", "Lopez" + Run, "Gil");
    static readonly int Luis = Usuario("Luis", "Perez" + Run, "Sanz");
    /// <summary>
    /// Only Parcela increments this counter, and every test in the class shares it; tests of one
    /// xUnit collection don't run in parallel, so the increments don't race.
    /// </summary>
    static int parcelas;

    /// <summary>
    /// Convert.ToInt32 accepts both the ids from "returning id" and the bigint results of count(*),
    /// so one helper serves inserts and counts.
    /// </summary>
    static int Id(string sql, params object[] a) { return Convert.ToInt32(Db.Scalar(sql, a)); }
    static int Usuario(string nombre, string apellido1, string apellido2)
    {
        // Every flag and amount column is set explicitly, with servicio_riego true and all
        // counters and debts 0.
        return Id("insert into usuario (nombre, apellido1, apellido2, administracion, emitir_factura_electronica, esmoroso, servicio_riego, agua_cupo_mas, agua_cupo_menos, deuda, votos, votos_equiparados, votos_riego) "
            + "values (@p0, @p1, @p2, false, false, false, true, 0, 0, 0, 0, 0, 0) returning id", nombre, apellido1, apellido2);
    }
    /// <summary>
    /// Areas are read as double so they compare exactly with literals like 2.5 or 0.25, which
    /// doubles represent without rounding.
    /// </summary>
    static double Sup(string sql, params object[] a) { return Convert.ToDouble(Db.Scalar(sql, a)); }
    /// <summary>
    /// Error answers put codes such as "Parcela-SetParcela-1" in item elements; empty items are
    /// dropped so Contains checks only real codes.
    /// </summary>
    static string[] Codigos(XElement r) { return r.Valores("item").Where(v => v.Length > 0).ToArray(); }

    /// <summary>
    /// The owner falls back to Ana when propietario is 0 or less. The arguments follow
    /// SaveParcela's order: owner, sector, soil, municipality, place, parcel code, polygon,
    /// subparcel "a", irrigable area, cadastral area, two empty strings, provisional area and
    /// notes.
    /// </summary>
    static XElement NuevaParcela(string parcela, double riego, double catastral, double precario, int propietario = 0, string poligono = "7")
    {
        return Soap.Call("ParcelaManager", "SaveParcela", (propietario > 0 ? propietario : Ana).ToString(), Sector.ToString(), Suelo.ToString(),
            Municipio.ToString(), Paraje.ToString(), parcela, poligono, "a", riego, catastral, "", "", precario, "notas");
    }
    /// <summary>
    /// With parcelas at 0 the first call sends code "101", the next "102". The cadastral area is
    /// 10, so any irrigable area up to 10 is kept. It returns the new parcel's Id.
    /// </summary>
    static int Parcela(double riego, double precario = 0) { return int.Parse(NuevaParcela((++parcelas + 100).ToString(), riego, 10, precario).Valor("Id")); }
    /// <summary>
    /// Returns the lowest-id use of the parcel that has a row both in the named use table and in
    /// uso_activo. The table name is concatenated into the SQL, so only the fixed names used in
    /// this file go in.
    /// </summary>
    static int UsoActivo(int parcela, string tabla) { return Id("select u.id from uso u join " + tabla + " t on t.id_uso = u.id join uso_activo a on a.id_uso = u.id where u.id_parcela = @p0 order by u.id limit 1", parcela); }

    // Job 23: a parcel's cadastral id is built from the municipality code and the codes padded to the
    // lengths Parcela_conf.xml sets; its areas become an agricultural and a provisional use; update,
    // load by cadastral id and delete.
    [Fact]
    public void J23_RegisterUpdateLoadDeleteParcel()
    {
        // Irrigable 2.5, cadastral 3, provisional 0.5, default polygon "7", subparcel "a".
        var r = NuevaParcela("12", 2.5, 3, 0.5);
        int id = int.Parse(r.Valor("Id"));
        // Polygon "7" is padded to 3 as "007", parcel "12" to 5 as "00012", and subparcel "a" to 2
        // as "0a". With municipality 12345 the id is "12345007000120a".
        string catastro = CodMunicipio + "007" + "00012" + "0a";
        Assert.Equal(catastro, r.Valor("IdCatastro"));
        Assert.Equal(catastro, Db.Scalar("select id_catastro from parcela where id = @p0", id));
        // The save itself creates the uses: an agricultural one with the irrigable area and a
        // provisional one with the provisional area.
        Assert.Equal(2.5, Sup("select superficie from uso_agricola t join uso u on u.id = t.id_uso where u.id_parcela = @p0", id));
        Assert.Equal(0.5, Sup("select superficie from uso_precario t join uso u on u.id = t.id_uso where u.id_parcela = @p0", id));

        // Same fields as the save except irrigable area 2.0 and notes "otra".
        r = Soap.Call("ParcelaManager", "UpdateParcela", id, Ana.ToString(), Sector.ToString(), Suelo.ToString(), Municipio.ToString(),
            Paraje.ToString(), "12", "7", "a", 2.0, 3.0, "", "", 0.5, "otra");
        Assert.Equal("otra", r.Valor("Notas"));
        // The join with uso_activo restricts the check to the parcel's active agricultural use, so
        // any retired agricultural use of the parcel doesn't decide the value.
        Assert.Equal(2.0, Sup("select superficie from uso_agricola t join uso u on u.id = t.id_uso join uso_activo a on a.id_uso = u.id where u.id_parcela = @p0", id));
        Assert.Equal(id.ToString(), Soap.Call("ParcelaManager", "LoadParcelaByIdCatastro", catastro).Valor("Id"));

        // DeleteParcela answers "true" in its return element.
        Assert.Equal("true", Soap.Call("ParcelaManager", "DeleteParcela", id).Valor("return"));
        // Adding the two counts checks in one assert that both the parcel and all its uses are
        // gone.
        Assert.Equal(0, Id("select count(*) from parcela where id = @p0", id) + Id("select count(*) from uso where id_parcela = @p0", id));
    }

    // Job 23 rules: a code too long for its length, or with letters where none are allowed, returns
    // its Error and saves nothing, nor changes a stored parcel; a parcel already registered, or one
    // without a place, returns its Error; an irrigable area over the cadastral one is cut to it.
    [Fact]
    public void J23_CodesDuplicatesAndAreas()
    {
        // "123456" has six characters, one more than the five of the parcel field, so SetParcela-1
        // comes back.
        Assert.Contains("Parcela-SetParcela-1", Codigos(NuevaParcela("123456", 0, 3, 0)));
        // "7x" puts a letter in the polygon, which allows only digits.
        Assert.Contains("Parcela-SetPoligono-1", Codigos(NuevaParcela("14", 0, 3, 0, poligono: "7x")));
        // The two codes listed here under this run's municipality must have no stored parcel after
        // the rejected saves.
        Assert.Equal(0, Id("select count(*) from parcela where id_municipio = @p0 and parcela in ('00000', '00014')", Municipio));
        // A valid parcel "13" that the rejected update below tries to change.
        int mal = int.Parse(NuevaParcela("13", 0, 3, 0).Valor("Id"));
        // Subparcel "abc" exceeds the two-character field, so SetSubparcela-1 comes back.
        Assert.Contains("Parcela-SetSubparcela-1", Codigos(Soap.Call("ParcelaManager", "UpdateParcela", mal, Ana.ToString(), Sector.ToString(), Suelo.ToString(), Municipio.ToString(),
            Paraje.ToString(), "13", "7", "abc", 0.0, 3.0, "", "", 0.0, "otra")));
        // The subparcel is still "0a" and the notes still "notas", so the rejected update changed
        // neither field, although it also carried new notes.
        Assert.Equal("0a notas", Db.Scalar("select subparcela || ' ' || notas from parcela where id = @p0", mal));
        NuevaParcela("15", 0, 3, 0);
        // The second save of parcel "15" in the same municipality, polygon and subparcel is the
        // duplicate and gets SaveParcela-1.
        Assert.Contains("Parcela-SaveParcela-1", Codigos(NuevaParcela("15", 0, 3, 0)));
        // The place argument is an empty string.
        var sinParaje = Soap.Call("ParcelaManager", "SaveParcela", Ana.ToString(), Sector.ToString(), Suelo.ToString(), Municipio.ToString(), "",
            "16", "7", "a", 0.0, 3.0, "", "", 0.0, "");
        Assert.Contains("Parcela-SaveParcela-4", Codigos(sinParaje));
        // Irrigable 5 against cadastral 3 is stored and returned as 3.
        Assert.Equal("3", NuevaParcela("17", 5, 3, 0).Valor("SupRiego"));
        // The same cut when an update raises the irrigable area, and for the provisional area.
        int q = int.Parse(NuevaParcela("18", 2, 3, 0).Valor("Id"));
        // Parcel "18" starts at 2; the update asks for 5 against cadastral 3 and gets 3.
        Assert.Equal("3", Soap.Call("ParcelaManager", "UpdateParcela", q, Ana.ToString(), Sector.ToString(), Suelo.ToString(), Municipio.ToString(),
            Paraje.ToString(), "18", "7", "a", 5.0, 3.0, "", "", 0.0, "").Valor("SupRiego"));
        // Provisional 5 against cadastral 3 is cut to 3 as well.
        Assert.Equal("3", NuevaParcela("19", 0, 3, 5).Valor("SupPrecario"));
    }

    // Job 24: searches by several conditions, owner's names, municipality, cadastral id, hydrant and
    // the line of the hydrant that serves the parcel's use.
    [Fact]
    public void J24_SearchParcels()
    {
        // Parcela(0) gives this parcel no irrigable area until the update below.
        int p = Parcela(0);
        string idp = p.ToString();
        // The argument is passed as a SQL condition on parcela.id. The owner's name comes back as
        // first surname, second surname and first name.
        Assert.Equal("Lopez" + Run + " Gil Ana", Soap.Call("ParcelaManager", "GetListaByMultiple", "parcela.id = " + p).Valor("NombrePropietario"));
        // The owner search matches the two surnames in that order.
        Assert.Contains(idp, Soap.Call("ParcelaManager", "GetListaByPropietario", "Lopez" + Run + " Gil").Valores("Id"));
        Assert.Contains(idp, Soap.Call("ParcelaManager", "GetListaByMunicipio", Municipio.ToString()).Valores("Id"));
        // The trailing "%" makes the search match every cadastral id of this run's municipality.
        Assert.Contains(idp, Soap.Call("ParcelaManager", "GetListaByIdCatastro", CodMunicipio + "%").Valores("Id"));

        // A hydrant on a line, tied to a parcel whose agricultural use it then serves.
        int linea = Id("insert into linea_hidraulica (nombre, tipo_linea, id_elemento_red, id_material, id_unidad_gestion, pos_x_nodo, pos_y_nodo) select @p0, 'canal', "
            + "(select min(id) from elemento_red_hidraulica), (select min(id) from material_elemento_red), (select min(id) from unidad_gestion), 0, 0 returning id", "Linea " + Run);
        // The chain runs line, then secondary, then hydrant with caudal_maximo 10. The line above
        // takes the lowest id of each catalogue, so those catalogues need at least one row.
        int secundario = Id("insert into secundario_linea (nombre, id_linea_hidraulica) values ('S', @p0) returning id", linea);
        int hidrante = Id("insert into punto_hidrante (nombre, id_secundario_toma, caudal_maximo) values (@p0, @p1, 10) returning id", "H" + Run, secundario);
        Db.EnlacesAparte();
        // Ties the hydrant to the parcel directly through rel_hidrante_parcela.
        Db.Scalar("insert into rel_hidrante_parcela (idpuntohidrante, idparcela) values (@p0, @p1)", hidrante, p);
        // The code (parcelas + 100) is this parcel's own code only because no Parcela call came
        // after the one above. The update gives irrigable 2 of cadastral 10.
        Soap.Call("ParcelaManager", "UpdateParcela", p, Ana.ToString(), Sector.ToString(), Suelo.ToString(), Municipio.ToString(),
            Paraje.ToString(), (parcelas + 100).ToString(), "7", "a", 2.0, 10.0, "", "", 0.0, "");
        Assert.Contains(idp, Soap.Call("ParcelaManager", "GetListaByHidrante", "H" + Run).Valores("Id"));
        Assert.Contains(idp, Soap.Call("ParcelaManager", "GetListaByLinea", "Linea " + Run).Valores("Id"));
        // The parcel's agricultural and provisional uses, found by the hydrant and line they reach through the parcel's hydrant link.
        Soap.Call("ParcelaManager", "UpdateParcela", p, Ana.ToString(), Sector.ToString(), Suelo.ToString(), Municipio.ToString(),
            Paraje.ToString(), (parcelas + 100).ToString(), "7", "a", 2.0, 10.0, "", "", 0.5, "");
        // After the second update adds provisional area 0.5, the parcel has both an active
        // agricultural and an active provisional use.
        string agricola = UsoActivo(p, "uso_agricola").ToString(), precario = UsoActivo(p, "uso_precario").ToString();
        // The four results are joined into one string, so a failing assert shows which of the four
        // lookups missed its use.
        Assert.Equal("True True True True", string.Join(" ", new[] {
            Soap.Call("UsoAgricolaManager", "GetUsosAgricolasByHidrante", "H" + Run).Valores("Id").Contains(agricola),
            Soap.Call("UsoAgricolaManager", "GetUsosAgricolasByLinea", "Linea " + Run).Valores("Id").Contains(agricola),
            Soap.Call("UsoPrecarioManager", "GetUsosPrecariosByHidrante", "H" + Run).Valores("Id").Contains(precario),
            Soap.Call("UsoPrecarioManager", "GetUsosPrecariosByLinea", "Linea " + Run).Valores("Id").Contains(precario) }));
        // The same through the uses of the line's management unit and of an estate on that line.
        Db.Scalar("insert into secundario_toma (id_secundario_linea) values (@p0)", secundario);
        // The farm's Id is read from SaveFinca's answer.
        int finca = int.Parse(Soap.Call("FincaManager", "SaveFinca", "Finca " + Run).Valor("Id"));
        // Puts the agricultural use in the farm that GetUsosPeticionByFinca reads below.
        Soap.Call("FincaManager", "AddUsoFinca", int.Parse(agricola), finca);
        // The management unit id is read back from the line, since the line took the lowest
        // existing one. Rows come out through Salidas.Filas keyed by column name.
        Assert.Contains(agricola, Salidas.Filas(Soap.Call("UsoManager", "GetUsosByUnidadGestion", Id("select id_unidad_gestion from linea_hidraulica where id = @p0", linea), "Agrícola")).Select(f => f["id"]));
        // This lookup takes the farm and the line and runs after a secundario_toma row is added
        // for the line's secondary.
        Assert.Contains(agricola, Salidas.Filas(Soap.Call("UsoManager", "GetUsosPeticionByFinca", finca.ToString(), linea.ToString())).Select(f => f["id"]));
    }

    // Job 25: the parcel's uses pass to the new owner and the change is kept in the history; a use
    // with charges applied (derramas) keeps its users and the change reports false.
    [Fact]
    public void J25_ChangeOwnerWithHistory()
    {
        // Parcela(2, 1) gives the parcel an agricultural use of 2 and a provisional use of 1, both
        // with Ana as every user.
        int p = Parcela(2, 1);
        Assert.Equal("true", Soap.Call("ParcelaManager", "CambiarUsuariosUsos", p, Luis).Valor("return"));
        // Counts uses where any of the three users differs from Luis, so 0 means all three were
        // changed on every use. A null user id would not be counted, since <> against null is not
        // true in SQL.
        Assert.Equal(0, Id("select count(*) from uso where id_parcela = @p0 and (id_usuario_agua <> @p1 or id_usuario_arrendatario <> @p1 or id_usuario_gastos <> @p1)", p, Luis));

        string catastro = (string)Db.Scalar("select id_catastro from parcela where id = @p0", p);
        var h = Soap.Call("HistoricoParcelaManager", "SaveHistoricoParcela", catastro, Ana, Luis, "todo", 3.0);
        // The history shows both users as first surname, second surname and first name.
        Assert.Equal("Lopez" + Run + " Gil Ana", h.Valor("ReganteAnterior"));
        Assert.Equal("Perez" + Run + " Sanz Luis", h.Valor("ReganteNuevo"));
        Assert.Equal("Prop. y Pagadores", h.Valor("Tipo"));
        Assert.Contains(h.Valor("Id"), Soap.Call("HistoricoParcelaManager", "GetListaByIdCatastro", catastro).Valores("Id"));
        Assert.Contains(h.Valor("Id"), Soap.Call("HistoricoParcelaManager", "GetListaByRegante", "Perez" + Run).Valores("Id"));

        // A gasto_aplicacion row on the active agricultural use stands for applied charges
        // (derramas).
        Db.Scalar("insert into gasto_aplicacion (id_uso, total_gasto) values (@p0, 10)", UsoActivo(p, "uso_agricola"));
        // The change back to Ana answers false because one use has charges.
        Assert.Equal("false", Soap.Call("ParcelaManager", "CambiarUsuariosUsos", p, Ana).Valor("return"));
        // The agricultural use with the charge keeps Luis as water user.
        Assert.Equal(Luis, Id("select id_usuario_agua from uso where id = @p0", UsoActivo(p, "uso_agricola")));
        // The provisional use, which has no charges, does pass to Ana, so the change is decided
        // use by use.
        Assert.Equal(Ana, Id("select id_usuario_agua from uso where id = @p0", UsoActivo(p, "uso_precario")));
    }

    // Job 26: an agricultural use with its water and charges payers and tenant; update, load, and the
    // parcel's list; an area beyond what the parcel has left is not given (the use keeps 0).
    [Fact]
    public void J26_AgriculturalUse()
    {
        // Parcela(0) leaves no irrigable area. The direct update raises it to 6 outside the
        // service, leaving room for the 4 saved below.
        int p = Parcela(0);
        Db.Scalar("update parcela set sup_riego = 6 where id = @p0", p);
        // Arguments: coefficient 0.5, "", parcel, "", area 4.0, then three users. The second user
        // is the tenant, as the next check shows.
        var r = Soap.Call("UsoAgricolaManager", "SaveUsoAgricola", 0.5, "", p.ToString(), "", 4.0, Ana.ToString(), Luis.ToString(), Ana.ToString());
        int uso = int.Parse(r.Valor("Id"));
        Assert.Equal("Agrícola", Db.Scalar("select tipo from uso where id = @p0 and id_usuario_arrendatario = @p1", uso, Luis));
        Assert.Equal(4.0, Sup("select superficie from uso_agricola where id_uso = @p0", uso));
        // Saving also marks the new use active, with exactly one uso_activo row.
        Assert.Equal(1, Id("select count(*) from uso_activo where id_uso = @p0", uso));

        // Every user becomes Luis and the coefficient 0.25.
        Soap.Call("UsoAgricolaManager", "UpdateUsoAgricola", uso, 0.25, "", p.ToString(), "", 4.0, Luis.ToString(), Luis.ToString(), Luis.ToString());
        Assert.Equal(0.25, Sup("select coef_amortizacion from uso_agricola where id_uso = @p0", uso));
        Assert.Equal(Luis.ToString(), Soap.Call("UsoAgricolaManager", "LoadUsoAgricola", uso).Valor("UsuarioAgua"));
        Assert.Contains(uso.ToString(), Soap.Call("ParcelaManager", "GetUsosAgricolas", p).Valores("Id"));
        string catastro = (string)Db.Scalar("select id_catastro from parcela where id = @p0", p);
        Assert.Contains(uso.ToString(), Soap.Call("UsoAgricolaManager", "GetUsosAgricolasByIdCatastro", catastro).Valores("Id"));

        // Of the 6 irrigable, 4 are already used, so 2 are left. Asking for 3 saves the use but
        // with area 0.
        var demasiado = Soap.Call("UsoAgricolaManager", "SaveUsoAgricola", 0.0, "", p.ToString(), "", 3.0, Ana.ToString(), Ana.ToString(), Ana.ToString());
        Assert.Equal(0.0, Sup("select superficie from uso_agricola where id_uso = @p0", int.Parse(demasiado.Valor("Id"))));

        // A second new active use of a retired use answers false and leaves no transaction open: the use can still be updated.
        Assert.Equal("true", Soap.Call("UsoAgricolaManager", "NuevoUsoActivo", uso).Valor("return"));
        Assert.Equal("false", Soap.Call("UsoAgricolaManager", "NuevoUsoActivo", uso).Valor("return"));
        // The update runs in a task with a 20-second limit, so a server blocked on a lock fails
        // the assert instead of hanging the whole run.
        var update = Task.Run(() => Soap.Call("UsoAgricolaManager", "UpdateUsoAgricola", uso, 0.5, "", p.ToString(), "", 4.0, Ana.ToString(), Ana.ToString(), Ana.ToString()));
        Assert.True(update.Wait(TimeSpan.FromSeconds(20)), "an update of a retired use waits on a transaction left open");
    }

    // Job 27: split an agricultural use, check and merge the two back; a use with charges applied
    // can't be merged away (first digit of the check).
    [Fact]
    public void J27_SplitAndMergeAgriculturalUses()
    {
        // Parcela(6) gives one active agricultural use of 6, the parent split below.
        int p = Parcela(6);
        int padre = UsoActivo(p, "uso_agricola");
        // Splits off 1.5 into a new use of the same parcel.
        Assert.Equal("true", Soap.Call("UsoAgricolaManager", "PartirUsoAgricolaEnDosUsos", padre, 1.5).Valor("return"));
        // The new part has the highest use id on the parcel.
        int hijo = Id("select max(u.id) from uso u join uso_agricola t on t.id_uso = u.id where u.id_parcela = @p0", p);
        // 6 − 1.5 = 4.5 stays with the parent.
        Assert.Equal(4.5, Sup("select superficie from uso_agricola where id_uso = @p0", padre));
        Assert.Equal(1.5, Sup("select superficie from uso_agricola where id_uso = @p0", hijo));

        // "1111" means each of the four checks allows the merge.
        Assert.Equal("1111", Soap.Call("UsoAgricolaManager", "ComprobarUnirUsosAgricolas", hijo, padre).Valor("return"));
        // The first use is deleted and its area added to the second: 4.5 + 1.5 = 6.0.
        Assert.Equal("true", Soap.Call("UsoAgricolaManager", "DeleteUpdateUsoAgricola", hijo, padre).Valor("return"));
        Assert.Equal(6.0, Sup("select superficie from uso_agricola where id_uso = @p0", padre));
        Assert.Equal(0, Id("select count(*) from uso where id = @p0", hijo));
        // A use left with no area (the parcel is full) merges away as well.
        int cero = int.Parse(Soap.Call("UsoAgricolaManager", "SaveUsoAgricola", 0.0, "", p.ToString(), "", 1.0, Ana.ToString(), Ana.ToString(), Ana.ToString()).Valor("Id"));
        // The new use asked for 1.0 with all 6 already used, so it was saved with area 0. It still
        // merges into the parent and is deleted.
        Assert.Equal("true", Soap.Call("UsoAgricolaManager", "DeleteUpdateUsoAgricola", cero, padre).Valor("return"));
        Assert.Equal(0, Id("select count(*) from uso where id = @p0", cero));

        // A charge on the parent makes the first digit of the check 0.
        Db.Scalar("insert into gasto_aplicacion (id_uso, total_gasto) values (@p0, 1)", padre);
        Assert.StartsWith("0", Soap.Call("UsoAgricolaManager", "ComprobarUnirUsosAgricolas", padre, padre).Valor("return"));
    }

    // Job 28: provisional ('precario') uses: save, split and merge back.
    [Fact]
    public void J28_ProvisionalUses()
    {
        // Parcela(0, 4) gives one provisional use of 4 and no irrigable area.
        int p = Parcela(0, 4);
        int padre = UsoActivo(p, "uso_precario");
        // Splitting off 1.25 leaves 4 − 1.25 = 2.75 with the parent.
        Assert.Equal("true", Soap.Call("UsoPrecarioManager", "PartirUsoPrecarioEnDosUsos", padre, 1.25).Valor("return"));
        int hijo = Id("select max(u.id) from uso u join uso_precario t on t.id_uso = u.id where u.id_parcela = @p0", p);
        Assert.Equal(2.75, Sup("select superficie from uso_precario where id_uso = @p0", padre));
        Assert.Equal("1111", Soap.Call("UsoPrecarioManager", "ComprobarUnirUsosPrecarios", hijo, padre).Valor("return"));
        Assert.Equal("true", Soap.Call("UsoPrecarioManager", "DeleteUpdateUsoPrecario", hijo, padre).Valor("return"));
        // After the merge, 2.75 + 1.25 = 4.0 is back on the parent.
        Assert.Equal(4.0, Sup("select superficie from uso_precario where id_uso = @p0", padre));
        // All 4 of the provisional area are used, so the 1.0 asked here is saved as 0.
        int cero = int.Parse(Soap.Call("UsoPrecarioManager", "SaveUsoPrecario", 0.0, "", p.ToString(), "", 1.0, Ana.ToString(), Ana.ToString(), Ana.ToString()).Valor("Id"));
        Assert.Equal("true", Soap.Call("UsoPrecarioManager", "DeleteUpdateUsoPrecario", cero, padre).Valor("return"));
        Assert.Equal(0, Id("select count(*) from uso where id = @p0", cero));

        // Raising the provisional area to 6 leaves 2 free beside the parent's 4, so the 2.0 below
        // is kept in full.
        Db.Scalar("update parcela set sup_precario = 6 where id = @p0", p);
        var r = Soap.Call("UsoPrecarioManager", "SaveUsoPrecario", 0.0, "", p.ToString(), "", 2.0, Ana.ToString(), Ana.ToString(), Ana.ToString());
        // The use is checked for type "Precario" together with area 2.
        Assert.Equal("Precario", Db.Scalar("select tipo from uso u join uso_precario t on t.id_uso = u.id where u.id = @p0 and t.superficie = 2", int.Parse(r.Valor("Id"))));

        // Same retire-then-retry sequence as for agricultural uses, on the provisional parent.
        Assert.Equal("true", Soap.Call("UsoPrecarioManager", "NuevoUsoActivo", padre).Valor("return"));
        Assert.Equal("false", Soap.Call("UsoPrecarioManager", "NuevoUsoActivo", padre).Valor("return"));
        var update = Task.Run(() => Soap.Call("UsoPrecarioManager", "UpdateUsoPrecario", padre, 0.0, "", p.ToString(), "", 4.0, Ana.ToString(), Ana.ToString(), Ana.ToString()));
        Assert.True(update.Wait(TimeSpan.FromSeconds(20)), "an update of a retired use waits on a transaction left open");
    }

    // Job 29: livestock, industrial and urban uses: save, update, search, and a new active use that
    // retires the old one.
    [Fact]
    public void J29_LivestockIndustrialUrbanUses()
    {
        // The three uses below share this parcel, and Ana is every user of each.
        int p = Parcela(0);
        string sp = p.ToString(), u = Ana.ToString();
        // The argument order differs by kind. The urban save has an extra leading code and a toma
        // name before the parcel. The fourth livestock argument is the water need, checked as 30.
        var ids = new[] {
            Soap.Call("UsoGanaderoManager", "SaveUsoGanadero", "Granja", "", 1.5, 30, sp, "", u, u, u).Valor("Id"),
            Soap.Call("UsoIndustrialManager", "SaveUsoIndustrial", "Nave", "", 0.75, 12, sp, "", u, u, u).Valor("Id"),
            Soap.Call("UsoUrbanoManager", "SaveUsoUrbano", "T1", "Casa", "", 0.5, 8, "Toma", sp, "", u, u, u).Valor("Id") };
        Assert.Equal(30, Id("select nec_agua from uso_ganadero where id_uso = @p0", int.Parse(ids[0])));
        Assert.Equal("Toma", Db.Scalar("select nombre_toma_urbana from uso_urbano where id_uso = @p0", int.Parse(ids[2])));

        // Each update sets description "... 2" and water need 40.
        Soap.Call("UsoGanaderoManager", "UpdateUsoGanadero", int.Parse(ids[0]), "Granja 2", "", 2.0, 40, sp, "", u, u, u);
        Soap.Call("UsoIndustrialManager", "UpdateUsoIndustrial", int.Parse(ids[1]), "Nave 2", "", 2.0, 40, sp, "", u, u, u);
        Soap.Call("UsoUrbanoManager", "UpdateUsoUrbano", int.Parse(ids[2]), "T2", "Casa 2", "", 2.0, 40, "Toma", sp, "", u, u, u);
        // Index i pairs each table with the id saved in the same position, and the nec_agua = 40
        // filter proves the update stored the new need.
        Assert.Equal("Granja 2 Nave 2 Casa 2", string.Join(" ", new[] { "uso_ganadero", "uso_industrial", "uso_urbano" }
            .Select((t, i) => Db.Scalar("select descripcion from " + t + " where id_uso = @p0 and nec_agua = 40", int.Parse(ids[i])))));

        // One SQL condition on uso.id_parcela serves every list call below.
        string where = "uso.id_parcela = " + p;
        Assert.Contains(ids[0], Soap.Call("UsoGanaderoManager", "GetUsosGanaderosByMultiple", where).Valores("Id"));
        Assert.Contains(ids[1], Soap.Call("UsoIndustrialManager", "GetUsosIndustrialesByMultiple", where).Valores("Id"));
        Assert.Contains(ids[2], Soap.Call("UsoUrbanoManager", "GetUsosUrbanosByMultiple", where).Valores("Id"));
        Assert.Contains(ids[0], Soap.Call("UsoManager", "GetLista", where).Valores("Id"));
        Assert.Contains(ids[1], Soap.Call("UsoManager", "GetListaByMultiple", where).Valores("Id"));
        string catastro = (string)Db.Scalar("select id_catastro from parcela where id = @p0", p);
        Assert.Contains(ids[0], Soap.Call("UsoGanaderoManager", "GetUsosGanaderosByIdCatastro", catastro).Valores("Id"));
        // With no management unit or line, the user still filters the livestock uses.
        string deLuis = Soap.Call("UsoGanaderoManager", "SaveUsoGanadero", "Corral", "", 0.5, 5, Parcela(0).ToString(), "", Luis.ToString(), Luis.ToString(), Luis.ToString()).Valor("Id");
        // The user is the only non-empty filter. Luis's use lies on another parcel, so its absence
        // shows the user filter at work.
        var deAna = Soap.Call("UsoGanaderoManager", "GetUsosGanaderosByParameters", u, "Agua", "", "").Valores("Id");
        Assert.Contains(ids[0], deAna);
        Assert.DoesNotContain(deLuis, deAna);

        // Zip pairs each manager with the id of the use it saved, in the same order.
        foreach (var m in new[] { "UsoGanaderoManager", "UsoIndustrialManager", "UsoUrbanoManager" }.Zip(ids, (m, id) => new { m, id }))
            Assert.Equal("true", Soap.Call(m.m, "NuevoUsoActivo", int.Parse(m.id)).Valor("return"));
        // Counts the parcel's uses with ids up to the urban use's that have no fecha_baja. 0 means
        // the three original uses, and any older use of the parcel, are retired.
        Assert.Equal(0, Id("select count(*) from uso where id_parcela = @p0 and fecha_baja is null and id <= @p1", p, int.Parse(ids[2])));
        // Three uso_activo rows for the parcel, matching the three calls.
        Assert.Equal(3, Id("select count(*) from uso u join uso_activo a on a.id_uso = u.id where u.id_parcela = @p0", p));

        // A second click on a retired use answers false and leaves no transaction open: the use can still be updated.
        foreach (var m in new[] { "UsoGanaderoManager", "UsoIndustrialManager", "UsoUrbanoManager" }.Zip(ids, (m, id) => new { m, id }))
            Assert.Equal("false", Soap.Call(m.m, "NuevoUsoActivo", int.Parse(m.id)).Valor("return"));
        // The three updates run in order inside one task. A block on any of them keeps the task
        // from ending, and the single 20-second wait fails.
        var updates = Task.Run(() => {
            Soap.Call("UsoGanaderoManager", "UpdateUsoGanadero", int.Parse(ids[0]), "Granja 3", "", 2.0, 40, sp, "", u, u, u);
            Soap.Call("UsoIndustrialManager", "UpdateUsoIndustrial", int.Parse(ids[1]), "Nave 3", "", 2.0, 40, sp, "", u, u, u);
            Soap.Call("UsoUrbanoManager", "UpdateUsoUrbano", int.Parse(ids[2]), "T3", "Casa 3", "", 2.0, 40, "Toma", sp, "", u, u, u); });
        Assert.True(updates.Wait(TimeSpan.FromSeconds(20)), "an update of a retired use waits on a transaction left open");
    }

    // Job 30: before deleting, the client asks whether a use or parcel has charges applied, concessions
    // or meter consumption.
    [Fact]
    public void J30_SafeDeleteChecks()
    {
        // A fresh parcel with one agricultural use of 2 and nothing attached yet.
        int p = Parcela(2);
        int uso = UsoActivo(p, "uso_agricola");
        // Each check is a method name called with the parcel id; the next lambda calls the
        // UsoManager checks with the use id.
        Func<string, string> parcela = m => Soap.Call("ParcelaManager", m, p).Valor("return");
        Func<string, string> deUso = m => Soap.Call("UsoManager", m, uso).Valor("return");
        // With nothing attached, all four parcel checks answer false.
        Assert.Equal("false false false false", string.Join(" ", new[] { "EstadoParcela", "TengoDerramas", "TengoConcesiones", "TengoContadores" }.Select(parcela)));

        Db.Scalar("insert into gasto_aplicacion (id_uso, total_gasto) values (@p0, 5)", uso);
        // One charge on the use makes EstadoParcela and TengoDerramas true, while concessions and
        // meters stay false.
        Assert.Equal("true true false false", string.Join(" ", new[] { "EstadoParcela", "TengoDerramas", "TengoConcesiones", "TengoContadores" }.Select(parcela)));
        Db.Scalar("insert into rel_concesion_uso (id_uso, consumo_total) values (@p0, 1)", uso);
        Db.Scalar("insert into consumo_uso_contador (id_uso, volumen_consumo) values (@p0, 1)", uso);
        // The use-level checks see the charge, the concession and the meter consumption just
        // inserted.
        Assert.Equal("true true true", string.Join(" ", new[] { "TengoDerramasUso", "TengoConcesionesUso", "TengoContadoresUso" }.Select(deUso)));
        // The parcel's meter check now sees its use's consumption.
        Assert.Equal("true", parcela("TengoContadores"));
    }

    // Job 31: a farm groups uses of several parcels; uses not in any farm are listed apart.
    [Fact]
    public void J31_Farms()
    {
        // Parcela(3, 0.5) gives one agricultural and one provisional use to group in the farm.
        int p = Parcela(3, 0.5);
        int uso = UsoActivo(p, "uso_agricola"), precario = UsoActivo(p, "uso_precario");
        string nombre = "Finca " + Run;
        Soap.Call("FincaManager", "SaveFinca", nombre);
        // The id is read back by name, not from SaveFinca's answer. J24 saves a farm under the
        // same name, so this works whichever call made it.
        int finca = int.Parse(Soap.Call("FincaManager", "LoadFincaByNombre", nombre).Valor("Id"));
        Assert.Equal("true", Soap.Call("FincaManager", "AddUsoFinca", uso, finca).Valor("return"));
        Assert.Equal("true", Soap.Call("FincaManager", "AddUsoFinca", precario, finca).Valor("return"));
        // Adding a use to a farm sets the use's id_finca.
        Assert.Equal(finca, Id("select id_finca from uso where id = @p0", uso));
        // Built from the province code, the municipality code, the polygon, the parcel padded with
        // ToString("00000"), and the subparcel. Parcel 105 in municipality 12345 gives
        // "QZ12345-007-00105-0a". It holds only while no Parcela call came after the one above.
        string codigo = "QZ" + CodMunicipio + "-007-" + (parcelas + 100).ToString("00000") + "-0a";
        var usos = Soap.Call("FincaManager", "GetUsosWithParcelas", finca);
        Assert.Contains(codigo, usos.Valores("item"));
        // The listing writes the area with a decimal comma, so 0.5 reads "0,5".
        Assert.Equal("0,5", Salidas.Filas(usos).Single(f => f["id"] == precario.ToString())["superficie"]);
        Assert.DoesNotContain(uso.ToString(), Soap.Call("FincaManager", "GetUsosWithParcelasSinAsignar").Valores("item"));

        // The owner change is made here so the next check can show the use stays in its farm.
        Soap.Call("ParcelaManager", "CambiarUsuariosUsos", p, Luis);
        Assert.Equal(finca, Id("select id_finca from uso where id = @p0", uso));
        Assert.Equal("true", Soap.Call("FincaManager", "DeleteUsoFinca", uso).Valor("return"));
        // DeleteUsoFinca clears id_finca, which comes back as DBNull, not null.
        Assert.Equal(DBNull.Value, Db.Scalar("select id_finca from uso where id = @p0", uso));
        // An empty name is rejected with Finca-SaveFinca-4.
        Assert.Contains("Finca-SaveFinca-4", Codigos(Soap.Call("FincaManager", "SaveFinca", "")));
    }

    // Job 32: each irrigation system's record of a parcel (save, update, load, delete), read back
    // through the parcel; the irrigation-type catalogue.
    [Fact]
    public void J32_IrrigationEquipment()
    {
        int p = Parcela(0);
        string sp = p.ToString();
        // Numbers go in as strings with a decimal point. Each answer's Id is kept in the same
        // order as the six managers.
        var ids = new[] {
            Soap.Call("RiegoAspersionManager", "SaveRiegoAspersion", "1.5", true, "20", "4.5", "2.5", "80", false, "18", "18", sp, "3.5", true, false),
            Soap.Call("RiegoGoteoManager", "SaveRiegoGoteo", true, "4.5", "goteo", "90", "2500", sp, "1.5"),
            Soap.Call("RiegoPivotManager", "SaveRiegoPivot", "2.5", true, "85", true, "400", "7", sp, "difusor"),
            Soap.Call("RiegoRangerManager", "SaveRiegoRanger", "2.5", false, "3.5", "85", true, "300", "5", sp, "difusor"),
            Soap.Call("RiegoSurcoManager", "SaveRiegoSurco", "60", true, "0.75", "200", sp, "0.5"),
            Soap.Call("RiegoTablarManager", "SaveRiegoTablar", "10", "55", false, "100", sp, "0.2") }.Select(r => r.Valor("Id")).ToArray();
        // Each of the six systems links a distinct irrigation type to the parcel.
        Assert.Equal(6, Id("select count(distinct id_tipo_riego) from rel_tipo_riego_parcela where id_parcela = @p0", p));
        // Only child elements whose names start with "Riego" are kept, sorted to match the
        // expected list.
        Assert.Equal(new[] { "RiegoAspersion", "RiegoGoteo", "RiegoPivot", "RiegoRanger", "RiegoSurco", "RiegoTablar" },
            Soap.Call("ParcelaManager", "GetRiegos", p).Elements().Select(e => e.Name.LocalName).Where(n => n.StartsWith("Riego")).OrderBy(n => n));

        Soap.Call("RiegoGoteoManager", "UpdateRiegoGoteo", ids[1], false, "4", "goteo 2", "95", "3000", sp, "1");
        Soap.Call("RiegoTablarManager", "UpdateRiegoTablar", int.Parse(ids[5]), "11", "56", true, "110", sp, "0.3");
        // The goteo update set the efficiency to "95".
        Assert.Equal("95", Soap.Call("RiegoGoteoManager", "LoadRiegoGoteo", ids[1]).Valor("Eficiencia"));
        // The tablar update set the efficiency to 56.
        Assert.Equal(56, Id("select eficiencia from riego_tablar where id = @p0", int.Parse(ids[5])));

        Assert.Equal("true", Soap.Call("RiegoAspersionManager", "DeleteRiegoAspersion", int.Parse(ids[0])).Valor("return"));
        Assert.Equal("true", Soap.Call("RiegoGoteoManager", "DeleteRiegoGoteo", ids[1]).Valor("return"));
        // Deleting two of the six records removes their links: 6 − 2 = 4.
        Assert.Equal(4, Id("select count(*) from rel_tipo_riego_parcela where id_parcela = @p0", p));

        var tipo = Soap.Call("TipoRiegoManager", "SaveTipoRiego", "Inundacion " + Run, "i");
        // The update answers with the stored description.
        Assert.Equal("i2", Soap.Call("TipoRiegoManager", "UpdateTipoRiego", int.Parse(tipo.Valor("Id")), "Inundacion " + Run, "i2").Valor("Descripcion"));
        Assert.Equal(tipo.Valor("Id"), Soap.Call("TipoRiegoManager", "LoadTipoRiegoByNombre", "Inundacion " + Run).Valor("Id"));
        Assert.Equal("true", Soap.Call("TipoRiegoManager", "DeleteTipoRiego", int.Parse(tipo.Valor("Id"))).Valor("return"));
        // An empty name is rejected with TipoRiego-SaveTipoRiego-4.
        Assert.Contains("TipoRiego-SaveTipoRiego-4", Codigos(Soap.Call("TipoRiegoManager", "SaveTipoRiego", "", "x")));
    }

    // Job 33: plantation data of a use, written the first time and changed after (figures as the
    // Spanish client types them).
    [Fact]
    public void J33_PlantationData()
    {
        // The use is the active agricultural use of a new parcel with irrigable area 2.
        string uso = UsoActivo(Parcela(2), "uso_agricola").ToString();
        // The first call writes the data with decimal commas. The second call below changes the
        // tree type and the spacing between trees.
        Soap.Call("PlantacionArbolManager", "UpdatePlantacionArbol", uso, "Olivo", "6", "7,5", "3,25");
        var r = Soap.Call("PlantacionArbolManager", "UpdatePlantacionArbol", uso, "Almendro", "5", "7,5", "3,25");
        // The figures typed as "7,5" come back with a decimal point as "7.5".
        Assert.Equal("Almendro 5 7.5", r.Valor("Tipo") + " " + r.Valor("DistanciaArboles") + " " + r.Valor("DistanciaFilas"));
        Assert.Equal("3.25", Soap.Call("PlantacionArbolManager", "LoadPlantacionArbol", uso).Valor("Copa"));
        // The height "1,75" is read back as "1.75" and stored as the number 1.75.
        Soap.Call("PlantacionExtensivoManager", "UpdatePlantacionExtensivo", uso, "1,75");
        Assert.Equal("1.75", Soap.Call("PlantacionExtensivoManager", "LoadPlantacionExtensivo", uso).Valor("Altura"));
        Assert.Equal(1.75, Sup("select altura from plantacion_extensivo where id = @p0", int.Parse(uso)));
    }

    // Job 34: crops sown on agricultural and provisional uses, listed by campaign and by kind, removed.
    [Fact]
    public void J34_CropsPerUseAndCampaign()
    {
        // Parcela(2, 1) gives one agricultural and one provisional use to sow.
        int p = Parcela(2, 1);
        string agricola = UsoActivo(p, "uso_agricola").ToString(), precario = UsoActivo(p, "uso_precario").ToString();
        // Arguments are name, short text and "10". The list below is called with an empty filter
        // and must include the new crop.
        string nuevo = Soap.Call("CultivoManager", "SaveCultivo", "Maiz " + Run, "m", "10").Valor("Id");
        Assert.Contains(nuevo, Soap.Call("CultivoManager", "GetLista", "").Valores("Id"));
        // A crop the community ships is the water-needs catalogue's, under its id there, where a sown crop's name is read.
        string cultivo = Soap.Call("CultivoManager", "LoadCultivoByNombre", "Alfalfa").Valor("Id");

        // The date is day/month/year, so "15/04/2025" is stored as 15 April 2025, as the next line
        // checks.
        string sembrado = Soap.Call("UsoCultivoManager", "UpdateUsoCultivoAgricola", agricola, cultivo, "15/04/2025").Valor("Id");
        Assert.Equal(new DateTime(2025, 4, 15), Db.Scalar("select fecha_siembra from uso_cultivo where id = @p0", int.Parse(sembrado)));
        Soap.Call("UsoCultivoManager", "UpdateUsoCultivoPrecario", precario, cultivo, "01/10/2025");
        // Arguments are the use, its type, the year range 2025 to 2025 and a reference date.
        var lista = Soap.Call("UsoCultivoManager", "GetListaByYear", agricola, "Agrícola", 2025, 2025, new DateTime(2025, 6, 1));
        // The list returns the sown row's Id with the crop name read from the catalogue.
        Assert.Equal(sembrado + " Alfalfa", lista.Valor("Id") + " " + lista.Valor("Cultivo"));
        // The PDF report for Ana as water user is turned into text by Salidas.TextoPdf, and that
        // text must name the sown crop.
        Assert.Contains("Alfalfa", Salidas.TextoPdf(Soap.Call("InformeParcelasManager", "CultivosPorUsuario", "usuario_agua", Ana.ToString(), "cultivo", "-1").Valor("return")));
        // A 2024 range has no sowing, so there are no IdUsoAgricola values.
        Assert.Empty(Soap.Call("UsoCultivoManager", "GetListaByYear", agricola, "Agrícola", 2024, 2024, new DateTime(2025, 6, 1)).Valores("IdUsoAgricola"));
        Assert.Contains(agricola, Soap.Call("UsoCultivoManager", "GetListaByTipo", "Agrícola").Valores("IdUsoAgricola"));
        Assert.Contains(precario, Soap.Call("UsoCultivoManager", "GetListaByTipo", "Precario").Valores("IdUsoPrecario"));

        Assert.Equal("true", Soap.Call("UsoCultivoManager", "DeleteCultivosUsoAgricola", int.Parse(agricola)).Valor("return"));
        Assert.Equal("true", Soap.Call("UsoCultivoManager", "DeleteCultivosUsoPrecario", int.Parse(precario)).Valor("return"));
        // Both counts added together must be 0 after the two deletes.
        Assert.Equal(0, Id("select count(*) from uso_cultivo where id_uso_agricola = @p0", int.Parse(agricola))
            + Id("select count(*) from uso_cultivo_precario where id_uso_precario = @p0", int.Parse(precario)));
    }

    // Jobs 23, 27, 30: the calls whose arguments are int?/double? (load by municipality and codes,
    // area checks and update, delete of a use).
    [Fact]
    public void J23_27_30_NullableArguments()
    {
        // Parcela(6) gives one agricultural use of 6.
        int p = Parcela(6);
        int uso = UsoActivo(p, "uso_agricola");
        // The parcel code as stored, padded to five characters.
        string codigo = (string)Db.Scalar("select parcela from parcela where id = @p0", p);
        // The municipality goes in as an int, and the polygon and subparcel in their padded forms
        // "007" and "0a".
        Assert.Equal(p.ToString(), Soap.Call("ParcelaManager", "LoadParcelaBy4Parameters", Municipio, "007", codigo, "0a").Valor("Id"));
        // The use goes from 6 to 4.0.
        Assert.Equal("true", Soap.Call("UsoAgricolaManager", "UpdateSuperficie", uso, 4.0).Valor("return"));
        // The parcel's uses now sum to 4.
        Assert.Equal("4", Soap.Call("UsoAgricolaManager", "GetSuperficieUsosPorParcela", p).Valor("return"));
        // The answer matches 6 − 4 = 2.
        Assert.Equal("2", Soap.Call("UsoAgricolaManager", "ComprobarUsosConSupRiegoParcela", p).Valor("return"));
        // No faultstring element means the server raised no SOAP fault for the delete.
        Assert.Empty(Soap.Call("UsoManager", "DeleteUso", uso).Valores("faultstring"));
        Assert.Equal(0, Id("select count(*) from uso where id = @p0", uso));
    }
}
