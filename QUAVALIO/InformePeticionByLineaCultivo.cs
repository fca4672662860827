/*
 * Builds a landscape PDF listing the concessions of one hydraulic line whose agricultural use
 * includes one crop, writes it to a randomly named temp file and returns that path. The
 * constructor reads every column label once, and GenerarPdfHorizontal reuses them along with the
 * single Pdf instance. The document gets a title, a three-cell block naming the community, line
 * and crop, and an eleven-column header row. It then holds one eleven-cell table per matching row.
 * Rows are fetched for every line and filtered in memory.
 */
using System;
using System.Collections;

namespace QUAVALIO
{
    public class InformePeticionByLineaCultivo : CapaNegocioBase
    {
        /// <summary>
        /// Label texts for the title and the columns, filled only by the constructor and read when
        /// each report is built.
        /// </summary>
        private string CabPeticionByLineaCultivo, CabComunidad, CabUsuario, CabFechaPeticion, CabFechaInicio, CabHoraInicio, CabFechaFin, CabHoraFin, CabCaudal, CabCaudal2, CabCultivo, CabLinea, CabHoras, CabCaudalMax, CabSuperficie;
        
        private Pdf pdf_documento;

        public InformePeticionByLineaCultivo()
        {
            // Every label comes from this one file in Spanish; the language is not a parameter.
            string nombreXML = "InformeVale.xml";
            string lang = "es";
            CabPeticionByLineaCultivo = Utilidades.GetCadenaXml(nombreXML, lang, "CabPeticionByLineaCultivo");
            CabComunidad = Utilidades.GetCadenaXml(nombreXML, lang, "CabComunidad");
            CabUsuario = Utilidades.GetCadenaXml(nombreXML, lang, "CabUsuario");
            CabFechaPeticion = Utilidades.GetCadenaXml(nombreXML, lang, "CabFechaPeticion");
            CabFechaInicio = Utilidades.GetCadenaXml(nombreXML, lang, "CabFechaInicio");
            CabHoraInicio = Utilidades.GetCadenaXml(nombreXML, lang, "CabHoraInicio");
            CabFechaFin = Utilidades.GetCadenaXml(nombreXML, lang, "CabFechaFin");
            CabHoraFin = Utilidades.GetCadenaXml(nombreXML, lang, "CabHoraFin");
            CabCaudal = Utilidades.GetCadenaXml(nombreXML, lang, "CabCaudal");
            CabCaudal2 = Utilidades.GetCadenaXml(nombreXML, lang, "CabCaudal2");
            CabCultivo = Utilidades.GetCadenaXml(nombreXML, lang, "CabCultivo");
            CabLinea = Utilidades.GetCadenaXml(nombreXML, lang, "CabLinea");
            CabHoras = Utilidades.GetCadenaXml(nombreXML, lang, "CabHoras");
            CabCaudalMax = Utilidades.GetCadenaXml(nombreXML, lang, "CabCaudalMax");
            CabSuperficie = Utilidades.GetCadenaXml(nombreXML, lang, "CabSuperficie");
            pdf_documento = new Pdf();
        }

        public string GenerarPdfHorizontal(string lineaHidraulica, string cultivo)
        {
            // Seeding from a fresh Guid hash keeps two instances created at the same moment from
            // drawing the same number. Next() is non-negative, so the file name never carries a
            // minus sign.
            System.Random rnd = new Random(Guid.NewGuid().GetHashCode());
            int num = rnd.Next();
            string pdf = Utilidades.GetPathTmp() + "TmpInformePeticionByLineaCultivo" + num + ".pdf";
            pdf_documento.CrearPdfHorizontal(pdf);
            pdf_documento.AbrirPdf();

            // A one-column table spanning the page holds the report title, drawn with only a
            // bottom border.
            int tablaCabecera = pdf_documento.CrearTabla(1);
            ArrayList tituloCabecera = new ArrayList();
            tituloCabecera.Add(pdf_documento.CrearDatosCelda(CabPeticionByLineaCultivo, "", 2));
            pdf_documento.UltimasCeldasBordeAbajo(tablaCabecera, tituloCabecera);

            Comunidad comunidad = new Comunidad();
            comunidad.LoadComunidad();
            // Three columns, one per data cell added below, so the community, line and crop sit on
            // one borderless row.
            int tablaDatosPeticion = pdf_documento.CrearTabla(3);
            ArrayList cabecera = new ArrayList();
            cabecera.Add(pdf_documento.CrearDatosCelda(CabComunidad, comunidad.GetNombre().ToUpper()));
            cabecera.Add(pdf_documento.CrearDatosCelda(CabLinea, lineaHidraulica));
            cabecera.Add(pdf_documento.CrearDatosCelda(CabCultivo, cultivo));
            pdf_documento.CrearCeldasSinBorde(tablaDatosPeticion, cabecera);

            pdf_documento.CerrarTabla(tablaCabecera);
            pdf_documento.CerrarTabla(tablaDatosPeticion);

            // The eleven labels must stay in the same order as the eleven cells added to each data
            // row further down, or values land under the wrong heading.
            int tablaCabeceraPeticion = pdf_documento.CrearTabla(11);
            ArrayList cabeceraPeticion = new ArrayList();
            cabeceraPeticion.Add(pdf_documento.CrearDatosCelda(CabUsuario, ""));
            cabeceraPeticion.Add(pdf_documento.CrearDatosCelda(CabFechaPeticion, ""));
            cabeceraPeticion.Add(pdf_documento.CrearDatosCelda(CabCaudal, ""));
            cabeceraPeticion.Add(pdf_documento.CrearDatosCelda(CabCaudal2, ""));
            cabeceraPeticion.Add(pdf_documento.CrearDatosCelda(CabFechaInicio, ""));
            cabeceraPeticion.Add(pdf_documento.CrearDatosCelda(CabFechaFin, ""));
            cabeceraPeticion.Add(pdf_documento.CrearDatosCelda(CabHoraInicio, ""));
            cabeceraPeticion.Add(pdf_documento.CrearDatosCelda(CabHoraFin, ""));
            cabeceraPeticion.Add(pdf_documento.CrearDatosCelda(CabHoras, ""));
            cabeceraPeticion.Add(pdf_documento.CrearDatosCelda(CabCaudalMax, ""));
            cabeceraPeticion.Add(pdf_documento.CrearDatosCelda(CabSuperficie, ""));
            pdf_documento.UltimasCeldasBordeAbajo(tablaCabeceraPeticion, cabeceraPeticion);
            pdf_documento.CerrarTabla(tablaCabeceraPeticion);

            // The concessions of every line, one row per agricultural use, joined as
            // InformePeticionLANVELIN joins them; the line and the crop come by name and are
            // checked on each row, so only that line's uses carrying that crop are printed.
            database.SetSelect("usuario.nombre || ' ' || usuario.apellido1 || ' ' || usuario.apellido2 as usuario, concesion.fecha, concesion.caudal_concedido, concesion.fecha_inicio_uso, concesion.fecha_fin_uso, "
                + "concesion.hora_inicio_uso, concesion.hora_fin_uso, unidad_gestion.horas_servicio, unidad_gestion.caudal_max, uso_agricola.superficie, uso.id as id_uso, linea_hidraulica.nombre as linea");
            database.SetFrom("uso_agricola, uso, usuario, rel_concesion_uso, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica, unidad_gestion, concesion", "", "");
            string where = " uso_agricola.id_uso = uso.id AND uso.id_usuario_agua = usuario.id AND";
            where += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
            where += " rel_concesion_uso.id_uso = uso.id AND";
            where += " rel_concesion_uso.id_concesion = concesion.id AND";
            where += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND";
            where += " punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND";
            where += " secundario_toma.id_secundario_linea = secundario_linea.id AND";
            where += " secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND";
            where += " linea_hidraulica.id_unidad_gestion = unidad_gestion.id";
            database.SetWhere(where);
            // Sorting by start date and then start hour fixes the row order, and the in-memory
            // filter below keeps it.
            database.SetOrderBy("concesion.fecha_inicio_uso, concesion.hora_inicio_uso");
            ArrayList peticiones = database.EjecutaSelect();

            UsoCultivoManager ucm = new UsoCultivoManager();
            foreach (Hashtable peticion in peticiones)
            {
                // Both checks are exact and case-sensitive. The crop list is split on " | ", so
                // "Maíz | Trigo" yields "Maíz" and "Trigo". A cultivo of "Trigo" matches that
                // list, but "trigo" or "Trig" does not.
                if (peticion["linea"].ToString() != lineaHidraulica
                    || Array.IndexOf(ucm.GetStringCultivosUso(peticion["id_uso"].ToString(), "Agrícola").Split(new string[] { " | " }, StringSplitOptions.None), cultivo) < 0)
                    continue;
                // The flow cells use the same conversions as the vouchers (InformeVale).
                double caudal = double.Parse(peticion["caudal_concedido"].ToString());
                // Each row is its own eleven-column table, closed straight after its cells are
                // added.
                int tablaPeticion = pdf_documento.CrearTabla(11);
                ArrayList fila = new ArrayList();
                fila.Add(pdf_documento.CrearDatosCelda(peticion["usuario"].ToString()));
                fila.Add(pdf_documento.CrearDatosCelda(DateTime.Parse(peticion["fecha"].ToString()).ToShortDateString()));
                // Multiplies by 86400, the seconds in a day, so a stored 0.5 shows as 43200.
                fila.Add(pdf_documento.CrearDatosCelda(caudal * 24 * 3600));
                // Scales by a thousand, so 0.5 shows as 500.
                fila.Add(pdf_documento.CrearDatosCelda(caudal * 1000));
                // Dates are reparsed and reprinted in the current culture's short date form.
                fila.Add(pdf_documento.CrearDatosCelda(DateTime.Parse(peticion["fecha_inicio_uso"].ToString()).ToShortDateString()));
                fila.Add(pdf_documento.CrearDatosCelda(DateTime.Parse(peticion["fecha_fin_uso"].ToString()).ToShortDateString()));
                // Only the time part of the hour columns is printed; any date in the stored value
                // is dropped.
                fila.Add(pdf_documento.CrearDatosCelda(DateTime.Parse(peticion["hora_inicio_uso"].ToString()).ToShortTimeString()));
                fila.Add(pdf_documento.CrearDatosCelda(DateTime.Parse(peticion["hora_fin_uso"].ToString()).ToShortTimeString()));
                fila.Add(pdf_documento.CrearDatosCelda(peticion["horas_servicio"].ToString()));
                fila.Add(pdf_documento.CrearDatosCelda(peticion["caudal_max"].ToString()));
                fila.Add(pdf_documento.CrearDatosCelda(peticion["superficie"].ToString()));
                pdf_documento.CrearCeldasSinBorde(tablaPeticion, fila);
                pdf_documento.CerrarTabla(tablaPeticion);
            }

            // The file is closed before its path is returned, so the caller gets a finished PDF.
            // If no row passes the filter, the PDF holds only the headers.
            pdf_documento.CerrarPdf();
            return pdf;
        }
    }
}
