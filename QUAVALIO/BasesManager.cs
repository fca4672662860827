using System;

namespace QUAVALIO
{
	/// <summary>
	/// Exposed to SOAP clients under the "uri:BasesManager" namespace; as a MarshalByRefObject,
	/// callers work through a remote proxy rather than a copy.
	/// </summary>
	[System.Runtime.Remoting.Metadata.SoapTypeAttribute(XmlNamespace="uri:BasesManager")]
	public class BasesManager : MarshalByRefObject
	{
		#region imports
		private Bases obj_Bases;
		#endregion

		#region constructor y destructor
		public BasesManager()
		{
		}
		#endregion

		#region metodos publicos

		#region Bases
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:BasesManager/SetBaseDeDatos")]
		public object SetBaseDeDatos(string nombre)
		{
			//Si fuera necesario hacer alguna comprobación directa simple
			//entonces se haría aquí, de lo contrario se pasa el control
			//a otro objeto para que realize el proceso y aquí solo
			//regresamos el resultado.... sería una especie de proxy.

			Bases obj_Bases = new Bases();

			// A new Bases is built on each call, and the obj_Bases field is not set.
			obj_Bases.SeleccionarBaseDeDatos(nombre);
			// Returns true whenever SeleccionarBaseDeDatos does not throw, so callers see success
			// even for an unknown name.
			return true;

		}
		#endregion

		#endregion

		#region metodos privados

		#endregion
	}
}
