using System;
using System.Collections;

namespace QUAVALIO
{
    /// <summary>
    /// Each link row of zona_agroclimatica_estacion is held as the row id, a zone object and a
    /// station id. Failures are reported through err codes named after the method and the branch
    /// taken.
    /// </summary>
    public class ZonaRegadioEstacion : CapaNegocioBase
    {
        /// <summary>
        /// This is the number of rows a lookup by id must return for the load to succeed.
        /// </summary>
        private const int filas_seleccionadas = 1;
        
        private ZonaRegadio A_obj_ZonaRegadio;
        private Estacion A_obj_Estacion;
        
        private int? A_id = null;
        private int? A_idEstacion = null;

        /// <summary>
        /// The zone object is created here so EscribirAtributos, Actualizar and Insertar can call
        /// it without a null check.
        /// </summary>
        public ZonaRegadioEstacion()
        {
            ZonaRegadio obj_zonaRegadio = new ZonaRegadio();
            A_obj_ZonaRegadio = obj_zonaRegadio;
        }
        /// <summary>
        /// Esta función lee los datos y carga los atributos, pasar el id de la ZonaRegadioEstacion
        /// </summary>
        /// <param name="id">El id</param>
        /// <returns>true si la operación es correcta, false en otro caso</returns>
        public bool LoadZonaRegadioEstacion(int? id)
        {
            // The id is reset before anything else, so a failed load leaves A_id null and a later
            // SaveZonaRegadioEstacion takes the insert path.
            CleanZonaRegadioEstacion();

            if (id != null)
            {
                // Existe queries once and SeleccionarFila works on a second query. This lets "no
                // row with this id" (code -2) be told apart from "row found but not usable" (code
                // -1).
                if (Existe(id))
                {
                    ArrayList lista_query = ConsultaBD(id);

                    if (SeleccionarFila(lista_query))
                        return true;
                    else
                    {
                        err.SetCodigo("ZonaRegadioEstacion-LoadZonaRegadioEstacion-int?-1");
                        return false;
                    }
                }
                else
                {
                    err.SetCodigo("ZonaRegadioEstacion-LoadZonaRegadioEstacion-int?-2");
                    return false;
                }
            }
            else
            {
                err.SetCodigo("ZonaRegadioEstacion-LoadZonaRegadioEstacion-int?-3");
                return false;
            }
        }
        /// <summary>
        /// Esta función carga los atributos a partir de un hashtable con los valores
        /// </summary>
        /// <param name="hash_valores">Los valores</param>
        /// <returns>true si la operación es correcta, false en otro caso</returns>
        public bool LoadZonaRegadioEstacion(Hashtable hash_valores)
        {
            CleanZonaRegadioEstacion();

            if (EscribirAtributos(hash_valores))
                return true;
            else
            {
                err.SetCodigo("ZonaRegadioEstacion-LoadZonaRegadioEstacion-Hashtable-1");
                return false;
            }
        }
        /// <summary>
        /// Esta función comprueba si la lista recibida tiene una única fila. Si es así escribimos atributos.
        /// </summary>
        /// <param name="lista_query">La lista que es el resultado de la consulta hecha</param>
        /// <returns>true si está todo correcto, false en otro caso</returns>
        private bool SeleccionarFila(ArrayList lista_query)
        {
            try
            {
                Hashtable hash_valores;

                // Exactly one row is accepted. Zero rows or several rows with the same id both
                // return false.
                if (lista_query.Count == filas_seleccionadas)
                {
                    hash_valores = Utilidades.LeerArray(lista_query);
                    if (EscribirAtributos(hash_valores))
                        return true;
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
        }
        /// <summary>
        /// Esta función asigna los valores encontrados en la tabla a los atributos, pasar un hashtable generado con los 
        /// datos que queremos asignar a los atributos
        /// </summary>
        /// <param name="hash_valores">Los datos que se van a asignar</param>
        /// <returns>true si está todo correcto, false en otro caso</returns>
        private bool EscribirAtributos(Hashtable hash_valores)
        {
            int? codigoZonaRegadio;
            
            codigoZonaRegadio = null;

            A_id = int.Parse(hash_valores["id"].ToString());
            // int.Parse throws on an empty or non-numeric id, and a missing key throws on
            // ToString. The Hashtable overload lets that escape to the caller, while
            // SeleccionarFila catches it and returns false.
            if (hash_valores["id_zona_agroclimatica"].ToString().Length > 0)
            {
                codigoZonaRegadio = int.Parse(hash_valores["id_zona_agroclimatica"].ToString());
                A_obj_ZonaRegadio.LoadZonaRegadio(codigoZonaRegadio);
            }
            else
                A_obj_ZonaRegadio = new ZonaRegadio();
            // id_estacion gets no empty check, so it must always hold a number.
            A_idEstacion = int.Parse(hash_valores["id_estacion"].ToString());
            return true;
        }
        /// <summary>
        /// Devuelve el id
        /// </summary>
        /// <returns>El id</returns>
        public int? GetId()
        {
            return A_id;
        }
        /// <summary>
        /// Devuelve las filas de zona_agroclimatica_estacion de la estación
        /// </summary>
        /// <returns>La lista con el resultado</returns>
        public ArrayList GetZonaRegadio()
        {
            database.SetSelect("id, id_zona_agroclimatica, id_estacion");
            database.SetFrom("zona_agroclimatica_estacion", "", "");
            // This filters by the station held in A_idEstacion, so SetIdEstacion or a load must
            // come first.
            database.SetWhere("id_estacion = " + A_idEstacion);
            ArrayList lista = database.EjecutaSelect();
            return lista;
        }
        /// <summary>
        /// Esta función guarda en la base de datos los valores de la ZonaRegadioEstacion
        /// </summary>
        /// <returns>true si la operación es correcta, false en otro caso</returns>
        public bool SaveZonaRegadioEstacion()
        {
            System.Console.WriteLine("Id: " + A_id);

            // A null id marks a new link and goes to Insertar. A non-null id must already exist in
            // the table; otherwise the save fails with code -2 and no row is inserted.
            if (A_id != null)
            {
                if (Existe(A_id))
                {
                    if (Actualizar())
                        return true;
                    else
                    {
                        err.SetCodigo("ZonaRegadioEstacion-SaveZonaRegadioEstacion-1");
                        return false;
                    }
                }
                else
                {
                    err.SetCodigo("ZonaRegadioEstacion-SaveZonaRegadioEstacion-2");
                    return false;
                }
            }
            else
            {
                if (Insertar())
                    return true;
                else
                {
                    err.SetCodigo("ZonaRegadioEstacion-SaveZonaRegadioEstacion-3");
                    return false;
                }
            }
        }
        /// <summary>
        /// Realiza el update de la ZonaRegadioEstacion
        /// </summary>
        /// <returns>true si la operación es correcta, false en otro caso</returns>
        private bool Actualizar()
        {
            database.SetUpdate("zona_agroclimatica_estacion");

            int? codigoZonaRegadio = A_obj_ZonaRegadio.GetCodigo();
            int? codigoEstacion = A_idEstacion;

            // Both foreign keys go through ComprobarClaveAjena before being placed in the SET
            // list. The zone code comes from the loaded zone object, not from the raw row value.
            string modificaciones = "id_zona_agroclimatica = " + Utilidades.ComprobarClaveAjena(codigoZonaRegadio) + ", id_estacion = " + Utilidades.ComprobarClaveAjena(codigoEstacion);

            database.SetModificaciones(modificaciones);
            database.SetWhere("id = " + A_id);
            // EjecutaUpdate returns -1 on failure, and the database's error list is then copied
            // into err so the caller sees the cause.
            if (database.EjecutaUpdate() != -1)
                return true;
            else
            {
                err.AddListaErrores(database.GetError().GetLista());
                return false;
            }
        }
        /// <summary>
        /// Realiza el insert de la ZonaRegadioEstacion
        /// </summary>
        /// <returns>true si la operación es correcta, false en otro caso</returns>
        private bool Insertar()
        {
            database.SetInsert("zona_agroclimatica_estacion");

            int? codigoZonaRegadio = A_obj_ZonaRegadio.GetCodigo();

            database.SetInsertCampos("id_zona_agroclimatica, id_estacion");
            string insercion = Utilidades.ComprobarClaveAjena(codigoZonaRegadio) + ", " + Utilidades.ComprobarClaveAjena(A_idEstacion);
            database.SetInsertValores(insercion);
            // EjecutaInsert uses the same -1 failure convention as the update. The new row's id is
            // not read back, so A_id stays null after the insert.
            if (database.EjecutaInsert() != -1)
                return true;
            else
            {
                err.AddListaErrores(database.GetError().GetLista());
                return false;
            }
        }
        /// <summary>
        /// Asigna un id, le pasamos el id
        /// </summary>
        /// <param name="id">El id</param>
        /// <returns>true</returns>
        public bool SetId(int? id)
        {
            // No existence check is made here. An id that is not in the table makes the next save
            // fail with code -2.
            A_id = id;
            return true;
        }
        /// <summary>
        /// Asigna una ZonaRegadio, le pasamos el id de la ZonaRegadio
        /// </summary>
        /// <param name="idZonaRegadio">El id de la ZonaRegadio</param>
        /// <returns>true si la ZonaRegadio se carga, false en otro caso</returns>
        public bool SetZonaRegadio(int? idZonaRegadio)
        {
            // The link keeps whatever the zone object holds. On failure that is whatever
            // LoadZonaRegadio left behind, and code -1 is recorded.
            if(A_obj_ZonaRegadio.LoadZonaRegadio(idZonaRegadio))
                return true;
            else
            {
                err.SetCodigo("ZonaRegadioEstacion-SetZonaRegadio-1");
                return false;
            }
        }

        public bool SetIdEstacion(int? idEstacion)
        {
            A_idEstacion = idEstacion;
            return true;
        }
        
        /// <summary>
        /// Esta función comprueba si existe una fila con el id que le pasamos
        /// </summary>
        /// <param name="id">El id</param>
        /// <returns>true si existe, false en otro caso</returns>
        private bool Existe(int? id)
        {
            ArrayList lista_query = ConsultaBD(id);
            if (lista_query.Count > 0)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Esta función realiza la consulta, le pasamos el id.
        /// </summary>
        /// <param name="id">El id</param>
        /// <returns>El lista que tiene el resultado</returns>
        private ArrayList ConsultaBD(int? id)
        {
            // Select and from must be set on the shared database object before the where clause is
            // added for this query.
            Seleccionar();
            database.SetWhere("id = " + id);
            ArrayList lista_query = database.EjecutaSelect();
            // The database errors are appended after every query, including ones that return rows,
            // so err can collect entries even when the load succeeds.
            err.AddListaErrores(database.GetError().GetLista());
            
            return lista_query;
        }
        /// <summary>
        /// Esta función prepara el select
        /// </summary>
        private void Seleccionar()
        {
            database.SetSelect("id, id_zona_agroclimatica, id_estacion");
            database.SetFrom("zona_agroclimatica_estacion", "", "");
        }
        /// <summary>
        /// Esta función pone el id a null
        /// </summary>
        private void CleanZonaRegadioEstacion()
        {
            A_id = null;
        }
    }
}
