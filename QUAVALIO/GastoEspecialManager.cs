/*
 * Exposes special-expense operations as SOAP remoting methods. Each call creates fresh
 * GastoEspecial, GastoAplicacion or list objects, loads by id where needed, applies setters,
 * saves, and returns the entity, its GetError() value or a bool. ImportarBDVueltas reads one round
 * of irrigation rows from an uploaded Access file. It checks each row against the uso,
 * uso_agricola, uso_activo, parcela and gasto_aplicacion tables through small private query
 * helpers, applies the expense to matching uses through SaveGastoAplicacion, and records an
 * outcome message for each row. Those messages end up in a two-sheet workbook whose file name is
 * returned. Only the static logger persists between calls.
 */
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Remoting.Metadata;
using System.Runtime.Remoting.Channels;
using System.Collections.Generic;
using log4net;

namespace QUAVALIO
{
    /// <summary>
    /// Methods returning Object hand back either the populated entity or whatever its GetError()
    /// gives, so a remote caller must check the runtime type to tell success from failure. Several
    /// bool methods load by id and ignore the load result; their answer comes only from the last
    /// operation they call.
    /// </summary>
    [SoapType(XmlNamespace="uri:GastoEspecialManager")]
    public class GastoEspecialManager:System.MarshalByRefObject
    {
        private static readonly ILog _logger = LogManager.GetLogger("GastoEspecialManager");

        public GastoEspecialManager()
		{
		}

        /// <summary>
        /// A successful load returns the entity itself. A failed load returns the same instance's
        /// error value, so the caller never gets null from this method.
        /// </summary>
        [SoapMethod(SoapAction = @"uri:GastoEspecialManager/LoadGastoEspecial")]
        public Object LoadGastoEspecial(int id)
        {
            GastoEspecial gastoEspecial = new GastoEspecial ();
            if (gastoEspecial.LoadGastoEspecial (id))
            {
                return gastoEspecial;
            }
            else
            {
                return gastoEspecial.GetError();
            }
        }

        /// <summary>
        /// Creates a new record from the arguments. Nothing is loaded first, so every field comes
        /// from the call.
        /// </summary>
        [SoapMethod(SoapAction = @"uri:GastoEspecialManager/SaveGastoEspecial")]
        public Object SaveGastoEspecial(String cuentaContabilidad, String aplicacionDerrama, String nombre, String descripcion, double precioHectarea, String tipoPagador)
        {
            _logger.Info("Entro en SaveGastoEspecial");
            GastoEspecial gasto = new GastoEspecial ();
            _logger.Debug("Creado objeto GastoEspecial");
            // The && chain stops at the first setter that rejects its value, so later setters
            // never run and GetError reports that first rejection. SetTipoPagador sits after the
            // ||, so it runs only when the five setters before it all succeeded. For example, a
            // rejected nombre skips SetAplicacionDerrama, SetPrecioHectarea and SetTipoPagador.
            bool bError = !(gasto.SetCuentaContabilidad(cuentaContabilidad) &&
                gasto.SetDescripcion(descripcion) &&
                gasto.SetNombre(nombre) &&
                gasto.SetAplicacionDerrama(aplicacionDerrama) &&
                gasto.SetPrecioHectarea(precioHectarea)) || !gasto.SetTipoPagador(tipoPagador);

            if (!bError)
            {
                _logger.Debug("Llamo a SaveGastoEspecial");
                // Persisting happens only after every setter accepted its value. bError is reused
                // to hold the save failure.
                bError = !gasto.SaveGastoEspecial();

                if (!bError)
                {
                    return gasto;
                }

            }

            // Reached both when a setter rejected its value and when SaveGastoEspecial returned
            // false. Either way the caller receives GetError().
            _logger.Debug("Error al asignar los set");
            return gasto.GetError();
        }

        /// <summary>
        /// Links one use to the expense. The expense is loaded first, so the entity carries its
        /// stored data into SaveGastoAplicacion. The load result is ignored, and the bool comes
        /// only from the save. ImportarBDVueltas calls this once for each matched use, with
        /// casoEspecial false, so each call reloads the expense.
        /// </summary>
        [SoapMethod(SoapAction = @"uri:GastoEspecialManager/SaveGastoAplicacion")]
        public bool SaveGastoAplicacion(bool casoEspecial, int idUso, int idGastoEspecial)
        {
            GastoEspecial gastoEspecial = new GastoEspecial();
            gastoEspecial.LoadGastoEspecial (idGastoEspecial);
            return gastoEspecial.SaveGastoAplicacion (casoEspecial, idUso, idGastoEspecial);
        }

        /// <summary>
        /// arrayIdParcelas is passed through as a single string and is only logged here. The entity
        /// parses it and decides how the parcels become applications.
        /// </summary>
        [SoapMethod(SoapAction = @"uri:GastoEspecialManager/SaveGastoAplicacionByParcela")]
        public bool SaveGastoAplicacionByParcela(string arrayIdParcelas, int idGastoEspecial)
        {
            _logger.Info("Entro en SaveGastoAplicacionByParcela");
            _logger.Debug("Recibido " + arrayIdParcelas);
            GastoEspecial gastoEspecial = new GastoEspecial();
            gastoEspecial.LoadGastoEspecial(idGastoEspecial);
            bool bOk = gastoEspecial.SaveGastoAplicacionByParcela(arrayIdParcelas);
            return bOk;
        }

        /// <summary>
        /// Removes one expense application. It is loaded by id first, so DeleteGastoAplicacion acts
        /// on the stored row; only the delete's result is returned.
        /// </summary>
        [SoapMethod(SoapAction = @"uri:GastoEspecialManager/DeleteGastoAplicacion")]
        public bool DeleteGastoAplicacion(int idGastoAplicacion)
        {
            GastoAplicacion gastoAplicacion = new GastoAplicacion();
            gastoAplicacion.LoadGastoAplicacion(idGastoAplicacion);
            return gastoAplicacion.DeleteGastoAplicacion();
        }

        /// <summary>
        /// -1 stands in for "no transaction" because the parameter is a plain int. With -1 the
        /// entity keeps its default transaction number. Any other value is set before
        /// LoadGastoEspecial and SaveAllUsos run on the same entity.
        /// </summary>
        [SoapMethod(SoapAction = @"uri:GastoEspecialManager/SaveAllUsos")]
        public bool SaveAllUsos(bool casoEspecial, int idGastoEspecial, int numTransaccion)
        {
            GastoEspecial gastoEspecial = new GastoEspecial();
            if (numTransaccion != -1)  // -1 es como si viene en null
                gastoEspecial.SetNumTransaccion(numTransaccion);
            gastoEspecial.LoadGastoEspecial(idGastoEspecial);
            return gastoEspecial.SaveAllUsos(casoEspecial, idGastoEspecial);
        }
        
        /// <summary>
        /// Changes the price per hectare and propagates it. The four steps run in order: load, set
        /// price, save, refresh uses. True comes back only when all four succeed.
        /// </summary>
        [SoapMethod(SoapAction = @"uri:GastoEspecialManager/RefreshGasto")]
        public bool RefreshGasto(int idGastoEspecial, double precioNuevo)
        {
            GastoEspecial gasto = new GastoEspecial();
            _logger.Debug("entro en refresh gasto");
            // bOk is inverted throughout this method: true means the step just called failed. So
            // !bOk is the "keep going" condition.
            bool bOk = !gasto.LoadGastoEspecial(idGastoEspecial);
            if(!bOk){
                _logger.Debug("Cargado gasto especial");
                // If SetPrecioHectarea rejects the value, bOk becomes true, the nested steps are
                // skipped, and the method falls through to the false return below.
                bOk = !gasto.SetPrecioHectarea(precioNuevo);
                if (!bOk)
                {
                    _logger.Debug("Asignado precio nuevo");
                    // The new price is saved before RefreshUsos runs. If RefreshUsos then fails,
                    // the stored price has already changed but the method still returns false.
                    bOk = !gasto.SaveGastoEspecial();
                    if(!bOk){
                        _logger.Debug("he grabado bien el nuevo precio");
                        // RefreshUsos receives the id as an argument rather than reading it from
                        // the loaded entity.
                        bOk = !gasto.RefreshUsos(idGastoEspecial);
                        if (!bOk)     
                        {
                            return true;
                        }

                    }
                }

                _logger.Debug("Error hacer refresh gasto especial");
                return false;
            }
            _logger.Debug("Error al cargar el gasto especial");
            return false;
        }

        /// <summary>
        /// Every id here is nullable. A null numTransaccion is passed to SetNumTransaccion as is,
        /// unlike SaveAllUsos, which uses -1 to mean none. The transaction number is set before the
        /// load so the whole sequence runs with it.
        /// </summary>
        [SoapMethod(SoapAction = @"uri:GastoEspecialManager/UpdateGastoAplicacionPorEspecial")]
        public bool UpdateGastoAplicacionPorEspecial(int? idGastoAplicacion, bool casoEspecial, int? idUso, int? idGastoEspecial, int? numTransaccion)
        {
            GastoEspecial gastoEspecial = new GastoEspecial();
            gastoEspecial.SetNumTransaccion(numTransaccion);
            gastoEspecial.LoadGastoEspecial(idGastoEspecial);
            return gastoEspecial.UpdateGastoAplicacionPorEspecial(idGastoAplicacion, casoEspecial, idUso, idGastoEspecial);

        }

        /// <summary>
        /// Runs the pending transaction numTransaccion on the loaded expense. The load result is
        /// ignored; the returned bool is EjecutaTransaccion's.
        /// </summary>
        [SoapMethod(SoapAction = @"uri:GastoEspecialManager/EjecutaTransaccion")]
        public bool EjecutaTransaccion(int idGastoEspecial, int numTransaccion)
        {
            GastoEspecial gastoEspecial = new GastoEspecial();
            gastoEspecial.LoadGastoEspecial(idGastoEspecial);
            return gastoEspecial.EjecutaTransaccion(numTransaccion);
        }

        /// <summary>
        /// Unlike SaveGastoEspecial, the stored record is loaded first. A missing id returns the
        /// error without calling any setter.
        /// </summary>
        [SoapMethod(SoapAction = @"uri:GastoEspecialManager/UpdateGastoEspecial")]
        public Object UpdateGastoEspecial(int id, String cuentaContabilidad, String aplicacionDerrama, String nombre, String descripcion, double precioHectarea, String tipoPagador)
        {
            GastoEspecial gasto = new GastoEspecial();
            bool bError = !gasto.LoadGastoEspecial(id);
            if (!bError)
            {
                // All six setters sit in one && group, and the save follows after ||. The save
                // runs only when every setter succeeded. A failure in either a setter or the save
                // gives the GetError() branch below.
                bError = !(gasto.SetCuentaContabilidad(cuentaContabilidad) &&
                    gasto.SetDescripcion(descripcion) &&
                    gasto.SetNombre(nombre) &&
                    gasto.SetAplicacionDerrama(aplicacionDerrama) &&
                    gasto.SetPrecioHectarea(precioHectarea) &&
                    gasto.SetTipoPagador(tipoPagador)) || !gasto.SaveGastoEspecial();
                if (!bError)
                {
                    return gasto;
                }
                else
                {
                    return gasto.GetError();
                }
            }
            else
            {
                return gasto.GetError();
            }
        }

        /// <summary>
        /// Nothing is loaded here. SetId points the entity at the existing id, and every field
        /// comes from the arguments. The transaction number is set first, so the save made below
        /// runs under it.
        /// </summary>
        [SoapMethod(SoapAction = @"uri:GastoEspecialManager/UpdateGastoEspecialTransaccion")]

        public Object UpdateGastoEspecialTransaccion(int id, String cuentaContabilidad, String aplicacionDerrama,
            String nombre, String descripcion, double precioHectarea, String tipoPagador, int idFacturacion, int numTransaccion)
        {
            GastoEspecial gasto = new GastoEspecial();
            gasto.SetNumTransaccion(numTransaccion);
            // SetIdFacturacion sits after the ||, so it runs only when SetId and the six field
            // setters all succeeded.
            bool bError =
                    !(gasto.SetId(id) &&
                    gasto.SetCuentaContabilidad(cuentaContabilidad) &&
                    gasto.SetDescripcion(descripcion) &&
                    gasto.SetNombre(nombre) &&
                    gasto.SetAplicacionDerrama(aplicacionDerrama) &&
                    gasto.SetPrecioHectarea(precioHectarea) &&
                    gasto.SetTipoPagador(tipoPagador)) ||
                    !gasto.SetIdFacturacion(idFacturacion);
                if (!bError)
                {
                    bError = !gasto.SaveGastoEspecial();
                    if (!bError)
                    {
                        return gasto;
                    }
                }
                return gasto.GetError();
            
        }
        /// <summary>
        /// A failed load returns false without attempting the delete.
        /// </summary>
        [SoapMethod(SoapAction = @"uri:GastoEspecialManager/DeleteGastoEspecial")]
        public bool DeleteGastoEspecial(int id)
        {
            GastoEspecial gasto = new GastoEspecial();
            if (gasto.LoadGastoEspecial(id))
                return gasto.DeleteGastoEspecial();
            else
                return false;
        }

        /// <summary>
        /// Returns the expense's applications as built by the entity. The load result is ignored,
        /// so an unknown id reaches GetGastosAplicacionPorEspecial unloaded.
        /// </summary>
        [SoapMethod(SoapAction = @"uri:GastoEspecialManager/GetGastosAplicacionPorEspecial")]
        public GastoAplicacion[] GetGastosAplicacionPorEspecial(int id)
        {
            GastoEspecial gasto = new GastoEspecial();
            gasto.LoadGastoEspecial(id);
            return gasto.GetGastosAplicacionPorEspecial ();
        }

        /// <summary>
        /// Lists the uses an expense was applied to, with their parcel, use type, applied amount,
        /// active flag and one payer. tipoUsuario chooses the payer column: "agua" joins the water
        /// user, "arrendatario" the tenant, and any other value, null included, falls to default
        /// and joins the expense payer.
        /// </summary>
        [SoapMethod(SoapAction = @"uri:GastoEspecialManager/GetGastosAplicacion")]
         public Object GetGastosAplicacion(int id, string tipoUsuario)
        {
            // The payer name joins apellido1, apellido2 and nombre with ||. coalesce keeps a
            // missing second surname or name from nulling the whole string under standard SQL null
            // concatenation. usoactivo is true when the left join finds a uso_activo row for the
            // use.
            String columns = "gasto_aplicacion.id as id, parcela.id_catastro as idcatastro, uso.tipo as tipo,(usuario.apellido1 || ' ' || coalesce(usuario.apellido2,'') || ' ' || coalesce(usuario.nombre,'')) as usuario, gasto_aplicacion.total_gasto, (CASE WHEN uso_activo.id_uso is null THEN false ELSE true END) as usoactivo";
            // usuario is listed with a comma and has no join condition here. The especif fragment
            // built below supplies its only link to uso, so it must always be appended.
            String tablas = " parcela, uso left join uso_activo on uso_activo.id_uso = uso.id, gasto_aplicacion, usuario";
            String criterio = "uso.id_parcela = parcela.id AND uso.id = gasto_aplicacion.id_uso AND gasto_aplicacion.id_gasto_especial= " + id;
            String group = "usuario.apellido1, usuario.apellido2, usuario.nombre, parcela.id_catastro";
            string especif = "";
            switch (tipoUsuario)
            {
                case "agua":
                    especif = " AND uso.id_usuario_agua = usuario.id";
                    break;
                case "arrendatario":
                    especif = " AND uso.id_usuario_arrendatario = usuario.id";
                    break;
                default:
                    especif = " AND uso.id_usuario_gastos = usuario.id";
                    break;

            }

            Uso uso = new Uso();

            // The criterion and especif go in as one where fragment. Whatever GenerarAllUsosQuery
            // returns is handed to the caller unchanged.
            object res = uso.GenerarAllUsosQuery(columns, tablas, criterio + especif, group);
            
            

            return res;
        }

        /// <summary>
        /// Lists the applications billed on one invoice, ordered by id. The array comes straight
        /// from LoadGastoAplicacion.
        /// </summary>
        [SoapMethod(SoapAction = @"uri:GastoEspecialManager/GetGastosAplicacionByFactura")]
        public Object GetGastosAplicacionByFactura(int idFactura)
        {
            ListaGastosAplicacion listaGastos = new ListaGastosAplicacion();
            String where = "id_factura = " + idFactura;
            listaGastos.SetWhere(where);
            listaGastos.SetOrderBy("id");
            listaGastos.EjecutaSelect();
            GastoAplicacion[] res = listaGastos.LoadGastoAplicacion();
            return res;
        }

        /// <summary>
        /// Tells whether any application refers to this expense. LoadGastoAplicacion's result
        /// decides it: only null counts as none, and any array, even an empty one, gives true.
        /// </summary>
        [SoapMethod(SoapAction = @"uri:GastoEspecialManager/ExistenGastosAplicacion")]
        public bool ExistenGastosAplicacion(int idGasto)
        {
            ListaGastosAplicacion listaGastos = new ListaGastosAplicacion();
            String where = "id_gasto_especial = " + idGasto;
            listaGastos.SetWhere(where);
            listaGastos.SetOrderBy("id");
            listaGastos.EjecutaSelect();
            GastoAplicacion [] tenemosAlguno = listaGastos.LoadGastoAplicacion();
            if(tenemosAlguno == null)
                return false;
            return true;
        }
        
        /// <summary>
        /// where must not be null, because .Length is read on it. An empty string means no filter,
        /// and every expense comes back ordered by id.
        /// </summary>
        [SoapMethod(SoapAction = @"uri:GastoEspecialManager/GetLista")]
        public GastoEspecial [] GetLista(string where)
        {
            ListaGastosEspeciales gastosEspeciales = new ListaGastosEspeciales ();

            if ( where.Length > 0)
            {
                gastosEspeciales.SetWhere (where);
            }
            gastosEspeciales.SetOrderBy("id");
            gastosEspeciales.EjecutaSelect ();
            GastoEspecial[] cuantosGastosEspeciales = gastosEspeciales.LoadGastoEspecial ();
            return cuantosGastosEspeciales;
        }

        /// <summary>
        /// Assigns an expense to a billing run. The return of SetIdFacturacion is not checked, so
        /// success depends only on the load and the save.
        /// </summary>
        [SoapMethod(SoapAction = @"uri:GastoEspecialManager/SetFacturacionGastoEspecial")]
        public Object SetFacturacionGastoEspecial(int id, int idFacturacion)
        {
            GastoEspecial gasto = new GastoEspecial();
            bool bError = !gasto.LoadGastoEspecial(id);
            if (!bError)
            {
                gasto.SetIdFacturacion(idFacturacion);

                bError = !gasto.SaveGastoEspecial();
                if (!bError)
                    return gasto;
            }
            return gasto.GetError();

        }

        /// <summary>
        /// Counts the invoice's applied uses that have no uso_activo row. The left join leaves
        /// uso_activo.id_uso null for those uses. True means at least one inactive use is billed on
        /// idFactura.
        /// </summary>
        [SoapMethod(SoapAction = @"uri:GastoEspecialManager/existeUsosInactivosEnFactura")]
        public bool existeUsosInactivosEnFactura(int idFactura)
        {
            String columns = "count(uso.id)";
            string tablas = "gasto_aplicacion, uso LEFT JOIN uso_activo ON uso.id = uso_activo.id_uso ";
            String criterio = " uso_activo.id_uso is null AND uso.id = gasto_aplicacion.id_uso AND gasto_aplicacion.id_factura = " + idFactura;
            ArrayList numRecords = new ArrayList();
            // CapaNegocioBase is used only for its database member. The select, from and where
            // parts are set separately, and EjecutaSelect returns an ArrayList of Hashtable rows.
            CapaNegocioBase obj = new CapaNegocioBase();
            obj.database.SetSelect(columns);
            obj.database.SetFrom(tablas);
            obj.database.SetWhere(criterio);
            numRecords = obj.database.EjecutaSelect();
            // An aggregate count always yields one row, so index 0 exists. The database layer
            // names the column after the expression: count(uso.id) becomes count_uso_id.
            Hashtable fila = (Hashtable)numRecords[0];
            int cont = Convert.ToInt32(fila["count_uso_id"].ToString());
            if (cont == 0)
            {
                return false;
            }
            return true;

        }

        /// <summary>
        /// Este metodo se encarga de recoger los datos de a bd access de vueltas para parsearlos a un estandar para la importacion en la aplicacion
        /// y relelar las cosas que no estan perfectas.
        /// </summary>
        [SoapMethod(SoapAction = @"uri:GastoEspecialManager/ImportarBDVueltas")]
        public string ImportarBDVueltas(int idGastoEspecial, int numTransaccion, int vuelta)
        {
            // The caller gets "errorfile" when the upload is absent. Otherwise it gets the result
            // workbook's name, relative to Utilidades.GetPathTmp(), once all rows of the round are
            // processed.
            _logger.Info("Entro en ImportarBDVueltas");
            string resultado = "nothing";
            // The Access file is expected under a fixed name in the upload folder. It must be
            // uploaded before this call, or the method returns "errorfile" without touching the
            // database.
            string localizacion = Utilidades.GetPathUPLOAD() + "vueltas.mdb";
            if (System.IO.File.Exists(localizacion))
            {
                //creo el listado de mensajes que volvera al html
                List<MsgVueltas> lstErrors = new List<MsgVueltas>();
                List<MsgVueltas> lstOks = new List<MsgVueltas>();


                
                _logger.Debug("Conectar a la base de datos");

                // Creamos la conexion
                String provider = "Provider = Microsoft.ACE.OLEDB.12.0;data source =" + localizacion + ";";
                // The connection string uses the ACE OLE DB 12.0 provider, which must be installed
                // on the server. The same connection serves the riegos reader and each parcel
                // lookup inside the loop.
                System.Data.OleDb.OleDbConnection myConnection = new System.Data.OleDb.OleDbConnection(provider);
                myConnection.Open();

                //Recupero del datos base base de access todos los datos correspondientes a riegos.
                _logger.Debug("Recupero los valores de riegos");
                // vuelta is an int, so only rows of that round are read from riegos.
                string query = "select * from riegos where vuelta=" + vuelta;
                System.Data.OleDb.OleDbCommand dbCommand = new System.Data.OleDb.OleDbCommand(query, myConnection);
                System.Data.OleDb.OleDbDataReader dr = dbCommand.ExecuteReader();

                //inicializo variables
                string idcatastroVueltas = "";
                // These two hold the Access parcel's cadastre id and irrigated surface for the
                // messages. They are declared outside the loop, so if a parcel lookup returns no
                // rows, a row's message shows the values left by the previous row.
                double supRiegoPVueltas = 0;

                //recorro uno a uno.
                while (dr.Read())
                {

                    //si ha venido usoparcela
                    if (Convert.ToInt32(dr["idusoparcela"]) > 0)
                    {
                        // A positive idusoparcela sends the row down the use path. Zero or
                        // negative sends it to the parcel path in the else branch. Checks on the
                        // use path run in order: use exists in uso_agricola, use not yet in this
                        // expense, equal surface, use active. The first check that fails picks the
                        // error message.
                        int idUso = Convert.ToInt32(dr["idusoparcela"]);

                        //recupero valores de parcela segun los usos que tenemos en la base de access
                        String query2 = "select Parcelas_Catastrales.* from Parcelas_Catastrales inner join usoparcela on Parcelas_Catastrales.IdParcela=usoparcela.Idparcela where usoparcela.Iduso=" + idUso;
                        System.Data.OleDb.OleDbCommand dbCommand2 = new System.Data.OleDb.OleDbCommand(query2, myConnection);
                        System.Data.OleDb.OleDbDataReader dr2 = dbCommand2.ExecuteReader();
                        // Should the join return several parcels, the last row read wins.
                        while (dr2.Read())
                        {
                            //asigno los valores de catastros y supRiego de la parcela que son var de ambito en el metodo
                            idcatastroVueltas = Convert.ToString(dr2["IdCatastro"]);
                            supRiegoPVueltas = Convert.ToDouble(dr2["SupRiego"]);
                        }

                        //existe el uso  en ador
                        if (existeUsoEnAdor(idUso))
                        {
                            //si no existe en el gasto
                            if (!existeUsoEnGasto(idUso, idGastoEspecial))
                            {
                                //si coincide la superficie
                                double superficieRiegos = Convert.ToDouble(dr["superficie"]);
                                // Equality is exact double ==. A riego surface of 2.5 against a
                                // uso_agricola surface of 2.5 matches, while 2.5 against 2.4999
                                // goes to the error list.
                                if (coincideSuperficie(idUso, superficieRiegos))
                                {

                                    // ademas comprobar que esta activo
                                    if (ExisteUsoEnAdorActivo(idUso))
                                    {
                                        // This is the public SaveGastoAplicacion of this class, so
                                        // the expense is reloaded before the use is linked.
                                        if (SaveGastoAplicacion(false, idUso, idGastoEspecial))
                                        {
                                            lstOks.Add(asignarMensajesUso("Riego insertado Correctamente Existe Uso Exactamente igual", true, dr, idcatastroVueltas, supRiegoPVueltas));
                                            resultado += "B /-/ ";


                                        }
                                        else
                                        {
                                            lstErrors.Add(asignarMensajesUso("No se ha podido insertar el uso en el gasto especial", false, dr, idcatastroVueltas, supRiegoPVueltas));
                                            resultado = resultado + "E1_" + idUso + " /-/ ";

                                        }

                                    }
                                    else
                                    {
                                        lstErrors.Add(asignarMensajesUso("El Uso Regado Ya no esta ACTIVO No se ha podido insertar el uso en el gasto especial", false, dr, idcatastroVueltas, supRiegoPVueltas));
                                        resultado = resultado + "E5_" + idUso + " /-/ ";
                                    }

                                }
                                else
                                {
                                    lstErrors.Add(asignarMensajesUso("Riego no Insertado por Superficie Uso no Coincidente", false, dr, idcatastroVueltas, supRiegoPVueltas));
                                    resultado = resultado + "E2_" + idUso + "_" + Convert.ToDouble(dr["superficie"]) + " /-/ ";
                                }



                            }
                            else
                            {
                                lstErrors.Add(asignarMensajesUso("Riego No Insertado ya existe en el gasto especial ese uso", false, dr, idcatastroVueltas, supRiegoPVueltas));
                                resultado = resultado + "E3_" + idUso + "_" + idcatastroVueltas + " /-/ ";

                            }
                        }
                        else
                        {
                            //se concatena en el string resultado cada fila que no se ha podido insertar
                            lstErrors.Add(asignarMensajesUso("Riego No Insertado no existe el uso en Ador 2", false, dr, idcatastroVueltas, supRiegoPVueltas));
                            resultado = resultado + "E4_" + idUso + "_" + idcatastroVueltas + " /-/ ";
                        }
                    }
                    else
                    {
                        // busco la parcela que tiene ador 2 en vez de usar el iduso
                        int idParcela = Convert.ToInt32(dr["idparcela"]);
                        //recupero valores de parcela segun los usos que tenemos en la base de access
                        String query2 = "select Parcelas_Catastrales.* from Parcelas_Catastrales where Parcelas_Catastrales.IdParcela=" + idParcela;
                        System.Data.OleDb.OleDbCommand dbCommand2 = new System.Data.OleDb.OleDbCommand(query2, myConnection);
                        System.Data.OleDb.OleDbDataReader dr2 = dbCommand2.ExecuteReader();
                        while (dr2.Read())
                        {
                            //asigno los valores de catastros y supRiego de la parcela que son var de ambito en el metodo
                            idcatastroVueltas = Convert.ToString(dr2["IdCatastro"]);
                            supRiegoPVueltas = Convert.ToDouble(dr2["SupRiego"]);
                        }

                        if (existeParcelaEnAdor(idParcela))
                        {

                            // One use of the parcel already in this expense is enough to reject
                            // the whole row.
                            if (!existeParcelaEnGasto(idParcela, idGastoEspecial))
                            {
                                //si coincide la superficie
                                double superficieRiegos = Convert.ToDouble(dr["superficie"]);
                                // The riego surface must exactly equal the sum of the parcel's
                                // uso_agricola surfaces. For example, uses of 1.2 and 0.8 sum to
                                // 2.0 and match a riego of 2.0.
                                if (coincideSuperficieParcela(idParcela, superficieRiegos))
                                {

                                    // si llegamos aqui es parcela no insertada, recorremos todos los usos de esa
                                    // parcela para aplicar el gasto a todos ellos
                                    ParcelaManager pm = new ParcelaManager();
                                    // Each use is saved separately, and a failure does not stop
                                    // the loop. A parcel can therefore end partly applied, with
                                    // one error message per failed use and no success row.
                                    UsoAgricola [] usosAgricolas = (UsoAgricola [])pm.GetUsosAgricolas(idParcela);
                                    bool insertParcela = true;
                                    foreach (UsoAgricola ua in usosAgricolas)
                                    {

                                        if (!SaveGastoAplicacion(false, ua.GetId().Value, idGastoEspecial))
                                        {
                                            insertParcela = false;
                                            lstErrors.Add(asignarMensajesParcela("Riego No Insertado No se ha podido insertar el uso con superficie " + ua.GetSuperficie().ToString() + " de la Parcela en Ador 2", false, dr, idcatastroVueltas, supRiegoPVueltas));
                                            resultado = resultado + "EP4_" + idParcela +  "_" + idcatastroVueltas +  "_" + ua.GetId().Value + " /-/ ";
                                        }
                                    }
                                    // A success row is written only when no use failed. With no
                                    // agricultural uses returned, insertParcela stays true and a
                                    // success row is still added.
                                    if (insertParcela)
                                    {
                                        lstOks.Add(asignarMensajesParcela("Riego insertado Correctamente Existe Parcela exactamente igual", true, dr, idcatastroVueltas, supRiegoPVueltas));
                                        resultado = resultado + "BPPP_" + idParcela + " /-/ ";
                                    }

                                }
                                else
                                {
                                    lstErrors.Add(asignarMensajesParcela("Riego No Insertado No Coincide la Superficie del riego con el total de los usos de la Parcela de Ador 2", false, dr, idcatastroVueltas, supRiegoPVueltas));
                                    resultado = resultado + "EP3_" + idParcela + "_" + idcatastroVueltas + "_" +  Convert.ToDouble(dr["superficie"]) + " /-/ ";

                                }

                            }
                            else
                            {
                                lstErrors.Add(asignarMensajesParcela("Riego No Insertado Existe 1 o mas Usos de la Parcela Regada en el Gasto Especial", false, dr, idcatastroVueltas, supRiegoPVueltas));
                                resultado = resultado + "EP2_" + idParcela + "_" + idcatastroVueltas + " /-/ ";

                            }
                        }
                        else
                        {
                            lstErrors.Add(asignarMensajesParcela("Riego No Insertado no existe la parcela en Ador 2", false, dr, idcatastroVueltas, supRiegoPVueltas));
                            resultado = resultado + "EP1_" + idParcela + "_" + idcatastroVueltas + " /-/ ";
                        }
                    }
                }

                // genero excel con los resultados de la importacion del gasto y retorno el nombre del fichero.
                resultado = GenerarExcelResultadoImportacion(lstErrors, lstOks);

                // Cerramos la conexion con la base access
                myConnection.Close();
            }
            else
            {
                resultado = "errorfile";
            }
            _logger.Info("antes devolver mensaje");
            return resultado;
        }

        /// <summary>
        /// Writes the import outcome as two sheets, Errores then Aciertos, with the same eleven
        /// columns. The file goes into the temporary folder. Only the bare name comes back, so the
        /// caller must rebuild the path with Utilidades.GetPathTmp().
        /// </summary>
        private string GenerarExcelResultadoImportacion(List<MsgVueltas> lstErrors, List<MsgVueltas> lstOks)
        {
            //Inicializo documento excel para obtener el resultado de la importacion
            string nameFile = "ResultadoImportacionVueltas" + System.DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".xlsx";
            string nameFileWithPath = Utilidades.GetPathTmp() + nameFile;
            _logger.Info("Ya genero el nombre y antes de generar documento xls " + nameFileWithPath);
            UtilidadesExcel uex = new UtilidadesExcel();
            uex.SetNameFileXls(nameFileWithPath);
            _logger.Info("inicializado documento excel");

            //creo hoja de errores.
            uex.AddSheet("Errores");
            _logger.Debug("Cabeceras Errores");
            // Row 1 holds the headers. The message at position i in a list goes on row i + 2.
            int fila = 1;
            uex.AddCellData(0, fila, "IdRiego", true);
            uex.AddCellData(1, fila, "IdUsoParcela", true);
            uex.AddCellData(2, fila, "IdParcela", true);
            uex.AddCellData(3, fila, "SuperficieRiego", true);
            uex.AddCellData(4, fila, "FechaRiego", true);
            uex.AddCellData(5, fila, "IdCatastro-Vueltas", true);
            uex.AddCellData(6, fila, "Sup Riego Parcela Vueltas", true);
            uex.AddCellData(7, fila, "IdCatastro-Ador 2", true);
            uex.AddCellData(8, fila, "Sup Riego Parcela Ador 2", true);
            uex.AddCellData(9, fila, "Pagador Agua Ador 2", true);
            uex.AddCellData(10, fila, "Mensaje-Error", true);

            _logger.Debug("Datos Errores");
            foreach (MsgVueltas msg in lstErrors)
            {
                //recuerdo que las columnas tienen que ser las mismas que las que estan presentadas en la plantilla de ador de vueltas
                fila ++;
                uex.AddCellData(0, fila, msg.idRiego, false, "#,0");
                // -1 marks the id that does not apply to the message: use messages set idParcela
                // to -1 and parcel messages set idUsoParcela to -1. The matching cell stays empty.
                if (msg.idUsoParcela != -1)
                { uex.AddCellData(1, fila, msg.idUsoParcela, false, "#,0"); }
                if (msg.idParcela != -1)
                { uex.AddCellData(2, fila, msg.idParcela, false, "#,0"); }
                uex.AddCellData(3, fila, msg.superficieUso, false, "#,0.0000");
                uex.AddCellData(4, fila, msg.fechaRiego.ToShortDateString(), false);
                uex.AddCellData(5, fila, msg.idcatastroVueltas, false);
                uex.AddCellData(6, fila, msg.superficieParcelaVueltas, false, "#,0.0000");
                uex.AddCellData(7, fila, msg.idCatastro, false);
                uex.AddCellData(8, fila, msg.superficieParcela, false, "#,0.0000");
                uex.AddCellData(9, fila, msg.pagadorAguaAdor, false);
                uex.AddCellData(10, fila, msg.mensaje, false);
                
            }

            //creo hoja de aciertos
            _logger.Debug("Cabeceras Aciertos");
            uex.AddSheet("Aciertos");
            // The row counter restarts for the second sheet so its headers again sit on row 1.
            fila = 1;
            uex.AddCellData(0, fila, "IdRiego", true);
            uex.AddCellData(1, fila, "IdUsoParcela", true);
            uex.AddCellData(2, fila, "IdParcela", true);
            uex.AddCellData(3, fila, "SuperficieRiego", true);
            uex.AddCellData(4, fila, "FechaRiego", true);
            uex.AddCellData(5, fila, "IdCatastro-Vueltas", true);
            uex.AddCellData(6, fila, "Sup Riego Parcela Vueltas", true);
            uex.AddCellData(7, fila, "IdCatastro-Ador 2", true);
            uex.AddCellData(8, fila, "Sup Riego Parcela Ador 2", true);
            uex.AddCellData(9, fila, "Pagador Agua Ador 2", true);
            uex.AddCellData(10, fila, "Mensaje-Ador", true);

            _logger.Debug("Datos Aciertos");
            foreach (MsgVueltas msg in lstOks)
            {
                
                //recuerdo que las columnas tienen que ser las mismas que las que estan presentadas en la plantilla de ador de vueltas
                fila ++;
                uex.AddCellData(0, fila, msg.idRiego, false, "#,0");
                if (msg.idUsoParcela != -1)
                { uex.AddCellData(1, fila, msg.idUsoParcela, false, "#,0"); }
                if (msg.idParcela != -1)
                { uex.AddCellData(2, fila, msg.idParcela, false, "#,0"); }
                uex.AddCellData(3, fila, msg.superficieUso, false, "#,0.0000");
                uex.AddCellData(4, fila, msg.fechaRiego.ToShortDateString(), false);
                uex.AddCellData(5, fila, msg.idcatastroVueltas, false);
                uex.AddCellData(6, fila, msg.superficieParcelaVueltas, false, "#,0.0000");
                uex.AddCellData(7, fila, msg.idCatastro, false);
                uex.AddCellData(8, fila, msg.superficieParcela, false, "#,0.0000");
                uex.AddCellData(9, fila, msg.pagadorAguaAdor, false);
                uex.AddCellData(10, fila, msg.mensaje, false);
       
            }

            // guardo el documento excel.
            _logger.Debug("Grabar fichero Excel");
            // One save writes both sheets. Nothing reaches disk before this call.
            uex.SaveExcelFile();

            return nameFile;
        }


        /// <summary>
        /// Builds the message for a parcel-path row. It copies the current riego row from the
        /// reader, then adds the application database's cadastre id, irrigated surface and water
        /// payers for that parcel. Only uses with a uso_activo row are joined. With none, the
        /// defaults "no existe", 0 and an empty payer are kept.
        /// </summary>
        private MsgVueltas asignarMensajesParcela(string mensaje, bool estado, System.Data.OleDb.OleDbDataReader dr, string idcatastroVueltas, double supRiegoPVueltas)
        {
            MsgVueltas msg = new MsgVueltas();
            msg.idRiego = Convert.ToInt32(dr["id"]);
            msg.idUsoParcela = -1;
            msg.idParcela = Convert.ToInt32(dr["idparcela"]);
            msg.superficieUso = Convert.ToDouble(dr["superficie"]);
            msg.vuelta = Convert.ToInt32(dr["vuelta"]);
            msg.mensaje = mensaje;
            msg.estadoImportacion = estado;
            msg.fechaRiego = Convert.ToDateTime(dr["fecha"]);
            msg.idcatastroVueltas = idcatastroVueltas;
            msg.superficieParcelaVueltas = supRiegoPVueltas;
            //sacar informacion de ador 2
            String columns2 = "distinct parcela.*, usuario.id as userid, usuario.apellido1, usuario.apellido2, usuario.nombre";
            String tablas2 = " uso inner join parcela on uso.id_parcela = parcela.id inner join uso_activo on uso.id = uso_activo.id_uso inner join usuario on uso.id_usuario_agua = usuario.id ";
            String criterio2 = " parcela.id = " + Convert.ToInt32(dr["idparcela"]);
           
            CapaNegocioBase obj2 = new CapaNegocioBase();
            ArrayList numRecords2 = new ArrayList();
            obj2.database.SetSelect(columns2);
            obj2.database.SetFrom(tablas2);
            obj2.database.SetWhere(criterio2);
            numRecords2 = obj2.database.EjecutaSelect();
            string idCatastro = "no existe";
            double SupRiego = 0;
            string pagador = "";
            if (numRecords2.Count > 0)
            {
                // All rows share the same parcel because the criterion fixes parcela.id. So
                // cadastre and surface are taken from the first row.
                Hashtable fila2 = (Hashtable)numRecords2[0];
                idCatastro = fila2["id_catastro"].ToString();
                SupRiego = Convert.ToDouble(fila2["sup_riego"].ToString());
                // recorro el numRecords para concatenar los pagadores.
                int ultimouser = 0;
                // Payers are appended with a trailing space. A row is skipped when its userid
                // equals the one just added, so users 7, 7, 9 give two names.
                for (int i = 0; i < numRecords2.Count; i++)
                {
                    fila2 = (Hashtable)numRecords2[i];
                    int iduser = Convert.ToInt32(fila2["userid"].ToString());
                    if (ultimouser != iduser)
                    {
                        pagador = pagador + fila2["apellido1"].ToString() + " " + fila2["apellido2"].ToString() + " " + fila2["nombre"].ToString() + " ";
                        ultimouser = iduser;
                    }
                }

            }
            msg.idCatastro = idCatastro;
            msg.superficieParcela = SupRiego;
            msg.pagadorAguaAdor = pagador;
            return msg;
        }
        /// <summary>
        /// Sums the uso_agricola surfaces of every use of the parcel and compares the sum with the
        /// riego surface using exact double equality. The database layer names the sum column
        /// sum_uso_agricola_superficie.
        /// </summary>
        private bool coincideSuperficieParcela(int idParcela, double superficieRiego)
        {
            String columns = "sum(uso_agricola.superficie)";
            string tablas = "uso inner join uso_agricola on uso.id = uso_agricola.id_uso inner join parcela on uso.id_parcela = parcela.id";
            String criterio = "uso.id_parcela=" + idParcela;
            ArrayList numRecords = new ArrayList();
            CapaNegocioBase obj = new CapaNegocioBase();
            obj.database.SetSelect(columns);
            obj.database.SetFrom(tablas);
            obj.database.SetWhere(criterio);
            numRecords = obj.database.EjecutaSelect();
            if (numRecords.Count > 0)
            {
                Hashtable fila = (Hashtable)numRecords[0];
                double sum = double.Parse(fila["sum_uso_agricola_superficie"].ToString());
                if (sum == superficieRiego)
                {
                    return true;
                }
                else { return false; }
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// True when any use of the parcel already has an application in this expense.
        /// </summary>
        private bool existeParcelaEnGasto(int idParcela, int idGastoEspecial)
        {
            String columns = "gasto_aplicacion.*";
            string tablas = "gasto_aplicacion inner join uso on gasto_aplicacion.id_uso = uso.id";
            String criterio = "uso.id_parcela=" + idParcela + " AND id_gasto_especial = " + idGastoEspecial;
            ArrayList numRecords = new ArrayList();
            CapaNegocioBase obj = new CapaNegocioBase();
            obj.database.SetSelect(columns);
            obj.database.SetFrom(tablas);
            obj.database.SetWhere(criterio);
            numRecords = obj.database.EjecutaSelect();
            if (numRecords.Count > 0)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Builds the message for a use-path row. It reads the parcel's cadastre id and irrigated
        /// surface and the use's water user through the use id. Use activity is not checked here,
        /// and the first row is taken. Without a match it keeps "no existe", 0 and an empty payer.
        /// </summary>
        private MsgVueltas asignarMensajesUso(string mensaje, bool estado, System.Data.OleDb.OleDbDataReader dr, string idcatastroVueltas, double supRiegoPVueltas)
        {
            MsgVueltas msg = new MsgVueltas();
            msg.idRiego = Convert.ToInt32(dr["id"]);
            msg.idUsoParcela = Convert.ToInt32(dr["idusoparcela"]);
            msg.idParcela = -1;
            msg.superficieUso = Convert.ToDouble(dr["superficie"]);
            msg.vuelta = Convert.ToInt32(dr["vuelta"]);
            msg.mensaje = mensaje;
            msg.estadoImportacion = estado;
            msg.fechaRiego = Convert.ToDateTime(dr["fecha"]);
            msg.idcatastroVueltas = idcatastroVueltas;
            msg.superficieParcelaVueltas = supRiegoPVueltas;
            //sacar informacion de ador 2
            String columns2 = "parcela.*, usuario.apellido1, usuario.apellido2, usuario.nombre";
            String tablas2 = " parcela inner join (uso inner join usuario on uso.id_usuario_agua = usuario.id) on parcela.id = uso.id_parcela";
            String criterio2 = " uso.id = " + Convert.ToInt32(dr["idusoparcela"]);
            CapaNegocioBase obj2 = new CapaNegocioBase();
            ArrayList numRecords2 = new ArrayList();
            obj2.database.SetSelect(columns2);
            obj2.database.SetFrom(tablas2);
            obj2.database.SetWhere(criterio2);
            numRecords2 = obj2.database.EjecutaSelect();
            string idCatastro = "no existe";
            double SupRiego = 0;
            string pagador = "";
            if (numRecords2.Count > 0)
            {
                Hashtable fila2 = (Hashtable)numRecords2[0];
                idCatastro = fila2["id_catastro"].ToString();
                SupRiego = Convert.ToDouble(fila2["sup_riego"].ToString());
                pagador = fila2["apellido1"].ToString() + " " + fila2["apellido2"].ToString() + " " + fila2["nombre"].ToString();
            }
            msg.idCatastro = idCatastro;
            msg.superficieParcela = SupRiego;
            msg.pagadorAguaAdor = pagador;
            return msg;
        }
        /// <summary>
        /// A use counts as active when uso_activo holds at least one row for it.
        /// </summary>
        private bool ExisteUsoEnAdorActivo(int idUso)
        {
            String columns = "uso_activo.*";
            string tablas = "uso_activo";
            String criterio = "id_uso=" + idUso;
            ArrayList numRecords = new ArrayList();
            CapaNegocioBase obj = new CapaNegocioBase();
            obj.database.SetSelect(columns);
            obj.database.SetFrom(tablas);
            obj.database.SetWhere(criterio);
            numRecords = obj.database.EjecutaSelect();
            if (numRecords.Count > 0)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Compares only the first uso_agricola row of the use with the riego surface, using exact
        /// double equality. A use with no such row gives false.
        /// </summary>
        private bool coincideSuperficie(int idUso, double superficieRiegos)
        {
            String columns = "uso_agricola.*";
            string tablas = "uso_agricola";
            String criterio = "id_uso=" + idUso;
            ArrayList numRecords = new ArrayList();
            CapaNegocioBase obj = new CapaNegocioBase();
            obj.database.SetSelect(columns);
            obj.database.SetFrom(tablas);
            obj.database.SetWhere(criterio);
            numRecords = obj.database.EjecutaSelect();
            if (numRecords.Count > 0)
            {
                Hashtable fila = (Hashtable)numRecords[0];
                double sup = double.Parse(fila["superficie"].ToString());
                if (sup == superficieRiegos)
                {
                    return true;
                }
                else { return false; }
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// True when this use already has an application in this expense. Duplicates are rejected
        /// before any insert.
        /// </summary>
        private bool existeUsoEnGasto(int idUso, int idGastoEspecial)
        {
            String columns = "gasto_aplicacion.*";
            string tablas = "gasto_aplicacion";
            String criterio = "id_uso=" + idUso + " AND id_gasto_especial = " + idGastoEspecial;
            ArrayList numRecords = new ArrayList();
            CapaNegocioBase obj = new CapaNegocioBase();
            obj.database.SetSelect(columns);
            obj.database.SetFrom(tablas);
            obj.database.SetWhere(criterio);
            numRecords = obj.database.EjecutaSelect();
            if (numRecords.Count > 0)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Existence is tested on uso_agricola, not on uso. A use without an agricultural row
        /// counts as missing and gets that error message.
        /// </summary>
        private bool existeUsoEnAdor(int idUso)
        {

            String columns = "uso_agricola.*";
            string tablas = "uso_agricola";
            String criterio = "id_uso=" + idUso;
            ArrayList numRecords = new ArrayList();
            CapaNegocioBase obj = new CapaNegocioBase();
            obj.database.SetSelect(columns);
            obj.database.SetFrom(tablas);
            obj.database.SetWhere(criterio);
            numRecords = obj.database.EjecutaSelect();
            if (numRecords.Count > 0)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// True when the parcel id exists in the application's parcela table.
        /// </summary>
        private bool existeParcelaEnAdor(int idParcela)
        {
            String columns = "parcela.*";
            string tablas = "parcela";
            String criterio = "id=" + idParcela;
            ArrayList numRecords = new ArrayList();
            CapaNegocioBase obj = new CapaNegocioBase();
            obj.database.SetSelect(columns);
            obj.database.SetFrom(tablas);
            obj.database.SetWhere(criterio);
            numRecords = obj.database.EjecutaSelect();
            if (numRecords.Count > 0)
            {
                return true;
            }

            return false;
        }
    }
    }
