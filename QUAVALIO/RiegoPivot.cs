/*
 * Reads, writes and deletes one center-pivot irrigation record in the riego_pivot table, on top of
 * the parcel and irrigation-type data held by RiegoPivotRanger. Loading by id first loads the
 * parcel relation, then selects the row and copies its single result into the A_ fields. A
 * caller's Hashtable can fill those fields the same way without a query. Saving writes the
 * relation first and then runs an UPDATE when A_id is set or an INSERT when it is null; deleting
 * removes the riego_pivot row before the relation. Each public method reports failure as false
 * plus a code on the shared err object, and the load methods start by clearing both the base state
 * and err.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;

namespace QUAVALIO
{
	/// <summary>
	/// Each database step builds its SQL on the inherited database object: parts are set with
	/// SetSelect/SetFrom, SetUpdate/SetModificaciones, SetInsert/SetInsertCampos/SetInsertValores
	/// or SetDelete, plus SetWhere, and then the matching Ejecuta call runs it.
	/// </summary>
	[Serializable]
	public class RiegoPivot : RiegoPivotRanger, ISerializable
	{
        /// <summary>
        /// SeleccionarFila accepts a query result only with exactly this many rows, so zero rows
        /// and duplicate rows for one id both fail.
        /// </summary>
        private const int filas_seleccionadas = 1;

        #region Constructores
        /// <summary>
        /// Every new instance rereads RiegoPivot_conf.xml and overwrites the static A_TipoRiego,
        /// then hands the value to the base class through SetTipoRiego.
        /// </summary>
        public RiegoPivot() 
        {
            // Cargar el valor del tipo de riego para la comparacion
            A_TipoRiego = Utilidades.GetCadenaXml("RiegoPivot_conf.xml", "tipo_riego", "denominacion");
            // Inicializacion de variables de la clase base
            this.SetTipoRiego(A_TipoRiego);
        }
        #endregion Constructores

        #region Carga Metodos
        /// <summary>
        /// Error codes for this overload: -1 the parcel relation could not be loaded, -2 the row
        /// was found but could not be read, -3 no riego_pivot row has this id, -4 the id is null.
        /// </summary>
        public bool LoadRiegoPivot(int? id)
        {
            // Limpiar los contenidos de los campos antes de realizar la consulta
            CleanRiegoPivot();
            ArrayList lista;

            if (id != null)
            {
                if (LoadRelTipoRiegoParcela(id) == false)
                {
                    err.SetCodigo("RiegoPivot-LoadRiegoPivot-int?-1"); // Hay algun error en la consulta de la tabla Base
                    return false;
                }
                else
                {
                    // Existe runs its own ConsultaBD, so on a successful load the same select runs
                    // twice, and each run appends the database error list to err.
                    if (Existe(id) == true)
                    {
                        // Si se ha seleccionado el registro seleccionado Cargar los campos de la tabla y marcar que SI existe en la Base de Datos
                        lista = ConsultaBD(id);
                        if (SeleccionarFila(lista) == true)
                        {
                            return true;
                        }
                        else
                        {
                            err.SetCodigo("RiegoPivot-LoadRiegoPivot-int?-2"); // Error al leer fila
                            return false;
                        }

                    }
                    else
                    {
                        err.SetCodigo("RiegoPivot-LoadRiegoPivot-int?-3"); // No existe
                        return false;
                    }
                }
            }
            else
            {
                err.SetCodigo("RiegoPivot-LoadRiegoPivot-int?-4");
                return false;
            }
        }
        /// <summary>
        /// EscribirAtributos writes only the pivot columns, not A_id. A missing key or an
        /// unparsable value throws out of this overload, because only SeleccionarFila catches
        /// exceptions.
        /// </summary>
        public bool LoadRiegoPivot(Hashtable hash_valores)
        {
            // Limpiar los contenidos de los campos antes de realizar la consulta
            CleanRiegoPivot();

            if (EscribirAtributos(hash_valores) == true)
            {
                return true;
            }
            else
            {
                err.SetCodigo("RiegoPivot-LoadRiegoPivot-Hashtable-1");
                return false;
            }
        }
        /// <summary>
        /// Utilidades.LeerArray turns the single row into a Hashtable for EscribirAtributos. Any
        /// exception, such as a missing key or a failed parse, becomes false, which LoadRiegoPivot
        /// reports as code -2.
        /// </summary>
        private bool SeleccionarFila(ArrayList lista_query)
        {

            try
            {
                if (lista_query.Count == filas_seleccionadas)
                {
                    Hashtable hash = Utilidades.LeerArray(lista_query);

                    if (EscribirAtributos(hash) != false)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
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
        /// bombeo and inyeccion_fertilizante must be present and parse as booleans ("True"/"False",
        /// any case). Each numeric column is parsed only when its text is non-empty; otherwise the
        /// field keeps the value CleanRiegoPivot left. For example, eficiencia "" leaves
        /// A_eficiencia untouched, while "85" sets it to 85. double.Parse follows the current
        /// culture's decimal separator.
        /// </summary>
        private bool EscribirAtributos(Hashtable hash_valores)
        {
            A_bombeo = Boolean.Parse(hash_valores["bombeo"].ToString());

            A_inyeccionFertilizante = Boolean.Parse(hash_valores["inyeccion_fertilizante"].ToString());

            if (hash_valores["eficiencia"].ToString().Length > 0)
            {
                A_eficiencia = Int32.Parse(hash_valores["eficiencia"].ToString());
            }

            if (hash_valores["longitud"].ToString().Length > 0)
            {
                A_longitud = Int32.Parse(hash_valores["longitud"].ToString());
            }

            if (hash_valores["numero_torres"].ToString().Length > 0)
            {
                A_numeroTorres = Int32.Parse(hash_valores["numero_torres"].ToString());
            }

            if (hash_valores["altura_boquilla"].ToString().Length > 0)
            {
                A_alturaBoquilla = double.Parse(hash_valores["altura_boquilla"].ToString());
            }

            // tipo_boquilla has no empty check, so an empty string is stored as it is.
            A_tipoBoquilla = hash_valores["tipo_boquilla"].ToString();
            return true;
        }
        /// <summary>
        /// A non-null A_id must match an existing row (code -3). A null A_id takes the insert path.
        /// In both paths the relation is saved first, so a relation failure (-2/-5) writes nothing
        /// to riego_pivot. A later update or insert failure (-1/-4) is not undone here.
        /// </summary>
        public bool SaveRiegoPivot()
        {
            if (A_id != null)
            {
                // Existe anteriormente; Actualizar el registro
                if (Existe(A_id) == true)
                {
                    if (SaveRelTipoRiegoParcela() != false)
                    {
                        if (Actualizar() == true)
                        {
                            return true;
                        }
                        else
                        {
                            err.SetCodigo("RiegoPivot-SaveRiegoPivot-1");
                            return false;
                        }
                    }
                    else
                    {
                        err.SetCodigo("RiegoPivot-SaveRiegoPivot-2");
                        return false;
                    }

                }
                else
                {
                    err.SetCodigo("RiegoPivot-SaveRiegoPivot-3");
                    return false;
                }
            }
            else
            {
                // No existia; Insertar un registro nuevo
                if (SaveRelTipoRiegoParcela() != false)
                {
                    if (Insertar() == true)
                    {
                        return true;
                    }
                    else
                    {
                        err.SetCodigo("RiegoPivot-SaveRiegoPivot-4");
                        return false;
                    }
                }
                else
                {
                    err.SetCodigo("RiegoPivot-SaveRiegoPivot-5");
                    return false;

                }
            }
        }
        /// <summary>
        /// Booleans are concatenated through ToString as True/False, and nullable ints pass through
        /// Utilidades.ComprobarNulo. In tipo_boquilla single quotes are doubled, so ab'c becomes
        /// 'ab''c', and null becomes ''. Database errors are appended to err, and the caller sets
        /// the code.
        /// </summary>
        private bool Actualizar()
        {
            database.SetUpdate("riego_pivot");

            string modificaciones = "bombeo = " + A_bombeo +
                                  ", inyeccion_fertilizante = " + A_inyeccionFertilizante +
                                  ", eficiencia = " + Utilidades.ComprobarNulo(A_eficiencia) +
                                  ", longitud = " + Utilidades.ComprobarNulo(A_longitud) +
                                  ", numero_torres = " + Utilidades.ComprobarNulo(A_numeroTorres) +
                                  ", altura_boquilla = " + database.DoubleToNumeric(A_alturaBoquilla) +
                                  ", tipo_boquilla = '" + (A_tipoBoquilla ?? "").Replace("'", "''") + "'" ;

            database.SetModificaciones(modificaciones);
            // A_id is non-null here because SaveRiegoPivot calls this only from its A_id != null
            // branch.
            database.SetWhere("id = " + A_id);

            if (database.EjecutaUpdate() != -1)
            {
                return true;
            }
            else
            {
                err.AddListaErrores(database.GetError().GetLista());
                return false;
            }

        }
        private bool Insertar()
        {
            database.SetInsert("riego_pivot");

            // This column list and insert_valores must stay in the same order with eight entries
            // each; adding a column means editing both strings.
            string insert_campos = "id, bombeo, inyeccion_fertilizante, eficiencia, longitud, numero_torres, altura_boquilla, tipo_boquilla";
            database.SetInsertCampos(insert_campos);

            string insert_valores = Utilidades.ComprobarNulo(A_id) + "," + 
                                    A_bombeo + "," + 
                                    A_inyeccionFertilizante + ", " +
                                    Utilidades.ComprobarNulo(A_eficiencia) + "," +
                                    Utilidades.ComprobarNulo(A_longitud) + ", " +
                                    Utilidades.ComprobarNulo(A_numeroTorres) + "," +
                                    database.DoubleToNumeric(A_alturaBoquilla) +
                                    ", '" + (A_tipoBoquilla ?? "").Replace("'", "''") + "'";
            database.SetInsertValores(insert_valores);

            if (database.EjecutaInsert() != -1)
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
        /// The riego_pivot row is deleted before the parcel relation. If DeleteRelTipoRiegoParcela
        /// then fails (code -1), the pivot row is already gone. Only full success clears the
        /// instance.
        /// </summary>
        public bool DeleteRiegoPivot()
        {
            if (Existe(A_id) == true)
            {
                ArrayList lista = ConsultaBD(A_id);

                database.SetDelete("riego_pivot");
                database.SetWhere("id = " + A_id);

                if (database.EjecutaDelete() == -1)
                {
                    err.AddListaErrores(database.GetError().GetLista());
                    err.SetCodigo("RiegoPivot-DeleteRiegoPivot-2");
                    return false;
                }
                else
                {
                    if (DeleteRelTipoRiegoParcela() == false)
                    {
                        err.SetCodigo("RiegoPivot-DeleteRiegoPivot-1");
                        return false;
                    }
                    else
                    {
                        CleanRiegoPivot();
                        return true;
                    }
                }
            }
            else
            {
                err.SetCodigo("RiegoPivot-DeleteRiegoPivot-3");
                return false;
            }
        }
        #endregion Metodos de Consultas a la Base de Datos
        #region Metodos de comprobacion
        /// <summary>
        /// Any returned row counts, so two rows with the same id pass here but are rejected by
        /// SeleccionarFila.
        /// </summary>
        private bool Existe(int? id)
        {
            ArrayList lista = ConsultaBD(id);

            if (lista.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// The whole select is rebuilt on the shared database object on every call. Whatever error
        /// list the database holds afterwards is appended to err, even when rows come back.
        /// </summary>
        private ArrayList ConsultaBD(int? id)
        {
            Seleccionar();
            database.SetWhere("id = " + id);

            ArrayList lista = database.EjecutaSelect();
            err.AddListaErrores(database.GetError().GetLista());

            return lista;
        }
        private void Seleccionar()
        {
            // Same eight columns, in the same order, as the insert list in Insertar.
            string campos = "id, bombeo, inyeccion_fertilizante, eficiencia, longitud, numero_torres, altura_boquilla, tipo_boquilla";
            database.SetSelect(campos);
            database.SetFrom("riego_pivot", "", "");
        }
        /// <summary>
        /// Both load overloads call this first, so error codes left by an earlier call are
        /// discarded before a new load.
        /// </summary>
        public void CleanRiegoPivot()
        {
            // Limpia la instancia de RiegoPivotRanger
            CleanRiegoPivotRanger();
            err.Clean();
        }
        #endregion Metodos de comprobacion
        #region SOAP serializers
        // This constructor is required when implementing the ISerializable interface.
        protected RiegoPivot(SerializationInfo info, StreamingContext context)
        {
        }

        // If you want to use a custom serializer, you must implement the custom
        // GetObjectData method. This method is executed when serializing your RiegoPivot
        // object. In addition, you must also implement a special constructor that is
        // executed when your RiegoPivot object is deserialized.
        // This method is required by the ISerializable interface. 
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            /// Se ha realizado una serializacion custom por el problema en la deserializacion de los enumerados:
            /// Causa un error: Type where the enum is defined is not be available in this scope
            /// Si el proyecto padre define la serializacion custom, cuando se deserializa en los proyectos compilados de las capas superiores la instancia se serializa utilizando el normal, motivando el error IMPOSIBLE.

            info.AddValue("Id", A_id);
            // These names are the keys a reader of the SerializationInfo must use. The static
            // A_TipoRiego is not written.
            info.AddValue("Bombeo", A_bombeo);
            info.AddValue("InyeccionFertilizante", A_inyeccionFertilizante);
            info.AddValue("Eficiencia", A_eficiencia);
            info.AddValue("Longitud", A_longitud);
            info.AddValue("NumeroTorres", A_numeroTorres);
            info.AddValue("AlturaBoquilla", A_alturaBoquilla);
            info.AddValue("TipoBoquilla", A_tipoBoquilla);

            // Base-class state, the irrigation-type object, the parcel id and the err object, is
            // stored next to the pivot fields.
            info.AddValue("TipoRiego", A_obj_tipoRiego);
            info.AddValue("Parcela", A_IdParcela);
            info.AddValue("Error", err);
        }

        #endregion SOAP serializers
        #region Atributos Privados con Miembros Publicos
        /// <summary>
        /// Static, so every instance shares one value, and the most recently constructed instance
        /// determines it.
        /// </summary>
        private static string A_TipoRiego = "";
        #endregion Atributos Privados con Miembros Publicos
    }
}
