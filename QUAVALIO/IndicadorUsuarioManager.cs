/*
 * Exposes over .NET Remoting, by reference, a SOAP method that loads an IndicadorUsuario and
 * returns either the loaded object or its error, so callers must check the returned object's type.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;
using QUAVALIO;

namespace QUAVALIO
{
	/// <summary>
	/// Clase Manager de la clase indicador
	/// </summary>
	[System.Runtime.Remoting.Metadata.SoapType(XmlNamespace="uri:IndicadorUsuarioManager")]
	public class IndicadorUsuarioManager: MarshalByRefObject
	{
		public IndicadorUsuarioManager()
		{
		}

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:IndicadorUsuarioManager/LoadIndicadorUsuario")]
		public object LoadIndicadorUsuario()
		{
			IndicadorUsuario vIndicadorUsuario = new IndicadorUsuario();
			if (vIndicadorUsuario.LoadIndicadorUsuario())
			{
				return(vIndicadorUsuario);	
			}
			else
			{
				// A failed load returns GetError's result instead of the object.
				return vIndicadorUsuario.GetError();
			}
		}

	}
}
