using System;
using System.Runtime.Serialization;
using System.Collections;

namespace QUAVALIO
{
	/// <summary>
	/// Clase RiegoGoteo de la capa de negocio.
	/// </summary>
	[Serializable]
	public class RiegoGoteo : RiegoAspersionGoteo, ISerializable
	{
		//Atributos estáticos.
		private static int? A_goterosHectarea_rInferior = null;
		private static int? A_goterosHectarea_rSuperior = null;

		private static int? A_descripcion_tamanyo = null;
		
		private static int? A_caudalNominal_tamanyo = null;
		private static int? A_caudalNominal_pDecimal = null;
		private static int? A_caudalNominal_rInferior = null;
		private static int? A_cauldalNominal_rSuperior = null;

		private static bool check_init = false;
		private static string A_TipoRiego = "";

		//Variables del objeto del mismo nombre
		private const int filas_seleccionadas = 1;
		private string A_descripcion="";
		private int? A_goterosHectarea=null;
		private double? A_caudalNominal=null;

		/// <summary>
		/// Constructor de la clase.
		/// Inicializa las variables.
		/// </summary>
		/// <returns></returns>
		public RiegoGoteo()
		{
			InitParameters();
		}

		/// <summary>
		/// Método privado que carga los parámetros del
		/// archivo "RiegoGoteo_conf.xml".
		/// </summary>
		private void InitParameters()
		{
			string archivo = "RiegoGoteo_conf.xml";
			// The ranges and sizes are static and read once per process. Later instances reuse
			// them, so changes to the XML file are not seen until restart.
			if(!check_init)
			{
				//Obtenemos la información de la cadena.
				A_goterosHectarea_rInferior = Utilidades.GetVariableXml(archivo,"goteros_hectarea","rangoInferior");
				A_goterosHectarea_rSuperior = Utilidades.GetVariableXml(archivo,"goteros_hectarea","rangoSuperior");

				A_descripcion_tamanyo = Utilidades.GetVariableXml(archivo,"descripcion","tamanyo");

				// The pressure limits live in static fields of the base class. Any other subclass
				// that writes the same fields changes the limits this class checks against.
				RiegoAspersionGoteo.A_presionNominal_tamanyo = Utilidades.GetVariableXml(archivo,"presion_nominal","tamanyo");
				RiegoAspersionGoteo.A_presionNominal_pDecimal = Utilidades.GetVariableXml(archivo,"presion_nominal","parteDecimal");
				RiegoAspersionGoteo.A_presionNominal_rInferior = Utilidades.GetVariableXml(archivo,"presion_nominal","rangoInferior");
				RiegoAspersionGoteo.A_presionNominal_rSuperior = Utilidades.GetVariableXml(archivo,"presion_nominal","rangoSuperior");

				A_caudalNominal_tamanyo = Utilidades.GetVariableXml(archivo,"caudal_nominal","tamanyo");
				A_caudalNominal_pDecimal = Utilidades.GetVariableXml(archivo,"caudal_nominal","parteDecimal");
				A_caudalNominal_rInferior = Utilidades.GetVariableXml(archivo,"caudal_nominal","rangoInferior");
				A_cauldalNominal_rSuperior = Utilidades.GetVariableXml(archivo,"caudal_nominal","rangoSuperior");

				//Tipo de riego.
				A_TipoRiego = Utilidades.GetCadenaXml(archivo,"tipo_riego","denominacion");

				check_init = true;
			}
			// This runs on every construction, outside the guard, so each instance gets the
			// irrigation type read on first load.
			base.SetTipoRiego(A_TipoRiego);
		}

		/// <summary>
		/// Método público que carga en memoria los datos
		/// de un riego de goteo.
		/// </summary>
		/// <returns>Devuelve verdadero en caso de existir y falso en otro caso.</returns>
		public bool LoadRiegoGoteo(int? id)
		{
			CleanRiegoGoteo();

			if(id!=null)
			{	//Primero nos traemos los datos de la superclase.
				// The parent irrigation data is loaded first. If it is missing, the drip record is
				// never queried and error code -1 is set.
				if (base.LoadRelTipoRiegoParcela(id))
				{			
					//Comprobamos que existe.
					if(Existe(id))
					{
						ArrayList lista_tmp=ConsultaBD(id);
						
						if(SeleccionarFila(lista_tmp))
							return true;
						else
						{
							this.err.SetCodigo("RiegoGoteo-LoadRiegoGoteo-int?-2"); 
							return false;
						}
					}
					else
					{
						this.err.SetCodigo("RiegoGoteo-LoadRiegoGoteo-int?-3");
						return false;
					}
				}
				else
				{
					this.err.SetCodigo("RiegoGoteo-LoadRiegoGoteo-int?-1");
					return false;
				}
			}
			// Reached only when id is null.
			this.err.SetCodigo("RiegoGoteo-LoadRiegoGoteo-int?-4");
			return false;
		}

		/// <summary>
		/// Método público que carga en memoria los datos
		/// del riego de goteo a partir de un conjunto de valores.
		/// </summary>
		/// <returns>Devuelve verdadero en caso de existir y falso en otro caso.</returns>
		public bool LoadRiegoGoteo(Hashtable hash_valores)
		{
			CleanRiegoGoteo();

			// EscribirAtributos either returns true or throws, so the false branch is not reached.
			// An exception from bad input goes back to the caller.
			if(EscribirAtributos(hash_valores))
			{
				return true;
			}
			else
			{
				this.err.SetCodigo("RiegoGoteo-LoadRiegoGoteo-Hashtable-1");
				return false;
			}
		}

		/// <summary>
		/// Método privado que selecciona una fila válida de la tabla.
		/// </summary>
		/// <param name="lista_query">Lista de registros de una query.</param>
		/// <returns>Devuelve verdadero en caso selecciona correctamente una fila y falso en cualquier otro caso.</returns>
		private bool SeleccionarFila(ArrayList lista_query)
		{
			try
			{
				// Exactly one row is accepted: zero rows or duplicate rows for the id both give
				// false. The catch turns a parse failure inside EscribirAtributos into false as
				// well.
				if(lista_query.Count==filas_seleccionadas)
				{
					Hashtable hash_tmp_1 = Utilidades.LeerArray(lista_query);
					
					if(EscribirAtributos(hash_tmp_1))
					{				
						return true;
					}
					return false;
				}
				return false;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Método privado que inicializa los atributos de
		/// la clase (descripcion, ...) a partir de una tabla hash.
		/// </summary>
		/// <param name="hash_valores">Tabla hash de valores.</param>
		/// <returns>Devuelve verdadero en caso de conseguirlo y falso en cualquier otro caso.</returns>
		private bool EscribirAtributos(Hashtable hash_valores)
		{
            if (hash_valores["descripcion"] != null)
            {
                A_descripcion = hash_valores["descripcion"].ToString();
            }
            // Unlike descripcion, these keys are read with ToString() and no null check. A missing
            // key or a null value throws NullReferenceException, and a non-numeric string throws
            // FormatException from Parse. An empty string leaves the current value as it is.
            if (hash_valores["goteros_hectarea"].ToString().Length > 0)
            {
                A_goterosHectarea = int.Parse(hash_valores["goteros_hectarea"].ToString());
            }
            if (hash_valores["presion_nominal"].ToString().Length > 0)
            {
                A_presionNominal = double.Parse(hash_valores["presion_nominal"].ToString());
            }
            // bombeo is parsed whatever its content, so the hashtable must hold "True" or "False"
            // (any case). Anything else throws.
            A_bombeo = bool.Parse(hash_valores["bombeo"].ToString());
            if (hash_valores["caudal_nominal"].ToString().Length > 0)
            {
                A_caudalNominal = double.Parse(hash_valores["caudal_nominal"].ToString());
            }
            if (hash_valores["eficiencia"].ToString().Length > 0)
            {
                A_eficiencia = int.Parse(hash_valores["eficiencia"].ToString());
            }
			return true;
		}

		/// <summary>
		/// Método público que accede al valor de la 
		/// descripción.
		/// </summary>
		public string GetDescripcion()
		{
			return A_descripcion;
		}

		/// <summary>
		/// Método público que accede al valor de los 
		/// goteros por hectárea.
		/// </summary>
		public int? GetGoterosHectarea()
		{
			return A_goterosHectarea;
		}

		/// <summary>
		/// Método público que accede al valor del caudal nominal.
		/// </summary>
		public double? GetCaudalNominal()
		{
			return A_caudalNominal;
		}

		/// <summary>
		/// Método público que guarda los atributos de la clase en la BD.
		/// </summary>
		/// <returns>Devuelve verdadero en caso de éxito y falso en cualquier otro caso.</returns>
		public bool SaveRiegoGoteo()
		{
			// A non-null id means update. That id must already exist in riego_goteo, otherwise the
			// save fails with code -3 and nothing is inserted.
			if(A_id !=null)
			{  
				//Si el objeto de esta id ya existe en la BD actualizamos.
				if(Existe(A_id))
				{
					// The parent data is saved before the riego_goteo row in both branches. If the
					// child write fails, the parent change already made stays in place.
					if(base.SaveRelTipoRiegoParcela())
					{
						if(Actualizar())
							return true;
						else
						{
							this.err.SetCodigo("RiegoGoteo-SaveRiegoGoteo-1");
							return false;
						}
					}
					else
					{
						this.err.SetCodigo("RiegoGoteo-SaveRiegoGoteo-2");
						return false;
					}
				}
				else
				{
					this.err.SetCodigo("RiegoGoteo-SaveRiegoGoteo-3");
					return false;
				}
			}
			else
			{
				// A null id means insert. Insertar writes A_id, so the id must be filled by the
				// time the parent save returns.
				if(base.SaveRelTipoRiegoParcela()) //Insertamos en la primera lo datos nuevos.
				{
					if(Insertar())
						return true;
					else
					{
						this.err.SetCodigo("RiegoGoteo-SaveRiegoGoteo-4");
						return false;
					}
				}
				else
				{
					this.err.SetCodigo("RiegoGoteo-SaveRiegoGoteo-5");
					return false;
				}
			}
		}
	
		/// <summary>
		/// Método privado que actualiza los atributos de la clase en la BD.
		/// </summary>
		/// <returns>Devuelve verdadero en caso de éxito y falso en cualquier otro caso.</returns>
		private bool Actualizar()
		{
			database.SetUpdate("riego_goteo");
			// Single quotes in the description are doubled so the text stays one SQL string
			// literal; the numeric fields are written unquoted, and a null value goes through
			// ComprobarNulo or DoubleToNumeric.
			string vals = "descripcion = '" + A_descripcion.Replace("'", "''") + "', goteros_hectarea = " + Utilidades.ComprobarNulo(A_goterosHectarea) + ", bombeo = " + A_bombeo + ", caudal_nominal = " + this.database.DoubleToNumeric(A_caudalNominal) + ", eficiencia = " + Utilidades.ComprobarNulo(A_eficiencia) + ", presion_nominal = " + this.database.DoubleToNumeric(A_presionNominal);
			database.SetModificaciones(vals);
			database.SetWhere("id = " + A_id);

			if(this.database.EjecutaUpdate() != -1)
			{
				return true;
			}
			else
			{
				this.err.AddListaErrores(this.database.GetError().GetLista());
				return false;
			}
		}
	
		/// <summary>
		/// Método privado que inserta los atributos de la clase en la BD.
		/// </summary>
		/// <returns>Devuelve verdadero en caso de éxito y falso en cualquier otro caso.</returns>
		private bool Insertar()
		{
			string val = "id, descripcion, goteros_hectarea, bombeo, caudal_nominal, eficiencia, presion_nominal";
			this.database.SetInsertCampos(val);
			// The id goes first and matches the first column named in val. The value order must
			// follow the column list exactly, or each value lands in the wrong column.
			string valores = Utilidades.ComprobarNulo(A_id) + ",'" + A_descripcion.Replace("'", "''") + "'," + Utilidades.ComprobarNulo(A_goterosHectarea) + ", " + A_bombeo + "," + this.database.DoubleToNumeric(A_caudalNominal) + "," + Utilidades.ComprobarNulo(A_eficiencia) + "," + this.database.DoubleToNumeric(A_presionNominal);
			this.database.SetInsert("riego_goteo");
			this.database.SetInsertValores(valores);

			if(this.database.EjecutaInsert() != -1)
			{
				return true;
			}
			else
			{
				this.err.AddListaErrores(this.database.GetError().GetLista());
				return false;
			}
		}

		/// <summary>
		/// Método público que borra de la BD un objeto de la clase.
		/// </summary>
		/// <returns>Devuelve verdadero en caso de éxito y falso en cualquier otro caso.</returns>
		public bool DeleteRiegoGoteo()
		{
			if(Existe(A_id))
			{
				ArrayList lista_tmp = ConsultaBD(A_id);
				
				this.database.SetDelete("riego_goteo");
				this.database.SetWhere("id = " + A_id);

				if(this.database.EjecutaDelete() != -1)
				{
					// The child row is deleted before the parent, so a failure here leaves the
					// parent without its drip record.
					if(base.DeleteRelTipoRiegoParcela())
					{
						// State is cleared only after both deletes succeed.
						CleanRiegoGoteo();
						return true;
					}
					else
					{
						this.err.SetCodigo("RiegoGoteo-DeleteRiegoGoteo-1");
						return false;
					}
				}
				else
				{
					this.err.SetCodigo("RiegoGoteo-DeleteRiegoGoteo-2");
					return false;
				}
			}
			else
			{
				this.err.SetCodigo("RiegoGoteo-DeleteRiegoGoteo-3");
				return false;
			}
		}
		
		/// <summary>
		/// Método público que comprueba y modifica la descripción.
		/// </summary>
		/// <param name="descripcion">Nuevo valor de la descripción.</param>
		/// <returns>Devuelve un valor verdadero en caso de éxito y falso en cualquier en otro caso.</returns>
		public bool SetDescripcion(string descripcion)
		{
			// If the size was not found in the configuration (null), the lifted comparison is
			// false and every description is rejected. A null argument throws.
			if(descripcion.Length<=A_descripcion_tamanyo)
			{
				A_descripcion=descripcion;
				return true;
			}
			else
			{
				this.err.SetCodigo("RiegoGoteo-SetDescripcion-1");
				return false;
			}
		}

		/// <summary>
		/// Método público que comprueba y modifica los goteros por hectárea.
		/// </summary>
		/// <param name="goterosHectarea">Nuevo valor de los goteros por hectárea.</param>
		/// <returns>Devuelve un valor verdadero en caso de éxito y falso en cualquier en otro caso.</returns>
		public bool SetGoterosHectarea(int? goterosHectarea)
		{
			if(!goterosHectarea.HasValue)
			{
				A_goterosHectarea=goterosHectarea;
				return true;
			}
			else
				if(goterosHectarea >= A_goterosHectarea_rInferior && goterosHectarea <= A_goterosHectarea_rSuperior)
			{
				A_goterosHectarea=goterosHectarea;
				return true;
			}	
			else
			{
				this.err.SetCodigo("RiegoGoteo-SetGoterosHectarea-1");
				return false;
			}
		}
		
		/// <summary>
		/// Método público que comprueba y modifica el caudal nominal.
		/// </summary>
		/// <param name="caudalNominal">Nuevo valor del caudal nominal.</param>
		/// <returns>Devuelve un valor verdadero en caso de éxito y falso en cualquier en otro caso.</returns>
		public bool SetCaudalNominal(double? caudalNominal)
		{
			if(!caudalNominal.HasValue)
			{
				A_caudalNominal = caudalNominal;
				return true;
			}
			else
			{
				// The format (total size and decimal digits) is checked before the range. The two
				// failures set different error codes: -2 for format, -1 for range.
				if(Utilidades.ComprobarFormatoNumerico(caudalNominal,A_caudalNominal_tamanyo,A_caudalNominal_pDecimal))
				{
					if(caudalNominal >= A_caudalNominal_rInferior && caudalNominal <= A_cauldalNominal_rSuperior)
					{
						A_caudalNominal = caudalNominal;
						return true;
					}	
					else
					{
						this.err.SetCodigo("RiegoGoteo-SetCaudalNominal-1");
						return false;
					}
				}
				else
				{
					this.err.SetCodigo("RiegoGoteo-SetCaudalNominal-2");
					return false;
				}
			}
		}

		/// <summary>
		/// Método público que comprueba y modifica la presión nominal.
		/// </summary>
		/// <param name="presionNominal">Nuevo valor de la presion nominal.</param>
		/// <returns>Devuelve un valor verdadero en caso de éxito y falso en cualquier en otro caso.</returns>
		public override bool SetPresionNominal(double? presionNominal)
		{
			if(!presionNominal.HasValue)
			{
				// Null clears the pressure with no format or range check, and the base result is
				// returned as it is.
				return base.SetPresionNominal(presionNominal);
			}
			else
			{
				if(Utilidades.ComprobarFormatoNumerico(presionNominal,RiegoAspersionGoteo.A_presionNominal_tamanyo,RiegoAspersionGoteo.A_presionNominal_pDecimal))
				{
					if(presionNominal >= RiegoAspersionGoteo.A_presionNominal_rInferior && presionNominal <= RiegoAspersionGoteo.A_presionNominal_rSuperior)
					{					
						// The base return value is ignored here; after validation this method
						// always reports success.
						base.SetPresionNominal(presionNominal);
						return true;
					}	
					else
					{
						this.err.SetCodigo("RiegoGoteo-SetPresionNominal-1");
						return false;
					}
				}
				else
				{
					this.err.SetCodigo("RiegoGoteo-SetPresionNominal-2");
					return false;
				}
			}
		}

		/// <summary>
		/// Método privado que comprueba la existencia del objeto en la BD.
		/// </summary>
		/// <param name="id">La id del objeto a buscar.</param>
		/// <returns>En caso de existir devuelve verdadero en otro caso devuelve falso.</returns>
		private bool Existe(int? id)
		{
			// Any row count above zero counts as existing. Errors from the query are added to err,
			// but an empty result cannot be told apart from a failed query.
			ArrayList tmp_lista = ConsultaBD(id);
			if(tmp_lista.Count > 0)
				return true;
			return false;
		}

		/// <summary>
		/// Método privado que realiza una consulta en la BD.
		/// </summary>
		/// <param name="id">La id del objeto a buscar.</param>
		/// <returns>Devuelve todos los registros que coincidan en un ArrayList.</returns>
		private ArrayList ConsultaBD(int? id)
		{
			Seleccionar();
			this.database.SetWhere("id = " + id);
            ArrayList lista_tmp=this.database.EjecutaSelect();
            this.err.AddListaErrores(this.database.GetError().GetLista());
            return lista_tmp;
		}

		/// <summary>
		/// Método privado que realiza una selección de campos.
		/// </summary>
		private void Seleccionar()
		{
			string campos_tmp = "id, descripcion, goteros_hectarea, bombeo, caudal_nominal, eficiencia, presion_nominal";
			this.database.SetSelect(campos_tmp);
			this.database.SetFrom("riego_goteo", "", "");
		}

		/// <summary>
		/// Método público que limpia los datos de la clase.
		/// </summary>
		public void	CleanRiegoGoteo()
		{
			// The nominal flow is reset here too, so no value from an earlier load remains when
			// the new source leaves that field empty.
			A_descripcion="";
			A_goterosHectarea=null;
			A_caudalNominal=null;
			base.CleanRiegoAspersionGoteo();
			this.err.Clean();
		}

		/// <summary>
		/// Constructor para la deserialización.
		/// </summary>
		protected RiegoGoteo(SerializationInfo info, StreamingContext context): base()
		{
		}

		/// <summary>
		/// Método público para la serialización.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Id",A_id );
			info.AddValue("Descripcion",A_descripcion );
			info.AddValue("GoterosHectarea", A_goterosHectarea);
			info.AddValue("Bombeo", A_bombeo);
			info.AddValue("CaudalNominal", A_caudalNominal);
			info.AddValue("Eficiencia", A_eficiencia);
			info.AddValue("PresionNominal", A_presionNominal);

			// The parcel id, the irrigation type object and the error list are serialized along
			// with the record fields.
			info.AddValue("Parcela", A_IdParcela);
			info.AddValue("TipoRiego", A_obj_tipoRiego);

			info.AddValue("Error", this.err);
		}
	}
}
