using System;
using System.Collections;
using log4net;
using System.Runtime.Serialization;

namespace QUAVALIO
{
    /// <summary>
    /// Serializable only through GetObjectData below. The protected constructor restores nothing,
    /// so a deserialized instance starts with every field at its default.
    /// </summary>
    [Serializable] public class RiegoRanger : RiegoPivotRanger, ISerializable
    {
        #region Constantes
        /// <summary>
        /// One shared logger, named after the class, used by every instance.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger("RiegoRanger");
        #endregion

        #region Atributos clase
        // fila a seleccionar de la tabla
        private const int filas_seleccionadas = 1;

        // atributos especificos de las restricciones de datos
        private static int? A_diametroBoquilla_tamanyo = null;
        /// <summary>
        /// The size and decimal-part limits are handed together to
        /// Utilidades.ComprobarFormatoNumerico in SetDiametroBoquilla.
        /// </summary>
        private static int? A_diametroBoquilla_pDecimal = null;
        /// <summary>
        /// The lower and upper bounds are inclusive. If either one is null, every lifted comparison
        /// against it is false, so SetDiametroBoquilla rejects every value.
        /// </summary>
        private static int? A_diametroBoquilla_rInferior = null;
        private static int? A_diametroBoquilla_rSuperior = null;
        /// <summary>
        /// Static, so the nozzle-diameter limits are read from the file once and then shared by
        /// every instance. Changing the file later has no effect until the process restarts.
        /// </summary>
        private static bool check_init = false;

        // atributos de la clase
        private double? A_diametroBoquilla = null;
        #endregion

        #region Metodos de acceso y comprobaciones

        // constructor de clase
        public RiegoRanger()
        {
            // Runs on every construction. Only the limits are cached; the irrigation type is read
            // from the file each time.
            InitParameters();
        }

        /// <summary>
        ///  inicializa los atributos de la clase perteneciente a la configuracion de restricción de valores necesaria
        /// </summary>
        private void InitParameters()
        {
            // fichero de configuración
            string fich = "RiegoRanger_conf.xml";

            // comprobamos si ya se ha realizado
            if (!check_init)
            {
                // These four reads happen only on the first construction. Later instances reuse
                // the static values.
                A_diametroBoquilla_tamanyo = Utilidades.GetVariableXml(fich, "diametro_boquilla", "tamanyo");
                A_diametroBoquilla_pDecimal = Utilidades.GetVariableXml(fich, "diametro_boquilla", "parteDecimal");
                A_diametroBoquilla_rInferior = Utilidades.GetVariableXml(fich, "diametro_boquilla", "rangoInferior");
                A_diametroBoquilla_rSuperior = Utilidades.GetVariableXml(fich, "diametro_boquilla", "rangoSuperior");

                // indicamos que ya se ha realizado la inicialización
                check_init = true;
            }

            // Establecmos el tipo de riego en concreto
            SetTipoRiego(Utilidades.GetCadenaXml(fich, "tipo_riego", "denominacion"));


        }

        /// <summary>
        /// Carga los datos del riego ranger con el id que le pasemos como parametro en la base de datos especificada en la clase
        /// </summary>
        /// <param name="id">Acepta un entero con valor null que no carga nada. Si hay un valor que no sea null seleccionara ese riego</param>
        /// <returns>true si ese riego existe en la base de datos para la especificacion de un id y false si no ha cargado nada</returns>
        public bool LoadRiegoRanger(int? id)
        {
            // limpia atributos
            CleanRiegoRanger();

            // Filled only after the relation with the plot has loaded and the row is known to
            // exist.
            ArrayList lista_query;

            // comprobamos los valores que nos pasan no nulos y que exista la parcela y el riego asociado
            if (!id.ToString().Equals(""))
            {
                // The relation with the plot loads before the row itself. If it is missing,
                // nothing else is queried.
                if (!LoadRelTipoRiegoParcela(id))
                {
                    // Each exit sets a distinct error code, so the caller can tell which step
                    // failed: 1 is the relation, 2 is the row read, 3 is a missing row, 4 is a
                    // null id.
                    err.SetCodigo("RiegoRanger-LoadRiegoRanger-int?-1");
                    return false;
                }

                // Existe runs the same select that ConsultaBD runs just below, so an existing row
                // is queried twice.
                if (Existe(id))
                {
                    // consulta en base de datos
                    lista_query = ConsultaBD(id);


                    // selecciona la fila obtenida y la carga en los atributos si los datos son corrctos
                    if (SeleccionarFila(lista_query))
                    {
                        // establece los valores de la consulta en los atributos de la clase
                        // Hemos puesto en cada metodo set la restriccion correspondiente
                        return true;
                    }
                    else
                    {
                        // Reached when the select gives other than exactly one row, or when
                        // parsing that row throws.
                        err.SetCodigo("RiegoRanger-LoadRiegoRanger-int?-2");
                        return false;
                    }
                }
                else
                {
                    err.SetCodigo("RiegoRanger-LoadRiegoRanger-int?-3");
                    return false;
                }
            }
            else
            {

                // A null int? prints as empty text, so this branch is the null-id case.
                err.SetCodigo("RiegoRanger-LoadRiegoRanger-int?-4");
                return false;
            }


        }

        /// <summary>
        /// Esta funcion carga los atributos de la clase con los valores contenidos en un hash que le pasamos
        /// </summary>
        /// <param name="hash_valores">Este parametros es el hash que contiene las parejas de atributo nombre de columna en la bd , valor</param>
        /// <returns>true si ha cargado bien y false si no ha cargado nada</returns>
        public bool LoadRiegoRanger(Hashtable hash_valores)
        {
            // limpia atributos
            CleanRiegoRanger();

            // establece los atributos de la clase con los valores de la tabla
            if (EscribirAtributos(hash_valores))
            {
                // EscribirAtributos never returns false, so this branch is always taken unless it
                // throws. Parse exceptions are not caught in this overload and reach the caller.
                return true;
            }
            else
            {
                err.SetCodigo("RiegoRanger-LoadRiegoRanger-Hashtable-1");
                return false;
            }
        }

        /// <summary>
        /// Selecciona una fila de las obtenidas por la busqueda en base de datos , siempre y cuando esa busqueda tenga una unica fila como resultado.
        /// </summary>
        /// <param name="lista_query">La busqueda que se ha realizado en la base de datos</param>
        /// <returns>true si la busqueda devuelve una fila y false para el resto de valores</returns>
        private bool SeleccionarFila(ArrayList lista_query)
        {
            // Any exception, including a parse failure inside EscribirAtributos, ends as false
            // with no error code set here.
            try
            {
                // Exactly one row is accepted. Zero rows or duplicate rows both give false.
                if (lista_query.Count == filas_seleccionadas)
                {
                    // Turns the single row into column-name/value pairs for EscribirAtributos.
                    Hashtable hash_valores = Utilidades.LeerArray(lista_query);

                    // establece valores en los atributos de la clase
                    if (EscribirAtributos(hash_valores))
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {

                return false;
            }
        }

        /// <summary>
        /// Esta funcion escribe los valores contenidos en un hash en los atributos de la clase
        /// </summary>
        /// <param name="hash_valores">El hash con los valores</param>
        /// <returns>Siempre devuelve true porque los valores que obtenemos de la bd ya estan validados al guardarlo</returns>
        private bool EscribirAtributos(Hashtable hash_valores)
        {

            // bombeo and inyeccion_fertilizante must be present and parse as booleans, otherwise
            // this throws.
            A_bombeo = bool.Parse(hash_valores["bombeo"].ToString());
            A_inyeccionFertilizante = bool.Parse(hash_valores["inyeccion_fertilizante"].ToString());
            // An empty column leaves the field as it was. Callers clear the object first, so it
            // stays null.
            if (hash_valores["eficiencia"].ToString().Length > 0) A_eficiencia = int.Parse(hash_valores["eficiencia"].ToString());
            if (hash_valores["longitud"].ToString().Length > 0) A_longitud = int.Parse(hash_valores["longitud"].ToString());
            if (hash_valores["numero_torres"].ToString().Length > 0) A_numeroTorres = int.Parse(hash_valores["numero_torres"].ToString());
            if (hash_valores["altura_boquilla"].ToString().Length > 0) A_alturaBoquilla = double.Parse(hash_valores["altura_boquilla"].ToString());
            // Copied as text with no check.
            A_tipoBoquilla = hash_valores["tipo_boquilla"].ToString();
            // Read from storage without the range check that SetDiametroBoquilla applies.
            if (hash_valores["diametro_boquilla"].ToString().Length > 0) A_diametroBoquilla = double.Parse(hash_valores["diametro_boquilla"].ToString());



            // Always true. Failure can only show up as an exception.
            return true;
        }

        /// <summary>
        /// getter diametro boquilla
        /// </summary>
        /// <returns>con el valor correspondiente a diámetro de boquilla</returns>
        public double? GetDiametroBoquilla()
        {
            return A_diametroBoquilla;
        }
        #endregion

        #region Metodos de consulta a la base de datos

        /// <summary>
        /// Guarda en la base de datos los datos del riego ranger en funcion de si ya existe para hacer un update o si no existe para hacer un insert
        /// </summary>
        /// <returns>true si lo hace bien y false si no lo hace bien y no ha grabado nada</returns>
        public bool SaveRiegoRanger()
        {
            _logger.Info("Entro en SaveRiegoRanger");
            // An id that has a value means an update of an existing row. A null id means an
            // insert.
            if (A_id.HasValue)
            {
                _logger.Debug("Es una actualizacion hago update");
                // An update needs the row to exist already. Otherwise it fails with code 3 and
                // nothing is written.
                if (Existe(A_id))
                {
                    // guarda la relacion de la parcela
                    if (SaveRelTipoRiegoParcela())
                    {
                        _logger.Debug("Se ha grabado bien la relacion con la parcela");
                        if (Actualizar())
                        {
                            _logger.Debug("se ha actualizado bien el riego devuelvo true");
                            return true;
                        }
                        else
                        {
                            err.SetCodigo("RiegoRanger-SaveRiegoRanger-1");
                            _logger.Debug("RiegoRanger-SaveRiegoRanger-1");
                            return false;
                        }
                    }
                    else
                    {
                        err.SetCodigo("RiegoRanger-SaveRiegoRanger-2");
                        _logger.Debug("RiegoRanger-SaveRiegoRanger-2");
                        return false;
                    }
                }
                else
                {
                    // Codes 1 to 3 belong to the update path, and codes 4 and 5 to the insert
                    // path.
                    err.SetCodigo("RiegoRanger-SaveRiegoRanger-3");
                    _logger.Debug("RiegoRanger-SaveRiegoRanger-3");
                    return false;
                }
            }
            else  // si es insercion
            {
                _logger.Info("Nuevo Riego Insercion");
                // guarda la relacion de la parcela
                if (SaveRelTipoRiegoParcela())
                {
                    _logger.Debug("Se ha grabado bien la relacion con la parcela y el riego");
                    if (Insertar())
                    {
                        _logger.Debug("Se ha grabado bien el riego devuelvo true");
                        return true;
                    }
                    else
                    {
                        err.SetCodigo("RiegoRanger-SaveRiegoRanger-4");
                        _logger.Debug("RiegoRanger-SaveRiegoRanger-4");
                        return false;
                    }
                }
                else
                {
                    err.SetCodigo("RiegoRanger-SaveRiegoRanger-5");
                    _logger.Debug("RiegoRanger-SaveRiegoRanger-5");
                    return false;
                }
            }
        }

        /// <summary>
        /// Esta funcion realiza la actualizacion del objeto en una tabla en la base de datos
        /// </summary>
        /// <returns>true si lo ha realizado correctamente o false en caso contrario</returns>
        private bool Actualizar()
        {
            // Text fields pass through EscaparCadena, while the numbers go through ComprobarNulo
            // and DoubleToNumeric, which render them as SQL text.
            database.SetUpdate("riego_ranger");
            string modificaciones = "bombeo = '" + A_bombeo + "', inyeccion_fertilizante = " + A_inyeccionFertilizante
                + ", eficiencia = " + Utilidades.ComprobarNulo(A_eficiencia) + ", longitud = " + Utilidades.ComprobarNulo(A_longitud)
                + ", numero_torres = " + Utilidades.ComprobarNulo(A_numeroTorres) + ", altura_boquilla = " + database.DoubleToNumeric(A_alturaBoquilla)
                + ", tipo_boquilla = '" + EscaparCadena(A_tipoBoquilla) + "', diametro_boquilla = " + database.DoubleToNumeric(A_diametroBoquilla); 
            database.SetModificaciones(modificaciones);
            database.SetWhere("id = " + A_id);
            // -1 is the failure value from the database layer. Its error list is copied into err,
            // but no code is set here, so the caller sets it.
            if (database.EjecutaUpdate() == -1)
            {
                err.AddListaErrores(database.GetError().GetLista());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Esta funcion realiza la insercion del objeto en una tabla en la base de datos
        /// </summary>
        /// <returns>true si lo ha realizado correctamente o false en caso contrario</returns>
        private bool Insertar()
        {
            database.SetInsert("riego_ranger");
            string campos = "id, bombeo, inyeccion_fertilizante, eficiencia, longitud, numero_torres, altura_boquilla, tipo_boquilla, diametro_boquilla";
            database.SetInsertCampos(campos);
            // Column order must match the campos list above exactly: id first, then the same nine
            // columns.
            string valores = Utilidades.ComprobarNulo(A_id) + "," + A_bombeo + "," + A_inyeccionFertilizante + ", "
                + Utilidades.ComprobarNulo(A_eficiencia) + "," + Utilidades.ComprobarNulo(A_longitud) + ", "
                + Utilidades.ComprobarNulo(A_numeroTorres) + "," + database.DoubleToNumeric(A_alturaBoquilla) + ", '"
                + EscaparCadena(A_tipoBoquilla) + "', " + database.DoubleToNumeric(A_diametroBoquilla);
            database.SetInsertValores(valores);
            // Same -1 failure convention as in Actualizar.
            if (database.EjecutaInsert() == -1)
            {
                err.AddListaErrores(database.GetError().GetLista());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Esta funcion borra el riego ranger que tiene el id de este objeto de la base de datos
        /// </summary>
        /// <returns>true si lo ha realizado bien y false si no se ha borrado nada</returns>
        public bool DeleteRiegoRanger()
        {
            ArrayList lista_query;
            // Deleting needs an existing row. Otherwise the result is code 3 and nothing is
            // touched.
            if (Existe(A_id))
            {
                lista_query = ConsultaBD(A_id);
                // The riego row is deleted before the relation with the plot. If the relation
                // delete then fails (code 1), the row is already gone.
                database.SetDelete("riego_ranger");
                database.SetWhere("id = " + A_id);
                // Code 2 keeps the database errors as well as its own code.
                if (database.EjecutaDelete() == -1)
                {
                    err.AddListaErrores(database.GetError().GetLista());
                    err.SetCodigo("RiegoRanger-DeleteRiegoRanger-2");
                    return false;
                }

                // borra la relacion con la parcela
                if (!DeleteRelTipoRiegoParcela())
                {
                    err.SetCodigo("RiegoRanger-DeleteRiegoRanger-1");
                    return false;
                }
                // On success the object is cleared, so it no longer carries the deleted id.
                CleanRiegoRanger();
                return true;

            }
            else
            {
                err.SetCodigo("RiegoRanger-DeleteRiegoRanger-3");
                return false;
            }


        }



        #endregion

        #region Metodos SET
        /// <summary>
        /// Este metodo establece el valor para el atributo de diametro de boquilla que hay en un de la clase con la restriccion correspondiente
        /// </summary>
        /// <param name="diametroBoquilla">El valor que le queremos dar</param>
        /// <returns>true si lo almacena correctamente o false en caso contrario</returns>
        public bool SetDiametroBoquilla(double? diametroBoquilla)
        {
            // First the format is checked against the configured size and decimal part (failure is
            // code 2), then the inclusive range (failure is code 1). A null value has no value to
            // compare, so it fails at the range step if it passes the format check.
            if (Utilidades.ComprobarFormatoNumerico(diametroBoquilla, A_diametroBoquilla_tamanyo, A_diametroBoquilla_pDecimal))
            {
                if (diametroBoquilla >= A_diametroBoquilla_rInferior && diametroBoquilla <= A_diametroBoquilla_rSuperior)
                {
                    // Stored only when both checks pass. On failure the previous value is kept.
                    A_diametroBoquilla = diametroBoquilla;
                    return true;
                }
                else
                {
                    err.SetCodigo("RiegoRanger-SetDiametroBoquilla-1");
                    return false;
                }
            }
            else
            {
                err.SetCodigo("RiegoRanger-SetDiametroBoquilla-2");
                return false;
            }
        }

        #endregion

        #region Metodos Privados

        /// <summary>
        /// Llama a la funcion de consulta en la base de datos para ver si existe un riego ranger
        /// </summary>
        /// <param name="id">El id del riego ranger que queremos comprobar si existe</param>
        /// <returns>true si Existe o false si no</returns>
        private bool Existe(int? id)
        {
            // Any row at all counts as existing, even when there is more than one.
            ArrayList lista_query = ConsultaBD(id);
            if (lista_query.Count > 0) return true;
            else return false;
        }

        /// <summary>
        /// Este metodo realiza la consulta en la base de datos sobre el riego ranger que tiene en el parametro id
        /// </summary>
        /// <param name="id">Este es el id del riego ranger que queremos consultar</param>
        /// <returns>El resulado de la busqueda en la base de datos</returns>
        private ArrayList ConsultaBD(int? id)
        {
            // The select parts are set again on every call because the shared database object is
            // reused for update, insert and delete.
            Seleccionar();
            // A null id puts nothing after "id = " in the where text.
            database.SetWhere("id = " + id);

            ArrayList lista_query = database.EjecutaSelect();
            return lista_query;
        }

        /// <summary>
        /// Esta funcion monta la parte de la cadena de consulta sql de los campos y la tabla a consultar en la base de datos
        /// </summary>
        private void Seleccionar()
        {
            string campos = "id, bombeo, inyeccion_fertilizante, eficiencia, longitud, numero_torres, altura_boquilla, tipo_boquilla, diametro_boquilla";
            database.SetSelect(campos);
            database.SetFrom("riego_ranger", "", "");
        }

        /// <summary>
        /// Duplica las comillas simples de una cadena para usarla dentro de un literal sql
        /// </summary>
        private static string EscaparCadena(string valor)
        {
            // Null stays null. Example: O'Ring becomes O''Ring.
            return valor == null ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// Limpia los atributos de esta clase
        /// </summary>
        public void CleanRiegoRanger()
        {
            // Clears the fields of the base class and also the error list. Both Load overloads
            // call this first, so a failed load leaves an empty object.
            CleanRiegoPivotRanger();
            err.Clean();
        }


        #endregion

        #region ISerializable Members
        // funcion en desuso sin mantenimiento
        protected RiegoRanger(SerializationInfo info, StreamingContext context)
        {
        }

        // serializacion de datos
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The names used here are the keys for these values. Nothing reads them back, because
            // the deserializing constructor is empty.
            info.AddValue("Id", A_id);
            info.AddValue("Bombeo", A_bombeo);
            info.AddValue("InyeccionFertilizante", A_inyeccionFertilizante);
            info.AddValue("Eficiencia", A_eficiencia);
            info.AddValue("Longitud", A_longitud);
            info.AddValue("NumeroTorres", A_numeroTorres);
            info.AddValue("AlturaBoquilla", A_alturaBoquilla);
            info.AddValue("TipoBoquilla", A_tipoBoquilla);
            info.AddValue("DiametroBoquilla", A_diametroBoquilla);
            info.AddValue("Parcela", A_IdParcela);
            info.AddValue("TipoRiego", A_obj_tipoRiego);
            info.AddValue("Error", err);
        }
        #endregion
    }
}
