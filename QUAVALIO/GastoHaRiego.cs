/*
 * Keeps one row of table gasto_especial_ha_riego in memory: a price, a type, start and end dates,
 * and an optional billing link, alongside the fields inherited from GastoEspecialGeneral. A row
 * can be loaded by id, by name or from a hashtable. Each load first clears the object and then
 * fills it through EscribirAtributos; the id and name paths first go through Existe, which leaves
 * its rows in rs_query for SeleccionarFila to read. SaveGastoHaRiego updates when an id is set and
 * inserts when it is not. While A_numTransaccion is set, queries are added to that transaction
 * instead of being run at once, and EjecutaTransaccion runs it later. Failures return false and
 * record a code string in err.
 */
using System;
using System.Collections;

namespace QUAVALIO
{
    [Serializable]
    public partial class GastoHaRiego:GastoEspecialGeneral,  System.Runtime.Serialization.ISerializable
    {

       /// <summary>
       /// SeleccionarFila accepts a lookup only when exactly this many rows come back, so zero rows
       /// fail and so do two or more.
       /// </summary>
       private const int filas_seleccionadas = 1;
       /// <summary>
       /// After CleanGastoHaRiego this holds new DateTime(), and the setters keep only the calendar
       /// day.
       /// </summary>
       private DateTime A_Fecha_Inicio;
       private DateTime A_Fecha_Fin;
       /// <summary>
       /// Billing object loaded from id_facturacion by EscribirAtributos, or loaded later by
       /// GetObjectData, which reads only its name.
       /// </summary>
       private Facturacion A_obj_facturacion;
       private string tipoCalculo = "mediasuperior";
       /// <summary>
       /// Null means no price: EscribirAtributos leaves it null when the "precio" value is an empty
       /// string, and SetPrecio only assigns values that pass the format check.
       /// </summary>
       private Nullable<double> A_precio = null;
       private string A_tipo = "";
       /// <summary>
       /// Cleared and refilled by LoadGastoAplicacionHaRiego on each call to
       /// GetGastoAplicacionHaRiego.
       /// </summary>
       private ArrayList listaGastosAplicacionHaRiego = new ArrayList();

       private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger("GastoHaRiego");
       /// <summary>
       /// Digit limits for the price, passed to Utilidades.ComprobarFormatoNumerico in SetPrecio.
       /// They are static, so the first instance constructed reads them and every later instance
       /// reuses them.
       /// </summary>
       private static Nullable<int> A_precio_tamanyo = null;
       private static Nullable<int> A_precio_pDecimal = null;
       /// <summary>
       /// Set after both reads, so later constructors skip the XML file.
       /// </summary>
       private static bool check_init = false;

        #region Constructor y RecogerEnsayo
         public GastoHaRiego()
             : base()
         {
             InitParameters();
         }

         /// <summary>
         /// Reads the "tamanyo" and "parteDecimal" values under "precio" from
         /// GastoHaRiego_conf.xml, only while check_init is still false.
         /// </summary>
         private void InitParameters()
         {
             string nombre_fichero = "GastoHaRiego_conf.xml";

             if (!check_init)
             {
                 A_precio_tamanyo = Utilidades.GetVariableXml(nombre_fichero, "precio", "tamanyo");
                 A_precio_pDecimal = Utilidades.GetVariableXml(nombre_fichero, "precio", "parteDecimal");

                 check_init = true;
             }
         }

        /// <summary>
        /// The object is cleared first, so any failure leaves it empty. The codes are -3 for a null
        /// id, -2 when no row matches, and -1 when the lookup does not return exactly one row or a
        /// field cannot be parsed.
        /// </summary>
        public Boolean LoadGastoHaRiego(int? id)
        {
            CleanGastoHaRiego();

            if (id != null)
            {
                if (Existe(id))
                {
                    // rs_query was filled as a side effect of Existe just above, so this call must
                    // come after it.
                    if (SeleccionarFila(rs_query))
                    {
                        return true;
                    }
                    else
                    {
                        err.SetCodigo("GastoHaRiego-LoadGastoHaRiego-int?-1");
                        return false;
                    }
                }
                else
                {
                    err.SetCodigo("GastoHaRiego-LoadGastoHaRiego-int?-2");
                    return false;
                }
            }
            else
            {
                err.SetCodigo("GastoHaRiego-LoadGastoHaRiego-int?-3");
                return false;
            }
        }

        /// <summary>
        /// Matches on column nombre through the condition built by Utilidades.GenerarWhereMayMin. A
        /// name that matches several rows passes Existe but fails here with code -1.
        /// </summary>
        public Boolean LoadGastoHaRiego(String nombre)
        {
            CleanGastoHaRiego();

            if (Existe(nombre))
            {
                if (SeleccionarFila(rs_query))
                {
                    return true;
                }
                else
                {
                    err.SetCodigo("GastoHaRiego-LoadGastoHaRiego-string-1");
                    return false;
                }
            }
            else
            {
                err.SetCodigo("GastoHaRiego-LoadGastoHaRiego-string-2");
                return false;
            }
        }

        public Boolean LoadGastoHaRiego(Hashtable hash_valores)
        {
            CleanGastoHaRiego();
            // Nothing catches exceptions on this path, so a missing key or an unparsable value
            // throws out of this method instead of returning false.
            if (EscribirAtributos(hash_valores)) 
            {
                return true;
            }
            else
            {
                err.SetCodigo("GastoHaRiego-LoadGastoHaRiego-1");
                return false;
            }
        }

        /// <summary>
        /// Any exception, including a parse error inside EscribirAtributos, is turned into false.
        /// </summary>
        private Boolean SeleccionarFila(ArrayList lista_query)
        {
            try
            {
            if (lista_query.Count == filas_seleccionadas)
            {
                Hashtable hash_gasto;

                // Turns the single row into the hashtable that EscribirAtributos reads by column
                // name.
                hash_gasto = Utilidades.LeerArray(lista_query);
                if (EscribirAtributos(hash_gasto))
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
        /// id, cuenta_contabilidad, descripcion and nombre must be present and non-null. The
        /// optional values are skipped when their string form is empty, which keeps the defaults
        /// set by CleanGastoHaRiego. For example, "precio" = "" leaves A_precio null. The method
        /// always returns true; bad input shows up only as an exception.
        /// </summary>
        private Boolean EscribirAtributos(Hashtable hash_valores)
        {
            A_id = int.Parse(hash_valores["id"].ToString());
            A_cuentaContabilidad = hash_valores["cuenta_contabilidad"].ToString();
            A_descripcion = hash_valores["descripcion"].ToString();
            A_nombre = hash_valores["nombre"].ToString();
            if (hash_valores["precio"].ToString().Length > 0)
            {
                // double.Parse and DateTime.Parse below use the current culture, so the same
                // stored text can be read differently under another culture setting.
                A_precio = double.Parse(hash_valores["precio"].ToString());
            }
            if (hash_valores["fecha_inicio"].ToString().Length > 0)
            {
                A_Fecha_Inicio = DateTime.Parse(hash_valores["fecha_inicio"].ToString());
            }
            if (hash_valores["fecha_fin"].ToString().Length > 0)
            {
                A_Fecha_Fin = DateTime.Parse(hash_valores["fecha_fin"].ToString());
            }
            if (hash_valores["tipo"].ToString().Length > 0)
            {
                A_tipo = hash_valores["tipo"].ToString();
            }
            // Besides keeping the id in A_idFacturacion, a Facturacion object is built and loaded
            // at once for it.
            if (hash_valores["id_facturacion"].ToString().Length > 0)
            {
                int obj_id_facturacion = int.Parse(hash_valores["id_facturacion"].ToString());
                A_obj_facturacion = new Facturacion();
                A_obj_facturacion.LoadFacturacion(obj_id_facturacion);
                A_idFacturacion = obj_id_facturacion;
            }

            return true;

        }
        #endregion

        #region Getters
        public double? GetPrecio()
        {
            return this.A_precio;
        }

        public DateTime GetFechaInicio()
        {
            return this.A_Fecha_Inicio;
        }

        public DateTime GetFechaFin()
        {
            return this.A_Fecha_Fin;
        }

        public String GetTipo()
        {
            return this.A_tipo;
        }

        // Rellena la lista de GastoAplicacionHaRiego
        Boolean LoadGastoAplicacionHaRiego()
        {
            try
            {
                // Selects the child rows whose id_gasto equals this object's A_id, so the row must
                // already have an id.
                ListaGastoAplicacionHaRiego oListaGastoAplicacionHaRiego = new ListaGastoAplicacionHaRiego();
                oListaGastoAplicacionHaRiego.SetWhere("id_gasto = " + this.A_id);
                oListaGastoAplicacionHaRiego.EjecutaSelect();
                // The error list comes from this object's own database helper and is appended to
                // err.
                this.err.AddListaErrores(this.database.GetError().GetLista());
                GastoAplicacionHaRiego[] arrayGastoAplicacionHaRiego = oListaGastoAplicacionHaRiego.LoadGastoAplicacionHaRiego();
                // The list is cleared only after the select succeeds, so an exception before this
                // point keeps the old entries and returns false.
                this.listaGastosAplicacionHaRiego.Clear();
                // A null array leaves the list empty, and the method still counts it as success.
                if (arrayGastoAplicacionHaRiego != null)
                {
                    for (int i = 0; i < arrayGastoAplicacionHaRiego.Length; i++)
                    {
                        this.listaGastosAplicacionHaRiego.Add(arrayGastoAplicacionHaRiego[i]);
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        // Devuelve la lista de GastoAplicacionHaRiego
        public GastoAplicacionHaRiego[] GetGastoAplicacionHaRiego()
        {
            // The list is reloaded on every call. A failed load returns an empty array, which
            // looks the same as a gasto with no child rows.
            if (!this.LoadGastoAplicacionHaRiego())
            {
                return new GastoAplicacionHaRiego[0];
            }
            GastoAplicacionHaRiego[] arrayGastoAplicacionHaRiego = new GastoAplicacionHaRiego[this.listaGastosAplicacionHaRiego.Count];
            for (int i = 0; i < this.listaGastosAplicacionHaRiego.Count; i++)
            {
                arrayGastoAplicacionHaRiego[i] = (GastoAplicacionHaRiego)this.listaGastosAplicacionHaRiego[i];
            }
            return arrayGastoAplicacionHaRiego;
        }
        #endregion

        #region Acciones
        
        /// <summary>
        /// With an id set but no matching row, this returns false with code -2 instead of
        /// inserting. With a null id it inserts, and Insertar fills in A_id.
        /// </summary>
        public Boolean SaveGastoHaRiego()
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
                        err.SetCodigo("GastoHaRiego-SaveGastoHaRiego-1");
                        return false;
                    }
                }
                else
                {
                    err.SetCodigo("GastoHaRiego-SaveGastoHaRiego-2");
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
                    err.SetCodigo("GastoHaRiego-SaveGastoHaRiego-3");
                    return false;
                }
            }
        }

        public Boolean DeleteGastoHaRiego()
        {
            // Existe also overwrites rs_query here.
            if (Existe(A_id))
            {
                // The delete runs at once through EjecutaDelete. -1 is treated as failure, and any
                // other result clears the object.
                database.SetDelete("gasto_especial_ha_riego");
                database.SetWhere("id = " + A_id);

                if (database.EjecutaDelete() == -1)
                {
                    err.AddListaErrores(database.GetError().GetLista());
                    err.SetCodigo("GastoHaRiego-DeleteGastoHaRiego-1");
                    return false;
                }
                else
                {
                   CleanGastoHaRiego();
                   return true;
                }
            }
            else
            {
                err.SetCodigo("GastoHaRiego-DeleteGastoHaRiego-2");
                return false;
            }
        }

        public Boolean EjecutaTransaccion(int? numTransaccion)
        {
            // A null number turns into an empty string, which int.Parse rejects with a
            // FormatException.
            return database.EjecutaTransaccion(int.Parse(numTransaccion.ToString()));
        }

        #endregion

        #region Setters
        public Boolean SetPrecio(Nullable<double> precio)
        {
            // If the check fails, A_precio keeps its previous value.
            if (Utilidades.ComprobarFormatoNumerico(precio, A_precio_tamanyo, A_precio_pDecimal))
            {
                A_precio = precio;
                _logger.Debug("Asignado Precio");
                return true;
            }
            else
            {
                _logger.Debug("Error set Precio");
                err.SetCodigo("GastoHaRiego-SetPrecio-1");
                return false;
            }
        }

        public Boolean SetFechaInicio(DateTime p_Fecha)
        {
            // The time of day is dropped, so 17:45 on a day becomes 00:00 of that same day, with
            // Kind Unspecified.
            A_Fecha_Inicio = new DateTime(p_Fecha.Year, p_Fecha.Month, p_Fecha.Day, 0, 0, 0);
            _logger.Debug("Asignado Fecha Inicio");
            return true;
        }

        public Boolean SetFechaFin(DateTime p_Fecha)
        {
            A_Fecha_Fin = new DateTime(p_Fecha.Year, p_Fecha.Month, p_Fecha.Day, 0, 0, 0);
            _logger.Debug("Asignado Fecha Fin");
            return true;
        }

        public Boolean SetTipo(String value)
        {
            // No validation is done here; the value is written by Actualizar or Insertar through
            // Utilidades.ComprobarNulo.
            A_tipo = value;
            return true;
        }

        #endregion

        /// <summary>
        /// Stores the rows in the inherited rs_query field and reports true for one or more rows.
        /// </summary>
        private Boolean Existe(int? id)
        {
            rs_query = ConsultaBD(id);
            if (rs_query.Count > 0)
            {
                return true;
            }
            return false;
        }

        private Boolean Existe(String nombre)
        {
            rs_query = ConsultaBD(nombre);
            if (rs_query.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// With a transaction number set, the value returned by AddQueryToTransaccion is cast to
        /// ArrayList. Otherwise the select runs at once. In both cases the database errors are
        /// copied into err.
        /// </summary>
        private ArrayList ConsultaBD(int? id)
        {
            ArrayList res_query = new ArrayList();

            Seleccionar();
            database.SetWhere("id = " + id);

            if (A_numTransaccion != null)
            {
                _logger.Debug("Recupero usando la transaccion " + A_numTransaccion.Value.ToString());
                object transaccion = database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
                res_query = (ArrayList)transaccion;
            }
            else
            {
                _logger.Debug("Se ejecuta sin Transaccion");
                res_query = database.EjecutaSelect();
            }

            err.AddListaErrores(database.GetError().GetLista());
            return res_query;
        }

        /// <summary>
        /// Sets the SELECT and FROM parts. Each ConsultaBD overload calls this before adding its
        /// WHERE condition.
        /// </summary>
        private void Seleccionar()
        {
            database.SetSelect("gasto_especial_ha_riego.*");
            database.SetFrom("gasto_especial_ha_riego", "", "");
        }

        private ArrayList ConsultaBD(String nombre)
        {
            ArrayList res_query = new ArrayList();

            Seleccionar();
            // The name condition comes from Utilidades.GenerarWhereMayMin, not from direct
            // concatenation as in the id lookup.
            database.SetWhere(Utilidades.GenerarWhereMayMin(nombre, "nombre"));

            if (A_numTransaccion != null)
            {
                object transaccion = database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
                res_query = (ArrayList)transaccion;
            }
            else
            {
                res_query = database.EjecutaSelect();
            }

            err.AddListaErrores(database.GetError().GetLista());
            return res_query;
        }

        // Con numero de transaccion la orden se encola en ella y se aplica al ejecutarla.
        private Boolean Actualizar()
        {
            database.SetUpdate("gasto_especial_ha_riego");
            // All eight columns are written every time, so a field left empty in memory overwrites
            // the stored value.
            string modificaciones = "nombre = " + Utilidades.ComprobarNulo(A_nombre) + ", descripcion = " + Utilidades.ComprobarNulo(A_descripcion);
            modificaciones += ", cuenta_contabilidad = " + Utilidades.ComprobarNulo(A_cuentaContabilidad) + ", id_facturacion = " + Utilidades.ComprobarClaveAjena(A_idFacturacion);
            modificaciones += ", precio = " + database.DoubleToNumeric(A_precio) + ", tipo = " + Utilidades.ComprobarNulo(A_tipo);
            modificaciones += ", fecha_inicio = " + Utilidades.DateTimeToDB(A_Fecha_Inicio) + ", fecha_fin = " + Utilidades.DateTimeToDB(A_Fecha_Fin);
            database.SetModificaciones(modificaciones);
            database.SetWhere("id = " + A_id);
            int resultado;
            if (A_numTransaccion != null)
            {
                // The transaction result is converted through its string form. In both branches -1
                // is the failure value checked below.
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

        private Boolean Insertar()
        {
            // The column list in SetInsertCampos and the value string built below must stay in the
            // same order.
            database.SetInsert("gasto_especial_ha_riego");
            database.SetInsertCampos("nombre, descripcion, cuenta_contabilidad, id_facturacion, precio, tipo, fecha_inicio, fecha_fin");
            string valores = Utilidades.ComprobarNulo(A_nombre) + ", " + Utilidades.ComprobarNulo(A_descripcion) + ", " + Utilidades.ComprobarNulo(A_cuentaContabilidad);
            valores += ", " + Utilidades.ComprobarClaveAjena(A_idFacturacion) + ", " + database.DoubleToNumeric(A_precio) + ", " + Utilidades.ComprobarNulo(A_tipo);
            valores += ", " + Utilidades.DateTimeToDB(A_Fecha_Inicio) + ", " + Utilidades.DateTimeToDB(A_Fecha_Fin);
            database.SetInsertValores(valores);
            if (A_numTransaccion != null)
            {
                // A_id takes whatever the call returns: the new id, or -1 on failure.
                A_id = int.Parse(database.AddQueryToTransaccion(A_numTransaccion.Value).ToString());
            }
            else
            {
                A_id = database.EjecutaInsert();
            }
            if (A_id == -1)
            {
                err.AddListaErrores(database.GetError().GetLista());
                // Resetting to null means a later SaveGastoHaRiego tries to insert again instead
                // of updating.
                A_id = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Resets this class's fields and then calls CleanGastoEspecialGeneral for the inherited
        /// ones.
        /// </summary>
        public void CleanGastoHaRiego()
        {
            A_precio = null;
            A_tipo = "";
            A_Fecha_Inicio = new DateTime();
            A_Fecha_Fin = new DateTime();
            A_obj_facturacion = null;
            CleanGastoEspecialGeneral();
        }

        #region Serializador
        // 1. SERIALIZACIÓN / DESERIALIZACIÓN BINARIA
        // Definición del método constructor con el que llamar cuando se deserialice. Se puede definir como
        // private o protected para que sólo sea llamado internamente
        // El constructor debe referirse a la interfaz ISerializable
        protected GastoHaRiego(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
        }

        // Implementación del método GetObjectData, que es el que formatea cada uno de los datos de nuestra clase
        // para que se puedan guardar en un formato binario. El formateador nos pasa un contenedor (info) y un
        // contexto de serialización (context)
        public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // Formatear cada uno de los campos y añadirlos al contenedor con un nombre de elemento como clave
            info.AddValue("Id", A_id);
            // Each value is stored under a fixed key name, which the deserializing side must use
            // to read it back.
            info.AddValue("CuentaContabilidad", A_cuentaContabilidad);
            info.AddValue("Descripcion", A_descripcion);
            info.AddValue("Nombre", A_nombre);
            info.AddValue("Precio", A_precio);
            info.AddValue("Tipo", A_tipo);
            info.AddValue("Transaccion", A_numTransaccion);
            // Only the billing name is stored, not the billing id, and an empty string means no
            // billing. If the object was never loaded, a Facturacion is loaded here, so
            // serializing can query the database.
            string nombre = "";
            if (A_idFacturacion != null)
            {
                if (object.ReferenceEquals(null, A_obj_facturacion))
                {
                    A_obj_facturacion = new Facturacion();
                    A_obj_facturacion.LoadFacturacion(A_idFacturacion.Value);
                }

                nombre = A_obj_facturacion.GetNombre();
            }
            info.AddValue("FechaInicio", A_Fecha_Inicio);
            info.AddValue("FechaFin", A_Fecha_Fin);
            info.AddValue("Facturacion", nombre);
            // The error object is serialized along with the data.
            info.AddValue("Error", err);
        }
        #endregion

        #region Gestion de GastosAplicacionHaRiego
        /// <summary>
        /// Builds a new child object, hands it this object's transaction number, and delegates the
        /// save to it. The child's result is returned unchanged.
        /// </summary>
        public Boolean SaveGastoAplicacionHaRiegoMediaHectareaSuperior(int idGasto,
            String fechaInicio, String fechaFin, double precio)
        {
            GastoAplicacionHaRiego oGastoAplicacionHaRiego = new GastoAplicacionHaRiego();
            // A_numTransaccion.Value throws InvalidOperationException when no transaction is set,
            // so the caller must set a transaction number before calling this method.
            _logger.Debug("numero transaccion en gastohariego " + this.A_numTransaccion.Value.ToString());
            oGastoAplicacionHaRiego.SetNumTransaccion(this.A_numTransaccion);
            _logger.Debug("precio del gasto " + precio.ToString());
            if (oGastoAplicacionHaRiego.SaveGastoAplicacionHaRiegoMediaHectareaSuperior(idGasto, fechaInicio,
                fechaFin, precio))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Works the same way as the method above, with the extra m3hora value passed through to
        /// the child's SaveGastoAplicacionHorasCompensacion.
        /// </summary>
        public Boolean SaveGastoAplicacionHorasCompensacion(int idGasto, String fechaInicio,
            String fechaFin, double precio, int m3hora)
        {
            GastoAplicacionHaRiego oGastoAplicacionHaRiego = new GastoAplicacionHaRiego();
            // As above, this requires A_numTransaccion to have a value before the call.
            _logger.Debug("numero transaccion en gastohariego " + this.A_numTransaccion.Value.ToString());
            oGastoAplicacionHaRiego.SetNumTransaccion(this.A_numTransaccion);
            _logger.Debug("precio del gasto " + precio.ToString());
            if (oGastoAplicacionHaRiego.SaveGastoAplicacionHorasCompensacion(idGasto, fechaInicio,
                fechaFin, precio, m3hora))
            {
                return true;
            }
            else
                return false;
        }

        #endregion
    }
}
