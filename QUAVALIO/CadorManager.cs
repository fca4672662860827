/*
 * Exposes remote methods for requests on a toma: deadline lookups, adding or subtracting a request
 * after a deadline check, and loading, listing, updating and inserting Cador records, with list
 * filters built as WHERE text for ListaCador. Every method creates its own helper objects
 * (CadorUtilidades, Cador, ListaCador, CadorPropiedades), so no data is carried between these
 * calls. The only shared state is the zona_comm path and the two file-name fields.
 * initPeticionesTomasCADOR writes an empty results file and a batch file holding a java command
 * line. enviarPeticionesTomasCADOR then runs that batch file through cmd.exe, waits for it, and
 * returns the results file's text, so init has to run before enviar.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Globalization;
using log4net;

namespace QUAVALIO
{
	/// <summary>
	/// Deriving from MarshalByRefObject makes Remoting callers reach this object through a proxy
	/// instead of receiving a serialized copy, so the instance fields below live on the server.
	/// </summary>
	[System.Runtime.Remoting.Metadata.SoapType(XmlNamespace="uri:CadorManager")]
	public class CadorManager : MarshalByRefObject
	{
		#region Metodos Publicos

		/// <summary>
		/// All the work is delegated to a fresh CadorUtilidades; nothing is cached between calls.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:CadorManager/GetLimitePeticionToma")]
		public DateTime GetLimitePeticionToma(string Toma)
		{
			//el parametro es la toma y me devuelve el dia y la hora limite para esa toma
			CadorUtilidades _cu= new CadorUtilidades();
			DateTime fechahoralimite = _cu.GetDiaYHoraLimitePeticionToma(Toma);

			return fechahoralimite;
		}

		/// <summary>
		/// Same shape as the request deadline above, but it asks CadorUtilidades for the renuncia
		/// deadline.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:CadorManager/GetLimiteRenunciaToma")]
		public DateTime GetLimiteRenunciaToma(string Toma)
		{
			//el parametro es la toma y me devuelve el dia y la hora limite para esa toma
			CadorUtilidades _cu= new CadorUtilidades();
			DateTime fechahoralimite = _cu.GetDiaYHoraLimiteRenunciaToma(Toma);

			return fechahoralimite;
		}


		/***********************************/
		/* METODOS SOAP PARA LAS PETICIONES DE TOMA */
		/*******************************************/

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:CadorManager/addPeticionTomaCador")]
		public bool addPeticionTomaCador(int idConcesion)
		{
			// Starts false, so a request outside the period returns false without touching any
			// data, exactly like a failed update.
			bool retorno= false;
			/*1.Comprobamos que la peticion esta dentro de plazo */
			CadorUtilidades cu= new CadorUtilidades();
			if (!cu.FueraDePlazo(idConcesion))
				/*2.Si la peticion de toma esta dentro de plazo*/
				/*2.1 sumamos el m3 a la toma correspondiente y recalculamos */
				retorno = cu.RealizarPeticionToma(idConcesion, true);

			return retorno; 

		}

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:CadorManager/substractPeticionTomaCador")]
		public bool substractPeticionTomaCador(int idConcesion)
		{
			bool retorno= false;
			/*1.Comprobamos que la peticion esta dentro de plazo */
			CadorUtilidades cu= new CadorUtilidades();
			if (!cu.FueraDePlazo(idConcesion))
				/*2.Si la peticion de toma esta dentro de plazo*/
				/*2.1 restamos el m3 a la toma correspondiente y recalculamos */
				retorno = cu.RealizarPeticionToma(idConcesion, false);

			return retorno; 
		}

		/// <summary>
		/// The return type is object because the result is either the loaded Cador or whatever
		/// GetError yields, so callers must check the runtime type.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:CadorManager/GetPeticionToma")]
		public object GetPeticionToma(int id)
		{
			/* 1. cargamos la peticion */
			Cador cador = new Cador();
			if (cador.LoadPeticionToma(id))
			{
				return cador;
			}
			else
			{
				return cador.GetError();
			}
		}

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:CadorManager/GetPeticionesToma")]
		public Cador[] GetPeticionesToma(string fechaSeQuiere, string tipoUso)
		{
			string where = "";
			IFormatProvider culture = new CultureInfo("es-ES", true);
			DateTime _fecha;
			if (fechaSeQuiere.Length > 0)
			{
				// The es-ES culture reads the day before the month, and NoCurrentDateDefault makes
				// a time-only string fall on 1/1/0001 instead of today; text that cannot be parsed
				// throws FormatException.
				_fecha = System.DateTime.Parse(fechaSeQuiere, culture, DateTimeStyles.NoCurrentDateDefault);
				where  += "fecha_se_quiere = " + Utilidades.DateTimeToDB(_fecha);
			}
			if (tipoUso.Length > 0)
			{
				if (where.Length > 0)
					where += " AND ";

				// Single quotes are doubled so the value stays inside its SQL literal.
				string tipoUsoSeguro = tipoUso.Replace("'", "''");
				// The test uses the raw value, so "Industrial" also matches Ganadero rows: with an
				// empty date this yields "(tipouso = 'Industrial' OR tipouso='Ganadero')".
				if (tipoUso.Equals("Industrial"))
					where += "(tipouso = '"+tipoUsoSeguro+"' OR tipouso='Ganadero')";
				else
					where += "tipouso = '"+tipoUsoSeguro+"'";
			}
			// 1. cargamos la lista
			ListaCador _listacador = new ListaCador();
			// When both arguments are empty strings, no WHERE is set and only the ordering
			// applies.
			if (where.Length > 0)
			{
				_listacador.SetWhere(where);
			}
			_listacador.SetOrderBy("denominacion");
			_listacador.EjecutaSelect();

			// EjecutaSelect's result is not checked here, unlike in GetListaSuceso and
			// GetListaPeticion.
			Cador[] registros = _listacador.LoadPeticionesToma();

			return registros;
		}

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:CadorManager/UpdatePeticionToma")]
		public object UpdatePeticionToma(int id, long cantidad_pedida, int renunciada)
		{
			/* 1. cargamos la peticion */
			Cador cador = new Cador();
			// Only the requested amount and the renunciada flag change; a failed load or a failed
			// update both end in the GetError return below.
			if (cador.LoadPeticionToma(id))
			{
				cador.SetCantidadPedida(Convert.ToDouble(cantidad_pedida));
				// Any nonzero value counts as withdrawn, so 2 or -1 behave like 1.
				bool ren = (renunciada==0? false:true);
				cador.SetRenunciada(ren);
				/* 2. actualizamos la peticion */
				if (cador.UpdatePeticionToma())
					return cador;
			}
			return cador.GetError();
			
		}

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:CadorManager/InsertPeticionToma")]
		public object InsertPeticionToma(long cantidad_pedida, string fechaSeQuiere, string toma, string tipoUso, string denominacion)
		{
			IFormatProvider culture = new CultureInfo("es-ES", true);
			Cador cador = new Cador();
			DateTime _fecha = System.DateTime.Parse(fechaSeQuiere, culture, DateTimeStyles.NoCurrentDateDefault);
			// A toma and date that already have a request are rejected; the error is stored on
			// cador and returned by the final GetError call.
			if (cador.LoadPeticionToma(toma, _fecha))
			{
				cador.SetError("Cador-InsertPeticionToma-Existe","Ya existe peticion para ese dia en esa toma");
			}
			else
			{
				cador.SetCantidadPedida(Convert.ToDouble(cantidad_pedida));
				// A new request starts with its calculated amount equal to the requested one.
				cador.SetCantidadCalculada(Convert.ToDouble(cantidad_pedida));
				// This parses the same string again with the same culture and style, so it gives
				// the same value as _fecha.
				cador.SetFechaSeQuiere(System.DateTime.Parse(fechaSeQuiere, culture, DateTimeStyles.NoCurrentDateDefault));
				cador.SetToma(toma);
				cador.SetTipoUso(tipoUso);
				cador.SetDenominacion(denominacion);
				/* 2. insertamos la peticion en la BD */
				if (cador.InsertPeticionToma())
					return cador;
			}
			return cador.GetError();
			
		}

		/*****************************************/
		/* FUNCIONES PARA ENVIAR LAS PETICONES A CADOR */
		/*****************************************/

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:CadorManager/initPeticionesTomasCADOR")]
		public bool initPeticionesTomasCADOR()
		{
			_logger.Info("He Entrado en enviarPeticionesTomasCADOR");

			//---------------------
			//Recuperar del path la zona de comunicaciones 
			//y poner el fichero a la ruta correspondiente
			pathServer = Utilidades.GetPathServer();
			// The result always ends in a backslash, for example "<server path>\zona_comm\", and
			// the file names are appended directly to it.
			pathZonaCom = pathServer +@"\zona_comm\";
			_logger.Info("Recuperado path del fichero");

			//--------------------------------------------------
			//Poner a vacio el archivo ADR de resultados
			_logger.Info("Escribo fichero ADR");
			string stringInit = "";
			// WriteAllText overwrites the file, so the later read in enviarPeticionesTomasCADOR
			// sees only the output of the next run.
			File.WriteAllText(pathZonaCom + nombreFileAdr , (stringInit));
			
			//----------------------------
			//Poner Texto Dentro fichero
			string stringFichero  = "java -cp ";
			stringFichero += "\"" + pathZonaCom+".;";
			stringFichero += pathZonaCom+"libs"+@"\"+"jsse.jar;";
			stringFichero += pathZonaCom+"libs"+@"\"+"jnet.jar;";
			stringFichero += pathZonaCom+"libs"+@"\"+"logkit101.jar;";
			stringFichero += pathZonaCom+"libs"+@"\"+"jcert.jar;";
			stringFichero += pathZonaCom+"libs"+@"\"+"service.zip;";
			stringFichero += pathZonaCom+"libs"+@"\"+"PingICMP.jar;";
			stringFichero += pathZonaCom+"libs"+@"\"+"ador.jar;";
			stringFichero += pathZonaCom+"libs"+@"\"+"ntp.jar;";
			stringFichero += pathZonaCom+"libs"+@"\"+"soster.jar;";
			stringFichero += pathZonaCom+"libs"+@"\"+"pingicmp.dll;";
			stringFichero += pathZonaCom+"libs"+@"\"+"settime.dll;";
			stringFichero += pathZonaCom+@"ador\.";
			stringFichero += "\"";
			stringFichero += " com.soster.riegos.ador.Aplicacion ";
			stringFichero += System.DateTime.Now.ToShortDateString() ;
			stringFichero += " \"" + pathZonaCom + @"\" + "\" 2 1";
			// Every ';' in the whole line is replaced by Path.PathSeparator. On Windows that
			// character is ';', so the text stays unchanged there.
			stringFichero = stringFichero.Replace(';', Path.PathSeparator);


			_logger.Info("Texto asociado de dentro del fichero bat");
			// The batch file is rewritten on each call. The method returns true whenever it
			// reaches the end, and IO errors from either write propagate as exceptions.
			File.WriteAllText(pathZonaCom + nombreFileBat , (stringFichero));

			_logger.Info("Escrito el fichero zona comm");
			return true;

		}

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:CadorManager/enviarPeticionesTomasCADOR")]
		public string enviarPeticionesTomasCADOR()
		{
			bool bRetVersiones = false;
			CadorPropiedades cp = new CadorPropiedades();
			// If loading the properties fails, only the resource copy is skipped; the batch file
			// still runs.
			bRetVersiones = cp.Load();
			string texto ="";
			string pathWindir = Environment.GetEnvironmentVariable("windir") ;
			_logger.Info("path del sistema " + pathWindir);
			//---------------------
			//Recuperar del path la zona de comunicaciones 
			//y poner el fichero a la ruta correspondiente
			pathServer = Utilidades.GetPathServer();
			pathZonaCom = pathServer +@"\zona_comm\";
			_logger.Info("Recuperado path del fichero " + pathZonaCom);


			//Comprobamos que exista

			//calculamos el nombre del primerfichero
			if (bRetVersiones == true)
			{
				string nombreRecurso = "recursos.rec";
				_logger.Info("comprobar fichero existente con numero de comunidad " + cp.GetNumcomunidad().ToString());
				// For example, numcomunidad 7 gives recursos7.rec, which is copied over
				// recursos.rec when it exists.
				string ficheroOriginal = "recursos" + cp.GetNumcomunidad().ToString()+".rec";
		
				//Si existe el fichero lo copiamos al otro nombre
				if (File.Exists(pathZonaCom+ficheroOriginal) == true)
				{
					//copiar este fichero con el nombre recursos.rec
					_logger.Info("Existe el fichero de recursos para " + cp.GetNumcomunidad().ToString());
					try
					{
						_logger.Info("Copiar el fichero");
						File.Copy(pathZonaCom+ficheroOriginal, pathZonaCom+nombreRecurso,true);
					}
					catch (System.IO.IOException ex)
					{
						// Only IOException is logged and swallowed; other exceptions from
						// File.Copy propagate to the caller.
						_logger.Info("Error al copiar fichero " + ex.Message);	
					}
				}
			}

			//lo enviamos
			try
			{
				//---------------------
				sendCADORProcess= new Process();
				sendCADORProcess.StartInfo.FileName = pathWindir+@"\system32\cmd.exe";
				// The batch path is quoted so spaces survive, and /C makes cmd.exe exit when the
				// batch finishes; the file must already exist from initPeticionesTomasCADOR.
				sendCADORProcess.StartInfo.Arguments = "/C \"" + pathZonaCom+nombreFileBat + "\"";
				// Running inside zona_comm lets the "." entries of the classpath resolve there.
				sendCADORProcess.StartInfo.WorkingDirectory =pathZonaCom.Replace('\\', Path.DirectorySeparatorChar);
				//--------------------
				sendCADORProcess.Start();
				_logger.Info("Se ha lanzado ya el proceso ejecutar.bat");
				// This blocks the remote call, with no timeout, until the batch and the java
				// program it starts have ended.
				sendCADORProcess.WaitForExit();
				_logger.Info("Finalizacion del envio de peticiones a CADOR");

			}
			catch(Exception e)
			{
				// On failure the text starts with this marker, and the results file's content is
				// still appended after it.
				texto = "Error en el proceso";
				_logger.Info("Excepcion al ejecutar el proceso .bat " + e.Message);

			}

			sendCADORProcess.Close();

			//Leemos el archivo .ADR
			StreamReader r = new StreamReader(pathZonaCom+nombreFileAdr);
			texto+=r.ReadToEnd();
			r.Close();

			return  texto;
		}


		/********************** propiedades cador **********************/
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:CadorManager/ActualizarPropiedades")]
		public bool ActualizarPropiedades(int numcomunidad, string ip_cador, int puerto_cador, string passwordcador, int dias_entrega, string hora_limite, int n_reintentos, int timer1, int timer2, int timer3, int timer4, int timer5, bool debug, string ultima_recepcion_concesiones, string clave_inet, string usuario_inet, string tfno_inet, string nombre_cuenta)
		{
			// Nothing is loaded first, so every stored property is replaced by the caller's
			// values; the result is whatever Update reports.
			CadorPropiedades cp = new CadorPropiedades();
			cp.SetNumcomunidad(numcomunidad);
			cp.SetIpCador(ip_cador);
			cp.SetPuertoCador(puerto_cador);
			cp.SetPasswordcador(passwordcador);
			cp.SetDiasEntrega(dias_entrega);
			cp.SetHoraLimite(hora_limite);
			cp.SetNReintentos(n_reintentos);
			cp.SetTimer1(timer1);
			cp.SetTimer2(timer2);
			cp.SetTimer3(timer3);
			cp.SetTimer4(timer4);
			cp.SetTimer5(timer5);
			cp.SetDebug(debug);

			IFormatProvider culture = new CultureInfo("es-ES", true);
			// Parsed as a day-first es-ES date, so text that cannot be parsed throws before
			// anything is saved.
			DateTime _ult_recepcion_conc = System.DateTime.Parse(ultima_recepcion_concesiones, culture, DateTimeStyles.NoCurrentDateDefault);

			cp.SetUltimaRecepcionConcesiones(_ult_recepcion_conc);

			cp.SetClaveInet(clave_inet);
			cp.SetUsuarioInet(usuario_inet);
			cp.SetTfnoInet(tfno_inet);
			cp.SetNombreCuenta(nombre_cuenta);
			
			return cp.Update();
		}

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:CadorManager/RecuperarPropiedades")]
		public object RecuperarPropiedades()
		{
			CadorPropiedades cp = new CadorPropiedades();
			// Load's result is ignored, so the object is returned even when loading failed.
			cp.Load();

			return cp;
		}

		/************ FUNCIONES PARA LA LISTA DE SUCESOS **********/
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:CadorManager/GetListaSuceso")]
		public object GetListaSuceso(string tipo, string peticion, string fecha, string fechaFin)
		{
			IFormatProvider culture = new CultureInfo("es-ES", true);
			ListaCadorSuceso _lcs = new ListaCadorSuceso();
			// cargamos los campos a mostrar 
			_lcs.SetSelect("numero, fecha, hora, tipo, peticion_a_cador, descripcion");
			_lcs.SetFrom("sucesos", "","");
			
			// Every filter appends "... AND " and the final "true" closes the chain: with no
			// filters the WHERE is just "true", and with tipo "X" and a start date it is "tipo =
			// 'X' AND fecha >= <db date> AND true".
			string where = "";
			if (tipo.Length > 0)
			{
				where += "tipo = '" + tipo.Replace("'", "''") + "' AND ";
			}
			if (peticion.Length > 0)
			{
				where += "peticion_a_cador = '" + peticion.Replace("'", "''") + "' AND ";
			}
			if (fecha.Length > 0)
			{
				DateTime _fecha;
				_fecha = System.DateTime.Parse(fecha, culture, DateTimeStyles.NoCurrentDateDefault);
				where  += "fecha >= " + Utilidades.DateTimeToDB(_fecha) + " AND ";
			}
			if (fechaFin.Length > 0)
			{
				DateTime _fechaFin;
				_fechaFin = System.DateTime.Parse(fechaFin, culture, DateTimeStyles.NoCurrentDateDefault);
				where += "fecha <= " + Utilidades.DateTimeToDB(_fechaFin) + " AND ";
			}
			where += "true";

			_lcs.SetWhere(where);

			if (_lcs.EjecutaSelect())
			{
				// 4. cargamos en un array de listas las sucesos obtenidos en la propiedad 
				
				CadorSuceso[] lineas = _lcs.LoadCadorSuceso();
				return lineas;
			}
			else
			{
				return _lcs.GetError();
			}
		}

		/************ FUNCIONES PARA LA LISTA DE PETICIONES **********/
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:CadorManager/GetListaPeticion")]
		public object GetListaPeticion(string fecha, string fechaFin, string tipoUso, string toma)
		{
			IFormatProvider culture = new CultureInfo("es-ES", true);
			ListaCador _lc = new ListaCador();
			
			string where = "";

			// This is false only when both strings are empty; otherwise the inner checks add
			// whichever bounds are present.
			if (!(fecha.Equals(fechaFin)) || fecha.Length > 0)
			{
				if (fecha.Length > 0)
				{
					DateTime _fecha;
					_fecha = System.DateTime.Parse(fecha, culture, DateTimeStyles.NoCurrentDateDefault);
					where  += "fecha_se_quiere >= " + Utilidades.DateTimeToDB(_fecha) + " AND ";
				}
				if (fechaFin.Length > 0)
				{
					DateTime _fechaFin;
					_fechaFin = System.DateTime.Parse(fechaFin, culture, DateTimeStyles.NoCurrentDateDefault);
					where += "fecha_se_quiere <= " + Utilidades.DateTimeToDB(_fechaFin) + " AND ";
				}
			}

			where += tipoUso + toma;
			where += " 1=1";

			_lc.SetWhere(where);

			// Unlike GetPeticionesToma, no ordering is set here.
			if (_lc.EjecutaSelect())
			{
				Cador[] lineas = _lc.LoadPeticionesToma();
				return lineas;
			}
			else
			{
				return _lc.GetError();
			}
		}
		#endregion Metodos Publicos

		#region Propiedades Privadas
		/// <summary>
		/// The logger is static and shared by all instances.
		/// </summary>
		private static readonly ILog _logger = LogManager.GetLogger("CadorManager");
		private System.Diagnostics.Process sendCADORProcess;
		private string pathServer;
		/// <summary>
		/// pathServer and pathZonaCom are recomputed at the start of both batch-file methods, so
		/// neither depends on the other having set them.
		/// </summary>
		private string pathZonaCom;
		/// <summary>
		/// Both batch-file methods build their paths from these two names, and the results file is
		/// written empty in one method and read back in the other.
		/// </summary>
		private string nombreFileBat = "ejecutar.bat";
		private string nombreFileAdr = "resultados.adr";
		#endregion Propiedades Privadas
	}// final de la clase
}
