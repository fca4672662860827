/*
 * Exposes exercise load, create, update and list operations as SOAP-attributed methods of a
 * remotable object, each call building a fresh Ejercicio or ListaEjercicio so no state is kept
 * between calls. The object-returning methods yield the Ejercicio on success or whatever its
 * GetError returns on failure, so callers must check the runtime type.
 */
using System;
using QUAVALIO;

namespace QUAVALIO
{
	
	
	[System.Runtime.Remoting.Metadata.SoapType(XmlNamespace="uri:EjercicioManager")]
	public class EjercicioManager : System.MarshalByRefObject
	{
		public EjercicioManager()
		{
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:EjercicioManager/LoadEjercicio")]
		public object LoadEjercicio(System.Nullable<int> id) {
			
                Ejercicio ejercicio = new Ejercicio();
                if (ejercicio.LoadEjercicio(id)) {
                    return ejercicio;
                } else {
                    return ejercicio.GetError();
                }
                
            
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:EjercicioManager/SaveEjercicio")]
		public object SaveEjercicio(string nombre) {
			
                Ejercicio ejercicio = new Ejercicio();
                if (ejercicio.SetNombre(nombre)) {
                    if (ejercicio.SaveEjercicio()) {
                        return ejercicio;
                    }
                }
                // Reached when either SetNombre or SaveEjercicio returns false.
                return ejercicio.GetError();
            
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:EjercicioManager/UpdateEjercicio")]
		public object UpdateEjercicio(int id, string nombre) {
			
                Ejercicio ejercicio = new Ejercicio();
                // The && short-circuits, so SetNombre is skipped when SetId fails.
                if (ejercicio.SetId(id) && 
                    ejercicio.SetNombre(nombre)) {
                    if (ejercicio.SaveEjercicio()) {
                        return ejercicio;
                    }
                }
                return ejercicio.GetError();
            
		}
		
		[System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="uri:EjercicioManager/GetLista")]
		public Ejercicio[] GetLista(string where) {
                        
            ListaEjercicio lista = new ListaEjercicio();
            // With a null or empty filter, SetWhere is never called before the select runs.
            if (!string.IsNullOrEmpty(where)) {
                lista.SetWhere(where);
            }
            lista.EjecutaSelect();
            Ejercicio[] ret = lista.LoadEjercicio();
            return ret;
        
		}
		
	}
}
