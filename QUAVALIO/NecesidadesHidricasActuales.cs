/*
 * Reads, writes and deletes one row of table nec_hidricas_actuales on top of the fields kept by
 * NecesidadesHidricasGenerales, adding a linked UsoCultivo object and an optional transaction
 * number. Loading clears the object, checks that the id exists, queries it and copies exactly one
 * row into fields. Saving updates when an id is set and found, and inserts when the id is null.
 * Selects run inside the transaction held in A_numTransaccion when one is set, otherwise directly.
 * Failures are reported as a false return plus an error code on err.
 */
using System;
using System.Collections;
using System.Security.Permissions;
using System.Runtime.Serialization;

namespace QUAVALIO
{
	 /// <summary>
	 /// Table :nec_hidricas_actuales
	 /// Object :NecesidadesHidricasActuales
	 /// </summary>
	 [Serializable]
	public class NecesidadesHidricasActuales : NecesidadesHidricasGenerales, ISerializable
	{
		
		/// <summary>
		/// SeleccionarFila accepts a query result only when it has exactly this many rows.
		/// </summary>
		private const int filas_seleccionadas = 1;
		
		/// <summary>
		/// Both constructors create this object, and cleaning empties its contents rather than
		/// replacing it.
		/// </summary>
		private UsoCultivo A_obj_usoCultivo = null;
		/// <summary>
		/// When non-null, ConsultaBD routes selects through this transaction; Actualizar overwrites
		/// it with the transaction it opens.
		/// </summary>
		private int ? A_numTransaccion = null;
		
		///Constructor
		 public NecesidadesHidricasActuales() : base()
		{
			UsoCultivo aux_UsoCultivo = new UsoCultivo();
			A_obj_usoCultivo = aux_UsoCultivo;
		}
		
		#region LoadNecesidadesHidricasActuales
		
		//Carga con valor de id
		public bool LoadNecesidadesHidricasActuales(int ? id)
		{
			// Cleared first so that a failed load leaves no values from a previously loaded
			// record.
			CleanNecesidadesHidricasActuales();
			if (id != null)
			{
				// Existe runs the select once and ConsultaBD runs it again, so the row is queried
				// twice.
				if (Existe(id))
				{
					ArrayList lista_query = ConsultaBD(id);
					if (SeleccionarFila(lista_query))
						return true;
					else
					{
						// Error suffixes are -1 when the row count is not one or reading failed,
						// -2 when the id is not found, and -3 for a null id.
						err.SetCodigo("NecesidadesHidricasActuales-LoadNecesidadesHidricasActuales-int?-1");
						return false;
					}
				}
				else
				{
					err.SetCodigo("NecesidadesHidricasActuales-LoadNecesidadesHidricasActuales-int?-2");
					return false;
				}
			}
			else
			{
				err.SetCodigo("NecesidadesHidricasActuales-LoadNecesidadesHidricasActuales-int?-3");
				return false;
			}
		}
		
		//Carga con hash
		public bool LoadNecesidadesHidricasActuales(Hashtable hash_valores)
		{
			CleanNecesidadesHidricasActuales();
			// Nothing here catches exceptions from EscribirAtributos, so a missing key or
			// unparsable value reaches the caller instead of giving false.
			if (EscribirAtributos(hash_valores))
				return true;
			else
			{
				err.SetCodigo("NecesidadesHidricasActuales-LoadNecesidadesHidricasActuales-Hashtable-1");
				return false;
			}
		}
		
		private bool SeleccionarFila(ArrayList lista_query)
		{
			try
			{
				// Zero rows and several rows both give false, and the catch turns any exception
				// from reading or parsing into false as well.
				if (lista_query.Count==filas_seleccionadas)
				{
					//Se escribe en atributos
					Hashtable hash_valores = Utilidades.LeerArray(lista_query);
					if (EscribirAtributos(hash_valores))
						return true;
					else 
						return false;
				}
				else
					return false;
			}
			catch
			{
				return false;
			}
		}
		
		private bool EscribirAtributos(Hashtable hash_valores)
		{
			int ? aux = null;
			
			// The id is parsed unconditionally; every other column is assigned only when its text
			// is non-empty, so an empty value leaves the field as it was after cleaning.
			A_id = Int32.Parse(hash_valores["id"].ToString());
			if (hash_valores["etc"].ToString().Length>0)
				 A_Etc = Double.Parse(hash_valores["etc"].ToString());
			
			if (hash_valores["nh"].ToString().Length>0)
				 A_nh = Int32.Parse(hash_valores["nh"].ToString());
			
			if (hash_valores["dia_juliano"].ToString().Length>0)
				 A_dia_juliano = Int32.Parse(hash_valores["dia_juliano"].ToString());
			
			if (hash_valores["precipitacion"].ToString().Length>0)
				 A_precipitacion = Int32.Parse(hash_valores["precipitacion"].ToString());
			
			// The crop-use link is kept by loading the whole UsoCultivo record for that id, not
			// just by storing the number.
			if (hash_valores["id_uso_cultivo"].ToString().Length>0)
			{
				aux = Int32.Parse(hash_valores["id_uso_cultivo"].ToString());
				 A_obj_usoCultivo.LoadUsoCultivo(aux);
				}
			
			return true;
		}
		#endregion LoadNecesidadesHidricasActuales
		
		#region Campos extendidos
		public UsoCultivo GetUsoCultivo()
		{
			// A cleared or never-loaded crop use has no id, so the caller gets null and an error
			// code instead of the empty object.
			if (A_obj_usoCultivo.GetId()!=null)
				return A_obj_usoCultivo;
			else
			{
				err.SetCodigo("UsoCultivo-GetUsoCultivo-1");
				return null;
			}
		}
		
		public int ? GetNumTransaccion()
		{
			return A_numTransaccion;
		}
		
		#endregion Campos extendidos
		
		#region SaveNecesidadesHidricasActuales
		public bool SaveNecesidadesHidricasActuales()
		{
			int? aux_id = null; 
			
			// A_obj_usoCultivo is set in both constructors, so this check does not require a
			// loaded crop use; an unloaded one passes a null id to ComprobarClaveAjena.
			if ( A_Etc!=null && A_nh!=null && A_dia_juliano!=null && A_precipitacion!=null && A_obj_usoCultivo!=null)
			{
				// A non-null id must match an existing row, otherwise error -2; a null id means a
				// new row is inserted.
				if (A_id!=null)
				{
					if (Existe(A_id))
					{
						aux_id = A_id;
						if (Actualizar())
							return true;
						else
						{
							err.SetCodigo("NecesidadesHidricasActuales-SaveNecesidadesHidricasActuales-1");
							return false;
						}
					}
					else
					{
						err.SetCodigo("NecesidadesHidricasActuales-SaveNecesidadesHidricasActuales-2");
						return false;
					}
				}
				else
				{
					if (Insertar())
						return true;					
					else
					{
						err.SetCodigo("NecesidadesHidricasActuales-SaveNecesidadesHidricasActuales-3");
						return false;
					}
				}
			}
			else
			{
				err.SetCodigo("NecesidadesHidricasActuales-SaveNecesidadesHidricasActuales-4");
				return false;
			}
		}
		
		private bool Actualizar()
		{
			int? aux_id_UsoCultivo = A_obj_usoCultivo.GetId(); 
			
			// The update statement is built in steps (table, assignments, condition) before it is
			// added to a transaction.
			database.SetUpdate("nec_hidricas_actuales");
								  
			String modificaciones = "etc = " + database.DoubleToNumeric(A_Etc) 			+ ", nh = " + database.DoubleToNumeric(A_nh) 			+ ", precipitacion = " + database.DoubleToNumeric(A_precipitacion) 			+ ", id_uso_cultivo = " + Utilidades.ComprobarClaveAjena(aux_id_UsoCultivo) 			+ ", dia_juliano = " + database.DoubleToNumeric(A_dia_juliano);

			database.SetModificaciones(modificaciones);
			database.SetWhere("id = " + A_id);
			// Each update opens a new transaction and stores its number, replacing any number set
			// before; the caller then passes GetNumTransaccion() to EjecutaTransaccion or
			// CancelaTransaccion.
			int transaccion= database.AddTransaccion();
			A_numTransaccion=transaccion;
			
			Object o = database.AddQueryToTransaccion(Int32.Parse(A_numTransaccion.ToString()));
				
			// A result of -1 marks failure, and the database layer's error list is copied into
			// err.
			if (Int32.Parse(o.ToString()) == -1)
			{
				err.AddListaErrores(database.GetError().GetLista());
				return false;
			}
			else
				return true;
		}
			
		private bool Insertar()
		{
			int? aux_id_UsoCultivo = A_obj_usoCultivo.GetId(); 
			
			database.SetInsert("nec_hidricas_actuales");
			// The insert writes the climate, crop-station and gross-need columns as well as
			// id_uso_cultivo, which the update also writes.
			database.SetInsertCampos("etc, nh, precipitacion, dia_juliano, id_clima_diario, id_rel_estacion_cultivo, nh_brutas, id_uso_cultivo");
			
			String valores = database.DoubleToNumeric(A_Etc) + "," + database.DoubleToNumeric(A_nh) 			+ "," + database.DoubleToNumeric(A_precipitacion) 			+ "," + database.DoubleToNumeric(A_dia_juliano) 			+ "," + Utilidades.ComprobarClaveAjena(A_idClimaHistorico) 			+ "," + Utilidades.ComprobarClaveAjena(A_idRelEstacionCultivo) 			+ "," + database.DoubleToNumeric(A_nhBrutas);

			database.SetInsertValores(valores + "," + Utilidades.ComprobarClaveAjena(aux_id_UsoCultivo));
			
			// The insert does not use A_numTransaccion; -1 means failure, and the id is reset to
			// null so that the next save tries an insert again.
			A_id = database.EjecutaInsert();
			
			if (A_id==-1)
			{
				err.AddListaErrores(database.GetError().GetLista());
				A_id = null;
				return false;
			}
			else
				return true;
		}
		#endregion SaveNecesidadesHidricasActuales
		
		#region DeleteNecesidadesHidricasActuales
		public bool DeleteNecesidadesHidricasActuales()
		{
			ArrayList lista_resultado;
			
			if (Existe(A_id))
			{
				lista_resultado = ConsultaBD(A_id);				
				
				database.SetDelete("nec_hidricas_actuales");
				database.SetWhere("id = " + A_id);

				if (database.EjecutaDelete()==-1)
				{
					err.AddListaErrores(database.GetError().GetLista());
					err.SetCodigo("NecesidadesHidricasActuales-DeleteNecesidadesHidricasActuales-1");
					return false;
				}
				else
				{
					// After a successful delete the fields and errors are cleared, so the object
					// no longer holds the removed row's values.
					CleanNecesidadesHidricasActuales();
					return true;
				}
			}
			else
			{
				err.SetCodigo("NecesidadesHidricasActuales-DeleteNecesidadesHidricasActuales-2");
				return false;
			}
		}
		#endregion DeleteNecesidadesHidricasActuales
		
		#region Transacciones
		public bool EjecutaTransaccion(int ? numTransaccion)
		{
			// A null number turns into an empty string, which Int32.Parse rejects with a
			// FormatException, so a number must be given.
			return database.EjecutaTransaccion(Int32.Parse(numTransaccion.ToString()));
		}
		
		public bool CancelaTransaccion(int ? numTransaccion)
		{
			return database.CancelaTransaccion(Int32.Parse(numTransaccion.ToString()));
		}
		#endregion Transacciones
		
		#region SetNecesidadesHidricasActuales
		public bool SetUsoCultivo(int ? idUsoCultivo)
		{
			if (A_obj_usoCultivo.LoadUsoCultivo(idUsoCultivo))
				return true;
			else
			{
				err.SetCodigo("NecesidadesHidricasActuales-SetUsoCultivo-1");
				return false;
			}
		}
		
		public bool SetNumTransaccion(int ? numTransaccion)
		{
			A_numTransaccion = numTransaccion;
			return true;
		}
		
		#endregion SetNecesidadesHidricasActuales
		
		/// <summary>
		/// An id counts as existing when the same select used for loading returns at least one row.
		/// </summary>
		private bool Existe(int ? id)
		{
			ArrayList lista_query = ConsultaBD(id);

			if (lista_query.Count>0)
				return true;
			else
				return false;
		}
		
		private ArrayList ConsultaBD(int ? id)
		{
			ArrayList lista_query = new ArrayList();
			
			//Consulta y resultado
			Seleccionar();
			database.SetWhere("id = " + id);
			
			if (A_numTransaccion!=null)
			{
				// Inside a transaction the returned object is cast to the row list.
				Object o = database.AddQueryToTransaccion(Int32.Parse(A_numTransaccion.ToString()));  
				lista_query = (ArrayList) o;							
			}
			else
			{
				lista_query = database.EjecutaSelect();
			}
			
			// Errors from the database layer are appended after every query, whether or not rows
			// were found.
			err.AddListaErrores(database.GetError().GetLista());
			
			return lista_query;
		}
		
		private void Seleccionar()
		{
			// Only these columns are read back; the gross needs and other foreign keys are not
			// loaded by id.
			database.SetSelect("id, etc, nh, precipitacion, id_uso_cultivo, dia_juliano");
			database.SetFrom("nec_hidricas_actuales", "","");
		}
		
		public void CleanNecesidadesHidricasActuales()
		{
			// Resets the linked crop use, then the base fields, then the error state.
			A_obj_usoCultivo.CleanUsoCultivo();
			base.CleanNecesidadesHidricasGenerales();
			err.Clean();
		}
		
		#region Serializacion
		///Constructor de deserializacion
		protected NecesidadesHidricasActuales(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// The IdUsoCultivo and Transaccion values written by GetObjectData are not read here,
			// so both start empty after deserialization.
			A_obj_usoCultivo = new UsoCultivo();
		}

		///Serializar
		[SecurityPermissionAttribute(SecurityAction.Demand,SerializationFormatter=true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context) 
		{
			base.GetObjectData(info, context);

			// Only the crop-use id and the transaction number are added to the base class data.
			info.AddValue("IdUsoCultivo", A_obj_usoCultivo.GetId());
			info.AddValue("Transaccion", A_numTransaccion);
		}
		#endregion Serializacion
	}
}
