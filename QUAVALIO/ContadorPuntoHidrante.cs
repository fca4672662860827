using System;
using System.Collections;

using log4net;
using log4net.Repository.Hierarchy;
using log4net.Config;
using log4net.Appender;
using log4net.Layout;
using log4net.Core;


namespace QUAVALIO
{
	/// <summary>
	/// Contador de un punto hidrante con sus lecturas e incidencias.
	/// </summary>
	[Serializable()]
	public partial class ContadorPuntoHidrante: Contador, System.Runtime.Serialization.ISerializable
	{
		private ArrayList ListaIncidencias=new ArrayList();
		private ArrayList ListaIncidenciasFallados=new ArrayList();
		private ArrayList ListaLecturas=new ArrayList();
		private ArrayList ListaLecturasFallados=new ArrayList();
		private int? A_IdPuntoHidrante=null;
		private static bool check_init;

		static private readonly ILog _logger = LogManager.GetLogger("ContadorPuntoHidrante");

		#region Metodos Publicos
		/// <summary>
		/// Añade una instancia de LecturaPuntoHidrante a la colección de instancias de LecturaPuntoHidrante
		/// </summary>
		/// <returns>La instancia de LecturaPuntoHidrante añadida</returns>
		public LecturaPuntoHidrante AddLectura() 
		{
			LecturaPuntoHidrante l = new LecturaPuntoHidrante();
			// The reading takes A_Id as it is now. If the meter has no id yet, SaveLecturas sets
			// it again before saving.
			l.SetContador(A_Id);

			int i = ListaLecturas.Add(l);
			
			return l;
		}//Fin AddLectura	
		
		/// <summary>
		/// Borra una instancia de LecturaPuntoHidrante de la colección de instancias de LecturaPuntoHidrante
		/// </summary>
		/// <param name="id">identificador de la instancia que se desea borrar</param>
		/// <returns>True si la ha borrado correctamente, de lo contrario devuelve false</returns>
		public bool DeleteLectura(int? id)
		{
			for(int i=0;i<ListaLecturas.Count;i++)
			{
				LecturaPuntoHidrante l = (LecturaPuntoHidrante)ListaLecturas[i];

				if(l.GetId() == id) 
				{
					// The reading is deleted from storage before it leaves the list. Only the
					// first match is removed. A null id matches readings whose GetId() is also
					// null.
					l.DeleteLecturaPuntoHidrante();
					ListaLecturas.RemoveAt(i);

					return true;
				}

			}//Fin For

			return false;
		}//Fin DeleteLectura

		public LecturaPuntoHidrante[] GetLecturas()
		{
			LecturaPuntoHidrante[] l;
			l = new LecturaPuntoHidrante[ListaLecturas.Count];

			for(int i=0;i<ListaLecturas.Count;i++)
			{
				l[i] = (LecturaPuntoHidrante)ListaLecturas[i];
			}

			return l;
		}//Fin GetLecturas

		public LecturaPuntoHidrante GetLecturaHoy()
		{
			DateTime now=DateTime.Now;

			for(int i=0;i<ListaLecturas.Count;i++)
			{
				LecturaPuntoHidrante l = (LecturaPuntoHidrante)ListaLecturas[i];

				// GetFecha() must equal midnight of today exactly. A reading stored with a time
				// part never matches.
				if(l.GetFecha() == now.Date)
				{
					return l;
				}
			}//Fin For
		
			return null;
		}//Fin GetLecturaHoy

		/// <summary>
		/// Obtiene la lectura mas proxima a la fecha que se le pasa como parametro pero sin que sea superior a ésta, 
		/// con consumo asignado y sin consumo asignado
		/// </summary>
		/// <param name="fecha">Fecha partida</param>
		/// <returns>Instancia de LecturaPuntoHidrante</returns>
		public LecturaPuntoHidrante GetLectura(DateTime fecha)
		{
			return GetLecturaAux(fecha,"");
		}//Fin GetLectura

		/// <summary>
		/// Obtiene la lectura con consumo asignado más proxima a la fecha que se le pasa como parametro 
		/// pero sin que sea superior a ésta
		/// </summary>
		/// <param name="fecha">Fecha partida</param>
		/// <returns>Instancia de LecturaPuntoHidrante</returns>
		public LecturaPuntoHidrante GetLecturaAsignada(DateTime fecha)
		{
			LecturaPuntoHidrante c = new LecturaPuntoHidrante();
			// Asks the database, not the loaded list. First it looks for a reading with an
			// assigned consumption whose date is not after fecha. Among those it takes the one
			// with the highest numero_lectura.
			string tablas="lectura_punto_hidrante INNER JOIN lecturas_punto_hidrante_consumo_total_lecturas ON lectura_punto_hidrante.id = lecturas_punto_hidrante_consumo_total_lecturas.id_lectura";
			// The date goes into the query as text from ToShortDateString, so the format follows
			// the current culture.
			string where="lectura_punto_hidrante.id_contador_punto_hidrante = "+A_Id+" AND lectura_punto_hidrante.fecha_lectura <= '"+fecha.ToShortDateString()+"'";

			string order="numero_lectura desc limit 1";

			if(c.LoadLecturaPuntoHidranteByWhere(tablas,where,order))
			{
			 return c;
			}
			else
			{
			 c= new LecturaPuntoHidrante();
				// Fallback when no assigned reading qualifies. This takes the lowest
				// numero_lectura among readings without an assigned consumption, which is the
				// opposite ordering of GetLecturaSinAsignar.
				tablas="lectura_punto_hidrante LEFT OUTER JOIN lecturas_punto_hidrante_consumo_total_lecturas ON lectura_punto_hidrante.id = lecturas_punto_hidrante_consumo_total_lecturas.id_lectura";
				where="lectura_punto_hidrante.id_contador_punto_hidrante = "+A_Id+" AND lectura_punto_hidrante.fecha_lectura <= '"+fecha.ToShortDateString()+"'";
				where+=" AND lecturas_punto_hidrante_consumo_total_lecturas.id is null";
				order="numero_lectura asc limit 1";
				if(c.LoadLecturaPuntoHidranteByWhere(tablas,where,order))
				{
					return c;
				}
				else return null;
			}
		}//Fin GetLecturaAsignada
		/// <summary>
		/// Obtiene la lectura con consumo sin asignar más proxima a la fecha que se le pasa como 
		/// parametro pero sin que sea superior a ésta
		/// </summary>
		/// <param name="fecha">Fecha partida</param>
		/// <returns>Instancia de LecturaPuntoHidrante</returns>
		public LecturaPuntoHidrante GetLecturaSinAsignar(DateTime fecha)
		{
			LecturaPuntoHidrante c = new LecturaPuntoHidrante();

			// Latest unassigned reading by numero_lectura whose date is not after fecha. The LEFT
			// OUTER JOIN with "id is null" keeps only readings that have no row in the consumption
			// table.
			string tablas="lectura_punto_hidrante LEFT OUTER JOIN lecturas_punto_hidrante_consumo_total_lecturas ON lectura_punto_hidrante.id = lecturas_punto_hidrante_consumo_total_lecturas.id_lectura";
			string where="lectura_punto_hidrante.id_contador_punto_hidrante = "+A_Id+" AND lectura_punto_hidrante.fecha_lectura <= '"+fecha.ToShortDateString()+"'";
			where+=" AND lecturas_punto_hidrante_consumo_total_lecturas.id is null";
			string order="numero_lectura desc limit 1";
			if(c.LoadLecturaPuntoHidranteByWhere(tablas,where,order))
			{
				return c;
			}
			else return null;
		}//Fin GetLecturaSinAsignar

		/// <summary>
		/// Picks a reading from the loaded list, never from the database. consumo_asignado "si"
		/// keeps readings with an assigned consumption, "no" keeps those without, and "" keeps all.
		/// Any other value matches nothing, so the result is null.
		/// </summary>
		private LecturaPuntoHidrante GetLecturaAux(DateTime fecha, string consumo_asignado)
		{
			int? indice=null;
			DateTime? f_a=null;
			_logger.Debug("En GetLecturasAux");
			for(int i=0;i<ListaLecturas.Count;i++)
			{
				LecturaPuntoHidrante c = (LecturaPuntoHidrante)ListaLecturas[i];
				_logger.Debug("En el bucle de GetLecturasAux "+c.GetFecha().Value.Date.ToShortDateString()+" -- "+c.GetLecturaContador().ToString());
				// A reading dated on the requested day wins at once. Otherwise the latest reading
				// dated before it is kept. On equal dates the first one in list order stays,
				// because the comparison is strict. Every reading's GetFecha() must have a value,
				// or .Value throws.
				if((consumo_asignado=="si" && c.GetConsumo().GetConsumo()!=null) || (consumo_asignado=="no" && c.GetConsumo().GetConsumo()==null) || consumo_asignado=="")
						{
							_logger.Debug("Entro dentro del if comparacion");
							if(c.GetFecha().Value.Date==fecha.Date)
							{
								_logger.Debug("Devuelvo Lectura");
								return c;
							}
							if(c.GetFecha().Value.Date<fecha.Date)
							{
								//obtengo la lectura con consumo mas cercana a la fecha pero menor 
								if(f_a==null)
								{
										f_a=c.GetFecha();
										indice=i;
										_logger.Debug("ultima fecha null Fecha menor de momento se asigna buena "+indice.ToString());
								}
								else
								{
									if(f_a.Value.Date<c.GetFecha().Value.Date)
									{
											f_a=c.GetFecha();
											indice=i;
											_logger.Debug("Fecha menor de momento se asigna buena "+indice.ToString());
									}
								}
							}
						}
						else
						{
							// Runs only when the last reading in the list fails the "si" filter.
							// If no candidate has been found by then, the first reading in the
							// list is returned when its date is not after the requested day, even
							// though it may have no assigned consumption. Otherwise null is
							// returned.
							if(consumo_asignado=="si" && i==ListaLecturas.Count-1)
							{
								LecturaPuntoHidrante laux= (LecturaPuntoHidrante) ListaLecturas[0];
								if (laux.GetFecha().Value.Date <=fecha.Date  && indice==null)
								{
									return laux;
								}
								else if(indice==null) return null;
							}
						}
			}

			if(indice!=null) 
				{
					_logger.Debug("Hay Lectura mirando el indice se devuelve lectura");
					return (LecturaPuntoHidrante) ListaLecturas[indice.Value];
				}
				else 
				{
					_logger.Debug("No hay Lectura Devuelvo Null");
					return null;
				}
		}//Fin GetLecturaAux

		/// <summary>
		/// Obtiene la lectura más proxima a la fecha que se le pasa como 
		/// parametro pero sin que sea superior a ésta
		/// </summary>
		/// <param name="fecha">Fecha partida</param>
		/// <returns>Instancia de LecturaPuntoHidrante</returns>
		private LecturaPuntoHidrante GetLecturaAux(DateTime fecha, bool sin_consumo_asignado)
		{
			int? indice=null;
			DateTime? f_a=null;

			for(int i=0;i<ListaLecturas.Count;i++)
			{
				LecturaPuntoHidrante c = (LecturaPuntoHidrante)ListaLecturas[i];
				// A reading is skipped only when it has a consumption and sin_consumo_asignado is
				// true. When the flag is false, every reading is considered.
				if(!((c.GetConsumo().GetConsumo()!=null) && sin_consumo_asignado))
						{
							if(((DateTime)c.GetFecha()).Date==fecha.Date)
							{
								return c;
							}
							if(c.GetFecha().Value.Date<fecha.Date)
							{
								//obtengo la lectura con consumo mas cercana a la fecha pero menor 
								if(f_a==null)
								{
									f_a=c.GetFecha();
									indice=i;
								}
								else
								{
									if(f_a.Value.Date<((DateTime)c.GetFecha()).Date)
									{
										f_a=c.GetFecha();
										indice=i;
									}
								}
							}
						}
			
			}

			if(indice!=null) return (LecturaPuntoHidrante) ListaLecturas[indice.Value];
				else return null;
		}//Fin GetLecturaAux


		/// <summary>
		/// "Last" means last in list order, which is the order LoadContadorPuntoHidrante added them
		/// in. It is not sorted by date or numero_lectura here.
		/// </summary>
		private LecturaPuntoHidrante GetUltimaLectura()
		{
			if(ListaLecturas.Count>0)
				return (LecturaPuntoHidrante) ListaLecturas[ListaLecturas.Count-1];
			else
				return null;
		}//Fin GetUltimaLectura

		/// <summary>
		/// Needs at least two readings. With one reading or none it returns null.
		/// </summary>
		private LecturaPuntoHidrante GetPenultimaLectura()
		{
			if(ListaLecturas.Count>1)
				return (LecturaPuntoHidrante) ListaLecturas[ListaLecturas.Count-2];
			else
				return null;
		}//Fin GetPenultimaLectura

		#region IncidenciasContadorPuntoHidrante
		public IncidenciaContadorPuntoHidrante AddIncidencia()
		{
			int result = ListaIncidencias.Add(new IncidenciaContadorPuntoHidrante());
			
			return (IncidenciaContadorPuntoHidrante) ListaIncidencias[result];
		}

		public bool DeleteIncidencia(int? id)
		{
			for(int i=0;i<ListaIncidencias.Count;i++)
			{
				IncidenciaContadorPuntoHidrante incidencia_contador_punto_hidrante=(IncidenciaContadorPuntoHidrante) ListaIncidencias[i];

				if(incidencia_contador_punto_hidrante.GetId()==id) 
				{
					incidencia_contador_punto_hidrante.DeleteIncidenciaContadorPuntoHidrante();
					ListaIncidencias.RemoveAt(i);
					return true;
				}

			}

			return false;
		}

		public IncidenciaContadorPuntoHidrante[] GetIncidencias()
		{
			IncidenciaContadorPuntoHidrante[] incidencias_contador_punto_hidrante;
			incidencias_contador_punto_hidrante=new IncidenciaContadorPuntoHidrante[ListaIncidencias.Count];

			for(int i=0;i<ListaIncidencias.Count;i++)
			{
				incidencias_contador_punto_hidrante[i]=(IncidenciaContadorPuntoHidrante) ListaIncidencias[i];
			}

			return incidencias_contador_punto_hidrante;
		}
		#endregion IncidenciasContadorPuntoHidrante
		#endregion Metodos Publicos

		#region Metodos Privados
		private void InitParameters()
		{
			// The flag is static, so it is set once per process and shared by every instance.
			if (!check_init)
			{
				check_init = true;
			}
		}//Fin InitParameters
		#endregion Metodos Privados

		public ContadorPuntoHidrante ()
		{
			InitParameters();
		}//Fin ContadorPuntoHidrante

		#region Métodos de Serializable
		/// <summary>
		/// Restores no fields. An instance built through this constructor has no id, dates or
		/// readings.
		/// </summary>
		protected ContadorPuntoHidrante(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
		}//Fin Constructor
		public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			//Guardo todas las variable para enviar a cliente
			info.AddValue("Id", A_Id);
			info.AddValue("Activo", A_Activo);
			info.AddValue("FechaBaja", A_FechaBaja);
			info.AddValue("FechaInstalacion", A_FechaInstalacion);

			//Voy a guardar tambien la informacion que referencía a otros objetos, por lo tanto
			//los obtengo y los almaceno aqui
			info.AddValue("PuntoHidrante", A_IdPuntoHidrante);
			// Each serialization runs two database queries through the shared database object. A
			// missing row gives an empty name.
			info.AddValue("NombrePuntoHidrante", GetNombrePuntoHidrante());
			info.AddValue("NombreLinea", GetNombreLinea());

			//Guardo tambien una cadena que facilita a la web la visualizacion del datos sobre el contador
			info.AddValue("Desplegable",A_FechaInstalacion.Value.ToShortDateString() + (A_Activo || A_FechaBaja==null?"":" - " + A_FechaBaja.Value.ToShortDateString()));
			
			//Informacion de la ultima lectura
            LecturaPuntoHidrante ultima_lectura = GetUltimaLectura();
			LecturaPuntoHidrante penultima_lectura = GetPenultimaLectura();

			if(ultima_lectura != null)
			{
				info.AddValue("UltimaLectura", ultima_lectura.GetLecturaContador());
				info.AddValue("FechaUltimaLectura", ultima_lectura.GetFecha());
				info.AddValue("NumeroLectura", ultima_lectura.GetNumeroLectura());
			}
			else
			{
				// Without readings, these keys hold empty strings instead of the reading types. A
				// consumer must accept either type under the same key.
				info.AddValue("UltimaLectura", "");
				info.AddValue("FechaUltimaLectura", "");
				info.AddValue("NumeroLectura", "");
			}
			
			//Informacion de la penultima lectura
			if(penultima_lectura!=null)
			{
				info.AddValue("LecturaAnterior", penultima_lectura.GetLecturaContador());
				info.AddValue("FechaPenultimaLectura", penultima_lectura.GetFecha());
			}else
			{
				info.AddValue("LecturaAnterior", "");
				info.AddValue("FechaPenultimaLectura", "");
			}
			
			//Compruebo si hay una lectura para hoy
			LecturaPuntoHidrante lectura_hoy=GetLecturaHoy();
			
			if(lectura_hoy!=null)
			{
				info.AddValue("LecturaHoy", lectura_hoy.GetLecturaContador());
			}else
			{
				info.AddValue("LecturaHoy","");
			}

			//El error
			info.AddValue("Error", err);
		}//Fin GetObjectData	

		private string GetNombrePuntoHidrante()
		{
			//Obtenemos el nombre del punto hidrante
			database.SetSelect("nombre");
			database.SetFrom("punto_hidrante","","");
			database.SetWhere("id = " + A_IdPuntoHidrante);
			ArrayList filas = database.EjecutaSelect();
			// A meter without a hydrant, or whose hydrant is gone, finds no row: no hydrant name.
			return filas.Count > 0 ? Utilidades.LeerArray(filas)["nombre"].ToString() : "";

		}
		private string GetNombreLinea()
		{
			//Obtenemos el nombre de la linea hidraulica del contador
			database.SetSelect("linea_hidraulica.nombre as nombre");
			database.SetFrom("contador_punto_hidrante, punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica, unidad_gestion","","");
			// Walks meter → hydrant → secundario_toma → secundario_linea → linea_hidraulica.
			// unidad_gestion is listed in FROM without a join condition, so each row repeats once
			// per unidad_gestion row.
			string where="punto_hidrante.contador = true ";
			where+=" AND contador_punto_hidrante.id_punto_hidrante = punto_hidrante.id AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea";
			where+=" AND secundario_toma.id_secundario_linea = secundario_linea.id AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id";
			where+=" AND contador_punto_hidrante.id = " + A_Id ;
			database.SetWhere(where);
			ArrayList filas = database.EjecutaSelect();
			// A hydrant without a real meter (contador = false) finds no row: no line name.
			return filas.Count > 0 ? Utilidades.LeerArray(filas)["nombre"].ToString() : "";

		}
		#endregion Métodos de Serializable

		#region Métodos para operar con la BD
		public bool LoadContadorPuntoHidrante(int? p_Id)
		{
			if(ExisteContadorPuntoHidrante(p_Id))
			{
				return LoadContadorPuntoHidranteByWhere("id = "+p_Id);
			}else
			{
				err.SetCodigo("ContadorPuntoHidrante-LoadContadorPuntoHidrante-1");
				return false;
			}
		}//Fin LoadContadorPuntoHidrante

		public bool LoadContadorPuntoHidranteActivo(int? p_Id)
		{
			// Same condition in both queries. With several active meters on one hydrant, which row
			// loads depends on LeerArray.
			if(ExisteContadorPuntoHidranteByWhere("activo = true and id_punto_hidrante = " + p_Id))
			{
				return LoadContadorPuntoHidranteByWhere("activo = true and id_punto_hidrante = " + p_Id);
			}
			else
			{
				err.SetCodigo("ContadorPuntoHidrante-LoadContadorPuntoHidranteActivo-1");
				return false;
			}
		}//Fin LoadContadorPuntoHidranteActivo

		private bool LoadContadorPuntoHidranteByWhere(string where)
		{
			database.SetSelect("activo, fecha_baja, fecha_instalacion, id, id_punto_hidrante");
			database.SetFrom("contador_punto_hidrante","","");
			database.SetWhere(where);
			
			// Always returns true once the select has run. The caller relies on the prior
			// existence check to know that a row was found.
			LoadContadorPuntoHidrante(Utilidades.LeerArray(database.EjecutaSelect()));
			
			err.AddListaErrores(database.GetError().GetLista());
			
			return true;
		}//Fin LoadContadorPuntoHidranteByWhere

		/// <summary>
		/// Clears the previous state first, so reloading does not stack readings and incidents on
		/// top of the old ones.
		/// </summary>
		public bool LoadContadorPuntoHidrante(Hashtable datos)
		{
			//Borro la posible informacion que el objeto tenia cargado para despues cargar la que me llega por parametro
			CleanContadorPuntoHidrante();

			A_Id= int.Parse(datos["id"].ToString());

			//Si la fecha baja esta a null no le pongo fecha, así la web lo reconoce como un contador activo (no tiene fecha de baja)!
			if(datos["fecha_baja"].ToString().Length>0)
			{
				A_FechaBaja=(DateTime) datos["fecha_baja"];
			}
			
			A_FechaInstalacion=(DateTime) datos["fecha_instalacion"];
			A_Activo=(bool) datos["activo"];

			//Punto hidrante del Contador
			if(datos["id_punto_hidrante"].ToString().Length>0)
			{
				A_IdPuntoHidrante= int.Parse(datos["id_punto_hidrante"].ToString());
			}

			//Cargo las incidencias asociadas al ContadorPuntoHidrante
			ListaIncidenciaContadorPuntoHidrante lpc = new ListaIncidenciaContadorPuntoHidrante();
			lpc.SetWhere("id_contador_punto_hidrante = "+A_Id);
			lpc.EjecutaSelect();
			// Errors are taken from the shared database object, not from lpc or lc.
			err.AddListaErrores(database.GetError().GetLista());
			
			IncidenciaContadorPuntoHidrante[] incidencias_contador_punto_hidrante;
			incidencias_contador_punto_hidrante=lpc.LoadIncidenciaContadorPuntoHidrante();

			if(incidencias_contador_punto_hidrante!=null)
			{
				for(int i=0;i<incidencias_contador_punto_hidrante.Length;i++)
				{	//Carga en la clase donde se lanza el metodo la lista de incidencias
					ListaIncidencias.Add(incidencias_contador_punto_hidrante[i]);
				}
			}

			//Cargo las Lecturas asociadas al ContadorPuntoHidrante
			ListaLecturaPuntoHidrante lc = new ListaLecturaPuntoHidrante();
			lc.SetWhere("id_contador_punto_hidrante = "+A_Id);
			lc.EjecutaSelect();
			err.AddListaErrores(database.GetError().GetLista());
			
			LecturaPuntoHidrante[] lecturas_punto_hidrante;
			lecturas_punto_hidrante=lc.LoadLecturaPuntoHidrante();

			if(lecturas_punto_hidrante!=null)
			{
				for(int i=0;i<lecturas_punto_hidrante.Length;i++)
				{//Carga en la clase donde se lanza el metodo la lista de lecturas
					ListaLecturas.Add(lecturas_punto_hidrante[i]);
				}
			}

			return true;
		}//Fin LoadContadorPuntoHidrante

		private bool ExisteContadorPuntoHidranteByWhere(string where)
		{
			database.SetSelect("id");
			database.SetFrom("contador_punto_hidrante","","");
			database.SetWhere(where);
			bool r = Utilidades.TieneElementos(database.EjecutaSelect());
			err.AddListaErrores(database.GetError().GetLista());

			return r;
		}//Fin ExisteContadorPuntoHidranteByWhere

		private bool ExisteContadorPuntoHidrante(int? id)
		{
			if(id!=null)
			{
				// The id is quoted here as text but unquoted in the load query. Both rely on the
				// database comparing it with the numeric column.
				return ExisteContadorPuntoHidranteByWhere("id = '"+id+"'");
			}
			return false;
		}//Fin ExisteContadorPuntoHidrante

			private bool SaveIncidencias()
		{
			ListaIncidenciasFallados.Clear();
			for(int i=0;i<ListaIncidencias.Count;i++)
			{
				IncidenciaContadorPuntoHidrante incidencia_contador_punto_hidrante=(IncidenciaContadorPuntoHidrante) ListaIncidencias[i];
				// The owning id is set again at save time, because incidents created by
				// AddIncidencia carry no meter id until then.
				incidencia_contador_punto_hidrante.SetContadorPuntoHidrante(A_Id);
				
				bool result=incidencia_contador_punto_hidrante.SaveIncidenciaContadorPuntoHidrante();

				//Mantener los indices de las incidencias falladas
				if(!result)
				{
					// Stores list indices, not ids. The failure lists are cleared at the start of
					// each save, so they only hold the failures of the latest save.
					ListaIncidenciasFallados.Add(i);
				}
			}
			
			if(ListaIncidenciasFallados.Count>0)
			{
				return false;
			}
			
			return true;
		}//Fin SaveIncidencias

		private bool SaveLecturas()
		{
			ListaLecturasFallados.Clear();
			for(int i=0;i<ListaLecturas.Count;i++)
			{
				LecturaPuntoHidrante l=(LecturaPuntoHidrante) ListaLecturas[i];
				l.SetContador(A_Id);
				
				bool result=l.SaveLecturaPuntoHidrante();
				
				//Mantener los indices de las lecturas falladas
				if(!result)
				{
					ListaLecturasFallados.Add(i);
				}
			}
			
			if(ListaLecturasFallados.Count>0)
			{
				return false;
			}
			return true;
		}//Fin SaveLecturas
				
		public bool DeleteContadorPuntoHidrante()
		{
			//Debo borrar las lecturas asociadas a un contador
			//de punto hidrante
			_logger.Info("DeleteContadorPuntoHidrante");

			if(A_Id!=null && ExisteContadorPuntoHidrante(A_Id))
			{
				_logger.Debug("Existe el contador");
				_logger.Debug("Borrar lecturas asociadas al contador");
				//Borrar lecturas
				LecturaPuntoHidrante[] l;
				// Readings are deleted first and the meter row last. A failure while deleting the
				// meter still leaves the readings gone. Incidents are not deleted here.
				l=new LecturaPuntoHidrante[ListaLecturas.Count];
				
				for(int i=0;i<ListaLecturas.Count;i++)
				{
					l[i]=(LecturaPuntoHidrante) ListaLecturas[i];
					l[i].DeleteLecturaPuntoHidrante();
				}
				_logger.Debug("Borrar Contador");
		
				//Por ultimo borro el contador
				database.SetDelete("contador_punto_hidrante");
				database.SetWhere("id = "+ A_Id);
				
				if(database.EjecutaDelete()==-1)
				{
					err.AddListaErrores(database.GetError().GetLista());
					_logger.Debug("Error al borrar contador");
					return false;
				}
				else
				{
					// After a successful delete the object is reset, so A_Id no longer points at
					// the removed row.
					CleanContadorPuntoHidrante();
					_logger.Debug("Borrado correctamente");
					return true;
				}

			}
			else
			{
				// Reached when A_Id is null or no row with that id exists.
				_logger.Debug("ContadorPuntoHidrante-DeleteContadorPuntoHidrante-1");
				err.SetCodigo("ContadorPuntoHidrante-DeleteContadorPuntoHidrante-1");
				return false;
			}

		}//Fin DeleteContadorPuntoHidrante

		/// <summary>
		/// Inserta o actualiza el contador y guarda sus incidencias y lecturas: las de un contador ya
		/// grabado antes de cambiar su fila (una lectura solo se graba con el contador activo, asi que
		/// dar de baja un contador no rechaza sus lecturas), las de uno nuevo despues de insertarlo.
		/// Un contador activo deja inactivos a los demas del mismo punto hidrante, como ContadorToma.
		/// </summary>
		public bool SaveContadorPuntoHidrante()
		{
			if(A_FechaInstalacion!=null && A_IdPuntoHidrante!=null)
			{
				if(A_Id!=null && !(SaveIncidencias() && SaveLecturas()))
				{
					err.SetCodigo("ContadorPuntoHidrante-SaveContadorPuntoHidrante-3");
					return false;
				}
				if(A_Activo==true)
				{
					database.SetUpdate("contador_punto_hidrante");
					database.SetModificaciones("activo = false, fecha_baja = coalesce(fecha_baja, "+Utilidades.DateTimeToDB(A_FechaInstalacion)+")");
					database.SetWhere("id_punto_hidrante = "+A_IdPuntoHidrante);
					if(database.EjecutaUpdate()==-1)
					{
						err.AddListaErrores(database.GetError().GetLista());
						return false;
					}
				}

				if(A_Id==null)
				{
					database.SetInsert("contador_punto_hidrante");
					database.SetInsertCampos("activo, fecha_baja, fecha_instalacion, id_punto_hidrante");
					database.SetInsertValores(A_Activo+","
											  +Utilidades.DateTimeToDB(A_FechaBaja)+","
											  +Utilidades.DateTimeToDB(A_FechaInstalacion)+","
											  +A_IdPuntoHidrante);
					A_Id=database.EjecutaInsert();
					if(A_Id==-1)
					{
						err.AddListaErrores(database.GetError().GetLista());
						A_Id=null;
						return false;
					}

					if(!(SaveIncidencias() && SaveLecturas()))
					{
						err.SetCodigo("ContadorPuntoHidrante-SaveContadorPuntoHidrante-2");
						return false;
					}
				}
				else
				{
					database.SetUpdate("contador_punto_hidrante");
					database.SetModificaciones("activo = "+A_Activo+", fecha_baja = "
											  +Utilidades.DateTimeToDB(A_FechaBaja)+", fecha_instalacion = "
											  +Utilidades.DateTimeToDB(A_FechaInstalacion)+", id_punto_hidrante = "+A_IdPuntoHidrante);
					database.SetWhere("id = "+A_Id);
					if(database.EjecutaUpdate()==-1)
					{
						err.AddListaErrores(database.GetError().GetLista());
						return false;
					}
				}
				return true;
			}
			else
			{
				err.SetCodigo("ContadorPuntoHidrante-SaveContadorPuntoHidrante-1");
				return false;
			}
		}//Fin SaveContadorPuntoHidrante

		public void CleanContadorPuntoHidrante()
		{
			A_Id=null;
			A_FechaBaja=null;
			A_FechaInstalacion=null;
			A_Activo=false;
			A_IdPuntoHidrante=null;
			ListaIncidencias.Clear();
			ListaIncidenciasFallados.Clear();
			ListaLecturas.Clear();
			ListaLecturasFallados.Clear();
		}//Fin CleanContadorPuntoHidrante
		#endregion Métodos para operar con la BD

		#region Getters y Setters
		/// <summary>
		/// A null argument leaves the current value untouched and records an error code instead.
		/// </summary>
		public bool SetPuntoHidrante(int? id_PuntoHidrante)
		{
			if(id_PuntoHidrante!=null)
			{
				A_IdPuntoHidrante=id_PuntoHidrante;				
				return true;
			}
	
			err.SetCodigo("ContadorPuntoHidrante-SetPuntoHidrante-1");
			return false;
		}//Fin SetPuntoHidrante

		public int? GetPuntoHidrante()
		{
			// Returning null also records an error code in err, so callers can tell why.
			if(A_IdPuntoHidrante!=null) 
			{
				return A_IdPuntoHidrante;
			}
			else 
			{
				err.SetCodigo("ContadorPuntoHidrante-GetPuntoHidrante-1");
				return null;
			}
		}//Fin GetPuntoHidrante
		#endregion Getters y Setters
	}//Fin ContadorPuntoHidrante
}//Fin QUAVALIO
