/*
 * Builds a list query over the linea_hidraulica table and turns its rows into LineaHidraulica
 * objects. The constructor configures the inherited const_lista with columns, table, loader
 * method, class, library and ordering. LoadLineaHidraulica fetches and casts the rows.
 * LoadLineaHidraulicaDesplegable builds a list sorted by nombre from clauses the caller supplies.
 */
namespace QUAVALIO
{
public class ListaLineaHidraulica : ListaPadre
{
	
	public ListaLineaHidraulica()
	{
	base.SetSelect("distinct linea_hidraulica.id,linea_hidraulica.id_elemento_red,linea_hidraulica.id_material,linea_hidraulica.id_unidad_gestion,linea_hidraulica.longitud,linea_hidraulica.nombre,linea_hidraulica.pos_x_nodo,linea_hidraulica.pos_y_nodo,linea_hidraulica.tipo_linea,linea_hidraulica.descripcion");
	base.SetFrom("linea_hidraulica","","");
	const_lista.SetMetodo("LoadLineaHidraulica");
	const_lista.SetClase("LineaHidraulica");
	const_lista.SetLibreria("LineaHidraulica.dll");
	const_lista.SetOrderBy(Utilidades.GetOrdenLista("LineaHidraulica_conf.xml"));
	}

	public LineaHidraulica [] LoadLineaHidraulica()
	{
	LineaHidraulica [] resultado = new LineaHidraulica[0];
	object [] mivector = new object[0];
	try
		{
		mivector = const_lista.GetLista();
		}
		catch
		{
		err.SetCodigo("ListaLineaHidraulica-LoadLineasHidraulica-1");
		// A failed fetch yields null with an error code set, while a fetch with no rows yields an
		// empty array, so callers must check for both.
		return null;
		}
	int i;
	if(mivector.Length > 0)
		{
		resultado = new LineaHidraulica[mivector.Length];
		for(i=0;i<mivector.Length;i++)
			resultado[i] = (LineaHidraulica) mivector[i];
		}
	return resultado;
	}
	
	public System.Collections.ArrayList LoadLineaHidraulicaDesplegable(string cadenaSelect, string cadenaFrom, string cadenaWhere)
	{
	string fieldOrdenar = "nombre";
	System.Collections.ArrayList lista = GenerarListaArray(cadenaSelect, cadenaFrom, cadenaWhere, fieldOrdenar);
	return lista;
	}

}
}
