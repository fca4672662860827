using System;
using System.Data.SqlClient;
using System.Collections;
using System.Runtime.Serialization;
namespace QUAVALIO
{
    ////////////////////////////////////////////
    /// <summary>
    /// Clase FacturacionGastoUsuario que hereda de CapaNegocioBase
    /// </summary>
    [Serializable]

    public class FacturacionGastoUsuario : CapaNegocioBase, ISerializable
    {
        ////////////////////////////////////////////
        /// <summary>        
        /// Atributo de clase privado filas_seleccinadas que está limitado a 1 fila
        /// </summary>
        const int filas_seleccionadas = 1;

        /// <summary>        
        /// Atributo de check_init de clase privado que nos sirve para saber si se han cargado ya 
        /// los parámetros estáticos de omplementación la primera vez que se usa un objeto de esta clase 
        /// y así no tener que acceder a disco duro cada vez.
        /// </summary>
        static private bool check_init = false;

        /// <summary>        
        /// Atributo de clase privado nombre_tamanyo que es la longitud máxima para el atributo nombre
        /// </summary>
        static private int? A_nombre_tamanyo = null;

        /// <summary>        
        /// Atributo de clase privado listaFactura que es parámetro que devuelve las columnas de la BD facturación seleccionadas
        /// </summary>
        private System.Collections.ArrayList listaFactura = new ArrayList();

        /// <summary>        
        /// Atributo de clase privado A_id que es el id de la facturación
        /// </summary>
        private int? A_id = null;

        /// <summary>        
        /// Atributo de clase privado A_enviadaContabilidad  que indica si la factura está contabilizada
        /// </summary>
        private bool A_enviadaContabilidad = false;

        /// <summary>        
        /// Atributo de clase privado A_norma19  que es indica si la factura es norma 19
        /// </summary>
        private bool A_norma19 = false;

        /// <summary>        
        /// Atributo de clase privado A_recibos  que es indica si la factura es de tipo recibo
        /// </summary>
        private bool A_recibos = false;


        /// <summary>        
        /// Atributo de clase privado A_fechaEmision que guarda la fecha de emisión de la factura
        /// </summary>
        private DateTime? A_fechaEmision = null;

        /// <summary>        
        /// Atributo de clase privado A_fechaFin que guarda la fecha de fin de la factura
        /// </summary>
        private DateTime? A_fechaFin = null;

        /// <summary>        
        /// Atributo de clase privado A_fechaInicio que guarda la fecha de inicio de la factura
        /// </summary>
        private DateTime? A_fechaInicio = null;

        /// <summary>        
        /// Atributo de clase privado A_fechaVencimiento que guarda la fecha de vencimiento de la factura
        /// </summary>
        private DateTime? A_fechaVencimiento = null;

        /// <summary>        
        /// Atributo de clase privado A_nombre que guarda el nombre de la factura
        /// </summary>
        private string A_nombre = "";

        /// <summary>        
        /// Atributo de clase privado A_numTransaccion que guarda el número de transacción en caso de ser utilizado
        /// </summary>
        private int? A_numTransaccion = null;





        ////////////////////////////////////////////
        /// <summary>
        /// Método constructor de la clase FacturacionGastoUsuario
        /// </summary>
        public FacturacionGastoUsuario()
        {
            InitParameters();
        }
        /// <summary>
        /// This runs from the constructor. The file name and the keys "nombre" and "tamanyo" locate
        /// the maximum name length used by SetNombre.
        /// </summary>
        private void InitParameters()
        {
            string nombre_fichero_conf = "Facturacion_conf.xml";

            // check_init is static, so the configuration file is read only by the first instance
            // created in the process. Later instances reuse the stored size, and edits to the file
            // are not seen until the process restarts.
            if (!check_init)
            {
                //nombre_tamanyo
                A_nombre_tamanyo = Utilidades.GetVariableXml(nombre_fichero_conf, "nombre", "tamanyo");
                check_init = true;
            }
        }



        ////////////////////////////////////////////
        /// <summary>
        /// Método que carga los campos de la BD facturación de la Facturación que corresponden a la id pasada como parámetro y la devuelve
        /// </summary>
        /// <param name="id">Id de la Facturación</param>
        /// <returns>True o 1 si éxito. False o 0 si fallo</returns>
        public bool LoadFacturacion(int? id)
        {

            // The fields and the error list are reset before loading, so a failed load leaves
            // default values instead of data from an earlier record. A_id and A_numTransaccion are
            // not reset here.
            CleanFacturacion();

            if (id != null)
            {

                // Existe runs the same SELECT that ConsultaBD then repeats, so a successful load
                // makes two round trips to the database.
                if (this.Existe(id))
                {
                    ArrayList lista_query = this.ConsultaBD(id);

                    if (this.SeleccionarFila(lista_query))
                    {
                        return true;
                    }
                    // The id exists but the load did not yield exactly one usable row, or one of
                    // its values failed to parse.
                    err.SetCodigo("Facturacion-LoadFacturacion-int?-1");//problema al seleccionar fila
                    return false;
                }

                err.SetCodigo("Facturacion-LoadFacturacion-int?-2");//no existe la id
                return false;
            }

            // A null id is refused before any database access.
            err.SetCodigo("Facturacion-LoadFacturacion-int?-3");//id a null
            return false;
        }
        public bool LoadFacturacion(string nombre)
        {
            CleanFacturacion();

            if (this.Existe(nombre))
            {
                ArrayList lista_query = this.ConsultaBD(nombre);

                if (this.SeleccionarFila(lista_query))
                {
                    return true;
                }
                err.SetCodigo("Facturacion-LoadFacturacion-string-1");//problema al seleccionar fila
                return false;
            }

            err.SetCodigo("Facturacion-LoadFacturacion-string-2");//no existe nombre
            return false;
        }
        /// <summary>
        /// Método que carga los campos en la BD facturación de la Facturación pasados como parámetro
        /// </summary>
        /// <param name="hash_valores">Hash de valores que le llegan a la función</param>
        /// <returns>True o 1 si éxito. False o 0 si fallo</returns>
        public bool LoadFacturacion(Hashtable hash_valores)
        {
            CleanFacturacion();

            // A true result here only means that every key parsed; the values are not validated
            // against the size limit that SetNombre enforces.
            if (this.EscribirAtributos(hash_valores))
            {
                return true;
            }

            err.SetCodigo("Facturacion-LoadFacturacion-1");//problema al añadir parámetros mediante el hashtable
            return false;
        }
















        private bool SeleccionarFila(ArrayList lista_query)
        {
            try
            {
                // Exactly one row is accepted. Zero rows, or duplicates for the same id or name,
                // make the load fail.
                if (lista_query.Count == filas_seleccionadas)
                {
                    Hashtable hash_valores = Utilidades.LeerArray(lista_query);

                    if (EscribirAtributos(hash_valores))
                    {
                        return true;
                    }
                    return false;
                }
                //es 0 o más de uno (no valido)
                return false;
            }
            catch { return false; }
        }



        /// <summary>
        /// Each key is required. A missing key throws on ToString(), and an unparsable value throws
        /// in Parse. SeleccionarFila turns these exceptions into false, but
        /// LoadFacturacion(Hashtable) does not catch them, so they reach its caller. DateTime.Parse
        /// uses the current culture.
        /// </summary>
        private bool EscribirAtributos(Hashtable hash_valores)
        {

            this.A_id = int.Parse(hash_valores["id"].ToString());
            this.A_nombre = hash_valores["nombre"].ToString();
            // The date text is read in the current culture, the same culture that
            // ToShortDateString uses when the date is written back.
            this.A_fechaEmision = DateTime.Parse(hash_valores["fecha_emision"].ToString());
            this.A_fechaVencimiento = DateTime.Parse(hash_valores["fecha_vencimiento"].ToString());
            this.A_fechaInicio = DateTime.Parse(hash_valores["fecha_inicio"].ToString());
            this.A_fechaFin = DateTime.Parse(hash_valores["fecha_fin"].ToString());
            this.A_enviadaContabilidad = bool.Parse(hash_valores["enviada_contabilidad"].ToString());
            this.A_norma19 = bool.Parse(hash_valores["norma_19"].ToString());
            this.A_recibos = bool.Parse(hash_valores["recibos"].ToString());
            return true;
        }



        ////////////////////////////////////////////
        /// <summary>
        /// Método que devuelve el id de la Facturación
        /// </summary>
        /// <returns>Devuelve el id</returns>
        public int? GetId()
        {
            return this.A_id;
        }




        /// <summary>
        /// Método que devuelve la fecha de emisión de la Facturación
        /// </summary>
        /// <returns>La fecha de emisión de la Facturación</returns>
        public string GetFechaEmision()
        {
            // .Value throws InvalidOperationException when the date is unset, for example after
            // CleanFacturacion or on a new object before SetFechaEmision.
            return this.A_fechaEmision.Value.ToShortDateString();
        }

        /// <summary>
        /// Método que devuelve la fecha de Vencimiento de la Facturación de la tabla Facturación de la BD
        /// </summary>
        /// <returns>La fecha de Vencimiento de la Facturación</returns>
        public string GetFechaVencimiento()
        {
            return this.A_fechaVencimiento.Value.ToShortDateString();
        }

        /// <summary>
        /// Método que devuelve la fecha de inicio de la Facturación de la tabla Facturación de la BD
        /// </summary>
        /// <returns>La fecha de inicio de la Facturación</returns>
        public string GetFechaInicio()
        {
            return this.A_fechaInicio.Value.ToShortDateString();
        }


        /// <summary>
        /// Método que devuelve la fecha de fin de la Facturación de la tabla Facturación de la BD
        /// </summary>
        /// <returns>La fecha de fin de la Facturación</returns>
        public string GetFechaFin()
        {
            return this.A_fechaFin.Value.ToShortDateString();
        }


        /// <summary>
        /// Método que devuelve si la facturación está contabilizada
        /// </summary>
        /// <returns>Devuelve True si está contabilizada</returns>
        public bool GetEnviadaContabilidad()
        {
            return this.A_enviadaContabilidad;
        }


        /// <summary>
        /// Método que devuelve si la facturación es norma 19
        /// </summary>
        /// <returns>Devuelve True si es norma 19</returns>
        public bool GetNorma19()
        {
            return this.A_norma19;
        }

        /// <summary>
        /// Método que devuelve si la facturación es recibo
        /// </summary>
        /// <returns>Devuelve True si es recibo</returns>
        public bool GetRecibos()
        {
            return this.A_recibos;
        }

        /// <summary>
        /// Método que devuelve el nombre de la Facturación de la tabla Facturación de la BD
        /// </summary>
        /// <returns>El nombre de la Facturación</returns>
        public string GetNombre()
        {
            return this.A_nombre;
        }

        public int? GetNumTransaccion()
        {
            return A_numTransaccion;
        }




        /// <summary>
        /// Método que guarda el objeto en lá tabla en la BD facturación
        /// </summary>
        /// <returns>True o 1 si éxito. False o 0 si fallo</returns>
        public bool SaveFacturacion()
        {
            // A_id decides between update and insert. An id with no matching row is refused
            // instead of being inserted, so a row can't be created under an id chosen by the
            // caller.
            if (this.A_id != null)
            {
                if (this.Existe(A_id))
                {
                    if (this.Actualizar())
                    {
                        return true;
                    }
                    err.SetCodigo("Facturacion-SaveFacturacion-1");//problema al actualizar
                    return false;
                }
                err.SetCodigo("Facturacion-SaveFacturacion-2");//no existe la id que se le quiere poner al objeto
                return false;
            }
            else
            {
                if (this.Insertar())
                {
                    return true;
                }
                err.SetCodigo("Facturacion-SaveFacturacion-3");//problema al insertar
                return false;
            }






        }






        private bool Actualizar()
        {
            database.SetUpdate("facturacion");

            // Booleans are concatenated as their string form, True or False.
            string modificaciones = "enviada_contabilidad = " + this.A_enviadaContabilidad;
            modificaciones += ", norma_19 = " + this.A_norma19;
            modificaciones += ", recibos = " + this.A_recibos;
            // Single quotes in the name are doubled so the name stays inside its string literal.
            modificaciones += ", nombre = '" + this.A_nombre.Replace("'", "''");
            // Dates are written as the current culture's short date. For example, 3 February 2024
            // becomes 03/02/2024 under es-ES, so the database must read dates in the same order.
            modificaciones += "', fecha_emision = '" + this.A_fechaEmision.Value.ToShortDateString();
            modificaciones += "', fecha_vencimiento = '" + this.A_fechaVencimiento.Value.ToShortDateString();
            modificaciones += "', fecha_inicio = '" + this.A_fechaInicio.Value.ToShortDateString();
            modificaciones += "', fecha_fin = '" + this.A_fechaFin.Value.ToShortDateString() + "'"; 

            database.SetModificaciones(modificaciones);

            // The row is chosen only by A_id. SaveFacturacion calls this only after Existe has
            // found that id.
            database.SetWhere("id = " + A_id);

            if (A_numTransaccion != null)
            {
                // With a transaction number set, the update is added to that transaction instead
                // of being run now. A result of -1 signals failure.
                object resultado = this.database.AddQueryToTransaccion(int.Parse(this.A_numTransaccion.ToString()));

                if (int.Parse(resultado.ToString()) == -1) //da error
                {
                    err.AddListaErrores(database.GetError().GetLista());
                    return false;
                }
            }
            else
            {
                // -1 from EjecutaUpdate is the failure signal. The database error list is then
                // copied into err.
                if (database.EjecutaUpdate() == -1)
                {
                    err.AddListaErrores(database.GetError().GetLista());
                    return false;
                }
            }


            return true;
        }




        private bool Insertar()
        {
            database.SetInsert("facturacion");
            // The order of the columns must match the order of the values built below: three
            // flags, name, then emission, due, start and end dates.
            database.SetInsertCampos("enviada_contabilidad, norma_19, recibos, nombre, fecha_emision, fecha_vencimiento, fecha_inicio, fecha_fin");

            // Same formatting as Actualizar: booleans as True or False, quotes doubled in the
            // name, and dates in the current culture's short format.
            string insertarValores = A_enviadaContabilidad + "," + A_norma19 + "," + A_recibos +           ",'" + A_nombre.Replace("'", "''") + "'";
            insertarValores += ",'" + A_fechaEmision.Value.ToShortDateString() + "','" + A_fechaVencimiento.Value.ToShortDateString();
            insertarValores += "','" + A_fechaInicio.Value.ToShortDateString() + "','" + A_fechaFin.Value.ToShortDateString() + "'";

            database.SetInsertValores(insertarValores);

            if (A_numTransaccion != null)
            {
                object resultado = this.database.AddQueryToTransaccion(int.Parse(this.A_numTransaccion.ToString()));
                // Inside a transaction the value returned for the queued insert is taken as the
                // new id. -1 is treated as an error by the check below.
                this.A_id = int.Parse(resultado.ToString());





            }
            else
            {
                // EjecutaInsert returns the new id, or -1 on failure.
                this.A_id = database.EjecutaInsert();

            }

            // Both the transaction path and the direct path report failure as an id of -1, so one
            // check covers both. Resetting A_id to null stops a later SaveFacturacion from trying
            // to update row -1; it will attempt an insert again instead.
            if (A_id == -1)//da error
            {

                err.AddListaErrores(database.GetError().GetLista());
                A_id = null;
                return false;
            }



            return true;
        }








        /// <summary>
        /// Método que elimina el registro de la BD facturación correspondiente a la Facturación
        /// </summary>
        /// <returns>True o 1 si éxito. False o 0 si fallo</returns>
        public bool DeleteFacturacion()
        {
            // The lookup uses A_id. When A_id is null, Existe queries "id = " with nothing after
            // it, and the outcome is whatever the database layer returns for that query.
            if (this.Existe(this.A_id))
            {
                ArrayList v = this.ConsultaBD(A_id);


                // The delete always runs directly, even when A_numTransaccion is set.
                database.SetDelete("facturacion");
                database.SetWhere("id = " + A_id);


                if (database.EjecutaDelete() == -1)
                {
                    err.AddListaErrores(database.GetError().GetLista());
                    err.SetCodigo("Facturacion-DeleteFacturacion-1");//problema al eliminar de la BD
                    return false;
                }



                // The fields are cleared after a successful delete. A_id is not cleared by
                // CleanFacturacion, so it still holds the deleted id.
                CleanFacturacion();
                return true;
            }
            err.SetCodigo("Facturacion-DeleteFacturacion-2"); //no existe la id
            return false;
        }



        /// <summary>
        /// Método que recibe la id de la Facturación
        /// </summary>
        /// <param name="id">Id de la Facturación a añadir al objeto</param>
        /// <returns>True o 1 si éxito. False o 0 si fallo</returns>
        public bool SetId(int? id)
        {
            this.A_id = id;
            return true;
        }


        /// <summary>
        /// Método que recibe la fecha de Emisión de la Facturación
        /// </summary>
        /// <param name="fechaEmision">fecha de Emisión a añadir al objeto</param>
        /// <returns>True o 1 si éxito. False o 0 si fallo</returns>
        public bool SetFechaEmision(DateTime? fechaEmision)
        {
            this.A_fechaEmision = fechaEmision;


            return true;
        }

        /// <summary>
        /// Método que recibe la fecha de Vencimiento de la Facturación
        /// </summary>
        /// <param name="fechaVencimiento">fecha de Vencimiento a añadir al objeto</param>
        /// <returns>True o 1 si éxito. False o 0 si fallo</returns>
        public bool SetFechaVencimiento(DateTime? fechaVencimiento)
        {
            this.A_fechaVencimiento = fechaVencimiento;


            return true;
        }

        /// <summary>
        /// Método que añade la fecha de inicio de la Facturación
        /// </summary>
        /// <param name="fechaInicio">fecha de inicio a añadir al objeto</param>
        /// <returns>True o 1 si éxito. False o 0 si fallo</returns>
        public bool SetFechaInicio(DateTime? fechaInicio)
        {
            this.A_fechaInicio = fechaInicio;


            return true;
        }


        /// <summary>
        /// Método que añade la fecha de fin de la Facturación
        /// </summary>
        /// <param name="fechaFin">fecha de fin a añadir al objeto</param>
        /// <returns>True o 1 si éxito. False o 0 si fallo</returns>
        public bool SetFechaFin(DateTime? fechaFin)
        {
            this.A_fechaFin = fechaFin;


            return true;
        }

        /// <summary>
        /// Método que añade si la factura está enviada a contabilidad al objeto
        /// </summary>
        /// <param name="enviadaContabilidad">Si está enviada a contabilidad al objeto</param>
        /// <returns>True o 1 si éxito. False o 0 si fallo</returns>
        public bool SetEnviadaContabilidad(bool enviadaContabilidad)
        {
            this.A_enviadaContabilidad = enviadaContabilidad;
            return true;
        }


        /// <summary>
        /// Método que añade si la factura es recibo al objeto
        /// </summary>
        /// <param name="recibos">Si la factura es recibo al objeto</param>
        /// <returns>True o 1 si éxito. False o 0 si fallo</returns>
        public bool SetRecibos(bool recibos)
        {
            this.A_recibos = recibos;
            return true;
        }

        /// <summary>
        /// Método que añade si la factura es norma 19 al objeto
        /// </summary>
        /// <param name="norma19">Si la factura es norma 19 al objeto</param>
        /// <returns>True o 1 si éxito. False o 0 si fallo</returns>
        public bool SetNorma19(bool norma19)
        {
            this.A_norma19 = norma19;
            return true;
        }


        /// <summary>
        /// Método que añade el nombre de la factura al objeto
        /// </summary>
        /// <param name="nombre">nombre de la factura al objeto</param>
        /// <returns>True o 1 si éxito. False o 0 si fallo</returns>
        public bool SetNombre(string nombre)
        {
            // A_nombre_tamanyo is int?. If it could not be read and is null, the lifted comparison
            // is false and every name is refused with Facturacion-SetNombre-1. A null nombre
            // throws before the comparison is made.
            if (nombre.Length <= A_nombre_tamanyo)
            {
                this.A_nombre = nombre;
                return true;
            }

            err.SetCodigo("Facturacion-SetNombre-1");//el nombre es demasiado largo
            return false;
        }


        /// <summary>
        /// Método que añade el número de transacción al objeto
        /// </summary>
        /// <param name="numTransaccion">número de transacción a añadir al objeto</param>
        /// <returns>True o 1 si éxito. False o 0 si fallo</returns>
        public bool SetNumTransaccion(int? numTransaccion)
        {
            // While this number is set, select, insert and update queries by id are added to that
            // transaction instead of running directly.
            this.A_numTransaccion = numTransaccion;
            return true;
        }






        /// <summary>
        /// Método que devuelve si la Facturación existe en la tabla Facturación
        /// </summary>
        /// <param name="id">Id de la consulta en la BD facturación</param>
        /// <returns></returns>
        private bool Existe(int? id)
        {
            // Any number of rows above zero counts as existing. The exactly-one rule is enforced
            // only in SeleccionarFila.
            ArrayList lista_query = ConsultaBD(id);

            if (lista_query.Count > 0) return true;
            else return false;
        }


        private bool Existe(string nombre)
        {
            ArrayList lista_query = ConsultaBD(nombre);

            if (lista_query.Count > 0) return true;
            else return false;
        }

        /// <summary>
        /// Método que devuelve la query hecha a la Facturación que corresponde a la id pasada como parámetro en la tabla Facturación
        /// </summary>
        /// <param name="id">Id de la Facturación seleccionada</param>
        /// <returns>ArrayList con la query de la Facturación seleccionada con la id pasada como parámetro</returns>
        private ArrayList ConsultaBD(int? id)
        {
            ArrayList lista_query = new ArrayList();

            // Seleccionar must run before SetWhere so that the select and from parts are set for
            // this query.
            Seleccionar();
            database.SetWhere("id = " + id);

            // Inside a transaction the select is routed through that transaction, and its result
            // is cast directly to ArrayList. That cast throws if the transaction returns anything
            // else.
            if (A_numTransaccion != null)
            {
                object resultado = this.database.AddQueryToTransaccion(int.Parse(this.A_numTransaccion.ToString()));
                lista_query = (ArrayList)resultado;
            }
            else
            {
                lista_query = database.EjecutaSelect();
            }


            // Errors from the database layer are added to err after every query, including
            // successful ones, so they add to any codes already recorded.
            err.AddListaErrores(database.GetError().GetLista());







            return lista_query;
        }



        private ArrayList ConsultaBD(string nombre)
        {
            // The name lookup always runs directly with EjecutaSelect and ignores
            // A_numTransaccion, so it cannot see rows inserted but not yet committed in that
            // transaction.
            string condicion = Utilidades.GenerarWhereMayMin(nombre, "nombre");
            Seleccionar();
            database.SetWhere(condicion);

            ArrayList lista_query = database.EjecutaSelect();





            err.AddListaErrores(database.GetError().GetLista());

            return lista_query;
        }



        private void Seleccionar()
        {
            // These column names must match the keys that EscribirAtributos reads, because
            // Utilidades.LeerArray builds the hashtable from this row.
            database.SetSelect("id, enviada_contabilidad, fecha_emision, fecha_vencimiento, fecha_inicio, fecha_fin, nombre, norma_19, recibos");
            database.SetFrom("facturacion", "", "");



        }





        /// <summary>
        /// Método que limpia todos los valores del objeto FacturacionGastoUsuario
        /// </summary>
        public void CleanFacturacion()
        {
            // A_id, A_numTransaccion and the static name size are kept. Only the record's data and
            // the error list are reset.
            A_enviadaContabilidad = false;
            A_norma19 = false;
            A_recibos = false;
            A_nombre = "";
            A_fechaEmision = null;
            A_fechaVencimiento = null;
            A_fechaInicio = null;
            A_fechaFin = null;
            // The error list is cleared here, so codes from earlier operations are lost whenever a
            // load starts.
            this.err.Clean();
        }







        //SERIALIZABLE
        protected FacturacionGastoUsuario(SerializationInfo info, StreamingContext context)
        {
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These key names form the serialized layout. Renaming one breaks reading data written
            // under the old name. The dates are stored as nullable values, so unset dates
            // serialize as null.
            info.AddValue("Id", A_id);
            info.AddValue("EnviadaContabilidad", A_enviadaContabilidad);
            info.AddValue("Norma19", A_norma19);
            info.AddValue("Recibos", A_recibos);
            info.AddValue("Nombre", A_nombre);

            info.AddValue("FechaEmision", A_fechaEmision);
            info.AddValue("FechaVencimiento", A_fechaVencimiento);
            info.AddValue("FechaInicio", A_fechaInicio);
            info.AddValue("FechaFin", A_fechaFin);
            info.AddValue("Error", err);
        }
        //SERIALIZABLE
    }
}
