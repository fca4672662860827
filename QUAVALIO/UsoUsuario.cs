/*
 * Keeps one usage–user link in memory and mirrors it to two tables named by tabla_datos and
 * tabla_activo. The data table holds the link with its start and end dates, and the active table
 * lists links in force by their id. CrearUsoUsuarioNuevo inserts the link and stores its new id,
 * ActivarUsoUsuario reuses that id for the active row, and BajaUsoUsuario stamps the end date and
 * removes the active row. Inserts either join the transaction set by setNumTransaccion or run at
 * once; failures return false and copy errors into err.
 */
using System;
using System.Collections;

using QUAVALIO;

namespace QUAVALIO
{


    public class UsoUsuario : CapaNegocioBase
    {
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger("UsoUsuario");
        #region Atributos

        protected int? A_Id_Uso = null;
        protected int? A_Id_Usuario = null;
        protected DateTime? A_Fecha_Alta = null;
        protected DateTime? A_Fecha_Baja = null;
        protected int? A_Id = null;
        /// <summary>
        /// Both table names start empty and are pasted straight into every query, so they must hold
        /// real table names before any database call.
        /// </summary>
        protected string tabla_datos = "";
        protected string tabla_activo = "";
        /// <summary>
        /// When set, inserts are queued into this transaction instead of run at once;
        /// CleanUsoUsuario leaves it untouched, so it survives reloads.
        /// </summary>
        protected int? A_numTransaccion = null;

        #endregion


        #region Constructores

        public UsoUsuario() : base()
        {

        }
        #endregion

        #region Métodos Públicos

        public int? GetId()
        {
            return A_Id;
        }

        public void setNumTransaccion(int? numTransaccion)
        {
            A_numTransaccion = numTransaccion;
        }

        /// <summary>
        /// Finds the link for id_uso that also has a row in the active table, by joining the two
        /// tables, then fills the fields through LoadUsoUsuario.
        /// </summary>
        public bool LoadUsoUsuarioActivo(int id_uso)
        {
            string sel = "";
            
            CleanUsoUsuario();
            database.SetSelect("id, id_uso , id_usuario, fecha_alta, fecha_baja");
            database.SetFrom(tabla_datos + "," + tabla_activo, "", "");
            // With tables T and A and id_uso 5 the condition reads "T.id = A.id_uso_usuario and
            // T.id_uso = 5".
            sel = tabla_datos + ".id = " + tabla_activo + ".id_uso_usuario and ";
            sel += tabla_datos + ".id_uso = " + id_uso;
            database.SetWhere(sel);
            ArrayList h = database.EjecutaSelect();
            if (!this.LoadUsoUsuario(Utilidades.LeerArray(h)))
            {
                err.AddListaErrores(database.GetError().GetLista());
                return false;
            }
            else
            { 
                _logger.Info("Bien recuperado el Usuario Pagador de Agua");
                return true;
            }
        }

        /// <summary>
        /// A missing key or a value of the wrong type throws and lands in the catch, so fields read
        /// before the failure stay set while later ones stay null.
        /// </summary>
        public bool LoadUsoUsuario(Hashtable datos)
        {
            try
            {
                this.CleanUsoUsuario();

                this.A_Id_Uso = (int)datos["id_uso"];
                this.A_Id_Usuario = (int)datos["id_usuario"];
                this.A_Fecha_Alta = (DateTime)datos["fecha_alta"];
                // An empty database value converts to an empty string, which leaves the end date
                // null for a link that is still open.
                if (datos["fecha_baja"].ToString().Length > 0)
                {
                    this.A_Fecha_Baja = (DateTime)datos["fecha_baja"];
                }
                this.A_Id = (int)datos["id"];
                _logger.Info("Recuperados todos los datos de Usuario del Uso");
                return true;
            }
            catch
            {
                err.SetCodigo("UsoUsuario-LoadUsoUsuario-Hashtable-1");
                _logger.Info("Error al recuperar los datos de Usuario Pagador de Agua");
                return false;
            }

        }

        //No hay que activar
        public bool CrearUsoUsuarioNuevo(int? id_uso, int? id_usuario)
        { 
            // A null argument leaves its field null, so the values string gets empty text at that
            // position.
            CleanUsoUsuario();
            if (id_uso != null)
            {
                A_Id_Uso = (int) id_uso;
            }
            if (id_usuario != null)
            {
                A_Id_Usuario = (int)id_usuario;
            }
            DateTime fechaSistema = DateTime.Now;
            // The row stores only the date, as in "yyyy/MM/dd", while A_Fecha_Alta keeps the full
            // time.
            string fechaStr = fechaSistema.ToString("yyyy/MM/dd");
            A_Fecha_Alta = fechaSistema;
            
            database.SetInsert(tabla_datos);
            database.SetInsertCampos("id_uso , id_usuario, fecha_alta");

            // For id_uso 3 and id_usuario 7 this builds 3,7,'date' with the date quoted.
            string valores = A_Id_Uso + "," + A_Id_Usuario + ",'" + fechaStr + "'";
            database.SetInsertValores(valores);
            
            _logger.Debug("Compruebo si existe Transacción");
            if (A_numTransaccion != null)
            {
                _logger.Debug("Añado el query a la transaccion");
                Object resultI = database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
                _logger.Debug("Recupero el id resultado del insert");
                // The transaction call returns the new id as an object; -1 means failure, and the
                // id is then reset to null.
                A_Id = int.Parse(resultI.ToString());
                if (A_Id == -1)
                {
                    _logger.Debug("Error al recuperar el id del insert");
                    err.AddListaErrores(database.GetError().GetLista());
                    _logger.Debug(database.GetError().GetLista());
                    A_Id = null;
                    return false;
                }
                _logger.Info("Finalizado con exito la inserción del usuario");
                return true;
            }
            else
            {
                // Returns the new id or -1.
                int res = database.EjecutaInsert();
                if (res == -1)
                {
                    err.AddListaErrores(database.GetError().GetLista());
                    err.SetCodigo("UsoUsuario-CrearUsoUsuarioNuevo-1");
                    return false;
                }
                A_Id = res;
                return true;
            }
        }

        /// <summary>
        /// Must follow a create or load that set A_Id, since the active row stores that id.
        /// </summary>
        public bool ActivarUsoUsuario()
        {
            database.SetInsert(tabla_activo);
            database.SetInsertCampos("id_uso_usuario");
            database.SetInsertValores(A_Id.ToString());

            _logger.Debug("Compruebo si existe Transacción");
            if (A_numTransaccion != null)
            {
                _logger.Debug("Añado el query a la transaccion");
                Object resultI = database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
                _logger.Debug("Recupero el id resultado del insert");
                int res = int.Parse(resultI.ToString());
                if (res == -1)
                {
                    _logger.Debug("Error al recuperar el id del insert");
                    err.AddListaErrores(database.GetError().GetLista());
                    _logger.Debug(database.GetError().GetLista());
                    return false;
                }
                _logger.Info("Finalizado con exito la inserción del usuario");
                return true;
            }
            else
            {
                // Only the transaction branch copies the database errors into err; this one just
                // reports the result.
                int res = database.EjecutaInsert();
                if (res != -1)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// The update and the delete run directly even when a transaction number is set, so if the
        /// delete fails the end date stays written and the active row remains.
        /// </summary>
        public bool BajaUsoUsuario()
        {
            //Modificar el de la tabla de datos con la fecha de fin 
            database.SetUpdate(tabla_datos);
            DateTime fechaSistema = DateTime.Now;
            A_Fecha_Baja = fechaSistema;
            string fechaStr = fechaSistema.ToString("yyyy/MM/dd");
            string modificacion = "fecha_baja ='" + fechaStr + "'";

            database.SetModificaciones(modificacion);
            database.SetWhere("id = " + A_Id);

            int res = database.EjecutaUpdate();
            if (res == -1)
            {
                err.AddListaErrores(database.GetError().GetLista());
                return false;
            }

            //Borrado de la tabla de activos

            database.SetDelete(tabla_activo);
            database.SetWhere("id_uso_usuario = '" + A_Id + "'");

            res = database.EjecutaDelete();
            if (res == -1)
            {
                err.AddListaErrores(database.GetError().GetLista());
                err.SetCodigo("UsoUsuarioAgua-BajaUsoUsuario-1");
                return false;
            }
            return true;
        }
        #endregion

        #region Métodos Protegidos
        /// <summary>
        /// Returns true when the active table has a row for A_Id; database errors are appended to
        /// err even when the query succeeds.
        /// </summary>
        protected bool GetEstadoUsuario()
        {
            if (A_Id != null)
            {
                database.SetSelect("id_uso_usuario");
                database.SetFrom(tabla_activo, "", "");
                database.SetWhere("id_uso_usuario = " + A_Id);

                ArrayList arrb = database.EjecutaSelect();
                err.AddListaErrores(database.GetError().GetLista());
                return Utilidades.TieneElementos(arrb);
            }
            // Without an id no query runs and the link counts as inactive.
            err.SetCodigo("UsoUsuario-GetEstado-Usuario-1");
            return false;
        }
           
        #endregion

        #region Métodos Privados

        /// <summary>
        /// Resets only the record fields; the table names and transaction number are kept.
        /// </summary>
        private void CleanUsoUsuario()
        {
            this.A_Id = null;
            this.A_Id_Uso = null;
            this.A_Id_Usuario = null;
            this.A_Fecha_Alta = null;
            this.A_Fecha_Baja = null;
        }
           
       
        #endregion

    }
}
