using System;
using System.Collections;
using QUAVALIO;

//<summary> 
//Clase RelPeticionUsoGeneral 
//Esta clase contiene la relacion entre la peticion con un uso 
//<summary>
namespace QUAVALIO
{
	[Serializable]
	public class RelPeticionUsoGeneral : CapaNegocioBase, System.Runtime.Serialization.ISerializable
	{		
			//<summary>
			//Uso asociado
			//<summary>
			protected Uso A_obj_uso;

			//<summary>
			//Identificador
			//<summary>
			protected Nullable<int> A_id = null;

			//<summary>
			//Dias de uso
			//<summary>
			protected Nullable<int> A_diasUso = null;

			//<summary>
			//Horas de uso
			//<summary>
			protected Nullable<double> A_horasUso = null;
				
			//<summary>
			//Maximo Numero de Enteros para A_horasUso
			//<summary>
			private static Nullable<int> A_horasUso_tamanyo = null;
				
			//<summary>
			//Maximo Numero de Decimales para A_horasUso
			//<summary>
			private static Nullable<int> A_horasUso_pDecimal = null;
			//<summary>
			//Consumo total
			//<summary>
			protected Nullable<double> A_consumoTotal = null;
				
			//<summary>
			//Maximo Numero de Enteros para A_consumoTotal
			//<summary>
			private static Nullable<int> A_consumoTotal_tamanyo = null;
				
			//<summary>
			//Maximo Numero de Decimales para A_consumoTotal
			//<summary>
			private static Nullable<int> A_consumoTotal_pDecimal = null;

			//<summary>
			//Identificador del uso
			//<summary>
			protected Nullable<int> id_uso = null;

			//<summary>
			//Indica si ya se han cargado los parametros de configuracion
			//<summary>
			private static bool check_init = false;
		//<summary>
		//Constructor
		//<summary>		
		public RelPeticionUsoGeneral() 
		{
    		//Inicializamos los parametros del fichero xml de configuracion
			InitParameters();
		}

		///<summary>
		///Este método se encarga de inicializar las variables estaticas que definen como debe ser un
		///RelPeticionUsoGeneral.
		///Para este método, va a buscar al fichero de configuración asociado a esta clase y va a cargar
		///estas variables, que son estaticas (así solo se realiza una vez por ejecución). Después
		///se utilizan para comprobar la entrada de datos al sistema.
		///<summary>
		private void InitParameters()
		{
			string nombreFichero = "RelPeticionUsoGeneral_conf.xml";			
			//Cargamos los valores del fichero de configuración de los tamaños de las variables
			if(!check_init)
			{
				A_horasUso_tamanyo = Utilidades.GetVariableXml(nombreFichero, "horas_uso", "tamanyo");
				A_horasUso_pDecimal = Utilidades.GetVariableXml(nombreFichero, "horas_uso", "parteDecimal");
				A_consumoTotal_tamanyo = Utilidades.GetVariableXml(nombreFichero, "consumo_total", "tamanyo");
				A_consumoTotal_pDecimal = Utilidades.GetVariableXml(nombreFichero, "consumo_total", "parteDecimal");
				check_init = true;
			}
		}	

		///<summary>
		///Funcion para acceder al campo A_id
		///<summary>
		public Nullable<int> GetId()
		{
			return A_id;
		}
		///<summary>
		///Funcion para acceder al campo A_consumoTotal
		///<summary>
		public Nullable<double> GetConsumoTotal()
		{
			return A_consumoTotal;
		}
		///<summary>
		///Funcion para acceder al campo A_horasUso
		///<summary>
		public Nullable<double> GetHorasUso()
		{
			return A_horasUso;
		}
		///<summary>
		///Funcion para acceder al campo A_diasUso
		///<summary>
		public Nullable<int> GetDiasUso()
		{
			return A_diasUso;
		}
		///<summary>
		///Funcion para acceder al campo A_obj_uso
		///<summary>
		public Uso GetUso()
		{
			// An id is required even when A_obj_uso is already held; the use is always reloaded
			// from the database.
			if(id_uso!=null)
			{
				//Se carga de BD en vez de devolver el objeto A_obj_uso por si este no es null
				A_obj_uso = new Uso();
				if(A_obj_uso.LoadUso((int)id_uso))
				{
					return A_obj_uso;
				}
				else
				{
					// A_obj_uso now holds the Uso that failed to load, not the one held before the
					// call.
					err.SetCodigo("RelPeticionUsoGeneral-GetUso-1");
					return null;
				}
			}
			else
			{
				err.SetCodigo("RelPeticionUsoGeneral-GetUso-2");
				return null;	
			}
		}
		///<summary>
		///Funcion para acceder al campo id_uso
		///<summary>
		public Nullable<int> GetIdUso()
		{
			return id_uso;
		}
		
		///<summary>
		///Funcion para modificar la variable protegida que guarda el id
		///<summary>
		public bool SetId(Nullable<int> id)
		{
			A_id = id;
			return true;
		}
		///<summary>
		///Funcion para modificar la variable protegida que guarda las horas al año de consumo
		///<summary>
		public bool SetHorasUso(Nullable<double> horasUso)
		{
			//Comprobamos el formato			
			if(Utilidades.ComprobarFormatoNumerico(horasUso, A_horasUso_tamanyo, A_horasUso_pDecimal))
			{
				A_horasUso = horasUso;
				return true;
			}
			else
			{
				// On rejection the previous hours value is kept and only the error code changes.
				err.SetCodigo("RelPeticionUsoGeneral-SetHorasUso-1");
				return false;
			}
		}
		///<summary>
		///Funcion para modificar la variable protegida que guarda el consumo anual en m3
		///<summary>
		public bool SetConsumoTotal(Nullable<double> consumoTotal)
		{
			//Comprobamos el formato			
			if(Utilidades.ComprobarFormatoNumerico(consumoTotal, A_consumoTotal_tamanyo, A_consumoTotal_pDecimal))
			{
				A_consumoTotal = consumoTotal;
				return true;
			}
			else
			{
				err.SetCodigo("RelPeticionUsoGeneral-SetConsumoTotal-1");
				return false;
			}
		}
		///<summary>
		///Funcion para modificar la variable protegida que guarda los dias al año de consumo
		///<summary>
		public bool SetDiasUso(Nullable<int> diasUso)
		{
			// Days are stored without any format check, unlike hours and consumption.
			A_diasUso = diasUso;
			return true;
		}
		///<summary>
		///Funcion para modificar la variable protegida que guarda el uso
		///Se utilizara en las peticiones nuevas y cambios de uso
		///<summary>
		public bool SetUso(int? idUso)
		{
			A_obj_uso = new Uso();
			//El uso se queda cargado en el objeto A_obj_uso
			if (A_obj_uso.LoadUso(idUso))
			{
				// id_uso changes only after a successful load, so a failed call keeps the previous
				// id; A_obj_uso is replaced either way.
				id_uso = idUso;
				return true;
			}
			else
			{
				err.SetCodigo("RelPeticionUsoGeneral-SetUso-1");
				return false;
			}
		}

		///<summary>
		///Esta funcion limpia los datos de la clase RelPeticionUsoGeneral
		///<summary>
		public void CleanRelPeticionUsoGeneral()
		{
			// id_uso and the loaded use are not cleared here, so GetUso keeps working after a
			// clean.
			A_consumoTotal = null;
			A_diasUso = null;
			A_horasUso = null;
			A_id = null;
			err.Clean();
		}
		
		private string GetHidrante()
		{
			database.SetSelect("distinct punto_hidrante.nombre");
			// Joins the rel_concesion_uso row with this id through its use and the hydrant-parcel
			// link to the hydrant's name.
			string comparar = " rel_concesion_uso.id_uso = uso.id " +
							  " AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela" +
							  " AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id" +
							  " AND rel_concesion_uso.id = " + A_id;
			database.SetFrom(" rel_concesion_uso, uso, rel_hidrante_parcela, punto_hidrante" , "" , "");
			database.SetWhere(comparar);
			
			ArrayList lista = database.EjecutaSelect();
			// The hydrant name is returned only when exactly one distinct name matches; none or
			// several give "".
			if (lista.Count == 1)
			{
				Hashtable hash = Utilidades.LeerArray(lista);
				return hash["nombre"].ToString();					
			}
			else
			{
				return "";
			}
		}
		private string GetLinea()
		{
			database.SetSelect("distinct linea_hidraulica.nombre");
			// Extends the hydrant join through secundario_toma and secundario_linea to reach the
			// hydraulic line.
			string comparar = " rel_concesion_uso.id_uso = uso.id " +
							  " AND uso.id_punto_hidrante = rel_hidrante_parcela.idhidranteparcela" +
							  " AND rel_hidrante_parcela.idpuntohidrante = punto_hidrante.id" +
							  " AND punto_hidrante.id_secundario_toma = secundario_toma.id_secundario_linea" +
							  " AND secundario_toma.id_secundario_linea = secundario_linea.id" +
							  " AND secundario_linea.id_linea_hidraulica = linea_hidraulica.id" +
							  " AND rel_concesion_uso.id = " + A_id;
			database.SetFrom(" rel_concesion_uso, uso, rel_hidrante_parcela, punto_hidrante, secundario_toma, secundario_linea, linea_hidraulica" , "" , "");
			database.SetWhere(comparar);
			
			ArrayList lista = database.EjecutaSelect();
			// Unlike GetHidrante, any number of matching lines is accepted and LeerArray picks the
			// name returned.
			if (lista.Count > 0)
			{
				Hashtable hash = Utilidades.LeerArray(lista);
				return hash["nombre"].ToString();					
			}
			else
			{
				return "";
			}
		}
	
		/// <summary>
		/// Nothing is read back from info, so a deserialized object has every field null and never
		/// ran InitParameters.
		/// </summary>
		protected RelPeticionUsoGeneral(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
   		{
   		}
   
		public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
   		{
			// Add the data for this object's instance fields to the SerializationInfo
			info.AddValue("Id", this.A_id);
			info.AddValue("ConsumoTotal", this.A_consumoTotal);
			info.AddValue("DiasUso", this.A_diasUso);
			info.AddValue("HorasUso", this.A_horasUso);
			info.AddValue("IdUso", this.id_uso);
			// A_obj_uso is set only by GetUso or SetUso, and CleanRelPeticionUsoGeneral does not
			// reset it; serializing before one of them has loaded a use throws here.
			info.AddValue("TipoUso", this.A_obj_uso.GetTipo());
			info.AddValue("Error",this.err);
			//Guardamos los valores de la superficie y los cultivos del uso
			double superficie = 0;
			string Cultivo = ""; 
			UsoCultivoManager usoCultivoMan;
			// Only Agrícola and Precario carry a crop list; any other type leaves Cultivo empty,
			// and an unknown type also reports a surface of 0.
			switch(A_obj_uso.GetTipo())
			{
				case "Agrícola":
					// The surface goes through ToString and double.Parse, so a null surface gives
					// an empty string and Parse throws.
					superficie = double.Parse(A_obj_uso.GetSuperficieAgricola().ToString());
					usoCultivoMan = new UsoCultivoManager();
					Cultivo = usoCultivoMan.GetStringCultivosUso(id_uso.ToString(), "Agrícola");
					break;
				case "Precario":
					superficie = double.Parse(A_obj_uso.GetSuperficiePrecario().ToString());
					usoCultivoMan = new UsoCultivoManager();
					Cultivo = usoCultivoMan.GetStringCultivosUso(id_uso.ToString(), "Precario");
					break;
				case "Ganadero":
					superficie = double.Parse(A_obj_uso.GetSuperficieGanadera().ToString());
					break;
				case "Industrial":
					superficie = double.Parse(A_obj_uso.GetSuperficieIndustrial().ToString());
					break;
				case "Urbana":
					superficie = double.Parse(A_obj_uso.GetSuperficieUrbana().ToString());
					break;
				default:
					superficie = 0;
					break;
			}
			info.AddValue("Superficie",superficie);
			info.AddValue("Cultivo",Cultivo);
			// All five surfaces are written whatever the type, alongside the single Superficie
			// chosen by the switch above.
			info.AddValue("SuperficieAgricola", this.A_obj_uso.GetSuperficieAgricola());
			info.AddValue("SuperficieGanadera", this.A_obj_uso.GetSuperficieGanadera());
			info.AddValue("SuperficieIndustrial", this.A_obj_uso.GetSuperficieIndustrial());
			info.AddValue("SuperficieUrbana", this.A_obj_uso.GetSuperficieUrbana());
			info.AddValue("SuperficiePrecario", this.A_obj_uso.GetSuperficiePrecario());
			info.AddValue("Hidrante",GetHidrante());
			info.AddValue("Linea",GetLinea());
   		}	
	}
}
