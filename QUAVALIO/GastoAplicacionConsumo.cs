/*
 * Maps one row of the gasto_aplicacion_consumo table to an object, and also writes many such rows
 * at once from water-use figures. Single rows go through Load, the setters and
 * SaveGastoAplicacionConsumo, which inserts when the id is null and updates otherwise; Existe and
 * ConsultaBD share the one SELECT that Seleccionar sets up. The bulk Save... methods each build an
 * INSERT ... SELECT over PostgreSQL CTEs. These CTEs add up surface and metered or concession
 * volume per user, then charge the part above a threshold or inside a bracket at a price per 1000
 * m3. The inherited database builder and the err list are shared state: every call sets the
 * builder's clauses just before it runs, and each failure appends to err. Size limits come from an
 * XML file that is read once per process into static fields.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Globalization;

namespace QUAVALIO
{
    /// <summary>
    /// The database query builder and the err error list used throughout come from CapaNegocioBase.
    /// The instance fields hold one row; the nullable ones stay null until a load or a setter fills
    /// them, and Save reads them to build its SQL.
    /// </summary>
    [Serializable()]
    public class GastoAplicacionConsumo: CapaNegocioBase, ISerializable
    {
        //Aqui iran los atributos de la clase "GastoAplicacionConsumo" declarados como privados.
        private const int filas_seleccionadas = 1;
        /// <summary>
        /// The user the row belongs to. Save, Actualizar and Insertar take id_usuario from this
        /// object's GetId, not from A_id_usuario, so the user written to the database is the one
        /// set through SetUsuario or by a load by id.
        /// </summary>
        private Usuario A_obj_usuario;
        /// <summary>
        /// Null means the object has no database row yet: SaveGastoAplicacionConsumo then inserts,
        /// otherwise it updates the row with this id. Insertar fills it from the value the database
        /// layer returns and puts it back to null when that value is -1.
        /// </summary>
        private int? A_id = null;
        private string A_concepto = "";
        private string A_descripcion = "";
        private double? A_total = null;
        private double? A_hectareas = null;
        private double? A_hectareasTotalesm3 = null;
        private double? A_consumo = null;
        /// <summary>
        /// Required by SaveGastoAplicacionConsumo; it can only be set to a non-null value through
        /// SetTramoConsumoDerrama.
        /// </summary>
        private int? A_idTramoConsumoDerrama = null;
        private int? A_idFactura = null;
        /// <summary>
        /// Static limits shared by every instance and filled once from the XML file by
        /// InitParameters. The setters check values against them; while a limit is null the lifted
        /// comparison in SetConcepto and SetDescripcion is false, so those setters reject every
        /// value.
        /// </summary>
        private static int? A_concepto_tamanyo = null;
        private static int? A_descripcion_tamanyo = null;
        private static int? A_total_tamanyo = null;
        /// <summary>
        /// Each _pDecimal value is read from the parteDecimal attribute of the same XML element as
        /// its _tamanyo partner, and the two are passed together to
        /// Utilidades.ComprobarFormatoNumerico by the numeric setters.
        /// </summary>
        private static int? A_total_pDecimal = null;
        private static int? A_hectareas_tamanyo = null;
        private static int? A_hectareas_pDecimal = null;
        private static int? A_hectareasTotalesm3_tamanyo = null;
        private static int? A_hectareasTotalesm3_pDecimal = null;
        private static int? A_consumo_tamanyo = null;
        private static int? A_consumo_pDecimal = null;
        /// <summary>
        /// When this is set, Actualizar and Insertar add their statement to that open transaction
        /// through AddQueryToTransaccion instead of running it at once. The bulk writers that use a
        /// transaction overwrite it with their numTransaccion argument.
        /// </summary>
        private int? A_numTransaccion=null;
        /// <summary>
        /// Filled by EscribirAtributos from id_usuario and written out by GetObjectData. A load by
        /// id passes it to A_obj_usuario.LoadUsuario; Save itself never reads it.
        /// </summary>
        private int A_id_usuario=0;
        /// <summary>
        /// Carried only for serialization, under the key Usuario; no SQL in this class writes it.
        /// </summary>
        private string A_usuario="";

        /// <summary>
        /// The bracket fields are filled only by EscribirAtributos when the hashtable carries
        /// limite_inferior, limite_superior, precio, tipo_precio or tipo_gasto. The SELECT built by
        /// Seleccionar does not return these columns, so a load by id leaves them at their
        /// defaults.
        /// </summary>
        private int A_tramo_limite_inferior = 0;
        private int A_tramo_limite_superior = 0;
        private double A_tramo_precio = 0;
        private string A_tramo_tipo_precio = "";
        private string A_tramo_tipo_gasto = "";

        //Aqui se iran los metodos de la clase "GastoAplicacionConsumo" declarados.
        /****************************************************************************/
        //Constructor de la clase "GastoAplicacionConsumo"
        public GastoAplicacionConsumo()
        {
            // The user object exists from construction on, so GetUsuario and the save methods can
            // call GetId on it without a null check. Until it is loaded, those methods treat a
            // null GetId as no user.
            A_obj_usuario = new Usuario();
            // InitParameters runs on each construction, but it reads the XML only for the first
            // one.
            InitParameters();
        }
        /****************************************************************************/
        /**************************FUNCIONES PROPIAS DE LA CLASE*********************/
        /****************************************************************************/
        /***************************Funcion InitParameters***************************/
        // Tendra acceso a los datos de configuración del xml.
        // También inicializara los atributos necesarios declarados en este documento i los declarados a 
        // bajo nivel.
        /****************************************************************************/
        private static bool check_init=false;
        /// <summary>
        /// Reads ten numeric limits from GastoAplicacionConsumo_conf.xml: one element per column,
        /// each with a tamanyo attribute and, for numbers, a parteDecimal attribute. check_init is
        /// static, so the file is read only on the first construction in the process, and later
        /// edits to it take effect only after the process restarts.
        /// </summary>
        private void InitParameters(){
            string xml="GastoAplicacionConsumo_conf.xml";
            if(!check_init){
               A_concepto_tamanyo=Utilidades.GetVariableXml(xml,"concepto","tamanyo");
               A_descripcion_tamanyo=Utilidades.GetVariableXml(xml,"descripcion","tamanyo");
               A_total_tamanyo=Utilidades.GetVariableXml(xml,"total","tamanyo");
               A_total_pDecimal=Utilidades.GetVariableXml(xml,"total","parteDecimal");
               A_consumo_tamanyo=Utilidades.GetVariableXml(xml,"consumo", "tamanyo");
               A_consumo_pDecimal=Utilidades.GetVariableXml(xml,"consumo","parteDecimal");
               A_hectareas_tamanyo=Utilidades.GetVariableXml(xml,"hectareas","tamanyo");
               A_hectareas_pDecimal=Utilidades.GetVariableXml(xml,"hectareas","parteDecimal");
               A_hectareasTotalesm3_tamanyo=Utilidades.GetVariableXml(xml,"hectareas_totales_m3", "tamanyo");
               A_hectareasTotalesm3_pDecimal=Utilidades.GetVariableXml(xml,"hectareas_totales_m3","parteDecimal");
               // The flag is set only after all ten reads. If GetVariableXml throws, the
               // constructor fails and the next construction tries the whole read again.
               check_init=true;
            }
            
        }
        /********************************************LOAD DE DATOS*********************************************/
        //En este apartado se iran los loads de todos de los atributos correspondientes a la base de datos
        //Load realizado atraves de una busqueda por id
        public bool LoadGastoAplicacionConsumo(int? id)
        {
            // Clearing first means a failed load leaves the object empty instead of holding the
            // previous row. It also clears err, so only errors from this load remain in it.
            CleanGastoAplicacionConsumo();
            if (id != null)
            {
                    // Existe runs the same SELECT as ConsultaBD, so an existing row is queried
                    // twice. A null id never gets here because of the check above.
                    if(Existe(id)) //comprovamos que existe la instancia(no podemos cargar una que no exista)
                    {
                        ArrayList listaQuery=ConsultaBD(id);//Hacemos la consulta
                        // SeleccionarFila writes the fields only if the query returned exactly one
                        // row and every value parses.
                        if(SeleccionarFila(listaQuery))//Proceso de selección de datos realizado correctamente.
                        {
                           // The row's user is loaded too, so a save after this load keeps it.
                           A_obj_usuario.LoadUsuario(A_id_usuario, "id");
                           return true;
                        }
                        else 
                        {
                                // The codes end in -1 when a row was found but could not be read
                                // into the fields, -2 when no row has this id, and -3 when the id
                                // is null.
                                err.SetCodigo("GastoAplicacionConsumo-LoadGastoAplicacionConsumo-int?-1");
                                return false;
                        }

                    }
                    else
                    {
                        err.SetCodigo("GastoAplicacionConsumo-LoadGastoAplicacionConsumo-int?-2");
                        return false;
                    }
            }
            else
            {
                err.SetCodigo("GastoAplicacionConsumo-LoadGastoAplicacionConsumo-int?-3");
                return false;
            }
        }

        //En los cargos de datos vuelca datos de un hash_array
        //que antes se debera cargar de la base de datos mediante un consulta.
        #region Load de hashArray
        public bool LoadGastoAplicacionConsumo(Hashtable hash_valores)
        {
            // Unlike the load by id, this path has no try/catch. A missing key or an unparsable
            // number in hash_valores therefore throws out of this method instead of returning
            // false, because EscribirAtributos never returns false itself.
            CleanGastoAplicacionConsumo();
            if(EscribirAtributos(hash_valores))
                return true;
            else
            {
                err.SetCodigo("GastoAplicacionConsumo-LoadGastoAplicacionConsumo-1");
                return false;
            }
        }
        /**************FUNCIONES ESPECIFICAS DEL LOAD DE LOS DATOS *************/
        private bool SeleccionarFila(ArrayList lista_query){
                // Any exception while reading the row, such as a missing column or a value that
                // int.Parse or double.Parse rejects, is caught and turned into false. Fields
                // written before the failing one keep their new values.
                try{
                    if(lista_query.Count==filas_seleccionadas){
                        // Utilidades.LeerArray turns the single-row result into the hashtable that
                        // EscribirAtributos reads by column name.
                        Hashtable hash_valores=Utilidades.LeerArray(lista_query);
                        if(EscribirAtributos(hash_valores))
                                             return true;
                        return false;
                    }
                    return false;
                }
                catch{
                    return false;
                }
        }
        /**************************FUNCIONES PARA ESCRIBIR LOS ATRIBUTOS***********************************************/
        //En este apartado se iran los cargos de datos de todos los atributos correspondientes a la base de datos y a las distintas 
        //tablas que tenga relación.(En este caso ninguno por que es de un solo nivel y no tiene relación con otras tablas)
        private bool EscribirAtributos(Hashtable hash_valores){
            // The keys of the table's own columns must be present in the hashtable, or ToString
            // throws. id is parsed unconditionally, so it must hold an integer. The user's name and
            // the bracket fields are read only when the hashtable carries them.
            A_id=int.Parse(hash_valores["id"].ToString());
            A_concepto=hash_valores["concepto"].ToString();
            A_descripcion=hash_valores["descripcion"].ToString();

            // An empty string leaves the nullable field untouched, so it keeps the null set by
            // CleanGastoAplicacionConsumo. double.Parse without a culture uses the current thread
            // culture, so the text must use that culture's decimal separator.
            if(hash_valores["total"].ToString().Length>0)
            {
                A_total=double.Parse(hash_valores["total"].ToString());
            }
            if(hash_valores["consumo"].ToString().Length>0)
            {
                A_consumo=double.Parse(hash_valores["consumo"].ToString());
            }
            if(hash_valores["hectareas"].ToString().Length>0)
            {
                A_hectareas=double.Parse(hash_valores["hectareas"].ToString());
            }
            if(hash_valores["hectareas_totales_m3"].ToString().Length>0)
            {
                A_hectareasTotalesm3=double.Parse(hash_valores["hectareas_totales_m3"].ToString());
            }
            // id_usuario and usuario are not reset by CleanGastoAplicacionConsumo, so when a new
            // row leaves them empty they keep the values of the previous row.
            if(hash_valores["id_usuario"].ToString().Length>0)
            {
                A_id_usuario = int.Parse(hash_valores["id_usuario"].ToString());
            }
            if(hash_valores.ContainsKey("usuario") && hash_valores["usuario"].ToString().Length>0)
            {
                A_usuario = hash_valores["usuario"].ToString();
            }
            // The bracket id is not reset by the clean either, so an empty value here keeps the
            // previous bracket id.
            if(hash_valores["id_tramo_consumo_derrama"].ToString().Length>0)
            {
                A_idTramoConsumoDerrama=int.Parse(hash_valores["id_tramo_consumo_derrama"].ToString());
            }
            if(hash_valores["id_factura"].ToString().Length>0)
            {
                A_idFactura=int.Parse(hash_valores["id_factura"].ToString());
            }
            // Each bracket column is read only when its key is present and non-empty. These fields
            // are non-nullable and the clean does not touch them, so absent values stay at 0 or
            // the empty string from construction, or at what an earlier load wrote.
            if(hash_valores.ContainsKey("limite_inferior") && hash_valores["limite_inferior"].ToString().Length>0)
            {
                A_tramo_limite_inferior = int.Parse(hash_valores["limite_inferior"].ToString());
            }
            if(hash_valores.ContainsKey("limite_superior") && hash_valores["limite_superior"].ToString().Length>0)
            {
                A_tramo_limite_superior = int.Parse(hash_valores["limite_superior"].ToString());
            }
            if(hash_valores.ContainsKey("precio") && hash_valores["precio"].ToString().Length>0)
            {
                A_tramo_precio = double.Parse(hash_valores["precio"].ToString());
            }
            if(hash_valores.ContainsKey("tipo_precio") && hash_valores["tipo_precio"].ToString().Length>0)
            {
                A_tramo_tipo_precio = hash_valores["tipo_precio"].ToString();
            }
            if(hash_valores.ContainsKey("tipo_gasto") && hash_valores["tipo_gasto"].ToString().Length>0)
            {
                A_tramo_tipo_gasto = hash_valores["tipo_gasto"].ToString();
            }
            // The method always returns true; its failures show up only as exceptions thrown from
            // the parses or from ToString on a missing key.
            return true;
        }
        #endregion
        /**********************FUNCIONES PARA OBTNER LOS ATRIBUTOS*************************************/

        //En este apartado se iran la obtención de los diferentes atributos del sistema.
        public int? GetId()
        {
            // The getters return the current field values without querying the database; the
            // nullable ones are null until a load or a setter fills them.
            return A_id;
        }

        public string GetConcepto()
        {
            return A_concepto;
        }

        public string GetDescripcion()
        {
            return A_descripcion;
        }

        public double? GetTotal()
        {
            return A_total;
        }

        public double? GetConsumo()
        {
            return A_consumo;
        }

        public double? GetHectareas()
        {
            return A_hectareas;
        }

        public double? GetHectareasTotalesm3()
        {
            return A_hectareasTotalesm3;
        }

        /// <summary>
        /// Returns the last number given to SetNumTransaccion or to one of the transactional bulk
        /// writers.
        /// </summary>
        public int? GetNumTransaccion()
        {
            return A_numTransaccion;
        }

        public int? GetTramoConsumoDerrama()
        {
            return A_idTramoConsumoDerrama;
        }

        public int? GetIdFactura()
        {
            return A_idFactura;
        }

        /**
        * Método que devuelve la clase Usuario a la que está relacionada este gasto de aplicacion consumo
        */
        public Usuario GetUsuario()
        {
            // A user counts as assigned only when its id is non-null. Otherwise the method returns
            // null and records an error code, so callers must check for null before using the
            // result.
            if ((A_obj_usuario.GetId()) != null)
            {
                return (Usuario) A_obj_usuario;
            }
            else
            {
                err.SetCodigo("GastoAplicacionConsumo-GetUsuario-1");
                return null;
            }
        }

        /****************************FUNCIONES PARA INSERTAR , MODIFICAR  O
        * ELIMINAR DATOS GastoAplicacionConsumo DE LA BASE DE DATOS*********************/

        //En este apartado se iran las funciones para insertar, modificar o eliminar los datos de los diferentes objetos de la base de datos.
       /******************FUNCION PARA SALVA LOS DATOS(INSERT O UPDATE)************************/
        public bool SaveGastoAplicacionConsumo()
        {
            // Required before anything touches the database: consumo, a user with an id, a
            // non-empty concepto and a bracket id. total, hectareas, hectareas_totales_m3 and
            // id_factura are optional. If any required value is missing, the method sets code -4
            // and runs no query.
            int? idUsuario = A_obj_usuario.GetId();
            if(A_consumo!=null && idUsuario!=null && A_concepto.Length>0 && A_idTramoConsumoDerrama != null){
                // A non-null id means update, and the row must still exist (code -2 if not), so
                // this call does not recreate a row deleted in the meantime. A null id means
                // insert, and Insertar stores the new id.
                if(A_id!=null){
                    if(Existe(A_id)){
                        if(Actualizar())
                        {
                            return true;
                        }
                        else
                        {
                            err.SetCodigo("GastoAplicacionConsumo-SaveGastoAplicacionConsumo-1");
                            return false;
                        }
                    }
                    else
                    {
                        err.SetCodigo("GastoAplicacionConsumo-SaveGastoAplicacionConsumo-2");
                        return false;
                    }
                }
                else
                {
                    if(Insertar())
                        return true;
                    else
                    {
                        err.SetCodigo("GastoAplicacionConsumo-SaveGastoAplicacionConsumo-3");
                        return false;
                    }
                }
            }
            else
            {
                err.SetCodigo("GastoAplicacionConsumo-SaveGastoAplicacionConsumo-4");
                return false;
            }
        }

        /****FUNCIONES PARA INSERTAR LOS DATOS EN LA BASE DE DATOS*****/
        private bool Actualizar()
        {
            // The SET clause is built by hand. Text goes through EscaparTexto, numbers through
            // database.DoubleToNumeric and foreign keys through Utilidades.ComprobarClaveAjena.
            // All nine columns are written on every update, including fields that were never set
            // on this object.
            int? idUsuario = A_obj_usuario.GetId();
            database.SetUpdate("gasto_aplicacion_consumo");
            string modifica = "concepto = '" + EscaparTexto(A_concepto) + "', descripcion = '" + EscaparTexto(A_descripcion) + "'";
            modifica += ", consumo = " + database.DoubleToNumeric(A_consumo);
            modifica += ", total = " + database.DoubleToNumeric(A_total);
            modifica += ", id_usuario = " + Utilidades.ComprobarClaveAjena(idUsuario);
            modifica += ", hectareas = " + database.DoubleToNumeric(A_hectareas);
            modifica += ", hectareas_totales_m3 = " + database.DoubleToNumeric(A_hectareasTotalesm3);
            modifica += ", id_tramo_consumo_derrama = " + Utilidades.ComprobarClaveAjena(A_idTramoConsumoDerrama);
            modifica +=", id_factura = " + Utilidades.ComprobarClaveAjena(A_idFactura);
            database.SetModificaciones(modifica);
            // A_id is non-null here, because Save calls Actualizar only in that case.
            database.SetWhere("id = " + A_id);
            // With a transaction, the statement is queued in transaction A_numTransaccion. The
            // string form of the returned object is parsed, and -1 means the database layer
            // failed; its error list is then copied into err. Without a transaction, EjecutaUpdate
            // runs the statement at once and uses the same -1 convention.
            if(A_numTransaccion != null)
            {
                object prueba = database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
                if(int.Parse(prueba.ToString())==-1)
                {
                    err.AddListaErrores(database.GetError().GetLista());
                    return false;
                }
            }
            else
            {
                if(database.EjecutaUpdate()==-1)
                {
                    err.AddListaErrores(database.GetError().GetLista());
                    return false;
                }
            }
            return true;
        }

        private bool Insertar()
        {
            // The column list and the value list must stay in the same order: concepto,
            // descripcion, consumo, total, id_usuario, hectareas, hectareas_totales_m3,
            // id_tramo_consumo_derrama, id_factura. id is not listed, so the database assigns it.
            int? idUsuario = A_obj_usuario.GetId();
            database.SetInsert("gasto_aplicacion_consumo");

            database.SetInsertCampos("concepto, descripcion, consumo, total, id_usuario, hectareas, hectareas_totales_m3, id_tramo_consumo_derrama, id_factura");
            string valores="'" + EscaparTexto(A_concepto) + "','" + EscaparTexto(A_descripcion) + "', " + 
                    database.DoubleToNumeric(A_consumo);
            valores += "," + database.DoubleToNumeric(A_total);
            valores += "," + Utilidades.ComprobarClaveAjena(idUsuario);
            valores += "," + database.DoubleToNumeric(A_hectareas);
            valores += "," + database.DoubleToNumeric(A_hectareasTotalesm3);
            valores += "," + Utilidades.ComprobarClaveAjena(A_idTramoConsumoDerrama);
            valores += "," + Utilidades.ComprobarClaveAjena(A_idFactura);
            database.SetInsertValores(valores);
            // In both branches the returned value becomes the new id. For example, a return of 57
            // sets A_id to 57, so a later Save updates row 57 instead of inserting again.
            if (A_numTransaccion != null)
            {
                object prueba = database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
                A_id=int.Parse(prueba.ToString());
            }
            else
            {
                A_id=database.EjecutaInsert();
            }
            // On -1 the id goes back to null, so the next Save tries an insert again instead of an
            // update of row -1.
            if(A_id == -1){
                err.AddListaErrores(database.GetError().GetLista());
                A_id = null;
                return false;
            }
            return true;
        }

        /**************************FUNCION PARA ELIMINAR LOS DATOS EN LA BASE DE DATOS************************/
        public bool DeleteGastoAplicacionConsumo()
        {
            // The row must exist first (code -2 if not). After a successful DELETE,
            // CleanGastoAplicacionConsumo empties the row fields, including the id and consumo, so
            // the object no longer points at any row.
            if(Existe(A_id)){
                ArrayList lista_aux=ConsultaBD(A_id);

                database.SetDelete("gasto_aplicacion_consumo");
                database.SetWhere("id = " + A_id);
                if(database.EjecutaDelete()== -1){
                    err.AddListaErrores(database.GetError().GetLista());
                    // Both the database errors and this method's own code -1 go into err.
                    err.SetCodigo("GastoAplicacionConsumo-DeleteGastoAplicacionConsumo-1");
                    return false;
                }
                else
                {
                    CleanGastoAplicacionConsumo();
                    return true;
                }
            }
            else
            {
                err.SetCodigo("GastoAplicacionConsumo-DeleteGastoAplicacionConsumo-2");
                return false;
            }
        }
        /*********** FUNCION PARA ASIGNAR UN USUARIO A UN GASTO DE APLICACION CONSUMO EN CONCRETO. ***********/
        public bool SetUsuario(int? idUsuario)
        {
            // The user is loaded from the database by id into the object's own Usuario. If that
            // load fails, the method returns false with code SetUsuario-1.
            if (A_obj_usuario.LoadUsuario(idUsuario, "id") == true)
            {
                return true;
            }
            else
            {
                err.SetCodigo("GastoAplicacionConsumo-SetUsuario-1");
                return false;
            }
        }

        public bool SetTramoConsumoDerrama(int? idTramoConsumoDerrama)
        {
            // A null bracket id is rejected and the previous value is kept, because Save needs
            // this field.
            if(idTramoConsumoDerrama != null)
            {
                A_idTramoConsumoDerrama=idTramoConsumoDerrama;
                return true;
            }
            else
            {
                err.SetCodigo("ConsumoUsoContador-SetFactura-1");
                return false;
            }
        }

        public bool SetIdFactura(int? idFactura)
        {
            // A null invoice id is rejected as well, so id_factura can be cleared back to null
            // only through CleanGastoAplicacionConsumo.
            if(idFactura != null)
            {
                A_idFactura=idFactura;
                return true;
            }
            else
            {
                err.SetCodigo("GastoAplicacionConsumo-SetFactura-1");
                return false;
            }
        }

        /*******************FUNCIONES PARA CARGAR LOS DATOS EN LOS ATRIBUTOS DE LA CLASE**********************/
        public bool SetId(int? id)
        {
            // Accepts any value, null included, without checking the database; Save checks that
            // the row exists before it updates.
            A_id=id;
            return true;
        }

        public bool SetConcepto(string concepto)
        {
            // A null concepto throws on Length. A length equal to the limit is accepted: with a
            // limit of 50, 50 characters pass and 51 are rejected.
            if(concepto.Length <= A_concepto_tamanyo){
                A_concepto=concepto;
                return true;
            }
            else
            {
                err.SetCodigo("GastoAplicacionConsumo-SetConcepto-1");
                return false;
            }
        }

        public bool SetDescripcion(string descripcion)
        {
            if(descripcion.Length <= A_descripcion_tamanyo){
                A_descripcion=descripcion;
                return true;
            }
            else
            {
                err.SetCodigo("GastoAplicacionConsumo-SetDescripcion-1");
                return false;
            }
        }

        public bool SetConsumo(double? consumo)
        {
            // consumo is cast to double, so a null argument throws InvalidOperationException
            // instead of returning false. The check uses the value rounded to 3 decimals, but the
            // unrounded value is stored: 12.34567 is checked as 12.346 and kept as 12.34567.
            if(Utilidades.ComprobarFormatoNumerico(Math.Round((double)consumo, 3), A_consumo_tamanyo, A_consumo_pDecimal))
            {
                A_consumo=consumo;
                return true;
            }
            else
            {
                err.SetCodigo("GastoAplicacionConsumo-SetConsumo-1");
                return false;
            }
        }

        public bool SetTotal(double? total)
        {
            // Works like SetConsumo: a null total throws, and the rounding to 3 decimals applies
            // only to the check.
            if(Utilidades.ComprobarFormatoNumerico(Math.Round((double)total ,3), A_total_tamanyo, A_total_pDecimal))
            {
                A_total=total;
                return true;
            }
            else
            {
                err.SetCodigo("GastoAplicacionConsumo-SetTotal-1");
                return false;
            }
        }

        public bool SetHectareas(double? hectareas)
        {
            // Unlike the other numeric setters, hectareas is passed as it is, with no cast or
            // rounding, so a null value goes to ComprobarFormatoNumerico unchanged.
            if(Utilidades.ComprobarFormatoNumerico(hectareas, A_hectareas_tamanyo, A_hectareas_pDecimal))
            {
                A_hectareas=hectareas;
                return true;
            }
            else
            {
                err.SetCodigo("GastoAplicacionConsumo-SetHectareas-1");
                return false;
            }
        }

        public bool SetHectareasTotalesm3(double? hectareasTotalesm3)
        {
            // Rounds to 6 decimals both for the check and for the stored value, so 1.23456789 is
            // stored as 1.234568. Math.Round with no mode rounds exact halves to the even digit.
            if(Utilidades.ComprobarFormatoNumerico(Math.Round((double)hectareasTotalesm3, 6), A_hectareasTotalesm3_tamanyo, A_hectareasTotalesm3_pDecimal))
            {
                A_hectareasTotalesm3=Math.Round((double)hectareasTotalesm3, 6);
                return true;
            }
            else
            {
                err.SetCodigo("GastoAplicacionConsumo-SetHectareasTotalesm3-1");
                return false;
            }
        }

        public bool SetNumTransaccion(int? numTransaccion)
        {
            // No check is made: any number, or null to go back to running statements at once, is
            // accepted. Actualizar and Insertar read the value only at save time.
            A_numTransaccion=numTransaccion;
            return true;
        }

        /********FUNCIONES PARA VERFICAR LA EXISTENCIA DE UNA INSTNCIA DE LA CLASE EN LA BASE DE DATOS**********/
        private bool Existe(int? id)
        {
            // Only the row count matters here; any non-empty result counts as existing.
            ArrayList listaQuery=ConsultaBD(id);//Hacemos la consulta

            if (listaQuery.Count > 0) //Comprovamos si existe
                return true;
            else
                return false;
        }

        /************FUNCIONES ESPECIFICAS PARA HACER CONSULTAS A LA BASE DE DATOS***********/

        private ArrayList ConsultaBD(int? id){
            // Seleccionar must come first because it sets the SELECT and FROM of the shared
            // builder; the WHERE is added after it and then the query runs. Any database errors
            // are appended to err even when the caller goes on.
            Seleccionar();
            database.SetWhere("id = " + id);
            ArrayList lista_query = database.EjecutaSelect();
            err.AddListaErrores(database.GetError().GetLista());

            return lista_query;

        }

        private void Seleccionar(){
            // These columns are the keys that EscribirAtributos reads, except usuario and the
            // bracket fields, which this SELECT does not return.
            database.SetSelect("id, concepto, descripcion, consumo, total, id_factura, id_usuario, id_tramo_consumo_derrama, hectareas, hectareas_totales_m3");
            database.SetFrom("gasto_aplicacion_consumo", "", "");
        }

        //Escapa las comillas simples de un texto que se incluye en una consulta.
        private static string EscaparTexto(string valor)
        {
            // Doubling each single quote keeps a value such as l'horta inside one quoted SQL
            // literal, written as l''horta. A null value stays null, and string concatenation then
            // writes it as empty text.
            return valor == null ? null : valor.Replace("'", "''");
        }

        //Devuelve el identificador numerico o NULL si el texto no es un entero.
        private static string EscaparNumero(string valor)
        {
            // Applied to each entry of the semicolon-separated unit list. int.TryParse accepts
            // surrounding spaces, so " 12" becomes "12"; an empty or non-numeric entry becomes
            // NULL, and a comparison with NULL matches no row.
            int numero;
            return int.TryParse(valor, out numero) ? numero.ToString() : "NULL";
        }
        
        /*******FUNCION PARA RESETEAR LOS VALORES DEL GASTO*******/
        public void CleanGastoAplicacionConsumo()
        {            
            // Resets the row fields and the error list. The user object, A_id_usuario, A_usuario,
            // the bracket id, the transaction number and the bracket fields keep their values, so
            // a later save or load still sees them.
            A_total = null;
            A_id = null;
            A_consumo = null;
            A_hectareas = null;
            A_hectareasTotalesm3 = null;
            A_concepto="";
            A_descripcion = "";
            A_idFactura=null;
            err.Clean();
        }

        /*********************************************************************/
        //Conversion de toda la clase a un objeto serializable en este caso aplicando herencia.
        /*********************************************************************/
        protected GastoAplicacionConsumo (SerializationInfo info, StreamingContext context)
        {
        }
        /// <summary>
        /// Each field is written under a fixed key name; nullable fields are stored boxed, so null
        /// entries stay null. err is added too, so its type must itself be serializable for
        /// serialization to succeed.
        /// </summary>
        public virtual void GetObjectData (SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Id", A_id);
            info.AddValue("Concepto", A_concepto);
            info.AddValue("Descripcion", A_descripcion);
            info.AddValue("Consumo", A_consumo);
            info.AddValue("Total", A_total);
            info.AddValue("Hectareas", A_hectareas);
            info.AddValue("HectareasTotalesm3", A_hectareasTotalesm3);
            info.AddValue("Usuario", A_usuario);
            info.AddValue("IdUsuario", A_id_usuario);
            info.AddValue("TramoConsumoDerrama", A_idTramoConsumoDerrama);
            info.AddValue("IdFactura", A_idFactura);
            info.AddValue("LimiteInf", A_tramo_limite_inferior);
            info.AddValue("LimiteSup", A_tramo_limite_superior);
            info.AddValue("Precio", A_tramo_precio);
            info.AddValue("TipoPrecio", A_tramo_tipo_precio);
            info.AddValue("Error", err);
        }
        /*********************************************************************/

        //Inserción de datos a partir de una consulta en general.
        #region COMPROVACION, FORMATO, CORRECION CONSUMO USO GASTOS **************************************
        /**************** COMPROVACION Y FORMATO*******************/

        #region Consumo Contadores Total

        public bool SaveConsumoContadorTotal(string concepto, string descripcion, double precio, string fechaInicio, string fechaFin, int idTramoConsumoDerrama, int? numTransaccion, string tipoUso, string lstIdUnidades)
        {
            // Both dates are parsed in Spanish format, with the day before the month, and a string
            // that does not parse throws FormatException.
            IFormatProvider culture = new CultureInfo("es-ES", true);
            DateTime dateInicio = DateTime.Parse(fechaInicio, culture, DateTimeStyles.NoCurrentDateDefault);
            DateTime dateFin = DateTime.Parse(fechaFin, culture, DateTimeStyles.NoCurrentDateDefault);
            string stPrecio = Utilidades.ConvertirFloatDB(precio);
            concepto = EscaparTexto(concepto);
            descripcion = EscaparTexto(descripcion);
            tipoUso = EscaparTexto(tipoUso);
            // The result columns follow the order of SetInsertCampos: the constant concepto,
            // descripcion and bracket id, then the water-paying user, the metered volume rounded
            // to whole m3, and the amount, equal to that volume / 1000 * price rounded to 2
            // decimals. For example, 12345.6 m3 becomes 12346, and at price 30 the amount is 12346
            // / 1000 * 30 = 370.38.
            string consulta = "SELECT '" + concepto + "','" + descripcion + "'," + idTramoConsumoDerrama + ", uso.id_usuario_agua, round(sum(consumo_uso_contador.volumen_consumo),0), round((round(sum(consumo_uso_contador.volumen_consumo),0)/1000*" + stPrecio + "),2)";
                    consulta += " FROM consumo_uso_contador, uso, rel_hidrante_parcela, punto_hidrante, secundario_toma,secundario_linea, linea_hidraulica";
                    consulta += " WHERE consumo_uso_contador.id_uso = uso.id AND ";
                    consulta += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND ";
                    consulta += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND ";
                    consulta += " punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND ";
                    consulta += " secundario_linea.id = secundario_toma.id_secundario_linea AND ";
                    consulta += " linea_hidraulica.id = secundario_linea.id_linea_hidraulica AND ";
                    // A reading counts when its fecha_fin is after the start date and no later
                    // than the end date, so a reading that ends exactly on the start date belongs
                    // to the previous period. ToShortDateString uses the current culture's short
                    // date format, which the database must accept.
                    consulta += " consumo_uso_contador.fecha_fin > '" + dateInicio.ToShortDateString() + "' AND consumo_uso_contador.fecha_fin <= '" + dateFin.ToShortDateString() + "'";

                    if(!tipoUso.Equals("Todos"))
                    {
                        consulta += " AND uso.tipo='" + tipoUso + "'";
                    }

                    // For example, "3;7" adds AND (linea_hidraulica.id_unidad_gestion =3 OR
                    // linea_hidraulica.id_unidad_gestion =7). An empty part, such as the one after
                    // a trailing semicolon, becomes =NULL and adds nothing to the OR. An empty
                    // list applies no unit filter at all.
                    if(lstIdUnidades.Length>0)
                    {
                        consulta += " AND (";
                        string concat = "";
                        string[] arrayUG=lstIdUnidades.Split(';');
                        foreach (string idUG in arrayUG)
                        {
                            consulta += concat + "linea_hidraulica.id_unidad_gestion =" + EscaparNumero(idUG);
                            concat = " OR ";
                        }
                        consulta += ")";
                    }


                    // One row per water-paying user; HAVING keeps users whose summed volume is
                    // zero or more.
                    consulta += " group by uso.id_usuario_agua";
                    consulta += " HAVING sum(consumo_uso_contador.volumen_consumo) >= 0";

            // numTransaccion must not be null: int.Parse of its empty string form throws
            // FormatException. The whole INSERT ... SELECT is queued in that transaction as one
            // statement.
            A_numTransaccion=numTransaccion;
            database.SetInsert("gasto_aplicacion_consumo");
            // This column list matches the six SELECT columns by position. id, hectareas and
            // id_factura are not written by this statement.
            database.SetInsertCampos("concepto, descripcion, id_tramo_consumo_derrama, id_usuario, consumo, total");
            database.SetInsertSelect(consulta);

            object prueba = database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
            // Only -1 counts as failure. The value is not stored as an id, since the statement can
            // insert many rows.
            int idInsert=int.Parse(prueba.ToString());
            if( idInsert== -1){
                err.AddListaErrores(database.GetError().GetLista());
                return false;
            }
            return true;
        }

        #endregion

        #region Consumo Contadores a partir de X m3

        /// <summary>
        /// Charges each user for the metered volume per hectare above limiteSuperior. The
        /// supconsumo CTE adds up, per user, agricultural and precario surface plus the equivalent
        /// hectares of livestock, industrial and urban uses. The consumo CTE sums meter volume per
        /// user and takes aguadisponible as agua_cupo_menos - agua_cupo_mas.
        /// </summary>
        public bool SaveConsumoContadorApartirDe(string concepto, string descripcion, double precio, string fechaInicio, string fechaFin, int idTramoConsumoDerrama, int? numTransaccion, string tipoUso, string lstIdUnidades, int limiteSuperior, string calculoConsumo, bool incTraspasos)
        {
            IFormatProvider culture = new CultureInfo("es-ES", true);
            DateTime dateInicio = DateTime.Parse(fechaInicio, culture, DateTimeStyles.NoCurrentDateDefault);
            DateTime dateFin = DateTime.Parse(fechaFin, culture, DateTimeStyles.NoCurrentDateDefault);
            string stPrecio = Utilidades.ConvertirFloatDB(precio);
            concepto = EscaparTexto(concepto);
            descripcion = EscaparTexto(descripcion);
            tipoUso = EscaparTexto(tipoUso);

            // codUsos and ledUnitats are built once and appended to every CTE, so surface and
            // volume come from the same set of uses.
            string codUsos = "";
            if(!tipoUso.Equals("Todos"))
            {
                codUsos += " AND uso.tipo='" + tipoUso + "'";
            }

            string ledUnitats = "";
            if(lstIdUnidades.Length>0)
            {
                ledUnitats += " AND (";
                string concat = "";
                string[] arrayUG=lstIdUnidades.Split(';');
                foreach (string idUG in arrayUG)
                {
                    ledUnitats += concat + "linea_hidraulica.id_unidad_gestion =" + EscaparNumero(idUG);
                    concat = " OR ";
                }
                ledUnitats += ")";
            }

            string consulta = "";
            string supconsum = "";
            string consum = "";

           // "pagadoragua" groups by the water-paying user. Any other value groups by the tenant
           // and adds a third CTE that splits the charge among payers.
           if(calculoConsumo.Equals("pagadoragua")){
                consulta = "WITH supconsumo as(";

                supconsum = " SELECT id_usuario_agua, COALESCE(sum(uso_agricola.superficie),0) + COALESCE(sum(uso_precario.superficie),0) +COALESCE(sum(uso_ganadero.hect_equiparadas),0) + COALESCE(sum(uso_industrial.hect_equiparadas),0) +";
                supconsum += " COALESCE(sum(uso_urbano.hect_equiparadas),0) as sup FROM uso LEFT JOIN uso_agricola on uso.id=uso_agricola.id_uso LEFT JOIN uso_precario on uso.id=uso_precario.id_uso";
                supconsum += " LEFT JOIN uso_ganadero on uso.id=uso_ganadero.id_uso LEFT JOIN uso_industrial on uso.id=uso_industrial.id_uso LEFT JOIN uso_urbano on uso.id=uso_urbano.id_uso";
                supconsum += " WHERE uso.id in( ";
                supconsum += " SELECT DISTINCT uso.id FROM uso, rel_hidrante_parcela, punto_hidrante, secundario_toma,secundario_linea, linea_hidraulica";
                supconsum += " WHERE uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND ";
                supconsum += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND ";
                supconsum += " punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND ";
                supconsum += " secundario_linea.id = secundario_toma.id_secundario_linea AND ";
                supconsum += " linea_hidraulica.id = secundario_linea.id_linea_hidraulica";
                supconsum += codUsos + ledUnitats;
                supconsum += " ) GROUP BY id_usuario_agua";

                consum = " SELECT distinct id_usuario_agua, (sum(consumo_uso_contador.volumen_consumo)) as consumo, (usuario.agua_cupo_menos - usuario.agua_cupo_mas) as aguadisponible ";
                consum += " FROM consumo_uso_contador, rel_hidrante_parcela, punto_hidrante, secundario_toma,secundario_linea, linea_hidraulica, uso, usuario";
                consum += " WHERE consumo_uso_contador.id_uso = uso.id AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND";
                consum += " punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_linea.id = secundario_toma.id_secundario_linea AND linea_hidraulica.id = secundario_linea.id_linea_hidraulica";
                consum += " AND uso.id_usuario_agua = usuario.id";
                consum += codUsos + ledUnitats;
                consum += " AND consumo_uso_contador.fecha_fin > '" + dateInicio.ToShortDateString() + "'  AND consumo_uso_contador.fecha_fin <= '" + dateFin.ToShortDateString() + "'";
                consum += " GROUP BY uso.id_usuario_agua,usuario.agua_cupo_menos, usuario.agua_cupo_mas";
                consum += " HAVING (sum(consumo_uso_contador.volumen_consumo)) > 0";

                consulta += supconsum;
                consulta += " ), consumo AS(";
                consulta += consum;
                consulta += ")";

                if(incTraspasos)
                {
                    consulta += " SELECT '" + concepto + "','" + descripcion + "'," + idTramoConsumoDerrama + ",";
                    // The excess per hectare, with transferred water added when incTraspasos is
                    // true, is round((consumo + aguadisponible) / sup - limit), and the amount is
                    // that rounded excess * sup / 1000 * price. Example: 8000 m3 used, 1000
                    // available, 2 ha, limit 4000, price 30 gives 9000 / 2 - 4000 = 500 m3/ha and
                    // 500 * 2 / 1000 * 30 = 30.00. The consumo column stores the 500 per hectare.
                    consulta += " consumo.id_usuario_agua, round((((consumo+aguadisponible)/sup)-" + limiteSuperior + "),0),";
                    consulta += " round((((round((((consumo+aguadisponible)/sup)-" + limiteSuperior + "),0)*sup)/1000)*" + stPrecio + "),2)";
                    consulta += " from supconsumo INNER JOIN consumo ON supconsumo.id_usuario_agua = consumo.id_usuario_agua";
                    // Only a positive rounded excess gives a row. Users with no metered volume
                    // never appear, because the HAVING in the consumo CTE needs a positive sum and
                    // the join is INNER.
                    consulta += " WHERE (round((((consumo+aguadisponible)/sup)-" + limiteSuperior + "),0)) > 0";
                }
                else
                {
                    consulta += " SELECT '" + concepto + "','" + descripcion + "'," + idTramoConsumoDerrama + ",";
                    // Without transfers the same formula uses consumption alone: in the example
                    // above, 8000 / 2 - 4000 = 0, so the WHERE drops that user.
                    consulta += " consumo.id_usuario_agua, round(((consumo/sup)-" + limiteSuperior + "),0),";
                    consulta += " round((((round(((consumo/sup)-" + limiteSuperior + "),0)*sup)/1000)*" + stPrecio + "),2)";
                    consulta += " from supconsumo INNER JOIN consumo ON supconsumo.id_usuario_agua = consumo.id_usuario_agua";
                    consulta += " WHERE (round(((consumo/sup)-" + limiteSuperior + "),0)) > 0";
                }

            }
            else
            {
                consulta = "WITH supconsumo as(";
                // In the tenant branch, surface and volume are grouped by id_usuario_arrendatario,
                // and aguadisponible comes from the tenant's own usuario row.
                supconsum = " SELECT id_usuario_arrendatario, COALESCE(sum(uso_agricola.superficie),0) + COALESCE(sum(uso_precario.superficie),0) +COALESCE(sum(uso_ganadero.hect_equiparadas),0) + COALESCE(sum(uso_industrial.hect_equiparadas),0) +";
                supconsum += " COALESCE(sum(uso_urbano.hect_equiparadas),0) as sup FROM uso LEFT JOIN uso_agricola on uso.id=uso_agricola.id_uso LEFT JOIN uso_precario on uso.id=uso_precario.id_uso";
                supconsum += " LEFT JOIN uso_ganadero on uso.id=uso_ganadero.id_uso LEFT JOIN uso_industrial on uso.id=uso_industrial.id_uso LEFT JOIN uso_urbano on uso.id=uso_urbano.id_uso";
                supconsum += " WHERE uso.id in(";
                supconsum += " SELECT DISTINCT uso.id FROM uso, rel_hidrante_parcela, punto_hidrante, secundario_toma,secundario_linea, linea_hidraulica";
                supconsum += " WHERE uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND ";
                supconsum += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND ";
                supconsum += " punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND ";
                supconsum += " secundario_linea.id = secundario_toma.id_secundario_linea AND ";
                supconsum += " linea_hidraulica.id = secundario_linea.id_linea_hidraulica";
                supconsum += codUsos + ledUnitats;
                supconsum += " ) GROUP BY id_usuario_arrendatario";

                consum = " SELECT distinct id_usuario_arrendatario, (sum(consumo_uso_contador.volumen_consumo)) as consumo, (usuario.agua_cupo_menos - usuario.agua_cupo_mas) as aguadisponible";
                consum += " FROM consumo_uso_contador, rel_hidrante_parcela, punto_hidrante, secundario_toma,secundario_linea, linea_hidraulica, uso, usuario";
                consum += " WHERE consumo_uso_contador.id_uso = uso.id AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND";
                consum += " punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_linea.id = secundario_toma.id_secundario_linea AND linea_hidraulica.id = secundario_linea.id_linea_hidraulica";
                consum += " AND uso.id_usuario_arrendatario = usuario.id";
                consum += codUsos + ledUnitats;
                consum += " AND consumo_uso_contador.fecha_fin > '" + dateInicio.ToShortDateString() + "'  AND consumo_uso_contador.fecha_fin <= '" + dateFin.ToShortDateString() + "'";
                consum += " GROUP BY uso.id_usuario_arrendatario,usuario.agua_cupo_menos, usuario.agua_cupo_mas";
                consum += " HAVING (sum(consumo_uso_contador.volumen_consumo)) > 0";

                consulta += supconsum;
                consulta += " ), consumo AS(";
                consulta += consum;
                consulta += "), suppagador AS(";

                // suppagador gives, for each pair of payer and tenant, the surface the payer holds
                // among that tenant's uses, so that one tenant's excess can be billed to each
                // payer for the payer's own share.
                var suppagador = " SELECT id_usuario_agua, id_usuario_arrendatario,  COALESCE(sum(uso_agricola.superficie),0) + COALESCE(sum(uso_precario.superficie),0) +COALESCE(sum(uso_ganadero.hect_equiparadas),0) + COALESCE(sum(uso_industrial.hect_equiparadas),0) +";
                suppagador += " COALESCE(sum(uso_urbano.hect_equiparadas),0) as suppag FROM uso LEFT JOIN uso_agricola on uso.id=uso_agricola.id_uso LEFT JOIN uso_precario on uso.id=uso_precario.id_uso";
                suppagador += " LEFT JOIN uso_ganadero on uso.id=uso_ganadero.id_uso LEFT JOIN uso_industrial on uso.id=uso_industrial.id_uso LEFT JOIN uso_urbano on uso.id=uso_urbano.id_uso";
                suppagador += " WHERE uso.id in(";
                suppagador += " SELECT DISTINCT uso.id FROM uso, rel_hidrante_parcela, punto_hidrante, secundario_toma,secundario_linea, linea_hidraulica";
                suppagador += " WHERE uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND ";
                suppagador += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND ";
                suppagador += " punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND ";
                suppagador += " secundario_linea.id = secundario_toma.id_secundario_linea AND ";
                suppagador += " linea_hidraulica.id = secundario_linea.id_linea_hidraulica";
                suppagador += codUsos + ledUnitats;
                suppagador += " ) GROUP BY id_usuario_agua, id_usuario_arrendatario";

                consulta += suppagador;
                consulta += ")";

                if(incTraspasos)
                {
                    consulta += " SELECT '" + concepto + "','" + descripcion + "'," + idTramoConsumoDerrama + ",";
                    // The excess per hectare is worked out on the tenant's whole surface sup, but
                    // the amount uses the payer's share suppag, and the row goes to the payer.
                    // Example: a tenant with 4 ha and an excess of 500 m3/ha, and a payer holding
                    // 1 ha of it: at price 30 that payer is charged 500 * 1 / 1000 * 30 = 15.00.
                    consulta += " suppagador.id_usuario_agua, round((((consumo+aguadisponible)/sup)-" + limiteSuperior + "),0),";
                    consulta += " round((((round((((consumo+aguadisponible)/sup)-" + limiteSuperior + "),0)*suppag)/1000)*" + stPrecio + "),2)";
                    consulta += " from supconsumo INNER JOIN consumo ON supconsumo.id_usuario_arrendatario = consumo.id_usuario_arrendatario";
                    consulta += " INNER JOIN suppagador ON supconsumo.id_usuario_arrendatario = suppagador.id_usuario_arrendatario";
                    // A row needs both a tenant surface above zero and a positive rounded excess.
                    consulta += " WHERE sup > 0 AND (round((((consumo+aguadisponible)/sup)-" + limiteSuperior + "),0)) > 0";
                }
                else
                {
                    consulta += " SELECT '" + concepto + "','" + descripcion + "'," + idTramoConsumoDerrama + ",";
                    consulta += " suppagador.id_usuario_agua, round(((consumo/sup)-" + limiteSuperior + "),0),";
                    consulta += " round((((round(((consumo/sup)-" + limiteSuperior + "),0)*suppag)/1000)*" + stPrecio + "),2)";
                    consulta += " from supconsumo INNER JOIN consumo ON supconsumo.id_usuario_arrendatario = consumo.id_usuario_arrendatario";
                    consulta += " INNER JOIN suppagador ON supconsumo.id_usuario_arrendatario = suppagador.id_usuario_arrendatario";
                    consulta += " WHERE sup > 0 AND (round(((consumo/sup)-" + limiteSuperior + "),0)) > 0";
                }
            }

            A_numTransaccion=numTransaccion;
            database.SetInsert("gasto_aplicacion_consumo");
            database.SetInsertCampos("concepto, descripcion, id_tramo_consumo_derrama, id_usuario, consumo, total");
            database.SetInsertSelect(consulta);

            // As in the other transactional writers, a null numTransaccion throws FormatException
            // here, and a -1 from the database layer is copied into err.
            object prueba = database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
            int idInsert=int.Parse(prueba.ToString());
            if( idInsert== -1){
                err.AddListaErrores(database.GetError().GetLista());
                return false;
            }
            return true;
        }

        #endregion

        #region Consumo Concesiones Total

        /// <summary>
        /// Charges concession volume instead of meter readings: one row per water-paying user, with
        /// the summed rel_concesion_uso.consumo_total and an amount of volume / 1000 * price,
        /// neither rounded. For example, 2500 m3 at price 30 gives 75.
        /// </summary>
        public bool SaveConsumoConcesionesTotal(string concepto, string descripcion, double precio, string fechaInicio, string fechaFin, int idTramoConsumoDerrama, int? numTransaccion, string tipoUso, string lstIdUnidades)
        {
            IFormatProvider culture = new CultureInfo("es-ES", true);
            DateTime dateInicio = DateTime.Parse(fechaInicio, culture, DateTimeStyles.NoCurrentDateDefault);
            DateTime dateFin = DateTime.Parse(fechaFin, culture, DateTimeStyles.NoCurrentDateDefault);
            string stPrecio = Utilidades.ConvertirFloatDB(precio);
            concepto = EscaparTexto(concepto);
            descripcion = EscaparTexto(descripcion);
            tipoUso = EscaparTexto(tipoUso);
            string consulta = "SELECT '" + concepto + "','" + descripcion + "'," + idTramoConsumoDerrama + ", uso.id_usuario_agua, sum(rel_concesion_uso.consumo_total), (sum(rel_concesion_uso.consumo_total)/1000*" + stPrecio + ")";
                    consulta += " FROM concesion, rel_concesion_uso, uso, rel_hidrante_parcela, punto_hidrante, secundario_toma,secundario_linea, linea_hidraulica";
                    consulta += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND ";
                    consulta += " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND ";
                    consulta += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND ";
                    consulta += " punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND ";
                    consulta += " secundario_linea.id = secundario_toma.id_secundario_linea AND ";
                    consulta += " linea_hidraulica.id = secundario_linea.id_linea_hidraulica AND ";
                    // The concession's period must overlap the requested period. PostgreSQL
                    // OVERLAPS treats each period as including its start and excluding its end, so
                    // a concession that ends exactly on the start date does not count.
                    consulta += " (concesion.fecha_inicio_uso, concesion.fecha_fin_uso) OVERLAPS"; //OVERLAPS POSTGRES
                    consulta += " ('" + dateInicio.ToShortDateString() + "'::date,'" + dateFin.ToShortDateString() + "'::date)";

                    if(!tipoUso.Equals("Todos"))
                    {
                        consulta += " AND uso.tipo='" + tipoUso + "'";
                    }

                    if(lstIdUnidades.Length>0)
                    {
                        consulta += " AND (";
                        string concat = "";
                        string[] arrayUG=lstIdUnidades.Split(';');
                        foreach (string idUG in arrayUG)
                        {
                            consulta += concat + "linea_hidraulica.id_unidad_gestion =" + EscaparNumero(idUG);
                            concat = " OR ";
                        }
                        consulta += ")";
                    }

                    consulta += " group by uso.id_usuario_agua";
                    consulta += " HAVING sum(rel_concesion_uso.consumo_total) >= 0";

            A_numTransaccion=numTransaccion;
            database.SetInsert("gasto_aplicacion_consumo");
            database.SetInsertCampos("concepto, descripcion, id_tramo_consumo_derrama, id_usuario, consumo, total");
            database.SetInsertSelect(consulta);

            object prueba = database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
            int idInsert=int.Parse(prueba.ToString());
            if( idInsert== -1){
                err.AddListaErrores(database.GetError().GetLista());
                return false;
            }
            return true;
        }

        #endregion

        #region ConsumoConcesionesAPartirDe

        /// <summary>
        /// Threshold charge on concession volume, where cobro chooses between charging users above
        /// limiteSuperior and crediting users below it. calculoConsumo picks the grouping column,
        /// and each row goes straight to that user with no split among payers. The SELECT adds sup
        /// as a seventh column, which fills hectareas.
        /// </summary>
        public bool SaveConsumoConcesionesAPartirDe(string concepto, string descripcion, double precio, string fechaInicio, string fechaFin, int idTramoConsumoDerrama, int? numTransaccion, string tipoUso, string lstIdUnidades, int limiteSuperior, string calculoConsumo, bool incTraspasos, bool cobro)
        {
            IFormatProvider culture = new CultureInfo("es-ES", true);
            DateTime dateInicio = DateTime.Parse(fechaInicio, culture, DateTimeStyles.NoCurrentDateDefault);
            DateTime dateFin = DateTime.Parse(fechaFin, culture, DateTimeStyles.NoCurrentDateDefault);
            string stPrecio = Utilidades.ConvertirFloatDB(precio);
            concepto = EscaparTexto(concepto);
            descripcion = EscaparTexto(descripcion);
            tipoUso = EscaparTexto(tipoUso);

            string codUsos = "";
            if(!tipoUso.Equals("Todos"))
            {
                codUsos += " AND uso.tipo='" + tipoUso + "'";
            }

            string ledUnitats = "";
            if(lstIdUnidades.Length>0)
            {
                ledUnitats += " AND (";
                string concat = "";
                string[] arrayUG=lstIdUnidades.Split(';');
                foreach (string idUG in arrayUG)
                {
                    ledUnitats += concat + "linea_hidraulica.id_unidad_gestion =" + EscaparNumero(idUG);
                    concat = " OR ";
                }
                ledUnitats += ")";
            }


            string consulta = "";
            // The initial value is the same as the pagadoragua case, so any other calculoConsumo
            // value means tenant.
            string calculConsumo="id_usuario_agua";
            if(calculoConsumo.Equals("pagadoragua"))
                calculConsumo = "id_usuario_agua";
            else
                calculConsumo = "id_usuario_arrendatario";

            string supconsum = "";
            string consum = "";

           // When cobro is true, rows are made for users above the threshold, with positive
           // amounts. When it is false, rows are made for users with surface, below the
           // threshold or with no concession volume, and their quantities and amounts come out
           // negative.
           if(cobro){
                consulta = "WITH supconsumo as(";

                supconsum = " SELECT " + calculConsumo + ", COALESCE(sum(uso_agricola.superficie),0) + COALESCE(sum(uso_precario.superficie),0) +COALESCE(sum(uso_ganadero.hect_equiparadas),0) + COALESCE(sum(uso_industrial.hect_equiparadas),0) +";
                supconsum += " COALESCE(sum(uso_urbano.hect_equiparadas),0) as sup FROM uso LEFT JOIN uso_agricola on uso.id=uso_agricola.id_uso LEFT JOIN uso_precario on uso.id=uso_precario.id_uso";
                supconsum += " LEFT JOIN uso_ganadero on uso.id=uso_ganadero.id_uso LEFT JOIN uso_industrial on uso.id=uso_industrial.id_uso LEFT JOIN uso_urbano on uso.id=uso_urbano.id_uso";
                supconsum += " WHERE uso.id in(";
                // The join with uso_activo means only uses listed there count towards surface, in
                // both the cobro and the non-cobro branch.
                supconsum += " SELECT DISTINCT uso.id FROM uso, rel_hidrante_parcela, punto_hidrante, secundario_toma,secundario_linea, linea_hidraulica, uso_activo";
                supconsum += " WHERE uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND ";
                supconsum += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND ";
                supconsum += " punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND ";
                supconsum += " secundario_linea.id = secundario_toma.id_secundario_linea AND ";
                supconsum += " linea_hidraulica.id = secundario_linea.id_linea_hidraulica AND uso.id = uso_activo.id_uso";
                supconsum += codUsos + ledUnitats;
                supconsum += " ) GROUP BY " + calculConsumo;

                consum = " SELECT distinct " + calculConsumo + ", (sum(rel_concesion_uso.consumo_total)) as consumo, (usuario.agua_cupo_menos - usuario.agua_cupo_mas) as aguadisponible";
                consum += " FROM concesion, rel_concesion_uso, rel_hidrante_parcela, punto_hidrante, secundario_toma,secundario_linea, linea_hidraulica, uso, usuario";
                consum += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND";
                consum += " punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_linea.id = secundario_toma.id_secundario_linea AND linea_hidraulica.id = secundario_linea.id_linea_hidraulica";
                consum += " AND uso." + calculConsumo + " = usuario.id";
                consum += codUsos + ledUnitats;
                // A concession counts when its fecha_inicio_uso falls between the start and end
                // dates, both included, unlike SaveConsumoConcesionesTotal, which uses OVERLAPS.
                consum += " AND fecha_inicio_uso >='" + dateInicio.ToShortDateString() + " ' AND fecha_inicio_uso <= '" + dateFin.ToShortDateString() + "'";
                consum += " GROUP BY uso." + calculConsumo + ", usuario.agua_cupo_menos, usuario.agua_cupo_mas";
                consum += " HAVING (sum(rel_concesion_uso.consumo_total)) > 0";

                consulta += supconsum;
                consulta += " ), consumo AS(";
                consulta += consum;
                consulta += ")";

                if(incTraspasos)
                {
                    // Same formula as the meter threshold: round((consumo + aguadisponible) / sup
                    // - limit) m3/ha, and an amount of that times sup / 1000 * price.
                    consulta += " SELECT '" + concepto + "','" + descripcion + "'," + idTramoConsumoDerrama + ", consumo." + calculConsumo + ",";
                    consulta += " round((((consumo+aguadisponible)/sup)-" + limiteSuperior + "),0),";
                    consulta += " round((((round((((consumo+aguadisponible)/sup)-" + limiteSuperior + "),0)*sup)/1000)*" + stPrecio + "),2), sup";
                    consulta += " from supconsumo INNER JOIN consumo ON supconsumo." + calculConsumo + " = consumo." + calculConsumo;
                    consulta += " WHERE sup > 0 AND (round((((consumo+aguadisponible)/sup)-" + limiteSuperior + "),0)) > 0";
                }
                else
                {
                    consulta += " SELECT '" + concepto + "','" + descripcion + "'," + idTramoConsumoDerrama + ", consumo." + calculConsumo + ",";
                    consulta += " round(((consumo/sup)-" + limiteSuperior + "),0),";
                    consulta += " round((((round(((consumo/sup)-" + limiteSuperior + "),0)*sup)/1000)*" + stPrecio + "),2), sup";
                    consulta += " from supconsumo INNER JOIN consumo ON supconsumo." + calculConsumo + " = consumo." + calculConsumo;
                    consulta += " WHERE sup > 0 AND (round(((consumo/sup)-" + limiteSuperior + "),0)) > 0";
                }
            }
            else
            {
                consulta = "WITH supconsumo as(";
                supconsum = " SELECT " + calculConsumo + ", COALESCE(sum(uso_agricola.superficie),0) + COALESCE(sum(uso_precario.superficie),0) +COALESCE(sum(uso_ganadero.hect_equiparadas),0) + COALESCE(sum(uso_industrial.hect_equiparadas),0) +";
                // In this branch aguadisponible is taken from agua_cupo_menos alone, of the user
                // the rows are grouped by (calculConsumo), through which usuario is joined.
                supconsum += " COALESCE(sum(uso_urbano.hect_equiparadas),0) as sup, usuario.agua_cupo_menos as aguadisponible FROM uso LEFT JOIN uso_agricola on uso.id=uso_agricola.id_uso LEFT JOIN uso_precario on uso.id=uso_precario.id_uso";
                supconsum += " LEFT JOIN uso_ganadero on uso.id=uso_ganadero.id_uso LEFT JOIN uso_industrial on uso.id=uso_industrial.id_uso LEFT JOIN uso_urbano on uso.id=uso_urbano.id_uso";
                supconsum += " INNER JOIN usuario ON uso." + calculConsumo + " = usuario.id";
                supconsum += " WHERE uso.id in(";
                supconsum += " SELECT DISTINCT uso.id FROM uso, rel_hidrante_parcela, punto_hidrante, secundario_toma,secundario_linea, linea_hidraulica, uso_activo";
                supconsum += " WHERE uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND ";
                supconsum += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND ";
                supconsum += " punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND ";
                supconsum += " secundario_linea.id = secundario_toma.id_secundario_linea AND ";
                supconsum += " linea_hidraulica.id = secundario_linea.id_linea_hidraulica AND uso.id = uso_activo.id_uso";
                supconsum += codUsos + ledUnitats;
                // agua_cupo_menos is in the GROUP BY so it can be selected next to the sums. The
                // join is on usuario.id, so each group has a single value of it and a user is not
                // split into several rows.
                supconsum += " ) GROUP BY " + calculConsumo + ", usuario.agua_cupo_menos";

                consum = " SELECT distinct " + calculConsumo + ", (sum(rel_concesion_uso.consumo_total)) as consumo";
                consum += " FROM concesion, rel_concesion_uso, rel_hidrante_parcela, punto_hidrante, secundario_toma,secundario_linea, linea_hidraulica, uso, usuario";
                consum += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND";
                consum += " punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_linea.id = secundario_toma.id_secundario_linea AND linea_hidraulica.id = secundario_linea.id_linea_hidraulica";
                consum += " AND uso." + calculConsumo + " = usuario.id";
                consum += codUsos + ledUnitats;
                consum += " AND fecha_inicio_uso >='" + dateInicio.ToShortDateString() + " ' AND fecha_inicio_uso <= '" + dateFin.ToShortDateString() + "'";
                consum += " GROUP BY uso." + calculConsumo + ", usuario.agua_cupo_menos, usuario.agua_cupo_mas";
                consum += " HAVING (sum(rel_concesion_uso.consumo_total)) > 0";

                consulta += supconsum;
                consulta += " ), consumo AS(";
                consulta += consum;
                consulta += ")";

                if(incTraspasos)
                {
                    consulta += " SELECT '" + concepto + "','" + descripcion + "'," + idTramoConsumoDerrama + ", supconsumo." + calculConsumo + ",";
                    // When a user with surface has no concession volume, consumo is null and so is
                    // the round, so the quantity falls back to -limit and the amount to
                    // round((-limit + aguadisponible / sup) * sup / 1000 * price, 2). Example: 2
                    // ha, 1000 available, limit 4000, price 30 gives (-4000 + 500) * 2 / 1000 * 30
                    // = -210.00.
                    consulta += " coalesce(round((((consumo+aguadisponible)/sup)-" + limiteSuperior + "),0),-" + limiteSuperior +"),";
                    consulta += " coalesce(round((((round((((consumo+aguadisponible)/sup)-" + limiteSuperior + "),0)*sup)/1000)*" + stPrecio + "),2),round(((-" + limiteSuperior +"+ (aguadisponible/sup))*sup/1000)*" + stPrecio + ",2)), sup";
                    // The LEFT JOIN keeps users that have surface but no concession volume, so
                    // they still get a credit row.
                    consulta += " from supconsumo LEFT JOIN consumo ON supconsumo." + calculConsumo + " = consumo." + calculConsumo;
                    // Only users with surface get a row: below the threshold, or with no
                    // consumption (the fallback above divides by sup).
                    consulta += " WHERE sup > 0 AND ((round((((consumo+aguadisponible)/sup)-" + limiteSuperior + "),0)) < 0 or consumo is null)";
                }
                else
                {
                    // Without transfers, a user with 6000 m3 on 2 ha gets 3000 - 4000 = -1000
                    // m3/ha and -1000 * 2 / 1000 * 30 = -60.00. With no volume the fallback gives
                    // -4000 and -4000 * 2 / 1000 * 30 = -240.00.
                    consulta += " SELECT '" + concepto + "','" + descripcion + "'," + idTramoConsumoDerrama + ", supconsumo." + calculConsumo + ",";
                    consulta += " coalesce(round(((consumo/sup)-" + limiteSuperior + "),0),-" + limiteSuperior +"),";
                    consulta += " coalesce(round((((round(((consumo/sup)-" + limiteSuperior + "),0)*sup)/1000)*" + stPrecio + "),2),round((-" + limiteSuperior +"*sup/1000)*" + stPrecio + ",2)), sup";
                    consulta += " from supconsumo LEFT JOIN consumo ON supconsumo." + calculConsumo + " = consumo." + calculConsumo;
                    // The test is < 0, so a user whose rounded excess is exactly zero gets a row
                    // in neither the cobro pass (which needs > 0) nor this one.
                    consulta += " WHERE sup > 0 AND ((round(((consumo/sup)-" + limiteSuperior + "),0)) < 0 or consumo is null)";
                }
            }

            A_numTransaccion=numTransaccion;
            database.SetInsert("gasto_aplicacion_consumo");
            // Seven columns: the sup selected last fills hectareas.
            database.SetInsertCampos("concepto, descripcion, id_tramo_consumo_derrama, id_usuario, consumo, total, hectareas");
            database.SetInsertSelect(consulta);

            object prueba = database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
            int idInsert=int.Parse(prueba.ToString());
            if( idInsert== -1){
                err.AddListaErrores(database.GetError().GetLista());
                return false;
            }
            return true;
        }

        #endregion

        #region Consumo Contadores por Tramo

        /**
         * Método que añade un gasto de aplicación de consumo al cálculo de sus derramas derivados de los usos que su derrama se calcula por tramos de consumo en contadores
         */
        public bool SaveConsumoContadoresTramo(string concepto, string descripcion, double precio, string tipoPrecio, int idTramoConsumoDerrama, DateTime fechaInicio, DateTime fechaFin, int limiteInferior, int limiteSuperior, string tipoUso, string lstIdUnidades, string calculoConsumo, bool incTraspasos)
        {
            // Unlike the earlier writers, this method and SaveConsumoConcesionesTramo take
            // DateTime values directly and run their insert at once through EjecutaInsert instead
            // of in a transaction. They do not touch A_numTransaccion.
            string stPrecio = Utilidades.ConvertirFloatDB(precio);
            concepto = EscaparTexto(concepto);
            descripcion = EscaparTexto(descripcion);
            tipoUso = EscaparTexto(tipoUso);


            string codUsos = "";
            if(!tipoUso.Equals("Todos"))
            {
                codUsos += " AND uso.tipo='" + tipoUso + "'";
            }

            string ledUnitats = "";
            if(lstIdUnidades.Length>0)
            {
                ledUnitats += " AND (";
                string concat = "";
                string[] arrayUG=lstIdUnidades.Split(';');
                foreach (string idUG in arrayUG)
                {
                    ledUnitats += concat + "linea_hidraulica.id_unidad_gestion =" + EscaparNumero(idUG);
                    concat = " OR ";
                }
                ledUnitats += ")";
            }

            string consulta = "";
            string supconsum = "";
            string consum = "";
            string suppagador = "";

            // The bracket query is built when tipoPrecio is "euros/1000m3".
            if(tipoPrecio.Equals("euros/1000m3"))
            {
                    if(calculoConsumo.Equals("pagadoragua"))
                    {
                    consulta = "WITH supconsumo as(";

                    supconsum = " SELECT id_usuario_agua, COALESCE(sum(uso_agricola.superficie),0) + COALESCE(sum(uso_precario.superficie),0) +COALESCE(sum(uso_ganadero.hect_equiparadas),0) + COALESCE(sum(uso_industrial.hect_equiparadas),0) +";
                    supconsum += " COALESCE(sum(uso_urbano.hect_equiparadas),0) as supreal,";
                    // sup is the real surface, but with 1 in place of 0, so a user with metered
                    // volume and no surface can still be divided by; supreal keeps the real value
                    // and is what goes into hectareas. For example, a user with 0 ha and 3000 m3
                    // is treated as using 3000 m3 per hectare.
                    supconsum += " CASE WHEN COALESCE(sum(uso_agricola.superficie),0) + COALESCE(sum(uso_precario.superficie),0) +COALESCE(sum(uso_ganadero.hect_equiparadas),0) + COALESCE(sum(uso_industrial.hect_equiparadas),0) +";
                    supconsum += " COALESCE(sum(uso_urbano.hect_equiparadas),0) = 0 THEN 1 ";
                    supconsum += " ELSE COALESCE(sum(uso_agricola.superficie),0) + COALESCE(sum(uso_precario.superficie),0) +COALESCE(sum(uso_ganadero.hect_equiparadas),0) + COALESCE(sum(uso_industrial.hect_equiparadas),0) +";
                    supconsum += " COALESCE(sum(uso_urbano.hect_equiparadas),0) END as sup";
                    supconsum += " FROM uso LEFT JOIN uso_agricola on uso.id=uso_agricola.id_uso LEFT JOIN uso_precario on uso.id=uso_precario.id_uso";
                    supconsum += " LEFT JOIN uso_ganadero on uso.id=uso_ganadero.id_uso LEFT JOIN uso_industrial on uso.id=uso_industrial.id_uso LEFT JOIN uso_urbano on uso.id=uso_urbano.id_uso";
                    supconsum += " WHERE uso.id in( ";
                    supconsum += " SELECT DISTINCT uso.id FROM uso, rel_hidrante_parcela, punto_hidrante, secundario_toma,secundario_linea, linea_hidraulica";
                    supconsum += " WHERE uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND ";
                    supconsum += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND ";
                    supconsum += " punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND ";
                    supconsum += " secundario_linea.id = secundario_toma.id_secundario_linea AND ";
                    supconsum += " linea_hidraulica.id = secundario_linea.id_linea_hidraulica";
                    supconsum += codUsos + ledUnitats;
                    supconsum += " ) GROUP BY id_usuario_agua";

                    consum = " SELECT distinct id_usuario_agua, (sum(consumo_uso_contador.volumen_consumo)) as consumo, (usuario.agua_cupo_menos - usuario.agua_cupo_mas) as aguadisponible";
                    consum += " FROM consumo_uso_contador, rel_hidrante_parcela, punto_hidrante, secundario_toma,secundario_linea, linea_hidraulica, uso, usuario";
                    consum += " WHERE consumo_uso_contador.id_uso = uso.id AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND";
                    consum += " punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_linea.id = secundario_toma.id_secundario_linea AND linea_hidraulica.id = secundario_linea.id_linea_hidraulica";
                    consum += " AND uso.id_usuario_agua = usuario.id";
                    consum += codUsos + ledUnitats;
                    consum += " AND consumo_uso_contador.fecha_fin > '" + fechaInicio.ToShortDateString() + "'  AND consumo_uso_contador.fecha_fin <= '" + fechaFin.ToShortDateString() + "'";
                    consum += " GROUP BY uso.id_usuario_agua,usuario.agua_cupo_menos, usuario.agua_cupo_mas";
                    consum += " HAVING (sum(consumo_uso_contador.volumen_consumo)) > 0";

                    consulta += supconsum;
                    consulta += " ), consumo AS(";
                    consulta += consum;
                    consulta += ")";

                    //Metodo que ajusta los tramos de los usos con el resto de consumidores todo eso en funcion de las hectareas
                    if(incTraspasos)
                    {
                        consulta += " SELECT '" + concepto + "','" + descripcion + "'," + idTramoConsumoDerrama + ",";
                        consulta += " consumo.id_usuario_agua,";
                        // If per-hectare use reaches the upper limit, the whole bracket width
                        // (upper minus lower limit) times the surface is charged. For
                        // example, with limits 1000 and 4000 (width 3000), 8000 m3 on 2 ha is 4000
                        // m3/ha, so 3000 * 2 = 6000 m3 is charged.
                        consulta += " CASE WHEN round((((consumo+aguadisponible)/sup)-(" + limiteSuperior + ")),0)>= 0 THEN (" + limiteSuperior + "-" + limiteInferior + ")*sup";
                        // Below the upper limit the charge is the part above the lower limit:
                        // (per-hectare use - lower limit) * surface. With limits 1000 and 4000,
                        // 5000 m3 on 2 ha is 2500 m3/ha, giving (2500 - 1000) * 2 = 3000 m3.
                        consulta +=" ELSE round(((((consumo+aguadisponible)/sup)-" + limiteInferior + ")*sup),0) END,";
                        consulta += " CASE WHEN round((((consumo+aguadisponible)/sup)-(" + limiteSuperior + ")),0)>= 0 THEN";
                        // The amount takes the rounded per-hectare quantity, multiplies it by the
                        // surface, divides by 1000 and applies the price. At price 30 the full
                        // bracket on 2 ha gives 3000 * 2 / 1000 * 30 = 180.00, and the partial
                        // example gives 1500 * 2 / 1000 * 30 = 90.00.
                        consulta += "  round((((round((" + limiteSuperior + "-" + limiteInferior + "),0)*sup)/1000)*" + stPrecio + "),2)";
                        consulta += " ELSE round((((round(((consumo+aguadisponible)/sup)-(" + limiteInferior + "),0)*sup)/1000)*" + stPrecio + "),2) END,";
                        consulta += " supreal ";
                        consulta += " from supconsumo INNER JOIN consumo ON supconsumo.id_usuario_agua = consumo.id_usuario_agua";
                        // Users whose rounded use per hectare is below the lower limit get no row.
                        // A user rounded exactly to the lower limit gets a row with a quantity
                        // near zero.
                        consulta += " WHERE (round(((consumo+aguadisponible)/sup),0)) >= " + limiteInferior;
                    }
                    else
                    {
                        consulta += " SELECT '" + concepto + "','" + descripcion + "'," + idTramoConsumoDerrama + ",";
                        consulta += " consumo.id_usuario_agua,";
                        // The same bracket without adding aguadisponible to the consumption.
                        consulta += " CASE WHEN round(((consumo/sup)-(" + limiteSuperior + ")),0)>= 0 THEN (" + limiteSuperior + "-" + limiteInferior + ")*sup";
                        consulta +=" ELSE round((((consumo/sup)-" + limiteInferior + ")*sup),0) END,";
                        consulta += " CASE WHEN round(((consumo/sup)-(" + limiteSuperior + ")),0)>= 0 THEN";
                        consulta += "  round((((round((" + limiteSuperior + "-" + limiteInferior + "),0)*sup)/1000)*" + stPrecio + "),2)";
                        consulta += " ELSE round((((round((consumo/sup)-(" + limiteInferior + "),0)*sup)/1000)*" + stPrecio + "),2) END,";
                        consulta += " supreal ";
                        consulta += " from supconsumo INNER JOIN consumo ON supconsumo.id_usuario_agua = consumo.id_usuario_agua";
                        consulta += " WHERE (round((consumo/sup),0)) >= " + limiteInferior;
                    }
                    }
                    else
                    {

                    // The tenant branch follows the payer branch, with suppag (1 in place of 0)
                    // and suppagreal taken from the payer's share of the tenant's uses.
                    consulta = "WITH supconsumo as(";
                    supconsum = " SELECT id_usuario_arrendatario, COALESCE(sum(uso_agricola.superficie),0) + COALESCE(sum(uso_precario.superficie),0) +COALESCE(sum(uso_ganadero.hect_equiparadas),0) + COALESCE(sum(uso_industrial.hect_equiparadas),0) +";
                    supconsum += " COALESCE(sum(uso_urbano.hect_equiparadas),0) as supreal,";
                    supconsum += " CASE WHEN COALESCE(sum(uso_agricola.superficie),0) + COALESCE(sum(uso_precario.superficie),0) +COALESCE(sum(uso_ganadero.hect_equiparadas),0) + COALESCE(sum(uso_industrial.hect_equiparadas),0) +";
                    supconsum += " COALESCE(sum(uso_urbano.hect_equiparadas),0) = 0 THEN 1 ";
                    supconsum += " ELSE COALESCE(sum(uso_agricola.superficie),0) + COALESCE(sum(uso_precario.superficie),0) +COALESCE(sum(uso_ganadero.hect_equiparadas),0) + COALESCE(sum(uso_industrial.hect_equiparadas),0) +";
                    supconsum += " COALESCE(sum(uso_urbano.hect_equiparadas),0) END as sup";
                    supconsum += " FROM uso LEFT JOIN uso_agricola on uso.id=uso_agricola.id_uso LEFT JOIN uso_precario on uso.id=uso_precario.id_uso";
                    supconsum += " LEFT JOIN uso_ganadero on uso.id=uso_ganadero.id_uso LEFT JOIN uso_industrial on uso.id=uso_industrial.id_uso LEFT JOIN uso_urbano on uso.id=uso_urbano.id_uso";
                    supconsum += " WHERE uso.id in( ";
                    supconsum += " SELECT DISTINCT uso.id FROM uso, rel_hidrante_parcela, punto_hidrante, secundario_toma,secundario_linea, linea_hidraulica";
                    supconsum += " WHERE uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND ";
                    supconsum += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND ";
                    supconsum += " punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND ";
                    supconsum += " secundario_linea.id = secundario_toma.id_secundario_linea AND ";
                    supconsum += " linea_hidraulica.id = secundario_linea.id_linea_hidraulica";
                    supconsum += codUsos + ledUnitats;
                    supconsum += " ) GROUP BY id_usuario_arrendatario";

                    consum = " SELECT distinct id_usuario_arrendatario, (sum(consumo_uso_contador.volumen_consumo)) as consumo, (usuario.agua_cupo_menos - usuario.agua_cupo_mas) as aguadisponible";
                    consum += " FROM consumo_uso_contador, rel_hidrante_parcela, punto_hidrante, secundario_toma,secundario_linea, linea_hidraulica, uso, usuario";
                    consum += " WHERE consumo_uso_contador.id_uso = uso.id AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND";
                    consum += " punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_linea.id = secundario_toma.id_secundario_linea AND linea_hidraulica.id = secundario_linea.id_linea_hidraulica";
                    consum += " AND uso.id_usuario_arrendatario = usuario.id";
                    consum += codUsos + ledUnitats;
                    consum += " AND consumo_uso_contador.fecha_fin > '" + fechaInicio.ToShortDateString() + "'  AND consumo_uso_contador.fecha_fin <= '" + fechaFin.ToShortDateString() + "'";
                    consum += " GROUP BY uso.id_usuario_arrendatario,usuario.agua_cupo_menos, usuario.agua_cupo_mas";
                    consum += " HAVING (sum(consumo_uso_contador.volumen_consumo)) > 0";

                    consulta += supconsum;
                    consulta += " ), consumo AS(";
                    consulta += consum;
                    consulta += "), suppagador AS(";

                    suppagador = " SELECT id_usuario_agua, id_usuario_arrendatario,  COALESCE(sum(uso_agricola.superficie),0) + COALESCE(sum(uso_precario.superficie),0) +COALESCE(sum(uso_ganadero.hect_equiparadas),0) + COALESCE(sum(uso_industrial.hect_equiparadas),0) +";
                    suppagador += " COALESCE(sum(uso_urbano.hect_equiparadas),0) as suppagreal, ";
                    suppagador += " CASE WHEN COALESCE(sum(uso_agricola.superficie),0) + COALESCE(sum(uso_precario.superficie),0) +COALESCE(sum(uso_ganadero.hect_equiparadas),0) + COALESCE(sum(uso_industrial.hect_equiparadas),0) +";
                    suppagador += " COALESCE(sum(uso_urbano.hect_equiparadas),0) = 0 THEN 1 ";
                    suppagador += " ELSE COALESCE(sum(uso_agricola.superficie),0) + COALESCE(sum(uso_precario.superficie),0) +COALESCE(sum(uso_ganadero.hect_equiparadas),0) + COALESCE(sum(uso_industrial.hect_equiparadas),0) +";
                    suppagador += " COALESCE(sum(uso_urbano.hect_equiparadas),0) END as suppag";
                    suppagador += " FROM uso LEFT JOIN uso_agricola on uso.id=uso_agricola.id_uso LEFT JOIN uso_precario on uso.id=uso_precario.id_uso";
                    suppagador += " LEFT JOIN uso_ganadero on uso.id=uso_ganadero.id_uso LEFT JOIN uso_industrial on uso.id=uso_industrial.id_uso LEFT JOIN uso_urbano on uso.id=uso_urbano.id_uso";
                    suppagador += " WHERE uso.id in(";
                    suppagador += " SELECT DISTINCT uso.id FROM uso, rel_hidrante_parcela, punto_hidrante, secundario_toma,secundario_linea, linea_hidraulica";
                    suppagador += " WHERE uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND ";
                    suppagador += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND ";
                    suppagador += " punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND ";
                    suppagador += " secundario_linea.id = secundario_toma.id_secundario_linea AND ";
                    suppagador += " linea_hidraulica.id = secundario_linea.id_linea_hidraulica";
                    suppagador += codUsos + ledUnitats;
                    suppagador += " ) GROUP BY id_usuario_agua, id_usuario_arrendatario";

                    consulta += suppagador;
                    consulta += ")";

                    if(incTraspasos)
                    {
                        consulta += " SELECT '" + concepto + "','" + descripcion + "'," + idTramoConsumoDerrama + ",";
                        consulta += " suppagador.id_usuario_agua,";
                        // The use per hectare and the bracket test come from the tenant's surface
                        // sup, but quantity and amount are multiplied by the payer's suppag, and
                        // the row goes to the payer with suppagreal as hectareas.
                        consulta += " CASE WHEN round((((consumo+aguadisponible)/sup)-(" + limiteSuperior + ")),0)>= 0 THEN (" + limiteSuperior + "-" + limiteInferior + ")*suppag";
                        consulta +=" ELSE round(((((consumo+aguadisponible)/sup)-" + limiteInferior + ")*suppag),0) END,";
                        consulta += " CASE WHEN round((((consumo+aguadisponible)/sup)-(" + limiteSuperior + ")),0)>= 0 THEN";
                        consulta += "  round((((round((" + limiteSuperior + "-" + limiteInferior + "),0)*suppag)/1000)*" + stPrecio + "),2)";
                        consulta += " ELSE round((((round(((consumo+aguadisponible)/sup)-(" + limiteInferior + "),0)*suppag)/1000)*" + stPrecio + "),2) END,";
                        consulta += " suppagreal ";
                        consulta += " FROM supconsumo INNER JOIN consumo ON supconsumo.id_usuario_arrendatario = consumo.id_usuario_arrendatario INNER JOIN suppagador ON supconsumo.id_usuario_arrendatario = suppagador.id_usuario_arrendatario";
                        consulta += " WHERE (round(((consumo+aguadisponible)/sup),0)) >= " + limiteInferior;
                    }
                    else
                    {
                        consulta += " SELECT '" + concepto + "','" + descripcion + "'," + idTramoConsumoDerrama + ",";
                        consulta += " suppagador.id_usuario_agua,";
                        consulta += " CASE WHEN round(((consumo/sup)-(" + limiteSuperior + ")),0)>= 0 THEN (" + limiteSuperior + "-" + limiteInferior + ")*suppag";
                        consulta +=" ELSE round((((consumo/sup)-" + limiteInferior + ")*suppag),0) END,";
                        consulta += " CASE WHEN round(((consumo/sup)-(" + limiteSuperior + ")),0)>= 0 THEN";
                        consulta += "  round((((round((" + limiteSuperior + "-" + limiteInferior + "),0)*suppag)/1000)*" + stPrecio + "),2)";
                        consulta += " ELSE round((((round((consumo/sup)-(" + limiteInferior + "),0)*suppag)/1000)*" + stPrecio + "),2) END,";
                        consulta += " suppagreal ";
                        consulta += " FROM supconsumo INNER JOIN consumo ON supconsumo.id_usuario_arrendatario = consumo.id_usuario_arrendatario INNER JOIN suppagador ON supconsumo.id_usuario_arrendatario = suppagador.id_usuario_arrendatario";
                        consulta += " WHERE (round((consumo/sup),0)) >= " + limiteInferior;
                    }
                }
            }
            database.SetInsert("gasto_aplicacion_consumo");
            database.SetInsertCampos("concepto, descripcion, id_tramo_consumo_derrama, id_usuario, consumo, total, hectareas");
            database.SetInsertSelect(consulta);

            // Runs at once; a return of -1 means failure and copies the database errors into err.
            int prueba = database.EjecutaInsert();
            if( prueba== -1){
                err.AddListaErrores(database.GetError().GetLista());
                return false;
            }
            return true;
        }


        #endregion

        #region Consumo Concesiones por Tramo

        /**
         * Método que añade un gasto de aplicación de consumo al cálculo de sus derramas derivados de los usos que su derrama se calcula por tramos de consumo en concesiones
         */
        public bool SaveConsumoConcesionesTramo(string concepto, string descripcion, double precio, string tipoPrecio, int idTramoConsumoDerrama, DateTime fechaInicio, DateTime fechaFin, int limiteInferior, int limiteSuperior, string tipoUso, string lstIdUnidades, string calculoConsumo, bool incTraspasos)
        {
            string stPrecio = Utilidades.ConvertirFloatDB(precio);
            concepto = EscaparTexto(concepto);
            descripcion = EscaparTexto(descripcion);
            tipoUso = EscaparTexto(tipoUso);


            string codUsos = "";
            if(!tipoUso.Equals("Todos"))
            {
                codUsos += " AND uso.tipo='" + tipoUso + "'";
            }

            string ledUnitats = "";
            if(lstIdUnidades.Length>0)
            {
                ledUnitats += " AND (";
                string concat = "";
                string[] arrayUG=lstIdUnidades.Split(';');
                foreach (string idUG in arrayUG)
                {
                    ledUnitats += concat + "linea_hidraulica.id_unidad_gestion =" + EscaparNumero(idUG);
                    concat = " OR ";
                }
                ledUnitats += ")";
            }

            string consulta = "";
            string supconsum = "";
            string consum = "";
            if(tipoPrecio.Equals("euros/1000m3"))
            {
                // Four SQL fragments are chosen together from calculoConsumo: the join to usuario,
                // the grouping column, and the two qualified columns used in the final SELECT and
                // join. Their initial values are the same as the pagadoragua ones.
                string A_calcConsumo = " uso.id_usuario_agua = usuario.id";
                string consumo = " uso.id_usuario_agua";
                string usoConsumo = " consumo.id_usuario_agua";
                string suppagConsumo = " supconsumo.id_usuario_agua";
                if(calculoConsumo.Equals("pagadoragua")){
                    A_calcConsumo = "uso.id_usuario_agua = usuario.id";
                    consumo=" uso.id_usuario_agua";
                    usoConsumo = " consumo.id_usuario_agua";
                    suppagConsumo = " supconsumo.id_usuario_agua";
                }
                else{
                    A_calcConsumo = "uso.id_usuario_arrendatario = usuario.id";
                    consumo=" uso.id_usuario_arrendatario";
                    usoConsumo = " consumo.id_usuario_arrendatario";
                    suppagConsumo = " supconsumo.id_usuario_arrendatario";
                }

                consulta = "WITH supconsumo as(";

                // This surface CTE keeps zero surfaces as they are, unlike the meter bracket's
                // swap to 1, and like the other concession queries it counts only uses listed in
                // uso_activo.
                supconsum = " SELECT " + consumo + ", COALESCE(sum(uso_agricola.superficie),0) + COALESCE(sum(uso_precario.superficie),0) +COALESCE(sum(uso_ganadero.hect_equiparadas),0) + COALESCE(sum(uso_industrial.hect_equiparadas),0) +";
                supconsum += " COALESCE(sum(uso_urbano.hect_equiparadas),0) as sup FROM uso LEFT JOIN uso_agricola on uso.id=uso_agricola.id_uso LEFT JOIN uso_precario on uso.id=uso_precario.id_uso";
                supconsum += " LEFT JOIN uso_ganadero on uso.id=uso_ganadero.id_uso LEFT JOIN uso_industrial on uso.id=uso_industrial.id_uso LEFT JOIN uso_urbano on uso.id=uso_urbano.id_uso";
                supconsum += " WHERE uso.id in(";
                supconsum += " SELECT DISTINCT uso.id FROM uso, rel_hidrante_parcela, punto_hidrante, secundario_toma,secundario_linea, linea_hidraulica, uso_activo";
                supconsum += " WHERE uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND ";
                supconsum += " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND ";
                supconsum += " punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND ";
                supconsum += " secundario_linea.id = secundario_toma.id_secundario_linea AND ";
                supconsum += " linea_hidraulica.id = secundario_linea.id_linea_hidraulica AND uso.id = uso_activo.id_uso";
                supconsum += codUsos + ledUnitats;
                supconsum += " ) GROUP BY " + consumo;

                consum = " SELECT distinct " + consumo + ", (sum(rel_concesion_uso.consumo_total)) as consumo, (usuario.agua_cupo_menos - usuario.agua_cupo_mas) as aguadisponible";
                consum += " FROM concesion, rel_concesion_uso, rel_hidrante_parcela, punto_hidrante, secundario_toma,secundario_linea, linea_hidraulica, uso, usuario";
                consum += " WHERE concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND";
                consum += " punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea AND secundario_linea.id = secundario_toma.id_secundario_linea AND linea_hidraulica.id = secundario_linea.id_linea_hidraulica";
                consum += " AND " + A_calcConsumo;
                consum += codUsos + ledUnitats;
                consum += " AND fecha_inicio_uso >='" + fechaInicio.ToShortDateString() + " ' AND fecha_inicio_uso <= '" + fechaFin.ToShortDateString() + "'";
                consum += " GROUP BY " + consumo + ", usuario.agua_cupo_menos, usuario.agua_cupo_mas";
                consum += " HAVING (sum(rel_concesion_uso.consumo_total)) > 0";

                consulta += supconsum;
                consulta += " ), consumo AS(";
                consulta += consum;
                consulta += ")";

                //Metodo que ajusta los tramos de los usos con el resto de consumidores todo eso en funcion de las hectareas
                if(incTraspasos)
                {
                    consulta += " SELECT '" + concepto + "','" + descripcion + "'," + idTramoConsumoDerrama + ", " + usoConsumo + ",";
                    // Here the quantity column is per hectare, so the full bracket stores upper -
                    // lower, for example 3000 for limits 1000 and 4000. The amount still
                    // multiplies by sup: 3000 * 2 / 1000 * 30 = 180.00 on 2 ha at price 30.
                    consulta += " CASE WHEN round((((consumo+aguadisponible)/sup)-(" + limiteSuperior + ")),0)>= 0 THEN (" + limiteSuperior + "-" + limiteInferior + ")";
                    consulta += " ELSE round((((consumo+aguadisponible)/sup)-(" + limiteInferior + ")),0) END,";
                    consulta += " CASE WHEN round((((consumo+aguadisponible)/sup)-(" + limiteSuperior + ")),0)>= 0 THEN";
                    consulta += "  round((((round((" + limiteSuperior + "-" + limiteInferior + "),0)*sup)/1000)*" + stPrecio + "),2)";
                    consulta += " ELSE round((((round(((consumo+aguadisponible)/sup)-(" + limiteInferior + "),0)*sup)/1000)*" + stPrecio + "),2) END, sup";
                    consulta += " from supconsumo INNER JOIN consumo ON " + suppagConsumo + " = " + usoConsumo;
                    // The WHERE uses > the lower limit, so a user whose rounded use equals it gets
                    // no row, unlike the >= in the meter bracket.
                    consulta += " WHERE (round(((consumo+aguadisponible)/sup),0)) > " + limiteInferior;
                }
                else
                {
                    consulta += " SELECT '" + concepto + "','" + descripcion + "'," + idTramoConsumoDerrama + ", " + usoConsumo + ",";
                    consulta += " CASE WHEN round(((consumo/sup)-(" + limiteSuperior + ")),0)>= 0 THEN (" + limiteSuperior + "-" + limiteInferior + ")";
                    consulta +=" ELSE round(((consumo/sup)-(" + limiteInferior + ")),0) END,";
                    consulta += " CASE WHEN round(((consumo/sup)-(" + limiteSuperior + ")),0)>= 0 THEN";
                    consulta += "  round((((round((" + limiteSuperior + "-" + limiteInferior + "),0)*sup)/1000)*" + stPrecio + "),2)";
                    consulta += " ELSE round((((round((consumo/sup)-(" + limiteInferior + "),0)*sup)/1000)*" + stPrecio + "),2) END, sup";
                    consulta += " from supconsumo INNER JOIN consumo ON " + suppagConsumo + " = " + usoConsumo;
                    consulta += " WHERE (round((consumo/sup),0)) > " + limiteInferior;
                }
            }
            else
            {
            }
            // As in the meter bracket, the insert runs at once and not in a transaction.
            database.SetInsert("gasto_aplicacion_consumo");
            database.SetInsertCampos("concepto, descripcion, id_tramo_consumo_derrama, id_usuario, consumo, total, hectareas");
            database.SetInsertSelect(consulta);

            int prueba = database.EjecutaInsert();
            if( prueba== -1){
                err.AddListaErrores(database.GetError().GetLista());
                return false;
            }
            return true;
        }


        #endregion

        /**
         * Método que cancela la transacción actual
         */
        public bool CancelaTransaccion(int? numTransaccion)
        {
            // Passes the number to database.CancelaTransaccion and returns its result; a null
            // number throws FormatException from int.Parse.
            return database.CancelaTransaccion(int.Parse(numTransaccion.ToString()));
        }
        #endregion


        //Fin de la clase
    }
}
