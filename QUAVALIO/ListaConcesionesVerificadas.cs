/*
 * Loads verified-concession rows from the concesion_verificada table as ConcesionVerificada
 * objects. The constructor sets the columns, the table, and the method, class and library names on
 * const_lista, and LoadConcesionVerificada then calls GetLista and casts each result.
 */
using System;
namespace QUAVALIO
{
	public class ListaConcesionesVerificadas : ListaPadre
	{
		public ListaConcesionesVerificadas()
		{
			SetSelect("DISTINCT concesion_verificada.id, concesion_verificada.caudal_consumido, concesion_verificada.hora_inicio_uso, concesion_verificada.hora_fin_uso, concesion_verificada.id_concesion, concesion_verificada.fecha_inicio_uso, concesion_verificada.fecha_fin_uso, concesion_verificada.consumo_total, concesion_verificada.observaciones, concesion_verificada.id_factura");
			SetFrom("concesion_verificada", "", "");
			const_lista.SetMetodo("LoadConcesionVerificada");
			const_lista.SetClase("ConcesionVerificada");
			const_lista.SetLibreria("ConcesionVerificada.dll");
		}		
		
		public ConcesionVerificada[] LoadConcesionVerificada() 
		{  
			ConcesionVerificada[] lista_temp = new ConcesionVerificada[0];
			Object[] lista_objetos_temp = new Object[0];
			try
			{
				// If GetLista throws, an error code is set and null is returned.
				lista_objetos_temp = const_lista.GetLista();
			}
			catch
			{
				err.SetCodigo("ListaConcesionesVerificadas-LoadConcesionVerificada-1");
				return(null);
			}
			if(lista_objetos_temp.Length > 0)
			{
				lista_temp = new ConcesionVerificada[lista_objetos_temp.Length];
				// This cast sits outside the try, so an element of another type throws.
				for(int i = 0; i < lista_objetos_temp.Length; i++)
					lista_temp[i] = (QUAVALIO.ConcesionVerificada)lista_objetos_temp[i];
				return(lista_temp);
			}
			else
			{
				// An empty result also returns null, not an empty array, under a separate error
				// code.
				err.SetCodigo("ListaConcesionesVerificada2-LoadConcesionVerificada-2");
				return(null);	
			}
		}
	}
}
