/*
 * Builds a distinct query over nec_hidricas_historicas and registers a loader method, class and
 * library with const_lista, which LoadNecesidadesHidricasHistoricas then uses to fetch and cast
 * each item. Failures and empty results both set an error code on err and return null.
 */
using System;
using System.Data.OleDb;

namespace QUAVALIO
{
	///<summary>
	///Clase ListaNecesidadesHidricasHistoricas
	///</summary>
	public class ListaNecesidadesHidricasHistoricas : ListaPadre
	{
		///<summary>
		///Constructor de la clase ListaNecesidadesHidricasHistoricas
		///</summary>
		public ListaNecesidadesHidricasHistoricas()
		{
			//select
			SetSelect("distinct nec_hidricas_historicas.id, nec_hidricas_historicas.etc, nec_hidricas_historicas.nh, nec_hidricas_historicas.precipitacion, nec_hidricas_historicas.id_uso_cultivo, nec_hidricas_historicas.id_clima_historico, nec_hidricas_historicas.dia_juliano");
			//from
			SetFrom("nec_hidricas_historicas", "", "");
			
			// set para lista
			const_lista.SetMetodo("LoadNecesidadesHidricasHistoricas");
			const_lista.SetClase("NecesidadesHidricasHistoricas");
			const_lista.SetLibreria("NecesidadesHidricasHistoricas.dll");
		}
		
		///<summary>
		///Método que retorna un array de NecesidadesHidricasHistoricas
		///</summary>
		public NecesidadesHidricasHistoricas[] LoadNecesidadesHidricasHistoricas()
		{
			NecesidadesHidricasHistoricas[] l_retorno = new NecesidadesHidricasHistoricas[0];
			object[] lista = new Object[0];
			
			try
			{
				// Any exception from GetLista is swallowed, so the caller sees only null plus code
				// -1.
				lista = const_lista.GetLista();
			}
			catch
			{
				err.SetCodigo("ListaNecesidadesHidricasHistoricas-LoadNecesidadesHidricasHistoricas-1");
				return null;
			}
			
			// An empty list also counts as an error (code -2) and yields null rather than an empty
			// array.
			if(lista.Length > 0)
			{
				l_retorno = new NecesidadesHidricasHistoricas[lista.Length];
				for(int i = 0 ; i < lista.Length ; i++)
				{
					// An element of another type makes this cast throw InvalidCastException, which
					// nothing here catches.
					l_retorno[i] = (NecesidadesHidricasHistoricas)lista[i];
				}
				return l_retorno;
			}
			else
			{
				err.SetCodigo("ListaNecesidadesHidricasHistoricas-LoadNecesidadesHidricasHistoricas-2");
				return null;
			}
		}
	}
}
