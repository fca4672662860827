/*
 * Holds one billing record from the facturacion table in private fields and moves it between those
 * fields and the database object inherited from CapaNegocioBase. Loads by id or by name query the
 * table, require exactly one matching row and copy it through EscribirAtributos; the Hashtable
 * overload copies values directly. SaveFacturacion chooses between an UPDATE and an INSERT. The
 * insert opens a transaction whose number is stored, and later id lookups and updates on the
 * object are then queued on that transaction. Most failures return false and set an error code on
 * the inherited err object, which CleanFacturacion resets at the start of each load.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using log4net;

namespace QUAVALIO {
  [Serializable]
  public class Facturacion : CapaNegocioBase, ISerializable {
    #region Variables globales
    private static readonly ILog _logger = LogManager.GetLogger("Facturacion");
    
    /// <summary>
    /// Number of rows a lookup must return for SeleccionarFila to accept it; zero matches and
    /// several matches both make the load fail.
    /// </summary>
    private const int filas_seleccionadas = 1;
    /// <summary>
    /// Shared by every instance: the first constructor call reads the maximum name length from
    /// Facturacion_conf.xml and later instances reuse it. If the length stays null, SetNombre
    /// rejects every name.
    /// </summary>
    private static bool check_init = false;
    private static int? A_nombre_tamanyo = null;
    
    private ArrayList listaFactura = new ArrayList(); 
    
    private int? A_id = null;

    private bool A_enviadaContabilidad = false;
    private bool A_norma19 = false;
    private bool A_recibos = false;

    private DateTime? A_fechaEmision = null;
    private DateTime? A_fechaFin = null;
    private DateTime? A_fechaInicio = null;
    private DateTime? A_fechaVencimiento = null;
    private DateTime? A_fechaSegundoVencimiento = null; 

    private string A_nombre = "";
    /// <summary>
    /// When set, id lookups through ConsultaBD(int?) and updates are queued on this transaction
    /// instead of running at once; Insertar overwrites it with a new transaction number.
    /// </summary>
    private int? A_numTransaccion = null;

    /// <summary>
    /// Aggregated amounts and the electronic-invoice count are set only by the Hashtable load,
    /// since Seleccionar selects none of those columns, and CleanFacturacion leaves them as they
    /// were.
    /// </summary>
    private decimal A_importeTotal = 0;
    private decimal A_importeConsumo = 0;
    private decimal A_importeGastos = 0;
    private int A_facturaElectronica = 0;

    private bool A_conIva = false;   
    private bool A_enviar_por_email = false;
    private bool A_completo_email = false;
    #endregion Variables globales

    public Facturacion() {
      InitParameters();
    }

    private void InitParameters() {
      string fichero = "Facturacion_conf.xml";


      // The flag is set only after the read, so if GetVariableXml throws, the next constructor
      // tries the file again.
      if(! check_init) {          
        A_nombre_tamanyo = Utilidades.GetVariableXml(fichero,"nombre","tamanyo");

        check_init = true;
      }
    }

    #region Load datos

    /// <summary>
    /// Carga los datos a nivel de atributo en al clase facturacion
    /// </summary>
    /// <param name="id">Sirve como discriminante de busqueda</param>
    /// <returns>
    /// True si la carga se ha llevado a cabo correctamente
    /// False si ha surgido algún problema
    /// </returns>
    public bool LoadFacturacion(int? id) {
      CleanFacturacion();      
      ArrayList datos;

      if(id != null) {
        // Existe runs the same query as ConsultaBD, so a successful load by id queries the
        // database twice; an unknown id fails here with code -2 before any row is selected.
        if(Existe(id)) {
          datos = ConsultaBD(id);

          if(SeleccionarFila(datos)) {
            return true;
          } else { err.SetCodigo("Facturacion-LoadFacturacion-int?-1"); return false; }
        } else { err.SetCodigo("Facturacion-LoadFacturacion-int?-2"); return false; }
      } else { err.SetCodigo("Facturacion-LoadFacturacion-int?-3"); return false; }
    }

    /// <summary>
    /// Carga los datos a nivel de atributo en al clase facturacion
    /// </summary>
    /// <param name="nombre">Sirve como discriminante de busqueda</param>
    /// <returns>
    /// True si la carga se ha llevado a cabo correctamente
    /// False si ha surgido algún problema
    /// </returns>
    public bool LoadFacturacion(string nombre) {
      CleanFacturacion();      
      ArrayList datos;

      if(Existe(nombre)) {
        datos = ConsultaBD(nombre);

        if(SeleccionarFila(datos)) {
          return true;
        } else { err.SetCodigo("Facturacion-LoadFacturacion-string-1"); return false; }
      } else { err.SetCodigo("Facturacion-LoadFacturacion-string-2"); return false; }
    }

    /// <summary>
    /// Copies values straight from the caller's table with no database check. A missing mandatory
    /// key or unparsable value makes EscribirAtributos throw, and the exception reaches the caller
    /// because this overload has no catch.
    /// </summary>
    public bool LoadFacturacion(Hashtable hash_valores) {
      CleanFacturacion();

      if(EscribirAtributos(hash_valores)) {
        return true;
      } else { err.SetCodigo("Facturacion-LoadFacturacion-1"); return false; }
    }

    /// <summary>
    /// Turns a query result into attributes only when it holds exactly one row; any exception from
    /// reading or parsing, such as a missing column, is caught and reported as false.
    /// </summary>
    private bool SeleccionarFila(ArrayList lista_query) {
      try {
        Hashtable hash_valores; 

        if(lista_query.Count == filas_seleccionadas) {
          hash_valores = Utilidades.LeerArray(lista_query);

          if(EscribirAtributos(hash_valores)) {
            return true;
          } return false;
        } return false;
      } catch {
        return false;
      }
    }

    private bool EscribirAtributos(Hashtable hash_valores) {
      // These keys are mandatory: a missing key yields null and ToString throws. Dates go through
      // DateTime.Parse in the current culture, and flags through bool.Parse, which accepts text
      // such as True or false.
      A_id = int.Parse(hash_valores["id"].ToString());
      A_nombre = hash_valores["nombre"].ToString(); 
      A_fechaEmision = DateTime.Parse(hash_valores["fecha_emision"].ToString());
      A_fechaVencimiento = DateTime.Parse(hash_valores["fecha_vencimiento"].ToString());
      A_fechaInicio = DateTime.Parse(hash_valores["fecha_inicio"].ToString());
      A_fechaFin = DateTime.Parse(hash_valores["fecha_fin"].ToString());
      
      A_enviadaContabilidad = bool.Parse(hash_valores["enviada_contabilidad"].ToString());
      A_norma19 = bool.Parse(hash_valores["norma_19"].ToString());
      A_recibos = bool.Parse(hash_valores["recibos"].ToString());
      
      // Three outcomes: an absent key keeps the current value, which is null after
      // CleanFacturacion; an empty string sets null; any other text is parsed as a date.
      if(hash_valores.ContainsKey("fecha_segundo_vencimiento")) {             
        if(hash_valores["fecha_segundo_vencimiento"].ToString().Length > 0) {
          A_fechaSegundoVencimiento = DateTime.Parse(hash_valores["fecha_segundo_vencimiento"].ToString());
        } else A_fechaSegundoVencimiento = null;
      }

      if(hash_valores.ContainsKey("coniva"))
        A_conIva = bool.Parse(hash_valores["coniva"].ToString());

      // Optional aggregate columns; when a key is absent the previous amount stays, because
      // CleanFacturacion does not reset these fields.
      if(hash_valores.ContainsKey("sum_factura_importe_consumo"))                
        A_importeConsumo = decimal.Parse(hash_valores["sum_factura_importe_consumo"].ToString());        
      if(hash_valores.ContainsKey("sum_factura_importe_gasto"))                
        A_importeGastos = decimal.Parse(hash_valores["sum_factura_importe_gasto"].ToString());
      if(hash_valores.ContainsKey("sum_factura_total_factura"))                
        A_importeTotal = decimal.Parse(hash_valores["sum_factura_total_factura"].ToString());
      if(hash_valores.ContainsKey("count_factura_electronica_or_null"))               
        A_facturaElectronica = int.Parse(hash_valores["count_factura_electronica_or_null"].ToString());

      if(hash_valores.ContainsKey("enviar_por_email"))                
        A_enviar_por_email = bool.Parse(hash_valores["enviar_por_email"].ToString());
      if(hash_valores.ContainsKey("completo_email"))                
        A_completo_email = bool.Parse(hash_valores["completo_email"].ToString());

      return true;
    }

    #endregion Load datos    

    #region Obtenciones
    public int? GetId() { return A_id; }
    /// <summary>
    /// Date getters cast the nullable field, so they throw InvalidOperationException while the date
    /// is unset, for example right after CleanFacturacion or a failed load. The text uses the
    /// current culture's short date format.
    /// </summary>
    public string GetFechaEmision() { return ((DateTime)A_fechaEmision).ToShortDateString(); }
    public string GetFechaVencimiento() { return ((DateTime)A_fechaVencimiento).ToShortDateString(); }
    public string GetFechaSegundoVencimiento() { return ((DateTime)A_fechaSegundoVencimiento).ToShortDateString(); }
    public string GetFechaInicio() { return ((DateTime)A_fechaInicio).ToShortDateString(); }
    public string GetFechaFin() { return ((DateTime)A_fechaFin).ToShortDateString(); }
    public bool GetEnviadaContabilidad() { return A_enviadaContabilidad; }
    public bool GetNorma19() { return A_norma19; }
    public bool GetRecibos() { return A_recibos; }
    public string GetNombre() { return A_nombre; }
    public bool GetConIva() { return A_conIva; }
    public bool GetEnviarPorEmail() { return A_enviar_por_email; }
    public bool GetCompletoEmail() { return A_completo_email; }
    public int? GetNumTransaccion() { return A_numTransaccion; }
    #endregion Obtenciones

    #region Guardar facutracion  
    /// <summary>
    /// With an id, the record is updated when the id is found or a transaction number is set, in
    /// which case the update is queued on that transaction; otherwise it fails with code -2.
    /// Without an id a new row is inserted.
    /// </summary>
    public bool SaveFacturacion() {

      if(A_id != null) {
        if(Existe(A_id) || A_numTransaccion != null) {
          if(Actualizar()) {
            return true;
          } else { err.SetCodigo("Facturacion-SaveFacturacion-1"); return false; }
        } else { err.SetCodigo("Facturacion-SaveFacturacion-2"); return false; }
      } else 
        if(Insertar()) {
          return true;
        } else {err.SetCodigo("Facturacion-SaveFacturacion-3"); return false; }
    }

    /// <summary>
    /// Doubles single quotes so the name stays inside its SQL string literal: a'b becomes a''b. A
    /// null value is returned unchanged.
    /// </summary>
    private static string EscaparComillas(string valor) {
      return valor == null ? valor : valor.Replace("'", "''");
    }

    private bool Actualizar() {
      database.SetUpdate("facturacion");

      // Bools concatenate as True or False and dates as short date text in the current culture.
      // Each segment opens with the quote that closes the previous string value, giving nombre =
      // 'X', fecha_emision = '...'. The casts throw if any of the four dates is null.
      string modificaciones = "enviada_contabilidad = " + A_enviadaContabilidad;
      modificaciones += ", norma_19 = " + A_norma19;
      modificaciones += ", recibos = " + A_recibos;
      modificaciones += ", nombre = '" + EscaparComillas(A_nombre);
      modificaciones += "', fecha_emision = '" + ((DateTime)A_fechaEmision).ToShortDateString();
      modificaciones += "', fecha_vencimiento = '" + ((DateTime)A_fechaVencimiento).ToShortDateString();
      modificaciones += "', fecha_inicio = '" + ((DateTime)A_fechaInicio).ToShortDateString();
      modificaciones += "', fecha_fin = '" + ((DateTime)A_fechaFin).ToShortDateString();
      modificaciones += "', coniva = " + A_conIva;

      // The second due date is written only when set, so setting it to null leaves the stored
      // column as it was.
      if(A_fechaSegundoVencimiento != null) {        
        modificaciones += ", fecha_segundo_vencimiento = '" + ((DateTime)A_fechaSegundoVencimiento).ToShortDateString() + "'"; 
      }

      database.SetModificaciones(modificaciones);
      database.SetWhere("id = " + A_id);

      // Inside a transaction the UPDATE is queued and a result of -1 means it could not be added;
      // otherwise it runs at once and -1 from EjecutaUpdate signals failure. Both paths copy the
      // database error list into err.
      if(A_numTransaccion != null) {
        object num = database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
        if(int.Parse(num.ToString()) == -1) {
          err.AddListaErrores(database.GetError().GetLista());
          return false;
        }
      } else
        if(database.EjecutaUpdate() == -1) {
          System.Console.WriteLine("error en ejecutaUpdate");
          err.AddListaErrores(database.GetError().GetLista());
          return false;
        }

      return true;
    }

    private bool Insertar() {
      // Columns and values must stay in the same order; the optional second due date is appended
      // to both lists together.
      string campos = "enviada_contabilidad, norma_19, recibos, nombre, fecha_emision, fecha_vencimiento, fecha_inicio, fecha_fin, coniva";
      string valores = A_enviadaContabilidad + "," + A_norma19 + "," + A_recibos + ",'" + EscaparComillas(A_nombre) +
        "','" + ((DateTime)A_fechaEmision).ToShortDateString() +
        "','" + ((DateTime)A_fechaVencimiento).ToShortDateString() +
        "','" + ((DateTime)A_fechaInicio).ToShortDateString() +
        "','" + ((DateTime)A_fechaFin).ToShortDateString() + "'," + A_conIva;

      if(A_fechaSegundoVencimiento != null) {
        campos += ",fecha_segundo_vencimiento";
        valores += ",'" + ((DateTime)A_fechaSegundoVencimiento).ToShortDateString() + "'";
      }

      database.SetInsert("facturacion");
      database.SetInsertCampos(campos);
      // Each insert starts a new transaction and stores its number, replacing any earlier one, so
      // later ConsultaBD(int?) and Actualizar calls on this object go through it.
      A_numTransaccion = database.AddTransaccion();
      database.SetInsertValores(valores);

      object num = database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
      // The value returned when the query is queued becomes the new id. On -1 the id is reset to
      // null, so a later SaveFacturacion tries an insert again.
      A_id = int.Parse(num.ToString());

      if(A_id == (-1)) {
        err.AddListaErrores(database.GetError().GetLista());
        A_id = null;
        return false;
      } else return true;
    }
    #endregion Guardar factutracion 

    #region Borrar facturacion
    public bool DeleteFacturacion() {
      _logger.Info("Entro en Delete Facturacion");
      // The existence check goes through the pending transaction when A_numTransaccion is set, but
      // the delete itself always runs directly through EjecutaDelete.
      if(Existe(A_id)) {
        _logger.Debug("Existe Facturacion con id " + A_id);
        database.SetDelete("facturacion");
        database.SetWhere("id = " + A_id);

        _logger.Debug("Asignado los valores de SetDelete y SetWhere");

        if(database.EjecutaDelete() == -1) {

          _logger.Debug("Facturacion-DeleteFacturacion-1");
          err.AddListaErrores(database.GetError().GetLista());
          err.SetCodigo("Facturacion-DeleteFacturacion-1");
          return false;
        }
        // After a successful delete the attributes are cleared. The amounts and transaction
        // number are kept, because CleanFacturacion does not reset them.
        CleanFacturacion();
        return true;        
      } _logger.Debug("Facturacion-DeleteFacturacion-2");
      err.SetCodigo("Facturacion-DeleteFacturacion-2");
      return false;
    }
    #endregion Borrar facturacion

    #region Transaccion
    public bool EjecutaTransaccion(int? numTransaccion) {
      // A null number turns into an empty string, and int.Parse then throws FormatException.
      return database.EjecutaTransaccion(int.Parse(numTransaccion.ToString()));
    }
    #endregion Transaccion

    #region Asignaciones
    public bool SetId(int? id) { A_id = id; return true; }
    public bool SetFechaEmision(DateTime? fechaEmision) { A_fechaEmision = fechaEmision; return true; }
    public bool SetFechaVencimiento(DateTime? fechaVencimiento) { A_fechaVencimiento = fechaVencimiento; return true; }
    public bool SetFechaSegundoVencimiento(DateTime? fechaSegVencimiento) { A_fechaSegundoVencimiento = fechaSegVencimiento; return true; }
    public bool SetFechaInicio(DateTime? fechaInicio) { A_fechaInicio = fechaInicio; return true; }
    public bool SetFechaFin(DateTime? fechaFin) { A_fechaFin = fechaFin; return true; }
    public bool SetEnviadaContabilidad(bool enviadaContabilidad) { A_enviadaContabilidad = enviadaContabilidad; return true; }
    public bool SetRecibos(bool recibos) { A_recibos = recibos; return true; }
    public bool SetNorma19(bool norma19) { A_norma19 = norma19; return true; }
    public bool SetNombre(string nombre) {

      // A comparison with a null limit is false, so when no length was read from the configuration
      // every name is rejected with code -1. A name exactly as long as the limit passes: 50
      // characters with a limit of 50 is accepted.
      if(nombre.Length <= A_nombre_tamanyo && A_nombre_tamanyo != null) {
        A_nombre = nombre; return true;
      } err.SetCodigo("Facturacion-SetNombre-1");
      return false;
    }
    public bool SetConIva(bool value) { A_conIva = value; return true; }
    public bool SetEnviarPorEmail(bool value) { A_enviar_por_email = value; return true; }
    public bool SetCompletoEmail(bool value) { A_completo_email = value; return true; }
    public bool SetNumTransaccion(int? numTransaccion) { A_numTransaccion = numTransaccion; return true; }
    #endregion Asignaciones

    #region Consultas
    #region Existe

    private bool Existe(int? id) {

      ArrayList datos = ConsultaBD(id);

      if(datos.Count > 0) return true;
      else return false;
    }

    private bool Existe(string nombre) {
      ArrayList datos = ConsultaBD(nombre);

      if(datos.Count > 0) return true;
      else return false;
    }
    #endregion Existe

    #region Consulta BD

    private ArrayList ConsultaBD(int? id) {
      ArrayList datos = new ArrayList();
      // Seleccionar and SetWhere set query state on the shared database object, so they must run
      // right before the select or queued query that uses them.
      Seleccionar();
      database.SetWhere("id = " + id);
      // With a pending transaction the query is queued on it and its result is cast to ArrayList;
      // without one the select runs at once.
      if(A_numTransaccion != null) {
        object temp = database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
        datos = (ArrayList)temp;
      } else {
        datos = database.EjecutaSelect();
      }

      // The database error list is appended after every query, whatever the result, so entries
      // build up in err until CleanFacturacion resets it.
      err.AddListaErrores(database.GetError().GetLista());

      return datos;
    }

    /// <summary>
    /// Name lookups never use the pending transaction; the WHERE clause comes from
    /// Utilidades.GenerarWhereMayMin.
    /// </summary>
    private ArrayList ConsultaBD(string nombre) {      
      string where = Utilidades.GenerarWhereMayMin(nombre, "nombre");
      Seleccionar();
      database.SetWhere(where);
      ArrayList datos = database.EjecutaSelect();
      err.AddListaErrores(database.GetError().GetLista());
      return datos;
    }
    #endregion Consulta BD

    private void Seleccionar() {
      // Covers the mandatory keys EscribirAtributos reads and the optional date, VAT and email
      // columns, but none of the sum_ or count_ aggregate keys.
      database.SetSelect("id, enviada_contabilidad, fecha_emision, fecha_vencimiento, fecha_inicio, fecha_fin, nombre, norma_19, recibos, coniva, fecha_segundo_vencimiento, enviar_por_email, completo_email ");
      database.SetFrom("facturacion", "", "");
    }

    #endregion Consultas

    #region Función de clean
    /// <summary>
    /// Resets the id, dates, flags, name and errors before each load. It does not reset the
    /// transaction number or the aggregated amounts.
    /// </summary>
    public void CleanFacturacion() {
      A_id = null;
      A_enviadaContabilidad = false;
      A_norma19 = false;
      A_recibos = false;
      A_nombre = "";
      

      A_fechaEmision = null;
      A_fechaVencimiento = null;
      A_fechaInicio = null;
      A_fechaFin = null;

      A_conIva = false;
      A_fechaSegundoVencimiento = null;

      A_completo_email = false;
      A_enviar_por_email = false;

      err.Clean();
    }
    #endregion Función de clean

    #region Serializar

    protected Facturacion(SerializationInfo info, StreamingContext context) {

    }

    /// <summary>
    /// Writes each field under a fixed key, with nullable fields stored as null when unset. The
    /// error object is added as well, so serialization fails unless the type of err is
    /// serializable.
    /// </summary>
    public virtual void GetObjectData(SerializationInfo info, StreamingContext context) {
      info.AddValue("Id", A_id);

      info.AddValue("EnviadaContabilidad", A_enviadaContabilidad);
      info.AddValue("Norma19", A_norma19);
      info.AddValue("Recibos", A_recibos);
     
      info.AddValue("Nombre", A_nombre);
      info.AddValue("FechaEmision", A_fechaEmision);
      info.AddValue("FechaVencimiento", A_fechaVencimiento);
      info.AddValue("FechaInicio", A_fechaInicio);
      info.AddValue("FechaFin", A_fechaFin);
      info.AddValue("FechaSegundoVencimiento", (A_fechaSegundoVencimiento == null ? null : A_fechaSegundoVencimiento));
      info.AddValue("ImporteTotal", A_importeTotal);
      info.AddValue("ImporteConsumo", A_importeConsumo);
      info.AddValue("ImporteGastos", A_importeGastos);
      info.AddValue("NumFactElectronica", A_facturaElectronica);
      info.AddValue("ConIva", A_conIva);
      info.AddValue("Transaccion", A_numTransaccion);
      info.AddValue("EnviarPorEmail", A_enviar_por_email);
      info.AddValue("CompletoEmail", A_completo_email);
      info.AddValue("Error", err);
    }
    #endregion Serializar
  }
}
