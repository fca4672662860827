using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace QUAVALIO
{
	/// <summary>
	/// Esta clase contendra informacion especifica sobre el uso agricola. 
	/// Implementa los metodos necesarios para cargar y guardar el objeto UsoAgricola
	/// Recoje la información de la capa de datos, eliminando la dependencia de la clase
	/// AccesoDB a la BD sgipac. La SERIALIZES.

	/// </summary>
	
	/// <summary>
	/// Clase UsoAgricola.
	/// Este objeto es utilizado en la aplicación de 
	/// definición del regadío, para guardar información de los usos agrícolas. 
	/// Es utilizado por el objeto Solicitud, ya que SOLO los usos agrícolas se pueden 
	/// incluir en las parcelas CON RIEGOS.
	/// </summary>
	[Serializable]
	public class UsoAgricola:Uso, ISerializable
	{
		/// <summary>
		/// Log del Uso Agricola
		/// </summary>
		private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger("UsoAgricola");

		/* Esta variable marca el número de filas que devuelve seleccionar */
		private const int filas_seleccionadas=1;
		/* Esta variable marca el campo por el que se va a buscar */
		private const string campo="id";

		// Coeficiente de amortizacion del uso
		private System.Nullable<double> A_coef_amortizacion    = null;

		// Superficie del uso
		private System.Nullable<double> A_superficie = 0;

		// Lista de cultivos del uso
		private ArrayList A_ListaCultivos = new ArrayList();

		// Resumen de los nombres de los cultivos del uso
		private string A_NombresCultivos = "";

		// Relacion uso-tipo de riego-parcela
		private RelTipoRiegoParcela A_obj_relTipoRiegoParcela;

		private static System.Nullable<int> A_coefAmortizacion_tamanyo = null;

		private static System.Nullable<int> A_coefAmortizacion_pDecimal  = null;

		private static System.Nullable<int> A_superficie_tamanyo = null;

		private static System.Nullable<int> A_superficie_pDecimal  = null;

		private static System.Nullable<int> A_superficie_rInferior = null;

		private static System.Nullable<int> A_superficie_rSuperior  = null;

		private static string A_TipoUso   = "";

		private static bool check_init = false;

		/// <summary>
		/// El método nos da la supercicie regable de la parcela actual
		/// </summary>
		/// <returns></returns>
		public double GetSupRiegoParcela()
		{
			if (A_IdParcela!=null)
			{
				database.SetSelect("sup_riego");
				database.SetFrom("parcela","","");
				database.SetWhere("id = "+A_IdParcela);
				
				ArrayList lista=database.EjecutaSelect();
				err.AddListaErrores(database.GetError().GetLista());
				IEnumerator enumerador=lista.GetEnumerator();
				if (lista.Count>0)
				{
					// Only the first row is read. When there is no plot id or no row, the
					// irrigable area counts as 0.
					enumerador.MoveNext();
					Hashtable hash=(Hashtable)enumerador.Current;
					return double.Parse(hash["sup_riego"].ToString());

				}
			}

			return 0;
		}


        /// <summary>
        /// Constructor por defecto de la clase UsoAgricola
        /// </summary>
        public UsoAgricola()
		{
			A_obj_relTipoRiegoParcela=new RelTipoRiegoParcela();

			InitParameters();
		}

		/// <summary>
		/// Este metodo carga el fichero de configuracion uso_agricola_conf.xml para poder volcar su contenido a la clase 
		/// el fichero debe estar en system/configura/UsoAgricola_conf.xml
		/// </summary>
		private void InitParameters()
		{
			//obtengo la informacion que me interesa del fichero de configuracion
			string fichero = "UsoAgricola_conf.xml";
			// The limits are static and read from the configuration file only once per process.
			// After that, every instance reuses them, and changes to the file are not picked up
			// until the process restarts.
			if(!check_init)
			{   
				A_coefAmortizacion_tamanyo = Utilidades.GetVariableXml(fichero,"coef_amortizacion","tamanyo");

				A_coefAmortizacion_pDecimal = Utilidades.GetVariableXml(fichero,"coef_amortizacion","parteDecimal");


				A_superficie_tamanyo = Utilidades.GetVariableXml(fichero,"superficie","tamanyo");

				A_superficie_pDecimal = Utilidades.GetVariableXml(fichero,"superficie","parteDecimal");


				A_superficie_rInferior = Utilidades.GetVariableXml(fichero,"superficie","rangoInferior"); 

				A_superficie_rSuperior = Utilidades.GetVariableXml(fichero,"superficie","rangoSuperior"); 


				
				A_TipoUso = Utilidades.GetCadenaXml(fichero,"tipo","denominacion");    

				check_init = true;
			}

			// This runs on every construction, including after the first, so every instance gets
			// the type name read from the configuration.
			base.SetTipo(A_TipoUso);
		}


		/**
		 * Este método se encarga de cargar en el objeto toda la información relativa al UsoAgricola dado su identificador único.
		 * @param id El identificador único del UsoAgricola.
		 * @return True si la carga se produce sin error, False en otro caso.
		 */
		public bool LoadUsoAgricola(int? id)
		{
			_logger.Info("LoadUsoAgricola de Uso Agricola");

			// Limpiar los datos del objeto
			CleanUsoAgricola();

			// Comprobar si el id es nulo.
			if(id!=null)
			{
				// Comprobar si se cargan bien los Datos.
				if(base.LoadUso(id)==false)
				{
					// Establecer Codigo de Error.
					err.SetCodigo("UsoAgricola-LoadUsoAgricola-int?-1");
					return false;
				}
				// Comprobar si el objeto existe en la Base de Datos
				else if(Existe(id)==true)
				{
					// Realizar consulta por campo id y valor id
					ArrayList lista_query_loaduso_agricola=ConsultaBD(id);

					// Comprobar si se puede seleccionar una fila de todas las devueltas.
					if (SeleccionarFila(lista_query_loaduso_agricola)==true)
					{
						GetCultivosUso(id);
						_logger.Info("Bien Recuperados Los Cultivos "+A_ListaCultivos.Count.ToString());
						
						return true;
					}
					// Se establece Codigo de Error.	
					else
					{
						err.SetCodigo("UsoAgricola-LoadUsoAgricola-int?-2");
						return false;
					}
				} 
				// Se establece Codigo de Error
				else
				{
					err.SetCodigo("UsoAgricola-LoadUsoAgricola-int?-3");
					return false;
				}
			}  
			// Se establece Codigo de Error
			else
			{
				err.SetCodigo("UsoAgricola-LoadUsoAgricola-int?-4");
				return false;
			}


		}

		/// <summary>
		/// Carga el objeto con los datos de la consulta sql pasada por parámetro
		/// </summary>
		/// <param name="hash_valores"></param>
		/// <returns></returns>
		public bool LoadUsoAgricola(Hashtable hash_valores)
		{
			_logger.Info("LoadUsoAgricola de Uso Agricola parametro hash_valores");
			// Limpiar los datos del objeto
			CleanUsoAgricola();

			_logger.Info("Limpiado el Uso Agricola Existente Entro en Escribir Atributos");

			// Asignar los valores de los campos del objeto
			if(EscribirAtributos(hash_valores) == true)
			{
				_logger.Info("Escritos los atributos");

				return true;

			}
			else
			{
				// Codigo de Error
				err.SetCodigo("UsoAgricola-LoadUsoAgricola-Hashtable-1");
				return false;
			}
		}


		/** 
		 * Método para cargar datos del objeto con los datos de la consulta sql pasada por parámetro,
		 * pero además indica que los usos agrícolas deberían llevar los nombres de los usuarios.
		 */
		 public bool LoadUsoAgricolaWithUsuarios(Hashtable hash_valores)
		{
			_logger.Info("LoadUsoAgricola de Uso Agricola parametro hash_valores");
			// Limpiar los datos del objeto
			CleanUsoAgricola();

			// Establecemos la bandera.
			withNombreUsuarios=true;

			_logger.Info("Limpiado el Uso Agricola Existente Entro en Escribir Atributos");

			// Asignar los valores de los campos del objeto
			if(EscribirAtributos(hash_valores)==true)
			{
				_logger.Info("Escritos los atributos");

				return true;

			}
			else
			{
				// Codigo de Error
				err.SetCodigo("UsoAgricola-LoadUsoAgricola-Hashtable-1");
				return false;
			}
		}

		/// <summary>
		/// Comprueba que la consulta ha devuelto una única fila y asigna sus valores al objeto
		/// </summary>
		/// <param name="lista_query">Resultado de la consulta</param>
		/// <returns>True si se ha podido asignar la fila, false en otro caso</returns>
		private bool SeleccionarFila(ArrayList lista_query)
		{
			try
			{
				// Exactly one row is required. Zero rows or duplicates both count as failure, and
				// any exception while parsing is also reported as false.
				if (lista_query.Count==filas_seleccionadas)
				{
					Hashtable hash_valores=Utilidades.LeerArray(lista_query);

					if (EscribirAtributos(hash_valores)==true)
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
		/// Se asignan los valores a las variables del objeto 
		/// </summary>
		/// <param name="hash_valores">Valores a asignar</param>
		/// <returns></returns>
		private bool EscribirAtributos(Hashtable hash_valores)
		{
			_logger.Info("Entro en escribir Atributos Uso Agricola");

			// Guardar el identificador del uso
			A_id = int.Parse(hash_valores["id_uso"].ToString());
			// Cargar los datos del padre.
			_logger.Info("Antes de Cargar Uso");
			
			// The parent data is reloaded from id_uso even when the row came from a query result.
			// Its return value is ignored, so a missing parent row does not stop the load.
			base.LoadUso(A_id);
	
			_logger.Info("Despues de Cargar Uso");
			
			// Guardar el valor del coeficiente de amortización
			if(hash_valores["coef_amortizacion"].ToString().Length>0)
			{
				A_coef_amortizacion = Double.Parse(hash_valores["coef_amortizacion"].ToString());
			}

			
			// Guardar el valor de la superficie
			if(hash_valores["superficie"].ToString().Length>0)
			{
				A_superficie=double.Parse(hash_valores["superficie"].ToString());
			}

			// Comprobar si la clave ajena es no nula (es decir tiene relación con una RelTipoRiegoParcela)
			if(hash_valores["id_rel_tipo_riego_parcela"].ToString().Length>0)
			{
				int? id_X=int.Parse(hash_valores["id_rel_tipo_riego_parcela"].ToString());
				A_obj_relTipoRiegoParcela.LoadRelTipoRiegoParcela(id_X);
			}

			
			// Cargo la Lista de Cultivos del Uso
			GetCultivosUso(A_id);	

			return true;
		}


		/**
		 * Método para leer y cargar la lista de los Cultivos asociados al Uso Agricola.
		 * @param idUso El identificador del Uso Agricola del cual leer sus cultivos.
		 */
		private void GetCultivosUso(int? idUso)
		{
			_logger.Info("Intento Cargar la Lista de Cultivos del Uso Agricola");
	
			// Si no tiene cultivos, los cargo, en caso de que si tenga, no vuelvo a consultar
			if (A_ListaCultivos.Count==0)
			{
				UsoCultivoAgricola[] lista_cultivos=null;

				ListaUsoCultivo lista=new ListaUsoCultivo(false);
		
				string cond_query=lista.GetWhere();
				//Monto los filtros que me interesan
				cond_query=cond_query+" AND uso_cultivo.id_uso_agricola = "+idUso;
				lista.SetWhere(cond_query);
				lista.EjecutaSelect();

                lista_cultivos = lista.LoadUsoCultivo();


                if (lista_cultivos != null)
				{
					for (int i=0;i<lista_cultivos.Length;i++)
					{
                        //Aquí metemos al Uso los valores UsoCultivo que pertenecen a él.
                        A_ListaCultivos.Add(lista_cultivos[i]);
                    }
				}

				_logger.Info("Bien Recuperados Los Cultivos "+A_ListaCultivos.Count.ToString());
			}  
		}

		/// <summary>
		/// Devuelve el numero de cultivos que tiene el uso agricola
		/// </summary>
		/// <returns></returns>
		public int GetTotalNumeroCultivos()
		{
			return A_ListaCultivos.Count;

		}

		/// <summary>
		/// Devuelve una lista de cultivos que tiene el uso agricola
		/// </summary>
		/// <returns></returns>
		public UsoCultivoAgricola[] GetCultivos()
		{
			UsoCultivoAgricola[] UsoCult_array=new UsoCultivoAgricola[A_ListaCultivos.Count];
			for (int i=0;i< A_ListaCultivos.Count;i++)
			{
				UsoCult_array[i]=(UsoCultivoAgricola)(A_ListaCultivos[i]);
				
				// Appends to the summary without clearing it first, so repeated calls grow the
				// string. Each entry has the form "name - sowing date | ".
				A_NombresCultivos=A_NombresCultivos+UsoCult_array[i].GetNombreCultivo()+" - "+UsoCult_array[i].GetFechaSiembra()+" | ";
				_logger.Debug("*****SACANDO LOS VALORES DE LOS CULTIVOS "+UsoCult_array[i].GetNombreCultivo());
			}
			
			return UsoCult_array;
        }


        /// <summary>
        ///   Método de acceso al atributo coefAmortizacion
        /// </summary>
        public System.Nullable<double> GetCoefAmortizacion()
		{
			return A_coef_amortizacion;
		}

		/// <summary>
		///   Método de acceso al atributo superficie
		/// </summary>
		public System.Nullable<double> GetSuperficie()
		{
			return A_superficie;
		}


		/// <summary>
		/// Metodo de consulta de la relación tipo de riego parcela del uso agricola
		/// </summary>
		/// <returns>Objeto RelTipoRiegoParcela del uso agricola</returns>
		public RelTipoRiegoParcela GetRelTipoRiegoParcela()
		{
			// A relation that was never loaded has a null id and is reported as absent.
			if(A_obj_relTipoRiegoParcela.GetId()!=null)
			{
				return A_obj_relTipoRiegoParcela;
			}
			else
			{
				err.SetCodigo("UsoAgricola-GetRelTipoRiegoParcela-1");
				return null;
			}
		}


		/// <summary>
		/// Metodo para establecer y relacionar la transacción en caso de ser necesario
		/// </summary>
		/// <returns></returns>
		public int? AddNumTransaccion() 
		{
			A_numTransaccion=database.AddTransaccion();
			return A_numTransaccion;
		}


		/// <summary>
		/// Método que guarda en la base el objeto actual UsoAgrícola.
		/// </summary>
		/// <returns>Si todo ha ido bien, devuelve true. Si no, false.</returns>
		public bool SaveUsoAgricola()
		{

			int? id_X=A_obj_relTipoRiegoParcela.GetId();

			_logger.Info("Entro en grabar Uso Agricola");

			// CleanUsoAgricola leaves the area null. A cleaned object therefore cannot be saved
			// until SetSuperficie or a load assigns an area, and the error code is
			// UsoAgricola-SaveUsoAgricola-6.
			if(A_superficie!=null)
			{	
				if(A_id!=null)
				{
					if(Existe(A_id)==true)
					{
						// Guardar en la base de datos los datos del uso
						if(base.SaveUso()==true)
						{
							// Actualizar en la base de datos
							if(Actualizar()==true)
							{
								return true;
							}
							else 
							{
								err.SetCodigo("UsoAgricola-SaveUsoAgricola-1");
								_logger.Debug("UsoAgricola-SaveUsoAgricola-1");
								return false;
								
							}
						}
						else
						{
							err.SetCodigo("UsoAgricola-SaveUsoAgricola-2");
							_logger.Debug("UsoAgricola-SaveUsoAgricola-2");
							return false;
							
						}
					}
					else 
					{
						err.SetCodigo("UsoAgricola-SaveUsoAgricola-3");
						_logger.Debug("UsoAgricola-SaveUsoAgricola-3");
						return false;
					}
				}
				else
				{
					// A new use stores its parent row first, so A_id is available for the
					// uso_agricola insert in Insertar.
					if(base.SaveUso()==true)
					{
						// Inserto los datos del uso en su correspondiente tabla
						if(Insertar()==true)
						{
							return true;
						}
						else 
						{
							err.SetCodigo("UsoAgricola-SaveUsoAgricola-4");
							_logger.Debug("UsoAgricola-SaveUsoAgricola-4");
							return false;
						}
					}
					else
					{
						err.SetCodigo("UsoAgricola-SaveUsoAgricola-5");
						_logger.Debug("UsoAgricola-SaveUsoAgricola-5");
						return false;
					}
				}
			} 
			else
			{
				err.SetCodigo("UsoAgricola-SaveUsoAgricola-6");
				_logger.Debug("UsoAgricola-SaveUsoAgricola-6");
				return false;
			}
		}

		/// <summary>
		/// Metodo que actualiza los datos del uso agricola en la tabla uso_agricola, 
		/// la superficie del uso agricola se actualiza en otro momento a traves 
		/// del método UpdateSuperficie(float superficie).
		/// </summary>
		/// <returns>Si todo ha ido bien, devuelve true. En otro caso, false.</returns>
		private bool Actualizar()
		{
			int? id_X=A_obj_relTipoRiegoParcela.GetId();

			database.SetUpdate("uso_agricola");
						
			// The area is left out here on purpose. It is written only through UpdateSuperficie,
			// so a save of an existing use never changes its area.
			string modificaciones="coef_amortizacion = " + database.DoubleToNumeric(A_coef_amortizacion) +
					      ", id_rel_tipo_riego_parcela = "+Utilidades.ComprobarClaveAjena(id_X);

			database.SetModificaciones(modificaciones);
			database.SetWhere("id_uso = "+A_id);

			int resultado;
			if (A_numTransaccion!=null)
			{
				resultado=int.Parse(database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString())).ToString());
			}
			else
			{
				resultado=database.EjecutaUpdate();
			}

			if(resultado!=-1)
			{
				return true;
			}
			else
			{
				err.AddListaErrores(database.GetError().GetLista());
				return false;
			}
		}




		/// <summary>
		/// Método que actualiza únicamente la superficie del uso.
		/// </summary>
		/// <param name="superficie">Varible en la que se indica la superficie.</param>
		/// <returns></returns>
		public bool UpdateSuperficie(double? superficie)
		{
			object return_value;

			// This checks the stored area, not the argument, so the update fails on a freshly
			// cleaned object even when a valid superficie is passed. The statement is only queued:
			// A_numTransaccion must already be set, or int.Parse of the empty string throws.
			if(A_superficie!=null && A_id!=null) 
			{   
				if(Existe(A_id)==true)
				{
					database.SetUpdate("uso_agricola");
					database.SetModificaciones("superficie = " + database.DoubleToNumeric(superficie));
					database.SetWhere("id_uso = "+A_id);
					// Returns -1 when the statement cannot be added to the transaction.
					return_value=database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
					if (int.Parse(return_value.ToString())==-1)
					{
						err.AddListaErrores(database.GetError().GetLista());
						err.SetCodigo("UsoAgricola-UpdateSuperficie-1");
						return false;
					}

					return true;
					
				}
				else
				{
					err.SetCodigo("UsoAgricola-UpdateSuperficie-2");
					return false;
				}
			}
			else
			{
				err.SetCodigo("UsoAgricola-UpdateSuperficie-3");
				return false;
			}

		}

		/// <summary>
		/// Método que inserta un uso agrícola nuevo cuando no existía en la tabla uso agricola.
		/// </summary>
		/// <returns>Si todo ha ido bien, devuelve true. En otro caso, false.</returns>
		private bool Insertar()
		{
			int return_value=0;

			int? id_X=A_obj_relTipoRiegoParcela.GetId();

			_logger.Info("Entro en Insertar de Uso Agricola");

			// Asignacion del nombre de la tabla
			database.SetInsert("uso_agricola");
			_logger.Debug("Preparo la cadena sql de insertar en la bd");
			// Asignación de las capos (escolares) a insertar los datos del cultivo

			string campos="id_uso, coef_amortizacion, superficie, id_rel_tipo_riego_parcela ";
			
	
			_logger.Debug("asigno la cadena de insertar");
			database.SetInsertCampos(campos);
			// Asignación de los valores de los campos de todas las propiedades del cultivo
			string valores =""+A_id+","+database.DoubleToNumeric(A_coef_amortizacion)+","+database.DoubleToNumeric(A_superficie);
			
			valores=valores+", "+Utilidades.ComprobarClaveAjena(id_X);

			_logger.Debug("Asigno los valores de los campos a insertar");
			database.SetInsertValores(valores);
			
			_logger.Debug("Miro a ver si hay transacción");
			// Miro a ver si lo debo añadir a transaccion o realizarlo ahora
			if (A_numTransaccion!=null)
			{	
				_logger.Debug("Hay transacción en la base de datos añado el insert a la transacción");
				// Ejecucion de la insercion
				object id_last=database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
				
				// With a transaction, -1 marks a failed insert. The id is then cleared so that a
				// later save tries to insert again rather than update.
				return_value=int.Parse(id_last.ToString());
				_logger.Debug("Recupero el valor Id devuelto por el insert");
			
				// Lanza un mensaje si no se ha podido insertar
				if (return_value==-1)
				{
					_logger.Debug("Error al hacer el insert");
					err.AddListaErrores(database.GetError().GetLista());
					A_id=null;
					_logger.Debug(database.GetError().GetLista());
					return false;
				}
				else
				{
					_logger.Debug("Correcta la inserción de datos del uso agricola");
					return true;
				}
			}
			else 
			{

				//Ejecutamos la inserción 
				if ( (database.EjecutaInsert())!=-1)
				{
					_logger.Debug("Correcta la inserción de datos del uso agricola Sin transaccion");
					//Devolvemos TRUE si todo fué bien
					return true;
				}
				else
				{	
					_logger.Debug("Error en la inserción de datos del uso agricola sin transaccion");
					err.AddListaErrores(database.GetError().GetLista());
					_logger.Debug(database.GetError().GetLista());
					return false;
				}
			}
		}


		/// <summary>
		/// Método que elimina de la base de datos este objeto UsoAgricola
		/// </summary>
		/// <returns>Si todo ha ido bien, devuelve true. En otro caso, false.</returns>
		public bool DeleteUsoAgricola()
		{

			// Si el id no es nulo (o sea se relaciona con una información de UsoAgricola no nueva ya en base de datos)
			// entonces voy al metodo de Eliminación del padre...
			// con esto consigo eliminar los datos de uso_agricola y de uso de manera atómica
			if(this.Existe(A_id)==true)
			{
				// Si no me ha ido bien en eliminar en su padre...
				if (base.DeleteUso()==false) 
				{
					err.SetCodigo("UsoAgricola-DeleteUsoAgricola-1");
					return false;
				}
				else
				{
					// Si todo ha ido bien, limpio los datos del objeto...
					CleanUsoAgricola();
					return true;
				}
			}
			// ...si no hay ningún registro (en nuestro caso, no estoy actualizando sino inertando) con Id

			else
			{
				err.SetCodigo("UsoAgricola-DeleteUsoAgricola-2");
				return false;
			}
		}


		/// <summary>
		/// Método de modificación del atributo superficie
		/// </summary>
		/// <param name="superficie">valor que quieres establecer</param>
		/// <returns></returns>
		public bool SetSuperficie(double? superficie)
		{
			if(Utilidades.ComprobarFormatoNumerico(superficie,A_superficie_tamanyo,A_superficie_pDecimal) )
			{
				// The lower bound is inclusive and the upper bound exclusive. If the configuration
				// leaves a bound unset, the lifted comparison with null is false and the value is
				// rejected.
				if(superficie>=A_superficie_rInferior && superficie<A_superficie_rSuperior)
				{
					//Comprobamos que la parcela tiene superficie disponible como para asignársela a ese uso
					if(ComprobarSupRegableAgregandoUso(superficie))
					{
						A_superficie=superficie;
						return true;
					}
					else
					{
						err.SetCodigo("UsoAgricola-SetSuperficie-1");
						return false;
					}
				}
				else
				{
					err.SetCodigo("UsoAgricola-SetSuperficie-2");
					return false;
				}
			}
			else
			{
				err.SetCodigo("UsoAgricola-SetSuperficie-3");
				return false;
			}
		}

		/// <summary>
		///	Este método devuelve si cada vez que se hace variación, la suma de superficie 
		///	de los usos NO sobrepasa la superficie total de riego de la parcela
		/// </summary>
		/// <returns>Si la parcela tiene superficie disponible para guardar un uso, true, si no false</returns>
		public bool ComprobarSupRegableAgregandoUso(double? superficie)
		{
			double? aux=0;

			//Calculamos cuanta superficie disponible queda en la parcela para ese uso
			double sup_riego_parcela=GetSupRiegoParcela();
			//Hacemos la suma de todos los usos de la parcela
			double sum_sup_riego_parcela=SumaSupRiegoUsos();


			// Si la suma es distinta de -1 (por que -1 indica error)
			if(sum_sup_riego_parcela!=-1)
			{
				// 1)Si el id del uso no es nulo, el uso ya está guardado, por tanto se suma el nuevo
				// valor de la superficie a la superficie de los demás usos de la parcela, sin contar
				// el registro actual.
				if(A_id!=null)
				{	
					// For a stored use, the new area replaces its old one instead of adding to it:
					// the other active uses are summed without this id. For example, with 10 ha
					// irrigable, 6 ha in other uses and this use moving from 3 to 4 ha, the check
					// is 4 + 6 = 10 <= 10, which is accepted. If the query returns no rows the sum
					// is null, so aux is null and the comparison below fails.
					aux= superficie+GetSuperficieUsosPorParcelaExceptoIdActual();
				}
				else
				{
					// 2)Si el id del uso es nulo, el uso aún no se ha guardado. Sin transacción,
					// se suma el nuevo valor a la suma de superficie de todos los usos de la parcela;
					// con transacción abierta, solo se tiene en cuenta el nuevo valor.
					if(A_numTransaccion==null)
					{ 
						aux= superficie+sum_sup_riego_parcela;
					}
					else
					{
						aux=superficie;
					}
				}


				// El valor resultante se compara con la superficie regable
				// que tiene la parcela, y si es inferior o igual significa que no hay problema en asignarle
				// este valor al uso, devolviendo true
				if(aux<=sup_riego_parcela)
				{
					return true;
				}
				else
				{
					err.SetCodigo("UsoAgricola-ComprobarSupRegableAgregandoUso-1");
					return false;
				}
			}
			else
			{
				err.SetCodigo("UsoAgricola-ComprobarSupRegableAgregandoUso-2");
				return false;
			}
		}


		/// <summary>
		/// Este método nos devuelve la superficie de los usos agrícolas asociados a la parcela del id dado.
		/// </summary>
		/// <param name="idParcela"></param>
		/// <returns></returns>
		public double? GetSuperficieUsosPorParcela(int? idParcela)
		{
		
			database.SetSelect("sum(uso_agricola.superficie)");
			database.SetFrom("uso, parcela, uso_agricola, uso_activo","","");
			database.SetWhere("uso.id_parcela = parcela.id and uso.id= uso_activo.id_uso and uso.id = uso_agricola.id_uso and parcela.id = "+idParcela);
			
		
			ArrayList lista=database.EjecutaSelect();
			err.AddListaErrores(database.GetError().GetLista());
		
			//Comprobamos la lista
			if(lista.Count>0)
			{
				//obtenemos la sup del uso
				Hashtable hash=Utilidades.LeerArray(lista);

				// En el caso de que no haya superficie disponible en cultivos similares se envía como disponible 0
				if(hash["sum_uso_agricola_superficie"] == null || hash["sum_uso_agricola_superficie"].ToString()=="" )
				{
					return 0;
				}
				else
					return double.Parse(hash["sum_uso_agricola_superficie"].ToString());
			}
			else  return null;
		}

		/// <summary>
		/// Este método nos devuelve la superficie que tienen todos los usos agrícolas
		/// de una parcela exceptuando el que tiene el identificador actual.
		/// </summary>
		/// <returns></returns>
		public double? GetSuperficieUsosPorParcelaExceptoIdActual()
		{
            
            ArrayList lista_bd = new ArrayList();

            database.SetSelect("sum(uso_agricola.superficie)");

			database.SetFrom("uso, parcela, uso_agricola, uso_activo","","");

			// Como solo quiero sumar los usos que pertenezcan a la parcela actual, exceptuando
			// el que tenga el id actual del uso, esto se deberá a que cuando se actualiza, hay que 
			// restarle al sum de la superficie de los usos de la parcela el valor de la superficie actual
			// que tenga el objeto "usoagricola" y se le tendra que sumar el nuevo valor cuando se haga el 
			// guardado del mismo, así evitaremos errores de sumas incorrectas y también de superficies 
			// disponibles en la parcela

			database.SetWhere("uso.id_parcela = parcela.id and uso.id = uso_activo.id_uso and uso.id = uso_agricola.id_uso and parcela.id = "+A_IdParcela+" and uso_agricola.id_uso <> "+A_id);


            // Inside a transaction the select runs through it, and the result is cast to a list of
            // rows.
            if ( A_numTransaccion != null )
            {
                object query = database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
                lista_bd = (ArrayList)query;
            }
            else
            { 
                lista_bd = database.EjecutaSelect();
                err.AddListaErrores(database.GetError().GetLista());
            }
				
			
			if (lista_bd.Count > 0)
			{
				//obtenemos la sup del uso
				Hashtable hash=Utilidades.LeerArray(lista_bd);

				// En el caso de que no haya superficie disponible en cultivos similares se envía como disponible 0
				if(hash["sum_uso_agricola_superficie"] == null || hash["sum_uso_agricola_superficie"].ToString()=="" )
				{
					return 0;
				}
				else
					return double.Parse(hash["sum_uso_agricola_superficie"].ToString());
			}
			else  return null;
		}


		/// <summary>
		/// Obtiene la superficie de riego de la parcela o null si la consulta no devuelve datos.
		/// </summary>
		/// <param name="idParcela"></param>
		/// <returns>Superficie de riego de la parcela o null si no hay datos.</returns>
		public double? GetSuperficieParcela(int? idParcela)
		{
			//Consigo de la base de datos el valor de la superficie regada de la parcela
			database.SetSelect("sup_riego");
			database.SetFrom("parcela","","");
			database.SetWhere("id = "+idParcela);
				
			ArrayList lista=database.EjecutaSelect();
			err.AddListaErrores(database.GetError().GetLista());
				
			// Comprobamoslista
			if(lista.Count>0)
			{
				//obtenemos la sup del uso
				Hashtable hash=Utilidades.LeerArray(lista);
				double sup_riego_parcela=double.Parse(hash["sup_riego"].ToString());

				return sup_riego_parcela;
			}
			else
			{
			return null;
			}
		}



		/// <summary>
		/// Este método devuelve si la parcela tiene superficie aún disponible para poder
		/// asignarle ese tipo de uso
		/// </summary>
		/// <returns></returns>
		public bool ComprobarSupRegableDisponible()
		{
			//Calculamos cuanta superficie queda en la parcela para ese uso
			double sup_riego_parcela = GetSupRiegoParcela();
			
			//Hacemos la suma de todos los usos de la parcela
			double sum_sup_riego_parcela = SumaSupRiegoUsos();

			// Si la suma es distinta de -1 (por que -1 indica error)
			if(sum_sup_riego_parcela!=-1)
			{
				// Se comparan los datos de la superficie del riego de la parcela con la 
				// total de la suma de los usos de la parcela, si la suma es mayor significa que
				// es superior a la máxima asignable
				if(sum_sup_riego_parcela<=sup_riego_parcela)
				{
					return true;
				}
				else
				{
					err.SetCodigo("UsoAgricola-ComprobarSupRegableDisponible-1");
					return false;
				}
			}
			else
			{
				err.SetCodigo("UsoAgricola-ComprobarSupRegableDisponible-2");
				return false;
			}
		}



		/// <summary>
		///   Este metodo devuelve la suma del total de la superficie de riego de la parcela
		///   para cada uso agricola de la misma
		/// </summary>
		/// <returns>Devuelve la superficie</returns>
		public double SumaSupRiegoUsos()
		{
            
			double SumaSupRegable = 0;
			//Hacemos la suma de la superficie de riego por usos de cada parcela
			database.SetSelect("sum(uso_agricola.superficie)");
			database.SetFrom("parcela, uso, uso_agricola, uso_activo","","");
			
			int? idParcela=A_IdParcela;
			
			if(idParcela!=null)
			{
				database.SetWhere("parcela.id = uso.id_parcela and uso.id = uso_activo.id_uso and uso.id = uso_agricola.id_uso and uso.id_parcela ="+idParcela);
				database.SetGroupBy("parcela.id");

				ArrayList array_lista=database.EjecutaSelect();
				err.AddListaErrores(database.GetError().GetLista());
				
				IEnumerator enumerador=array_lista.GetEnumerator();
				
				//Recorremos el array list y cargamos los datos que nos interesan con un hash por cada registro
				for (int i=1;i<=array_lista.Count;i++)
				{
					enumerador.MoveNext();
					Hashtable hash=(Hashtable)enumerador.Current;
					
					_logger.Debug("Valor devuelto de Suma de todas las superficies de los usos agricolas "+hash["sum_uso_agricola_superficie"].ToString());

					// An empty sum means the plot has no active agricultural uses, so it is
					// treated as 0.
					if(hash["sum_uso_agricola_superficie"].ToString().Length>0)
					{
						SumaSupRegable=double.Parse(hash["sum_uso_agricola_superficie"].ToString());
					}
					else
					{
						SumaSupRegable = 0;
					}
				}
			
				return SumaSupRegable;
			}
			else
			{
				err.SetCodigo("UsoAgricola-SumaSupRiegoUsos-1");
				return -1;
			}
		}


		/// <summary>
		///   Método que me calcula la superficie que le queda aún por asignar a la parcela
		///   Para que nunca pueda haber más superficie del tipo de uso que la superficie disponible
		///   en la parcela.
		/// </summary>
		/// <returns>Double con la cantidad restante de superficie a asignar</returns>
		public double? SupQueQuedaPorAsignar()
		{
			// En este caso solo se mira cuanta superficie tiene la parcela
			// todavía libre para poder asignar usos, el método anterior, por
			// ejemplo lo usa el método ComprobarSupRegableAgregandoUso, que permite
			// saber a la hora de que un usuario quiere asignar superficie
			// a un uso, cuanto de le queda por asignar a parcela sobre la superficie
			// total que se quiere asignar, devolviendo un booleano de si mediante
			// la suma de usos que ya tiene dicha parcela, se sobrepasa la superficie
			// que tiene la parcela con la superficie que se quiere asignar en curso

			double sup_regable=GetSupRiegoParcela();
			double suma_sup_riego_usos_parcela=SumaSupRiegoUsos();

			if(suma_sup_riego_usos_parcela!=-1)
			{
				// The result can be negative if the uses already exceed the irrigable area.
				double sup_q_queda = sup_regable-suma_sup_riego_usos_parcela;
				return sup_q_queda;
			}
			else
			{
				err.SetCodigo("UsoAgricola-SupQueQuedaPorAsignar-1");
				return null;
			}
		}


		/// <summary>
		///   Método de asignacion del atributo coefAmortizacion
		/// </summary>
		/// <param name="coefAmortizacion">valor que quieres establecer</param>
		/// <returns></returns>
		public bool SetCoefAmortizacion(double? coefAmortizacion)
		{
			bool cond = Utilidades.ComprobarFormatoNumerico(coefAmortizacion,
				A_coefAmortizacion_tamanyo,A_coefAmortizacion_pDecimal);

			if (cond)
			{
				A_coef_amortizacion=coefAmortizacion;
				return true;
			} else {   
				
				// El check ha ido mal. Se establece el código de error.
				err.SetCodigo("UsoAgricola-SetCoefAmortizacion-1");
				return false;

			}
		}

		/// <summary>
		/// Metodo de establecimiento de la relación tipo de riego parcela del uso agricola
		/// </summary>
		/// <param name="idRelTipoRiegoParcela">El id de la relación entre tipo de riego y parcela</param>
		/// <returns></returns>
		public bool SetRelTipoRiegoParcela(int? idRelTipoRiegoParcela)
		{
			if(A_obj_relTipoRiegoParcela.LoadRelTipoRiegoParcela(idRelTipoRiegoParcela))
			{
				return true;
			}
			else
			{
				err.SetCodigo("UsoAgricola-SetRelTipoRiegoParcela-1");
				return false;
			}
		}

		/// <summary>
		/// Metodo para establecer la transacción en caso de ser necesario.
		/// </summary>
		/// <param name="numTransaccion">Numero de la transacción</param>
		/// <returns></returns>
		public bool SetNumTransaccion(int? numTransaccion) 
		{
			A_numTransaccion=numTransaccion;
			return true;
		}

		/// <summary>
		/// Método que indica si el identificador único facilitado existe en la base de datos.
		/// </summary>
		/// <param name="id">El identificador único del UsoAgricola.</param>
		/// <returns>True si existe, false en otro caso.</returns>
		private bool Existe(int? id)
		{
			ArrayList listaSQL = ConsultaBD(id);

			// Si hay un registro correspondiente.
			if (listaSQL.Count>0) return true;
			else return false;
		}

		/// <summary>
		/// Realiza la consulta sql en la base de datos mediante el id pasado por parametro, busca
		/// en campo de tabla uso_agricola id_uso, donde id_uso = id_sql
		/// </summary>
		/// <param name="id">El identificador del UsoAgricola</param>
		/// <returns>La lista de resultados de la busqueda</returns>
		private ArrayList ConsultaBD(int? id)
		{
			ArrayList lista_bd=new ArrayList();

			// Toma los valores correspondientes para ser seleccionados.
			Seleccionar();

			// Comprueba si existe un registro con el Id dado.
			database.SetWhere("id_uso = "+id);
			

			// Comprobar si tiene una transacción abierta.
			if (A_numTransaccion!=null)
			{

				object query = database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
				lista_bd = (ArrayList)query;
			}
			else
			{
				lista_bd = database.EjecutaSelect();
			}	

			err.AddListaErrores(database.GetError().GetLista());

			return lista_bd;
		}



		/// <summary>
		/// Prepara los parámetros de la consulta SQL 
		/// </summary>
		private void Seleccionar()
		{
			// Seleccion de los campos (Escolares) a mostrar
			string campos="id_uso, coef_amortizacion, superficie, ";
			campos=campos+"id_rel_tipo_riego_parcela ";
			database.SetSelect(campos);
			// Nombre de la tabla a seleccionar.
			database.SetFrom("uso_agricola","","");
		}

		/// <summary>
		///   Método para limpiar el objeto.
		/// </summary>
		public void CleanUsoAgricola()
		{
			this.A_coef_amortizacion=null;

			this.A_superficie=null;

			A_ListaCultivos.Clear();

			// Clean objeto si existe
			A_obj_relTipoRiegoParcela.CleanRelTipoRiegoParcela();

			// Clean Padre
			base.CleanUso();

			err.Clean();
		}

		/// <summary>
		/// funciones utilizadas para serializar el objeto
		/// Funciones necesarias para serializar en la aplicacion web
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected UsoAgricola(SerializationInfo info, StreamingContext context)
		{

		}


		/// <summary>
		/// Contexo del Serializable
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand,SerializationFormatter=true)]
			public override void GetObjectData(SerializationInfo info,StreamingContext context)
		{

			base.GetObjectData(info, context);

			info.AddValue("CoefAmortizacion",A_coef_amortizacion);

			info.AddValue("Superficie",A_superficie);
            
            // ResumenCultivos is built only as a side effect of GetCultivos. Calling it here fills
            // A_NombresCultivos before line 1224 writes it, so this call must stay ahead of that
            // AddValue. Each call appends to the summary again rather than rebuilding it, so
            // serialising the same object twice repeats the crop names.
            if(A_ListaCultivos.Count > 0) 
			{
               info.AddValue("ListaCultivos",GetCultivos());
					
			}
			else
			{
				// An empty string stands in for an absent list, so the value type varies with the
				// content.
				info.AddValue("ListaCultivos","");
			}
			info.AddValue("ResumenCultivos",A_NombresCultivos);
			if(A_obj_relTipoRiegoParcela!=null)
			{
                
               info.AddValue("RelTipoRiegoParcela",A_obj_relTipoRiegoParcela);

                if(A_obj_relTipoRiegoParcela.GetTipoRiego()!=null)
				{
					info.AddValue("TipoRiego",A_obj_relTipoRiegoParcela.GetTipoRiego().GetRiego());
				}
				else
				{
					info.AddValue("TipoRiego","");
				}
			}
			else
			{
				info.AddValue("RelTipoRiegoParcela","");
				info.AddValue("TipoRiego","");
			}

        }

    }
}
