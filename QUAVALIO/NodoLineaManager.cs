/*
 * Exposes one hydraulic line and its node to remote SOAP callers by loading the line by id and
 * forwarding queries to a node built over it. SetLinea must succeed before the other methods,
 * since it creates the node they all read.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Metadata;

namespace QUAVALIO
{
	[SoapType(XmlNamespace = "uri:" + "NodoLineaManager")]
	public partial class NodoLineaManager : System.MarshalByRefObject
	{
		/// <summary>
		/// Created once in the constructor and reloaded in place by each SetLinea call.
		/// </summary>
		private LineaHidraulica linea;
		private NodoLinea nodo;
		public NodoLineaManager()
		{
			linea = new LineaHidraulica();
		}

		[SoapMethod(SoapAction = "uri:" + "NodoLineaManager" + "/" + "SetLinea")]
		public bool SetLinea(Nullable<System.Int32> id_linea)
		{
			bool ret = linea.LoadLineaHidraulica(id_linea);

			// A new node is built only on a successful load; on failure the previous node, if any,
			// stays in use.
			if (ret == true)
			{
				nodo = new NodoLinea(linea);
				nodo.LoadPadres();
			}

			return ret;
		}

		[SoapMethod(SoapAction = "uri:" + "NodoLineaManager" + "/" + "GetId")]
		public String GetId()
		{
			return Utilidades.NuloToString(nodo.GetId());
		}

		[SoapMethod(SoapAction = "uri:" + "NodoLineaManager" + "/" + "GetLinea")]
		public LineaHidraulica GetLinea()
		{
			return nodo.GetLinea();
		}

		[SoapMethod(SoapAction = "uri:" + "NodoLineaManager" + "/" + "GetPadre")]
		public NodoLinea GetPadre(int index)
		{
			return nodo.GetPadre(index);
		}

		[SoapMethod(SoapAction = "uri:" + "NodoLineaManager" + "/" + "GetPadres")]
		public NodoLinea[] GetPadres()
		{
			return nodo.GetPadres();
		}

		[SoapMethod(SoapAction = "uri:" + "NodoLineaManager" + "/" + "GetHijo")]
		public NodoLinea GetHijo(int index)
		{
			return nodo.GetHijo(index);
		}

		[SoapMethod(SoapAction = "uri:" + "NodoLineaManager" + "/" + "GetHijos")]
		public NodoLinea[] GetHijos()
		{
			return nodo.GetHijos();
		}

		[SoapMethod(SoapAction = "uri:" + "NodoLineaManager" + "/" + "LoadHijos")]
		public void LoadHijos()
		{
			nodo.LoadHijos();
		}
	}
}
