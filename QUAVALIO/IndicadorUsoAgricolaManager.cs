namespace QUAVALIO
{
	using System;
	using System.Runtime.Remoting;
	using System.Runtime.Remoting.Channels;
	using System.Runtime.Remoting.Lifetime;
	using System.Runtime.Remoting.Metadata;
	using System.Runtime.Remoting.Messaging;
	using System.Runtime.Serialization.Formatters;

/// <summary>
///		Esta clase es la que realiza la carga y el guardado de datos del Indicador de uso Agrícola de un Municipio.
/// </summary>
	[SoapType	(XmlNamespace="uri:IndicadorUsoAgricolaManager")]
	public class IndicadorUsoAgricolaManager: MarshalByRefObject
	{

		/// <summary>
		/// Remoting needs a public parameterless constructor to activate this type.
		/// </summary>
		public IndicadorUsoAgricolaManager()
		{
		}

		#region componentes
		/// <summary>
		/// Esta funcion carga los datos del Indicador de uso agrícola de la BD.
		/// </summary>
		/// <returns>
		///		Datos de la capa de negocio (incluídos los errores si se hubieran producido)
		/// </returns>
		[SoapMethod	(SoapAction="uri:IndicadorUsoAgricolaManager/LoadIndicadorUsoAgricola")]
		public object LoadIndicadorUsoAgricola()
		{
			IndicadorUsoAgricola l_Indic = new IndicadorUsoAgricola();
			// A new instance is created per call, so no loaded state is kept between remote
			// requests.
			if (l_Indic.LoadIndicadorUsoAgricola())
			{
				return l_Indic;
			}
			// On failure the caller receives the error object instead of the indicator, so callers
			// must check the runtime type of the result.
			return (l_Indic.GetError());
		}

		#endregion
	}
}
