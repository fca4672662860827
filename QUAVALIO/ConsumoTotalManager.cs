/*
 * Exposes create, load, update and delete of ConsumoTotal records as SOAP-described methods on a
 * remoting object that is marshalled by reference. Each call builds a fresh ConsumoTotal, so calls
 * share no state. Callers get back the entity on success, or whatever its GetError returns on
 * failure.
 */
using System;

namespace QUAVALIO{
	[System.Runtime.Remoting.Metadata.SoapType (XmlNamespace = "uri:ConsumoTotalManager")]

		public class ConsumoTotalManager:MarshalByRefObject{
		public ConsumoTotalManager ()
		{
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethod (SoapAction = "uri:ConsumoTotalManager/LoadConsumoTotal")]
		public object LoadConsumoTotal (int? id) 
		{
			ConsumoTotal consumoTotal = new ConsumoTotal();
			// The return type is object, so callers must check the runtime type to tell a loaded
			// record from an error.
			if (consumoTotal.LoadConsumoTotal(id))
				return consumoTotal;
			else
				return consumoTotal.GetError();
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethod (SoapAction = "uri:ConsumoTotalManager/UpdateConsumoTotal")]
		public object UpdateConsumoTotal (int id_consumo, string consumo)
		{
			ConsumoTotal consumoTotal= new ConsumoTotal();
			if (consumoTotal.LoadConsumoTotal(id_consumo))
			{
				// An empty string keeps the stored value, while non-numeric text makes int.Parse
				// throw a FormatException instead of returning an error.
				if (consumo.Length > 0) { consumoTotal.SetConsumo(int.Parse(consumo)); }
				if (consumoTotal.SaveConsumoTotal())
					return consumoTotal;
			}
			return consumoTotal.GetError();
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethod (SoapAction = "uri:ConsumoTotalManager/DeleteConsumoTotal")]
		public bool DeleteConsumoTotal (int id)
		{
			ConsumoTotal consumoTotal = new ConsumoTotal();
			if (consumoTotal.LoadConsumoTotal(id))
				return consumoTotal.DeleteConsumoTotal();
			// An id that fails to load gives false, the same result as a failed delete.
			return false;
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethod (SoapAction = "uri:ConsumoTotalManager/SaveConsumoTotal")]
		public object SaveConsumoTotal (string consumo)
		{
			ConsumoTotal consumoTotal = new ConsumoTotal();
			// An empty string saves a new record with consumo left unset.
			if (consumo.Length > 0) 
            	{
            		consumoTotal.SetConsumo(int.Parse(consumo)); 
           		}
            if (consumoTotal.SaveConsumoTotal())
            	return consumoTotal;
			return consumoTotal.GetError();
		}
	}
}
