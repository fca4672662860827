using System;
using System.Collections;
using System.Runtime.Serialization;
 
namespace QUAVALIO
{
/// <summary>
/// Business object for one row of kc_fao, keyed by id_uso_cultivo, holding five crop coefficients.
/// Errors are reported through err codes and boolean results rather than exceptions, except in
/// LoadKcFao(Hashtable).
/// </summary>
[Serializable()]
public class KcFao : CapaNegocioBase, ISerializable
{
	#region "Atributos"
	private Nullable<int>					A_Id;
	private Nullable<double>				A_kc1;
	private Nullable<double>				A_kc2;
	private Nullable<double>				A_kc3;
	private Nullable<double>				A_kc4;
	private Nullable<double>				A_kc5;
	private static bool						check_init;
	private static Nullable<int>			A_kc_tamanyo=null;
	private static Nullable<int>			A_kc_pDecimal=null;
	#endregion

	#region "Constructor Destructor"
	//****************************************************************
	//			Función void InitParameters()
	//****************************************************************
	//		Descripción: lectura del fichero de configuración para
	//		recuperar el tamaño y la parte decimal de los kc
	//		Fecha Creacion: 28-01-08
	//		Versión 1.0
	//****************************************************************
	private void InitParameters()
	{
		// The limits are static, so the configuration file is read once per process by the first
		// KcFao built; later instances reuse A_kc_tamanyo and A_kc_pDecimal even if the file
		// changes.
		if (!check_init)
		{
		   string Archivo="KcFao_conf.xml";
		   A_kc_tamanyo=Utilidades.GetVariableXml(Archivo,"kc","tamanyo");
		   A_kc_pDecimal=Utilidades.GetVariableXml(Archivo,"kc","parteDecimal");
		   
		   check_init=true;
		}
	}
	//************************************************************
	//				Constructor vacío
	//************************************************************
	//		Prop. Privilegiadas: Heredadas de CapaNegocioBase
	//************************************************************
	public KcFao():base() 
	{
		this.InitParameters();
	}
	#endregion

	#region "Métodos"
//*********************************************************************
//				Función SetId
//*********************************************************************
//		Descripción: Valida y asigna el p_Id que llega como parámetro
//		Parámetros de entrada: 
//			p_Id, valor a asignar
//		Parámetros de salida: 
//			true si la asignación ha sido correcta
//			false en caso contrario
//*********************************************************************   
	public bool SetId(Nullable<int> p_Id)
	{
		// Only null is rejected; any integer, including zero or negatives, is accepted as the key
		// without checking the table.
		if (p_Id.HasValue ) 
		{
			A_Id=p_Id;
				
			return true;
		} 
		else 
		{
			err.SetCodigo("KcFao-SetId-1");
			return false;
		}
	}
//*********************************************************************
//				Función GetId
//*********************************************************************
//		Descripción: Obtiene la variable A_Id
//		Parámetros de entrada: No los necesita
//		Parámetros de salida: 
//			valor de A_Id
//*********************************************************************   
	public Nullable<int>  GetId()
	{
		return	A_Id;
	}
	
	
//*********************************************************************
//				Función SetKc1
//*********************************************************************
//		Descripción: Valida y asigna el kc1 que llega como parámetro
//		Parámetros de entrada: 
//			kc1, valor a asignar
//		Parámetros de salida: 
//			true si la asignación ha sido correcta
//			false en caso contrario
//*********************************************************************   
	public bool SetKc1(Nullable<double>  kc1)
	{
		// The same size and decimal limits from the configuration file govern all five
		// coefficients. On failure the field keeps its previous value and only the error code is
		// set.
		if (Utilidades.ComprobarFormatoNumerico(kc1, A_kc_tamanyo, A_kc_pDecimal)) 
		{
			A_kc1=kc1;
				
			return true;
		} 
		else 
		{
			err.SetCodigo("KcFao-SetKc1-1");
			return false;
		}
	}
//*********************************************************************
//				Función GetKc1
//*********************************************************************
//		Descripción: Obtiene la variable A_kc1
//		Parámetros de entrada: No los necesita
//		Parámetros de salida: 
//			valor de A_kc1
//*********************************************************************   
	public Nullable<double> GetKc1()
	{
		return	A_kc1;
	}
	
	
//*********************************************************************
//				Función SetKc2
//*********************************************************************
//		Descripción: Valida y asigna el kc2 que llega como parámetro
//		Parámetros de entrada: 
//			kc2, valor a asignar
//		Parámetros de salida: 
//			true si la asignación ha sido correcta
//			false en caso contrario
//*********************************************************************   
	public bool SetKc2(Nullable<double>  kc2)
	{
		if (Utilidades.ComprobarFormatoNumerico(kc2, A_kc_tamanyo, A_kc_pDecimal)) 
		{
			A_kc2=kc2;
				
			return true;
		} 
		else 
		{
			err.SetCodigo("KcFao-SetKc2-1");
			return false;
		}
	}
//*********************************************************************
//				Función GetKc2
//*********************************************************************
//		Descripción: Obtiene la variable A_kc2
//		Parámetros de entrada: No los necesita
//		Parámetros de salida: 
//			valor de A_kc2
//*********************************************************************   
	public Nullable<double> GetKc2()
	{
		return	A_kc2;
	}
	
	
//*********************************************************************
//				Función SetKc3
//*********************************************************************
//		Descripción: Valida y asigna el kc3 que llega como parámetro
//		Parámetros de entrada: 
//			kc3, valor a asignar
//		Parámetros de salida: 
//			true si la asignación ha sido correcta
//			false en caso contrario
//*********************************************************************   
	public bool SetKc3(Nullable<double>  kc3)
	{
		if (Utilidades.ComprobarFormatoNumerico(kc3, A_kc_tamanyo, A_kc_pDecimal)) 
		{
			A_kc3=kc3;
				
			return true;
		} 
		else 
		{
			err.SetCodigo("KcFao-SetKc3-1");
			return false;
		}
	}
//*********************************************************************
//				Función GetKc3
//*********************************************************************
//		Descripción: Obtiene la variable A_kc3
//		Parámetros de entrada: No los necesita
//		Parámetros de salida: 
//			valor de A_kc3
//*********************************************************************   
	public Nullable<double> GetKc3()
	{
		return	A_kc3;
	}
	
	
//*********************************************************************
//				Función SetKc4
//*********************************************************************
//		Descripción: Valida y asigna el kc4 que llega como parámetro
//		Parámetros de entrada: 
//			kc4, valor a asignar
//		Parámetros de salida: 
//			true si la asignación ha sido correcta
//			false en caso contrario
//*********************************************************************   
	public bool SetKc4(Nullable<double>  kc4)
	{
		if (Utilidades.ComprobarFormatoNumerico(kc4, A_kc_tamanyo, A_kc_pDecimal)) 
		{
			A_kc4=kc4;
				
			return true;
		} 
		else 
		{
			err.SetCodigo("KcFao-SetKc4-1");
			return false;
		}
	}
//*********************************************************************
//				Función GetKc4
//*********************************************************************
//		Descripción: Obtiene la variable A_kc4
//		Parámetros de entrada: No los necesita
//		Parámetros de salida: 
//			valor de A_kc4
//*********************************************************************   
	public Nullable<double> GetKc4()
	{
		return	A_kc4;
	}
	
	
//*********************************************************************
//				Función SetKc5
//*********************************************************************
//		Descripción: Valida y asigna el kc5 que llega como parámetro
//		Parámetros de entrada: 
//			kc5, valor a asignar
//		Parámetros de salida: 
//			true si la asignación ha sido correcta
//			false en caso contrario
//*********************************************************************   
	public bool SetKc5(Nullable<double>  kc5)
	{
		if (Utilidades.ComprobarFormatoNumerico(kc5, A_kc_tamanyo, A_kc_pDecimal)) 
		{
			A_kc5=kc5;
				
			return true;
		} 
		else 
		{
			err.SetCodigo("KcFao-SetKc5-1");
			return false;
		}
	}
//*********************************************************************
//				Función GetKc5
//*********************************************************************
//		Descripción: Obtiene la variable A_kc5
//		Parámetros de entrada: No los necesita
//		Parámetros de salida: 
//			valor de A_kc5
//*********************************************************************   
	public Nullable<double> GetKc5()
	{
		return	A_kc5;
	}
	#endregion

	#region "Serializacion"

	//Constructor para Serializar en .NET

	//********************************************************************
	//		Función protected KcFao (SerializationInfo info, 
	//		StreamingContext context)
	//********************************************************************
	//		Descripción: Constructor para serializar en .NET
	//		Parámetros de entrada: 
	//			información de serialización (.NET)
	//			Contexto de streaming (de .NET)
	//		Fecha Creacion: 08-03-07
	//******************************************************************** 
	protected KcFao(SerializationInfo info, StreamingContext context) : base() 
	{
	}

	//********************************************************************
	//		Función void GetObjectData (SerializationInfo info,
	//		 StreamingContext context) 
	//********************************************************************
	//		Descripción: Obtiene la información a serializar
	//		Parámetros de entrada: 
	//			información de serialización (.NET)
	//			Contexto de streaming (de .NET)
	//		Fecha Creacion: 08-03-07
	//******************************************************************** 
	public virtual void GetObjectData(SerializationInfo info,
				StreamingContext context)
	{
	   // The keys written here (Kc1..Kc5, Id, Error) are the names a reader of this stream must
	   // use.
	   info.AddValue("Kc1",A_kc1);
	   info.AddValue("Kc2",A_kc2);
	   info.AddValue("Kc3",A_kc3);
	   info.AddValue("Kc4",A_kc4);
	   info.AddValue("Kc5",A_kc5);
	  
	   info.AddValue("Id",A_Id);
	  
	   info.AddValue("Error",err);
	} // fin serialización

	#endregion
  
	#region "BD"
//*********************************************************************
//				Función bool ExisteKcFaoByWhere(string where)
//*********************************************************************
//		Descripción: Comprueba si existe un registro de Kc_Fao que cumpla la
//						cláusula where.
//		Parámetros de entrada: cadena con la cláusula where
//		Parámetros de salida: 
//			true si existe el registro Kc_Fao
//			false en caso contrario
//		Fecha Creacion: 28/01/08
//*********************************************************************   
	private bool ExisteKcFaoByWhere(string where)
	{
	   //Se prepara la select
       database.SetSelect("id_uso_cultivo");
       database.SetFrom("kc_fao","","");
       database.SetWhere(where);
	   bool existe=Utilidades.TieneElementos(database.EjecutaSelect());
	   
	   err.AddListaErrores(database.GetError().GetLista());
	   return existe;
	}
//*********************************************************************
//				Función bool ExisteKcFao(Nullable<int> id)
//*********************************************************************
//		Descripción: Comprueba si existe un Kc_Fao con el identificador
//		id.
//		Parámetros de entrada: Nullable<int> id
//		Parámetros de salida: 
//			true: si ya existe un registro Kc_Fao en la 
//			tabla con el valor id como clave primaria
//			false en caso contrario.
//		Fecha Creacion: 28/01/08
//*********************************************************************   
	private bool ExisteKcFao(Nullable<int> id)
	{
	   // The repeated HasValue checks all test the same value, so this is one test: a null id
	   // never queries the table and is reported as not existing.
	   if (id.HasValue && id.HasValue && id.HasValue && id.HasValue && id.HasValue ) 
	   {
	   	// The existence query quotes the id as a string while the update, load and delete clauses
	   	// compare it unquoted; changing one form means checking the other against the column type.
	   	return this.ExisteKcFaoByWhere("id_uso_cultivo = '"+id+"'");
	   }
	   
	   return false;
	}
//*********************************************************************
//				Función SaveKcFao
//*********************************************************************
//		Descripción: Guarda el Kc_Fao en la Base de Datos.
//			si el registro no existe realiza una insert
//			si el registro ya existe le realiza un update
//		Parámetros de entrada: No los necesita
//		Parámetros de salida:
//				true si el save en la BD se ha realizado
//				false en caso contrario
//		Fecha Creacion: 28/01/08
//*********************************************************************   
   	public bool SaveKcFao()
   	{
   	   // Save needs an id because it is both the key inserted and the key the update matches on.
   	   if (A_Id.HasValue) 
   	   {
   	     try
   	     {	   
   		// Existence decides insert versus update; a row added by someone else between this check
   		// and the write would make the insert fail and return false through the -1 path.
   		bool existe=ExisteKcFao(A_Id);
   		
   		   if (!existe) 
       	 {
       	    //No existe, es un insert
		    database.SetInsert("kc_fao");
		    database.SetInsertCampos("id_uso_cultivo, kc1, kc2, kc3, kc4, kc5");
		    // Null coefficients are passed through DoubleToNumeric, so the row can hold empty
		    // values that LoadKcFao(Hashtable) then leaves as null.
		    database.SetInsertValores(A_Id+","+database.DoubleToNumeric(A_kc1)+","+database.DoubleToNumeric(A_kc2)+","+database.DoubleToNumeric(A_kc3)+","+database.DoubleToNumeric(A_kc4)+","+database.DoubleToNumeric(A_kc5));
		    
		   //Lanza la insert
		   if (database.EjecutaInsert()==-1) 
		   {
		   	//No se ha realizado la insert en la BD
		   	err.AddListaErrores(database.GetError().GetLista());
		   	
		   	return false;
		   }
        	}
        	else 
        	{
		    database.SetUpdate("kc_fao");
		    database.SetModificaciones("kc1 = " + database.DoubleToNumeric(A_kc1) +", kc2 = " + database.DoubleToNumeric(A_kc2) +", kc3 = " + database.DoubleToNumeric(A_kc3) +", kc4 = " + database.DoubleToNumeric(A_kc4) +", kc5 = " + database.DoubleToNumeric(A_kc5) );
		    database.SetWhere("id_uso_cultivo = "+A_Id);
        		//Lanza la update
        		if (database.EjecutaUpdate()==-1) 
        		{
        			//No se ha realizado la update en la BD
        			err.AddListaErrores(database.GetError().GetLista());
        			return false;
        		}
        	}
        	return true;
          }// Fin Try
          catch
          {
          	err.SetCodigo("KcFao-SaveKcFao-2");
          	return false;
          }
   	   }
   	   else 
   	   {
   	   	err.SetCodigo("KcFao-SaveKcFao-1");
   	   	return false;
   	   }
   	}
//*********************************************************************
//				Función bool LoadKcFaoByWhere(string where)
//*********************************************************************
//		Descripción: Carga un Kc_Fao de la BD a partir de una cláusula where
//		Parámetros de entrada: Cadena con la cláusula where
//		Parámetros de salida: 
//			true si se ha realizado el load correctamente
//		Fecha Creacion: 28/01/08
//*********************************************************************   
	private bool LoadKcFaoByWhere(string where)
	{
	   //Se prepara la select
       database.SetSelect("id_uso_cultivo, kc1, kc2, kc3, kc4, kc5");
       database.SetFrom("kc_fao","","");
       database.SetWhere(where);
		
       //Se realiza el load a partir del select
	   this.LoadKcFao(Utilidades.LeerArray(database.EjecutaSelect()));
	   
	   err.AddListaErrores(database.GetError().GetLista());
	   return true;
	}
//*********************************************************************
//				Función bool LoadKcFao(Nullable<int> id)
//*********************************************************************
//		Descripción: Carga un registro de Kc_Fao de la BD.
//		Parámetros de entrada: Nullable<int> id
//		Parámetros de salida: 
//			true si se ha realizado el load
//			false en caso contrario
//		Fecha Creacion: 28/01/08
//*********************************************************************   
	public bool LoadKcFao(Nullable<int> id)
	{
	   if (id.HasValue)
	   {
		   
		   // The existence query runs first so that a missing id yields KcFao-LoadKcFao-1 instead
		   // of loading from an empty result.
		   bool encontrado=this.ExisteKcFao(id);
		   
		  if (encontrado) 
		  {  
		        return LoadKcFaoByWhere("id_uso_cultivo = "+id);
		   		
		   } 
		   else 
		   {
		   	err.SetCodigo("KcFao-LoadKcFao-1");
		   	return false;
		   }
	   }
	   else
	   {
	   	err.SetCodigo("KcFao-LoadKcFao-2");
	   	return false;
	   }
	   
	}
//*********************************************************************
//				Función bool LoadKcFao(Hashtable datos)
//*********************************************************************
//		Descripción: Carga una Kc_Fao a partir de la hashtable recibida
//		Parámetros de entrada: Hashtable con la estructura definida de datos
//		Parámetros de salida: 
//			true si se ha realizado el load
//		Fecha Creacion: 28/01/08
//*********************************************************************   
	public bool LoadKcFao(Hashtable datos)
	{
		//datos contiene los valores de la select
		this.CleanKcFao();
		
		//Primary Keys
		    A_Id=new Nullable<int>(int.Parse(datos["id_uso_cultivo"].ToString()));

		//Resto de atributos
		if (datos["kc1"].ToString().Length>0)
		{
		  A_kc1=new Nullable<double>(double.Parse(datos["kc1"].ToString()));		
		}
		if (datos["kc2"].ToString().Length>0)
		{
		  A_kc2=new Nullable<double>(double.Parse(datos["kc2"].ToString()));		
		}
		if (datos["kc3"].ToString().Length>0)
		{
		  A_kc3=new Nullable<double>(double.Parse(datos["kc3"].ToString()));		
		}
		if (datos["kc4"].ToString().Length>0)
		{
		  A_kc4=new Nullable<double>(double.Parse(datos["kc4"].ToString()));		
		}
		if (datos["kc5"].ToString().Length>0)
		{
		  A_kc5=new Nullable<double>(double.Parse(datos["kc5"].ToString()));		
		}
		return true;
	}
//*********************************************************************
//				Función void CleanKcFao()
//*********************************************************************
//		Descripción: limpia todos los atributos de la clase
//		Parámetros de entrada: No los necesita
//		Parámetros de salida: No obtiene ninguno
//		Fecha Creacion: 28/01/08
//*********************************************************************   
	public void CleanKcFao()
	{
	    //Primary Keys
		 A_Id=new Nullable<int>();
	 
	    //Resto de Atributos
		A_kc1=new Nullable<double> ();
		A_kc2=new Nullable<double> ();
		A_kc3=new Nullable<double> ();
		A_kc4=new Nullable<double> ();
		A_kc5=new Nullable<double> ();
		
		err.Clean();
	}
//*********************************************************************
//				Función bool DeleteKcFao()
//*********************************************************************
//		Descripción: borra un registro Kc_Fao de la BD
//		Parámetros de entrada: No los necesita
//		Parámetros de salida: 
//			true si el registro se ha borrado
//			false en caso contrario
//		Fecha Creacion: 28/01/08
//*********************************************************************   
	public bool DeleteKcFao()
	{
	   // With a null A_Id the existence check returns false, so delete reports KcFao-DeleteKcFao-1
	   // without touching the database.
	   bool existe=this.ExisteKcFao(A_Id);
		
	    if (existe) 
	    {
	       //Se prepara el delete
		   database.SetDelete("kc_fao");
		   database.SetWhere("id_uso_cultivo = "+A_Id);
		    
		   //Lanza el delete
		   if (database.EjecutaDelete()==-1) 
		   {
		   	//No se ha realizado el delete en la BD
		   	err.AddListaErrores(database.GetError().GetLista());
		   	return false;
		   }
		   return true;
	    }
	    else 
	    {
	    	err.SetCodigo("KcFao-DeleteKcFao-1");
	    	return false;
	    }
	}
#endregion

}//Fin de la clase
}
