using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using OfficeOpenXml;
using Xunit;
using static Salidas;

// Jobs 90-98 (JOBS.md): consumption, quota, parcel and crop reports, indicators. Each report is
// made on the running server through SOAP as a client does and read back from Ejecutable/Tmp.
// One set of rows serves them all: a unit, line and hydrant, Ana's parcel (2.5 ha irrigated,
// 0.5 ha provisional) on it with a crop, a 12-hour concession at 15 l/s (648 m3) and a meter
// reading of 1000 m3, all in a year of its own so the date-bound reports hold only these rows.
[Collection("servidor")]
public class InformesTests
{
    static readonly string Run = Guid.NewGuid().ToString("N").Substring(0, 6);
    static readonly int Anyo = 2100 + new Random().Next(800);
    static readonly string AnaGil = "Lopez" + Run + " Gil Ana", UG = "UG" + Run, L = "Linea" + Run, H = "H" + Run + "-08:00";
    static readonly int Provincia = Id("insert into provincia (nombre, codigo_catastral) values (@p0, '46') returning id", "Prov " + Run);
    static readonly int Municipio = Id("insert into municipio (nombre, codigo_catastral, id_provincia) values (@p0, @p1, @p2) returning id", "Mun " + Run, new Random().Next(10000, 99999).ToString(), Provincia);
    static readonly int Paraje = Id("insert into paraje (nombre) values (@p0) returning id", "Paraje " + Run);
    static readonly int Ana = Usuario("Ana", "Lopez" + Run);
    static readonly int Unidad = Id("insert into unidad_gestion (nombre, cupo, caudal_max, horas_servicio, hora_comienzo, hora_fin, hora_inicio_che, tipo, niveles_contadores) values (@p0, 6000, 100, 24, '00:00', '23:59', '08:00', 'presion', 1) returning id", "UG" + Run);
    static readonly int Linea = Id("insert into linea_hidraulica (nombre, tipo_linea, id_elemento_red, id_material, id_unidad_gestion, pos_x_nodo, pos_y_nodo) select @p0, 'canal', "
        + "(select min(id) from elemento_red_hidraulica), (select min(id) from material_elemento_red), @p1, 0, 0 returning id", L, Unidad);
    static readonly int Hidrante = NuevoHidrante();
    static readonly string Cultivo = "Maíz";
    static readonly int Parcela, Agricola;
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    static DateTime ultimo;

    static InformesTests()
    {
        Parcela = NuevaParcela(Ana, "12", 2.5, 0.5, true);
        Agricola = Id("select u.id from uso u join uso_agricola a on a.id_uso = u.id where u.id_parcela = @p0", Parcela);
        // Crop 1 of the water-needs library's crops (cultivos_ador.db), where the reports read its name.
        Soap.Call("UsoCultivoManager", "UpdateUsoCultivoAgricola", Agricola.ToString(), "1", D(15, 4));
        Concesion(Agricola, 1, "08:00", "20:00", 648, 12);
        // A meter on the hydrant read 100 and 1100 in June; the 1000 m3 are the agricultural use's.
        int contador = Id("insert into contador_punto_hidrante (id_punto_hidrante, activo, fecha_instalacion) values (@p0, true, @p1) returning id", Hidrante, new DateTime(Anyo, 1, 1));
        int total = Id("insert into consumo_total_lecturas_contador (consumo_total, fecha_inicio, fecha_fin) values (1000, @p0, @p1) returning id", new DateTime(Anyo, 6, 1), new DateTime(Anyo, 6, 30));
        foreach (var l in new[] { Tuple.Create(100, 1), Tuple.Create(1100, 30) })
        {
            int lectura = Id("insert into lectura_punto_hidrante (id_contador_punto_hidrante, lectura_contador, fecha_lectura, id_consumo_total_lecturas_contador, numero_lectura) values (@p0, @p1, @p2, @p3, 1) returning id", contador, l.Item1, new DateTime(Anyo, 6, l.Item2), total);
            Db.Scalar("insert into lecturas_punto_hidrante_consumo_total_lecturas (id_consumo_total_lectura, id_lectura) values (@p0, @p1)", total, lectura);
        }
        Db.Scalar("insert into consumo_uso_contador (id_uso, id_consumo_total_lecturas_contador, volumen_consumo, fecha_inicio, fecha_fin) values (@p0, @p1, 1000, @p2, @p3)", Agricola, total, new DateTime(Anyo, 6, 1), new DateTime(Anyo, 6, 30));
    }

    static int Id(string sql, params object[] a) { return Convert.ToInt32(Db.Scalar(sql, a)); }
    static string D(int dia, int mes = 6) { return dia.ToString("00") + "/" + mes.ToString("00") + "/" + Anyo; }
    static int Usuario(string nombre, string apellido1)
    {
        return Id("insert into usuario (nombre, apellido1, apellido2, administracion, emitir_factura_electronica, esmoroso, servicio_riego, agua_cupo_mas, agua_cupo_menos, deuda, votos, votos_equiparados, votos_riego, codigo_usuario, calle_numero, codigo_postal, id_municipio) "
            + "values (@p0, @p1, 'Gil', false, false, false, true, 0, 0, 0, 1, 1, 1, 7, 'Mayor 1', '46001', @p2) returning id", nombre, apellido1, Municipio);
    }
    static int NuevoHidrante()
    {
        // Relation ids kept apart from hydrant ids (as ContadoresTests does): the reports join
        // uso.id_punto_hidrante to the relation, AddUsoHidrante stores the hydrant's id there.
        Db.EnlacesAparte();
        Db.Scalar("insert into grafo_red (id_compuesta, inferior, superior) values ('1', @p0, 0)", Linea);
        int secundario = Id("insert into secundario_linea (nombre, id_linea_hidraulica) values ('S', @p0) returning id", Linea);
        Db.Scalar("insert into secundario_toma (id_secundario_linea, contador, limitador_caudal, regulador_presion, caudal_maximo, presion_maxima, presion_nominal) values (@p0, false, false, false, 0.02, 10, 5)", secundario);
        return Id("insert into punto_hidrante (nombre, nombre_telecontrol, descripcion, id_secundario_toma, contador, limitador_caudal, regulador_presion, caudal_maximo, presion_maxima, presion_nominal, "
            + "orden_hidrante, tipo_hidrante, tipo_lectura, hora_inicio, hora_fin) values (@p0, @p0, 'hidrante', @p1, false, false, false, 0.02, 10, 5, 1, 'riego', 'manual', '08:00', '20:00') returning id", H, secundario);
    }
    // A parcel through the manager, with its uses watered from the hydrant or from none; the
    // other tests' parcels lie in a municipality and place of their own.
    static int NuevaParcela(int usuario, string numero, double riego, double precario, bool regada, string lugar = null)
    {
        int municipio = lugar == null ? Municipio : Id("insert into municipio (nombre, codigo_catastral, id_provincia) values (@p0, @p1, @p2) returning id", "Mun " + lugar, new Random().Next(10000, 99999).ToString(), Provincia);
        int paraje = lugar == null ? Paraje : Id("insert into paraje (nombre) values (@p0) returning id", "Paraje " + lugar);
        int sector = Id("insert into sector (nombre) values ('S') returning id"), suelo = Id("insert into suelo (nombre) values ('S') returning id");
        int p = int.Parse(Soap.Call("ParcelaManager", "SaveParcela", usuario.ToString(), sector.ToString(), suelo.ToString(), municipio.ToString(), paraje.ToString(),
            numero, "7", "a", riego, riego + precario, "", "", precario, "").Valor("Id"));
        if (!regada) return p;
        int rel = Id("insert into rel_hidrante_parcela (idpuntohidrante, idparcela) values (@p0, @p1) returning idhidranteparcela", Hidrante, p);
        Db.Scalar("update uso set id_punto_hidrante = @p0 where id_parcela = @p1", rel, p);
        return p;
    }
    static void Concesion(int uso, int dia, string desde, string hasta, int consumo, int horas)
    {
        int c = Id("insert into concesion (fecha, fecha_inicio_uso, hora_inicio_uso, fecha_fin_uso, hora_fin_uso, caudal_concedido, consumo_concedido, servicio_riego, riego_todo_dia, nofestivo, numero_vale) "
            + "values (@p0, @p0, @p1::time, @p0, @p2::time, 0.015, @p3, true, false, false, 'V') returning id", new DateTime(Anyo, 6, dia), desde, hasta, consumo);
        Db.Scalar("insert into rel_concesion_uso (id_concesion, id_uso, consumo_total, horas_uso, dias_uso) values (@p0, @p1, @p2, @p3, 0)", c, uso, consumo, horas);
    }

    // Runs a report and gives the path of the file it wrote in Ejecutable/Tmp. The reports name
    // their files by the second, so two of a kind never start in the same second.
    static string Fichero(string manager, string metodo, params object[] a)
    {
        while (DateTime.Now.ToString("ddHHmmss") == ultimo.ToString("ddHHmmss")) Thread.Sleep(100);
        var r = Soap.Call(manager, metodo, a);
        ultimo = DateTime.Now;
        string nombre = r.Valor("return");
        Assert.True(nombre != null, manager + "." + metodo + ": " + r.Valor("faultstring"));
        string ruta = Tmp(nombre);
        Assert.True(File.Exists(ruta), ruta);
        return ruta;
    }
    static string Pdf(string manager, string metodo, params object[] a)
    {
        return Regex.Replace(TextoPdf(Fichero(manager, metodo, a)), " +", " ");
    }
    // Every sheet's rows, one line each: cells joined by " | ", numbers in invariant form.
    static string Xlsx(string manager, string metodo, params object[] a)
    {
        var texto = new StringBuilder();
        using (var paquete = new ExcelPackage(new FileInfo(Fichero(manager, metodo, a))))
            foreach (var hoja in paquete.Workbook.Worksheets)
            {
                texto.Append("[" + hoja.Name + "]\n");
                if (hoja.Dimension == null) continue;
                for (int f = 1; f <= hoja.Dimension.End.Row; f++)
                    texto.Append(string.Join(" | ", Enumerable.Range(1, hoja.Dimension.End.Column).Select(c => Convert.ToString(hoja.Cells[f, c].Value, Inv))) + "\n");
            }
        return texto.ToString();
    }

    const string IC = "InformeConsumoManager", IP = "InformeConsumoPeticionesManager", CM = "InformeConcesionManager", PM = "InformeParcelasManager", EU = "ExpedienteUsuarioManager";
    static readonly string PorUnidad = "unidad_gestion.id = " + Unidad, DeAna = "usuario.id = " + Ana;

    // Job 90: consumption by day and volume for a unit: the PDF (with and without the hydrant
    // column), the spreadsheet and the turnoriego.xml of the irrigation turns.
    [Fact]
    public void J90_ConsumoDiaVolumen()
    {
        string pdf = Pdf(IC, "InformeDiaVolumen", "agua", D(1), "00:00", D(2), "00:00", PorUnidad, true, false);
        Assert.Contains(UG + " " + L + " " + AnaGil + " 1.296 15 12 648", pdf);
        Assert.Contains("Total Consumo Unidad: 648", pdf);
        pdf = Pdf(IC, "InformeDiaVolumen", "agua", D(1), "00:00", D(2), "00:00", PorUnidad, true, true);
        Assert.Contains(AnaGil + " " + D(1) + " " + D(1) + " 15 12 648", pdf);
        Assert.Contains("H" + Run + "-", pdf);
        Assert.Contains(UG + " | " + L + " | " + AnaGil + "  | 1296 | 15 | 12 | 648", Xlsx(IC, "InformeDiaVolumenXLS", "agua", D(1), "00:00", D(2), "00:00", PorUnidad, ""));
        var turno = XDocument.Load(Fichero(IC, "InformeXMLDiaVolumen", "agua", D(1), "00:00", D(2), "00:00", PorUnidad, "")).Descendants("peticion").Single();
        Assert.Equal("Lopez" + Run + " Gil, Ana|" + D(1) + "|15|12|648", string.Join("|", new[] { "regante", "fecha", "caudallitros", "totalhoras", "consumo" }.Select(e => turno.Element(e).Value.Trim())));
        // A period that the concession doesn't overlap lists nothing.
        Assert.DoesNotContain(L, Pdf(IC, "InformeDiaVolumen", "agua", D(2), "00:00", D(3), "00:00", PorUnidad, true, false));
    }

    // Job 91: volume per hydrant (the PDF and spreadsheet use the 15 l/s flow's 1200 m3/day: 600
    // m3 in 12 h), the day's irrigation of one user, and the meter consumption per hydrant and
    // user (1000 m3 on 2.5 ha: 400 m3/ha) for one user and for all users.
    [Fact]
    public void J91_VolumenPorHidranteYUsuario()
    {
        Assert.Contains(UG + " " + AnaGil + " " + H + " 600", Pdf(IC, "InformeHidranteVolumen", "agua", D(1), "00:00", D(2), "00:00", PorUnidad, true, "hidrante"));
        Assert.Contains(UG + " | " + AnaGil + "  | " + H + " | 600", Xlsx(IC, "InformeHidranteVolumenXLS", "agua", D(1), "00:00", D(2), "00:00", PorUnidad, true, "usuario"));
        string dia = Pdf(IC, "InformeHidranteVolumenUsuario", "usuario_agua", D(1), PorUnidad, DeAna, Ana, Unidad);
        Assert.Contains(H + " " + D(1) + " 8:00 " + D(1) + " 20:00 12 15 648", dia);
        Assert.Contains(AnaGil + " y Unidad de Gestión " + UG, dia);
        string usuario = Pdf("InformeConsumoHidranteUsuarioManager", "GenerarPdf", Ana.ToString(), "agua", D(1), D(30));
        Assert.Contains(Cultivo + " 2,5 1000 400", usuario);
        Assert.Contains("Total usuario 2,5 1000 400", usuario);
        Assert.Contains("LOPEZ" + Run.ToUpper() + " GIL, ANA", Pdf("ConsumoHidranteUsuarioManager", "GenerarPdf", "agua", D(1), D(30)));
    }

    // Job 92: global consumption by unit, line and hydrant in the year: 648 m3 on 2.5 ha in one
    // irrigation (259.2 m3/ha), PDF and spreadsheet.
    [Fact]
    public void J92_ConsumoGlobal()
    {
        Assert.Contains(UG + " 2,5000 1 259,20 259,20 648", Pdf(IC, "InformeConsumoGlobalUnidadPDF", D(1, 1), D(31, 12)));
        Assert.Contains(L + " 2,5000 1 12,00 259,20 259,20 648", Pdf(IC, "InformeConsumoGlobalLineaPDF", D(1, 1), D(31, 12)));
        Assert.Contains(H + " 2,5000 1 12,00 259,20 259,20 648", Pdf(IC, "InformeConsumoGlobalHidrantePDF", D(1, 1), D(31, 12)));
        Assert.Contains(UG + " | 2.5 | 1 | 259.2 | 259.2 | 648", Xlsx(IC, "InformeConsumoGlobalUnidadExcel", D(1, 1), D(31, 12)));
        Assert.Contains(L + " | 2.5 | 1 | 12", Xlsx(IC, "InformeConsumoGlobalLineaExcel", D(1, 1), D(31, 12)));
        Assert.Contains(H + " | 2.5 | 1 | 12", Xlsx(IC, "InformeConsumoGlobalHidranteExcel", D(1, 1), D(31, 12)));
    }

    // Job 93: the irrigation Gantt chart, PDF and spreadsheet: the hydrant's name without its
    // hour, the turn from 8:00 to 20:00 at 15 l/s.
    [Fact]
    public void J93_Gantt()
    {
        string hidrante = "H" + Run + " " + AnaGil;
        Assert.Contains(hidrante + " 8:00 20:00 15 12h 0m " + D(1) + " 08:00 -", Pdf(IC, "InformeGanttVolumen", "agua", D(1), "00:00", D(3), "00:00", PorUnidad, true, "ninguno"));
        Assert.Contains("H" + Run + " | " + AnaGil + "  | 8:00 | 20:00 | 15 | 12 | 0 | " + D(1) + " 08:00 - 20:00", Xlsx(IC, "InformeGanttVolumenXLS", "agua", D(1), "00:00", D(3), "00:00", PorUnidad, "ninguno"));
    }

    // Job 94: consumption per crop: per hydrant from the meter (readings 100 and 1100, 1000 m3 on
    // 2.5 ha), and the request totals per crop for the community, per unit and per line (648 m3
    // on 2.5 ha of the crop, 259.2 m3/ha), spreadsheet and PDF.
    [Fact]
    public void J94_ConsumoPorCultivo()
    {
        Assert.Contains(H + " | Agrícola | " + Cultivo + " | 2.5 | 100 | ", Xlsx(IP, "InformeExcelHidranteConsumoCultivos", D(1), D(30), Unidad, "hidrante"));
        // A concession of the same use a year later, outside the period: the use's 648 m3 still count.
        int otra = Id("insert into concesion (fecha, fecha_inicio_uso, hora_inicio_uso, fecha_fin_uso, hora_fin_uso, caudal_concedido, consumo_concedido, servicio_riego, riego_todo_dia, nofestivo, numero_vale) "
            + "values (@p0, @p0, '08:00', @p0, '10:00', 0.015, 108, true, false, false, 'V') returning id", new DateTime(Anyo + 1, 6, 1));
        Db.Scalar("insert into rel_concesion_uso (id_concesion, id_uso, consumo_total, horas_uso, dias_uso) values (@p0, @p1, 108, 2, 0)", otra, Agricola);
        foreach (var listado in new[] { "global", "unidad", "linea" })
        {
            Assert.Contains(Cultivo + "  | 2.5 | 648 | 259.2", Xlsx(IP, "InformeExcelConsumoCultivosTotales", D(1), D(30), Unidad, "hidrante", listado));
            Assert.Matches(Cultivo + " 2,5000 648,00(00)? 259,20", Pdf(IP, "InformeExcelConsumoCultivosTotalesPDF", D(1), D(30), Unidad, "hidrante", listado));
        }
    }

    // Job 95: quotas (6000 m3/ha: 648 m3 requested and 1000 m3 metered on 2.5 ha leave 5341
    // m3/ha) and the irrigation statements by parcel and by line, itemised and totalled.
    [Fact]
    public void J95_CuposYExtractos()
    {
        Assert.Contains(AnaGil + " 2,5 1648 659 0 0 5341", Pdf(CM, "InformeCupos", "agua", D(1, 1), D(31, 12), 6000, 50, "nombre", DeAna));
        Assert.Contains(AnaGil + " | 2.5 | 1648 | 659 | 0 | 0 | 5341", Xlsx(CM, "InformeCuposXLS", true, "agua", D(1, 1), D(31, 12), 6000, 50, "nombre", DeAna));
        string parcela = Pdf(CM, "ExtractoRiegoParcelaConcesiones", "agua", D(1, 1), D(31, 12), "", 6000, true, "si", DeAna);
        Assert.Contains("Pagador agua " + AnaGil, parcela);
        Assert.Contains(D(1) + " 15,00 1.296 12 648,00", parcela);
        Assert.Contains("2,5000 1 259,20 259,20 648,00", Pdf(CM, "ExtractoRiegoParcelaTotalizado", "agua", D(1, 1), D(31, 12), "", 6000, true, DeAna));
        Assert.Contains(D(1) + " 15,00 1.296 12 648,00", Pdf(CM, "ExtractoRiegoLineaConcesiones", "agua", D(1, 1), D(31, 12), "", 6000, true, "si", DeAna));
        Assert.Contains(Cultivo + " 2,5000 1 259,20 259,20 648,00", Pdf(CM, "ExtractoRiegoLineaTotalizado", "agua", D(1, 1), D(31, 12), "", 6000, true, DeAna));
    }

    // Job 95 rule: a user whose consumption passes the quota is listed above it, one within the
    // given percentage of it is listed as near it.
    [Fact]
    public void J95_UsuariosSobreYCercaDelCupo()
    {
        Assert.Matches(@"(?s)encima del cupo.*" + AnaGil + ".*próximos al cupo", Pdf(CM, "InformeCupos", "agua", D(1, 1), D(31, 12), 200, 50, "nombre", DeAna));
        Assert.Matches(@"(?s)próximos al cupo.*" + AnaGil + ".*\nCupos", Pdf(CM, "InformeCupos", "agua", D(1, 1), D(31, 12), 1000, 50, "nombre", DeAna));
        // Near the quota but not past it: not listed above it as well.
        Assert.DoesNotMatch(@"(?s)encima del cupo.*" + AnaGil + ".*próximos al cupo", Pdf(CM, "InformeCupos", "agua", D(1, 1), D(31, 12), 1000, 50, "nombre", DeAna));
    }

    // Job 96: parcel, owner and area reports. Luis's parcel (1 ha, no hydrant) has its use
    // replaced by a new one, so the old one is listed among the inactive uses.
    [Fact]
    public void J96_ParcelasPropietariosSuperficies()
    {
        int luis = Usuario("Luis", "Perez" + Run), suya = NuevaParcela(luis, "13", 1, 0, false, "L" + Run);
        Assert.Equal("true", Soap.Call("UsoAgricolaManager", "NuevoUsoActivo", Id("select id from uso where id_parcela = @p0", suya)).Valor("return"));
        string luisa = "Perez" + Run + " Gil Luis", lugar = "Mun " + Run + " Paraje " + Run, suyo = "Mun L" + Run + " Paraje L" + Run, ambos = Ana + ";" + luis;
        string resumen = Pdf(PM, "ResumenParcelasPdf", "uso.id_usuario_agua = " + Ana);
        Assert.Contains(" 3,0000 2,5000 0,5000 " + AnaGil + " Paraje " + Run + " Mun " + Run + " " + AnaGil + " Precario", resumen);
        Assert.Contains("Número Parcelas 1 Total Catastral 3,0000 Total Riego 2,5000 Total Precario 0,5000", resumen);
        string superficie = Pdf(PM, "SuperficieComunidad", "paraje", "pdf");
        Assert.Contains(lugar + " 1 3,0000 2,5000 0,5000", superficie);
        Assert.Contains(suyo + " 1 1,0000 1,0000 0,0000", superficie);
        Assert.Contains("Mun " + Run + " | Paraje " + Run + " | 1 | 3 | 2.5 | 0.5", Xlsx(PM, "SuperficieComunidad", "paraje", "xls"));
        Assert.Contains("Mun " + Run + " 007 ", Pdf(PM, "SuperficieComunidad", "poligono", "pdf"));
        // Parcels and uses by place, of Ana's water uses and of every owner.
        Assert.Contains("Lopez" + Run + " Gil, 007 00012 0a 3 2,5", Pdf(PM, "GenerarPdf", Ana.ToString(), "agua"));
        Assert.Contains("Paraje L" + Run + " Nº parcela1 Superficie de usos1 Ha", Pdf("InformeParajeParcelasUsosManager", "GenerarPdf", "", "propietario"));
        string parajes = Pdf(PM, "GenerarParcelasParajesPdf", ambos);
        Assert.Contains(AnaGil + " Mun " + Run + " 007 00012 0a 3,0000 2,5000 0,5000", parajes);
        Assert.Contains(luisa + " Mun L" + Run + " 007 00013 0a 1,0000 1,0000 0,0000", parajes);
        string propietarios = Pdf(PM, "GenerarPropietariosParcelasPdf", "paraje", ambos);
        Assert.Contains(AnaGil + " Nº de Sup. catastral 3,0000 Sup. riego 2,5000 Sup. precario 0,5000", propietarios);
        Assert.Contains(suyo + " 007 00013 0a 1,0000 1,0000 0,0000", propietarios);
        // An owner without parcels gets a report with no rows, not a fault.
        Assert.DoesNotContain(AnaGil, Pdf(PM, "GenerarPropietariosParcelasPdf", "paraje", Usuario("Sin", "Parcelas" + Run).ToString()));
        string gil = "Lopez" + Run + " Gil | Ana";
        Assert.Contains(" | Paraje " + Run + " |  | " + Ana + " | " + gil + " | Agrícola | " + gil, Xlsx(PM, "GenerarXlsParcelas", "usuario_agua", true, "parcela.id = " + Parcela));
        Assert.Contains("Mun L" + Run + " | 007 | 00013 | 0a | 1 | Agrícola | " + DateTime.Today.ToString("dd/MM/yyyy") + " | 1 | " + luisa, Xlsx(PM, "GenerarXlsUsosInactivos"));
        // Areas per user, and hectares per user and line (the requests' ones count hydrants without a meter).
        Assert.Contains(AnaGil + " Mun " + Run + " 3,0000 2,5000 0,5000 1,00", Pdf(EU, "GenerarUsuariosSuperficiesPdf", "usuario_agua", Ana.ToString(), "municipio", true, true, 0));
        string superficies = Xlsx(EU, "GenerarUsuariosSuperficiesXls", "propietario", ambos, "paraje", true, true, true, 0);
        Assert.Contains(Ana + " | " + AnaGil + " |  | Paraje " + Run + " | 3 | 2.5 | 0.5 |  | 1 | Mayor 1 | 46001 | Mun " + Run + " | Prov " + Run, superficies);
        Assert.Contains(luis + " | " + luisa + " |  | Paraje L" + Run + " | 1 | 1 | 0 |", superficies);
        Assert.Contains(Ana + " | " + AnaGil + " |  | Mun " + Run + " | 3 | 2.5 | 0.5 |  | 1 | Mayor 1 | 46001 | Mun " + Run + " | Prov " + Run,
            Xlsx(EU, "GenerarUsuariosSuperficiesXls", "propietario", ambos, "municipio", true, true, true, 0));
        Assert.Contains(UG + " " + L + " 2,5000 0,5000", Pdf(EU, "GenerarHasUsuarioLineaPdf", "usuario_agua", Ana.ToString(), true, true));
        Assert.Contains(L + " | " + AnaGil + " | 2.5 | 0.5", Xlsx(EU, "GenerarHasUsuarioLineaXLS", "usuario_agua", Ana.ToString()));
        Assert.Contains(L + " " + H + " 2,5000", Pdf(EU, "GenerarHasUsuarioLineaDemandaPdf", "usuario_agua", Ana.ToString()));
        Assert.Contains(L + " | " + H + " |  | 2.5", Xlsx(EU, "GenerarHasUsuarioLineaDemandaXLS", "usuario_agua", Ana.ToString()));
    }

    // Job 97: crop reports (Ana's 2.5 ha of maize and 0.5 ha without a crop) by place, by crop,
    // by line and per unit, the reduced list of a line, and the INE, GIS and water-needs exports.
    [Fact]
    public void J97_CultivosEIne()
    {
        string fila = "007 00012 0a " + H + " Agrícola 2,5000", ana = Ana.ToString();
        Assert.Contains(fila + " " + Cultivo, Pdf(PM, "CultivosPorUsuario", "usuario_agua", ana, "paraje", Unidad.ToString()));
        string porCultivo = Pdf(PM, "CultivosPorUsuario", "usuario_agua", ana, "cultivo", Unidad.ToString());
        Assert.Contains("Cultivo" + Cultivo + " |", porCultivo);
        Assert.Contains(fila + "\nTotal Cultivo 2,5000", porCultivo);
        string agrupado = Xlsx(PM, "CultivosPorUsuarioAgrupadoXLS", "usuario_agua", ana, "linea", Unidad.ToString());
        Assert.Contains(AnaGil + " | " + L + " | " + Cultivo + " |  | 2.5\n" + AnaGil + " | " + L + " | sin cultivo | 0.5", agrupado);
        Assert.DoesNotContain("Luis", agrupado);
        // Only this season's crops (sown after last 15 October, or undated): Olga's maize, not her alfalfa of 2000.
        int olga = Usuario("Olga", "Mora" + Run);
        foreach (var c in new[] { Tuple.Create("15", "O", "2", "01/03/2000"), Tuple.Create("16", "P", "1", D(15, 4)) })
        {
            int p = NuevaParcela(olga, c.Item1, 1, 0, false, c.Item2 + Run);
            Soap.Call("UsoCultivoManager", "UpdateUsoCultivoAgricola", Id("select u.id from uso u join uso_agricola a on a.id_uso = u.id where u.id_parcela = @p0", p).ToString(), c.Item3, c.Item4);
        }
        string deOlga = Xlsx(PM, "CultivosPorUsuarioAgrupadoXLS", "usuario_agua", olga.ToString(), "paraje", "-1");
        Assert.Contains("Mora" + Run + " Gil Olga | Paraje P" + Run + " | " + Cultivo + " |  | 1\n", deOlga);
        Assert.DoesNotContain("Alfalfa", deOlga);
        // A use with two crops of this season: its 1 ha counted once.
        int pia = Usuario("Pia", "Sanz" + Run), suyo = Id("select u.id from uso u join uso_agricola a on a.id_uso = u.id where u.id_parcela = @p0", NuevaParcela(pia, "17", 1, 0, false, "S" + Run));
        foreach (var c in new[] { "1", "2" }) Soap.Call("UsoCultivoManager", "UpdateUsoCultivoAgricola", suyo.ToString(), c, D(15, 4));
        Assert.Matches("Sanz" + Run + @" Gil Pia \| Paraje S" + Run + @" \| \S+ \| \S+ \|  \| 1\n", Xlsx(PM, "CultivosPorUsuarioAgrupadoXLS", "usuario_agua", pia.ToString(), "paraje", "-1"));
        // Every unit of the community, over as many pages as they take: each later page's heading left out.
        string totalizado = Regex.Replace(Pdf(PM, "CultivosTotalizado", "unidad"), "\fCultivos totalizados .*\n", "");
        Assert.Matches(UG + @"\s+" + Cultivo + @" \| 2,5000\s+sin cultivo 0,5000\s+Total Parcial 3,0000", totalizado);
        Assert.Contains(fila + " " + Cultivo, Pdf(PM, "CultivosReducido", "usuario_agua", ana, Linea.ToString(), "todos", D(1)));
        Assert.Contains("Paraje " + Run + " | Mun " + Run + " | 007 | 00012 | 0a | " + AnaGil + " | " + H + " | Agrícola | 2.5 | " + Cultivo + "\n",
            Xlsx(PM, "CultivosReducidoXLS", "usuario_agua", ana, Linea.ToString(), "todos", D(1)));
        // Rules of the reduced list: "sinCultivos" leaves the crop out; "apartirde" keeps the uses sown from that day on.
        Assert.Contains(" | Agrícola | 2.5 | \n", Xlsx(PM, "CultivosReducidoXLS", "usuario_agua", ana, Linea.ToString(), "sinCultivos", D(1)));
        Assert.Contains(fila, Pdf(PM, "CultivosReducido", "usuario_agua", ana, Linea.ToString(), "apartirde", D(15, 4)));
        Assert.DoesNotContain("00012", Xlsx(PM, "CultivosReducidoXLS", "usuario_agua", ana, Linea.ToString(), "apartirde", D(16, 4)));
        string ine = Xlsx(PM, "GenerarXlsParcelasINE");
        Assert.Contains("3 | 2.5 | 0.5 |  | Mun " + Run, ine);
        Assert.Contains("3 | 2.5 | 0 |  | Mun " + Run + " | " + Cultivo + " | ", ine);
        Assert.Contains("[Parcelas No Ador]\nRef. catastral\nX" + Run + "\nY" + Run, Xlsx(PM, "GenerarXlsParcelasSIGNoAdor", "X" + Run + ",Y" + Run));
        Assert.Contains(Db.Scalar("select id_catastro from parcela where id = @p0", Parcela) + " | 2.5 | " + Cultivo + " | 0 | 0 | 0", Xlsx(PM, "GenerarNHXLS"));
    }

    // Job 98: the management indicators and the GIS query, read before and after Eva's parcel
    // (2.5 ha of crop 1, as Ana's, with a 100 m3 request and 300 m3 metered) adds to them.
    [Fact]
    public void J98_IndicadoresYConsultaSig()
    {
        var antes = Indicadores();
        // The same area as Ana's use of the same crop: each use's area counts.
        double sup = 2.5;
        int eva = Usuario("Eva", "Ruiz" + Run), p = NuevaParcela(eva, "14", sup, 0, false, "E" + Run);
        int uso = Id("select id from uso where id_parcela = @p0", p);
        Soap.Call("UsoCultivoManager", "UpdateUsoCultivoAgricola", uso.ToString(), "1", D(15, 4));
        Concesion(uso, 2, "08:00", "10:00", 100, 2);
        Db.Scalar("insert into consumo_uso_contador (id_uso, volumen_consumo, fecha_inicio, fecha_fin) values (@p0, 300, @p1, @p1)", uso, new DateTime(Anyo, 6, 2));
        var despues = Indicadores();
        // Every figure but the averages moves by Eva's area (S), water or user.
        var esperado = ("Cultivo.AguaAcequiasCultivoAgricola=100 Cultivo.AguaPresionCultivoAgricola=300 Cultivo.SuperficieCultivoAgricola=S Superficie.SuperficieComunidad=S "
            + "Superficie.SuperficieComunidadPlenoDerecho=S Superficie.SuperficieEnRiegoCultivos=S UsoAgricola.SuperficieRegadaAcequia=S UsoAgricola.SuperficieRegadaTuberia=S "
            + "UsoAgricola.VolumenRegadaAcequia=100 UsoAgricola.VolumenRegadaTuberia=300 Usuario.UsuariosAguaAgricolas=1 Usuario.UsuariosArrendatariosAgricolas=1 "
            + "Usuario.UsuariosGastosAgricolas=1 Usuario.UsuariosTotales=1 VolumenContadores.AguaValidadaAgricolaPorTuberias=300 VolumenContadores.AguaValidadaTotalPorTuberias=300 "
            + "VolumenContadores.SuperficieAgricolaPorTuberiasRegada=S VolumenPeticiones.AguaValidadaAgricolaPorAcequias=100 VolumenPeticiones.AguaValidadaTotalPorAcequias=100 "
            + "VolumenPeticiones.SuperficeAgricolaPorAcequiasRegada=S").Replace("=S", "=" + sup.ToString(Inv)).Split(' ');
        Assert.Equal(esperado.OrderBy(c => c, StringComparer.Ordinal), despues.Where(d => Math.Abs(d.Value - antes[d.Key]) > 1e-9 && !d.Key.Contains("Media") && !d.Key.StartsWith("UsoAgricola.AguaValidada"))
            .Select(d => d.Key + "=" + Math.Round(d.Value - antes[d.Key], 4).ToString(Inv)).OrderBy(c => c, StringComparer.Ordinal));
        // The GIS query gives the parcel's 400 m3 over its area.
        string catastro = (string)Db.Scalar("select id_catastro from parcela where id = @p0", p);
        var sig = Soap.Call("ConsultaSigManager", "ConsumoHectarea").Descendants().First(e => e.Name.LocalName == "A_idCatastro" && e.Value == catastro).Parent;
        Assert.Equal(400 / sup, double.Parse(sig.Valor("A_consumoHectarea"), Inv), 6);
        // A second reading (200 m3) and a new active use on the same parcel: every cubic metre
        // counts once, over the parcel's area once.
        Db.Scalar("insert into consumo_uso_contador (id_uso, volumen_consumo, fecha_inicio, fecha_fin) values (@p0, 200, @p1, @p1)", uso, new DateTime(Anyo, 6, 3));
        Assert.Equal("true", Soap.Call("UsoAgricolaManager", "NuevoUsoActivo", uso).Valor("return"));
        sig = Soap.Call("ConsultaSigManager", "ConsumoHectarea").Descendants().First(e => e.Name.LocalName == "A_idCatastro" && e.Value == catastro).Parent;
        Assert.Equal(600 / sup, double.Parse(sig.Valor("A_consumoHectarea"), Inv), 6);
    }

    // Every figure of the indicators, named by the method that gave it.
    static Dictionary<string, double> Indicadores()
    {
        var r = new Dictionary<string, double>();
        foreach (var l in new[] { "IndicadorCultivoManager LoadIndicadorCultivo", "IndicadorSuperficieManager LoadIndicadorSuperficie", "IndicadorUsoAgricolaManager LoadIndicadorUsoAgricola",
            "IndicadorUsuarioManager LoadIndicadorUsuario", "IndicadorVolumenAguaManager LoadIndicadorVolumenContadores", "IndicadorVolumenAguaManager LoadIndicadorVolumenPeticiones" })
        {
            string[] m = l.Split(' ');
            var cuerpo = m[1] == "LoadIndicadorCultivo" ? Soap.Call(m[0], m[1], 1) : Soap.Call(m[0], m[1]);
            double v;
            foreach (var e in cuerpo.Descendants().Where(e => !e.HasElements))
                if (double.TryParse(e.Value, NumberStyles.Float, Inv, out v))
                    r[m[1].Substring(13) + "." + e.Name.LocalName] = v;
        }
        return r;
    }
}
