/*
 * Fetches the rows of historico_parcelas through const_lista and returns them as HistoricoParcela
 * objects; the constructor must set up the query before LoadHistoricoParcela runs.
 */
namespace QUAVALIO
{
        public class ListaHistoricoParcela : ListaPadre
        {
                public ListaHistoricoParcela()
                {
                        // With distinct, rows that repeat all seven column values come back only
                        // once.
                        base.SetSelect("distinct id, id_catastral, regante_anterior, regante_actual, tipo_regante, superficie, fecha");
                        base.SetFrom("historico_parcelas", "", "");
                        const_lista.SetMetodo("LoadHistoricoParcela");
                        const_lista.SetClase("HistoricoParcela");
                        const_lista.SetLibreria("HistoricoParcela.dll");
                        // Asks for descending fecha order, so the newest history entry comes
                        // first.
                        const_lista.SetOrderBy("fecha DESC");
                }
                
                public HistoricoParcela[] LoadHistoricoParcela()
                {
                        HistoricoParcela[] ahisto=new HistoricoParcela[0];
                        object[] lobjetos=new object[0];
                        // Any exception from GetLista is swallowed, so the caller sees only null
                        // plus this error code on err.
                        try{lobjetos=const_lista.GetLista();}
                        catch { 
                                err.SetCodigo("ListaHistoricoParcela-LoadHistoricoParcela-1");
                                return null;
                        }

                        if(lobjetos.Length>0){
                                ahisto=new HistoricoParcela[lobjetos.Length];
                                for(int i=0;i<lobjetos.Length;i++){
                                        ahisto[i]=(HistoricoParcela)lobjetos[i];
                                }
                                return ahisto;
                        }else{
                                // An empty result also returns null, not an empty array; only the
                                // error code on err tells this case apart from a failed query.
                                err.SetCodigo("ListaHistoricoParcelas-LoadHistoricoParcelas-2");
                        }
                        return null;
                }

                
        }
}
