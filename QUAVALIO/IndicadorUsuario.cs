using System;
using System.Collections;
using System.Data.OleDb;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization;

namespace QUAVALIO
{
	/// <summary>
	/// Holds user indicators computed from the usuario, uso and uso_activo tables.
	/// LoadIndicadorUsuario fills them, and GetObjectData writes them out together with the
	/// collected errors.
	/// </summary>
	[Serializable]
	public class IndicadorUsuario:CapaNegocioBase, System.Runtime.Serialization.ISerializable
	{
		//------------------------------------
		// VARIABLES PRIVADAS
		//------------------------------------
		//Variable que diferencia el uso de los usuarios
		private static string A_UsoAgricola = "";
		private static string A_UsoGanadero = "";
		private static string A_UsoIndustrial = "";
		private static string A_UsoUrbano = "";
		
		//Variable que diferencia el el tipo de usuario dependiendo del tipo de recibo y del tipo de uso del recibo
		private static string A_UsuarioAgua = "UsuarioAgua";
		private static string A_UsuarioArrendatario = "UsuarioGastos";
		private static string A_UsuarioGastos = "UsuarioArrendatario";
		
		private Double? A_usuariosTotales = 0.0;
		private Double? A_usuariosAguaAgricolas = 0.0;
		private Double? A_usuariosAguaGanaderos = 0.0;
		private Double? A_usuariosAguaIndustriales = 0.0;
		private Double? A_usuariosAguaUrbanos = 0.0;
		private Double? A_usuariosArrendatariosAgricolas = 0.0;
		private Double? A_usuariosArrendatariosGanaderos = 0.0;
		private Double? A_usuariosArrendatariosIndustriales = 0.0;
		private Double? A_usuariosArrendatariosUrbanos = 0.0;
		private Double? A_usuariosGastosAgricolas = 0.0;
		private Double? A_usuariosGastosGanaderos = 0.0;
		private Double? A_usuariosGastosIndustriales = 0.0;
		private Double? A_usuariosGastosUrbanos = 0.0;
		private Double? A_mediaAgricolaUsuarioAgua = 0.0;
		private Double? A_mediaAgricolaUsuarioArrendatario = 0.0;
		private Double? A_mediaAgricolaUsuarioGastos = 0.0;
		private Double? A_mediaPrecarioUsuarioAgua = 0.0;
		private Double? A_mediaPrecarioUsuarioArrendatario = 0.0;
		private Double? A_mediaPrecarioUsuarioGastos = 0.0;
		
		/// <summary>
		/// Static, so the four use-type names are read from their XML files once per process and
		/// shared by every instance. Later instances skip the file reads.
		/// </summary>
		private static bool check_init = false;

		//------------------------------------
		// METODOS PUBLICOS 
		//------------------------------------
		//CONSTRUCTOR
		public IndicadorUsuario()
		{
			// Every instance must run this so the use-type names are set before any Set method
			// compares tipoUso against them.
			InitParameters();
		}//Constructor
		
		//Inicializar los parametros
		private void InitParameters(){
			
			if(!check_init){
				// Each name is the "denominacion" read under "tipo" in its config file.
				// SetUsuarios* methods only accept a tipoUso equal to one of these four strings.
				A_UsoAgricola = Utilidades.GetCadenaXml("UsoAgricola_conf.xml", "tipo", "denominacion");
				A_UsoGanadero = Utilidades.GetCadenaXml("UsoGanadero_conf.xml", "tipo", "denominacion");
				A_UsoIndustrial = Utilidades.GetCadenaXml("UsoIndustrial_conf.xml", "tipo", "denominacion");
				A_UsoUrbano = Utilidades.GetCadenaXml("UsoUrbano_conf.xml", "tipo", "denominacion");
				
				check_init = true;
			}//fin if
		}//InitParameters
		
		//Ejecutar consultas de datos
		public bool LoadIndicadorUsuario(){
			//Limpiamos la clase
			CleanIndicadorUsuario();
			
			//////////////////////////////////////////
			//-----GENERAMOS RESULTADO SIMPLE-------//
			//////////////////////////////////////////
			//Usuarios totales
			SetUsuariosTotales();
			//Usuarios pagos de arrendatario
			SetUsuariosArrendatarios(A_UsoAgricola);
			SetUsuariosArrendatarios(A_UsoGanadero);
			SetUsuariosArrendatarios(A_UsoIndustrial);
			SetUsuariosArrendatarios(A_UsoUrbano);
			//Usuarios pagos de agua
			SetUsuariosPagadorAgua(A_UsoAgricola);
			SetUsuariosPagadorAgua(A_UsoGanadero);
			SetUsuariosPagadorAgua(A_UsoIndustrial);
			SetUsuariosPagadorAgua(A_UsoUrbano);
			//Usuarios pagos de Gastos
			SetUsuariosPagadorGastos(A_UsoAgricola);
			SetUsuariosPagadorGastos(A_UsoGanadero);
			SetUsuariosPagadorGastos(A_UsoIndustrial);
			SetUsuariosPagadorGastos(A_UsoUrbano);
			
			////////////////////////////////////////////
			//-----GENERAMOS RESULTADO COMPLEJO-------//
			////////////////////////////////////////////
			//Media usuarios agricolas
			//Usuario de Agua
			SetSuperficieMediaUsuariosAgricolas(A_UsuarioAgua);
			//Usuario de Arrendatario
			SetSuperficieMediaUsuariosAgricolas(A_UsuarioArrendatario);
			//Usuario de Gastos
			SetSuperficieMediaUsuariosAgricolas(A_UsuarioGastos);
			
			//Media usuarios Precarios
			//Usuario de Agua
			SetSuperficieMediaUsuariosPrecarios(A_UsuarioAgua);
			//Usuario de Arrendatario
			SetSuperficieMediaUsuariosPrecarios(A_UsuarioArrendatario);
			//Usuario de Gastos
			SetSuperficieMediaUsuariosPrecarios(A_UsuarioGastos);
			
			// The return values of the individual Set calls are not checked. Failures show up only
			// through err.
			return true;
		}//LoadIndicadorUsuario
		
		//Rellenar el total de usuarios
		public bool SetUsuariosTotales(){
			//Consulta de la dase de datos
			database.SetSelect("count(id)");
			database.SetFrom("usuario", "", "");
			ArrayList recordset = database.EjecutaSelect();
			//Anhadimos los errores
			err.AddListaErrores(database.GetError().GetLista());
			
			// An empty recordset sets error code -2 and returns false. The field keeps the value
			// it had before.
			if(recordset.Count>0){
				//Rellenamos la tabla
				Hashtable datos = new Hashtable();
				datos = Utilidades.LeerArray(recordset);
				
				// An empty count leaves the field unchanged. After CleanIndicadorUsuario that
				// value is 0.
				if(datos["count_id"].ToString().Length > 0){
					// Double.Parse uses the current culture, so the text from LeerArray must match
					// its number format.
					A_usuariosTotales = Double.Parse(datos["count_id"].ToString());
				}//fincif
				return true;
			}else{
				err.SetCodigo("IndicadorUsuario-SetUsuariosTotales-2");
				return false;
			}//fincif
		}//SetUsuariosTotales
		
		//Rellena usuarios que son pagadores de agua por tipo de uso
		public bool SetUsuariosPagadorAgua(string tipoUso){
			//Consulta de la dase de datos
			database.SetSelect("count(distinct usuario.id)");
			database.SetFrom("usuario, uso, uso_activo", "", "");
			// Single quotes are doubled so the type name stays inside the SQL literal. A null
			// tipoUso becomes an empty literal, then fails the match below and returns false.
			database.SetWhere("usuario.id = uso.id_usuario_agua and uso.tipo = '" + (tipoUso ?? "").Replace("'", "''") + "' AND uso_activo.id_uso = uso.id");
			ArrayList recordset = database.EjecutaSelect();
			//Anhadimos los errores
			err.AddListaErrores(database.GetError().GetLista());
			
			if(recordset.Count>0){
				//Rellenamos la tabla
				Hashtable datos = Utilidades.LeerArray(recordset);
				// The key name is built from the select expression, with spaces and dots turned
				// into underscores.
				if(datos["count_distinct_usuario_id"].ToString().Length > 0){
					//Dependiendo del tipo rellenamos una variable u otra
					if(tipoUso == A_UsoAgricola){
						A_usuariosAguaAgricolas = Double.Parse(datos["count_distinct_usuario_id"].ToString());
					}else if(tipoUso == A_UsoGanadero){
						A_usuariosAguaGanaderos = Double.Parse(datos["count_distinct_usuario_id"].ToString());
					}else if(tipoUso == A_UsoIndustrial){
						A_usuariosAguaIndustriales = Double.Parse(datos["count_distinct_usuario_id"].ToString());
					}else if(tipoUso == A_UsoUrbano){
						A_usuariosAguaUrbanos = Double.Parse(datos["count_distinct_usuario_id"].ToString());
					}else{
						err.SetCodigo("IndicadorUsuario-SetUsuariosPagadorAgua-1");
						return false;
					}//fincif
				}//fincif
				return true;
			}else{
				err.SetCodigo("IndicadorUsuario-SetUsuariosPagadorAgua-2");
				return false;
			}//fincif
		}//SetUsuariosPagadorAgua
		
		// Rellena usuarios que son arrendatarios por tipo de uso
		public bool SetUsuariosArrendatarios(string tipoUso){
			//Consulta de la dase de datos
			database.SetSelect("count(distinct usuario.id)");
			database.SetFrom("usuario, uso, uso_activo", "", "");
			// Same count as for water payers, joined on id_usuario_arrendatario instead.
			database.SetWhere("usuario.id = uso.id_usuario_arrendatario and uso.tipo = '" + (tipoUso ?? "").Replace("'", "''") + "' AND uso_activo.id_uso = uso.id");
			ArrayList recordset = database.EjecutaSelect();
			//Anhadimos los errores
			err.AddListaErrores(database.GetError().GetLista());
			
			if(recordset.Count>0){
				//Rellenamos la tabla
				Hashtable datos = Utilidades.LeerArray(recordset);
				if(datos["count_distinct_usuario_id"].ToString().Length > 0){
					//Dependiendo del tipo rellenamos una variable u otra
					if(tipoUso == A_UsoAgricola){
						A_usuariosArrendatariosAgricolas = Double.Parse(datos["count_distinct_usuario_id"].ToString());
					}else if(tipoUso == A_UsoGanadero){
						A_usuariosArrendatariosGanaderos = Double.Parse(datos["count_distinct_usuario_id"].ToString());
					}else if(tipoUso == A_UsoIndustrial){
						A_usuariosArrendatariosIndustriales = Double.Parse(datos["count_distinct_usuario_id"].ToString());
					}else if(tipoUso == A_UsoUrbano){
						A_usuariosArrendatariosUrbanos = Double.Parse(datos["count_distinct_usuario_id"].ToString());
					}else{
						err.SetCodigo("IndicadorUsuario-SetUsuariosArrendatarios-1");
						return false;
					}//fincif
				}//fincif
				return true;
			}else{
				err.SetCodigo("IndicadorUsuario-SetUsuariosArrendatarios-2");
				return false;
			}//fincif
		}//SetUsuariosArrendatarios
		
		//Rellena usuarios que son pagadores de gastos por tipo de uso
		public bool SetUsuariosPagadorGastos(string tipoUso){
			//Consulta de la dase de datos
			database.SetSelect("count(distinct usuario.id)");
			database.SetFrom("usuario, uso, uso_activo", "", "");
			// Same count again, joined on id_usuario_gastos.
			database.SetWhere("usuario.id = uso.id_usuario_gastos and uso.tipo = '" + (tipoUso ?? "").Replace("'", "''") + "'  AND uso_activo.id_uso = uso.id");
			ArrayList recordset = database.EjecutaSelect();
			//Anhadimos los errores
			err.AddListaErrores(database.GetError().GetLista());
			
			if(recordset.Count>0){
				//Rellenamos la tabla
				Hashtable datos = Utilidades.LeerArray(recordset);
				if(datos["count_distinct_usuario_id"].ToString().Length > 0){
					//Dependiendo del tipo rellenamos una variable u otra
					if(tipoUso == A_UsoAgricola){
						A_usuariosGastosAgricolas = Double.Parse(datos["count_distinct_usuario_id"].ToString());
					}else if(tipoUso == A_UsoGanadero){
						A_usuariosGastosGanaderos = Double.Parse(datos["count_distinct_usuario_id"].ToString());
					}else if(tipoUso == A_UsoIndustrial){
						A_usuariosGastosIndustriales = Double.Parse(datos["count_distinct_usuario_id"].ToString());
					}else if(tipoUso == A_UsoUrbano){
						A_usuariosGastosUrbanos = Double.Parse(datos["count_distinct_usuario_id"].ToString());
					}else{
						err.SetCodigo("IndicadorUsuario-SetUsuariosPagadorGastos-1");
						return false;
					}//fincif
				}//fincif
				return true;
			}else{
				err.SetCodigo("IndicadorUsuario-SetUsuariosPagadorGastos-2");
				return false;
			}//fincif
		}//SetUsuariosPagadorGastos
		
		//Media de la suoerficie de los usuarios agricolas
		public bool SetSuperficieMediaUsuariosAgricolas(string tipoUsuario){
			string tablas = "";
			string where = "";
			
			//Consulta de la dase de datos
			database.SetSelect("avg(suma_superficie)");
			//Dependiendo del tipo de usuario hay que hacer consulta en base a una determinada tabla y un determinado indice de la tabla
			if(tipoUsuario == A_UsuarioAgua){
				tablas = "usuario, uso, uso_agricola, uso_activo ";
				where = "usuario.id = uso.id_usuario_agua AND uso_activo.id_uso = uso.id";
			}else if(tipoUsuario == A_UsuarioGastos){
				tablas = "usuario, uso, uso_agricola, uso_activo ";
				where = "usuario.id = uso.id_usuario_gastos AND uso_activo.id_uso = uso.id";
			}else if(tipoUsuario == A_UsuarioArrendatario){
				tablas = "usuario, uso, uso_agricola, uso_activo ";
				where = "usuario.id = uso.id_usuario_arrendatario AND uso_activo.id_uso = uso.id";
			}else{
				err.SetCodigo("IndicadorUsuario-SetSuperficieMediaUsuariosAgricolas-Tipo-Usuario-1");
				return false;
			}//fincif
			//Cambiamos el from 
			database.SetFrom("(select sum(uso_agricola.superficie) as suma_superficie FROM " + tablas + "", "", "");
			database.SetWhere("uso_agricola.id_uso = uso.id and " + where);
			database.SetGroupBy("(usuario.id)) as mediaSuperficie");
			
			ArrayList recordset = database.EjecutaSelect();
			//Anhadimos los errores
			err.AddListaErrores(database.GetError().GetLista());
			
			if(recordset.Count>0){
				//Rellenamos la tabla
				Hashtable datos = Utilidades.LeerArray(recordset);
				
				// An empty avg, when no user has matching rows, leaves the previous average in
				// place.
				if(datos["avg_suma_superficie"].ToString().Length > 0){
					//Dependiendo del tipo de usuario hay que actualizar un dato u otro
					if(tipoUsuario == A_UsuarioAgua){
						A_mediaAgricolaUsuarioAgua = Double.Parse(datos["avg_suma_superficie"].ToString());
					}else if(tipoUsuario == A_UsuarioArrendatario){
						A_mediaAgricolaUsuarioArrendatario = Double.Parse(datos["avg_suma_superficie"].ToString());
					}else if(tipoUsuario == A_UsuarioGastos){
						A_mediaAgricolaUsuarioGastos = Double.Parse(datos["avg_suma_superficie"].ToString());
					}else{
						err.SetCodigo("IndicadorUsuario-SetSuperficieMediaUsuariosAgricolas-1");
						return false;
					}//fincif
				}//fincif
				return true;
			}else{
				err.SetCodigo("IndicadorUsuario-SetSuperficieMediaUsuariosAgricolas-2");
				return false;
			}//fincif
		}//SetSuperficieMediaUsuariosAgricolas
		//Media de la suoerficie de los usuarios precarios
		public bool SetSuperficieMediaUsuariosPrecarios(string tipoUsuario){
			string tablas = "";
			string where = "";
			
			//Consulta de la dase de datos
			database.SetSelect("avg(suma_superficie_precario)");
			//Dependiendo del tipo de usuario hay que hacer consulta en base a una determinada tabla y un determinado indice de la tabla
			if(tipoUsuario == A_UsuarioAgua){
				tablas = "usuario, uso, uso_precario, uso_activo ";
				where = "usuario.id = uso.id_usuario_agua AND uso_activo.id_uso = uso.id";
			}else if(tipoUsuario == A_UsuarioGastos){
				tablas = "usuario, uso, uso_precario, uso_activo ";
				where = "usuario.id = uso.id_usuario_gastos AND uso_activo.id_uso = uso.id";
			}else if(tipoUsuario == A_UsuarioArrendatario){
				tablas = "usuario, uso, uso_precario, uso_activo ";
				where = "usuario.id = uso.id_usuario_arrendatario AND uso_activo.id_uso = uso.id";
			}else{
				err.SetCodigo("IndicadorUsuario-SetSuperficieMediaUsuariosPrecario-Tipo-Usuario-1");
				return false;
			}//fincif
			//Cambiamos el from 
			database.SetFrom("(select sum(uso_precario.superficie) as suma_superficie_precario FROM " + tablas + "", "", "");
			database.SetWhere("uso_precario.id_uso = uso.id and " + where);
			database.SetGroupBy("(usuario.id)) as mediaSuperficie");
			
			ArrayList recordset = database.EjecutaSelect();
			//Anhadimos los errores
			err.AddListaErrores(database.GetError().GetLista());
			
			if(recordset.Count>0){
				//Rellenamos la tabla
				Hashtable datos = Utilidades.LeerArray(recordset);
				
				if(datos["avg_suma_superficie_precario"].ToString().Length > 0){
					//Dependiendo del tipo de usuario hay que actualizar un dato u otro
					if(tipoUsuario == A_UsuarioAgua){
						A_mediaPrecarioUsuarioAgua = Double.Parse(datos["avg_suma_superficie_precario"].ToString());
					}else if(tipoUsuario == A_UsuarioArrendatario){
						A_mediaPrecarioUsuarioArrendatario = Double.Parse(datos["avg_suma_superficie_precario"].ToString());
					}else if(tipoUsuario == A_UsuarioGastos){
						A_mediaPrecarioUsuarioGastos = Double.Parse(datos["avg_suma_superficie_precario"].ToString());
					}else{
						err.SetCodigo("IndicadorUsuario-SetSuperficieMediaUsuariosPrecario-1");
						return false;
					}//fincif
				}//fincif
				return true;
			}else{
				err.SetCodigo("IndicadorUsuario-SetSuperficieMediaUsuariosPrecario-2");
				return false;
			}//fincif
		}//SetSuperficieMediaUsuariosPrecarios
		
		//Devuelve el valor de arrendatarios
		public Double? GetUsuariosArrendatariosAgricolas(){
			return A_usuariosArrendatariosAgricolas;
		}//GetUsuariosArrendatariosAgricolas
		
		//Limpia la clase
		public void CleanIndicadorUsuario(){
			// These are set to 0, not null, so a nullable getter returns 0 when nothing was
			// loaded.
			A_usuariosAguaAgricolas = 0;
			A_usuariosAguaGanaderos = 0;
			A_usuariosAguaIndustriales = 0;
			A_usuariosAguaUrbanos = 0;
			A_usuariosArrendatariosAgricolas = 0;
			A_usuariosArrendatariosGanaderos = 0;
			A_usuariosArrendatariosIndustriales = 0;
			A_usuariosArrendatariosUrbanos = 0;
			A_usuariosGastosAgricolas = 0;
			A_usuariosGastosGanaderos = 0;
			A_usuariosGastosIndustriales = 0;
			A_usuariosGastosUrbanos = 0;
			A_usuariosTotales = 0;
			A_mediaAgricolaUsuarioArrendatario = 0.0;
			A_mediaAgricolaUsuarioAgua = 0.0;
			A_mediaAgricolaUsuarioGastos = 0.0;
		}//CleanIndicadorUsuario
		
		#region ISerializable Members
		protected IndicadorUsuario(SerializationInfo info, StreamingContext context)
		{
		}

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Each value is written as Double? under a fixed key. Renaming a key breaks readers of
			// previously serialized data.
			info.AddValue("UsuariosAguaAgricolas", A_usuariosAguaAgricolas);
			info.AddValue("UsuariosAguaGanaderos", A_usuariosAguaGanaderos);
			info.AddValue("UsuariosAguaIndustriales", A_usuariosAguaIndustriales);
			info.AddValue("UsuariosAguaUrbanos", A_usuariosAguaUrbanos);
			info.AddValue("MediaAgricolaUsuarioAgua", A_mediaAgricolaUsuarioAgua);
			info.AddValue("MediaPrecarioUsuarioAgua", A_mediaPrecarioUsuarioAgua);
			info.AddValue("UsuariosArrendatariosAgricolas", A_usuariosArrendatariosAgricolas);
			info.AddValue("UsuariosArrendatariosIndustriales", A_usuariosArrendatariosIndustriales);
			info.AddValue("UsuariosArrendatariosUrbanos", A_usuariosArrendatariosUrbanos);
			info.AddValue("UsuariosArrendatariosGanaderos", A_usuariosArrendatariosGanaderos);
			info.AddValue("MediaAgricolaUsuarioArrendatario", A_mediaAgricolaUsuarioArrendatario);
			info.AddValue("MediaPrecarioUsuarioArrendatario", A_mediaPrecarioUsuarioArrendatario);
			info.AddValue("UsuariosGastosAgricolas", A_usuariosGastosAgricolas);
			info.AddValue("UsuariosGastosGanaderos", A_usuariosGastosGanaderos);
			info.AddValue("UsuariosGastosIndustriales", A_usuariosGastosIndustriales);
			info.AddValue("UsuariosGastosUrbanos", A_usuariosGastosUrbanos);
			info.AddValue("MediaAgricolaUsuarioGastos", A_mediaAgricolaUsuarioGastos);
			info.AddValue("MediaPrecarioUsuarioGastos", A_mediaPrecarioUsuarioGastos);
			info.AddValue("UsuariosTotales", A_usuariosTotales);
			// err is serialized with the values, so its type must be serializable too.
			info.AddValue("Error", err);
		}	

		#endregion
	}//fin de la clase
}
