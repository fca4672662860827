/*
 * Exposes three SOAP methods over .NET Remoting that export water-use data to XML files in the
 * temporary folder: meter readings, concession requests and user quotas. Each export gets rows as
 * Hashtables and parses each field's text into numbers and dates. It rewrites the numbers as whole
 * numbers with the es-ES culture and the dates as short dates, then fills a list of web records.
 * It then gives a wrapper object a path built from Utilidades.GetPathTmp() and a fixed file name.
 * The two private helpers build SQL from the user type and an optional date range and run it
 * through CapaNegocioBase.
 */
using System;
using System.IO.Compression;
using System.Net.Mail;
using System.Collections;
using log4net;
using System.Xml.Serialization;

namespace QUAVALIO
{
	[System.Runtime.Remoting.Metadata.SoapType(XmlNamespace="uri:ConcesionWebManager")]
	public class ConcesionWebManager : MarshalByRefObject
	{
		/// <summary>
		/// A single static logger shared by all instances; it logs when the "agua" user type is
		/// chosen and on each quota row.
		/// </summary>
		private static readonly ILog _logger =
			LogManager.GetLogger("ConcesionWebManager");
		public ConcesionWebManager()
			: base()
		{
		}

        /// <summary>
        /// Exports per-meter reading totals from getContadores and returns only the file name, so
        /// the caller must already know the temporary folder to find the file.
        /// </summary>
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:ConcesionWebManager/ExportarLecturasWebXML")]
        public string ExportarLecturasWebXML(string tipo_usuario, string fecha_inicio, string fecha_fin){
			// es-ES is used only to format the output numbers; the parsing below uses the current
			// culture.
			IFormatProvider ifp = new System.Globalization.CultureInfo("es-ES", true);

				ArrayList lista = getContadores(tipo_usuario, fecha_inicio, fecha_fin);

				Hashtable dato;

				ListaLecturasWeb lecturas = new ListaLecturasWeb();

				for (int i = 0; i < lista.Count; i++)
				{
					dato = (Hashtable)lista[i];
					// Parsing uses the current culture, which matches how the Hashtable values
					// print through ToString; a null field throws before any file is written.
					double consumo = double.Parse(dato["consumo"].ToString());
					long lecturainicial = long.Parse(dato["lecturainicial"].ToString());
					long lecturafinal = long.Parse(dato["lecturafinal"].ToString());

					// Dates are re-rendered with ToShortDateString, so the exported text follows
					// the server's current culture rather than es-ES.
					DateTime fechainicio = DateTime.Parse(dato["fechainicio"].ToString());
					DateTime fechafin = DateTime.Parse(dato["fechafin"].ToString());

					LecturaWeb lec = new LecturaWeb();
					lec.idusuario = dato["idusuario"].ToString();
					lec.nombrelinea = dato["nombrelinea"].ToString();
					lec.nombrehidrante = dato["nombrehidrante"].ToString();
					lec.fechainicio = fechainicio.ToShortDateString();
					lec.fechafin = fechafin.ToShortDateString();
					lec.cambiocontador =dato["cambiocontador"].ToString();
					// The "#0" format rounds to a whole number with no thousands separator, for
					// example 1234.6 becomes "1235".
					lec.lecturainicial = lecturainicial.ToString("#0",ifp);
					lec.lecturafinal = lecturafinal.ToString("#0",ifp);
					lec.consumo = consumo.ToString("#0",ifp);
					lecturas.lecturas.Add(lec);
				}


				// The name is fixed, so every call writes to the same path in the temporary
				// folder.
				string fileName = "consumocontadoresweb.xml";

				string xmlPath = Utilidades.GetPathTmp() + "\\" + fileName;

				LecturasWebXML lecturasXML = new LecturasWebXML();
				lecturasXML.lecturas = lecturas;


				lecturasXML.GenerateXmlSerialization(xmlPath);

			
				return fileName;
		
			
		}

        /// <summary>
        /// Exports concession requests from getPeticiones in the same way as the readings export,
        /// adding two values derived from the granted flow.
        /// </summary>
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:ConcesionWebManager/ExportarPeticionesWebXML")]
        public string ExportarPeticionesWebXML(string tipo_usuario, string fecha_inicio, string fecha_fin){
			IFormatProvider ifp = new System.Globalization.CultureInfo("es-ES", true);

				ArrayList lista = getPeticiones(tipo_usuario, fecha_inicio, fecha_fin);

				Hashtable dato;

				ListaPeticionesWeb peticiones = new ListaPeticionesWeb();

				for (int i = 0; i < lista.Count; i++)
				{
					dato = (Hashtable)lista[i];
					
					// int.Parse throws a FormatException if the stored granted consumption has a
					// decimal part.
					int consumo = int.Parse(dato["consumo_concedido"].ToString());
					
					double caudal = double.Parse(dato["caudal_concedido"].ToString());;
					
					// Both values come from the same granted flow: a flow of 0.5 gives caudall
					// "500" and caudalm "43200" after "#0" formatting.
					double caudal1 = caudal * 1000;
					double caudalm = caudal * 86400;

					DateTime fechainicio = DateTime.Parse(dato["fecha_inicio_uso"].ToString());
					DateTime fechafin = DateTime.Parse(dato["fecha_fin_uso"].ToString());

					PeticionWeb peticion = new PeticionWeb();
					peticion.idusuario = dato["idusuario"].ToString();
					peticion.nombrelinea = dato["nombrelinea"].ToString();
					peticion.nombrehidrante = dato["nombrehidrante"].ToString();
					peticion.fechainicio = fechainicio.ToShortDateString();
					peticion.fechafin = fechafin.ToShortDateString();
					peticion.caudall = caudal1.ToString("#0",ifp);
					peticion.caudalm = caudalm.ToString("#0",ifp);
					peticion.consumo = consumo.ToString("#0",ifp);
					peticiones.peticiones.Add(peticion);
				}


				string fileName = "consumoacequiasweb.xml";

				string xmlPath = Utilidades.GetPathTmp() + "\\" + fileName;

				PeticionesWebXML peticionesXML = new PeticionesWebXML();
				peticionesXML.peticiones = peticiones;


				peticionesXML.GenerateXmlSerialization(xmlPath);

			
				return fileName;
		
			
		}

        /// <summary>
        /// Builds per-user quota figures from InformeCuposUsuarios.getDatosCupo, which receives the
        /// cupo argument; this export does not go through either private query helper.
        /// </summary>
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:ConcesionWebManager/ExportarCuposWebXML")]
		public string ExportarCuposWebXML(string tipo_usuario, string fecha_inicio, string fecha_fin, int cupo)
		{
			IFormatProvider ifp = new System.Globalization.CultureInfo("es-ES", true);

				InformeCuposUsuarios nvo_CuposUsuarios = new InformeCuposUsuarios();
				ArrayList listCupos = nvo_CuposUsuarios.getDatosCupo(tipo_usuario, fecha_inicio, fecha_fin, cupo);

				ListaCuposWeb listaCupos = new ListaCuposWeb();

				for (int i = 0; i < listCupos.Count; i++)
				{
					_logger.Debug("Recuperando datos cupos");
					Hashtable dato = (Hashtable) listCupos[i];

					
					// Total consumption is the sum of request consumption and meter consumption;
					// both must parse as integers.
					int consumo = int.Parse(dato["consumo_peticiones"].ToString()) + int.Parse(dato["consumo_contadores"].ToString());
					double superficie = double.Parse(dato["superficie"].ToString());

					
					UsuarioCuposWeb cupo_ = new UsuarioCuposWeb();
					cupo_.IdUsuario = dato["id"].ToString();
					// The display name is first surname, second surname, then given name,
					// separated by single spaces.
					cupo_.NombreUsuario = dato["apellido1"].ToString() + " " + dato["apellido2"].ToString() + " " + dato["nombre"].ToString();
					// Superficie is copied as raw text, unlike the other figures, which are
					// reformatted with es-ES.
					cupo_.Superficie = dato["superficie"].ToString();
					cupo_.Consumo = consumo.ToString("#0",ifp);
					// Consumption per unit of area is computed in double arithmetic and rounded:
					// 1500 over 2.5 gives "600". A zero area yields infinity or NaN instead of
					// throwing.
					cupo_.Consumido = (Math.Round(consumo / superficie, 0)).ToString("#0",ifp);
					cupo_.Disponible = double.Parse(dato["disponible"].ToString()).ToString("#0",ifp);
					cupo_.DisponibleTotal = double.Parse(dato["dispm3ha"].ToString()).ToString("#0",ifp);
					cupo_.traspasos = long.Parse(dato["traspasos"].ToString()).ToString("#0",ifp);


					listaCupos.cupos.Add(cupo_);



				}

				string fileName = "consumocuposweb.xml";

				string xmlPath = Utilidades.GetPathTmp() + "\\" + fileName;

				cuposWebXML cuposWeb = new cuposWebXML();
				cuposWeb.consumo = listaCupos;

				cuposWeb.GenerateXmlSerialization(xmlPath);

			
				return fileName;

				
				

		}

		/// <summary>
		/// Returns one row per distinct concession and user, with line and hydrant names, use
		/// dates, granted flow and granted consumption.
		/// </summary>
		private ArrayList getPeticiones(string tipo_usuario, string fecha_inicio, string fecha_fin)
		{
			IFormatProvider ifp = new System.Globalization.CultureInfo("es-ES", true);
			string filtro = "";
			// The date filter applies only when both strings are non-empty; a null argument throws
			// on ToString.
			if (fecha_inicio.ToString().Length > 0 && fecha_fin.ToString().Length > 0)
			{
				// Dates are read in es-ES day/month order, then written back into the SQL in the
				// current culture's short format; both bounds test fecha_inicio_uso.
				DateTime fInicio = DateTime.Parse(fecha_inicio, ifp, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
				DateTime fFin = DateTime.Parse(fecha_fin, ifp, System.Globalization.DateTimeStyles.NoCurrentDateDefault);

				filtro += " AND fecha_inicio_uso >='" + fInicio.ToShortDateString() + "' AND fecha_inicio_uso <= '" + fFin.ToShortDateString() + "'";
			}

			// "arrendatario" selects the tenant column; "agua" or any other value falls back to
			// the water-user column.
			string id_usuario = "uso.id_usuario_agua";

			if (tipo_usuario == "arrendatario")
			{
				id_usuario = " uso.id_usuario_arrendatario";
			}else if (tipo_usuario == "agua") {
			    _logger.Info("usuario agua");
				id_usuario = "uso.id_usuario_agua";
			}

			

			// concesion.id is selected so DISTINCT keeps separate concessions apart, but it is
			// left out of campos, which lists the keys the export loop reads.
			string sql_consulta = "SELECT DISTINCT " + id_usuario + " as idusuario, linea_hidraulica.nombre as nombrelinea, punto_hidrante.nombre as nombrehidrante, concesion.fecha_inicio_uso, concesion.fecha_fin_uso, concesion.caudal_concedido, concesion.consumo_concedido, concesion.id FROM ";
			sql_consulta += " concesion, uso, rel_concesion_uso, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica";
			sql_consulta += " WHERE concesion.id = rel_concesion_uso.id_concesion AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND rel_concesion_uso.id_uso = uso.id AND";
			sql_consulta += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND";
			// Only uses of type 'Agrícola' or 'Precario' are included.
			sql_consulta += " secundario_linea.id = secundario_toma.id_secundario_linea AND linea_hidraulica.id = secundario_linea.id_linea_hidraulica AND(uso.tipo = 'Agrícola' OR uso.tipo = 'Precario') ";


			sql_consulta += " " + filtro + " ORDER BY " + id_usuario;

			string campos = "idusuario, nombrelinea, nombrehidrante, fecha_inicio_uso, fecha_fin_uso, caudal_concedido, consumo_concedido";


			CapaNegocioBase cn = new CapaNegocioBase();

			return cn.database.EjecutaSelect(sql_consulta, campos);
		}

		/// <summary>
		/// Returns one row per user, hydrant, line and meter-active flag, giving the first and last
		/// reading dates and values and a summed consumption.
		/// </summary>
		private ArrayList getContadores(string tipo_usuario, string fecha_inicio, string fecha_fin)
		{
			IFormatProvider ifp = new System.Globalization.CultureInfo("es-ES", true);
			string filtro = "";
			if (fecha_inicio.ToString().Length > 0 && fecha_fin.ToString().Length > 0)
			{
				DateTime fInicio = DateTime.Parse(fecha_inicio, ifp, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
				DateTime fFin = DateTime.Parse(fecha_fin, ifp, System.Globalization.DateTimeStyles.NoCurrentDateDefault);

				// This filter keeps consumption periods that start on or after the start date and
				// end on or before the end date.
				filtro += " AND consumo_uso_contador.fecha_inicio >='" + fInicio.ToShortDateString() + "' AND consumo_uso_contador.fecha_fin <= '" + fFin.ToShortDateString() + "'";
			}

			string id_usuario = "uso.id_usuario_agua";

			if (tipo_usuario == "arrendatario")
			{
				id_usuario = " uso.id_usuario_arrendatario";
			}else if (tipo_usuario == "agua") {
			    _logger.Info("usuario agua");
				id_usuario = "uso.id_usuario_agua";
			}
			

			// The meter's active flag is returned as the text 'Verdadero' or 'Falso' and is
			// exported unchanged as cambiocontador.
			string sql_consulta = "SELECT " + id_usuario + " as idusuario, (CASE WHEN contador_punto_hidrante.activo THEN 'Verdadero' ELSE 'Falso' END) AS cambiocontador, linea_hidraulica.nombre AS nombrelinea, punto_hidrante.nombre AS nombrehidrante,";
			sql_consulta += " min(lectura_punto_hidrante.fecha_lectura) as fechainicio, max(lectura_punto_hidrante.fecha_lectura) as fechafin, min(lectura_punto_hidrante.lectura_contador) as lecturainicial,";
			// A period's volume is summed only on the joined row whose reading date equals that
			// period's end date; other readings in the period add 0.
			sql_consulta += " max(lectura_punto_hidrante.lectura_contador) as lecturafinal, sum(CASE WHEN lectura_punto_hidrante.fecha_lectura = consumo_total_lecturas_contador.fecha_fin THEN consumo_uso_contador.volumen_consumo ELSE 0 END) as consumo";
			sql_consulta += " FROM uso, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica, contador_punto_hidrante, lectura_punto_hidrante, lecturas_punto_hidrante_consumo_total_lecturas,";
			sql_consulta += " consumo_total_lecturas_contador,consumo_uso_contador";
			sql_consulta += " WHERE uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND";
			sql_consulta += " secundario_toma.id_secundario_linea = secundario_linea.id AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id AND contador_punto_hidrante.id_punto_hidrante = punto_hidrante.id AND";
			sql_consulta += " lectura_punto_hidrante.id_contador_punto_hidrante = contador_punto_hidrante.id AND lectura_punto_hidrante.id = lecturas_punto_hidrante_consumo_total_lecturas.id_lectura AND";
			sql_consulta += " lecturas_punto_hidrante_consumo_total_lecturas.id_consumo_total_lectura = consumo_total_lecturas_contador.id AND consumo_total_lecturas_contador.id = consumo_uso_contador.id_consumo_total_lecturas_contador AND consumo_uso_contador.id_uso = uso.id AND";
			sql_consulta += " (uso.tipo = 'Agrícola' OR uso.tipo= 'Precario')";

			// The filter is appended after the WHERE conditions and before GROUP BY, so it limits
			// rows before aggregation.
			sql_consulta += filtro;

			// The grouping uses the same user column as the SELECT, so the id_usuario expression
			// must match in both places.
			sql_consulta += " GROUP BY " + id_usuario + ",punto_hidrante.nombre, contador_punto_hidrante.activo, linea_hidraulica.nombre";
			sql_consulta += " ORDER BY " + id_usuario;

			string campos = "idusuario, cambiocontador, nombrelinea, nombrehidrante, fechainicio, fechafin, lecturainicial, lecturafinal, consumo";


			CapaNegocioBase cn = new CapaNegocioBase();

			return cn.database.EjecutaSelect(sql_consulta, campos);

		}


	}
}
