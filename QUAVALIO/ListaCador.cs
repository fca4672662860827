/*
 * Queries the peticiones_a_cador rows, ordered by wanted date, name and use type, and returns them
 * as Cador objects with limit checking on. The constructor sets up the query and const_lista, and
 * LoadPeticionesToma reads the results.
 */
using System;

namespace QUAVALIO{

public class ListaCador : ListaPadre{//clase para crear listas de peticiones
	public ListaCador(){
		this.SetSelect("distinct id, cantidad_concedida, cantidad_pedida, cantidad_calculada, supervisada, enviada, fecha_enviada, fecha_se_quiere, clave_pk, fecha_creada, fecha_modificada, renunciada, tipouso, denominacion");
				
		this.SetFrom("peticiones_a_cador", "", "");
		this.SetOrderBy("fecha_se_quiere,denominacion,tipouso");

		// LoadPeticionesToma casts every item from const_lista to Cador, so these names must stay
		// consistent with that cast.
		const_lista.SetMetodo("LoadPeticionToma");
		const_lista.SetClase("Cador");
		const_lista.SetLibreria("Cador.dll");
	}

	public Cador[] LoadPeticionesToma(){
		Cador[] l = new Cador[0];
		object[] aux = new object[0];
		try {
			// Any exception here becomes error code -1 and a null return.
			aux = const_lista.GetLista();
		} catch (Exception){
			err.SetCodigo("ListaCador-LoadPeticionesToma-1");
			return(null);
		}

		if (aux.Length > 0){
			l = new Cador[aux.Length];
			for (int i = 0; i < aux.Length; i++){	
   				l[i]=(Cador)aux[i];
				l[i].SetComprobarLimite(true);;
			}
		} else {
			// An empty result also returns null, with code -2, so callers never get an empty
			// array.
			err.SetCodigo("ListaCador-LoadPeticionesToma-2");
			return(null);
		}

		
		return(l);	
	}




}
}
