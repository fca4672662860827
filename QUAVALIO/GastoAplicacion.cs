/*
 * Models one gasto_aplicacion row, the charge a special expense (gasto especial) puts on one uso
 * of a parcela, and moves it between the object and the database through the inherited database
 * helper. Single rows are read by a SELECT on id (Seleccionar, ConsultaBD, Existe). The one
 * matching row becomes a Hashtable that EscribirAtributos copies into the fields.
 * SaveGastoAplicacion then updates or inserts, either at once or queued in a numbered transaction
 * set through SetNumTransaccion. Bulk methods fill or recompute the table for a whole special
 * expense with one INSERT ... SELECT or UPDATE ... FROM per kind of uso: agricola, precario,
 * ganadero, industrial and urbano. Failures are reported by a bool result plus codes and error
 * lists gathered in the inherited err object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using log4net;

namespace QUAVALIO {
    // Clase que representa el gasto generado a una parcela para un gasto especial
    [Serializable()]
    public class GastoAplicacion : CapaNegocioBase, ISerializable
    {
         /* -------------------------------------------   LOGGER   -------------------------------------*/
        private static readonly ILog _logger = LogManager.GetLogger("GastoAplicacion");

        /* -------------------------------------------   CONSTANTE   -------------------------------------*/
        private const int filas_seleccionadas = 1;
        
        /* -------------------------------------------   ATRIBUTOS   -------------------------------------*/
        private Uso A_obj_uso;
        /// <summary>
        /// Total charge for the uso. It stays null until it is loaded from a non-empty total_gasto
        /// column or set through SetTotalGasto, and SaveGastoAplicacion refuses to save while it is
        /// null.
        /// </summary>
        private Nullable<double> A_totalGasto= null;
        /// <summary>
        /// Primary key of the row. Null means the row is not stored yet, which makes
        /// SaveGastoAplicacion insert instead of update.
        /// </summary>
        private Nullable<int> A_id = null;
        private Nullable<int> A_idGastoEspecial = null;
        private Nullable<int> A_idFactura = null;
        /// <summary>
        /// Transaction number read by Insertar, Actualizar and SaveAllUsos. While it is null,
        /// Insertar and Actualizar run their statement immediately instead of queuing it.
        /// </summary>
        private Nullable<int> A_numTransaccion = null;
        private bool A_casoEspecial = false;
        /// <summary>
        /// Chooses which user id of the uso GetObjectData writes as Usuario. The only value this
        /// class assigns is gastos.
        /// </summary>
        private string A_tipo_usuario = "gastos";

        /* la variable de configuracion del total de gasto es estatica, simplemente
         * se lee la primera vez que se usa la clase como optimizacion
         */
        private static int? A_totalGasto_tamanyo = null;
        private static int? A_totalGasto_pDecimal = null;
        /// <summary>
        /// Static, so it is shared by every instance. Once true, later constructors skip reading
        /// the configuration file.
        /// </summary>
        private static bool check_init = false;

        /* -------------------------------------------   CONSTRUCTORES   -------------------------------------*/
        // constructor de la clase, inicializa algunos atributos
        public GastoAplicacion()
        {
            // The Uso object is created once per instance and then reused; CleanGastoAplicacion
            // clears it in place rather than replacing it.
            this.A_obj_uso = new Uso();
            this.InitParameters();
        }

        //Actualiza los parametros de referencia a la BD en cuanto a tamanyo de la cantidad total.
        private void InitParameters() {
            string fichero = "GastoAplicacion_conf.xml";
            // Only the first construction in the process reads the file; after that the static
            // values are kept.
            if (!check_init) {
                // Reads the tamanyo and parteDecimal settings of totalGasto from the configuration
                // file into the shared static fields.
                A_totalGasto_tamanyo = Utilidades.GetVariableXml(fichero, "totalGasto", "tamanyo");
                A_totalGasto_pDecimal = Utilidades.GetVariableXml(fichero, "totalGasto", "parteDecimal");
                check_init = true;
            }
        }
        /* -------------------------------------------   PUBLIC   -------------------------------------*/
        /*carga el gasto aplicaciÃ³n al que corresponda el identifiacdor */
        public bool LoadGastoAplicacion(Nullable<int> id) {

            //previamente se limpia la clase
            this.CleanGastoAplicacion();

            // The error codes tell the three failures apart: -3 for a null id, -2 when no row has
            // that id, and -1 when the row found could not be copied into the fields.
            if (id != null) {
                // Existe runs the SELECT and leaves the rows in rs_query, which SeleccionarFila
                // reads next. The two calls must stay in this order.
                if (this.Existe(id)) {

                    if (this.SeleccionarFila(this.rs_query)) {

                        return true;
                    }
                    this.err.SetCodigo("GastoAplicacion-LoadGastoAplicacion-int?-1");
                    return false;
                }
                this.err.SetCodigo("GastoAplicacion-LoadGastoAplicacion-int?-2");
                return false;
            }
            this.err.SetCodigo("GastoAplicacion-LoadGastoAplicacion-int?-3");
            return false;
        }

        // Carga el objeto con la informacion correspondiente pasada por VALOR
        public bool LoadGastoAplicacion(Hashtable hash_valores) {

            // Keys id, caso_especial, total_gasto, id_gasto_especial, id_uso and id_factura must
            // all be present. A missing key or a value that does not parse throws out of this
            // method, because only a false return sets the error code.
            this.CleanGastoAplicacion();
            if (!this.EscribirAtributos(hash_valores)) {

                this.err.SetCodigo("GastoAplicacion-LoadGastoAplicacion-1");
                return false;
            }
            return true;
        }

        // seleccion de una fila auxiliar para cargar el objeto con una fila seleccionada de la base de datos
        private bool SeleccionarFila(ArrayList lista_query) {

            try {
                // Exactly one row is accepted. Zero rows or more than one make the load fail with
                // false.
                if (lista_query.Count == filas_seleccionadas) {
                    // LeerArray gives the Hashtable read by EscribirAtributos, whose keys match
                    // the columns chosen in Seleccionar.
                    Hashtable hash_valores = Utilidades.LeerArray(lista_query);
             
                    //Una vez que tenemos la tabla con los campos necesarios, se cargan estos en la clase actual
                    if (this.EscribirAtributos(hash_valores)) {

                        return true;
                    }
                    //se produjo un fallo al cargar los valores en los atributos
                    return false;
                }
                // se produjo un fallo en las filas seleccionadas
                return false;
            } catch {
                // Any exception while reading or parsing the row ends as false here, parse
                // failures in EscribirAtributos included. The caller then sets code -1.
                return false;
            }

        }

        /* Metodo de escritura de los atributos en el objeto GastoAplicacion desde la base de
         * datos donde previamente se ha realizado una consulta y se le pasa por referencia los
         * valores de los atributos */ 
        private bool EscribirAtributos(Hashtable hash_valores) {

            Nullable<int> id_uso = null;
            // id and caso_especial are parsed without an emptiness check, so they must be present
            // and valid. The other columns may be empty strings, and their fields then keep the
            // null set by CleanGastoAplicacion.
            A_id = int.Parse(hash_valores["id"].ToString());
            // bool.Parse accepts True or False in any letter case and throws on anything else.
            this.A_casoEspecial= bool.Parse(hash_valores["caso_especial"].ToString());
           
            // An empty string stands for a null database value: a total_gasto of "" leaves
            // A_totalGasto null, while "12.5" becomes 12.5. double.Parse uses the current culture,
            // so the decimal separator in the text must match it.
            if (hash_valores["total_gasto"].ToString().Length > 0) {

                A_totalGasto = double.Parse(hash_valores["total_gasto"].ToString());
            }
            if (hash_valores["id_gasto_especial"].ToString().Length > 0) {

                A_idGastoEspecial = int.Parse(hash_valores["id_gasto_especial"].ToString());
            }
            if (hash_valores["id_uso"].ToString().Length > 0) {
                id_uso = int.Parse(hash_valores["id_uso"].ToString());
                // The Uso is read from the database by its id. The result of LoadUso does not
                // change this method's result; if the Uso ends without an id, GetUso later returns
                // null.
                A_obj_uso.LoadUso(id_uso);
            }
            // la factura de gasto aplicaciÃ³n puede ser nula
            if (hash_valores["id_factura"].ToString().Length > 0) {

                A_idFactura = int.Parse(hash_valores["id_factura"].ToString());
            }
            
            // Reached only when every parse succeeded; this method reports trouble by throwing,
            // not by returning false.
            return true;
        }

        /* Metodos de escritura de los atributos de la clase a traves de los setters y los getters
        */
        public Nullable<int> GetId() {

            return A_id;
        }
        public Nullable<double> GetTotalGasto() {

            return A_totalGasto;
        }
        public Nullable<int> GetIdGastoEspecial() {

            return this.A_idGastoEspecial;
        }
        /* getter para la id de factura de gasto aplicaciÃ³n, puede ser null */
        public Nullable<int> GetIdFactura() {

            return this.A_idFactura;
        }
        public bool GetCasoEspecial() {

            return A_casoEspecial;
        }
        public Nullable<int> GetNumTransaccion() {

            return A_numTransaccion;
        }
        public Uso GetUso() {

            // A Uso with a null id counts as not loaded, so the caller gets null and the code
            // GastoAplicacion-GetUso-1 is set.
            if (A_obj_uso.GetId() != null) {

                return A_obj_uso;
            }
            this.err.SetCodigo("GastoAplicacion-GetUso-1");
            return null;
        }

        #region empaquetado de objetos para el WebMethod
        //para el WebMethod

        protected GastoAplicacion(SerializationInfo info, StreamingContext context) {
            /*no tenemos constructor serializado*/
        }
        // serializador para hacer el objeto serializable
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context) {

            // Writes a flat view for the web method: the row fields, the uso type, one user id,
            // the parcela and the error object. These values are only written; nothing in this
            // class rebuilds an object from them.
            info.AddValue("Id", A_id);
            info.AddValue("TotalGasto", A_totalGasto);
            info.AddValue("CasoEspecial", this.A_casoEspecial);
            info.AddValue("IdGastoEspecial", this.A_idGastoEspecial);
            info.AddValue("IdFactura", this.A_idFactura);

            // The Uso values are taken from A_obj_uso directly, not through GetUso, so they are
            // written even when the Uso has no id.
            info.AddValue("TipoUso", A_obj_uso.GetTipo());
            // The three checks match different values, so at most one Usuario entry is added. With
            // A_tipo_usuario at gastos, the gastos user id is added, and unlike the other two it
            // is added without ToString.
            if (A_tipo_usuario.Equals("gastos")) {

                info.AddValue("Usuario", A_obj_uso.GetIdUsuarioGastos());
            }
            if (A_tipo_usuario.Equals("agua")) {

                info.AddValue("Usuario", A_obj_uso.GetIdUsuarioAgua().ToString());
            }
            if (A_tipo_usuario.Equals("arrendatario")) {

                info.AddValue("Usuario", A_obj_uso.GetIdUsuarioArrendatario().ToString());
            }
            info.AddValue("Parcela", A_obj_uso.GetParcela().ToString());
            // The err object itself is added, so its type has to be serializable for formatter
            // serialization of this object to succeed.
            info.AddValue("Error", this.err);
        }


        #endregion

        // metodo que recalcula el total de gasto de las entradas de gasto_aplicaciÃ³n de un gasto especial
        public bool RefreshUsos(int idGastoEspecial, Nullable<double> precioHectarea) {
            
            // precioHectarea must have a value, since .Value throws InvalidOperationException on
            // null. ConvertirFloatDB gives the text form of the price that is placed in the SQL.
            string precioHectareaDB = Utilidades.ConvertirFloatDB(precioHectarea.Value);
            // Each subquery pairs a gasto_aplicacion id with its new total, the price times the
            // area rounded to 4 decimals. For a price of 120 and a superficie of 2.5 the total is
            // 300.0000. Agricola and precario use superficie; ganadero, industrial and urbano use
            // hect_equiparadas.
            string sql = "(SELECT gasto_aplicacion.id as id, round((" + precioHectareaDB + "*uso_agricola.superficie),4) as totalgasto";
            sql += " FROM gasto_aplicacion, uso, uso_agricola";
            sql += " WHERE gasto_aplicacion.id_uso = uso.id AND uso.id = uso_agricola.id_uso ";
            sql += "AND gasto_aplicacion.id_gasto_especial = " + idGastoEspecial.ToString();
            // The alias sq is what SetModificaciones and SetWhere refer to, so all five subqueries
            // must keep it.
            sql += " ) as sq";
  
            string sql2 = "(SELECT gasto_aplicacion.id as id, round((" + precioHectareaDB + "*uso_precario.superficie),4) as totalgasto";
            sql2 += " FROM gasto_aplicacion, uso, uso_precario";
            sql2 += " WHERE gasto_aplicacion.id_uso = uso.id AND uso.id = uso_precario.id_uso ";
            sql2 += "AND gasto_aplicacion.id_gasto_especial = " + idGastoEspecial.ToString();
            sql2 += " ) as sq";

            string sql3 = "(SELECT gasto_aplicacion.id as id, round((" + precioHectareaDB + "*uso_ganadero.hect_equiparadas),4) as totalgasto";
            sql3 += " FROM gasto_aplicacion, uso, uso_ganadero";
            sql3 += " WHERE gasto_aplicacion.id_uso = uso.id AND uso.id = uso_ganadero.id_uso ";
            sql3 += "AND gasto_aplicacion.id_gasto_especial = " + idGastoEspecial.ToString();
            sql3 += " ) as sq";

            string sql4 = "(SELECT gasto_aplicacion.id as id, round((" + precioHectareaDB + "*uso_industrial.hect_equiparadas),4) as totalgasto";
            sql4 += " FROM gasto_aplicacion, uso, uso_industrial";
            sql4 += " WHERE gasto_aplicacion.id_uso = uso.id AND uso.id = uso_industrial.id_uso ";
            sql4 += "AND gasto_aplicacion.id_gasto_especial = " + idGastoEspecial.ToString();
            sql4 += " ) as sq";

            string sql5 = "(SELECT gasto_aplicacion.id as id, round((" + precioHectareaDB + "*uso_urbano.hect_equiparadas),4) as totalgasto";
            sql5 += " FROM gasto_aplicacion, uso, uso_urbano";
            sql5 += " WHERE gasto_aplicacion.id_uso = uso.id AND uso.id = uso_urbano.id_uso ";
            sql5 += "AND gasto_aplicacion.id_gasto_especial = " + idGastoEspecial.ToString();
            sql5 += " ) as sq";

            // The statement is built in pieces into an UPDATE ... SET ... FROM subquery WHERE
            // form, which joins each gasto_aplicacion row to sq by id.
            this.database.SetUpdate("gasto_aplicacion");
            this.database.SetModificaciones("total_gasto = sq.totalgasto");
            this.database.SetFrom(sql);
            this.database.SetWhere("gasto_aplicacion.id = sq.id");

            _logger.Debug("Ejecuto Agricola");
            // A negative result stops the chain. Zero updated rows still counts as success, so a
            // special expense with no uses of one kind goes on to the next kind.
            int res = this.database.EjecutaUpdate();
            _logger.Debug("Resultado Agricola " + res.ToString());
            // The five updates run one after another, each only after the previous one succeeded.
            // No transaction number is used here, and updates that already ran are not undone by
            // this method.
            if (res >= 0) {

                // Only the FROM subquery differs from the previous update; the other settings are
                // repeated unchanged.
                this.database.SetUpdate("gasto_aplicacion");
                this.database.SetModificaciones("total_gasto = sq.totalgasto");
                this.database.SetFrom(sql2);
                this.database.SetWhere("gasto_aplicacion.id = sq.id");
                
                _logger.Debug("Ejecuto Precario");
                res = this.database.EjecutaUpdate();
                _logger.Debug("Resultado Precario " + res.ToString());
                if (res >= 0) {

                    this.database.SetUpdate("gasto_aplicacion");
                    this.database.SetModificaciones("total_gasto = sq.totalgasto");
                    this.database.SetFrom(sql3);
                    this.database.SetWhere("gasto_aplicacion.id = sq.id");
                    
                    _logger.Debug("Ejecuto Ganadero");
                    res = this.database.EjecutaUpdate();
                    _logger.Debug("Resultado Ganadero " + res.ToString());
                    if (res >= 0) {

                        this.database.SetUpdate("gasto_aplicacion");
                        this.database.SetModificaciones("total_gasto = sq.totalgasto");
                        this.database.SetFrom(sql4);
                        this.database.SetWhere("gasto_aplicacion.id = sq.id");
                        
                        _logger.Debug("Ejecuto Industrial");
                        res = this.database.EjecutaUpdate();
                        _logger.Debug("Resultado Industrial " + res.ToString());
                        if (res >= 0) {

                            this.database.SetUpdate("gasto_aplicacion");
                            this.database.SetModificaciones("total_gasto = sq.totalgasto");
                            this.database.SetFrom(sql5);
                            this.database.SetWhere("gasto_aplicacion.id = sq.id");
                            
                            _logger.Debug("Ejecuto Urbano");
                            res = this.database.EjecutaUpdate();
                            _logger.Debug("Resultado Urbano " + res.ToString());
                            if (res >= 0) {

                                return true;
                            }
                        }
                    }
                }
            }
            // false only says that one of the five updates returned a negative value. The debug
            // log shows which kind it was.
            return false;        


        }
        //metodo para generar la tabla intermedia gasto_aplicaciÃ³n a partir de un id gasto especial para el cual ya se ha generado la tabla
        //gasto_especial_parcela, mediante INSERT INTO ... SELECT ... de esta manera nos ahorramos el generar objetos y llamar a los metodos
        //para insertar individualmente en la base de datos
        public bool SaveUsosByParcelas(Nullable<int> idGastoEspecial, Nullable<double> precioHectarea, string arrayIdParcelas) {

            // Builds one INSERT ... SELECT per kind of uso. Each takes only uses that are joined
            // with uso_activo and whose parcela is in the given list.
            string precioHectareaDB = Utilidades.ConvertirFloatDB(precioHectarea.Value); 
            bool casoEspecial = false;
            // Counts failed inserts, out of five.
            int contFallos = 0;
            // The list is reduced to integers first: for example " 4, '7',x,9" becomes "4,7,9". A
            // null list or one with no numbers gives an empty string.
            string listaParcelas = LimpiarListaIds(arrayIdParcelas);

            // The select columns follow the order of SetInsertCampos: uso id, price times area,
            // the special expense id and caso_especial, here always False. No rounding is applied,
            // unlike in RefreshUsos.
            string queryAgricola = "select uso.id,uso_agricola.superficie*"+precioHectareaDB+"," + idGastoEspecial.ToString() + "," + casoEspecial.ToString();
            queryAgricola += " from uso,uso_agricola,parcela,uso_activo";
            queryAgricola += " where uso.id=uso_activo.id_uso AND uso.id_parcela=parcela.id AND uso.id=uso_agricola.id_uso AND";
            queryAgricola += " uso.id_parcela in (" + listaParcelas + ")";

            string queryPrecario = "select uso.id,uso_precario.superficie*" + precioHectareaDB + "," + idGastoEspecial.ToString() + "," + casoEspecial.ToString();
            queryPrecario += " from uso,uso_precario,parcela,uso_activo";
            queryPrecario += " where uso.id=uso_activo.id_uso AND uso.id_parcela=parcela.id AND uso.id=uso_precario.id_uso AND";
            queryPrecario += " uso.id_parcela in (" + listaParcelas + ")";

            string queryGanadero = "select uso.id,uso_ganadero.hect_equiparadas*" + precioHectareaDB + "," + idGastoEspecial.ToString() + "," + casoEspecial.ToString();
            queryGanadero += " from uso,uso_ganadero,parcela,uso_activo";
            queryGanadero += " where uso.id=uso_activo.id_uso AND uso.id_parcela=parcela.id AND uso.id=uso_ganadero.id_uso AND";
            queryGanadero += " uso.id_parcela in (" + listaParcelas + ")";

            string queryIndustrial = "select uso.id,uso_industrial.hect_equiparadas*" + precioHectareaDB + "," + idGastoEspecial.ToString() + "," + casoEspecial.ToString();
            queryIndustrial += " from uso,uso_industrial,parcela,uso_activo";
            queryIndustrial += " where uso.id=uso_activo.id_uso AND uso.id_parcela=parcela.id AND uso.id=uso_industrial.id_uso AND";
            queryIndustrial += " uso.id_parcela in (" + listaParcelas + ")";

            string queryUrbano = "select uso.id,uso_urbano.hect_equiparadas*" + precioHectareaDB + "," + idGastoEspecial.ToString() + "," + casoEspecial.ToString();
            queryUrbano += " from uso,uso_urbano,parcela,uso_activo";
            queryUrbano += " where uso.id=uso_activo.id_uso AND uso.id_parcela=parcela.id AND uso.id=uso_urbano.id_uso AND";
            queryUrbano += " uso.id_parcela in (" + listaParcelas + ")";

            /* Los casos especiales no nos van a afectar*/

            this.database.SetInsert("gasto_aplicacion");
            // The column list must match the four select columns by position. id_factura is not
            // listed, so the inserted rows take the column's default.
            this.database.SetInsertCampos("id_uso,total_gasto,id_gasto_especial,caso_especial");
            this.database.SetInsertSelect(queryAgricola);
            int res = this.database.EjecutaInsert();
            // A failed kind adds the database errors to err and the method goes on, so the other
            // kinds are still inserted.
            if (res == -1) {

                this.err.AddListaErrores(this.database.GetError().GetLista());
                contFallos++;
            }
            // Insert parameters are cleared before the next kind is set up; after the last kind
            // they are not cleared.
            this.database.LimpiarParametrosInsert();     
        
            this.database.SetInsert("gasto_aplicacion");
            this.database.SetInsertCampos("id_uso,total_gasto,id_gasto_especial,caso_especial");
            this.database.SetInsertSelect(queryPrecario);
            res = this.database.EjecutaInsert();
            if (res == -1) {

                this.err.AddListaErrores(this.database.GetError().GetLista());
                contFallos++;
            }
            this.database.LimpiarParametrosInsert();     

            this.database.SetInsert("gasto_aplicacion");
            this.database.SetInsertCampos("id_uso,total_gasto,id_gasto_especial,caso_especial");
            this.database.SetInsertSelect(queryGanadero);
            res = this.database.EjecutaInsert();
            if (res == -1) {

                this.err.AddListaErrores(this.database.GetError().GetLista());
                contFallos++;
            }
            this.database.LimpiarParametrosInsert();

            this.database.SetInsert("gasto_aplicacion");
            this.database.SetInsertCampos("id_uso,total_gasto,id_gasto_especial,caso_especial");
            this.database.SetInsertSelect(queryIndustrial);
            res = this.database.EjecutaInsert();
            if (res == -1) {

                this.err.AddListaErrores(this.database.GetError().GetLista());
                contFallos++;
            }
            this.database.LimpiarParametrosInsert();     

            this.database.SetInsert("gasto_aplicacion");
            this.database.SetInsertCampos("id_uso,total_gasto,id_gasto_especial,caso_especial");
            this.database.SetInsertSelect(queryUrbano);
            res = this.database.EjecutaInsert();
            if (res == -1) {

                this.err.AddListaErrores(this.database.GetError().GetLista());
                contFallos++;
            }
            // The result is true unless all five inserts failed. Four failures and one success
            // still return true, so callers must read err to find partial failures.
            if (contFallos < 5) {
                return true;

            }
            return false;
        }

    /*
        metodo que permite obtener el gasto e insertarlo en gasto_aplicaciÃ³n pero en caso de error vuelve volver atrÃ¡s
        el incremento que se ha podido hasta el momento en el contador de gastos_aplicacion ya que estos han de ser corelativos
        ya que en el resultado de la factura se a de mostrar la secuencia completa
        */        
        public bool SaveAllUsos(bool casoEspecial,int idGastoEspecial,Nullable<int> numTransaccion,Nullable<double> precioHectarea) {

            // Runs the same five INSERT ... SELECT statements as SaveUsosByParcelas but without a
            // parcela filter, so every active uso gets a row. Here caso_especial comes from the
            // argument, and the statements are queued in a transaction instead of run.
            string precioHectareaDB = Utilidades.ConvertirFloatDB(precioHectarea.Value);

            string queryAgricola = "select uso.id,uso_agricola.superficie*"+precioHectareaDB+"," + idGastoEspecial.ToString() + "," + casoEspecial.ToString();
            queryAgricola += " from uso,uso_agricola,parcela,uso_activo";
            queryAgricola += " where uso.id=uso_activo.id_uso AND uso.id_parcela=parcela.id AND uso.id=uso_agricola.id_uso";

            string queryPrecario = "select uso.id,uso_precario.superficie*" + precioHectareaDB + "," + idGastoEspecial.ToString() + "," + casoEspecial.ToString();
            queryPrecario += " from uso,uso_precario,parcela,uso_activo";
            queryPrecario += " where uso.id=uso_activo.id_uso AND uso.id_parcela=parcela.id AND uso.id=uso_precario.id_uso";

            string queryGanadero = "select uso.id,uso_ganadero.hect_equiparadas*" + precioHectareaDB + "," + idGastoEspecial.ToString() + "," + casoEspecial.ToString();
            queryGanadero += " from uso,uso_ganadero,parcela,uso_activo";
            queryGanadero += " where uso.id=uso_activo.id_uso AND uso.id_parcela=parcela.id AND uso.id=uso_ganadero.id_uso";

            string QueryIndustrial = "select uso.id,uso_industrial.hect_equiparadas*" + precioHectareaDB + "," + idGastoEspecial.ToString() + "," + casoEspecial.ToString();
            QueryIndustrial += " from uso,uso_industrial,parcela,uso_activo";
            QueryIndustrial += " where uso.id=uso_activo.id_uso AND uso.id_parcela=parcela.id AND uso.id=uso_industrial.id_uso";

            string QueryUrbano = "select uso.id,uso_urbano.hect_equiparadas*" + precioHectareaDB + "," + idGastoEspecial.ToString() + "," + casoEspecial.ToString();
            QueryUrbano += " from uso,uso_urbano,parcela,uso_activo";
            QueryUrbano += " where uso.id=uso_activo.id_uso AND uso.id_parcela=parcela.id AND uso.id=uso_urbano.id_uso";

            // numTransaccion must have a value: a null Nullable prints as an empty string, and
            // int.Parse then throws FormatException. It is also stored, so later Insertar or
            // Actualizar calls on this instance are queued in the same transaction.
            this.A_numTransaccion = numTransaccion;
            this.database.SetInsert("gasto_aplicacion");
            this.database.SetInsertCampos("id_uso,total_gasto,id_gasto_especial,caso_especial");
            this.database.SetInsertSelect(queryAgricola);
            // AddQueryToTransaccion queues the statement under the transaction number. Its
            // returned object is read as an integer, with -1 meaning failure.
            object res = this.database.AddQueryToTransaccion(int.Parse(this.A_numTransaccion.ToString()));
            int i = int.Parse(res.ToString());
            // Stops at the first failure. A failed insert has already undone and closed the
            // transaction, statements queued before it included.
            if (i == -1) {

                this.err.AddListaErrores(this.database.GetError().GetLista());
                return false;
            }
            // Nothing is committed here. The caller finishes with EjecutaTransaccion or
            // CancelaTransaccion using the same number.
            this.database.LimpiarParametrosInsert();

            this.database.SetInsert("gasto_aplicacion");
            this.database.SetInsertCampos("id_uso,total_gasto,id_gasto_especial,caso_especial");
            this.database.SetInsertSelect(queryPrecario);
            res = this.database.AddQueryToTransaccion(int.Parse(this.A_numTransaccion.ToString()));
            i = int.Parse(res.ToString());
            if (i == -1) {

                this.err.AddListaErrores(this.database.GetError().GetLista());
                return false;   
            }
            this.database.LimpiarParametrosInsert();
            
            this.database.SetInsert("gasto_aplicacion");
            this.database.SetInsertCampos("id_uso,total_gasto,id_gasto_especial,caso_especial");
            this.database.SetInsertSelect(queryGanadero);
            res = this.database.AddQueryToTransaccion(int.Parse(this.A_numTransaccion.ToString()));
            i = int.Parse(res.ToString());
            if (i == -1) {

                this.err.AddListaErrores(this.database.GetError().GetLista());
                return false;
            }
            this.database.LimpiarParametrosInsert();     
            
            this.database.SetInsert("gasto_aplicacion");
            this.database.SetInsertCampos("id_uso,total_gasto,id_gasto_especial,caso_especial");
            this.database.SetInsertSelect(QueryIndustrial);
            res = this.database.AddQueryToTransaccion(int.Parse(this.A_numTransaccion.ToString()));
            i = int.Parse(res.ToString());
            if (i == -1) {

                this.err.AddListaErrores(this.database.GetError().GetLista());
                return false;
            }
            this.database.LimpiarParametrosInsert();     
        
            this.database.SetInsert("gasto_aplicacion");
            this.database.SetInsertCampos("id_uso,total_gasto,id_gasto_especial,caso_especial");
            this.database.SetInsertSelect(QueryUrbano);
            res = this.database.AddQueryToTransaccion(int.Parse(this.A_numTransaccion.ToString()));
            i = int.Parse(res.ToString());
            if (i == -1) {

                this.err.AddListaErrores(this.database.GetError().GetLista());
                return false;
            }           

            // true only means all five statements were queued; they take effect when
            // EjecutaTransaccion runs.
            return true;
        }


        /// <summary>
        /// Both methods pass the number on to the database helper. A null number fails in int.Parse
        /// with FormatException before the helper is reached.
        /// </summary>
        public bool EjecutaTransaccion(Nullable<int> numTransaccion) {
            return this.database.EjecutaTransaccion(int.Parse(numTransaccion.ToString()));
        }
        public bool CancelaTransaccion(Nullable<int> numTransaccion) {
            return this.database.CancelaTransaccion(int.Parse(numTransaccion.ToString()));
        }

        //metodo que guarda en la base de datos si es nuevo o modifica si ya existe
        public bool SaveGastoAplicacion() {
            _logger.Info("Entro en SaveGastoAplicacion");
            Nullable<int> id_uso = this.A_obj_uso.GetId();
            _logger.Debug("Asignado identificador de uso");
            // A total, a loaded Uso and a special expense id are all required; the factura may be
            // null.
            if (A_totalGasto != null && id_uso != null && A_idGastoEspecial != null)  {
                _logger.Debug("comprobado que tengo parametros para grabar");
                // A non-null id means update, but only if a row with that id still exists,
                // otherwise code -2 is set. A null id means insert.
                if (this.A_id != null) {
                    _logger.Debug("Ya existe el uso es una actualizacion");
                    // Existe also runs a SELECT, refreshing rs_query and adding any database
                    // errors to err.
                    if (this.Existe(A_id)) {
                        _logger.Debug("Antes de llamar a actualizar");

                        if (this.Actualizar()) {

                            return true;
                        }
                        /*se produjo un fallo en la actualiacion*/
                        _logger.Debug("Falla en actualizar");
                        this.err.SetCodigo("GastoAplicacion-SaveGastoAplicacion-1");
                        return false;
                    }
                    _logger.Debug("Falla en la comprobacion de si existe");
                    this.err.SetCodigo("GastoAplicacion-SaveGastoAplicacion-2");
                    return false;
                }
                _logger.Debug("Hay que insertar uso porque no existe");
                //si el id es null el gasto aun no existe en la base de datos
                if (this.Insertar()) {
                    _logger.Debug("Sale bien al insercion");
                    return true;
                }
                _logger.Debug("ha fallado la insercion");
                this.err.SetCodigo("GastoAplicacion-SaveGastoAplicacion-3");
                return false;

            }
            // Logs which of the three required values is missing, as True or False flags in the
            // order total, uso, special expense.
            _logger.Debug("falla la comprobacion base " + A_totalGasto.HasValue.ToString() + "--" + id_uso.HasValue.ToString() + "--" + A_idGastoEspecial.HasValue.ToString());

            this.err.SetCodigo("GastoAplicacion-SaveGastoAplicacion-4");
            return false;
        }

        // Actualiza la tupla en concreto correspondiente en la base de datos
        private bool Actualizar() {
            Nullable<int> id_uso = this.A_obj_uso.GetId();

            this.database.SetUpdate("gasto_aplicacion");
            // Values go into the SQL as text. DoubleToNumeric formats the total and
            // ComprobarClaveAjena formats each foreign key that may be null. caso_especial is
            // written as True or False by bool.ToString.
            string modificaciones = "total_gasto = " + this.database.DoubleToNumeric(this.A_totalGasto) + ", id_uso = " + Utilidades.ComprobarClaveAjena(id_uso);
            modificaciones += ", id_gasto_especial = " + Utilidades.ComprobarClaveAjena(A_idGastoEspecial) + ", caso_especial = " + A_casoEspecial;
            modificaciones += ", id_factura = " + Utilidades.ComprobarClaveAjena(A_idFactura);
            this.database.SetModificaciones(modificaciones);
            this.database.SetWhere("id = " + this.A_id);

            // With a transaction number the update is queued and takes effect only when the
            // transaction runs; without one it runs at once. Either way -1 is the failure value.
            if (A_numTransaccion != null) {

                    _logger.Debug("Entro en transaccion para ejecutar el update");
                    object res = this.database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
                    if (int.Parse(res.ToString()) == -1) {
                        //fallo en la actualizacion
                        this.err.AddListaErrores(this.database.GetError().GetLista());
                        return false;
                    }

            } else {
                _logger.Debug("NO ENTRO EN TRANSACCION PARA EJECUTAR EL UPDATE");
                if (this.database.EjecutaUpdate() == -1) {
                    //fallo en la actualizacion
                    this.err.AddListaErrores(this.database.GetError().GetLista());
                    return false;
                }
            }
            _logger.Debug("Ejecutada bien la actualizacion");
            //actualizacion realizada
            return true;
        }       

        // inserta en la base de datos la informaciÃ³n actual de la clase
        private bool Insertar() {
            _logger.Info("Entro en insertar");
            Nullable<int> id_uso = this.A_obj_uso.GetId();
            _logger.Debug("preparando el insert");
            this.database.SetInsert("gasto_aplicacion");
        
            // The column order here must match the order of the values built below.
            this.database.SetInsertCampos("total_gasto, id_uso, id_gasto_especial, caso_especial, id_factura");
            string parametros = this.database.DoubleToNumeric(this.A_totalGasto)+ "," + Utilidades.ComprobarClaveAjena(id_uso);
            parametros += "," + Utilidades.ComprobarClaveAjena(this.A_idGastoEspecial) + "," + A_casoEspecial;
            parametros += "," + Utilidades.ComprobarClaveAjena(this.A_idFactura);
            this.database.SetInsertValores(parametros);
           
            _logger.Debug("Insert preparado");
            
            if (this.A_numTransaccion != null) {
                _logger.Debug("Entro para añadir la transaccion");
                object res = this.database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
                // The value returned by queuing the insert is stored as the id; a -1 is handled
                // below the same way as a failed direct insert.
                this.A_id = int.Parse(res.ToString());
            }else {
                _logger.Debug("Antes de ejecutar insert");

                // The result of EjecutaInsert becomes the id, so a successful insert has to return
                // the new key.
                this.A_id = this.database.EjecutaInsert();
            }
            // On failure the id goes back to null, so a later SaveGastoAplicacion tries an insert
            // again instead of an update.
            if (this.A_id == -1) {

                this.err.AddListaErrores(this.database.GetError().GetLista());
                A_id = null;
                return false;
            }
            return true;
        }

        //metodo que elimina esta entrada en la tabla gasto_aplicaciÃ³n de la base de datos
        public bool DeleteGastoAplicacion() {

            // The row must exist first; Existe also refreshes rs_query and adds database errors to
            // err.
            if (this.Existe(this.A_id)) {

                this.database.SetDelete("gasto_aplicacion");
                this.database.SetWhere("id = " + this.A_id);
                if (this.database.EjecutaDelete() == -1) {

                    this.err.AddListaErrores(this.database.GetError().GetLista());
                    this.err.SetCodigo("GastoAplicacion-DeleteGastoAplicacion-1");
                    return false;
                }
                // After the delete the object is cleared, so its id is null and a later save would
                // insert a new row.
                this.CleanGastoAplicacion();
                return true;
            }
            this.err.SetCodigo("GastoAplicacion-DeleteGastoAplicacion-2");
            return false;
           
        }

        public bool SetTotalGasto(Nullable<double> totalGasto) {
            _logger.Info("Entro en totalGasto");
            // totalGasto.Value is read for the log message, so a null argument throws
            // InvalidOperationException before the field is set.
            _logger.Debug("el valor que se ha pasado es " + totalGasto.Value.ToString());
            A_totalGasto = totalGasto;
            _logger.Debug("Asignado total Gasto");
            return true;
        }
        // setter del uso al que pertenece este gasto.
        public bool SetUso(Nullable<int> idUso) {

            // Returns the outcome of loading the Uso from the database by id. On false the code
            // GastoAplicacion-SetUso-1 is set.
            if (A_obj_uso.LoadUso(idUso)) {

                return true;
            }
            this.err.SetCodigo("GastoAplicacion-SetUso-1");
            return false;
        }
        public bool SetId(Nullable<int> id) {

            this.A_id = id;
            return true;
        }
        public bool SetIdGastoEspecial(Nullable<int> idGastoEspecial) {

            this.A_idGastoEspecial = idGastoEspecial;
            return true;
        }
        public bool SetIdFactura(Nullable<int> idFactura) {

            // A null factura is refused with an error code and the stored factura is kept. Having
            // no factura comes only from the null left by CleanGastoAplicacion or by an empty
            // id_factura column.
            if (idFactura != null) {

                this.A_idFactura = idFactura;
                return true;
            }
            this.err.SetCodigo("GastoAplicacion-SetFactura-1");
                
            return false;
        }
       
        //setter que se utiliza desde la clase GastoEspecial.LoadParcelasToGasto() para establecer cada uso en esta estructura
        public bool SetCasoEspecial(bool casoEspecial) {

            A_casoEspecial = casoEspecial;
            return true;
        }

        // Setter para establecer el numero de transaccion mediante el cual se va a realizar toda la gestion de trata de facturas.
        //de esta manera cada linea de facturacion puede llevar un numero de transaccion y con ello realizar todo el control de la misma.
        public bool SetNumTransaccion(Nullable<int> numTransaccion) {

            // Setting null makes Insertar and Actualizar run their statements immediately again.
            A_numTransaccion = numTransaccion;
            return true;
        }

        /* -------------------------------------------   PRIVATE   -------------------------------------*/
        
        // deja en la lista de parcelas solo identificadores numericos separados por comas
        private static string LimpiarListaIds(string arrayIdParcelas) {

            // Each comma-separated piece is trimmed of spaces and then of single or double quotes,
            // and is kept only if it parses as an int. For example "3,'12', x" gives "3,12".
            List<string> ids = new List<string>();
            if (arrayIdParcelas != null) {
                foreach (string parte in arrayIdParcelas.Split(',')) {
                    int valor;
                    if (int.TryParse(parte.Trim().Trim('\'', '"'), out valor)) {
                        ids.Add(valor.ToString());
                    }
                }
            }
            // Values are written back with int.ToString, so leading zeros or a plus sign
            // disappear: 007 becomes 7.
            return string.Join(",", ids.ToArray());
        }

        // Metodo que comprueba si existe la informaciÃ³n actual de la clase en la base de datos
        private bool Existe(Nullable<int> id) {
            // Stores the rows in the inherited rs_query so that LoadGastoAplicacion can read them
            // without a second query. The result is true when at least one row matches.
            this.rs_query = this.ConsultaBD(id);
            if (rs_query.Count > 0) return true;
            return false;
        }

        //realiza la consulta necesaria sobre la tabla en la base de datos
        private ArrayList ConsultaBD(Nullable<int> id) {

            // Seleccionar sets the column list and table before the WHERE is added. The id is
            // inserted as plain text, and database errors are copied into err whether or not rows
            // came back.
            this.Seleccionar();
            this.database.SetWhere("id = " + id);
            ArrayList lista_query = this.database.EjecutaSelect();
            this.err.AddListaErrores(this.database.GetError().GetLista());
            return lista_query;
        }

        // seleccionamos los campos que necesitamos de la tabla en la base de datos
        private void Seleccionar() {
 
                // The column names chosen here are the keys that EscribirAtributos reads.
                this.database.SetSelect("id, total_gasto, id_factura, id_uso, id_gasto_especial, caso_especial");
                this.database.SetFrom("gasto_aplicacion", "", "");
        }

        // metodo que deja la clase a nulo, se podria dejar en los constructores
        public void CleanGastoAplicacion() {
 
            // The transaction number is not reset here, so it carries over to the next load on
            // the same instance.
            A_id = null;
            // err is cleaned as well, so error codes from earlier calls are lost at every load and
            // every successful delete.
            A_idGastoEspecial = null;
            A_idFactura = null;
            A_totalGasto = null;
            A_casoEspecial = false;
            A_obj_uso.CleanUso();
            this.err.Clean();
        }

       
    }

}
