/*
 * Loads, validates and stores a special charge applied to plots (table gasto_especial_parcela) and
 * works out the per-plot charges kept as GastoAplicacionParcela objects. A record is loaded by id,
 * by name or from a Hashtable of column values. Each path clears state first; the id and name
 * paths then query into the inherited rs_query, and EscribirAtributos copies the single row into
 * fields. When aplicacion_derrama equals "hectarea", a plot's charge is the price per hectare
 * times its irrigated plus precarious area; otherwise it is the fixed amount. Updates and inserts
 * of the main row run at once, or are queued on the inherited transaction number when one is set.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using log4net;
using System.Collections;
using System.Runtime.Serialization;

namespace QUAVALIO
{
	/// <summary>
	/// Description of GastoEspecialParcela.
	/// </summary>
	
	[Serializable()]
	public class GastoEspecialParcela : GastoEspecialGeneral, ISerializable
    {
       
        private static readonly ILog _logger = LogManager.GetLogger("GastoEspecialParcela");
        /// <summary>
        /// Loading by id or name succeeds only when the query returns exactly this many rows.
        /// SeleccionarFila rejects both zero and several rows.
        /// </summary>
        private const int filas_seleccionadas=1;
        private Facturacion A_obj_facturacion;
        
        //atributos particulares.
        private string A_aplicacionDerrama ="";
        /// <summary>
        /// The constructor and CleanGastoEspecialParcela set both amounts to 0.0. EscribirAtributos
        /// overwrites them only when the stored column text is non-empty.
        /// </summary>
        private double?A_precioHectarea = null;
        private double?A_cantidadFija=null;
        /// <summary>
        /// These static size limits are shared by every instance. They stay null until
        /// InitParameters reads them from GastoEspecial_conf.xml.
        /// </summary>
        private static int? A_aplicacionDerrama_tamanyo= null;
      
        private static string A_Parcela = "";
       
        //Atributos tarifa-parcela
        private static int? A_precioHectarea_tamanyo = null;
        private static int? A_precioHectarea_pDecimal = null;
        /// <summary>
        /// GetSuperficieParcela reuses this one Parcela object and reloads it for each plot it is
        /// asked about.
        /// </summary>
        private Parcela A_obj_parcela;

        /// <summary>
        /// This is an untyped list, so each read casts to GastoAplicacionParcela.
        /// LoadGastoAplicacionParcela fills it; InsertarListaGastosAplicacionParcela and
        /// EliminarListaGastosAplicacionParcela walk it.
        /// </summary>
        private ArrayList listaGastosAplicacionParcela =  new ArrayList();
        
        //de configuración de campos.
        private static bool check_init=false;

        public GastoEspecialParcela()
        {
        	A_obj_parcela = new Parcela();
        	A_cantidadFija = 0.0;
        	A_precioHectarea= 0.0;
        	InitParameters();
        }
        
        /// <summary>
        /// check_init is static, so the limits are read once per AppDomain and later instances skip
        /// the file. The flag is set only after all three reads, so if a read throws, the flag
        /// stays false and the next constructor tries again.
        /// </summary>
        private void InitParameters()
        {
        	string fileXmlConfig="GastoEspecial_conf.xml";
			if (!check_init){
			 A_aplicacionDerrama_tamanyo= Utilidades.GetVariableXml(fileXmlConfig,"aplicacionDerrama","tamanyo");			
			 A_precioHectarea_tamanyo =Utilidades.GetVariableXml(fileXmlConfig,"precioHectarea","tamanyo");
			 A_precioHectarea_pDecimal=Utilidades.GetVariableXml(fileXmlConfig,"precioHectarea","parteDecimal");
			
			 check_init=true;
			}
        }
        
        /// <summary>
        /// Returns true only when the id is non-null, Existe finds rows, and the result is exactly
        /// one row whose values parse. Each failure sets its own error code (-1, -2 or -3). Because
        /// state is cleared first, a failed lookup leaves the cleared values instead of the
        /// previous record.
        /// </summary>
        public bool LoadGastoEspecialParcela(int? id)
        {
          CleanGastoEspecialParcela();
          if (id!=null)
          {
             if (Existe(id))
             {
             	
             	if (SeleccionarFila(rs_query))
                {
                  return true;
                }else{
                	err.SetCodigo("GastoEspecialParcela-LoadGastoEspecialParcela-int?-1");
					return false;
                }

                
            }else
            {
               
                err.SetCodigo("GastoEspecialParcela-LoadGastoEspecialParcela-int?-2");
                return false;
            }

          }else
          {
            err.SetCodigo("GastoEspecialParcela-LoadGastoEspecialParcela-int?-3");
            return false;
          }
        }
        
        /// <summary>
        /// Works like the id overload, but the row is matched by the WHERE clause that
        /// Utilidades.GenerarWhereMayMin builds on the nombre column. A name matching two rows
        /// passes Existe but fails in SeleccionarFila with code -1.
        /// </summary>
        public bool LoadGastoEspecialParcela(string nombre)
        {
          CleanGastoEspecialParcela();
          if (Existe(nombre))
             {
              if(SeleccionarFila(rs_query))
                {
                  return true;
                }else{
                	err.SetCodigo("GastoEspecialParcela-LoadGastoEspecialParcela-string-1");
		            return false;
                }

                
            }else
            {
                err.SetCodigo("GastoEspecialParcela-LoadGastoEspecialParcela-string-2");
                return false;
            }
                     
        }

        /// <summary>
        /// Loads without touching the database. The hash must carry every key that
        /// EscribirAtributos reads; there is no catch here, so an exception from a missing key
        /// leaves this method.
        /// </summary>
        public bool LoadGastoEspecialParcela(Hashtable hash_valores)
        {
            CleanGastoEspecialParcela();
            if (EscribirAtributos(hash_valores))
            {
                return true;
            }
            else
            {
                err.SetCodigo("GastoEspecialParcela-LoadGastoEspecialParcela-1");
                return false;
            }
        }
        
        /// <summary>
        /// Turns the one-row result into a Hashtable through Utilidades.LeerArray and writes it
        /// into the fields. Any exception, such as an unparsable number in the row, is caught and
        /// returned as false.
        /// </summary>
        private bool SeleccionarFila(ArrayList lista_query)
        {
            try
            {
                if (lista_query.Count==filas_seleccionadas)
                {
                    Hashtable hash_valores= Utilidades.LeerArray(lista_query);
                    if(EscribirAtributos(hash_valores))
                    {
                        return true;
                    }
                    return false;

                }
                return false;
            }catch
            {
                return false;
            }
        }

        /// <summary>
        /// Copies columns into fields; id, cuenta_contabilidad, descripcion, nombre and
        /// aplicacion_derrama are read unconditionally. An empty cantidad_hectarea, cantidad_fija
        /// or id_facturacion keeps the prior value, which after a clear is 0.0 for the amounts.
        /// Double.Parse follows the current culture, so the decimal separator in the stored text
        /// must match it.
        /// </summary>
        private bool EscribirAtributos(Hashtable hash_valores)
        {
      		
            A_id = Int32.Parse(hash_valores["id"].ToString());
            A_cuentaContabilidad= hash_valores["cuenta_contabilidad"].ToString();
            A_descripcion = hash_valores["descripcion"].ToString();
            A_nombre = hash_valores["nombre"].ToString();
            A_aplicacionDerrama = hash_valores["aplicacion_derrama"].ToString();
            if (!(hash_valores["cantidad_hectarea"].ToString().Length<=0))
            {
                A_precioHectarea = Double.Parse(hash_valores["cantidad_hectarea"].ToString());
            }
            if (!(hash_valores["cantidad_fija"].ToString().Length <= 0))
            {
                A_cantidadFija = Double.Parse(hash_valores["cantidad_fija"].ToString());
            }
            if (!(hash_valores["id_facturacion"].ToString().Length <= 0))
            {
                A_idFacturacion = Int32.Parse(hash_valores["id_facturacion"].ToString());
                // The loaded Facturacion object is kept so that GetObjectData can write its name
                // without another load.
                A_obj_facturacion=new Facturacion();
                A_obj_facturacion.LoadFacturacion(A_idFacturacion);                                
            }

            return true;            
           
        }

        public string GetAplicacionDerrama()
        {
            return A_aplicacionDerrama;
        }

        public double? GetPrecioHectarea()
        {
            return A_precioHectarea;
        }

        public double? GetCantidadFija()
        {
            return A_cantidadFija;
        }

        /// <summary>
        /// Selects the charges whose id_gasto_especial_parcela equals this record's id, then
        /// replaces the list contents with them. Database errors are appended to err but still
        /// return true; only an exception returns false.
        /// </summary>
        private bool LoadGastoAplicacionParcela()
        {            
            try
            {
                ListaGastosAplicacionParcela lista = new ListaGastosAplicacionParcela();
                lista.SetWhere("id_gasto_especial_parcela = "+ this.A_id);
                lista.EjecutaSelect();
                err.AddListaErrores(this.database.GetError().GetLista());
                GastoAplicacionParcela[] gastoAplicacionParcela;
                gastoAplicacionParcela = lista.LoadGastoAplicacionParcela();
                this.listaGastosAplicacionParcela.Clear();

                if (gastoAplicacionParcela != null)
                {
                    for (int i = 0; i < gastoAplicacionParcela.Length; ++i)
                    {
                        // The list is emptied first, so each call holds the stored charges once.
                        this.listaGastosAplicacionParcela.Add(gastoAplicacionParcela[i]);
                    }
                }
                return true;
            }catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reloads from the database on every call and copies the list into a typed array. A failed
        /// load also gives an empty array, so an empty result alone does not tell failure from no
        /// charges.
        /// </summary>
        public GastoAplicacionParcela[] GetGastosAplicacionParcela()
        {
            if (!LoadGastoAplicacionParcela())
            {
                return new GastoAplicacionParcela[0];
            }
            GastoAplicacionParcela[] gastosAplicacionParcela = new GastoAplicacionParcela[this.listaGastosAplicacionParcela.Count];
            for(int i=0;i<listaGastosAplicacionParcela.Count;++i)
            {
                gastosAplicacionParcela[i] = (GastoAplicacionParcela) this.listaGastosAplicacionParcela[i];
            }
            return gastosAplicacionParcela;
                
        }

        /// <summary>
        /// Builds and saves one charge for a plot. Example in "hectarea" mode: price 10.0 and a
        /// plot of 3.0 irrigated plus 1.5 precarious hectares gives 10.0 × 4.5 = 45.0. Any other
        /// mode stores the fixed amount unchanged. The match is case-sensitive, so "Hectarea" takes
        /// the fixed amount. No transaction number is set on the charge here.
        /// </summary>
        public bool SaveGastoAplicacionParcela(int? idParcela, int? idGastoEspecialParcela)
        {
            _logger.Info("Entro en SaveGastoAplicacionParcela");
            GastoAplicacionParcela gastoAplicacion = new GastoAplicacionParcela();
            _logger.Debug("Gasto Aplicacion creado");
            double? totalGasto= 0.0;
            if (this.A_aplicacionDerrama.Equals("hectarea"))
            {
                double? superficieParcela = GetSuperficieParcela(idParcela);
                _logger.Debug("recuperado superficie parcela" +superficieParcela.Value.ToString() +"precio hectarea "+this.A_precioHectarea.ToString());
                // The price must be non-null here, because .Value throws on null. The constructor
                // and the clear method both set it to 0.0.
                totalGasto = this.A_precioHectarea.Value * superficieParcela.Value;
                gastoAplicacion.SetTotalGasto(totalGasto);
                _logger.Debug("Asignado Total Gasto");
            }
            else
            {
                totalGasto = this.A_cantidadFija;
                gastoAplicacion.SetTotalGasto(totalGasto);
                _logger.Debug("Asignado Total Gasto");
            }
            gastoAplicacion.SetParcela(idParcela);
            _logger.Debug("Asignado idparcela");
            gastoAplicacion.SetIdGastoEspecialParcela(idGastoEspecialParcela);
            _logger.Debug("Asignado idGAstoEspecialParcela");
            _logger.Debug("Llamo a grabar SaveGastoAplicacionParcela");
            return gastoAplicacion.SaveGastoAplicacionParcela();
        }

        /// <summary>
        /// Opens a transaction when none is active and passes it to
        /// GastoAplicacionParcela.SaveAllParcelas with the rate for the current mode (per-hectare
        /// price or fixed amount) and the mode string. If that call succeeds, the transaction is
        /// executed. If that call fails, the transaction is cancelled and the number cleared. If
        /// execution fails, the number stays set, and later Actualizar or Insertar calls queue on
        /// it.
        /// </summary>
        public bool SaveAllParcelas(int idGastoEspecialParcela)
        {
            GastoAplicacionParcela gap = new GastoAplicacionParcela();
            
            if (A_numTransaccion == null)
            {
                this.A_numTransaccion = this.database.AddTransaccion();
            }            
            bool resultado;
            if (this.A_aplicacionDerrama.Equals("hectarea"))
            {
                resultado = gap.SaveAllParcelas(idGastoEspecialParcela, this.A_numTransaccion, A_precioHectarea, A_aplicacionDerrama);
            }else
            {
                resultado = gap.SaveAllParcelas(idGastoEspecialParcela, this.A_numTransaccion, A_cantidadFija, A_aplicacionDerrama);
            }
            
            if (resultado)
            {
                if(gap.EjecutaTransaccion(A_numTransaccion))
                {
                   A_numTransaccion = null;
                   return true;
                }
                return false;
            }else
            {
                gap.CancelaTransaccion(this.A_numTransaccion);
                A_numTransaccion = null;
                return false;                
            }
        }

        /// <summary>
        /// Loads the existing charge, recomputes its total from the current mode and amounts, and
        /// reassigns the plot and owner ids. It then saves under this object's transaction number,
        /// which may be null. The multiplication is lifted, so a null price gives a null total
        /// instead of throwing as in SaveGastoAplicacionParcela.
        /// </summary>
        public bool UpdateGastoAplicacionParcela(int? idGastoAplicacionParcela, int? idParcela, int? idGastoEspecialParcela)
        {
            GastoAplicacionParcela gap = new GastoAplicacionParcela();
            gap.LoadGastoAplicacionParcela(idGastoAplicacionParcela);
            gap.SetId(idGastoAplicacionParcela);          
            if (this.A_aplicacionDerrama.Equals("hectarea"))
            {
                gap.SetTotalGasto(this.A_precioHectarea * GetSuperficieParcela(idParcela));
            }else
            {
                gap.SetTotalGasto(this.A_cantidadFija);
            }
            
            gap.SetParcela(idParcela);
            gap.SetIdGastoEspecialParcela(idGastoEspecialParcela);
            gap.SetNumTransaccion(this.A_numTransaccion);
            return gap.SaveGastoAplicacionParcela();
        }
        
        /// <summary>
        /// Saves every charge in the list after linking it to this record's id and recomputing its
        /// total for the plot it references, so a new mode or rate reaches each row. It stops at
        /// the first failed save and stores that position in the inherited indice; for example, a
        /// failure at position 2 sets indice to 2.
        /// </summary>
        public bool InsertarListaGastosAplicacionParcela()
        {
            int? id = null ;
            int? parcela = null;
            for (int i = 0; i < this.listaGastosAplicacionParcela.Count; ++i)
            {
                ((GastoAplicacionParcela)listaGastosAplicacionParcela[i]).SetIdGastoEspecialParcela(this.A_id);
                ((GastoAplicacionParcela)listaGastosAplicacionParcela[i]).SetId(((GastoAplicacionParcela)listaGastosAplicacionParcela[i]).GetId());

                // GetParcela returns an object, so the plot id for the area lookup comes from its
                // GetId.
                parcela = ((GastoAplicacionParcela)listaGastosAplicacionParcela[i]).GetParcela().GetId();
                if (this.A_aplicacionDerrama.Equals("hectarea"))
                {
                    ((GastoAplicacionParcela)listaGastosAplicacionParcela[i]).SetTotalGasto(GetSuperficieParcela(parcela) * this.A_precioHectarea);
                }else
                {
                    ((GastoAplicacionParcela)listaGastosAplicacionParcela[i]).SetTotalGasto(this.A_cantidadFija);
                }
                
                if (!((GastoAplicacionParcela)listaGastosAplicacionParcela[i]).SaveGastoAplicacionParcela())
                {
                    indice = i;
                    return false;
                }else
                {                	
                    id = ((GastoAplicacionParcela)listaGastosAplicacionParcela[i]).GetId();
                    ((GastoAplicacionParcela)listaGastosAplicacionParcela[i]).SetId(id);
                }
                
            }
            return true;
        }
              
        
        /// <summary>
        /// Deletes list entries 0 to indice-1, which are the ones
        /// InsertarListaGastosAplicacionParcela saved before its recorded failure. It stops and
        /// returns false at the first delete that fails, leaving later entries in place.
        /// </summary>
        private bool EliminarListaGastosAplicacionParcela()
        {
            int? id = null;
            for (int i = 0; i < indice; ++i)
            {
                id = ((GastoAplicacionParcela)listaGastosAplicacionParcela[i]).GetId();
                ((GastoAplicacionParcela)listaGastosAplicacionParcela[i]).SetId(id);
                if (!((GastoAplicacionParcela)listaGastosAplicacionParcela[i]).DeleteGastoAplicacionParcela())
                {
                    return false;
                }
            }
            return true;
        }
        
        /// <summary>
        /// Reloads the shared Parcela object for the given plot and returns irrigated plus
        /// precarious area, for example 3.0 + 1.5 = 4.5. Each call overwrites whatever plot the
        /// object held before.
        /// </summary>
        private double? GetSuperficieParcela(int? idParcela)
        {
            this.A_obj_parcela.LoadParcela(idParcela);
           double? tmp = new double?(A_obj_parcela.GetSupRiego() + A_obj_parcela.GetSupPrecario());
            if (tmp != null)
            {
                return tmp;
            }
            else
            {
                return new double?(0.0);
            }
        }
         // metodos públicos.

        public bool SaveGastoEspecialParcela()
        {
            // With an id, the row must already exist; a missing row fails with code -2 and is not
            // reinserted. Without an id, a new row is inserted. Only the update path goes on to
            // save the charge list.
            if (this.A_id != null)
            {
                if (Existe(A_id))
                {

                    if (Actualizar())
                    {
                        // Runs only after the row update succeeds. The list holds whatever
                        // LoadGastoAplicacionParcela last loaded, and an empty list counts as
                        // success.
                        if (!InsertarListaGastosAplicacionParcela())
                        {
                            err.SetCodigo("GastoEspecialParcela-SaveGastoEspecialParcela-4");
                            return false;
                        }
                        return true;
                    }
                    else
                    {
                        err.SetCodigo("GastoEspecialParcela-SaveGastoEspecialParcela-1");
                        return false;
                    }
                }else
                {
                    err.SetCodigo("GastoEspecialParcela-SaveGastoEspecialParcela-2");
                    return false;
                }
            }
            else
            {
                if (Insertar())
                {
                     return true;
                }else
                {
                    err.SetCodigo("GastoEspecialParcela-SaveGastoEspecialParcela-3");
                    return false;
                }
            }
        }

        /// <summary>
        /// Deletes only the main row, and always directly through EjecutaDelete, even when a
        /// transaction number is set. A result of -1 marks failure, as in Actualizar and Insertar.
        /// On success the object is cleared.
        /// </summary>
        public bool DeleteGastoEspecialParcela()
        {
             if (Existe(this.A_id))
            {
            	this.database.SetDelete("gasto_especial_parcela");
                this.database.SetWhere("id = "+A_id);
                if (this.database.EjecutaDelete() == -1)
                {
                    this.err.AddListaErrores(this.database.GetError().GetLista());
                    this.err.SetCodigo("GastoEspecialParcela-DeleteGastoEspecialParcela-1");
                    return false;
                }
                else {
                    CleanGastoEspecialParcela();
                    return true; 
                }
            }else
            {
                this.err.SetCodigo("GastoEspecialParcela-DeleteGastoEspecialParcela-2");
                return false;
            }

        }

        /// <summary>
        /// Executes a transaction on this object's database by number. The number passes through
        /// ToString and int.Parse, so a null number becomes "" and int.Parse throws a
        /// FormatException.
        /// </summary>
        public bool EjecutaTransaccion(int? numTransaccion)
        {
            return this.database.EjecutaTransaccion(int.Parse(numTransaccion.ToString()));
        }

        /// <summary>
        /// Accepts the value only when its length fits the configured size; for example, size 10
        /// accepts "hectarea" (8 characters). If the size was never configured, the lifted
        /// comparison with null is false and the value is rejected. A null argument throws on
        /// .Length.
        /// </summary>
        public bool SetAplicacionDerrama(string aplicacionDerrama)
        {
            if (aplicacionDerrama.Length <= A_aplicacionDerrama_tamanyo && A_aplicacionDerrama_tamanyo != null)
            {
                this.A_aplicacionDerrama = aplicacionDerrama;
                return true;
            }else
            {
                this.err.SetCodigo("GastoEspecialParcela-SetAplicacionDerrama-1");
                return false;
            }
        }

        /// <summary>
        /// Delegates the check to Utilidades.ComprobarFormatoNumerico with the total and
        /// decimal-part sizes from the configuration. On rejection the previous price is kept and
        /// an error code is set.
        /// </summary>
        public bool SetPrecioHectarea(double? precioHectarea)
        {
            if (Utilidades.ComprobarFormatoNumerico(precioHectarea,
                                          A_precioHectarea_tamanyo,
                                          A_precioHectarea_pDecimal))
            {
                A_precioHectarea = precioHectarea;
                return true;
            }else
            {
                this.err.SetCodigo("GastoEspecialParcela-SetPrecioHectarea-1");
                return false;
            }
        }

        /// <summary>
        /// Stores any value, null included, with no format check, unlike SetPrecioHectarea.
        /// </summary>
        public bool SetCantidadFija(double? cantidadFija)
        {
            this.A_cantidadFija = cantidadFija;
            return true;
        }

        //Metodos privados
        private bool Existe(int?id)
        {
            // The result is stored in the inherited rs_query, which the Load methods then hand to
            // SeleccionarFila. Existe must therefore run right before SeleccionarFila.
            this.rs_query= ConsultaBD(id);
            if (this.rs_query.Count > 0)
            {
                return true;
            }
            return false;
        }

        private bool Existe(string nombre)
        {
            this.rs_query = ConsultaBD(nombre);
            if (this.rs_query.Count > 0)
            {
                return true;
            }
            return false;
        }

        private void Seleccionar()
        {
            // These column names are the keys that EscribirAtributos reads, so the two lists must
            // change together.
            this.database.SetSelect("id, nombre, descripcion, cuenta_contabilidad, id_facturacion, aplicacion_derrama, cantidad_hectarea, cantidad_fija");
            this.database.SetFrom("gasto_especial_parcela","","");            
        }

        private ArrayList ConsultaBD(int? id)
        {
            Seleccionar();
            // The id goes through Utilidades.ComprobarNulo before it is placed in the WHERE
            // clause.
            this.database.SetWhere("id = " + Utilidades.ComprobarNulo(id));
            ArrayList lista_query = this.database.EjecutaSelect();
            this.err.AddListaErrores(this.database.GetError().GetLista());
            return lista_query;
        }

        private ArrayList ConsultaBD(string nombre)
        {
            Seleccionar();
            this.database.SetWhere(Utilidades.GenerarWhereMayMin(nombre, "nombre"));
            ArrayList lista_query = this.database.EjecutaSelect();
            this.err.AddListaErrores(this.database.GetError().GetLista());
            return lista_query;
        }

        // Con numero de transaccion la orden se encola en ella y se aplica al ejecutarla.
        private bool Actualizar()
        {
            // Builds one SET list from every field, so all columns are rewritten even if only one
            // changed. Text goes through Utilidades.ComprobarNulo, the invoicing id through
            // ComprobarClaveAjena, and the amounts through the database's DoubleToNumeric.
            this.database.SetUpdate("gasto_especial_parcela");
            string modificaciones = "nombre = " + Utilidades.ComprobarNulo(A_nombre) + ", descripcion = " + Utilidades.ComprobarNulo(A_descripcion);
            modificaciones += ", cuenta_contabilidad = " + Utilidades.ComprobarNulo(A_cuentaContabilidad) + ", id_facturacion = " + Utilidades.ComprobarClaveAjena(A_idFacturacion);
            modificaciones += ", aplicacion_derrama = " + Utilidades.ComprobarNulo(A_aplicacionDerrama);
            modificaciones += ", cantidad_hectarea = " + this.database.DoubleToNumeric(A_precioHectarea) + ", cantidad_fija = " + this.database.DoubleToNumeric(A_cantidadFija);
            this.database.SetModificaciones(modificaciones);
            this.database.SetWhere("id = " + A_id);
            int resultado;
            if (A_numTransaccion != null)
            {
                // The queued result is converted through ToString and int.Parse. A value of -1
                // from either path is treated as failure.
                resultado = int.Parse(this.database.AddQueryToTransaccion(A_numTransaccion.Value).ToString());
            }
            else
            {
                resultado = this.database.EjecutaUpdate();
            }
            if (resultado == -1)
            {
                this.err.AddListaErrores(this.database.GetError().GetLista());
                return false;
            }
            return true;
        }

        private bool Insertar()
        {
            // Inserts without an id column, so the record's id comes from the value the call
            // returns.
            this.database.SetInsert("gasto_especial_parcela");
            this.database.SetInsertCampos("nombre, descripcion, cuenta_contabilidad, id_facturacion, aplicacion_derrama, cantidad_hectarea, cantidad_fija");
            string valores = Utilidades.ComprobarNulo(A_nombre) + ", " + Utilidades.ComprobarNulo(A_descripcion) + ", " + Utilidades.ComprobarNulo(A_cuentaContabilidad);
            valores += ", " + Utilidades.ComprobarClaveAjena(A_idFacturacion) + ", " + Utilidades.ComprobarNulo(A_aplicacionDerrama);
            valores += ", " + this.database.DoubleToNumeric(A_precioHectarea) + ", " + this.database.DoubleToNumeric(A_cantidadFija);
            this.database.SetInsertValores(valores);
            if (A_numTransaccion != null)
            {
                // When the insert is queued, A_id takes the value that AddQueryToTransaccion
                // returns.
                A_id = int.Parse(this.database.AddQueryToTransaccion(A_numTransaccion.Value).ToString());
            }
            else
            {
                A_id = this.database.EjecutaInsert();
            }
            if (A_id == -1)
            {
                this.err.AddListaErrores(this.database.GetError().GetLista());
                // Resetting the id to null makes a later SaveGastoEspecialParcela try an insert
                // again instead of an update on id -1.
                A_id = null;
                return false;
            }
            return true;
        }

        // Los importes vuelven al 0.0 del constructor (ver EscribirAtributos).
        public void CleanGastoEspecialParcela()
        {
            // CleanGastoEspecialGeneral also clears the inherited fields. The static
            // configuration, the charge list and the Parcela object are left as they are.
            A_aplicacionDerrama = "";
            A_precioHectarea = 0.0;
            A_cantidadFija = 0.0;
            A_obj_facturacion = null;
            CleanGastoEspecialGeneral();
        }

        //deserialización
        protected GastoEspecialParcela(SerializationInfo info, StreamingContext context)
        {

        }

        //serialización
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Writes the record under fixed names, including the transaction number and the err
            // object.
            info.AddValue("Id", A_id);
            info.AddValue("CuentaContabilidad", A_cuentaContabilidad);
            info.AddValue("Descripcion", A_descripcion);
            info.AddValue("Nombre", A_nombre);
            info.AddValue("AplicacionDerrama", A_aplicacionDerrama);
            info.AddValue("PrecioHectarea", A_precioHectarea);
            info.AddValue("CantidadFija", A_cantidadFija);
            info.AddValue("Transaccion", A_numTransaccion);
            // Invoicing is stored by name, not by id. When only the id is known, the Facturacion
            // object is loaded on demand and kept; with no id, an empty name is written.
            string nombreFacturacion ="";
            if (this.A_idFacturacion != null)
            {
                if (this.A_obj_facturacion == null)
                {
                    this.A_obj_facturacion = new Facturacion();
                    this.A_obj_facturacion.LoadFacturacion(new int?(this.A_idFacturacion.Value));
                }
                nombreFacturacion = A_obj_facturacion.GetNombre();
            }
            info.AddValue("Facturacion", nombreFacturacion);
            info.AddValue("Error", this.err);
         }
    }
}
