/*
 * Builds a list query over the parcela table and converts its rows into a Parcela array. The
 * constructor sets the columns, the source table, the names LoadParcela, Parcela and Parcela.dll,
 * and the sort order; LoadParcelas then fetches rows through const_lista.
 */
using Microsoft.VisualBasic;
using QUAVALIO;

namespace QUAVALIO
{
		public class ListaParcelas: ListaPadre
		{
				public ListaParcelas()
				{				string strSELECT = "distinct parcela.id, parcela.id_catastro, parcela.id_municipio, " +
					"parcela.id_paraje, parcela.id_sector, parcela.id_suelo, parcela.id_usuario_propietario, parcela.parcela, " +
					"parcela.poligono, parcela.precario, parcela.subparcela, parcela.sup_catastral, parcela.sup_riego, " +
					"parcela.control_catastro, parcela.sector_catastro, parcela.sup_precario";

					string strFROM = "parcela";
					string strWHERE = "";
					string strTABLA = "";

					SetSelect(strSELECT);
					SetFrom(strFROM, strTABLA, strWHERE);

					const_lista.SetMetodo("LoadParcela");
					const_lista.SetClase("Parcela");
					const_lista.SetLibreria("Parcela.dll");

					// Sort order comes from Parcela_conf.xml.
					const_lista.SetOrderBy(Utilidades.GetOrdenLista("Parcela_conf.xml"));
				}

				public Parcela[] LoadParcelas()
				{
								Parcela[] Parcelas = new Parcela[0];
								object[] Lista;

								try
								{
									Lista = const_lista.GetLista();
								}
								catch
								{
									err.SetCodigo("ListaParcelas-LoadParcelas-1");
									// A failed fetch returns null with error code -1.
									return null;
								}
				
								if (Lista.Length > 0)
								{
									Parcelas = new Parcela[Lista.Length];
									for (int i = 0; i<Lista.Length ; i++)
									{
											// This cast sits outside the try, so a non-Parcela
											// element throws to the caller.
											Parcelas[i] = (Parcela)Lista[i];
									}

										return(Parcelas);
								}
								else
								{
										//No se han encontrado parcelas
										err.SetCodigo("ListaParcelas-LoadParcelas-2");
										// An empty result also returns null, not the zero-length
										// array; code -2 tells it apart from a failure.
										return null;
								}
				}
		}
}
