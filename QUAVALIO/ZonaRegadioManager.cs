using System;

namespace QUAVALIO
{
	// <summary> Clase Manager de la tabla ZONAS_REGADIO.
	// La interfaz que se ve desde los clientes, y desde las páginas .aspx en particular 
	// </summary>
	[System.Runtime.Remoting.Metadata.SoapType(XmlNamespace="uri:ZonaRegadioManager")]
	public class ZonaRegadioManager : MarshalByRefObject
	{ 
        /// <summary> Devuelve lista de esta tabla, en generación dinámica
        /// Ejemplo de uso:
        /// ZonaRegadioManager MiObj = new ZonaRegadioManager ();
        /// object list = MiObj.GetLista (where.ToString());
        /// </summary>
        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:ZonaRegadioManager/GetLista")]
        public object GetLista(string where)
        {
            ListaZonasRegadio laLista = new ListaZonasRegadio();
            // The filter has to be set before the select runs.
            laLista.SetWhere(where);
            if (laLista.EjecutaSelect())
            {
                // Loading happens only after a successful select.
                return (laLista.LoadZonasRegadio());
            }
            else
            {
                // On failure the error value is returned instead of a list, so callers must check
                // what the returned object is.
                return (laLista.GetError());
            }

        }
    }
}
