/*
 * Keeps one row of the zona_agroclimatica table in memory and moves it to and from the database
 * through the inherited database helper, recording failures as codes on the inherited err object
 * while public methods return false. Text length limits come from an XML configuration file and
 * are read once into static fields that every instance shares. Each load first clears the object,
 * checks that the row exists with a select on id, then runs a second select and copies the row
 * through the Hashtable overload. A station chosen with SetEstacion is linked through the
 * zona_agroclimatica_estacion table when a new zone is inserted, and the same link table feeds
 * DeleteZonaRegadioEstacion, InsertarZonaRegadioEstacion and GetEstaciones.
 */
using System;
using System.Collections;

using System.Runtime.Serialization;


namespace QUAVALIO
{
    [Serializable]
    public class  ZonaRegadio : CapaNegocioBase, ISerializable
    {
        /// <summary>
        /// Maximum lengths for the text fields, shared by all instances; they stay null until the
        /// first constructor call runs InitParameters.
        /// </summary>
        private static int? A_nombre_tamanyo = null;
        private static int? A_tipo_tamanyo = null;
        private static int? A_descripcion_tamanyo = null;

        /// <summary>
        /// Set after the first successful read so later instances skip the XML lookups; being
        /// static, it holds for the whole process.
        /// </summary>
        private static bool check_init = false;

        string A_Tipo = "";
        string A_Descripcion = "";
        string A_Nombre = "";
        int? A_Codigo = null;
        /// <summary>
        /// Station to link to this zone; SetEstacion fills it, and CleanZonaRegadio clears it along
        /// with the zone fields.
        /// </summary>
        Estacion A_obj_estacion = new Estacion();

        public ZonaRegadio():base()
        {
            InitParameters();

        }

        private void InitParameters()
        {
            string nombre_fichero_conf = "ZonaRegadio_conf.xml";

            // The three limits are read only on the first construction; later changes to the
            // configuration file are not seen until the process restarts.
            if (!check_init)
            {
                A_nombre_tamanyo = Utilidades.GetVariableXml(nombre_fichero_conf,
                           "nombre", "tamanyo");

                A_descripcion_tamanyo = Utilidades.GetVariableXml(nombre_fichero_conf,
                           "descripcion", "tamanyo");

                A_tipo_tamanyo = Utilidades.GetVariableXml(nombre_fichero_conf,
                           "tipo", "tamanyo");

                check_init = true;
            }
        }

        public bool SetTipo(string Tipo)
        {
            // The comparison against an int? is lifted, so a null limit makes it false and every
            // value is rejected; with a limit of 20, a 20-character value is stored and a
            // 21-character one is refused. A null argument throws on Length.
            if (Tipo.Length <= A_tipo_tamanyo)
            {
                A_Tipo = Tipo;
                return true;
            }
            else
            {
                err.SetCodigo("ZonaRegadio-SetTipo-1");
                return false;
            }
        }

        public string GetTipo()
        {
            return A_Tipo;
        }

        public bool SetDescripcion(string Descripcion)
        {
            
            if (Descripcion.Length <= A_descripcion_tamanyo)
            {
                A_Descripcion = Descripcion;
                return true;
            }
            else
            {
                err.SetCodigo("ZonaRegadio-SetDescripcion-1");
                return false;
            }
        }
        public string GetDescripcion()
        {
            return A_Descripcion;
        }

        public bool SetNombre(string Nombre)
        {
            
            if (Nombre.Length <= A_nombre_tamanyo)
            {
                A_Nombre = Nombre;
                return true;
            }
            else
            {
                err.SetCodigo("ZonaRegadio-SetNombre-1");
                return false;
            }
        }
        public string GetNombre()
        {
            return A_Nombre;
        }

        /// <summary>
        /// No check is made here; a null code makes the next save insert a new row instead of
        /// updating.
        /// </summary>
        public bool SetCodigo(int? Codigo)
        {
            A_Codigo = Codigo;
            return true;
        }
        public int? GetCodigo()
        {
            return A_Codigo;
        }

        #region privados para Load y Existe
        /// <summary>
        /// Shared by both existence checks: selects only id with the given condition and appends
        /// any database errors to err before testing whether rows came back.
        /// </summary>
        private bool ExisteZonaRegadioByWhere(string where)
        {
            database.SetSelect("id");
            database.SetFrom("zona_agroclimatica", "", "");
            database.SetWhere(where);

            ArrayList resultado = database.EjecutaSelect();
            err.AddListaErrores(database.GetError().GetLista());
            return Utilidades.TieneElementos(resultado);

        }

        /// <summary>
        /// A null id returns false without querying, which sends SaveZonaRegadio and
        /// DeleteZonaRegadioEstacion into their error branches.
        /// </summary>
        private bool ExisteZonaRegadio(int? id)
        {
            if (id != null)
            {
                return (ExisteZonaRegadioByWhere("id = " + id));
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// The condition comes from Utilidades.GenerarWhereMayMin on column nombre, the same call
        /// LoadZonaRegadio(string) uses, so the check and the load match the same rows.
        /// </summary>
        private bool ExisteZonaRegadio(string Nombre)
        {
            return (ExisteZonaRegadioByWhere(Utilidades.GenerarWhereMayMin(Nombre, "nombre")));

        }

        /// <summary>
        /// Reads the four columns and hands the first row, as given by Utilidades.LeerArray, to the
        /// Hashtable overload, which clears the object again before assigning.
        /// </summary>
        private void LoadZonaRegadioByWhere(string where)
        {
            CleanZonaRegadio();

            database.SetSelect("id, descripcion, nombre, tipo");
            database.SetFrom("zona_agroclimatica", "", "");
            database.SetWhere(where);

            ArrayList resultado = database.EjecutaSelect();
            err.AddListaErrores(database.GetError().GetLista());
            LoadZonaRegadio(Utilidades.LeerArray(resultado));
        }
        #endregion
        #region Load
        public bool LoadZonaRegadio(int? id)
        {
            // Clearing first means a failed load leaves an empty object; it also empties err, so
            // codes from earlier calls are lost.
            CleanZonaRegadio();

            if (id != null)
            {
                if (ExisteZonaRegadio(id))
                {
                    LoadZonaRegadioByWhere("id = " + id);
                    return (true);
                }
                else
                {
                    // Code -1 means the id was given but no row has it; code -2 below means the id
                    // was null.
                    err.SetCodigo("ZonaRegadio-LoadZonaRegadio-int?-1");
                    return (false);
                }

            }
            else
            {
                err.SetCodigo("ZonaRegadio-LoadZonaRegadio-int?-2");
                return (false);
            }


        }

        public bool LoadZonaRegadio(string Nombre)
        {
            CleanZonaRegadio();
            if (ExisteZonaRegadio(Nombre))
            {
                this.LoadZonaRegadioByWhere(Utilidades.GenerarWhereMayMin(Nombre, "nombre"));
                return (true);
            }
            else
            {
                err.SetCodigo("ZonaRegadio-LoadZonaRegadio-string-1");
                return (false);
            }

        }
        #endregion
        /// <summary>
        /// Expects keys id, descripcion, nombre and tipo; a missing key makes ToString throw and a
        /// non-int id makes the cast throw, and either is caught and reported as a false return
        /// with this error code. Fields assigned before the throw keep their new values.
        /// </summary>
        public bool LoadZonaRegadio(Hashtable tablahash)
        {
            try
            {

                CleanZonaRegadio();

                A_Codigo = (int?)tablahash["id"];
                A_Descripcion = tablahash["descripcion"].ToString();

                A_Nombre = tablahash["nombre"].ToString();
                A_Tipo = tablahash["tipo"].ToString();
                return true;
            }
            catch
            {
                err.SetCodigo("ZonaRegadio-LoadZonaRegadio-Hashtable-1");
                return false;
            }
        }

        
        /// <summary>
        /// Resets every zone field to its empty value, clears the linked station and empties err,
        /// so callers can reuse one instance for another row.
        /// </summary>
        public void CleanZonaRegadio()
        {

            A_Codigo = null;
            A_Descripcion = "";
            A_Nombre = "";
            A_Tipo = "";
            A_obj_estacion.CleanEstacion();

            err.Clean();
        }

        /// <summary>
        /// A non-empty name is required (code -5). With a code, the row must already exist (code
        /// -2) and is updated; without one, a row is inserted and linked to the station if one was
        /// set. The station link is only made on the insert path.
        /// </summary>
        public bool SaveZonaRegadio()
        {
            if (A_Nombre.Length > 0)
            {
                if (A_Codigo != null)
                {
                    if (ExisteZonaRegadio(A_Codigo))
                    {
                        database.SetUpdate("zona_agroclimatica");
                        // Every update also sets predefinido_en_ador to false; each text value
                        // goes through Utilidades.ComprobarNulo before being joined into the
                        // statement.
                        database.SetModificaciones("descripcion =" + Utilidades.ComprobarNulo(A_Descripcion) +
                            ", nombre =" + Utilidades.ComprobarNulo(A_Nombre) + 
                            ", tipo= " + Utilidades.ComprobarNulo(A_Tipo) + 
                            ", predefinido_en_ador = false");
                        database.SetWhere("id = " + A_Codigo);
                        if (database.EjecutaUpdate() == -1)
                        {
                            err.SetCodigo("ZonaRegadio-SaveZonaRegadio-1");
                            return (false);
                        }
                        return (true);
                    }
                    else
                    {
                        err.SetCodigo("ZonaRegadio-SaveZonaRegadio-2");
                        return (false);
                    }
                }
                else
                {
                    database.SetInsert("zona_agroclimatica");
                    database.SetInsertCampos("descripcion, nombre, tipo, predefinido_en_ador");
                    database.SetInsertValores(Utilidades.ComprobarNulo(A_Descripcion) + "," +
                        Utilidades.ComprobarNulo(A_Nombre) + "," +
                        Utilidades.ComprobarNulo(A_Tipo) + ", false" );
                    // The new id is stored before the check so that InsertarZonaRegadioEstacion
                    // uses it; on failure the code stays at -1.
                    A_Codigo = database.EjecutaInsert();
                    if (A_Codigo == -1)
                    {
                        err.AddListaErrores(database.GetError().GetLista());
                        err.SetCodigo("ZonaRegadio-SaveZonaRegadio-4");
                        return (false);
                    }
                    else
                    {
                        int? idEstacion = A_obj_estacion.GetId();
                        if (idEstacion != null)
                        {
                            // If the link insert fails, the zone row already inserted remains in
                            // the table and only code -3 is returned.
                            if (InsertarZonaRegadioEstacion())
                            {
                                return (true);
                            }
                            else
                            {
                                err.SetCodigo("ZonaRegadio-SaveZonaRegadio-3");
                                return (false);
                            }
                        }
                        else
                        {
                            return (true);
                        }
                    }
                }
            }
            else
            {
                err.SetCodigo("ZonaRegadio-SaveZonaRegadio-5");
                return (false);
            }
        }


        /// <summary>
        /// Removes the link between this zone and the currently loaded station; the zone itself
        /// must exist (code -2). On success the whole object, station and err included, is cleared.
        /// </summary>
        public bool DeleteZonaRegadioEstacion()
        {
            if (ExisteZonaRegadio(A_Codigo))
            {
                int? idEstacion = A_obj_estacion.GetId();
                database.SetDelete("zona_agroclimatica_estacion");

                 	database.SetWhere("id_zona_agroclimatica = " + A_Codigo
						+ " and id_estacion = " + idEstacion);

                	if (database.EjecutaDelete()==-1)
                	{
                    	err.AddListaErrores(database.GetError().GetLista());
                        err.SetCodigo("ZonaRegadio-DeleteZonaRegadioEstacion-1");
                    	return (false);
                	}
                    else
                    {
                    		CleanZonaRegadio();
                            return (true);

                    }
            }
            else
            {
                err.SetCodigo("ZonaRegadio-DeleteZonaRegadioEstacion-2");
                return (false);
            }
        }

        /// <summary>
        /// Adds the link row for the current code and the loaded station; if that pair is already
        /// linked it returns false with code -1 and inserts nothing.
        /// </summary>
        public bool InsertarZonaRegadioEstacion()
        {
            int? idEstacion = A_obj_estacion.GetId();
            if (ExisteZonaRegadioEstacion(idEstacion) == false)
            {
                database.SetInsert("zona_agroclimatica_estacion");
                database.SetInsertCampos("id_zona_agroclimatica, id_estacion");
                // Both ids go through Utilidades.ComprobarClaveAjena before being joined into the
                // values list.
                string ValListaSegname = Utilidades.ComprobarClaveAjena(A_Codigo) + ", " +
                        Utilidades.ComprobarClaveAjena(idEstacion);
                database.SetInsertValores(ValListaSegname);
                if (database.EjecutaInsert() == -1)
                {
                    err.AddListaErrores(database.GetError().GetLista());
                    err.SetCodigo("ZonaRegadio-InsertarZonaRegadioEstacion-2");
                    return (false);
                }
                else return (true);
            }
            else
            {
                err.SetCodigo("ZonaRegadio-InsertarZonaRegadioEstacion-1");
                return (false);
            }

        }

        /// <summary>
        /// Looks for a link row with this zone code and the given station id; any returned row
        /// counts as existing.
        /// </summary>
        private bool ExisteZonaRegadioEstacion(int? idEstacion)
        {
            ArrayList arry;

           
            database.SetSelect("id, id_zona_agroclimatica, id_estacion");

            database.SetFrom("zona_agroclimatica_estacion", "", "");
            database.SetWhere("id_zona_agroclimatica = " + A_Codigo
                        + " and id_estacion = " + idEstacion);
            arry = database.EjecutaSelect();

            err.AddListaErrores(database.GetError().GetLista());
            if (arry.Count > 0)
            {
                return (true);
            }
            else
            {
                // A missing link is also recorded as an error code here, even when the caller goes
                // on to insert it.
                err.SetCodigo("ZonaRegadio-ExisteZonaRegadioEstacion-1");
                return (false);
            }
        }

        #region Estacion
        /// <summary>
        /// Loads the station by its id column into A_obj_estacion; this must happen before
        /// SaveZonaRegadio inserts or a link is added or deleted, since those read the station id
        /// from it.
        /// </summary>
        public bool SetEstacion(int? idEstacion)
        {
            if (A_obj_estacion.LoadEstacion(idEstacion,"id"))
            {
                return (true);
            }
            else
            {
                err.SetCodigo("Estacion-SetEstacion-1");
                return (false);
            }
        }
        #endregion


        #region gets
        /// <summary>
        /// Joins the station table with the link table for the current zone code; each returned row
        /// carries the link id as id_z, the station id as id_est and the station's name, code,
        /// latitude, longitude and elevation.
        /// </summary>
        public ArrayList GetEstaciones()
        {
            string campos = "zona_agroclimatica_estacion.id as id_z,zona_agroclimatica_estacion.id_estacion as id_est,estacion.nombre,estacion.codigo,estacion.latitud,estacion.longitud,estacion.elevacion";

            string tabla = "estacion,zona_agroclimatica_estacion";

            database.SetSelect(campos);
            database.SetFrom(tabla, "", "");
            database.SetWhere("estacion.id = zona_agroclimatica_estacion.id_estacion and zona_agroclimatica_estacion.id_zona_agroclimatica = " +
                Utilidades.ComprobarNulo(A_Codigo));
            ArrayList atabla = database.EjecutaSelect();
            err.AddListaErrores(database.GetError().GetLista());
            return (atabla);

        }

        #endregion gets
        protected ZonaRegadio(SerializationInfo info, StreamingContext context)
        {

        }

        /// <summary>
        /// Writes the code, description, name and the err object under the keys Id, Descripcion,
        /// Nombre and Error.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Id", A_Codigo);
            info.AddValue("Descripcion", A_Descripcion);
            info.AddValue("Nombre", A_Nombre);
            info.AddValue("Error", err);
        }
    }
}
