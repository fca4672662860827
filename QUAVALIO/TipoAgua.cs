/*
 * Loads, saves and deletes rows of the tipo_agua table, which has the columns id and nombre,
 * through the inherited database and err objects. A load by id or by name first checks that a row
 * exists, then queries again, and copies values only when exactly one row comes back. A save
 * updates the row when an id is set and that row exists, and inserts a new row when the id is
 * null. The allowed name length is read once from an XML file into a static field that every
 * instance shares. Failures return false and leave a code in err.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;

namespace QUAVALIO
{
    [Serializable]
    public class TipoAgua : CapaNegocioBase, ISerializable
    {
        /// <summary>
        /// SeleccionarFila accepts a query result only when it has exactly this many rows, so a
        /// result with 0 rows or with 2 rows makes the load fail.
        /// </summary>
        private const int filas_seleccionadas = 1;

        private int? A_id = null;
        private string A_nombre = "";

        /// <summary>
        /// These fields are static, so the first instance built in the process reads the size and
        /// every later instance reuses it.
        /// </summary>
        private static int? A_nombre_tamanyo = null;
        private static bool check_init = false;

        //Constructor
        public TipoAgua()
        {
            InitParameters();
        }

        private void InitParameters()
        {
            string fichero_xml = "TipoAgua_conf.xml";
            // Once check_init is true, later instances skip the XML read, so changes to the file
            // are not seen until the process restarts.
            if (!check_init)
            {
                A_nombre_tamanyo = Utilidades.GetVariableXml(fichero_xml, "nombre", "tamanyo");
                check_init = true;
            }
        }

        public bool LoadTipoAgua(int? id)
        {
            // Clearing first means a failed load leaves the object empty instead of holding the
            // previous row, and err holds only codes from this call.
            CleanTipoAgua();
            if (id != null)
            {
                if (Existe(id))
                {
                    // Existe has already run this same select, so each successful load runs two
                    // queries.
                    ArrayList query = ConsultaBD(id);
                    if (SeleccionarFila(query))
                    {
                        return true;
                    }
                    else
                    {
                        // Code 1 means the row count was not exactly one or the row's values could
                        // not be parsed, code 2 means no row matched, and code 3 means the id was
                        // null.
                        err.SetCodigo("TipoAgua-LoadTipoAgua-int?-1");
                        return false;
                    }
                }
                else
                {
                    err.SetCodigo("TipoAgua-LoadTipoAgua-int?-2");
                    return false;
                }
            }
            else
            {
                err.SetCodigo("TipoAgua-LoadTipoAgua-int?-3");
                return false;
            }
        }

        public bool LoadTipoAgua(string nombre)
        {
            CleanTipoAgua();
            if (Existe(nombre))
            {
                ArrayList query = ConsultaBD(nombre);
                if (SeleccionarFila(query))
                {
                    return true;
                }
                else
                {
                    err.SetCodigo("TipoAgua-LoadTipoAgua-string-1");
                    return false;
                }
            }
            else
            {
                err.SetCodigo("TipoAgua-LoadTipoAgua-string-2");
                return false;
            }
        }

        public bool LoadTipoAgua(Hashtable hash_valores)
        {
            CleanTipoAgua();
            // Unlike SeleccionarFila, this path has no try/catch, so a missing "id" or "nombre"
            // key or a non-integer id throws out of this method.
            if (EscribirAtributos(hash_valores))
            {
                return true;
            }
            err.SetCodigo("TipoAgua-LoadTipoAgua-Hashtable-1");
            return false;
        }

        private bool SeleccionarFila(ArrayList lista_query)
        {
            try
            {
                if (lista_query.Count == filas_seleccionadas)
                {
                    // The single row is turned into the key/value table that EscribirAtributos
                    // reads by the keys "id" and "nombre".
                    Hashtable hash_valores = Utilidades.LeerArray(lista_query);
                    if (EscribirAtributos(hash_valores))
                    {
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                // A parse failure in EscribirAtributos lands here and becomes false, so the caller
                // reports code 1 and does not throw.
                return false;
            }
        }

        private bool EscribirAtributos(Hashtable hash_valores)
        {
            A_id = Int32.Parse(hash_valores["id"].ToString());
            A_nombre = hash_valores["nombre"].ToString();
            // This method always returns true, and a bad input shows only as an exception.
            return true;
        }

        public int? GetId()
        {
            return A_id;
        }
        public string GetNombre()
        {
            return A_nombre;
        }

        //base de datos
        public bool SaveTipoAgua()
        {
            // An empty name is rejected with code 4 before any database access.
            if (A_nombre.Length > 0)
            {
                if (A_id != null)
                {
                    // When an id is set but no row has it, nothing is inserted and code 2 is set.
                    if (Existe(A_id))
                    {
                        if (Actualizar())
                        {
                            return true;
                        }
                        else
                        {
                            err.SetCodigo("TipoAgua-SaveTipoAgua-1");
                            return false;
                        }
                    }
                    else
                    {
                        err.SetCodigo("TipoAgua-SaveTipoAgua-2");
                        return false;
                    }
                }
                else
                {
                    // The new row's id is kept, so a later save on this object updates that row.
                    if (Insertar())
                    {
                        return true;
                    }
                    else
                    {
                        err.SetCodigo("TipoAgua-SaveTipoAgua-3");
                        return false;
                    }
                }
            }
            else
            {
                err.SetCodigo("TipoAgua-SaveTipoAgua-4");
                return false;
            }
        }

        private bool Actualizar()
        {
            database.SetUpdate("tipo_agua");

            // Single quotes are doubled, so O'Neil is written as 'O''Neil'.
            string cadena_nombre = "nombre = '" + A_nombre.Replace("'", "''") + "'";
            database.SetModificaciones(cadena_nombre);
            database.SetWhere("id = " + A_id);

            // A result of -1 means the update failed, and the database's error list is copied into
            // err.
            if (database.EjecutaUpdate() == -1)
            {
                err.AddListaErrores(database.GetError().GetLista());
                return false;
            }

            return true;
        }

        private bool Insertar()
        {
            database.SetInsert("tipo_agua");
            database.SetInsertCampos("nombre");

            string cadena_nombre = "'" + A_nombre.Replace("'", "''") + "'";
            database.SetInsertValores(cadena_nombre);

            // The value returned by EjecutaInsert becomes the id; -1 means failure, and the id is
            // then set back to null so the object still counts as unsaved.
            A_id = database.EjecutaInsert();
            if (A_id == -1)
            {
                err.AddListaErrores(database.GetError().GetLista());
                A_id = null;
                return false;
            }

            return true;
        }

        public bool DeleteTipoAgua()
        {
            if (Existe(A_id))
            {
                ArrayList query = ConsultaBD(A_id);
                database.SetDelete("tipo_agua");
                database.SetWhere("id = " + A_id);

                if (database.EjecutaDelete() == -1)
                {
                    err.AddListaErrores(database.GetError().GetLista());
                    err.SetCodigo("TipoAgua-DeleteTipoAgua-1");
                    return false;
                }
                // After a delete the object is cleared, so a later SaveTipoAgua on it inserts a
                // new row.
                CleanTipoAgua();
                return true;
            }
            // When no row matches the id, this returns false without setting an error code.
            return false;
        }


        public bool SetId(int? id)
        {
            A_id = id;
            return true;
        }

        public bool SetNombre(string nombre)
        {
            // When the XML file gave no size, A_nombre_tamanyo is null and this lifted comparison
            // is false, so every name is rejected with code 1.
            if (nombre.Length <= A_nombre_tamanyo)
            {
                A_nombre = nombre;
                return true;
            }
            err.SetCodigo("TipoAgua-SetNombre-1");
            return false;
        }

        private bool Existe(string nombre)
        {
            ArrayList query = ConsultaBD(nombre);
            if (query.Count > 0)
                return true;
            return false;
        }

        private bool Existe(int? id)
        {
            ArrayList query = ConsultaBD(id);
            if (query.Count > 0)
                return true;
            return false;
        }

        private ArrayList ConsultaBD(string nombre)
        {
            // The where clause on nombre comes from Utilidades.GenerarWhereMayMin.
            string cadena_where = Utilidades.GenerarWhereMayMin(nombre, "nombre");

            Seleccionar();
            database.SetWhere(cadena_where);
            ArrayList query = database.EjecutaSelect();
            // Errors from the select are added to err whether or not rows were found.
            err.AddListaErrores(database.GetError().GetLista());

            return query;
        }

        private ArrayList ConsultaBD(int? id)
        {
            Seleccionar();
            database.SetWhere("id = " + id);
            ArrayList query = database.EjecutaSelect();
            err.AddListaErrores(database.GetError().GetLista());
            return query;
        }


        private void Seleccionar()
        {
            // This sets the columns and the table shared by both ConsultaBD overloads, and each
            // caller sets its own where clause afterwards, so this must run first.
            database.SetSelect("id, nombre");
            database.SetFrom("tipo_agua", "", "");
        }

        //clean
        public void CleanTipoAgua()
        {
            A_id = null;
            A_nombre = "";

            err.Clean();
        }


        protected TipoAgua(SerializationInfo info, StreamingContext context)
        {
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Only Id and Nombre are written; the static name size is not part of the serialized
            // data.
            info.AddValue("Id", A_id);
            info.AddValue("Nombre", A_nombre);
        }
    }
}
