using System;
using System.Collections;

namespace QUAVALIO
{
	/// <summary>
	/// Serialization goes through GetObjectData below, which writes named values. Several of those
	/// values are computed at that moment from the database and the reading list, not copied from
	/// fields.
	/// </summary>
	[Serializable()]
	public class ContadorToma : Contador, 
						System.Runtime.Serialization.ISerializable
	{
		//atributos comunes a todas
		private ArrayList ListaIncidencias=new ArrayList();
		private ArrayList ListaIncidenciasFallados=new ArrayList();
		/// <summary>
		/// Readings of this meter. LoadContadorToma fills it from the database and AddLectura
		/// appends to it; GetLectura and GetLecturaHoy search it front to back.
		/// </summary>
		private ArrayList ListaLecturas=new ArrayList();
		/// <summary>
		/// Positions in ListaLecturas whose save returned false in the latest SaveLecturas.
		/// Readings that already have an id are skipped there, so they never land here.
		/// </summary>
		private ArrayList ListaLecturasFallados=new ArrayList();

		//atributos propios
		private ArrayList ListaContadoresPtoHidrante=new ArrayList();
		/// <summary>
		/// Id of the secundario_linea row this meter hangs from. It stays null until set or loaded,
		/// and SaveContadorToma refuses to save while it is null.
		/// </summary>
		private int? A_IdToma;

		//atributos estaticos
		private static bool check_init=false;
		/// <summary>
		/// Stored in the virtual column on save and read back by LoadContadorToma;
		/// CleanContadorToma resets it to false.
		/// </summary>
		private bool A_Virtual;

		/// <summary>
		/// Only changes the in-memory value, which reaches the database on the next
		/// SaveContadorToma. It returns true for every input.
		/// </summary>
		public bool SetVirtual(bool p_Virtual)
		{
			A_Virtual=p_Virtual;
			return true;
		}

		public bool GetVirtual()
		{
			return A_Virtual;
		}

		//contructor por defecto
		public ContadorToma ()
		{
			// InitParameters only flips a static flag, so the flag is shared by every instance and
			// set by the first one built.
			InitParameters ();
		}

		protected ContadorToma(System.Runtime.Serialization.SerializationInfo info,
							   System.Runtime.Serialization.StreamingContext context)
		{
		}

		/// <summary>
		/// Besides copying fields, this runs a query for the line name, a query for the child
		/// hydrant-point meters, and two searches over the loaded readings. The stored values are
		/// therefore a snapshot taken at the moment of serialization.
		/// </summary>
		public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
					  System.Runtime.Serialization.StreamingContext context)
		{
			info.AddValue("Activo",A_Activo);
			info.AddValue("Virtual",A_Virtual);
			info.AddValue("FechaBaja",A_FechaBaja);
			info.AddValue("FechaInstalacion",A_FechaInstalacion);
			info.AddValue("Toma",A_IdToma);
			info.AddValue("NombreToma",GetNombreToma());
			//propios de la parte logica
			info.AddValue("Id",A_Id);

			info.AddValue("Incidencias", GetIncidencias());
			info.AddValue("IncidenciasFalladas",ListaIncidenciasFallados);
			info.AddValue("ContadoresHijos", GetContadoresPtoHidrantes());

			// Yesterday's reading or, failing that, the latest one before it. Example: called on
			// day D with readings on D-5 and D-3 only, GetLectura(D-1) returns the D-3 reading.
			LecturaToma auxLectura = GetLectura(DateTime.Now.AddDays(-1));
			if(auxLectura!=null)
			{
				info.AddValue("UltimaLectura", auxLectura.GetLecturaContador());
				// Keeps the first ten characters of the culture-formatted date, which is the date
				// part under a format such as dd/MM/yyyy.
				info.AddValue("FechaUltimaLectura", auxLectura.GetFecha().ToString().Substring(0,10));
			}
			else
			{
				// Both branches add the same keys, so a reader of the serialized data always finds
				// UltimaLectura and FechaUltimaLectura, empty when there is no reading.
				info.AddValue("UltimaLectura", "");
				info.AddValue("FechaUltimaLectura", "");
			}
			
			auxLectura = GetLecturaHoy();
			if(auxLectura!=null)
			{
				info.AddValue("LecturaHoy", auxLectura.GetLecturaContador());
			}
			else
			{
				info.AddValue("LecturaHoy", "");
			}


			// err is the inherited error holder, serialized with whatever codes earlier calls on
			// this object have gathered.
			info.AddValue("Error",err);
		}

		private ContadorPuntoHidrante[] GetContadoresPtoHidrantes()
		{
			ContadorPuntoHidrante[] aux;
			// Lists the active meters of hydrant points that belong to this meter's line and are
			// flagged as having a meter. The join is written in the where clause. When the select
			// fails, the caller gets an empty array.
			ListaContadorPuntoHidrante lista=new ListaContadorPuntoHidrante ();
			
			lista.SetFrom("contador_punto_hidrante, punto_hidrante", "","");
			lista.SetWhere("punto_hidrante.contador = true AND contador_punto_hidrante.activo = true AND punto_hidrante.id_secundario_toma = "+A_IdToma 
				+ " AND contador_punto_hidrante.id_punto_hidrante = punto_hidrante.id ");
			if(lista.EjecutaSelect()==true)
			{
				aux=lista.LoadContadorPuntoHidrante();
			}
			else
			{
				aux=new ContadorPuntoHidrante[0];
			}
			return aux;
				
		}

		private string GetNombreToma()
		{
			// database is one shared query object reused by every method here. Each query must set
			// its select, from and where parts before executing, or parts from the previous query
			// would carry over.
			database.SetSelect("nombre");
			database.SetFrom("secundario_linea", "", "");
			database.SetWhere("id = "+A_IdToma);
			Hashtable auxHT=Utilidades.LeerArray(database.EjecutaSelect());
			return auxHT["nombre"].ToString();
		}

		//interfaz de acceso a la capa logica
		public LecturaToma AddLectura()
		{
			// The reading takes the meter id now. For a meter not yet saved, that id is null;
			// SaveLecturas sets it again before storing the reading.
			LecturaToma auxLec= new LecturaToma();
			auxLec.SetContadorToma(A_Id);
			int ind=ListaLecturas.Add(auxLec);
			return auxLec;
		}

		public bool DeleteLectura(int? id)
		{
			for(int i=0; i<ListaLecturas.Count;i++)
			{
				LecturaToma auxLecturaToma = (LecturaToma) ListaLecturas[i];
				if (auxLecturaToma.GetId() == id)
				{
					// The reading is removed from storage first and then from the list. Only the
					// first reading with a matching id is removed.
					auxLecturaToma.DeleteLecturaToma();
					ListaLecturas.RemoveAt(i);
					return true;
				}
			}
			return false;
		}

		public LecturaToma[] GetLecturas()
		{
			// The array is new, but it holds the same reading objects as the list, so changes made
			// through it affect this meter.
			LecturaToma[] aux=new LecturaToma[ListaLecturas.Count];
			for(int i=0;i<ListaLecturas.Count;i++)
			{
				aux[i]=(LecturaToma) ListaLecturas[i];
			}
			return aux;
		}

		public LecturaToma GetLecturaHoy()
		{
			DateTime hoy=System.DateTime.Now;
			for(int i=0;i<ListaLecturas.Count;i++)
			{
				LecturaToma auxLecturaToma = (LecturaToma) ListaLecturas[i];
				// Compares against today at midnight, so only a reading whose stored date has no
				// time part matches.
				if (auxLecturaToma.GetFecha() == hoy.Date)
				{
					return auxLecturaToma;
				}
			}
			return null;
		}

		/// <summary>
		/// An exact day match returns at once. Otherwise it keeps the latest reading before the
		/// asked day. Example: with readings on days 3, 12 and 7, asking for day 10 skips 12, takes
		/// 3 and then replaces it with 7. Asking for day 2 returns null.
		/// </summary>
		public LecturaToma GetLectura(DateTime fecha)
		{
			LecturaToma[] aux=new LecturaToma[ListaLecturas.Count];
			int? posAux=null;
			DateTime? fechaPosAux=null;

			for(int i=0;i<ListaLecturas.Count;i++)
			{
				LecturaToma auxLectura=(LecturaToma) ListaLecturas[i];
				if (auxLectura.GetFecha().Value.Date==fecha.Date)  
				{
					return auxLectura;
				}
				else if(auxLectura.GetFecha().Value.Date< fecha.Date)
				{
					// The strict comparison keeps the first of several readings that share the
					// latest earlier day.
					if(fechaPosAux==null || (fechaPosAux!=null && fechaPosAux.Value.Date <auxLectura.GetFecha().Value.Date))
					{
						fechaPosAux=auxLectura.GetFecha();
						posAux=i;
					}
				}
			}

			if(posAux !=null)
				return (LecturaToma) ListaLecturas[posAux.Value];
			else
				return null;

		}

		public IncidenciaContadorToma AddIncidencia()
		{
			// The new incident carries no meter id yet; SaveIncidencias sets it on every incident
			// before saving.
			int ind=ListaIncidencias.Add(new IncidenciaContadorToma());
			return (IncidenciaContadorToma) ListaIncidencias[ind];
		}

		public bool DeleteIncidencia(int? id)
		{
			for(int i=0; i<ListaIncidencias.Count;i++)
			{
				IncidenciaContadorToma auxIncidencia = (IncidenciaContadorToma) ListaIncidencias[i];
				if (auxIncidencia.GetId() == id)
				{
					auxIncidencia.DeleteIncidenciaContadorToma();
					ListaIncidencias.RemoveAt(i);
					return true;
				}
			}
			return false;
		}

		public IncidenciaContadorToma[] GetIncidencias()
		{
			IncidenciaContadorToma[] aux=new IncidenciaContadorToma[ListaIncidencias.Count];
			for(int i=0;i<ListaIncidencias.Count;i++)
			{
				aux[i]=(IncidenciaContadorToma) ListaIncidencias[i];
			}
			return aux;
		}

		//propios de la parte logica
		public bool SetSecundarioToma(int? id_SecundarioToma)
		{
			// A null id is rejected with an error code, and the current value is kept.
			if (id_SecundarioToma != null)
			{
				A_IdToma= id_SecundarioToma;
				return true;
			}
			else
			{
				this.err.SetCodigo("ContadorToma-SetSecundarioToma-1"); //Secundario de toma INCORRECTO!!
				return false;
			}
		}

		public int? GetSecundarioToma()
		{
			if(A_IdToma !=null)
			{
				return A_IdToma;
			}
			else
			{
				this.err.SetCodigo("ContadorToma-GetSecundarioToma-1"); //Secundario de toma NO VALIDO!!
				return null;
			}
		}


		//metodos internos
		private void InitParameters()
		{
			if (check_init==false)
			{
				check_init=true;
			}

		}

		//metodos propios de la capa logica
		public bool LoadContadorToma(int? p_Id)
		{
			// Costs two queries: an existence check, then the full load. A missing or null id only
			// records an error code.
			if(ExisteContadorToma(p_Id))
			{
				return LoadContadorTomaByWhere("id = "+p_Id);
			}
			else
			{
				this.err.SetCodigo("ContadorToma-LoadContadorToma-1"); //no existe ContadorToma ERROR
				return false;
			}
		}

		public bool LoadContadorTomaActivo(int? p_IdToma)
		{
			// SaveContadorToma clears activo on every meter of the line before saving an active
			// one. This is what lets this condition point to a single row.
			if(ExisteContadorTomaByWhere("activo = true and id_toma = "+p_IdToma))
			{
				return LoadContadorTomaByWhere("activo = true and id_toma = "+p_IdToma);
			}
			else
			{
				this.err.SetCodigo("ContadorToma-LoadContadorTomaActivo-1"); //no existe ContadorToma ERROR
				return false;
			}
		}

		private bool LoadContadorTomaByWhere(string where)
		{
			database.SetSelect("activo, fecha_baja, fecha_instalacion, id, id_toma, virtual");
			database.SetFrom("contador_toma", "", "");
			database.SetWhere(where);
			// Returns true whatever the select gives back; database errors are only appended to
			// err.
			LoadContadorToma(Utilidades.LeerArray(database.EjecutaSelect()));
			this.err.AddListaErrores(database.GetError().GetLista());
			return true;
		}

		public bool LoadContadorToma(Hashtable datos)
		{
			// Clearing first keeps the incidents and readings of a previously loaded meter from
			// mixing with this one's.
			CleanContadorToma();
			A_Id=int.Parse(datos["id"].ToString());
			// An empty fecha_baja leaves the date null, as set by CleanContadorToma; the same
			// holds for id_toma below.
			if(datos["fecha_baja"].ToString().Length>0)
			{
				A_FechaBaja=(DateTime) datos["fecha_baja"];
			}
			A_FechaInstalacion=(DateTime) datos["fecha_instalacion"];
			A_Activo=(bool) datos["activo"];
			A_Virtual=(bool) datos["virtual"];
			if(datos["id_toma"].ToString().Length>0)
			{
				A_IdToma=int.Parse(datos["id_toma"].ToString());
			}



			ListaIncidenciaContadorToma listaIncidenciaContadorToma = new ListaIncidenciaContadorToma ();
			listaIncidenciaContadorToma.SetWhere("id_contador_toma = "+A_Id);
			listaIncidenciaContadorToma.EjecutaSelect();
			this.err.AddListaErrores(database.GetError().GetLista());
			IncidenciaContadorToma[] auxIncidenciaContadorToma = listaIncidenciaContadorToma.LoadIncidenciaContadorToma();
			if(auxIncidenciaContadorToma != null) //esto pasa esto si no hay ninguna incidencia
			{
				for(int i=0;i<auxIncidenciaContadorToma.Length;i++)
				{
					ListaIncidencias.Add(auxIncidenciaContadorToma[i]);
				}
			}

			ListaLecturaToma listaLecturaToma = new ListaLecturaToma ();
			listaLecturaToma.SetWhere("id_contador_toma = "+A_Id);
			listaLecturaToma.EjecutaSelect();
			this.err.AddListaErrores(database.GetError().GetLista());
			LecturaToma[] auxLecturaToma = listaLecturaToma.LoadLecturaToma();
			if(auxLecturaToma != null)
			{
				for(int i=0;i<auxLecturaToma.Length;i++)
				{
					ListaLecturas.Add(auxLecturaToma[i]);
				}
			}
			return true;
		}

		private bool ExisteContadorTomaByWhere(string where)
		{
			database.SetSelect("id");
			database.SetFrom("contador_toma", "", "");
			database.SetWhere(where);
			// True when the select returns any row.
			bool devolver=Utilidades.TieneElementos(database.EjecutaSelect());
			this.err.AddListaErrores(database.GetError().GetLista());
			return devolver;
		}

		private bool ExisteContadorToma(int? id)
		{
			if (id != null)
				return ExisteContadorTomaByWhere("id = '"+id+"'");
			else
				return false;
		}

		public void CleanContadorToma()
		{
			// Resets every field and list except ListaContadoresPtoHidrante, which nothing here
			// fills.
			A_Id=null;
			A_FechaBaja=null;
			A_FechaInstalacion=null;
			A_Activo=false;
			A_Virtual=false;
			A_IdToma=null;
			ListaIncidencias.Clear();
			ListaIncidenciasFallados.Clear();
			ListaLecturas.Clear();
			ListaLecturasFallados.Clear();
		}

		private bool SaveIncidencias()
		{
			ListaIncidenciasFallados.Clear();
			for(int i=0;i<ListaIncidencias.Count;i++)
			{
				IncidenciaContadorToma auxincidenciaContadorToma = (IncidenciaContadorToma) ListaIncidencias[i];
				// Every incident is relinked to the current id on each save. Incidents added
				// before the meter's first insert therefore get the new id.
				auxincidenciaContadorToma.SetContadorToma(A_Id);
				bool valor=auxincidenciaContadorToma.SaveIncidenciaContadorToma();
				if(!valor)
				{
					// The index of each failed item is recorded, not the item itself. This list is
					// cleared at the start of each save, so it only holds the failures of the
					// latest save.
					ListaIncidenciasFallados.Add(i);
				}
			}
			if(ListaIncidenciasFallados.Count>0)
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		private bool SaveLecturas()
		{
			ListaLecturasFallados.Clear();
			for(int i=0;i<ListaLecturas.Count;i++)
			{
				LecturaToma auxlecturaToma = (LecturaToma) ListaLecturas[i];
				// Only readings without an id are written. Readings already stored are never
				// updated here.
				if(auxlecturaToma.GetId()==null)
				{
					auxlecturaToma.SetContadorToma(A_Id);
					bool valor=auxlecturaToma.SaveLecturaToma();
					if(!valor)
					{
						ListaLecturasFallados.Add(i);
					}
				}
			}
			if(ListaLecturasFallados.Count>0)
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		public bool SaveContadorToma()
		{
			// Both the installation date and the line must be set; otherwise code -1 is recorded
			// and nothing is written.
			if(A_FechaInstalacion!=null && A_IdToma!=null)
			{
				if(A_Activo==true)
				{
					database.SetUpdate("contador_toma");
					database.SetModificaciones("activo = false");
					database.SetWhere("id_toma = "+A_IdToma);
					if( database.EjecutaUpdate()==-1)
					{
						this.err.AddListaErrores(database.GetError().GetLista());
						return false;
					}
				}

				if(A_Id==null)
				{
					database.SetInsert("contador_toma");
					database.SetInsertCampos("virtual, activo, fecha_baja, fecha_instalacion, id_toma");
					database.SetInsertValores(A_Virtual+","+A_Activo+","
											  +Utilidades.DateTimeToDB(A_FechaBaja)+","
											  +Utilidades.DateTimeToDB(A_FechaInstalacion)+","
											  +A_IdToma);
					// EjecutaInsert yields the new row id, or -1 on failure.
					A_Id=database.EjecutaInsert();
					if(A_Id==-1)
					{
						this.err.AddListaErrores(database.GetError().GetLista());
						// Restores null so a retry inserts again instead of updating a row with id
						// -1.
						A_Id=null;
						return false;
					}

					// The && stops early: if an incident fails, the readings are not saved. The
					// meter row itself stays written.
					if(!(SaveIncidencias()&& SaveLecturas()))
					{
						this.err.SetCodigo("ContadorToma-SaveContadorToma-2");
						return false;
					}
				}
				else
				{
					database.SetUpdate("contador_toma");
					database.SetModificaciones("virtual = "+A_Virtual+", activo = "+A_Activo+", fecha_baja = "
											  +Utilidades.DateTimeToDB(A_FechaBaja)+", fecha_instalacion = "
											  +Utilidades.DateTimeToDB(A_FechaInstalacion)+", id_toma = "+A_IdToma);
					database.SetWhere("id = "+A_Id);
					if( database.EjecutaUpdate()==-1)
					{
						this.err.AddListaErrores(database.GetError().GetLista());
						return false;
					}

					if(!(SaveIncidencias()&& SaveLecturas()))
					{
						this.err.SetCodigo("ContadorToma-SaveContadorToma-3");
						return false;
					}
				}
				return true;
			}
			else
			{
				this.err.SetCodigo("ContadorToma-SaveContadorToma-1");
				return false;
			}
		}

		public bool DeleteContadorToma()
		{
			// Requires both a loaded id and a matching row in the database.
			if(A_Id!=null && ExisteContadorToma(A_Id))
			{
				IncidenciaContadorToma[] aux = new IncidenciaContadorToma[ListaIncidencias.Count];
				for(int i=0;i<ListaIncidencias.Count;i++)
				{
					aux[i] = (IncidenciaContadorToma) ListaIncidencias[i];
					aux[i].DeleteIncidenciaContadorToma();
				}

				// Incidents are deleted first, then readings, then the meter row.
				LecturaToma[] aux2 = new LecturaToma[ListaLecturas.Count];
				for(int i=0;i<ListaLecturas.Count;i++)
				{
					aux2[i] = (LecturaToma) ListaLecturas[i];
					aux2[i].DeleteLecturaToma();
				}


				database.SetDelete("contador_toma");
				database.SetWhere("id = "+A_Id);
				if( database.EjecutaDelete()==-1)
				{
					this.err.AddListaErrores(database.GetError().GetLista());
					return false;
				}
				// The object is left empty. A later SaveContadorToma then fails with code -1 until
				// the date and line are set again.
				CleanContadorToma();
				return true;
			}
			else
			{
				this.err.SetCodigo("ContadorToma-DeleteContadorToma-1");
				return false;
			}
		}
	}
}
