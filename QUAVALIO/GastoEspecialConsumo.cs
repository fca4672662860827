using System;
using System.Runtime.Serialization;
using System.Collections;
using QUAVALIO;
using log4net;
namespace QUAVALIO
{
	[Serializable()]
	public class GastoEspecialConsumo: GastoEspecialGeneral, ISerializable
	{
    	private const int filas_seleccionadas =1;
    	private static readonly ILog _logger = LogManager.GetLogger("GastoEspecialConsumo");
    	
    	private DateTime A_Fecha_Inicio;
    	private DateTime A_Fecha_Fin;
    	
    	private ArrayList listaTramosConsumoDerrama = new ArrayList();
    	private ArrayList listaGastosAplicacionConsumo = new ArrayList();

    	private static string A_usoAgricola="";
    	private static string A_usoIndustrial="";
    	private static string A_usoGanadero="";
    	private static string A_usoUrbano="";
    	private static bool check_init=false;
    	
    	private string A_Tipo_Consumo="todos";
    	private string A_Filtro_unidades="";
    	
    	//constructor
    	public GastoEspecialConsumo(){
    		InitParameters();
    	}
    	
    	//metodo que lee el fichero de configuracion para rellenar las variables estaticas con los tipos de uso.
    	private void InitParameters()  {
    		
    		if(!check_init)
    		{
    			//obtiene la denominacion del uso agricola.
    			A_usoAgricola=Utilidades.GetCadenaXml("UsoAgricola_conf.xml","tipo","denominacion");
    			
    			//obtiene la denominacion del uso industrial.
    			A_usoIndustrial=Utilidades.GetCadenaXml("UsoIndustrial_conf.xml","tipo","denominacion");
    			
    			//obtiene la denominacion del uso ganadero.
    			A_usoGanadero=Utilidades.GetCadenaXml("UsoGanadero_conf.xml","tipo","denominacion");
    			
    			//obtiene la denominacion del uso urbano.
    			A_usoUrbano=Utilidades.GetCadenaXml("UsoUrbano_conf.xml","tipo","denominacion");
    			
    			check_init=true;
    		}
    		
    	}
    	
    	//metodo que carga un determinado gastoEspecialconsumo
    	public bool LoadGastoEspecialConsumo(int? id)
    	{
    		//limpiamos los atributos de la clase de gastoEspecialConsumo
    		base.CleanGastoEspecialGeneral();
    		_logger.Debug("Despues de limpiar gasto Especial General");
    		//si no me vienen a nulo
    		ArrayList lista_query;
    		if(id!=null)
    		{
    			_logger.Debug("Id es distinto de null ");
    			//si existe en la base de datos un registro con ese valor para id sigo.
    			if(Existe(id))
    			{
    				_logger.Debug("Existe GastoEspecialConsumo");
    				//consultamos la base de datos con el identificador.
					lista_query = ConsultaBD(id);
					_logger.Debug("Recuperado con consultaBD "+lista_query.Count);
					//sacamos la fila de la query devuelta.
					_logger.Debug("Voy a seleccionar fila");
					if(SeleccionarFila(lista_query))
					{
						_logger.Debug("Vuelvo de seleccionar fila");
						return true;
					}
					else
					{
						_logger.Debug("GastoEspecialConsumo-LoadGastoEspecialConsumo-int?-1");
						err.SetCodigo("GastoEspecialConsumo-LoadGastoEspecialConsumo-int?-1");
						return false;
					}
    			}
    			else
				{
					_logger.Debug("GastoEspecialConsumo-LoadGastoEspecialConsumo-int?-2");
					err.SetCodigo("GastoEspecialConsumo-LoadGastoEspecialConsumo-int?-2");
					return false;
				}
    		}
    		else
			{
    			_logger.Debug("GastoEspecialConsumo-LoadGastoEspecialConsumo-int?-3");
				err.SetCodigo("GastoEspecialConsumo-LoadGastoEspecialConsumo-int?-3");
				return false;
			}
    	}

    //metodo que carga un determinado gastoEspecialConsumo
    	public bool LoadGastoEspecialConsumo(string nombre)
    	{
    		//limpiamos los atributos de la clase de gastoEspecialConsumo
    		base.CleanGastoEspecialGeneral();
    		ArrayList lista_query;
    		//si existe en la base de datos un registro con ese nombre sigo.
			if(Existe(nombre))
			{
				//consultamos la base de datos con el nombre.
				lista_query = ConsultaBD(nombre);
				//sacamos la fila de la query devuelta.
				if(SeleccionarFila(lista_query))
				{
					return true;
				}
				else
				{
					err.SetCodigo("GastoEspecialConsumo-LoadGastoEspecialConsumo-string-1");
					return false;
				}
			}
			else
			{
				err.SetCodigo("GastoEspecialConsumo-LoadGastoEspecialConsumo-string-2");
				return false;
			}
    	}
    	
    	//metodo que carga un determinado gastoEspecialConsumo
    	public bool LoadGastoEspecialConsumo(Hashtable hash_valores)
    	{
    		//limpiamos los atributos de la clase de gastoEspecialConsumo
    		base.CleanGastoEspecialGeneral();
    		if(EscribirAtributos(hash_valores))
			{
				return true;
			}
			else
			{
				err.SetCodigo("GastoEspecialConsumo-LoadGastoEspecialConsumo-1");
				return false;
			}
    		
    	}
    	
    	private bool SeleccionarFila(ArrayList lista_query){
    		
    		try{
    			_logger.Debug("Dentro de seleccionar fila "+filas_seleccionadas);
    			_logger.Debug("Elementos Query "+lista_query.Count);
    			
				Hashtable hash_valores = Utilidades.LeerArray(lista_query);
				
				if(EscribirAtributos(hash_valores))
				{
					return true; 
				}
				else
					return false;
				
    		}catch{
    			return false;
    		}
    		
    	}
    	
    	//Escribe todos los atributos de la clase recibiendo un hashtable cuyo key son los nombres de los campos de la tabla y el valor corresponde al valor del campo
    	private bool EscribirAtributos(Hashtable hash_valores)
    	{
    		//los escribimos.
    		A_id=new int?(int.Parse(hash_valores["id"].ToString()));
    		
    		_logger.Debug("Recuperado valores despues del load "+A_id);
    		
    		A_cuentaContabilidad=hash_valores["cuenta_contabilidad"].ToString();
    		A_descripcion=hash_valores["descripcion"].ToString();
    		A_nombre=hash_valores["nombre"].ToString();
    		if(hash_valores["id_facturacion"].ToString().Length>0){
    			A_idFacturacion=new int?(int.Parse(hash_valores["id_facturacion"].ToString()));
    		}
    		if(hash_valores["fecha_inicio"].ToString().Length>0){
    			A_Fecha_Inicio=DateTime.Parse(hash_valores["fecha_inicio"].ToString());
    		}
    		if(hash_valores["fecha_fin"].ToString().Length>0){
    			A_Fecha_Fin=DateTime.Parse(hash_valores["fecha_fin"].ToString());
    		}
    		if(hash_valores["tipo_consumo"].ToString().Length>0){
    			A_Tipo_Consumo=hash_valores["tipo_consumo"].ToString();
    		}
    		if(hash_valores["filtrounidades"].ToString().Length>0){
    			A_Filtro_unidades=hash_valores["filtrounidades"].ToString();
    		}
    		return true;
    	}

    	//metodo para cargar los tramos de consumo por derrama del gasto especial consumo
    	private bool LoadTramoConsumoDerrama()
    	{
    		try{
    			ListaTramosConsumoDerrama lista_tramoconsumo = new ListaTramosConsumoDerrama();
    			//seteamos como where el id de este gasto especial consumo para cargar sus tramos.
    			_logger.Debug("Valor Asignado del gasto especial consumo "+A_id);
    			lista_tramoconsumo.SetWhere("id_gasto_especial_consumo = "+A_id);
    			lista_tramoconsumo.EjecutaSelect();
    			//importante capturar errores en la consulta para gestionar su mensaje poteriormente.
    			err.AddListaErrores(database.GetError().GetLista());
				//creacion del array de objetos y carga de los mismos con la lista pertinente.
				TramoConsumoDerrama[] array_tramoconsumo = lista_tramoconsumo.LoadTramoConsumoDerrama();
				if( array_tramoconsumo != null)
				{
					for(int i=0;i<array_tramoconsumo.Length;i++)
					{
						listaTramosConsumoDerrama.Add(array_tramoconsumo[i]);
					}
				}
				return true;
			}
			catch{
				return false;
			}
    	}
    
    	//metodo para obtener tramos de consumo por derrama del gasto especial gasto.
    	public TramoConsumoDerrama[] GetTramosConsumoDerrama()
    	{
    		listaTramosConsumoDerrama.Clear();
    		LoadTramoConsumoDerrama();
    		//creacion y carga de un array de objetos para devolver.
			TramoConsumoDerrama[] array=new TramoConsumoDerrama[listaTramosConsumoDerrama.Count];
			_logger.Debug("cuantos: "+listaTramosConsumoDerrama.Count);
			for(int i=0;i<listaTramosConsumoDerrama.Count;i++)
			{
				_logger.Debug("tramo: "+listaTramosConsumoDerrama[i]);
				array[i]=(TramoConsumoDerrama)listaTramosConsumoDerrama[i];
				_logger.Debug("array_tramo: "+array[i]);
			}
			return array;
    	}

    	//save de gastos aplicacion consumo para el gasto especial consumo
    	public bool SaveGastoAplicacionConsumoPorEspecial(string concepto, string descripcion, double? hectareas, double? hectareasTotalesm3, double? consumo, double? total, int? idUsuario, int? idTramoConsumoDerrama){
    		GastoAplicacionConsumo gac = new GastoAplicacionConsumo();
    		gac.SetConcepto(concepto);
    		gac.SetDescripcion(descripcion);
    		gac.SetHectareas(hectareas);
    		gac.SetHectareasTotalesm3(hectareasTotalesm3);
    		gac.SetConsumo(consumo);
    		gac.SetTotal(total);
    		gac.SetUsuario(idUsuario);
    		gac.SetTramoConsumoDerrama(idTramoConsumoDerrama);
    		gac.SetNumTransaccion(A_numTransaccion);
    		
    		return gac.SaveGastoAplicacionConsumo();
    	}
    	
    	//update de gastos de aplicacion del consumo por especial
    	public bool UpdateGastoAplicacionConsumoPorEspecial(int idGastoAplicacionConsumo, string concepto, string descripcion, double hectareas, double hectareasTotalesm3, double consumo, double total, int idUsuario, int idTramoConsumoDerrama){
    		GastoAplicacionConsumo gac = new GastoAplicacionConsumo();
    		gac.SetId(idGastoAplicacionConsumo);
    		gac.SetConcepto(concepto);
    		gac.SetDescripcion(descripcion);
    		gac.SetHectareas(hectareas);
    		gac.SetHectareasTotalesm3(hectareasTotalesm3);
    		gac.SetConsumo(consumo);
    		gac.SetTotal(total);
    		gac.SetUsuario(idUsuario);
    		gac.SetTramoConsumoDerrama(idTramoConsumoDerrama);
    		gac.SetNumTransaccion(A_numTransaccion);
    		
    		return gac.SaveGastoAplicacionConsumo();
    	}
    	
    	//save de TramoConsumoDerramaPorEspecial, para un gasto especial consumo pasado
    	public object SaveTramoConsumoDerramaPorEspecial(string tipoPrecio, string tipoGasto, double? precio, int? limiteInferior, int? limiteSuperior, int? idGastoEspecialConsumo){
    		TramoConsumoDerrama tcd = new TramoConsumoDerrama();
    		tcd.SetTipoPrecio(tipoPrecio);
    		tcd.SetTipoGasto(tipoGasto);
    		tcd.SetPrecio(precio);
    		tcd.SetLimiteInferior(limiteInferior);
    		tcd.SetLimiteSuperior(limiteSuperior);
    		tcd.SetGastoEspecialConsumo(A_id);
    		if(A_numTransaccion!=null){
    			tcd.SetNumTransaccion(A_numTransaccion);
    		}
    		
    		if(tcd.SaveTramoConsumoDerrama()){
    			return tcd;
    		}
    		else
    			return tcd.GetError();
    	}
    	
    	//Update de TramoConsumoDerramaPorEspecial previa seleccion del tramo, para un gasto especial consumo pasado
    	public object UpdateTramoConsumoDerramaPorEspecial(int? idTramoConsumoDerrama, string tipoPrecio, string tipoGasto, double? precio, int? limiteInferior, int? limiteSuperior){
    		TramoConsumoDerrama tcd = new TramoConsumoDerrama();
    		tcd.SetId(idTramoConsumoDerrama);
    		tcd.SetTipoPrecio(tipoPrecio);
    		tcd.SetTipoGasto(tipoGasto);
    		tcd.SetPrecio(precio);
    		tcd.SetLimiteInferior(limiteInferior);
    		tcd.SetLimiteSuperior(limiteSuperior);
    		tcd.SetGastoEspecialConsumo(A_id);
    		tcd.SetNumTransaccion(A_numTransaccion);
    		
    		if(tcd.SaveTramoConsumoDerrama()){
    			return tcd;
    		}
    		else
    			return tcd.GetError();
    	}

    	//metodo para guardar un gasto especial consumo existente 
    	public bool SaveGastoEspecialConsumo()
    	{
    		//si no me viene a nulo 
    		if(A_id!=null)
    		{
    			//si existe en la base de datos ese registro seguimos
    			if(Existe(A_id))
    			{
    				//si no se ha producido ningun error en la actualizacion
    				if(Actualizar())
					{
    					return true;
					}
					else
					{
						err.SetCodigo("GastoEspecialConsumo-SaveGastoEspecialConsumo-1");
						return false;
					}
    			}
    			else
    			{
    				err.SetCodigo("GastoEspecialConsumo-SaveGastoEspecialConsumo-2");
					return false;
    			}
    		}
    		else
			{
    			//si no se ha producido ningun error en el insert
    			if(Insertar())
				{
					return true;
				}
				else
				{
					err.SetCodigo("GastoEspecialConsumo-SaveGastoEspecialConsumo-3");
					return false;
				}
			}
    	}

    	//metodo que eliminar un gasto especial consumo de la base de datos 
    	public bool DeleteGastoEspecialConsumo()
    	{
    		int resultado;
    		//comprobamos que ese id existe en la base de datos.
    		if(Existe(A_id))
    		{
    			ArrayList lista_query = ConsultaBD(A_id);
				database.SetDelete("gasto_especial_consumo");
				//seteamos como where en id el id de la clase.
				//de paso la base de datos se encarga de los delete de las restricciones de where.
				database.SetWhere("id = "+A_id);
				resultado=database.EjecutaDelete();
				//controlamos si ha habido error.
				if(resultado==-1)
				{
					err.AddListaErrores(database.GetError().GetLista());
					err.SetCodigo("GastoEspecialConsumo-DeleteGastoEspecialConsumo-1");
					return false;
				}
				else 
				{
					//si no error se limpia el objeto y se devuelve true para indicar que todo ha ido bien.
					base.CleanGastoEspecialGeneral();
					return true;
				}
    		}
    		else
    		{
    			err.SetCodigo("GastoEspecialConsumo-DeleteGastoEspecialConsumo-2");
				return false;
    		}
    	
    	}
    	
    	//metodo que devuelve si existe en la base de datos el id de gastoEspecialConsumo.
    	private bool Existe(int? id)
    	{
    		ArrayList lista_query = ConsultaBD(id);
    		if (lista_query.Count>0)
    			return true;
    		else
    			return false; 	
    	}
    	
    	//metodo que devuelve si existe en la base de datos un nombre de gasto especial consumo.
    	private bool Existe(string nombre)
    	{
    		ArrayList lista_query = ConsultaBD(nombre);
    		if (lista_query.Count>0)
    		{
    			return true;
    		}
    		else
    		{
    			return false;
    		}
    			
    	}
    	
    	//metodo que setea las columnas para la seleccion de los gastoEspecialConsumo
    	private void Seleccionar()
    	{
    		this.database.SetSelect("id, nombre, descripcion, cuenta_contabilidad, id_facturacion, fecha_inicio, fecha_fin, tipo_consumo, filtrounidades");
			this.database.SetFrom("gasto_especial_consumo","","");
    	}

    	private ArrayList ConsultaBD(int? id)
    	{
    		Seleccionar();
    		this.database.SetWhere("id = "+Utilidades.ComprobarNulo(id));
    		ArrayList lista_query = this.database.EjecutaSelect();
    		err.AddListaErrores(this.database.GetError().GetLista());
    		return lista_query;
    	}

    	private ArrayList ConsultaBD(string nombre)
    	{
    		Seleccionar();
    		this.database.SetWhere(Utilidades.GenerarWhereMayMin(nombre, "nombre"));
    		ArrayList lista_query = this.database.EjecutaSelect();
    		err.AddListaErrores(this.database.GetError().GetLista());
    		return lista_query;
    	}

    	//con numero de transaccion la orden se encola en ella y se aplica al ejecutarla.
    	private bool Actualizar()
    	{
    		this.database.SetUpdate("gasto_especial_consumo");
    		string modificaciones = "nombre = "+Utilidades.ComprobarNulo(A_nombre)+", descripcion = "+Utilidades.ComprobarNulo(A_descripcion);
    		modificaciones += ", cuenta_contabilidad = "+Utilidades.ComprobarNulo(A_cuentaContabilidad)+", id_facturacion = "+Utilidades.ComprobarClaveAjena(A_idFacturacion);
    		modificaciones += ", fecha_inicio = "+Utilidades.DateTimeToDB(A_Fecha_Inicio)+", fecha_fin = "+Utilidades.DateTimeToDB(A_Fecha_Fin);
    		modificaciones += ", tipo_consumo = "+Utilidades.ComprobarNulo(A_Tipo_Consumo)+", filtrounidades = "+Utilidades.ComprobarNulo(A_Filtro_unidades);
    		this.database.SetModificaciones(modificaciones);
    		this.database.SetWhere("id = "+A_id);
    		int resultado;
    		if(A_numTransaccion!=null){
    			resultado = int.Parse(this.database.AddQueryToTransaccion(A_numTransaccion.Value).ToString());
    		}else{
    			resultado = this.database.EjecutaUpdate();
    		}
    		if(resultado==-1){
    			err.AddListaErrores(this.database.GetError().GetLista());
    			return false;
    		}
    		return true;
    	}

    	private bool Insertar()
    	{
    		this.database.SetInsert("gasto_especial_consumo");
    		this.database.SetInsertCampos("nombre, descripcion, cuenta_contabilidad, id_facturacion, fecha_inicio, fecha_fin, tipo_consumo, filtrounidades");
    		string valores = Utilidades.ComprobarNulo(A_nombre)+", "+Utilidades.ComprobarNulo(A_descripcion)+", "+Utilidades.ComprobarNulo(A_cuentaContabilidad);
    		valores += ", "+Utilidades.ComprobarClaveAjena(A_idFacturacion)+", "+Utilidades.DateTimeToDB(A_Fecha_Inicio)+", "+Utilidades.DateTimeToDB(A_Fecha_Fin);
    		valores += ", "+Utilidades.ComprobarNulo(A_Tipo_Consumo)+", "+Utilidades.ComprobarNulo(A_Filtro_unidades);
    		this.database.SetInsertValores(valores);
    		if(A_numTransaccion!=null){
    			A_id = int.Parse(this.database.AddQueryToTransaccion(A_numTransaccion.Value).ToString());
    		}else{
    			A_id = this.database.EjecutaInsert();
    		}
    		if(A_id==-1){
    			err.AddListaErrores(this.database.GetError().GetLista());
    			A_id = null;
    			return false;
    		}
    		return true;
    	}

    	public bool EjecutaTransaccion(int? numTransaccion)
    	{
    		return this.database.EjecutaTransaccion(int.Parse(numTransaccion.ToString()));
    	}
    	
    	//Metodo para que al importar se cree una transaccion que englobe los save de la importacion
    	public int? AddTransaccion(){
    		return (new int?(database.AddTransaccion()));
    	}
    	
    	//Obtiene la superficie de Uso: Agricola, Ganadero,Urbano o Industrial
    	// objetivo identificar las hectareas del uso y posteriormente calcular los m3 de consumo
    	public double? GetSuperficieUso(int? idUso){
    		//Identificar el tipo de uso
    		Uso u = new Uso();
    		u.LoadUso(idUso);
    		//{UsoAgricola,UsoGanadero,UsoIndustrial,UsoUrbano}
    		if(u.GetTipo()==A_usoAgricola){
    			UsoAgricola ua = new UsoAgricola();
    			ua.LoadUsoAgricola(idUso);
    			return ua.GetSuperficie();
    		}else if(u.GetTipo()==A_usoGanadero){
    			UsoGanadero ug = new UsoGanadero();
    			ug.LoadUsoGanadero(idUso);
    			return ug.GetHectareasEquiparadas();
    		}else if(u.GetTipo()==A_usoIndustrial){
    			UsoIndustrial ui = new UsoIndustrial();
    			ui.LoadUsoIndustrial(idUso);
    			return ui.GetHectareasEquiparadas();
    		}else if(u.GetTipo()==A_usoUrbano){
    			UsoUrbano uu = new UsoUrbano();
    			uu.LoadUsoUrbano(idUso);
    			return uu.GetHectareasEquiparadas();
    		}
    		return null;
    	}
    	//select sum(rel_peticion_uso.consumo_total) from rel_peticion_uso, uso where rel_peticion_uso.id_uso = uso.id and uso.id_usuario_agua = ${idUsuario}
    	public double? GetConsumoPorUsuario(int? idUsuario){
    		double? valor;
    		valor=null;
    		this.database.SetSelect("sum(rel_peticion_uso.consumo_total)");
    		this.database.SetFrom("rel_peticion_uso, uso","","");
    		this.database.SetWhere("rel_peticion_uso.id_uso = uso.id and uso.id_usuario_agua = "+idUsuario);
    		ArrayList lista_query = this.database.EjecutaSelect();
    		err.AddListaErrores(this.database.GetError().GetLista());
    		if(lista_query.Count>0){
    			//Solo obtendremos una fila con el sum
    			Hashtable hash_valores = Utilidades.LeerArray(lista_query);
    			if(hash_valores["sum_rel_peticion_uso_consumo_total"].ToString().Length>0){
    				valor = double.Parse(hash_valores["sum_rel_peticion_uso_consumo_total"].ToString());
    			}
    		}
    		return valor;
    	}
    	
    	/*VERIFICACION DE PERTENENCIA DE GASTO ESPECIAL A GASTO APLICACION*/
    	public bool ComprobarGEspecialConGAplicacion(int? idGastoEspecialConsumo){
    		this.database.SetSelect("tramo_consumo_derrama.id_gasto_especial_consumo, gasto_aplicacion_consumo.id ");
    		this.database.SetFrom("tramo_consumo_derrama, gasto_aplicacion_consumo","","");
			this.database.SetWhere("tramo_consumo_derrama.id = gasto_aplicacion_consumo.id_tramo_consumo_derrama and tramo_consumo_derrama.id_gasto_especial_consumo = "+idGastoEspecialConsumo);
			ArrayList lista_query = this.database.EjecutaSelect();
    		err.AddListaErrores(this.database.GetError().GetLista());
    		if(lista_query.Count>0){
    			return true;
    		}
    		return false;
    	}
		/*OBTENER SUPERFICIE EN USOS DADO UN CULTIVO Y/O LOS USUARIOS DEL GASTO ESPECIAL (CRITERIO)*/
		// select sum(superficie) from (select distinct uso_agricola.id_uso, uso_agricola.superficie from uso_agricola, uso_cultivo, rel_zona_regadio_cultivo, cultivo
		//where uso_agricola.id_uso = uso_cultivo.id_uso and uso_cultivo.id_rel_zona_regadio_cultivo = rel_zona_regadio_cultivo.id 
		//and rel_zona_regadio_cultivo.id_cultivo = cultivo.id and cultivo.id = ${idCultivo} and ${filtros_usuarios}) as suma_total
		public double? GetSuperficieUsoPorCultivo(int? idCultivo, string whereUsuario){
			double? superficie = null;
			this.database.SetSelect("sum(superficie)");
			this.database.SetFrom("(select distinct uso_agricola.id_uso, uso_agricola.superficie from uso_agricola, uso_cultivo, rel_zona_regadio_cultivo, cultivo, uso","","");
			string whereStr = "uso_agricola.id_uso = uso_cultivo.id_uso and uso_cultivo.id_rel_zona_regadio_cultivo = rel_zona_regadio_cultivo.id and ";
			whereStr = whereStr + "rel_zona_regadio_cultivo.id_cultivo = cultivo.id and cultivo.id = "+idCultivo;
			if(whereUsuario.Length>0){
				whereStr = whereStr + " and uso." + whereUsuario;
			}
			this.database.SetWhere(whereStr + ") as suma_total");
			ArrayList lista_query = this.database.EjecutaSelect();
			if(lista_query.Count>0){
				Hashtable hash_valores = Utilidades.LeerArray(lista_query);
    			if(hash_valores["sum_superficie"].ToString().Length>0){
    				superficie = double.Parse(hash_valores["sum_superficie"].ToString());
    			}
			}
			return superficie;
		}
    	
    	//SERIALIZACION
    	protected GastoEspecialConsumo(SerializationInfo info, StreamingContext context) {}
    	public virtual void GetObjectData(SerializationInfo info, StreamingContext context) {
      		//Campos de la base de datos
      		info.AddValue("Id", this.A_id);
      		info.AddValue("CuentaContabilidad", this.A_cuentaContabilidad);
      		info.AddValue("Descripcion", this.A_descripcion);
      		info.AddValue("Nombre", this.A_nombre);
      		if(A_idFacturacion != null){
      			info.AddValue("IdFacturacion", A_idFacturacion);
      			Facturacion f = new Facturacion();
      			f.LoadFacturacion(A_idFacturacion);
      			info.AddValue("Facturacion",f.GetNombre());
      		}else{
      			info.AddValue("IdFacturacion",0);
      			info.AddValue("Facturacion","");
      		}
      		
			info.AddValue("FechaInicio", A_Fecha_Inicio);
      		info.AddValue("FechaFin", A_Fecha_Fin);
      		info.AddValue("FiltroUnidades",this.A_Filtro_unidades);
      		info.AddValue("Transaccion",this.A_numTransaccion);
      		
      		info.AddValue("Error",err);
    	}
    	
    	/*SAVE PARA ALGUNOS TIPOS DE GASTOS ESPECIALES DE CONSUMO EN ESPECIFICO*/
    	//GASTO ESPECIAL CONSUMO CONTADOR TOTAL
		public bool SaveGastoAplicacionConsumoContadorTotal(string concepto, string descripcion, double precio, string fechaInicio,string fechaFin, int idTramoConsumoDerrama, string tipoUso, string lstIdUnidades){
			bool resultado;
			GastoAplicacionConsumo g = new GastoAplicacionConsumo();
			resultado = g.SaveConsumoContadorTotal(concepto,descripcion,precio,fechaInicio,fechaFin,idTramoConsumoDerrama,A_numTransaccion,tipoUso,lstIdUnidades);
			//segun que metodo utilice el front para generar la cuenta es aconsejable ofrecer dos llamadas para el commit y rollback.
			//que evite tener abierta la transaccion en caso de no usarse frente a un resultado erroneo o no confirmado.
			if(resultado){
				return true;
			}else{
				g.CancelaTransaccion(this.A_numTransaccion);
				return false;
			}
		}
		//GASTO ESPECIAL CONSUMO CONTADOR APARTIR DE
		public bool SaveGastoAplicacionConsumoContadorAPartirDe(string concepto, string descripcion, double precio, string fechaInicio,string fechaFin, int idTramoConsumoDerrama, string tipoUso, string lstIdUnidades, int limiteSuperior, string calculoConsumo, bool incTraspasos){
			bool resultado;
			GastoAplicacionConsumo g = new GastoAplicacionConsumo();
			resultado = g.SaveConsumoContadorApartirDe(concepto,descripcion,precio,fechaInicio,fechaFin,idTramoConsumoDerrama,A_numTransaccion,tipoUso,lstIdUnidades,limiteSuperior,calculoConsumo,incTraspasos);
			//segun que metodo utilice el front para generar la cuenta es aconsejable ofrecer dos llamadas para el commit y rollback.
			//que evite tener abierta la transaccion en caso de no usarse frente a un resultado erroneo o no confirmado.
			if(resultado){
				return true;
			}else{
				g.CancelaTransaccion(A_numTransaccion);
				return false;
			}
		}
		//GASTO ESPECIAL CONSUMO CONCESIONES TOTAL
		public bool SaveGastoAplicacionConsumoConcesionesTotal(string concepto, string descripcion, double precio, string fechaInicio,string fechaFin, int idTramoConsumoDerrama, string tipoUso, string lstIdUnidades){
			bool resultado;
			GastoAplicacionConsumo g = new GastoAplicacionConsumo();
			resultado = g.SaveConsumoConcesionesTotal(concepto,descripcion,precio,fechaInicio,fechaFin,idTramoConsumoDerrama,A_numTransaccion,tipoUso,lstIdUnidades);
			//segun que metodo utilice el front para generar la cuenta es aconsejable ofrecer dos llamadas para el commit y rollback.
			//que evite tener abierta la transaccion en caso de no usarse frente a un resultado erroneo o no confirmado.
			if(resultado){
				return true;
			}else{
				g.CancelaTransaccion(A_numTransaccion);
				return false;
			}
		}
		//GASTO ESPECIAL CONSUMO CONCESIONES APARTIR DE
		public bool SaveGastoAplicacionConsumoConcesionesAPartirDe(string concepto, string descripcion, double precio, string fechaInicio,string fechaFin, int idTramoConsumoDerrama, string tipoUso, string lstIdUnidades, int limiteSuperior, string calculoConsumo, bool incTraspasos, bool cobro){
			bool resultado;
			GastoAplicacionConsumo g = new GastoAplicacionConsumo();
			resultado = g.SaveConsumoConcesionesAPartirDe(concepto,descripcion,precio,fechaInicio,fechaFin,idTramoConsumoDerrama,A_numTransaccion,tipoUso,lstIdUnidades,limiteSuperior,calculoConsumo,incTraspasos,cobro);
			//segun que metodo utilice el front para generar la cuenta es aconsejable ofrecer dos llamadas para el commit y rollback.
			//que evite tener abierta la transaccion en caso de no usarse frente a un resultado erroneo o no confirmado.
			if(resultado){
				return true;
			}else{
				g.CancelaTransaccion(A_numTransaccion);
				return false;
			}
		}
		//GASTO ESPECIAL CONSUMO CONCESIONES EN UN TRAMO
		public bool SaveGastoAplicacionConsumoConcesionesTramo(string concepto, string descripcion, double precio, string tipoPrecio, int idTramoConsumoDerrama, DateTime fechaInicio,DateTime fechaFin, int limiteInferior, int limiteSuperior, string tipoUso, string lstIdUnidades, string calculoConsumo, bool incTraspasos){
			bool resultado = false;
			GastoAplicacionConsumo g = new GastoAplicacionConsumo();
			resultado = g.SaveConsumoConcesionesTramo(concepto,descripcion,precio,tipoPrecio,idTramoConsumoDerrama,fechaInicio,fechaFin,limiteInferior,limiteSuperior, tipoUso,lstIdUnidades,calculoConsumo,incTraspasos);
			if(resultado){
				return true;
			}
			return false;
		}
		//GASTO ESPECIAL CONSUMO CONTADORES EN UN TRAMO
		public bool SaveGastoAplicacionConsumoContadoresTramo(string concepto, string descripcion, double precio, string tipoPrecio, int idTramoConsumoDerrama, DateTime fechaInicio,DateTime fechaFin, int limiteInferior, int limiteSuperior, string tipoUso, string lstIdUnidades, string calculoConsumo, bool incTraspasos){
			bool resultado = false;
			GastoAplicacionConsumo g = new GastoAplicacionConsumo();
			resultado = g.SaveConsumoContadoresTramo(concepto,descripcion,precio,tipoPrecio,idTramoConsumoDerrama,fechaInicio,fechaFin,limiteInferior,limiteSuperior, tipoUso,lstIdUnidades,calculoConsumo,incTraspasos);
			if(resultado){
				return true;
			}
			return false;
		}
		
		//METODOS PARA EL XML	
//		Set y Get Fecha
    public bool SetFechaInicio(DateTime p_Fecha)
    {
        A_Fecha_Inicio = new DateTime(p_Fecha.Year, p_Fecha.Month, p_Fecha.Day, 0, 0, 0);
        return true;
    }
    public DateTime GetFechaInicio()
    {
        return A_Fecha_Inicio;
    }
    
//		Set y Get Fecha
    public bool SetFechaFin( DateTime p_Fecha)
    {
        A_Fecha_Fin = new DateTime(p_Fecha.Year, p_Fecha.Month, p_Fecha.Day, 0, 0, 0);
        return true;
    }
    public DateTime GetFechaFin()
    {
        return A_Fecha_Fin;
    }
    
//		Set y Get String
    public bool SetTipoConsumo(string valor)
    {
        A_Tipo_Consumo = valor;
        return true;
    }
    public string GetTipoConsumo()
    {
        return A_Tipo_Consumo;
    }
    
    //		Set y Get String
    public bool SetFiltroUnidades(string valor)
    {
        A_Filtro_unidades = valor;
        return true;
    }
    public string GetFiltroUnidades()
    {
        return A_Filtro_unidades;
    }
	}
}
