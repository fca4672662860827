/*
 * Exposes SOAP/remoting operations over UsoPrecario records. They load, create, update, delete,
 * merge, split and replace usos, list them by various filters, and compute superficie totals per
 * parcela. Most operations create their own UsoPrecario or list objects and delegate database work
 * to them. They return either the loaded object(s) or the value of GetError, so callers must check
 * the runtime type of a System.Object result. Write paths share one pattern: stage changes under a
 * transaction number, then commit with EjecutaTransaccion. Listing methods build FROM and WHERE
 * fragments and pass them to two private helpers that add the join to uso and uso_activo.
 */
using System;
using System.Runtime.Remoting.Metadata;
using log4net;

namespace QUAVALIO
{
    /// <summary>
    /// MarshalByRefObject lets remoting clients call this class by reference, and the SoapType and
    /// SoapMethod attributes fix the XML namespace and SOAP action of each exposed method. The
    /// class holds no per-instance state, so each call works only on objects it creates itself.
    /// </summary>
    [SoapType(XmlNamespace = "uri:UsoPrecarioManager")]
    public class UsoPrecarioManager : MarshalByRefObject
    {
        /// <summary>
        /// Shared by all instances; used to trace the fill-in, split and replace paths.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger("UsoPrecarioManager");
        public UsoPrecarioManager() { }

        /// <summary>
        /// Returns the loaded UsoPrecario when LoadUsoPrecario(id) succeeds, otherwise the GetError
        /// result of that same object, so the result type differs between success and failure.
        /// </summary>
        [SoapMethod(SoapAction = "uri:UsoPrecarioManager/LoadUsoPrecario")]
        public System.Object LoadUsoPrecario(int id)
        {
            UsoPrecario up = new UsoPrecario();
            
            if (up.LoadUsoPrecario(id))
                return up;
            return up.GetError();
        }

        /// <summary>
        /// Copies textual field values onto uso and returns the same instance. An empty string
        /// leaves that field untouched, so only some fields need to be supplied. A null string
        /// throws NullReferenceException at .Length, and non-numeric text makes Double.Parse or
        /// Int32.Parse throw FormatException. Double.Parse follows the current culture, so "0,5"
        /// and "0.5" parse differently depending on the locale.
        /// </summary>
        public UsoPrecario InsertarSet(UsoPrecario uso, string CoefAmortizacion, string Parcela, string PuntoHidrante, string UsuarioAgua, string UsuarioArrendatario, string UsuarioGastos)
        {   
            if (CoefAmortizacion.Length > 0)
            {
                uso.SetCoefAmortizacion(Double.Parse(CoefAmortizacion));
            }
            if (Parcela.Length > 0)
            {
                uso.SetParcela(Int32.Parse(Parcela));
            }
            if (PuntoHidrante.Length > 0)
            {
                uso.SetPuntoHidrante(Int32.Parse(PuntoHidrante));
            }
            if (UsuarioAgua.Length > 0)
            {
                uso.SetUsuarioAgua(Int32.Parse(UsuarioAgua));
            }
            if (UsuarioArrendatario.Length > 0)
            {
                uso.SetUsuarioArrendatario(Int32.Parse(UsuarioArrendatario));
            }
            if (UsuarioGastos.Length > 0)
            {
                uso.SetUsuarioGastos(Int32.Parse(UsuarioGastos));
            }
            return uso;
        }
        /// <summary>
        /// CoefAmortizacion and Superficie are always written, even when zero, while the
        /// string-encoded ids keep the empty-means-skip rule of the other overload. Every argument
        /// is logged at debug level before any assignment.
        /// </summary>
        public UsoPrecario InsertarSet(UsoPrecario uso, Double CoefAmortizacion, string Parcela, string PuntoHidrante, Double Superficie, string UsuarioAgua, string UsuarioArrendatario, string UsuarioGastos)
        {
            //Metemos los nuevos valores para adaptar el usoprecario final
            _logger.Info("Entro en InsertarSet de UsoPrecario");
            _logger.Debug("CoefAmortizacion " + CoefAmortizacion.ToString());
            _logger.Debug("Parcela " + Parcela);
            _logger.Debug("Hidrante " + PuntoHidrante);
            _logger.Debug("Superficie " + Superficie.ToString());
            _logger.Debug("P Agua " + UsuarioAgua);
            _logger.Debug("Arrendatario " + UsuarioArrendatario);
            _logger.Debug("P Gastos " + UsuarioGastos);

            uso.SetCoefAmortizacion(CoefAmortizacion);
            // An empty Parcela keeps whatever value uso already holds: the stored one when uso was
            // loaded first, as in UpdateUsoPrecario.
            if (Parcela.Length > 0)
            {
                _logger.Debug("Asignar valor de Parcela");
                uso.SetParcela(Int32.Parse(Parcela));
            }

            if (PuntoHidrante.Length > 0)
            {
                _logger.Debug("Asignar Punto Hidrante");
                uso.SetPuntoHidrante(Int32.Parse(PuntoHidrante));
            }
            
            _logger.Debug("Asginar Superficie");
            uso.SetSuperficie(Superficie);

            if (UsuarioAgua.Length > 0)
            {
                _logger.Debug("Asignar Pagador Agua");
                uso.SetUsuarioAgua(Int32.Parse(UsuarioAgua));
            }

            if (UsuarioArrendatario.Length > 0)
            {
                _logger.Debug("Asignar Arrendatario");
                uso.SetUsuarioArrendatario(Int32.Parse(UsuarioArrendatario));
            }

            if (UsuarioGastos.Length > 0)
            {
                _logger.Debug("Asignar Pagador Gastos");
                uso.SetUsuarioGastos(Int32.Parse(UsuarioGastos));
            }

            _logger.Info("Devuelvo el uso");
            return uso;
        }

        [SoapMethod(SoapAction = "uri:UsoPrecarioManager/SaveUsoPrecario")]
        public System.Object SaveUsoPrecario(Double CoefAmortizacion, string Finca, string Parcela, string PuntoHidrante, Double Superficie, string UsuarioAgua, string UsuarioArrendatario, string UsuarioGastos)
        {
            UsoPrecario uso = new UsoPrecario();
            // InsertarSet mutates and returns the same instance, so uso still refers to the object
            // that is saved next.
            uso = InsertarSet(uso, CoefAmortizacion, Parcela, PuntoHidrante, Superficie, UsuarioAgua, UsuarioArrendatario, UsuarioGastos);
            //Crear la sentencia Insert en la clase UsoPrecario, ejecutarla 
            if (uso.SaveUsoPrecario())
            {
                return uso;
            }
            else
            {
                return uso.GetError();
            }

        }

        /// <summary>
        /// Loading first means fields passed as empty strings keep their stored values. The new
        /// values are then applied and saved through the same object. A failed load and a failed
        /// save both fall through to GetError on that object.
        /// </summary>
        [SoapMethod(SoapAction = "uri:UsoPrecarioManager/UpdateUsoPrecario")]
        public System.Object UpdateUsoPrecario
        (int id, Double CoefAmortizacion, string Finca, string Parcela, string PuntoHidrante, Double Superficie, string UsuarioAgua, string UsuarioArrendatario, string UsuarioGastos)
        {
            UsoPrecario uso = new UsoPrecario();
            if (uso.LoadUsoPrecario(id))
            {
                uso = InsertarSet(uso, CoefAmortizacion, Parcela, PuntoHidrante, Superficie, UsuarioAgua, UsuarioArrendatario, UsuarioGastos);
                if (uso.SaveUsoPrecario())
                {
                    return uso;
                }
            }
            return uso.GetError();
        }

        /// <summary>
        /// The delete is staged by DeleteUsoPrecario and takes effect only through
        /// EjecutaTransaccion with the transaction number the object reports. A failure at any of
        /// the three steps returns GetError instead of the object.
        /// </summary>
        [SoapMethod(SoapAction = "uri:UsoPrecarioManager/DeleteUsoPrecario")]
        public System.Object DeleteUsoPrecario(int id)
        {
            UsoPrecario up = new UsoPrecario();

            if (up.LoadUsoPrecario(id))
            {
                if (up.DeleteUsoPrecario())
                {
                    int? id_transaccion = up.GetNumTransaccion();
                    if (up.EjecutaTransaccion(id_transaccion))
                        return up;
                }
            }
            return up.GetError();
        }

        /// <summary>
        /// Merges two usos: idUsoEliminar is deleted and its superficie is added to
        /// idUsoActualizar, with both changes committed by one EjecutaTransaccion call on the
        /// reused uso object. Example: superficies 2.5 and 1.0 leave the surviving uso with 3.5.
        /// Returns false when the first load, the delete or the second load fails.
        /// </summary>
        [SoapMethod(SoapAction = "uri:UsoPrecarioManager/DeleteUpdateUsoPrecario")]
        public Boolean DeleteUpdateUsoPrecario(int idUsoEliminar,int idUsoActualizar)
        {
            UsoPrecario uso = new UsoPrecario();
            double? supUsoAEliminar;
            double? supUsoActualizar;
            double? supNewUso;
            if (uso.LoadUsoPrecario(idUsoEliminar))
            {
                // Captured before the delete because the same object is reloaded with the other id
                // below and then no longer holds this value.
                supUsoAEliminar=uso.GetSuperficie();

                if (uso.DeleteUsoPrecario())
                {
                    // Lifted comparison: a null superficie compares as false, just like zero, so
                    // either case skips the second load and only commits the delete.
                    if (supUsoAEliminar>0) {  
                        if (uso.LoadUsoPrecario(idUsoActualizar))
                        {
                            supUsoActualizar = uso.GetSuperficie();
                            // If the surviving uso has no superficie, the lifted sum is null too,
                            // and that null is passed to UpdateSuperficie.
                            supNewUso = supUsoAEliminar + supUsoActualizar;
                            uso.UpdateSuperficie(supNewUso);
                            // Commits with the transaction number uso reports after the second
                            // load, covering the pending delete and superficie update.
                            return  uso.EjecutaTransaccion(uso.GetNumTransaccion());
                        }
                        else
                            return false;     
                       }
                    else
                        return uso.EjecutaTransaccion(uso.GetNumTransaccion());
                }
                
            }

            
            return false;
        }

        /// <summary>
        /// Pre-check for merging two usos, returned as a four-character code the caller decodes by
        /// position. Positions 1 to 3 check gastos de aplicación, concesion relations and consumos
        /// linked to idUsoEliminar: '0' means rows exist, '1' means none, and '3' means the query
        /// failed. Position 4 is '1' only when both usos load and share the same agua, gastos and
        /// arrendatario user ids, else '0'. Example: no linked rows and matching users give "1111";
        /// a failed consumos query with mismatched users gives "1130".
        /// </summary>
        [SoapMethod(SoapAction = "uri:UsoPrecarioManager/ComprobarUnirUsosPrecarios")]
        public string ComprobarUnirUsosPrecarios(int idUsoEliminar, int IdUsoActualizar)
        {
            // Each of the four blocks below adds exactly one character on every branch (the first
            // by assignment, the rest by appending), so the result is always four characters long.
            string aviso="";           
            //Comprobamos que no existan gastos de aplicación o consumos con el uso que se va eliminar
            ListaGastosAplicacion listGastos = new ListaGastosAplicacion();
            // idUsoEliminar is an int, so only digits are concatenated into the filter text.
            listGastos.SetWhere("id_uso =" + idUsoEliminar);
            if (listGastos.EjecutaSelect())
            {
                // A null array and an empty array both count as no rows and give '1'.
                GastoAplicacion[] gapList = listGastos.LoadGastoAplicacion();
                if (gapList != null && gapList.Length > 0)
                { aviso = "0"; }//Existen Gastos de aplicación del uso a eliminar
                else
                    aviso = "1";// No existen gastos de aplicación para el uso a eliminar
            }
            else { 
                aviso = "3";//Error al comprobar gasto de aplicación
                }

            // Same three-way pattern as above, filling position 2 from the concesion relations of
            // the uso being removed.
            ListaRelConcesionesUso lConss = new ListaRelConcesionesUso();
            lConss.SetWhere("id_uso = " + idUsoEliminar);

            if (lConss.EjecutaSelect())
            {
                RelConcesionUso[] elist = lConss.LoadRelConcesionUso();
                if (elist != null && elist.Length > 0)
                { aviso += "0"; }
                else
                    aviso += "1";
            }
            else
                aviso += "3";


			
            // Position 3, from the consumos recorded against the uso being removed.
            ListaConsumoUsoContador listConsumos = new ListaConsumoUsoContador();
            listConsumos.SetWhere("id_uso = " + idUsoEliminar);
            if (listConsumos.EjecutaSelect())
            {
                ConsumoUsoContador[] gapList = listConsumos.LoadConsumoUsoContador();
                if (gapList != null && gapList.Length > 0)
                { aviso += "0"; }//Existen Consumos del uso a eliminar
                else
                    aviso += "1";// No existen consumos para el uso a eliminar
            }
            else
                aviso += "3";//Error al comprobar los consumos

            // Position 4. A failure to load either uso is reported as '0', the same as a user
            // mismatch, so the code alone does not tell these cases apart.
            UsoPrecario uso = new UsoPrecario();
            if (uso.LoadUsoPrecario(idUsoEliminar))
            {
                UsoPrecario usoAct=new UsoPrecario();
                if (usoAct.LoadUsoPrecario(IdUsoActualizar))
                {
                    //Comparar los responsables de los dos usos ya que deben de ser los mismos(Agua,gastos y arrendatario)
                    if ((usoAct.GetIdUsuarioAgua() == uso.GetIdUsuarioAgua()) && (usoAct.GetIdUsuarioGastos() == uso.GetIdUsuarioGastos())
                        && (usoAct.GetIdUsuarioArrendatario() == uso.GetIdUsuarioArrendatario()))
                    {
                        aviso += "1";
                    }
                    else
                    {
                        aviso += "0";
                    }
                }
                else
                {
                    aviso += "0";
                }
            }
            else
            {
                aviso += "0";
            }



            

            return aviso;
        }

        /// <summary>
        /// Splits a uso in two under one database transaction. The original's superficie is reduced
        /// by the given amount, and a new uso with the same coefficient, parcela, hidrante and
        /// users receives that amount. Example: superficie 10.0 split by 3.25 leaves 6.75 on the
        /// original and creates a uso of 3.25. Returns the EjecutaTransaccion result, or false when
        /// the load, the superficie update or the save fails.
        /// </summary>
        [SoapMethod(SoapAction = "uri:UsoPrecarioManager/PartirUsoPrecarioEnDosUsos")]
        public Boolean PartirUsoPrecarioEnDosUsos(int idUso,double superficie)
        {
            _logger.Info("Entro en PartirUsoPrecarioEndosUsos");
            UsoPrecario uso = new UsoPrecario();
            string coefAmortizacion;
            string parcela;
            string hidrante;
            string usuarioAgua;
            string usuarioArrendatario;
            string usuarioGastos;
            double? newSuperficieUsoActual;
            int? idTransaccionBD;

            if (uso.LoadUsoPrecario(idUso))
            {
                //Vamos recuperar todos los valores del uso para generar uno nuevo
                _logger.Debug("He cargado el uso pasado por parametro su identificador y recupero sus valores");
                // A missing coefficient becomes "0" and a missing hidrante becomes "", which
                // InsertarSet then skips. Values are turned into text because InsertarSet takes
                // ids as strings. A nullable id without a value also gives "" from ToString and
                // stays unset on the new uso.
                coefAmortizacion = uso.GetCoefAmortizacion() != null ? uso.GetCoefAmortizacion().ToString() : "0";
                parcela = uso.GetParcela().ToString();
                hidrante = uso.GetPuntoHidrante() == null ? "" : uso.GetPuntoHidrante().ToString();
                usuarioAgua = uso.GetIdUsuarioAgua().ToString();
                usuarioArrendatario = uso.GetIdUsuarioArrendatario().ToString();
                usuarioGastos = uso.GetIdUsuarioGastos().ToString();
                _logger.Debug("Parcela: " + parcela);
                _logger.Debug("Punto Hidrante: " + hidrante);
                // Rounded to 4 decimals so the equality check further down compares equally
                // rounded values. .Value throws InvalidOperationException when the stored
                // superficie is null.
                newSuperficieUsoActual = Math.Round((uso.GetSuperficie().Value - superficie),4);
                _logger.Debug("Superficie uso antiguo: " + newSuperficieUsoActual.ToString());
                // Opens the transaction number under which both the update of this uso and the
                // insert of the new one are staged.
                idTransaccionBD = uso.AddNumTransaccion();
                _logger.Debug("Preparo la transacción de todo el proceso");

                // The in-memory superficie changes only after the database update is accepted, so
                // the object matches what was staged.
                if (uso.UpdateSuperficie(newSuperficieUsoActual))
                {
                    //Actualizar la superficie del Uso actual

                    uso.SetSuperficie(newSuperficieUsoActual);

                    //Creamos ahora el Uso(Nuevo)
                    _logger.Debug("Voy a generar el nuevo uso precario");
                    // The transaction number is set before InsertarSet and SaveUsoPrecario so the
                    // insert is staged inside the same transaction as the update above.
                    UsoPrecario newUso = new UsoPrecario();
                    //metemos la transaccion en el uso nuevo
                    newUso.SetNumTransaccion(idTransaccionBD);
                    // The return value is not needed because InsertarSet mutates newUso in place.
                    this.InsertarSet(newUso, Convert.ToDouble(coefAmortizacion), parcela, hidrante, superficie, usuarioAgua, usuarioArrendatario, usuarioGastos);
                    _logger.Debug("he Insertado los valores del uso nuevo");

                    if (newUso.SaveUsoPrecario())
                    {
                        _logger.Debug("Se ha grabado bien el Uso Precario");
                        //TENEMOS QUE METER EN EL NUEVO USO LA MISMA TRANSACCION QUE EN EL ANTERIOR

                        newUso.SetNumTransaccion(idTransaccionBD);
                        _logger.Debug("Asigno la transacción BD al uso nuevo");
                        //Comprobamos que el calculo de superficies es correcto

                                                
						double supParc = uso.GetSuperficieUsosPrecariosPorParcelaExceptoIdActual().Value;
						// Consistency check, with every value rounded to 4 decimals: the
						// superficie of the parcela's other usos plus the reduced one must equal
						// the parcela's precario superficie. Example: parcela 20.0, others 13.2
						// and current 6.75 give supActual 19.95 and difSupPrcParc 0.05.
						double supActual = Math.Round(supParc + newSuperficieUsoActual.Value,4);
						double supPrcPc=Math.Round(uso.GetSupPrecarioParcela(),4);
						double difSupPrcParc = Math.Round(supPrcPc - supActual,4);

                        _logger.Debug("Superficie Asignada actualmente " + supActual.ToString());
                        // Both sides were rounded to the same 4 decimals just above, so matching
                        // sums compare exactly equal.
                        if (supActual == supPrcPc)
                        {//Los valores de superficie precario estan bien calculados comparando la disponible con las que se le han asignado
                            _logger.Debug("comprobados los datos de superficie");
                            _logger.Info("finalizo la transacción y devuelvo el uso");
                            //Damos orden de ejecutar la transacción
                            return newUso.EjecutaTransaccion(newUso.GetNumTransaccion());
                        }
                        else
                        {//Hay descuadre en la superficie, se suma la diferencia al uso que estamos modificando
                                // The original uso absorbs any difference. In the example above it
                                // is updated to 6.75 + 0.05 = 6.8 before committing with the
                                // shared transaction number read from newUso.
                                uso.UpdateSuperficie(newSuperficieUsoActual + difSupPrcParc);
                                return uso.EjecutaTransaccion(newUso.GetNumTransaccion());
                        }
                        
                    }



                }


                }

                

                // Reached when the load, the superficie update or the new uso's save fails.
                _logger.Info("Devuelve Error");

                return false;




        }

        /// <summary>
        /// Changes the superficie of one uso: opens a transaction number, stages the update and
        /// commits it. A failed load returns false; otherwise the result is whatever
        /// EjecutaTransaccion returns.
        /// </summary>
        public Boolean UpdateSuperficie(int? idUsoActualizar,double? superficie)
        {
            UsoPrecario uso = new UsoPrecario();
            if (uso.LoadUsoPrecario(idUsoActualizar))
            {
                uso.AddNumTransaccion();
                uso.UpdateSuperficie(superficie);                
                return uso.EjecutaTransaccion(uso.GetNumTransaccion());
            }
            
                return false;
        }

        /// <summary>
        /// Replaces a uso with a copy. A new UsoPrecario gets the same values, the old uso is
        /// marked with BajaUsoActivo, and both changes are committed under one transaction. The old
        /// uso's cultivos are then reassigned to the new id. Returns the commit result. If the
        /// save, the reload of the old uso or BajaUsoActivo fails, the transaction is cancelled and
        /// false is returned.
        /// </summary>
        [SoapMethod(SoapAction = "uri:UsoPrecarioManager/NuevoUsoActivo")]
        public Boolean NuevoUsoActivo(int idUso)
        {
            _logger.Info("Entro en NuevoUsoActivo");
            UsoPrecario uso = new UsoPrecario();
            string coefAmortizacion;
            string parcela;
            string hidrante;
            string usuarioAgua;
            string usuarioArrendatario;
            string usuarioGastos;
            double? superficie;
            Boolean valret;
            int i;
            int? idTransaccionBD;

            if (uso.LoadUsoPrecario(idUso))
            {
                //Vamos recuperar todos los valores del uso para generar uno nuevo
                _logger.Debug("He cargado el uso pasado por parametro su identificador y recupero sus valores");
                coefAmortizacion = uso.GetCoefAmortizacion() != null ? uso.GetCoefAmortizacion().ToString() : "0";
                parcela = uso.GetParcela().ToString();
                hidrante = uso.GetPuntoHidrante() == null ? "" : uso.GetPuntoHidrante().ToString();
                usuarioAgua = uso.GetIdUsuarioAgua().ToString();
                usuarioArrendatario = uso.GetIdUsuarioArrendatario().ToString();
                usuarioGastos = uso.GetIdUsuarioGastos().ToString();
                superficie = uso.GetSuperficie();

                // Cultivos are read before anything changes so they can be pointed at the new uso
                // once the old one is retired. The loop below indexes arrayUsoCul up to
                // numCultivos, so it relies on GetCultivos returning at least that many entries.
                int numCultivos = uso.GetTotalNumeroCultivos();
                UsoCultivoPrecario[] arrayUsoCul = uso.GetCultivos();

                UsoPrecario newUso = new UsoPrecario();

                _logger.Debug("Voy a generar el nuevo uso agricola");
                // Here the transaction number is opened on newUso and kept in idTransaccionBD, so
                // it can be reapplied after the save or cancelled on failure.
                idTransaccionBD = newUso.AddNumTransaccion();
                _logger.Debug("Preparo la transacción");

                int newUsoPrecarioId=0;
                                               
                
                // superficie.Value throws InvalidOperationException if the old uso has no
                // superficie.
                this.InsertarSet(newUso, Convert.ToDouble(coefAmortizacion), parcela, hidrante, superficie.Value, usuarioAgua, usuarioArrendatario, usuarioGastos);
                _logger.Debug("he Insertado los valores del uso nuevo");

                if (newUso.SaveUsoPrecario())
                {
                    _logger.Debug("Se ha grabado bien el Uso Agricola Nuevo");
                    //TENEMOS QUE METER EN EL NUEVO USO LA MISMA TRANSACCION QUE EN EL ANTERIOR                                                                                                    
                    newUso.SetNumTransaccion(idTransaccionBD);
                    // Captured now because the next step reloads newUso with the old id, after
                    // which it represents the old uso.
                    newUsoPrecarioId = newUso.GetId().Value;
                    _logger.Debug("Asigno la transacción BD al uso nuevo");

                    // The same object is reused for the old uso, and BajaUsoActivo and the commit
                    // run on it.
                    if (newUso.LoadUsoPrecario(idUso))
                    {
                        _logger.Debug("Recupero else uso existente anteriormente");
                        if (newUso.BajaUsoActivo())
                        {
                            _logger.Debug("Realizo la baja del uso anterior");
                            valret = newUso.EjecutaTransaccion(newUso.GetNumTransaccion());
                            if (valret)
                            {
                                _logger.Debug("***RECORRER LOS CULTIVOS ASIGNADOS AL USO " + numCultivos + " Nuevo USO " + newUsoPrecarioId.ToString());
                                // Runs only after a successful commit. Each cultivo is written by
                                // its own UsoCultivoManager call outside that transaction, and
                                // valret is returned whatever those calls do. With numCultivos 0
                                // the loop is skipped.
                                for (i = 0; i < numCultivos; i++)
                                {
                                    _logger.Debug("***ENTRO EN EL BUCLE QUE RECORRE LOS CULTIVOS " + arrayUsoCul[i].GetIdCultivo().ToString());
                                    UsoCultivoManager usoCultivoManagerLocal = new UsoCultivoManager();
                                    usoCultivoManagerLocal.UpdateUsoCultivoPrecario(newUsoPrecarioId.ToString(),arrayUsoCul[i].GetIdCultivo().ToString(),arrayUsoCul[i].GetFechaSiembra());
                                    _logger.Debug("***DESPUES DE GRABAR EL CULTIVO ");
                                    //Aqui se supone que se ha grabado el uso con los cultivos correctamente                                    
                                }
                            }
                            return valret;
                        }
                    }


                }
                // Cancels the transaction number opened above, through newUso's database member,
                // when the save, the reload or the baja fails.
                newUso.database.CancelaTransaccion(idTransaccionBD.Value);

            }

            _logger.Info("Devuelve Error");




            return false;




        }

        /// <summary>
        /// Shared query builder for the listing methods. It selects id, coefficient and superficie
        /// from uso_precario joined to uso and uso_activo, so only usos with a uso_activo row
        /// appear, ordered by id_uso. Extra tables are appended after a comma and extra conditions
        /// after AND. Example: from "parcela" and where "parcela.id = uso.id_parcela" give FROM
        /// uso_precario, uso, uso_activo,parcela and a WHERE ending in AND parcela.id =
        /// uso.id_parcela. Returns a UsoPrecario[] or the list's GetError result.
        /// </summary>
        private object GetUsosPrecariosByWhere(string from, string where)
        {
            string select;
            string from1;
            string where1;

            select = "uso_precario.id_uso, uso_precario.coef_amortizacion, uso_precario.superficie";
            from1 = "uso_precario, uso, uso_activo";
            where1 = "uso_precario.id_uso = uso.id AND uso.id = uso_activo.id_uso";

            ListaUsosPrecarios list_ups = new ListaUsosPrecarios();

            list_ups.SetSelect(select);

            // An empty string means no extra tables; a null would throw at .Length, and the same
            // holds for where below.
            if (from.Length > 0)
            {
                list_ups.SetFrom(from1 + "," + from, "", "");
            }
            else
            {
                list_ups.SetFrom(from1, "", "");
            }
            if (where.Length > 0)
            {
                list_ups.SetWhere(where1 + " AND " + where);
            }
            else
            {
                list_ups.SetWhere(where1);
            }

            list_ups.SetOrderBy("uso_precario.id_uso");

            if (list_ups.EjecutaSelect())
            {
                UsoPrecario[] ups = list_ups.LoadUsoPrecario();
                return ups;
            }
            else
            {
                return list_ups.GetError();
            }

        }

        /// <summary>
        /// Builds the same query as GetUsosPrecariosByWhere, but loads rows with
        /// LoadUsoPrecarioWithUsuarios; the linea hidraulica user filters go through this helper.
        /// </summary>
        private object GetUsosPrecariosByWhereWithUsuarios(string from, string where)
        {
            string select;
            string from1;
            string where1;

            select = "uso_precario.id_uso, uso_precario.coef_amortizacion, uso_precario.superficie";
            from1 = "uso_precario, uso, uso_activo";
            where1 = "uso_precario.id_uso = uso.id AND uso.id = uso_activo.id_uso";

            ListaUsosPrecarios list_ups = new ListaUsosPrecarios();

            list_ups.SetSelect(select);

            if (from.Length > 0)
            {
                list_ups.SetFrom(from1 + "," + from, "", "");
            }
            else
            {
                list_ups.SetFrom(from1, "", "");
            }
            if (where.Length > 0)
            {
                list_ups.SetWhere(where1 + " AND " + where);
            }
            else
            {
                list_ups.SetWhere(where1);
            }

            list_ups.SetOrderBy("uso_precario.id_uso");

            if (list_ups.EjecutaSelect())
            {
                UsoPrecario[] ups = list_ups.LoadUsoPrecarioWithUsuarios();
                return ups;
            }
            else
            {
                return list_ups.GetError();
            }

        }

        [SoapMethod(SoapAction = "uri:UsoPrecarioManager/GetUsosPrecariosByMultiple")]
        public System.Object GetUsosPrecariosByMultiple(string where)
        {
            // The where text is appended unchanged after the fixed join, so it must be a valid
            // condition over uso_precario, uso and uso_activo.
            return GetUsosPrecariosByWhere("", where);
        }

        [SoapMethod(SoapAction = "uri:UsoPrecarioManager/GetUsosPrecariosByPagadorAgua")]
        public System.Object GetUsosPrecariosByPagadorAgua(int id)
        {
            // id is an int, so the fragment looks like uso.id_usuario_agua = 42; the two methods
            // below follow the same form.
            return GetUsosPrecariosByWhere("", "uso.id_usuario_agua = " + id);
        }

        [SoapMethod(SoapAction = "uri:UsoPrecarioManager/GetUsosPrecariosByPagadorGastos")]
        public System.Object GetUsosPrecariosByPagadorGastos(int id)
        {
            return GetUsosPrecariosByWhere("", "uso.id_usuario_gastos = " + id);
        }

        [SoapMethod(SoapAction = "uri:UsoPrecarioManager/GetUsosPrecariosByArrendatario")]
        public System.Object GetUsosPrecariosByArrendatario(int id)
        {
            return GetUsosPrecariosByWhere("", "uso.id_usuario_arrendatario = " + id);
        }

        [SoapMethod(SoapAction = "uri:UsoPrecarioManager/GetUsosPrecariosByIdCatastro")]
        public System.Object GetUsosPrecariosByIdCatastro(string id)
        {
            // Single quotes are doubled so the text stays one SQL string literal, and null is
            // treated as empty. For example, O'B becomes 'O''B'.
            return GetUsosPrecariosByWhere("parcela", "parcela.id = uso.id_parcela AND parcela.id_catastro = '" + (id ?? "").Replace("'", "''") + "'");
        }

        [SoapMethod(SoapAction = "uri:UsoPrecarioManager/GetUsosPrecariosByLinea")]
        public System.Object GetUsosPrecariosByLinea(string nombre_linea)
        {
            // LIKE with % on both sides matches any linea whose name contains the text, so an
            // empty or null name matches every linea. The joins walk from linea_hidraulica through
            // secundario_linea, punto_hidrante and rel_hidrante_parcela to uso.id_punto_hidrante.
            string where = "linea_hidraulica.nombre LIKE '%" + (nombre_linea ?? "").Replace("'", "''") + "%' AND linea_hidraulica.id = secundario_linea.id_linea_hidraulica AND secundario_linea.id = punto_hidrante.id_secundario_toma AND punto_hidrante.id = rel_hidrante_parcela.idpuntohidrante AND rel_hidrante_parcela.idhidranteparcela = uso.id_punto_hidrante";
            return GetUsosPrecariosByWhere("linea_hidraulica, secundario_linea, punto_hidrante, rel_hidrante_parcela", where);
        }

        [SoapMethod(SoapAction = "uri:UsoPrecarioManager/GetUsosPrecariosByHidrante")]
        public System.Object GetUsosPrecariosByHidrante(string nombre_hidrante)
        {
            // Same substring match and quote doubling as the linea search, joined directly from
            // punto_hidrante through rel_hidrante_parcela.
            string where = "punto_hidrante.nombre LIKE '%" + (nombre_hidrante ?? "").Replace("'", "''") + "%' AND punto_hidrante.id = rel_hidrante_parcela.idpuntohidrante AND rel_hidrante_parcela.idhidranteparcela = uso.id_punto_hidrante ";
            return GetUsosPrecariosByWhere("punto_hidrante, rel_hidrante_parcela", where);
        }

        /// <summary>
        /// usuario is a SQL fragment appended as is after the id_unidad_gestion condition; the
        /// callers pass either an empty string or text starting with " and".
        /// </summary>
        private object GetUsosPrecariosByUnidadGestionWithUsuario(int idUg, string usuario)
        {
            string from = "secundario_toma, secundario_linea, punto_hidrante, linea_hidraulica, rel_hidrante_parcela";
            string where;

            where = "uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela "
                 + "and rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id "
                 + "and punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea "
                 + "and secundario_toma.id_secundario_linea = secundario_linea.id "
                 + "and secundario_linea.id_linea_hidraulica = linea_hidraulica.id "
                 + "and linea_hidraulica.id_unidad_gestion = "
                    + idUg + " " + usuario;

            return GetUsosPrecariosByWhere(from, where);
        }

        [SoapMethod(SoapAction = "uri:UsoPrecarioManager/GetUsosPrecariosByUnidadGestionWithUsuarioArrendatario")]
        public System.Object GetUsosPrecariosByUnidadGestionWithUsuarioArrendatario(int idUg, string usuario)
        {
            string where1 = "";

            // int.Parse throws FormatException for non-numeric text. A value of 0 or less adds no
            // user condition, listing every match for idUg.
            int idUsuario = int.Parse(usuario);
            if (idUsuario > 0)
            {
                where1 = " and uso.id_usuario_arrendatario = " + idUsuario;
            }

            return GetUsosPrecariosByUnidadGestionWithUsuario(idUg, where1);
        }

        [SoapMethod(SoapAction = "uri:UsoPrecarioManager/GetUsosPrecariosByUnidadGestionWithUsuarioAgua")]
        public System.Object GetUsosPrecariosByUnidadGestionWithUsuarioAgua(int idUg, string usuario)
        {
            string where1 = "";

            // Same parsing rule as the arrendatario variant, filtering on id_usuario_agua instead.
            int idUsuario = int.Parse(usuario);
            if (idUsuario > 0)
            {
                where1 = " and uso.id_usuario_agua = " + idUsuario;
            }

            return GetUsosPrecariosByUnidadGestionWithUsuario(idUg, where1);
        }

        /// <summary>
        /// Same join chain as the id_unidad_gestion helper but without linea_hidraulica, ending at
        /// secundario_linea.id_linea_hidraulica; rows come from the WithUsuarios loader.
        /// </summary>
        private object GetUsosPrecariosByLineaHidraulicaWithUsuario(int idLinea, string usuario)
        {
            string from = "secundario_toma, secundario_linea, punto_hidrante, rel_hidrante_parcela";
            string where;

            where = "uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela "
                 + "and rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id "
                 + "and punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea "
                 + "and secundario_toma.id_secundario_linea = secundario_linea.id "
                 + "and secundario_linea.id_linea_hidraulica = " + idLinea + " " + usuario;

            return GetUsosPrecariosByWhereWithUsuarios(from, where);
        }

        [SoapMethod(SoapAction = "uri:UsoPrecarioManager/GetUsosPrecariosByLineaHidraulicaWithUsuarioArrendatario")]
        public System.Object GetUsosPrecariosByLineaHidraulicaWithUsuarioArrendatario(int idLinea, int idUsuario)
        {
            string where1 = "";

            // idUsuario is already an int here; 0 or less means no user condition. The two methods
            // below apply the same rule.
            if (idUsuario > 0)
            {
                where1 = " and uso.id_usuario_arrendatario = " + idUsuario;
            }

            return GetUsosPrecariosByLineaHidraulicaWithUsuario(idLinea, where1);
        }

        [SoapMethod(SoapAction = "uri:UsoPrecarioManager/GetUsosPrecariosByLineaHidraulicaWithUsuarioAgua")]
        public System.Object GetUsosPrecariosByLineaHidraulicaWithUsuarioAgua(int idLinea, int idUsuario)
        {
            string where1 = "";

            if (idUsuario > 0)
            {
                where1 = " and uso.id_usuario_agua = " + idUsuario;
            }

            return GetUsosPrecariosByLineaHidraulicaWithUsuario(idLinea, where1);
        }

        [SoapMethod(SoapAction = "uri:UsoPrecarioManager/GetUsosPrecariosByLineaHidraulicaWithUsuarioGastos")]
        public System.Object GetUsosPrecariosByLineaHidraulicaWithUsuarioGastos(int idLinea, int idUsuario)
        {
            string where1 = "";

            if (idUsuario > 0)
            {
                where1 = " and uso.id_usuario_gastos = " + idUsuario;
            }

            return GetUsosPrecariosByLineaHidraulicaWithUsuario(idLinea, where1);
        }

        /// <summary>
        /// Extends the linea join with uso_cultivo, rel_estacion_cultivo and cultivo so only usos
        /// having the given cultivo are kept; rows come from the plain loader, not the WithUsuarios
        /// one.
        /// </summary>
        private object GetUsosPrecariosByLineaHidraulicaWithUsuarioAndCultivo(int idLinea, string usuario, int idCultivo)
        {
            string from = "cultivo, secundario_toma, secundario_linea, punto_hidrante, rel_hidrante_parcela, uso_cultivo, rel_estacion_cultivo";
            string where;

            where = "uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela "
                 + "and rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id "
                 + "and punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea "
                 + "and secundario_toma.id_secundario_linea = secundario_linea.id "
                 + "and secundario_linea.id_linea_hidraulica = " + idLinea + " "
                 + "and uso_cultivo.id_uso = uso.id "
                 + "and uso_cultivo.id_rel_estacion_cultivo = rel_estacion_cultivo.id "
                 + "and cultivo.id = rel_estacion_cultivo.id_cultivo and cultivo.id = " + idCultivo + " " + usuario;

            return GetUsosPrecariosByWhere(from, where);
        }

        [SoapMethod(SoapAction = "uri:UsoPrecarioManager/GetUsosPrecariosByLineaHidraulicaWithUsuarioArrendatarioAndCultivo")]
        public System.Object GetUsosPrecariosByLineaHidraulicaWithUsuarioArrendatarioAndCultivo(int idLinea, int idUsuario, int idCultivo)
        {
            string where1 = "";

            // 0 or less drops the user condition and keeps only the linea and cultivo filters; the
            // agua variant below does the same.
            if (idUsuario > 0)
            {
                where1 = " and uso.id_usuario_arrendatario = " + idUsuario;
            }

            return GetUsosPrecariosByLineaHidraulicaWithUsuarioAndCultivo(idLinea, where1, idCultivo);
        }

        [SoapMethod(SoapAction = "uri:UsoPrecarioManager/GetUsosPrecariosByLineaHidraulicaWithUsuarioAguaAndCultivo")]
        public System.Object GetUsosPrecariosByLineaHidraulicaWithUsuarioAguaAndCultivo(int idLinea, int idUsuario, int idCultivo)
        {
            string where1 = "";

            if (idUsuario > 0)
            {
                where1 = " and uso.id_usuario_agua = " + idUsuario;
            }

            return GetUsosPrecariosByLineaHidraulicaWithUsuarioAndCultivo(idLinea, where1, idCultivo);
        }


        [SoapMethod(SoapAction = "uri:UsoPrecarioManager/ExisteUsoPrecarioWithTipoRiego")]
        public Boolean ExisteUsoPrecarioWithTipoRiego(string id_tipo)
        {
            // Lists active usos whose id_rel_tipo_riego_parcela equals id_tipo, with quotes
            // doubled, and reports whether any exist. A null result and an empty array both give
            // false.
            UsoPrecario [] listaUsosPrecarios = (UsoPrecario [])GetUsosPrecariosByWhere("", "uso_precario.id_rel_tipo_riego_parcela = '" + (id_tipo ?? "").Replace("'", "''") + "'");

            if (listaUsosPrecarios == null)
            { //hubo un error
                return false;
            }
            else
            {
                if (listaUsosPrecarios.Length > 0) {   
                    return true;
                }
                else
                {   return false;
                }
            }
        }
        /// <summary>
        /// Returns the parcela's precario superficie not yet covered by its usos, or 0 when nothing
        /// is left. Example: 12.0 available and 9.5 used give 2.5, while 9.5 available and 12.0
        /// used give 0. Lifted arithmetic makes aux null when either total is null, and null &gt; 0
        /// is false, so that case also returns 0.
        /// </summary>
        [SoapMethod(SoapAction = "uri:UsoPrecarioManager/ComprobarUsosConSupPrecarioParcela")]
        public Double? ComprobarUsosConSupPrecarioParcela (int? idParcela)
        {
            UsoPrecario uso = new UsoPrecario();
            Double? aux;
            //Comprobar en base a una parcela que la suma de todos los usos de la parcela es de tipo precario
            Double? supParcela = uso.GetSuperficiePrecarioParcela(idParcela);
            Double? supUsosPreca= uso.GetSuperficieUsosPrecarioPorParcela(idParcela);

            aux = supParcela - supUsosPreca;

            if ((aux > 0) && (aux != null))
            {
                // Both totals are queried a second time and that difference is returned, not aux.
                supParcela = uso.GetSuperficiePrecarioParcela(idParcela);
                supUsosPreca = uso.GetSuperficieUsosPrecarioPorParcela(idParcela);
                return supParcela - supUsosPreca;
            }
            else
            {
                return 0;
            }
                        
        }

       

        [SoapMethod(SoapAction = "uri:UsoPrecarioManager/GetSuperficieUsosPrecariosPorParcela")]
        public Double? GetSuperficieUsosPrecariosPorParcela(int? idParcela)
        {

            UsoPrecario uso = new UsoPrecario();
            // Sum of the superficies of the parcela's usos, as computed by UsoPrecario; a fresh
            // object is used only as the entry point.
            return uso.GetSuperficieUsosPrecarioPorParcela(idParcela);

        }

        [SoapMethod(SoapAction = "uri:UsoPrecarioManager/GetSuperficieParcela")]
        public Double? GetSuperficieParcela(int? idParcela)
        {

            UsoPrecario uso = new UsoPrecario();

            // Returns GetSuperficiePrecarioParcela, the parcela's precario superficie that
            // ComprobarUsosConSupPrecarioParcela compares against.
            return uso.GetSuperficiePrecarioParcela(idParcela);

        }

        /// <summary>
        /// Lists active usos for one user in a given role, using an explicit INNER JOIN in FROM and
        /// the WithUsuarios loader. tipoUsuario picks the column: "usuario_agua",
        /// "usuario_arrendatario" or "usuario_gastos". Any other value, including null, leaves the
        /// filter as an empty string. Returns a UsoPrecario[] or the GetError result.
        /// </summary>
        [SoapMethod(SoapAction = "uri:UsoPrecarioManager/GetListaByUsuarioAndTipoWithCultivo")]
        public object GetListaByUsuarioAndTipoWithCultivo(int idUsuario,string tipoUsuario)
        {
               //uso precario concreto
               ListaUsosPrecarios lista = new ListaUsosPrecarios();
               // Joins uso_precario to uso, and uso to uso_activo, so only usos with a uso_activo
               // row are listed.
               string from = "uso_precario inner join (uso inner join uso_activo on uso.id = uso_activo.id_uso)";
                   from += " on uso_precario.id_uso= uso.id";

               string wherestr = "";
               switch (tipoUsuario)
               {
                  case "usuario_agua":
                   wherestr = " uso.id_usuario_agua = " + idUsuario;
                   break;
                  case "usuario_arrendatario":
                   wherestr = " uso.id_usuario_arrendatario = " + idUsuario;
                   break;
                  case "usuario_gastos":
                   wherestr = " uso.id_usuario_gastos = " + idUsuario;
                   break;
                }
                   
               lista.SetFrom(from, "", "");
               lista.SetWhere(wherestr);
                         
               if (lista.EjecutaSelect())
               {
                     UsoPrecario[] list=lista.LoadUsoPrecarioWithUsuarios();
                     return list;
               }
               return  lista.GetError();
        }

	}
}
