/*
 * Loads, saves and deletes one row of the gasto_especial_usuario table and manages the per-user
 * charge rows linked to it. Each Load overload first clears the inherited fields, then fills them
 * through EscribirAtributos, from a query or from a Hashtable; when id_facturacion is set, that
 * step also loads the linked Facturacion. Every query shares the inherited database builder, so it
 * sets its select, from and where parts right before it runs, and its error list is appended to
 * err. When the nullable A_numTransaccion is set, updates and inserts are queued in that
 * transaction and its number is handed to the charge objects; SaveAllUsuarios commits or cancels
 * the transaction. GetObjectData writes the fields and the billing name for serialization.
 */
using System;
using System.Collections;
using QUAVALIO;
using System.Runtime.Serialization; 
using log4net;

namespace QUAVALIO
{
    [Serializable()]
    public class GastoEspecialUsuario : GastoEspecialGeneral, ISerializable
    {

        private static readonly ILog _logger = LogManager.GetLogger("GastoEspecialUsuario");

        /// <summary>
        /// SeleccionarFila accepts a query result only when it has exactly this many rows, so a
        /// lookup that matches zero rows or several rows counts as a failure.
        /// </summary>
        private const int filas_seleccionadas = 1;

        /// <summary>
        /// Holds the billing object for A_idFacturacion. EscribirAtributos fills it eagerly, and
        /// GetObjectData fills it lazily when it is still null.
        /// </summary>
        private Facturacion A_obj_facturacion;

        /// <summary>
        /// Holds GastoAplicacionUsuario items as untyped entries. LoadGastoAplicacionUsuario
        /// refills it, and GetGastosAplicacionUsuarioPorEspecial copies it into a typed array.
        /// </summary>
        private ArrayList listaGastosAplicacion = new ArrayList();

        //constructor
        public GastoEspecialUsuario()
        {
        }

        /// <summary>
        /// A null id sets code -3 and returns false without any query. An id with no row gives -2.
        /// A result that SeleccionarFila rejects gives -1. The row is queried twice, once by Existe
        /// and once for the data.
        /// </summary>
        public bool LoadGastoEspecialUsuario(int? id)
        {

            CleanGastoEspecialGeneral();
            ArrayList lista_query;
            //error en los parametros de entrada del método
            if (!id.HasValue)
            {
                err.SetCodigo("GastoEspecialUsuario-LoadGastoEspecialUsuario-int?-3");
                return false;
            }
            else
            {
                //comprobación de que existe
                if (Existe(id))
                {
                    // A second query is needed because Existe only reports whether the result has
                    // any rows and discards it.
                    lista_query = ConsultaBD(id);
                    if (SeleccionarFila(lista_query))
                    {
                        return true;
                    }
                    else
                    {
                        err.SetCodigo("GastoEspecialUsuario-LoadGastoEspecialUsuario-int?-1");
                        return false;
                    }
                }
                else
                {
                    err.SetCodigo("GastoEspecialUsuario-LoadGastoEspecialUsuario-int?-2");
                    return false;
                }
            }
        }

        /// <summary>
        /// A name can match several rows. Existe then succeeds but SeleccionarFila rejects the
        /// result, so the method sets code -1 rather than -2.
        /// </summary>
        public bool LoadGastoEspecialUsuario(string nombre)
        {
            CleanGastoEspecialGeneral();
            ArrayList lista_query;
            //comprobación de que existe
            if (Existe(nombre))
            {
                lista_query = ConsultaBD(nombre);
                if (SeleccionarFila(lista_query))
                {
                    return true;
                }
                else
                {
                    err.SetCodigo("GastoEspecialUsuario-LoadGastoEspecialUsuario-string-1");
                    return false;
                }
            }
            else
            {
                err.SetCodigo("GastoEspecialUsuario-LoadGastoEspecialUsuario-string-2");
                return false;
            }
        }

        /// <summary>
        /// Unlike the query overloads, there is no try block here. A missing key or a non-numeric
        /// id in the Hashtable throws out of this method instead of returning false.
        /// </summary>
        public bool LoadGastoEspecialUsuario(Hashtable hash_valores)
        {
            CleanGastoEspecialGeneral();
            if (EscribirAtributos(hash_valores))
            {
                return true;
            }
            else
            {
                err.SetCodigo("GastoEspecialUsuario-LoadGastoEspecialUsuario-1");
                return false;
            }
        }

        /// <summary>
        /// All exceptions are caught and turned into false. If EscribirAtributos fails partway, the
        /// fields set before the failure stay written.
        /// </summary>
        private bool SeleccionarFila(ArrayList lista_query)
        {

            try
            {
                Hashtable hash_valores;

                //ERROR EN LA CONSULTA
                if (lista_query.Count != filas_seleccionadas)
                {
                    return false;
                }

                // Utilidades.LeerArray turns the single result row into the column-name Hashtable
                // that EscribirAtributos reads.
                hash_valores = Utilidades.LeerArray(lista_query);
                if (EscribirAtributos(hash_valores))
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Needs the keys id, cuenta_contabilidad, descripcion, nombre and id_facturacion. A
        /// missing key yields null, and the ToString call then throws NullReferenceException. The
        /// method always returns true when it does not throw.
        /// </summary>
        private bool EscribirAtributos(Hashtable hash_valores)
        {
            A_id = int.Parse(hash_valores["id"].ToString());
            A_cuentaContabilidad = hash_valores["cuenta_contabilidad"].ToString();
            A_descripcion = hash_valores["descripcion"].ToString();
            A_nombre = hash_valores["nombre"].ToString();

            // An empty id_facturacion leaves A_idFacturacion and A_obj_facturacion as they were.
            // For example, "7" sets A_idFacturacion to 7 and loads Facturacion 7.
            if (hash_valores["id_facturacion"].ToString().Length > 0)
            {
                A_idFacturacion = int.Parse(hash_valores["id_facturacion"].ToString());
            }

            //nombre sn
            if (hash_valores["id_facturacion"].ToString().Length > 0)
            {
                int valor_sn = int.Parse(hash_valores["id_facturacion"].ToString());
                // The Facturacion is loaded here whenever the row has one, so each load also costs
                // a query for the billing record.
                A_obj_facturacion = new Facturacion();
                A_obj_facturacion.LoadFacturacion(valor_sn);
            }

            return true;
        }

        /// <summary>
        /// Reads every charge row whose id_gasto_especial_usuario equals A_id. It returns false
        /// only when an exception is thrown, and an empty result still returns true.
        /// </summary>
        private bool LoadGastoAplicacionUsuario()
        {
            try
            {
                //Ejecutar la lista
                ListaGastosAplicacionUsuarios ListGastoApliUsuarios = new ListaGastosAplicacionUsuarios();
                ListGastoApliUsuarios.SetWhere("id_gasto_especial_usuario = " + A_id);
                ListGastoApliUsuarios.EjecutaSelect();

                // Errors are taken from the inherited database object and not from the list object
                // that ran the select.
                err.AddListaErrores(database.GetError().GetLista());

                //Extraer los registros
                GastoAplicacionUsuario[] gastosAplicacionUsuario = ListGastoApliUsuarios.LoadGastoAplicacionUsuario();
                listaGastosAplicacion.Clear();
                if (gastosAplicacionUsuario != null)
                {
                    // Añadimos los gastos cargados
                    for (int i = 0; i < gastosAplicacionUsuario.Length; i++)
                    {
                        // Charges are appended to listaGastosAplicacion, which is cleared before
                        // each load, so every call holds only the rows just read.
                        listaGastosAplicacion.Add(gastosAplicacionUsuario[i]);
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reloads from the database on every call and never returns null. On failure it returns an
        /// empty array; for example, three loaded rows give an array of length 3.
        /// </summary>
        public GastoAplicacionUsuario[] GetGastosAplicacionUsuarioPorEspecial()
        {

            GastoAplicacionUsuario[] gastosAplicacionUsuario;

            //por ahora siempre carga
            if (!LoadGastoAplicacionUsuario())
            {
                gastosAplicacionUsuario = new GastoAplicacionUsuario[0];
            }
            else
            {
                gastosAplicacionUsuario = new GastoAplicacionUsuario[listaGastosAplicacion.Count];

                for (int i = 0; i < listaGastosAplicacion.Count; i++)
                {
                    gastosAplicacionUsuario[i] = (GastoAplicacionUsuario)listaGastosAplicacion[i];
                }
            }

            return gastosAplicacionUsuario;
        }

        /// <summary>
        /// Passes the current A_numTransaccion, which may be null, so the new charge joins any open
        /// transaction of this object.
        /// </summary>
        public bool SaveGastoAplicacionUsuarioPorEspecial(string concepto, double? cantidad, double? precio, double? total, int? idUsuario, int? idGastoEspecialUsuario, bool cargo)
        {

            GastoAplicacionUsuario gApliUsuario = new GastoAplicacionUsuario();

            gApliUsuario.SetConcepto(concepto);
            gApliUsuario.SetCantidad(cantidad);
            gApliUsuario.SetPrecio(precio);
            gApliUsuario.SetTotal(total);
            gApliUsuario.SetUsuario(idUsuario);
            gApliUsuario.SetIdGastoEspecialUsuario(idGastoEspecialUsuario);
            gApliUsuario.SetCargo(cargo);
            gApliUsuario.SetNumTransaccion(A_numTransaccion);

            if (gApliUsuario.SaveGastoAplicacionUsuario() == true)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same as SaveGastoAplicacionUsuarioPorEspecial, but it logs each argument and sets no
        /// transaction number. Null nullable arguments log as empty text, because Nullable.ToString
        /// returns an empty string for them.
        /// </summary>
        public bool SaveGastoAplicacion(string concepto, double? cantidad, double? precio, double? total, int? idUsuario, int? idGastoEspecialUsuario, bool cargo)
        {
            _logger.Info("Entro en SaveGastoAplicacion");
            GastoAplicacionUsuario gApliUsuario = new GastoAplicacionUsuario();

            _logger.Debug("Concepto " + concepto);
            gApliUsuario.SetConcepto(concepto);
            _logger.Debug("cantidad " + cantidad.ToString());
            gApliUsuario.SetCantidad(cantidad);
            _logger.Debug("precio " + precio.ToString());
            gApliUsuario.SetPrecio(precio);
            _logger.Debug("total " + total.ToString());
            gApliUsuario.SetTotal(total);
            _logger.Debug("idUsuario " + idUsuario.ToString());
            gApliUsuario.SetUsuario(idUsuario);
            _logger.Debug("idGastoEspecialUsuario " + idGastoEspecialUsuario.ToString());
            gApliUsuario.SetIdGastoEspecialUsuario(idGastoEspecialUsuario);
            _logger.Debug("cargo " + cargo.ToString());
            gApliUsuario.SetCargo(cargo);
            
            _logger.Debug("llamada SaveGastoAplicacionUsuario");
            return gApliUsuario.SaveGastoAplicacionUsuario();
            
        }

        /// <summary>
        /// Opens a transaction only when none is active. Any orders already queued under an
        /// existing A_numTransaccion are committed or cancelled together with this bulk save.
        /// </summary>
        public bool SaveAllUsuarios(int idGastoEspecial, double cantidad, double precio, double total, string concepto, bool cargo)
        {
            bool consulta_correcta;

            GastoAplicacionUsuario gApliUsuario = new GastoAplicacionUsuario();

            if (!A_numTransaccion.HasValue)
            {
                A_numTransaccion = database.AddTransaccion();
            }

            // The Value access cannot fail here, because the number was assigned just above when
            // it was missing.
            consulta_correcta = gApliUsuario.SaveAllUsuarios(idGastoEspecial, cantidad, precio, total, concepto, cargo, A_numTransaccion.Value);

            if (consulta_correcta)
            {
                // A failed commit returns false without calling CancelaTransaccion and keeps
                // A_numTransaccion, so a later call reuses that number.
                if (gApliUsuario.EjecutaTransaccion(A_numTransaccion))
                {
                    A_numTransaccion = null;
                    return true;
                }
                else return false;
            }
            else
            {
                // On a failed bulk save the transaction is cancelled and the number cleared, so
                // the next write starts a fresh transaction.
                gApliUsuario.CancelaTransaccion(A_numTransaccion);
                A_numTransaccion = null;
                return false;
            }
        }

        public bool UpdateGastoAplicacionUsuarioPorEspecial(int? idGastoAplicacionUsuario, string concepto, double? cantidad, double? precio, double? total, int? idUsuario, int? idGastoEspecialUsuario, bool cargo, int idFactura)
        {

            GastoAplicacionUsuario gApliUsuario = new GastoAplicacionUsuario();

            gApliUsuario.SetId(idGastoAplicacionUsuario);
            gApliUsuario.SetConcepto(concepto);
            gApliUsuario.SetCantidad(cantidad);
            gApliUsuario.SetPrecio(precio);
            gApliUsuario.SetTotal(total);
            gApliUsuario.SetUsuario(idUsuario);
            gApliUsuario.SetIdGastoEspecialUsuario(idGastoEspecialUsuario);
            gApliUsuario.SetCargo(cargo);
            // An idFactura of zero or less leaves the charge's invoice unset instead of storing
            // it.
            if (idFactura > 0) gApliUsuario.SetIdFactura(idFactura);
            gApliUsuario.SetNumTransaccion(A_numTransaccion);

            if (gApliUsuario.SaveGastoAplicacionUsuario() == true)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private bool EliminarListaGastosAplicacionUsuario()
        {
            int? idGastoAplicacionUsuario;
            idGastoAplicacionUsuario = null;
            for (int i = 0; i < indice; i++)
            {
                idGastoAplicacionUsuario = ((GastoAplicacionUsuario)listaGastosAplicacion[i]).GetId();
                ((GastoAplicacionUsuario)listaGastosAplicacion[i]).SetId(idGastoAplicacionUsuario);
                if (((GastoAplicacionUsuario)listaGastosAplicacion[i]).DeleteGastoAplicacionUsuario() == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A non-null A_id updates only a row that still exists; a missing row sets code -2 and
        /// never falls back to an insert. A null A_id always inserts.
        /// </summary>
        public bool SaveGastoEspecialUsuario()
        {

            if (A_id != null)
            {
                if (Existe(A_id))
                {
                    if (Actualizar())
                    {
                        return true;
                    }
                    else
                    {
                        err.SetCodigo("GastoEspecialUsuario-SaveGastoEspecialUsuario-1");
                        return false;
                    }
                }
                else
                {
                    err.SetCodigo("GastoEspecialUsuario-SaveGastoEspecialUsuario-2");
                    return false;
                }
            }
            else
            {
                if (Insertar())
                {
                    return true;
                }
                else
                {
                    err.SetCodigo("GastoEspecialUsuario-SaveGastoEspecialUsuario-3");
                    return false;
                }
            }

        }

        /// <summary>
        /// Deletes by A_id directly and not through a transaction. After a successful delete it
        /// clears the inherited fields, so a later SaveGastoEspecialUsuario call inserts a new row.
        /// </summary>
        public bool DeleteGastoEspecialUsuario()
        {

            ArrayList lista_query;
            if (Existe(A_id))
            {
                lista_query = ConsultaBD(A_id);

                database.SetDelete("gasto_especial_usuario");
                database.SetWhere("id = " + A_id);
                // EjecutaDelete returns -1 on failure. Any other value counts as success,
                // including a count of zero rows.
                if (database.EjecutaDelete() == -1)
                {
                    err.AddListaErrores(database.GetError().GetLista());
                    err.SetCodigo("GastoEspecialUsuario-DeleteGastoEspecialUsuario-1");
                    return false;
                }
                else
                {
                    CleanGastoEspecialGeneral();

                    return true;
                }
            }
            else
            {
                err.SetCodigo("GastoEspecialUsuario-DeleteGastoEspecialUsuario-2");
                return false;
            }

        }
        public bool EjecutaTransaccion(int? numTransaccion)
        {
            // A null number becomes an empty string, so Int32.Parse throws FormatException instead
            // of returning false.
            return database.EjecutaTransaccion(Int32.Parse(numTransaccion.ToString()));
        }

        public bool CancelaTransaccion(int? numTransaccion)
        {
            // As with EjecutaTransaccion, a null number makes Int32.Parse throw FormatException.
            return database.CancelaTransaccion(Int32.Parse(numTransaccion.ToString()));
        }

        /// <summary>
        /// Counts rows from a full select, so any error the query raises is also added to err.
        /// </summary>
        private bool Existe(int? id)
        {
            ArrayList lista_query = ConsultaBD(id);
            if (lista_query.Count > 0)
                return true;
            else return false;
        }

        private bool Existe(string nombre)
        {
            ArrayList lista_query = ConsultaBD(nombre);

            if (lista_query.Count > 0)
                return true;
            else return false;
        }

        /// <summary>
        /// Must run before each SetWhere call, because the where clause is added to the shared
        /// builder after the select and from parts are set.
        /// </summary>
        private void Seleccionar()
        {
            database.SetSelect("id, nombre, descripcion, cuenta_contabilidad, id_facturacion");
            database.SetFrom("gasto_especial_usuario", "", "");
        }

        private ArrayList ConsultaBD(int? id)
        {
            Seleccionar();
            // Utilidades.ComprobarNulo formats the id for the SQL text.
            database.SetWhere("id = " + Utilidades.ComprobarNulo(id));
            ArrayList lista_query = database.EjecutaSelect();
            err.AddListaErrores(database.GetError().GetLista());
            return lista_query;
        }

        private ArrayList ConsultaBD(string nombre)
        {
            Seleccionar();
            // Utilidades.GenerarWhereMayMin builds the nombre condition for the name lookup.
            database.SetWhere(Utilidades.GenerarWhereMayMin(nombre, "nombre"));
            ArrayList lista_query = database.EjecutaSelect();
            err.AddListaErrores(database.GetError().GetLista());
            return lista_query;
        }

        // Con numero de transaccion la orden se encola en ella y se aplica al ejecutarla.
        private bool Actualizar()
        {
            database.SetUpdate("gasto_especial_usuario");
            // Each value goes through Utilidades.ComprobarNulo, and id_facturacion goes through
            // Utilidades.ComprobarClaveAjena, before it is joined into the SET text.
            string modificaciones = "nombre = " + Utilidades.ComprobarNulo(A_nombre) + ", descripcion = " + Utilidades.ComprobarNulo(A_descripcion);
            modificaciones += ", cuenta_contabilidad = " + Utilidades.ComprobarNulo(A_cuentaContabilidad) + ", id_facturacion = " + Utilidades.ComprobarClaveAjena(A_idFacturacion);
            database.SetModificaciones(modificaciones);
            database.SetWhere("id = " + A_id);
            int resultado;
            if (A_numTransaccion != null)
            {
                // The queued order's return value is parsed to int and checked against -1, just
                // like a direct update.
                resultado = int.Parse(database.AddQueryToTransaccion(A_numTransaccion.Value).ToString());
            }
            else
            {
                resultado = database.EjecutaUpdate();
            }
            if (resultado == -1)
            {
                err.AddListaErrores(database.GetError().GetLista());
                return false;
            }
            return true;
        }

        private bool Insertar()
        {
            database.SetInsert("gasto_especial_usuario");
            database.SetInsertCampos("nombre, descripcion, cuenta_contabilidad, id_facturacion");
            database.SetInsertValores(Utilidades.ComprobarNulo(A_nombre) + ", " + Utilidades.ComprobarNulo(A_descripcion) + ", "
                + Utilidades.ComprobarNulo(A_cuentaContabilidad) + ", " + Utilidades.ComprobarClaveAjena(A_idFacturacion));
            if (A_numTransaccion != null)
            {
                // In both branches the returned value becomes A_id. A result of -1 marks failure,
                // and A_id is then reset to null, so the object stays in the insert state for a
                // retry.
                A_id = int.Parse(database.AddQueryToTransaccion(A_numTransaccion.Value).ToString());
            }
            else
            {
                A_id = database.EjecutaInsert();
            }
            if (A_id == -1)
            {
                err.AddListaErrores(database.GetError().GetLista());
                A_id = null;
                return false;
            }
            return true;
        }
       
        // Implementamos esta función para poder serializar
        protected GastoEspecialUsuario(SerializationInfo info, StreamingContext context)
        {
        }

        // Y además esta función
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Writes the inherited fields and the transaction number under fixed names, and these
            // names are the serialized form of the object.
            info.AddValue("Id", A_id);
            info.AddValue("CuentaContabilidad", A_cuentaContabilidad);
            info.AddValue("Descripcion", A_descripcion);
            info.AddValue("Nombre", A_nombre);
            info.AddValue("Transaccion", A_numTransaccion);
            info.AddValue("IdFacturacion", A_idFacturacion);
            // Without a billing id the Facturacion entry is an empty string. With one, the billing
            // record is loaded here if needed, so serializing can run a database query and cache
            // its result in A_obj_facturacion.
            string Facturacion = "";
            if(A_idFacturacion != null)
            {
                if (A_obj_facturacion == null)
                {
                    A_obj_facturacion = new Facturacion();
                    A_obj_facturacion.LoadFacturacion(A_idFacturacion.Value);
                }
                Facturacion = A_obj_facturacion.GetNombre();
            }
            info.AddValue("Facturacion", Facturacion);
            info.AddValue("Error", err);
        }
    }    
}
