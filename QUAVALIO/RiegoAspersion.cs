using System;
using System.Collections;
using System.Data.OleDb;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace QUAVALIO
{
	[Serializable]
	/// <summary>
	/// Hereda de RiegoAspersionGoteo.
	/// </summary>
	public partial class RiegoAspersion : RiegoAspersionGoteo, System.Runtime.Serialization.ISerializable
	{
		/// <summary>
		/// Inicializa un nuevo objeto riego_aspersion.
		/// </summary>
		public RiegoAspersion()
		{
            // Each construction runs the settings read and then binds this instance to its
            // irrigation type, so the static ranges must be loaded before any setter runs.
            InitParameters();
		} //Fin RiegoAspersion()

        /// <summary>
        /// Inicializa los parametros de la clase.
        /// </summary>
        private void InitParameters()
        {
            string nombreFichero = "RiegoAspersion_conf.xml";
            // The ranges are static and read from the XML file only once per process. Every later
            // instance reuses them, so edits to the file are not seen until restart.
            if (!check_init)
            {
                #region "Fichero de configuracion"
                A_altura_tamanyo = Utilidades.GetVariableXml(nombreFichero, "altura", "tamanyo");
                A_altura_pDecimal = Utilidades.GetVariableXml(nombreFichero, "altura", "parteDecimal");
                A_altura_rInferior = Utilidades.GetVariableXml(nombreFichero, "altura", "rangoInferior");
                A_altura_rSuperior = Utilidades.GetVariableXml(nombreFichero, "altura", "rangoSuperior");
                A_diametroBoqGrande_tamanyo = Utilidades.GetVariableXml(nombreFichero, "diametro_boq_grande", "tamanyo");
                A_diametroBoqGrande_pDecimal = Utilidades.GetVariableXml(nombreFichero, "diametro_boq_grande", "parteDecimal");
                A_diametroBoqGrande_rInferior = Utilidades.GetVariableXml(nombreFichero, "diametro_boq_grande", "rangoInferior");
                A_diametroBoqGrande_rSuperior = Utilidades.GetVariableXml(nombreFichero, "diametro_boq_grande", "rangoSuperior");
                A_diametroBoqPeque_tamanyo = Utilidades.GetVariableXml(nombreFichero, "diametro_boq_peque", "tamanyo");
                A_diametroBoqPeque_pDecimal = Utilidades.GetVariableXml(nombreFichero, "diametro_boq_peque", "parteDecimal");
                A_diametroBoqPeque_rInferior = Utilidades.GetVariableXml(nombreFichero, "diametro_boq_peque", "rangoInferior");
                A_diametroBoqPeque_rSuperior = Utilidades.GetVariableXml(nombreFichero, "diametro_boq_peque", "rangoSuperior");
                //Atributos de RiegoAspersionGoteo.cs
                A_presionNominal_tamanyo = Utilidades.GetVariableXml(nombreFichero, "presion_nominal", "tamanyo");
                A_presionNominal_pDecimal = Utilidades.GetVariableXml(nombreFichero, "presion_nominal", "parteDecimal");
                A_presionNominal_rInferior = Utilidades.GetVariableXml(nombreFichero, "presion_nominal", "rangoInferior");
                A_presionNominal_rSuperior = Utilidades.GetVariableXml(nombreFichero, "presion_nominal", "rangoSuperior");
                A_caudalNominal_rInferior = Utilidades.GetVariableXml(nombreFichero, "caudal_nominal", "rangoInferior");
                A_cauldalNominal_rSuperior = Utilidades.GetVariableXml(nombreFichero, "caudal_nominal", "rangoSuperior");
                A_mEntreLineas_rInferior = Utilidades.GetVariableXml(nombreFichero, "m_entre_lineas", "rangoInferior");
                A_mEntreLineas_rSuperior = Utilidades.GetVariableXml(nombreFichero, "m_entre_lineas", "rangoSuperior");
                A_mEntreAspersores_rInferior = Utilidades.GetVariableXml(nombreFichero, "m_entre_aspersores", "rangoInferior");
                A_mEntreAspersores_rSuperior = Utilidades.GetVariableXml(nombreFichero, "m_entre_aspersores", "rangoSuperior");

                // The type name read here is kept static and is passed to SetTipoRiego on every
                // construction, including the ones that skip the file read.
                A_tipo_riego = Utilidades.GetCadenaXml(nombreFichero, "tipo_riego", "denominacion");
                #endregion
                // The flag is set only after every read has returned. If a read throws, the next
                // construction tries the whole file again.
                check_init = true;
            }
            //Inicialización del tipoRiego correspondiente a esta clase
            SetTipoRiego(A_tipo_riego);
        }

		/// <summary>
		/// Establece como valor de la clase, el riego cuya id es 'id'.
		/// </summary>
		/// 
		/// <returns>
		/// true: Se ha establecido correctamente como valor de la clase, el riego cuyo id le pasa. 
		/// false: La id pasada tiene un valor nulo, no existe o existen varios registros en BD.
		/// </returns>
		public bool LoadRiegoAspersion(int? id)
        {
            // The attributes are cleared before any check. A failed load therefore leaves the
            // object empty, not holding the previous record.
            CleanRiegoAspersion();
			if(id != null)
			{
				// The shared irrigation-type row is loaded before this table's row. A failure
				// there stops the load before riego_aspersion is queried.
				if(!LoadRelTipoRiegoParcela(id))
				{
					err.SetCodigo("RiegoAspersion-LoadRiegoAspersion-int?-1");
					return false;
				}
                // Existe runs the same select that ConsultaBD repeats below, so a successful load
                // queries the table twice.
                if (Existe(id))
				{		            
					ArrayList lista_query = ConsultaBD(id);
					// SeleccionarFila accepts only exactly one row. A duplicate id gives error
					// code 2, while a missing id gives code 3.
					if(SeleccionarFila(lista_query)) 
						return true;
					else
					{
						err.SetCodigo("RiegoAspersion-LoadRiegoAspersion-int?-2");
						return false;
					}
				} // Fin if(Existe(id))
				else
				{
					err.SetCodigo("RiegoAspersion-LoadRiegoAspersion-int?-3");
					return false;
				}
			} //Fin if(id != null)			
			else
			{
				err.SetCodigo("RiegoAspersion-LoadRiegoAspersion-int?-4");
				return false;
			}
		} // Fin LoadRiegoAspersion(int? id)
		
		/// <summary>
		/// Establece como valor de la clase, el riego cuyos datos tienen como valor los que se pasan.
		/// </summary>
		/// 
		/// <returns>
		/// true: Se ha establecido correctamente como valor de la clase, el riego cuyo id le pasa. 
		/// false: La id pasada tiene un valor nulo, no existe o existen varios registros en BD.
		/// </returns>
		public bool LoadRiegoAspersion(Hashtable hash_valores)
        {
            // The object is cleared first, so fields whose key holds an empty string stay null or
            // false instead of keeping older values.
            CleanRiegoAspersion();
			// The values in the table bypass the range checks of the setters. A missing key or a
			// value that cannot be parsed throws instead of returning false.
			if(EscribirAtributos(hash_valores))
				return true;
			else
			{
				err.SetCodigo("RiegoAspersion-LoadRiegoAspersion-Hashtable-1");
				return false;
			}
		} // Fin LoadRiegoAspersion(Hashtable hash_valores)

		/// <summary>
		/// Actualiza los atributos de la clase a partir de la ArrayList que se pasa,
		/// si solo contiene una fila.
		/// </summary>
		/// <param name="lista_query"> Array obtenido de un select.</param>
		/// 
		/// <returns>
		/// true: Se han actualizado los atributos correctamente para solo una única fila.
		/// false: Error al acceder a la lista, error en la asignación de atributos o se ha intentado 
		/// hacer con una lista que solo contenga una fila.
		/// </returns>
		private bool SeleccionarFila(ArrayList lista_query)
		{ 
			try
			{
				// filas_seleccionadas is 1. Zero rows or two or more rows both return false
				// without setting an error code here.
				if(lista_query.Count == filas_seleccionadas)
				{
					// Any exception from reading the row or parsing its values is caught and
					// turned into false, so the cause is lost.
					Hashtable hash_valores = Utilidades.LeerArray(lista_query);
					if(EscribirAtributos(hash_valores) == true)
					{
						return true;
					}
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
		} // Fin SeleccionarFila()

		/// <summary>
		/// Escribe el valor de los atributos a partir de la Hashtable pasada si los valores son correctos.
		/// </summary>
		/// <param name="hash_valores">Hashtable con el valor de los atributos que se deben escribir.</param>
		/// 
		/// <returns>
		/// true: Se han actualizado los campos a partir de la hashtable correctamente.
		/// false: Error al acceder a la Hashtable o error en la asignación de atributos.
		/// </returns>
		private bool EscribirAtributos (Hashtable hash_valores)
		{
			#region Altura
			// Every key must be present. A missing key gives null, and ToString on it throws. An
			// empty string leaves the field as it was.
			if(hash_valores["altura"].ToString().Length > 0)
				A_altura = double.Parse(hash_valores["altura"].ToString());
			#endregion

			#region DiametroBoqGrande
			if(hash_valores["diametro_boq_grande"].ToString().Length > 0)
				A_diametroBoqGrande = double.Parse(hash_valores["diametro_boq_grande"].ToString());
			#endregion

			#region DiametroBoqPeque
			if(hash_valores["diametro_boq_peque"].ToString().Length > 0)
				A_diametroBoqPeque = double.Parse(hash_valores["diametro_boq_peque"].ToString());
			#endregion
			
			#region InyeccionFertilizante
			// The boolean fields have no empty-string guard. Their values must be present and be
			// "True" or "False" in any letter case.
			A_inyeccionFertilizante = bool.Parse(hash_valores["inyeccion_fertilizante"].ToString());
			#endregion

			#region mEntreAspersores
			if(hash_valores["m_entre_aspersores"].ToString().Length > 0)
				A_mEntreAspersores = int.Parse(hash_valores["m_entre_aspersores"].ToString());
			#endregion

			#region mEntreLineas
			if(hash_valores["m_entre_lineas"].ToString().Length > 0)
				A_mEntreLineas = int.Parse(hash_valores["m_entre_lineas"].ToString());
			#endregion

			#region Programador
			A_programador = bool.Parse(hash_valores["programador"].ToString());						
			#endregion
			
			#region Triangular
			A_triangular = bool.Parse(hash_valores["triangular"].ToString());
			#endregion
			
			#region Bombeo
			A_bombeo = bool.Parse(hash_valores["bombeo"].ToString());
			#endregion

			#region CaudalNominal
			if(hash_valores["caudal_nominal"].ToString().Length > 0)
				A_caudalNominal = int.Parse(hash_valores["caudal_nominal"].ToString());
			#endregion
			
			#region PresionNominal
			if(hash_valores["presion_nominal"].ToString().Length > 0)
				A_presionNominal = double.Parse(hash_valores["presion_nominal"].ToString());
			#endregion
			
			#region Eficiencia
			if(hash_valores["eficiencia"].ToString().Length > 0)
				A_eficiencia = int.Parse(hash_valores["eficiencia"].ToString());
			#endregion

			// The method returns true whenever it completes. Every failure shows up as an
			// exception instead.
			return true;
		} // Fin EscribirAtributos()

        #region get
        /// <summary>
        /// Accede a la propiedad Altura de la clase.
        /// </summary>
        /// 
        /// <returns>
        /// Valor de la Altura de la clase.
        /// </returns>
        public double? GetAltura()
        {
            return A_altura;
        } // Fin GetAltura()

        /// <summary>
        /// Accede a la propiedad DiametroBoqGrande de la clase.
        /// </summary>
        /// 
        /// <returns>
        /// Valor del DiametroBoqGrande de la clase.
        /// </returns>
        public double? GetDiametroBoqGrande()
        {
            return A_diametroBoqGrande;
        } // Fin GetDiametroBoqGrande()

        /// <summary>
        /// Accede a la propiedad DiametroBoqPeque de la clase.
        /// </summary>
        /// 
        /// <returns>
        /// Valor del DiametroBoqPeque de la clase.
        /// </returns>
        public double? GetDiametroBoqPeque()
        {
            return A_diametroBoqPeque;
        } // Fin GetDiametroBoqPeque()

        /// <summary>
        /// Accede a la propiedad InyeccionFertilizante de la clase.
        /// </summary>
        /// 
        /// <returns>
        /// Valor del InyeccionFertilizante de la clase.
        /// </returns>
        public bool GetInyeccionFertilizante()
        {
            return A_inyeccionFertilizante;
        } // Fin GetInyeccionFertilizante()

        /// <summary>
        /// Accede a la propiedad mEntreAspersores de la clase.
        /// </summary>
        /// 
        /// <returns>
        /// Valor del mEntreAspersores de la clase.
        /// </returns>
        public int? GetmEntreAspersores()
        {
            return A_mEntreAspersores;
        } // Fin GetmEntreAspersores()

        /// <summary>
        /// Accede a la propiedad mEntreLineas de la clase.
        /// </summary>
        /// 
        /// <returns>
        /// Valor del mEntreLineas de la clase.
        /// </returns>
        public int? GetmEntreLineas()
        {
            return A_mEntreLineas;
        } // Fin GetmEntreLineas()

        /// <summary>
        /// Accede a la propiedad Programador de la clase.
        /// </summary>
        /// 
        /// <returns>
        /// Valor del Programador de la clase.
        /// </returns>
        public bool GetProgramador()
        {
            return A_programador;
        } // Fin GetProgramador()

        /// <summary>
        /// Accede a la propiedad Triangular de la clase.
        /// </summary>
        /// 
        /// <returns>
        /// Valor del Triangular de la clase.
        /// </returns>
        public bool GetTriangular()
        {
            return A_triangular;
        } // Fin GetTriangular()

        /// <summary>
        /// Accede a la propiedad CaudalNominal de la clase.
        /// </summary>
        /// 
        /// <returns>
        /// Valor del CaudalNominal de la clase.
        /// </returns>
        public int? GetCaudalNominal()
        {
            return A_caudalNominal;
        } // Fin GetCaudalNominal()
        #endregion

        #region save, insert

		/// <summary>
		/// Guarda los datos del riego cuyo id es el de la clase.
		/// </summary>
		/// 
		/// <returns>
		/// true: Se han guardado los datos correctamente. 
		/// false: Error al guardar los datos.
		/// </returns>
		public bool SaveRiegoAspersion()
		{
			//Actualiza o inserta dependiendo de los valores del objeto.
			if(A_id != null) 
			{
				//Modifica el valor en BD o inserta el nuevo valor.
				if(Existe(A_id)) 
				{
					// Primero guarda en bd los campos comunes de riegoParcela a traves de ella.
					if(SaveRelTipoRiegoParcela()) 
					{
						// Guarda el objeto tipo riego aspersion en la base de datos.
						if(Actualizar())
							return true;
						else
						{
							err.SetCodigo("RiegoAspersion-SaveRiegoAspersion-1");
							return false;
						}
					}  // Fin if(SaveRelTipoRiegoParcela()) 
					else
					{
						err.SetCodigo("RiegoAspersion-SaveRiegoAspersion-2");
						return false;
					} // Fin else
				} // Fin if(Existe(A_id))
				else
				{
					err.SetCodigo("RiegoAspersion-SaveRiegoAspersion-3");
					return false;
				} // Fin else
			} // Fin if(A_id != null) 
			else 
			{
				// Primero guarda en bd los campos comunes de riegoParcela a traves de ella.
				if(SaveRelTipoRiegoParcela()) 
				{
					// Guarda el objeto tipo riego aspersion en la base de datos como uno nuevo.
					if(Insertar())
						return true;
					else 
					{
						err.SetCodigo("RiegoAspersion-SaveRiegoAspersion-4");
						return false;
					} // Fin else
				}  // Fin if(SaveRelTipoRiegoParcela()) 
				else
				{
					err.SetCodigo("RiegoAspersion-SaveRiegoAspersion-5");
					return false;
				} // Fin else
			} // Fin else
		} // Save()

		/// <summary>
		/// Modifica los datos en BD referentes al riego_aspersion de ese identificador.
		/// </summary>
		/// 		
		/// <returns>
		/// True: Se han insertado los datos de riego por aspersion correctamente.
		/// False: Se ha producido un error al insertar los datos.
		/// </returns>
		private bool Actualizar()
		{
			//0. Se prepara la sentencia update.
			database.SetUpdate("riego_aspersion");
			
			//1. Añade las modificaciones de los parametros.
			string modificaciones = "altura = " + database.DoubleToNumeric(A_altura) +
				", diametro_boq_grande = " + database.DoubleToNumeric(A_diametroBoqGrande);
			// Nullable doubles go through DoubleToNumeric and nullable ints through ComprobarNulo,
			// so a null field is written by those helpers rather than as empty text.
			modificaciones += ", diametro_boq_peque = " + database.DoubleToNumeric(A_diametroBoqPeque);
			// The booleans are written by plain concatenation, which gives "True" or "False". The
			// database must accept that literal form.
			modificaciones += ", inyeccion_fertilizante = " + A_inyeccionFertilizante + 
				", m_entre_aspersores = " + Utilidades.ComprobarNulo(A_mEntreAspersores);
			modificaciones += ", m_entre_lineas = " + Utilidades.ComprobarNulo(A_mEntreLineas) +
				", programador = " + A_programador +
				", triangular = " + A_triangular;
			modificaciones += ", bombeo = " + A_bombeo +
				", caudal_nominal = " + database.DoubleToNumeric(A_caudalNominal);
			modificaciones += ", eficiencia = " + Utilidades.ComprobarNulo(A_eficiencia) +
				", presion_nominal = " + database.DoubleToNumeric(A_presionNominal);
			// The SET text is built by string concatenation, so the field list and its order must
			// match the columns of riego_aspersion.
			database.SetModificaciones(modificaciones);
				
			//2. Añade las condiciones
			database.SetWhere("id = " + A_id);
	
			//3. Ejecuta la accion update y comprueba el resultado. Devuelve -1 si se ha producido un error.
			if(database.EjecutaUpdate() != -1)
				return true;
			else
			{
				// Only a result of -1 counts as failure. Updating zero rows still returns true.
				err.AddListaErrores(database.GetError().GetLista());
				return false;
			}		
		} // Fin Actualizar()	
		
		/// <summary>
		/// Inserta nuevos datos en BD referentes al riego_aspersion.
		/// </summary>
		/// 
		/// <returns> 
		/// True: Se han insertado los datos de riego por aspersion correctamente.
		/// False: Se ha producido un error al insertar los datos.
		/// </returns>
		private bool Insertar()
		{			
			//0. Se prepara la sentencia insert.
			database.SetInsert("riego_aspersion");
			
			//1. Añade los campos de insercion.
			string campos_insercion = "id, altura, diametro_boq_grande, diametro_boq_peque, inyeccion_fertilizante, m_entre_aspersores,";
			// The first fragment ends with a comma and no space. The two halves join as
			// "m_entre_aspersores,m_entre_lineas", which keeps the list valid.
			campos_insercion += "m_entre_lineas, programador, triangular, bombeo, caudal_nominal, eficiencia, presion_nominal";
			// This column list must stay in the same order as the values built below, since the
			// two are matched by position.
			database.SetInsertCampos(campos_insercion);

			//2. Añade los valores de los campos de insercion.
			string valores_insertar = Utilidades.ComprobarNulo(A_id) + "," +
				database.DoubleToNumeric(A_altura) + "," + 
				database.DoubleToNumeric(A_diametroBoqGrande) + "," +
				database.DoubleToNumeric(A_diametroBoqPeque) + "," +
				A_inyeccionFertilizante + "," + 
				Utilidades.ComprobarNulo(A_mEntreAspersores) + "," +
				Utilidades.ComprobarNulo(A_mEntreLineas) + "," +
				A_programador + "," +
				A_triangular + "," +
				A_bombeo + "," + 
				database.DoubleToNumeric(A_caudalNominal) + "," +
				Utilidades.ComprobarNulo(A_eficiencia) + "," + 
				database.DoubleToNumeric(A_presionNominal);
			database.SetInsertValores(valores_insertar);
			
			//3. Ejecuta la accion insert y comprueba el resultado. Devuelve -1 si se ha producido un error.
			if(database.EjecutaInsert() != -1)
				return true;
			else
			{
				// The database's error list is added to err, but no RiegoAspersion code is set
				// here. The caller sets code 4 or 1.
				err.AddListaErrores(database.GetError().GetLista());
				return false;
			}			
		} // Fin Insertar()
		#endregion save insert
		
		#region delete
		/// <summary>
		/// Elimina los datos del riego con esa id en la bd.
		/// </summary>
		/// 		
		/// <returns>
		/// true: El riego se ha eliminado correctamente. 
		/// false: El riego no se ha eliminado o existe más de uno con id.
		/// </returns>
		public bool DeleteRiegoAspersion()
		{
			// Existe already covers a null A_id, because the query it runs then simply finds no
			// rows.
			if(Existe(A_id))
			{
                // This result is never used. It only repeats the query that Existe has just made.
                ArrayList lista_query = ConsultaBD(A_id);
                //Preparar sentencia
                database.SetDelete("riego_aspersion");
                database.SetWhere("id = " + A_id);
                //Ejecutar sentencia
                if (database.EjecutaDelete() == -1)
                {
                    err.AddListaErrores(database.GetError().GetLista());
                    err.SetCodigo("RiegoAspersion-DeleteRiegoAspersion-2");
                    return false;
                }
                //Seguidamente elimina los valores del tipo riego superior.
                if(!DeleteRelTipoRiegoParcela())
                {
                    err.SetCodigo("RiegoAspersion-DeleteRiegoAspersion-1");
                    return false;
                }
                else
                {
                    // The attributes are cleared only after both deletes succeed. On failure the
                    // object keeps its values.
                    CleanRiegoAspersion();
					return true;
                }
			}				
			else
			{
				err.SetCodigo("RiegoAspersion-DeleteRiegoAspersion-3");
				return false;
			}
		} // Fin Delete()
		#endregion delete 

		/// <summary>
		/// Establece el valor del atributo Altura de la clase.
		/// </summary>
		/// <param name="altura">Altura que se desea establecer como valor de la clase.</param>
		/// 
		/// <returns>
		/// true: Se ha establecido correctamente la Altura pasada como valor de la clase.
		/// false: La Altura pasada no supera la comprobación de formato o es incorrecta.
		/// </returns>
		public bool SetAltura(double? altura)
		{
			// Only altura accepts null. It clears the value and skips both the format check and
			// the range check.
			if(altura == null)
			{
				A_altura = altura;
				return true;
			}
			else if(Utilidades.ComprobarFormatoNumerico(altura, A_altura_tamanyo, A_altura_pDecimal))
			{
				// The range limits are int? from the settings file. If a limit is missing, the
				// comparison with null is false and every value is rejected with code 1.
				if(altura >= A_altura_rInferior && altura <= A_altura_rSuperior)
				{
					A_altura = altura;
					return true;
				}
				else
				{
					err.SetCodigo("RiegoAspersion-SetAltura-1");
					return false;
				}
			}
			else
			{
				err.SetCodigo("RiegoAspersion-SetAltura-2");
				return false;
			}
		} // Fin SetAltura()

		/// <summary>
		/// Establece el valor del atributo DiametroBoqGrande de la clase.
		/// </summary>
		/// <param name="diametroBoqGrande">DiametroBoqGrande que se desea establecer como valor de la clase.</param>
		/// 
		/// <returns>
		/// true: Se ha establecido correctamente el DiametroBoqGrande pasado como valor de la clase.
		/// false: El DiametroBoqGrande pasado no supera la comprobación de formato o es incorrecta.
		/// </returns>
		public bool SetDiametroBoqGrande(double? diametroBoqGrande)
		{
			// Unlike SetAltura, there is no null shortcut here. Whether null passes depends on
			// ComprobarFormatoNumerico.
			if(Utilidades.ComprobarFormatoNumerico(diametroBoqGrande, A_diametroBoqGrande_tamanyo, A_diametroBoqGrande_pDecimal))
			{
				// A null argument would fail this lifted comparison in any case, so null is never
				// stored by this setter.
				if(diametroBoqGrande >= A_diametroBoqGrande_rInferior && diametroBoqGrande <= A_diametroBoqGrande_rSuperior)
				{
					A_diametroBoqGrande = diametroBoqGrande;
					return true;
				}
				else
				{
					err.SetCodigo("RiegoAspersion-SetDiametroBoqGrande-1");
					return false;
				}
			}
			else
			{
				err.SetCodigo("RiegoAspersion-SetDiametroBoqGrande-2");
				return false;
			}
		} // Fin SetDiametroBoqGrande()

		/// <summary>
		/// Establece el valor del atributo DiametroBoqPeque de la clase.
		/// </summary>
		/// <param name="diametroBoqPeque">DiametroBoqPeque que se desea establecer como valor de la clase.</param>
		/// 
		/// <returns>
		/// true: Se ha establecido correctamente el DiametroBoqPeque pasado como valor de la clase.
		/// false: El DiametroBoqPeque pasado no supera la comprobación de formato o es incorrecta.
		/// </returns>
		public bool SetDiametroBoqPeque(double? diametroBoqPeque)
		{
			if(Utilidades.ComprobarFormatoNumerico(diametroBoqPeque, A_diametroBoqPeque_tamanyo, A_diametroBoqPeque_pDecimal))
			{
				if(diametroBoqPeque >= A_diametroBoqPeque_rInferior && diametroBoqPeque <= A_diametroBoqPeque_rSuperior)
				{
					A_diametroBoqPeque = diametroBoqPeque;
					return true;
				}
				else
				{
					err.SetCodigo("RiegoAspersion-SetDiametroBoqPeque-1");
					return false;
				}
			}
			else
			{
				err.SetCodigo("RiegoAspersion-SetDiametroBoqPeque-2");
				return false;
			}
		} // Fin SetDiametroBoqPeque()

		/// <summary>
		/// Establece el valor del atributo mEntreAspersores de la clase.
		/// </summary>
		/// <param name="mEntreAspersores">mEntreAspersores que se desea establecer como valor de la clase.</param>
		/// 
		/// <returns>
		/// true: Se ha establecido correctamente el mEntreAspersores pasado como valor de la clase.
		/// false: El mEntreAspersores pasado no supera la comprobación de formato o es incorrecta.
		/// </returns>
		public bool SetmEntreAspersores(int? mEntreAspersores)
		{
            // These int spacing values get no format check, only the range check. A null argument
            // always fails and sets code 1.
            if (mEntreAspersores >= A_mEntreAspersores_rInferior && mEntreAspersores <= A_mEntreAspersores_rSuperior)
            {
                A_mEntreAspersores = mEntreAspersores;
                return true;
            }
            else
            {
                err.SetCodigo("RiegoAspersion-SetmEntreAspersores-1");
                return false;
            }
		} // Fin SetmEntreAspersores()

		/// <summary>
		/// Establece el valor del atributo mEntreLineas de la clase.
		/// </summary>
		/// <param name="mEntreLineas">mEntreLineas que se desea establecer como valor de la clase.</param>
		/// 
		/// <returns>
		/// true: Se ha establecido correctamente el mEntreLineas pasado como valor de la clase.
		/// false: El mEntreLineas pasado no supera la comprobación de formato o es incorrecta.
		/// </returns>
		public bool SetmEntreLineas(int? mEntreLineas)
		{
			if(mEntreLineas >= A_mEntreLineas_rInferior && mEntreLineas <= A_mEntreLineas_rSuperior)
			{
				A_mEntreLineas = mEntreLineas;
				return true;
			}
			else
			{
				err.SetCodigo("RiegoAspersion-SetmEntreLineas-1");
				return false;
			}
		} // Fin SetmEntreLineas()

		/// <summary>
		/// Establece el valor del atributo Programador de la clase.
		/// </summary>
		/// <param name="programador">Programador que se desea establecer como valor de la clase.</param>
		/// 
		/// <returns>
		/// true: Se ha establecido correctamente el Programador pasado como valor de la clase.
		/// false: El Programador pasado no supera la comprobación de formato o es incorrecta.
		/// </returns>
		public bool SetProgramador(bool programador)
		{
			// The boolean setters do no validation and always return true.
			A_programador = programador;								
			return true;
		}// Fin SetProgramador()

		/// <summary>
		/// Establece el valor del atributo Triangular de la clase.
		/// </summary>
		/// <param name="triangular">Triangular que se desea establecer como valor de la clase.</param>
		/// 
		/// <returns>
		/// true: Se ha establecido correctamente el Triangular pasado como valor de la clase.
		/// false: El Triangular pasado no supera la comprobación de formato o es incorrecta.
		/// </returns>
		public bool SetTriangular(bool triangular)
		{
			A_triangular = triangular;						
			return true;
		}// Fin SetTriangular()

		/// <summary>
		/// Establece el valor del atributo InyeccionFertilizante de la clase.
		/// </summary>
		/// <param name="inyeccionFertilizante">InyeccionFertilizante que se desea establecer como valor de la clase.</param>
		/// 
		/// <returns>
		/// true: Se ha establecido correctamente el InyeccionFertilizante pasado como valor de la clase.
		/// false: El InyeccionFertilizante pasado no supera la comprobación de formato o es incorrecta.
		/// </returns>
		public bool SetInyeccionFertilizante(bool inyeccionFertilizante)
		{
			A_inyeccionFertilizante = inyeccionFertilizante;			
			return true;
		}// Fin SetInyeccionFertilizante()

		/// <summary>
		/// Establece el valor del atributo CaudalNominal de la clase.
		/// </summary>
		/// <param name="caudalNominal">CaudalNominal que se desea establecer como valor de la clase.</param>
		/// 
		/// <returns>
		/// true: Se ha establecido correctamente el CaudalNominal pasado como valor de la clase.
		/// false: El CaudalNominal pasado no supera la comprobación de formato o es incorrecta.
		/// </returns>
		public bool SetCaudalNominal(int? caudalNominal)
		{
			// The upper limit is read into the field spelled A_cauldalNominal_rSuperior, and the
			// settings read fills that same field.
			if(caudalNominal >= A_caudalNominal_rInferior && caudalNominal <= A_cauldalNominal_rSuperior)
			{
				A_caudalNominal = caudalNominal;
				return true;
			}
			else
			{
				err.SetCodigo("RiegoAspersion-SetCaudalNominal-1");
				return false;
			}
		} // Fin SetCaudalNominal()
		
		/// <summary>
		/// Establece el valor del atributo PresionNominal de la clase.
		/// </summary>
		/// <param name="presionNominal">PresionNominal que se desea establecer como valor de la clase.</param>
		/// 
		/// <returns>
		/// true: Se ha establecido correctamente el PresionNominal pasado como valor de la clase.
		/// false: El PresionNominal pasado no supera la comprobación de formato o es incorrecta.
		/// </returns>
		public override bool SetPresionNominal(double? presionNominal)
		{
			if(Utilidades.ComprobarFormatoNumerico(presionNominal, A_presionNominal_tamanyo, A_presionNominal_pDecimal))
			{
				if(presionNominal >= A_presionNominal_rInferior && presionNominal <= A_presionNominal_rSuperior)
				{
					// The value is stored through the base setter. That runs only after this
					// class's own format and range checks have passed.
					base.SetPresionNominal(presionNominal);
					return true;
				}
				else
				{
					err.SetCodigo("RiegoAspersion-SetPresionNominal-1");
					return false;
				}
			}
			else
			{
				err.SetCodigo("RiegoAspersion-SetPresionNominal-2");
				return false;
			}
		} // Fin SetPresionNominal()

		/// <summary>
		/// Comprueba que la sentencia Select devuelve algún elemento..
		/// </summary>
		/// <param name="id"> Identificador de riego que se desea comprobar si existe.</param>
		/// 
		/// <returns>
		/// true: Existe ese riego. 
		/// false: No existe ese riego.
		/// </returns>
		private bool Existe(int? id)
		{
			// Any row at all counts as existing, so duplicates pass this check. Only
			// SeleccionarFila insists on exactly one row.
			ArrayList lista_query = ConsultaBD(id);
			if(lista_query.Count > 0) 
				return true;
			return false;
		} // Fin Existe()

		/// <summary>
		/// Realiza una consulta en la bd sobre riego. 
		/// </summary>
		/// <param name="id">Id que se desea comprobar si existe.</param>
		/// 
		/// <returns>
		/// Contenido del select referente a ese id guardado en un arrayList.
		/// </returns>
		private ArrayList ConsultaBD(int? id)
		{
			Seleccionar();
			// The id is joined straight into the WHERE text. A null id gives "id = " with nothing
			// after it.
			database.SetWhere("id = " + id);
			ArrayList lista_query = database.EjecutaSelect();
			// Errors from the select are always added to err, even when the select succeeds.
			err.AddListaErrores(database.GetError().GetLista());
			return lista_query;
		} // Fin ConsultaBD()
		
		/// <summary>
		/// Establece los campos con los que se realizará el select y las tablas sobre las que se realiza.
		/// </summary>
		private void Seleccionar()
		{
			//Se establecen los campos en el select.
			#region Campos
			string campos_seleccionados = "id, altura, diametro_boq_grande, diametro_boq_peque, inyeccion_fertilizante, m_entre_aspersores, ";
			campos_seleccionados += "m_entre_lineas, programador, triangular, bombeo, caudal_nominal, eficiencia, presion_nominal";
			database.SetSelect(campos_seleccionados);
			#endregion
			//Se establecen las filas de las que se desea extraer la consulta.
			database.SetFrom("riego_aspersion","","");
		} // Fin Seleccionar()

		/// <summary>
		/// Inicializa los atributos de la clase.
		/// </summary>
		public void CleanRiegoAspersion()
		{
            A_altura = null;
            A_diametroBoqGrande = null;
            A_diametroBoqPeque = null;
            A_inyeccionFertilizante = false;
            A_mEntreAspersores = null;
            A_mEntreLineas = null;
            A_programador = false;
            A_triangular = false;
            A_caudalNominal = null;
            // bombeo, eficiencia and presion are cleared by the base class. err.Clean runs
            // last, so it also discards errors from earlier calls.
            base.CleanRiegoAspersionGoteo();
            err.Clean();
		} // Fin CleanRiegoAspersion()

        #region GetObjectData
        /// <summary>
        /// This deserializing constructor reads nothing from info and skips InitParameters, so a
        /// deserialized object keeps only its field defaults.
        /// </summary>
        protected RiegoAspersion(SerializationInfo info, StreamingContext context) { }

		/// <summary>
		/// The callers must have serialization-formatter permission. The key names added below form
		/// the serialized contract.
		/// </summary>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
		public override void GetObjectData ( SerializationInfo info, StreamingContext context)
		{
            info.AddValue("Id", A_id);
            info.AddValue("Altura", A_altura);
            info.AddValue("DiametroBoqGrande", A_diametroBoqGrande);
            info.AddValue("DiametroBoqPeque", A_diametroBoqPeque);
            info.AddValue("InyeccionFertilizante", A_inyeccionFertilizante);
            info.AddValue("mEntreAspersores", A_mEntreAspersores);
            info.AddValue("mEntreLineas", A_mEntreLineas);
            info.AddValue("Programador", A_programador);
            info.AddValue("Triangular", A_triangular);
            info.AddValue("Bombeo", A_bombeo);
            info.AddValue("CaudalNominal", A_caudalNominal);
            info.AddValue("Eficiencia", A_eficiencia);
            info.AddValue("PresionNominal", A_presionNominal);
            info.AddValue("Parcela", A_IdParcela);
            info.AddValue("TipoRiego", A_obj_tipoRiego);
            info.AddValue("Error", err);
		} // Fin GetObjectData()
        #endregion GetObjectData

	} // Fin class RiegoAspersion
}
