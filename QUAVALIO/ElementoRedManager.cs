/*
 * Exposes network-element operations as a remotable SOAP service, with each method working on a
 * fresh ElementoRed or ListaElementoRed, so no state is kept between calls. The Object-returning
 * methods return the populated model when its operation succeeds, and otherwise whatever the
 * model's GetError() returns, so callers must check the runtime type. Saves run the setters first
 * and call SaveElementoRed only if every setter accepted its value.
 */
using System;
namespace QUAVALIO
{
	[System.Runtime.Remoting.Metadata.SoapType(XmlNamespace = "uri:ElementoRedManager")]
	public class ElementoRedManager : MarshalByRefObject
	{
		public ElementoRedManager(){}

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:ElementoRedManager/LoadElementoRed")]
		public Object LoadElementoRed(Int32? id)
		{
			ElementoRed modelo = new ElementoRed();
			if (modelo.LoadElementoRed(id)) return modelo; else return modelo.GetError();
		}

		/// <summary>
		/// Looks the element up by tipo instead of by id and reports success or failure the same
		/// way as the id overload.
		/// </summary>
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:ElementoRedManager/LoadElementoRed")]
		public Object LoadElementoRed(String tipo)
		{
			ElementoRed modelo = new ElementoRed();
			if (modelo.LoadElementoRed(tipo)) return modelo; else return modelo.GetError();
		}

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:ElementoRedManager/LoadElementoRedByIdLinea")]
		public Object LoadElementoRedByIdLinea(Int32 id)
		{
			ElementoRed modelo = new ElementoRed();
			if (modelo.LoadElementoRedByIdLinea(id)) return modelo; else return modelo.GetError();
		}

		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:ElementoRedManager/SaveElementoRed")]
        public Object SaveElementoRed(String descripcion, String tipo)
        {
            Boolean error = false;
			ElementoRed modelo = new ElementoRed();

            // The && chain stops at the first setter that returns false, so later setters are
            // skipped and nothing is saved.
            if (!(
                  modelo.SetDescripcion(descripcion) &&
                  modelo.SetTipo(tipo)
                 )
               ) error = true;

            if (!error)
            {
                if (!modelo.SaveElementoRed()) error = true; 
				else return modelo; // si no hay error se devuelve el objeto en lugar del ID
			}

            return modelo.GetError();
        }

        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:ElementoRedManager/UpdateElementoRed")]
        public Object UpdateElementoRed(Int32? id, String descripcion, String tipo)
        {
            Boolean error = false;
			ElementoRed modelo = new ElementoRed();

            // SetId runs first, so a rejected id stops the call before any other field is set or
            // saved.
            if (!(
                  modelo.SetId(id) &&
                  modelo.SetDescripcion(descripcion) &&
                  modelo.SetTipo(tipo)
                 )
               ) error = true;

            if (!error)
            {
                if (!modelo.SaveElementoRed()) error = true; 
				else return modelo; // si no hay error se devuelve el objeto en lugar del ID
			}

            return modelo.GetError();
        }

        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:ElementoRedManager/DeleteElementoRed")]
        public Boolean DeleteElementoRed(Int32? id)
        {
            Boolean error = false;
			ElementoRed modelo = new ElementoRed();

            // Delete runs only after a successful load; a failed load returns false with no error
            // details.
            if (!modelo.LoadElementoRed(id))error = true;

            if (!error) return modelo.DeleteElementoRed();
			else return false;
        }

        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:ElementoRedManager/GetLista")]
		public ElementoRed[] GetLista(String where)
		{
			ListaElementoRed lista = new ListaElementoRed();
			// An empty string skips the filter, and a null where throws here.
			if (where.Length>0) lista.SetWhere(where);
			// The select has to run before LoadElementosRed builds the array from its results.
			lista.EjecutaSelect();
			ElementoRed[] array = lista.LoadElementosRed();
			return array;
		}
	}
}
