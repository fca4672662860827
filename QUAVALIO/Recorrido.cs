/*
 * Keeps one row of the recorrido table, its id and name, and moves it between this object and the
 * database through the inherited database builder and err error object. Loading by id or name
 * clears the state, queries, and copies exactly one matching row into the fields. Loading from a
 * hashtable copies its id and name keys directly. Saving updates when an id is set and its row
 * exists, and inserts when no id is set. Each failure records a distinct code on err. Every query
 * first sets select and from, then the where clause, then executes. A static maximum name length
 * is read from XML on first construction.
 */
using System;
using System.Collections;
using System.Xml.XPath;

/**
* Recorrido solo para el nombre e identificador, NO INCLUYE LINEAS
*/

namespace QUAVALIO
{
    [Serializable]
    public class Recorrido : CapaNegocioBase, System.Runtime.Serialization.ISerializable
    {
        // Atributo de la tabla:
        private String A_nombre = "";
        /// <summary>
        /// Shared by every instance; it stays null until the first constructor reads it from the
        /// configuration file.
        /// </summary>
        private static int? A_nombre_tamanyo = null;
        /// <summary>
        /// Static guard, so only the first construction reads the XML file and later instances
        /// reuse the stored size.
        /// </summary>
        private static bool check_init = false;
        private int? A_id = null;
        
        // Acciones de las filas recogidas:
        private const int filas_seleccionadas = 1;

        /*
         * Constructor de la clase
         */
        public Recorrido()
        {
            InitParameters();
        }

        /**
        * Metodo que inicializa las variable de conf a partir de Recorrido_conf.xml
        */
        private void InitParameters()
        {
            string nombre_conf = "Recorrido_conf.xml";

            // Obtenemo los valores de configuracion:
            if (!check_init)
            {
                // Reads the "tamanyo" setting for "nombre" from the configuration file; the flag
                // set next stops later constructions from reading it again.
                A_nombre_tamanyo = Utilidades.GetVariableXml(nombre_conf, "nombre", "tamanyo");

                check_init = true;
            }
        }

        /*
         * Cargamos los recorridos a partir de su ID
         */
        public Boolean LoadRecorrido(int? id)
        {
            // Clearing first means a failed load leaves an empty name and an error list holding
            // only this call's errors.
            this.CleanRecorrido();

            if (id != null)
            {
                // Existe runs the same select that ConsultaBD runs next, so a found id queries the
                // table twice.
                if (Existe(id))
                {
                    ArrayList lista_query = ConsultaBD(id);
                    // False here means the id matched a row count other than one, or reading the
                    // row threw.
                    if (this.SeleccionarFila(lista_query))
                    {
                        return true;
                    }
                    else
                    {
                        err.SetCodigo("Recorrido-LoadRecorrido-int?-1");
                        return false;
                    }

                }
                else
                {
                    err.SetCodigo("Recorrido-LoadRecorrido-int?-2");
                    return false;
                }
            }
            else
            {
                err.SetCodigo("Recorrido-LoadRecorrido-int?-3");
                return false;
            }
        }

        /*
         * Cargamos los recorridos a partir de su nombre
         */
        public Boolean LoadRecorrido(String nombre)
        {
            this.CleanRecorrido();

            // Existe and ConsultaBD share the same where clause from Utilidades.GenerarWhereMayMin
            // on the nombre column.
            if (Existe(nombre))
            {
                ArrayList lista_query = ConsultaBD(nombre);

                if (this.SeleccionarFila(lista_query))
                {
                    return true;
                }
                else
                {
                    err.SetCodigo("Recorrido-LoadRecorrido-string-1");
                    return false;
                }

            }
            else
            {
                err.SetCodigo("Recorrido-LoadRecorrido-string-2");
                return false;
            }
        }

        /*
         * Cargamos los recorridos a partir del Hash
         */
        public Boolean LoadRecorrido(Hashtable hash_valores)
        {
            this.CleanRecorrido();

            // A missing "id" or "nombre" key, or a non-numeric id, throws from EscribirAtributos,
            // and nothing on this path catches it.
            if (EscribirAtributos(hash_valores))
            {
                return true;
            }
            else
            {
                err.SetCodigo("Recorrido-LoadRecorrido-Hashtable-1");
                return false;
            }
        }

        /*
         * Lectura de la fila y escritura de los atributos
         */
        private Boolean SeleccionarFila(ArrayList lista_query)
        {
            try
            {
                // For example, one row is read into the fields, while zero or two rows return
                // false. The caller sets the error code.
                if (lista_query.Count == filas_seleccionadas)
                {
                    Hashtable hash_query = Utilidades.LeerArray(lista_query);

                    if (EscribirAtributos(hash_query))
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
            catch
            {
                // Any exception from reading the row or parsing the id becomes a plain false.
                return false;
            }
        }

        private Boolean EscribirAtributos(Hashtable hash_valores)
        {
            // The id goes through its string form, so a stored 7 or "7" both become 7; non-numeric
            // text throws.
            this.A_id = int.Parse(hash_valores["id"].ToString());
            this.A_nombre = hash_valores["nombre"].ToString();

            return true;
        }

        public int? GetId()
        {
            return A_id;
        }

        public String GetNombre()
        {
            return A_nombre;
        }

        /*
         * Funciones de guardado del Recorrido
         */
        public Boolean SaveRecorrido()
        {
            // An empty name is refused with code -4 before any database work.
            if (A_nombre.Length > 0)
            {
                // A set id means update, but only if its row still exists; a missing row gives
                // code -2 and no insert is tried.
                if (A_id != null)
                {
                    if (Existe(A_id))
                    {
                        if (this.Actualizar())
                        {
                            return true;
                        }
                        else
                        {
                            err.SetCodigo("Recorrido-SaveRecorrido-1");
                            return false;
                        }
                    }
                    else
                    {
                        err.SetCodigo("Recorrido-SaveRecorrido-2");
                        return false;
                    }

                }
                else
                {
                    if (this.Insertar())
                    {
                        return true;
                    }
                    else
                    {
                        err.SetCodigo("Recorrido-SaveRecorrido-3");
                        return false;
                    }
                }

            }
            else
            {
                err.SetCodigo("Recorrido-SaveRecorrido-4");
                return false;
            }
        }

        /*
         *  UPDATE recorrido SET nombre='{$NOMBRE}'
         *    WHERE id={$ID}
         */
        private Boolean Actualizar()
        {
            database.SetUpdate("recorrido");
            // Doubling single quotes keeps the name inside the quoted literal, for example d'Or
            // becomes 'd''Or'.
            String modificaciones = "nombre = '" + A_nombre.Replace("'", "''") + "'";
            database.SetModificaciones(modificaciones);
            database.SetWhere("id = " + A_id);

            // A result of -1 is treated as failure, and the builder's errors are copied into err.
            if (database.EjecutaUpdate() == -1)
            {
                err.AddListaErrores(database.GetError().GetLista());
                return false;
            }
            return true;
        }

        /*
         *  INSERT INTO recorrido(nombre)
         *    VALUES ('Triana');
         */
        private Boolean Insertar()
        {
            database.SetInsert("recorrido");

            /* Insertamos los campos de la tabla */
            String campos = "nombre";
            database.SetInsertCampos(campos);

            /* Insertamos los valores a los campos */
            String valores = "'" + A_nombre.Replace("'", "''") + "'";
            database.SetInsertValores(valores);

            // The insert's return value becomes A_id, so a later SaveRecorrido on this object
            // takes the update path.
            A_id = database.EjecutaInsert();

            // A return of -1 counts as failure; the database error list is then copied into err.
            if (A_id == -1 && A_id != null)
            {
                err.AddListaErrores(database.GetError().GetLista());
                return false;
            }
            return true;
        }

        /*
         * Borramos el recorrido de la base de datos y borramos el estado de la clase
         */
        public Boolean DeleteRecorrido()
        {
            // Deletion is attempted only when a row with the current id exists; otherwise code -2
            // is set.
            if (Existe(A_id))
            {
                {
                    ArrayList lista_query = ConsultaBD(A_id);
                    // The delete is built after the existence check's selects, because all of them
                    // configure the same shared database builder.
                    database.SetDelete("recorrido");
                    database.SetWhere("id = " + A_id);
                    
                    if (database.EjecutaDelete() == -1)
                    {
                        err.AddListaErrores(database.GetError().GetLista());
                        err.SetCodigo("Recorrido-DeleteRecorrido-1");
                        return false;
                    }
                    else
                    {
                        // After a successful delete the name and error list are cleared.
                        CleanRecorrido();
                        return true;
                    }
                }
            }
            else
            {
                err.SetCodigo("Recorrido-DeleteRecorrido-2");
                return false;
            }
        }

        /*
         * Sets y Gets de los campos del recorrido
         */
        public Boolean SetId(int? id)
        {
            // Accepted without checks; a null id makes the next SaveRecorrido insert a new row.
            this.A_id = id;
            return true;
        }

        public Boolean SetNombre(String nombre)
        {
            // With a configured size of 50, a 51-character name is rejected. If the size is null,
            // the lifted comparison is false, so every name is rejected. A null name throws.
            if (nombre.Length <= A_nombre_tamanyo)
            {
                this.A_nombre = nombre;
                return true;
            }
            else
            {
                err.SetCodigo("Recorrido-SetNombre-1");
                return false;
            }
        }



        /*
         * Funciones auxiliares para el manejo con la bbdd
         */
        private Boolean Existe(int? id)
        {
            // Any non-empty result counts as existing, unlike SeleccionarFila, which requires
            // exactly one row.
            ArrayList lista_query = this.ConsultaBD(id);
            if (lista_query.Count > 0)
                return true;
            return false;
        }

        private Boolean Existe(String nombre)
        {
            ArrayList lista_query = this.ConsultaBD(nombre);
            if (lista_query.Count > 0)
                return true;
            return false;
        }

        private ArrayList ConsultaBD(String nombre)
        {
            String where = Utilidades.GenerarWhereMayMin(nombre, "nombre");
            // Order matters: select and from must be set before the where clause and the execute
            // on the same builder.
            Seleccionar();
            database.SetWhere(where);
            ArrayList lista_query = database.EjecutaSelect();
            // The builder's errors are appended to err after every lookup, including existence
            // checks.
            err.AddListaErrores(database.GetError().GetLista());
            return lista_query;
        }
        /*
         * Funciones generales para hacer las consultas
         */
        private ArrayList ConsultaBD(int? id)
        {
            this.Seleccionar();
            database.SetWhere("id = " + id);
            ArrayList lista_query = database.EjecutaSelect();
            err.AddListaErrores(database.GetError().GetLista());
            return lista_query;
        }
        /*
        * SELECT id, nombre FROM recorrido;
        */
        private void Seleccionar() 
        {
            String campos_select = "id, nombre";
            database.SetSelect(campos_select);
            database.SetFrom("recorrido", "", "");
        }

        /*
         * Limpieza del estado de la clase:
         */
        public void CleanRecorrido()
        {
            A_nombre = "";
            err.Clean();
        }

        //
        // Pasamos a la forma serializable:
        protected Recorrido(System.Runtime.Serialization.SerializationInfo info,
                             System.Runtime.Serialization.StreamingContext context)
        {

        }

        /// <summary>
        /// Writes the id, the name and the error object under the keys Id, Nombre and Error.
        /// </summary>
        public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
                                          System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("Id", A_id);
            info.AddValue("Nombre", A_nombre);
            info.AddValue("Error", err);
        }
    }
}
