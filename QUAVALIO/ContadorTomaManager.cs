/*
 * Exposes water-meter records (ContadorToma) to remote callers as SOAP actions, and serves one
 * uploaded PDF in byte ranges. Every public call builds a fresh ContadorToma or ListaContadorToma,
 * so no data is kept on the manager between calls. Create and update both pass their fields
 * through SetContadorToma before saving. Every list query goes through GetListaByWhere with a FROM
 * list, a WHERE text and an optional ordering. On success a call returns the loaded or saved
 * object; on failure it returns whatever GetError yields, so the declared object return type
 * carries either.
 */
using System;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Metadata;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
namespace QUAVALIO
{
   [SoapType(XmlNamespace = "uri:ContadorTomaManager")]
   public class ContadorTomaManager: MarshalByRefObject {
       public ContadorTomaManager() {
       }
	[SoapMethod(SoapAction = "uri:ContadorTomaManager/LoadContadorToma")]
        public object LoadContadorToma(int? id) {
                ContadorToma contador = new ContadorToma();
                if (contador.LoadContadorToma(id)) {
                        return contador;
                } else return contador.GetError();
        }
        [SoapMethod(SoapAction = "uri:ContadorTomaManager/SaveContadorToma")]
        public object SaveContadorToma(bool Activo, string FechaBaja, string FechaInstalacion, int IdToma, 
					 bool p_virtual) {
                ContadorToma contador = new ContadorToma();
                // SetContadorToma changes the instance it is given and returns that same instance,
                // so this assignment keeps the same object.
                contador=SetContadorToma(contador, Activo, FechaBaja, FechaInstalacion, IdToma, p_virtual);
                if (contador.SaveContadorToma()) {
                        return contador;
                } else return contador.GetError();
        }

        [SoapMethod(SoapAction = "uri:ContadorTomaManager/UpdateContadorToma")]
        public object UpdateContadorToma(int id_contador, bool Activo, string FechaBaja, string FechaInstalacion, int IdToma, 
					bool p_virtual) {
                ContadorToma contador = new ContadorToma();
                // Loading first means a field left unset by SetContadorToma, such as an empty date
                // string, keeps its stored value. If either the load or the save fails, control
                // falls through to the single error return below.
                if (contador.LoadContadorToma(id_contador)) {
                        contador=SetContadorToma(contador, Activo, FechaBaja, FechaInstalacion, IdToma, p_virtual);
                        if (contador.SaveContadorToma()) {
                                return contador;
                        }
                 }
                 return contador.GetError();
        }
        /// <summary>
        /// An empty date string leaves that date untouched, and a non-empty one goes through
        /// DateTime.Parse. For example, FechaInstalacion "2020-03-01" with FechaBaja "" sets only
        /// the installation date. Activo, IdToma and p_virtual are always copied.
        /// </summary>
        private ContadorToma SetContadorToma(ContadorToma contador, bool Activo, string FechaBaja, string FechaInstalacion, int IdToma,
					bool p_virtual) {
                if (FechaInstalacion.Length > 0) {
                        contador.SetFechaInstalacion(DateTime.Parse(FechaInstalacion));
                }
                if (FechaBaja.Length > 0) {
                        contador.SetFechaBaja(DateTime.Parse(FechaBaja));
                }
                contador.SetActivo(Activo);
                contador.SetSecundarioToma(IdToma);
                contador.SetVirtual(p_virtual);
                return contador;
        }
        [SoapMethod(SoapAction = "uri:ContadorTomaManager/DeleteContadorToma")]
        public bool DeleteContadorToma(int id) {
                ContadorToma contador = new ContadorToma();
                if (contador.LoadContadorToma(id)) {
                        return contador.DeleteContadorToma();
                } else return false;
        }
        [SoapMethod(SoapAction = "uri:ContadorTomaManager/AddLectura")]
        public object AddLectura(int id_contador, string Lectura) {
                ContadorToma contador = new ContadorToma();
                if (contador.LoadContadorToma(id_contador)) {
			// If a reading already exists for today it is reused, so a second call on the same day
			// changes that reading instead of adding another. Only a newly added reading gets its
			// date set, to DateTime.Now.
			LecturaToma lectura=contador.GetLecturaHoy();
			if (lectura==null) {
	                        lectura = contador.AddLectura();
                        	lectura.SetFecha(DateTime.Now);
			}
                        // An empty Lectura saves the reading without changing its counter value;
                        // non-numeric text makes int.Parse throw.
                        if (Lectura.Length > 0) {
                                lectura.SetLecturaContador(int.Parse(Lectura));
                        }
                        if (lectura.SaveLecturaToma()) {
                                return lectura;
			} else {
				return lectura.GetError();
			}
                } else return contador.GetError();
        }
        [SoapMethod(SoapAction = "uri:ContadorTomaManager/AddIncidencia")]
        public object AddIncidencia(int id_contador, string descripcion, string fecha, string nombre) {
                ContadorToma contador = new ContadorToma();
                if (contador.LoadContadorToma(id_contador)) {
                        // The incident is attached to the loaded meter and persisted by saving the
                        // meter, not by a save call on the incident. An empty fecha leaves the
                        // incident date unset. A failed load or save both reach the error return
                        // at the end.
                        IncidenciaContadorToma incidencia = contador.AddIncidencia();
                        incidencia.SetDescripcion(descripcion);
                        incidencia.SetNombre(nombre);
                        if (fecha.Length > 0) {
                                incidencia.SetFecha(DateTime.Parse(fecha));
                        }
                        if (contador.SaveContadorToma()) {
                                return incidencia;
			}
                 } return contador.GetError();
        }
        [SoapMethod(SoapAction = "uri:ContadorTomaManager/GetLista")]
        public object GetLista() {
                string from = "contador_toma";
                // Every list query keeps only meters whose activo column is true.
                string where = "contador_toma.activo = true";
                return GetListaByWhere(from, where,"");
        }

        [SoapMethod(SoapAction = "uri:ContadorTomaManager/GetListaByLinea")]
        public object GetListaByLinea(int id) {
                string from = "contador_toma, linea_hidraulica, secundario_linea, secundario_toma";
                // The integer id is appended to the WHERE text, and the result is ordered by the
                // secondary line name.
                string where = "contador_toma.activo = true AND linea_hidraulica.id = secundario_linea.id_linea_hidraulica AND secundario_toma.id_secundario_linea = secundario_linea.id AND contador_toma.id_toma = secundario_toma.id_secundario_linea AND linea_hidraulica.id ="+id;
                // A non-empty order also makes GetListaByWhere select secundario_linea.nombre, so
                // secundario_linea has to be in this FROM list.
                return GetListaByWhere(from, where, "secundario_linea.nombre");
        }

        [SoapMethod(SoapAction = "uri:ContadorTomaManager/GetListaByRecorrido")]
        public object GetListaByRecorrido(int id) {
                string from = "contador_toma, secundario_toma, recorrido, punto_hidrante";
                string where = "contador_toma.activo = true AND recorrido.id = punto_hidrante.id_recorrido AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND contador_toma.id_toma = secundario_toma.id_secundario_linea AND recorrido.id = "+id;
                // An empty order leaves the list's default select in place, so the recorrido and
                // punto_hidrante joins only filter the rows.
                return GetListaByWhere(from, where, "");
        }

        [SoapMethod(SoapAction = "uri:ContadorTomaManager/GetListaByToma")]
        public object GetListaByToma(int id) {
                string from = "contador_toma, secundario_toma";
                string where = "contador_toma.activo = true AND contador_toma.id_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = "+id;
                return GetListaByWhere(from, where, "");
        }
        [SoapMethod(SoapAction = "uri:ContadorTomaManager/GetListaByUnidadGestion")]
        public object GetListaByUnidadGestion(int id) {
                string from = "unidad_gestion, contador_toma, linea_hidraulica, secundario_linea, secundario_toma";
                string where = "contador_toma.activo = true AND linea_hidraulica.id = secundario_linea.id_linea_hidraulica AND secundario_toma.id_secundario_linea = secundario_linea.id AND " +
" unidad_gestion.id = linea_hidraulica.id_unidad_gestion AND contador_toma.id_toma = secundario_toma.id_secundario_linea AND unidad_gestion.id = " +id;
                return GetListaByWhere(from, where, "secundario_linea.nombre");
        }
        [SoapMethod(SoapAction = "uri:ContadorTomaManager/GetListaByUser")]
        public object GetListaByUser(int idUsuario, string tipo) {
                string from="";
                string where="";
                string xwhere="";
                // tipo chooses which relation table and which active-user table join uso to the
                // user. Any other value leaves from and xwhere empty.
                if (tipo == "usuario_agua") {
                        from="uso, punto_hidrante, secundario_toma, rel_uso_usuario_agua, usuario_agua_activo, secundario_linea, contador_toma";
                        xwhere ="rel_uso_usuario_agua.id_uso = uso.id AND usuario_agua_activo.id_uso_usuario = rel_uso_usuario_agua.id AND ";
                } else if (tipo == "usuario_gastos") {
                        from="uso, punto_hidrante, secundario_toma, rel_uso_usuario_gastos, usuario_gastos_activo, secundario_linea, contador_toma";
                        xwhere ="rel_uso_usuario_gastos.id_uso = uso.id AND usuario_gastos_activo.id_uso_usuario = rel_uso_usuario_gastos.id AND ";
                } else if (tipo == "usuario_arrendatario") {
                        from="uso, punto_hidrante, secundario_toma, rel_uso_usuario_arrendatario, usuario_arrendatario_activo, secundario_linea, contador_toma";
                        xwhere ="rel_uso_usuario_arrendatario.id_uso = uso.id AND usuario_arrendatario_activo.id_uso_usuario = rel_uso_usuario_arrendatario.id AND ";
                }
                where="uso.id_punto_hidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_toma.id_secundario_linea = secundario_linea.id AND "+xwhere+"contador_toma.id_toma = secundario_toma.id_secundario_linea AND contador_toma.activo = true AND id_usuario = "+idUsuario;
                // Ordering by the line name switches GetListaByWhere to its distinct select, which
                // includes secundario_linea from the FROM list.
                return GetListaByWhere(from, where, "secundario_linea.nombre");
        }

        /// <summary>
        /// Builds a ListaContadorToma query from the given parts. If the select succeeds, it turns
        /// the rows into a ContadorToma array; otherwise it returns the list's error.
        /// </summary>
        private object GetListaByWhere(string from, string where, string order) {
                ListaContadorToma list = new ListaContadorToma();
                // The explicit distinct column list is used only when an ordering is given, and it
                // includes the column being ordered by.
                if (order != "") {
                        list.SetSelect("distinct contador_toma.activo, contador_toma.fecha_baja, contador_toma.fecha_instalacion, contador_toma.id, contador_toma.id_toma, contador_toma.virtual,secundario_linea.nombre");
                }
                list.SetFrom(from, "", "");
                list.SetWhere(where);
		list.SetOrderBy(order);
                if (list.EjecutaSelect()) {
                        ContadorToma[] contador;
                        contador = list.LoadContadorToma();
                        return contador;
                } else {
                        return list.GetError();
                }
        }

	[SoapMethod(SoapAction = "uri:ContadorTomaManager/GetLengthFile")]
	public int GetLengthFile() {
		// Reads the whole file only to report its byte count, which a client can use to plan
		// GimmeMyFile requests.
		string archivo=Utilidades.GetPathUPLOAD()+"cartapago.pdf";
		byte[] myFile = File.ReadAllBytes(archivo);
		return myFile.Length;
	}
	[SoapMethod(SoapAction = "uri:ContadorTomaManager/GimmeMyFile")]
	public byte[] GimmeMyFile(string linea_i, string linea_f) {
		string archivo=Utilidades.GetPathUPLOAD()+"cartapago.pdf";
		int inicio=int.Parse(linea_i);
		int fin=int.Parse(linea_f);
		byte[] myFile;
		// The finally block closes the stream even when the range check throws.
		FileStream fileStream = new FileStream(archivo, FileMode.Open, FileAccess.Read);
		try {
			long longitud=fileStream.Length;
			// A negative start, an end before the start, or a start past the end of the file is
			// rejected before any read. An end past the file length is instead clamped just below.
			if (inicio < 0 || fin < inicio || inicio > longitud) {
				throw new ArgumentOutOfRangeException("linea_i");
			}
			if (fin > longitud) {
				fin=(int)longitud;
			}
			int tamanio=fin-inicio;
			myFile = new byte[tamanio];
			fileStream.Seek(inicio, SeekOrigin.Begin);
			fileStream.Read(myFile,0,tamanio);
		} finally {
			fileStream.Close();
		}
		return myFile;
	}
   }
}
