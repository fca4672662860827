using System;
using System.Collections;
using System.Data.SqlClient;
using System.Runtime.Serialization;

namespace QUAVALIO
{	
	[Serializable()]

	public class UsoGanadero : UsoGeneral, ISerializable
	{
		// VARIABLES
		// -- Variables privadas --
		private static readonly log4net.ILog _logger = 
			log4net.LogManager.GetLogger("UsoGanadero");
		private static string A_TipoUso="";
		private static bool check_init = false;
		// CONSTANTES
		// Número de filas que deben dar como resultado la consulta, para saber que existe _id en BD
		private const int filas_seleccionadas = 1;
		
        /// <summary>
        /// se inicializa el tipo de uso a partir del fichero de configuracion
        /// </summary>
        private void InitParameters()
        {
            // The type is read from the XML file only once per process and cached in static
            // fields, so later edits to the file are not seen. Every instance still calls SetTipo
            // with the cached value.
            if (!check_init)
            {
                string xml_config_file = "UsoGanadero_conf.xml";
                A_TipoUso = Utilidades.GetCadenaXml(xml_config_file,
                  "tipo", "denominacion");
                
                check_init = true;
            }
            SetTipo(A_TipoUso);
        }
        
		/// <summary>
		/// Constructor de UsoGanadero
		/// </summary>
		public UsoGanadero()
		{
            InitParameters();
		}

        /// <summary>
        /// Actualiza el número de transaccion para el update
        /// </summary>
        /// <returns>numero de la transaccion</returns>
        public int? AddNumTransaccion()
        {
            // The transaction number is stored on the object, and it is what makes Insertar queue
            // its statement instead of executing it.
            A_numTransaccion = database.AddTransaccion();
            return A_numTransaccion;
        }
        
        /// <summary>
        /// establece el número de transacción actual
        /// </summary>
        public bool SetNumTransaccion(int? numTransaccion)
        {
            bool correcto = true;
            A_numTransaccion = numTransaccion;
            return correcto;
        }
        
		/// <summary>
		/// Si _id existe en BD rellena los atributos con los datos de la misma.
		/// </summary>
		/// <param name="id"> Identificador de la tabla uso_ganadero</param>
		public bool LoadUsoGanadero ( int? id )
		{
            CleanUsoGanadero();
            ArrayList lista_query;
            // The codes tell the failures apart: 1 is the parent use failing to load, 2 is a
            // lookup that did not return exactly one row, 3 is no uso_ganadero row, and 4 is a
            // null id.
            if (id != null){
                if (LoadUso(id) == false)
                {
                    err.SetCodigo("UsoGanadero-LoadUsoGanadero-int?-1");
                    return false;
                }
                else if (Existe(id) == true)
                {
                    // The row is queried a second time after Existe, and SeleccionarFila accepts
                    // exactly one row. Existe accepts one or more, so duplicate ids end here with
                    // code 2.
                    lista_query = ConsultaBD(id);
                    if (SeleccionarFila(lista_query) == true)
                    {
                        return true;
                    }
                    else
                    {
                        err.SetCodigo("UsoGanadero-LoadUsoGanadero-int?-2");
                        return false;
                    }
                }
                else
                {
                    err.SetCodigo("UsoGanadero-LoadUsoGanadero-int?-3");
                    return false;
                }
            }else{
                err.SetCodigo("UsoGanadero-LoadUsoGanadero-int?-4");
                return false;
            }    
		}

        /// <summary>
        /// Escribe los campos del objeto a partir de una hashtable
        /// de una fila que provenga de la base de datos
        /// </summary>
        /// <param name="hash_valores">hash_valores</param>
        /// <returns>booleano
        ///             si true correcto
        ///             si false fallo
        ///         </returns>
        public bool LoadUsoGanadero(Hashtable hash_valores)
        {
            CleanUsoGanadero();
            if (EscribirAtributos(hash_valores) == true)
            {
                return true;
            }
            else
            {
                err.SetCodigo("UsoGanadero-LoadUsoGanadero-Hashtable-1");
                return false;
            }
        }

        /// <summary>
        /// Recorre la fila seleccionada por la consulta a la base de datos
        /// </summary>
        /// <param name="lista_query"></param>
        /// <returns>booleano
        ///             si true correcto
        ///             si false fallo
        ///         </returns>
        private bool SeleccionarFila(ArrayList lista_query)
        {
            try
            {
                // filas_seleccionadas is 1. Zero or several rows count as failure, and any
                // exception from parsing the values is turned into false.
                if (lista_query.Count == filas_seleccionadas)
                {
                    Hashtable hash_valores = Utilidades.LeerArray(lista_query);
                    if (EscribirAtributos(hash_valores) == true)
                    {
                        return true;
                    }
                    else return false;
                    }
                return false;
                }
            catch
            {
                return false;
            }
        }
        
        /// <summary>
        /// Coge los atributos rescatados de la tabla _clase_, los pasa a
        /// las variables de la clase instanciada en ese momento.
        /// </summary>
        /// <param name="hash_valores">Vector con los valores de la consulta en la 
        /// BD.</param>
        /// <returns>booleano
        ///             true correcto
        ///             false fallo
        ///  </returns>
        private bool EscribirAtributos(Hashtable hash_valores)
        {
            // A_id is taken from the row and then LoadUso(A_id) reloads the parent fields, so a
            // Hashtable load also refreshes the base use. Its return value is ignored, so this
            // method always returns true unless a parse throws.
            A_id = int.Parse(hash_valores["id_uso"].ToString());
            LoadUso(A_id);
            A_descripcion = hash_valores["descripcion"].ToString();
            // An empty hect_equiparadas or nec_agua value leaves the field as CleanUsoGanadero
            // left it instead of failing the parse, so a NULL column arrives as an empty string.
            if (hash_valores["hect_equiparadas"].ToString().Length > 0)
            {
                A_hectareasEquiparadas = double.Parse(hash_valores["hect_equiparadas"].ToString());
            }
            if (hash_valores["nec_agua"].ToString().Length > 0)
            {
                A_necesidadesAgua = int.Parse(hash_valores["nec_agua"].ToString());
            }
            return true;
        }
        
        /// <summary>
        /// Guarda los datos de la variable UsoGanadero de la BD.
		/// </summary>
		public bool SaveUsoGanadero()
		{
			// Equivalent hectares are required. With a null value, nothing is written, not even
			// the parent use (code 6).
			if (this.A_hectareasEquiparadas != null){
                // A non-null A_id means update, and the row must already exist in uso_ganadero
                // (code 3 otherwise). A null A_id means insert. In both branches the parent use is
                // saved first, so its id exists before the child row references it.
                if (this.A_id != null) {
                    if (Existe(this.A_id)==true){                       
                        if (base.SaveUso() == true) {
                            if (this.Actualizar() == true)
                            {
                                return true;
                            }
                            else
                            {
                                err.SetCodigo("UsoGanadero-SaveUsoGanadero-1");
                                return false;
                            }
                        }
                        else
                        {
                            err.SetCodigo("UsoGanadero-SaveUsoGanadero-2");
                            return false;
                        }
                    }else{
                        err.SetCodigo("UsoGanadero-SaveUsoGanadero-3");
                        return false;
                    }                   
                }else{
                    // The insert uses this.A_id, so base.SaveUso is expected to assign it. If the
                    // child insert then fails, the parent save is not undone here.
                    if (base.SaveUso() == true)
                    {
                        if (this.Insertar() == true)
                        {
                            return true;
                        }
                        else
                        {
                            err.SetCodigo("UsoGanadero-SaveUsoGanadero-4");
                            return false;
                        }
                    }
                    else
                    {
                        err.SetCodigo("UsoGanadero-SaveUsoGanadero-5");
                        return false;
                    }
                }
            }else{
                err.SetCodigo("UsoGanadero-SaveUsoGanadero-6");
                return false;
            }           
        }

		/// <summary>
		/// Actualiza los datos del objeto en la base de datos a partir de su ID
		/// </summary>
		/// <returns>booleano
		/// 			si true correcto
		/// 			si false fallo</returns>
		private bool Actualizar()
        {
            //Preparamos la update
            database.SetUpdate("uso_ganadero");
            //Modificaciones que queremos realizar
            string modificaciones =
            "descripcion = '" + (this.A_descripcion ?? "").Replace("'", "''") + "'"+
            ", hect_equiparadas = "+database.DoubleToNumeric(this.A_hectareasEquiparadas)+
            ", nec_agua = " + Utilidades.ComprobarNulo(this.A_necesidadesAgua);
			
            database.SetModificaciones(modificaciones );
            //Sobre que uso 
            database.SetWhere("id_uso = "+A_id);
            //Realizamos la actualizacion
            if (database.EjecutaUpdate() != -1)
            {
                return true;  
            }
            else
            {
                err.AddListaErrores(database.GetError().GetLista());
			    return false;    
            }
		} //Actualiza ()

		/// <summary>
		/// Inserta los datos del objeto en la base de datos
		/// </summary>
		/// <returns>booleano
		/// 			si true correcto
		/// 			si false fallo</returns>
		private bool Insertar()
        {
            int num=0;
            database.SetInsert("uso_ganadero");
            string insert_campos="id_uso, descripcion, hect_equiparadas, nec_agua";
            database.SetInsertCampos(insert_campos);
            string insert_valores=
                this.A_id+
                ",'"+(A_descripcion ?? "").Replace("'", "''")+
                "',"+database.DoubleToNumeric(A_hectareasEquiparadas)+
                ","+Utilidades.ComprobarNulo(this.A_necesidadesAgua);            
            database.SetInsertValores(insert_valores);
            _logger.Debug("Miro a ver si hay transacción");
            if (this.A_numTransaccion != null)
            {
                _logger.Debug("Hay transacción en la base de datos añado el insert a la transacción");
                // With an open transaction the insert is queued on it rather than run at once. The
                // returned object must parse as an int, and -1 means failure.
                object resultado = database.AddQueryToTransaccion(int.Parse(this.A_numTransaccion.ToString()));                               
                num = int.Parse(resultado.ToString());
                _logger.Debug("Recupero el valor Id devuelto por el insert");
                if (num == -1)
                {
                    _logger.Debug("Error al hacer el insert");
                    err.AddListaErrores(database.GetError().GetLista());
                    // A_id is cleared when the queued insert fails, so a later SaveUsoGanadero
                    // takes the insert branch again instead of looking for a row that was never
                    // written.
                    A_id = null;
                    _logger.Debug(database.GetError().GetLista());
                    return false;
                }else{
                    _logger.Debug("Correcta la inserción de datos del uso ganadero");
                    return true;
                }
            }else if (database.EjecutaInsert() != -1){
                return true;
            }else{
                err.AddListaErrores(database.GetError().GetLista());
                return false;
            }
        }
        
        /// <summary>
        /// Vuelo primero al padre esta clase sólo puede borrar
        /// el elemento con el id que tiene, no puede borrar ninguna relación padre.
        /// </summary>
        /// <returns>si true correcto
        ///             si false fallo
        ///         </returns>
        public bool DeleteUsoGanadero ()
        {
            // Only the parent DeleteUso is called here. Fields are cleared only on success, and an
            // id that is not found leaves them untouched (code 3).
            if (this.Existe(this.A_id))
            {
                if (base.DeleteUso() == false)
                {
                    err.SetCodigo("UsoGanadero-DeleteUsoGanadero-1");
                    return false;
                }else{
                    CleanUsoGanadero();
                    return true;
                }
            }else{
                err.SetCodigo("UsoGanadero-DeleteUsoGanadero-3");
                return false;
            }
        }

		/// <summary>
		/// Indica si en la BD existe un identificador concreto de uso_ganadero
		/// </summary>
		/// <param name="id"> Id a buscar en la BD</param>
		/// <returns>booleano
		/// 			si true correcto
		/// 			si false fallo</returns>
		private bool Existe ( int? id )
        {
            // Every lookup adds the database's error list to err, so errors can pile up until
            // CleanUsoGanadero calls err.Clean().
            ArrayList lista_query = ConsultaBD(id);
            if (lista_query.Count > 0) return true;
            else return false;  
        }
        
        /// <summary>
        /// Consulta los datos en la base de datos y los devuelve en un ArrayList
        /// </summary>
        /// <param name="id">
        /// id usado para la consulta
        /// </param>
        /// <returns>
        /// filas devueltas por la consulta
        /// </returns>
        private ArrayList ConsultaBD(int? id)
        {   
            Seleccionar();
            //Sobre que uso 
            database.SetWhere("id_uso = "+id);
            //Realizamos la consulta
            ArrayList lista_query = database.EjecutaSelect();
            err.AddListaErrores(database.GetError().GetLista());
            return lista_query;
        }
        
        /// <summary>
        /// Prepara la consulta Select a la base de datos
        /// </summary>
        private void Seleccionar()
        {
            string campos_select = "id_uso, descripcion, hect_equiparadas, nec_agua " ;
            //campos que queremos Seleccionar
            database.SetSelect(campos_select);
            //De que tabla(s) van a sacar estos campos
            database.SetFrom("uso_ganadero", "", "");
        }
        
        /// <summary>
        /// Se deberá de llamar a este método para hacer una limpieza preventiva de las 
        /// variables de la clase, imprescindible llamar a este método para 
        /// inicializar las variables de la clase.
        /// </summary>
        public void CleanUsoGanadero()
        {
            // Clearing the parent data and the error list at the start of each load keeps values
            // from an earlier row or failure out of the result.
            base.CleanUsoGeneral();
            base.CleanUso();
            err.Clean();
        }
        
		// SERIALIZACIÓN
		/// <summary>
  		/// Si lo que añadimos a la serialización no está en ParameterTable hay que añadirlo en GetObjectData
  		/// </summary>
  		/// <param name="info"></param>
  		/// <param name="context"></param>
  		
		protected UsoGanadero(SerializationInfo info, StreamingContext context){
		}
		
		public override void GetObjectData(SerializationInfo info,StreamingContext context){
			// Values are written under fixed keys after the base data. Readers depend on these
			// names, so they must not be renamed.
			base.GetObjectData(info,context);
			// directamente
			info.AddValue("Descripcion", A_descripcion);
			info.AddValue("HectareasEquiparadas", A_hectareasEquiparadas);
			info.AddValue("NecesidadesAgua", A_necesidadesAgua);
			info.AddValue("Error",err);			
		}
		
	}  // class UsoGanadero
}// namespace QUAVALIO
