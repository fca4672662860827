/*
 * Builds a typed array of RelZonaRegadioCultivo from table rel_zona_regadio_cultivo: the
 * constructor sets the query columns and table and registers method, class and library names on
 * const_lista, which LoadRelZonaRegadioCultivo then uses to fetch objects.
 */
namespace QUAVALIO
{
    //Begin Namespace

	public class ListaRelZonaRegadioCultivo : ListaPadre
	{
    #region Constructores
	public ListaRelZonaRegadioCultivo ()
	{
    SetSelect("rel_zona_regadio_cultivo.fecha1, rel_zona_regadio_cultivo.fecha2, rel_zona_regadio_cultivo.fecha3, rel_zona_regadio_cultivo.fecha4, rel_zona_regadio_cultivo.fecha5, rel_zona_regadio_cultivo.id, rel_zona_regadio_cultivo.id_cultivo, rel_zona_regadio_cultivo.id_tipo_calculo, rel_zona_regadio_cultivo.id_zona_agroclimatica"); 
    SetFrom("rel_zona_regadio_cultivo",  "",  "");
    const_lista.SetMetodo("LoadRelZonaRegadioCultivo");
    const_lista.SetClase("RelZonaRegadioCultivo");
    const_lista.SetLibreria("RelZonaRegadioCultivo.dll");
	}
        #endregion


    

	public RelZonaRegadioCultivo [] LoadRelZonaRegadioCultivo()
	{
        RelZonaRegadioCultivo [] lista=new RelZonaRegadioCultivo[0];
        object [] objetos=new object[0];
        try 
        {
        // Any exception here is swallowed; callers get null, with error code 1 set on err.
        objetos = const_lista.GetLista();
        }
        catch 
        {
        err.SetCodigo("ListaRelZonaRegadioCultivo-LoadRelZonaRegadioCultivo-1");
        return null;
        }
        // An empty result also yields null, with code 2, not an empty array, so callers must check
        // for null.
        if (objetos.Length > 0)
        {
		 lista = new RelZonaRegadioCultivo[objetos.Length];
		 for( int i = 0 ; i < objetos.Length ; i ++ )
		 {
		    // The cast runs outside the try, so an element of another type throws to the caller.
		    lista[i]=(RelZonaRegadioCultivo)objetos[i];
		 }
		 return lista;
        }
        else
        {
        err.SetCodigo("ListaRelZonaRegadioCultivo-LoadRelZonaRegadioCultivo-2");
        return null;
        }
	}

	}

    //End Class

    //End Namespace
}
