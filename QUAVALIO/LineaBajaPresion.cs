using System;
using System.Data.Common;
using System.Collections;
using QUAVALIO;

namespace QUAVALIO
{
	/// <summary>
	/// Clase encargada de gestionar la linea y sus operaciones en la BBDD
	/// </summary>
	[Serializable()]
	public partial class LineaBajaPresion : LineaTuberia, System.Runtime.Serialization.ISerializable
	{

		//--------------------------------------------------------------
		//----------------------PARAMETROS----------------------------
		private static int? A_Diametro_Tamanyo;
		/// <summary>
		/// These limits are static, so every instance shares them. They are read once per process
		/// by InitParameters.
		/// </summary>
		private static int? A_Diametro_PDecimal;
		private static int? A_Diametro_RSuperior;
		private static int? A_Diametro_RInferior;
		private static int? A_Pendiente_Tamanyo;
		private static int? A_Pendiente_PDecimal;
		private static int? A_Pendiente_RSuperior;
		private static string A_ElementoRed_Denominacion;
		//-----------------------ATRIBUTOS-----------------------------
		private double? A_Pendiente;
		//------------------------BBDD---------------------------------
		private static bool check_init = false;

		/// <summary>
		/// Metodo que carga el conf, solo la primera vez que se instancia un
		/// objeto de esta clase en la sesion actual
		/// </summary>
		private void InitParameters()
		{
			//si no se ha leido el conf, leerlo
			if(check_init == false)
			{
				//conf
				string config_file = "LineaBajaPresion_conf.xml";
								
				// If the settings file gives no value for a limit, the field stays null. Any
				// comparison against a null limit is false in C#, so every non-null value would
				// then fail the range check.
				A_Diametro_Tamanyo = Utilidades.GetVariableXml(config_file,"Diametro","tamanyo");
				A_Diametro_PDecimal = Utilidades.GetVariableXml(config_file,"Diametro","parteDecimal");
				A_Diametro_RSuperior = Utilidades.GetVariableXml(config_file,"Diametro","rangoSuperior");
				A_Diametro_RInferior = Utilidades.GetVariableXml(config_file,"Diametro","rangoInferior");
				A_Pendiente_Tamanyo = Utilidades.GetVariableXml(config_file,"Pendiente","tamanyo");
				A_Pendiente_PDecimal = Utilidades.GetVariableXml(config_file,"Pendiente","parteDecimal");
				A_Pendiente_RSuperior = Utilidades.GetVariableXml(config_file,"Pendiente","rangoSuperior");
				
				// The denomination is applied to each new instance by the constructor, so it must
				// be read before SetElementoRed is called.
				A_ElementoRed_Denominacion = Utilidades.GetCadenaXml(config_file,"ElementoRed","Denominacion");
				
				//conf cargado
				check_init = true;
			}
		}

		/// <summary>
		/// Establece el diametro nominal.
		/// </summary>
		/// <remarks>
		/// Si el parametro es null entonces el valor sera guardado en
		/// la BBDD como null.
		/// </remarks>
		/// <param name="p_diametro">tipo Nullable<double>; Diametro nominal [mm]</param>
		/// <returns>bool; si hay algun error retorna false</returns>
		public bool SetDiametro(double? p_diametro)
		{
			//Existe el parametro
			if(p_diametro == null)
			{
				//se acepta el parametro null
				return true;
			}
			else
			{
				//formato
				if(Utilidades.ComprobarFormatoNumerico(p_diametro,
					A_Diametro_Tamanyo, A_Diametro_PDecimal))
				{
					//rango
					if( p_diametro >= A_Diametro_RInferior
					   && p_diametro <= A_Diametro_RSuperior )
					{
						// The range check is inclusive at both ends. With limits 10 and 200, both
						// 10 and 200 are accepted and 200.5 is rejected. A null argument returns
						// true and leaves the current diameter unchanged.
						A_Diametro = p_diametro;
						return true;
					}
					else
					{
						//rango no aceptado
						err.SetCodigo("LineaBajaPresion-SetDiametro-2");
						return false;
					}
				}
				else
				{
					//formato no admitido
					err.SetCodigo("LineaBajaPresion-SetDiametro-1");
					return false;
				}
			}
		}

		/// <summary>
		/// This returns null until a slope has been set or loaded.
		/// </summary>
		public double? GetPendiente()
		{
			return A_Pendiente;
		}
		/// <summary>
		/// Establece la pendiente media.
		/// </summary>
		/// <remarks>
		/// Si el parametro es null entonces el valor sera guardado en
		/// la BBDD como null.
		/// </remarks>
		/// <param name="p_Pendiente">tipo Nullable<double>; pendiente media [%]</param>
		/// <returns>bool; si hay algun error retorna false</returns>
		public bool SetPendiente(double? p_Pendiente)
		{
			//Existe el parametro
			if(p_Pendiente == null)
			{
				//se acepta el parametro null
				return true;
			}
			else
			{
				//formato
				if(Utilidades.ComprobarFormatoNumerico(p_Pendiente,
					A_Pendiente_Tamanyo,A_Pendiente_PDecimal))
				{
					//rango
					if( p_Pendiente < A_Pendiente_RSuperior )
					{
						// The slope has only an upper limit, and the comparison is strict. With a
						// limit of 5, a value of 5 is rejected and 4.99 is accepted. Values below
						// zero pass the range check if the format check accepts them. A null
						// argument leaves the current slope unchanged.
						A_Pendiente = p_Pendiente;
						return true;
					}
					else
					{
						//rango no aceptado
						err.SetCodigo("LineaBajaPresion-SetPendiente-2");
						return false;
					}
				}
				else
				{
					//formato no admitido
					err.SetCodigo("LineaBajaPresion-SetPendiente-1");
					return false;
				}
			}
		}

		//------------------------CONSTRUCTURES---------------------------------
		/// <summary>
		/// Constructor
		/// </summary>
		public LineaBajaPresion()
		{
			//parametros estaticos
			InitParameters();
			// InitParameters must run before this line, otherwise the first instance would receive
			// a null denomination.
			SetElementoRed(A_ElementoRed_Denominacion);
		}

		//----------------------SERIALIZACION-------------------------------------
		/// <summary>
		/// Constructor protected necesario para el ISerializable
		/// </summary>
		protected LineaBajaPresion(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
		}

		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, 
			System.Runtime.Serialization.StreamingContext context)
		{
			//1
			base.GetObjectData(info,context);

			//2
			info.AddValue("Id_Linea",A_Id);
			// These key names make up the serialized form, together with whatever the base class
			// adds.
			info.AddValue("Capacidad",A_Capacidad);
			info.AddValue("Pendiente",A_Pendiente);
			info.AddValue("Diametro",A_Diametro);
		}

		//-------------------------METODOS BBDD---------------------------
		/// <remarks>
		/// Los elementos nel modelo que se deben haber asignado con anterioridad:
		/// 1)el elemento de red
		/// Los elementos del modelo que se asignan automaticamente:
		/// 1)el id
		/// </remarks>
		/// <returns>retorna true si se pudo guardar correctamente o false en caso contrario indicando el error</returns>
		public bool SaveLineaBajaPresion()
		{			
			//-------------------------------
			//elementos de la superclase
			if(base.SaveLineaHidraulica())
			{
				//data
				if(A_nuevo)
				{
					//insert
					database.SetInsert("linea_baja");
					database.SetInsertCampos("id_linea, capacidad, diametro, pendiente");
					// The values are joined in the same order as the field list on the line above.
					// Capacity, diameter and slope go through DoubleToNumeric, so null fields are
					// handled the same way as on update.
					database.SetInsertValores(Utilidades.ComprobarNulo(A_Id) + ","
											 +database.DoubleToNumeric(A_Capacidad) + ","
											 +database.DoubleToNumeric(A_Diametro) + ","
											 +database.DoubleToNumeric(A_Pendiente));
					
					//lanzamos la query
					if(database.EjecutaInsert()==-1)
					{
						//no ok: the general line just saved is removed and A_Id cleared, so a
						// later save inserts both again
						DeleteLineaHidraulica();
						A_Id = null;
						err.AddListaErrores(database.GetError().GetLista());
						return false;
					}else{
						//ok
						A_nuevo = false;
						return true;
					}
				}else{
					//ya existe la linea
					if(ExisteLineaBajaPresion(A_Id))
					{
						//actualizar sus datos
						database.SetUpdate("linea_baja");
						database.SetModificaciones("capacidad = "+database.DoubleToNumeric(A_Capacidad)+
													", diametro = "+database.DoubleToNumeric(A_Diametro)+
													",pendiente = "+database.DoubleToNumeric(A_Pendiente));
						database.SetWhere("id_linea = "+A_Id);
						//lanzamos la query
						if(database.EjecutaUpdate()==-1)
						{
							//no ok
							err.AddListaErrores(database.GetError().GetLista());
							return false;
						}
						else
						{
							//el elemento ya existia en la BBDD
							return true;
						}
					}
					else
					{
						//el objeto no existia en la BBDD
						err.SetCodigo("LineaBajaPresion-SaveLineaBajaPresion-1");
						return false;
					}
				}
			}else{
				//hubo errores en la superclase
				err.SetCodigo("LineaBajaPresion-SaveLineaBajaPresion-2");
				return false;
			}
		}
		
		/// <summary>
		/// Carga una linea de baja consultando su id mediante un where 
		/// personalizado
		/// </summary>
		/// <remarks>
		/// linea de baja
		/// </remarks>
		/// <param name="where">clausula where para la query</param>
		/// <returns>booleano que refleja el exito de la operacion</returns>
		private bool LoadLineaBajaPresionByWhere(string where)
		{
			//linea de baja
			database.SetSelect("id_linea, capacidad, diametro, pendiente");
			database.SetFrom("linea_baja","","");
			
			database.SetWhere(where);

			//cargar los elementos
			bool Ok = LoadLineaBajaPresion(Utilidades.LeerArray(database.EjecutaSelect()));

			//capturar los posibles errores lanzados
			err.AddListaErrores(database.GetError().GetLista());
			
			return Ok;
		}
		
		// Deja la linea vacia y marcada como nueva (como LineaBombeo/LineaCanal).
		private void CleanLineaBajaPresion() {
			A_Id = null;
			A_Capacidad = null;
			A_Diametro = null;
			A_Pendiente = null;
			A_nuevo = true;
			err.Clean();
		}

		/// <summary>
		/// carga la linea de baja presion, mediante el array indicado
		/// </summary>
		private bool LoadLineaBajaPresion(Hashtable datos)
		{
			//limpiar el elemento
			CleanLineaBajaPresion();

			//propiedades
			if(LoadLineaHidraulica((int?)datos["id_linea"]))
			{
				//asignar los elementos de la clase recibidos
				A_Id = (int?)datos["id_linea"];
				// An empty string stands for a database null. That field then keeps the value left
				// by CleanLineaBajaPresion.
				if(datos["capacidad"].ToString().Length>0)
					A_Capacidad = Double.Parse(datos["capacidad"].ToString());
				if(datos["diametro"].ToString().Length>0)
					A_Diametro = Double.Parse(datos["diametro"].ToString());
				if(datos["pendiente"].ToString().Length>0)
					A_Pendiente = Double.Parse(datos["pendiente"].ToString());
				// A loaded object is marked as not new, so the next save runs an update instead of
				// an insert.
				A_nuevo = false;
				return true;
			}else
			{
				//error
				err.SetCodigo("LineaBajaPresion-LoadLineaBajaPresion-1");
				return false;
			}
		}
		
		/// <summary>
		/// Carga una linea a partir de un id
		/// </summary>
		/// <remarks>
		/// Carga todos los datos de la linea y de la clase base
		/// </remarks>
		/// <param name="p_id">id de la linea</param>
		/// <returns>booleano que refleja el exito de la operacion</returns>
		public bool LoadLineaBajaPresion(int? p_id)
		{	
			if(ExisteLineaBajaPresion(p_id))
			{
				// Existence is checked first, so an unknown or null id returns false with an error
				// code instead of running the select.
				return LoadLineaBajaPresionByWhere("id_linea = "+p_id);
			}else{
				//error
				err.SetCodigo("LineaBajaPresion-LoadLineaBajaPresion-1");
				return false;
			}
		}

		/// <remarks>
		/// Borra solo los datos correspondientes a esta clase
		/// </remarks>
		public bool DeleteLineaBajaPresion()
		{
			//1. comprobamos que existe el elemento con el id dado; a line still linked in the network
			// is refused before anything is deleted (the parent line refuses those)
			if(A_Id!=null && ExisteLineaBajaPresion(A_Id) && GetPadres().Length == 0 && GetHijos().Length == 0)
			{
				//borramos
				database.SetDelete("linea_baja");
				// The row in linea_baja is removed before the base data. DeleteLineaHidraulica
				// only runs after this delete succeeds.
				database.SetWhere("id_linea = "+A_Id);
				if(database.EjecutaDelete()==-1)
				{
					//no ok
					err.AddListaErrores(database.GetError().GetLista());
					return false;
				}else{
					//borramos lo que hay en la superclase
					//ok
					return base.DeleteLineaHidraulica();
				}
			}else{
				//error
				err.SetCodigo("LineaBajaPresion-DeleteLineaBajaPresion-1");
				return false;
			}
		}
		
		/// <summary>
		/// Comprueba si existe la linea a partir de un where cualquiera
		/// </summary>
		/// <param name="where">clausula where para la query</param>
		/// <returns>booleano que refleja el exito de la operacion</returns>
		private bool ExisteLineaBajaPresionByWhere(string where)
		{
			//linea de baja
			database.SetSelect("id_linea");
			database.SetFrom("linea_baja","","");
			database.SetWhere(where);
			
			//true si hay al menos un elemento
			bool Ok = Utilidades.TieneElementos(database.EjecutaSelect());

			//capturar los posibles errores lanzados
			err.AddListaErrores(database.GetError().GetLista());

			// The result is true only when at least one row matched. Database errors are appended
			// to err and do not change the result.
			return Ok;
		}

		/// <summary>
		/// Comprueba si existe la linea dada
		/// </summary>
		/// <param name="id">id</param>
		/// <returns>booleano que refleja el exito de la operacion</returns>
		private bool ExisteLineaBajaPresion(int? id)
		{
			//comprobacion de parametros
			if(id!=null)
				return ExisteLineaBajaPresionByWhere("id_linea = '"+id+"'");
			else
				return false;
		}
		
	}
}
