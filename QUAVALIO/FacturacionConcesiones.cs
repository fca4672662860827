/*
 * Stores one row of rel_concesion_factura, the invoice line for a water concession, and moves it
 * between the database and memory. The line holds water type, use type, consumption, price,
 * invoice, amount and, for Agrícola or Precario uses, the irrigated hectares and cubic metres per
 * hectare. Loading by id goes through ConsultaBD, SeleccionarFila and EscribirAtributos. Loading
 * from a Hashtable calls EscribirAtributos directly, and for those two uses it queries the summed
 * surface through GetHaRiego using A_Id. InsertConcesionesFactura writes the row and sets A_Id,
 * and SetRelationConcesionesFactura then points the matching rel_concesion_uso rows at that A_Id.
 * Both writes run immediately unless a transaction number was set first, in which case they are
 * queued into that transaction.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using log4net;

namespace QUAVALIO 
{
	[System.Serializable()]
	public class FacturacionConcesiones : CapaNegocioBase, ISerializable
	{
	  	
	private int A_IdUsuarioAgua;
	private string A_TipoUso;
	/// <summary>
	/// Kept alongside A_Precio so that either setter can recompute A_Importe.
	/// </summary>
	private double A_Consumo = 0;
	private string A_PrecioNombre;
	private double A_Precio = 0;
	/// <summary>
	/// Set to consumption times price by SetConsumo and SetPrecio, but overwritten by the stored
	/// importe when a row is loaded.
	/// </summary>
	private double A_Importe;
	private int A_IdTipoPrecio;
	/// <summary>
	/// Only computed while loading a row whose use type is Agrícola or Precario; otherwise it keeps
	/// its last value, which is 0 after CleanFacturacionConcesiones.
	/// </summary>
	private double A_m3_ha = 0;
	private int A_IdFactura;
	private int A_IdFacturacion;
	/// <summary>
	/// 0 means no row has been loaded or inserted. GetHaRiego uses it as the id_factura filter, and
	/// SetRelationConcesionesFactura writes it into rel_concesion_uso.
	/// </summary>
	private int A_Id = 0;
	private DateTime A_FechaInicio;
	private DateTime A_FechaFin;
    private double A_ha_riego = 0;
    /// <summary>
    /// Null means Insertar and SetRelationConcesionesFactura execute at once; a number queues their
    /// statements into that transaction instead.
    /// </summary>
    private int? A_numTransaccion = null;
    /// <summary>
    /// 0 means no hydrant filter is added in SetRelationConcesionesFactura.
    /// </summary>
    private int A_IdHidrante = 0;

    /// <summary>
    /// Both the load and the hectare query accept a result only when it has exactly this many rows.
    /// </summary>
    private const int filas_seleccionadas = 1; //filas que devuelve la select

	public FacturacionConcesiones() {
		InitParameters ();
		}
    /// <summary>
    /// Must be called before InsertConcesionesFactura or SetRelationConcesionesFactura for those
    /// statements to join the transaction.
    /// </summary>
    public void SetNumTransaccion(int? numTransaccion)
    {
        A_numTransaccion = numTransaccion;
    }

    public void SetIdHidrante(int idHidrante)
    {
        A_IdHidrante = idHidrante;
    }

    public double GetHaRegadas()
    {
        return A_ha_riego;
    }

    public double GetImporte()
    {
        return A_Importe;
    }

    public void SetIdUsuarioAgua(int IdUsuario)
    {
        this.A_IdUsuarioAgua = IdUsuario;
    }
    public int GetIdUsuarioAgua()
    {
        return this.A_IdUsuarioAgua;
    }

    public void SetTipoUso(string Tipo)
    {
        this.A_TipoUso = Tipo;
    }
    public string GetTipoUso()
    {
        return this.A_TipoUso;
    }

    /// <summary>
    /// Each setter recomputes the amount, so the call order does not matter: consumption 120 and
    /// price 0.5 give an amount of 60 either way.
    /// </summary>
    public void SetConsumo(double consumo)
    {
        this.A_Consumo = consumo;
        this.A_Importe = A_Consumo * A_Precio;
    }
    public double GetConsumo()
    {
        return this.A_Consumo;
    }
    public void SetPrecioNombre(string PvpNombre)
    {
        this.A_PrecioNombre = PvpNombre;
    }
    public string GetPrecioNombre()
    {
        return this.A_PrecioNombre;
    }
    public void SetPrecio(double precio)
    {
        this.A_Precio = precio;
        this.A_Importe = A_Consumo * A_Precio;
    }
    public double GetPrecio()
    {
        return this.A_Precio;
    }
    public void SetIdTipoPrecio(int IdTipoPrecio)
    {
        this.A_IdTipoPrecio = IdTipoPrecio;
    }
    public int GetIdTipoPrecio()
    {
        return this.A_IdTipoPrecio;
    }
    public void SetM3Ha(double m3ha)
    {
        this.A_m3_ha= m3ha;
    }
    public double GetM3Ha()
    {
        return this.A_m3_ha;
    }
    public void SetIdFactura(int idFactura)
    {
        this.A_IdFactura = idFactura;
    }
    public int GetIdFactura()
    {
        return this.A_IdFactura;
    }
    public void SetIdFacturacion(int IdFacturacion)
    {
        this.A_IdFacturacion = IdFacturacion;
    }
    public int GetIdFacturacion()
    {
        return this.A_IdFacturacion;
    }
    public void SetFechaInicio(DateTime fecha)
    {
        this.A_FechaInicio = fecha;
    }
    public DateTime GetFechaInicio()
    {
        return this.A_FechaInicio;
    }
    public void SetFechaFin(DateTime fecha)
    {
        this.A_FechaFin = fecha;
    }
    public DateTime GetFechaFin()
    {
        return this.A_FechaFin;
    }
    public int GetId()
    {
        return this.A_Id;
    }

	private void InitParameters()
    {
    }

    /// <summary>
    /// Fills the fields from a row keyed by column name. The key "id" must hold an integer. For the
    /// other keys an empty string leaves the field as it was. A missing key makes ToString throw,
    /// and the callers catch that. The "consumo" value is read with int.Parse, so it has to be a
    /// whole number.
    /// </summary>
    private bool EscribirAtributos(Hashtable hash_valores)
    {
        //rel_concesion_factura
        //id/tipo_agua/tipo_uso/precio_agua/id_factura/importe
        A_Id = int.Parse(hash_valores["id"].ToString());

        if (hash_valores["tipo_agua"].ToString().Length > 0)
        {
            A_PrecioNombre = hash_valores["tipo_agua"].ToString();
        }
        if (hash_valores["consumo"].ToString().Length > 0)
        {
            A_Consumo = int.Parse(hash_valores["consumo"].ToString());
        }
        if (hash_valores["precio_agua"].ToString().Length > 0)
        {
            A_Precio = double.Parse(hash_valores["precio_agua"].ToString());
        }
        if (hash_valores["id_factura"].ToString().Length > 0)
        {
            A_IdFactura= int.Parse(hash_valores["id_factura"].ToString());
        }
        // The stored amount replaces any amount derived from consumption and price.
        if (hash_valores["importe"].ToString().Length > 0)
        {
            A_Importe = double.Parse(hash_valores["importe"].ToString());
        }

        if (hash_valores["tipo_uso"].ToString().Length > 0)
        {
            this.A_TipoUso = hash_valores["tipo_uso"].ToString();
            // Only these two exact use-type strings trigger the extra database query for irrigated
            // surface.
            if (hash_valores["tipo_uso"].ToString().Equals("Agrícola") || hash_valores["tipo_uso"].ToString().Equals("Precario"))
            {
                //Se obtiene los ha de riego y se calcula el A_m3_ha
                A_ha_riego = GetHaRiego();
                // For example, consumption 3000 over 1.5 ha gives 2000 m3/ha; with 0 ha the
                // division is skipped so m3_ha is not set to infinity.
                if (A_ha_riego > 0) A_m3_ha = A_Consumo / A_ha_riego;
                _logger.Debug("Tipo de uso "+this.A_TipoUso+" id concesion "+A_Id+ " Ha riego "+ A_ha_riego+ " m3_ha "+ A_m3_ha);
            }
        }

        return true;
    }

   
    /// <summary>
    /// Devuelve el número de transacción de no ser null
    /// </summary>
    /// <returns></returns>
    public int? GetNumTransaccion()
    {
        return this.A_numTransaccion;
    }
    private static readonly ILog _logger = LogManager.GetLogger("FacturacionConcesiones");
    #region constructor serializable
    public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
    }

    
        #endregion serializable
    #region metodos privados

        

    /// <summary>
    /// Builds the SELECT for one id, copies any database errors into err, and returns the raw rows
    /// for SeleccionarFila.
    /// </summary>
    private ArrayList ConsultaBD(Nullable<int> id)
    {
        Seleccionar();
        database.SetWhere("id = " + id);

        ArrayList array = database.EjecutaSelect();
        err.AddListaErrores(database.GetError().GetLista());
        return array;
    }

    private void Seleccionar()
    {
        // The column names here are the keys EscribirAtributos reads; m3_ha is not selected
        // because it is recomputed on load.
        database.SetSelect("id,tipo_agua,tipo_uso,consumo,precio_agua,id_factura,importe");
        database.SetFrom("rel_concesion_factura", "", "");
    }

    /// <summary>
    /// Doubles single quotes so the value can sit inside a quoted SQL literal, e.g. l'aigua becomes
    /// l''aigua; null becomes an empty string.
    /// </summary>
    private static string EscaparSql(string valor)
    {
        return valor == null ? "" : valor.Replace("'", "''");
    }

    /// <summary>
    /// The dates, irrigated hectares, transaction number and hydrant id are not reset here, so they
    /// carry over to the next load or insert.
    /// </summary>
    public void CleanFacturacionConcesiones()
    {
        A_IdUsuarioAgua = 0;
        A_TipoUso = "";
        A_Consumo = 0;
        A_PrecioNombre = "";
        A_Precio = 0;
        A_Importe = 0;
        A_IdTipoPrecio = 0;
        A_m3_ha = 0;
        A_IdFactura = 0;
        A_IdFacturacion = 0;
        A_Id = 0;
    }

    /// <summary>
    /// Zero rows, more than one row, or any exception during conversion or parsing all yield false.
    /// </summary>
    private bool SeleccionarFila(ArrayList lista_query)
    {
        try
        {
            int filas = lista_query.Count;
            if (filas == filas_seleccionadas)
            {
                Hashtable hashValores = Utilidades.LeerArray(lista_query);
                if (EscribirAtributos(hashValores))
                {
                    return true;
                }
                return false;
            }
            return false;
        }
        catch
        {
        }
        return false;
    }

	public bool LoadFacturacionConcesiones(int id)
	{
	    // Clearing first ensures no values from an earlier load remain when the new row leaves
	    // some columns empty.
	    this.CleanFacturacionConcesiones();
	    ArrayList consulta_bd = this.ConsultaBD(id);
	    if(this.SeleccionarFila(consulta_bd))
        {
            _logger.Info("bien selecionar fila");
            return true;
        } else {
            _logger.Debug("Error FacturacionConcesiones-LoadFacturacionConcesiones-int?-1");
            err.SetCodigo("FacturacionConcesiones-LoadFacturacionConcesiones-int?-1");
            return false;
		}
    }

	/// <summary>
	/// Loads from an already fetched row. If EscribirAtributos throws partway, the fields written
	/// before the failure stay set and false is returned.
	/// </summary>
	public bool LoadFacturacionConcesiones(Hashtable datos)
	{
	    try
	    {
	        CleanFacturacionConcesiones();
	        	_logger.Debug("Limpiado objeto y recibido datos de constructor lista ");
            EscribirAtributos(datos);
	        	_logger.Debug("Vuelvo de Escribir Atributos");
	        	_logger.Info("Recuperados todos los datos de LoadFacturacionConcesiones");
            return true;
	    }
	    catch {
        	    err.SetCodigo("FacturacionConcesiones-LoadFacturacionConcesiones-Hashtable-1");
            	return false;
	    }
	}

	/// <summary>
	/// Wraps Insertar, adding a log entry and an error code when the insert fails.
	/// </summary>
	public  bool InsertConcesionesFactura() {
	    //Insertar lineas en tabla rel_concesion_factura
	    if (Insertar()) {
	      _logger.Debug("Se ha insertado los datos agrupados de concesiones factura bien");
	      return true;
	    }
	    
	      _logger.Error("No se ha podido insertar los datos agrupados de concesiones factura FacturaConcesiones-InsertConcesionesFactura-1");
	      err.SetCodigo("FacturaConcesiones-InsertConcesionesFactura-1");
	      return false;	
	} 
	
	
    private bool Insertar()
    {
        database.SetInsert("rel_concesion_factura");
        // The field order here must match the order in which valores is built below.
        String campos = "tipo_agua, tipo_uso, consumo, precio_agua, id_factura, m3_ha, importe";
        database.SetInsertCampos(campos);

        // Convert.ToInt32 rounds half to even, so 2.5 is stored as 2 and 3.5 as 4.
        int ConsumoInt = Convert.ToInt32(this.A_Consumo);
        String valores = "'" + EscaparSql(this.A_PrecioNombre) + "','" + EscaparSql(this.A_TipoUso) + "'," + ConsumoInt + "," + database.DoubleToNumeric(this.A_Precio);
        valores += "," + this.A_IdFactura + "," + database.DoubleToNumeric(this.A_m3_ha) + "," + database.DoubleToNumeric(this.A_Importe);


        database.SetInsertValores(valores);
        if (A_numTransaccion != null)
        {
            _logger.Debug("Entro para añadir la transaccion Insetar dentro del rel_concesion_factura");
            // The value returned when the statement is queued is taken as the row id; -1 signals
            // failure just as it does for EjecutaInsert.
            object num_query = database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
            A_Id = int.Parse(num_query.ToString());
        }
        else
        {
            _logger.Debug("Antes de ejecutar insert sin transaccion en rel_concesion_factura");
            A_Id = database.EjecutaInsert();
        }
       // Resetting to 0 keeps a failed insert from leaving -1 in A_Id, which
       // SetRelationConcesionesFactura would otherwise write as an invoice id.
       if (A_Id == -1)
        {
            err.AddListaErrores(database.GetError().GetLista());
            A_Id = 0;
            return false;
        }
        return true;
    }

    /// <summary>
    /// Sums the surface of the distinct uses linked to this line through
    /// rel_concesion_uso.id_factura = A_Id. It returns 0 when there is no single result row or no
    /// sum_t_superficie item.
    /// </summary>
    private double GetHaRiego()
    {
        double haRiegoInt = 0;
        _logger.Info("Entro en GetHaRiego");
        //Obtengo la superficie de la tabla uso_agricola para la id de este uso

        ListaPadre listaBD = new ListaPadre();
        String campos = "sum(t.superficie) ";
        String from = "";
        String where = "";
        // Any use type other than Agrícola takes the precario branch, since EscribirAtributos
        // calls this only for those two types.
        if (A_TipoUso.Equals("Agrícola"))
        {
            // The FROM string opens a derived table that the WHERE string closes with ") as t", so
            // the WHERE text ends up inside the subquery. Both strings must change together.
            from = " (select distinct uso.id, uso_agricola.superficie from rel_concesion_uso, uso, uso_agricola";
            where += " rel_concesion_uso.id_uso = uso.id AND";
            where += " uso.id = uso_agricola.id_uso AND";
            where += " rel_concesion_uso.id_factura =" + A_Id + ") as t";
        }
        else//Precario
        {
            from = " (select distinct uso.id, uso_precario.superficie from rel_concesion_uso, uso, uso_precario";
            where += " rel_concesion_uso.id_uso = uso.id AND";
            where += " uso.id = uso_precario.id_uso AND";
            where += " rel_concesion_uso.id_factura =" + A_Id + ") as t";
        }

        listaBD.SetSelect(campos);
        listaBD.SetFrom(from, "", "");
        listaBD.SetWhere(where);
        ArrayList listaArrayList = listaBD.GenerarListaArray();
        // The aggregate yields a single row; the code looks for the item keyed sum_t_superficie in
        // that row.
        if (listaArrayList.Count == filas_seleccionadas)
        {
            ListItemHash listaHash = (ListItemHash)listaArrayList[0];
            foreach (DataItem dataItem in listaHash.GetLista())
            {
                if (dataItem.getClave().Equals("sum_t_superficie"))
                {
                    _logger.Debug("DataItem sum_t_superficie en GetHaRiego "+ dataItem.getValor());
                    haRiegoInt = double.Parse(dataItem.getValor());
                }
            }
        }
        
        return haRiegoInt;
    }

    /// <summary>
    /// Links to this invoice (A_Id) every still-unbilled concession use of the water user whose
    /// concession dates overlap the billing period and whose use type and water type match (and,
    /// with SetIdHidrante, whose hydrant is that one). Insert or load first so A_Id is set; with
    /// A_Id 0 the rows get id_factura 0.
    /// </summary>
    public bool SetRelationConcesionesFactura()
    {
        // Selects ids by walking from concession through use, hydrant, secondary lines and
        // hydraulic line to the management unit's water type and its price for the same use type.
        String subquery = "SELECT distinct rel_concesion_uso.id";
        String fromSubQuery = " FROM concesion, rel_concesion_uso, rel_hidrante_parcela, uso, punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica, unidad_gestion, tipo_agua, precio_agua";
        String wheresubquery = " WHERE concesion.id = rel_concesion_uso.id_concesion AND";
        wheresubquery+= " rel_concesion_uso.id_uso = uso.id AND";
        wheresubquery+= " uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
        wheresubquery+= " rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND";
        wheresubquery+= " secundario_toma.id_secundario_linea = punto_hidrante.id_secundario_toma AND";
        wheresubquery+= " secundario_linea.id = secundario_toma.id_secundario_linea AND";

        wheresubquery+= " linea_hidraulica.id = secundario_linea.id_linea_hidraulica AND";
        wheresubquery+= " linea_hidraulica.id_unidad_gestion = unidad_gestion.id AND";
        wheresubquery+= " unidad_gestion.id_tipo_agua = tipo_agua.id AND";
        wheresubquery+= " tipo_agua.id = precio_agua.id_tipo_agua AND";
        wheresubquery+= " precio_agua.tipo_uso = uso.tipo AND"; 
        wheresubquery+= " (concesion.fecha_inicio_uso, concesion.fecha_fin_uso) OVERLAPS";
        // The dates are written with ToShortDateString, so their text follows the current culture
        // and must be a form that the ::date cast accepts.
        wheresubquery+= " ('"+ A_FechaInicio.ToShortDateString() + "'::date,'"+ A_FechaFin.ToShortDateString() + "'::date)";
        wheresubquery+= " AND uso.id_usuario_agua = "+ A_IdUsuarioAgua.ToString();
        // Only uses not yet attached to any invoice are picked, so repeating the call does not
        // move already linked uses.
        wheresubquery+= " AND rel_concesion_uso.id_factura is null";
        wheresubquery+= " AND uso.tipo='"+ EscaparSql(A_TipoUso) + "'";
        wheresubquery+= " AND tipo_agua.id ="+A_IdTipoPrecio;
        if (A_IdHidrante > 0)
            wheresubquery+= " AND punto_hidrante.id = "+A_IdHidrante;


        database.SetUpdate("rel_concesion_uso");

        // Every matched rel_concesion_uso row gets this line's id as id_factura.
        database.SetModificaciones("id_factura = " + A_Id);

        database.SetWhere("rel_concesion_uso.id in (" + subquery + fromSubQuery + wheresubquery +")");
        if (A_numTransaccion != null)
        {
            _logger.Debug("Entro en transaccion para ejecutar el update");
            object num_query = database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
            // A queued statement reports failure as -1, and the database errors are then copied
            // into err the same way as in the immediate branch.
            if (int.Parse(num_query.ToString()) == -1)
            {
                err.AddListaErrores(database.GetError().GetLista());
                return false;
            }
        }
        else
        {
            _logger.Debug("NO ENTRO EN TRANSACCION PARA EJECUTAR EL UPDATE");
            if (database.EjecutaUpdate() == -1)
            {
                err.AddListaErrores(database.GetError().GetLista());
                return false;
            }
        }
        _logger.Debug("Ejecutada bien la actualizacion");
        return true;
    }


    #endregion
	}
}
