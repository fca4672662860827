/*
 * Exposes bank records to remote callers with SOAP metadata, creating a new Banco or ListaBancos
 * on every call so no state is kept between calls. Each method returns object: the loaded or saved
 * data on success, otherwise whatever GetError yields, so callers must check the runtime type.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Remoting.Metadata;

namespace QUAVALIO
{
	[SoapType(XmlNamespace="uri:BancoManager")]
	public class BancoManager : MarshalByRefObject
	{
		public BancoManager()
		{
		}

		[SoapMethod(SoapAction="uri:BancoManager/LoadBanco")]
		public object LoadBanco(string id)
		{
			Banco obBancoBase = new Banco();
			if (obBancoBase.LoadBanco(id))
			{
				return obBancoBase;
			}
			else
			{
				return obBancoBase.GetError();
			}
		}

		[SoapMethod(SoapAction="uri:BancoManager/SaveBanco")]
		public object SaveBanco(string Entidad, string Nombre, string Bic)
		{
			Banco obBancoBase = new Banco();
			// If a record exists under Entidad it is updated; otherwise Entidad becomes the new
			// record's key. Both paths then save.
			if (obBancoBase.LoadBanco(Entidad))
			{
				obBancoBase.SetNombre(Nombre);
				obBancoBase.SetBic(Bic);
			}
			else
			{
				obBancoBase.SetEntidad(Entidad);
				obBancoBase.SetNombre(Nombre);
				obBancoBase.SetBic(Bic);
			}
			if (obBancoBase.SaveBanco())
			{
				return obBancoBase;
			}
			else
			{
				return obBancoBase.GetError();
			}
		}

		[SoapMethod(SoapAction="uri:BancoManager/GetLista")]
		public object GetLista()
		{
			ListaBancos obListaBancos = new ListaBancos();
			if (obListaBancos.EjecutaSelect())
			{
				Banco[] aBancos = obListaBancos.LoadBancos();
				return aBancos;
			}
			else
			{
				return obListaBancos.GetError();
			}
		}

	}
}
