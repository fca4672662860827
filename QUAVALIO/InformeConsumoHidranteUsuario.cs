/*
 * Builds a PDF report of each selected user's water consumption per hydrant over a date range and
 * returns the path of the temporary file it wrote. The constructor loads the Spanish label texts
 * and creates the one Pdf object that every method writes into. GenerarPdf writes a title table
 * and selects users by the requested role. For each user it opens a four-column table and hands
 * its id to GenerarPuntosHidrantes, which lists that user's hydrants and, per hydrant, each
 * agricultural use with its crops, irrigated surface, summed consumption and consumption per
 * hectare. The private Generar helpers each build a SQL condition by string concatenation, run the
 * select and return the loaded array.
 */
using System;
using System.Collections;
using System.Globalization;

namespace QUAVALIO
{
    public class InformeConsumoHidranteUsuario
    {

        /// <summary>
        /// Label texts, each filled once in the constructor from the entry of the same name in
        /// InformeConsumoHidranteUsuario.xml.
        /// </summary>
        private String CabCultivo;
        private String CabTitulo;
        private String CabTituloFecha;
        private String CabY;
        private String CabComunidad;
        private String CabUsuario;
        private String CabHidrante;
        private String CabSupRegada;
        private String CabConsumo;
        private String CabTotalHidrante;
        private String CabTotalUsuario;
        private String CabInformacion;
        private String CabConsumoUnidad;
        private String CabConsumido;
        private String CabCupo;
        private String CabDisponible;
        private String CabM3Ha;
        private String CabM3;
        private String CabHa;
        /// <summary>
        /// Shared by GenerarPdf and GenerarPuntosHidrantes; table ids returned by CrearTabla refer
        /// to tables inside this object.
        /// </summary>
        private Pdf pdf_documento;

        public InformeConsumoHidranteUsuario()
        {
            String fichero = "InformeConsumoHidranteUsuario.xml";
            // The language is fixed, so the labels always come from the "es" entries whatever the
            // caller's culture.
            String idioma = "es";
            this.CabTitulo = Utilidades.GetCadenaXml(fichero, idioma, "CabTitulo");
            this.CabTituloFecha = Utilidades.GetCadenaXml(fichero, idioma, "CabTituloFecha");
            this.CabY = Utilidades.GetCadenaXml(fichero, idioma, "CabY");
            this.CabCultivo = Utilidades.GetCadenaXml(fichero, idioma, "CabCultivo");
            this.CabComunidad = Utilidades.GetCadenaXml(fichero, idioma, "CabComunidad");
            this.CabUsuario = Utilidades.GetCadenaXml(fichero, idioma, "CabUsuario");
            this.CabHidrante = Utilidades.GetCadenaXml(fichero, idioma, "CabHidrante");
            this.CabSupRegada = Utilidades.GetCadenaXml(fichero, idioma, "CabSupRegada");
            this.CabConsumoUnidad = Utilidades.GetCadenaXml(fichero, idioma, "CabConsumoUnidad");
            this.CabTotalHidrante = Utilidades.GetCadenaXml(fichero, idioma, "CabTotalHidrante");
            this.CabTotalUsuario = Utilidades.GetCadenaXml(fichero, idioma, "CabTotalUsuario");
            this.CabInformacion = Utilidades.GetCadenaXml(fichero, idioma, "CabInformacion");
            this.CabConsumo = Utilidades.GetCadenaXml(fichero, idioma, "CabConsumo");
            this.CabConsumido = Utilidades.GetCadenaXml(fichero, idioma, "CabConsumido");
            this.CabCupo = Utilidades.GetCadenaXml(fichero, idioma, "CabCupo");
            this.CabDisponible = Utilidades.GetCadenaXml(fichero, idioma, "CabDisponible");
            this.CabM3Ha = Utilidades.GetCadenaXml(fichero, idioma, "CabM3Ha");
            this.CabM3 = Utilidades.GetCadenaXml(fichero, idioma, "CabM3");
            this.CabHa = Utilidades.GetCadenaXml(fichero, idioma, "CabHa");
            this.pdf_documento = new Pdf();
        }
        /// <summary>
        /// Returns the agricultural uses of one water user attached to one hydrant, through rel_hidrante_parcela.
        /// </summary>
        private UsoAgricola[] GenerarUsosAgricolasByPuntoHidrante(int? id, int? id_usuario)
        {
            ListaUsosAgricolas lista_usos_agricolas = new ListaUsosAgricolas();
            lista_usos_agricolas.SetFrom("uso, uso_agricola, rel_hidrante_parcela", "", "");
            // The chain runs from uso_agricola to uso, then from uso.id_punto_hidrante to
            // idhidranteparcela, and filters on idpuntohidrante, so id must be a punto_hidrante
            // id, which is what GenerarPuntosHidrantes passes.
            lista_usos_agricolas.SetWhere("uso_agricola.id_uso = uso.id "
            + "AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND rel_hidrante_parcela.idpuntohidrante = " + id
            + " AND uso.id_usuario_agua = " + id_usuario);
            lista_usos_agricolas.EjecutaSelect();
            UsoAgricola[] lista_uso = lista_usos_agricolas.LoadUsoAgricola();
            return lista_uso;
        }
        private UsoCultivo[] GenerarUsosCultivosByUsoAgricola(int? id)
        {
            ListaUsoCultivo lista_usos_cultivos = new ListaUsoCultivo(false);
            // Appends to the condition the list already holds after construction instead of
            // replacing it, so this only narrows that condition.
            lista_usos_cultivos.SetWhere(lista_usos_cultivos.GetWhere() + " AND id_uso_agricola = " + id);
            lista_usos_cultivos.EjecutaSelect();
            UsoCultivo[] lista_uso = lista_usos_cultivos.LoadUsoCultivo();
            return lista_uso;
        }

        private ConsumoUsoContador[] GenerarConsumoUsoContadorByUsoAgricola(int? id,
        DateTime fechaInicio, DateTime fechaFin)
        {
            ListaConsumoUsoContador lista_consumo = new ListaConsumoUsoContador();
            // Keeps only readings whose start and end both fall inside the inclusive range, so a
            // reading that begins before fechaInicio or ends after fechaFin is left out entirely
            // rather than prorated.
            lista_consumo.SetWhere("id_uso = " + id +
            " and fecha_inicio >= " + Utilidades.DateTimeToDB(fechaInicio) +
            " and fecha_inicio <= " + Utilidades.DateTimeToDB(fechaFin) +
            " and fecha_fin >= " + Utilidades.DateTimeToDB(fechaInicio) +
            " and fecha_fin <= " + Utilidades.DateTimeToDB(fechaFin));
            lista_consumo.EjecutaSelect();
            ConsumoUsoContador[] consumos = lista_consumo.LoadConsumoUsoContador();
            return consumos;
        }

        private String GetFecha(DateTime fecha)
        {
            // No zero padding, so day 5 of month 3 prints as 5/3/ followed by the year.
            return fecha.Day + "/" + fecha.Month + "/" + fecha.Year;
        }
        public String GenerarPdf(String id_usuario, String tipo_usuario,
        DateTime fechaInicio, DateTime fechaFin)
        {
            // Seeding from a new GUID's hash keeps two Random objects created at almost the same
            // moment from producing the same number, which would give two reports the same file
            // name.
            Random num = new Random(Guid.NewGuid().GetHashCode());
            int i = num.Next();
            String nombreArchivo = Utilidades.GetPathTmp(
            ) + "TmpConsumoHidranteUsuario" + i + ".pdf";
            // The file must be created and opened before any table is added, and CerrarPdf at the
            // end completes it.
            pdf_documento.CrearPdf(nombreArchivo);
            pdf_documento.AbrirPdf();

            Comunidad comunidad = new Comunidad();
            comunidad.LoadComunidad();

            // Title table: the first row is one cell spanning all four columns, the second row
            // holds date label, date range, community label and community name.
            int id_tabla = pdf_documento.CrearTabla(4);
            ArrayList fila = new ArrayList();
            fila.Add(pdf_documento.CrearDatosCelda("", CabTitulo, 4));
            pdf_documento.CrearCeldasSinBorde(id_tabla, fila);

            fila = new ArrayList();
            fila.Add(pdf_documento.CrearDatosCelda(CabTituloFecha, ""));
            fila.Add(pdf_documento.CrearDatosCelda("", GetFecha(fechaInicio.Date) +
            " " + CabY + " " + GetFecha(fechaFin.Date)));
            fila.Add(pdf_documento.CrearDatosCelda(CabComunidad, ""));
            fila.Add(pdf_documento.CrearDatosCelda("", comunidad.GetNombre().ToUpper()));
            pdf_documento.CrearCeldasSinBorde(id_tabla, fila);

            pdf_documento.CerrarTabla(id_tabla);

            ListaUsuarios lista_usuarios = new ListaUsuarios();
            // Default FROM for the agua, arrendatario and gastos roles, whose conditions join
            // through uso; the propietario case replaces it because ownership is stored on
            // parcela.
            lista_usuarios.SetFrom("usuario, uso, parcela", "", "");
            String where = "";
            switch (tipo_usuario)
            {
                case "propietario":
                    lista_usuarios.SetFrom("usuario, parcela", "", "");
                    where = "usuario.id = parcela.id_usuario_propietario";
                    break;
                case "agua":
                    where = "usuario.id = uso.id_usuario_agua "
                    + "AND parcela.id = uso.id_parcela";
                    break;
                case "arrendatario":
                    where = "usuario.id = uso.id_usuario_arrendatario "
                    + "AND parcela.id = uso.id_parcela";
                    break;
                case "gastos":
                    where = "usuario.id = uso.id_usuario_gastos "
                    + "AND parcela.id = uso.id_parcela";
                    break;
                // An unrecognised role leaves the condition empty, so only the optional user
                // filter below is applied.
                default:
                    break;
            }
            // id_usuario must not be null; an empty string means no user filter.
            if (id_usuario.Length > 0)
            {
                int id_usuario_num;
                // A value that does not parse as an invariant integer appends 1 = 0, which makes
                // the select return no users, so the PDF holds only the title table.
                if (int.TryParse(id_usuario, NumberStyles.Integer,
                CultureInfo.InvariantCulture, out id_usuario_num))
                {
                    where = where + " AND usuario.id = " + id_usuario_num;
                }
                else
                {
                    where = where + " AND 1 = 0";
                }
            }
            lista_usuarios.SetWhere(where);
            lista_usuarios.EjecutaSelect();
            Usuario[] usuarios = lista_usuarios.LoadUsuarios();
            // Each user gets a separate four-column table into which GenerarPuntosHidrantes writes
            // its rows, and a page break after it, including the last user.
            foreach (Usuario u in usuarios)
            {
                int id_tabla_cab = pdf_documento.CrearTabla(4);
                // Colour and font size are set before the header cell is created, and the font is
                // switched to medium before the rows that follow.
                pdf_documento.SetColorCelda("blanco");
                pdf_documento.SetTamanyoFuenteGrande();
                ArrayList fila_cabecera = new ArrayList();
                // Shown as both surnames and the first name, upper-cased, in one cell spanning the
                // four columns.
                fila_cabecera.Add(pdf_documento.CrearDatosCelda(CabUsuario,
                u.GetApellido1().ToUpper() + " " + u.GetApellido2().ToUpper() + ", "
                + u.GetNombre().ToUpper(), 4));
                pdf_documento.UnicasCeldas(id_tabla_cab, fila_cabecera);
                pdf_documento.SetTamanyoFuenteMedia();
                ArrayList fila2 = new ArrayList();
                fila2.Add(pdf_documento.CrearDatosCelda("", "", 4));
                pdf_documento.CrearCeldasSinBorde(id_tabla_cab, fila2);
                GenerarPuntosHidrantes(  u.GetId(), fechaInicio, fechaFin, id_tabla_cab);
                pdf_documento.CerrarTabla(id_tabla_cab);
                pdf_documento.NuevaPagina();
            }
            pdf_documento.CerrarPdf();
            return nombreArchivo;
        }
        /// <summary>
        /// Writes one user's hydrant blocks and the user total into the already open table
        /// id_tabla_cab; the caller opens and closes that table. Each block is the hydrant name, a
        /// grey column header row, one row per agricultural use, a hydrant total row and a blank
        /// spacer row.
        /// </summary>
        public void GenerarPuntosHidrantes(int? id_usuario,
        DateTime fechaInicio, DateTime fechaFin, int id_tabla_cab)
        {
            ListaPuntoHidrante lista_puntos = new ListaPuntoHidrante();
            // Uses the same uso to rel_hidrante_parcela join as
            // GenerarUsosAgricolasByPuntoHidrante, here returning the punto_hidrante rows reached
            // through the user's water uses.
            lista_puntos.SetFrom("uso, rel_hidrante_parcela, punto_hidrante", "", "");
            lista_puntos.SetWhere("uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id "
            + "AND uso.id_usuario_agua = " + id_usuario);
            lista_puntos.EjecutaSelect();
            PuntoHidrante[] puntos_hidrantes = lista_puntos.LoadPuntosHidrantes();
            // Running totals across all hydrants of this user; as Double? values, adding a null
            // would make a total null from then on.
            Double? total_superficie_usuario = 0;
            Double? total_consumo_usuario = 0;
            // When no hydrant list is loaded nothing is written for the user, not even the total
            // row.
            if (puntos_hidrantes != null)
            {
                for (int i = 0; i < puntos_hidrantes.Length; ++i)
                {
                    Double? total_superficie_hidrante = 0;
                    Double? total_consumo_hidrante = 0;
                    ArrayList cabecera = new ArrayList();
                    cabecera.Add("izquierda");
                    cabecera.Add("centro");
                    cabecera.Add("centro");
                    cabecera.Add("centro");
                    // Alignment for the following rows: first column left, the three figures
                    // centred.
                    pdf_documento.SetAlignTabla(id_tabla_cab, cabecera);
                    ArrayList fila_cabecera = new ArrayList();
                    fila_cabecera.Add(pdf_documento.CrearDatosCelda(CabHidrante,
                    puntos_hidrantes[i].GetNombre(), 4));
                    pdf_documento.CrearCeldasSinBorde(id_tabla_cab, fila_cabecera);
                    // The column header row is grey; colour is reset to white before the data
                    // rows.
                    pdf_documento.SetColorCelda("gris");
                    ArrayList fila_columnas = new ArrayList();
                    fila_columnas.Add(pdf_documento.CrearDatosCelda(CabCultivo, ""));
                    fila_columnas.Add(pdf_documento.CrearDatosCelda(CabSupRegada, ""));
                    fila_columnas.Add(pdf_documento.CrearDatosCelda(CabConsumoUnidad, ""));
                    fila_columnas.Add(pdf_documento.CrearDatosCelda(CabM3Ha, ""));
                    pdf_documento.CrearCeldasSinBorde(id_tabla_cab, fila_columnas);
                    pdf_documento.SetColorCelda("blanco");
                    UsoAgricola[] usos_agricolas=GenerarUsosAgricolasByPuntoHidrante(
                    puntos_hidrantes[i].GetId(), id_usuario);
                    if (usos_agricolas != null)
                    {
                        for (int j = 0; j < usos_agricolas.Length; ++j)
                        {
                            ArrayList fila = new ArrayList();
                            // Surface is added to the hydrant total for every use, even one with
                            // no consumption readings.
                            total_superficie_hidrante = total_superficie_hidrante
                            + usos_agricolas[j].GetSuperficie();
                            UsoCultivo[] cultivos = GenerarUsosCultivosByUsoAgricola(
                            usos_agricolas[j].GetId());
                            if (cultivos != null)
                            {
                                String cultivo = "";
                                // Crop names are joined with a comma and no space, so two crops
                                // give "A,B"; a use with no crop list gets an empty cell so the
                                // row still has four cells.
                                for (int k = 0; k < cultivos.Length; ++k)
                                {
                                    if (k != 0)
                                    {
                                        cultivo = cultivo + ",";
                                    }
                                    cultivo = cultivo + cultivos[k].GetNombreCultivo();
                                }
                                fila.Add(pdf_documento.CrearDatosCelda("", cultivo));
                            }
                            else
                            {
                                fila.Add(pdf_documento.CrearDatosCelda("", ""));
                            }
                            fila.Add(pdf_documento.CrearDatosCelda("",
                            usos_agricolas[j].GetSuperficie()));
                            ConsumoUsoContador[] consumos =
                            GenerarConsumoUsoContadorByUsoAgricola(usos_agricolas[j].GetId(),
                            fechaInicio, fechaFin);
                            // Example: readings of 120 and 80 over a surface of 2 give 200 in the
                            // consumption column and 100 per hectare; that 200 is also added to
                            // the hydrant total.
                            if (consumos != null)
                            {
                                Double? consumoUso = 0;
                                for (int h = 0; h < consumos.Length; ++h)
                                {
                                    consumoUso = consumoUso + consumos[h].GetVolumenConsumo();
                                }
                                fila.Add(pdf_documento.CrearDatosCelda("", consumoUso));
                                fila.Add(pdf_documento.CrearDatosCelda("", consumoUso /
                                usos_agricolas[j].GetSuperficie()));
                                total_consumo_hidrante = total_consumo_hidrante + consumoUso;
                            }
                            else
                            {
                                // With no readings both figures print as the text "0" and the
                                // hydrant consumption total is left unchanged.
                                fila.Add(pdf_documento.CrearDatosCelda("", "0"));
                                fila.Add(pdf_documento.CrearDatosCelda("", "0"));
                            }
                            pdf_documento.CrearCeldasSinBorde(id_tabla_cab, fila);
                        }
                    }
                    ArrayList total_punto = new ArrayList();
                    // The total row right-aligns its label and centres the figures.
                    total_punto.Add("derecha");
                    total_punto.Add("centro");
                    total_punto.Add("centro");
                    total_punto.Add("centro");
                    pdf_documento.SetAlignTabla(id_tabla_cab, total_punto);
                    ArrayList fila3 = new ArrayList();
                    fila3.Add(pdf_documento.CrearDatosCelda(CabTotalHidrante, ""));
                    fila3.Add(pdf_documento.CrearDatosCelda("", total_superficie_hidrante));
                    fila3.Add(pdf_documento.CrearDatosCelda("", total_consumo_hidrante));
                    // The ratio is replaced by "0" only when both totals are zero, as for a
                    // hydrant with no uses. Example: surfaces 2 and 3 with consumptions 200 and
                    // 300 give 5, 500 and 100.
                    if (total_consumo_hidrante == 0 && total_superficie_hidrante == 0)
                    {
                        fila3.Add(pdf_documento.CrearDatosCelda("", "0"));
                    }
                    else
                    {
                        fila3.Add(pdf_documento.CrearDatosCelda("",
                                total_consumo_hidrante / total_superficie_hidrante));
                    }
                    // The total row is written with PrimerasCeldasBordeArriba rather than
                    // CrearCeldasSinBorde, unlike the data rows above it.
                    pdf_documento.PrimerasCeldasBordeArriba(id_tabla_cab, fila3);
                    ArrayList fila_vacia = new ArrayList();
                    fila_vacia.Add(pdf_documento.CrearDatosCelda("", "", 4));
                    pdf_documento.CrearCeldasSinBorde(id_tabla_cab, fila_vacia);
                    // Hydrant totals are added to the user totals only after the hydrant's own
                    // total row has been written.
                    total_superficie_usuario = total_superficie_usuario + total_superficie_hidrante;
                    total_consumo_usuario = total_consumo_usuario + total_consumo_hidrante;
                }
                // The user total row is grey and is computed from the summed hydrant totals, not
                // as an average of the hydrant ratios.
                pdf_documento.SetColorCelda("gris");
                ArrayList total_final = new ArrayList();
                total_final.Add(pdf_documento.CrearDatosCelda(CabTotalUsuario, ""));
                total_final.Add(pdf_documento.CrearDatosCelda("", total_superficie_usuario));
                total_final.Add(pdf_documento.CrearDatosCelda("", total_consumo_usuario));
                // Same rule as for each hydrant: "0" only when both user totals are zero.
                if (total_consumo_usuario == 0 && total_superficie_usuario == 0)
                {
                    total_final.Add(pdf_documento.CrearDatosCelda("", "0"));
                }
                else
                {
                    total_final.Add(pdf_documento.CrearDatosCelda("",
                            total_consumo_usuario / total_superficie_usuario));
                }
                pdf_documento.CrearCeldasSinBorde(id_tabla_cab, total_final);
            }
        }
    }
}
