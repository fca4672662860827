/*
 * Exposes create, read, update, delete and list operations on secondary elements as remote calls,
 * via MarshalByRefObject and SOAP attributes. Each call builds a fresh ElementoSecundario or
 * ListaElementosSecundarios, so no state carries between calls. Single-element methods return the
 * element on success and otherwise GetError's result, so callers must check the returned type.
 */
using QUAVALIO;
using System;
using System.Runtime.Remoting.Metadata;


namespace QUAVALIO
{
	[SoapType(XmlNamespace = "uri:ElementoSecundarioManager")]
	public class ElementoSecundarioManager:System.MarshalByRefObject
	{
		public ElementoSecundarioManager()
		{
			
		}

		[SoapMethod(SoapAction = "uri:ElementoSecundarioManager/LoadElementoSecundarioById")]
		public object LoadElementoSecundarioById(int? id)
		{
			ElementoSecundario e=new ElementoSecundario();
			if(e.LoadElementoSecundario(id))
				return e;
			else
				return e.GetError();
		}

		[SoapMethod(SoapAction = "uri:ElementoSecundarioManager/LoadElementoSecundarioByTipo")]
		public object LoadElementoSecundarioByTipo(string tipo)
		{
			ElementoSecundario e=new ElementoSecundario();
			if(e.LoadElementoSecundario(tipo))
				return e;
			else
				return e.GetError();
		}

		[SoapMethod(SoapAction = "uri:ElementoSecundarioManager/SaveElementoSecundario")]
		public object SaveElementoSecundario(string descripcion,string tipo)
		{
			ElementoSecundario e=new ElementoSecundario();
			// The && chain stops at the first setter returning false, leaving that failure for
			// GetError, and saving runs only after both setters pass.
			if(e.SetDescripcion(descripcion) && e.SetTipo(tipo))
				if(e.SaveElementoSecundario())
					return e;
			return e.GetError();
		}

		[SoapMethod(SoapAction = "uri:ElementoSecundarioManager/UpdateElementoSecundario")]
		public object UpdateElementoSecundario(int? id,string descripcion,string tipo)
		{
			ElementoSecundario e=new ElementoSecundario();
			// Differs from SaveElementoSecundario only by calling SetId first.
			if(e.SetId(id) && e.SetDescripcion(descripcion) && e.SetTipo(tipo))
				if(e.SaveElementoSecundario())
					return e;
			return e.GetError();
		}

		[SoapMethod(SoapAction = "uri:ElementoSecundarioManager/DeleteElementoSecundario")]
		public bool DeleteElementoSecundario(int? id)
		{
			ElementoSecundario e=new ElementoSecundario();
			if(e.LoadElementoSecundario(id))
				return e.DeleteElementoSecundario();
			// A failed load yields false, not an error object.
			return false;
		}

		[SoapMethod(SoapAction = "uri:ElementoSecundarioManager/GetLista")]
		public ElementoSecundario[] GetLista(string where)
		{
			ListaElementosSecundarios lv=new ListaElementosSecundarios();
			// An empty filter skips SetWhere, and the select runs before rows are read into the
			// array.
			if(where.Length>0)
				lv.SetWhere(where);
			lv.EjecutaSelect();
			ElementoSecundario[] elms=lv.LoadElementoSecundario();
			return elms;
		}
	}
}
