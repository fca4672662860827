/*
 * Holds one billed meter-consumption row of rel_consumo_contador_factura: water type, use type,
 * consumption, price, invoice id, amount and, for farm use, cubic metres per hectare. Both
 * LoadFacturacionContadores overloads clear the fields first and fill them through
 * EscribirAtributos, from a database row by id or from a ready Hashtable.
 * InsertConsumoContadorFactura stores the row and keeps its new id in A_Id.
 * SetRelationConsumoContadorFactura then writes that id into the matching consumo_uso_contador
 * rows, so it must run after the insert. When a transaction number is set, both writes are queued
 * in that transaction instead of running at once, and database errors are copied into err.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;

namespace QUAVALIO
{
	[Serializable]
	public class FacturacionContadores: CapaNegocioBase, ISerializable
	{
      private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger("FacturacionContadores");
      /// <summary>
      /// SeleccionarFila accepts a query result only when it has exactly this many rows, so both
      /// zero rows and several rows count as a failed load.
      /// </summary>
      private const int filas_seleccionadas=1;
      private int A_IdUsuarioAgua;
      private string A_TipoUso;
      /// <summary>
      /// The setters keep A_Importe equal to A_Consumo * A_Precio. For example, consumption 120 at
      /// price 0.25 gives 30. A load, however, takes the amount as stored.
      /// </summary>
      private double A_Consumo=0;
      private string A_PrecioNombre;
      private double A_Precio=0;
      private double A_Importe;
      private int A_IdTipoPrecio;
      /// <summary>
      /// Derived in EscribirAtributos as consumption divided by irrigated hectares, and left at 0
      /// when the hectares are not positive.
      /// </summary>
      private double A_m3_ha=0;
      private double A_ha_riego=0;
      private int A_IdFactura;
      private int A_IdFacturacion;
      private DateTime A_FechaInicio;
      private DateTime A_FechaFin;
      /// <summary>
      /// Id of the rel_consumo_contador_factura row, set by a load or by Insertar. GetHaRiego also
      /// uses it as the consumo_uso_contador.id_factura filter, and
      /// SetRelationConsumoContadorFactura writes it into that column.
      /// </summary>
      private int A_Id=0;
      /// <summary>
      /// When not null, Insertar and SetRelationConsumoContadorFactura add their statements to this
      /// transaction rather than executing them directly.
      /// </summary>
      private int? A_numTransaccion=null;
      /// <summary>
      /// 0 means no hydrant filter in SetRelationConsumoContadorFactura; any positive value
      /// restricts the update to that punto_hidrante.
      /// </summary>
      private int A_IdHidrante=0;

	/*
		* Constructor de la clase 
		*/
		public FacturacionContadores() 
		{
         InitParameters();
      }
      public void SetNumTransaccion(int? numTransaccion){
         A_numTransaccion =numTransaccion;
      }
      public void SetIdHidrante(int idHidrante){
         A_IdHidrante =idHidrante;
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
          A_IdUsuarioAgua = IdUsuario;
      }
      public int GetIdUsuarioAgua()
      {
          return A_IdUsuarioAgua;
      }
      public void SetTipoUso(string Tipo)
      {
          A_TipoUso = Tipo;
      }
      public string GetTipoUso()
      {
          return A_TipoUso;
      }
      public void SetConsumo(double consumo)
      {
          A_Consumo = consumo;
         // The amount is recomputed here and in SetPrecio, so it is right whichever of the two
         // setters is called last.
         A_Importe =A_Consumo* A_Precio;
      }
      public double GetConsumo()
      {
          return A_Consumo;
      }
      public void SetPrecioNombre(string PvpNombre)
      {
          A_PrecioNombre = PvpNombre;
      }
      public string GetPrecioNombre()
      {
          return A_PrecioNombre;
      }
      public void SetPrecio(double precio)
      {
          A_Precio = precio;
         A_Importe =A_Consumo* A_Precio;
      }
      public double GetPrecio()
      {
          return A_Precio;
      }
      public void SetIdTipoPrecio(int IdTipoPrecio)
      {
          A_IdTipoPrecio = IdTipoPrecio;
      }
      public int GetIdTipoPrecio()
      {
          return A_IdTipoPrecio;
      }
      public void SetM3Ha(double m3ha)
      {
          A_m3_ha = m3ha;
      }
      public double GetM3Ha()
      {
          return A_m3_ha;
      }
      public void SetIdFactura(int idFactura)
      {
          A_IdFactura = idFactura;
      }
      public int GetIdFactura()
      {
          return A_IdFactura;
      }
      public void SetIdFacturacion(int IdFacturacion)
      {
          A_IdFacturacion = IdFacturacion;
      }
      public int GetIdFacturacion()
      {
          return A_IdFacturacion;
      }
      public void SetFechaInicio(DateTime fecha)
      {
          A_FechaInicio = fecha;
      }
      public DateTime GetFechaInicio()
      {
          return A_FechaInicio;
      }
      public void SetFechaFin(DateTime fecha)
      {
          A_FechaFin = fecha;
      }
      public DateTime GetFechaFin()
      {
          return A_FechaFin;
      }
      public int GetId()
      {
         return A_Id;
      }

		private void InitParameters()
		{}

      /// <summary>
      /// Copies column values from the hash by key. The id is parsed unconditionally, while the
      /// other keys are skipped when their text is empty. A missing key or unparsable text throws,
      /// and both callers catch that and return false. The method itself always returns true.
      /// </summary>
      private bool EscribirAtributos (Hashtable hash_valores)
		{

			A_Id= int.Parse(hash_valores["id"].ToString());
			if (hash_valores["tipo_agua"].ToString().Length > 0)
			{
               A_PrecioNombre =hash_valores["tipo_agua"].ToString();
            }
			if (hash_valores["consumo"].ToString().Length > 0)
			{
				// Parsed with int.Parse, so a decimal text such as "12.5" throws and fails the
				// load.
				A_Consumo = int.Parse(hash_valores["consumo"].ToString());
         }
			if (hash_valores["precio_agua"].ToString().Length > 0)
			{
				A_Precio = double.Parse(hash_valores["precio_agua"].ToString());
			}
			if (hash_valores["id_factura"].ToString().Length > 0)
			{
				A_IdFactura = int.Parse(hash_valores["id_factura"].ToString());
			}
			if (hash_valores["importe"].ToString().Length > 0)
			{
				// The stored amount replaces whatever consumo * precio would give; it is not
				// recomputed.
				A_Importe = double.Parse(hash_valores["importe"].ToString());
			}
			if (hash_valores["tipo_uso"].ToString().Length > 0)
			{
				A_TipoUso = hash_valores["tipo_uso"].ToString();
				// Only these two exact spellings trigger the surface lookup. GetHaRiego needs
				// A_Id, which was already set above. For example, consumption 3000 over 12.5 ha
				// gives m3_ha 240.
				if (hash_valores["tipo_uso"].ToString().Equals("Agrícola")||hash_valores["tipo_uso"].ToString().Equals("Precario"))
				{
               A_ha_riego=GetHaRiego();
               // Guards against division by zero when no surface was found.
               if (A_ha_riego > 0)
                   A_m3_ha= A_Consumo / A_ha_riego;
               }
         }

			return true;
		}

      public int? GetNumTransaccion()
      {
         return A_numTransaccion;
      }
       public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
       {

       }
       /// <summary>
       /// Runs the select for a single relation id and copies any database errors into err before
       /// returning the rows, which may be empty.
       /// </summary>
       private ArrayList ConsultaBD (int? id)
		{
         Seleccionar();
			
			database.SetWhere("id = "+id);
			
			ArrayList lista = database.EjecutaSelect();
			err.AddListaErrores(database.GetError().GetLista());
			return lista;
		}
      private void Seleccionar()
      {
         // These columns are the keys EscribirAtributos reads. m3_ha is not selected, because it
         // is recomputed on load.
         database.SetSelect("id,tipo_agua,tipo_uso,consumo,precio_agua,id_factura,importe");
         database.SetFrom("rel_consumo_contador_factura","","");
      }

      /// <summary>
      /// Inicializar todos los datos del control de la facturacion
      /// </summary>
      public  void CleanFacturacionContadores()
      {
         // The dates and the transaction number are not reset here, so they carry over between
         // loads.
         A_IdUsuarioAgua = 0;
         A_TipoUso = "";
         A_Consumo = 0;
         A_PrecioNombre = "";
         A_Precio = 0;
         A_Importe = 0;
         A_IdTipoPrecio = 0;
         A_m3_ha = 0;
         A_ha_riego = 0;
         A_IdFactura = 0;
         A_IdFacturacion = 0;
         // A_IdHidrante is also kept, so a hydrant filter set earlier still applies to a later
         // SetRelationConsumoContadorFactura.
         A_Id = 0;
      }
      private bool SeleccionarFila(ArrayList lista_query)
		{

			try
			{
            if (lista_query.Count == filas_seleccionadas)
				{
               // Turns the single row into the Hashtable that EscribirAtributos reads.
               Hashtable hash_valores = Utilidades.LeerArray(lista_query);
               if (EscribirAtributos(hash_valores))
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
				// Any exception while reading the row, such as a missing key or bad number, is
				// reported as a failed selection rather than propagated.
				return false;
			}
		}

		/// <summary>
      /// Recibe id de la relacion entre facturacion y contador y rellena los datos de dicha relacion
		/// <param name="id">Relacion entre facturacion y contador</param>
		/// <returns>Devuelve true si ha podido recuperar la informacion de la base de datos y false en caso contrario</returns>
		/// </summary>
      public bool LoadFacturacionContadores(int id)
		{

         // Clearing first means a failed or partial load never mixes in values from the previous
         // record.
         CleanFacturacionContadores();
         ArrayList lista = ConsultaBD(id);
         if (SeleccionarFila(lista))
			{
            _logger.Info("bien selecionar fila");
            return true;
			}
			else
			{
            _logger.Debug("Error FacturacionContadores-LoadFacturacionContadores-int?-1");
            // The same code is set for both a wrong row count and a parse failure, so callers
            // cannot tell the two apart from it.
            err.SetCodigo("FacturacionContadores-LoadFacturacionContadores-int?-1");
				return false;
			}
		}
      public bool LoadFacturacionContadores(Hashtable datos)
		{
			try
			{
            CleanFacturacionContadores();
            _logger.Debug("Limpiado objeto y recibido datos de constructor lista ");
            // Its return value is ignored; only an exception makes this overload return false.
            EscribirAtributos(datos);
            _logger.Debug("Vuelvo de Escribir Atributos");
            _logger.Info("Recuperados todos los datos de LoadFacturacionContadores");
            return true; 
			}
			catch
			{
            err.SetCodigo("FacturacionContadores-LoadFacturacionContadores-Hashtable-1");
            return false; 
			}
		}
      public bool InsertConsumoContadorFactura(){
         // Insertar has already copied the database errors into err; this wrapper adds its own
         // code on failure.
         if(Insertar()){
            _logger.Debug("Se ha insertado los datos agrupados de concesiones factura bien");
				return true;
			}
			else
			{
            _logger.Error("No se ha podido insertar los datos agrupados de concesiones factura FacturaConcesiones-InsertConcesionesFactura-1");
            err.SetCodigo("FacturaContadores-InsertConsumoContadorFactura-1");
				return false;
			}
      }

      private static string EscaparTexto(string texto)
      {
         // Doubles single quotes so the text can sit inside an SQL string literal, for example a'b
         // becomes a''b. A null stays null and concatenates as empty text.
         return texto == null ? null : texto.Replace("'", "''");
      }

      private bool Insertar()
      {
         database.SetInsert("rel_consumo_contador_factura");
         string campos="tipo_agua, tipo_uso, consumo, precio_agua, id_factura, m3_ha, importe";
         database.SetInsertCampos(campos);
         // Consumption is stored as an integer; Convert.ToInt32 rounds half to even, so 2.5
         // becomes 2 and 3.5 becomes 4.
         int  consumo_int=Convert.ToInt32(A_Consumo);
         string valores= "'"+EscaparTexto(A_PrecioNombre)+"','"+EscaparTexto(A_TipoUso)+"',"+consumo_int+","+database.DoubleToNumeric(A_Precio);
         // m3_ha goes through DoubleToNumeric, like price and amount.
         valores= valores+","+A_IdFactura+","+database.DoubleToNumeric(A_m3_ha)+","+database.DoubleToNumeric(A_Importe);
         database.SetInsertValores(valores);
         object id_query;
         if (A_numTransaccion != null){
            _logger.Debug("Entro para añadir la transaccion Insetar dentro del rel_consumo_contador_factura");
            // In a transaction, the object returned is parsed as the new id, with -1 meaning
            // failure, as with EjecutaInsert.
            id_query= database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
            A_Id=int.Parse(id_query.ToString());
         }else{
            _logger.Debug("Antes de ejecutar insert sin transaccion en rel_consumo_contador_factura");
            A_Id = database.EjecutaInsert();
         }
         if (A_Id == -1)
         {
            err.AddListaErrores(database.GetError().GetLista());
            // Reset to 0 so a failed insert does not leave -1 in A_Id, where a later relation
            // update would write it as the invoice id.
            A_Id = 0;
            return false;
         }else return true;
      }
      /// <summary>
      /// Sums the surface of each distinct use linked to consumo_uso_contador rows whose id_factura
      /// equals A_Id. It reads uso_agricola for Agrícola and uso_precario for any other type. It
      /// returns 0 unless exactly one result row carries the summed value.
      /// </summary>
      private double GetHaRiego(){
         /*
         Equivale a la siguiente sentencia sql:
            select sum(t.superficie) from (select distinct uso.id, uso_agricola.superficie from consumo_uso_contador, uso, uso_agricola 
            where
               consumo_uso_contador.id_uso=uso.id AND
               uso.id=uso_agricola.id_uso AND
               consumo_uso_contador.id_factura=677733) as t;
         */
         double suma_superficie=0;
         _logger.Info("Entro en GetHaRiego");
         ListaPadre query = new ListaPadre();
         string select="sum(t.superficie) ";
         string from="";
         string where="";
         if(A_TipoUso.Equals("Agrícola"))
         {
            from=" (select distinct uso.id, uso_agricola.superficie from consumo_uso_contador, uso, uso_agricola";
            where=" consumo_uso_contador.id_uso = uso.id AND";
            where+=" uso.id = uso_agricola.id_uso AND";
            where+=" consumo_uso_contador.id_factura ="+A_Id+") as t";
         }else{
            // EscribirAtributos only calls this for Agrícola or Precario, so this branch serves
            // Precario.
            from=" (select distinct uso.id, uso_precario.superficie from consumo_uso_contador, uso, uso_precario";
            where+=" consumo_uso_contador.id_uso = uso.id AND";
            where+=" uso.id = uso_precario.id_uso AND";
            where+=" consumo_uso_contador.id_factura ="+A_Id+") as t";

         }
         query.SetSelect(select);
         query.SetFrom(from,"","");
         query.SetWhere(where);
         /* Una lista es un array de listitemhash
            Un listitemshas es un array de datos*/
         ArrayList lista = query.GenerarListaArray();
         // Only a single-row result is read; any other count leaves the sum at 0.
         if (lista.Count == 1)
         {
            ListItemHash listah=(ListItemHash)lista[0];
            foreach(DataItem item in listah.GetLista()){
               if (item.getClave().Equals("sum_t_superficie"))
               {
                  _logger.Debug("DataItem sum_t_superficie en GetHaRiego "+item.getValor());
                  suma_superficie = double.Parse(item.getValor());
               }
            }
         }
         return suma_superficie;
      }
      /// <summary>
      /// Marks as invoiced every reading for this water user, use type and water type whose period
      /// overlaps FechaInicio..FechaFin and that has no invoice yet (and, with SetIdHidrante, whose
      /// hydrant is that one). A_Id must already hold the id
      /// of the inserted record, so Insertar has to run first.
      /// </summary>
      public bool SetRelationConsumoContadorFactura()
      {
         // The subquery finds consumo_uso_contador ids by joining each use through its hydrant,
         // secondary intake and line, hydraulic line and management unit to the water type and its
         // price for the use type.
         string select="SELECT distinct consumo_uso_contador.id";
         string fromlineahidra=" FROM consumo_total_lecturas_contador, consumo_uso_contador, rel_hidrante_parcela, uso, punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica, unidad_gestion, tipo_agua, precio_agua";
         string where=" WHERE consumo_total_lecturas_contador.id = consumo_uso_contador.id_consumo_total_lecturas_contador AND";
         where+=" consumo_uso_contador.id_uso = uso.id AND";
         where+=" rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id AND";
         where+=" uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela AND";
         where+=" secundario_toma.id_secundario_linea = punto_hidrante.id_secundario_toma AND";
         where+=" secundario_linea.id = secundario_toma.id_secundario_linea AND";
         where+=" linea_hidraulica.id = secundario_linea.id_linea_hidraulica AND";
         where+=" linea_hidraulica.id_unidad_gestion = unidad_gestion.id AND";
         where+=" unidad_gestion.id_tipo_agua = tipo_agua.id AND";
         where+=" tipo_agua.id = precio_agua.id_tipo_agua AND";
         where+=" precio_agua.tipo_uso = uso.tipo AND";
         where+=" (consumo_total_lecturas_contador.fecha_inicio, consumo_total_lecturas_contador.fecha_fin) OVERLAPS";
         where+=" ('"+A_FechaInicio.ToShortDateString()+"'::date,'"+A_FechaFin.ToShortDateString()+"'::date)";
         where=where+" AND uso.id_usuario_agua = "+A_IdUsuarioAgua.ToString();
         where+=" AND consumo_uso_contador.id_factura is null";
         where=where+" AND uso.tipo='"+EscaparTexto(A_TipoUso)+"'";
         where=where+" AND tipo_agua.id ="+A_IdTipoPrecio;
         if (A_IdHidrante > 0)
            where=where+" AND punto_hidrante.id = "+A_IdHidrante;
         database.SetUpdate("consumo_uso_contador");
         // Points the matched rows at A_Id, the rel_consumo_contador_factura row created by
         // Insertar.
         database.SetModificaciones("id_factura = "+A_Id);
         database.SetWhere("consumo_uso_contador.id in ("+select+fromlineahidra+where+")");
         object id_query;
         if (A_numTransaccion != null)
         {
            _logger.Debug("Entro en transaccion para ejecutar el update");
            id_query = database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
            // A transaction call returning -1 is treated as failure, and the database errors are
            // kept.
            if (int.Parse(id_query.ToString()) == -1)
            {
               err.AddListaErrores(database.GetError().GetLista());
               return false;
            }
         }
         else
         {
            _logger.Debug("NO ENTRO EN TRANSACCION PARA EJECUTAR EL UPDATE");
            // Only -1 counts as failure; any other return value is taken as success.
            if (database.EjecutaUpdate() == -1)
            {
               err.AddListaErrores(database.GetError().GetLista());
               return false;
            }
         }
         _logger.Debug("Ejecutada bien la actualizacion");
         return true;
      }
	}
}
