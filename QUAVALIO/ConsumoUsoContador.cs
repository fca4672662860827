/*
 * Holds one row of consumo_uso_contador, a consumption volume for a use over a date range, linked
 * to a total-consumption record and optionally to an invoice, and moves it between memory and the
 * database. Setters reject null (and out-of-format volumes) by recording an error code in err. The
 * Load methods query through the inherited database object and fill the fields from the returned
 * Hashtable. Save inserts or updates depending on whether an id is held, and Delete removes the
 * row and clears the object. GetObjectData adds use details (type, parcel, hydrant, users,
 * surface) taken either from the row kept at load time or from a joined query.
 */
using System;		// Nullable<int> and double, string
using System.Collections;
using System.Runtime.Serialization;
using Microsoft.VisualBasic;

namespace QUAVALIO
{
/// <summary>
/// Serialization goes through ISerializable, so GetObjectData decides the serialized content rather
/// than the field layout.
/// </summary>
[Serializable()]
public class ConsumoUsoContador: CapaNegocioBase, ISerializable
{
	/*	--------------------
	* VARIABLES DE LA CLASE
	----------------------*/
	Nullable<int> A_Id;
	Nullable<DateTime> A_FechaInicial;
	Nullable<DateTime> A_FechaFinal;
	Nullable<int> A_IdUso;
	Nullable<int> A_IdFactura;
	Nullable<int> A_IdConsumoTotal;
	Nullable<double> A_VolumenConsumo;
	/// <summary>
	/// Maximum size and decimal part allowed for VolumenConsumo. They are static, so every instance
	/// shares them, and they are null until a constructor reads them from
	/// ConsumoUsoContador_conf.xml.
	/// </summary>
	static Nullable<int> A_VolumenConsumo_Tamanyo=null ;
	static Nullable<int> A_VolumenConsumo_ParteDecimal=null ;
	/// <summary>
	/// Row passed to the Hashtable load overload. It is kept only when it carried id_catastro, so
	/// GetObjectData can reuse its use columns instead of querying again.
	/// </summary>
	Hashtable rstDatos;
	/// <summary>
	/// Non-empty only after such a row was loaded; GetObjectData tests its length to choose between
	/// rstDatos and a fresh joined query.
	/// </summary>
	string A_Parcela="";
	//----------------------------------
	void InitParameters()
	{
		//Load once
		if(check_init==false)
		{
			// Runs from the constructor. check_init has already been set to false by its field
			// initializer, which executes before the constructor body, so the file is read once
			// per object and the guard skips any later call.
			string fileName="ConsumoUsoContador_conf.xml";
			A_VolumenConsumo_Tamanyo=Utilidades.GetVariableXml(fileName,"VolumenConsumo","tamanyo");
			A_VolumenConsumo_ParteDecimal=Utilidades.GetVariableXml(fileName,"VolumenConsumo","parteDecimal");
			
			check_init=true;
		}
	}
	//----------------------------------
	bool check_init=false;
	
	public ConsumoUsoContador()
	{
		// Loads the volume format limits before any SetVolumenConsumo call can check against them.
		InitParameters() ;
	}
	
	/*	------------------------------------------------
	FUNCIONES PARA ESTABLECER Y RECUPERAR LOS PARÁMETROS
	--------------------------------------------------*/
	public Boolean SetId(Nullable<int> p_id)
	{
		// Every setter follows this pattern: a null value is rejected with its own error code and
		// the field keeps its previous value. Setters therefore never clear a field; only
		// CleanConsumoUsoContador does that.
		if(p_id!=null)
		{
			A_Id = p_id;
			return true;
		}
		else
		{
			err.SetCodigo("ConsumoUsoContador-SetId-1");
			return false;
		}
	}

	public Nullable<int> GetId()
	{
		return A_Id;
	}

	public Boolean SetFechaInicial(Nullable<DateTime> fecha)
	{
		if(fecha!=null)
		{
			A_FechaInicial = fecha;
			return true;
		}
		else
		{
			err.SetCodigo("ConsumoUsoContador-SetFechaInicial-1");
			return false;
		}


	}

	public Nullable<DateTime> GetFechaInicial()
	{
		return A_FechaInicial;
	}

	public Boolean SetFechaFinal(Nullable<DateTime> fecha)
	{
		if(fecha!=null)
		{
			A_FechaFinal = fecha;
			return true;
		}
		else 
		{
			err.SetCodigo("ConsumoUsoContador-SetFechaFinal-1");
			return false;
		}

	}

	public Nullable<DateTime> GetFechaFinal()
	{
		return A_FechaFinal;
	}

	public Boolean SetUso(Nullable<int> IdUso)
	{
		if(IdUso!=null)
		{
			A_IdUso = IdUso;
			return true;		
		}
		else
		{
			err.SetCodigo("ConsumoUsoContador-SetUso-1");
			return false;
		}
	}

	public Nullable<int> GetUso()
	{
		return A_IdUso;
	}

	public Boolean SetFactura(Nullable<int> IdFactura)
	{
		if(IdFactura!=null)
		{
			A_IdFactura = IdFactura;
			return true;
		}
		else
		{
			err.SetCodigo("ConsumoUsoContador-SetFactura-1");
			return false;
		}
	}

	public Nullable<int> GetFactura()
	{
		return A_IdFactura;
	}

	public Boolean SetVolumenConsumo(Nullable<double> VolumenConsumo)
	{
		if(VolumenConsumo!=null)
		{
			// The value is accepted only if it fits the configured size and decimal part. A format
			// failure sets code -1 and a null value sets code -2; in both cases A_VolumenConsumo
			// is left unchanged.
			if (Utilidades.ComprobarFormatoNumerico(VolumenConsumo,A_VolumenConsumo_Tamanyo,A_VolumenConsumo_ParteDecimal))
			{
				A_VolumenConsumo = VolumenConsumo;
				return true;
			}
			else
			{
				err.SetCodigo("ConsumoUsoContador-SetVolumenConsumo-1");
				return false;
			}
		}
		else
		{
			err.SetCodigo("ConsumoUsoContador-SetVolumenConsumo-2");
			return false;
		}
	}
	/// <summary>
	/// Sets A_IdConsumoTotal, the total-consumption record this row belongs to, stored in column
	/// id_consumo_total_lecturas_contador.
	/// </summary>
	public Boolean SetConsumoUso(Nullable<int> id_consumo)
	{
		if(id_consumo!=null)
		{
			A_IdConsumoTotal = id_consumo;
			return true;
		}
		else
		{
			err.SetCodigo("ConsumoUsoContador-SetVolumenConsumo-1");
			return false;
		}
	}
	public Nullable<int> GetConsumoUso()
	{
		return A_IdConsumoTotal;
	}
	public Nullable<double> GetVolumenConsumo()
	{
		return A_VolumenConsumo;
	}


	/*	----------------------------------------
		FUNCIONES PARA CARGAR UN CONSUMOUSOCONTADOR 
		DE LA BASE DE DATOS
		---------------------------------------*/
	public Boolean LoadConsumoUsoContador(Nullable<int> id)
	{
		// Checking existence first means an unknown or null id yields false with its own error
		// code instead of loading an empty result.
		if(ExisteConsumoUsoContador(id))
		{
			return LoadConsumoUsoContadorByWhere("id = "+id);	
		}
		else
		{
			err.SetCodigo("ConsumoUsoContador-LoadConsumoUsoContador-1");
			return false;	
		}
	}
	
	public bool LoadConsumoUsoContadorUltimo(int id_uso)
	{
		// Finds the latest row for a use by taking its largest id. For example, if use 7 has rows
		// with ids 3, 9 and 12, row 12 is loaded.
		database.SetSelect("max(id)");
		database.SetFrom("consumo_uso_contador");
		database.SetWhere("id_uso = "+id_uso);
	
		Hashtable datos = Utilidades.LeerArray(database.EjecutaSelect());	
		// An empty max_id means the use has no rows. In that case, or if the load fails, database
		// errors are appended to err and false is returned.
		if(datos["max_id"].ToString().Length>0)
		{
		    if(LoadConsumoUsoContador(Int32.Parse(datos["max_id"].ToString())))
		    {
			    return true;
		    }
		}
		err.AddListaErrores(database.GetError().GetLista());	
		return false;
	}
	
	public Boolean LoadConsumoUsoContadorByWhere(string where)
	{
			// Returns true whatever the query finds; any database error is visible only through
			// err afterwards.
			database.SetSelect("fecha_fin, fecha_inicio, id, id_consumo_total_lecturas_contador, id_factura, id_uso, volumen_consumo");
			database.SetFrom("consumo_uso_contador");
			database.SetWhere(where);
			LoadConsumoUsoContador(Utilidades.LeerArray(database.EjecutaSelect()));
			err.AddListaErrores(database.GetError().GetLista());
			return true;
	}

	
	/*	------------------------
		FUNCIÓN LoadConsumoUsoContador
		CARGA LA CLASE
	------------------------*/
	public Boolean LoadConsumoUsoContador( Hashtable datos)
	{
		//Aseguramos la limpieza de los datos.
		CleanConsumoUsoContador();
		// The clean just before this resets err too, so errors from earlier calls are dropped.
		// Every column except id_factura must hold parseable text, since Int32.Parse,
		// DateTime.Parse and Double.Parse throw on an empty value.
		A_Id = Int32.Parse(datos["id"].ToString());
		A_FechaFinal = DateTime.Parse(datos["fecha_fin"].ToString());
		A_FechaInicial  = DateTime.Parse(datos["fecha_inicio"].ToString());
		A_IdConsumoTotal = Int32.Parse(datos["id_consumo_total_lecturas_contador"].ToString());
		// An empty id_factura means no invoice; the field then stays null, which Save writes back
		// and GetObjectData reports as Facturada false.
		if(datos["id_factura"].ToString().Length>0)
			A_IdFactura = Int32.Parse(datos["id_factura"].ToString());
		A_IdUso = Int32.Parse(datos["id_uso"].ToString());
		A_VolumenConsumo = Double.Parse(datos["volumen_consumo"].ToString());
		// A row that also carries id_catastro includes the use data, so keeping it lets
		// serialization skip its own query.
		if(datos.ContainsKey("id_catastro"))
		{
			A_Parcela = datos["id_catastro"].ToString();
			this.rstDatos = datos;
		}
		
		
		return true;
	}

	/*	-----------------------------------
	FUNCIÓN PARA GUARDAR EL ELEMENTO EN LA BASE DE DATOS
	-----------------------------------*/
	public Boolean SaveConsumoUsoContador()
	{
		//Aseguramos el contenido de las variables obligatorias.
		if(A_FechaFinal!=null && A_FechaInicial!=null && 
			A_IdConsumoTotal!=null && A_VolumenConsumo!=null && A_IdUso!=null)
		{
				
			// id_factura is the only column allowed to be null; the other five must be set or the
			// save fails with an error code. A held id means the row exists and is updated;
			// otherwise a new row is inserted.
			if(A_Id != null)
			{
				database.SetUpdate("consumo_uso_contador");
				database.SetModificaciones("fecha_fin = "+Utilidades.DateTimeToDB(A_FechaFinal)+
				                           ", fecha_inicio = "+Utilidades.DateTimeToDB(A_FechaInicial)+
				                           ", id_consumo_total_lecturas_contador = "+Utilidades.ComprobarClaveAjena(A_IdConsumoTotal)+
				                           ", id_factura = "+Utilidades.ComprobarClaveAjena(A_IdFactura)+
				                           ", id_uso = "+Utilidades.ComprobarClaveAjena(A_IdUso)+
				                           " , volumen_consumo = "+ database.DoubleToNumeric(A_VolumenConsumo));
				database.SetWhere("id = "+A_Id);
				// The update counts as failed only when EjecutaUpdate returns -1; any other
				// result, including zero rows matched, returns true.
				if(database.EjecutaUpdate()==-1)
				{
					err.AddListaErrores(database.GetError().GetLista());
					return false;
				}

			}
			else
			{
				database.SetInsert("consumo_uso_contador");
				database.SetInsertCampos("fecha_fin, fecha_inicio, id_consumo_total_lecturas_contador, id_factura, id_uso, volumen_consumo");
				database.SetInsertValores(Utilidades.DateTimeToDB(A_FechaFinal)+","+
				                          Utilidades.DateTimeToDB(A_FechaInicial)+","+
				                          Utilidades.ComprobarClaveAjena(A_IdConsumoTotal)+","+
				                          Utilidades.ComprobarClaveAjena(A_IdFactura)+","+
				                          Utilidades.ComprobarClaveAjena(A_IdUso)+","+
				                          database.DoubleToNumeric(A_VolumenConsumo));
				// EjecutaInsert returns the new row id, or -1 on failure. Resetting to null on
				// failure keeps the object unsaved, so a retry inserts again rather than updating
				// id -1.
				A_Id = database.EjecutaInsert();
				if(A_Id==-1)
				{
					err.AddListaErrores(database.GetError().GetLista());
					A_Id = null;
					return false;
				}
				
			}
			
			return true;		
		}
		else
		{
			err.SetCodigo("ConsumoTotal-SaveConsumoTotal-1");
			return false;
		}
	}

	protected ConsumoUsoContador(SerializationInfo info, StreamingContext context)
	{
	}

	/*	-------------------
		FUNCIÓN GetObjectData
		----------------------*/
	public virtual void GetObjectData(SerializationInfo info,StreamingContext context)
	{
		Hashtable usoDatos;
		string sql;
		double superficie=0;
		// Uses the row kept at load time when it held the use columns. Otherwise it joins uso,
		// rel_hidrante_parcela, punto_hidrante and parcela to fetch the same columns for A_IdUso.
		if(A_Parcela.Length>0)
		{
			usoDatos = rstDatos;
		}
		else
		{
			database.SetSelect("parcela.id_catastro, uso.id, uso.tipo, uso.id_usuario_agua, uso.id_usuario_gastos, uso.id_usuario_arrendatario, uso.id_parcela, uso.id_punto_hidrante, punto_hidrante.nombre");
			database.SetFrom("uso, rel_hidrante_parcela, punto_hidrante, parcela");
			sql = "uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela";
			sql = sql + " AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id";
			sql = sql + " AND uso.id_parcela = parcela.id AND uso.id = "+A_IdUso;
			database.SetWhere(sql);
			usoDatos = Utilidades.LeerArray(database.EjecutaSelect());		
		}
		
		// Only agricultural and precarious uses have a surface, read from uso_agricola or
		// uso_precario; for any other type superficie stays 0.
		if(usoDatos["tipo"].ToString().Equals("Agrícola"))
		{
			database.SetSelect("uso_agricola.id_uso,uso_agricola.superficie");
			database.SetFrom("uso_agricola");
			database.SetWhere("uso_agricola.id_uso = "+A_IdUso);
			Hashtable usoAgricola = Utilidades.LeerArray(database.EjecutaSelect());
			superficie = Double.Parse(usoAgricola["superficie"].ToString());
		}
		if(usoDatos["tipo"].ToString().Equals("Precario"))
		{
			database.SetSelect("uso_precario.id_uso,uso_precario.superficie");
			database.SetFrom("uso_precario");
			database.SetWhere("uso_precario.id_uso = "+A_IdUso);
			Hashtable usoPrecario = Utilidades.LeerArray(database.EjecutaSelect());
			superficie = Double.Parse(usoPrecario["superficie"].ToString());		
		}
		
		//Guardado de la información
		info.AddValue("Id",A_Id);
		info.AddValue("FechaFinal",  A_FechaFinal);
		info.AddValue("FechaInicial", A_FechaInicial);
		info.AddValue("IdConsumoTotal", A_IdConsumoTotal);
		info.AddValue("IdFactura",A_IdFactura);
		info.AddValue("IdUso",A_IdUso);
		info.AddValue("TipoUso",usoDatos["tipo"].ToString());
		info.AddValue("Superficie",superficie);
		info.AddValue("IdUsuarioAgua",usoDatos["id_usuario_agua"].ToString());
		info.AddValue("IdUsuarioGastos",usoDatos["id_usuario_gastos"].ToString());
		info.AddValue("IdUsusarioArrendatario",usoDatos["id_usuario_arrendatario"].ToString());
		info.AddValue("IdParcela",usoDatos["id_parcela"].ToString());
		info.AddValue("Parcela",usoDatos["id_catastro"].ToString());
		info.AddValue("IdPuntoHidrante", usoDatos["id_punto_hidrante"].ToString());
		info.AddValue("PuntoHidrante", usoDatos["nombre"].ToString());
		// Derived from whether an invoice id is set: A_IdFactura 42 gives true, and null gives
		// false.
		bool facturada =A_IdFactura!=null;
		info.AddValue("Facturada",facturada);
		info.AddValue("VolumenConsumo",A_VolumenConsumo);
		// The error object is serialized as well, so the receiver sees any codes collected so far.
		info.AddValue("Error",err);
	}

	/*	--------------------------
		FUNCIÓN CleanConsumoUsoContador
		------------------------*/
	public void CleanConsumoUsoContador()
	{
		//Limpiamos todo el contenido del error y las variables locales.
		A_Id = null;
		// Resets every field, including the cached row and the parcel marker, and empties err. The
		// object then matches a fresh instance, apart from the static format limits, which stay
		// loaded.
		A_FechaFinal = null;
		A_FechaInicial = null;
		A_IdConsumoTotal = null;
		A_IdFactura = null;
		A_IdUso = null;
		A_VolumenConsumo = null;
		A_Parcela = "";
		rstDatos = null;
		err.Clean();		
	}
	private Boolean ExisteConsumoUsoContadorByWhere(string where)
	{
			database.SetSelect("id");
			database.SetFrom("consumo_uso_contador");
			database.SetWhere(where);
			// Database errors are appended to err even when the result is simply that no row
			// exists.
			Boolean existe = Utilidades.TieneElementos(database.EjecutaSelect());
			err.AddListaErrores(database.GetError().GetLista());
			return existe;
	}

	private Boolean ExisteConsumoUsoContador(Nullable<int> id)
	{
		if(id!=null)
		{
			// A null id returns false without querying the database.
			return ExisteConsumoUsoContadorByWhere("id = '"+id+"'");
		}
		return false;
		
	}	
	public Boolean DeleteConsumoUsoContador()
	{
		if(A_Id != null)
		{
			database.SetDelete("consumo_uso_contador");
			// The delete removes this record's row of consumo_uso_contador, keyed by A_Id, which
			// must be set.
			database.SetWhere("id = "+A_Id);
			if(database.EjecutaDelete()==-1)
			{
				err.AddListaErrores(database.GetError().GetLista());
				return false;
			}
			else
			{
				// After a successful delete the object is cleared, so a following Save would
				// insert a new row.
				CleanConsumoUsoContador();
				return true;
			}		
		}
		else
		{
			err.SetCodigo("ConsumoUsoContador-DeleteConsumoUsoContador-1");
			return false;
		}
		
	}
}
}
