/*
 * Computes validated water volumes from the database, as totals and split by five kinds of use,
 * for two channels: requests, read from consumo_total in rel_concesion_uso, and meters, read from
 * volumen_consumo in consumo_uso_contador. It also sums the superficie of agricultural and
 * precario uses. The five use names are read once from XML configuration into static strings
 * shared by every instance, and each per-use query filters on one of them.
 * LoadIndicadorVolumenContadores and LoadIndicadorVolumenPeticiones first zero every figure, then
 * run the total query and the five per-use queries of their channel, each writing its own field.
 * Every query runs in turn through the same database builder and adds its errors to err, and the
 * figures leave the object only through GetObjectData and one getter.
 */
using System;
using System.Collections;
using log4net;
using System.Runtime.Serialization;
using System.Security.Permissions;




namespace QUAVALIO
{
    #region IndicadorVolumenAgua

    /// <summary>
    /// Because the class also implements ISerializable, the formatter writes it through
    /// GetObjectData and reads it through the protected constructor instead of copying fields on
    /// its own.
    /// </summary>
    [Serializable]
    public class IndicadorVolumenAgua: CapaNegocioBase, ISerializable
    {
        /// <summary>
        /// The logger is named by a fixed string rather than by the type, and only
        /// SetAguaValidadaTotalPorAcequias writes to it.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger("IndicadorVolumenAgua");

        /// <summary>
        /// These use-type names are shared by all instances and stay empty until the first
        /// constructor runs InitParameters. Every per-use query filter and every routing branch
        /// compares against them.
        /// </summary>
        static string A_UsoAgricola = "";
        static string A_UsoPrecario = "";
        static string A_UsoGanadero = "";
        static string A_UsoIndustrial = "";
        static string A_UsoUrbano = "";
        
        
		/// <summary>
		/// Each figure starts at 0 and is reset to 0 by CleanIndicadorVolumenAgua, so a query whose
		/// sum comes back empty leaves 0 rather than a value from an earlier load. The Acequias
		/// fields come from rel_concesion_uso and the Tuberias fields from consumo_uso_contador.
		/// </summary>
		double A_aguaValidadaTotalPorAcequias = 0;
		double A_aguaValidadaAgricolaPorAcequias = 0;
		double A_aguaValidadaPrecarioPorAcequias = 0;
		double A_aguaValidadaGanaderaPorAcequias = 0;
		double A_aguaValidadaIndustrialPorAcequias = 0;
		double A_aguaValidadaUrbanaPorAcequias = 0;
		double A_aguaValidadaTotalPorTuberias = 0;
		double A_aguaValidadaAgricolaPorTuberias = 0;
		double A_aguaValidadaPrecarioPorTuberias = 0;
		double A_aguaValidadaGanaderaPorTuberias = 0;
		double A_aguaValidadaIndustrialPorTuberias = 0;
		double A_aguaValidadaUrbanaPorTuberias = 0;
        /// <summary>
        /// These area sums are set only as a side effect of the agricultural or precario per-use
        /// query of the matching channel.
        /// </summary>
        double A_superficieAgricolaAcequiasRegada = 0;
        double A_superficiePrecarioAcequiasRegada = 0;
        double A_superficieAgricolaContadoresRegada = 0;
        double A_superficiePrecarioContadoresRegada = 0;
        //-------------------------------------------
        // Constructor

        public                                IndicadorVolumenAgua     () 
        {
            // The use names are loaded on the first construction, and later instances skip the XML
            // reads.
            this.InitParameters();
        }

        private void InitParameters()
        {
            // check_init is static and is set only after all five reads, so the names are read
            // once per process rather than once per instance.
            if (!IndicadorVolumenAgua.check_init)
            {
                A_UsoAgricola = Utilidades.GetCadenaXml("UsoAgricola_conf.xml", "tipo", "denominacion");
                A_UsoPrecario = Utilidades.GetCadenaXml("UsoPrecario_conf.xml", "tipo", "denominacion");
                A_UsoGanadero = Utilidades.GetCadenaXml("UsoGanadero_conf.xml", "tipo", "denominacion");
                A_UsoIndustrial = Utilidades.GetCadenaXml("UsoIndustrial_conf.xml", "tipo", "denominacion");
                A_UsoUrbano = Utilidades.GetCadenaXml("UsoUrbano_conf.xml", "tipo", "denominacion");
                IndicadorVolumenAgua.check_init = true;
            }// end-if
        }// end InitParameters
        
        /// <summary>
        /// This is the meter-channel load. The sub-calls' boolean results are discarded and true is
        /// always returned, so a caller must inspect the error list to detect a failed query. The
        /// clean step also zeroes the request-channel figures, so an instance holds only the
        /// figures of whichever Load ran last.
        /// </summary>
        public bool              LoadIndicadorVolumenContadores()
        {
            this.CleanIndicadorVolumenAgua();

            this.SetAguaValidadaTotalPorTuberias();

            this.SetAguaValidadaSegunTipoUsoPorTuberias(A_UsoAgricola);
            this.SetAguaValidadaSegunTipoUsoPorTuberias(A_UsoPrecario);
            this.SetAguaValidadaSegunTipoUsoPorTuberias(A_UsoGanadero);
            this.SetAguaValidadaSegunTipoUsoPorTuberias(A_UsoIndustrial);
            this.SetAguaValidadaSegunTipoUsoPorTuberias(A_UsoUrbano);

            return true;

        }// end LoadIndicadorVolumenContadores

        /// <summary>
        /// This is the request-channel load, in the same order: clean, total, then the five uses.
        /// It also returns true whatever the sub-calls report and zeroes the meter figures.
        /// </summary>
        public bool LoadIndicadorVolumenPeticiones()
        {
            this.CleanIndicadorVolumenAgua();

            this.SetAguaValidadaTotalPorAcequias();

            this.SetAguaValidadaSegunTipoUsoPorAcequias(A_UsoAgricola);
            this.SetAguaValidadaSegunTipoUsoPorAcequias(A_UsoPrecario);
            this.SetAguaValidadaSegunTipoUsoPorAcequias(A_UsoGanadero);
            this.SetAguaValidadaSegunTipoUsoPorAcequias(A_UsoIndustrial);
            this.SetAguaValidadaSegunTipoUsoPorAcequias(A_UsoUrbano);
            return true;
        }// end LoadIndicadorVolumenPeticiones


        /// <summary>
        /// This sums consumo_total over all of rel_concesion_uso and sets no WHERE clause of its
        /// own. An empty result list sets an error code and returns false, while an empty sum value
        /// keeps the field at 0 and still returns true.
        /// </summary>
        public bool              SetAguaValidadaTotalPorAcequias()
        {
            _logger.Info("Entro en Agua validada Total por Acequias");
            database.SetSelect("sum(consumo_total)");
            database.SetFrom("rel_concesion_uso","","");
            _logger.Info("Llamada a Ejecuta Select");
            ArrayList registros = database.EjecutaSelect();
            // The query's errors are merged into this object's list before the result is checked,
            // so they are kept on both the success path and the failure path.
            this.err.AddListaErrores(database.GetError().GetLista());
            if (registros.Count > 0) {

                // LeerArray turns the result rows into a table keyed by column name, and the
                // aggregate is read back under the key sum_consumo_total.
                Hashtable table = Utilidades.LeerArray( registros );

                if (table["sum_consumo_total"].ToString().Length > 0)
                {
                    // double.Parse follows the current culture, so the decimal separator in the
                    // returned text must match it or a FormatException is thrown.
                    this.A_aguaValidadaTotalPorAcequias = double.Parse(table["sum_consumo_total"].ToString());
                }

                _logger.Info("Ejecutado Query sin errores en agua validada por acequias");
                return true;

            }
            else {
                _logger.Info("Error en Agua Validada Total por Acequias"); 
                this.err.SetCodigo("IndicadorVolumenAgua-SetAguaValidadaTotalPorAcequias-1");
                return false;
            }
        }//end SetAguaValidadaTotalPorAcequias
        

        /// <summary>
        /// This is the same sum, restricted by joining uso on id_uso and keeping rows whose
        /// uso.tipo equals the escaped tipoUso. The result goes to the field whose static name
        /// equals tipoUso; string == compares by value. For example, if tipoUso equals
        /// A_UsoGanadero and the sum text is "1500", A_aguaValidadaGanaderaPorAcequias becomes 1500
        /// and true is returned.
        /// </summary>
        public bool              SetAguaValidadaSegunTipoUsoPorAcequias(string tipoUso)
        {

            
            this.database.SetSelect("sum(consumo_total)");
            this.database.SetFrom("rel_concesion_uso, uso", "", "");
            this.database.SetWhere("rel_concesion_uso.id_uso = uso.id and uso.tipo = '"+ EscaparCadenaSql(tipoUso)  +"'");
            ArrayList registros = database.EjecutaSelect();

            this.err.AddListaErrores(database.GetError().GetLista());
  
            if (registros.Count > 0)
            {
                
                Hashtable table = Utilidades.LeerArray(registros);

                // The name match is tested only when the sum is non-empty. An unrecognised tipoUso
                // with no matching rows therefore returns true and changes nothing, and only an
                // unrecognised name with a non-empty sum reaches the error branch. If two
                // configured names are equal, the first branch in this chain wins.
                if (table["sum_consumo_total"].ToString().Length > 0)
                {
                    if (tipoUso == A_UsoAgricola)
                    {
                        this.A_aguaValidadaAgricolaPorAcequias = double.Parse(table["sum_consumo_total"].ToString());
                        // The area query reuses the shared builder, which is fine at this point
                        // because the volume has already been read out of table.
                        A_superficieAgricolaAcequiasRegada = this.SuperficieAgricolaAcequiasRegada();
                    }
                    else if (tipoUso == A_UsoPrecario)
                    {
                        this.A_aguaValidadaPrecarioPorAcequias = double.Parse(table["sum_consumo_total"].ToString());
                        A_superficiePrecarioAcequiasRegada = this.SuperficiePrecarioAcequiasRegada();
                    }
                    else if (tipoUso == A_UsoGanadero)
                    {
                        this.A_aguaValidadaGanaderaPorAcequias = double.Parse(table["sum_consumo_total"].ToString());
                    }
                    else if (tipoUso == A_UsoIndustrial)
                    {
                        this.A_aguaValidadaIndustrialPorAcequias = double.Parse(table["sum_consumo_total"].ToString());
                    }
                    else if (tipoUso == A_UsoUrbano)
                    {
                        this.A_aguaValidadaUrbanaPorAcequias = double.Parse(table["sum_consumo_total"].ToString());
                    }
                    else
                    {
                        this.err.SetCodigo("IndicadorVolumenAgua-SetAguaValidadaTotal-1");
                        return false;
                    }
                }// end if

                return true;

            }//end if
            else { this.err.SetCodigo("IndicadorVolumenAgua-SetAguaValidadaSegunTipoUsoPorAcequias-2"); return false; }
        }// end SetAguaValidadaSegunTipoUsoPorAcequias

        /// <summary>
        /// This sums superficie of agricultural uses that are active and linked to a concession.
        /// The FROM text opens a subquery and the WHERE text closes it with ") as t", so the outer
        /// sum runs over the inner DISTINCT rows. DISTINCT on (uso.id, superficie) counts each use
        /// once: a use of 10 linked to two concessions adds 10, not 20. An empty list or an empty
        /// sum returns 0, and any error is recorded only in err.
        /// </summary>
        double SuperficieAgricolaAcequiasRegada()
        {
            double Normalization=0;

            this.database.SetSelect("sum(superficie)");
            this.database.SetFrom("(SELECT DISTINCT uso.id, uso_agricola.superficie as superficie FROM concesion,rel_concesion_uso, uso, uso_activo, uso_agricola", "", "");
            this.database.SetWhere("concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_activo.id_uso AND uso.id = uso_agricola.id_uso) as t");

            
            ArrayList registros = database.EjecutaSelect();
            this.err.AddListaErrores(database.GetError().GetLista());
            if (registros.Count > 0)
            {
                Hashtable table = Utilidades.LeerArray(registros);
                if (table["sum_superficie"].ToString().Length > 0)
                {
                    Normalization = double.Parse(table["sum_superficie"].ToString());
                }
            }//end if
            return Normalization ;
        }//end SuperficieAgricolaAcequiasRegada
        
        /// <summary>
        /// This is the precario counterpart of the agricultural request-channel area query. It has
        /// the same subquery shape, joins uso_precario, and returns 0 when no value comes back.
        /// </summary>
        double SuperficiePrecarioAcequiasRegada()
        {
            double Normalization = 0;

            this.database.SetSelect("sum(superficie)");
            this.database.SetFrom("(SELECT DISTINCT uso.id, uso_precario.superficie as superficie FROM concesion,rel_concesion_uso, uso, uso_activo, uso_precario", "", "");
            this.database.SetWhere("concesion.id = rel_concesion_uso.id_concesion AND rel_concesion_uso.id_uso = uso.id AND uso.id = uso_activo.id_uso AND uso.id = uso_precario.id_uso) as t");
            
            
            ArrayList registros = database.EjecutaSelect();
            this.err.AddListaErrores(database.GetError().GetLista());
            if (registros.Count > 0)
            {
                Hashtable table = Utilidades.LeerArray(registros);
                if (table["sum_superficie"].ToString().Length > 0)
                {
                    Normalization = double.Parse(table["sum_superficie"].ToString());
                }
            }//end if
            return Normalization;
        }//end SuperficiePrecarioAcequiasRegada
        
        
        /// <summary>
        /// This is the meter-channel total, summing volumen_consumo over all of
        /// consumo_uso_contador. It handles an empty result list and an empty sum the same way as
        /// the request total.
        /// </summary>
        public bool SetAguaValidadaTotalPorTuberias()
        {

            this.database.SetSelect("sum(volumen_consumo)");
            this.database.SetFrom("consumo_uso_contador", "", "");
            
            ArrayList registros = database.EjecutaSelect();
            this.err.AddListaErrores(database.GetError().GetLista());
            if (registros.Count > 0)
            {
                Hashtable table = Utilidades.LeerArray(registros);

                if (table["sum_volumen_consumo"].ToString().Length > 0)
                {
                    this.A_aguaValidadaTotalPorTuberias = double.Parse(table["sum_volumen_consumo"].ToString());
                    
                }// end if

                return true;

            }
            else { 
                this.err.SetCodigo("IndicadorVolumenAgua-SetAguaValidadaTotalPorTuberias-1"); 
                return false; 
            
            }
        }//end SetAguaValidadaTotalPorTuberias

        /// <summary>
        /// This is the meter-channel version of the per-use sum. It joins consumo_uso_contador to
        /// uso on id_uso, filters by the escaped tipoUso, and routes the sum through the same name
        /// chain. Agricultural and precario matches also run the meter-channel area queries.
        /// </summary>
        public bool SetAguaValidadaSegunTipoUsoPorTuberias(String tipoUso)
        {

           this.database.SetSelect("sum(volumen_consumo)");
			this.database.SetFrom("consumo_uso_contador, uso", "", "");
            this.database.SetWhere("consumo_uso_contador.id_uso = uso.id and uso.tipo = '" + EscaparCadenaSql(tipoUso) + "'");
			ArrayList registros =  database.EjecutaSelect();

            this.err.AddListaErrores(database.GetError().GetLista());

            ArrayList listaAlfa = this.database.GetError().GetLista();
		
  

			if(registros.Count > 0)
			{
                Hashtable table = Utilidades.LeerArray(registros);

                // As in the request version, an empty sum skips the name chain and returns true.
                if (table["sum_volumen_consumo"].ToString().Length > 0)
                {
                    if (tipoUso == A_UsoAgricola)
                    {
                        this.A_aguaValidadaAgricolaPorTuberias = double.Parse(table["sum_volumen_consumo"].ToString());
                        A_superficieAgricolaContadoresRegada = this.SuperficieAgricolaTuberiasRegada();
                    }
                    else if (tipoUso == A_UsoPrecario)
                    {
                        A_aguaValidadaPrecarioPorTuberias = double.Parse(table["sum_volumen_consumo"].ToString());
                        A_superficiePrecarioContadoresRegada = this.SuperficiePrecarioTuberiasRegada();
                    }
                    else if (tipoUso == A_UsoGanadero)
                    {
                        A_aguaValidadaGanaderaPorTuberias = double.Parse(table["sum_volumen_consumo"].ToString());
                    }
                    else if (tipoUso == A_UsoIndustrial)
                    {
                        A_aguaValidadaIndustrialPorTuberias = double.Parse(table["sum_volumen_consumo"].ToString());
                    }
                    else if (tipoUso == A_UsoUrbano)
                    {
                        A_aguaValidadaUrbanaPorTuberias = double.Parse(table["sum_volumen_consumo"].ToString());
                    }
                    else
                    {
                        this.err.SetCodigo("IndicadorVolumenAgua-SetAguaValidadaSegunTipoUsoPorTuberias-1"); 
                        return false;
                    }
                }

                return true;

            }//end if
            else { this.err.SetCodigo("IndicadorVolumenAgua-SetAguaValidadaSegunTipoUsoPorAcequias-2"); return false; }
        }// end SetAguaValidadaSegunTipoUsoPorTuberias


        /// <summary>
        /// This gives the agricultural area for the meter channel: active agricultural uses that
        /// have at least one consumo_uso_contador row. DISTINCT stops a use with many meter rows
        /// from being counted once per row, so three rows for a use of 4 still add 4.
        /// </summary>
        double SuperficieAgricolaTuberiasRegada()
        {
            double Normalization=0;

            this.database.SetSelect("sum(superficie)");
            this.database.SetFrom("(SELECT DISTINCT uso.id,uso_agricola.superficie as superficie FROM uso, uso_activo, uso_agricola, consumo_uso_contador", "", "");
            this.database.SetWhere("uso.id = uso_activo.id_uso AND uso.id = uso_agricola.id_uso AND consumo_uso_contador.id_uso = uso.id) as t");
            
            
            ArrayList registros = database.EjecutaSelect();
            this.err.AddListaErrores(database.GetError().GetLista());
            if (registros.Count > 0)
            {
                Hashtable table = Utilidades.LeerArray(registros);
                if (table["sum_superficie"].ToString().Length > 0)
                {
                    Normalization = double.Parse(table["sum_superficie"].ToString());
                }
            }//end if
            return Normalization;
        }//end SuperficieAgricolaTuberiasRegada
        
        /// <summary>
        /// This is the precario counterpart of the meter-channel area query, with the same subquery
        /// shape and the same 0 default.
        /// </summary>
        double SuperficiePrecarioTuberiasRegada()
        {
            double Normalization=0;

            this.database.SetSelect("sum(superficie)");
            this.database.SetFrom("(SELECT DISTINCT uso.id,uso_precario.superficie as superficie FROM uso, uso_activo, uso_precario, consumo_uso_contador", "", "");
            this.database.SetWhere("uso.id = uso_activo.id_uso AND uso.id = uso_precario.id_uso AND consumo_uso_contador.id_uso = uso.id) as t");
            
            
            ArrayList registros = database.EjecutaSelect();
            this.err.AddListaErrores(database.GetError().GetLista());
            if (registros.Count > 0)
            {
                Hashtable table = Utilidades.LeerArray(registros);
                if (table["sum_superficie"].ToString().Length > 0)
                {
                    Normalization = double.Parse(table["sum_superficie"].ToString());
                }
            }//end if
            return Normalization;
        }//end SuperficiePrecarioTuberiasRegada


        // Duplica las comillas simples para incluir el valor en un literal SQL
        private static string EscaparCadenaSql(string valor)
        {
            // A null value becomes empty, so the filter then compares uso.tipo with ''. A value
            // such as l'horta becomes l''horta inside the quoted literal.
            if (valor == null)
            {
                return "";
            }
            return valor.Replace("'", "''");
        }// end EscaparCadenaSql


        /// <summary>
        /// The stored double is wrapped in a nullable, so the result is never null. It reads 0
        /// until a meter-channel load, or a direct industrial meter query, has filled it.
        /// </summary>
        public double? GetAguaValidadaIndustrialPorTuberias()
        {
            return A_aguaValidadaIndustrialPorTuberias;
        }


        /// <summary>
        /// This resets all sixteen figures of both channels; the static names and err are left as
        /// they are. Both Load methods call it first.
        /// </summary>
        public void CleanIndicadorVolumenAgua()
        {
			A_aguaValidadaTotalPorAcequias = 0;
			A_aguaValidadaAgricolaPorAcequias = 0;
			A_aguaValidadaPrecarioPorAcequias = 0;
			A_aguaValidadaGanaderaPorAcequias = 0;
			A_aguaValidadaIndustrialPorAcequias = 0;
			A_aguaValidadaUrbanaPorAcequias = 0;
            A_superficieAgricolaAcequiasRegada = 0;
            A_superficiePrecarioAcequiasRegada = 0;

			A_aguaValidadaTotalPorTuberias = 0;
			A_aguaValidadaAgricolaPorTuberias = 0;
			A_aguaValidadaPrecarioPorTuberias = 0;
			A_aguaValidadaGanaderaPorTuberias = 0;
			A_aguaValidadaIndustrialPorTuberias = 0;
			A_aguaValidadaUrbanaPorTuberias = 0;
            A_superficieAgricolaContadoresRegada = 0;
            A_superficiePrecarioContadoresRegada = 0;
        }


        //  Métodos para serialización 

        protected IndicadorVolumenAgua(SerializationInfo info, StreamingContext context) { }

        /// <summary>
        /// The Demand requires callers up the stack to hold serialization-formatter permission
        /// before the figures are written out.
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // A reader of the stream must use these key strings exactly as written here. err is
            // stored under "Error", so its own type must be serializable for the formatter to
            // accept it.
            info.AddValue("AguaValidadaAgricolaPorAcequias", A_aguaValidadaAgricolaPorAcequias);
			info.AddValue("AguaValidadaPrecarioPorAcequias", A_aguaValidadaPrecarioPorAcequias);
			info.AddValue("AguaValidadaGanaderaPorAcequias", A_aguaValidadaGanaderaPorAcequias);
			info.AddValue("AguaValidadaIndustrialPorAcequias", A_aguaValidadaIndustrialPorAcequias);
			info.AddValue("AguaValidadaUrbanaPorAcequias", A_aguaValidadaUrbanaPorAcequias);
			info.AddValue("AguaValidadaTotalPorAcequias", A_aguaValidadaTotalPorAcequias);
            info.AddValue("SuperficeAgricolaPorAcequiasRegada", A_superficieAgricolaAcequiasRegada);
            info.AddValue("SuperficiePrecarioPorAcequiasRegada", A_superficiePrecarioAcequiasRegada);
			info.AddValue("AguaValidadaAgricolaPorTuberias", A_aguaValidadaAgricolaPorTuberias);
			info.AddValue("AguaValidadaPrecarioPorTuberias", A_aguaValidadaPrecarioPorTuberias);
			info.AddValue("AguaValidadaGanaderaPorTuberias", A_aguaValidadaGanaderaPorTuberias);
			info.AddValue("AguaValidadaIndustrialPorTuberias", A_aguaValidadaIndustrialPorTuberias);
			info.AddValue("AguaValidadaUrbanaPorTuberias", A_aguaValidadaUrbanaPorTuberias);
			info.AddValue("AguaValidadaTotalPorTuberias", A_aguaValidadaTotalPorTuberias);
            info.AddValue("SuperficieAgricolaPorTuberiasRegada", A_superficieAgricolaContadoresRegada);
            info.AddValue("SuperficiePrecarioPorTuberiasRegada", A_superficiePrecarioContadoresRegada);
            info.AddValue("Error", this.err);
           
        }//End GetObjectData


        /// <summary>
        /// Static field initializers run before any instance is constructed, so this flag is
        /// already false when the first InitParameters call reads it.
        /// </summary>
        private static bool check_init = false;

    }// end class IndicadorVolumenAgua

    #endregion
    
}// end namespace QUAVALIO
