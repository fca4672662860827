using System;
using System.Runtime.Serialization;

namespace QUAVALIO
{
	/// <summary>
	/// Clase que hereda de CapaNegocioBase
	/// <para>Importante:Si se implementará en .Net será, necesario heredar de la clase ISerializable</para>
	/// </summary>
	[Serializable]
	public class NecesidadesHidricasGenerales : CapaNegocioBase, ISerializable
	{
		protected int? A_id, A_dia_juliano, A_idClimaHistorico, A_idRelEstacionCultivo;
		protected double? A_Etc, A_nh, A_nhBrutas, A_precipitacion;
		#region Parámetros de configuración
		/// <summary>
		/// These stay null until the first instance is constructed. Until then any setter that
		/// reads .Value on them throws.
		/// </summary>
		private static int? A_Etc_tamanyo = null;
		private static int? A_Etc_pDecimal = null;
		private static int? A_nh_tamanyo = null;
		private static int? A_nh_pDecimal = null;
		private static int? A_precipitacion_tamanyo = null;
		private static int? A_precipitacion_pDecimal = null;
		private static int? A_diaJuliano_tamanyo = null;
		private static int? A_diaJuliano_pDecimal = null;
		private static bool check_init = false;
		#endregion

		/// <summary>
		/// Inicializa una nueva instancia de la clase NecesidadesHidricasGenerales
		/// </summary>
		public NecesidadesHidricasGenerales()
		{
			A_id = null;
			A_idClimaHistorico = null;
			A_idRelEstacionCultivo = null;
			A_dia_juliano = null;
			
			A_Etc = null;
			A_nh = null;
			A_nhBrutas = null;
			A_precipitacion = null;
			
			// Every setter that checks a format depends on these limits being loaded. The
			// deserialization constructor does not call this method, so it relies on an earlier
			// ordinary construction having loaded them.
			InitParameters();	
		}
		
		#region Inicializar parámetros
		private void InitParameters()
		{
			const string fichero_configuracion = "NecesidadesHidricasGenerales_conf.xml";
			
			// The limits are static, so the configuration file is read only once, by the first
			// instance built. All later instances share those values, and edits to the file are
			// not seen until the process restarts.
			if(!check_init)
			{
				A_Etc_tamanyo = Utilidades.GetVariableXml(fichero_configuracion, "etc", "tamanyo");
				A_Etc_pDecimal = Utilidades.GetVariableXml(fichero_configuracion, "etc", "parteDecimal");
			
			
				A_nh_tamanyo = Utilidades.GetVariableXml(fichero_configuracion, "nh", "tamanyo");
				A_nh_pDecimal = Utilidades.GetVariableXml(fichero_configuracion, "nh", "parteDecimal");
			
				A_precipitacion_tamanyo = Utilidades.GetVariableXml(fichero_configuracion, "precipitacion", "tamanyo");
				A_precipitacion_pDecimal = Utilidades.GetVariableXml(fichero_configuracion, "precipitacion", "parteDecimal");
			
				A_diaJuliano_tamanyo = Utilidades.GetVariableXml(fichero_configuracion, "dia_juliano", "tamanyo");
				A_diaJuliano_pDecimal = Utilidades.GetVariableXml(fichero_configuracion, "dia_juliano", "parteDecimal");	
			
				// The flag is set only after all eight reads, so every limit is loaded before
				// later constructions skip the block.
				check_init = true;
			}
		}
		#endregion
		
		
		
		/// <summary>
		/// Devuelve el id principal
		/// <para>Devuelve null si falla al ejecutar el método</para>
		/// </summary>
		/// <returns>
		/// Id
		/// </returns>
		public int? GetId()
		{
			return A_id;
		}
		
		/// <summary>
		/// Devuelve el id de ClimaHistorico
		/// <para>Devuelve null si falla al ejecutar el método</para>
		/// </summary>
		/// <returns>
		/// IdClimaHistorico
		/// </returns>
		public int? GetIdClimaHistorico()
		{
			return A_idClimaHistorico;
		}
		
		/// <summary>
		/// Devuelve el id de Relación Estación-Cultivo
		/// <para>Devuelve null si falla al ejecutar el método</para>
		/// </summary>
		/// <returns>
		/// IdRelEstacionCultivo
		/// </returns>
		public int? GetIdRelEstacionCultivo()
		{
			return A_idRelEstacionCultivo;
		}

		/// <summary>
		/// Devuelve el dia juliano de la fecha de lectura de la Necesidad
		/// <para>Devuelve null si falla al ejecutar el método</para>
		/// </summary>
		/// <returns>
		/// DiaJuliano
		/// </returns>
		public int? GetDiaJuliano()
		{
			return A_dia_juliano;
		}
		
		/// <summary>
		/// Devuelve la Evapotranspiración de la Necesidad
		/// <para>Devuelve null si falla al ejecutar el método</para>
		/// </summary>
		/// <returns>
		/// Etc
		/// </returns>
		public double? GetEtc()
		{
			return A_Etc;
		}
		
		/// <summary>
		/// Devuelve la Necesida de Agua de la Necesidad
		/// <para>Devuelve null si falla al ejecutar el método</para>
		/// </summary>
		/// <returns>
		/// Agua
		/// </returns>
		public double? GetNh()
		{
			return A_nh;
		}
		
		/// <summary>
		/// Devuelve la Necesida de Agua Bruta de la Necesidad
		/// <para>Devuelve null si falla al ejecutar el método</para>
		/// </summary>
		/// <returns>
		///  Nh_brutas
		/// </returns>
		public double? GetNhBrutas()
		{
			return A_nhBrutas;
		}
		
		/// <summary>
		/// Devuelve la Precipitación de la Necesidad
		/// <para>Devuelve null si falla al ejecutar el método</para>
		/// </summary>
		/// <returns>
		/// Precipitación
		/// </returns>
		public double? GetPrecipitacion()
		{
			return A_precipitacion;
		}
		
		#region Metodos de Establecer
		#region Establecer id
		/// <summary>
		///Sets id.
		/// <para>return true if success, false on error</para>
		/// </summary>
		/// <param name='id'>
		/// identificador de NecesidadesHidricas
		/// </param>
		/// <returns>
		/// True si el id es correcto, False si el id es incorrecto
		/// </returns>
		public bool SetId(int? id)
		{
			// The id is stored without any check, so this setter always returns true, even for
			// null.
			A_id=id;
			return true;
		}
		#endregion

		#region Establecer IdClimaHistorico
		/// <summary>
		///Sets IdClimaHistorico.
		/// <para>return true if success, false on error</para>
		/// </summary>
		/// <param name='idClimaHistorico'>
		/// identificador de Clima Histórico
		/// </param>
		/// <returns>
		/// True si el parámetro es correcto, False si el parámetro es incorrecto
		/// </returns>
		public bool SetIdClimaHistorico(int? idClimaHistorico)
		{
			A_idClimaHistorico=idClimaHistorico;
			return true;
		}
		#endregion
		
		#region Establecer IdRelEstacionCultivo
		/// <summary>
		///Sets IdRelEstacionCultivo.
		/// <para>return true if success, false on error</para>
		/// </summary>
		/// <param name='idRelEstacionCultivo'>
		/// identificador de Relación Estación - Cultivo
		/// </param>
		/// <returns>
		/// True si el parámetro es correcto, False si el parámetro es incorrecto
		/// </returns>
		public bool SetIdRelEstacionCultivo(int? idRelEstacionCultivo)
		{
			A_idRelEstacionCultivo=idRelEstacionCultivo;
			return true;
		}
		#endregion
		
		#region Establecer día juliano
		/// <summary>
		///Sets día juliano.
		/// <para>return true if success, false on error</para>
		/// </summary>
		/// <param name='dia_juliano'>
		/// día juliano de la fecha de recogida de la Necesidad Hídrica
		/// </param>
		/// <returns>
		/// True si el día juliano es correcto, False si el día juliano es incorrecto
		/// </returns>
		public bool SetDiaJuliano(int? dia_juliano)
		{
			// The day is an integer, so it is not rounded. It is only cast, and a null day is
			// passed on to the check as null.
			if(Utilidades.ComprobarFormatoNumerico((double?)dia_juliano, A_diaJuliano_tamanyo, A_diaJuliano_pDecimal))
			{
				A_dia_juliano = dia_juliano;
				return true;
			}else{
				// On failure the error code goes into err and the field keeps its previous value.
				// Callers must read the bool or the code, because nothing is thrown.
				err.SetCodigo("NecesidadesHidricasGenerales-SetDiaJuliano-1");
				return false;
			}
		}
		#endregion
		
		#region Establecer Etc
		/// <summary>
		///Sets Etc.
		/// <para>return true if success, false on error</para>
		/// </summary>
		/// <param name='Etc'>
		/// evapotranspiración de la fecha recogida de la Necesidad
		/// </param>
		/// <returns>
		/// True si el Etc es correcto, False si el Etc es incorrecto
		/// </returns>
		public bool SetEtc(double? Etc)
		{
			// Rounding runs before the format check, so the check sees the value cut to the
			// configured decimals: with parteDecimal 2, 3.14159 becomes 3.14. Math.Round uses
			// banker's rounding, so with 0 decimals 0.5 gives 0 and 1.5 gives 2. Etc.Value throws
			// InvalidOperationException on a null argument, and A_Etc_pDecimal.Value throws if the
			// configuration has not been read. Math.Round also throws ArgumentOutOfRangeException
			// for digit counts outside 0 to 15.
			Etc = System.Math.Round(Etc.Value, A_Etc_pDecimal.Value);
			if(Utilidades.ComprobarFormatoNumerico(Etc, A_Etc_tamanyo, A_Etc_pDecimal)){
				A_Etc = Etc;
				return true;
			}else{
				err.SetCodigo("NecesidadesHidricasGenerales-SetEtc-1");
				return false;
			}
		}
		#endregion
		
		#region Establecer agua
		/// <summary>
		///Sets agua.
		/// <para>return true if success, false on error</para>
		/// </summary>
		/// <param name='Nh'>
		/// necesidad de agua de la fecha de lectura de la Necesidad Hídrica
		/// </param>
		/// <returns>
		/// True si el Nh es correcto, False si el Nh es incorrecto
		/// </returns>
		public bool SetNh(double? Nh)
		{
			// The input is rounded with the nh decimals before the check, as in SetEtc. A null
			// argument or an unread configuration throws instead of returning false.
			Nh = System.Math.Round(Nh.Value, A_nh_pDecimal.Value);
			if(Utilidades.ComprobarFormatoNumerico(Nh, A_nh_tamanyo, A_nh_pDecimal)){
				A_nh = Nh;
				return true;
			}else{
				err.SetCodigo("NecesidadesHidricasGenerales-SetNh-1");
				return false;
			}
		}
			
		#endregion
		
		#region Establecer nhBrutas
		/// <summary>
		///Sets nhBrutas.
		/// <para>return true if success, false on error</para>
		/// </summary>
		/// <param name='Nh_brutas'>
		/// nhBrutas de la fecha de lectura de la Necesidad Hídrica
		/// </param>
		/// <returns>
		/// True si el nhBrutas es correcto, False si el nhBrutas es incorrecto
		/// </returns>
		public bool SetNhBrutas(double? Nh_brutas)
		{
			// The gross value shares the nh size and decimal limits, so both figures accept the
			// same range.
			Nh_brutas = System.Math.Round(Nh_brutas.Value, A_nh_pDecimal.Value);
			if(Utilidades.ComprobarFormatoNumerico(Nh_brutas, A_nh_tamanyo, A_nh_pDecimal)){
				A_nhBrutas = Nh_brutas;
				return true;
			}else{
				err.SetCodigo("NecesidadesHidricasGenerales-SetNhBrutas-1");
				return false;
			}
		}
		#endregion
		
		#region Establecer precipitación
		/// <summary>
		///Sets precipitación.
		/// <para>return true if success, false on error</para>
		/// </summary>
		/// <param name='precipitacion'>
		/// precipitación de la fecha recogida de la Necesidad
		/// </param>
		/// <returns>
		/// True si el precipitacion es correcto, False si el precipitacion es incorrecto
		/// </returns>
		public bool SetPrecipitacion(double? precipitacion)
		{
			// Precipitation gets the same round-then-check treatment with its own size and decimal
			// limits.
			precipitacion = System.Math.Round(precipitacion.Value, A_precipitacion_pDecimal.Value);
			if(Utilidades.ComprobarFormatoNumerico(precipitacion, A_precipitacion_tamanyo, A_precipitacion_pDecimal)){
				A_precipitacion = precipitacion;
				return true;
			}else{
				err.SetCodigo("NecesidadesHidricasGenerales-SetPrecipitacion-1");
				return false;
			}
		}
		#endregion	
		#endregion
		
		/// <summary>
		/// Borra el id, la precipitación, el Etc, la necesidad de agua y el día juliano, y limpia el error.
		/// </summary>
		public void CleanNecesidadesHidricasGenerales()
		{
			A_precipitacion = null;
			A_id = null;
			A_Etc = null;
			A_nh = null;
			A_dia_juliano = null;
			
			// This needs err to be non-null. The two related ids and the gross water need are left
			// as they are.
			err.Clean();
		}	

		#region Métodos de serialización
		/// <summary>
		/// Constructor de deserialización. Deja todos los atributos de la clase vacíos.
		/// </summary>
		protected NecesidadesHidricasGenerales (SerializationInfo info, StreamingContext context) 
	    { 
			// The SerializationInfo is not read, so a deserialized object starts with every value
			// null.
			A_id = null;
			A_idClimaHistorico = null;
			A_idRelEstacionCultivo = null;
			A_dia_juliano = null;
			
			A_Etc = null;
			A_nh = null;
			A_nhBrutas = null;
			A_precipitacion = null;
		} 

		/// <summary>
		/// Serializa el objeto que invoca este método con los valores que se han dado a sus atributos.
		/// </summary>
		/// <param name="info"> Objeto <see cref="System.Runtime.Serialization.SerializationInfo"/> en el que se guardan el id, el Etc, la necesidad de agua,
		/// la precipitación, el día juliano y el error.</param>
		/// <param name="context">Objeto <see cref="System.Runtime.Serialization.StreamingContext"/> con el contexto de serialización.</param>
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context) 
		{
			// Readers of the serialized data must use these key names. The gross water need and
			// the two related ids are not written.
			info.AddValue("Id", A_id);
			info.AddValue("Etc", A_Etc);
			info.AddValue("Nh", A_nh);
			info.AddValue("Precipitacion", A_precipitacion);
			info.AddValue("DiaJuliano", A_dia_juliano);
			info.AddValue("Error", err);
		}
		#endregion
	}
}
