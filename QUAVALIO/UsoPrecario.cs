/*
 * Loads, validates and saves the precarious-tenure data of a land use: an amortization
 * coefficient, a surface and a list of crop records, kept in table uso_precario under id_uso and
 * layered over the base Uso data. Loading by id runs LoadUso, Existe, ConsultaBD, SeleccionarFila
 * and EscribirAtributos in turn; loading from a row Hashtable goes straight to EscribirAtributos,
 * and both end by filling the crop list through GetCultivosUso. Saving first saves the base use,
 * then runs Actualizar or Insertar. Surface checks compare the sum of surfaces of active uses on
 * the parcel with the parcel's sup_precario. When A_numTransaccion is set, several queries are
 * added to that transaction instead of running directly, so SetNumTransaccion or AddNumTransaccion
 * must come before them.
 */
using System;
using System.Collections;
using System.Xml.XPath;
using log4net;
using log4net.Core;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;
using QUAVALIO;
namespace QUAVALIO{
	[Serializable()]
	public class UsoPrecario:Uso,ISerializable{
		/// <summary>
		/// Reads parcela.sup_precario for A_IdParcela and parses the first row. It returns 0 both
		/// when the parcel id is null and when no row comes back, so callers cannot tell a missing
		/// parcel from a zero surface. Database errors are copied into err either way.
		/// </summary>
		public double GetSupPrecarioParcela()
		{
			if (A_IdParcela!=null)
			{
				database.SetSelect("sup_precario");
				database.SetFrom("parcela","","");
       				database.SetWhere("id = "+A_IdParcela);
				ArrayList lista = database.EjecutaSelect();
				err.AddListaErrores(database.GetError().GetLista());
				IEnumerator enume_fila_aux = lista.GetEnumerator();
				if (lista.Count>0)
				{
					enume_fila_aux.MoveNext();
					Hashtable param=(Hashtable)enume_fila_aux.Current;
					return Double.Parse(param["sup_precario"].ToString());
				}
			}
			return 0;
		}
		private double? A_coef_amortizacion=null;
		/// <summary>
		/// Starts at 0.0 on a new instance, so SaveUsoPrecario's non-null check passes before any
		/// SetSuperficie call. CleanUsoPrecario sets it to null.
		/// </summary>
		private double? A_superficie=0.0;
		/// <summary>
		/// Static, so the type name read from the config file is shared by every instance.
		/// </summary>
		private static string A_TipoUso="";
		private ArrayList A_ListaCultivos= new ArrayList();
		private string A_NombresCultivos="";
		private static readonly ILog _logger = LogManager.GetLogger("UsoPrecario");
		/// <summary>
		/// Static flag: the config file is read by the first instance only, and later instances
		/// reuse the static limits below.
		/// </summary>
		private static Boolean check_init=false;
		/// <summary>
		/// Format and range limits stay null until InitParameters has run once.
		/// </summary>
		private static int? A_coefAmortizacion_tamanyo=null;
		private static int? A_coefAmortizacion_pDecimal=null;
		private static int? A_superficie_tamanyo=null;
		private static int? A_superficie_pDecimal=null;
		private static int? A_superficie_rInferior=null;
		private static int? A_superficie_rSuperior=null;
		public UsoPrecario ()
		{
		    InitParameters();
		}
		/// <summary>
		/// Each instance still calls SetTipo, even when the static values were filled by an earlier
		/// instance.
		/// </summary>
		private void InitParameters()
		{
		    string file_config="UsoPrecario_conf.xml";
		    if (!check_init)
		    {
			A_coefAmortizacion_tamanyo=Utilidades.GetVariableXml(file_config,"coef_amortizacion","tamanyo");
			A_coefAmortizacion_pDecimal=Utilidades.GetVariableXml(file_config,"coef_amortizacion","parteDecimal");
			A_superficie_tamanyo=Utilidades.GetVariableXml(file_config,"superficie","tamanyo");
			A_superficie_pDecimal=Utilidades.GetVariableXml(file_config,"superficie","parteDecimal");
			A_superficie_rInferior=Utilidades.GetVariableXml(file_config,"superficie","rangoInferior");
			A_superficie_rSuperior=Utilidades.GetVariableXml(file_config,"superficie","rangoSuperior");
			A_TipoUso=Utilidades.GetCadenaXml(file_config,"tipo","denominacion");
			check_init=true;
		    }
		    SetTipo(A_TipoUso);
		}
		
		/// <summary>
		/// Clears state, loads the base use, checks that a uso_precario row exists, then reads it
		/// again and copies exactly one row into the fields. Error codes: -1 base load failed, -2
		/// row count not one or copy failed, -3 no uso_precario row, -4 null id.
		/// </summary>
		public bool LoadUsoPrecario(int? id)
		{
		    _logger.Info("LoadUsoPrecario de Uso Precario");
		    CleanUsoPrecario();
		    if (id != null)
		    {	
			if (LoadUso(id)==false)
			{
			    err.SetCodigo("UsoPrecario-LoadUsoPrecario-int?-1");
			    return false;
			}
			if (Existe(id))
			{
			    ArrayList lista_query=this.ConsultaBD(id);
			    if (this.SeleccionarFila(lista_query))
			    {
				// EscribirAtributos has already filled the crop list, so this only queries again
				// when that list came back empty.
				GetCultivosUso(id);
				_logger.Info("Bien Recuperados Los Cultivos "+A_ListaCultivos.Count);
			    	return true;
			    }else
			    {
				err.SetCodigo("UsoPrecario-LoadUsoPrecario-int?-2");
				return false;
			    }
			}else
			{
			    err.SetCodigo("UsoPrecario-LoadUsoPrecario-int?-3");
			    return false;
			}
		    }else
		    {
			err.SetCodigo("UsoPrecario-LoadUsoPrecario-int?-4");
			return false;
		    }
		}
		/// <summary>
		/// EscribirAtributos either returns true or throws, so a missing key or an unparsable value
		/// propagates as an exception rather than setting this error code.
		/// </summary>
		public bool LoadUsoPrecario(Hashtable hash_valores)
		{
		    _logger.Info("LoadUsoPrecario de Uso Precario parametro hash_valores");
		    this.CleanUsoPrecario();
		    _logger.Info("Limpiado el Uso Precario Existente Entro en Escribir Atributos");
		    if (EscribirAtributos(hash_valores))
		    {
			_logger.Info("Escritos los atributos");
			return true;
		    }else
		    {
			err.SetCodigo("UsoPrecario-LoadUsoPrecario-Hashtable-1");
			return false;
		    }
		}

		/// <summary>
		/// withNombreUsuarios is set after CleanUsoPrecario so the cleanup cannot reset it before
		/// the attributes are written.
		/// </summary>
		public bool LoadUsoPrecarioWithUsuarios(Hashtable hash_valores)
		{
		    _logger.Info("LoadUsoPrecario de Uso Precario parametro hash_valores");
		    this.CleanUsoPrecario();
		    this.withNombreUsuarios=true;
		    _logger.Info("Limpiado el Uso Agricola Existente Entro en Escribir Atributos");
		    if (EscribirAtributos(hash_valores))
		    {
			_logger.Info("Escritos los atributos");
			return true;
		    }else
		    {
			err.SetCodigo("UsoAgricola-LoadUsoAgricola-Hashtable-1");
			return false;
		    }
		}
		
		
		/// <summary>
		/// Accepts only a result of exactly filas_seleccionadas (1) rows. Any exception from
		/// reading or parsing the row is turned into false.
		/// </summary>
		private bool SeleccionarFila(ArrayList lista_query)
		{
		    try
		    {
			if (lista_query.Count==filas_seleccionadas)
			{
			    Hashtable fila_seleccionada=Utilidades.LeerArray(lista_query);
	
			    if (EscribirAtributos(fila_seleccionada))
			    {
				return true;
			    }
			    return false;
			}else
			{
			    return false;
			}
		    }
		    catch
		    {
			return false;
		    }
	
		}
		/// <summary>
		/// Expects keys id_uso, coef_amortizacion and superficie. An empty value leaves the field
		/// as it was, which after CleanUsoPrecario is null. For example, coef_amortizacion "" keeps
		/// null, and superficie "12,5" or "12.5" is parsed with the current culture by
		/// Double.Parse. The result of LoadUso is not checked here.
		/// </summary>
		private bool EscribirAtributos(Hashtable hash_valores)
		{
		    _logger.Info("Entro en escribir Atributos Uso Agricola");
		    this.A_id=new Nullable<int>(Int32.Parse(hash_valores["id_uso"].ToString()));
		    _logger.Info("Antes de Cargar Uso");
		    this.LoadUso(this.A_id);
		    _logger.Info("Despues de Cargar Uso");
		    if (hash_valores["coef_amortizacion"].ToString().Length>0)
		    {
			this.A_coef_amortizacion=new Nullable<Double>(Double.Parse(hash_valores["coef_amortizacion"].ToString()));
		    }
		    if (hash_valores["superficie"].ToString().Length>0)
		    {
			this.A_superficie=new Nullable<Double>(Double.Parse(hash_valores["superficie"].ToString()));
		    }
		    GetCultivosUso(this.A_id);
		    return true;
		}
		private const int filas_seleccionadas = 1;
		private const string campo = "id";
		private void GetCultivosUso(int? idUso)
		{
		    // The crops are loaded only when the list is empty. CleanUsoPrecario empties it,
		    // so reloading the same instance reads the crops of the new use.
		    if (this.A_ListaCultivos.Count==0)
		    {
			_logger.Info("Intento Cargar la Lista de Cultivos del Uso Precario");
			// The filter for this use is ANDed onto the list's default where clause, so that
			// clause is kept.
			ListaUsoCultivo lista_cultivos_uso = new ListaUsoCultivo(true);
			string temp_where=lista_cultivos_uso.GetWhere();
			temp_where=temp_where+" AND uso_cultivo_precario.id_uso_precario = "+idUso;
			lista_cultivos_uso.SetWhere(temp_where);
			lista_cultivos_uso.EjecutaSelect();
			// debo de convertir el array de cultivo agricola uso a cultivo agricola
			UsoCultivoPrecario[] aux= lista_cultivos_uso.LoadUsoCultivoPrecario();
			// A null result leaves the list empty, and a later call will then try the query again.
			if (aux!=null)
			{
			    for (int i=0;i<aux.Length;i++)
			    {
				this.A_ListaCultivos.Add(aux[i]);
			    }
			}
			_logger.Info("Bien Recuperados Los Cultivos "+A_ListaCultivos.Count);
		    }
		}
		public int GetTotalNumeroCultivos()
		{
		    return A_ListaCultivos.Count;
		}
		/// <summary>
		/// Copies the list into a typed array. Each call also appends "name - date | " for every
		/// crop to A_NombresCultivos without resetting it first, so repeated calls add the names
		/// again.
		/// </summary>
		public UsoCultivoPrecario[] GetCultivos()
		{
		    UsoCultivoPrecario[] cultivos = new UsoCultivoPrecario[A_ListaCultivos.Count];
		    for (int i=0;i<A_ListaCultivos.Count;i++)
		    {
			cultivos[i]=(UsoCultivoPrecario)A_ListaCultivos[i];
			A_NombresCultivos=A_NombresCultivos+cultivos[i].GetNombreCultivo()+" - "+cultivos[i].GetFechaSiembra()+" | ";
		    }
		    return cultivos;
		}

		public double? GetCoefAmortizacion()
		{
			return A_coef_amortizacion;
		}
		public double? GetSuperficie()
		{
			return A_superficie;
		}
		
		/// <summary>
		/// Opens a transaction through the database object and keeps its number. ConsultaBD,
		/// Insertar, UpdateSuperficie and the sum excluding the current use then add their queries
		/// to it.
		/// </summary>
		public int? AddNumTransaccion()
		{
			A_numTransaccion=database.AddTransaccion();
			return A_numTransaccion;
		}
		/// <summary>
		/// Surface must be non-null (code 6). With an id, the row must exist (3), then the base use
		/// is saved (2) and the coefficient updated (1). Without an id, the base use is saved (5)
		/// and a new row inserted (4). The base save always runs first, so a later failure can
		/// leave the base use saved.
		/// </summary>
		public bool SaveUsoPrecario()
		{
		    _logger.Info("Entro en grabar Uso Precario");
		    if (this.A_superficie!=null)
		    {
			if (A_id!= null)
			{
			    if (Existe(A_id))
			    {
				if (SaveUso())
				{
				    {
					if (this.Actualizar())
					{
					    return true;
					}else
					{
					    err.SetCodigo("UsoPrecario-SaveUsoPrecario-1");
					    _logger.Debug("UsoPrecario-SaveUsoPrecario-1");
					    return false;
					}
				    }
				}else
				{
				    err.SetCodigo("UsoPrecario-SaveUsoPrecario-2");	
				    _logger.Debug("UsoPrecario-SaveUsoPrecario-2");
				    return false;
				}			
			    }else
			    {
				err.SetCodigo("UsoPrecario-SaveUsoPrecario-3");
				_logger.Debug("UsoPrecario-SaveUsoPrecario-3");
				return false;
			    }
			}else
			{
			    if (SaveUso())
			    {
				if (this.Insertar())
				{
				    return true;
				}else
				{
				    err.SetCodigo("UsoPrecario-SaveUsoPrecario-4");
				    _logger.Debug("UsoPrecario-SaveUsoPrecario-4");
				    return false;
				}
			    }else
			    {
				err.SetCodigo("UsoPrecario-SaveUsoPrecario-5");
				_logger.Debug("UsoPrecario-SaveUsoPrecario-5");
				return false;
			    }
			}
		    }else
		    {
			err.SetCodigo("UsoPrecario-SaveUsoPrecario-6");
			_logger.Debug("UsoPrecario-SaveUsoPrecario-6");
			return false;
		    }
		}
		/// <summary>
		/// Updates only coef_amortizacion; surface changes go through UpdateSuperficie. It runs
		/// directly, not inside the transaction, and treats -1 as failure.
		/// </summary>
		private bool Actualizar()
		{
		    database.SetUpdate("uso_precario");
		    string temp_modi="coef_amortizacion = "+database.DoubleToNumeric(this.A_coef_amortizacion);
		    database.SetModificaciones(temp_modi);
		    database.SetWhere("id_uso = "+this.A_id);
		    if (database.EjecutaUpdate()!=-1)
		    {
			return true;
		    }else
		    {
			err.AddListaErrores(database.GetError().GetLista());
			return false;
		    }
		}
		
		/// <summary>
		/// Needs a loaded surface and id, and a transaction number: with a null A_numTransaccion,
		/// int.Parse receives an empty string and throws. It writes the given value as is, without
		/// SetSuperficie's checks, and leaves A_superficie unchanged.
		/// </summary>
		public bool UpdateSuperficie(Nullable<double> superficie)
		{
		  if (A_superficie!=null && A_id!= null)
		  {
		    if (Existe(A_id))
		    {
		      database.SetUpdate("uso_precario");
		      database.SetModificaciones("superficie = "+database.DoubleToNumeric(superficie));
		      database.SetWhere("id_uso = "+A_id);
		      object id = database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
		      if (int.Parse(id.ToString())==-1)
		      {
			  err.AddListaErrores(database.GetError().GetLista());
			  err.SetCodigo("UsoPrecario-UpdateSuperficie-1");
			  return false;
		      }
		    }else
		    {
			err.SetCodigo("UsoPrecario-UpdateSuperficie-2");
			return false;
		    }
		  }else
		  {
		      err.SetCodigo("UsoPrecario-UpdateSuperficie-3");
		      return false;
		  }
		  return true;
		}
		/// <summary>
		/// Inserts id_uso, coef_amortizacion and superficie. Nullable doubles go through
		/// DoubleToNumeric so they fit into the SQL value list.
		/// </summary>
		private  bool Insertar()
		{
			int id=0;
			_logger.Info("Entro en Insertar de Uso Precario");
			 database.SetInsert("uso_precario");
			 _logger.Debug("Preparo la cadena sql de insertar en la bd");
			 string campos="id_uso, coef_amortizacion, superficie ";
			 _logger.Debug("asigno la cadena de insertar");
			 database.SetInsertCampos(campos);
			 
			string valores= this.A_id +","+database.DoubleToNumeric(A_coef_amortizacion)+","+ database.DoubleToNumeric(A_superficie);
 
			_logger.Debug("Asigno los valores de los campos a insertar");
       			database.SetInsertValores(valores);
			_logger.Debug("Miro a ver si hay transacción");
			// Inside a transaction the insert result is the value returned by
			// AddQueryToTransaccion, and -1 means failure. On that failure A_id is cleared.
			if (this.A_numTransaccion!=null)
			{
			    _logger.Debug("Hay transacción en la base de datos añado el insert a la transacción");
			    object ident = database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
			    id=int.Parse(ident.ToString());
			    _logger.Debug("Recupero el valor Id devuelto por el insert");

			    if (id==-1)
			    {
				_logger.Debug("Error al hacer el insert");
				err.AddListaErrores(database.GetError().GetLista());
				this.A_id=null;
				_logger.Debug(database.GetError().GetLista());
				return false;	
			    }else
			    {
				_logger.Debug("Correcta la inserción de datos del uso Precario");
				return true;
			    }
			}else
			{
			    // Without a transaction the insert runs at once, and -1 again means failure.
			    if (database.EjecutaInsert()!=-1)
			    {
				_logger.Debug("Correcta la inserción de datos del uso Precario Sin transaccion");
				return true;
			    }else
			    {
				_logger.Debug("Error en la inserción de datos del uso Precario sin transaccion");
				err.AddListaErrores(database.GetError().GetLista());
				_logger.Debug(database.GetError().GetLista());
				return false;
			    }
			  }
		}
		/// <summary>
		/// Requires an existing uso_precario row for A_id, then delegates the delete to the base
		/// class. The instance is cleared only when that delete succeeds.
		/// </summary>
		public bool DeleteUsoPrecario()
		{
			_logger.Debug("entro en delete uso precario ");
			if (this.Existe(this.A_id))
			{
				_logger.Debug("Esiste uso precario lo voy a borrar ");
	  			if (base.DeleteUso()==false)
	    			{
					 _logger.Debug("UsoPrecario-DeleteUsoPrecario-1");
					 err.SetCodigo("UsoPrecario-DeleteUsoPrecario-1");
					 return false;
	    			}else 
	    			{
					_logger.Debug("bien borrado uso precario");
					CleanUsoPrecario();
					return true;
	    			}
			}else 
			{
			    _logger.Debug("UsoPrecario-DeleteUsoPrecario-2");
                            err.SetCodigo("UsoPrecario-DeleteUsoPrecario-2");
                            return false;
			}
			
		}
		/// <summary>
		/// Checks run in this order: numeric format (code 3), then the range from rInferior
		/// inclusive to rSuperior exclusive (code 2), then parcel capacity (code 1). With limits 0
		/// and 100, 100 is rejected. If either limit is null, the lifted comparison is false and
		/// code 2 is set.
		/// </summary>
		public bool SetSuperficie(Nullable<double> superficie)
		{
			if (Utilidades.ComprobarFormatoNumerico(superficie,A_superficie_tamanyo,A_superficie_pDecimal))
			{
			    if (superficie >= A_superficie_rInferior && superficie < A_superficie_rSuperior)
			    {
				if (this.ComprobarSupPrecarioAgregandoUso(superficie))
				{
				    this.A_superficie=superficie;
				    return true;
				}else 
				{
				    err.SetCodigo("UsoPrecario-SetSuperficie-1");
				    return false;
				}
			    }else
			    {
				err.SetCodigo("UsoPrecario-SetSuperficie-2");
				return false;
			    }
			}else
			{
			    err.SetCodigo("UsoPrecario-SetSuperficie-3");
			    return false;
			}
		}
		
	/// <summary>
	/// Builds the surface the parcel would hold and compares it with sup_precario. Example:
	/// capacity 10, other active uses 6, id set; a value of 3 gives 9, which passes, and 5 gives
	/// 11, which fails. If the sum excluding this use is null, the nullable total is null, the
	/// comparison is false and the value is rejected. A null parcel id makes SumaSupPrecarioUsos
	/// return -1, which gives code 2.
	/// </summary>
	public bool ComprobarSupPrecarioAgregandoUso(Nullable<double> superficie)
	{
	  Nullable<double>  supTotAgregando=0.0;
	  double supTotTemp=this.GetSupPrecarioParcela();
	  double supSuperficiesIguala=this.SumaSupPrecarioUsos();
	  if (supSuperficiesIguala!=-1)
	  {
		  if (this.A_id!=null)
		  {
			  // 2- Cuando estoy modificando el valor de superficie
			  supTotAgregando=superficie+this.GetSuperficieUsosPrecariosPorParcelaExceptoIdActual();
		  }else // Es el caso de que todavia no esta creado, pero puedeo que este dentro de una transaccion
		  {
		     // Inside a transaction with no id yet, only the new value is compared with capacity.
		     // The stored sum is left out of that case.
		     if (this.A_numTransaccion!=null)
		     {
			  // 3- Cuando no estoy modificando sino que estoy asignando el valor de superficie en una transaccion
			  supTotAgregando=superficie;
		     }else
		     {
			  // 4- Cuando no estoy modificando sino que estoy asignando el valor de superficie
			  supTotAgregando=superficie+supSuperficiesIguala;
		     }
		  }
		  if (supTotAgregando <= supTotTemp)
		  {
		    return true;
		  }else
		  {
		    err.SetCodigo("UsoPrecario-ComprobarSupPrecarioAgregandoUso-1");
		    return false;
		  }
	  }else 
	  {
		err.SetCodigo("UsoPrecario-ComprobarSupPrecarioAgregandoUso-2");
	  	return false;
	  }
	}
	


	/// <summary>
	/// Sums superficie over uses of the given parcel that also appear in uso_activo. An empty or
	/// null sum gives 0, and no row at all gives null.
	/// </summary>
	public Nullable<double> GetSuperficieUsosPrecarioPorParcela(Nullable<int> idParcela)
	{
	  database.SetSelect("sum(uso_precario.superficie)");
	  database.SetFrom("uso, uso_precario, uso_activo","","");
	  database.SetWhere("uso.id = uso_precario.id_uso and uso.id = uso_activo.id_uso and uso.id_parcela = "+idParcela);
	  ArrayList Lista=database.EjecutaSelect();
	  err.AddListaErrores(database.GetError().GetLista());
	  if (Lista.Count>0)
	  {
	    Hashtable valores=Utilidades.LeerArray(Lista);
		if(valores["sum_uso_precario_superficie"]==null || valores["sum_uso_precario_superficie"].ToString()=="")
			return 0;
	    return Double.Parse(valores["sum_uso_precario_superficie"].ToString());
	  }else 
	  {
	    return null;
	  }
	}
	/// <summary>
	/// Same sum for A_IdParcela but without the current use, so an edit is not counted twice.
	/// Inside a transaction the result of AddQueryToTransaccion is cast to ArrayList.
	/// </summary>
	public Nullable<double> GetSuperficieUsosPrecariosPorParcelaExceptoIdActual()
        {
	    ArrayList Lista= new ArrayList();
	  database.SetSelect("sum(uso_precario.superficie)");
	  database.SetFrom("uso, uso_precario, uso_activo","","");
	  database.SetWhere("uso.id = uso_precario.id_uso and uso.id = uso_activo.id_uso and uso.id_parcela = "+A_IdParcela+" and uso_precario.id_uso <> "+A_id);
	  if (this.A_numTransaccion!=null)
	    {
		object Id =database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
		Lista=(ArrayList)Id;
	    }else
	    {
		Lista=database.EjecutaSelect();
		err.AddListaErrores(database.GetError().GetLista());
	    }
	  if (Lista.Count>0)
	  {
	    Hashtable valores=Utilidades.LeerArray(Lista);
		if(valores["sum_uso_precario_superficie"]==null || valores["sum_uso_precario_superficie"].ToString()=="")
			return 0;
	    return Double.Parse(valores["sum_uso_precario_superficie"].ToString());
	  }else 
	  {
	    return null;
	  }
	}

	/// <summary>
	/// Like GetSupPrecarioParcela, but for the given parcel, and it returns null instead of 0 when
	/// no row matches.
	/// </summary>
	public Nullable<double> GetSuperficiePrecarioParcela(Nullable<int> idParcela)
	{
	  database.SetSelect("sup_precario");
	  database.SetFrom("parcela","","");
	  database.SetWhere("id = "+idParcela);
	  ArrayList Lista=database.EjecutaSelect();
	  err.AddListaErrores(database.GetError().GetLista());
	  if (Lista.Count>0)
	  {
	    Hashtable valores=Utilidades.LeerArray(Lista);
	    return Double.Parse(valores["sup_precario"].ToString());
	  }else 
	  {
	    return null;
	  }
	}
	
	/// <summary>
	/// Checks only the surfaces already stored against capacity; a value not yet saved is not
	/// counted. Code 2 means there is no parcel id.
	/// </summary>
	public bool ComprobarSupPrecarioDisponible()
	{
	  double supTotTemp=this.GetSupPrecarioParcela();
	  double supSuperficiesIguala=this.SumaSupPrecarioUsos();
	  if (supSuperficiesIguala !=-1)
	  {
		  	// 5- Compruebo que la suma de las superficies de precario siempre es menor o igual que la del precario de la parcela
		  	if (supSuperficiesIguala <= supTotTemp)
		  	{
			    return true;
		  	}else
		  	{
			    err.SetCodigo("UsoPrecario-ComprobarSupPrecarioDisponible-1");
			    return false;
		  	}
	  }else 
	  {
	      err.SetCodigo("UsoPrecario-ComprobarSupPrecarioDisponible-2");
	      return false;
	  }
	}

	/// <summary>
	/// Returns -1 as a sentinel when A_IdParcela is null. Otherwise it groups by parcel, and since
	/// one parcel is filtered, at most one row comes back. The loop keeps the last row's value; an
	/// empty sum and no rows both give 0.
	/// </summary>
	public double SumaSupPrecarioUsos()
	{
	  double resultado=0;
  	  database.SetSelect("sum(uso_precario.superficie)");
 	  database.SetFrom("parcela, uso, uso_precario, uso_activo","","");
	  if (this.A_IdParcela!=null)
	  {
	      	database.SetWhere("parcela.id = uso.id_parcela and uso.id = uso_precario.id_uso and uso.id = uso_activo.id_uso and uso.id_parcela ="+this.A_IdParcela);
	      	database.SetGroupBy("parcela.id");
		ArrayList lista = database.EjecutaSelect();
		err.AddListaErrores(database.GetError().GetLista());
		IEnumerator enume_fila_aux = lista.GetEnumerator();
	  	for (int i=1;i<=lista.Count;i++)
	  	{
	    		enume_fila_aux.MoveNext();
	    		Hashtable valores=(Hashtable)enume_fila_aux.Current;
                	_logger.Debug( "Valor devuelto de Suma de todas las superficies de los usos de precario "+valores["sum_uso_precario_superficie"].ToString());
	    		if (valores["sum_uso_precario_superficie"].ToString().Length >0)
	    		{
				resultado= Double.Parse(valores["sum_uso_precario_superficie"].ToString());
	    		}else
	    		{
				resultado= 0;
	    		}
	  	}
    	 	// Devuelvo el total
	    	return resultado;
	    }else 
	    {
              err.SetCodigo("UsoPrecario-SumaSupRiegoUsos-1");		
	      return -1;
	    }
	}

	/// <summary>
	/// Capacity minus the assigned sum, for example 10 - 7.5 = 2.5. The result is negative when
	/// more surface is assigned than the parcel holds, and null when there is no parcel id.
	/// </summary>
	public Nullable<double> SupQueQuedaPorAsignar()
	{
		double supTotTemp=this.GetSupPrecarioParcela();
		double sumsupPrecarioUsos=this.SumaSupPrecarioUsos();
		if (sumsupPrecarioUsos !=-1)
		{
		   double aux=supTotTemp-sumsupPrecarioUsos;
		   return aux;
		}else 
		{
                   err.SetCodigo("UsoPrecario-SupQueQuedaPorAsignar-1");
  	           return null;
		}
	}

	
		/// <summary>
		/// Only the configured format is checked; there is no range check as in SetSuperficie.
		/// </summary>
		public bool SetCoefAmortizacion(Nullable<double> coefAmortizacion)
		{
			// supongo que si no es null y cumple el formato numerico el coeficiente es correcto
			if ( Utilidades.ComprobarFormatoNumerico(coefAmortizacion,A_coefAmortizacion_tamanyo,A_coefAmortizacion_pDecimal))
			{
				A_coef_amortizacion=coefAmortizacion;
				return true;
			}else 
			{
				err.SetCodigo("UsoPrecario-SetCoefAmortizacion-1");
				return false;
			}
		}
		/// <summary>
		/// Setting this switches ConsultaBD and Insertar to transaction mode. A null value switches
		/// them back to direct execution.
		/// </summary>
		public bool SetNumTransaccion(Nullable<int> numTransaccion)
		{
			A_numTransaccion=numTransaccion;
			return true;
		}
		/// <summary>
		/// True when ConsultaBD finds at least one uso_precario row for the id, inside the
		/// transaction when one is set.
		/// </summary>
		private bool Existe(Nullable<int> id)
		{
			
			ArrayList lista_query=this.ConsultaBD(id);

			if (lista_query.Count>0)
				return true;
			else
			    return false;
		}
		/// <summary>
		/// Seleccionar must run before SetWhere because both set parts of the shared query on the
		/// database object. Errors are copied into err on both paths.
		/// </summary>
		private ArrayList ConsultaBD(Nullable<int> id)
		{
			ArrayList lista_query=new ArrayList();
			Seleccionar();
			database.SetWhere("id_uso = "+id);
			if (this.A_numTransaccion!=null)
			    {
				object Id =database.AddQueryToTransaccion(int.Parse(A_numTransaccion.ToString()));
				lista_query=(ArrayList)Id;
			    }else
			    {
				lista_query=database.EjecutaSelect();
			    }
			
			err.AddListaErrores(database.GetError().GetLista());
			return lista_query;
		}
		private void Seleccionar()
		{
			string campos="id_uso, coef_amortizacion, superficie ";
			database.SetSelect(campos);
			database.SetFrom("uso_precario","","");
		}
		
		/// <summary>
		/// Empties fields, crop list, base data and err, so error codes from earlier calls are
		/// lost. A_NombresCultivos is not reset.
		/// </summary>
		public  void CleanUsoPrecario()
		{
			this.A_coef_amortizacion=null;
			this.A_superficie=null;
			this.A_ListaCultivos.Clear();
			this.CleanUso();
			this.err.Clean();
		}
		// Funciones de Serializacion
		protected UsoPrecario(SerializationInfo info, StreamingContext context)
		{	
		}
		/// <summary>
		/// ListaCultivos is written as a crop array, or as an empty string when there are no crops.
		/// GetCultivos runs before ResumenCultivos is written, so the summary already contains the
		/// names it appended.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
	        {
			base.GetObjectData(info, context);
			info.AddValue("CoefAmortizacion", A_coef_amortizacion);
			info.AddValue("Superficie", A_superficie);
			if (this.A_ListaCultivos.Count>0)
			{
				info.AddValue("ListaCultivos", this.GetCultivos());
			}else
			{
				info.AddValue("ListaCultivos", "");
			}
			info.AddValue("ResumenCultivos",this.A_NombresCultivos);
	           	return;
		}
	}
}
